/*
 * Builds and runs an Oracle UPDATE statement for a data entity object through a fluent interface.
 * Registered components are kept in a keyed linked list in the order their SQL is joined. Each
 * component gets a site when it is registered, and later writes its own SQL text and parameters
 * back through RegisterSql and RegisterParameter. MapperSqlBuilder and ComponentSqlBuilder ask
 * every component to build, then join the texts and parameters in list order, and Execute runs the
 * joined text on a new OracleConnection. A Changed flag, raised when the version changes or a
 * component is added or removed, decides whether a build does any work.
 */
namespace Telremex.Data.OracleClient
{
    using System;
    using Oracle.DataAccess.Client;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Telremex.Collections.Generic;
    using Telremex.Data.Common;
    using Telremex.Data.OracleClient.Common;
    using Telremex.Data.OracleClient.Tables;
    using Telremex.Data.OracleClient.Columns;
    using Telremex.Data.OracleClient.Conditions;
    using System.ComponentModel;

    /// <summary><see cref="OracleUpdate"/> 用于通过下列方式构建 Oracle 数据库的更新 SQL 语句：
    /// <br/>流式接口编程。
    /// </summary>
    public sealed class OracleUpdate : Update
    {
    	/// <summary>
    	/// Keys are the registered components in join order, and each value holds the text and
    	/// parameters that component registered. The positioning helpers give every node a new
    	/// CommandData, and the join loops rely on that when they read node.Value without a null
    	/// check.
    	/// </summary>
    	private KeyedLinkedList<ISqlComponent, CommandData> components;
    	/// <summary>
    	/// Each of these five slots holds at most one component: AddComponent rejects a second,
    	/// different instance of the same kind, and RemoveComponent refuses to remove any of them.
    	/// </summary>
    	private UpdateComponent updateComponent;
    	private OracleUpdateTable table;
    	private SetComponent set;
    	private OracleUpdateColumnCollection columns;
    	private OracleUpdateWhere where;
        /// <summary>
        /// The joined SQL text and parameters from the last build. They are cleared and refilled
        /// only when Changed is set, and Execute reads them.
        /// </summary>
        private SqlTextBuilder sql;
        private ParameterCollection parameters;
        /// <summary>
        /// Defaults to Oracle9, so constructing with Oracle9 leaves Changed untouched in
        /// SetProviderVersion.
        /// </summary>
        private OracleVersion version = OracleVersion.Oracle9;

    	/// <summary>获取用于配置更新表的对象。</summary>
    	[EditorBrowsable(EditorBrowsableState.Advanced)]
    	public OracleUpdateTable Table
        {
            get
            {
                // The cast cannot fail for a component placed by InstantiateComponents, because
                // only an OracleUpdateTable is ever stored in the table field.
                return this.GetTableComponent() as OracleUpdateTable;
            }
        }

