/*
 * Builds the GROUP BY clause of a SQL select query, with its HAVING part, as a small tree of SQL
 * components. SqlGroupBy holds at most one grouped-column collection and one SqlHaving, both
 * accepted through AddComponent. Each child builds its own text and hands it back through
 * RegisterSql and RegisterParameter, and SqlGroupBy joins the results behind the GROUP BY keyword
 * and passes them to its own container. The nested ColumnCollection keeps one GroupByColumn per
 * grouped column, looked up both by column and by component reference, and merges their text. On
 * every level a Changed flag makes building lazy: any edit sets it, and only a successful build
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Conditions;

namespace Telremex.Data.SqlClient.Groups
{
    public sealed class SqlGroupBy : GroupBy
    {
        /// <summary>
        /// Assigned only inside AddComponent, so it stays null until a column collection has been
        /// added to this container.
        /// </summary>
        private SqlGroupBy.ColumnCollection columns;
        /// <summary>
        /// Table set passed to the column collection, which resolves each grouped column's table
        /// from it.
        /// </summary>
        private SqlSelectTableCollection SelectTables;
        private SqlHaving sqlHaving;
        /// <summary>
        /// Last SQL text and parameters reported by the column collection and by HAVING;
        /// ComponentSqlBuilder reads them after building both children.
        /// </summary>
        private CommandData cmdGroupBy;
        private CommandData cmdHaving;
        /// <summary>
        /// Scratch buffers for the combined clause, cleared at the start of each rebuild.
        /// </summary>
        private ParameterCollection groupByParam;
        private SqlTextBuilder sb;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public new SqlGroupBy.ColumnCollection Columns
        {
            get { return this.columns; }
        }

        public new SqlHaving Having
        {
            // Goes through GetHaving, which returns the sqlHaving field.
            get { return GetHaving() as SqlHaving; }
        }

        internal bool HasComponent
        {
            // Counts grouped columns only, so a HAVING condition without any grouped column does
            // not make the clause present.
            get { return ((IColumnCollection)this.columns).Count > 0; }
        }

        public SqlGroupBy(SqlSelectTableCollection tables, ISqlContainer container)
        {
            this.cmdGroupBy = new CommandData();
            this.cmdHaving = new CommandData();
            this.sb = new SqlTextBuilder();
            this.groupByParam = new ParameterCollection();
            // SelectTables starts as null, so any non-null tables argument marks the group as
            // changed here.
            this.Initialize(tables);

            // The new collection is not kept in a local; this.columns refers to it only once it
            // has reached AddComponent of this container.
            new SqlGroupBy.ColumnCollection(this.SelectTables, this);
            // Reads this.columns, so it has to run after the column collection line above.
            new SqlHaving(this.columns, this);

            this.SetSqlContainer(container);
        }

        public override void By(Column column)
        {
            // Add throws on a duplicate column or an unknown table, so Changed is set only after
            // the column was actually accepted.
            this.columns.Add(column);
            this.Changed = true;
        }

        protected override GroupByColumnCollection GetColumns()
        {
            return columns;
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override Having GetHaving()
        {
            return sqlHaving;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Columns are listed before HAVING, the same order ComponentSqlBuilder builds them in.
            return new SqlComponentCollection(new ISqlComponent[] { this.columns, this.sqlHaving });
        }

        private void Initialize(SqlSelectTableCollection tables)
        {
            if (this.SelectTables != tables)
            {
                this.SelectTables = tables;
                this.Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // Adding the instance already held only refreshes its site when the site is missing or
            // belongs to another container; a different instance of the same kind throws.
            if (component is SqlGroupBy.ColumnCollection)
            {
                if (component != this.columns)
                {
                    if (this.columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.columns = component as SqlGroupBy.ColumnCollection;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
                else if (component.Site == null || component.Site.Container != this)
                {
                    component.Site = this.CreateSqlSite(component);
                }
            }
            else if (component is SqlHaving)
            {
                if (component != this.sqlHaving)
                {
                    if (this.sqlHaving != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.sqlHaving = component as SqlHaving;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
                else if (component.Site == null || component.Site.Container != this)
                {
                    component.Site = this.CreateSqlSite(component);
                }
            }
            else
            {
                // Any component other than the two child kinds is rejected.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlGroupBy.ColumnCollection), typeof(SqlHaving) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            bool result = false;
            if (component != null)
            {
                // Reference comparison: only the exact child instances count as contained.
                if (component == this.columns || component == this.sqlHaving)
                {
                    result = true;
                }
            }
            return result;
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            if (component != null)
            {
                // Both children are required, so trying to remove either throws; any other
                // component returns false and nothing is changed.
                if (component == this.columns || component == this.sqlHaving)
                {
                    throw new ArgumentException("The component is required and cannot be removed.", "component");
                }
            }
            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return result;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            // Routing is by reference; text from an unknown component is ignored and false is
            // returned.
            if (component == this.columns)
            {
                this.cmdGroupBy.SqlText = sql;
                result = true;
            }
            else if (component == this.sqlHaving)
            {
                this.cmdHaving.SqlText = sql;
                result = true;
            }
            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (component == this.columns)
            {
                // Parameters are replaced rather than appended, so repeated builds do not pile up
                // duplicates.
                this.cmdGroupBy.Parameters.Clear();
                this.cmdGroupBy.Parameters.AddRange(parameters);
                result = true;
            }
            else if (component == this.sqlHaving)
            {
                this.cmdHaving.Parameters.Clear();
                this.cmdHaving.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            // A change from either child marks the whole clause dirty, so the next build includes
            // it; changes from other components are ignored.
            if (component == this.columns)
            {
                this.Changed = true;
            }
            else if (component == this.sqlHaving)
            {
                this.Changed = true;
            }
        }

        /// <summary>
        /// Rebuilds only when something changed. The columns are built before HAVING, and HAVING
        /// runs only if the columns succeed. Changed is reset only when the build succeeds.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                ISqlContainer sqlContainer = this.GetSqlContainer();
                // Clearing first means that, with no grouped columns, empty text and no parameters
                // are registered, which replaces any earlier GROUP BY in the parent.
                this.sb.Clear();
                this.groupByParam.Clear();
                if (this.HasComponent)
                {
                    result = ((ISqlComponent)this.columns).SqlBuilder();
                    // The && style check skips HAVING whenever the column list failed to build.
                    if (result) result = ((ISqlComponent)this.sqlHaving).SqlBuilder();
                    if (result)
                    {
                        // Parts are added in a fixed order: the keyword, then the column list,
                        // then the HAVING text; parameters follow the same order, column
                        // parameters first.
                        this.sb.Add("GROUP BY");
                        this.sb.Add(this.cmdGroupBy.SqlText);
                        this.sb.Add(this.cmdHaving.SqlText);
                        this.groupByParam.AddRange(this.cmdGroupBy.Parameters);
                        this.groupByParam.AddRange(this.cmdHaving.Parameters);
                    }
                }
                else
                {
                    // An empty group counts as a successful build with nothing to emit.
                    result = true;
                }
                if (result && sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, this.sb.ToString());
                    sqlContainer.RegisterParameter(this, this.groupByParam.ToArray());
                }
                // A failed build leaves Changed set, so the next call tries again instead of
                // reusing stale text.
                this.Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Holds the grouped columns, each wrapped in a GroupByColumn bound to its select table,
        /// and joins their SQL into one list for the owning SqlGroupBy.
        /// </summary>
        public sealed class ColumnCollection : GroupByColumnCollection
        {
            /// <summary>
            /// Wraps a select column so that, inside GROUP BY, it contributes only its column name.
            /// </summary>
            private sealed class GroupByColumn : SqlSelectColumn
            {
                internal GroupByColumn(Column column, SqlSelectTable table, ISqlContainer container) : base(column, table, container)
                {
                }

                internal GroupByColumn(SqlSelectColumn selectColumn, ISqlContainer container) : base(selectColumn, container)
                {
                }

                /// <summary>
                /// Registers the inherited column name as its SQL and never registers parameters;
                /// without a container it still reports success.
                /// </summary>
                protected override bool ComponentSqlBuilder()
                {
                    bool result = false;
                    if (this.Changed)
                    {
                        ISqlContainer sqlContainer = this.GetSqlContainer();
                        if (sqlContainer != null)
                        {
                            sqlContainer.RegisterSql(this, this.sqlColumnName);
                        }
                        result = true;
                        this.Changed = false;
                    }
                    else
                    {
                        result = true;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Maps each grouped Column to its ContainerItem, which holds the component and the
            /// CommandData it last registered; AddRefKey also lets entries be found by component
            /// reference.
            /// </summary>
            private MultiKeyValuePairCollection<Column, ContainerItem> infoCollection;
            private SqlTextBuilder sb;
            private SqlSelectTableCollection SelectTables;
            private ParameterCollection sqlColumnParam;
            /// <summary>
            /// Raised with the removed column's schema whenever RemoveComponent drops a column.
            /// </summary>
            internal event NotifyCollectionChangedEventHandler CollectionChanged;

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
            public new SqlSelectColumn this[Column column]
            {
                get
                {
                    // Returns null when the column is not grouped, because GetColumnComponent
                    // finds no entry.
                    return GetColumnComponent(column) as SqlSelectColumn;
                }
            }
            public ColumnCollection(SqlSelectTableCollection tables, ISqlContainer container)
            {
                // The parameterless Initialize must run first, because Initialize(tables) may call
                // Clear, which uses infoCollection.
                this.Initialize();
                this.Initialize(tables);
                this.SetSqlContainer(container);
            }

            public override void Add(Column column)
            {
                // Adding a column that is already grouped throws rather than being ignored.
                if (this.infoCollection.Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }
                SqlSelectTable nameSet = FindSelectTable(column);
                // The wrapper is not stored in a local; infoCollection gains it only through
                // AddComponent of this container.
                new GroupByColumn(nameSet.Columns[column], this);
            }

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
            public void AddRange(Column[] columns)
            {
                // Unlike Add, columns already grouped are skipped without an error; for example,
                // with a already grouped, AddRange of a and b adds only b.
                foreach (Column c in columns)
                {
                    if (!this.infoCollection.Contains(c))
                    {
                        SqlSelectTable nameSet = FindSelectTable(c);
                        new GroupByColumn(nameSet.Columns[c], this);
                    }
                }
            }

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public override void Clear()
            {
                // Empties the map and marks the collection changed without raising
                // CollectionChanged.
                this.infoCollection.Clear();
                this.Changed = true;
            }

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public override bool Remove(Column column)
            {
                // A column that is not grouped returns false straight away without touching
                // RemoveComponent.
                return this.infoCollection.Contains(column) && RemoveComponent(this.infoCollection[column].Value.SqlComponent);
            }

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public bool Contains(Column column)
            {
                return this.infoCollection.Contains(column);
            }

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public override System.Collections.IEnumerator GetEnumerator()
            {
                // Enumerates the Column keys, not the wrapped components.
                return this.infoCollection.Keys.GetEnumerator();
            }

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            protected override int GetItemsCount()
            {
                return this.infoCollection.Count;
            }

            protected override ColumnComponent GetColumnComponent(Column column)
            {
                ColumnComponent component = null;
                if (this.infoCollection.Contains(column))
                {
                    component = this.infoCollection[column].Value.SqlComponent as ColumnComponent;
                }
                return component;
            }

            protected override SqlComponentCollection GetSqlComponentCollection()
            {
                List<ISqlComponent> list = new List<ISqlComponent>();
                // Guards the case where this is called before Initialize has created the map.
                if (this.infoCollection != null)
                {
                    foreach (KeyValuePair<Column, ContainerItem> item in this.infoCollection)
                    {
                        list.Add(item.Value.SqlComponent);
                    }
                }
                return new SqlComponentCollection(list.ToArray());
            }

            private void Initialize()
            {
                this.infoCollection = new MultiKeyValuePairCollection<Column, ContainerItem>();
                // The comma argument is what the collection's builder puts between the column
                // names.
                this.sb = new SqlTextBuilder(",");
                this.sqlColumnParam = new ParameterCollection();
            }

            private void Initialize(SqlSelectTableCollection tables)
            {
                if (this.SelectTables != tables)
                {
                    // When switching table sets, the old grouped columns are cleared and the
                    // handler is detached from the old set, so its events no longer reach this
                    // collection.
                    if (this.SelectTables != null)
                    {
                        this.Clear();
                        this.SelectTables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.SelectTables_CollectionChanged);
                    }
                    this.SelectTables = tables;
                    // Subscribing lets the collection drop grouped columns when their tables leave
                    // the query.
                    this.SelectTables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.SelectTables_CollectionChanged);
                    this.Changed = true;
                }
            }

            protected override void AddComponent(ISqlComponent component)
            {
                Column column = null;
                ContainerItem item = null;
                // Only SqlSelectColumn components are accepted, and their ColumnSchema becomes the
                // key.
                if (component is SqlSelectColumn)
                {
                    SqlSelectColumn col = component as SqlSelectColumn;
                    column = col.ColumnSchema;
                    item = new ContainerItem();
                    item.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }
                if (column != null)
                {
                    if (!this.infoCollection.Contains(column))
                    {
                        // The entry is stored under the column first, and its reference key is
                        // added after the site is set, so RegisterSql and RegisterParameter can
                        // later find it by component.
                        this.infoCollection.Add(column, item);
                        component.Site = this.CreateSqlSite(component);
                        this.infoCollection.AddRefKey(column, component);
                        this.Changed = true;
                    }
                    else
                    {
                        // A second component for the same column schema is rejected.
                        ExceptionHelper.ThrowColumnExists("ColumnSchema");
                    }
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("ColumnSchema", component);
                }
            }

            protected override bool ContainsComponent(ISqlComponent component)
            {
                return this.infoCollection.ContainsRefKey(component);
            }

            /// <summary>
            /// Removal goes by the component reference key. Listeners receive the column schema of
            /// the removed column, not the collection's own key.
            /// </summary>
            protected override bool RemoveComponent(ISqlComponent component)
            {
                bool result = false;
                if (component != null)
                {
                    // RemoveWithKey looks the entry up by component reference; an unknown or null
                    // component gives false and no event is raised.
                    result = this.infoCollection.RemoveWithKey(component);
                }
                if (result)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    if (this.CollectionChanged != null && component is SqlSelectColumn)
                    {
                        NotifyCollectionChangedEventArgs e =
                            new NotifyCollectionChangedEventArgs(
                                NotifyCollectionChangedAction.Remove, null, 0,
                                new Column[] { (component as SqlSelectColumn).ColumnSchema }, 0);
                        CollectionChanged(this, e);
                    }
                    this.Changed = true;
                }
                return result;
            }

            protected override bool RegisterSql(ISqlComponent component, string sql)
            {
                // Only components held in infoCollection can register; others get false and their
                // text is dropped.
                bool result = this.infoCollection.ContainsRefKey(component);
                if (result)
                {
                    this.infoCollection.Key[component].Value.CommandData.SqlText = sql;
                }
                return result;
            }

            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
            {
                bool result = this.infoCollection.ContainsRefKey(component);
                if (result)
                {
                    // The item's previous parameters are replaced, not extended.
                    ContainerItem info = this.infoCollection.Key[component].Value;
                    info.CommandData.Parameters.Clear();
                    info.CommandData.Parameters.AddRange(parameters);
                }
                return result;
            }

            protected override bool ComponentSqlBuilder()
            {
                // Starting at true means an empty collection builds successfully to empty text and
                // no parameters.
                bool result = true;
                if (this.Changed)
                {
                    ISqlContainer sqlContainer = this.GetSqlContainer();
                    this.sb.Clear();
                    this.sqlColumnParam.Clear();
                    // The first pass builds every child and stops at the first failure; in that
                    // case nothing is registered upward and Changed stays set.
                    foreach (KeyValuePair<Column, ContainerItem> pair in this.infoCollection)
                    {
                        result = pair.Value.SqlComponent.SqlBuilder();
                        if (!result) break;
                    }
                    if (result)
                    {
                        // The second pass collects the text and parameters in the map's
                        // enumeration order, so the GROUP BY order follows that order.
                        foreach (KeyValuePair<Column, ContainerItem> pair in this.infoCollection)
                        {
                            // Children that produced no text add nothing to the list.
                            if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText))
                            {
                                this.sb.Add(pair.Value.CommandData.SqlText);
                            }
                            if (pair.Value.CommandData.Parameters != null)
                            {
                                this.sqlColumnParam.AddRange(pair.Value.CommandData.Parameters);
                            }
                        }
                        if (sqlContainer != null)
                        {
                            sqlContainer.RegisterSql(this, this.sb.ToString());
                            sqlContainer.RegisterParameter(this, this.sqlColumnParam.ToArray());
                        }
                    }
                    this.Changed = !result;
                }
                else
                {
                    result = true;
                }
                return result;
            }

            internal bool ContainsColumn(Column column)
            {
                bool result = false;
                if (infoCollection.Count > 0)
                {
                    foreach (Column c in infoCollection.Keys)
                    {
                        result = column.EqualsInDataSchema(c);
                        if (result) break;
                    }
                }
                return result;
            }

            private SqlSelectTable FindSelectTable(Column column)
            {
                SqlSelectTable result = null;
                try
                {
                    // Any exception from the table lookup is turned into a column-not-found error
                    // carrying the column name.
                    result = SelectTables[column.DataSchema];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }
                return result;
            }

            /// <summary>
            /// When tables leave the query, grouped columns whose schema belonged to them are
            /// removed. Only Remove actions are handled, and adds or resets leave the group
            /// unchanged.
            /// </summary>
            private void SelectTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // Every column of every removed table is gathered first, to be compared
                    // against the grouped keys.
                    List<Column> oldColumns = new List<Column>();
                    List<Column> removeColumns = new List<Column>();
                    foreach (KeyValuePair<object, SqlSelectTableCollection.TableDataSet> item in e.OldItems)
                    {
                        foreach (Column oldColumn in item.Value.tableComponent.Columns.Schema)
                        {
                            oldColumns.Add(oldColumn);
                        }
                    }
                    if (oldColumns.Count > 0)
                    {
                        // Matches are collected into a separate list first, because removing
                        // during this loop would change the keys being enumerated.
                        foreach (Column column in this.infoCollection.Keys)
                        {
                            if (oldColumns.Contains(column))
                            {
                                removeColumns.Add(column);
                            }
                        }
                        foreach (Column column in removeColumns)
                        {
                            // Each removal goes through RemoveComponent, which clears the site,
                            // raises CollectionChanged and marks the collection changed.
                            Remove(column);
                        }
                    }
                }
            }
        }
    }
}
