/*
 * Builds and runs an Oracle INSERT statement as an ordered chain of SQL components (the INSERT
 * keyword, INTO, the table, the column list and the values), kept in a keyed linked list that
 * pairs each component with the CommandData holding the SQL fragment and parameters it registers.
 * AddComponent puts each of these five components at a fixed position relative to the others and
 * appends any other component at the end. Components report their text and parameters back through
 * RegisterSql and RegisterParameter. When Changed is set, MapperSqlBuilder or ComponentSqlBuilder
 * asks every component to build, then joins the fragments and parameters in list order. Execute
 * runs the joined result over a new OracleConnection, and the constructors must create the lists,
 * the version and the site before any component is added.
 */
namespace Telremex.Data.OracleClient {
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Oracle.DataAccess.Client;

    using Telremex.Collections.Generic;
    using Telremex.Data.Common;
    using Telremex.Data.OracleClient.Common;
    using Telremex.Data.OracleClient.Tables;
    using Telremex.Data.OracleClient.Columns;
    using Telremex.Data.OracleClient.Insert;

    /// <summary>
    /// <para>
    /// Oracle  INSERT  
    /// </para>
    /// </summary>
    public sealed class OracleInsertInto : InsertInto {
        /// <summary>
        /// Maps each component to the CommandData it fills in; list order is the order in which
        /// fragments are joined into the final statement.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> sqlComponents;
        /// <summary>
        /// The five fields below hold the fixed components; they are assigned only in AddComponent,
        /// and RemoveComponent refuses to remove any of them.
        /// </summary>
        private InsertComponent insert;
        private IntoComponent into;
        private OracleInsertTable table;
        private OracleInsertColumnCollection columns;
        private OracleInsertValues values;
        /// <summary>
        /// Merged parameters and merged SQL text; both are cleared and rebuilt on every build pass
        /// that runs while Changed is set.
        /// </summary>
        private ParameterCollection parameters;
        private SqlTextBuilder sqlTexts;
        /// <summary>
        /// Defaults to Oracle9, so the one-argument constructor's call to SetProviderVersion finds
        /// no difference and does not set Changed.
        /// </summary>
        private OracleVersion providerVersion = OracleVersion.Oracle9;

        #region Table 
        /// <summary>
        /// Gets the table component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleInsertTable Table {
            get {
                return this.GetTableComponent() as OracleInsertTable;
            }
        }
        #endregion

