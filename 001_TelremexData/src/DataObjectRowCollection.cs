using System;
using System.Collections.Generic;

namespace Telremex.Data
{
    /// <summary>
    /// Defines a collection of database entities within a table result. 
    /// </summary>
    /// <typeparam name="T">The data type of the database entity objects.</typeparam>
    public class DataObjectRowCollection<T> : ICollection<T> where T:class
    {
        private List<T> rows;

        /// <summary>
        /// Gets a database entity object by its row number in the result.
        /// </summary>
        /// <param name="row">The row number.</param>
        public T this[int row] { get { return rows[row]; } }

        /// <summary>
        /// Internal constructor, so instances are only built inside this library while results are
        /// read.
        /// </summary>
        internal DataObjectRowCollection()
        {
            rows = new List<T>();
        }

        /// <summary>
        /// Gets the row number of a specific database entity in the collection.
        /// </summary>
        /// <param name="item">The database entity object to check.</param>
        /// <returns>The row number of the database entity. -1 is returned if the item is not a member in the collection.</returns>
        public int RowNumberOf(T item)
        {
            // Uses T's Equals, so the first equal entity wins when duplicates exist. Removing a
            // row shifts the row numbers of all later rows down by one.
            return rows.IndexOf(item);
        }

        #region ICollection<T> Members

        public void Add(T item)
        {
            rows.Add(item);
        }

        public void Clear()
        {
            rows.Clear();
        }

        public bool Contains(T item)
        {
            return rows.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            rows.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return rows.Count; }
        }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through ICollection&lt;T&gt;. It is
        /// always writable, which matches the public Add, Remove and Clear.
        /// </summary>
        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            return rows.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        #endregion
    }
}
