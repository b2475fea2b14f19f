using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.OleDb.Tables
{
	/// <summary>
	/// Defines a table class that represents a delete-table object or a entity of a delete table with indirect mode.
	/// </summary>
	public class OleDbDeleteTable : TableComponent
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new OleDbDeleteColumnSchema Columns
		{
			get { return GetColumnSchema() as OleDbDeleteColumnSchema; }
		}

		internal string FullName
		{
			get
			{
				OleDbSite sqlSite = GetSqlSite() as OleDbSite;
				if (sqlSite != null)
				{
					// Brackets for SQL Server, SQL Server Compact and Access, double quotes for
					// Oracle, backticks for MySQL; for example, Orders becomes [Orders] or
					// `Orders`.
					if (sqlSite.ProviderID == DbProviderID.SqlClient
						|| sqlSite.ProviderID == DbProviderID.SqlServerCe
						|| sqlSite.ProviderID == DbProviderID.MsAccess)
					{
						return string.Format("[{0}]", Name);
					}
					if (sqlSite.ProviderID == DbProviderID.Oracle)
					{
						return string.Format("\"{0}\"", Name);
					}
					if (sqlSite.ProviderID == DbProviderID.MySql)
					{
						return string.Format("`{0}`", Name);
					}
				}
				// Without a site, or for any other provider, the name is used unquoted.
				return Name;
			}
		}

		protected internal OleDbDeleteTable(object dataSchema, ISqlContainer container)
			: base(dataSchema, container) { }

		#region Custom

		/// <summary>
		/// When overrided in a derived class, returns the data factory object that indicated the current table component.
		/// </summary>
		/// <returns>A data-factory object that indicated the current table component.</returns>
		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		/// <summary>
		/// When overrided in a derived class, sets the sql-site object of the sql-container that the table belongs to.
		/// </summary>
		protected override void SetSqlSite(ISqlSite site)
		{
			base.SetSqlSite(site);
			// The entity name depends on the site's provider (upper case for Oracle), so it is
			// resolved again once a site is set.
			if (site != null) InitDataEntityName();
		}

		/// <summary>
		/// When overrided in a derived class, builds the sql-expression of this object.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool res = false;

			if (this.Changed)
			{
				ISqlContainer container = GetSqlContainer();
				if (container != null) container.RegisterSql(this, this.FullName);
				res = true;
				// Cleared so later builds skip registration until the table changes again; an
				// unchanged table still counts as built.
				this.Changed = false;
			}
			else res = true;

			return res;
		}

		/// <summary>
		/// When overrided in a derived class, creates and return an instance of <see cref="ColumnSchema"/> class.
		/// </summary>
		protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
		{
			return new OleDbDeleteColumnSchema(schema, table as OleDbDeleteTable);
		}

		/// <summary>
		/// When overrided in a derived class, initializes the schema of the columns of the current table.
		/// </summary>
		protected override void InitColumnSchema()
		{
			bool refreshFlag = false;
			int refreshCount = 0;

			Column column = null;
			var columns = CreateColumnSchema(null, this);
			Dictionary<string, ColumnFieldInfo> schema = null;

			do
			{
				refreshFlag = false;
				schema = GetDataFactory().TableFactory.GetColumnFieldInfos(DataSchema);
				foreach (var info in schema.Values)
				{
					column = info.FieldInfo.GetValue(DataSchema) as Column;
					if (column == null)
					{
						// Only one rebuild is allowed: the first null column triggers
						// InitDataSchema and a full rescan, and a null column after that throws
						// instead of looping forever.
						if (refreshCount < 1)
						{
							GetDataFactory().TableFactory.InitDataSchema(DataSchema);

							refreshFlag = true;
							refreshCount++;

							// Drops the columns added before the null one, so the rescan does not
							// add them twice.
							columns.Clear();
							break;
						}
						else throw new InvalidOperationException(string.Format("Column schema {0} error ", info.FieldInfo.Name));
					}
					else columns.Add(column);
				}
			}
			while (refreshFlag);

			SetColumnSchema(columns);
		}

		/// <summary>
		/// When overrided in a derived class, initializes the data-entity-Name of the current table.
		/// </summary>
		protected override void InitDataEntityName()
		{
			if (DataSchema == null)
			{
				// Without a data schema the entity name is empty rather than null.
				_name = string.Empty;
				return;
			}

			OleDbSite sqlSite = GetSqlSite() as OleDbSite;
			if (sqlSite != null && sqlSite.ProviderID == DbProviderID.Oracle)
			{
				_name = GetDataFactory().TableFactory.GetDataEntityName(DataSchema).ToUpper();
			}
			else _name = GetDataFactory().TableFactory.GetDataEntityName(DataSchema);
		}

		#endregion
	}
}
