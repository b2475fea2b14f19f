namespace Telremex.Data.SqlClient
{
	using System;
	using System.ComponentModel;
	using Telremex.Data.Common;

    /// <summary>
    /// Gives a SQL Server select table a column collection whose members come back typed as
    /// SqlSelectColumn. The base ColumnSchema stores and looks up the columns. This class narrows
    /// the indexer and Table with "as" casts, hides the base-typed ContainsComponent and CopyTo
    /// while adding typed overloads, and creates each column.
    /// </summary>
    public class SqlSelectColumnSchema : ColumnSchema
    {
		public new SqlSelectColumn this[Column column]
		{
			get
			{
				// Returns null instead of throwing when the component found is not a
				// SqlSelectColumn.
				return GetColumnComponent(column) as SqlSelectColumn;
			}
		}

		public new SqlSelectTable Table
		{
			get
			{
				return GetTable() as SqlSelectTable;
			}
		}

        protected internal SqlSelectColumnSchema(ColumnSchema schema, SqlSelectTable table) : base(schema, table) {}

        protected internal SqlSelectColumnSchema(Column[] schema, SqlSelectTable table) : base(schema, table) {}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ContainsComponent(ColumnComponent column)
		{
			return base.ContainsComponent(column);
		}

		public bool ContainsComponent(SqlSelectColumn column)
		{
			return base.ContainsComponent(column);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void CopyTo(ColumnComponent[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		public void CopyTo(SqlSelectColumn[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

        /// <summary>
        /// Runs once for each Column; a table that is not a SqlSelectTable reaches the new column
        /// as null.
        /// </summary>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            return new SqlSelectColumn(schema, table as SqlSelectTable, null);
        }
    }
}
