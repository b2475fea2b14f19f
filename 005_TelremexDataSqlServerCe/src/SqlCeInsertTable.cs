/*
 * A SQL Server Compact table component that supplies the SqlCe data factory, builds its column
 * schema as a SqlCeInsertColumnSchema, and registers its bracketed name with the SQL container
 * whenever it has changed.
 */
using System.Data.Common;
using System.Data.SqlServerCe;
using Telremex;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Common;

namespace Telremex.Data.SqlServerCe
{
    public class SqlCeInsertTable : TableComponent
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public SqlCeInsertColumnSchema Columns
        {
            // Because of the `as` cast, this yields null when the base column schema is not a
            // SqlCeInsertColumnSchema.
            get { return GetColumnSchema() as SqlCeInsertColumnSchema; }
        }

        internal string Name
        {
            get
            {
                // Brackets the base name, so a base name of Orders becomes [Orders].
                return string.Format("[{0}]", base.Name);
            }
        }

        protected internal SqlCeInsertTable(object schema, ISqlContainer container)
            : base(schema, container)
        {
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            // Changed is cleared even when no container exists, so later calls skip registration
            // until Changed is set again. Both branches return true.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this as ISqlComponent, Name);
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

        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            return new SqlCeInsertColumnSchema(schema, table as SqlCeInsertTable);
        }
    }
}
