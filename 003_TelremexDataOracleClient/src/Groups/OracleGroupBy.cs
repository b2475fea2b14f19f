/*
 * Builds the GROUP BY clause of an Oracle select statement, together with its HAVING part and
 * their parameters. The nested ColumnCollection keeps one GroupByColumn per schema Column, and
 * each of those hands its qualified name back to the collection through RegisterSql. When rebuilt,
 * the collection adds those names to a text builder created with "," and registers the result with
 * OracleGroupBy. OracleGroupBy then puts "GROUP BY", the column text and the HAVING text together
 * and registers them with its own container. Changed flags decide whether anything is rebuilt, and
 * removing a table from the shared table collection drops the grouped columns that came from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Conditions;
using Telremex.Collections.Generic;
using Telremex.Collections;  

namespace Telremex.Data.OracleClient.Groups
{
    /// <summary>
    /// Group by clause of an Oracle select statement.
    /// </summary>
    public sealed class OracleGroupBy : GroupBy
    {
        #region Class ColumnCollection

        /// <summary>
        /// Collection of columns.
        /// </summary>
        public sealed class ColumnCollection : GroupByColumnCollection
        {
            /// <summary>
            /// Each entry is keyed by the schema Column and also gets a second reference key, the
            /// SQL component itself, through AddRefKey. Lookups by column use the first key, and
            /// lookups during building and removal use the second.
            /// </summary>
            private MultiKeyValuePairCollection<Column, ContainerItem> itemTable = null;

            /// <summary>
            /// Select tables the grouped columns must come from; FindTable resolves columns against
            /// it, and its CollectionChanged event is watched so columns of removed tables are
            /// dropped.
            /// </summary>
            private OracleSelectTableCollection tables = null;

            /// <summary>
            /// Collects the SQL text of each column during ComponentSqlBuilder; it is cleared
            /// before every rebuild.
            /// </summary>
            private SqlTextBuilder sqlArray = null;

            private ParameterCollection parameterCOllection = null;

            /// <summary>
            /// Backing delegate of the internal CollectionChanged event, raised from
            /// RemoveComponent for each removed column.
            /// </summary>
            private NotifyCollectionChangedEventHandler collectionChangedEventHandler;

            /// <summary>
            /// Gets the <see cref="Telremex.Data.OracleClient.Columns.OracleSelectColumn"/> instance 
            /// that corresponds to the specified column.
            /// </summary>
            [
            EditorBrowsable(EditorBrowsableState.Advanced),
            ]
            public OracleSelectColumn this[Column column]
            {
                // Yields null when the column is not grouped, or when its component is not an
                // OracleSelectColumn.
                get { return this.GetColumnComponent(column) as OracleSelectColumn; }
            }

            internal event NotifyCollectionChangedEventHandler CollectionChanged
            {
                add { this.collectionChangedEventHandler += value; }
                remove { this.collectionChangedEventHandler -= value; }
            }

            public ColumnCollection(OracleSelectTableCollection tables, ISqlContainer container)
            {
                // Members are created before InitTables, because InitTables may call Clear, which
                // uses itemTable.
                InitDataMembers();
                // The tables must be set before any column is added, since FindTable reads
                // this.tables.
                InitTables(tables);
                SetSqlContainer(container);
            }

            private void InitDataMembers()
            {
                this.itemTable = new MultiKeyValuePairCollection<Column, ContainerItem>();
                this.sqlArray = new SqlTextBuilder(",");
                this.parameterCOllection = new ParameterCollection();
            }

            /// <summary>
            /// Adds a <see cref="Column"/> instance to the
            /// collection.
            /// </summary>
            /// <param name="column"><see cref="Column"/> to add.</param>
            public override void Add(Column column)
            {
                // A duplicate column is rejected here, while AddRange skips duplicates without an
                // error.
                if (itemTable.Contains(column))
                {
                    throw new ArgumentException(string.Format("{0} has been added already.", "column"));
                }

                // Fails with a column-not-found error when the column's data schema matches no
                // table in the collection.
                OracleSelectTable table = FindTable(column);
                // The new object is not kept here; it reaches itemTable only if its construction
                // calls back into AddComponent, the only method that fills itemTable.
                new GroupByColumn(table.Columns[column], this);
            }

            /// <summary>
            /// Adds an array of <see cref="Column"/> instances 
            /// to the collection.
            /// </summary>
            /// <param name="columns">Array of <see cref="Column"/> 
            /// instances to add.</param>
            [
            EditorBrowsable(EditorBrowsableState.Advanced),
            ]
            public void AddRange(Column[] columns)
            {
                OracleSelectTable table = null;
                // Columns already grouped are skipped, so repeated or duplicate entries in the
                // array are harmless; a column with no matching table still raises the
                // column-not-found error and stops the loop.
                foreach(Column column in columns)
                {
                    if (!this.itemTable.Contains(column))
                    {
                        table = FindTable(column);
                        new GroupByColumn(table.Columns[column], this);
                    }
                }
            }

            /// <summary>
            /// Removes <code>all</code> columns in the collection.
            /// </summary>
            [
            EditorBrowsable(EditorBrowsableState.Never),
            ]
            public override void Clear()
            {
                // Entries are dropped directly, so no component is detached and no
                // CollectionChanged event is raised, unlike Remove.
                this.itemTable.Clear();

                Changed = true;
            }

            /// <summary>
            /// Removes the specified column from the collection.
            /// </summary>
            /// <param name="column">Column to remove.</param>
            /// <returns><see langword="true" /> if the specified column was 
            /// removed; otherwise, <see langword="false" />.
            /// </returns>
            [
            EditorBrowsable(EditorBrowsableState.Never),
            ]
            public override bool Remove(Column column)
            {
                // Finds the component stored for the column and removes it through
                // RemoveComponent, so the site is cleared, the event is raised and Changed is set;
                // a column not in the collection gives false without any lookup.
                return this.itemTable.Contains(column) && this.RemoveComponent(this.itemTable[column].Value.SqlComponent);
            }

            /// <summary>
            /// Determines whether the <see cref="Column"/> instance 
            /// belongs to the collection.
            /// </summary>
            /// <param name="column"><see cref="Column"/> </param>
            /// <returns><see langword="true" /> if the <see cref="Column"/> 
            /// belongs to this collection; otherwise, <see langword="false" />.
            /// </returns>
            [
            EditorBrowsable(EditorBrowsableState.Never),
            ]
            public bool Contains(Column column)
            {
                return this.itemTable.Contains(column);
            }

            /// <summary>
            /// Returns an enumerator that iterates through the collection.
            /// </summary>
            /// <returns>An <see cref="T:System.Collections.IEnumerator"></see> 
            /// that can be used to iterate through the collection.
            /// </returns>
            [
            EditorBrowsable(EditorBrowsableState.Never),
            ]
            public override System.Collections.IEnumerator GetEnumerator()
            {
                // Enumerates the schema Column keys, not the SQL components built for them.
                return this.itemTable.Keys.GetEnumerator();
            }

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            protected override int GetItemsCount()
            {
                return this.itemTable.Count;
            }

            /// <summary>
            /// Null is returned for a column that is not in the collection.
            /// </summary>
            protected override ColumnComponent GetColumnComponent(Column column)
            {
                ColumnComponent component = null;
                if (this.itemTable.Contains(column))
                {
                    component = this.itemTable[column].Value.SqlComponent as ColumnComponent;
                }
                return component;
            }

            /// <summary>
            /// A snapshot array of the stored components is returned, in the order the collection
            /// enumerates them.
            /// </summary>
            protected override SqlComponentCollection GetSqlComponentCollection()
            {
                List<ISqlComponent> components = new List<ISqlComponent>();
                if (this.itemTable != null)
                {
                    foreach (KeyValuePair<Column, ContainerItem> kvp in this.itemTable)
                    {
                        components.Add(kvp.Value.SqlComponent);
                    }
                }
                return new SqlComponentCollection(components.ToArray());
            }

            /// <summary>
            /// Runs only when a different collection is given. The old collection is cleared and
            /// unsubscribed before the new one is subscribed, so events from a replaced table
            /// collection no longer reach this collection.
            /// </summary>
            private void InitTables(OracleSelectTableCollection tables)
            {
                if (this.tables != tables)
                {
                    // On the first call from the constructor this.tables is still null, so this
                    // branch is skipped and only the subscription happens.
                    if (this.tables != null)
                    {
                        Clear();
                        this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(Tables_CollectionChanged);
                    }

                    this.tables = tables;
                    this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(Tables_CollectionChanged);

                    Changed = true;
                }
            }

            /// <summary>
            /// Resolves the table by the column's DataSchema.
            /// </summary>
            private OracleSelectTable FindTable(Column column)
            {
                OracleSelectTable table = null;
                try
                {
                    // Any exception from this lookup, whatever its kind, is replaced by the
                    // column-not-found error for the column's name.
                    table = this.tables[column.DataSchema];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }
                return table;
            }

            /// <summary>
            /// Registers a column component with this collection. Only OracleSelectColumn instances
            /// are accepted; any other type raises the invalid-component error.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                Column columnSchema = null;
                ContainerItem containerItem = null;
                if (component is OracleSelectColumn)
                {
                    OracleSelectColumn column = component as OracleSelectColumn;
                    columnSchema = column.ColumnSchema;
                    containerItem = new ContainerItem();
                    containerItem.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent(
                        "component", component);
                }

                // Without a ColumnSchema the component can't be keyed, so an argument-null error
                // is raised for it.
                if (columnSchema != null)
                {
                    // One entry per schema column: a second component for a column already grouped
                    // raises the component-exists error.
                    if (!this.itemTable.Contains(columnSchema))
                    {
                        this.itemTable.Add(columnSchema, containerItem);
                        // The site is set after the entry is stored, so the component already
                        // counts as held by this container while its site is created.
                        component.Site = CreateSqlSite(component);
                        // The reference key added here is what ContainsComponent, RegisterSql,
                        // RegisterParameter and RemoveComponent look up.
                        this.itemTable.AddRefKey(columnSchema, component);
                        Changed = true;
                    }
                    else
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                }
                else
                {
                    ExceptionHelper.ThrowArgumentNull("ColumnSchema");
                }
            }

            /// <summary>
            /// Matches by component reference, not by column, through the reference key added in
            /// AddComponent.
            /// </summary>
            protected override bool ContainsComponent(ISqlComponent component)
            {
                return this.itemTable.ContainsRefKey(component);
            }

            /// <summary>
            /// Removes the entry whose reference key is the component. A null or unknown component
            /// gives false and leaves Changed and the event untouched.
            /// </summary>
            protected override bool RemoveComponent(ISqlComponent component)
            {
                bool isRemoved = false;

                if (component != null)
                {
                    isRemoved = this.itemTable.RemoveWithKey(component);
                }

                if (isRemoved)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    // The event is raised only when someone subscribed, and it carries the source
                    // column of the removed schema column as its single old item.
                    if (this.collectionChangedEventHandler != null && 
                        component is OracleSelectColumn)
                    {
                        NotifyCollectionChangedEventArgs arg = 
                            new NotifyCollectionChangedEventArgs(
                            NotifyCollectionChangedAction.Remove, 
                            null, 0, 
                            new Column[] { (component as OracleSelectColumn).ColumnSchema.SourceColumn }, 0);
                        this.collectionChangedEventHandler(this, arg);
                    }

                    Changed = true;
                }

                return isRemoved;
            }

            /// <summary>
            /// Called back by a GroupByColumn while it builds; the text is stored in that column's
            /// own CommandData and later gathered by ComponentSqlBuilder. Unknown components give
            /// false.
            /// </summary>
            protected override bool RegisterSql(ISqlComponent component, string sql)
            {
                bool hasComponent = this.itemTable.ContainsRefKey(component);
                if (hasComponent)
                {
                    this.itemTable.Key[component].Value.CommandData.SqlText = sql;
                }
                return hasComponent;
            }

            /// <summary>
            /// Replaces the component's stored parameters with the given array instead of appending
            /// to them.
            /// </summary>
            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
            {
                bool hasComponent = this.itemTable.ContainsRefKey(component);
                if (hasComponent)
                {
                    ContainerItem item = this.itemTable.Key[component].Value;
                    item.CommandData.Parameters.Clear();
                    item.CommandData.Parameters.AddRange(parameters);
                }
                return hasComponent;
            }

            /// <summary>
            /// Rebuilds only when Changed is set; otherwise it reports success without touching the
            /// container. The first pass asks every column to build, which fills each entry's
            /// SqlText through RegisterSql, and the second pass gathers the texts and parameters.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool canRegisterSql = true;
                if (Changed)
                {
                    ISqlContainer sc = GetSqlContainer();

                    this.sqlArray.Clear();
                    this.parameterCOllection.Clear();

                    foreach (KeyValuePair<Column, ContainerItem> kvp in this.itemTable)
                    {
                        // Stops at the first column that can't build. For example, if the second
                        // of three columns fails, the third is never built and nothing is
                        // registered with the container.
                        canRegisterSql = kvp.Value.SqlComponent.SqlBuilder();

                        if (!canRegisterSql)
                        {
                            break;
                        }
                    }

                    if (canRegisterSql)
                    {
                        foreach (KeyValuePair<Column, ContainerItem> kvp in this.itemTable)
                        {
                            // Empty or null texts are skipped so they add no entry to sqlArray.
                            if (!string.IsNullOrEmpty(kvp.Value.CommandData.SqlText))
                            {
                                this.sqlArray.Add(kvp.Value.CommandData.SqlText);
                            }

                            if (kvp.Value.CommandData.Parameters != null)
                            {
                                this.parameterCOllection.AddRange(
                                    kvp.Value.CommandData.Parameters);
                            }
                        }

                        // With no container the text is still built but kept only in sqlArray and
                        // parameterCOllection.
                        if (sc != null)
                        {
                            sc.RegisterSql(this, this.sqlArray.ToString());
                            sc.RegisterParameter(this, this.parameterCOllection.ToArray());
                        }
                    }
                    // Changed is reset only when every column built, so later calls rebuild after a
                    // failure.
                    if (canRegisterSql)
                    {
                        Changed = false;
                    }
                }
                else
                {
                    canRegisterSql = true;
                }

                return canRegisterSql;
            }

            /// <summary>
            /// Tells whether any grouped column matches the given one by EqualsInDataSchema; an
            /// empty collection gives false, and the scan stops at the first match.
            /// </summary>
            internal bool DataSchemaExists(Column column)
            {
                bool exists = false;

                if (this.itemTable.Count > 0)
                {
                    foreach (Column c in this.itemTable.Keys)
                    {
                        exists = column.EqualsInDataSchema(c);
                        if (exists)
                        {
                            break;
                        }
                    }
                }

                return exists;
            }

            #region Event Handler of Tables

            private void Tables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only removals are handled; every other action of the table collection is
                // ignored.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> columnSchemaList = new List<Column>();
                    List<Column> removeColumnList = new List<Column>();

                    // Each old item pairs a key with a SelectTableValue, and every schema column
                    // of the removed table is gathered.
                    foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> kvp in e.OldItems)
                    {
                        foreach (Column column in kvp.Value.Table.Columns.Schema)
                        {
                            columnSchemaList.Add(column);
                        }
                    }

                    if (columnSchemaList.Count > 0)
                    {
                        // A grouped column is dropped when its SourceColumn belongs to a removed
                        // table.
                        foreach(Column column in this.itemTable.Keys)
                        {
                            if(columnSchemaList.Contains(column.SourceColumn))
                            {
                                removeColumnList.Add(column);
                            }
                        }

                        // Columns are collected first and removed afterward, so itemTable is not
                        // changed while its Keys are being enumerated. Each removal goes through
                        // Remove, which raises CollectionChanged for it.
                        foreach(Column column in removeColumnList)
                        {
                            Remove(column);
                        }
                    }
                }
            }

            #endregion 

        }

        #endregion 

        #region Class GroupByColumn

        /// <summary>
        /// Column component used for grouping; its SQL is just its qualified name, with no
        /// parameters.
        /// </summary>
        private sealed class GroupByColumn : OracleSelectColumn
        {
            internal GroupByColumn(Column column, OracleSelectTable table, ISqlContainer container)
                : base(column, table, container) { }

            internal GroupByColumn(OracleSelectColumn column, ISqlContainer container)
                : base(column, container) { }

            /// <summary>
            /// When changed, it registers QualifiedName with its container, which for a grouped
            /// column is the ColumnCollection. It reports success in both branches, even when no
            /// container is set.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool canTellSql = false;
                if (Changed)
                {
                    ISqlContainer sc = GetSqlContainer();

                    if (sc != null)
                    {
                        sc.RegisterSql(this, QualifiedName);
                    }

                    canTellSql = true;
                    Changed = false;
                }
                else
                {
                    canTellSql = true;
                }

                return canTellSql;
            }
        }

        #endregion 

        /// <summary>
        /// Holds the grouped columns; it is created in InitComponents and also accepted in
        /// AddComponent.
        /// </summary>
        private OracleGroupBy.ColumnCollection columnCollection = null;

        private OracleSelectTableCollection tables = null;
           
        /// <summary>
        /// HAVING part, built only when at least one column is grouped.
        /// </summary>
        private OracleHaving having = null;

        /// <summary>
        /// Receives the column text and parameters registered by columnCollection.
        /// </summary>
        private CommandData commandData = new CommandData();

        /// <summary>
        /// Receives the text and parameters registered by the HAVING part.
        /// </summary>
        private CommandData havingCommandData = new CommandData();

        /// <summary>
        /// Joins "GROUP BY", the column text and the HAVING text; it is cleared before every
        /// rebuild.
        /// </summary>
        private SqlTextBuilder sqlArray = new SqlTextBuilder();

        private ParameterCollection parameterCollection = new ParameterCollection();

        /// <summary>
        /// Gets the <see cref="Telremex.Data.Common.GroupByColumnCollection" /> instance, 
        /// which represents columns by which to group.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColumnCollection Columns
        {
            get { return this.columnCollection; }
        }

        /// <summary>
        /// Gets the <see cref="Telremex.Data.OracleClient.Conditions.OracleHaving" /> instance, 
        /// which represents the condition of the groups.
        /// </summary>
        public OracleHaving Having
        {
            get { return GetHaving() as OracleHaving; }
        }

        /// <summary>
        /// True once at least one column has been added to the collection.
        /// </summary>
        internal bool HasColumn
        {
            get { return ((IColumnCollection)this.Columns).Count > 0; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Telremex.Data.OracleClient.Groups.OracleGroupBy" />
        /// class. 
        /// </summary>
        /// <param name="tables">A collection of <see cref="Telremex.Data.OracleClient.Tables.OracleSelectTable" />.</param>
        /// <param name="container">Instance of <see cref="ISqlContainer"/>.</param>
        public OracleGroupBy(OracleSelectTableCollection tables, ISqlContainer container)
        {
            // The order matters: InitTables must run before InitComponents, because the column
            // collection is created from this.tables and the HAVING part from that collection.
            InitDataMembers();
            InitTables(tables);
            SetSqlContainer(container);
            InitComponents();
        }

        private void InitDataMembers()
        {
            this.commandData = new CommandData();
            this.havingCommandData = new CommandData();

            this.sqlArray = new SqlTextBuilder();
            this.parameterCollection = new ParameterCollection();
        }

        private void InitComponents()
        {
            // Passing this as container makes the collection register its SQL and parameters with
            // this instance.
            this.columnCollection = new ColumnCollection(this.tables, this);
            this.having = new OracleHaving(this.columnCollection, this);
        }

        /// <summary>
        /// Adds a <see cref="Column" /> to be grouped.
        /// </summary>
        /// <param name="column"><see cref="Column" /> to group by.</param>
        public override void By(Column column)
        {
            // Add rejects a column that is already grouped, so a repeated By call raises an error
            // before Changed is set.
            this.Columns.Add(column);

            Changed = true;
        }

        protected override GroupByColumnCollection GetColumns()
        {
            return this.Columns;
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override Telremex.Data.Common.Having GetHaving()
        {
            return this.having;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Exposes the two child components, columns first, then HAVING.
            return new SqlComponentCollection(new ISqlComponent[] { this.Columns, this.having });
        }

        private void InitTables(OracleSelectTableCollection tables)
        {
            // Compared by reference, so only passing a different collection instance sets Changed.
            if (!object.ReferenceEquals(this.tables, tables))
            {
                this.tables = tables;
                Changed = true;
            }
        }

        /// <summary>
        /// Accepts only the own column collection and HAVING part. Re-adding the same instance only
        /// re-sites it when it has no site or one owned by another container. A different instance
        /// is taken only when the slot is empty; otherwise the component-exists error is raised.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is OracleGroupBy.ColumnCollection)
            {
                if (object.ReferenceEquals(component, this.columnCollection))
                {
                    if (component.Site == null || !object.ReferenceEquals(component.Site.Container, this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    if(this.columnCollection != null)
                    {
                        ExceptionHelper.ThrowComponentExists(
                            "component", component, this);
                    }

                    this.columnCollection = component as OracleGroupBy.ColumnCollection;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else if (component is OracleHaving)
            {
                if (object.ReferenceEquals(component, this.having))
                {
                    if (component.Site == null || !object.ReferenceEquals(component.Site.Container, this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.having != null)
                    {
                        ExceptionHelper.ThrowComponentExists(
                            "component", component, this);
                    }

                    this.having = component as OracleHaving;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else
            {
                // Any other component type raises an error naming the two accepted types.
                ExceptionHelper.ThrowInvalidComponentType(
                    "component", this,
                    new Type[] {
                        typeof(OracleGroupBy.ColumnCollection),
                        typeof(OracleHaving) });
            }
        }

        /// <summary>
        /// True only for the exact column collection or HAVING instance held here; null gives
        /// false.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                if (object.ReferenceEquals(component, this.columnCollection) ||
                    object.ReferenceEquals(component, this.having))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The two owned parts can't be removed and raise the not-removable error; for any other
        /// component false is returned.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                if (object.ReferenceEquals(component, this.columnCollection) ||
                    object.ReferenceEquals(component, this.having))
                {
                    ExceptionHelper.ThrowComponentNotRemovable(
                        "component", component, this);
                }
            }

            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return result;
        }

        /// <summary>
        /// Routes text by reference: the column collection's text goes to commandData and the
        /// HAVING text to havingCommandData. Any other component gives false and nothing is stored.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool canRegister = false;

            if (object.ReferenceEquals(component, this.columnCollection))
            {
                this.commandData.SqlText = sql;

                canRegister = true;
            }
            else if (object.ReferenceEquals(component, this.having))
            {
                this.havingCommandData.SqlText = sql;

                canRegister = true;
            }

            return canRegister;
        }

        /// <summary>
        /// Uses the same routing as RegisterSql, replacing the stored parameters rather than
        /// appending to them.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool canRegister = false;

            if (object.ReferenceEquals(component, this.columnCollection))
            {
                this.commandData.Parameters.Clear();
                this.commandData.Parameters.AddRange(parameters);

                canRegister = true;
            }
            else if (object.ReferenceEquals(component, this.having))
            {
                this.havingCommandData.Parameters.Clear();
                this.havingCommandData.Parameters.AddRange(parameters);

                canRegister = true;
            }

            return canRegister;
        }

        /// <summary>
        /// A change in either child marks this clause for rebuild; changes from any other component
        /// are ignored.
        /// </summary>
        protected override void BroadcastComponentChanged(
            ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            if (object.ReferenceEquals(component, this.columnCollection))
            {
                Changed = true;
                return;
            }

            if (object.ReferenceEquals(component, this.having))
            {
                Changed = true;
                return;
            }
        }

        /// <summary>
        /// Rebuilds only when Changed is set. With grouped columns it builds the columns first and
        /// HAVING only after they succeed, then adds "GROUP BY", the column text and the HAVING
        /// text, and the column parameters before the HAVING parameters.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool canTellSql = false;

            if (Changed)
            {
                ISqlContainer sc = GetSqlContainer();

                // Clearing first means that with no grouped columns an empty text and no
                // parameters are registered, so the clause disappears from the statement.
                this.sqlArray.Clear();
                this.parameterCollection.Clear();

                // Without grouped columns HAVING is not built at all, and the build counts as
                // successful.
                if (this.HasColumn)
                {
                    canTellSql = ((ISqlComponent)this.columnCollection).SqlBuilder();
                    if (canTellSql)
                    {
                        // Reached only after the columns built, so a failed column build leaves
                        // HAVING untouched.
                        canTellSql = ((ISqlComponent)having).SqlBuilder();
                    }
                    if (canTellSql)
                    {
                        this.sqlArray.Add("GROUP BY");
                        this.sqlArray.Add(this.commandData.SqlText);
                        this.sqlArray.Add(this.havingCommandData.SqlText);

                        this.parameterCollection.AddRange(this.commandData.Parameters);
                        this.parameterCollection.AddRange(this.havingCommandData.Parameters);
                    }
                }
                else
                {
                    canTellSql = true;
                }

                // A failed build registers nothing and leaves Changed set.
                if (canTellSql && sc != null)
                {
                    sc.RegisterSql(this, this.sqlArray.ToString());
                    sc.RegisterParameter(this, this.parameterCollection.ToArray());
                }
                if (canTellSql)
                {
                    Changed = false;
                }
            }
            else
            {
                canTellSql = true;
            }

            return canTellSql;
        }
    }
}
