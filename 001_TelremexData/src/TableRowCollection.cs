/*
 * Holds the TableRow wrappers of one Table<T> in insertion order and keeps each row's owner link
 * and state in step with membership. Adding sets this collection as owner, which marks the row
 * Added, while Remove and Clear detach rows. Through IListSource it exposes a fresh flat list of
 * the wrapped schema objects for data binding, not the row wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telremex.Data
{
    public sealed class TableRowCollection<T> : ICollection<TableRow<T>>, IListSource where T : class
    {
        #region Fields
        List<TableRow<T>> _rows;
        Table<T> _table;
        #endregion

        #region Properties
        public TableRow<T> this[int index]
        {
            get
            {
                return _rows[index];
            }
        }

        internal Table<T> Table
        {
            get
            {
                return _table;
            }
        }
        #endregion

        #region Constructors
        internal TableRowCollection(Table<T> table)
        {
            InitCollection();
            _table = table;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The new row is Detached until Add takes ownership, so the returned row is Added.
        /// </summary>
        public TableRow<T> Add(T dataSchema)
        {
            TableRow<T> tableRow = new TableRow<T>(dataSchema);
            Add(tableRow);
            return tableRow;
        }

        internal IList GetDataItems()
        {
            List<T> dataItems = new List<T>();
            foreach (TableRow<T> item in _rows)
            {
                dataItems.Add(item.DataItem);
            }

            return dataItems;
        }

        /// <summary>
        /// Init runs after ownership is set, so the row ends Unchanged rather than Added.
        /// </summary>
        internal void AddRow(TableRow<T> row) 
        {
            Add(row);
            row.Init();
        }

        private void InitCollection()
        {
            _rows = new List<TableRow<T>>();
        }
        #endregion

        #region ICollection Implementation

        /// <summary>
        /// There is no duplicate check: adding the same row twice stores it twice, while the second
        /// Set_Owner sees the same owner and leaves the state alone.
        /// </summary>
        public void Add(TableRow<T> item)
        {
            _rows.Add(item);
            item.Set_Owner(this);
        }

        public void Clear()
        {
            // 丢弃全部项
            foreach (TableRow<T> item in _rows)
            {
                // Each row loses its owner and becomes Detached before the list is emptied.
                item.RemoveDependens();
            }

            _rows.Clear();
        }

        bool ICollection<TableRow<T>>.Contains(TableRow<T> item)
        {
            return _rows.Contains(item);
        }

        /// <summary>
        /// Copying through ICollection is not supported and always throws.
        /// </summary>
        void ICollection<TableRow<T>>.CopyTo(TableRow<T>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            get
            {
                return _rows.Count;
            }
        }

        bool ICollection<TableRow<T>>.IsReadOnly
        {
            get
            {
                // Delegates to List, which reports false.
                return ((ICollection<TableRow<T>>)_rows).IsReadOnly;
            }
        }

        public bool Remove(TableRow<T> item)
        {
            // Only a row actually found is detached; removing one that is absent changes nothing
            // and returns false.
            if (_rows.Remove(item))
            {
                item.RemoveDependens();
                return true;
            }

            return false;
        }

        IEnumerator<TableRow<T>> IEnumerable<TableRow<T>>.GetEnumerator()
        {
            return ((IEnumerable<TableRow<T>>)_rows).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_rows).GetEnumerator();
        }
        #endregion

        #region IListSource Implementation

        /// <summary>
        /// Returns false because GetList returns a flat list of records.
        /// </summary>
        bool IListSource.ContainsListCollection
        {
            get { return false; }
        }

        IList IListSource.GetList()
        {
            // Builds a new list on each call, so the bound list is a snapshot of the schema
            // objects; adding to it or removing from it does not touch the rows.
            return GetDataItems();
        }
        #endregion
    }
}
