using System;
using System.ComponentModel;
using System.Xml.Schema;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Columns;

namespace Telremex.Data.SqlClient.Columns
{
    /// <summary>
    /// Represents the collection of SqlSelectColumn components.
    /// </summary>
    public class SqlSelectColumnSchema : ColumnSchema
    {
        /// <summary>
        /// Gets the component of a specific column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new SqlSelectColumn this[Column column] { get { return GetColumnComponent(column) as SqlSelectColumn; } }

        /// <summary>
        /// Gets the table that owns this columns collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlSelectTable Table { get { return GetTable() as SqlSelectTable; } }

        /// <summary>
        /// Initializes an instance of the <see cref="SqlSelectColumnSchema"/> class.
        /// </summary>
        protected internal SqlSelectColumnSchema(ColumnSchema schema, SqlSelectTable table)
            : base(schema, table)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="SqlSelectColumnSchema"/> class.
        /// </summary>
        protected internal SqlSelectColumnSchema(Column[] columns, SqlSelectTable table)
            : base(columns, table)
        {
        }

        /// <summary>
        /// Determines whether the collection contains a specific <see cref="SqlSelectColumn"/> component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ContainsComponent(SqlSelectColumn column)
        {
            // Narrows the accepted type to SqlSelectColumn and leaves the check itself to the base
            // collection.
            return base.ContainsComponent(column);
        }

        /// <summary>
        /// Copies the entire collection to a one-dimensional array, starting at the specified destination array index.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void CopyTo(SqlSelectColumn[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Every component made here is a SqlSelectColumn; the indexer and Table use "as" casts, so
        /// any other component type would make them return null instead of throwing.
        /// </summary>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // When table is not a SqlSelectTable, the "as" cast passes null rather than throwing.
            // The cast on null fixes the compile-time type of the container argument.
            return new SqlSelectColumn(schema, (table as SqlSelectTable), (ISqlContainer)null);
        }
    }
}
