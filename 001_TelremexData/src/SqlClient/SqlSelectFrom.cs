/*
 * Builds and runs a SQL Server SELECT statement from a chain of clause components, exposed through
 * a fluent API. Clause objects reach AddComponent, which inserts each one into a keyed linked list
 * in fixed clause order and keeps the single-instance clauses in fields. When the statement has
 * changed, a build pass asks every component for its SQL, then joins the text and parameters
 * stored on each list node, which only RegisterSql and RegisterParameter write, in list order.
 * Execute runs that text with SqlClient and copies each row into a DataView, while
 * ComponentSqlBuilder passes the combined text and parameters up to an enclosing container. The
 * Changed flag links these steps: adding or removing parts or changing the version sets it, and a
 * successful build clears it so later builds reuse the cached text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Xml.Serialization.Advanced;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Conditions;
using Telremex.Data.SqlClient.Functions.Aggregate;
using Telremex.Data.SqlClient.Functions.Ranking;
using Telremex.Data.SqlClient.Functions.User;
using Telremex.Data.SqlClient.Groups;
using Telremex.Data.SqlClient.Options;
using Telremex.Data.SqlClient.Orders;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Represent SQL SELECT statement.
    /// </summary>
    /// <remarks>
    /// &lt;SelectFrom&gt; ::= SELECT [ &lt;Top&gt; ] [ DISTINCT ] [ &lt;Column Expressions&gt; ] [ &lt;From&gt; ] [ &lt;Where&gt; ] [ &lt;Group By&gt; ] [ &lt;Order By&gt; ]
    /// &lt;Top&gt; ::= TOP &lt;Top Value&gt; [ PERCENT ] [ WITH TIES ]
    /// &lt;Top Value&gt; ::= ( &lt;Unsigned Integer&gt; | &lt;Variable&gt; )
    /// &lt;Column Expressions&gt; ::= {(&lt;Column&gt; | &lt;Aggregate Function&gt; | &lt;Function&gt; | &lt;Ranking Function&gt;) [,...n]
    /// &lt;From&gt; ::= FROM &lt;Relation Table Collection&gt;
    /// &lt;Relation Table Collection&gt; ::= &lt;Relation Table&gt; [,...n]
    /// &lt;Relation Table &gt;::= &lt;Table&gt; [ &lt;Join Hint&gt; ] JOIN &lt;Table&gt; ON &lt;Logical Expression&gt;
    /// &lt;Where&gt; ::= WHERE &lt;Expression&gt;
    /// &lt;Group By&gt; ::= GROUP BY &lt;Expression Collection&gt; [ WITH ( ROLLUP | CUBE ) ]
    /// &lt;Expression Collection &gt;::= &lt;Expression&gt; [,...n ]
    /// &lt;Order By&gt; ::= ORDER BY { &lt;Order By&lt; | &lt;Window Function&gt;&gt; } [,...n]
    /// &lt;Order By&lt;&gt; ::= { &lt;Expression&gt; | &lt;Unsigned Integer&gt; } [ ASC | DESC | USING &lt;Comparison Operator&gt; ]
    /// </remarks>
    /// <example>
    /// Microsoft SQL ServerвЃ­ T-SQLвЃ­вЃ­ DDL Syntax, SELECT:
    /// <see cref="http://msdn2.microsoft.com/en-us/library/ms189499.aspx"/>
    /// </example>
    public sealed class SqlSelectFrom : SelectFrom
    {
        /// <summary>
        /// Maps every registered component to its CommandData (generated SQL text and parameters);
        /// list order is the order in which the fragments are joined into the final statement.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> _components;
        private Telremex.Data.Common.SelectComponent _selectComponent;
        private Telremex.Data.Common.DistinctComponent _distinctComponent;
        private SqlTop _top;
        private SqlSelectFromColumnCollection _columns;
        private FromComponent _fromComponent;
        private SqlSelectTableCollection _tables;
        private SqlSelectWhere __where;
        private SqlGroupBy _group;
        private SqlSelectFromOrderBy _order;
        /// <summary>
        /// Parameters and text of the last successful build; both are cleared and refilled whenever
        /// a build runs with Changed set, and Execute reads them afterwards.
        /// </summary>
        private ParameterCollection parameters;
        private SqlTextBuilder sqlCommand;
        /// <summary>
        /// Starts at Sql2005, so a constructor passing Sql2005 leaves Changed untouched in
        /// SetProviderVersion, while any other version marks the statement changed.
        /// </summary>
        private SqlServerVersion _version = SqlServerVersion.Sql2005;

        /// <summary>
        /// Create SQL SELECT statement by specify SqlSelectFrom.
        /// </summary>
        /// <param name="dataSchema">The Data Schema definition object to fill data.</param>
        public SqlSelectFrom(Object dataSchema)
            : this(dataSchema, SqlServerVersion.Sql2005)
        {
        }

        /// <summary>
        /// Create SQL SELECT statement by specify SqlSelectFrom.
        /// </summary>
        /// <param name="dataSchema">The Data Schema definition object to fill data.</param>
        /// <param name="version">A <see cref="Telremex.Data.SqlClient.SqlServerVersion">SqlServerVersion</see>
        /// that represent the version of Microsoft SQL Server.</param>
        public SqlSelectFrom(Object dataSchema, SqlServerVersion version)
        {
            // The component list must exist before any clause object is created below, because
            // registering a clause inserts it into this list.
            _components = new KeyedLinkedList<ISqlComponent, CommandData>();
            sqlCommand = new SqlTextBuilder();
            parameters = new ParameterCollection();

            // Version and SQL site are set before the clause objects are created, so those objects
            // are built against an already configured statement.
            SetProviderVersion(version);
            SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));
            // The new objects are not stored here; the Tables and Columns properties read fields
            // that only AddComponent assigns, so each following line relies on the object just
            // created having been registered. Tables is therefore created before the column
            // collection, and Columns before the ORDER BY, since both are passed in.
            new SelectComponent(this);
            new SqlSelectTableCollection(this);
            new SqlSelectFromColumnCollection(Tables, this);
            new FromComponent(this);
            new SqlSelectWhere(Tables, this);
            new SqlGroupBy(Tables, this);
            new SqlSelectFromOrderBy(Columns, Tables, this);

            // A null schema leaves the table collection empty; From can supply it later.
            if (dataSchema != null)
                Tables.FirstDataSchema = dataSchema;
        }

        /// <summary>
        /// Create SQL SELECT statement by specify SqlSelectFrom.
        /// </summary>
        /// <param name="dataSchema">The Data Schema definition object to fill data.</param>
        /// <param name="version">A <see cref="Telremex.Data.SqlClient.SqlServerVersion">SqlServerVersion</see>
        /// that represent the version of Microsoft SQL Server.</param>
        /// <param name="connectionString">ConnectionString.</param>
        public SqlSelectFrom(Object dataSchema, SqlServerVersion version, String connectionString)
        {
            _components = new KeyedLinkedList<ISqlComponent, CommandData>();
            sqlCommand = new SqlTextBuilder();
            parameters = new ParameterCollection();

            // The connection string is stored before the site is created; if it is empty,
            // GetConnectionString later falls back to the tables' default connection string.
            SetProviderVersion(version);
            SetConnectionString(connectionString);
            SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));
            new SelectComponent(this);
            new SqlSelectTableCollection(this);
            new SqlSelectFromColumnCollection(Tables, this);
            new FromComponent(this);
            new SqlSelectWhere(Tables, this);
            new SqlGroupBy(Tables, this);
            new SqlSelectFromOrderBy(Columns, Tables, this);

            if (dataSchema != null)
                Tables.FirstDataSchema = dataSchema;
        }

        /// <summary>
        /// Used when this SELECT sits inside another container: no version, connection string or
        /// site is set here, and the container is attached last, after all clauses exist;
        /// ComponentSqlBuilder then reports the built SQL to that container.
        /// </summary>
        internal SqlSelectFrom(ISqlContainer container)
        {
            _components = new KeyedLinkedList<ISqlComponent, CommandData>();
            sqlCommand = new SqlTextBuilder();
            parameters = new ParameterCollection();

            new SelectComponent(this);
            new SqlSelectTableCollection(this);
            new SqlSelectFromColumnCollection(Tables, this);
            new FromComponent(this);
            new SqlSelectWhere(Tables, this);
            new SqlGroupBy(Tables, this);
            new SqlSelectFromOrderBy(Columns, Tables, this);

            SetSqlContainer(container);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectFromColumnCollection Columns
        {
            get
            {
                return GetColumns() as SqlSelectFromColumnCollection;
            }
        }

        public SqlSelectTableCollection Tables
        {
            get
            {
                return GetTables() as SqlSelectTableCollection;
            }
        }

        public SqlSelectWhere Where
        {
            get
            {
                return GetWhere() as SqlSelectWhere;
            }
        }

        public SqlGroupBy Group
        {
            get
            {
                return GetGroupBy() as SqlGroupBy;
            }
        }

        public SqlSelectFromOrderBy Order
        {
            get
            {
                return GetOrderBy() as SqlSelectFromOrderBy;
            }
        }

        /// <summary>
        /// Indicates that SELECT statement returns all rows from all referenced tables. ALL is the default.
        /// </summary>
        /// <returns>SelectFrom.</returns>
        public SqlSelectFrom All()
        {
            // DISTINCT is the only thing removed; with no DistinctComponent in the list the
            // statement is SELECT ALL by default, and RemoveComponent clears _distinctComponent
            // when the removal succeeds.
            RemoveComponent(_distinctComponent);

            return this;
        }

        public SqlSelectFrom AllColmns()
        {
            // Delegates to the column collection; the AllColmns overload with an argument passes
            // tableForm through to restrict the columns to that table.
            this.Columns.All();

            return this;
        }

        public SqlSelectFrom AllColmns(Object tableForm)
        {
            this.Columns.All(tableForm);

            return this;
        }

        /// <summary>
        /// Columns are appended to the existing collection, so repeated calls accumulate rather
        /// than replace.
        /// </summary>
        public SqlSelectFrom Column(params Column[] cols)
        {
            this.Columns.AddRange(cols);

            return this;
        }

        /// <summary>
        /// Specifies that only unique rows can appear in the result set. NULL values are considered equal for 
        /// the purposes of the DISTINCT keyword. Only one NULL is returned.
        /// </summary>
        /// <returns>SelectFrom.</returns>
        public SqlSelectFrom Distinct()
        {
            // Each call creates a new DistinctComponent; AddComponent removes any earlier one, so
            // at most one DISTINCT is kept.
            SetDistinctComponent();

            return this;
        }

        /// <summary>
        /// Specifies that only a first set of rows will be returned from the query result set.
        /// </summary>
        /// <returns>SelectFrom.</returns>
        public SqlSelectFrom Top(UInt32 value)
        {
            return Top(value, false, false);
        }

        /// <summary>
        /// Specifies that only a first set of rows will be returned from the query result set.
        /// </summary>
        /// <returns>SelectFrom.</returns>
        public SqlSelectFrom Top(UInt32 value, Boolean percent)
        {
            return Top(value, percent, false);
        }

        /// <summary>
        /// Specifies that only a first set of rows will be returned from the query result set.
        /// </summary>
        /// <returns>SelectFrom.</returns>
        public SqlSelectFrom Top(UInt32 value, Boolean percent, Boolean withTies)
        {
            // The first call creates the TOP component; later calls update the same instance in
            // place, so only one TOP clause exists. For example, Top(10) then Top(5, true) leaves
            // a single TOP with value 5 and percent set.
            if (_top == null)
                _top = new SqlTop(value, percent, withTies, this);
            else
            {
                // These property setters run on the already registered component; nothing in this
                // method sets Changed.
                _top.Value = value;
                _top.Percent = percent;
                _top.WithTies = withTies;
            }

            return this;
        }

        /// <summary>
        /// Execute Select SQL statement.
        /// </summary>
        /// <returns>Return a DataView for easy way to access data records.</returns>
        public override DataView Execute()
        {
            // ConnectionString goes through GetConnectionString, so an empty value here means
            // neither an explicit string nor a default from the tables was found.
            if (String.IsNullOrEmpty(ConnectionString))
                ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");

            // With no columns selected, all columns are added, so an empty column list still
            // yields a valid select list.
            if (((IColumnCollection)_columns).Count < 1)
                _columns.All();

            ProviderName pn = ((ISqlMapper)this).ProviderName;
            // The DataView takes its column layout from the column collection's Schema, and the
            // values read below are appended in reader field order to match it.
            DataView dv = new DataView(pn, _columns.Schema, ConnectionString);

            // Builds or reuses the cached SQL; if any component fails to build, nothing is sent to
            // the server and the build-failed helper is called.
            if (MapperSqlBuilder())
            {
                using (System.Data.SqlClient.SqlConnection cnn = new System.Data.SqlClient.SqlConnection(ConnectionString))
                {
                    using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sqlCommand.ToString(), cnn))
                    {
                        try
                        {
                            // The cached parameter objects are attached to this command and
                            // detached again in the finally block.
                            foreach (IDataParameter parameter in parameters)
                                cmd.Parameters.Add(parameter);

                            // A newly constructed SqlConnection starts closed, so this opens it
                            // for the reader.
                            if (cnn.State == ConnectionState.Closed)
                                cnn.Open();

                            using (System.Data.SqlClient.SqlDataReader dr = cmd.ExecuteReader())
                            {
                                DataRow dataRow;

                                while (dr.Read())
                                {
                                    // Each reader row becomes a new DataRow added to the view
                                    // before its values are filled.
                                    dataRow = dv.NewRow();
                                    dv.Rows.Add(dataRow);

                                    for (Int32 i = 0; i < dr.FieldCount; i++)
                                    {
                                        // Values are stored by position, one per reader field,
                                        // including DBNull values as returned by GetValue.
                                        dataRow.columnValues.Add(dr.GetValue(i));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while opening, reading or filling is handed to
                            // ExceptionHelper together with the original exception.
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            // A SqlParameter can belong to only one SqlParameterCollection, so
                            // clearing the command's collection frees the cached parameters to be
                            // added to the next command when Execute runs again.
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                // Reached when MapperSqlBuilder returned false, meaning some component's
                // SqlBuilder reported failure.
                ExceptionHelper.ThrowSqlBuildFailed();
            }

            return dv;
        }

        /// <summary>
        /// Specify Data Schema from that data source view schema.
        /// </summary>
        /// <param name="dataSchema">Data Schema.</param>
        /// <returns>SelectFrom.</returns>
        public SqlSelectFrom From(Object dataSchema)
        {
            // Sets or replaces the first data schema of the table collection, the same property
            // the constructors assign.
            Tables.FirstDataSchema = dataSchema;

            return this;
        }

        protected override String GetConnectionString()
        {
            // Lazily falls back to the table collection's default connection string and stores it,
            // so the lookup happens once unless the stored value is empty again.
            if (String.IsNullOrEmpty(base.GetConnectionString()))
                base.SetConnectionString(_tables.GetDefaultConnectionString());

            return base.GetConnectionString();
        }

        protected override DataFactory GetDataFactory()
        {
            // Returns the shared SqlClient factory, which the constructors use to create the SQL
            // site.
            return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Copies the keys into an array in list order, so the result is a snapshot that later
            // additions or removals do not change.
            ISqlComponent[] result = new ISqlComponent[_components.Count];
            _components.Keys.CopyTo(result, 0);

            return new SqlComponentCollection(result);
        }

        protected override SelectColumnCollection GetColumns()
        {
            return _columns;
        }

        protected override RelationTableCollection GetTables()
        {
            return _tables;
        }

        protected override Telremex.Data.Common.Where GetWhere()
        {
            return __where;
        }

        protected override GroupBy GetGroupBy()
        {
            return _group;
        }

        protected override OrderBy GetOrderBy()
        {
            return _order;
        }

        protected override ProviderName GetProviderName()
        {
            return ProviderName.SqlClient;
        }

        protected override object GetProviderVersion()
        {
            return _version;
        }

        protected override void SetProviderVersion(object value)
        {
            // The value is cast directly, so anything other than a SqlServerVersion fails with an
            // invalid cast.
            SqlServerVersion version = (SqlServerVersion)value;

            // Setting the same version again does not set Changed, which avoids a needless
            // rebuild.
            if (_version != version)
            {
                _version = version;
                Changed = true;
            }
        }

        protected override void SetDistinctComponent()
        {
            // The new component is not kept here; _distinctComponent is set only if it reaches
            // AddComponent.
            new DistinctComponent(this);
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // Each branch keeps clause order SELECT, DISTINCT, TOP, columns, FROM, tables, WHERE,
            // GROUP BY, ORDER BY by inserting after the nearest earlier clause; any other
            // component type goes to the end of the list.
            if (component is SelectComponent)
            {
                // The same instance is inserted again only when its Site is null or belongs to a
                // different container.
                if (_selectComponent == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddFirstComponent(component);
                }
                else
                {
                    // SELECT, columns, FROM, tables, WHERE, GROUP BY and ORDER BY allow one
                    // instance each: a second, different instance is refused through
                    // ThrowComponentExists.
                    if (_selectComponent != null)
                        ExceptionHelper.ThrowComponentExists("component", component, this);

                    _selectComponent = component as SelectComponent;
                    AddFirstComponent(component);
                }
            }
            else if (component is DistinctComponent)
            {
                if (_distinctComponent == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterSelectComponent(component);
                }
                else
                {
                    // DISTINCT and TOP are replaceable: an earlier instance is removed (which also
                    // clears its field and Site) before the new one is stored and inserted.
                    if (_distinctComponent != null)
                        RemoveComponent(_distinctComponent);

                    _distinctComponent = component as DistinctComponent;
                    AddAfterSelectComponent(component);
                }
            }
            else if (component is SqlTop)
            {
                if (_top == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterDistinctComponent(component);
                }
                else
                {
                    // Same replace rule as DISTINCT; the new TOP goes after DISTINCT, or after
                    // SELECT when there is no DISTINCT.
                    if (_top != null)
                        RemoveComponent(_top);

                    _top = component as SqlTop;
                    AddAfterDistinctComponent(component);
                }
            }
            else if (component is SqlSelectFromColumnCollection)
            {
                if (_columns == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterTop(component);
                }
                else
                {
                    if (_columns != null)
                        ExceptionHelper.ThrowComponentExists("component", component, this);

                    _columns = component as SqlSelectFromColumnCollection;
                    AddAfterTop(component);
                }
            }
            else if (component is FromComponent)
            {
                if (_fromComponent == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterColumns(component);
                }
                else
                {
                    if (_fromComponent != null)
                        ExceptionHelper.ThrowComponentExists("component", component, this);

                    _fromComponent = component as FromComponent;
                    AddAfterColumns(component);
                }
            }
            else if (component is SqlSelectTableCollection)
            {
                if (_tables == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterFromComponent(component);
                }
                else
                {
                    if (_tables != null)
                        ExceptionHelper.ThrowComponentExists("component", component, this);

                    _tables = component as SqlSelectTableCollection;
                    AddAfterFromComponent(component);
                }
            }
            else if (component is SqlSelectWhere)
            {
                if (__where == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterTables(component);
                }
                else
                {
                    if (__where != null)
                        ExceptionHelper.ThrowComponentExists("component", component, this);

                    __where = component as SqlSelectWhere;
                    AddAfterTables(component);
                }
            }
            else if (component is SqlGroupBy)
            {
                if (_group == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterWhere(component);
                }
                else
                {
                    if (_group != null)
                        ExceptionHelper.ThrowComponentExists("component", component, this);

                    _group = component as SqlGroupBy;
                    AddAfterWhere(component);
                }
            }
            else if (component is SqlSelectFromOrderBy)
            {
                if (_order == component)
                {
                    if (component.Site == null || (!Object.ReferenceEquals(this, component.Site.Container)))
                        AddAfterGroup(component);
                }
                else
                {
                    if (_order != null)
                        ExceptionHelper.ThrowComponentExists("component", component, this);

                    _order = component as SqlSelectFromOrderBy;
                    AddAfterGroup(component);
                }
            }
            else
            {
                // Components of any other type, such as extra options, are appended and so
                // contribute their SQL after ORDER BY.
                AddLastComponent(component);
            }
        }

        protected override Boolean ContainsComponent(ISqlComponent component)
        {
            // Membership is decided by the list's key lookup for the component.
            return _components.ContainsKey(component);
        }

        protected override Boolean RemoveComponent(ISqlComponent component)
        {
            Boolean result = false;

            // Only DISTINCT, TOP and components outside the fixed clauses can be removed; the
            // mandatory clauses go to ThrowComponentNotRemovable instead.
            if (component != null &&
                (component == _selectComponent ||
                component == _columns ||
                component == _fromComponent ||
                component == _tables ||
                component == __where ||
                component == _group ||
                component == _order))
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            else
                result = _components.Remove(component);

            // The fields are cleared only after a successful removal, so a failed removal leaves
            // _distinctComponent and _top as they were.
            if (result)
            {
                if (component is DistinctComponent)
                    _distinctComponent = null;
                else if (component is SqlTop)
                    _top = null;

                // Detaching the Site breaks the component's link to this statement; Changed then
                // forces the next build to regenerate the SQL without it.
                if (component.Site != null)
                    component.Site = null;

                Changed = true;
            }

            return result;
        }

        protected override Boolean RegisterSql(ISqlComponent component, String sql)
        {
            Boolean result = false;
            // Returns false for a component that is not in this statement's list, so its text is
            // ignored.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.FindKey(component);

            if (node != null)
            {
                // Nodes added through the Add helpers already carry a CommandData; this guards a
                // node whose value is null.
                if (node.Value == null)
                    node.Value = new CommandData();

                node.Value.SqlText = sql;
                
                result = true;
            }

            return result;
        }

        protected override Boolean RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            Boolean result = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.FindKey(component);

            if (node != null)
            {
                if (node.Value == null)
                    node.Value = new CommandData();

                // Replaces rather than appends, so rebuilding a component does not duplicate its
                // parameters.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);

                result = true;
            }

            return result;
        }

        protected override Boolean ComponentSqlBuilder()
        {
            Boolean result = false;

            // When nothing changed the cached sqlCommand and parameters are kept and success is
            // reported without rebuilding.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                sqlCommand.Clear();
                parameters.Clear();
                // Validates GROUP BY against the selected columns before any SQL is generated.
                HaveGroupBy();

                // First pass: every component builds its SQL, stopping at the first failure. If
                // the list is empty, result stays false and the build is treated as failed.
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                {

                    // Building component SQL statements for use.
                    result = node.Key.SqlBuilder();

                    if (!result)
                        break;
                }

                // Second pass runs only if all components built; it joins the fragments in list
                // order, skipping components with empty text.
                if (result)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                    {
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                            sqlCommand.Add(node.Value.SqlText);

                        if (node.Value.Parameters != null)
                            parameters.AddRange(node.Value.Parameters);
                    }

                    // Register component's sql and parameters for use.
                    if (container != null)
                    {
                        // The container receives the whole statement's text and parameters under
                        // this statement's key.
                        container.RegisterSql(this, sqlCommand.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }

                // Changed is cleared only on success, so a failed build is retried in full on the
                // next call.
                if (result)
                    Changed = false;
            }
            else
            {
                // Nothing changed, so the cached text from the last successful build is still
                // current.
                result = true;
            }

            return result;
        }

        protected override Boolean MapperSqlBuilder()
        {
            Boolean result = false;

            // Same two-pass build as ComponentSqlBuilder, but the result is kept here for Execute
            // and not reported to any container.
            if (Changed)
            {
                sqlCommand.Clear();
                parameters.Clear();
                HaveGroupBy();

                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                {

                    // Building component SQL statements for use.
                    result = node.Key.SqlBuilder();

                    if (!result)
                        break;
                }

                if (result)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                    {
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                            sqlCommand.Add(node.Value.SqlText);

                        if (node.Value.Parameters != null)
                            parameters.AddRange(node.Value.Parameters);
                    }
                }

                // As above, a failed build leaves Changed set so the next Execute rebuilds.
                if (result)
                    Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> FindKeyOfComponent(ISqlComponent component)
        {
            return _components.FindKey(component);
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddFirstComponent(ISqlComponent component)
        {
            // Every insertion helper gives the node an empty CommandData and, if the list accepted
            // it, assigns the component a Site for this statement and sets Changed.
            KeyedLinkedListNode<ISqlComponent, CommandData> result = _components.AddFirst(component, new CommandData());

            if (result != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }

            return result;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddBeforKeyComponent(ISqlComponent curComponent, ISqlComponent newComponent)
        {
            // The anchor must already be in the list; otherwise ThrowComponentNotFound is called.
            KeyedLinkedListNode<ISqlComponent, CommandData> keyNode = _components.FindKey(curComponent);

            if (keyNode == null)
                ExceptionHelper.ThrowComponentNotFound(curComponent);

            // AddBefore inserts immediately before the anchor node.
            KeyedLinkedListNode<ISqlComponent, CommandData> result = _components.AddBefore(keyNode, newComponent, new CommandData());

            if (result != null)
            {
                newComponent.Site = CreateSqlSite(newComponent);
                Changed = true;
            }

            return result;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddAfterKeyComponent(ISqlComponent curComponent, ISqlComponent newComponent)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> keyNode = _components.FindKey(curComponent);

            if (keyNode == null)
                ExceptionHelper.ThrowComponentNotFound(curComponent);

            KeyedLinkedListNode<ISqlComponent, CommandData> result = _components.AddAfter(keyNode, newComponent, new CommandData());

            if (result != null)
            {
                newComponent.Site = CreateSqlSite(newComponent);
                Changed = true;
            }

            return result;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddLastComponent(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> result = _components.AddLast(component, new CommandData());

            if (result != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }

            return result;
        }

        /// <summary>
        /// The AddAfter helpers fall back to the previous anchor when theirs is missing. For
        /// example, columns added with no TOP and no DISTINCT end up directly after SELECT, and
        /// with no SELECT at the front of the list.
        /// </summary>
        private void AddAfterSelectComponent(ISqlComponent component)
        {
            if (_selectComponent == null)
                AddFirstComponent(component);
            else
                AddAfterKeyComponent(_selectComponent, component);
        }

        /// <summary>
        /// TOP is placed after DISTINCT, so DISTINCT comes before TOP, as in SELECT DISTINCT TOP
        /// 10.
        /// </summary>
        private void AddAfterDistinctComponent(ISqlComponent component)
        {
            if (_distinctComponent == null)
                AddAfterSelectComponent(component);
            else
                AddAfterKeyComponent(_distinctComponent, component);
        }

        /// <summary>
        /// Used for the column collection: columns follow TOP, or the nearest earlier clause that
        /// exists.
        /// </summary>
        private void AddAfterTop(ISqlComponent component)
        {
            if (_top == null)
                AddAfterDistinctComponent(component);
            else
                AddAfterKeyComponent(_top, component);
        }

        private void AddAfterColumns(ISqlComponent component)
        {
            if (_columns == null)
                AddAfterTop(component);
            else
                AddAfterKeyComponent(_columns, component);
        }

        private void AddAfterFromComponent(ISqlComponent component)
        {
            if (_fromComponent == null)
                AddAfterColumns(component);
            else
                AddAfterKeyComponent(_fromComponent, component);
        }

        private void AddAfterTables(ISqlComponent component)
        {
            if (_tables == null)
                AddAfterFromComponent(component);
            else
                AddAfterKeyComponent(_tables, component);
        }

        private void AddAfterWhere(ISqlComponent component)
        {
            if (__where == null)
                AddAfterTables(component);
            else
                AddAfterKeyComponent(__where, component);
        }

        private void AddAfterGroup(ISqlComponent component)
        {
            if (_group == null)
                AddAfterWhere(component);
            else
                AddAfterKeyComponent(_group, component);
        }

        private void HaveGroupBy()
        {
            // Set once any aggregate without OVER is selected; only then does the GROUP BY check
            // below run.
            Boolean isAggregateFunction = false;
            Telremex.Data.SqlClient.Functions.Aggregate.SqlAggregateFunction sqlAggregateFunction = null;
            Collection<Column> groupByColumns = new Collection<Column>();

            foreach (ISqlComponent sqlComponent in ((ISqlContainer)Columns).Components)
            {
                // Scalar user-defined function columns are exempt from the grouping check.
                if (sqlComponent is SqlScalarUserDefinedFunctionColumn)
                    continue;
                else if (sqlComponent is SqlAggregateFunction)
                {
                    sqlAggregateFunction = sqlComponent as SqlAggregateFunction;

                    // A plain aggregate such as COUNT(Id) turns the check on but adds no column
                    // itself.
                    if (!sqlAggregateFunction.HasOver)
                    {
                        if (!isAggregateFunction)
                            isAggregateFunction = true;
                    }
                    else
                    {
                        // A windowed aggregate adds its argument (if it is a column) and its
                        // PARTITION BY columns to the columns that GROUP BY must contain.
                        if (sqlAggregateFunction.Parameter is Column)
                            groupByColumns.Add(sqlAggregateFunction.Parameter as Column);

                        foreach (Object partitionColumn in sqlAggregateFunction.Over.Partition.Expressions)
                        {
                            if (partitionColumn is Column)
                                groupByColumns.Add(partitionColumn as Column);
                        }
                    }
                }
                else if (sqlComponent is SqlRankingFunction)
                {
                    // Ranking functions add their PARTITION BY expressions that are columns and
                    // all their OVER ORDER BY columns, but never turn the check on.
                    foreach (Object partitionColumn in (sqlComponent as SqlRankingFunction).Over.Partition.Expressions)
                    {
                        if (partitionColumn is Column)
                            groupByColumns.Add(partitionColumn as Column);
                    }

                    foreach (Column orderColumn in (sqlComponent as SqlRankingFunction).Over.Order.Columns)
                    {
                        groupByColumns.Add(orderColumn);
                    }

                    continue;
                }
                else if (sqlComponent is SqlSelectColumn)
                {
                    // A plain selected column adds its schema column; for example, selecting Name
                    // with COUNT(Id) requires Name in GROUP BY.
                    groupByColumns.Add((sqlComponent as SqlSelectColumn).ColumnSchema);
                }
            }

            // Every collected column must be in Group.Columns, or ThrowInvalidColumn is called
            // with that column's name; without a plain aggregate nothing is checked.
            if (isAggregateFunction)
            {
                foreach (Column col in groupByColumns)
                {
                    if (!Group.Columns.ContainsColumn(col))
                        ExceptionHelper.ThrowInvalidColumn("Group", col.Name);
                }
            }
        }
    }
}
