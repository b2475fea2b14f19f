/*
 * Stands for the target table of a SQL Server delete and exposes its columns as a
 * SqlDeleteColumnSchema. When built, it registers its bracket-quoted name with the surrounding SQL
 * container. The base class supplies Name, Changed and the container.
 */
namespace Telremex.Data.SqlClient
{
	using System;
	using Telremex.Data.Common;

    public class SqlDeleteTable : TableComponent
    {
		public new SqlDeleteColumnSchema Columns
		{
			get
			{
				return GetColumnSchema() as SqlDeleteColumnSchema;
			}
		}

		internal string QuotedName
		{
			get
			{
				// A name of Orders becomes [Orders]; brackets already inside the name are not
				// escaped.
				return String.Format("[{0}]", Name);
			}
		}

        protected internal SqlDeleteTable(object table, ISqlContainer container) : base(table, container) {}

        protected override bool ComponentSqlBuilder()
        {
            Boolean result = false;
            if (Changed)
            {
                ISqlContainer sqlContainer = GetSqlContainer();
                if (sqlContainer != null)
                {
                    // Registration is skipped when there is no container, but the table is still
                    // treated as built.
                    sqlContainer.RegisterSql(this, QuotedName);
                }
                result = true;
                // Clearing Changed means later builds skip registration until the table changes
                // again.
                Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        protected SqlDataFactory GetDataFactory() 
        {
            return SqlDataFactory.Instance;
        }

        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            return new SqlDeleteColumnSchema(schema, table as SqlDeleteTable);
        }
    }
}
