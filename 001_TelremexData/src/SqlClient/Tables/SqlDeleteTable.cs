/*
 * Models a table in a SQL delete statement: when it is marked changed, it registers its bracketed
 * name with its SQL container. It also gives its base component a delete-specific column schema
 * and the SQL data factory.
 */
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Tables
{
    public class SqlDeleteTable:TableComponent
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlDeleteColumnSchema Columns
        {
            get
            {
                return GetColumnSchema() as SqlDeleteColumnSchema;
            }
        }

        internal string qualifiedTableName
        {
            get
            {
                // Wraps the name in square brackets, so a table named Order Items becomes [Order
                // Items].
                return string.Format("[{0}]", Name);
            }
        }

        protected internal SqlDeleteTable(object database, ISqlContainer container)
            : base(database, container)
        {
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool returnValue = false;
            // Clearing Changed after registering means later builds don't register the name again
            // until the table changes. Both branches return true, even when there is no container.
            if (Changed)
            {
                ISqlContainer tmp = GetSqlContainer();
                if (tmp != null)
                {
                    tmp.RegisterSql(this, qualifiedTableName);
                }
                returnValue = true;
                Changed = false;
            }
            else
            {
                returnValue = true;
            }
            return returnValue;
        }

        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            // Passes this table so the new column schema is tied to its delete table.
            return new SqlDeleteColumnSchema(schema,table as SqlDeleteTable);
        }
    }
}
