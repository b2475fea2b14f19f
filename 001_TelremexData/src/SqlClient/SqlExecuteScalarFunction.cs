/*
 * Runs a SQL Server scalar user-defined function through a container that holds at most one
 * SqlScalarUserDefinedFunction component. The component's SQL text and parameters arrive through
 * RegisterSql and RegisterParameter and are staged in commandData. The two builders then put
 * "EXECUTE" before that text and copy the parameters into commandSqlText and commandParameters,
 * rebuilding only while Changed is set. ExecuteScalar builds through MapperSqlBuilder, runs the
 * command on a new SqlConnection, and stores the output parameter named by the function's
 * ReturnValueComponent into a Return added to the DataScalar result.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telremex.Data.Common;
using Telremex.Data.SqlClient;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Functions.User;

namespace Telremex.Data.SqlClient
{
    public sealed class SqlExecuteScalarFunction : ExecuteScalarFunction
    {
        /// <summary>
        /// Parameters of the last successful build; cleared and refilled on every rebuild and
        /// attached to each SqlCommand in ExecuteScalar.
        /// </summary>
        private ParameterCollection commandParameters;
        private SqlTextBuilder commandSqlText;
        /// <summary>
        /// Staging area filled only by RegisterSql and RegisterParameter for the held component;
        /// the builders read it right after calling the component's SqlBuilder.
        /// </summary>
        private CommandData commandData;
        /// <summary>
        /// The only component slot; assigned only in AddComponent and set to null in
        /// RemoveComponent.
        /// </summary>
        private IScalarFunction ScalarUserDefinedFunctionComponent;

        public SqlExecuteScalarFunction(object dataSchema)
            : this(dataSchema, SqlServerVersion.Sql2005)
        {
        }

        /// <summary>
        /// Field initializers run before constructor bodies, so the Sql2005 chain reaches
        /// SetProviderVersion with an equal value and Changed is left alone.
        /// </summary>
        private SqlServerVersion providerVersion = SqlServerVersion.Sql2005;

        public SqlExecuteScalarFunction(object dataSchema, SqlServerVersion version)
        {
            // The builders and commandData must exist before any RegisterSql or RegisterParameter
            // call, because both write into commandData.
            InitializeComponent();
            SetProviderVersion(version);
            InitializeSqlComponent();
            AddTaskAction(dataSchema);
        }

        public SqlExecuteScalarFunction(object dataSchema, SqlServerVersion version, string connectionString)
        {
            InitializeComponent();
            SetProviderVersion(version);
			// Setting the connection string here keeps GetConnectionString from falling back to
			// the component's connection string, which it uses only when this one is empty.
			SetConnectionString(connectionString);
            InitializeSqlComponent();
            AddTaskAction(dataSchema);
        }

        /// <summary>
        /// Skips InitializeComponent, InitializeSqlComponent and AddTaskAction, so the builders,
        /// site and component are all left unset.
        /// </summary>
        internal SqlExecuteScalarFunction() {}

        #region ExecuteScalarFunction Members

        #region Execute ExecuteScalarFunction

        /// <summary>
        /// 执行标量函数。
        /// </summary>
        /// <returns>标量函数的返回结果。</returns>
        public override DataScalar ExecuteScalar()
        {
            // The as cast yields null when the slot is empty or holds another IScalarFunction
            // type.
            SqlScalarUserDefinedFunction function = ScalarUserDefinedFunctionComponent as SqlScalarUserDefinedFunction;

            if (function == null)
            {
                ExceptionHelper.ThrowInvalidComponentType("Function", this, typeof(SqlScalarUserDefinedFunction));
            }

            DataScalar result = new DataScalar();

            SqlValueComponent value = null;
            Return returns = null;

            // When Changed is false this returns true without rebuilding, so the command reuses
            // the text and parameters from the previous build.
            if (MapperSqlBuilder())
            {
                // A new connection is created and disposed on every call, so it is always Closed
                // at the State check and Open runs each time.
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(commandSqlText.ToString(), connection))
                    {
                        try
                        {
                            foreach (IDataParameter parameter in commandParameters)
                            {
                                command.Parameters.Add(parameter);
                            }

                            if (connection.State == ConnectionState.Closed)
                            {
                                connection.Open();
                            }

                            // The scalar result of ExecuteScalar is discarded; the function's
                            // value is read from the output parameter below.
                            command.ExecuteScalar();

                            if (function != null && function.Return != null && function.ReturnValueComponent != null)
                            {
                                // If Clone returns something that is not a Return, the as cast
                                // gives null and nothing is added to ReturnCol.
                                returns = ((ICloneable)function.Return).Clone() as Return;
                                value = function.ReturnValueComponent;

                                if (returns != null)
                                {
                                    // The output parameter is looked up by the name the function's
                                    // ReturnValueComponent supplies, so that name must match a
                                    // parameter registered through RegisterParameter; the value is
                                    // read only after ExecuteScalar has run.
                                    returns.Value = command.Parameters[value.ParameterName].Value;
                                    result.ReturnCol.Add(returns);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Every exception in the try block, including failures from Open or a
                            // missing parameter name, is passed to ThrowExecuteFailed.
                            ExceptionHelper.ThrowExecuteFailed(exception);
                        }
                        finally
                        {
                            // SqlClient rejects a parameter already held by another
                            // SqlParameterCollection, so the shared parameter objects are detached
                            // here to allow the next call to add them again.
                            command.Parameters.Clear();
                        }
                    }
                }
            }
            else
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }

            // ReturnCol stays empty when the function has no Return or ReturnValueComponent.
            return result;
        }

        #endregion

        #endregion

        #region SqlComponentContainer Members

        #region GetMethod

        /// <summary>
        /// 获取连接字符串。
        /// </summary>
        /// <returns>连接字符串。</returns>
        protected override string GetConnectionString()
        {
            // The fallback writes the component's connection string into the base, so later calls
            // return that stored value even if the component's string changes.
            if (String.IsNullOrEmpty(base.GetConnectionString()) && ScalarUserDefinedFunctionComponent is SqlScalarUserDefinedFunction)
            {
                base.SetConnectionString(((SqlScalarUserDefinedFunction)ScalarUserDefinedFunctionComponent).ConnectionString);
            }

            return base.GetConnectionString();
        }

        /// <summary>
        /// 获取数据工厂。
        /// </summary>
        /// <returns>数据工厂。</returns>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 获取组件集合。
        /// </summary>
        /// <returns>组件集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Always a one-element collection, which holds null when no component has been added.
            return new SqlComponentCollection(
                new ISqlComponent[] 
                {
                    ScalarUserDefinedFunctionComponent
                });
        }

        /// <summary>
        /// 获取提供程序名称。
        /// </summary>
        /// <returns>提供程序名称。</returns>
        protected override ProviderName GetProviderName()
        {
            return ProviderName.SqlClient;
        }

        /// <summary>
        /// 获取提供程序版本。
        /// </summary>
        /// <returns>提供程序版本。</returns>
        protected override object GetProviderVersion()
        {
            return providerVersion;
        }

        /// <summary>
        /// 获取标量函数实例。
        /// </summary>
        /// <returns>标量函数实例。</returns>
        protected override IScalarFunction GetScalarFunctionComponent()
        {
            return ScalarUserDefinedFunctionComponent;
        }

        #endregion

        #region SetMethod

        /// <summary>
        /// 设置提供程序版本。
        /// </summary>
        /// <param name="value">提供程序版本。</param>
        protected override void SetProviderVersion(object value)
        {
            // Unboxing throws NullReferenceException for null and InvalidCastException for an
            // unrelated boxed type.
            SqlServerVersion version = (SqlServerVersion)value;

            // Changed is set only for a real change, so passing the current version does not
            // trigger a rebuild.
            if (providerVersion != version)
            {
                providerVersion = version;
                Changed = true;
            }
        }

        #endregion

        #region ContainerMethod

        /// <summary>
        /// 添加 SqlComponentContainer 中的 SqlComponent。
        /// </summary>
        /// <param name="component">要添加的 SqlComponent。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is SqlScalarUserDefinedFunction)
            {
                // Adding the held component again only re-sites it when its site is missing or
                // belongs to another container; Changed stays as it is.
                if (ScalarUserDefinedFunctionComponent == component)
                {
                    if (component.Site == null || !ReferenceEquals(component.Site.Container, this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    // The container has a single slot, so a second, different function goes to
                    // ThrowComponentExists.
                    if (ScalarUserDefinedFunctionComponent != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    ScalarUserDefinedFunctionComponent = component as IScalarFunction;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// 组件是否存在组件集合中。
        /// </summary>
        /// <param name="component">要判断的组件。</param>
        /// <returns>true 或 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // The null check keeps null from matching an empty slot.
            return (component != null && component == ScalarUserDefinedFunctionComponent);
        }

        /// <summary>
        /// 从集合中移除组件。
        /// </summary>
        /// <param name="component">要移除的组件。</param>
        /// <returns>true 或 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            // Null returns false without error; a component other than the held one goes to
            // ThrowComponentNotFound.
            if (component != null && component == ScalarUserDefinedFunctionComponent)
            {
                result = true;
            }
            else if (component != null)
            {
                ExceptionHelper.ThrowComponentNotFound(component);
            }

            if (result)
            {
                // After removal the slot is null, so ExecuteScalar's type check finds no
                // SqlScalarUserDefinedFunction.
                ScalarUserDefinedFunctionComponent = null;

                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return result;
        }
        
        #endregion

        #region CommandMethod

        /// <summary>
        /// 注册 SqlComponent 的 SqlText。
        /// </summary>
        /// <param name="component">SqlComponent。</param>
        /// <param name="sql">SqlText。</param>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Registrations from any component other than the held one are ignored and reported as
            // false.
            bool result = ScalarUserDefinedFunctionComponent == component;

            if (result)
            {
                commandData.SqlText = sql;
            }

            return result;
        }

        /// <summary>
        /// 注册 SqlComponent 的 DbParameter。
        /// </summary>
        /// <param name="component">SqlComponent。</param>
        /// <param name="parameters">DbParameter。</param>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = ScalarUserDefinedFunctionComponent == component;

            if (result)
            {
                // Registration replaces rather than appends: registering two parameters and then
                // one leaves only the one.
                commandData.Parameters.Clear();
                commandData.Parameters.AddRange(parameters);
            }

            return result;
        }
        #endregion

        #region SqlBuilder

        /// <summary>
        /// 组件生成器
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            // Builds the same way as MapperSqlBuilder, then also hands the built text and
            // parameters up to the parent container.
            bool result = false;

            if (Changed)
            {
                commandSqlText.Clear();
                commandParameters.Clear();

                result = ScalarUserDefinedFunctionComponent.SqlBuilder();

                if (result)
                {
                    ISqlContainer container = GetSqlContainer();

                    commandSqlText.Add("EXECUTE");
                    commandSqlText.Add(commandData.SqlText);
                    commandParameters.AddRange(commandData.Parameters.ToArray());

                    // Without a parent container the build is kept only in this object's builders.
                    if (container != null)
                    {
                        container.RegisterSql(this, commandSqlText.ToString());
                        container.RegisterParameter(this, commandParameters.ToArray());
                    }
                }

                // Changed is reset only when SqlBuilder succeeds, so a failed build is redone on
                // the next call.
                Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 映射组件生成器
        /// </summary>
        protected override bool MapperSqlBuilder()
        {
            // Used by ExecuteScalar; it builds locally and registers nothing with a parent
            // container.
            bool result = false;

            if (Changed)
            {
                commandSqlText.Clear();
                commandParameters.Clear();

                result = ScalarUserDefinedFunctionComponent.SqlBuilder();

                if (result)
                {
                    commandSqlText.Add("EXECUTE");
                    commandSqlText.Add(commandData.SqlText);
                    commandParameters.AddRange(commandData.Parameters.ToArray());
                }

                Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }
        #endregion

        #endregion

		/// <summary>
		/// The new instance is not stored here; the slot is filled only when the component is
		/// passed to AddComponent.
		/// </summary>
		private void AddTaskAction(object dataSchema)
        {
            new SqlScalarUserDefinedFunction(dataSchema, this);
        }

        private void InitializeComponent()
        {
            commandSqlText = new SqlTextBuilder();
            commandParameters = new ParameterCollection();
            commandData = new CommandData();
        }

        private void InitializeSqlComponent()
        {
            // The site is created through the SqlDataFactory singleton with this object as
            // container, after the version and connection string are already set.
            SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));
        }
    }
}
