#pragma warning disable 1591

namespace Telremex.Data.SqlServerCe.Groups
{
    using Telremex.Collections;
    using Telremex.Collections.Generic;
    using Telremex.Data.Common;
    using Telremex.Data.SqlServerCe.Common;
    using Telremex.Data.SqlServerCe.Columns;
    using Telremex.Data.SqlServerCe.Conditions;
    using Telremex.Data.SqlServerCe.Tables;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;

    /// <summary>
    /// Represents a group by clause in a SQL command.
    /// </summary>
    /// <remarks>
    /// This is an ISqlComponent(also known as a Composite) that can be inserted into an ISqlContainer(also known as a Composite Collection). A SqlCeGroupBy object
    /// contains a Columns property that can return an Telremex.Data.SqlServerCe.Columns.SqlCeSelectColumn collection and a Having property that can return an Telremex.Data.SqlServerCe.Conditions.SqlCeHaving object.
    /// </remarks>
    public sealed class SqlCeGroupBy : GroupBy
    {
        private CommandData commandData;
        private readonly CommandData havingData;
        private ColumnCollection columns;
        private SqlCeSelectTableCollection tables;
        private Having having;
        private bool hasComponent = false;
        private ParameterCollection parameters;
        private SqlTextBuilder builder;

        /// <summary>
        /// Gets the columns that participate in the group.
        /// </summary>
        /// <value>A Telremex.Data.SqlServerCe.Groups.SqlCeGroupBy.ColumnCollection object that contains a collection of strings or ISqlComponent that represents all of the group by columns.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColumnCollection Columns
        {
            get { return this.columns; }
        }

        /// <summary>
        /// Gets the Having conditioner for the group.
        /// </summary>
        /// <value>A Telremex.Data.SqlServerCe.Conditions.SqlCeHaving object that represents the Having conditioner for the group.</value>
        public SqlCeHaving Having
        {
            get
            {
                return this.GetHaving() as SqlCeHaving;
            }
        }

        internal bool HasColumns
        {
            get { return ((IColumnCollection)this.columns).Count > 0; }
        }

        /// <summary>
        /// Initializes an instance of this Telremex.Data.SqlServerCe.Groups.SqlCeGroupBy class with a Telremex.Data.SqlServerCe.Tables.SqlCeSelectTableCollection and a container.
        /// </summary>
        /// <param name="tables">The source of group columns.</param>
        /// <param name="container">The parent container. In general, a Telremex.Data.SqlServerCe.SqlCeConnection object behaves as a container.</param>
        public SqlCeGroupBy(SqlCeSelectTableCollection tables, ISqlContainer container)
        {
            this.commandData = new CommandData();
            this.havingData = new CommandData();
            this.builder = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
            // The tables must be set before InitializeComponent runs, because the column
            // collection is built from this.tables and then subscribes to its changes.
            this.BuildComponent(tables);
            base.SetSqlContainer(container);
            // The columns must exist before the Having is created, since SqlCeHaving is given
            // this.columns.
            this.InitializeComponent();
        }

        /// <summary>
        /// Adds boolean expression to the end of the group.
        /// </summary>
        /// <param name="column">The column that participate in the group.</param>
        public override void By(Column column)
        {
            this.columns.Add(column);
            this.Changed = true;
        }

        /// <summary>
        /// Gets the columns that participate in the group.
        /// </summary>
        /// <returns>A IGroupByColumnCollection object that contains a collection of column that represents all of the group by columns.</returns>
        protected override GroupByColumnCollection GetColumns()
        {
            return this.columns;
        }

        /// <summary>
        /// Gets the factory for SqlCeDataFactory.
        /// </summary>
        /// <returns>An Telremex.Data.Common.DataFactory object that represents the factory for SQL Server CE.</returns>
        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }

        /// <summary>
        /// Gets the Having conditioner for the group.
        /// </summary>
        /// <returns>An Telremex.Data.Common.Having object that represents the Having conditioner for the group.</returns>
        protected override Having GetHaving()
        {
            return this.having;
        }

