namespace Telremex.Data.OracleClient {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using Telremex.Data.Common;
	
	/// <summary>
	/// Represents a schema of an Oracle database column.
	/// </summary>
	public class OracleSelectColumnSchema : ColumnSchema {
		/// <summary>
		/// Indexer.
		/// </summary>
		//	@param column column.
		public OracleSelectColumn this[Column column] {
			get {
				// The cast gives null both when the column has no component here and when the
				// component is not an OracleSelectColumn.
				return this.GetColumnComponent(column) as OracleSelectColumn;
			}
		} // end-this
		
		/// <summary>
		/// Gets a reference that represents the relational database table.
		/// </summary>
		public OracleSelectTable Table {
			get {
				// The cast gives null if the base table is not an OracleSelectTable; the
				// constructors here only pass one in.
				return this.GetTable() as OracleSelectTable;
			}
		} // end-Table
		
		/// <summary>
		/// Initializes a new instance of the <see cref="OracleSelectColumnSchema"/> class that is empty
		/// and belongs to the specified <see cref="OracleSelectTable"/>.
		/// </summary>
		//	@param schema a schema.
		//	@param table table or view.
		protected internal OracleSelectColumnSchema(ColumnSchema schema, OracleSelectTable table) : base(schema, table) {
		} // end-OracleSelectColumnSchema
		
		/// <summary>
		/// Initializes a new instance of the <see cref="OracleSelectColumnSchema"/> class that contains
		/// elements copied from the specified <see cref="Column"/> array and
		/// belongs to the specified <see cref="OracleSelectTable"/>.
		/// </summary>
		//	@param columns an array of the <see cref="Column"/> whose elements are copied.
		//	@param table table or view.
		protected internal OracleSelectColumnSchema(Column[] columns, OracleSelectTable table) : base(columns, table) {
		} // end-OracleSelectColumnSchema
		
		/// <summary>
		/// Determines whether the <see cref="OracleSelectColumnSchema"/> contains a specific element.
		/// <note type="implementnotes">
		///		Parameter types added as another specification since empty does not exist in the .NET Framework data provider.
		/// </note>
		/// </summary>
		//	@param column column.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ContainsComponent(ColumnComponent column) {
			return base.ContainsComponent(column);
		} // end-ContainsComponent
		
		/// <summary>
		/// Determines whether the <see cref="OracleSelectColumnSchema"/> contains a specific element.
		/// <note type="implementnotes">
		///		Parameter types added as another specification since empty does not exist in the .NET Framework data provider.
		/// </note>
		/// </summary>
		//	@param column column.
		public bool ContainsComponent(OracleSelectColumn column) {
			// This typed overload passes the OracleSelectColumn to the same base check as the
			// hidden override, so both give the same result.
			return base.ContainsComponent(column);
		} // end-ContainsComponent
		
		/// <summary>
		/// Copies the elements of the <see cref="OracleSelectColumnSchema"/> to an <see cref="T:Telremex.Data.Common.ColumnComponent[]"/>,
		/// starting at a particular System.Array index.
		/// <note type="implementnotes">
		///		Parameter types added as another specification since empty does not exist in the .NET Framework data provider.
		/// </note>
		/// </summary>
		//	@param array an array.
		//	@param arrayIndex array index.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void CopyTo(ColumnComponent[] array, int arrayIndex) {
			base.CopyTo(array, arrayIndex);
		} // end-CopyTo
		
		/// <summary>
		/// Copies the elements of the <see cref="OracleSelectColumnSchema"/> to an <see cref="T:Telremex.Data.Common.ColumnComponent[]"/>,
		/// starting at a particular System.Array index.
		/// <note type="implementnotes">
		///		Parameter types added as another specification since empty does not exist in the .NET Framework data provider.
		/// </note>
		/// </summary>
		//	@param array an array.
		//	@param arrayIndex array index.
		public void CopyTo(OracleSelectColumn[] array, int arrayIndex) {
			// The typed array passes straight to the base copy, because array covariance lets an
			// OracleSelectColumn[] stand as a ColumnComponent[]. Storing a component of another
			// type into it would throw ArrayTypeMismatchException.
			base.CopyTo(array, arrayIndex);
		} // end-CopyTo
		
		/// <summary>
		/// Creates the <see cref="ColumnComponent"/> based on the specified <see cref="Column"/> and belonging to
		/// the specified <see cref="TableComponent"/>.
		/// </summary>
		//	@param schema a schema.
		//	@param table table or view.
		//	@return column component of the Oracle database.
		protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table) {
			// Each column gets a new OracleSelectColumn bound to this schema's table. The cast
			// yields null if the table is not an OracleSelectTable, and the third argument is
			// always null here.
			return new OracleSelectColumn(schema, table as OracleSelectTable, null);
		} // end-CreateColumnComponent
		
		/// <summary>
		/// Adds an object to the end of the <see cref="OracleSelectColumnSchema"/>.
		/// </summary>
		//	@param child child object.
		internal void Add(Column child) {
			// Add, Clear and Remove are internal, so code outside the assembly sees the schema as
			// read-only.
			base.Add(child);
		} // end-Add
		
		/// <summary>
		/// Removes all items from the <see cref="OracleSelectColumnSchema"/>.
		/// </summary>
		internal void Clear() {
			base.Clear();
		} // end-Clear
		
		/// <summary>
		/// Removes the first occurrence of an object from the <see cref="OracleSelectColumnSchema"/>.
		/// </summary>
		//	@param child child object.
		//	@return <c>true</c> if child object is removed successfully;
		//			otherwise, <c>false</c>. This method also returns
		//			<c>false</c> if child object is not found in
		//			the original <see cref="OracleSelectColumnSchema"/>.
		internal bool Remove(Column child) {
			// Only the first matching entry is removed; false means the column was not present and
			// the schema is unchanged.
			return base.Remove(child);
		} // end-Remove
	} // end-OracleSelectColumnSchema
} // end-Telremex.Data.OracleClient
