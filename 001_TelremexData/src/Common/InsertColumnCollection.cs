/*
 * Base for the column list of an INSERT statement. Its public indexer, Schema property and
 * IColumnCollection members are not implemented here but forward to protected abstract hooks, so a
 * subclass supplies the storage and the lookup.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace Telremex.Data.Common
{
    /// <summary>
    /// INSERT 语句的字段集合。
    /// </summary>
    public abstract class InsertColumnCollection : SqlComponentContainerBase, IColumnCollection
    {
        #region Members

        public abstract void All();

        protected abstract int GetItemsCount();
        protected abstract ColumnComponent GetColumnComponent(Column column);
        protected abstract Column[] GetColumnSchema();
        public abstract void Add(Column column);
        public abstract void Clear();
        public abstract bool Remove(Column column);
        public abstract IEnumerator GetEnumerator();

        #endregion

        #region Properties

        /// <summary>
        /// The lookup is delegated to GetColumnComponent, and the result depends entirely on how
        /// the subclass resolves the column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColumnComponent this[Column column]
        {
            get
            {
                return this.GetColumnComponent(column);
            }
        }

        /// <summary>
        /// The schema is obtained from GetColumnSchema on each read, with no caching here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Column[] Schema
        {
            get
            {
                return this.GetColumnSchema();
            }
        }

        #endregion

        #region IColumnCollection

        /// <summary>
        /// Count is visible only through an IColumnCollection reference.
        /// </summary>
        int IColumnCollection.Count
        {
            get
            {
                return this.GetItemsCount();
            }
        }

        /// <summary>
        /// The same lookup as the public indexer, returned as IColumnComponent.
        /// </summary>
        IColumnComponent IColumnCollection.this[Column column]
        {
            get
            {
                return this.GetColumnComponent(column);
            }
        }

        #endregion

        /// <summary>
        /// A protected constructor means only subclasses can create instances.
        /// </summary>
        protected InsertColumnCollection() { }
    }
}
