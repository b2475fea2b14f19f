/*
 * Represents a table in an INSERT statement. It builds its column set as an
 * OracleInsertColumnSchema and registers its base Name with its container each time it is built
 * while marked changed.
 */
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    public class OracleInsertTable : TableComponent
    {
        public OracleInsertColumnSchema Columns
        {
            get { return GetColumnSchema() as OracleInsertColumnSchema; }
        }

        internal string TableName
        {
            get { return GetTableName(); }
        }

        protected internal OracleInsertTable(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
        }

        /// <summary>
        /// Always returns true. When Changed, it registers the table name with the container, if
        /// there is one, then clears Changed so repeated builds register nothing new.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this, this.TableName);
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

        protected OracleDataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Called by the base to create the column set. The table is passed down through an as
        /// cast, so a table of another type reaches the schema as null.
        /// </summary>
        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            return new OracleInsertColumnSchema(schema, table as OracleInsertTable);
        }

        internal virtual string GetTableName()
        {
            return base.Name;
        }
    }
}
