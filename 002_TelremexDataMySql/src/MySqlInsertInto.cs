/*
 * Builds and runs a MySQL INSERT statement as an ordered chain of clause components: the INSERT
 * keyword, optional LOW_PRIORITY, DELAYED, HIGH_PRIORITY and IGNORE options, INTO, the table, the
 * column list, VALUES and an optional ON DUPLICATE KEY part. Each component is held in a keyed
 * linked list whose order is the SQL text order, and AddComponent picks each one's slot by type. A
 * build pass asks every component to produce its SQL, then joins the per-node text and parameters
 * stored through RegisterSql and RegisterParameter. Execute rebuilds only when the Changed flag is
 * set and runs the result on a new MySqlConnection. Constructors must create the list and site
 * before any component is constructed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using MySql.Data.MySqlClient;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Tables;
using Telremex.Data.MySql.Options;
using Telremex.Data.MySql.Insert;
using Telremex.Collections;
using Telremex.Collections.Generic;

namespace Telremex.Data.MySql
{
	/// <summary>
    /// The INSERT statement is used to insert new rows into an existing table.
    /// </summary>
	public sealed class MySqlInsertInto : InsertInto
    {
        #region InsertInto components declaration section

        /// <summary>
        /// Typed view of the table component; returns the same object as _table, which
        /// InitialPostDataEntityComponents sets during construction.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new MySqlInsertTable Table
        {
            get
            {
                return this.GetTableComponent() as MySqlInsertTable;
            }
        }

        /// <summary>
        /// Typed view of the column list; the same object as _columns, which holds the columns
        /// written into the INSERT and drives FindColumnField.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new MySqlInsertColumnCollection Columns
        {
            get
            {
                return this.GetColumns() as MySqlInsertColumnCollection;
            }
        }

        /// <summary>
        /// Created on first access only, so the ON DUPLICATE KEY clause is absent from the
        /// statement until something reads this property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlOnDuplicateKey OnDuplicateKey
        {
            get
            {
                if (this._onDuplicateKey == null)
                {
                    // Declare and initial OntDuplicateKey component. The _onDuplicateKey parameter will be set in constructor of the new object.
                    new MySqlOnDuplicateKey(this._table, this);
                }

                // Returns the field after construction, so it relies on the new object reaching
                // AddComponent, whose MySqlOnDuplicateKey branch assigns _onDuplicateKey; without
                // that this would return null.
                return this._onDuplicateKey;
            }
        }
        #region private properties

        /// <summary>
        /// One field per clause; AddComponent sets each and the AddAfter... helpers use them as
        /// anchors to place later clauses in SQL order.
        /// </summary>
        private InsertComponent _insert;

        private IntoComponent _into;

        /// <summary>
        /// The four option fields stay null until the matching option method runs; RemoveComponent
        /// resets them to null.
        /// </summary>
        private MySqlLowPriority _lowPriority;

        private MySqlDelayed _delayed;

        private MySqlHighPriority _highPriority;

        private MySqlIgnore _ignore;

        /// <summary>
        /// Table, columns and values are created in the constructor and RemoveComponent refuses to
        /// remove them, so they stay set for the object's lifetime.
        /// </summary>
        private MySqlInsertTable _table;

        private MySqlInsertColumnCollection _columns;

        private MySqlInsertValues _values;

        /// <summary>
        /// Optional; cleared by RemoveComponent and replaced when a different instance is added.
        /// </summary>
        private MySqlOnDuplicateKey _onDuplicateKey;

        #endregion

        #endregion

        #region constructor section

        #region private fields

        /// <summary>
        /// Clause components in SQL output order, each mapped to the CommandData (SQL text and
        /// parameters) that it registered; the build methods walk it front to back.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> _components;

        /// <summary>
        /// Combined parameters of all components, refilled on each rebuild and copied into every
        /// command Execute creates.
        /// </summary>
        private ParameterCollection _parameter;

        /// <summary>
        /// Joined SQL text of all components, cleared and refilled on each rebuild.
        /// </summary>
        private SqlTextBuilder _sqlStatement;

        /// <summary>
        /// Starts at MySql5_6, so constructing with that version leaves Changed untouched in
        /// SetProviderVersion.
        /// </summary>
        private MySqlVersion _MySqlVersion = MySqlVersion.MySql5_6;
        #endregion

        /// <summary>
        /// Uses MySql5_6 and sets no connection string, so Execute throws ArgumentNullException
        /// until one is set.
        /// </summary>
        public MySqlInsertInto(object dataSchema)
            : this(dataSchema, MySqlVersion.MySql5_6)
        {
        }

        /// <summary>
        /// Defined MySqlInsertIntoClause with specified DataSchema.
        /// </summary>
        /// <param name="dataSchema">DataShcema indicates the source of data.</param>
        /// <param name="version">Indicates MySql Version. Default is MySqlVersion.MySql5_6.</param>
        public MySqlInsertInto(object dataSchema, MySqlVersion version)
        {
            // initialized SQL Components. Initial sequence need to follow the format of SQL.
            this.InitialComponents();

            // Set provider version.
            this.SetProviderVersion(version);

            // Initial DataEntity
            this.SetInitialDataEntity();

            // Creates the fixed clauses; must come after InitialComponents and
            // SetInitialDataEntity because adding components writes to _components and uses the
            // site.
            this.InitialPostDataEntityComponents(dataSchema);
        }

        /// <summary>
        /// Same build order as the two-argument constructor, with the connection string stored
        /// before the components exist, so it is already in place when
        /// InitialPostDataEntityComponents asks the site's mapper for it.
        /// </summary>
        public MySqlInsertInto(object dataSchema, MySqlVersion version, string connectionString)
        {
            // initialized SQL Components
            this.InitialComponents();

            // Set provider version.
            this.SetProviderVersion(version);

            // Execute reads ConnectionString and throws if it is null or empty.
            this.SetConnectionString(connectionString);

            // Initial DataEntity
            this.SetInitialDataEntity();

            this.InitialPostDataEntityComponents(dataSchema);
        }
        #endregion

        /// <summary>
        /// Both column methods return this so calls can be chained, for example
        /// AllColumns().Ignore().
        /// </summary>
        public MySqlInsertInto AllColumns()
        {
            this._columns.All();
            return this;
        }

        /// <summary>
        /// Adds the given columns to the column list in the order given; if none are ever added,
        /// Execute falls back to AllWithNull.
        /// </summary>
        public MySqlInsertInto Column(params Column[] cols)
        {
            this._columns.AddRange(cols);
            return this;
        }

        #region Options section

        /// <summary>
        /// Each option method constructs its component against this statement; when that component
        /// arrives at AddComponent, any earlier instance of the same option is removed first, so
        /// calling the method twice leaves one option in the chain.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlInsertInto LowPriority()
        {
            // initial low priority option
            new MySqlLowPriority(this);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlInsertInto Delayed()
        {
            // initial delayed option
            new MySqlDelayed(this);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlInsertInto HighPriority()
        {
            // initial high priority option
            new MySqlHighPriority(this);
            return this;
        }

        /// <summary>
        /// IGNORE is placed after HIGH_PRIORITY, or after the nearest earlier option or INSERT that
        /// exists.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlInsertInto Ignore()
        {
            // initial ignore option
            new MySqlIgnore(this);
            return this;
        }

        #endregion

        #region Execute methods

        /// <summary>
        /// Returns the affected row count from ExecuteNonQuery, or -1 if the command never ran.
        /// </summary>
        public override int Execute()
        {
            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }

            // Setup column value
            int rows = -1;

            // With no columns chosen, AllWithNull is applied so the statement still has a column
            // list.
            if (this._columns.Count < 1)
            {
                this._columns.AllWithNull();
            }

            // Enhanced Performance : if the attribute had changed, regenerate the SQL statement
            if (this.MapperSqlBuilder())
            {
                // A new connection and command are created and disposed on every call; the SQL
                // text itself is cached in _sqlStatement between calls.
                using (MySqlConnection conn =
                    new MySqlConnection(this.ConnectionString))
                {
                    using (MySqlCommand comm =
                        new MySqlCommand(this._sqlStatement.ToString(), conn))
                    {
                        try
                        {
                            // Append parameter collection.
                            foreach (IDataParameter para in this._parameter)
                            {
                                // The same parameter objects from _parameter are attached to each
                                // new command.
                                comm.Parameters.Add(para);
                            }

                            // Open Connection
                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }

                            // Execute non query
                            rows = comm.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // Any failure in parameter setup, opening or execution is handed to
                            // ThrowExecuteFailed with the original exception.
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            // Detaches the parameter objects from this command before disposal,
                            // since they stay in _parameter for reuse on the next call.
                            comm.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }

            // Reached with -1 when the build fails and ThrowSqlBuildFailed returns, or when
            // ExecuteNonQuery never completes.
            return rows;
        }

        #endregion
        #region Internal execute
        /// <summary>
        /// Copies field values from the given schema object into the table's own schema object for
        /// each chosen column, then runs the normal Execute; the type check in FindColumnField runs
        /// first.
        /// </summary>
        internal Int32 Execute(object dataSchema)
        {
            this.FindColumnField(dataSchema);
            return this.Execute();
        }
        #endregion

        #region virtual member override section

        /// <summary>
        /// Singleton factory used for the site, table factory and column field lookups.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Snapshot of the component keys in list order, that is in SQL clause order; later changes
        /// to the list do not alter the returned array.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            ISqlComponent[] arr = new ISqlComponent[this._components.Count];
            this._components.Keys.CopyTo(arr, 0);
            return new SqlComponentCollection(arr);
        }

        protected override ProviderName GetProviderName()
        {
            return ProviderName.MySql;
        }

        protected override Object GetProviderVersion()
        {
            return this._MySqlVersion;
        }

        protected override InsertColumnCollection GetColumns()
        {
            return this._columns;
        }

        protected override Telremex.Data.Common.TableComponent GetTableComponent()
        {
            return this._table;
        }

        /// <summary>
        /// The value must unbox to MySqlVersion. Changed is set only when the version actually
        /// differs, so an unchanged version does not force a rebuild.
        /// </summary>
        protected override void SetProviderVersion(Object value)
        {
            MySqlVersion version = (MySqlVersion)value;
            if (this._MySqlVersion != version)
            {
                this._MySqlVersion = version;

                // Enhanced Performance : set change flag
                this.Changed = true;
            }
        }

        /// <summary>
        /// Each known type goes to a fixed slot: INSERT first, then LOW_PRIORITY, DELAYED,
        /// HIGH_PRIORITY, IGNORE, INTO, table, columns, values, ON DUPLICATE KEY. Every AddAfter
        /// helper falls back to the previous slot when its anchor is null; for example IGNORE with
        /// no options set goes AddAfterHighPriority, AddAfterDelayed, AddAfterLowPriority,
        /// AddAfterInsert and lands right after INSERT.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is InsertComponent)
            {
                // Re-adding the instance already held only adds it to the list when its site is
                // missing or belongs to another container; otherwise nothing happens.
                if (component == this._insert)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddSqlComponent(component);
                    }
                }
                else
                {
                    // A second, different INSERT component is rejected through
                    // ThrowComponentExists, as are second INTO, table, columns and values
                    // components.
                    if (this._insert != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this._insert = component as InsertComponent;
                    this.AddSqlComponent(component);
                }
            }
            else if (component is MySqlLowPriority)
            {
                if (component == this._lowPriority)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterInsert(component);
                    }
                }
                else
                {
                    // Options are replaceable: the old instance is removed, which also nulls the
                    // field, before the new one takes its slot.
                    if (this._lowPriority != null)
                    {
                        this.RemoveComponent(this._lowPriority);
                    }
                    this._lowPriority = component as MySqlLowPriority;
                    this.AddAfterInsert(component);
                }
            }
            else if (component is MySqlDelayed)
            {
                if (component == this._delayed)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterLowPriority(component);
                    }
                }
                else
                {
                    if (this._delayed != null)
                    {
                        this.RemoveComponent(this._delayed);
                    }
                    this._delayed = component as MySqlDelayed;
                    this.AddAfterLowPriority(component);
                }
            }
            else if (component is MySqlHighPriority)
            {
                if (component == this._highPriority)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterDelayed(component);
                    }
                }
                else
                {
                    if (this._highPriority != null)
                    {
                        this.RemoveComponent(this._highPriority);
                    }
                    this._highPriority = component as MySqlHighPriority;
                    this.AddAfterDelayed(component);
                }
            }
            else if (component is MySqlIgnore)
            {
                if (component == this._ignore)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterHighPriority(component);
                    }
                }
                else
                {
                    if (this._ignore != null)
                    {
                        this.RemoveComponent(this._ignore);
                    }
                    this._ignore = component as MySqlIgnore;
                    this.AddAfterHighPriority(component);
                }
            }
            else if (component is IntoComponent)
            {
                if (component == this._into)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterIgnore(component);
                    }
                }
                else
                {
                    // INTO is anchored after IGNORE, falling back through the option slots to
                    // INSERT.
                    if (this._into != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this._into = component as IntoComponent;
                    this.AddAfterIgnore(component);
                }
            }
            else if (component is MySqlInsertTable)
            {
                if (component == this._table)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterInto(component);
                    }
                }
                else
                {
                    if (this._table != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this._table = component as MySqlInsertTable;
                    this.AddAfterInto(component);
                }
            }
            else if (component is MySqlInsertColumnCollection)
            {
                if (component == this._columns)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterTable(component);
                    }
                }
                else
                {
                    if (this._columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this._columns = component as MySqlInsertColumnCollection;
                    this.AddAfterTable(component);
                }
            }
            else if (component is MySqlInsertValues)
            {
                if (component == this._values)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterColumns(component);
                    }
                }
                else
                {
                    if (this._values != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this._values = component as MySqlInsertValues;
                    this.AddAfterColumns(component);
                }
            }
            else if (component is MySqlOnDuplicateKey)
            {
                if (component == this._onDuplicateKey)
                {
                    if (component.Site == null ||
                        component.Site.Container != this)
                    {
                        // In normal case, component should set site before add it to container.
                        this.AddAfterValues(component);
                    }
                }
                else
                {
                    // The earlier ON DUPLICATE KEY component is removed so only one stays in the
                    // chain after VALUES.
                    if (this._onDuplicateKey != null)
                    {
                        this.RemoveComponent(this._onDuplicateKey);
                    }
                    this._onDuplicateKey = component as MySqlOnDuplicateKey;
                    this.AddAfterValues(component);
                }
            }
            else
            {
                // Unknown component is appended at the end.
                this.AddSqlComponentAfterLast(component);
            }
        }

        /// <summary>
        /// Lookup is by component key in the list.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this._components.ContainsKey(component);
        }

        /// <summary>
        /// Removes a component from the chain and clears its field and site. INSERT, INTO, table,
        /// columns and values cannot be removed: for them ThrowComponentNotRemovable is called
        /// first.
        /// </summary>
        protected override Boolean RemoveComponent(ISqlComponent component)
        {
            Boolean removed = false;
            if (component != null)
            {
                if (component == this._insert ||
                    component == this._into ||
                    component == this._table ||
                    component == this._columns ||
                    component == this._values)
                {
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
            }

            // A component not in the list leaves removed false, so no fields, site or Changed flag
            // are touched.
            removed = this._components.Remove(component);

            if (removed)
            {
                if (component is MySqlLowPriority)
                {
                    this._lowPriority = null;
                }
                else if (component is MySqlDelayed)
                {
                    this._delayed = null;
                }
                else if (component is MySqlHighPriority)
                {
                    this._highPriority = null;
                }
                else if (component is MySqlIgnore)
                {
                    this._ignore = null;
                }
                else if (component is MySqlOnDuplicateKey)
                {
                    this._onDuplicateKey = null;
                }

                // The site is cleared so a later AddComponent of the same instance sees a null
                // site and adds it again.
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return removed;
        }

        /// <summary>
        /// Called with a component's SQL text; stores it in that component's node, creating the
        /// CommandData if needed. Returns false when the component is not in this statement.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, String sql)
        {
            bool success = false;

            Telremex.Collections.Generic.KeyedLinkedListNode<ISqlComponent, CommandData> node;
            node = this._components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                node.Value.SqlText = sql;
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Replaces, rather than appends to, the component's stored parameters, so a component that
        /// rebuilds does not duplicate its parameters.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool success = false;

            Telremex.Collections.Generic.KeyedLinkedListNode<ISqlComponent, CommandData> node;
            node = this._components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }

                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);

                success = true;
            }
            return success;
        }

        /// <summary>
        /// Rebuilds like MapperSqlBuilder and then hands the joined SQL and parameters to the
        /// enclosing container, if GetSqlContainer returns one. When Changed is false the cached
        /// statement is kept and true is returned.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool success = false;

            // Enhanced Performance : only regenerate SQL statement when the changed flag was set
            if (this.Changed)
            {
                // reset the collection
                this._sqlStatement.Clear();
                this._parameter.Clear();

                // First pass: each component builds and registers its text; the loop stops at the
                // first failure. With an empty list the loop never runs and success stays false.
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this._components)
                {
                    success = node.Key.SqlBuilder();

                    if (!success) { break; }
                }

                // Second pass joins text in list order, skipping nodes with empty text, so absent
                // options add nothing.
                if (success)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this._components)
                    {
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this._sqlStatement.Add(node.Value.SqlText);
                        }

                        if (node.Value.Parameters != null)
                        {
                            this._parameter.AddRange(node.Value.Parameters);
                        }
                    }

                    // The container receives the statement as a single registration from this
                    // object.
                    if (container != null)
                    {
                        container.RegisterSql(this, this._sqlStatement.ToString());
                        container.RegisterParameter(this, this._parameter.ToArray());
                    }
                }
                // Changed is cleared only when the build succeeded.
                if (success)
                {
                    // Changed stays true after a failed build, so the next call tries the whole
                    // build again.
                    this.Changed = false;
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Same two passes as ComponentSqlBuilder but only fills _sqlStatement and _parameter for
        /// Execute; nothing is pushed to a container.
        /// </summary>
        protected override bool MapperSqlBuilder()
        {
            bool success = false;

            // Enhanced Performance : only regenerate SQL statement when the changed flag was set
            if (this.Changed)
            {
                // reset the collection
                this._sqlStatement.Clear();
                this._parameter.Clear();

                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this._components)
                {
                    success = node.Key.SqlBuilder();

                    if (!success) { break; }
                }

                if (success)
                {
                    // Node values are read after every SqlBuilder call has run, so text registered
                    // during the first pass is present here.
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this._components)
                    {
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this._sqlStatement.Add(node.Value.SqlText);
                        }

                        if (node.Value.Parameters != null)
                        {
                            this._parameter.AddRange(node.Value.Parameters);
                        }
                    }
                }

                // Only a full successful build clears Changed; after a failure the next Execute
                // rebuilds again.
                if (success)
                {
                    this.Changed = false;
                }
            }
            else
            {
                // Nothing changed since the last successful build, so the cached statement and
                // parameters are reused.
                success = true;
            }

            return success;
        }
        #endregion

        #region Initial methods :

        /// <summary>
        /// Must run before any component exists, because adding a component writes into _components
        /// and the build methods clear the other two.
        /// </summary>
        private void InitialComponents()
        {
            // Declare Data entity components
            this._components = new KeyedLinkedList<ISqlComponent, CommandData>();
            this._sqlStatement = new SqlTextBuilder();
            this._parameter = new ParameterCollection();
        }

        /// <summary>
        /// The site is created before the clause components so they are added to a statement that
        /// already has its site.
        /// </summary>
        private void SetInitialDataEntity()
        {
            // Declare default MySql SqlSite
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
        }

        /// <summary>
        /// Construction order matters: MySqlInsertTable must be assigned to _table before the
        /// column collection is created with it, and _columns and _table must both be set before
        /// MySqlInsertValues receives them.
        /// </summary>
        private void InitialPostDataEntityComponents(Object dataSchema)
        {
            // Initilize InsertClause
            new InsertComponent(this);
            new IntoComponent(this);

            // Set the relationship
            new MySqlInsertTable(dataSchema, this);
            // Passes this._table, so the table constructor must have registered itself through
            // AddComponent before this line.
            new MySqlInsertColumnCollection(this._table, this);
            new MySqlInsertValues(this._columns, this._table, this);

            // If the sql had parsered, publish the schema information
            if (this.GetSqlSite() != null)
            {
                ISqlMapper mapper = this.GetSqlSite().Mapper;

                // Uses the mapper's provider name and connection string from the site to update
                // related table status for this schema.
                this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus(dataSchema, mapper.ProviderName, mapper.ConnectionString);
            }
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Requires a non-null dataSchema of exactly the same runtime type as the table's schema; a
        /// derived type is rejected too.
        /// </summary>
        private void CheckDataSchemaType(Object dataSchema)
        {
            if (dataSchema == null)
            {
                throw new ArgumentNullException("dataSchema");
            }

            // GetType().Equals compares exact types, so a subclass instance of the schema type
            // does not match.
            if (!this._table.DataSchema.GetType().Equals(dataSchema.GetType()))
            {
                ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
            }
        }

        /// <summary>
        /// For each chosen column, finds the schema field by column name and copies that field's
        /// Column value from the given object to the table's schema object.
        /// </summary>
        private void FindColumnField(object dataSchema)
        {
            this.CheckDataSchemaType(dataSchema);

            Dictionary<string, ColumnFieldInfo> tableDictionary = this.GetDataFactory().TableFactory.GetColumnFieldInfos(dataSchema);

            Column scriptColumn, tableColumn;

            ColumnFieldInfo columnField = null;

            foreach (Column column in this._columns)
            {
                // The dictionary indexer throws KeyNotFoundException if a column name has no
                // matching field in the schema.
                columnField = tableDictionary[column.Name];
                scriptColumn = columnField.FieldInfo.GetValue(dataSchema) as Column;
                tableColumn = columnField.FieldInfo.GetValue(this._table.DataSchema) as Column;
                // A field that holds null in either object is skipped, leaving the table's value
                // as it was.
                if (scriptColumn != null && tableColumn != null)
                {
                    if (tableColumn.Value != scriptColumn.Value)
                    {
                        tableColumn.Value = scriptColumn.Value;
                    }
                }
            }
        }

        #region DataEntity components StateChange method

        /// <summary>
        /// With no INSERT component yet, the component goes to the front of the list.
        /// </summary>
        private void AddAfterInsert(ISqlComponent component)
        {
            if (this._insert == null)
            {
                this.AddSqlComponent(component);
            }
            else
            {
                this.AddSqlComponent(component, this._insert);
            }
        }

        /// <summary>
        /// Each AddAfter helper places after its own clause if present, otherwise delegates one
        /// slot earlier; the chain ends at AddAfterInsert.
        /// </summary>
        private void AddAfterLowPriority(ISqlComponent component)
        {
            if (this._lowPriority == null)
            {
                this.AddAfterInsert(component);
            }
            else
            {
                this.AddSqlComponent(component, this._lowPriority);
            }
        }

        private void AddAfterDelayed(ISqlComponent component)
        {
            if (this._delayed == null)
            {
                this.AddAfterLowPriority(component);
            }
            else
            {
                this.AddSqlComponent(component, this._delayed);
            }
        }

        private void AddAfterHighPriority(ISqlComponent component)
        {
            if (this._highPriority == null)
            {
                this.AddAfterDelayed(component);
            }
            else
            {
                this.AddSqlComponent(component, this._highPriority);
            }
        }

        private void AddAfterIgnore(ISqlComponent component)
        {
            if (this._ignore == null)
            {
                this.AddAfterHighPriority(component);
            }
            else
            {
                this.AddSqlComponent(component, this._ignore);
            }
        }

        /// <summary>
        /// Used for the table; when INTO is missing it falls back through IGNORE and the options.
        /// </summary>
        private void AddAfterInto(ISqlComponent component)
        {
            if (this._into == null)
            {
                this.AddAfterIgnore(component);
            }
            else
            {
                this.AddSqlComponent(component, this._into);
            }
        }

        private void AddAfterTable(ISqlComponent component)
        {
            if (this._table == null)
            {
                this.AddAfterInto(component);
            }
            else
            {
                this.AddSqlComponent(component, this._table);
            }
        }

        private void AddAfterColumns(ISqlComponent component)
        {
            if (this._columns == null)
            {
                this.AddAfterTable(component);
            }
            else
            {
                this.AddSqlComponent(component, this._columns);
            }
        }

        /// <summary>
        /// Used for ON DUPLICATE KEY; with VALUES present it goes directly after it.
        /// </summary>
        private void AddAfterValues(ISqlComponent component)
        {
            if (this._values == null)
            {
                this.AddAfterColumns(component);
            }
            else
            {
                this.AddSqlComponent(component, this._values);
            }
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> FindSqlComponent(ISqlComponent component)
        {
            return this._components.FindKey(component);
        }

        /// <summary>
        /// Inserts at the front of the list; a site is created and Changed set only when the list
        /// returns a node.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddSqlComponent(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node =
                this._components.AddFirst(component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }

        /// <summary>
        /// Inserts directly after the anchor component's node, giving the new component a site and
        /// marking the statement changed.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddSqlComponent(ISqlComponent component, ISqlComponent preNode)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this._components.FindKey(preNode);

            if (node == null)
            {
                // The anchor must already be in the list; otherwise ArgumentNullException is
                // thrown.
                throw new ArgumentNullException("prevNode");
            }

            node = this._components.AddAfter(node, component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }

        /// <summary>
        /// Mirror of the anchored add, inserting before the given component, which must already be
        /// in the list.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddSqlComponentBefore(ISqlComponent component, ISqlComponent nextNode)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this._components.FindKey(nextNode);

            if (node == null)
            {
                throw new ArgumentNullException("nextNode");
            }

            node = this._components.AddBefore(node, component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }

        /// <summary>
        /// Appends at the end; AddComponent uses this for component types it does not recognise.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddSqlComponentAfterLast(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node =
                this._components.AddLast(component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }
        #endregion
        #endregion
    }
}
