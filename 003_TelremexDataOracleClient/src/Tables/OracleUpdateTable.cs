/*
 * Represents an Oracle table in update statements. It builds its column schema as an Oracle update
 * column schema and takes the Oracle data factory, which derives the table name from the data
 * schema. When the table has changed, it registers its upper-cased, double-quoted name with the
 * SQL container.
 */
namespace Telremex.Data.OracleClient.Tables
{
    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.OracleClient.Common;
    using Telremex.Data.OracleClient.Columns;
    using System;
    using System.ComponentModel;

    public class OracleUpdateTable : TableComponent
    {
        protected internal OracleUpdateTable(object entity, ISqlContainer container) : base(entity, container)
        {
        }

        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            return new OracleUpdateColumnSchema(schema, table as OracleUpdateTable);
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Returns true whether or not anything changed. A later call registers nothing unless
        /// Changed is set again.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (base.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                // With no container, nothing is registered, but the flag is still cleared and true
                // returned.
                if (container != null)
                {
                    container.RegisterSql(this, this.QuotedName);
                }
                result = true;
                base.Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        protected override void InitDataEntityName()
        {
            if (base._dataSchema == null)
            {
                base._name = string.Empty;
            }
            else
            {
                // For example, an entity name "Orders" becomes "ORDERS", so QuotedName yields
                // "\"ORDERS\"".
                base._name = ((DataEntityFactoryBase) this.GetDataFactory().TableFactory).GetDataEntityName(base._dataSchema).ToUpper();
            }
        }

        internal string QuotedName
        {
            get
            {
                // Oracle matches a quoted identifier exactly as written, so this relies on the
                // upper-casing in InitDataEntityName.
                return string.Format("\"{0}\"", base.Name);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleUpdateColumnSchema Columns
        {
            get
            {
                return this.GetColumnSchema() as OracleUpdateColumnSchema;
            }
        }
    }
}
