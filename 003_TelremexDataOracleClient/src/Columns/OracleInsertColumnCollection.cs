using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns {
    /// <summary>
    /// Defines a collection of <see cref="OracleInsertColumn"/>.
    /// </summary>
    public class OracleInsertColumnCollection : InsertColumnCollection {
        #region Fields
        private MultiKeyValuePairCollection<Column, ContainerItem> mItemCollection;
        private OracleInsertTable mTable;
        private SqlTextBuilder mSqlBuilder;
        private ParameterCollection mParameterCollection;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the <see cref="OracleInsertColumn"/> for the specified <see cref="Column"/>.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the insert column to get.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleInsertColumn this[Column column] {
            get {
                return GetColumnComponent(column) as OracleInsertColumn;
            }
        }

        /// <summary>
        /// Gets the <see cref="Table"/> that owns this collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleInsertTable Table {
            get {
                return GetTable();
            }
        }

        /// <summary>
        /// Gets an enumerable object that can be used to iterate through the collection.
        /// </summary>
        internal IEnumerable<OracleInsertColumn> Columns {
            get {
                return new ColumnEnumerable(mItemCollection);
            }
        }
        #endregion

        #region Methods
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="OracleInsertColumnCollection"/> class. 
        /// </summary>
        /// <param name="table">The <see cref="OracleInsertTable"/> that owns this collection.</param>
        /// <param name="sqlContainer">The <see cref="ISqlContainer"/> that receives the SQL of this collection.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected internal OracleInsertColumnCollection(OracleInsertTable table, ISqlContainer sqlContainer) {
            //default initialize
            InitInstance();
            //assign value
            SetTable(table);
            this.SetSqlContainer(sqlContainer);
        }
        #endregion

        #region CURD
        /// <summary>
        /// Inserts all the columns in the specified <see cref="Table"/> for insertion.
        /// </summary>
        public override void All() {
            // The OracleInsertAll instance is created and then discarded, so its constructor is
            // the part that matters here.
            new OracleInsertAll(mTable, this);
        }
        
        /// <summary>
        /// Adds a <see cref="Column"/> object for insertion.
        /// </summary>
        /// <param name="column"> The column to be inserted.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void Add(Column column) {
            //checks
            if (column == null) {
                ExceptionHelper.ThrowArgumentNull("column");
            }

            if (column.ReadOnly) {
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);
            }
            // A duplicate is rejected at this point with an argument error, before AddComponent
            // would raise a ComponentExists error for it.
            if (mItemCollection.Contains(column)) {
                ExceptionHelper.ThrowColumnExists("column");
            }

            //initialize variables
            OracleInsertColumn insertColumn = null;
            try {
                // The table's own insert column serves as the template for the new one. A lookup
                // failure of any kind is reported as ColumnNotFound.
                insertColumn = mTable.Columns[column];
            } catch {
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);
            }

            //execution
            new OracleInsertColumn(insertColumn, this, true);
        }

        /// <summary>
        /// Adds a range of <see cref="Column"/> objects for insertion.
        /// </summary>
        /// <param name="columns">An array of type <see cref="Column"/> to add.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns) {
            OracleInsertColumn curInsertColumn;
            foreach (Column column in columns) {
                // Unlike Add, read-only and already present columns are skipped silently here. A
                // null array or a null element throws while being read.
                if (column.ReadOnly || mItemCollection.Contains(column)) {
                    continue;
                }
                curInsertColumn = null;
                try {
                    curInsertColumn = mTable.Columns[column];
                } catch {
                    ExceptionHelper.ThrowInvalidColumn("columns", column.Name);
                }
                // If the lookup failed and the helper returns, a null template is passed on.
                new OracleInsertColumn(curInsertColumn, this, true);
            }
        }

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear() {
            // Items are dropped without their Site being reset, unlike RemoveComponent.
            mItemCollection.Clear();
            Changed = true;
        }

        /// <summary>
        /// Removes the specified <see cref="Column"/> column from the collection, if it is present.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> column to remove from this collection.</param>
        /// <returns>
        /// <b>true</b> if this collection contained the specified element; otherwise, <b>false</b>.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column) {
            // A column that is not present returns false before the indexer is used.
            if (!mItemCollection.Contains(column)) {
                return false;
            }
            return RemoveComponent(mItemCollection[column].Value.SqlComponent);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An <see cref="System.Collections.IEnumerator"/> for 
        /// the <see cref="OracleInsertColumnCollection"/> instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator() {
            return (mItemCollection.Keys as ICollection<Column>).GetEnumerator();
        }
        #endregion

        #region Values
        /// <summary>
        /// Gets the <see cref="DataFactory"/> object to make <see cref="IDbDataAdapter"/> objects.
        /// </summary>
        /// <returns> The <see cref="DataFactory"/> object to make <see cref="IDbDataAdapter"/> objects.</returns>
        protected override DataFactory GetDataFactory() {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Gets the <see cref="SqlComponentCollection"/> object that contain all <see cref="ISqlComponent"/> objects.
        /// </summary>
        /// <returns>The <see cref="SqlComponentCollection"/> object that contain all 
        /// <see cref="ISqlComponent"/> objects.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            List<ISqlComponent> items = new List<ISqlComponent>();
            // A null check guards against this being called from a base constructor before
            // InitInstance has run.
            if (mItemCollection != null) {
                foreach (KeyValuePair<Column, ContainerItem> kvp in mItemCollection) {
                    items.Add(kvp.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(items.ToArray());
        }

        /// <summary>
        /// Gets the number of items in the container.
        /// </summary>
        /// <returns>The number of items in the container.</returns>
        protected override Int32 GetItemsCount() {
            return mItemCollection.Count;
        }

        protected override ColumnComponent GetColumnComponent(Column column) {
            ColumnComponent columnComponent = null;
            if (mItemCollection.Contains(column)) {
                // Returns null for a column that is not present.
                columnComponent = mItemCollection[column].Value.SqlComponent as ColumnComponent;
            }
            return columnComponent;
        }

        protected override Column[] GetColumnSchema() {
            // Copies the keys in collection order, so each call gets an array of its own.
            Column[] itemsArray = new Column[mItemCollection.Count];
            mItemCollection.Keys.CopyTo(itemsArray, 0);
            return itemsArray;
        }

        /// <summary>
        /// Gets the <see cref="OracleInsertTable"/> that sets this collection.
        /// </summary>
        protected virtual OracleInsertTable GetTable() {
            return mTable;
        }

        /// <summary>
        /// Sets the specified <see cref="OracleInsertTable"/> to this collection.
        /// </summary>
        /// <param name="table">The <see cref="OracleInsertTable"/> that owns this collection.</param>
        protected virtual void SetTable(OracleInsertTable table) {
            // Assigning the same table again does not force a rebuild.
            if (mTable != table) {
                mTable = table;
                Changed = true;
            }
        }

        /// <summary>
        /// Adds the <see cref="ISqlComponent"/> object to this collection.
        /// </summary>
        /// <param name="component">The <see cref="ISqlComponent"/> object to add.</param>
        protected override void AddComponent(ISqlComponent component) {
            //initialize variables
            Column column = null;
            ContainerItem item = null;
            // Only OracleInsertColumn components are accepted. If the helper returns for any other
            // type, column stays null and the null ColumnSchema error follows.
            if (component is OracleInsertColumn) {
                OracleInsertColumn sqlComponent = component as OracleInsertColumn;
                column = sqlComponent.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            } else {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }

            //execution
            if (column != null) {
                if (!mItemCollection.Contains(column)) {
                    // The entry is stored before the site is created. The component is then
                    // recorded as a second key, so RegisterSql, RegisterParameter and
                    // RemoveComponent can find the entry from the component.
                    mItemCollection.Add(column, item);
                    component.Site = this.CreateSqlSite(component);
                    mItemCollection.AddRefKey(column, component);
                    Changed = true;
                } else {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
                return;
            }
            ExceptionHelper.ThrowArgumentNull("ColumnSchema");
        }

        /// <summary>
        /// Determines whether the <see cref="ISqlComponent"/> object is in this collection.
        /// </summary>
        /// <param name="component">The <see cref="ISqlComponent"/> object to be find.</param>
        protected override bool ContainsComponent(ISqlComponent component) {
            return mItemCollection.ContainsRefKey(component);
        }

        /// <summary>
        /// Removes the <see cref="ISqlComponent"/> object.
        /// </summary>
        /// <param name="component">The <see cref="ISqlComponent"/> object to be removed from this collection.</param>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool isRemove = false;
            if (component != null) {
                // Removal goes by the component reference, not by the column.
                isRemove = mItemCollection.RemoveWithKey(component);
            }
            if (isRemove) {
                // The site is detached only after a successful removal, so a component that is not
                // in the collection keeps its site.
                if (component.Site != null) {
                    component.Site = null;
                }
                Changed = true;
            }
            return isRemove;
        }

        /// <summary>
        /// Registers the corresponding SQL statement.
        /// </summary>
        /// <param name="component">The <see cref="ISqlComponent"/> object 
        /// corresponding to the corresponding SQL statement.</param>
        /// <param name="sql">The corresponding SQL statement.</param>
        protected override bool RegisterSql(ISqlComponent component, String sql) {
            bool isExist = mItemCollection.ContainsRefKey(component);
            if (isExist) {
                // The text is stored on the entry and only read when the collection is built. A
                // component that is not present is ignored and false is returned.
                mItemCollection.Key[component].Value.CommandData.SqlText = sql;
            }
            return isExist;
        }

        /// <summary>
        /// Registers the corresponding SQL parameters.
        /// </summary>
        /// <param name="component">The <see cref="ISqlComponent"/> object 
        /// corresponding to the corresponding SQL parameters.</param>
        /// <param name="parameters">The corresponding SQL parameters.</param>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool isExist = mItemCollection.ContainsRefKey(component);
            if (isExist) {
                ContainerItem command = mItemCollection.Key[component].Value;
                // Clearing before AddRange replaces the parameters instead of adding to them, so
                // repeated builds do not collect duplicates.
                command.CommandData.Parameters.Clear();
                command.CommandData.Parameters.AddRange(parameters);
            }
            return isExist;
        }

        /// <summary>
        /// Rebuilds the bracketed column list only when Changed is set; otherwise it returns true
        /// and keeps the text and parameters that were registered last. Changed is cleared even
        /// when a column fails to build, so a failed build is not retried until the collection
        /// changes again.
        /// </summary>
        protected override Boolean ComponentSqlBuilder() {
            Boolean isSuccess = true;
            if (Changed) {
                ISqlContainer sqlContainer = GetSqlContainer();
                SqlTextBuilder itemSql = new SqlTextBuilder(",");
                mSqlBuilder.Clear();
                mParameterCollection.Clear();

                // Every column has to build first, because the second pass reads the SqlText and
                // Parameters that each column stores back through RegisterSql and
                // RegisterParameter.
                foreach (KeyValuePair<Column, ContainerItem> kvp in mItemCollection) {
                    isSuccess = kvp.Value.SqlComponent.SqlBuilder();
                    if (!isSuccess) {
                        break;
                    }
                }
                if (isSuccess) {
                    // With no columns the builder stays empty, so an empty string with no
                    // parameters is registered instead of "()".
                    if (mItemCollection.Count > 0) {
                        foreach (KeyValuePair<Column, ContainerItem> kvp in mItemCollection) {
                            // Columns that registered no text are skipped, so no empty slot
                            // appears between the commas. Their parameters are still collected.
                            if (!String.IsNullOrEmpty(kvp.Value.CommandData.SqlText)) {
                                itemSql.Add(kvp.Value.CommandData.SqlText);
                            }
                            if (kvp.Value.CommandData.Parameters != null) {
                                mParameterCollection.AddRange(kvp.Value.CommandData.Parameters);
                            }
                        }
                        // With columns A and B the result is "(A,B)", and the parameters follow in
                        // the same order as the column text.
                        mSqlBuilder.Add("(");
                        mSqlBuilder.Add(itemSql.ToString());
                        mSqlBuilder.Add(")");
                    }

                    //set sql container
                    if (sqlContainer != null) {
                        sqlContainer.RegisterSql(this, mSqlBuilder.ToString());
                        sqlContainer.RegisterParameter(this, mParameterCollection.ToArray());
                    }
                }
                // Cleared only after a successful build, so a failed build is tried again.
                if (isSuccess) {
                    Changed = false;
                }
            } else {
                isSuccess = true;
            }
            return isSuccess;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected virtual void InitInstance() {
            mItemCollection = new MultiKeyValuePairCollection<Column, ContainerItem>();
            mSqlBuilder = new SqlTextBuilder();
            mParameterCollection = new ParameterCollection();
        }

        /// <summary>
        /// Replaces the contents of the collection with all the columns of the table.
        /// </summary>
        internal void AddAllColumns() {
            // The entries are cleared first, so AddRange adds every column again. Read-only
            // columns are still left out.
            mItemCollection.Clear();
            AddRange(mTable.Columns.Schema);
        }
        #endregion
        #endregion

        #region Nested Types
        /// <summary>
        /// Enumerates the <see cref="OracleInsertColumn"/> objects of the collection.
        /// </summary>
        private sealed class ColumnEnumerable : IEnumerable<OracleInsertColumn>, IEnumerable {
            private ICollection<KeyValuePair<Column, ContainerItem>> mItems;

            /// <summary>
            /// Holds a reference to the live collection, not a copy, so changes show up during
            /// enumeration.
            /// </summary>
            public ColumnEnumerable(ICollection<KeyValuePair<Column, ContainerItem>> items) {
                mItems = items;
            }

            IEnumerator<OracleInsertColumn> IEnumerable<OracleInsertColumn>.GetEnumerator() {
                return new ColumnEnumerator(mItems);
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return new ColumnEnumerator(mItems);
            }
        }

        /// <summary>
        /// Iterates through the <see cref="OracleInsertColumn"/> objects of the collection.
        /// </summary>
        private sealed class ColumnEnumerator : IEnumerator<OracleInsertColumn>, IDisposable, IEnumerator {
            private IEnumerator<KeyValuePair<Column, ContainerItem>> mEnumerator;

            public ColumnEnumerator(ICollection<KeyValuePair<Column, ContainerItem>> items) {
                mEnumerator = items.GetEnumerator();
            }

            private OracleInsertColumn GetCurrent() {
                // Yields null for an entry whose component is not an OracleInsertColumn.
                return mEnumerator.Current.Value.SqlComponent as OracleInsertColumn;
            }

            OracleInsertColumn IEnumerator<OracleInsertColumn>.Current {
                get {
                    return GetCurrent();
                }
            }

            void IDisposable.Dispose() {
                // Dispose only drops the reference to the inner enumerator without disposing it,
                // and any later use throws NullReferenceException.
                mEnumerator = null;
            }

            object IEnumerator.Current {
                get {
                    return GetCurrent();
                }
            }

            bool IEnumerator.MoveNext() {
                return mEnumerator.MoveNext();
            }

            void IEnumerator.Reset() {
                mEnumerator.Reset();
            }
        }
        #endregion
    }
}
