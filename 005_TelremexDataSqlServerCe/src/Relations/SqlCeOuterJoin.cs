namespace Telremex.Data.SqlServerCe.Relations {
    using System;
    using System.Data;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Telremex.Collections.Generic;
    using Telremex.Data.Common;
    using Telremex.Data.SqlServerCe.Common;
    using Telremex.Data.SqlServerCe.Conditions;
    using Telremex.Data.SqlServerCe.Tables;

    /// <summary>
    /// Represents the <see cref='SqlCeOuterJoin'/> class.
    /// </summary>
    public class SqlCeOuterJoin : OuterJoin {

        /// <summary>
        /// Represents the <see cref='DataSchema'/> field.
        /// </summary>
        private object dataSchema = null;

        /// <summary>
        /// Represents the <see cref='TableComponent'/> field.
        /// </summary>
        private ISqlComponent tableComponent = null;

        /// <summary>
        /// Represents the <see cref='tableForm'/> field.
        /// </summary>
        private TableComponent tableForm = null;

        /// <summary>
        /// Represents the <see cref='TableData'/> field.
        /// </summary>
        private CommandData tableData = null;

        /// <summary>
        /// Represents the <see cref='onComponent'/> field.
        /// </summary>
        private SqlCeJoinOn onComponent = null;

        /// <summary>
        /// Represents the <see cref='OnData'/> field.
        /// </summary>
        private CommandData onData = null;

        /// <summary>
        /// Represents the <see cref='parameters'/> field.
        /// </summary>
        private ParameterCollection parameters = null;

        /// <summary>
        /// Represents the <see cref='sql'/> field.
        /// </summary>
        private SqlTextBuilder sql = null;

        /// <summary>
        /// Represents the <see cref='connectorText'/> field.
        /// </summary>
        private string connectorText = string.Empty;

        /// <summary>
        /// Represents the <see cref='tables'/> field.
        /// </summary>
        private SqlCeSelectTableCollection tables = null;

        /// <summary>
        /// Represents the <see cref='DataSchema'/> property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema {
            get { return GetDataSchema(); }
            set { SetDataSchema(value); }
        }

        /// <summary>
        /// Represents the <see cref='TableComponent'/> property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlCeSelectTable TableComponent {
            get { return GetTableComponent() as SqlCeSelectTable; }
        }

        /// <summary>
        /// Represents the <see cref='On'/> property.
        /// </summary>
        public SqlCeJoinOn On {
            get { return GetOnCondition() as SqlCeJoinOn; }
        }

        /// <summary>
        /// Falls back to the container when no collection was given, and caches it once found.
        /// </summary>
        internal SqlCeSelectTableCollection Tables {
            get {
                if (tables == null) {
                    tables = GetSqlContainer() as SqlCeSelectTableCollection;
                }
                return tables;
            }
        }

        /// <summary>
        /// Represents the <see cref='SqlCeOuterJoin'/> instance.
        /// </summary>
        /// <param name="joinType"></param>
        /// <param name="dataSchema"></param>
        /// <param name="container"></param>
        public SqlCeOuterJoin(OuterJoinType joinType, object dataSchema, ISqlContainer container) {
            // InitInstance must run first, because the buffers it creates are read by AddComponent
            // and the build step.
            InitInstance();
            SetOuterJoinType(joinType);
            SetDataSchema(dataSchema);
            // CreateOnComponent reads this.tables, which is still null in this constructor, so the
            // join condition is linked to the collection afterwards.
            CreateOnComponent();
            SetSqlContainer(container);
            // The container doubles as the table collection only when it is a
            // SqlCeSelectTableCollection. Otherwise Tables stays null until the lazy getter asks
            // again.
            this.tables = container as SqlCeSelectTableCollection;
            if (tables != null) {
                this.onComponent.Tables = this.tables;
            }
        }

        /// <summary>
        /// Represents the <see cref='SqlCeOuterJoin'/> instance.
        /// </summary>
        /// <param name="joinType"></param>
        /// <param name="dataSchema"></param>
        /// <param name="tables"></param>
        /// <param name="container"></param>
        public SqlCeOuterJoin(OuterJoinType joinType, object dataSchema, SqlCeSelectTableCollection tables, ISqlContainer container) {
            InitInstance();
            // Tables is set before CreateOnComponent so that the join condition receives the
            // collection at construction.
            this.tables = tables;
            SetOuterJoinType(joinType);
            SetDataSchema(dataSchema);
            CreateOnComponent();
            SetSqlContainer(container);
        }

        /// <summary>
        /// Gets a specific data factory.
        /// </summary>
        /// <returns>A <see cref='SqlCeDataFactory'/> instance.</returns>
        protected override DataFactory GetDataFactory() {
            return SqlCeDataFactory.Instance;
        }

        /// <summary>
        /// Gets a series of child components.
        /// </summary>
        /// <returns>A <see cref='SqlComponentCollection'/> instance.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            return new SqlComponentCollection(new ISqlComponent[] {
                this.tableComponent,
                this.onComponent
            });
        }

        /// <summary>
        /// Gets the data schema object which the table component contains.
        /// </summary>
        /// <returns>An object representing data schema.</returns>
        protected virtual object GetDataSchema() {
            return this.dataSchema;
        }

        /// <summary>
        /// Gets the <see cref='Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn'/>.
        /// </summary>
        /// <returns>A <see cref='Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn'/> instance.</returns>
        protected override On GetOnCondition() {
            return this.onComponent;
        }

        /// <summary>
        /// Gets the <see cref='Telremex.Data.SqlServerCe.Tables.SqlCeSelectTable'/>.
        /// </summary>
        /// <returns>A <see cref='Telremex.Data.SqlServerCe.Tables.SqlCeSelectTable'/> instance.</returns>
        protected override TableComponent GetTableComponent() {
            return this.tableForm;
        }

        /// <summary>
        /// Sets the <see cref='OuterJoinType'/> value.
        /// </summary>
        /// <param name="joinType"></param>
        protected override void SetOuterJoinType(OuterJoinType joinType) {
            base.SetOuterJoinType(joinType);
            // The keyword is refreshed only when the type actually changed or none was ever set. A
            // value outside the three cases leaves connectorText as it was, which is empty on the
            // first call.
            if (Changed || string.IsNullOrEmpty(this.connectorText)) {
                switch (joinType) {
                    case OuterJoinType.Left:
                        this.connectorText = "LEFT OUTER JOIN";
                        break;
                    case OuterJoinType.Right:
                        this.connectorText = "RIGHT OUTER JOIN";
                        break;
                    case OuterJoinType.Full:
                        this.connectorText = "FULL OUTER JOIN";
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the data schema object which the table component contains.
        /// </summary>
        /// <param name="dataSchema">An object representing data schema.</param>
        protected virtual void SetDataSchema(object dataSchema) {
            // Reference comparison, so assigning the same schema object again does nothing and
            // raises no change event.
            if (this.dataSchema != dataSchema) {
                this.dataSchema = dataSchema;
                if (this.dataSchema != null) {
                    // CreateTableForm's result is not kept here. The new table is expected to
                    // reach AddComponent with this instance as its container, and that is where
                    // tableComponent and tableForm are set.
                    CreateTableForm(this.dataSchema, this);
                } else {
                    // Clearing the schema detaches the current table. RemoveComponent ignores a
                    // null tableComponent, so this is harmless when no table exists yet.
                    RemoveComponent(this.tableComponent);
                }
            }
        }

        /// <summary>
        /// Call the method only when you have already put it into a container.
        /// </summary>
        /// <param name="component"></param>
        protected override void AddComponent(ISqlComponent component) {
            SqlCeSelectTable table = component as SqlCeSelectTable;
            if (table != null) {
                // Re-adding the current table is a no-op, which prevents duplicate change events
                // and a second Fill.
                if (table != this.tableComponent) {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    // Old values are recorded only when a table is being replaced, so the first
                    // assignment reports null old values.
                    if (this.tableComponent != null) {
                        arg.OldChildComponent = this.tableComponent;
                        arg.OldValue = this.tableForm.DataSchema;
                    }
                    this.tableComponent = component;
                    // The site is created before Fill runs, and Fill runs only when this join
                    // itself has a site whose mapper can supply provider and connection.
                    component.Site = CreateSqlSite(component);
                    this.tableForm = component as SqlCeSelectTable;
                    if (GetSqlSite() != null) {
                        ISqlMapper mapper = GetSqlSite().Mapper;
                        GetDataFactory().TableFactory.SetDatabaseProvider(tableForm.DataSchema, mapper.ProviderName);
                        GetDataFactory().TableFactory.SetUpDataProvider(tableForm.DataSchema, mapper.ConnectionString);
                    }
                    arg.NewChildComponent = this.tableComponent;
                    arg.NewValue = this.tableForm.DataSchema;
                    // Raises a DataSchema change carrying both the old and the new table, so
                    // listeners can tell a replacement from a first assignment.
                    SetChanged(true, arg);
                }
            } else {
                SqlCeJoinOn on = component as SqlCeJoinOn;
                if (on != null) {
                    if (on != this.onComponent) {
                        this.onComponent = component as SqlCeJoinOn;
                        ((ISqlComponent)this.onComponent).Site = CreateSqlSite(this.onComponent);
                        Changed = true;
                    }
                } else {
                    // Any component that is neither a select table nor a join condition is
                    // rejected with an exception.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlCeSelectTable), typeof(SqlCeJoinOn) });
                }
            }
        }

        /// <summary>
        /// Returns a value indicating whether the <see cref='SqlCeOuterJoin'/> object contains a specified sub-object.
        /// </summary>
        /// <param name="component">The sub-component at which you want to search.</param>
        /// <returns>true if the <see cref='SqlCeOuterJoin'/> object contains a specified sub-object; otherwise, false.</returns>
        protected override bool ContainsComponent(ISqlComponent component) {
            return (component != null) && ((this.tableComponent == component) || (this.onComponent == component));
        }

        /// <summary>
        /// Removes a child from the <see cref='SqlCeOuterJoin'/> container.
        /// </summary>
        /// <param name="component">The child to remove.</param>
        /// <returns>A boolean value indicates whether the child has been removed.</returns>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool removed = false;
            if (component != null) {
                if (this.tableComponent == component) {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    arg.OldChildComponent = this.tableComponent;
                    arg.OldValue = this.tableForm.DataSchema;
                    this.tableComponent = null;
                    this.tableForm = null;
                    // The site is cleared here and checked again below; the second check covers
                    // the join-condition branch.
                    if (component.Site != null) {
                        component.Site = null;
                    }
                    removed = true;
                    SetChanged(true, arg);
                } else if (this.onComponent == component) {
                    this.onComponent = null;
                    removed = true;
                    Changed = true;
                }
                // Returns false, and changes nothing, for null or for a component that is not one
                // of the two children.
                if (removed && (component.Site != null)) {
                    component.Site = null;
                }
            }
            return removed;
        }

        /// <summary>
        /// Registers the specified sql for child component.
        /// </summary>
        /// <param name="component">The child component which sql is for.</param>
        /// <param name="sql">A sql which is for the child component.</param>
        /// <returns>A boolean value indicates whether registered.</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql) {
            bool registered = false;
            // Child SQL is routed by reference identity. Text from an unknown component is ignored
            // and reported as false.
            if (this.tableComponent == component) {
                this.tableData.SqlText = sql;
                registered = true;
            } else if (this.onComponent == component) {
                this.onData.SqlText = sql;
                registered = true;
            }
            return registered;
        }

        /// <summary>
        /// Registers the specified parameters for child component.
        /// </summary>
        /// <param name="component">The child component which parameters are for.</param>
        /// <param name="parameters">A array of parameters which are for the child component.</param>
        /// <returns>A boolean value indicates whether registered.</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool registered = false;
            if (this.tableComponent == component) {
                // Clearing before AddRange makes a rebuild replace the child's parameters rather
                // than append to them.
                tableData.Parameters.Clear();
                tableData.Parameters.AddRange(parameters);
                registered = true;
            } else if (this.onComponent == component) {
                onData.Parameters.Clear();
                onData.Parameters.AddRange(parameters);
                registered = true;
            }
            return registered;
        }

        /// <summary>
        /// Any change in either child marks the join dirty so the next build regenerates the text.
        /// </summary>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            if (this.tableComponent == component) {
                Changed = true;
            } else if (this.onComponent == component) {
                Changed = true;
            }
        }

        /// <summary>
        /// Build a sql by query all child sqls.
        /// </summary>
        /// <returns>A boolean value indicates whether builded.</returns>
        protected override bool ComponentSqlBuilder() {
            bool success = false;
            // When nothing changed, the previously registered SQL stands and the build reports
            // success without rebuilding.
            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                // Buffers are reset before the active check, so a failed or skipped build leaves
                // no stale text behind.
                this.sql.Clear();
                this.parameters.Clear();
                // Throws if the join condition exists but is inactive, which stops an invalid ON
                // clause from being emitted.
                CheckOnComponentActive();
                // Without both a table and a condition, nothing is emitted and false is returned.
                // Changed stays set, so the next call builds again.
                if ((this.tableComponent != null) && (this.onComponent != null)) {
                    // The table is built before the condition, and the condition is skipped if the
                    // table fails.
                    success = this.tableComponent.SqlBuilder();
                    if (success) {
                        success = ((ISqlComponent)this.onComponent).SqlBuilder();
                    }
                    if (success) {
                        // The order keyword, table, ON text produces, for example, "LEFT OUTER
                        // JOIN <table> <on>". Parameters follow the same table-then-condition
                        // order so that positional markers line up.
                        this.sql.Add(this.connectorText);
                        this.sql.Add(this.tableData.SqlText);
                        this.sql.Add(this.onData.SqlText);
                        this.parameters.AddRange(this.tableData.Parameters);
                        this.parameters.AddRange(this.onData.Parameters);
                        // Without a container, the assembled SQL is built but never passed on.
                        if (container != null) {
                            container.RegisterSql(this, this.sql.ToString());
                            container.RegisterParameter(this, this.parameters.ToArray());
                        }
                    }
                }
                // Cleared only on success, so a failed build is retried on the next call.
                if (success) {
                    this.Changed = false;
                }
            } else {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Creates a table form which sql building is dependent on.
        /// </summary>
        /// <param name="dataSchema">The data schema object which the table component contains.</param>
        /// <param name="container"></param>
        /// <returns></returns>
        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container) {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }

        protected virtual On CreateOnComponent() {
            // Uses whatever this.tables holds at the moment of the call, which may be null in the
            // first constructor.
            return new SqlCeJoinOn(this.tables, this);
        }

        /// <summary>
        /// Initialize instance.
        /// </summary>
        protected virtual void InitInstance() {
            this.tableData = new CommandData();
            this.onData = new CommandData();
            this.sql = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        /// <summary>
        /// A missing condition passes this check and is handled by the null test in the builder.
        /// </summary>
        private void CheckOnComponentActive() {
            if ((this.onComponent != null) && !this.onComponent.IsActive) {
                ExceptionHelper.ThrowInvalidCondition();
            }
        }
    }
}
