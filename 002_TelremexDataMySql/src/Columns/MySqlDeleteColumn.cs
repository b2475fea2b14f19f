/*
 * Represents one column of a MySQL DELETE statement, linked to a MySqlDeleteTable through the base
 * ColumnComponent. When its Changed flag is set, ComponentSqlBuilder hands the backquoted name to
 * the enclosing ISqlContainer and clears the flag, so a later build without changes registers
 * nothing yet still succeeds.
 */
using System;
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns {
    public class MySqlDeleteColumn : ColumnComponent {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlDeleteTable Table {
            // The "as" cast yields null when the stored table is not a MySqlDeleteTable.
            get { return GetTable() as MySqlDeleteTable; }
            internal set { SetTable(value); }
        }

        internal virtual string TableSql {
            // Example: a column named id yields `id`.
            get { return String.Format("`{0}`", Name); }
        }

        protected internal MySqlDeleteColumn(MySqlDeleteColumn caColumn, ISqlContainer sbParent)
            : base(caColumn, sbParent)
        { }
        protected internal MySqlDeleteColumn (MySqlDeleteColumn caColumn, ISqlContainer sbParent,
                                              Boolean bReference)
            : base(caColumn, sbParent, bReference)
        { }

        protected internal MySqlDeleteColumn(Column cColumn, MySqlDeleteTable mdtTable, ISqlContainer sbParent)
            : base(cColumn, mdtTable, sbParent)
        { }
        protected internal MySqlDeleteColumn(Column cColumn, MySqlDeleteTable mdtTable, ISqlContainer sbParent,
                                             Boolean bReference)
            : base(cColumn, mdtTable, sbParent, bReference)
        { }

        protected override Boolean ComponentSqlBuilder() {
            Boolean bResult = false;

            if (Changed) {
                ISqlContainer sbContainer = GetSqlContainer();

                // With no container, nothing is registered, yet Changed is still cleared and true
                // returned.
                if (sbContainer != null) {
                    sbContainer.RegisterSql(this, TableSql);
                }

                bResult = true;
                Changed = false;
            } else {
                bResult = true;
            }

            return bResult;
        }
    }
}