        #region Columns 
        /// <summary>
        /// Gets the column collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleInsertColumnCollection Columns {
            get {
                return this.GetColumns() as OracleInsertColumnCollection;
            }
        }
        #endregion

        /// <summary>
        ///  <see cref="OracleInsertInto" />  
        /// </summary>
        /// <param name="dataSchema">The database schema</param>
        public OracleInsertInto(object dataSchema) : this(dataSchema, OracleVersion.Oracle9) {
        }

        /// <summary>
        ///  <see cref="OracleInsertInto" />  
        /// </summary>
        /// <param name="dataSchema">The database schema</param>
        /// <param name="version">The Oracle version</param>
        public OracleInsertInto(object dataSchema, OracleVersion version) {
            // InitializeMembers must come first because every later step that adds a component
            // writes into sqlComponents; InitializeComponents comes last so the site exists when
            // it is read there.
            this.InitializeMembers();
            this.SetProviderVersion(version);
            this.InitializeSqlSite();
            this.InitializeComponents(dataSchema);
        }

        /// <summary>
        ///  <see cref="OracleInsertInto" />  
        /// </summary>
        /// <param name="dataSchema">The database schema</param>
        /// <param name="version">The Oracle version</param>
        /// <param name="connectionString">The connection string</param>
        public OracleInsertInto(object dataSchema, OracleVersion version, string connectionString) {
            this.InitializeMembers();
            this.SetProviderVersion(version);
            // Same order as the two-argument constructor, with the connection string stored before
            // the site and components are created.
            this.SetConnectionString(connectionString);
            this.InitializeSqlSite();
            this.InitializeComponents(dataSchema);
        }

        #region 
        public OracleInsertInto AllColumns() {
            // Returns this so calls can be chained, as in AllColumns().Execute().
            this.columns.All();
            return this;
        }

        /// <param name="cols">
        ///  <see cref="Column" />  <see langword="params" />  
        ///  <see cref="Array" />  <see cref="Column" /> 
        /// </param>
        public OracleInsertInto Column(params Column[] cols) {
            // Adds the given columns to the column component; chaining works as in AllColumns,
            // e.g. Column(a, b).Execute().
            this.columns.AddRange(cols);
            return this;
        }
        #endregion

        public override int Execute() {
            // Checked before any SQL is built, so a missing connection string fails before any
            // component runs.
            if (string.IsNullOrEmpty(base.ConnectionString)) {
                ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
            }
            int result = -1;
            // MapperSqlBuilder rebuilds only when Changed is set; otherwise the sqlTexts and
            // parameters from the last successful build are reused as they are.
            if (this.MapperSqlBuilder()) {
                using (OracleConnection connection = new OracleConnection(base.ConnectionString)) {
                    using (OracleCommand command = new OracleCommand(this.sqlTexts.ToString(), connection)) {
                        try {
                            // The parameters are attached anew on each call and removed again in
                            // finally, so the objects kept in this.parameters are detached from
                            // the command before it is disposed and can be reused by the next
                            // Execute.
                            foreach (IDataParameter parameter in this.parameters) {
                                command.Parameters.Add(parameter);
                            }
                            if (connection.State == ConnectionState.Closed) {
                                connection.Open();
                            }
                            // Holds the affected-row count returned by ExecuteNonQuery; result
                            // stays -1 only when that call does not return.
                            result = command.ExecuteNonQuery();
                        } catch (Exception ex) {
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        } finally {
                            command.Parameters.Clear();
                        }
                    }
                }
            } else {
                // Reached when a component's SqlBuilder reported failure; Changed stays set, so
                // the next Execute tries the build again.
                ExceptionHelper.ThrowSqlBuildFailed();
            }
            return result;
        }

        /// <summary>
        /// Execute the command with the column values of the specified entity.
        /// </summary>
        /// <param name="entity">Entity holding the column values</param>
        /// <returns></returns>
        internal int Execute(object entity) {
            // Copies the entity's column values into this insert's schema object before executing,
            // so the values component can pick them up on the next build.
            this.SetColumnValues(entity);
            return this.Execute();
        }

        #region Data accessor
        /// <summary>
        /// Gets the Oracle data factory.
        /// </summary>
        /// <returns>The Oracle data factory</returns>
        protected override DataFactory GetDataFactory() {
            return OracleDataFactory.Instance;
        }
        #endregion

        #region SqlComponent operation
        /// <summary>
        /// Gets the collection of SQL component sites.
        /// </summary>
        /// <returns>SQL component sites collection</returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            // Keys are copied in list order, so the collection lists the components in the same
            // order their SQL is joined.
            ISqlComponent[] components = new ISqlComponent[this.sqlComponents.Count];
            this.sqlComponents.Keys.CopyTo(components, 0);
            return new SqlComponentCollection(components);
        }

        /// <summary>
        /// Gets the data provider name.
        /// </summary>
        /// <returns>Provider name</returns>
        protected override ProviderName GetProviderName() {
            return ProviderName.OracleClient;
        }

        /// <summary>
        /// Gets the version of data provider.
        /// </summary>
        /// <returns>Provider version</returns>
        protected override object GetProviderVersion() {
            return this.providerVersion;
        }

        /// <summary>
        /// Insert columns
        /// </summary>
        /// <returns>Columns of the insert SQL</returns>
        protected override InsertColumnCollection GetColumns() {
            return this.columns;
        }

        /// <summary>
        /// Gets the table component of the insert SQL.
        /// </summary>
        protected override TableComponent GetTableComponent() {
            return this.table;
        }

        /// <summary>
        /// Sets the version value of data provider.
        /// </summary>
        /// <param name="value">Provider version</param>
        protected override void SetProviderVersion(object value) {
            // The cast throws InvalidCastException for a value of any other type; Changed is set
            // only on a real change, so setting the same version does not force a rebuild.
            OracleVersion version = (OracleVersion)value;
            if (this.providerVersion != version) {
                this.providerVersion = version;
                base.Changed = true;
            }
        }

        /// <summary>
        /// Adds a specialized component to this SQL.
        /// </summary>
        /// <param name="component">A specialized SQL component</param>
        protected override void AddComponent(ISqlComponent component) {
            // Each of the five fixed kinds has three cases: the instance already stored but not
            // sited in this container is put back at its fixed position; a new instance while one
            // is already stored throws; a first instance is stored and placed. The final order is
            // INSERT, INTO, table, columns, values, then any others.
            if (component is InsertComponent) {
                if (component == this.insert) {
                    // When the stored instance is already sited in this container nothing happens,
                    // so adding it twice does not duplicate it in the list.
                    if ((component.Site == null) || (component.Site.Container != this)) {
                        this.AddFirstComponent(component);
                        return;
                    }
                } else {
                    if (this.insert != null) {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.insert = component as InsertComponent;
                    this.AddFirstComponent(component);
                    return;
                }
            } else if (component is IntoComponent) {
                if (component == this.into) {
                    if ((component.Site == null) || (component.Site.Container != this)) {
                        this.AddAfterInsert(component);
                        return;
                    }
                } else {
                    if (this.into != null) {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.into = component as IntoComponent;
                    this.AddAfterInsert(component);
                    return;
                }
            } else if (component is OracleInsertTable) {
                if (component == this.table) {
                    if ((component.Site == null) || (component.Site.Container != this)) {
                        this.AddAfterInto(component);
                        return;
                    }
                } else {
                    if (this.table != null) {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.table = component as OracleInsertTable;
                    this.AddAfterInto(component);
                    return;
                }
            } else if (component is OracleInsertColumnCollection) {
                if (component == this.columns) {
                    if ((component.Site == null) || (component.Site.Container != this)) {
                        this.AddAfterTable(component);
                        return;
                    }
                } else {
                    if (this.columns != null) {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.columns = component as OracleInsertColumnCollection;
                    this.AddAfterTable(component);
                    return;
                }
            } else if (component is OracleInsertValues) {
                if (component == this.values) {
                    if ((component.Site == null) || (component.Site.Container != this)) {
                        this.AddAfterColumns(component);
                        return;
                    }
                } else {
                    if (this.values != null) {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.values = component as OracleInsertValues;
                    this.AddAfterColumns(component);
                    return;
                }
            } else {
                // Components of any other kind go after everything already in the list, so they
                // come after the VALUES part.
                this.AddLastComponent(component);
            }
        }

        /// <summary>
        /// Determines whether this SQL contains the specified SQL component.
        /// </summary>
        /// <param name="component">A SQL component</param>
        /// <returns><see langword="true" /> if the component is contained, otherwise, <see langword="false" />.</returns>
        protected override bool ContainsComponent(ISqlComponent component) {
            return this.sqlComponents.ContainsKey(component);
        }

        /// <summary>
        /// Removes specified SQL component from the SQL component collection.
        /// </summary>
        /// <param name="component">SQL component</param>
        /// <returns><see langword="true" /> if the component is successfully removed, otherwise, <see langword="false" />.</returns>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool result = false;
            // The five fixed components can never be removed; for them the call throws rather than
            // returning false.
            if ((component != null) &&
                ((component == this.insert) ||
                 (component == this.into) ||
                 (component == this.table) ||
                 (component == this.columns) ||
                 (component == this.values))) {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            } else {
                result = this.sqlComponents.Remove(component);
            }
            if (result) {
                // The removed component loses its site and Changed forces the next build to drop
                // its fragment.
                if (component.Site != null) {
                    component.Site = null;
                }
                base.Changed = true;
            }
            return result;
        }

        /// <summary>
        /// Register specified component SQL.
        /// </summary>
        /// <param name="component">SQL component</param>
        /// <param name="sql">Component SQL</param>
        /// <returns><see langword="true" /> if the registration is successful, otherwise, <see langword="false" />.</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql) {
            bool result = false;
            // Registration succeeds only for components that are in the list; for any other
            // component it returns false and stores nothing.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.FindKey(component);
            if (node != null) {
                if (node.Value == null) {
                    node.Value = new CommandData();
                }
                node.Value.SqlText = sql;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Register the parameters of specified component SQL.
        /// </summary>
        /// <param name="component">SQL component</param>
        /// <param name="parameters">Parameters of component SQL</param>
        /// <returns><see langword="true" /> if the registration is successful, otherwise, <see langword="false" />.</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool result = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.FindKey(component);
            if (node != null) {
                if (node.Value == null) {
                    node.Value = new CommandData();
                }
                // The stored parameters are replaced, not appended to, so re-registering after a
                // rebuild does not duplicate them.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Build the number of component elements that have changed compared to the commands of database operations. 
        /// </summary>
        protected override bool ComponentSqlBuilder() {
            // Works like MapperSqlBuilder, but also hands the merged text and parameters to an
            // outer SQL container, when there is one, so this insert can take part in a larger
            // statement.
            bool result = false;
            if (base.Changed) {
                this.sqlTexts.Clear();
                this.parameters.Clear();
                // Build the SQL text of every SQL component
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents) {
                    // Stops at the first component that fails; result is then false and the merge
                    // below is skipped. With an empty list result also stays false and the build
                    // fails.
                    result = node.Key.SqlBuilder();
                    if (result == false) {
                        break;
                    }
                }
                // Merge the SQL text fragments of this SQL component
                if (result) {
                    ISqlContainer sqlContainer = this.GetSqlContainer();
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents) {
                        // Empty or null fragments are skipped, so a component that contributes
                        // nothing adds no text.
                        if (!string.IsNullOrEmpty(node.Value.SqlText)) {
                            this.sqlTexts.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null) {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }
                    // The container is null when this insert is used on its own; the merged text
                    // then stays only in sqlTexts.
                    if (sqlContainer != null) {
                        sqlContainer.RegisterSql(this, this.sqlTexts.ToString());
                        sqlContainer.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Changed stays set when a component failed to build, so a later call builds
                // again.
                base.Changed = !result;
            } else {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Constructs an SQL command that execute an Oracle data provider. This operation will yield undefined results if the SQL text is <see langword="null" />.
        /// </summary>
        /// <returns><see langword="true" /> if the SQL command is successfully built, otherwise, <see langword="false" />.</returns>
        protected override bool MapperSqlBuilder() {
            bool result = false;
            // When a component fails, sqlTexts and parameters stay cleared or partly filled until
            // a later successful build refills them.
            if (base.Changed) {
                this.sqlTexts.Clear();
                this.parameters.Clear();
                // Build the SQL text of every SQL component
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents) {
                    result = node.Key.SqlBuilder();
                    if (result == false) {
                        break;
                    }
                }
                // Fragments and parameters are joined in list order, e.g. INSERT, INTO, table,
                // columns, values.
                if (result) {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents) {
                        if (!string.IsNullOrEmpty(node.Value.SqlText)) {
                            this.sqlTexts.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null) {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }
                }
                // Changed stays set after a failure so that the next call builds again.
                base.Changed = !result;
            } else {
                result = true;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// The AddAfter helpers fall back step by step; with INSERT present the component goes
        /// right after it, otherwise to the head of the list.
        /// </summary>
        private void AddAfterInsert(ISqlComponent component) {
            if (this.insert == null) {
                this.AddFirstComponent(component);
                return;
            }
            this.AddComponentAfter(this.insert, component);
        }

        /// <summary>
        /// If INTO is missing, falls back to placing after INSERT, and from there to the head of
        /// the list.
        /// </summary>
        private void AddAfterInto(ISqlComponent component) {
            if (this.into == null) {
                this.AddAfterInsert(component);
                return;
            }
            this.AddComponentAfter(this.into, component);
        }

        /// <summary>
        /// Example: with table null and INTO present, a column collection goes right after INTO.
        /// </summary>
        private void AddAfterTable(ISqlComponent component) {
            if (this.table == null) {
                this.AddAfterInto(component);
                return;
            }
            this.AddComponentAfter(this.table, component);
        }

        /// <summary>
        /// Example: if values are added while columns is null, they go after the table, or further
        /// back if that is missing too.
        /// </summary>
        private void AddAfterColumns(ISqlComponent component) {
            if (this.columns == null) {
                this.AddAfterTable(component);
                return;
            }
            this.AddComponentAfter(this.columns, component);
        }

        private void InitializeComponents(object dataSchema) {
            // The new instances are not stored here; the code relies on each constructor
            // registering itself with this container, because this.table and this.columns are read
            // right after and are assigned only in AddComponent. The order matters: columns need
            // the table and values need the columns.
            new InsertComponent(this);
            new IntoComponent(this);
            new OracleInsertTable(dataSchema, this);
            new OracleInsertColumnCollection(this.table, this);
            new OracleInsertValues(this.columns, this);
            // Related table status is updated only when a site exists, using the mapper's provider
            // name and connection string.
            if (this.GetSqlSite() != null) {
                ISqlMapper mapper = this.GetSqlSite().Mapper;
                this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus(dataSchema, mapper.ProviderName, mapper.ConnectionString);
            }
        }

        private void InitializeMembers() {
            this.sqlComponents = new KeyedLinkedList<ISqlComponent, CommandData>();
            this.sqlTexts = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        private void InitializeSqlSite() {
            // The factory builds the site from this object and the current container;
            // InitializeComponents then reads this site.
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, this.GetSqlContainer(), this));
        }

        private void SetColumnValues(object entity) {
            this.ValidateDataSchema(entity);
            object dataSchema = this.table.DataSchema;
            // The cast throws InvalidCastException when the table factory is not a
            // DataEntityFactoryBase.
            Dictionary<string, ColumnFieldInfo> fields = ((DataEntityFactoryBase)this.GetDataFactory().TableFactory).GetColumnFieldInfos(entity);
            // Only the columns chosen on this insert are copied; the indexer throws
            // KeyNotFoundException when a column name is not among the entity's fields.
            foreach (Column column in this.columns) {
                ColumnFieldInfo field = fields[column.Name];
                // The same FieldInfo is read from both objects, which works because
                // ValidateDataSchema has checked that the entity and the schema have exactly the
                // same type.
                Column source = field.FieldInfo.GetValue(entity) as Column;
                Column target = field.FieldInfo.GetValue(dataSchema) as Column;
                // A value is copied only when both fields hold a Column; other fields are left
                // unchanged.
                if ((source != null) && (target != null)) {
                    target.Value = source.Value;
                }
            }
        }

        private void ValidateDataSchema(object dataSchema) {
            if (dataSchema == null) {
                ExceptionHelper.ThrowArgumentNull("dataSchema");
            }
            // The types must match exactly, so an entity of a derived type is rejected.
            if (!this.table.DataSchema.GetType().Equals(dataSchema.GetType())) {
                ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
            }
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddFirstComponent(ISqlComponent component) {
            // Every node starts with an empty CommandData, so the build loops can read node.Value
            // without a null check.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.AddFirst(component, new CommandData());
            if (node != null) {
                // The site is set and Changed raised only when the list actually created a node.
                component.Site = this.CreateSqlSite(component);
                base.Changed = true;
            }
            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddComponentAfter(ISqlComponent existing, ISqlComponent component) {
            KeyedLinkedListNode<ISqlComponent, CommandData> existingNode = this.sqlComponents.FindKey(existing);
            if (existingNode == null) {
                // The anchor component must already be in the list; the AddAfter helpers pass only
                // stored fixed components here.
                ExceptionHelper.ThrowComponentNotFound(existing);
            }
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.AddAfter(existingNode, component, new CommandData());
            if (node != null) {
                component.Site = this.CreateSqlSite(component);
                base.Changed = true;
            }
            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddLastComponent(ISqlComponent component) {
            // Used for components outside the five fixed kinds, so they always go after the VALUES
            // part.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.AddLast(component, new CommandData());
            if (node != null) {
                component.Site = this.CreateSqlSite(component);
                base.Changed = true;
            }
            return node;
        }
    }
}