        /// <summary>获取用于配置数据列的集合。</summary>
    	[EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleUpdateColumnCollection Columns
        {
            get
            {
                return this.GetColumns() as OracleUpdateColumnCollection;
            }
        }

        /// <summary>获取用于构建 Where 子句的对象。</summary>
        public OracleUpdateWhere Where
        {
            get
            {
                return this.GetWhere() as OracleUpdateWhere;
            }
        }

        /// <summary>用于创建 <see cref="OracleUpdate"/> 对象的新实例。</summary>
        /// <param name="dataSchema">数据实体实例对象。</param>
        public OracleUpdate(object dataSchema) : this(dataSchema, OracleVersion.Oracle9)
        {
        }

        /// <summary>用于创建 <see cref="OracleUpdate"/> 对象的新实例。</summary>
        /// <param name="dataSchema">数据实体实例对象。</param>
        /// <param name="version">Oracle 版本。</param>
        public OracleUpdate(object dataSchema, OracleVersion version)
        {
            // The order matters: Construct creates the list that AddComponent fills, and Init sets
            // this object's own site, which InstantiateComponents reads afterwards.
            this.Construct();
            this.SetProviderVersion(version);
            this.Init();
            this.InstantiateComponents(dataSchema);
        }

        /// <summary>用于创建 <see cref="OracleUpdate"/> 对象的新实例。</summary>
        /// <param name="dataSchema">数据实体实例对象。</param>
        /// <param name="version">Oracle 版本。</param>
        /// <param name="connectionString">数据库连接字符串。</param>
        public OracleUpdate(object dataSchema, OracleVersion version, string connectionString)
        {
            this.Construct();
            this.SetProviderVersion(version);
            // The connection string is set before the components are created, so it is already in
            // place when Execute checks it.
            this.SetConnectionString(connectionString);
            this.Init();
            this.InstantiateComponents(dataSchema);
        }

        /// <summary>所有数据列。</summary>
        public OracleUpdate AllColumns()
        {
            // Returns this so calls can be chained, for example AllColumns().Where.
            this.Columns.All();
            return this;
        }

        /// <summary>指定数据列。</summary>
        /// <param name="cols">数据列。</param>
        public OracleUpdate Column(params Column[] cols)
        {
            // Every given column goes into the column collection component, whose SQL is joined
            // after the set component.
            this.Columns.AddRange(cols);
            return this;
        }

        /// <summary>执行更新并返回所影响的行数。</summary>
        /// <returns>返回所影响的行数。</returns>
        public override int Execute()
        {
            // Checked before any build, so a missing connection string fails without touching the
            // components.
            if(String.IsNullOrEmpty(base.ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }

            int ret = -1;

            // When nothing has changed, this returns true at once and the text and parameters from
            // the previous build are reused unchanged.
            if(this.MapperSqlBuilder())
            {
                using(OracleConnection conn = new OracleConnection(base.ConnectionString))
                {
                    using(OracleCommand cmd = new OracleCommand(this.sql.ToString(), conn))
                    {
                        try
                        {
                            // The parameter objects stay in this.parameters for reuse on the next
                            // call. The finally block detaches them from the command before it is
                            // disposed.
                            foreach(IDataParameter parameter in this.parameters)
                            {
                                cmd.Parameters.Add(parameter);
                            }

                            // A freshly created connection starts out closed, so in practice this
                            // always opens it.
                            if(conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }

                            ret = cmd.ExecuteNonQuery();
                        }
                        catch(Exception exp)
                        {
                            // Any failure, including failure to open the connection, is wrapped
                            // with the original exception kept as the inner exception.
                            throw new InvalidOperationException(String.Concat("无法执行更新操作。\r\n异常信息：", exp.Message), exp);
                        }
                        finally
                        {
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                // A build failure surfaces here without an inner exception, because the builders
                // report only true or false.
                throw new InvalidOperationException("无法执行更新操作。");
            }

            return ret;
        }

        /// <summary>执行更新并返回所影响的行数。</summary>
        /// <param name="dataSchema">数据实体实例对象。</param>
        /// <returns>返回所影响的行数。</returns>
        internal int Execute(object dataSchema)
        {
            // Copies the column values of the given entity into the entity held by the table
            // component, then runs the same path as Execute().
            this.Data(dataSchema);
            return this.Execute();
        }

        #region ISqlContainer 成员

        /// <summary>获取更新相关组件的工厂对象。</summary>
        /// <returns>返回更新相关组件的工厂对象。</returns>
        protected override DataFactory GetDataFactory()
        {
            // Every instance shares the same Oracle factory for sites and table metadata.
            return OracleDataFactory.Instance;
        }

        /// <summary>已注册到更新中的组件。</summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Returns a copy of the keys in join order, so changing the returned collection does
            // not reorder or alter the list.
            ISqlComponent[] keys = new ISqlComponent[this.components.Count];
            this.components.Keys.CopyTo(keys, 0);
            return new SqlComponentCollection(keys);
        }

        /// <summary>获取数据库标识。</summary>
        /// <returns>返回数据库标识。</returns>
        protected override ProviderName GetProviderName()
        {
            return ProviderName.OracleClient;
        }

        /// <summary>获取数据库版本。</summary>
        /// <returns>返回数据库版本。</returns>
        protected override object GetProviderVersion()
        {
            return this.version;
        }
        #endregion

        #region ISqlComponent 成员

        /// <summary>获取数据列集合对象。</summary>
        /// <returns>返回数据列集合对象。</returns>
        protected override UpdateColumnCollection GetColumns()
        {
            return this.columns;
        }

        /// <summary>获取数据记录所在的数据库表对象。</summary>
        /// <returns>返回数据记录所在数据库表对象。</returns>
        protected override TableComponent GetTableComponent()
        {
            return this.table;
        }

        /// <summary>返回用于构建数据行过滤条件的 Where 子句对象。</summary>
        /// <returns>返回用于构建数据行过滤条件的 Where 子句对象。</returns>
        protected override Where GetWhere()
        {
            return this.where;
        }

        #endregion

        /// <summary>设置数据库版本。</summary>
        /// <param name="value">数据库版本。</param>
        protected override void SetProviderVersion(object value)
        {
            // A value that is not an OracleVersion makes the cast throw. Setting the version it
            // already has leaves Changed as it was.
            OracleVersion val = (OracleVersion)value;

            if(this.version != val)
            {
                this.version = val;
                this.Changed = true;
            }
        }

        /// <summary>添加组件。</summary>
        /// <param name="component">指定组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // For each of the five built-in kinds, the same instance is repositioned only when its
            // site is missing or belongs to another container. A different instance throws if that
            // slot is already filled; otherwise the slot is filled and the component is placed.
            // The slot field is assigned before the placement call, because the position helpers
            // look at the fields of the earlier kinds to find their anchor.
            if(component is UpdateComponent)
            {
                if(component == this.updateComponent)
                {
                    if(component.Site == null || component.Site.Container != this)
                    {
                        this.FirstPosition(component);
                    }
                }
                else
                {
                    if(this.updateComponent != null)
                    {
                        throw new ArgumentException("更新中已存在同类组件。", "component");
                    }

                    this.updateComponent = component as UpdateComponent;
                    this.FirstPosition(component);
                }
            }
            else if(component is OracleUpdateTable)
            {
                if(component == this.table)
                {
                    if(component.Site == null || component.Site.Container != this)
                    {
                        this.TablePosition(component);
                    }
                }
                else
                {
                    if(this.table != null)
                    {
                        throw new ArgumentException("更新中已存在同类组件。", "component");
                    }

                    this.table = component as OracleUpdateTable;
                    this.TablePosition(component);
                }
            }
            else if(component is SetComponent)
            {
                if(component == this.set)
                {
                    if(component.Site == null || component.Site.Container != this)
                    {
                        this.SetPosition(component);
                    }
                }
                else
                {
                    if(this.set != null)
                    {
                        throw new ArgumentException("更新中已存在同类组件。", "component");
                    }

                    this.set = component as SetComponent;
                    this.SetPosition(component);
                }
            }
            else if(component is OracleUpdateColumnCollection)
            {
                if(component == this.columns)
                {
                    if(component.Site == null || component.Site.Container != this)
                    {
                        this.ColumnsPosition(component);
                    }
                }
                else
                {
                    if(this.columns != null)
                    {
                        throw new ArgumentException("更新中已存在同类组件。", "component");
                    }

                    this.columns = component as OracleUpdateColumnCollection;
                    this.ColumnsPosition(component);
                }
            }
            else if(component is OracleUpdateWhere)
            {
                if(component == this.where)
                {
                    if(component.Site == null || component.Site.Container != this)
                    {
                        this.WherePosition(component);
                    }
                }
                else
                {
                    if(this.where != null)
                    {
                        throw new ArgumentException("更新中已存在同类组件。", "component");
                    }

                    this.where = component as OracleUpdateWhere;
                    this.WherePosition(component);
                }
            }
            else
            {
                // Any other kind of component is appended after the built-in ones, so its SQL
                // comes last in the joined text.
                this.LastPosition(component);
            }
        }

        /// <summary>组件是否已注册。</summary>
        /// <param name="component">组件对象。</param>
        /// <returns>已注册返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.components.ContainsKey(component);
        }

        /// <summary>移除已注册到更新器的组件。</summary>
        /// <param name="component">指定组件对象。</param>
        /// <returns>成功返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool has = false;

            // A null component is not rejected here; it goes straight to Remove on the list.
            if(component != null && (component == this.updateComponent || component == this.table || component == this.set || component == this.columns || component == this.where))
            {
                throw new ArgumentException("无法移除更新的固有组件。", "component");
            }
            else
            {
                has = this.components.Remove(component);
            }

            if(has)
            {
                // Detaching the site stops the removed component from addressing this container,
                // and Changed makes the next build rejoin the text without it.
                if(component.Site != null)
                {
                    component.Site = null;
                }

                this.Changed = true;
            }

            return has;
        }

        /// <summary>注册 SQL 语句，由组件构建的进行 SQL 语句构建时自动调用。</summary>
        /// <param name="component">组件对象。</param>
        /// <param name="sql">SQL 语句。</param>
        /// <returns>成功返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool b = false;
            // Returns false when the component is not registered, so text from a component of
            // another container is ignored. The stored text replaces any earlier text for that
            // component.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);

            if(node != null)
            {
                if(node.Value == null)
                {
                    node.Value = new CommandData();
                }

                node.Value.SqlText = sql;
                b = true;
            }

            return b;
        }

