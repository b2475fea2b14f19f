/*
 * Represents one column of a MySQL insert. Each constructor draws a fresh parameter identifier.
 * When the column has changed, building registers its backquoted name with the SQL container and
 * clears the changed flag.
 */
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns
{
	public class MySqlInsertColumn : ColumnComponent
	{
		protected internal MySqlInsertColumn(MySqlInsertColumn column, ISqlContainer container) : base(column, container)
		{
			InitInstance();
		}
		
		protected internal MySqlInsertColumn(MySqlInsertColumn column, ISqlContainer container, bool createChildren) : base(column, container, createChildren)
		{
			InitInstance();
		}
		
		protected internal MySqlInsertColumn(Column column, MySqlInsertTable table, ISqlContainer container) : base(column, table, container)
		{
			InitInstance();
		}
		
		protected internal MySqlInsertColumn(Column column, MySqlInsertTable table, ISqlContainer container, bool createChildren) : base(column, table, container, createChildren)
		{
			InitInstance();
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new MySqlInsertTable Table
		{
			get
			{
				// This is null when the base table is not a MySqlInsertTable.
				return GetTable() as MySqlInsertTable;
			}
			internal set
			{
				base.SetTable(value);
			}
		}
		
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			
			// Only a changed column registers its name. With no container, registration is skipped
			// but the build still succeeds, and both branches return true.
			if(Changed)
			{
				ISqlContainer container = GetSqlContainer();
				
				if(container != null)
				{
					container.RegisterSql(this, QuotedName);
				}
				
				result = true;
				Changed = false;
			}
			else
			{
				result = true;
			}
			
			return result;
		}
		
		
		internal string Identifier
		{
			get
			{
				return identifier;
			}
		}
		
		internal string QuotedName
		{
			get
			{
				// A Name of id yields `id`.
				return string.Format("`{0}`", Name);
			}
		}
		
		
		private string identifier = string.Empty;
		
		protected virtual void InitInstance()
		{
			
			// Each call takes the next name from UniqueNames.Parameter, so every instance gets its
			// own identifier.
			identifier = UniqueNames.Parameter.Next();
		}
	}
}
