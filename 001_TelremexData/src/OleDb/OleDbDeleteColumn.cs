/*
 * Represents one column of an OLE DB delete statement and turns it into SQL text for its
 * container. The column's SQL is its bare name, produced only while the column belongs to an
 * OleDbDeleteTable. ComponentSqlBuilder pushes that text to the ISqlContainer only when the column
 * is marked changed.
 */
namespace Telremex.Data.OleDb {
    using System;
    using System.Data.OleDb;

    using Telremex.Data;
    using Telremex.Data.Common;

    public class OleDbDeleteColumn : ColumnComponent {
        public OleDbDeleteTable Table {
            get {
                // The cast yields null when the owning table is another TableComponent type, which
                // makes GetColumnSql return an empty string.
                return GetTable() as OleDbDeleteTable;
            }
            internal set {
                SetTable(value);
            }
        }
        internal string ColumnSql
        {
            get
            {
                return GetColumnSql();
            }
        }

        protected internal OleDbDeleteColumn(OleDbDeleteColumn original, ISqlContainer sqlContainer) :
            base(original, sqlContainer) {
        }
        protected internal OleDbDeleteColumn(OleDbDeleteColumn original, ISqlContainer sqlContainer, Boolean deep) :
            base(original, sqlContainer, deep) {
        }
        protected internal OleDbDeleteColumn(Column schema, OleDbDeleteTable table, ISqlContainer sqlContainer) :
            base(schema, table, sqlContainer) {
        }
        protected internal OleDbDeleteColumn(Column schema, OleDbDeleteTable table, ISqlContainer sqlContainer, Boolean cloned) :
            base(schema, table, sqlContainer, cloned) {
        }

        /// <summary>
        /// Always returns true; registers the SQL only when Changed is set, then clears the flag so
        /// repeat calls register nothing until the column changes again, even when no container was
        /// there to receive the text.
        /// </summary>
        protected override Boolean ComponentSqlBuilder() {
            Boolean result = false;

            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                if (container != null) {
                    container.RegisterSql(this, ColumnSql);
                }

                result = true;
                Changed = false;
            } else {
                result = true;
            }

            return result;
        }

        internal virtual String GetColumnSql()
        {
            if (this.Table != null)
            {
                return Name;
            }
            return string.Empty;
        }
    }
}
