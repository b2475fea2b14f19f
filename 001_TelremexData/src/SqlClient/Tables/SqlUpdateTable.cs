/*
 * Table component for update statements: it supplies the SQL data factory, builds its columns as
 * SqlUpdateColumnSchema and registers its bracketed name with its container.
 */
using System.ComponentModel;
using System.Data.SqlClient;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Columns;

namespace Telremex.Data.SqlClient.Tables
{
	public class SqlUpdateTable : TableComponent
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlUpdateColumnSchema Columns
		
{ get{ return GetColumnSchema() as SqlUpdateColumnSchema;}
}
		/// <summary>
		/// Formats Name inside square brackets, so a table named Orders gives [Orders].
		/// </summary>
		internal string UpdateTableName
		
{ get{ return string.Format("[{0}]", Name);}
}

		protected internal SqlUpdateTable(object name, ISqlContainer container):base(name, container)
		
{}

		protected override DataFactory GetDataFactory()
		
{ return SqlDataFactory.Instance;}

		/// <summary>
		/// Registers the bracketed name only when Changed is set, then clears Changed so a repeat
		/// call registers nothing. With no container the flag is still cleared, and both branches
		/// return true.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool complete = false;
			if(Changed)
			
{
				ISqlContainer container = GetSqlContainer();
				if(container != null)
				
{
					container.RegisterSql(this, UpdateTableName);
				}

				complete = true;
				Changed = false;
			}
			else
			
{
				complete = true;
			}
			return complete;
		}

		protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
		
{ return new SqlUpdateColumnSchema(schema, table as SqlUpdateTable);}
	}
}
