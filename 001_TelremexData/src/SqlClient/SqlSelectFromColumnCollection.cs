/*
 * Holds the columns and aggregate functions chosen for a SQL SELECT list and builds the
 * select-list text and parameters from them. Each entry is keyed by its Column schema and also by
 * its SQL component, so lookups work by column or by component. Add, AddRange, All and the
 * aggregate helpers create components with this collection as their container and keep no
 * reference to them; entries appear in selectColumns only through AddComponent. Components report
 * their SQL and parameters through RegisterSql and RegisterParameter, and ComponentSqlBuilder
 * joins them and hands the result to the parent container. Events from the source table collection
 * add or drop columns as tables come and go, and the Changed flag marks when the text must be
 * rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Represents the SELECT part of the SQL statement that selects columns
    /// from the tables in the FROM part of the SQL statement.
    /// </summary>
    public class SqlSelectFromColumnCollection : SelectColumnCollection
    {
        #region Fields

        /// <summary>
        /// The FROM tables that select columns are resolved against; while it is the current
        /// source, its CollectionChanged event is handled by SourceTables_CollectionChanged.
        /// </summary>
        private SqlSelectTableCollection sourceTables;
        /// <summary>
        /// Each entry maps a Column schema to a ContainerItem holding the component and its
        /// CommandData; AddComponent also registers the component as a second key, which
        /// RegisterSql, RegisterParameter and RemoveComponent rely on.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> selectColumns;
        private SqlComponentBuilder sqlBuilder;
        private ParameterCollection parameters;
        /// <summary>
        /// True after All() with no table; it makes tables added later contribute their columns.
        /// Add, AddRange, Clear, All with a table, and removing a plain select column reset it.
        /// </summary>
        private bool containsAll;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initialize must run first, because the list, builder and parameter collection it creates
        /// are used by Clear, the event handler and the build methods.
        /// </summary>
        protected internal SqlSelectFromColumnCollection(SqlSelectTableCollection tables, ISqlContainer sqlContainer)
        {
            Initialize();
            SetSqlContainer(sqlContainer);
            SetTableCollection(tables);
        }

        #endregion // Constructors

        #region Indexers

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlSelectColumn this[Column column]
        {
            // Returns null when the column is not selected; for an aggregate entry it gives the
            // aggregate's return column.
            get { return ((object)GetColumn(column)) as SqlSelectColumn; }
        }

        #endregion // Indexers

        #region Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlSelectTableCollection Tables
        {
            get { return GetTableCollection(); }
        }

        internal IEnumerable<SqlSelectColumn> SqlExpressions
        {
            get
            {
                // Wraps the live collection rather than a copy, and yields each entry's
                // ColumnSettings, so an aggregate shows up as its return column.
                return new SelectColumnEnumerable(selectColumns);
            }
        }

        internal MultiKeyValuePairCollection<Column, ContainerItem> ColumnCollection
        {
            get { return selectColumns; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Each aggregate helper delegates to the matching Create override, and the cast gives back
        /// the concrete aggregate type.
        /// </summary>
        public SqlAvg Avg(Column column)
        {
            return CreateAvg(column) as SqlAvg;
        }

        public SqlCount Count(Column column)
        {
            return CreateCount(column) as SqlCount;
        }

        public SqlMax Max(Column column)
        {
            return CreateMax(column) as SqlMax;
        }

        public SqlMin Min(Column column)
        {
            return CreateMin(column) as SqlMin;
        }

        public SqlSum Sum(Column column)
        {
            return CreateSum(column) as SqlSum;
        }

        /// <summary>
		/// Select all columns of all tables.
		/// </summary>
		public virtual void All()
		{
			All(null);
		}

        /// <summary>
        /// A null tableForm selects every table and turns on containsAll; otherwise the table must
        /// already be in sourceTables or an ArgumentException is thrown before anything is created.
        /// </summary>
        public void All(object tableForm)
        {
            SqlSelectTable table = null;

            if (tableForm == null)
            {
                // Select columns of all tables.
                containsAll = true;
            }
            else
            {
                containsAll = false;

                if (!(sourceTables.Contains(tableForm)))
                {
                    throw new ArgumentException(SqlStrings.TableNotFound);
                }

                table = (SqlSelectTable)(sourceTables[tableForm]);
            }

            // The SqlSelectAll is given this collection as its container and is not stored in this
            // method; a null table here means all tables.
            new SqlSelectAll(table, this);
        }

        /// <summary>
        /// Unlike Add, columns already selected are skipped instead of throwing, so repeating a
        /// column in the array is harmless; a null array fails in the foreach.
        /// </summary>
        public void AddRange(Column[] columns)
        {
			foreach (Column col in columns)
			{
				if (!(((KeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Contains(col)))
				{
					Add(col);
				}
			}

            containsAll = false;
        }

        /// <summary>
        /// Empties the collection in one call without going through RemoveComponent, so the removed
        /// components keep their Site.
        /// </summary>
        public override void Clear()
        {
            ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Clear();
            containsAll = false;

            Changed = true;
        }

        public override bool Remove(Column column)
        {
            // The indexer on the collection is used to reach the item; an unknown column returns
            // false before that lookup.
            return selectColumns.Contains(column) && RemoveComponent(((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns)[column].Value.SqlComponent);
        }

        /// <summary>
        /// Enumerates the Column keys, not the components, in collection order.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Keys.GetEnumerator();
        }

        /// <summary>
        /// Positional access by collection order; the index range is whatever the collection
        /// accepts.
        /// </summary>
        public Column GetColumnSchema(int index)
        {
            return ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns)[index].Key;
        }

        /// <summary>
        /// A column already selected throws; the column's DataSchema must be a type the table
        /// factory accepts, otherwise a SQL object exception is thrown and nothing is added.
        /// </summary>
        public override void Add(Column column)
        {
            if (((KeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Contains(column))
            {
                throw new ArgumentException(SqlStrings.DuplicateColumn);
            }

            if (SqlDataFactory.Instance.TableFactory.IsValidType(column.DataSchema))
            {
                // Resolves the column to the select column of its table, which becomes the model
                // for the new SqlSelectColumn created with this collection as container.
                SqlSelectColumn selectColumn = ColumnToSelectColumn(column);
                new SqlSelectColumn(selectColumn, (ISqlContainer) this);
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException(SqlStrings.InvalidDataSchema, null);
            }

            containsAll = false;
        }

        #endregion // Methods

        #region Template method implementations

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// Takes a snapshot of the components in collection order; a missing list yields an empty
        /// collection.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> components = new List<ISqlComponent>();

            if (selectColumns != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> item in selectColumns)
                {
                    components.Add(item.Value.SqlComponent);
                }
            }

            return new SqlComponentCollection(components.ToArray());
        }

        protected override int GetItemsCount()
        {
            return selectColumns.Count;
        }

        /// <summary>
        /// Returns null for a column that is not selected.
        /// </summary>
        protected override IColumnComponent GetColumn(Column column)
        {
            IColumnComponent result = null;

            if (((KeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Contains(column))
            {
                result = ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns)[column].Value.ColumnSettings;
            }

            return result;
        }

        /// <summary>
        /// The array follows key order, matching GetColumnSchema(int).
        /// </summary>
        protected override Column[] GetColumnSchema()
        {
            Column[] cols = new Column[selectColumns.Count];

            ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Keys.CopyTo(cols, 0);

            return cols;
        }

        protected virtual SqlSelectTableCollection GetTableCollection()
        {
            return sourceTables;
        }

        /// <summary>
        /// Passing the current instance does nothing; switching to another collection clears the
        /// selection and unsubscribes from the old one before subscribing to the new one.
        /// </summary>
        protected virtual void SetTableCollection(SqlSelectTableCollection tables)
        {
            if (!(Object.ReferenceEquals(sourceTables, tables)))
            {
                if (sourceTables != null)
                {
                    Clear();

                    sourceTables.CollectionChanged -= new NotifyCollectionChangedEventHandler(SourceTables_CollectionChanged);
                }

                sourceTables = tables;
                sourceTables.CollectionChanged += new NotifyCollectionChangedEventHandler(SourceTables_CollectionChanged);

                Changed = true;
            }
        }

        /// <summary>
        /// Accepts only SqlSelectColumn and SqlAggregateFunction components; the schema key is the
        /// column's own schema, or the schema of the aggregate's return column.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            Column schema = null;
            ContainerItem item = null;

            if (component is SqlSelectColumn)
            {
                SqlSelectColumn e = component as SqlSelectColumn;
                schema = e.ColumnSchema;

                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else if (component is SqlAggregateFunction)
            {
                IAggregateFunction aggregate = component as IAggregateFunction;
                schema = aggregate.ReturnComponent.ColumnSchema;

                item = new ContainerItem();
                item.SqlComponent = component;
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException(SqlStrings.InvalidComponent, null);
            }

            if (schema != null)
            {
                // A second component with the same schema is rejected, so a column and an
                // aggregate whose return column has that schema cannot both be added.
                if (!(((KeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Contains(schema)))
                {
                    // The schema entry is added before the Site is set and before the component
                    // key is registered, so the entry already exists once the component is
                    // reachable by reference.
                    selectColumns.Add(schema, item);
                    component.Site = CreateSqlSite(component);

                    ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).AddRefKey(schema, component);

                    Changed = true;
               }
                else
                {
                    throw GetDataFactory().CreateSqlObjectException(SqlStrings.DuplicateColumn, null);
                }
            }
            else
            {
                // A component whose schema is null is rejected with a message naming "Column" and
                // the component.
                throw GetDataFactory().CreateSqlObjectException(String.Format(FrameworkStrings.CallFormat, "Column", component), null);
            }
        }

        /// <summary>
        /// Looks the component up by its reference key, not by schema.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).ContainsRefKey(component);
        }

        /// <summary>
        /// Returns false for null or for a component that is not present, leaving state untouched.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool retVal = false;

            if (component != null)
            {
                retVal = ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).RemoveWithKey(component);
            }

            if (retVal)
            {
                if (component is SqlSelectColumn)
                {
                    // Only dropping a plain column leaves All mode; removing an aggregate keeps
                    // containsAll as it was.
                    containsAll = false;
                }

                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return retVal;
        }

        /// <summary>
        /// Stores the component's SQL in its own entry; false tells the caller that the component
        /// does not belong to this collection.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool retVal = ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).ContainsRefKey(component);

            if (retVal)
            {
                ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Key[component].Value.CommandData.SqlText = sql;
            }

            return retVal;
        }

        /// <summary>
        /// Replaces rather than appends the component's parameters, so calling it again does not
        /// duplicate them.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool retVal = ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).ContainsRefKey(component);

            if (retVal)
            {
                ContainerItem item = ((MultiKeyedCollection<Column, KeyValuePair<Column, ContainerItem>>) selectColumns).Key[component].Value;

                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }

            return retVal;
        }

        /// <summary>
        /// Rebuilds only when Changed is set and otherwise reports success at once.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool retVal = false;

            if (Changed)
            {
                ISqlContainer sqlContainer = GetSqlContainer();

                sqlBuilder.Clear();
                parameters.Clear();

                // The first pass asks each component to build and stops at the first failure; with
                // no entries retVal stays false, so an empty select list counts as a failed build.
                foreach (KeyValuePair<Column, ContainerItem> item in selectColumns)
                {
                    retVal = item.Value.SqlComponent.SqlBuilder();

                    if (!(retVal))
                    {
                        break;
                    }
                }

                if (retVal)
                {
                    // The second pass collects the stored text and parameters in collection order;
                    // entries with empty text are skipped, so no empty item is added to the
                    // builder (created with "," in Initialize).
                    foreach (KeyValuePair<Column, ContainerItem> item in selectColumns)
                    {
                        if (!(String.IsNullOrEmpty(item.Value.CommandData.SqlText)))
                        {
                            sqlBuilder.Add(item.Value.CommandData.SqlText);
                        }

                        if (item.Value.CommandData.Parameters != null)
                        {
                            parameters.AddRange(item.Value.CommandData.Parameters);
                        }
                    }

                    // Without a parent container the text is still built but is not passed on.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, sqlBuilder.ToString());
                        sqlContainer.RegisterParameter(this, parameters.ToArray());
                    }
                }

                // Changed is reset only when every component built, so a failed build is tried
                // again on the next call.
                if (retVal)
                {
                    Changed = false;
                }
            }
            else
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Each aggregate is created against the current source tables, read through
        /// GetTableCollection, with this collection as container.
        /// </summary>
        protected override AggregateFunction CreateAvg(Column column)
        {
            return new SqlAvg(column, Tables, (ISqlContainer)this);
        }

        protected override AggregateFunction CreateCount(Column column)
        {
            return new SqlCount(column, Tables, (ISqlContainer)this);
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            return new SqlMax(column, Tables, (ISqlContainer)this);
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            return new SqlMin(column, Tables, (ISqlContainer)this);
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            return new SqlSum(column, Tables, (ISqlContainer)this);
        }

        #endregion // Template method implementations

        #region Others

        /// <summary>
        /// Per-entry record; ColumnSettings is the component itself for a plain column, the
        /// aggregate's return column for an aggregate, and null otherwise.
        /// </summary>
        protected internal class ContainerItem : Telremex.Data.Common.ContainerItem
        {
            public SqlSelectColumn ColumnSettings
            {
                get { return GetSelectColumnSettings(); }
            }

            protected virtual SqlSelectColumn GetSelectColumnSettings()
            {
                SqlSelectColumn retVal = null;

                if (SqlComponent is SqlSelectColumn)
                {
                    retVal = SqlComponent as SqlSelectColumn;
                }
                else if (SqlComponent is SqlAggregateFunction)
                {
                    IAggregateFunction aggregate = SqlComponent as IAggregateFunction;
                    retVal = aggregate.ReturnComponent as SqlSelectColumn;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Lazy view; each GetEnumerator call starts a new enumerator over the live collection, so
        /// changes made between calls are seen.
        /// </summary>
        private sealed class SelectColumnEnumerable : IEnumerable<SqlSelectColumn>
        {
            private ICollection<KeyValuePair<Column, ContainerItem>> items;

            public SelectColumnEnumerable(ICollection<KeyValuePair<Column, ContainerItem>> items)
            {
                this.items = items;
            }

            IEnumerator<SqlSelectColumn> IEnumerable<SqlSelectColumn>.GetEnumerator()
            {
                return new SelectColumnEnumerator(items);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new SelectColumnEnumerator(items);
            }
        }

        /// <summary>
        /// Forwards movement to the underlying enumerator and maps each pair to its ColumnSettings;
        /// after Dispose the inner enumerator is dropped, so further use throws.
        /// </summary>
        private sealed class SelectColumnEnumerator : IEnumerator<SqlSelectColumn>
        {
            private IEnumerator<KeyValuePair<Column, ContainerItem>> enumerator;

            public SelectColumnEnumerator(ICollection<KeyValuePair<Column, ContainerItem>> items)
            {
                enumerator = items.GetEnumerator();
            }

            private SqlSelectColumn GetCurrent()
            {
                return enumerator.Current.Value.ColumnSettings;
            }

            SqlSelectColumn IEnumerator<SqlSelectColumn>.Current
            {
                get { return GetCurrent(); }
            }

            object IEnumerator.Current
            {
                get { return GetCurrent(); }
            }

            void IDisposable.Dispose()
            {
                enumerator = null;
            }

            bool IEnumerator.MoveNext()
            {
                return enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                enumerator.Reset();
            }
        }

        private void Initialize()
        {
            selectColumns = new MultiKeyValuePairCollection<Column, ContainerItem>();
            // The builder receives "," as its constructor argument.
            sqlBuilder = new SqlComponentBuilder(",");
            parameters = new ParameterCollection();
        }

        /// <summary>
        /// The table is found by the column's DataSchema and the column within that table; any
        /// failure in either lookup becomes an ArgumentException, and with no source tables the
        /// result is null.
        /// </summary>
        private SqlSelectColumn ColumnToSelectColumn(Column column)
        {
            SqlSelectColumn retVal = null;

            if (sourceTables != null)
            {
                try
                {
                    retVal = sourceTables[column.DataSchema].Columns[column];
                }
                catch
                {
                    throw new ArgumentException(SqlStrings.ColumnNotFound);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Only Add and Remove actions are handled; other actions leave the selection as it is.
        /// </summary>
        private void SourceTables_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (containsAll)
                {
                    // Added tables contribute their columns only in All mode; AddRange resets
                    // containsAll, so it is set back to true after the loop.
                    foreach (KeyValuePair<Object, SqlSelectTableCollection.ContainerItem> item in e.NewItems)
                    {
                        if (item.Value.SelectTable != null)
                        {
                            AddRange(item.Value.SelectTable.Columns.Schema);
                        }
                    }

                    containsAll = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Remove selected columns from removed table.
                List<Column> remTableCols = new List<Column>();
                // Matching keys are gathered first and removed afterwards, because Remove changes
                // the collection while its Keys are being enumerated.
                List<Column> remCols = new List<Column>();

                foreach (KeyValuePair<Object, SqlSelectTableCollection.ContainerItem> item in e.OldItems)
                {
                    foreach (Column col in item.Value.SelectTable.Columns.Schema)
                    {
                        remTableCols.Add(col);
                    }
                }

                if (remTableCols.Count > 0)
                {
                    foreach (Column key in ColumnCollection.Keys)
                    {
                        // Keys are matched through their SourceColumn against every schema column
                        // of the removed tables; selected columns from other tables stay.
                        if (remTableCols.Contains(key.SourceColumn))
                        {
                            remCols.Add(key);
                        }
                    }

                    foreach (Column key in remCols)
                    {
                        Remove(key);
                    }
                }
            }
        }

        #endregion // Others
    }
}
