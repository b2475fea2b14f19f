/*
 * Represents the target table of an OLE DB delete statement, producing its bare name as SQL and
 * building an OleDbDeleteColumnSchema for its columns. As with the columns, SQL is pushed to the
 * ISqlContainer only while Changed is set.
 */
namespace Telremex.Data.OleDb {
    using System;
    using System.Data.OleDb;

    using Telremex.Data;
    using Telremex.Data.Common;

    public class OleDbDeleteTable : TableComponent {
        public OleDbDeleteColumnSchema Columns {
            get {
                return GetColumnSchema() as OleDbDeleteColumnSchema;
            }
        }

        internal string TableSql
        {
            get
            {
                return GetTableSql();
            }
        }

        protected internal OleDbDeleteTable(Object initializer, ISqlContainer sqlContainer) :
            base(initializer, sqlContainer) {
        }

        /// <summary>
        /// Always returns true; Changed is cleared after registration, or without registration when
        /// there is no container.
        /// </summary>
        protected override Boolean ComponentSqlBuilder() {
            Boolean result = false;
            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                if (container != null) {
                    container.RegisterSql(this, TableSql);
                }

                result = true;
                Changed = false;
            } else {
                result = true;
            }
            return result;
        }

        protected OleDbDataFactory GetDataFactory()
        {
            // Every table returns the single shared OleDbDataFactory instance.
            return OleDbDataFactory.Instance;
        }
        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table) {
            return new OleDbDeleteColumnSchema(schema, table as OleDbDeleteTable);
        }
        internal virtual string GetTableSql()
        {
            return Name;
        }
    }
}
