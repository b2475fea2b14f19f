using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Acts as a group by ColumnCollection.
    /// </summary>
    public abstract class GroupByColumnCollection : SqlComponentContainerBase, IColumnCollection, IEnumerable
    {
        #region Protected members
        /// <summary>
        /// When overriding in a derived class, gets the count of items in columns.
        /// </summary>
        /// <returns>The count of items in columns.</returns>
        protected abstract int GetItemsCount();
        /// <summary>
        /// When overriding in a derived class, gets the column component for the column.
        /// </summary>
        /// <param name="column">The column to be retrieved for component.</param>
        /// <returns>The column component.</returns>
        protected abstract ColumnComponent GetColumnComponent(Column column);

        #endregion

        /// <summary>
        /// When overridden in a derived class, adds a column in the container.
        /// </summary>
        /// <param name="column">The column to be added to the container.</param>
        public abstract void Add(Column column);
        /// <summary>
        /// When overridden in a derived class, gets an enumerator object for enumerating the list.
        /// </summary>
        /// <returns>An enumerator object.</returns>
        public abstract IEnumerator GetEnumerator();
        /// <summary>
        /// When overridden in a derived class, removes all columns in the container.
        /// </summary>
        public abstract void Clear();
        /// <summary>
        /// When overridden in a derived class, removes a column from the container.
        /// </summary>
        /// <param name="column">The column to be removed.</param>
        /// <returns>True if the column is removed; otherwise, false.</returns>
        public abstract bool Remove(Column column);

        /// <summary>
        /// Gets the column component for specified column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColumnComponent this[Column column]
        {
            get
            {
                // The lookup is keyed by the Column object. How it is matched, and what happens
                // when a column is absent, are left to GetColumnComponent.
                return this.GetColumnComponent(column);
            }
        }

        #region IColumnCollection members

        /// <summary>
        /// The count is provided by the derived class. The base class keeps no list of its own.
        /// </summary>
        int IColumnCollection.Count
        {
            get
            {
                return this.GetItemsCount();
            }
        }
        IColumnComponent IColumnCollection.this[Column column]
        {
            get
            {
                return this.GetColumnComponent(column);
            }
        }

        #endregion
    }
}
