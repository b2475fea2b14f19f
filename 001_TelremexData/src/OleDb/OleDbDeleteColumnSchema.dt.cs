/*
 * Holds the set of delete columns for an OleDbDeleteTable and exposes them through
 * OleDbDeleteColumn types. The base-typed ContainsComponent and CopyTo overrides are hidden from
 * editors and simply defer to the base, typed overloads do the same for callers, and new column
 * components come from CreateColumnComponent.
 */
namespace Telremex.Data.OleDb {
    using System;
    using System.ComponentModel;
    using System.Data.OleDb;

    using Telremex.Data;
    using Telremex.Data.Common;

    public class OleDbDeleteColumnSchema : ColumnSchema {
        public OleDbDeleteColumn this[Column column] {
            get {
                // Returns null whenever the base lookup yields something that is not an
                // OleDbDeleteColumn.
                return GetColumnComponent(column) as OleDbDeleteColumn;
            }
        }

        public new OleDbDeleteTable Table {
            get {
                return GetTable() as OleDbDeleteTable;
            }
        }

        protected internal OleDbDeleteColumnSchema(ColumnSchema original, OleDbDeleteTable table) :
            base(original, table) {
        }
        protected internal OleDbDeleteColumnSchema(Column[] schema, OleDbDeleteTable table) :
            base(schema, table) {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Boolean ContainsComponent(ColumnComponent column) {
            return base.ContainsComponent(column);
        }
        public Boolean ContainsComponent(OleDbDeleteColumn column) {
            return base.ContainsComponent(column);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void CopyTo(ColumnComponent[] array, Int32 arrayIndex) {
            base.CopyTo(array, arrayIndex);
        }
        public void CopyTo(OleDbDeleteColumn[] array, Int32 arrayIndex) {
            base.CopyTo(array, arrayIndex);
        }
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // Columns made here get a null SQL container, so their ComponentSqlBuilder registers
            // no SQL; a table of another type becomes a null table.
            return new OleDbDeleteColumn(schema, table as OleDbDeleteTable, null);
        }
    }
}
