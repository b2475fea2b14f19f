using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel.Design;
using System.ComponentModel;
using Telremex.Data.SqlClient.Conditions;
using Telremex.Data.SqlClient.Options;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Represents an SQL statement that deletes rows from a database table.
    /// </summary>
    public sealed class SqlDeleteFrom : Telremex.Data.Common.DeleteFrom
    {
        #region Fields
        /// <summary>
        /// Keys are the statement's parts in the order their SQL is emitted: DELETE, TOP, FROM,
        /// table, WHERE, then anything else; each value holds the SQL text and parameters that part
        /// registered.
        /// </summary>
        private Telremex.Collections.Generic.KeyedLinkedList<
            ISqlComponent, CommandData> Components = null;

        /// <summary>
        /// The DELETE, FROM, table and WHERE parts are each created once by the constructor and
        /// cannot be replaced or removed afterwards.
        /// </summary>
        private Telremex.Data.Common.DeleteComponent DeleteClause = null;

        /// <summary>
        /// Unlike the fixed clauses, the TOP option is optional and may be swapped or removed, so
        /// this field can return to null.
        /// </summary>
        private Telremex.Data.SqlClient.Options.SqlTop SqlTopOptions = null;

        private Telremex.Data.Common.FromComponent FromClause = null;

        private Telremex.Data.SqlClient.Tables.SqlDeleteTable TableClause = null;

        private Telremex.Data.SqlClient.Conditions.SqlDeleteWhere WhereClause = null;

        /// <summary>
        /// Rebuilt from the registered parts only when Changed is set; otherwise the previous text
        /// is reused.
        /// </summary>
        private SqlTextBuilder CommandBuilder;

        private ParameterCollection CommandParameters;
        #endregion

        /// <summary>
        /// Gets the SQLTableComponent which defines the table 
        /// that this SQL statement applies to.
        /// </summary>
        /// <value>The SQLDeleteTable instance which defines the table 
        /// that this SQL statement applies to.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlDeleteTable Table
        {
            get
            {
                // Returns null if the table part has not been created yet, which is the case while
                // the constructor is still adding parts.
                return GetTableComponent() as SqlDeleteTable;
            }
        }

        /// <summary>
        /// Gets the SQLWhereClause Instance that represents the WHERE
        /// clause of this SQL statement.
        /// </summary>
        /// <value>The SQLWhereClause Instance that represents the WHERE
        /// clause.</value>
        public new SqlDeleteWhere Where
        {
            get
            {
                return GetWhere() as SqlDeleteWhere;
            }
        }

        #region Version2005
        /// <summary>
        /// Changing this through SetProviderVersion sets Changed, so the next build regenerates the
        /// SQL.
        /// </summary>
        private SqlServerVersion ServerVersion =
            SqlServerVersion.Sql2005;
        #endregion

        /// <summary>
        /// Initializes a new instance of the SqlDeleteFrom class 
        /// with specified tables.
        /// </summary>
        /// <param name="dataSchema">An ordered set of tables.</param>
        public SqlDeleteFrom(object dataSchema)
            : this(dataSchema, SqlServerVersion.Sql2005)
        {
            return;
        }

        /// <summary>
        /// Initializes a new instance of the SqlDeleteFrom class 
        /// with specified tables and server version.
        /// </summary>
        /// <param name="dataSchema">An ordered set of tables.</param>
        /// <param name="version">A SqlServerVersion value.</param>
        public SqlDeleteFrom(object dataSchema, SqlServerVersion version)
            : base()
        {
            // The collections must exist before any part is constructed, because each part's
            // constructor registers itself through AddComponent.
            InitializeComponents();
            SetProviderVersion(version);
            // The site has to be set before the parts are created, and InitializeTableStatements
            // reads it back to reach the mapper.
            InitializeSqlSite();
            InitializeTableStatements(dataSchema);
            return;
        }

        /// <summary>
        /// Initializes a new instance of the SqlDeleteFrom class 
        /// with specified tables, server version and connection string.
        /// </summary>
        /// <param name="dataSchema">An ordered set of tables.</param>
        /// <param name="version">A SqlServerVersion value.</param>
        /// <param name="connectionString">A connection string.</param>
        public SqlDeleteFrom(object dataSchema, SqlServerVersion version,
            string connectionString)
            : base()
        {
            InitializeComponents();
            SetProviderVersion(version);
            // The connection string is set before the parts are created, so the column
            // initialization in InitializeTableStatements can already use it.
            SetConnectionString(connectionString);
            InitializeSqlSite();
            InitializeTableStatements(dataSchema);
            return;
        }

        /// <summary>
        /// Formats the TOP clause in several different ways 
        /// according to the requirements of the SQL statement.
        /// </summary>
        /// <param name="value">An unsigned integer.</param>
        /// <returns>An SqlDeleteFrom instance.</returns>
        public SqlDeleteFrom Top(uint value)
        {
            return Top(value, false);
        }

        /// <summary>
        /// Formats the TOP clause in several different ways 
        /// according to the requirements of the SQL statement.
        /// </summary>
        /// <param name="value">An unsigned integer.</param>
        /// <param name="percent">A boolean.</param>
        /// <returns>An SqlDeleteFrom instance.</returns>
        public SqlDeleteFrom Top(
            uint value, bool percent)
        {
            // The constructor registers the new SqlTop with this statement, and that registration
            // replaces any earlier TOP option. This is why the instance is not kept here.
            new SqlTop(value, percent, false, this);
            return this;
        }

        /// <summary>
        /// Executes the SQL statement against the database.
        /// </summary>
        /// <returns>An integer that represents the number of rows affected 
        /// by the SqlDeleteFrom instance.</returns>
        public override int Execute()
        {
            // The reporting helper is expected to throw, so execution should stop here when no
            // connection string is set.
            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
            }

            // This is only returned if the error helpers return instead of throwing.
            int result = - 1;
            // Uses the mapper build, which does not push the SQL to an enclosing statement,
            // because this statement runs on its own.
            if (MapperSqlBuilder())
            {
                using (SqlConnection connection = new SqlConnection(
                    this.ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(
                        this.CommandBuilder.ToString(), connection))
                    {
                        try
                        {
                            foreach (IDataParameter parameter in 
                                this.CommandParameters)
                            {
                                // The same parameter objects are attached to this command. They
                                // are cleared in finally so the objects can be attached again on
                                // the next run or by another command.
                                command.Parameters.Add(parameter);
                            }

                            if (connection.State == ConnectionState.Closed)
                            {
                                connection.Open();
                            }

                            // Returns the number of rows deleted.
                            result = command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            command.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }

            return result;
        }

        #region Abstract Methods
        /// <summary>
        /// Gets an instance of the DataFactory class.
        /// </summary>
        /// <returns>An instance of the DataFactory class.</returns>
        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
        }

        /// <summary>
        /// Returns all SqlSyntaxComponent instances under this SqlContainer.
        /// </summary>
        /// <returns>A SqlComponentCollection instance.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The array follows list order, so the collection lists the parts in emit order.
            ISqlComponent[] sqlComponents = new ISqlComponent[
                this.Components.Count];
            this.Components.Keys.CopyTo(
                sqlComponents, 0);
            SqlComponentCollection result = new SqlComponentCollection(
                sqlComponents);
            return result;
        }

        /// <summary>
        /// Gets the ProviderName.
        /// </summary>
        /// <returns>A ProviderName value that specifies 
        /// the name of the current provider.</returns>
        protected override ProviderName GetProviderName()
        {
            return Telremex.Data.ProviderName.SqlClient;
        }

        /// <summary>
        /// Gets the ProviderVersion.
        /// </summary>
        /// <returns>A SqlServerVersion value.</returns>
        protected override object GetProviderVersion()
        {
            return this.ServerVersion;
        }

        /// <summary>
        /// Gets an SqlTableComponent that defines a table that 
        /// this SQL statement applies to. The component can be null.
        /// </summary>
        /// <returns>An SqlTableComponent instance.</returns>
        protected override
            Telremex.Data.Common.TableComponent GetTableComponent()
        {
            return this.TableClause;
        }

        /// <summary>
        /// Gets an SqlWhereComponent that defines the WHERE clause.
        /// The component can be null.
        /// </summary>
        /// <returns>An WhereComponent instance.</returns>
        protected override Telremex.Data.Common.Where
            GetWhere()
        {
            return this.WhereClause;
        }

        /// <summary>
        /// Sets the server version of this SQL statement.
        /// </summary>
        /// <param name="value">An Object that indicates 
        /// the server version of SQL statement.</param>
        protected override void
            SetProviderVersion(object value)
        {
            // Throws InvalidCastException unless value is a SqlServerVersion.
            SqlServerVersion version = (SqlServerVersion)value;
            if (this.ServerVersion != version)
            {
                this.ServerVersion = version;
                // Set only on a real change, so passing the same version again does not force a
                // rebuild.
                this.Changed = true;
            }

            return;
        }

        /// <summary>
        /// Adds a component to this SqlSyntaxComponent.
        /// </summary>
        /// <param name="component">An SqlSyntaxComponent 
        /// to add to this SqlSyntaxComponent.</param>
        protected override void
            AddComponent(ISqlComponent component)
        {
            // Each fixed clause type follows the same pattern. Re-adding the current instance only
            // re-inserts it when it is not already sited in this statement. A different instance
            // is reported as a duplicate for every type except SqlTop, which replaces the existing
            // one.
            if (component is Telremex.Data.Common.DeleteComponent)
            {
                if (component == this.DeleteClause)
                {
                    if (component.Site == null 
                        || component.Site.Container != this)
                    {
                        // DELETE always comes first.
                        AddFirstComponent(component);
                    }
                }
                else
                {
                    if (this.DeleteClause != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    this.DeleteClause = component as 
                        Telremex.Data.Common.DeleteComponent;
                    AddFirstComponent(component);
                }
            }
            else if (component is Telremex.Data.SqlClient.Options.SqlTop)
            {
                if (component == SqlTopOptions)
                {
                    if (component.Site == null 
                        || component.Site.Container != this)
                    {
                        AddAfterDeleteClause(component);
                    }
                }
                else
                {
                    if (SqlTopOptions != null)
                    {
                        // The old TOP is removed first, so only one TOP option is ever in the
                        // list.
                        RemoveComponent(SqlTopOptions);
                    }
                    SqlTopOptions = component as 
                        Telremex.Data.SqlClient.Options.SqlTop;
                    AddAfterDeleteClause(component);
                }
            }
            else if (component is Telremex.Data.Common.FromComponent)
            {
                if (component == this.FromClause)
                {
                    if (component.Site == null 
                        || component.Site.Container != this)
                    {
                        // FROM comes after TOP when present, otherwise straight after DELETE.
                        AddAfterTopOptions(component);
                    }
                }
                else
                {
                    if (this.FromClause != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    this.FromClause = component as 
                        Telremex.Data.Common.FromComponent;
                    AddAfterTopOptions(component);
                }
            }
            else if (component is 
                Telremex.Data.SqlClient.Tables.SqlDeleteTable)
            {
                if (component == this.TableClause)
                {
                    if (component.Site == null 
                        || component.Site.Container != this)
                    {
                        AddAfterFromClause(component);
                        // Keeps the WHERE part pointing at the same table object as this statement
                        // after re-siting.
                        if (this.WhereClause != null
                            && this.WhereClause.Table
                            != this.TableClause)
                        {
                            this.WhereClause.Table
                                = this.TableClause;
                        }
                    }
                }
                else
                {
                    if (this.TableClause != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    this.TableClause = component as 
                        Telremex.Data.SqlClient.Tables.SqlDeleteTable;
                    AddAfterFromClause(component);
                    // WHERE may have been created before the table, so its table link is set here.
                    if (this.WhereClause != null)
                    {
                        this.WhereClause.Table
                            = this.TableClause;
                    }
                }
            }
            else if (component is 
                Telremex.Data.SqlClient.Conditions.SqlDeleteWhere)
            {
                if (component == this.WhereClause)
                {
                    if (component.Site == null 
                        || component.Site.Container != this)
                    {
                        // WHERE comes after the table. If a slot is missing, each AddAfter helper
                        // falls back to the nearest earlier slot.
                        AddAfterTableClause(component);
                    }
                }
                else
                {
                    if (this.WhereClause != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    this.WhereClause = component as 
                        Telremex.Data.SqlClient.Conditions.SqlDeleteWhere;
                    AddAfterTableClause(component);
                }
            }
            else
            {
                // Any other component type is added after all the fixed clauses.
                AddLastComponent(component);
            }

            return;
        }

        /// <summary>
        /// Determines whether this SqlSyntaxComponent contains 
        /// the specified component.
        /// </summary>
        /// <param name="component">The SqlSyntaxComponent to locate 
        /// in the SqlSyntaxComponent.</param>
        /// <returns>A boolean.</returns>
        protected override bool
            ContainsComponent(ISqlComponent component)
        {
            return this.Components.ContainsKey(component);
        }

        /// <summary>
        /// Removes a specified SqlSyntaxComponent from 
        /// this SqlSyntaxComponent.
        /// </summary>
        /// <param name="component">The SqlSyntaxComponent to remove 
        /// from the SqlSyntaxComponent.</param>
        /// <returns>A boolean.</returns>
        protected override bool
            RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            // The four fixed clauses cannot be removed. Removing them would leave the DELETE
            // statement incomplete.
            if (component != null
                && (component == this.DeleteClause
                || component == this.FromClause
                || component == this.TableClause
                || component == this.WhereClause))
            {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            }
            else
            {
                // A null component also reaches this call, and returns false if the list has no
                // null key.
                result = this.Components.Remove(component);
            }

            if (result)
            {
                if (component is Telremex.Data.SqlClient.Options.SqlTop)
                {
                    // Clears the slot so a later TOP is added as new rather than being compared
                    // with the removed one.
                    this.SqlTopOptions = null;
                }

                if (component.Site != null)
                {
                    // Detaches the component from this statement, so adding it back goes through
                    // insertion again.
                    component.Site = null;
                }

                this.Changed = true;
            }
            
            return result;
        }

        /// <summary>
        /// Registers an SQL statement to a specified SqlSyntaxComponent.
        /// </summary>
        /// <param name="component">The specified SqlSyntaxComponent
        /// to associate with the specified SQL statement.</param>
        /// <param name="sql">The SQL statement to associate with 
        /// the Specified SqlSyntaxComponent.</param>
        /// <returns>A boolean.</returns>
        protected override bool
            RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            Telremex.Collections.Generic.KeyedLinkedListNode<ISqlComponent,
                CommandData> node = this.Components.FindKey(component);
            // Returns false for a component that is not in this statement, and records nothing.
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }

                node.Value.SqlText = sql;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Registers a collection of IDataParameter objects to a specified 
        /// SqlSyntaxComponent.
        /// </summary>
        /// <param name="component">The specified SqlSyntaxComponent
        /// to associate with the specified IDataParameter objects.</param>
        /// <param name="parameters">An array of IDataParameter objects to 
        /// associate with the Specified SqlSyntaxComponent.</param>
        /// <returns>A boolean.</returns>
        protected override bool
            RegisterParameter(ISqlComponent component, 
            IDataParameter[] parameters)
        {
            bool result = false;
            Telremex.Collections.Generic.KeyedLinkedListNode<ISqlComponent,
                CommandData> node = this.Components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }

                // Replaces rather than appends, so rebuilding a part does not duplicate its
                // parameters.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Builds the SQL statement for this SqlDeleteFrom instance.
        /// </summary>
        /// <returns>A boolean.</returns>
        protected override bool ComponentSqlBuilder()
        {
            // This is the nested build. It matches MapperSqlBuilder except that it also hands the
            // result to the enclosing container.
            bool result = false;
            if (this.Changed)
            {
                // Both buffers are emptied first so a rebuild does not append to the previous
                // statement.
                this.CommandBuilder.Clear();
                this.CommandParameters.Clear();
                foreach (Telremex.Collections.Generic.KeyedLinkedListNode<
                    ISqlComponent, CommandData> node in this.Components)
                {
                    // Each part writes its own SQL and parameters back through RegisterSql and
                    // RegisterParameter. The first failure stops the build.
                    result = node.Key.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                if (result)
                {
                    ISqlContainer ancestor = GetSqlContainer();
                    foreach (Telremex.Collections.Generic.KeyedLinkedListNode<
                        ISqlComponent, CommandData> node in this.Components)
                    {
                        // The text is concatenated in list order, which is the clause order kept
                        // by AddComponent.
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.CommandBuilder.Add(node.Value.SqlText);
                        }

                        if (node.Value.Parameters != null)
                        {
                            this.CommandParameters.AddRange(
                                node.Value.Parameters);
                        }
                    }

                    // At the top level there is no container, and the text stays local.
                    if (ancestor != null)
                    {
                        ancestor.RegisterSql(this,
                            this.CommandBuilder.ToString());
                        ancestor.RegisterParameter(this, 
                            this.CommandParameters.ToArray());
                    }
                }

                // Changed is cleared only when the build succeeded, so a failed build is retried
                // on the next call.
                this.Changed = !result;
            }
            else
            {
                // Nothing changed since the last build, so the cached text and parameters are
                // still current.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Maps the SQL statement for this SqlDeleteFrom instance.
        /// </summary>
        /// <returns>A boolean.</returns>
        protected override bool MapperSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                this.CommandBuilder.Clear();
                this.CommandParameters.Clear();
                foreach (Telremex.Collections.Generic.KeyedLinkedListNode<
                    ISqlComponent, CommandData> node in this.Components)
                {
                    result = node.Key.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                if (result)
                {
                    foreach (Telremex.Collections.Generic.KeyedLinkedListNode<
                        ISqlComponent, CommandData> node in this.Components)
                    {
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.CommandBuilder.Add(node.Value.SqlText);
                        }

                        if (node.Value.Parameters != null)
                        {
                            this.CommandParameters.AddRange(
                                node.Value.Parameters);
                        }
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
        #endregion

        #region Initializing
        private void AddAfterDeleteClause(
            ISqlComponent component)
        {
            // Each AddAfter helper falls back through the chain DELETE, TOP, FROM, table, so order
            // holds even when an earlier slot is empty.
            if (this.DeleteClause == null)
            {
                AddFirstComponent(component);
            }
            else
            {
                // This helper is only reached for components that are not yet in the list.
                AddComponentAfter(
                    this.DeleteClause, component);
            }

            return;
        }

        private void AddAfterTopOptions(ISqlComponent component)
        {
            if (this.SqlTopOptions == null)
            {
                AddAfterDeleteClause(component);
            }
            else
            {
                AddComponentAfter(
                    this.SqlTopOptions, component);
            }

            return;
        }

        private void AddAfterFromClause(ISqlComponent component)
        {
            if (this.FromClause == null)
            {
                AddAfterTopOptions(component);
            }
            else
            {
                AddComponentAfter(
                    this.FromClause, component);
            }

            return;
        }

        private void AddAfterTableClause(ISqlComponent component)
        {
            if (this.TableClause == null)
            {
                AddAfterFromClause(component);
            }
            else
            {
                AddComponentAfter(
                    this.TableClause, component);
            }

            return;
        }

        private Telremex.Collections.Generic.KeyedLinkedListNode<
            ISqlComponent, CommandData> AddFirstComponent(
            ISqlComponent component)
        {
            Telremex.Collections.Generic.KeyedLinkedListNode<
                    ISqlComponent, CommandData> result =
                this.Components.AddFirst(component,
                new CommandData());
            // A null result means the list did not add the key. In that case the site is not
            // assigned and no rebuild is triggered.
            if (result != null)
            {
                // Siting the component lets it find this container when it registers its SQL.
                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            return result;
        }

        private Telremex.Collections.Generic.KeyedLinkedListNode<
            ISqlComponent, CommandData> AddComponentAfter(
            ISqlComponent previous, ISqlComponent component)
        {
            Telremex.Collections.Generic.KeyedLinkedListNode<
                    ISqlComponent, CommandData> node =
                this.Components.FindKey(previous);
            // The error helper is expected to throw. A null node must not reach AddAfter.
            if (node == null)
            {
                ExceptionHelper.ThrowComponentNotFound(previous);
            }

            Telremex.Collections.Generic.KeyedLinkedListNode<
                    ISqlComponent, CommandData> result =
                this.Components.AddAfter(node, 
                component, new CommandData());
            if (result != null)
            {
                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            return result;
        }

        private Telremex.Collections.Generic.KeyedLinkedListNode<
            ISqlComponent, CommandData> AddLastComponent(
            ISqlComponent component)
        {
            Telremex.Collections.Generic.KeyedLinkedListNode<
                    ISqlComponent, CommandData> result =
                this.Components.AddLast(component, new CommandData());
            if (result != null)
            {
                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            return result;
        }

        private void InitializeComponents()
        {
            this.Components = 
                new Telremex.Collections.Generic.KeyedLinkedList<
                ISqlComponent, CommandData>();
            this.CommandBuilder = new SqlTextBuilder();
            this.CommandParameters = new ParameterCollection();
            return;
        }

        private void InitializeSqlSite()
        {
            this.SetSqlSite(
                this.GetDataFactory().CreateSqlSite(this, null, this));
            return;
        }

        private void InitializeTableStatements(
            object dataSchema)
        {
            // The constructors register each part through AddComponent. The order is significant:
            // WHERE receives the table created just before it.
            new Telremex.Data.Common.DeleteComponent(this);
            new Telremex.Data.Common.FromComponent(this);
            new SqlDeleteTable(dataSchema, this);
            // Table already returns the SqlDeleteTable registered on the previous line.
            new SqlDeleteWhere(this.Table, this);
            // Columns are only initialized when a site exists to supply the mapper's provider and
            // connection string.
            if (this.GetSqlSite() != null)
            {
                ISqlMapper mapper = this.GetSqlSite().Mapper;
                this.GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
                this.GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
            }
            return;
        }
        #endregion
    }
}
