/*
 * Registers a table that has pending changes with its SQL container, keyed by the table name in
 * square brackets, and gives it an insert-specific column schema. Building returns true in both
 * branches.
 */
using System;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    public class SqlInsertTable : TableComponent
    {
        public SqlInsertColumnSchema Columns
        {
            get
            {
                // The as-cast yields null if the base returns a schema of another type.
                return this.GetColumnSchema() as SqlInsertColumnSchema;
            }
        }

        internal string XmlComponentTypeName
        {
            get
            {
                // For a Name of Orders this gives [Orders].
                return String.Format(@"[{0}]", this.Name);
            }
        }

        protected internal SqlInsertTable(object table, ISqlContainer container)
            : base(table, container)
        { }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this, this.XmlComponentTypeName);
                }

                // Changed is cleared even when no container was found, so that change is never
                // registered by a later build.
                result = true;
                this.Changed = false;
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
            return new SqlInsertColumnSchema(schema, table as SqlInsertTable);
        }
    }
}