        /// <summary>注册 SQL 语句参数，由组件构建的进行 SQL 语句构建时自动调用。</summary>
        /// <param name="component">组件对象。</param>
        /// <param name="parameters">SQL 语句参数。</param>
        /// <returns>成功返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool b = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);

            if(node != null)
            {
                if(node.Value == null)
                {
                    node.Value = new CommandData();
                }

                // The previous parameters are replaced, not added to, so repeated builds do not
                // duplicate them.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                b = true;
            }

            return b;
        }

        /// <summary>构建各个组件的 SQL 语句，并注册到所属容器。</summary>
        /// <returns>成功返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool b = false;

            // When nothing has changed, the method returns true without rebuilding or forwarding
            // anything to an outer container.
            if(base.Changed)
            {
                this.sql.Clear();
                this.parameters.Clear();

                // Building stops at the first component that fails. b then stays false, no join
                // happens, the cleared text stays empty, and Changed stays set. An empty list also
                // leaves b false, but the constructors always register five components.
                foreach(KeyedLinkedListNode<ISqlComponent, CommandData> node in components)
                {
                    if(!(b = node.Key.SqlBuilder()))
                    {
                        break;
                    }
                }

                if(b)
                {
                    // When this update sits inside another container, the joined text and
                    // parameters are pushed up to it after the join.
                    ISqlContainer container = this.GetSqlContainer();

                    foreach(KeyedLinkedListNode<ISqlComponent, CommandData> node in components)
                    {
                        // Components that registered no text add nothing, so the text follows list
                        // order: update, table, set, columns, where, then any extra components.
                        if(!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.sql.Add(node.Value.SqlText);
                        }

                        if(node.Value.Parameters != null)
                        {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }

                    if(container != null)
                    {
                        container.RegisterSql(this, sql.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }

                // Changed is cleared only after a successful build, so a retry after a failure
                // builds again.
                if(b)
                {
                    base.Changed = false;
                }
            }
            else
            {
                b = true;
            }

            return b;
        }

        /// <summary>构建由当前容器组件生成的 SQL 语句（不包括嵌套容器生成），由 Execute 方法调用。</summary>
        /// <returns>成功返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        protected override bool MapperSqlBuilder()
        {
            // This works like ComponentSqlBuilder but does not forward the result to an outer
            // container; Execute uses it to get the text it runs.
            bool b = false;

            if(base.Changed)
            {
                this.sql.Clear();
                this.parameters.Clear();

                foreach(KeyedLinkedListNode<ISqlComponent, CommandData> node in components)
                {
                    if(!(b = node.Key.SqlBuilder()))
                    {
                        break;
                    }
                }

                if(b)
                {
                    foreach(KeyedLinkedListNode<ISqlComponent, CommandData> node in components)
                    {
                        if(!String.IsNullOrEmpty(node.Value.SqlText))
                        {
                            this.sql.Add(node.Value.SqlText);
                        }

                        if(node.Value.Parameters != null)
                        {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }
                }

                if(b)
                {
                    base.Changed = false;
                }
            }
            else
            {
                b = true;
            }

            return b;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> Find(ISqlComponent component)
        {
            // Returns null when the component is not registered.
            return this.components.FindKey(component);
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> FirstPosition(ISqlComponent component)
        {
            // The site is created and Changed is raised only when the list actually returns a new
            // node.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddFirst(component, new CommandData());

            if(node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }

            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AfterPosition(ISqlComponent key, ISqlComponent locationComponent)
        {
            // The anchor must already be registered, otherwise an ArgumentException is thrown
            // before anything is inserted.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(locationComponent);

            if(node == null)
            {
                throw new ArgumentException("指定的组件未注册到更新中。", "locationComponent");
            }

            node = this.components.AddAfter(node, key, new CommandData());

            if(node != null)
            {
                key.Site = this.CreateSqlSite(key);
                this.Changed = true;
            }

            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> BeforePosition(ISqlComponent key, ISqlComponent locationComponent)
        {
            // This mirrors AfterPosition but inserts ahead of the anchor.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(locationComponent);

            if(node == null)
            {
                throw new ArgumentException("指定的组件未注册到更新中。", "locationComponent");
            }

            node = this.components.AddBefore(node, key, new CommandData());

            if(node != null)
            {
                key.Site = this.CreateSqlSite(key);
                this.Changed = true;
            }

            return node;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> LastPosition(ISqlComponent component)
        {
            // Appends to the end of the list with a new CommandData; the site and Changed are
            // handled as in FirstPosition.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddLast(component, new CommandData());

            if(node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }

            return node;
        }

        /// <summary>
        /// When its anchor is missing, each position helper falls back to the previous kind. For
        /// example, with the table slot still empty, SetPosition goes through TablePosition and
        /// lands after the update component, or at the front if that is missing too.
        /// </summary>
        private void TablePosition(ISqlComponent component)
        {
            if(this.updateComponent == null)
            {
                this.FirstPosition(component);
                return;
            }

            // InstantiateComponents adds the kinds in order, so each lands after the one before
            // it, giving update, table, set, columns, where.
            this.AfterPosition(component, this.updateComponent);
        }

        private void SetPosition(ISqlComponent component)
        {
            // When AddComponent places the set component, the table field is already filled by
            // then, so the set component is placed after the table.
            if(this.table == null)
            {
                this.TablePosition(component);
                return;
            }

            this.AfterPosition(component, this.table);
        }

        private void ColumnsPosition(ISqlComponent component)
        {
            if(this.set == null)
            {
                this.SetPosition(component);
                return;
            }

            this.AfterPosition(component, this.set);
        }

        private void WherePosition(ISqlComponent component)
        {
            // The where component is anchored after the column collection, so its text follows the
            // column list in the joined SQL.
            if(this.columns == null)
            {
                this.ColumnsPosition(component);
                return;
            }

            this.AfterPosition(component, this.columns);
        }

        private void Construct()
        {
            // This must run before any component is registered, because AddComponent and the
            // builders use these three objects directly.
            this.sql = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
            this.components = new KeyedLinkedList<ISqlComponent, CommandData>();
        }

        private void Init()
        {
            // This object's own site is created from itself and its outer container.
            // InstantiateComponents reads the site's mapper later.
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, this.GetSqlContainer(), this));
        }

        private void InstantiateComponents(object dataSchema)
        {
            new UpdateComponent(this);
            new OracleUpdateTable(dataSchema, this);
            new SetComponent(this);
            new OracleUpdateColumnCollection(this.table, this);
            new OracleUpdateWhere(this.table, this);

            // Without a site there is no mapper, and the related-tables status update is skipped.
            if(this.GetSqlSite() != null)
            {
                ISqlMapper mapper = this.GetSqlSite().Mapper;
                this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus(dataSchema, mapper.ProviderName, mapper.ConnectionString);
            }
        }

        private void Data(object dataSchema)
        {
            if(dataSchema == null)
            {
                throw new ArgumentNullException("data");
            }

            // The runtime types must match exactly, so an instance of a derived or different
            // entity type is rejected even if it has the same columns.
            if(!this.table.DataSchema.GetType().Equals(dataSchema.GetType()))
            {
                throw new ArgumentException("数据实体实例对象类型与数据库表映射冲突，请重新创建 OracleUpdate 对象。", "data");
            }

            Dictionary<string, ColumnFieldInfo> fieldDictionary = this.GetDataFactory().TableFactory.GetColumnFieldInfos(dataSchema);
            ColumnFieldInfo fieldInfo = null;
            Column col1 = null, col2 = null;

            // Only the selected columns are copied. For each one, the field is looked up by column
            // name, the Column is read from both entities, and the value is copied only when both
            // hold a Column. Unselected columns keep their earlier values.
            foreach(Column column in this.Columns)
            {
                fieldInfo = fieldDictionary[column.Name];
                col1 = fieldInfo.FieldInfo.GetValue(dataSchema) as Column;
                col2 = fieldInfo.FieldInfo.GetValue(this.table.DataSchema) as Column;

                if(col1 != null && col2 != null)
                {
                    col2.Value = col1.Value;
                }
            }
        }
    }
}
