using System;
using System.Collections.Generic;

namespace Telremex.Data
{
    /// <summary>
    /// Base class of data view result.
    /// </summary>
    public class DataViewResult : System.Collections.Generic.IEnumerable<DataView>
    {
        #region Fields

        /// <summary>
        /// Keys use the schema object's Equals and GetHashCode, so two distinct schema instances
        /// only share an entry if their type overrides equality.
        /// </summary>
        private Dictionary<Object, DataView> _dataViewDic;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the count of data view items.
        /// </summary>
        public Int32 Count
        {
            get { return this._dataViewDic.Count; }
        }

        /// <summary>
        /// Gets the corresponding data view specified by his data schema.
        /// </summary>
        /// <param name="dataSchema">A data schema.</param>
        public DataView this[Object dataSchema]
        {
            // Throws KeyNotFoundException for an unknown schema and ArgumentNullException for
            // null; use ContainsDataSchema first when the schema may be absent.
            get { return this.GetDataView(dataSchema); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DataViewResult() { this.InitInstance(); }

        #endregion

        #region Methods

        /// <summary>
        /// Add an item with specified data schema and data view to this collection.
        /// </summary>
        /// <param name="dataSchema">A data schema.</param>
        /// <param name="dataView">A data view.</param>
        public virtual void Add(Object dataSchema, DataView dataView)
        {
            // Throws ArgumentException if the schema is already present and ArgumentNullException
            // for a null schema; a null data view is allowed.
            this._dataViewDic.Add(dataSchema, dataView);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public virtual void Clear()
        {
            this._dataViewDic.Clear();
        }

        /// <summary>
        /// Determines whether the collection contains an item with specified data schema.
        /// </summary>
        /// <param name="dataSchema">A data schema.</param>
        /// <returns>true if it contains an item with specified data schema, or else false.</returns>
        public virtual Boolean ContainsDataSchema(Object dataSchema)
        {
            return this._dataViewDic.ContainsKey(dataSchema);
        }

        /// <summary>
        /// Removes the item with specified data schema from collection.
        /// </summary>
        /// <param name="dataSchema">A data schema.</param>
        /// <returns>true if removed successfully, or else false.</returns>
        public virtual Boolean Remove(Object dataSchema)
        {
            return this._dataViewDic.Remove(dataSchema);
        }

        /// <summary>
        /// Gets the corresponding data view specified by his data schema.
        /// </summary>
        /// <param name="dataSchema">A data schema.</param>
        protected virtual DataView GetDataView(Object dataSchema)
        {
            // Plain dictionary lookup; no fallback value is returned when the key is missing.
            return this._dataViewDic[dataSchema];
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected virtual void InitInstance()
        {
            // Called from the constructor through a virtual method, so an override runs before the
            // derived constructor body and must create the dictionary itself, or every member will
            // throw.
            this._dataViewDic = new Dictionary<Object, DataView>();
        }

        #region IEnumerable<DataView> 成员

        System.Collections.Generic.IEnumerator<DataView> System.Collections.Generic.IEnumerable<DataView>.GetEnumerator()
        {
            // Enumerates only the data views, without their schemas, in dictionary order, which is
            // not guaranteed to match insertion order.
            return this._dataViewDic.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable 成员

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._dataViewDic.Values.GetEnumerator();
        }

        #endregion

        #endregion
    }
}