        /// <summary>
        /// Gets the collection of components that are associated with this component.
        /// </summary>
        /// <returns>A IComponentCollection object that contains a collection of the other ISqlSqlComponent objects that are associated with this ISqlCompoent object.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The children are always exactly the column collection and the Having, in that order.
            return new SqlComponentCollection(new ISqlComponent[] { this.columns, this.having });
        }

        #region Private Method

        private void BuildComponent(SqlCeSelectTableCollection tables)
        {
            if (this.tables != tables)
            {
                this.tables = tables;
                this.Changed = true;
            }
        }

        private void InitializeComponent()
        {
            this.columns = new ColumnCollection(this.tables, this);
            this.having = new SqlCeHaving(this.columns, this);
        }

        #endregion Private Method

        #region ISqlComponent Members

        /// <summary>
        /// Inserts and returns a site with the specified ISqlComponent.
        /// </summary>
        /// <param name="component">The Telremex.Data.Common.ISqlComponent object to associate with the site.</param>
        /// <remarks>
        /// This method creates a site of Telremex.Data.Common.SqlSite with this object and the supplied Telremex.Data.Common.ISqlComponent. It can then be placed in the container of this component which
        /// adds the Telremex.Data.Common.ISqlComponent to the collection and assigns the site to the ISqlComponent.
        /// </remarks>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only one column collection and one Having may belong to this group. Re-adding the
            // current one just repairs its site; adding a second one throws.
            if (component is SqlCeGroupBy.ColumnCollection)
            {
                if (component == this.columns)
                {
                    // The site is recreated only when it is missing or points at another
                    // container, so a component already sited here keeps its site.
                    if ((component.Site == null) ||
                        (component.Site.Container != this))
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.columns = component as SqlCeGroupBy.ColumnCollection;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else if (component is SqlCeHaving)
            {
                if (component == this.having)
                {
                    if ((component.Site == null) ||
                        (component.Site.Container != this))
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.having != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.having = component as SqlCeHaving;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeGroupBy.ColumnCollection), typeof(SqlCeHaving));
            }
        }

        /// <summary>
        /// Determines whether the specified ISqlComponent object is a member of the collection.
        /// </summary>
        /// <param name="component">The ISqlComponent object to check for membership in the collection.</param>
        /// <returns>true if the collection contains specified ISqlComponent; otherwise, false.</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            bool result = false;
            if (component != null)
            {
                if ((component == this.columns) ||
                    (component == this.having))
                {
                    result = true;

                }
            }

            return result;
        }

        /// <summary>
        /// Removes a specified ISqlComponent object from any ISqlContainer object.
        /// </summary>
        /// <remarks>
        /// Removes given component from this container. If container is not of type ISqlContainer, then no action is taken.
        /// </remarks>
        /// <param name="component">The ISqlComponent object to be removed.</param>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            if (component != null)
            {
                if ((component == this.columns) ||
                    (component == this.having))
                {
                    // The column collection and the Having are fixed parts of the group and cannot
                    // be removed. Any other component leaves result false, so the code below does
                    // nothing.
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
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

        /// <summary>
        /// Determine whether the sql statement was registered.
        /// </summary>
        /// <remarks>
        /// Determine whether the sql statement of the component was registered in the container. If exists, use new value to refresh the original,
        /// else do nothing.
        /// </remarks>
        /// <param name="component">The Telremex.Data.ISqlComponent object that register the sql statement.</param>
        /// <param name="sql">The sql statement of the component.</param>
        /// <returns>true if the sql statement of the component exists in the ISqlContainer; otherwise, false.</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            // Child SQL is kept in separate slots: the column list goes to commandData and the
            // Having text to havingData. ComponentSqlBuilder joins them in that order.
            if (component == this.columns)
            {
                this.commandData.SqlText = sql;
                result = true;
            }
            else if (component == this.having)
            {
                this.havingData.SqlText = sql;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Determine whether the sql parameter was registered.
        /// </summary>
        /// <remarks>
        /// Determine whether the sql statement of given component was registered in this component. If exists, use new sql parameter array refresh
        /// the original; ether do nothing.
        /// </remarks>
        /// <param name="component">The Telremex.Data.ISqlComponent object that register the sql statement.</param>
        /// <param name="parameters">The sql parameter of the component.</param>
        /// <returns>true if the sql parameter of the component exists in the ISqlContainer; otherwise, false.</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (component == this.columns)
            {
                this.commandData.Parameters.Clear();
                this.commandData.Parameters.AddRange(parameters);
                result = true;
            }
            else if (component == this.having)
            {
                this.havingData.Parameters.Clear();
                this.havingData.Parameters.AddRange(parameters);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Notifies that a child component changed.
        /// </summary>
        /// <param name="component">The child component that changed.</param>
        /// <param name="arg">A SqlComponentChangedEventArgs that indicates the type of change.</param>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            if (component == this.columns)
            {
                this.Changed = true;
            }
            else if (component == this.having)
            {
                this.Changed = true;
            }
        }

        /// <summary>
        /// Builds all the child component's sql statement and parameter into they parent container.
        /// Calling build will cause component to regenerate the sql statement and update the ISqlContainer. To determine whether
        /// this component needs Build, call NeedBuild.
        /// </summary>
        /// <returns>true if built successfully; otherwise false.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                this.builder.Clear();
                this.parameters.Clear();
                // With no grouped columns the clause is empty. The Having is not built, and an
                // empty string with no parameters is registered, so a HAVING never appears without
                // a GROUP BY.
                if (this.HasColumns)
                {
                    result = ((ISqlComponent)this.columns).SqlBuilder();
                    if (result)
                    {
                        // The Having is built only after the columns succeed, and the clause is
                        // assembled only when both succeed.
                        result = ((ISqlComponent)this.having).SqlBuilder();
                    }

                    if (result)
                    {
                        // The output is "GROUP BY", then the column list, then the Having text.
                        // For columns "a,b" the result starts with "GROUP BY" followed by "a,b".
                        // Parameters are combined in the same order: column parameters first, then
                        // Having parameters.
                        this.builder.Add("GROUP BY");
                        this.builder.Add(this.commandData.SqlText);
                        this.builder.Add(this.havingData.SqlText);
                        this.parameters.AddRange(this.commandData.Parameters);
                        this.parameters.AddRange(this.havingData.Parameters);
                    }
                }
                else
                {
                    result = true;
                }

                // If a build fails, the container keeps its earlier SQL, and Changed stays set
                // below.
                if (result &&
                    container != null)
                {
                    container.RegisterSql(this, this.builder.ToString());
                    container.RegisterParameter(this, this.parameters.ToArray());
                }
                this.Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }

        #endregion ISqlComponent Members

        #region Private Classes

        private sealed class SqlCeGroupByColumn : SqlCeSelectColumn
        {
            internal SqlCeGroupByColumn(Column column, SqlCeSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            internal SqlCeGroupByColumn(SqlCeSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// This override replaces the select column's own SQL, so the same column renders
            /// differently inside a GROUP BY.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                if (base.Changed)
                {
                    ISqlContainer container = base.GetSqlContainer();
                    if (container != null)
                    {
                        // A group column contributes only its ColumnName, with no alias and no
                        // parameters, which suits the GROUP BY list.
                        container.RegisterSql(this, SqlOrderName);
                    }
                    result = true;
                    base.Changed = false;
                }
                else
                {
                    result = true;
                }

                return result;
            }
        }

        #endregion Private Classes

        #region Public Classes

        /// <summary>
        /// Represents a collection of Telremex.Data.SqlServerCe.Groups.SqlCeGroupBy objects.
        /// </summary>
        /// <remarks>
        /// This is an ISqlComponent(also known as a Composite) that can be inserted into an ISqlContainer(also known as a Composite Collection). Objects
        /// can be added to this collection but no actions are performed on the component passed to this collection. This collection is arranged so that
        /// each key is a column and each item is a Telremex.Data.SqlServerCe.Groups.SqlCeGroupByColumn collection. This collection does alow you to
        /// modify the SQL Segment.
        /// </remarks>
        /// <example>
        /// This example demonstrates how to use this class to create a group by sql segment.
        /// The sql result is:
        /// <code>
        /// select * from assets group by assettype,code;
        /// </code>
        /// <code>
        /// SqlCeSelectColumn[] columns = new SqlCeSelectColumn[] 
        /// { 
        ///     select.Columns.Sql("*")
        /// };
        /// select.Columns.AddRange(columns);
        /// select.From.AddRange(assets);
        /// groupBy.By(assets.Columns.Find<Assets>(Assets.AssetTypeColumn));
        /// groupBy.By(assets.Columns.Find<Assets>(Assets.CodeColumn));
        /// </code>
        /// </example>
        public sealed class ColumnCollection : GroupByColumnCollection
        {
            private MultiKeyValuePairCollection<Column, ContainerItem> collection;
            private SqlCeSelectTableCollection tables;
            private SqlTextBuilder builder;
            private ParameterCollection parameters;

            /// <summary>
            /// Gets an Telremex.Data.SqlServerCe.Columns.SqlCeSelectColumn object at the specified key value from this collection.
            /// </summary>
            /// <value>The Telremex.Data.SqlServerCe.Columns.SqlCeSelectColumn to return.</value>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new SqlCeSelectColumn this[Column column]
            {
                get { return this.GetColumnComponent(column) as SqlCeSelectColumn; }
            }

            /// <summary>
            /// Gets the source tables of the group columns.
            /// </summary>
            internal SqlCeSelectTableCollection Tables
            {
                get { return this.tables; }
            }

            #region Event

            internal event NotifyCollectionChangedEventHandler CollectionChanged;

            #endregion Event

            /// <summary>
            /// Initializes an instance of this Telremex.Data.SqlServerCe.Groups.SqlCeGroupBy.ColumnCollection class with a Telremex.Data.SqlServerCe.Tables.SqlCeSelectTableCollection and a container.
            /// </summary>
            /// <param name="tables">The source of group columns.</param>
            /// <param name="container">The parent container. In general, a Telremex.Data.SqlServerCe.SqlCeConnection object behaves as a container.</param>
            public ColumnCollection(SqlCeSelectTableCollection tables, ISqlContainer container)
            {
                this.collection = new MultiKeyValuePairCollection<Column, ContainerItem>();
                this.builder = new SqlTextBuilder(",");
                this.parameters = new ParameterCollection();
                this.BuildComponent(tables);
                this.SetSqlContainer(container);
            }

            /// <summary>
            /// Adds the specified group column to the collection.
            /// </summary>
            /// <param name="column">The group column to be added to the end of the collection.</param>
            public override void Add(Column column)
            {
                // Add rejects a duplicate column with an ArgumentException, while AddRange
                // silently skips columns that already exist.
                if (this.collection.Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }

                // GetSelectTable throws a DataException when the column's table is not one of the
                // source tables, so a column can only be grouped if its table is already in the
                // query.
                SqlCeSelectTable selectTable = this.GetSelectTable(column);
                // The new group column is not stored here. Passing this collection as its
                // container lets the SqlCeSelectColumn base register it through AddComponent,
                // which keys it by ColumnSchema, gives it a site and marks the collection changed.
                new SqlCeGroupBy.SqlCeGroupByColumn(selectTable.Columns[column],
                    this as ISqlContainer);
            }

            /// <summary>
            /// Adds the specified array of group columns to the current collection.
            /// </summary>
            /// <param name="columns">The Telremex.Data.Common.Column array to be added to the collection.</param>
            /// <remarks>
            /// The number of columns to be added is determined by using the Length property of the columns parameter. This method skips columns that already exist.
            /// To determine whether a column exists exactly, use Find Method.
            /// </remarks>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public void AddRange(Column[] columns)
            {
                SqlCeSelectTable selectTable = null;
                foreach (Column column in columns)
                {
                    // Unlike Add, a column that is already grouped is skipped rather than
                    // rejected. A failing table lookup part way through the array leaves the
                    // earlier columns added.
                    if (!this.collection.Contains(column))
                    {
                        selectTable = this.GetSelectTable(column);
                        new SqlCeGroupBy.SqlCeGroupByColumn(selectTable.Columns[column],
                            this as ISqlContainer);
                    }
                }
            }

            /// <summary>
            /// Removes all group columns from the collection.
            /// </summary>
            /// <remarks>
            /// Calling the Clear method of SqlCeGroupByColumn allows the group column collection to be modifiable.
            /// </remarks>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Clear()
            {
                // Clearing empties the map directly. Child sites are not reset and
                // CollectionChanged is not raised, unlike a removal through RemoveComponent.
                this.collection.Clear();
                base.Changed = true;
            }

            /// <summary>
            /// Removes the specified group column from the collection.
            /// </summary>
            /// <param name="column">The column to remove.</param>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Remove(Column column)
            {
                // The indexer is read without a Contains check, so this relies on the column being
                // present. Removal goes through RemoveComponent so the site is cleared,
                // CollectionChanged is raised and Changed is set.
                return (this as ISqlContainer).Remove(this.collection[column].Value.SqlComponent);
            }

            /// <summary>
            /// Determines whether the specified group column is in the collection.
            /// </summary>
            /// <param name="column">The column to locate in the collection.</param>
            /// <returns>true if the collection contains the specified value, otherwise false.</returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public new bool Contains(Column column)
            {
                return this.collection.Contains(column);
            }

            /// <summary>
            /// Returns an enumerator that iterates through the collection.
            /// </summary>
            /// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override IEnumerator GetEnumerator()
            {
                return this.collection.Keys.GetEnumerator();
            }

            /// <summary>
            /// Gets the factory for SqlCeDataFactory.
            /// </summary>
            /// <returns>An Telremex.Data.Common.DataFactory object that represents the factory for SQL Server CE.</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            /// <summary>
            /// Gets the number of elements contained in the Telremex.Data.Common.GroupByColumnCollection collection.
            /// </summary>
            /// <returns>The number of elements contained in the Telremex.Data.Common.GroupByColumnCollection collection.</returns>
            protected override int GetItemsCount()
            {
                return this.collection.Count;
            }

            /// <summary>
            /// Gets the column component that the specified column belongs to.
            /// </summary>
            /// <param name="column">The Telremex.Data.Common.Column object to get its column component.</param>
            /// <returns>An Telremex.Data.Common.ColumnComponent object that represents the column component that the column parameter belongs to.</returns>
            protected override ColumnComponent GetColumnComponent(Column column)
            {
                ColumnComponent columnComponent = null;
                if (this.collection.Contains(column))
                {
                    columnComponent = this.collection[column].Value.SqlComponent as ColumnComponent;
                }
                return columnComponent;
            }

            /// <summary>
            /// Returns an Telremex.Data.Common.SqlComponentCollection that has this component as the parent.
            /// </summary>
            /// <remarks>
            /// This property returns a collection of ISqlComponent that has this ISqlComponent as a parent. This allows you to get a list of child objects.
            /// </remarks>
            /// <returns>An Telremex.Data.Common.SqlComponentCollection that has this component as the parent.</returns>
            protected override SqlComponentCollection GetSqlComponentCollection()
            {
                List<ISqlComponent> components = new List<ISqlComponent>();
                if (this.collection != null)
                {
                    foreach (KeyValuePair<Column, ContainerItem> item in this.collection)
                    {
                        components.Add(item.Value.SqlComponent);
                    }
                }
                return new SqlComponentCollection(components.ToArray());
            }

            #region Private Method

            private void BuildComponent(SqlCeSelectTableCollection tables)
            {
                if (this.tables != tables)
                {
                    if (this.tables != null)
                    {
                        // Clearing before switching to another table set drops every grouped
                        // column that came from the old tables. The old handler is then detached
                        // so those tables no longer reach this collection.
                        this.Clear();
                        this.tables.CollectionChanged -= this.TablesCollectionChanged;
                    }
                    this.tables = tables;
                    // The handler is attached so that removing a table from the query also removes
                    // its grouped columns; see TablesCollectionChanged.
                    this.tables.CollectionChanged += this.TablesCollectionChanged;
                    this.Changed = true;
                }
            }

            private SqlCeSelectTable GetSelectTable(Column column)
            {
                SqlCeSelectTable selectTable = null;
                try
                {
                    // Tables are looked up by the column's DataSchema. Any exception from the
                    // indexer is replaced with a DataException that names the column.
                    selectTable = this.tables[column.DataSchema];
                }
                catch
                {
                    throw new DataException(String.Format(CultureInfo.InvariantCulture,
                        "The table of the column '{0}' is not in the source tables.", column.Name));
                }
                return selectTable;
            }

            #endregion Private Method

            #region ISqlComponent Members

            /// <summary>
            /// Inserts and returns a site with the specified ISqlComponent.
            /// </summary>
            /// <param name="component">The Telremex.Data.Common.ISqlComponent object to associate with the site.</param>
            /// <remarks>
            /// This method creates a site of Telremex.Data.Common.SqlSite with this object and the supplied Telremex.Data.Common.ISqlComponent. It can then be placed in the container of this component which
            /// adds the Telremex.Data.Common.ISqlComponent to the collection and assigns the site to the ISqlComponent.
            /// </remarks>
            protected override void AddComponent(ISqlComponent component)
            {
                Column key = null;
                ContainerItem value = null;
                if (component is SqlCeSelectColumn)
                {
                    SqlCeSelectColumn selectColumn = component as SqlCeSelectColumn;
                    // The ColumnSchema of the select column becomes the map key, so each schema
                    // column can be grouped at most once; a second one raises the duplicate
                    // ArgumentException below.
                    key = selectColumn.ColumnSchema;
                    value = new ContainerItem();
                    value.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeSelectColumn));
                }

                // A select column whose ColumnSchema is null cannot be keyed and is rejected with
                // an ArgumentException.
                if (key != null)
                {
                    if (!this.collection.Contains(key))
                    {
                        // The entry is stored under both the column key and, through AddRefKey,
                        // the component itself. This is what lets ContainsComponent, RegisterSql
                        // and RegisterParameter find a child by reference.
                        this.collection.Add(key, value);
                        component.Site = this.CreateSqlSite(component);
                        this.collection.AddRefKey(key, component);

                        this.Changed = true;
                    }
                    else
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                }
                else
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                        "The ColumnSchema of the component '{0}' is null.", component), "component");
                }
            }

            /// <summary>
            /// Determines whether the specified ISqlComponent object is a member of the collection.
            /// </summary>
            /// <param name="component">The ISqlComponent object to check for membership in the collection.</param>
            /// <returns>true if the collection contains specified ISqlComponent; otherwise, false.</returns>
            protected override bool ContainsComponent(ISqlComponent component)
            {
                return this.collection.ContainsRefKey(component);
            }

            /// <summary>
            /// Removes a specified ISqlComponent object from any ISqlContainer object.
            /// </summary>
            /// <remarks>
            /// Removes given component from this container. If container is not of type ISqlContainer, then no action is taken.
            /// </remarks>
            /// <param name="component">The ISqlComponent object to be removed.</param>
            protected override bool RemoveComponent(ISqlComponent component)
            {
                bool result = false;
                if (component != null)
                {
                    // Removal is by component reference. When the component is not in this
                    // collection the result is false and nothing else below happens.
                    result = this.collection.RemoveWithKey(component);
                }

                if (result)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    if ((this.CollectionChanged != null) &&
                        (component is SqlCeSelectColumn))
                    {
                        // The event reports the removed column's ColumnSchema.ColumnSchema in the
                        // old items, at index 0, with no new items.
                        NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(
                            NotifyCollectionChangedAction.Remove, null, 0, new Column[]
                                {
                                    (component as SqlCeSelectColumn).ColumnSchema.SourceColumn
                                }, 0);
                        this.CollectionChanged(this, args);
                    }
                    this.Changed = true;
                }

                return result;
            }

            /// <summary>
            /// Determine whether the sql statement was registered.
            /// </summary>
            /// <remarks>
            /// Determine whether the sql statement of the component was registered in the container. If exists, use new value to refresh the original,
            /// else do nothing.
            /// </remarks>
            /// <param name="component">The Telremex.Data.ISqlComponent object that register the sql statement.</param>
            /// <param name="sql">The sql statement of the component.</param>
            /// <returns>true if the sql statement of the component exists in the ISqlContainer; otherwise, false.</returns>
            protected override bool RegisterSql(ISqlComponent component, string sql)
            {
                // Only a registered child can store its SQL. For an unknown component the method
                // returns false and nothing is stored.
                bool result = this.collection.ContainsRefKey(component);
                if (result)
                {
                    this.collection.Key[component].Value.CommandData.SqlText = sql;
                }

                return result;
            }

            /// <summary>
            /// Determine whether the sql parameter was registered.
            /// </summary>
            /// <remarks>
            /// Determine whether the sql statement of given component was registered in this component. If exists, use new sql parameter array refresh
            /// the original; ether do nothing.
            /// </remarks>
            /// <param name="component">The Telremex.Data.ISqlComponent object that register the sql statement.</param>
            /// <param name="parameters">The sql parameter of the component.</param>
            /// <returns>true if the sql parameter of the component exists in the ISqlContainer; otherwise, false.</returns>
            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
            {
                bool result = this.collection.ContainsRefKey(component);
                if (result)
                {
                    ContainerItem containerItem = this.collection.Key[component].Value;
                    containerItem.CommandData.Parameters.Clear();
                    containerItem.CommandData.Parameters.AddRange(parameters);
                }
                return result;
            }

            /// <summary>
            /// Builds all the child component's sql statement and parameter into they parent container.
            /// Calling build will cause component to regenerate the sql statement and update the ISqlContainer. To determine whether
            /// this component needs Build, call NeedBuild.
            /// </summary>
            /// <returns>true if built successfully; otherwise false.</returns>
            protected override bool ComponentSqlBuilder()
            {
                bool result = true;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    this.builder.Clear();
                    this.parameters.Clear();
                    // Every child is built before any text is joined. The first failure stops the
                    // loop and leaves the result false, so the container keeps its earlier text
                    // and parameters.
                    foreach (KeyValuePair<Column, ContainerItem> item in this.collection)
                    {
                        result = item.Value.SqlComponent.SqlBuilder();
                        if (!result)
                        {
                            break;
                        }
                    }

                    if (result)
                    {
                        foreach (KeyValuePair<Column, ContainerItem> item in this.collection)
                        {
                            // Children with empty SQL are skipped so the comma builder does not
                            // produce empty list items. For example, children "a" and "b" join to
                            // "a,b".
                            if (!String.IsNullOrEmpty(item.Value.CommandData.SqlText))
                            {
                                this.builder.Add(item.Value.CommandData.SqlText);
                            }
                            if (item.Value.CommandData.Parameters != null)
                            {
                                this.parameters.AddRange(item.Value.CommandData.Parameters);
                            }
                        }
                        if (container != null)
                        {
                            container.RegisterSql(this, this.builder.ToString());
                            container.RegisterParameter(this, this.parameters.ToArray());
                        }
                    }
                    // Changed is cleared only when every child succeeded, so a failed build is
                    // retried on the next call.
                    this.Changed = !result;
                }
                else
                {
                    result = true;
                }

                return result;
            }

            #endregion ISqlComponent Members

            internal bool Exists(Column column)
            {
                bool result = false;
                if (this.collection.Count > 0)
                {
                    foreach (Column tmpColumn in this.collection.Keys)
                    {
                        // Exists compares by EqualsInDataSchema, not by key equality as Contains
                        // does, so a different Column instance with matching schema data counts as
                        // present.
                        result = column.EqualsInDataSchema(tmpColumn);
                        if (result)
                        {
                            break;
                        }
                    }
                }
                return result;
            }

            #region Event Handler

            void TablesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                // Only removals matter here. When a table is added, no grouped column can lose its
                // source, so every other action is ignored.
                if (args.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> columns = new List<Column>();
                    List<Column> removeColumns = new List<Column>();
                    // OldItems is read as key/value pairs whose values are
                    // SqlCeSelectTableCollection.Items, so each entry gives access to the table
                    // that left the collection.
                    foreach (KeyValuePair<object, SqlCeSelectTableCollection.SqlCeSelectTableItem> keyValue in args.OldItems)
                    {
                        foreach (Column column in keyValue.Value.Table.Columns.Schema)
                        {
                            columns.Add(column);
                        }
                    }
                    // If the removed tables have no schema columns, there is nothing to match
                    // against, so the scan of the grouped columns is skipped.
                    if (columns.Count > 0)
                    {
                        foreach (Column column in this.collection.Keys)
                        {
                            // A grouped column stays in the group only while its table is still a
                            // source. Each key here is compared through its ColumnSchema against
                            // the schema columns of every table that was just removed.
                            if (columns.Contains(column.SourceColumn))
                            {
                                removeColumns.Add(column);
                            }
                        }

                        foreach (Column column in removeColumns)
                        {
                            // Remove is not called inside the loop over this.collection.Keys
                            // because it removes entries from that same collection; matches are
                            // gathered first into removeColumns and removed afterwards, so the
                            // enumeration is never modified while it runs.
                            Remove(column);
                        }
                    }
                }
            }

            #endregion Event Handler
        }

        #endregion Public Classes
    }
}
