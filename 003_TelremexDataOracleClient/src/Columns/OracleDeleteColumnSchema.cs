/*
 * Narrows the shared column schema to delete-table columns: lookups and the owning table come back
 * cast to the Oracle delete types, and new components are built as OracleDeleteColumn.
 */
using System;
using System.ComponentModel;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns {
    public class OracleDeleteColumnSchema : Telremex.Data.Common.ColumnSchema {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleDeleteColumn this[Column column] {
            get {
                // The as cast yields null, not an exception, when the stored component is missing
                // or of another type.
                return GetColumnComponent(column) as OracleDeleteColumn;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleDeleteTable Table {
            get {
                // Null if the base holds a table that is not an OracleDeleteTable.
                return GetTable() as OracleDeleteTable;
            }
        }

        protected internal OracleDeleteColumnSchema(Telremex.Data.Common.ColumnSchema columns, OracleDeleteTable table)
            : base(columns, table) {
        }

        protected internal OracleDeleteColumnSchema(Column[] columns, OracleDeleteTable parent)
            : base(columns, parent) {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ContainsComponent(OracleDeleteColumn column) {
            return base.ContainsComponent(column);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void CopyTo(OracleDeleteColumn[] array, int arrayIndex) {
            base.CopyTo(array, arrayIndex);
        }

        protected override Telremex.Data.Common.ColumnComponent CreateColumnComponent(Column schema, Telremex.Data.Common.TableComponent table) {
            // A table of any other type reaches the new column as null, and the third argument is
            // always null.
            return new OracleDeleteColumn(schema, table as OracleDeleteTable, null);
        }
    }
}
