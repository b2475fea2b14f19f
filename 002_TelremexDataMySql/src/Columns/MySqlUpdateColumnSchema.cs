using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;

using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;
using Telremex.Data.MySql.Columns;

namespace Telremex.Data.MySql.Columns
{
    /// <summary>
    /// Schema for columns for MySQL update table.
    /// </summary>
	public class MySqlUpdateColumnSchema : ColumnSchema
	{
		#region Properties

        /// <summary>
        /// Gets column with given schema information.
        /// </summary>
        /// <param name="column">Schema for column.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlUpdateColumn this[Column column]
        {
            // The as cast yields null, rather than throwing, when the component found is not a
            // MySqlUpdateColumn.
            get { return GetColumnComponent(column) as MySqlUpdateColumn; }
        }

        /// <summary>
        /// Gets update table component for the columns.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MySqlUpdateTable Table
		{
			// Null when the owning table is not a MySqlUpdateTable.
			get { return GetTable() as MySqlUpdateTable; }
		}

		#endregion
		#region Constructors, Destructor

        /// <summary>
        /// Creates MySQL update column schema from source column schema.
        /// </summary>
		protected internal MySqlUpdateColumnSchema(ColumnSchema source, MySqlUpdateTable table)
            : base(source, table) { }

        /// <summary>
        /// Creates MySQL update column schema based on array of column schemas.
        /// </summary>
		protected internal MySqlUpdateColumnSchema(Column[] columns, MySqlUpdateTable table)
            : base(columns, table) { }

		#endregion
		#region Public Interface

        /// <summary>
        /// Determines whether the schema contains given column.
        /// </summary>
        /// <param name="column">Component to be found.</param>
        /// <returns>Result of the search.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new bool ContainsComponent(MySqlUpdateColumn column)
        {
            // This hides the base member rather than overriding it, so a call made through a
            // ColumnSchema reference binds to the base method.
            return base.ContainsComponent(column);
        }

        /// <summary>
        /// Copies the elements of the ColumnComponent to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from ColumnComponent. The array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new void CopyTo(MySqlUpdateColumn[] array, int arrayIndex)
        {
            // Hides the base member as above; index and length checks are left to the base method.
            base.CopyTo(array, arrayIndex);
        }

		#endregion
		#region Protected Interface

        /// <summary>
        /// Creates new MySQL column component.
        /// </summary>
        /// <param name="schema">Column schema.</param>
        /// <param name="table">MySQL table component.</param>
        /// <returns>New MySQL column component.</returns>
        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
		{
			// The cast on null picks the constructor overload that takes an ISqlContainer, so the
			// new column starts with no container. A table that is not a MySqlUpdateTable reaches
			// the constructor as null.
			return new MySqlUpdateColumn(schema, table as MySqlUpdateTable, (ISqlContainer)null);
		}

		#endregion
	}
}
