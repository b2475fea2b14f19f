namespace Telremex.Data.OleDb
{
    using System;
    using System.ComponentModel;
    using Telremex.Data.Common;

    /// <summary>
    /// Represenents a schema collection of the columns that can be updated by OLE DB provider.
    /// </summary>
    public class OleDbUpdateColumnSchema : ColumnSchema
    {
        #region Properties
        /// <summary>
        /// Retrieve the update column object with the specified table column.
        /// </summary>
        /// <value>The update column component.</value>
        public OleDbUpdateColumn this[Column column] { get { return this.GetColumnComponent(column) as OleDbUpdateColumn; } }

        /// <summary>
        /// Retrieve the update table object which the collection associates.
        /// </summary>
        /// <value>The update table component.</value>
        public OleDbUpdateTable Table { get { return this.GetTable() as OleDbUpdateTable; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Construct a new update column schema based on an existing column schema for 
        /// the passed in update table component.
        /// </summary>
        /// <param name="schema">The column schema to be based on.</param>
        /// <param name="table">The update table component.</param>
        protected internal OleDbUpdateColumnSchema(ColumnSchema schema, OleDbUpdateTable table) :
            base(schema, table)
        { }

        /// <summary>
        /// Construct a new update column schema based on the specified columns for 
        /// the passed in update table component.
        /// </summary>
        /// <param name="columns">The array of columns to be updated.</param>
        /// <param name="table">The update table component.</param>
        protected internal OleDbUpdateColumnSchema(Column[] columns, OleDbUpdateTable table) :
            base(columns, table)
        { }
        #endregion

        #region Methods
        /// <summary>
        /// Determines whether the schema contains any value for a specified update column.
        /// </summary>
        /// <param name="column">The specified update column to locate in the schema.</param>
        /// <returns>true if the schema contains any value; otherwise, false.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ContainsComponent(ColumnComponent column) { return base.ContainsComponent(column); }

        /// <summary>
        /// Determines whether the schema contains any value for a specified update column.
        /// </summary>
        /// <param name="column">The specified update column to locate in the schema.</param>
        /// <returns>true if the schema contains any value; otherwise, false.</returns>
        public bool ContainsComponent(OleDbUpdateColumn column) { return base.ContainsComponent(column); }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the update columns. The array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void CopyTo(ColumnComponent[] array, int arrayIndex) { base.CopyTo(array, arrayIndex); }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the update columns. The array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(OleDbUpdateColumn[] array, int arrayIndex) { base.CopyTo(array, arrayIndex); }

        /// <summary>
        /// Create the update column component for the specified column schema.
        /// </summary>
        /// <returns>The new update column component.</returns>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // The third argument is passed as null, so the component is created without a
            // container; it is a schema entry only, and adding it to an update collection happens
            // separately through the collection's own Add path.
            return new OleDbUpdateColumn(schema, table as OleDbUpdateTable, null);
        }
        #endregion
    }
}
