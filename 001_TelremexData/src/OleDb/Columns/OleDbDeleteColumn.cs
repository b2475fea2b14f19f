/*
 * Represents a column of an OLE DB delete statement. The column takes its name from a column
 * schema and quotes that name for the database provider. When the column has changed, it registers
 * the quoted name with its SQL container. Attaching a non-null site calls InitFromColumnSchema to
 * set the name, and SqlName later reads the site to pick the quoting.
 */
using System;
using System.ComponentModel;
using Telremex.Data.OleDb.Tables;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.OleDb.Columns
{
	public class OleDbDeleteColumn: Telremex.Data.Common.ColumnComponent
	{
		//# Constructor
		#region Constructor
		protected internal OleDbDeleteColumn(OleDbDeleteColumn column, ISqlContainer container)
			: base((Telremex.Data.Common.ColumnComponent)column, container)
		{
		}
		protected internal OleDbDeleteColumn(OleDbDeleteColumn column, ISqlContainer container, bool allowDBNull)
			: base((Telremex.Data.Common.ColumnComponent)column, container, allowDBNull)
		{
		}
		protected internal OleDbDeleteColumn(Column columnSchema, OleDbDeleteTable table, ISqlContainer container)
			: base(columnSchema, (Telremex.Data.Common.TableComponent)table, container)
		{
		}
		protected internal OleDbDeleteColumn(Column columnSchema, OleDbDeleteTable table, ISqlContainer container, bool allowDBNull)
			: base(columnSchema, (Telremex.Data.Common.TableComponent)table, container, allowDBNull)
		{
		}
		#endregion
		//# Column Rules
		#region Column Rules

		/// <summary>
		/// Gets the <see cref="OleDbDeleteTable" /> object the column belongs to.
		/// </summary>
		/// <value>The table the column belongs to.</value>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new OleDbDeleteTable Table
		{
			// The "as" cast yields null when the base table is not an OleDbDeleteTable.
			get { return GetTable() as OleDbDeleteTable; }
			internal set { SetTable(value); }
		}
		protected override void SetSqlSite(ISqlSite site)
		{
			base.SetSqlSite (site);
			// A null site leaves the previously computed name unchanged.
			if(site != null) InitFromColumnSchema ();
		}
		protected override bool ComponentSqlBuilder()
		{
			bool flag = false;
			// Both branches return true; only a changed column registers its SqlName, and clearing
			// Changed stops a repeat registration on the next build.
			if(Changed)
			{
				ISqlContainer sqlFather = GetSqlContainer ();
				if(sqlFather != null) sqlFather.RegisterSql (this, SqlName);
				flag = true;
				Changed = false;
			}
			else
			{
				flag = true;
			}
			return flag;
		}
		protected override void InitFromColumnSchema()
		{
			if(_columnSchema == null)
			{
				_name = string.Empty;
				return;
			}
			OleDbSite oleSite = GetSqlSite () as OleDbSite;
			// Without its own site, the column falls back to its table's site.
			if(oleSite == null && Table != null) oleSite = (Table as ISqlComponent).Site as OleDbSite;
			// For Oracle, "OrderId" becomes "ORDERID".
			if(oleSite != null && oleSite.ProviderID == DbProviderID.Oracle) _name = _columnSchema.Name.ToUpper ();
			else _name = _columnSchema.Name;
		}
		internal string SqlName
		{
			get
			{
				OleDbSite oleSite = GetSqlSite () as OleDbSite;
				if(oleSite != null)
				{
					// For Name "Total", SQL Server, SQL Server CE and Access give "[Total]",
					// Oracle gives "\"Total\"" and MySQL gives "`Total`". Unlike
					// InitFromColumnSchema, there is no table-site fallback here.
					if(oleSite.ProviderID == DbProviderID.SqlClient || oleSite.ProviderID == DbProviderID.SqlServerCe || oleSite.ProviderID == DbProviderID.MsAccess) return string.Format ("[{0}]", Name);
					if(oleSite.ProviderID == DbProviderID.Oracle) return string.Format ("\"{0}\"", Name);
					if(oleSite.ProviderID == DbProviderID.MySql) return string.Format ("`{0}`", Name);
				}
				return Name;
			}
		}
		#endregion
	}
}
