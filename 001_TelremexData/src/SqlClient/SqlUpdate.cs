/*
 * Builds and runs one SQL Server UPDATE command out of separate SQL components kept in an ordered,
 * keyed linked list. The constructors create the default parts: UpdateComponent, SqlUpdateTable,
 * SetComponent, the column collection and the where clause. AddComponent keeps these parts in a
 * fixed order, with an optional SqlTop placed after the first part and any other component added
 * at the end. To build the command, SqlBuilder is called on every component, and then the text and
 * parameters stored in each node through RegisterSql and RegisterParameter are joined in list
 * order. A Changed flag decides whether the cached text is rebuilt, and Execute runs the result on
 * a new connection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Conditions;
using Telremex.Data.SqlClient.Options;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// 类示数据库的修改数据操作。
    /// </summary>
    public sealed class SqlUpdate : Update
    {
        #region 字段
        /// <summary>
        /// Maps each component to the text and parameters it registered. The order of the list is
        /// the order in which those pieces are joined into the final command.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> components;
        /// <summary>
        /// References to the default parts. They are used as anchors when inserting into the list,
        /// to reject a second instance of the same type, and to refuse removal of a default part.
        /// </summary>
        private UpdateComponent updateComponent;
        private SqlTop top;
        private SqlUpdateTable table;
        private SetComponent set;
        private SqlUpdateColumnCollection columns;
        private SqlUpdateWhere where;
        private ParameterCollection parameters;
        /// <summary>
        /// Holds the joined text and parameters from the last successful build. They are reused
        /// until Changed is set again.
        /// </summary>
        private SqlTextBuilder sql;
        /// <summary>
        /// Starts at Sql2005, the same default the one-argument constructor passes, so that call
        /// does not set Changed.
        /// </summary>
        private SqlServerVersion providerVersion = SqlServerVersion.Sql2005;
        #endregion

        #region 构造函数
        /// <summary>
        /// 初始化 SqlUpdate 类的实例。
        /// </summary>
        /// <param name="dataSchema">用于获取数据库结构信息的数据库连接对象。</param>
        public SqlUpdate(object dataSchema) : this(dataSchema, SqlServerVersion.Sql2005) { }
        /// <summary>
        /// 初始化 SqlUpdate 类的实例。
        /// </summary>
        /// <param name="dataSchema">用于获取数据库结构信息的数据库连接对象。</param>
        /// <param name="version">SQL Server 数据库的版本。</param>
        public SqlUpdate(object dataSchema, SqlServerVersion version)
        {
            // The list, text builder and parameter collection must exist first, because
            // SetProviderVersion sets Changed and component registration inserts into the list.
            InitializeComponent();
            SetProviderVersion(version);
            // The site must be set before the default components are created, because
            // CreateDefaultComponents uses GetSqlSite to configure the table factory.
            InitializeSite();
            CreateDefaultComponents(dataSchema);
        }
        /// <summary>
        /// 初始化 SqlUpdate 类的实例。
        /// </summary>
        /// <param name="dataSchema">用于获取数据库结构信息的数据库连接对象。</param>
        /// <param name="version">SQL Server 数据库的版本。</param>
        /// <param name="connectionString">用于连接数据库的字符串。</param>
        public SqlUpdate(object dataSchema, SqlServerVersion version, string connectionString)
        {
            InitializeComponent();
            SetProviderVersion(version);
            // Same sequence as the two-argument constructor, except that the connection string is
            // stored before the site and the default components are set up.
            SetConnectionString(connectionString);
            InitializeSite();
            CreateDefaultComponents(dataSchema);
        }
        #endregion

        #region 属性（公开）
        /// <summary>
        /// 获取或设置 SQL 语句涉及的主表信息。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateTable Table { get { return this.GetTableComponent() as SqlUpdateTable; } }
        /// <summary>
        /// 获取要修改的列的集合。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateColumnCollection Columns { get { return this.GetColumns() as SqlUpdateColumnCollection; } }
        /// <summary>
        /// 获取或设置 SQL Where 筛选语句。
        /// </summary>
        public SqlUpdateWhere Where { get { return this.GetWhere() as SqlUpdateWhere; } }
        #endregion

        #region 函数（公开）
        /// <summary>
        /// 设置要修改的列。
        /// </summary>
        /// <returns>当前 SQL 修改语句的 SqlUpdate 对象。</returns>
        public SqlUpdate AllColumns()
        {
            // Returns this, so calls such as AllColumns().Top(10) can be chained.
            this.Columns.All();
            return this;
        }
        /// <summary>
        /// 设置要修改的列。
        /// </summary>
        /// <param name="cols">要修改的列集合。</param>
        /// <returns>当前 SQL 修改语句的 SqlUpdate 对象。</returns>
        public SqlUpdate Column(params Column[] cols)
        {
            this.Columns.AddRange(cols);
            return this;
        }
        /// <summary>
        /// 筛选出前 n个匹配条件的行。
        /// </summary>
        /// <param name="value">要返回的行数。</param>
        /// <returns>当前 SQL 修改语句的 SqlUpdate 对象。</returns>
        public SqlUpdate Top(uint value) { return this.Top(value, false); }
        /// <summary>
        /// 筛选出前 n% 匹配条件的行。
        /// </summary>
        /// <param name="value">要返回的行占匹配所有行的百分比。</param>
        /// <param name="percent">true：返回的行数为匹配行的 n%；false：指示要返回的行数为 n。</param>
        /// <returns>当前 SQL 修改语句的 SqlUpdate 对象。</returns>
        public SqlUpdate Top(uint value, bool percent)
        {
            // The new object is not stored here. this.top is set only when AddComponent receives
            // it, and a second SqlTop there replaces the first one instead of throwing.
            new SqlTop(value, percent, false, this);
            return this;
        }
        #endregion

        #region 函数（重写）
        /// <summary>
        /// 执行数据库修改操作，并返回受影响数据的行数。
        /// </summary>
        /// <returns>受影响数据的行数。</returns>
        public override int Execute()
        {
            // An empty string fails here the same way as null, before any SQL is built.
            if (String.IsNullOrEmpty(this.ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }
            int returnValue = -1;
            // With no columns chosen, every column is selected, so the SET part is never built
            // from an empty list.
            if (((IColumnCollection)this.Columns).Count < 1)
            {
                this.Columns.All();
            }
            // Rebuilds only when Changed is set; otherwise the cached sql and parameters from the
            // last build are sent again.
            if (this.MapperSqlBuilder())
            {
                using (SqlConnection cnn = new SqlConnection(this.ConnectionString))
                {
                    using (SqlCommand com = new SqlCommand(this.sql.ToString(), cnn))
                    {
                        try
                        {
                            // The same parameter objects are reused on every call, so the finally
                            // block detaches them from this command. A SqlParameter cannot be
                            // added to a second SqlParameterCollection while it still belongs to
                            // another one.
                            foreach (IDataParameter param in this.parameters)
                            {
                                com.Parameters.Add(param);
                            }
                            if (cnn.State == ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            // This is the only place returnValue is assigned; every other path
                            // throws, so the -1 is never returned.
                            returnValue = com.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            throw new ApplicationException(ex.Message, ex.InnerException);
                        }
                        finally
                        {
                            com.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                throw new ApplicationException("Invalid Sql.");
            }
            return returnValue;
        }
        /// <summary>
        /// Copies the selected columns from data into the table's schema object and then runs the
        /// normal Execute. The column fallback is applied first, so CopyValues loops over the same
        /// column set that Execute will send.
        /// </summary>
        internal int Execute(object data)
        {
            if (((IColumnCollection)this.Columns).Count < 1)
            {
                this.Columns.All();
            }
            this.CopyValues(data);
            return this.Execute();
        }
        #endregion

        #region 帮助函数
        protected override DataFactory GetDataFactory() { return SqlDataFactory.Instance; }
        /// <summary>
        /// Copies the keys in list order into a new array, so the returned collection is a snapshot
        /// that later adds and removes do not change.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            ISqlComponent[] components = new ISqlComponent[this.components.Count];
            this.components.Keys.CopyTo(components, 0);
            return new SqlComponentCollection(components);
        }
        protected override ProviderName GetProviderName() { return Data.ProviderName.SqlClient; }
        protected override object GetProviderVersion() { return this.providerVersion; }
        protected override UpdateColumnCollection GetColumns() { return this.columns; }
        protected override TableComponent GetTableComponent() { return this.table; }
        protected override Where GetWhere() { return this.where; }
        /// <summary>
        /// The value is unboxed directly, so an object that is not a SqlServerVersion throws
        /// InvalidCastException. Changed is set only when the version actually differs.
        /// </summary>
        protected override void SetProviderVersion(object value)
        {
            SqlServerVersion version = (SqlServerVersion)value;
            if (this.providerVersion != version)
            {
                this.providerVersion = version;
                this.Changed = true;
            }
        }
        /// <summary>
        /// Each known default type has a fixed slot: UpdateComponent first, then SqlTop,
        /// SqlUpdateTable, SetComponent, SqlUpdateColumnCollection and SqlUpdateWhere. Any other
        /// component goes to the end. When the same instance is passed again, it is reinserted only
        /// if its Site does not point at this container; otherwise the call does nothing.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is UpdateComponent)
            {
                // Re-adding the current instance goes to the front again instead of being treated
                // as a duplicate.
                if (component == this.updateComponent)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        this.AddFirstComponent(component);
                    }
                    return;
                }
                else if (this.updateComponent != null)
                {
                    throw new ArgumentException("Only one instance of type UpdateComponent is allowed.", "component");
                }
                this.updateComponent = component as UpdateComponent;
                this.AddFirstComponent(component);
            }
            else if (component is SqlTop)
            {
                if (component == this.top)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        this.InsertTop(component);
                    }
                    return;
                }
                else if (this.top != null)
                {
                    this.RemoveComponent(this.top);
                }
                this.top = component as SqlTop;
                this.InsertTop(component);
            }
            else if (component is SqlUpdateTable)
            {
                if (component == this.table)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        this.InsertTable(component);
                    }
                    return;
                }
                else if (this.table != null)
                {
                    throw new ArgumentException("Only one instance of type SqlUpdateTable is allowed.", "component");
                }
                this.table = component as SqlUpdateTable;
                this.InsertTable(component);
            }
            else if (component is SetComponent)
            {
                if (component == this.set)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        this.InsertSet(component);
                    }
                    return;
                }
                else if (this.set != null)
                {
                    throw new ArgumentException("Only one instance of type SetComponent is allowed.", "component");
                }
                this.set = component as SetComponent;
                this.InsertSet(component);
            }
            else if (component is SqlUpdateColumnCollection)
            {
                if (component == this.columns)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        this.InsertColumns(component);
                    }
                    return;
                }
                else if (this.columns != null)
                {
                    throw new ArgumentException("Only one instance of type SqlUpdateColumnCollection is allowed.", "component");
                }
                this.columns = component as SqlUpdateColumnCollection;
                this.InsertColumns(component);
            }
            else if (component is SqlUpdateWhere)
            {
                if (component == this.where)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        this.InsertWhere(component);
                    }
                    return;
                }
                else if (this.where != null)
                {
                    throw new ArgumentException("Only one instance of type SqlUpdateWhere is allowed.", "component");
                }
                this.where = component as SqlUpdateWhere;
                this.InsertWhere(component);
            }
            else
            {
                // Components of any other type are appended after the where part, so their text
                // follows it in the built command.
                this.AddLastComponent(component);
            }
        }
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.components.ContainsKey(component);
        }
        /// <summary>
        /// Default parts cannot be removed; only SqlTop and appended components can. A successful
        /// removal detaches the component's site and marks the command for a rebuild.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            if (component != null)
            {
                if (component == this.updateComponent ||
                    component == this.table ||
                    component == this.set ||
                    component == this.columns ||
                    component == this.where)
                {
                    // This check runs before Remove, so the list and the fields never disagree
                    // about a default part.
                    throw new ArgumentException("Can NOT remove default component.", "component");
                }
            }
            result = this.components.Remove(component);
            if (result)
            {
                if (component is SqlTop)
                {
                    // Clearing the field lets InsertTable and the later Insert methods fall back
                    // to anchoring after updateComponent.
                    this.top = null;
                }
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return result;
        }
        /// <summary>
        /// Stores a component's text in its own node and returns false if the component is not in
        /// this list. A node whose value is null gets a new CommandData first.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);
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
        /// Replaces, rather than appends to, the parameters a component registered earlier, so
        /// rebuilding does not duplicate them.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Builds in two passes. Every component runs SqlBuilder, stopping at the first failure,
        /// and only then are the registered pieces joined. Unlike MapperSqlBuilder, it also passes
        /// the joined text and parameters on to an enclosing container, if there is one. Because
        /// result starts false, an empty list counts as a failed build.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                this.sql.Clear();
                this.parameters.Clear();
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                {
                    result = node.Key.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                // 将注册的 SQL 语句和参数添加到当前 Sql 对象字段中
                if (result)
                {
                    // The container is read once the build has succeeded, and it receives the
                    // whole joined statement as a single piece of text.
                    ISqlContainer container = this.GetSqlContainer();
                    // 构建 SQL 语句
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                    {
                        // Components that registered no text add nothing, so optional parts leave
                        // no gap in the statement.
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.sql.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }
                    if (container != null)
                    {
                        container.RegisterSql(this, this.sql.ToString());
                        container.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Cleared only when the build succeeded, so a failed build is retried on the next
                // call; Execute then throws "Invalid Sql." each time.
                this.Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Same two-pass build as ComponentSqlBuilder, but the result is kept only in this object's
        /// sql and parameters for Execute, and no container is notified.
        /// </summary>
        protected override bool MapperSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                this.sql.Clear();
                this.parameters.Clear();
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                {
                    result = node.Key.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                // 将注册的 SQL 语句和参数添加到当前 Sql 对象字段中
                if (result)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components)
                    {
                        if (!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.sql.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }
                }
                // A failed build leaves Changed set, so the next call rebuilds from scratch
                // instead of returning true with stale text.
                this.Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Each Insert method places its part after the previous default part. If that part is
        /// missing, it falls back to the previous part's own rule. Example: with no top and a
        /// present updateComponent, InsertTable calls InsertTop, and the table goes right after
        /// updateComponent.
        /// </summary>
        private void InsertTop(ISqlComponent component)
        {
            if (this.updateComponent == null)
            {
                this.AddFirstComponent(component);
                return;
            }
            this.AddComponentAfter(this.updateComponent, component);
        }
        /// <summary>
        /// The fallbacks run in a chain back to the front of the list, so the order
        /// UpdateComponent, SqlTop, SqlUpdateTable, SetComponent, SqlUpdateColumnCollection,
        /// SqlUpdateWhere holds whichever of them are present.
        /// </summary>
        private void InsertTable(ISqlComponent component)
        {
            if (this.top == null)
            {
                this.InsertTop(component);
                return;
            }
            this.AddComponentAfter(this.top, component);
        }
        private void InsertSet(ISqlComponent component)
        {
            if (this.table == null)
            {
                this.InsertTable(component);
                return;
            }
            this.AddComponentAfter(this.table, component);
        }
        private void InsertColumns(ISqlComponent component)
        {
            if (this.set == null)
            {
                this.InsertSet(component);
                return;
            }
            this.AddComponentAfter(this.set, component);
        }
        private void InsertWhere(ISqlComponent component)
        {
            if (this.columns == null)
            {
                this.InsertColumns(component);
                return;
            }
            this.AddComponentAfter(this.columns, component);
        }
        /// <summary>
        /// Every new node starts with an empty CommandData, so the build loops can read
        /// node.Value.SqlText without a null check. The component gets its site only if the list
        /// accepted it.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddFirstComponent(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddFirst(component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddComponentAfter(ISqlComponent previous, ISqlComponent component)
        {
            // The anchor must already be in the list; otherwise this throws before anything is
            // inserted.
            KeyedLinkedListNode<ISqlComponent, CommandData> previousNode = this.components.FindKey(previous);
            if (previousNode == null)
            {
                throw new ArgumentException("The component is not contained in this container.", "previous");
            }
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddAfter(previousNode, component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddLastComponent(ISqlComponent component)
        {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddLast(component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }
        /// <summary>
        /// Assigns values from data to the matching Column fields of the table's schema object,
        /// using reflection keyed by column name. The field infos are taken from data but also read
        /// from dataSchema, which works only because CheckData requires both to be the same type.
        /// </summary>
        private void CopyValues(object data)
        {
            this.CheckData(data);
            object dataSchema = this.table.DataSchema;
            Dictionary<string, ColumnFieldInfo> fieldInfos = this.GetDataFactory().TableFactory.GetColumnFieldInfos(data);
            ColumnFieldInfo cfi = null;
            Column source = null;
            Column target = null;
            foreach (Column column in this.columns)
            {
                // Looks up a selected column's field by its Name. Example: for a column named
                // "Price", the "Price" entry's field is read from both objects, and the schema
                // column's Value is set to the data column's Value.
                cfi = fieldInfos[column.Name];
                source = cfi.FieldInfo.GetValue(data) as Column;
                target = cfi.FieldInfo.GetValue(dataSchema) as Column;
                // A field that does not hold a Column in either object is skipped, leaving the
                // schema value unchanged.
                if (source != null && target != null)
                {
                    target.Value = source.Value;
                }
            }
        }
        private void CheckData(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The types must match exactly; a subclass instance of the schema's type is rejected.
            if (!this.table.DataSchema.GetType().Equals(data.GetType()))
            {
                throw new ArgumentException("The type of the data does not match the data schema.", "data");
            }
        }
        #endregion

        #region 初始化函数
        // 初始化函数
        private void InitializeSite()
        {
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
        }
        private void InitializeComponent()
        {
            this.components = new KeyedLinkedList<ISqlComponent, CommandData>();
            this.sql = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }
        /// <summary>
        /// The parts are created in slot order. Each later constructor call reads this.table, which
        /// is set only once AddComponent has received the SqlUpdateTable.
        /// </summary>
        private void CreateDefaultComponents(object dataSchema)
        {
            new UpdateComponent(this);
            new SqlUpdateTable(dataSchema, this);
            new SetComponent(this);
            new SqlUpdateColumnCollection(this.table, this);
            new SqlUpdateWhere(this.table, this);
            // With a site present, the schema object is given the mapper's provider name and
            // connection string through the table factory.
            if (this.GetSqlSite() != null)
            {
                ISqlMapper mapper = this.GetSqlSite().Mapper;
                this.GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
                this.GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
            }
        }
        #endregion
    }
}
