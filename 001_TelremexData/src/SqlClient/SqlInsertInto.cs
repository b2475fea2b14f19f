/*
 * Builds and runs a SQL Server INSERT statement from an ordered chain of components: the INSERT
 * keyword, INTO, the target table, the column list, and either a values list or a default-values
 * component. These are kept in a keyed linked list whose node data holds each component's SQL
 * fragment and parameters. AddComponent puts each kind into a fixed slot in statement order.
 * RegisterSql and RegisterParameter are the only writers of a node's text and parameters, and the
 * builders read them after running each component's SqlBuilder. The builders join those fragments
 * into one text and one parameter set, cached until Changed is set again, and Execute runs that
 * text on a SqlConnection.
 */
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Insert;

namespace Telremex.Data.SqlClient
{
    // INSERT INTO table_name (column1, column2, column3,...)
    // VALUES (value1, value2, value3,...)
    // 或者
    // INSERT INTO table_name
    // VALUES (value1, value2, value3,...)
    public sealed class SqlInsertInto : InsertInto
    {
        /// <summary>
        /// Ordered by position in the statement; keys are the components and values their
        /// registered SQL text and parameters. Every add helper below stores a fresh CommandData,
        /// so Value is not null for nodes added here.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> _components;

        /// <summary>
        /// Slot for the single INSERT keyword component, assigned only in AddComponent; it anchors
        /// the head of the list.
        /// </summary>
        private InsertComponent _insert;

        /// <summary>
        /// INTO slot; components of this kind are placed right after _insert.
        /// </summary>
        private IntoComponent _into;

        /// <summary>
        /// Target table slot; the column collection is constructed from it.
        /// </summary>
        private SqlInsertTable _table;

        /// <summary>
        /// Column list slot; Execute fills it with all columns when it is empty.
        /// </summary>
        private SqlInsertColumnCollection _columns;

        /// <summary>
        /// Holds either a SqlInsertValues or a SqlDefaultValues, hence the common base type; adding
        /// the other kind swaps one for the other.
        /// </summary>
        private SqlComponentBase _values;

        /// <summary>
        /// Parameters joined from every component by the builders and attached to the command in
        /// Execute.
        /// </summary>
        private ParameterCollection _sqlParam;

        /// <summary>
        /// SQL text joined from every component's fragment by the builders.
        /// </summary>
        private SqlTextBuilder _sqlText;

        /// <summary>
        /// Exposes the table slot through the overridable GetTableComponent.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlInsertTable Table
        {
            get { return (GetTableComponent() as SqlInsertTable); }
        }

        /// <summary>
        /// Exposes the column slot through the overridable GetColumns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlInsertColumnCollection Columns
        {
            get { return (GetColumns() as SqlInsertColumnCollection); }
        }

        /// <summary>
        /// Uses Sql2005, the same value _version starts with, so SetProviderVersion does not raise
        /// Changed for it.
        /// </summary>
        public SqlInsertInto(object dataSchema) : this(dataSchema, SqlServerVersion.Sql2005) { }

        /// <summary>
        /// Starts at Sql2005 so SetProviderVersion flags a change only when a different version is
        /// passed.
        /// </summary>
        private SqlServerVersion _version = SqlServerVersion.Sql2005;
        public SqlInsertInto(object dataSchema, SqlServerVersion version)
        {
            // Storage must exist before the site and the components are created, since adding a
            // component writes into _components.
            _components = new KeyedLinkedList<ISqlComponent, CommandData>();
            _sqlText = new SqlTextBuilder();
            _sqlParam = new ParameterCollection();

            SetProviderVersion(version);

            // GetDataFactory returns SqlDataFactory.Instance; the site created here supplies the
            // Mapper read at the end of the constructor.
            SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));

            // The new objects are not stored here. The slot fields are assigned only in
            // AddComponent, and the next constructors read _table and _columns, so these five
            // lines must keep this order.
            new InsertComponent(this);

            new IntoComponent(this);

            new SqlInsertTable(dataSchema, this);

            new SqlInsertColumnCollection(_table, this);

            new SqlInsertValues(_columns, _table, this);

