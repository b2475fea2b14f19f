using System.Collections;
using System.ComponentModel;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Provide a collection of components in SQL ORDER BY statement.
    /// This class is abstract.
    /// </summary>
    public abstract class OrderByColumnCollection : SqlComponentContainerBase, IColumnCollection
    {   
        #region Abstract methods

        /// <summary>
        /// Get the amount of items.
        /// </summary>
        /// <returns>
        /// The amount of items.
        /// </returns>
        protected abstract int GetItemsCount();

        /// <summary>
        /// Get the component of the specified column.
        /// </summary>
        /// <param name="column">
        /// Column for which the component is got.
        /// </param>
        /// <returns>
        /// The component of the specified column.
        /// </returns>
        protected abstract ColumnComponent GetColumnComponent(Column column);

        #endregion

        #region Interface of IColumnCollection

        /// <summary>
        /// Get the component of the specified column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColumnComponent this[Column column]
        {
            // In SqlOrderBy.ColumnCollection this gives null for a column that is not in the
            // collection.
            get { return GetColumnComponent(column); }
        }

        /// <summary>
        /// Count is reachable only through IColumnCollection, which is why SqlOrderBy.HasColumns
        /// casts to that interface.
        /// </summary>
        int IColumnCollection.Count
        {
            get { return GetItemsCount(); }
        }

        /// <summary>
        /// Returns the same component as the public indexer, typed as IColumnComponent.
        /// </summary>
        IColumnComponent IColumnCollection.this[Column column]
        {
            get { return GetColumnComponent(column); }
        }

        /// <summary>
        /// Add a column.
        /// </summary>
        /// <param name="column">
        /// Column to add.
        /// </param>
        public abstract void Add(Column column);

        /// <summary>
        /// Remove all columns.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Remove a column.
        /// </summary>
        /// <param name="column">
        /// Column to remove.
        /// </param>
        /// <returns>
        /// True if the column existed and removed successfully.
        /// </returns>
        public abstract bool Remove(Column column);

        /// <summary>
        /// Get the enumerator of columns.
        /// </summary>
        /// <returns>
        /// The enumerator of columns.
        /// </returns>
        public abstract IEnumerator GetEnumerator();

        #endregion
    }
}
