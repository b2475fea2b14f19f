/*
 * Builds one outer join clause of a SQL select: the join keyword, a table source and an ON
 * condition. The class is a child of a parent container and also the container of two children:
 * the table source (a SqlSelectTable or a SqlTableUserDefinedFunction) and a SqlJoinOn condition,
 * both attached through AddComponent. Children hand their SQL text and parameters back through
 * RegisterSql and RegisterParameter, which store them in one CommandData per child.
 * ComponentSqlBuilder rebuilds only while Changed is set, joins keyword, table text and ON text,
 * and registers the result with the parent.
 */
using System;
using System.ComponentModel;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Conditions;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Functions.User;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Relations
{
    /// <summary>
    /// SQL 外連線類別。
    /// </summary>
    public class SqlOuterJoin: OuterJoin
    {
        #region 欄位

        /// <summary>
        /// Raw schema object passed in by the caller; the SQL child built from it is kept
        /// separately in m_dataSchemaComponent.
        /// </summary>
        private object m_dataSchema = null;
        /// <summary>
        /// Current table-source child, either a SqlSelectTable or a SqlTableUserDefinedFunction;
        /// null until AddComponent accepts one.
        /// </summary>
        private ISqlComponent m_dataSchemaComponent = null;
        /// <summary>
        /// Table reached through the source child: the child itself for a select table, or the
        /// function's ReturnTable, which may be null.
        /// </summary>
        private TableComponent m_tableInstance = null;
        /// <summary>
        /// Receives the SQL text and parameters the table-source child passes to RegisterSql and
        /// RegisterParameter.
        /// </summary>
        private CommandData m_dataSchemaCommand;
        private SqlJoinOn m_onCondition = null;
        /// <summary>
        /// Receives the SQL text and parameters the ON child registers; read only after that
        /// child's SqlBuilder succeeds.
        /// </summary>
        private CommandData m_onCommand;
        private ParameterCollection m_sqlParameters = null;
        /// <summary>
        /// Holds the assembled clause; cleared at the start of each rebuild so old text is never
        /// carried over.
        /// </summary>
        private SqlTextBuilder m_sqlText = null;
        private SqlSelectTableCollection m_parentTables = null;
        /// <summary>
        /// Join keyword written before the table text; stays empty if SetOuterJoinType gets a value
        /// it does not map.
        /// </summary>
        private string m_typeName = String.Empty;

        #endregion

        #region 屬性

        /// <summary>
        /// ADO.NET 中的資料結構物件。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema
        {
            get
            {
                // Goes through the virtual getter, so subclasses overriding GetDataSchema change
                // what this property returns.
                return this.GetDataSchema();
            }
            set
            {
                this.SetDataSchema(value);
            }
        }

        /// <summary>
        /// 資料表物件。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlSelectTable TableComponent
        {
            get
            {
                // Gives null when the table instance is not a SqlSelectTable, for example when a
                // function's ReturnTable is of another TableComponent type.
                return this.GetTableComponent() as SqlSelectTable;
            }
        }

        /// <summary>
        /// 主從關聯物件。
        /// </summary>
        public SqlJoinOn On
        {
            get
            {
                // Narrows the base On result; gives null once RemoveComponent has cleared the ON
                // child.
                return this.GetOnCondition() as SqlJoinOn;
            }
        }

        /// <summary>
        /// SQL 資料選取表格容器。
        /// </summary>
        internal SqlSelectTableCollection Tables
        {
            get
            {
                // Resolved lazily because the first constructor may run before the container is
                // known as a table collection.
                if (m_parentTables == null)
                {
                    // If the container is not a SqlSelectTableCollection the cast gives null, and
                    // the lookup is repeated on each access.
                    m_parentTables = this.GetSqlContainer() as SqlSelectTableCollection;
                }
                return m_parentTables;
            }
        }

        #endregion

        #region 建構子

        /// <summary>
        /// 初始化 SqlOuterJoin 類別的新執行個體。
        /// </summary>
        /// <param name="joinType">OuterJoinType 列舉值，其中之一。</param>
        /// <param name="dataSchema">ADO.NET 中的資料結構物件。</param>
        /// <param name="container">SQL 容器，包含 SQL 物件 (此為指定父 SQL 物件)。</param>
        public SqlOuterJoin(OuterJoinType joinType, object dataSchema,
                                 ISqlContainer container)
        {
            // Must come first: the build and register methods write into the buffers InitInstance
            // creates.
            this.InitInstance();
            this.SetOuterJoinType(joinType);
            // Must run before SetSqlContainer, which checks the resulting table-source child to
            // decide whether to call OperationFunctionInstance.
            this.SetDataSchema(dataSchema);
            // The returned object is discarded. In this class m_onCondition is assigned only in
            // AddComponent, so the dereference below depends on that assignment having happened
            // during this call.
            this.CreateOnComponent();
            this.SetSqlContainer(container);
            // m_parentTables is still null when CreateOnComponent runs here, so the ON child first
            // gets null tables and has them assigned afterwards.
            m_parentTables = container as SqlSelectTableCollection;
            if (m_parentTables != null)
            {
                // Skipped when the container is not a table collection, leaving the ON child
                // without tables.
                m_onCondition.Tables = m_parentTables;
            }
        }

        /// <summary>
        /// 初始化 SqlOuterJoin 類別的新執行個體。
        /// </summary>
        /// <param name="joinType">OuterJoinType 列舉值，其中之一。</param>
        /// <param name="dataSchema">ADO.NET 中的資料結構物件。</param>
        /// <param name="tables">SQL 資料選取表格容器。</param>
        /// <param name="container">SQL 容器，包含 SQL 物件 (此為指定父 SQL 物件)。</param>
        public SqlOuterJoin(OuterJoinType joinType, object dataSchema,
                                 SqlSelectTableCollection tables, ISqlContainer container)
        {
            this.InitInstance();
            // Assigned before CreateOnComponent, unlike the other constructor, so the ON child
            // receives the tables when it is created.
            m_parentTables = tables;
            this.SetOuterJoinType(joinType);
            this.SetDataSchema(dataSchema);
            this.CreateOnComponent();
            this.SetSqlContainer(container);
        }

        #endregion

        #region 方法

        #region protected 方法

        /// <summary>
        /// 取得包含此子 SQL 物件的容器 (即，取得 SQL 物件元件集合)。
        /// </summary>
        /// <returns>若取得此子 SQL 物件的容器成功，包含此子 SQL 物件的容器；
        /// 否則，傳回 null。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Built fresh on each call from the two child slots; either entry may be null when
            // that child is absent or was removed.
            return new SqlComponentCollection(new ISqlComponent[] { m_dataSchemaComponent, m_onCondition });
        }

        /// <summary>
        /// 取得資料庫工廠。
        /// </summary>
        /// <returns>若取得資料庫工廠成功，資料庫工廠；
        /// 否則，傳回 null。</returns>
        protected override DataFactory GetDataFactory()
        {
            // Every factory lookup in this class, including CreateTableForm and TableFactory, goes
            // to this shared SQL factory.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 取得外連線的資料結構元件。
        /// </summary>
        /// <returns>若取得外連線的資料結構元件成功，外連線的資料結構元件；
        /// 否則，傳回 null。</returns>
        protected virtual object GetDataSchema()
        {
            return m_dataSchema;
        }

        /// <summary>
        /// 取得外連線的 ON 主從關聯元件。
        /// </summary>
        /// <returns>若取得外連線的 ON 主從關聯元件成功，外連線的 ON 主從關聯元件；
        /// 否則，傳回 null。</returns>
        protected override Telremex.Data.Common.On GetOnCondition()
        {
            return m_onCondition;
        }

        /// <summary>
        /// 取得外連線的資料表物件。
        /// </summary>
        /// <returns>若取得外連線的資料表物件成功，外連線的資料表物件；
        /// 否則，傳回 null。</returns>
        protected override TableComponent GetTableComponent()
        {
            return m_tableInstance;
        }

        /// <summary>
        /// 設定外連線的型態。
        /// </summary>
        /// <param name="joinType">外連線的型態，OuterJoinType 列舉值，其中之一。</param>
        protected override void SetOuterJoinType(OuterJoinType joinType)
        {
            base.SetOuterJoinType(joinType);
            // The first call always maps, because m_typeName starts empty; later calls refresh the
            // keyword only while Changed is true.
            if (this.Changed || String.IsNullOrEmpty(m_typeName))
            {
                // Maps the enum to SQL text, e.g. OuterJoinType.Right gives "RIGHT OUTER JOIN"; a
                // value not listed keeps the previous keyword.
                switch (joinType)
                {
                    case OuterJoinType.Left:
                        m_typeName = "LEFT OUTER JOIN";
                        break;
                    case OuterJoinType.Right:
                        m_typeName = "RIGHT OUTER JOIN";
                        break;
                    case OuterJoinType.Full:
                        m_typeName = "FULL OUTER JOIN";
                        break;
                }
            }
        }

        /// <summary>
        /// 設定外連線的資料結構。
        /// </summary>
        /// <param name="dataSchema">ADO.NET 中的資料結構物件。</param>
        protected virtual void SetDataSchema(object dataSchema)
        {
            // Compared by reference, so passing the same object again does nothing.
            if (m_dataSchema != dataSchema)
            {
                m_dataSchema = dataSchema;
                // The factory is given this object as the container; the returned component is not
                // used here.
                if (m_dataSchema != null)
                {
                    this.CreateTableForm(m_dataSchema, this);
                }
                else
                {
                    // Clearing the schema drops the table-source child, and RemoveComponent then
                    // raises a DataSchema change; if no child was set it returns false and nothing
                    // changes.
                    this.RemoveComponent(m_dataSchemaComponent);
                }
            }
        }

        /// <summary>
        /// 設定包含此子 SQL 物件的容器 (即，設定 SQL 物件元件集合)。
        /// </summary>
        /// <param name="container">SQL 容器。</param>
        /// <remarks>將 SQL 子物件加入成員設為此 SQL 容器 (SetSqlContainer)。</remarks>
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);
            // Only a table-valued function under a select-table collection gets
            // OperationFunctionInstance; select tables and other containers skip it.
            if( (container is SqlSelectTableCollection) && (m_dataSchemaComponent is SqlTableUserDefinedFunction))
            {
                ((SqlTableUserDefinedFunction)m_dataSchemaComponent).OperationFunctionInstance();
            }
        }

        /// <summary>
        /// 增加 SQL 成員。
        /// </summary>
        /// <param name="component">SQL 成員。</param>
        /// <exception cref="System.NotSupportedException">不支援此 SQL 成員。</exception>
        protected override void AddComponent(ISqlComponent component)
        {
            // Each branch ignores a component that is already the current child, so adding it
            // again raises no change.
            if (component is SqlSelectTable)
            {
                if (component != m_dataSchemaComponent)
                {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    if (m_dataSchemaComponent != null)
                    {
                        arg.OldChildComponent = m_dataSchemaComponent;
                        // The old value is the previous table's DataSchema, which may differ from
                        // m_dataSchema.
                        arg.OldValue = (m_tableInstance == null) ? null : m_tableInstance.DataSchema;
                    }
                    m_dataSchemaComponent = component;
                    // Site is set before the provider setup below, which only needs this object's
                    // own site.
                    component.Site = this.CreateSqlSite(component);
                    m_tableInstance = component as SqlSelectTable;
                    // Without a site of its own there is no mapper, so the provider and connection
                    // string are not applied to the table's schema.
                    if (this.GetSqlSite() != null)
                    {
                        ISqlMapper mapper = this.GetSqlSite().Mapper;
                        // The provider name is set before the connection string from the same
                        // mapper.
                        this.GetDataFactory().TableFactory.SetDatabaseProvider(m_tableInstance.DataSchema, mapper.ProviderName);
                        this.GetDataFactory().TableFactory.SetUpDataProvider(m_tableInstance.DataSchema, mapper.ConnectionString);
                    }
                    arg.NewChildComponent = m_dataSchemaComponent;
                    arg.NewValue = m_tableInstance.DataSchema;
                    this.SetChanged(true, arg);
                }
            }
            else if (component is SqlTableUserDefinedFunction)
            {
                if (component != m_dataSchemaComponent)
                {
                    SqlTableUserDefinedFunction function = component as SqlTableUserDefinedFunction;
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    if (m_dataSchemaComponent != null)
                    {
                        arg.OldChildComponent = m_dataSchemaComponent;
                        arg.OldValue = (m_tableInstance == null) ? null : m_tableInstance.DataSchema;
                    }
                    m_dataSchemaComponent = component;
                    component.Site = this.CreateSqlSite(component);
                    // A function's table comes from its ReturnTable and gets no provider or
                    // connection setup, unlike the select-table branch.
                    m_tableInstance = function.ReturnTable;
                    arg.NewChildComponent = m_dataSchemaComponent;
                    // Guarded for null because ReturnTable may be null, unlike the select-table
                    // branch, which reads DataSchema directly.
                    arg.NewValue = (m_tableInstance == null) ? null : m_tableInstance.DataSchema;
                    this.SetChanged(true, arg);
                }
            }
            else if (component is SqlJoinOn)
            {
                // Replacing the ON child sets Changed directly and raises no DataSchema event.
                if (m_onCondition != component)
                {
                    m_onCondition = component as SqlJoinOn;
                    ((ISqlComponent)m_onCondition).Site = this.CreateSqlSite(m_onCondition);
                    this.Changed = true;
                }
            }
            else
            {
                // Any other component type is rejected with the three accepted types listed for
                // the error.
                Type[] supportedTypes = new Type[]
                {
                    typeof(SqlSelectTable),
                    typeof(SqlTableUserDefinedFunction),
                    typeof(SqlJoinOn)
                };
                ExceptionHelper.ThrowInvalidComponentType("component", this, supportedTypes);
            }
        }

        /// <summary>
        /// 判斷是否包含 SQL 成員。
        /// </summary>
        /// <param name="component">SQL 成員。</param>
        /// <returns>true，是包含 SQL 成員；否則，傳回 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Checks by reference; null is never treated as contained, even when a child slot is
            // empty.
            return ((component != null) &&
                ((component == m_dataSchemaComponent) || (component == m_onCondition)));
        }

        /// <summary>
        /// 移出 SQL 成員。
        /// </summary>
        /// <param name="component">SQL 成員。</param>
        /// <returns>true，是 SQL 成員，並執行移出動作；否則，傳回 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool isRemove = false;
            if (component != null)
            {
                // Matches by reference; a component that is neither child leaves both slots as
                // they are and returns false.
                if (m_dataSchemaComponent == component)
                {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    arg.OldChildComponent = m_dataSchemaComponent;
                    arg.OldValue = (m_tableInstance == null) ? null : m_tableInstance.DataSchema;
                    m_dataSchemaComponent = null;
                    m_tableInstance = null;
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    isRemove = true;
                    this.SetChanged(true, arg);
                }
                else if (m_onCondition == component)
                {
                    // Removing the ON child leaves the clause unbuildable: ComponentSqlBuilder
                    // then returns false until a new ON child is added.
                    m_onCondition = null;
                    isRemove = true;
                    this.Changed = true;
                }
                // Detaches a removed child from this object's site so it no longer reports back
                // here.
                if (isRemove && (component.Site != null))
                {
                    component.Site = null;
                }
            }
            return isRemove;
        }

        /// <summary>
        /// 註冊 SQL 語法。
        /// </summary>
        /// <param name="component">SQL 成員。</param>
        /// <param name="sql">SQL 語法。</param>
        /// <returns>true，註冊 SQL 語法成功；否則，傳回 false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool isSucceed = false;
            // Text is stored by the child's identity; a call from an unknown component is ignored
            // and returns false.
            if (m_dataSchemaComponent == component)
            {
                m_dataSchemaCommand.SqlText = sql;
                isSucceed = true;
            }
            else if (m_onCondition == component)
            {
                m_onCommand.SqlText = sql;
                isSucceed = true;
            }
            return isSucceed;
        }

        /// <summary>
        /// 註冊參數陣列。
        /// </summary>
        /// <param name="component">SQL 成員。</param>
        /// <param name="parameters">IDataParameter 介面實作之物件的陣列</param>
        /// <returns>true，註冊參數陣列成功；否則，傳回 false。</returns>
        protected override bool RegisterParameter(ISqlComponent component,
                                                IDataParameter[] parameters)
        {
            bool isSucceed = false;
            if (m_dataSchemaComponent == component)
            {
                // Replaces rather than appends, so a child that rebuilds several times leaves only
                // its latest parameters.
                m_dataSchemaCommand.Parameters.Clear();
                m_dataSchemaCommand.Parameters.AddRange(parameters);
                isSucceed = true;
            }
            else if (m_onCondition == component)
            {
                m_onCommand.Parameters.Clear();
                m_onCommand.Parameters.AddRange(parameters);
                isSucceed = true;
            }
            return isSucceed;
        }

        /// <summary>
        /// 當 SQL 成員變動時，會呼叫此方法。
        /// </summary>
        /// <param name="component">SQL 成員。</param>
        /// <param name="arg">SqlComponentChangedArgs 事件引數。</param>
        protected override void BroadcastComponentChanged(ISqlComponent component,
                        SqlComponentChangedEventArgs arg)
        {
            // The event argument is not used; any change in either child marks this clause for a
            // full rebuild on the next build.
            if (m_dataSchemaComponent == component)
            {
                this.Changed = true;
            }
            else if (m_onCondition == component)
            {
                this.Changed = true;
            }
        }

        /// <summary>
        /// 建構 SQL 命令。
        /// </summary>
        /// <returns>true，建構 SQL 命令成功；否則，傳回 false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool isSucceed = false;
            // When nothing has changed the earlier result already registered with the parent
            // stands, and true is returned.
            if (this.Changed)
            {
                ISqlContainer parentComponent = this.GetSqlContainer();
                // Both buffers are cleared before validation, so a failed build leaves them empty.
                m_sqlText.Clear();
                m_sqlParameters.Clear();
                // Throws if the ON child exists but is inactive; a missing ON child passes here
                // and only makes the build fail below.
                this.CheckOnCondition();
                // Both children are required; without either, isSucceed stays false and Changed
                // stays set.
                if ((m_dataSchemaComponent != null) && (m_onCondition != null))
                {
                    // The table source builds first, and the ON child builds only if that
                    // succeeds.
                    isSucceed = m_dataSchemaComponent.SqlBuilder();
                    if (isSucceed)
                    {
                        isSucceed = ((ISqlComponent)m_onCondition).SqlBuilder();
                    }
                    if (isSucceed)
                    {
                        // Order gives, e.g., "LEFT OUTER JOIN", then the table text, then the ON
                        // text, taken from what each child last registered.
                        m_sqlText.Add(m_typeName);
                        m_sqlText.Add(m_dataSchemaCommand.SqlText);
                        m_sqlText.Add(m_onCommand.SqlText);
                        // Parameters follow the same order as the text: table source first, then
                        // ON condition.
                        m_sqlParameters.AddRange(m_dataSchemaCommand.Parameters);
                        m_sqlParameters.AddRange(m_onCommand.Parameters);
                        // Without a parent the clause is still built and true is returned, but it
                        // is registered nowhere.
                        if (parentComponent != null)
                        {
                            parentComponent.RegisterSql(this, m_sqlText.ToString());
                            parentComponent.RegisterParameter(this, m_sqlParameters.ToArray());
                        }
                    }
                }
                // The flag is cleared only after a successful build, so a failed build is retried
                // on the next call.
                this.Changed = !isSucceed;
            }
            else
            {
                // Unchanged means the last successful result is still valid, so no children are
                // rebuilt.
                isSucceed = true;
            }
            return isSucceed;
        }

        /// <summary>
        /// 建立表模式物件。
        /// </summary>
        /// <param name="dataSchema">ADO.NET 中的資料結構物件。</param>
        /// <param name="container">SQL 容器，包含 SQL 物件 (此為指定父 SQL 物件)。</param>
        /// <returns>若建立表模式物件成功，表模式物件；否則，傳回 null。</returns>
        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            // Delegates to the SQL factory, which receives the container that the created
            // component should join.
            return this.GetDataFactory().CreateTableForm(dataSchema, container);
        }

        /// <summary>
        /// 建立 ON 主從關聯元件。
        /// </summary>
        /// <returns>若建立 ON 主從關聯元件成功，ON 主從關聯元件；否則，傳回 null。</returns>
        protected virtual SqlJoinOn CreateOnComponent()
        {
            // Uses whatever m_parentTables holds at call time, which is null when the first
            // constructor calls this.
            return new SqlJoinOn(m_parentTables, this);
        }

        #endregion

        #region private 方法

        /// <summary>
        /// 初始化物件。
        /// </summary>
        protected virtual void InitInstance()
        {
            // Both per-child buffers are created here; RegisterSql and RegisterParameter write
            // into them without null checks.
            m_dataSchemaCommand = new CommandData();
            m_onCommand = new CommandData();
            m_sqlText = new SqlTextBuilder();
            m_sqlParameters = new ParameterCollection();
        }

        /// <summary>
        /// 檢查 ON 主從關聯是否有效。
        /// </summary>
        private void CheckOnCondition()
        {
            // Only an existing ON child that reports IsActive as false raises an error here.
            if (m_onCondition != null && !m_onCondition.IsActive)
            {
                ExceptionHelper.ThrowInvalidCondition();
            }
        }

        #endregion

        #endregion
    }
}
