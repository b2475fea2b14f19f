namespace Telremex.Data.MySql.Orders {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Data;
    using Telremex;
    using Telremex.Collections.Generic;
    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.MySql.Common;

    /// <summary>
    /// Represents a collection of columns in order by SQL.
    /// </summary>
    public abstract class MySqlOrderBy : OrderBy {
        /// <summary>
        /// Represents a collection of columns for a MySQL order by SQL.
        /// </summary>
        public abstract class ColumnCollection : OrderByColumnCollection {
            #region Fields
            /// <summary>
            /// Collection of columns to include in the order by statement.
            /// </summary>
            internal MultiKeyValuePairCollection<Column, ContainerItem> items;
            /// <summary>
            /// A collector of each individual sql statement from every child components.
            /// </summary>
            internal SqlTextBuilder childComponentsSqlBuilder;
            /// <summary>
            /// A collector of parameters from every child components.
            /// </summary>
            internal ParameterCollection metaParams;
            #endregion

            #region Public Abstract Methods
            /// <summary>
            /// Add a column to the collection.
            /// </summary>
            /// <param name="column">The column to be added.</param>
            /// <param name="order">The sort order for the column.</param>
            public abstract void Add(Column column, SortOrder order);

            /// <summary>
            /// Add an array of columns in the collection.
            /// </summary>
            /// <param name="columns">The columns to be added.</param>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public abstract void AddRange(Column[] columns);
            #endregion

            #region Constructors
            /// <summary>
            /// Initialize the instance with a container, where the instance should reside.
            /// </summary>
            /// <param name="container">The container where the instance should reside.</param>
            public ColumnCollection(ISqlContainer container) {
                this.items = new MultiKeyValuePairCollection<Column, ContainerItem>();

                // The separator is a comma, so column entries are joined as the comma-separated
                // list that follows ORDER BY.
                this.childComponentsSqlBuilder = new SqlTextBuilder(",");
                this.metaParams = new ParameterCollection();

                this.SetSqlContainer(container);
            }
            #endregion

            #region Public Methods
            /// <summary>
            /// Add a column in the collection.
            /// </summary>
            /// <param name="column">The column to be added.</param>
            /// <remarks>
            /// A SortOrder.Ascending will be used for the column.
            /// </remarks>
            public override void Add(Column column) {
                // A column added without an order uses SortOrder.Ascending.
                Add(column, SortOrder.Ascending);
            }

            /// <summary>
            /// Remove all the columns from the collection.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Clear() {
                this.items.Clear();
                // Setting Changed makes the next build register an empty column list in place of
                // the old one.
                this.Changed = true;
            }

            /// <summary>
            /// Remove a column from the collection.
            /// </summary>
            /// <param name="column">The column to remove from the order by statement.</param>
            /// <returns>
            /// True if the column was successfully removed from the collection; otherwise false.
            /// </returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Remove(Column column) {
                return this.items.Contains(column) && this.RemoveComponent(this.items[column].Value.SqlComponent);
            }

            /// <summary>
            /// Determines whether a column is the collection.
            /// </summary>
            /// <param name="column">The column to check.</param>
            /// <returns>
            /// True if the column is found in the collection; otherwise false.
            /// </returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool Contains(Column column) {
                return this.items.Contains(column);
            }

            /// <summary>
            /// Returns an enumerator that iterates through a collection of columns.
            /// </summary>
            /// <returns>
            /// An IEnumerator object that can be used to iterate through the collection.
            /// </returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override IEnumerator GetEnumerator() {
                // Enumeration yields only the Column keys, not their components or sort orders.
                return this.items.Keys.GetEnumerator();
            }
            #endregion

            #region Protected Methods
            /// <summary>
            /// Get the data factory that is specific to the derived class.
            /// </summary>
            /// <returns>
            /// Return the data factory.
            /// </returns>
            protected override DataFactory GetDataFactory() {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Get all the child-level sql components of the current component.
            /// </summary>
            /// <returns>
            /// An array of the ISqlComponent objects that belongs to the current collection.
            /// </returns>
            protected override SqlComponentCollection GetSqlComponentCollection() {
                // Components are returned in the collection's enumeration order, which is the same
                // order used to join the SQL text.
                List<ISqlComponent> list = new List<ISqlComponent>();
                foreach (KeyValuePair<Column, ContainerItem> pair in this.items) {
                    list.Add(pair.Value.SqlComponent);
                }
                return new SqlComponentCollection(list.ToArray());
            }

            /// <summary>
            /// The number of items (columns) in the collection.
            /// </summary>
            /// <returns>
            /// The number of columns in the collection.
            /// </returns>
            protected override int GetItemsCount() {
                return this.items.Count;
            }

            /// <summary>
            /// Retrieve the column component where it belongs in the collection.
            /// </summary>
            /// <param name="column">The columm to pull the value from.</param>
            /// <returns>
            /// Returns the column component for the column specified; otherwise null.
            /// </returns>
            protected override ColumnComponent GetColumnComponent(Column column) {
                ColumnComponent comp = null;
                // The Contains check guards the indexer, so a missing column yields null instead
                // of an indexer lookup.
                if (this.items.Contains(column)) {
                    comp = this.items[column].Value.SqlComponent as ColumnComponent;
                }
                return comp;
            }

            /// <summary>
            /// Determine if the collection contain a particular sql component.
            /// </summary>
            /// <param name="component">The component to look for (which must not be null).</param>
            /// <returns>
            /// True if the item was found; otherwise false.
            /// </returns>
            protected override bool ContainsComponent(ISqlComponent component) {
                return this.items.ContainsRefKey(component);
            }

            /// <summary>
            /// Remove the component from the collection.
            /// </summary>
            /// <param name="component">The component to remove from the collection.</param>
            /// <returns>
            /// True if the item was found and successfully removed; otherwise false.
            /// </returns>
            protected override bool RemoveComponent(ISqlComponent component) {
                bool removed = false;
                if (component != null) {
                    removed = this.items.RemoveWithKey(component);
                }
                // Clearing the site detaches the removed component from this collection. Changed
                // forces the clause to be rebuilt on the next build.
                if (removed) {
                    if (component.Site != null) {
                        component.Site = null;
                    }
                    this.Changed = true;
                }
                return removed;
            }

            /// <summary>
            /// Register the sql statement of a component with the current order by component.
            /// </summary>
            /// <param name="component">The child-component that is currently being handled.</param>
            /// <param name="sql">The sql statement of the component.</param>
            /// <returns>
            /// Return true if the component was registered successfully; otherwise false.
            /// </returns>
            protected override bool RegisterSql(ISqlComponent component, string sql) {
                // Components are looked up by reference. A component that does not belong to this
                // collection is reported as unregistered and leaves every item unchanged.
                bool registered = this.items.ContainsRefKey(component);
                if (registered) {
                    this.items.Key[component].Value.CommandData.SqlText = sql;
                }
                return registered;
            }

            /// <summary>
            /// Register the parameters of a component with the current order by component.
            /// </summary>
            /// <param name="component">The child-component that is currently being handled.</param>
            /// <param name="parameters">The command parameters of the component.</param>
            /// <returns>
            /// Return true if the component was registered successfully; otherwise false.
            /// </returns>
            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
                bool registered = this.items.ContainsRefKey(component);
                if (registered) {
                    ContainerItem item = this.items.Key[component].Value;
                    // Clearing before AddRange keeps a rebuilt component from stacking its new
                    // parameters on top of the old ones.
                    item.CommandData.Parameters.Clear();
                    item.CommandData.Parameters.AddRange(parameters);
                }
                return registered;
            }

            /// <summary>
            /// Build or obtain the data for the sql components.
            /// </summary>
            /// <returns>
            /// Returns true if all the SQL statement and parameters for the components were built, obtained, and registered; otherwise false.
            /// </returns>
            protected override bool ComponentSqlBuilder() {
                bool registered = true;

                if (this.Changed) {
                    ISqlContainer cont = this.GetSqlContainer();

                    this.childComponentsSqlBuilder.Clear();
                    this.metaParams.Clear();

                    // Step 1: Loop to build or obtain all data from all components.
                    foreach (KeyValuePair<Column, ContainerItem> pair in this.items) {
                        // Every column component must finish building before anything is
                        // collected. Building can call back into RegisterSql and RegisterParameter
                        // here, which refresh each item's CommandData. The first failure stops the
                        // loop, and the collectors stay empty.
                        registered = pair.Value.SqlComponent.SqlBuilder();
                        if (!registered) {
                            break;
                        }
                    }

                    // Step 2: Loop again to collect all the renewed data from the components.
                    if (registered) {
                        // This second pass reads the CommandData that the first pass just
                        // refreshed. Merging it into the first loop would let a later failure
                        // leave the collectors partly filled.
                        foreach (KeyValuePair<Column, ContainerItem> pair in this.items) {
                            // Columns with null or empty SQL text are skipped, so they add no
                            // stray separator between the comma-joined entries.
                            if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText)) {
                                this.childComponentsSqlBuilder.Add(pair.Value.CommandData.SqlText);
                            }
                            if (pair.Value.CommandData.Parameters != null) {
                                this.metaParams.AddRange(pair.Value.CommandData.Parameters);
                            }
                        }

                        if (cont != null) {
                            cont.RegisterSql(this, this.childComponentsSqlBuilder.ToString());
                            cont.RegisterParameter(this, this.metaParams.ToArray());
                        }
                    }
                    // The flag is reset only when the build succeeded, so a failed build is
                    // retried on the next call.
                    this.Changed = !registered;
                }
                else {
                    // When nothing has changed, the container already holds the last registered
                    // SQL and parameters, so there is nothing to redo.
                    registered = true;
                }
                return registered;
            }
            #endregion
        }

        #region Internals
        /// <summary>
        /// Initialize all internal variables usually the first time the collection is created.
        /// </summary>
        /// <param name="values">The optional array of values.</param>
        protected virtual void InitInstance(object[] values) {
            // This list holds the ORDER BY keyword followed by the column text and uses its
            // default separator. The column collection keeps its own comma-separated list.
            this.childComponentsSqlBuilder = new SqlTextBuilder();
            this.metaParams = new ParameterCollection();

            this.cmd = new CommandData();
        }
        #endregion

        #region Fields
        /// <summary>
        /// The collection of columns to be used for the order by statement.
        /// </summary>
        internal ColumnCollection cols;
        /// <summary>
        /// A collector of each individual sql statement from every child components.
        /// </summary>
        internal SqlTextBuilder childComponentsSqlBuilder;
        /// <summary>
        /// A collector of parameters from every child components.
        /// </summary>
        internal ParameterCollection metaParams;
        /// <summary>
        /// The current set of parameters being processed.
        /// </summary>
        internal CommandData cmd;
        #endregion

        #region Public Protected Methods
        /// <summary>
        /// Create and initialize all SQL and custom components that belongs and outside of the SQL builder.
        /// </summary>
        protected abstract void CreateColumnCollection();
        #endregion

        #region Internal Properties
        /// <summary>
        /// Determines whether the current object is valid for an SQL builder.
        /// </summary>
        internal bool IsValid {
            get {
                // The cast reaches the Count member through the IColumnCollection interface.
                return ((IColumnCollection)this.cols).Count > 0;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Create a new instance of the order by builder with a container and values (multi or complex ordering).
        /// </summary>
        /// <param name="container">The valid container to hold the current object. Cannot be null.</param>
        /// <param name="values">The values to be use when creating the order by statement. When this value is not null, the multiple orders can be defined here, or use normal order by statement.</param>
        public MySqlOrderBy(ISqlContainer container, params object[] values) {
            // The collectors and cmd are created before CreateColumnCollection runs, so a derived
            // implementation can rely on them. The container is attached last, once the columns
            // exist.
            this.InitInstance(values);
            this.CreateColumnCollection();

            this.SetSqlContainer(container);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add a column with the default sorting to the order by collection.
        /// </summary>
        /// <param name="column">The column to be added in the order by.</param>
        public override void By(Column column) {
            this.By(column, SortOrder.Ascending);
        }

        /// <summary>
        /// Add a column with a specific sorting to the order by collection.
        /// </summary>
        /// <param name="column">The column to be added in the order by.</param>
        /// <param name="order">The sort order to use by the column in the order by statement.</param>
        /// <returns>The current instance that has the new order by statement.</returns>
        public MySqlOrderBy By(Column column, SortOrder order) {
            this.cols.Add(column, order);
            // Changed is set here as well as inside the collection, so the outer ORDER BY text is
            // also rebuilt on the next build.
            this.Changed = true;

            return this;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Get the data factory that is specific to the derived class.
        /// </summary>
        /// <returns>
        /// Return the data factory.
        /// </returns>
        protected override DataFactory GetDataFactory() {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Get all the child-level sql components of the current component.
        /// </summary>
        /// <returns>
        /// An array of the ISqlComponent objects that belongs to the current collection.
        /// </returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            return new SqlComponentCollection(new ISqlComponent[] { this.cols });
        }

        /// <summary>
        /// Get the columns that are used in the order by statement.
        /// </summary>
        /// <returns>
        /// Returns the collection of columns object.
        /// </returns>
        protected override OrderByColumnCollection GetColumns() {
            return this.cols;
        }

        /// <summary>
        /// Set complex orders from a sequence of columns, each optionally followed by its sort order.
        /// </summary>
        /// <param name="values">The values to set.</param>
        protected virtual void SetComplexOrders(params object[] values) {
            // Null is rejected, while an empty array adds nothing.
            if (values == null) {
                ExceptionHelper.ThrowArgumentNull("values");
            }

            // Go through each column to get their sort order.
            Column col = null;
            // Values are read as a sequence in which each column may be followed by its sort
            // order. For example, (A, SortOrder.Descending, B, C, SortOrder.Ascending) adds A
            // descending, B with SortOrder.Ascending, and C ascending. A value that is neither a Column
            // nor a SortOrder is ignored. So is a SortOrder with no pending column, including one
            // that repeats after a column already has its order.
            foreach (object value in values) {
                if (col == null) {
                    if (value is Column) {
                        col = value as Column;
                    }
                }
                else if (value is Column) {
                    // A second column arrives before any order for the pending one, so the pending
                    // column gets SortOrder.Ascending.
                    this.By(col, SortOrder.Ascending);
                    col = value as Column;
                }
                else if (value is SortOrder) {
                    this.By(col, (SortOrder)value);
                    // Clearing the pending column means the next SortOrder cannot attach to the
                    // same column again.
                    col = null;
                }
            }

            // Set the column even though there is no order specified.
            if (col != null) {
                // A trailing column with no order after it is still added, with SortOrder.Ascending.
                this.By(col, SortOrder.Ascending);
            }
        }

        /// <summary>
        /// Add the component to the order by collection.
        /// </summary>
        /// <param name="component">The component to add in the collection.</param>
        protected override void AddComponent(ISqlComponent component) {
            // An order by accepts exactly one child, a ColumnCollection. Adding the same instance
            // again does nothing. A different collection, once one is set, is rejected, as is any
            // other component type.
            if (component is ColumnCollection) {
                if (this.cols != component) {
                    if (this.cols != null) {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.cols = component as ColumnCollection;

                    // The site links the collection back to this order by, so the collection's
                    // RegisterSql and RegisterParameter calls can reach it.
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// Determine if the collection contain a particular sql component.
        /// </summary>
        /// <param name="component">The component to look for (which must not be null).</param>
        /// <returns>
        /// True if the item was found; otherwise false.
        /// </returns>
        protected override bool ContainsComponent(ISqlComponent component) {
            return (component != null) && (component == this.cols);
        }

        /// <summary>
        /// Remove the component from the collection.
        /// </summary>
        /// <param name="component">The component to remove from the collection (which must not be null).</param>
        /// <returns>
        /// Always false; the collection of columns cannot be removed.
        /// </returns>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool removed = false;
            // The column collection cannot be detached, so asking to remove it throws. Any other
            // component is reported as not removed.
            if (component == this.cols) {
                ExceptionHelper.ThrowComponentExists("component", component, this);
            }
            if (removed) {
                if (component.Site != null) {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return removed;
        }

        /// <summary>
        /// Register the sql statement of a component with the current order by component.
        /// </summary>
        /// <param name="component">The child-component that is currently being handled.</param>
        /// <param name="sql">The sql statement of the component.</param>
        /// <returns>
        /// Return true if the component was registered successfully; otherwise false.
        /// </returns>
        protected override bool RegisterSql(ISqlComponent component, string sql) {
            bool registered = false;
            // The assignment inside the condition records whether the component is this order by's
            // own column collection. Only that single child may write to cmd.
            if (registered = (component == this.cols)) {
                this.cmd.SqlText = sql;
            }
            return registered;
        }

        /// <summary>
        /// Register the parameters of a component with the current order by component.
        /// </summary>
        /// <param name="component">The child-component that is currently being handled.</param>
        /// <param name="parameters">The command parameters of the component.</param>
        /// <returns>
        /// Return true if the component was registered successfully; otherwise false.
        /// </returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool registered = false;
            // Parameters from the column collection replace the previous set rather than
            // accumulate, so repeated builds do not duplicate them.
            if (registered = (component == this.cols)) {
                this.cmd.Parameters.Clear();
                this.cmd.Parameters.AddRange(parameters);
            }
            return registered;
        }

        /// <summary>
        /// Build or obtain the data for the sql components.
        /// </summary>
        /// <returns>
        /// Returns true if all the SQL statement and parameters for the components were built, obtained, and registered; otherwise false.
        /// </returns>
        protected override bool ComponentSqlBuilder() {
            bool registered = false;

            if (this.Changed) {
                ISqlContainer cont = this.GetSqlContainer();
                this.childComponentsSqlBuilder.Clear();
                this.metaParams.Clear();

                // An empty column collection is not an error. It counts as success and registers
                // an empty SQL text and no parameters with the container, so an empty ORDER BY
                // clause is never emitted.
                if (this.IsValid) {
                    registered = ((ISqlComponent)this.cols).SqlBuilder();
                    if (registered) {
                        // The keyword and the column list go into one list, which is joined into
                        // the text registered with the container.
                        this.childComponentsSqlBuilder.Add("ORDER BY");
                        this.childComponentsSqlBuilder.Add(this.cmd.SqlText);
                        // These parameters are the ones the column collection registered through
                        // RegisterParameter during the SqlBuilder call above.
                        this.metaParams.AddRange(this.cmd.Parameters);
                    }
                }
                else {
                    registered = true;
                }
                if (registered && (cont != null)) {
                    cont.RegisterSql(this, this.childComponentsSqlBuilder.ToString());
                    cont.RegisterParameter(this, this.metaParams.ToArray());
                }
                this.Changed = !registered;
            }
            else {
                registered = true;
            }
            return registered;
        }
        #endregion
    }
}
