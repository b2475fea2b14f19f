using System;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Tables;
using Telremex.Data.OleDb.Common;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel.Design;
using System.ComponentModel;
using Telremex.Data.OleDb.Conditions;

namespace Telremex.Data.OleDb.Relations
{
    /// <summary>
    /// Ole DB 外连接关系。
    /// </summary>
    public class OleDbOuterJoin : OuterJoin
    {
        private string join_name = string.Empty; // 外连操作的名称。

        private object data_schema = null; // 外连的数据架构。

        private OleDbJoinOn join_on = null; // Ole DB 外连接条件。

        private ISqlComponent table = null; // 该外连的表。

        private CommandData join_data = null; // 外连数据。

        private OleDbSelectTable table_component = null; // 该外连的临时表。

        private CommandData form_data = null; // On 条件数据。

        private OleDbSelectTableCollection tables = null; // 查询表集合。

        private ParameterCollection parameters = null; // 参数集合。

        private SqlTextBuilder sql_text = null; // 外连 SQL 语句。

        /// <summary>
        /// 获取外连数据架构对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema
        {
            get { return this.GetDataSchema(); }
            set { this.SetDataSchema(value); }
        }

        /// <summary>
        /// 获取该外连的临时表。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbSelectTable TableComponent
        {
            get { return this.GetTableComponent() as OleDbSelectTable; }
        }

        /// <summary>
        /// 获取 On 相关的条件操作。
        /// </summary>
        public OleDbJoinOn On
        {
            get { return this.GetOnCondition() as OleDbJoinOn; }
        }

        /// <summary>
        /// 初始化 TelreMex.Data.OleDb.Relations.OleDbOuterJoin 类的新实例。
        /// </summary>
        /// <param name="joinType">外连操作的类型。</param>
        /// <param name="dataSchema">外连的数据架构。</param>
        /// <param name="container">外连组件容器。</param>
        /// <remarks>数据架构可以是：
        /// 1、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTable 的 Ole DB 查询表组件；
        /// 2、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTableSchema 的 Ole DB 查询表数据架构；
        /// 3、实现了接口 TelreMex.Data.OleDb.Relations.IOleDbOuterJoin 的 Ole DB 外连接组件。</remarks>
        public OleDbOuterJoin(OuterJoinType joinType, object dataSchema, ISqlContainer container)
        {
            this.InitInstance();

            this.SetOuterJoinType(joinType);
            this.SetDataSchema(dataSchema);
            this.CreateOnComponent();
            this.SetSqlContainer(container);

            // The two-argument-container form only gets a table collection when the container
            // itself is one; otherwise the On condition keeps whatever collection it was created
            // with.
            this.tables = container as OleDbSelectTableCollection;

            if (this.tables != null)
            {
                this.join_on.Tables = this.tables;
            }
        }

        /// <summary>
        /// 初始化 TelreMex.Data.OleDb.Relations.OleDbOuterJoin 类的新实例。
        /// </summary>
        /// <param name="joinType">外连操作的类型。</param>
        /// <param name="dataSchema">外连的数据架构。</param>
        /// <param name="tables">外连组件容器。</param>
        /// <param name="container">公共的数据源。</param>
        /// <remarks>数据架构可以是：
        /// 1、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTable 的 Ole DB 查询表组件；
        /// 2、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTableSchema 的 Ole DB 查询表数据架构；
        /// 3、实现了接口 TelreMex.Data.OleDb.Relations.IOleDbOuterJoin 的 Ole DB 外连接组件。</remarks>
        public OleDbOuterJoin(OuterJoinType joinType, object dataSchema, OleDbSelectTableCollection tables,
            ISqlContainer container)
        {
            // InitInstance must run first because SetDataSchema and the build step write into
            // join_data, form_data and sql_text.
            this.InitInstance();

            // Tables is assigned before CreateOnComponent so the new On condition receives this
            // collection rather than null.
            this.tables = tables;

            this.SetOuterJoinType(joinType);
            this.SetDataSchema(dataSchema);
            this.CreateOnComponent();
            this.SetSqlContainer(container);
        }

