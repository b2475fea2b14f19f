using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    public sealed class SqlSelect : Telremex.Data.Common.Select
    {
        /// <summary>
        /// 命令数据。
        /// </summary>
        private CommandData commandData;

        /// <summary>
        /// 参数集合。
        /// </summary>
        private ParameterCollection parameters;

        /// <summary>
        /// SQL模板构造器。
        /// </summary>
        private SqlTextBuilder sqlBuilder;

        /// <summary>
        /// 列集合。
        /// </summary>
        /// <value>列集合</value>
        public Telremex.Data.SqlClient.Columns.SqlSelectColumnCollection Columns
        {
            get
            {
                return GetColumns() as Telremex.Data.SqlClient.Columns.SqlSelectColumnCollection;
            }
        }

        /// <summary>
        /// 列集合
        /// </summary>
        private Telremex.Data.SqlClient.Columns.SqlSelectColumnCollection column;

        /// <summary>
        /// SQL语句版本
        /// </summary>
        private SqlServerVersion version = SqlServerVersion.Sql2005;
        
        /// <summary>
        /// 构造SQL Server数据库的Select语句对象
        /// </summary>
        /// <param name="dataSchema">数据架构对象</param>
        public SqlSelect(object dataSchema) : this(dataSchema, SqlServerVersion.Sql2005)
        {
        }

        /// <summary>
        /// 构造SQL Server数据库的Select语句对象
        /// </summary>
        /// <param name="dataSchema">数据架构对象</param>
        /// <param name="version">SQL语句版本</param>
        public SqlSelect(object dataSchema, SqlServerVersion version)
        {
            InitializeComponent();
            SetProviderVersion(version);
            InitializeSqlDesigner();
            InitializeSqlDesigner2();
            if (dataSchema != null)
            {
                this.Columns.AddUserScalarFunction(dataSchema);
            }
        }

        /// <summary>
        /// 构造SQL Server数据库的Select语句对象
        /// </summary>
        /// <param name="dataSchema">数据架构对象</param>
        /// <param name="version">SQL语句版本</param>
        /// <param name="connectionString">数据库连接信息</param>
        public SqlSelect(object dataSchema, SqlServerVersion version, string connectionString)
        {
            InitializeComponent();
            SetProviderVersion(version);
            SetConnectionString(connectionString);
            InitializeSqlDesigner();
            InitializeSqlDesigner2();
            if (dataSchema != null)
            {
                this.Columns.AddUserScalarFunction(dataSchema);
            }
        }

        /// <summary>
        /// 构造SQL Server数据库的Select语句对象
        /// </summary>
        /// <param name="sqlContainer">SQL容器</param>
        internal SqlSelect(ISqlContainer sqlContainer)
        {
            InitializeComponent();
            InitializeSqlDesigner2();
            SetSqlContainer(sqlContainer);
        }

        /// <summary>
        /// 执行通用SQL语句
        /// </summary>
        /// <returns>查询结果</returns>
        public override DataView Execute()
        {
            if (string.IsNullOrEmpty(ConnectionString))
            {
                ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
            }
            ProviderName providerName = ((ISqlMapper)this).ProviderName;
            DataView dataView = new DataView(providerName, column.Schema, ConnectionString);
            if (MapperSqlBuilder())
            {
                using (System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
                {
                    using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sqlBuilder.ToString(), connection))
                    {
                        try
                        {
                            foreach (System.Data.IDataParameter parameter in parameters)
                            {
                                command.Parameters.Add(parameter);
                            }
                            if (connection.State == System.Data.ConnectionState.Closed)
                            {
                                connection.Open();
                            }
                            using (System.Data.SqlClient.SqlDataReader dataReader = command.ExecuteReader())
                            {
                                DataRow dataRow = null;
                                while (dataReader.Read())
                                {
                                    dataRow = dataView.NewRow();
                                    dataView.Rows.Add(dataRow);
                                    for (int index = 0; index < dataReader.FieldCount; index++)
                                    {
                                        dataRow.columnValues.Add(dataReader.GetValue(index));
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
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
            return dataView;
        }

        /// <summary>
        /// 获取数据库连接信息。
        /// </summary>
        /// <returns>数据库连接信息</returns>
        protected override string GetConnectionString()
        {
            if (string.IsNullOrEmpty(base.GetConnectionString()))
            {
                base.SetConnectionString(column.GetDefaultConnectionString());
            }
            return base.GetConnectionString();
        }

        /// <summary>
        /// 获取当前支持的数据工厂实例。
        /// </summary>
        /// <returns>数据工厂实例</returns>
        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
        }

        /// <summary>
        /// 获取子组件集合。
        /// </summary>
        /// <returns>子组件集合</returns>
        protected override Telremex.Data.SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(
                new ISqlComponent[] { column });
        }

        /// <summary>
        /// 获取当前列集合
        /// </summary>
        /// <returns>列集合</returns>
        protected override Telremex.Data.Common.SelectColumnCollection GetColumns()
        {
            return column;
        }

        /// <summary>
        /// 获取该Select语句对象的提供程序。
        /// </summary>
        /// <returns>提供程序</returns>
        protected override ProviderName GetProviderName()
        {
            return ProviderName.SqlClient;
        }

        /// <summary>
        /// 获取SQL语句版本。
        /// </summary>
        /// <returns>SQL语句版本</returns>
        protected override object GetProviderVersion()
        {
            return version;
        }

        /// <summary>
        /// 设置SQL语句版本。
        /// </summary>
        /// <param name="value">SQL语句版本</param>
        protected override void SetProviderVersion(object value)
        {
            SqlServerVersion temp = (SqlServerVersion)value;
            if (version != temp)
            {
                version = temp;
                Changed = true;
            }
        }

        /// <summary>
        /// 添加子组件。
        /// </summary>
        /// <param name="component">子组件</param>
        protected override void AddComponent(ISqlComponent component)
        {
            Telremex.Data.SqlClient.Columns.SqlSelectColumnCollection subComponent = component as Telremex.Data.SqlClient.Columns.SqlSelectColumnCollection;
            if (subComponent != null)
            {
                if (column == component)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = CreateSqlSite(component);
                        Changed = true;
                    }
                    return;
                }
                if (column != null)
                {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
                column = component as Telremex.Data.SqlClient.Columns.SqlSelectColumnCollection;
                component.Site = CreateSqlSite(component);
                Changed = true;
                return;
            }
            ExceptionHelper.ThrowInvalidComponent("component", component);
        }

        /// <summary>
        /// 是否包含子组件。
        /// </summary>
        /// <param name="component">子组件</param>
        /// <returns>是否包含子组件</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && column == component;
        }

        /// <summary>
        /// 移除子组件。
        /// </summary>
        /// <param name="component">子组件</param>
        /// <returns>是否已移除子组件</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            if (component != null && column == component)
            {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            }
            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }
            return result;
        }

        /// <summary>
        /// 注册参数化查询的SQL模板。
        /// </summary>
        /// <param name="component">子组件</param>
        /// <param name="sql">参数化查询的SQL模板</param>
        /// <returns>是否成功</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = (column == component);
            if (result)
            {
                commandData.SqlText = sql;
            }
            return result;
        }

        /// <summary>
        /// 注册参数。
        /// </summary>
        /// <param name="component">子组件</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>是否成功</returns>
        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool result = (column == component);
            if (result)
            {
                commandData.Parameters.Clear();
                commandData.Parameters.AddRange(parameters);
            }
            return result;
        }

        /// <summary>
        /// 组件级SQL模板构造。
        /// </summary>
        /// <returns>成功与否</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                sqlBuilder.Clear();
                parameters.Clear();
                result = ((ISqlComponent)column).SqlBuilder();
                if (result)
                {
                    Telremex.Data.ISqlContainer container = GetSqlContainer();
                    sqlBuilder.Add("SELECT");
                    sqlBuilder.Add(commandData.SqlText);
                    parameters.AddRange(commandData.Parameters);
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlBuilder.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }
                Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 映射器级SQL模板构造。
        /// </summary>
        /// <returns>成功与否</returns>
        protected override bool MapperSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                sqlBuilder.Clear();
                parameters.Clear();
                result = ((ISqlComponent)column).SqlBuilder();
                if (result)
                {
                    sqlBuilder.Add("SELECT");
                    sqlBuilder.Add(commandData.SqlText);
                    parameters.AddRange(commandData.Parameters);
                }
                Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 创建列集合。
        /// </summary>
        private void InitializeSqlDesigner2()
        {
            new Telremex.Data.SqlClient.Columns.SqlSelectColumnCollection(this);
        }

        /// <summary>
        /// 初始化命令数据、参数集合与SQL模板构造器。
        /// </summary>
        private void InitializeComponent()
        {
            commandData = new CommandData();
            parameters = new ParameterCollection();
            sqlBuilder = new SqlTextBuilder();
        }

        /// <summary>
        /// 初始化SQL站点。
        /// </summary>
        private void InitializeSqlDesigner()
        {
            this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
        }
    }
}
