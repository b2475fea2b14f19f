/*
 * Represents the "*" column of a SELECT, built on the shared all-column marker. InitInstance
 * caches the container as an OracleSelectFromColumnCollection and names the column "*". The
 * constructor then expands that collection into concrete columns. ComponentSqlBuilder registers
 * the pending SQL only while Changed is set, and it reports success in either case.
 */
using System.Collections.Generic;
using System.Data.OracleClient;
using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    public sealed class OracleSelectAll : OracleSelectColumn
    {
        private OracleSelectFromColumnCollection _columnCollection = null;

        protected OracleSelectFromColumnCollection ColumnCollections
        {
            get
            {
                return _columnCollection;
            }
        }

        internal OracleSelectAll(OracleSelectTable table, ISqlContainer container)
            : base(Column.GetAllColumn(), table, container)
        {
            InitColumnCollections();
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                if (container != null)
                {
                    // Without a container nothing is registered, but the flag is still cleared
                    // below.
                    container.RegisterSql(this, _changedSql);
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

        protected override void InitInstance()
        {
            base.InitInstance();

            _columnCollection = this.GetSqlContainer() as OracleSelectFromColumnCollection;
            SetName("*");
        }

        private void InitColumnCollections()
        {
            if (ColumnCollections != null)
            {
                if (Table == null)
                {
                    // With no bound table, the collection is rebuilt from scratch with every
                    // column of each table it tracks, one AddRange per table.
                    ColumnCollections.Clear();

                    foreach(OracleSelectTable table in ColumnCollections.Tables)
                    {
                        ColumnCollections.AddRange(table.Columns.Schema);
                    }
                }
                else
                {
                    // With a bound table, only this column's own entry is swapped for that table's
                    // columns, and entries from other tables stay.
                    ColumnCollections.Remove(ColumnSchema);
                    ColumnCollections.AddRange(Table.Columns.Schema);
                }
            }
        }
    }
}