        /// <summary>
        /// 获取当前使用的数据库访问组件工厂对象。
        /// </summary>
        /// <returns>返回一个用于检索或操作数据的数据库访问组件工厂对象。</returns>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// 获取 SQL 组件的集合。
        /// </summary>
        /// <returns>返回 SQL 组件的集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            ISqlComponent[] components = new ISqlComponent[2];
            components[0] = this.table;
            components[1] = this.join_on;

            return new SqlComponentCollection(components);
        }

        /// <summary>
        /// 获取外连的数据架构对象。
        /// </summary>
        /// <returns>返回该外连的数据架构对象。</returns>
        protected virtual object GetDataSchema()
        {
            return this.data_schema;
        }

        /// <summary>
        /// 获取 On 相关的条件操作对象。
        /// </summary>
        /// <returns>返回与该外连相关的条件操作对象。</returns>
        protected override On GetOnCondition()
        {
            return this.join_on;
        }

        /// <summary>
        /// 获取该外连的临时表。
        /// </summary>
        /// <returns>返回该外连的临时表。</returns>
        protected override TableComponent GetTableComponent()
        {
            return this.table_component;
        }

        /// <summary>
        /// 设置外连操作的类型。
        /// </summary>
        /// <param name="joinType">外连操作的类型。</param>
        protected override void SetOuterJoinType(OuterJoinType joinType)
        {
            base.SetOuterJoinType(joinType);

            // The join keyword is rewritten only when the component is marked changed or no
            // keyword is set yet; a type outside Left, Right and Full leaves the previous keyword
            // in place.
            if (this.Changed || string.IsNullOrEmpty(this.join_name))
            {
                switch (joinType)
                {
                    case OuterJoinType.Left:
                        this.join_name = "LEFT OUTER JOIN";
                        break;
                    case OuterJoinType.Right:
                        this.join_name = "RIGHT OUTER JOIN";
                        break;
                    case OuterJoinType.Full:
                        this.join_name = "FULL OUTER JOIN";
                        break;
                }
            }
        }

        /// <summary>
        /// 设置外连的数据架构对象。
        /// </summary>
        /// <param name="dataSchema">参数类型必须实现至少下面三个接口之一：
        /// 1、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTable 的 Ole DB 查询表组件；
        /// 2、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTableSchema 的 Ole DB 查询表数据架构；
        /// 3、实现了接口 TelreMex.Data.OleDb.Relations.IOleDbOuterJoin 的 Ole DB 外连接组件。</param>
        protected virtual void SetDataSchema(object dataSchema)
        {
            // Setting the same schema object again does nothing, so no change event or table
            // rebuild happens.
            if (this.data_schema != dataSchema)
            {
                this.data_schema = dataSchema;

                if (this.data_schema != null)
                {
                    // The factory builds the table form with this join as its container, which is
                    // expected to come back through AddComponent and replace the table.
                    this.CreateTableForm(this.data_schema, this);
                }
                else
                {
                    // A null schema detaches the current table; with no table, the build step
                    // produces no SQL.
                    this.RemoveComponent(this.table);
                }
            }
        }

