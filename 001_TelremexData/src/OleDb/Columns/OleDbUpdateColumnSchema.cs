/*
 * Narrows a generic column schema to OLE DB update columns. The indexer, Table, ContainsComponent
 * and CopyTo hide base members with typed versions that forward to the base class. The
 * CreateColumnComponent override makes the base build OleDbUpdateColumn instances as its
 * components.
 */
using System;
using System.ComponentModel;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb.Columns
{
    public class OleDbUpdateColumnSchema : ColumnSchema
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbUpdateColumn this[Column column]
        {
            // The as cast yields null instead of throwing when the stored component is not an
            // OleDbUpdateColumn.
            get { return GetColumnComponent(column) as OleDbUpdateColumn; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OleDbUpdateTable Table
        {
            get { return GetTable() as OleDbUpdateTable; }
        }

        protected internal OleDbUpdateColumnSchema(ColumnSchema schema, OleDbUpdateTable table) : base(schema, table) { }
        protected internal OleDbUpdateColumnSchema(Column[] columns, OleDbUpdateTable table) : base(columns, table) { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new bool ContainsComponent(OleDbUpdateColumn column)
        {
            return base.ContainsComponent(column);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new void CopyTo(OleDbUpdateColumn[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // A table that is not an OleDbUpdateTable reaches the new column as null through the
            // as cast.
            return new OleDbUpdateColumn(schema, table as OleDbUpdateTable, null);
        }
    }
}
