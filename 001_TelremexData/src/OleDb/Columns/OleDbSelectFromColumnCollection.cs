/*
 * Keeps the select list of an OLE DB query (plain columns, column expressions and aggregate
 * functions) and builds its SQL text and parameters. Each entry is stored under its column schema
 * and also under its SQL component, so lookups work from either side. Components report their
 * built text and parameters back through RegisterSql and RegisterParameter, and
 * ComponentSqlBuilder joins them with commas and hands the result to the container. The collection
 * follows the owning table collection's CollectionChanged event: in "all columns" mode, added
 * tables contribute every column, and removing a table drops the columns sourced from it.
 */
namespace Telremex.Data.OleDb.Columns
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Telremex.Collections.Generic;
    using Telremex.Collections;
    using Telremex.Data.Common;
    using Telremex.Data.OleDb.Common;
    using Telremex.Data.OleDb.Expressions;
    using Telremex.Data.OleDb.Functions.Aggregate;
    using Telremex.Data.OleDb.Tables;

    /// <summary>
    /// Represents
    /// a collection that contains some instances of the <see cref="OleDbSelectColumn"/>
    /// class.
    /// </summary>
    public class OleDbSelectFromColumnCollection : SelectColumnCollection
    {
        #region Fields

        /// <summary>
        /// Each entry is keyed first by its column schema (AddComponent's Add) and then linked to
        /// its SQL component through AddRefKey, which is what ContainsRefKey, Key[component] and
        /// RemoveWithKey look up.
        /// </summary>
        internal MultiKeyValuePairCollection<Column, ColumnItem> _columnComponents;
        /// <summary>
        /// The owning table collection, whose CollectionChanged event is subscribed while it is
        /// attached.
        /// </summary>
        private OleDbSelectTableCollection _tables;
        /// <summary>
        /// Created with a comma separator, so the select list text is the components' SQL joined by
        /// commas.
        /// </summary>
        private SqlTextBuilder _sqlBuilder;
        private ParameterCollection _parameterCollection;
        /// <summary>
        /// True while in "all columns" mode; only then does CollectionChanged add every column of
        /// newly added tables.
        /// </summary>
        private bool _emptyColumns;

        #endregion Fields

        #region Properties

        #region Public Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbSelectColumn this[Column column]
        {
            // Yields null both when the column is not selected and when its entry is a column
            // expression, since ColumnItem.GetComponent resolves only select columns and
            // aggregates.
            get { return GetColumnComponent(column) as OleDbSelectColumn; }
        }

        #endregion Public Properties

        #region Internal Properties

        /// <summary>
        /// Gets the tables always related to the columns.
        /// </summary>
        internal OleDbSelectTableCollection Tables
        {
            get { return _tables; }
        }

        /// <summary>
        /// A live view over _columnComponents rather than a copy, so later adds and removes show
        /// up; expression entries enumerate as null.
        /// </summary>
        internal IEnumerable<OleDbSelectColumn> ColumnComponents
        {
            get
            {
                return new ColumnComponentSet(_columnComponents);
            }
        }

        #endregion Internal Properties

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OleDbSelectFromColumnCollection"/> class.
        /// </summary>
        /// <param name="tables">
        /// The parent <see cref="OleDbSelectTableCollection"/>
        /// object which it belongs to.
        /// </param>
        /// <param name="container">
        /// The <see cref="ISqlContainer"/> object which receives the built SQL.
        /// </param>
        protected internal OleDbSelectFromColumnCollection(OleDbSelectTableCollection tables, ISqlContainer container)
        {
            // The fields have to exist before the tables are attached, because attaching
            // subscribes CollectionChanged, which reads and fills _columnComponents.
            InitializeComponent();

            SetTableCollection(tables);
            SetSqlContainer(container);
        }

        #endregion Constructors

        #region Methods

        #region Public Methods

        /// <summary>
        /// The "as" cast means an override of CreateAvg that returns another AggregateFunction type
        /// makes this return null; the same holds for the four wrappers below.
        /// </summary>
        public OleDbAvg Avg(Column column)
        {
            return CreateAvg(column) as OleDbAvg;
        }

        public OleDbCount Count(Column column)
        {
            return CreateCount(column) as OleDbCount;
        }

        public OleDbMax Max(Column column)
        {
            return CreateMax(column) as OleDbMax;
        }

        public OleDbMin Min(Column column)
        {
            return CreateMin(column) as OleDbMin;
        }

        public OleDbSum Sum(Column column)
        {
            return CreateSum(column) as OleDbSum;
        }

        public virtual void All()
        {
            All(null);
        }

        public void All(object tableForm)
        {
            OleDbSelectTable table = null;

            // A null table form selects all columns of every table; otherwise only the named
            // table's columns are selected.
            if (tableForm == null)
            {
                _emptyColumns = true;
            }
            else
            {
                _emptyColumns = false;

                #region Table form verify.

                // The table form must already be in Tables, since Tables[tableForm] is read right
                // after.
                if (!Tables.Contains(tableForm))
                {
                    ISqlSite site = GetSqlSite();

                    ExceptionHelper.ThrowTypeMismatch(
                        "tableForm",
                        tableForm);
                }

                #endregion Table form verify.

                table = Tables[tableForm];
            }

            // A null table is passed on as is when no table form was given.
            new OleDbSelectAll(table, this);

            // Gathering the columns above ends the "all columns" mode; with no table form it
            // stays on, so tables added later get all their columns.
            _emptyColumns = tableForm == null;
        }

        public override void Add(Column column)
        {
            // Adding an already selected column is reported through ExceptionHelper; AddRange
            // avoids this by checking first.
            if (_columnComponents.Contains(column))
            {
                ExceptionHelper.ThrowColumnExists("column");
            }

            // Resolves the column against its owning table; see GetColumn.
            OleDbSelectColumn component = GetColumn(column);
            // The created object is not kept by this method, so any new entry in _columnComponents
            // has to come from the constructor, which is given this collection.
            new OleDbSelectColumn(component, this);

            // An explicit column ends "all columns" mode, so tables added afterwards contribute
            // nothing by themselves.
            _emptyColumns = false;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns)
        {
            // A null array fails at the foreach; duplicates are skipped silently instead of being
            // reported.
            foreach (Column column in columns)
            {
                if (!_columnComponents.Contains(column))
                {
                    this.Add(column);
                }
            }

            // Set even when the array is empty, which still leaves "all columns" mode.
            _emptyColumns = false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            _columnComponents.Clear();
            _emptyColumns = false;

            // Marks the SQL as stale so the next ComponentSqlBuilder call rebuilds it, here
            // producing no registration because there are no components.
            Changed = true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            // A column that is not selected is reported as not removed.
            return _columnComponents.Contains(column) && this.RemoveComponent(_columnComponents[column].Value.SqlComponent);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator()
        {
            // Enumerates the selected column schemas, not the SQL components.
            return _columnComponents.Keys.GetEnumerator();
        }

        #endregion Public Methods

        #region Protected Methods

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> components = new List<ISqlComponent>();
            // Yields an empty component collection when the entries field is null.
            if (_columnComponents != null)
            {
                foreach (KeyValuePair<Column, ColumnItem> item in _columnComponents)
                {
                    components.Add(item.Value.SqlComponent);
                }
            }

            return new SqlComponentCollection(components.ToArray());
        }

        protected override int GetItemsCount()
        {
            return _columnComponents.Count;
        }

        protected override IColumnComponent GetColumnComponent(Column column)
        {
            IColumnComponent component = null;
            if (_columnComponents.Contains(column))
            {
                component = _columnComponents[column].Value.ColumnComponent;
            }

            return component;
        }

        protected override Column[] GetColumnSchema()
        {
            Column[] columns = new Column[_columnComponents.Count];
            // A snapshot in the entry collection's order; later changes to the selection do not
            // affect the returned array.
            _columnComponents.Keys.CopyTo(columns, 0);
            return columns;
        }

        protected virtual void SetTableCollection(OleDbSelectTableCollection tables)
        {
            // Reattaching the same collection does nothing, so the event handler is never
            // subscribed twice.
            if (_tables != tables)
            {
                if (_tables != null)
                {
                    // The old selection belongs to the old tables, so it is dropped before the
                    // handler is detached.
                    this.Clear();
                    _tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(CollectionChanged);
                }

                _tables = tables;
                // A null tables argument fails here with a NullReferenceException, after _tables
                // has already been set.
                _tables.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
                Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            Column schema = null;
            ColumnItem item = null;

            // Accepted component kinds, tested in this order: select columns key by their
            // ColumnSchema, expressions by their DataSchema cast to Column, and aggregates by
            // their return component's schema.
            if (component is OleDbSelectColumn)
            {
                OleDbSelectColumn column = component as OleDbSelectColumn;
                schema = column.ColumnSchema;
                item = new ColumnItem();
                item.SqlComponent = component;
            }
            else if (component is OleDbColumnExpressionComponent)
            {
                OleDbColumnExpressionComponent expression = component as OleDbColumnExpressionComponent;
                schema = expression.DataSchema as Column;
                item = new ColumnItem();
                item.SqlComponent = component;
            }
            else if (component is OleDbAggregateFunction)
            {
                IAggregateFunction function = component as IAggregateFunction;
                schema = function.ReturnComponent.ColumnSchema;
                item = new ColumnItem();
                item.SqlComponent = component;
            }
            else
            {
                // Any other component type is reported through ExceptionHelper.
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                    new Type[] { typeof(OleDbSelectColumn), typeof(OleDbAggregateFunction) });
            }

            // A missing schema (for example an expression whose DataSchema is not a Column) is
            // reported as an invalid ColumnSchema value below.
            if (schema != null)
            {
                if (!_columnComponents.Contains(schema))
                {
                    // The site is created after the entry is added and before the component is
                    // linked as a second key, so the component is keyed only once it has been
                    // sited.
                    _columnComponents.Add(schema, item);
                    component.Site = CreateSqlSite(component);
                    _columnComponents.AddRefKey(schema, component);

                    Changed = true;
                }
                else
                {
                    // One entry per column schema: a second component for the same column, such as
                    // an aggregate over an already selected column, is reported as existing.
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidPropertyValue("component", "ColumnSchema", component, null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return _columnComponents.ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                // Removal goes by the component key, so it works for all three component kinds; a
                // null component returns false.
                result = _columnComponents.RemoveWithKey(component);
            }

            if (result)
            {
                // The site is cleared and the SQL marked stale only when an entry was actually
                // removed.
                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return result;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Returns false, storing nothing, for a component that does not belong to this
            // collection.
            bool result = _columnComponents.ContainsRefKey(component);

            if (result)
            {
                // The stored text is what ComponentSqlBuilder's second pass joins; in this class
                // CommandData is written only here and in RegisterParameter.
                _columnComponents.Key[component].Value.CommandData.SqlText = sql;
            }

            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool result = _columnComponents.ContainsRefKey(component);

            if (result)
            {
                ColumnItem item = _columnComponents.Key[component].Value;
                // Replaces rather than appends, so rebuilding a component does not duplicate its
                // parameters.
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }

            return result;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // When nothing changed, the text already registered with the container stays valid and
            // true is returned without rebuilding.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                // Both accumulators are reset so a rebuild starts from an empty list.
                _sqlBuilder.Clear();
                _parameterCollection.Clear();

                foreach (KeyValuePair<Column, ColumnItem> item in _columnComponents)
                {
                    // First pass: each component builds itself; the first failure stops the pass
                    // and leaves result false.
                    result = item.Value.SqlComponent.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                // With no components, result stays false, so an empty list registers nothing with
                // the container, and Changed stays set below.
                if (result)
                {
                    // Second pass: joins each component's registered text and gathers its
                    // parameters in entry order; empty text adds no list item.
                    foreach (KeyValuePair<Column, ColumnItem> item in _columnComponents)
                    {
                        if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText))
                        {
                            _sqlBuilder.Add(item.Value.CommandData.SqlText);
                        }

                        if (item.Value.CommandData.Parameters != null)
                        {
                            _parameterCollection.AddRange(item.Value.CommandData.Parameters);
                        }
                    }

                    // Without a container the text is built but not delivered, and Changed is
                    // still cleared below.
                    if (container != null)
                    {
                        container.RegisterSql(this, _sqlBuilder.ToString());
                        container.RegisterParameter(this, _parameterCollection.ToArray());
                    }
                }

                // Changed is cleared only when every component built, so a failed build is tried
                // again on the next call.
                if (result)
                {
                    Changed = false;
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected override AggregateFunction CreateAvg(Column column)
        {
            // Each aggregate gets the source tables and this collection as its container.
            return new OleDbAvg(column, Tables, this);
        }

        protected override AggregateFunction CreateCount(Column column)
        {
            return new OleDbCount(column, Tables, this);
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            return new OleDbMax(column, Tables, this);
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            return new OleDbMin(column, Tables, this);
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            return new OleDbSum(column, Tables, this);
        }

        #endregion Protected Methods

        #region Internal Methods

        internal void ResetEvent()
        {
            // Clears the entries directly, without clearing component sites or going through
            // Clear.
            this._columnComponents.Clear();

            foreach (OleDbSelectTable item in this.Tables)
            {
                // Rebuilds the selection from every column of every current table.
                this.AddRange(item.Columns.Schema);
            }

            // Set after the loop because each AddRange call leaves "all columns" mode; the reset
            // puts it back on.
            this._emptyColumns = true;
        }

        #endregion Internal Methods

        #region Private Methods

        #region Event Methods

        private void InitializeComponent()
        {
            _columnComponents = new MultiKeyValuePairCollection<Column, ColumnItem>();
            _sqlBuilder = new SqlTextBuilder(",");
            _parameterCollection = new ParameterCollection();
        }

        private OleDbSelectColumn GetColumn(Column column)
        {
            OleDbSelectColumn component = null;

            // With no tables attached, the column cannot be resolved and null is returned.
            if (_tables != null)
            {
                try
                {
                    // Looks up the table by the column's DataSchema, then the column within that
                    // table; any exception from either lookup is turned into a column-not-found
                    // report naming the column.
                    component = _tables[column.DataSchema].Columns[column];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }
            }

            return component;
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            List<Column> schemas;
            List<Column> removes;

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Outside "all columns" mode, new tables add nothing and the explicit selection is
                // left as is.
                if (_emptyColumns)
                {
                    foreach (KeyValuePair<object, OleDbSelectTableCollection.TableBuilderData> item in e.NewItems)
                    {
                        // Entries without a table are skipped.
                        if (item.Value.Table != null)
                        {
                            this.AddRange(item.Value.Table.Columns.Schema);
                        }
                    }
                    // Tables added later still get all their columns.
                    _emptyColumns = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                schemas = new List<Column>();
                removes = new List<Column>();

                // Collects every column schema of the removed tables.
                foreach (KeyValuePair<object, OleDbSelectTableCollection.TableBuilderData> item in e.OldItems)
                {
                    foreach (Column schema in item.Value.Table.Columns.Schema)
                    {
                        schemas.Add(schema);
                    }
                }

                if (schemas.Count > 0)
                {
                    foreach (Column key in _columnComponents.Keys)
                    {
                        // Selected keys are matched by SourceColumn, so any selected key whose
                        // SourceColumn is one of those schemas is dropped.
                        if (schemas.Contains(key.SourceColumn))
                        {
                            removes.Add(key);
                        }
                    }

                    // Removal happens after the scan so the key collection is not changed while it
                    // is being enumerated; other actions such as reset are ignored by this
                    // handler.
                    foreach (Column item in removes)
                    {
                        this.Remove(item);
                    }
                }
            }
        }

        #endregion Event Methods

        #endregion Private Methods

        #endregion Methods

        #region Nested Types

        #region Nested Types

        /// <summary>
        /// The per-column entry: the SQL component plus the CommandData that RegisterSql and
        /// RegisterParameter fill for it.
        /// </summary>
        protected internal class ColumnItem : ContainerItem
        {
            #region Properties

            #region Public Properties

            public OleDbSelectColumn ColumnComponent
            {
                get { return GetComponent(); }
            }

            #endregion Public Properties

            #endregion Properties

            #region Methods

            #region Protected Methods

            /// <summary>
            /// Returns the select column itself, an aggregate's return component, or null for
            /// expressions and any other type.
            /// </summary>
            protected virtual OleDbSelectColumn GetComponent()
            {
                OleDbSelectColumn result = null;

                if (SqlComponent is OleDbSelectColumn)
                {
                    result = SqlComponent as OleDbSelectColumn;
                }
                else if (SqlComponent is OleDbAggregateFunction)
                {
                    IAggregateFunction function = SqlComponent as IAggregateFunction;
                    result = function.ReturnComponent as OleDbSelectColumn;
                }

                return result;
            }

            #endregion Protected Methods

            #endregion Methods
        }

        /// <summary>
        /// Exposes the entries as their select columns through ColumnComponentEnumerator; it wraps
        /// the given collection without copying it.
        /// </summary>
        private sealed class ColumnComponentSet : IEnumerable<OleDbSelectColumn>
        {
            #region Fields

            private ICollection<KeyValuePair<Column, ColumnItem>> _items;

            #endregion Fields

            #region Constructors

            public ColumnComponentSet(ICollection<KeyValuePair<Column, ColumnItem>> items)
            {
                _items = items;
            }

            #endregion Constructors

            #region Methods

            IEnumerator<OleDbSelectColumn> IEnumerable<OleDbSelectColumn>.GetEnumerator()
            {
                return new ColumnComponentEnumerator(_items);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new ColumnComponentEnumerator(_items);
            }

            #endregion Methods
        }

        /// <summary>
        /// Moves through the entries and reports each one's ColumnComponent, so expression entries
        /// come out as null.
        /// </summary>
        private sealed class ColumnComponentEnumerator : IEnumerator<OleDbSelectColumn>
        {
            #region Fields

            private IEnumerator<KeyValuePair<Column, ColumnItem>> _enumerator;

            #endregion Fields

            #region Properties

            OleDbSelectColumn IEnumerator<OleDbSelectColumn>.Current
            {
                get { return GetCurrent(); }
            }

            object IEnumerator.Current
            {
                get { return GetCurrent(); }
            }

            #endregion Properties

            #region Constructors

            public ColumnComponentEnumerator(ICollection<KeyValuePair<Column, ColumnItem>> items)
            {
                _enumerator = items.GetEnumerator();
            }

            #endregion Constructors

            #region Methods

            void IDisposable.Dispose()
            {
                // Only drops the reference to the inner enumerator; it does not dispose that
                // enumerator.
                _enumerator = null;
            }

            bool IEnumerator.MoveNext()
            {
                return _enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                _enumerator.Reset();
            }

            private OleDbSelectColumn GetCurrent()
            {
                return _enumerator.Current.Value.ColumnComponent;
            }

            #endregion Methods
        }

        #endregion Nested Types
        #endregion Nested Types
    }
}
