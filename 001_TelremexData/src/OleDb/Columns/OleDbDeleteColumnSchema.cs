using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Data.Common;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Columns
{
    /// <summary>
    /// Represents a collection of <see cref="OleDbDeleteColumn"/> objects.
    /// </summary>
    /// <example>This sample shows how to iterate the columns of the <see cref="OleDbTable.DeleteColumns"/> property.
    /// <code lang="CS" source="..\..\Examples\OleDb\Columns\OleDbDeleteColumn.cs" region="DeleteColumnsIterator" />
    /// <code lang="VB" source="..\..\Examples\OleDb\Columns\OleDbDeleteColumn.cs" region="DeleteColumnsIterator" />
    /// </example>
    public class OleDbDeleteColumnSchema : ColumnSchema
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="OleDbDeleteColumnSchema"/> class with the specified <see cref="ColumnSchema"/> and <see cref="OleDbDeleteTable"/> objects.
        /// </summary>
        protected internal OleDbDeleteColumnSchema(ColumnSchema schema, OleDbDeleteTable table)
            : base(schema, table) { }

        ///<summary>
        /// Initializes a new instance of the <see cref="OleDbDeleteColumnSchema"/> class with the specified <see cref="Column"/> array and <see cref="OleDbDeleteTable"/> objects.
        /// </summary>
        protected internal OleDbDeleteColumnSchema(Column[] schemas, OleDbDeleteTable table)
            : base(schemas, table) { }

        /// <summary>
        /// Gets the <see cref="OleDbDeleteColumn"/> object with the specified <see cref="Column"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbDeleteColumn this[Column column]
        {
            // The "as" cast gives null, not an exception, when the stored component is not an
            // OleDbDeleteColumn, so callers must check the result.
            get { return GetColumnComponent(column) as OleDbDeleteColumn; }
        }

        /// <summary>
        /// Gets the parent <see cref="OleDbDeleteTable"/> object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OleDbDeleteTable Table
        {
            // Returns null if the parent is not an OleDbDeleteTable.
            get { return GetTable() as OleDbDeleteTable; }
        }

        /// <summary>
        /// Determines whether a <see cref="OleDbDeleteColumn"/> is in the collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new bool ContainsComponent(OleDbDeleteColumn column)
        {
            // Because "new" hides the base member, a call through a ColumnSchema reference reaches
            // the base method, not this typed one.
            return base.ContainsComponent(column);
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new void CopyTo(OleDbDeleteColumn[] array, int arrayIndex)
        {
            // The typed signature only narrows the array type; copying is left to the base class.
            base.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Creates a column component.
        /// </summary>
        /// <param name="schema">The schema that defines the column's structure and data type.</param>
        /// <param name="table">The table containing the column.</param>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // The table is cast with "as", so a table of any other type reaches the
            // OleDbDeleteColumn constructor as null instead of throwing an InvalidCastException
            // here.
            return new OleDbDeleteColumn(schema, table as OleDbDeleteTable, null);
        }
    }
}