            // When a site exists, the table factory receives the provider name and connection
            // string from the site's mapper for this schema object.
            if (GetSqlSite() != null)
            {
                ISqlMapper mapper = GetSqlSite().Mapper;
                GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
                GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
            }
        }

        /// <summary>
        /// Same steps as the two-argument constructor, except that the connection string is set
        /// before the site is created.
        /// </summary>
        public SqlInsertInto(object dataSchema, SqlServerVersion version, string connectionString)
        {
            _components = new KeyedLinkedList<ISqlComponent, CommandData>();
            _sqlText = new SqlTextBuilder();
            _sqlParam = new ParameterCollection();

            SetProviderVersion(version);
            SetConnectionString(connectionString);

            SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));

            new InsertComponent(this);

            new IntoComponent(this);

            new SqlInsertTable(dataSchema, this);

            new SqlInsertColumnCollection(_table, this);

            new SqlInsertValues(_columns, _table, this);

            if (GetSqlSite() != null)
            {
                ISqlMapper mapper = GetSqlSite().Mapper;
                GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
                GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
            }
        }

        /// <summary>
        /// Selects every column of the table through the column collection and returns this builder
        /// so calls can be chained.
        /// </summary>
        public SqlInsertInto AllColumns()
        {
            _columns.All();

            return this;
        }

        /// <summary>
        /// Appends the given columns and returns this builder, so calls chain, e.g.
        /// Column(a).Column(b).
        /// </summary>
        public SqlInsertInto Column(params Column[] cols)
        {
            _columns.AddRange(cols);

            return this;
        }

        public override int Execute()
        {
            // A missing connection string is rejected before any SQL is built.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
            }

            // Stays -1 unless ExecuteNonQuery completes.
            int _recordsAffected = -1;

            // With no columns chosen, every table column is used.
            if (((IColumnCollection)_columns).Count < 1)
            {
                _columns.All();
            }

            // MapperSqlBuilder reuses the cached text when Changed is false; a false result goes
            // to the build-failure helper and no connection is opened.
            if (MapperSqlBuilder())
            {
                using (SqlConnection _sqlConnection = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand _sqlCommand = new SqlCommand(_sqlText.ToString(), _sqlConnection))
                    {
                        try
                        {
                            // The cached parameter objects are attached to this command. The
                            // finally block detaches them so the same objects can join a later
                            // command, because a SqlParameter cannot belong to two parameter
                            // collections at once.
                            foreach (IDataParameter parameter in _sqlParam)
                            {
                                _sqlCommand.Parameters.Add(parameter);
                            }

                            // A newly created connection is closed, so this opens it on every
                            // call.
                            if (_sqlConnection.State == ConnectionState.Closed)
                            {
                                _sqlConnection.Open();
                            }

                            _recordsAffected = _sqlCommand.ExecuteNonQuery();
                        }
                        catch (System.Exception ex)
                        {
                            // Any failure while adding parameters, opening or executing is handed
                            // to the helper with the original exception.
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            _sqlCommand.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }

            return _recordsAffected;
        }

        /// <summary>
        /// Inserts the values held by another schema object of the table's type. It settles the
        /// column list, copies each listed column's value into the table's own schema object, then
        /// runs the normal Execute.
        /// </summary>
        internal int Execute(object dataSchema)
        {
            // Settled before copying, so CopyValues walks every column when none were chosen.
            if (((IColumnCollection)_columns).Count < 1)
            {
                _columns.All();
            }
            CopyValues(dataSchema);
            return Execute();
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// Copies the component keys into a new array in list order, which is statement order.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            ISqlComponent[] components = new ISqlComponent[_components.Count];
            _components.Keys.CopyTo(components, 0);

            return new SqlComponentCollection(components);
        }

        protected override ProviderName GetProviderName()
        {
            return ProviderName.SqlClient;
        }

        /// <summary>
        /// Returns the SqlServerVersion value boxed as object.
        /// </summary>
        protected override object GetProviderVersion()
        {
            return _version;
        }

        protected override InsertColumnCollection GetColumns()
        {
            return _columns;
        }

        protected override TableComponent GetTableComponent()
        {
            return _table;
        }

        /// <summary>
        /// Changed is raised only when the version differs, so setting the same version keeps the
        /// cached SQL.
        /// </summary>
        protected override void SetProviderVersion(object value)
        {
            SqlServerVersion version = (SqlServerVersion)value;
            if (_version != version)
            {
                _version = version;
                Changed = true;
            }
        }

        /// <summary>
        /// Keeps the list in the order INSERT, INTO, table, columns, values, with any other
        /// component appended last. Re-adding the instance already in a slot re-inserts it only
        /// when it has no site or its site belongs to another container. A different instance of an
        /// occupied slot kind goes to ThrowComponentExists.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is InsertComponent)
            {
                if (component == _insert)
                {
                    if (component.Site == null
                        || component.Site.Container != this)
                    {
                        AddFirst(component);
                    }
                    return;
                }
                else
                {
                    if (_insert != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    _insert = component as InsertComponent;

                    // The INSERT component always goes to the head of the list.
                    AddFirst(component);
                    return;
                }
            }
            else if (component is IntoComponent)
            {
                if (component == _into)
                {
                    if (component.Site == null
                        || component.Site.Container != this)
                    {
                        AddAfterInsert(component);
                    }
                    return;
                }
                else
                {
                    if (_into != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    _into = component as IntoComponent;

                    AddAfterInsert(component);
                    return;
                }
            }
            else if (component is SqlInsertTable)
            {
                if (component == _table)
                {
                    if (component.Site == null
                        || component.Site.Container != this)
                    {
                        AddAfterInto(component);
                    }
                    return;
                }
                else
                {
                    if (_table != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    _table = component as SqlInsertTable;

                    AddAfterInto(component);
                    return;
                }
            }
            else if (component is SqlInsertColumnCollection)
            {
                if (component == _columns)
                {
                    if (component.Site == null
                        || component.Site.Container != this)
                    {
                        AddAfterTable(component);
                    }
                    return;
                }
                else
                {
                    if (_columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    _columns = component as SqlInsertColumnCollection;

                    AddAfterTable(component);
                    return;
                }
            }
            else if (component is SqlInsertValues
                || component is SqlDefaultValues)
            {
                if (component == _values)
                {
                    if (component.Site == null
                        || component.Site.Container != this)
                    {
                        AddAfterColumns(component);
                    }
                    return;
                }
                else
                {
                    // Only one values component is kept. A second one of the same type is
                    // rejected, while the other kind replaces the current one; RemoveComponent
                    // allows that because _values is not among the fixed slots.
                    if (_values != null)
                    {
                        if (_values.GetType().Equals(component.GetType()))
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                        else
                        {
                            RemoveComponent(_values);
                        }
                    }

                    _values = component as SqlComponentBase;

                    AddAfterColumns(component);
                    return;
                }
            }
            else
            {
                // Components of any other type go to the end, after the values part.
                AddLast(component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Membership is by component key.
            return _components.ContainsKey(component);
        }

        /// <summary>
        /// The four fixed slots can never be removed; only the values component or extra components
        /// can. A removed component loses its site and the statement is marked for rebuilding.
        /// Returns false when the component was not in the list.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;

            if (component != null
                && (component == _insert
                || component == _into
                || component == _table
                || component == _columns))
            {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            }
            else
            {
                removed = _components.Remove(component);
            }

            if (removed)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }

            return removed;
        }

        /// <summary>
        /// Stores a component's SQL fragment in its node. Returns false and stores nothing when the
        /// component is not in this list.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool isRegistered = false;

            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                node.Value.SqlText = sql;
                isRegistered = true;
            }

            return isRegistered;
        }

        /// <summary>
        /// Replaces rather than appends the component's parameters, so repeated builds do not pile
        /// up duplicates.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool isRegistered = false;

            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                isRegistered = true;
            }

            return isRegistered;
        }

        /// <summary>
        /// Runs the same build-and-join steps as MapperSqlBuilder. After a successful rebuild it
        /// also passes the joined text and parameters up to the enclosing container, when
        /// GetSqlContainer returns one. With an empty list isBuilded stays false, so the build
        /// fails.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool isBuilded = false;

            if (Changed)
            {
                _sqlText.Clear();
                _sqlParam.Clear();

                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                {
                    // The assignment keeps the last result; the loop stops at the first component
                    // that fails, and the components after it are not built.
                    if (!(isBuilded = node.Key.SqlBuilder()))
                    {
                        break;
                    }
                }

                if (isBuilded)
                {
                    ISqlContainer sqlContainer = GetSqlContainer();

                    // Fragments are joined in list order and empty fragments are skipped, so the
                    // text follows the slot order kept by AddComponent.
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                    {
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            _sqlText.Add(node.Value.SqlText);
                        }

                        if (node.Value.Parameters != null)
                        {
                            _sqlParam.AddRange(node.Value.Parameters);
                        }
                    }

                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, _sqlText.ToString());
                        sqlContainer.RegisterParameter(this, _sqlParam.ToArray());
                    }
                }
                // On an unchanged statement the container is not notified again; it keeps what was
                // registered at the last rebuild.
                Changed = !isBuilded;
            }
            else
            {
                isBuilded = true;
            }

            return isBuilded;
        }

        /// <summary>
        /// Rebuilds only when Changed is set; otherwise the cached text and parameters are reused
        /// and true is returned. Every component builds first, and the text is joined only when all
        /// succeeded. Changed is reset only after a successful build, so a failed build is retried
        /// on the next call.
        /// </summary>
        protected override bool MapperSqlBuilder()
        {
            bool isBuilded = false;

            if (Changed)
            {
                _sqlText.Clear();
                _sqlParam.Clear();

                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                {
                    if (!(isBuilded = node.Key.SqlBuilder()))
                    {
                        break;
                    }
                }

                // Unlike ComponentSqlBuilder, the joined result stays here for Execute and is not
                // registered with any enclosing container; an empty list also leaves isBuilded
                // false.
                if (isBuilded)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
                    {
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            _sqlText.Add(node.Value.SqlText);
                        }

                        if (node.Value.Parameters != null)
                        {
                            _sqlParam.AddRange(node.Value.Parameters);
                        }
                    }
                }
                Changed = !isBuilded;
            }
            else
            {
                isBuilded = true;
            }

            return isBuilded;
        }

        /// <summary>
        /// Falls back to the head of the list when no INSERT component is present yet.
        /// </summary>
        private void AddAfterInsert(ISqlComponent component)
        {
            if (_insert == null)
            {
                AddFirst(component);
                return;
            }

            AddAfter(_insert, component);
        }

        /// <summary>
        /// Each AddAfter helper falls back to the previous slot when its own anchor is missing.
        /// Example: a table added before any INTO lands right after INSERT; an INTO added later
        /// also goes right after INSERT, so it ends up between INSERT and the table.
        /// </summary>
        private void AddAfterInto(ISqlComponent component)
        {
            if (_into == null)
            {
                AddAfterInsert(component);
                return;
            }

            AddAfter(_into, component);
        }

        /// <summary>
        /// Places a column collection after the table, or falls back along the INTO and INSERT
        /// chain.
        /// </summary>
        private void AddAfterTable(ISqlComponent component)
        {
            if (_table == null)
            {
                AddAfterInto(component);
                return;
            }

            AddAfter(_table, component);
        }

        /// <summary>
        /// Places a values component after the columns, or falls back along the table, INTO and
        /// INSERT chain.
        /// </summary>
        private void AddAfterColumns(ISqlComponent component)
        {
            if (_columns == null)
            {
                AddAfterTable(component);
                return;
            }

            AddAfter(_columns, component);
        }

        /// <summary>
        /// Finds each listed column's field by column name in the factory's field map. It reads the
        /// Column object held in that field on both the source and the table's own schema object,
        /// then copies the source value across. A name missing from the map makes the dictionary
        /// indexer throw KeyNotFoundException. Fields that hold no Column on either side are
        /// skipped.
        /// </summary>
        private void CopyValues(object dataSchema)
        {
            ValidateDataSchema(dataSchema);

            object target = _table.DataSchema;
            System.Collections.Generic.Dictionary<string, ColumnFieldInfo> fields = GetDataFactory().TableFactory.GetColumnFieldInfos(dataSchema);

            ColumnFieldInfo fieldInfo = null;
            Column sourceColumn = null;
            Column targetColumn = null;

            foreach (Column column in _columns)
            {
                fieldInfo = fields[column.Name];
                sourceColumn = fieldInfo.FieldInfo.GetValue(dataSchema) as Column;
                targetColumn = fieldInfo.FieldInfo.GetValue(target) as Column;

                if (sourceColumn != null && targetColumn != null)
                {
                    targetColumn.Value = sourceColumn.Value;
                }
            }
        }

        /// <summary>
        /// Requires the exact runtime type of the table's schema object; Type.Equals compares exact
        /// types, so a derived type is rejected too.
        /// </summary>
        private void ValidateDataSchema(object dataSchema)
        {
            if (dataSchema == null)
            {
                ExceptionHelper.ThrowArgumentNull("dataSchema");
            }

            if (!_table.DataSchema.GetType().Equals(dataSchema.GetType()))
            {
                ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
            }
        }

        /// <summary>
        /// Looks up the list node whose key is the given component.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> FindNode(ISqlComponent component)
        {
            return _components.FindKey(component);
        }

        /// <summary>
        /// Stores the component with an empty CommandData, gives it a site from CreateSqlSite and
        /// marks the statement for rebuilding; if the list returns no node, neither happens.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddFirst(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.AddFirst(component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }

            return node;
        }

        /// <summary>
        /// The anchor component must already be in the list, otherwise the not-found helper is
        /// called; the new node then gets a site and raises Changed like AddFirst.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddAfter(ISqlComponent previous, ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> previousNode = _components.FindKey(previous);
            if (previousNode == null)
            {
                ExceptionHelper.ThrowComponentNotFound(previous);
            }

            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.AddAfter(previousNode, component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }

            return node;
        }

        /// <summary>
        /// Mirror of AddAfter that inserts in front of the anchor component.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddBefore(ISqlComponent next, ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> nextNode = _components.FindKey(next);
            if (nextNode == null)
            {
                ExceptionHelper.ThrowComponentNotFound(next);
            }

            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.AddBefore(nextNode, component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }

            return node;
        }

        /// <summary>
        /// Appends at the tail, after every slot, with the same site and Changed handling as the
        /// other add helpers.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddLast(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.AddLast(component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }

            return node;
        }
    }
}