        /// <summary>
        /// 将 SQL 组件添加到该 SQL 组件容器中。
        /// </summary>
        /// <param name="component">要添加到容器内部组件集合的 SQL 组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is OleDbSelectTable)
            {
                // Re-adding the current table is ignored so no spurious change notification is
                // raised.
                if (this.table != component)
                {
                    SqlComponentChangedEventArgs changedArg = new SqlComponentChangedEventArgs(this);
                    changedArg.PropertyName = "DataSchema";

                    if (this.table != null)
                    {
                        changedArg.OldChildComponent = this.table;
                        // The old schema is taken from table_component before the fields are
                        // overwritten below.
                        changedArg.OldValue = this.table_component.DataSchema;
                    }

                    this.table = component;
                    this.table.Site = this.CreateSqlSite(component);
                    this.table_component = component as OleDbSelectTable;

                    // Columns are loaded only once a site with a mapper exists, because the
                    // provider name and connection string come from it.
                    if (this.GetSqlSite() != null)
                    {
                        ISqlMapper mapper = this.GetSqlSite().Mapper;
                        var tabFact = this.GetDataFactory().TableFactory;
                        tabFact.SetDatabaseProvider(this.table_component.DataSchema, mapper.ProviderName);
                        tabFact.SetUpDataProvider(this.table_component.DataSchema, mapper.ConnectionString);
                    }

                    changedArg.NewChildComponent = this.table;
                    changedArg.NewValue = this.table_component.DataSchema;

                    // A replaced table is reported under the DataSchema property name, so
                    // listeners see it as a schema change.
                    this.SetChanged(true, changedArg);
                }
            }
            else if (component is OleDbJoinOn)
            {
                if (this.join_on != component)
                {
                    this.join_on = component as OleDbJoinOn;

                    ((ISqlComponent)this.join_on).Site = this.CreateSqlSite(this.join_on);
                    this.Changed = true;
                }
            }
            else
            {
                Type[] types = { typeof(OleDbSelectTable), typeof(OleDbJoinOn) };
                // Only select tables and join conditions may live in an outer join; any other
                // component raises an argument type error.
                ExceptionHelper.ThrowInvalidComponentType("component", this, types);
            }
        }

        /// <summary>
        /// 确定此 SQL 组件是否包含指定的 SQL 组件。
        /// </summary>
        /// <param name="component">要在 SQL 组件列表中查找的 SQL 组件。</param>
        /// <returns>如果 SQL 组件位于 SQL 组件的集合中，则为 true；否则为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && (this.table == component || this.join_on == component);
        }

        /// <summary>
        /// 从 SQL 组件容器中删除指定的 SQL 组件。
        /// </summary>
        /// <param name="component">要删除的 SQL 组件。</param>
        /// <returns>删除成功返回 true，否则返回 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool ret = false;

            if (component != null)
            {
                if (this.table == component)
                {
                    SqlComponentChangedEventArgs changedArg = new SqlComponentChangedEventArgs(this);
                    changedArg.PropertyName = "DataSchema";
                    changedArg.OldChildComponent = this.table;
                    // The event keeps the detached table and its schema so listeners can tell what
                    // was removed.
                    changedArg.OldValue = this.table_component.DataSchema;

                    this.table = null;
                    this.table_component = null;

                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    ret = true;

                    this.SetChanged(true, changedArg);
                }
                else if (this.join_on == component)
                {
                    // The join condition is permanent for this join; removing it is rejected with
                    // an exception rather than returning false.
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }

                if (ret && component.Site != null)
                {
                    component.Site = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// 注册该 SQL 语句到指定的 SQL 组件中。
        /// </summary>
        /// <param name="component">要注册的 SQL 组件。</param>
        /// <param name="sql">要注册的 SQL 语句。</param>
        /// <returns>注册成功返回 true，否则返回 false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool ret = false;

            // SQL reported by a child is stored by role: the table text goes to join_data and the
            // condition text to form_data, which the build step later concatenates.
            if (this.table == component)
            {
                this.join_data.SqlText = sql;

                ret = true;
            }
            else if (this.join_on == component)
            {
                this.form_data.SqlText = sql;

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 注册该 SQL 参数到指定的 SQL 组件中。
        /// </summary>
        /// <param name="component">要注册的 SQL 组件。</param>
        /// <param name="parameters">要注册的 SQL 组件的参数。</param>
        /// <returns>注册成功返回 true，否则返回 false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool ret = false;

            if (this.table == component)
            {
                // Parameters are replaced, not appended, so rebuilding a child never duplicates
                // its parameters.
                this.join_data.Parameters.Clear();
                this.join_data.Parameters.AddRange(parameters);

                ret = true;
            }
            else if (this.join_on == component)
            {
                this.form_data.Parameters.Clear();
                this.form_data.Parameters.AddRange(parameters);

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 通知该组件已改变。
        /// </summary>
        /// <param name="component">已改变的 SQL 组件。</param>
        /// <param name="arg">改变情况的信息。</param>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            if (component == this.table)
            {
                this.Changed = true;
            }
            else if (component == this.join_on)
            {
                // A condition change is forwarded to the container only when this join is already
                // marked changed; otherwise it just marks the join changed.
                if (this.Changed)
                {
                    ((IBroadcastSqlContainerChanged)(this.GetSqlContainer())).BroadcastChanged(this, arg);
                }
                else
                {
                    this.Changed = true;
                }
            }
        }

        /// <summary>
        /// 构造该 SQL 组件。
        /// </summary>
        /// <returns>构造成功返回 true，否则返回 false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool ret = false;

            // When nothing changed the previous SQL is kept and the build counts as successful.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                this.sql_text.Clear();
                this.parameters.Clear();

                // Both a table and a condition are required; if either is missing nothing is
                // registered and Changed stays set below, so later builds keep reporting failure
                // until one succeeds.
                if (this.table != null && this.join_on != null)
                {
                    ret = this.table.SqlBuilder();

                    // The condition is built only after the table succeeds, and nothing is
                    // assembled if either fails.
                    if (ret)
                    {
                        ret = ((ISqlComponent)this.join_on).SqlBuilder();
                    }

                    if (ret)
                    {
                        // Order matters: join keyword, then table text, then the On clause, e.g.
                        // "LEFT OUTER JOIN", "T2", "ON ...".
                        this.sql_text.Add(this.join_name);
                        this.sql_text.Add(this.join_data.SqlText);
                        this.sql_text.Add(this.form_data.SqlText);

                        // Parameters follow the same order as the text, table parameters before
                        // condition parameters.
                        this.parameters.AddRange(this.join_data.Parameters);
                        this.parameters.AddRange(this.form_data.Parameters);

                        if (container != null)
                        {
                            container.RegisterSql(this, this.sql_text.ToString());
                            container.RegisterParameter(this, this.parameters.ToArray());
                        }
                    }
                }

                if (ret)
                {
                    this.Changed = false;
                }
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 创建 Ole DB 表单查询组件。
        /// </summary>
        /// <param name="dataSchema">参数类型必须实现至少下面三个接口之一：
        /// 1、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTable 的 Ole DB 查询表组件；
        /// 2、实现了接口 TelreMex.Data.OleDb.Tables.IOleDbSelectTableSchema 的 Ole DB 查询表数据架构；
        /// 3、实现了接口 TelreMex.Data.OleDb.Relations.IOleDbOuterJoin 的 Ole DB 外连接组件。</param>
        /// <param name="container">SQL 组件的所属容器。</param>
        /// <returns>SQL 组件容器中的 Ole DB 查询表单。</returns>
        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            return this.GetDataFactory().CreateTableForm(dataSchema, container);
        }

        /// <summary>
        /// 创建关系类型组件容器中的 On 类型的组件。
        /// </summary>
        /// <returns>Ole DB 外连接条件组件。</returns>
        protected virtual IOn CreateOnComponent()
        {
            return new OleDbJoinOn(this.tables, this);
        }

        /// <summary>
        /// 初始化一些成员的值。
        /// </summary>
        protected virtual void InitInstance()
        {
            this.join_data = new CommandData();
            this.form_data = new CommandData();
            this.sql_text = new SqlTextBuilder();

            this.parameters = new ParameterCollection();
        }
    }
}
