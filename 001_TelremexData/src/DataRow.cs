/*
 * Holds one row of values laid out by a column schema, and lets callers read and write them by
 * position, by Column or by Return. Values sit in an ArrayList that grows only when a position is
 * first written. Through ICustomTypeDescriptor, the row exposes each schema column as a property
 * descriptor, so data-binding code can treat columns as properties of the row.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;

namespace Telremex.Data {
	public class DataRow : ICustomTypeDescriptor {
		private DataColumnSchema tableSchema;
		
		private DataRowState rowState;
		
		private PropertyDescriptorCollection propertyDescriptorCollection;
		
		/// <summary>
		/// Can hold fewer entries than the schema has columns; positions past its end read as null
		/// until written.
		/// </summary>
		internal ArrayList columnValues;
		
		public object this[Column column] {
			get {
				// Maps the column to its position in the schema and then goes through the
				// positional indexer, so the same bounds check applies.
				return this[this.tableSchema.IndexOf(column)];
			}
			set {
				this[this.tableSchema.IndexOf(column)] = value;
			}
		}
		
		public object this[int index] {
			get {
				// Bounds come from the schema, not from the stored values, so a valid column that
				// has never been written still gets past this check.
				this.CheckColumnIndex(index);
				if ((index >= 0) && (index < this.columnValues.Count)) {
					return this.columnValues[index];
				}
				// Reached for a column inside the schema whose value was never written.
				return null;
			}
			set {
				this.CheckColumnIndex(index);
				// Pads the gap with nulls so the value lands at its schema position. For example,
				// with 1 stored value, setting index 3 adds nulls at 1 and 2, then the value at 3.
				if (index > this.columnValues.Count) {
					for (int i = this.columnValues.Count; i < index; i++) {
						this.columnValues.Add(null);
					}
					this.columnValues.Add(value);
				}
				else if (index == this.columnValues.Count) {
					this.columnValues.Add(value);
				}
				else if (index >= 0) {
					this.columnValues[index] = value;
				}
			}
		}
		
		public DataRowState DataRowState {
			get {
				return this.GetRowState();
			}
		}
		
		public object this[Return @return] {
			get {
				// Reads and writes through the column that the Return carries.
				return this[@return.Column];
			}
			set {
				this[@return.Column] = value;
			}
		}
		
		internal DataRow() : 
				this(null) {
		}
		
		internal DataRow(DataColumnSchema tableSchema) {
			this.Initialize();
			this.SetSchema(tableSchema);
			if ((tableSchema == null) || (tableSchema.Count < 1)) {
				this.columnValues = new ArrayList();
				return;
			}
			// Presizes the capacity only; Count stays 0 until values are written.
			this.columnValues = new ArrayList(tableSchema.Count);
		}
		
		private DataRowState GetRowState() {
			return this.rowState;
		}
		
		private void SetSchema(DataColumnSchema tableSchema) {
			if (this.tableSchema != tableSchema) {
				this.tableSchema = tableSchema;
			}
		}
		
		private void SetDataRowState(DataRowState rowState) {
			if (this.rowState != rowState) {
				this.rowState = rowState;
			}
		}
		
		internal Column FindColumn(string columnName) {
			Column column = null;
			if (!string.IsNullOrEmpty(columnName)) {
				Column tempColumn;
				// Scans every column without stopping early, so if several names match, the last
				// one wins.
				foreach (Column currentColumn  in this.tableSchema) {
					tempColumn = currentColumn;
					// Names match regardless of case, using invariant culture rules.
					if (tempColumn.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase)) {
						column = tempColumn;
					}
				}
			}
			return column;
		}
		
		private void Initialize() {
			// A new row starts with both of these flags set together.
			this.rowState = (Telremex.Data.DataRowState.Detached | Telremex.Data.DataRowState.Unchanged);
		}
		
		private void CheckColumnIndex(int index) {
			if (index < 0) {
				ExceptionHelper.ThrowArgumentOutOfRange("index", index);
			}
			if (index >= this.tableSchema.Count) {
				ExceptionHelper.ThrowArgumentOutOfRange("index", index);
			}
		}
		
		#region ICustomTypeDescriptor Members
		
		AttributeCollection ICustomTypeDescriptor.GetAttributes() {
			return new AttributeCollection(((Attribute[]) (null)));
		}
		
		string ICustomTypeDescriptor.GetClassName() {
			return null;
		}
		
		string ICustomTypeDescriptor.GetComponentName() {
			return null;
		}
		
		TypeConverter ICustomTypeDescriptor.GetConverter() {
			return null;
		}
		
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() {
			return null;
		}
		
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() {
			return null;
		}
		
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) {
			return null;
		}
		
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() {
			return new EventDescriptorCollection(((EventDescriptor[]) (null)));
		}
		
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) {
			return new EventDescriptorCollection(((EventDescriptor[]) (null)));
		}
		
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() {
			return ((ICustomTypeDescriptor) (this)).GetProperties(((Attribute[]) (null)));
		}
		
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) {
			if (this.propertyDescriptorCollection == null) {
				// Built once on the first call and cached. The attributes filter is ignored, and
				// columns added to the schema later are not reflected.
				int totalColumnCount = this.tableSchema.Count;
				PropertyDescriptor[] propertyDescriptors = new PropertyDescriptor[totalColumnCount];
				for (int index = 0; index < totalColumnCount; index++) {
					propertyDescriptors[index] = new DataRowColumnPropertyDescriptor(
								this, this.tableSchema, index, this.tableSchema[index]);
				}
				this.propertyDescriptorCollection = new PropertyDescriptorCollection(propertyDescriptors);
			}
			return this.propertyDescriptorCollection;
		}
		
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) {
			return this;
		}
		#endregion
	}
}
