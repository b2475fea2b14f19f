/*
 * Gives an insert table a column schema whose members are typed as OleDbInsertColumn and
 * OleDbInsertTable. The indexer and Table cast the base results with `as`. Base-typed
 * ContainsComponent and CopyTo are hidden from the editor and only forward to base, next to typed
 * overloads. CreateColumnComponent overrides the factory hook to build an OleDbInsertColumn for
 * each column.
 */
using System;
using System.Collections.Generic;

namespace Telremex.Data.OleDb
{
	public class OleDbInsertColumnSchema : Common.ColumnSchema
	{
		public new OleDbInsertColumn this[Column column]
		{
			get
			{
				// `as` gives null, not an exception, when the component found is not an
				// OleDbInsertColumn.
				return GetColumnComponent(column) as OleDbInsertColumn;
			}
		}

		public new OleDbInsertTable Table
		{
			get
			{
				return base.GetTable() as OleDbInsertTable;
			}
		}

		protected internal OleDbInsertColumnSchema(Common.ColumnSchema schema, OleDbInsertTable table)
			: base(schema, table)
		{
		}

		protected internal OleDbInsertColumnSchema(Column[] schema, OleDbInsertTable table)
			: base(schema, table)
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override bool ContainsComponent(Common.ColumnComponent column)
		{
			return base.ContainsComponent(column);
		}

		/// <summary>
		/// This overload lets callers pass an OleDbInsertColumn directly and calls the base check
		/// non-virtually.
		/// </summary>
		public bool ContainsComponent(OleDbInsertColumn column)
		{
			return base.ContainsComponent(column);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void CopyTo(Common.ColumnComponent[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		public void CopyTo(OleDbInsertColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		protected override Common.ColumnComponent CreateColumnComponent(Column schema, Common.TableComponent table)
		{
			// The table is cast with `as`, so a table that is not an OleDbInsertTable reaches the
			// column as null.
			return new OleDbInsertColumn(schema, table as OleDbInsertTable, null);
		}
	}
}
