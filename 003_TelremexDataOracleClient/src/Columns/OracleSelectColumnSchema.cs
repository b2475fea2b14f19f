namespace Telremex.Data.OracleClient.Columns
{
	using System;
	using System.ComponentModel;
	using Telremex.Data.Common;
	using Telremex.Data.OracleClient.Tables;

	/// <summary>Oracle selecd columns of a column schema of a table.</summary>
    public class OracleSelectColumnSchema : ColumnSchema
	{
		/// <summary>
		/// Hides the base indexer to return the Oracle select column type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public new OracleSelectColumn this[Column column]
		{
			get
			{
				// The as cast yields null instead of throwing when the component found is not an
				// OracleSelectColumn.
				return base.GetColumnComponent(column) as OracleSelectColumn;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new OracleSelectTable Table
		{
			get
			{
				// Null when the table held by the base is not an OracleSelectTable.
				return base.GetTable() as OracleSelectTable;
			}
		}

		#region Constructors
		protected internal OracleSelectColumnSchema(Column[] schema, OracleSelectTable table): base(schema, table) {}

		protected internal OracleSelectColumnSchema(ColumnSchema schema, OracleSelectTable table): base(schema, table) {}
		#endregion

		#region Add Columns
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool ContainsComponent(OracleSelectColumn column)
		{
			return base.ContainsComponent(column);
		}

		/// <summary>
		/// Copies the elements of the collection component to an array,
		/// starting at a particular array index.
		/// </summary>
		/// <param name="array">
		/// The one-dimensional array that is the destination of the elements copied from the
		/// collection component. The array must have zero-based indexing.
		/// </param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo(OracleSelectColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		protected override ColumnComponent CreateColumnComponent (Column schema, TableComponent table) {
			// Every column this schema creates is an OracleSelectColumn; a table of another type
			// is passed on as null.
			return new OracleSelectColumn(schema, table as OracleSelectTable, null);
		}
		#endregion
	}
}
