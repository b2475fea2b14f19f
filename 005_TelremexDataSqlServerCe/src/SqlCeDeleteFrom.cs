/*
 * Builds and runs a SQL Server Compact DELETE statement from an ordered chain of SQL components
 * kept in a keyed linked list whose order is the statement order. The constructors create the
 * list, set the provider version, attach a site, then create the delete, from, table and where
 * components, which AddComponent places in fixed slots: delete first, then from, table and where,
 * with any other component appended last. Components store their SQL fragment and parameters on
 * their own node through RegisterSql and RegisterParameter. The builder methods run every
 * component's SqlBuilder in list order and join the results into mSqlText and mParameters. A
 * Changed flag makes a build reuse the previous result until a component, the version or the list
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Conditions;
using Telremex.Data.SqlServerCe.Tables;
using DeleteComponent = Telremex.Data.Common.DeleteComponent;
using FromComponent = Telremex.Data.Common.FromComponent;
using TableComponent = Telremex.Data.Common.TableComponent;
using Where = Telremex.Data.Common.Where;

namespace Telremex.Data.SqlServerCe
{
    /// <summary>
    /// 删除语句项集。
    /// </summary>
    public sealed class SqlCeDeleteFrom : DeleteFrom
    {

        #region 公共属性

        /// <summary>
        /// 获取SQL Server Compact语法子句数据表子句。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlCeDeleteTable Table
        {
            get
            {
                // GetTableComponent returns the table field, which is already typed
                // SqlCeDeleteTable, so this cast yields null only while no table component has
                // been placed.
                return GetTableComponent() as SqlCeDeleteTable;
            }
        }

        /// <summary>
        /// 获取SQL Server Compact语法子句后验条件子句。
        /// </summary>
        public SqlCeDeleteWhere Where
        {
            get
            {
                // Same pattern as Table: null only while no where component has been placed.
                return GetWhere() as SqlCeDeleteWhere;
            }
        }

        #endregion

        #region 构造方法

        /// <summary>
        /// 初始化SqlCeDeleteFrom类的一个新实例，并关联到指定的数据库模式集合。
        /// </summary>
        /// <param name="dataSchema">要关联的数据库模式集合。</param>
        public SqlCeDeleteFrom(object dataSchema)
            : this(dataSchema, SqlServerCeVersion.SSCE3_5) { }

        /// <summary>
        /// 初始化SqlCeDeleteFrom类的一个新实例，并将其关联到指定的数据库模式集合，
        /// 根据行为规范对SQL Server Compact语法生成相应的SQL命令语句。
        /// </summary>
        /// <param name="dataSchema">要关联的数据库模式集合。</param>
        /// <param name="version">要遵循的SQL语句行为规范。</param>
        public SqlCeDeleteFrom(object dataSchema, SqlServerCeVersion version)
        {
            // Order matters: the list, text builder and parameter collection must exist before any
            // component is placed. The site must be set before InitializeSqlComponent, which
            // checks GetSqlSite to configure the table factory.
            InitializeAttribute();
            SetProviderVersion(version);
            InitializeComponent();
            InitializeSqlComponent(dataSchema);
        }

        /// <summary>
        /// 初始化SqlCeDeleteFrom类的一个新实例，并将其关联到指定的数据库模式集合。
        /// </summary>
        /// <param name="dataSchema">要关联的数据库模式集合。</param>
        /// <param name="version">要遵循的SQL语句行为规范。</param>
        /// <param name="connectionString">数据存储连接信息。</param>
        public SqlCeDeleteFrom(object dataSchema, SqlServerCeVersion version, string connectionString)
        {
            InitializeAttribute();
            SetProviderVersion(version);
            // Same sequence as the two-argument constructor, with the connection string stored
            // before the site and components are created.
            SetConnectionString(connectionString);
            InitializeComponent();
            InitializeSqlComponent(dataSchema);
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 在数据存储上执行SQL命令语句，并返回所影响的行数。
        /// </summary>
        /// <returns>删除操作所影响的行数，小于0时表示执行失败。</returns>
        /// <exception cref="ArgumentNullException">ConnectionString属性为未设置。</exception>
        public override int Execute()
        {
            // An empty string is rejected just like null, before any SQL is built.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
            }
            // Stays -1 unless ExecuteNonQuery runs and assigns the affected row count.
            int rows = -1;
            // Rebuilds mSqlText and mParameters only when Changed is set; otherwise the text and
            // parameters from the last successful build are reused.
            if (MapperSqlBuilder())
            {
                using (SqlCeConnection con = new SqlCeConnection(ConnectionString))
                {
                    using (SqlCeCommand cmd = new SqlCeCommand(mSqlText.ToString(), con))
                    {
                        try
                        {
                            // The same parameter objects kept in mParameters are attached to each
                            // new command.
                            foreach (IDataParameter param in mParameters)
                            {
                                cmd.Parameters.Add(param);
                            }
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            rows = cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // Any failure while adding parameters, opening or executing is passed
                            // to ThrowExecuteFailed with the original exception.
                            ExceptionHelper.ThrowExecuteFailed(ex);
                        }
                        finally
                        {
                            // Runs on success and on failure, detaching the shared parameter
                            // objects from this command so that a later Execute call can add them
                            // to its own command.
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }
            return rows;
        }

        #endregion

        #region 受保护的方法

        /// <summary>
        /// 返回用于SQL Server Compact的数据工厂。
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            // InitializeComponent uses this factory to create the site, and InitializeSqlComponent
            // uses its TableFactory.
            return SqlCeDataFactory.Instance;
        }

        /// <summary>
        /// 返回一个有效的SqlComponentCollection对象，在该对象中包含对该容器所承载的组件的引用。
        /// </summary>
        /// <returns>一个SqlComponentCollection集合对象。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Keys are copied in list order, so the collection lists the components in statement
            // order.
            ISqlComponent[] components = new ISqlComponent[mComponents.Count];
            mComponents.Keys.CopyTo(components, 0);
            return new SqlComponentCollection(components);
        }

        protected override ProviderName GetProviderName()
        {
            return ProviderName.SqlServerCe;
        }

        protected override object GetProviderVersion()
        {
            return providerVersion;
        }

        protected override TableComponent GetTableComponent()
        {
            return table;
        }
 
        protected override Where GetWhere()
        {
            return where;
        }

        protected override void SetProviderVersion(object value)
        {
            // A value that is not a boxed SqlServerCeVersion makes this unboxing cast throw.
            SqlServerCeVersion version = (SqlServerCeVersion)value;
            // Changed is set only on a real change, so setting the same version again does not
            // force a rebuild.
            if (providerVersion != version)
            {
                providerVersion = version;
                Changed = true;
            }
        }

        /// <summary>
        /// Each of the four fixed types has one slot. Re-adding the component already held in a
        /// slot only places it again when it has no site or its site belongs to another container.
        /// A different component of an occupied slot type raises ThrowComponentExists. For example,
        /// adding a where while table, from and delete are all null falls through InsertAfterTable,
        /// InsertAfterFrom and InsertAfterDelete to AddFirstNode.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is DeleteComponent)
            {
                if (component == delete)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        AddFirstNode(component);
                    }
                }
                else
                {
                    if (delete != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    delete = (DeleteComponent)component;
                    AddFirstNode(component);
                }
            }
            else if (component is FromComponent)
            {
                if (component == from)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        InsertAfterDelete(component);
                    }
                }
                else
                {
                    if (from != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    from = (FromComponent)component;
                    InsertAfterDelete(component);
                }
            }
            else if (component is SqlCeDeleteTable)
            {
                if (component == table)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        InsertAfterFrom(component);
                        // Keeps the where component pointed at the table held here, because the
                        // where component carries its own DeleteTable reference.
                        if (where != null && where.DeleteTable != table)
                        {
                            where.DeleteTable = table;
                            return;
                        }
                    }
                }
                else
                {
                    if (table != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    table = (SqlCeDeleteTable)component;
                    InsertAfterFrom(component);
                    // A where placed before the table would still reference an older table, so it
                    // is rebound to the new one.
                    if (where != null)
                    {
                        where.DeleteTable = table;
                        return;
                    }
                }
            }
            else if (component is SqlCeDeleteWhere)
            {
                if (component == where)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        InsertAfterTable(component);
                    }
                }
                else
                {
                    if (where != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    where = (SqlCeDeleteWhere)component;
                    InsertAfterTable(component);
                }
            }
            else
            {
                // Any component that is not one of the four fixed types goes after everything
                // else, after the where clause.
                AddLastNode(component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return mComponents.ContainsKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            // The four fixed components can never be removed; only extra components appended by
            // AddLastNode can be taken out.
            bool flag = false;
            if ((component != null) && ((component == delete) || 
                (component == from) || (component == table) || (component == where)))
            {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            }
            else
            {
                flag = mComponents.Remove(component);
            }
            // On removal the component's site is cleared and Changed is set, so the next build
            // leaves its fragment out.
            if (flag)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }
            return flag;
        }

        /// <summary>
        /// Components call this to store their SQL fragment on their own node. It returns false
        /// when the component is not in this list. A missing CommandData is created here, although
        /// the Add*Node helpers always supply one.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool flag = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = mComponents.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                node.Value.SqlText = sql;
                flag = true;
            }
            return flag;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool flag = false;
            KeyedLinkedListNode<ISqlComponent, CommandData> node = mComponents.FindKey(component);
            if (node != null)
            {
                if (node.Value == null)
                {
                    node.Value = new CommandData();
                }
                // The stored parameters are replaced, not appended, so rebuilding a component does
                // not duplicate its parameters.
                node.Value.Parameters.Clear();
                node.Value.Parameters.AddRange(parameters);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Works like MapperSqlBuilder, then pushes the joined text and parameters up to an
        /// enclosing container so that this statement can be nested. The first pass lets every
        /// component build, which fills its node through RegisterSql and RegisterParameter, and
        /// stops at the first failure. The second pass joins the nodes in list order. With an empty
        /// list flag stays false, so the method returns false and Changed stays set.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = false;
            if (Changed)
            {
                mSqlText.Clear();
                mParameters.Clear();
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in mComponents)
                {
                    flag = node.Key.SqlBuilder();
                    if (!flag)
                    {
                        break;
                    }
                }
                if (flag)
                {
                    ISqlContainer container = GetSqlContainer();
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in mComponents)
                    {
                        // Components whose text is empty contribute nothing to the statement.
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            mSqlText.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            mParameters.AddRange(node.Value.Parameters);
                        }
                    }
                    // The upward registration happens only when an enclosing container exists.
                    if (container != null)
                    {
                        container.RegisterSql(this, mSqlText.ToString());
                        container.RegisterParameter(this, mParameters.ToArray());
                    }
                }
                // A failed build leaves Changed set, so the next call tries again instead of
                // returning stale text.
                Changed = !flag;
            }
            else
            {
                // Nothing has changed since the last successful build, so the existing mSqlText
                // and mParameters are still valid.
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Used by Execute. It builds the same way as ComponentSqlBuilder but keeps the result
        /// local, without registering it with any container.
        /// </summary>
        protected override bool MapperSqlBuilder()
        {
            bool flag = false;
            if (Changed)
            {
                mSqlText.Clear();
                mParameters.Clear();
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in mComponents)
                {
                    flag = node.Key.SqlBuilder();
                    if (!flag)
                    {
                        break;
                    }
                }
                if (flag)
                {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in mComponents)
                    {
                        if (!string.IsNullOrEmpty(node.Value.SqlText))
                        {
                            mSqlText.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            mParameters.AddRange(node.Value.Parameters);
                        }
                    }
                }
                Changed = !flag;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Must run before any component is placed, because the Add*Node helpers and the builders
        /// use these fields.
        /// </summary>
        private void InitializeAttribute()
        {
            mComponents = new KeyedLinkedList<ISqlComponent, CommandData>();
            mSqlText = new SqlTextBuilder();
            mParameters = new ParameterCollection();
        }

        /// <summary>
        /// Stores the site created by the factory. InitializeSqlComponent reads it back through
        /// GetSqlSite.
        /// </summary>
        private void InitializeComponent()
        {
            SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));
        }

        private void InitializeSqlComponent(object dataSchema)
        {
            // Created in statement order. Each component is given this instance as its container,
            // and the slot fields are filled only through AddComponent.
            new DeleteComponent(this);
            new FromComponent(this);
            new SqlCeDeleteTable(dataSchema, this);
            // Reads the table field right after the table component is created, so the where
            // component is bound to the table placed in this container.
            new SqlCeDeleteWhere(table, this);
            // When a site exists, its mapper's provider name and connection string are applied to
            // the table factory for this schema.
            if (GetSqlSite() != null)
            {
                ISqlMapper mapper = GetSqlSite().Mapper;
                GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
                GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
            }
        }

        /// <summary>
        /// Falls back to the front of the list when no delete component is present yet.
        /// </summary>
        private void InsertAfterDelete(ISqlComponent component)
        {
            if (delete == null)
            {
                AddFirstNode(component);
                return;
            }
            AddAfterNode(delete, component);
        }

        /// <summary>
        /// Falls back step by step: after delete when from is missing, and to the front when both
        /// are missing.
        /// </summary>
        private void InsertAfterFrom(ISqlComponent component)
        {
            if (from == null)
            {
                InsertAfterDelete(component);
                return;
            }
            AddAfterNode(from, component);
        }

        /// <summary>
        /// Places a component after the table, falling back to after from, after delete, or the
        /// front of the list.
        /// </summary>
        private void InsertAfterTable(ISqlComponent component)
        {
            if (table == null)
            {
                InsertAfterFrom(component);
                return;
            }
            AddAfterNode(table, component);
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> FindNode(ISqlComponent component) {
            return mComponents.FindKey(component);
        }

        /// <summary>
        /// The new component gets a site and Changed is set only when the list returns a node.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddFirstNode(ISqlComponent component) {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = mComponents.AddFirst(component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return node;
        }

        /// <summary>
        /// The reference component must already be in the list; otherwise ThrowComponentNotFound is
        /// raised.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddAfterNode(ISqlComponent reference, ISqlComponent component) {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = mComponents.FindKey(reference);
            if (node == null) {
                ExceptionHelper.ThrowComponentNotFound(reference);
            }
            KeyedLinkedListNode<ISqlComponent, CommandData> newNode = mComponents.AddAfter(node, component, new CommandData());
            if (newNode != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return newNode;
        }

        private KeyedLinkedListNode<ISqlComponent, CommandData> AddBeforeNode(ISqlComponent reference, ISqlComponent component) {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = mComponents.FindKey(reference);
            if (node == null) {
                ExceptionHelper.ThrowComponentNotFound(reference);
            }
            KeyedLinkedListNode<ISqlComponent, CommandData> newNode = mComponents.AddBefore(node, component, new CommandData());
            if (newNode != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return newNode;
        }

        /// <summary>
        /// Appends the component after all others; this is used for components outside the four
        /// fixed slots.
        /// </summary>
        private KeyedLinkedListNode<ISqlComponent, CommandData> AddLastNode(ISqlComponent component) {
            KeyedLinkedListNode<ISqlComponent, CommandData> node = mComponents.AddLast(component, new CommandData());
            if (node != null)
            {
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            return node;
        }

        #endregion

        #region 字段

        /// <summary>
        /// Keys are the components in statement order; each value holds that component's registered
        /// SQL text and parameters.
        /// </summary>
        private KeyedLinkedList<ISqlComponent, CommandData> mComponents;
        private SqlServerCeVersion providerVersion;
        /// <summary>
        /// The four fixed slots filled by AddComponent, which RemoveComponent refuses to remove.
        /// </summary>
        private DeleteComponent delete;
        private FromComponent from;
        private SqlCeDeleteTable table;
        private SqlCeDeleteWhere where;
        /// <summary>
        /// Output of the last successful build, valid while Changed is false.
        /// </summary>
        private ParameterCollection mParameters;
        private SqlTextBuilder mSqlText;
        #endregion

    }
}
