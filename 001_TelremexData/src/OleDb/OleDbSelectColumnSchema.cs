/*
 * Gives an OLE DB select table a column collection whose members come back typed as
 * OleDbSelectColumn. The base ColumnSchema stores and looks up the columns. This class narrows the
 * indexer and Table with "as" casts, hides the base-typed ContainsComponent and CopyTo from
 * editors while adding typed overloads, and builds each column through the factory hook.
 */
namespace Telremex.Data.OleDb
{
	using System;
	using System.ComponentModel;
	using Telremex.Data.Common;

    public class OleDbSelectColumnSchema : ColumnSchema
    {
		public new OleDbSelectColumn this[Column column]
		{
			get
			{
				// Returns null rather than throwing when the stored component is not an
				// OleDbSelectColumn.
				return GetColumnComponent(column) as OleDbSelectColumn;
			}
		}

		public new OleDbSelectTable Table
		{
			get
			{
				return GetTable() as OleDbSelectTable;
			}
		}

        protected internal OleDbSelectColumnSchema(ColumnSchema schema, OleDbSelectTable table) : base(schema, table) {}

        protected internal OleDbSelectColumnSchema(Column[] schema, OleDbSelectTable table) : base(schema, table) {}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ContainsComponent(ColumnComponent column)
		{
			return base.ContainsComponent(column);
		}

		public bool ContainsComponent(OleDbSelectColumn column)
		{
			return base.ContainsComponent(column);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void CopyTo(ColumnComponent[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		public void CopyTo(OleDbSelectColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

        /// <summary>
        /// Runs once for each Column; a table that is not an OleDbSelectTable reaches the new
        /// column as null.
        /// </summary>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            return new OleDbSelectColumn(schema, table as OleDbSelectTable, null);
        }
    }
}
