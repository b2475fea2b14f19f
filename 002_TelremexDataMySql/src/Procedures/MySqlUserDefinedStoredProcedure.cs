/*
 * Builds a MySQL stored-procedure entity from a schema object. It keeps the parameter-list
 * component and an optional return-value component, and the result sets the call is expected to
 * return. InitInstance creates the working buffers, InitParameters fills the parameter list, and
 * the constructor then collects result-set columns into tableResults, which must already exist.
 * Child components send their SQL and parameters back through RegisterSql and RegisterParameter
 * into separate CommandData objects. ComponentSqlBuilder then joins the procedure name with the
 * parameter text and passes it to the container, rebuilding only while Changed is set.
 */
using System.Collections.Generic;
using System.Data;
using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql.Procedures
{
    /// <summary>
    /// 此類提供获取MySQL存储过程的实体的实现。
    /// </summary>
    public class MySqlUserDefinedStoredProcedure : UserDefinedStoredProcedure
    {
        /// <summary>
        /// Receives the SQL text and parameters produced by the parameter-list component;
        /// ComponentSqlBuilder reads both when it assembles the call.
        /// </summary>
        private CommandData innerCommandData;

        private MySqlUserDefinedStoredProcedure.ParameterCollectionComponent parameterCollection;

        private MySqlSpTableResultCollection tableResults;

        /// <summary>
        /// Receives the return-value component's SQL and parameters; it is created lazily the first
        /// time a return value is added.
        /// </summary>
        private CommandData commandReturn;

        private ISqlComponent returnValue;

        private SqlTextBuilder translateResult;

        private ParameterCollection parameterList;

        /// <summary>
        /// Becomes true in InitParameters as soon as any parameter is Output or InputOutput, and
        /// stays false when there are none.
        /// </summary>
        internal bool hasOutputParameter;

        /// <summary>
        /// 获取存储过程返回的结果集。
        /// </summary>
        public MySqlSpTableResultCollection TableResults
        {
            // Goes through the virtual GetTableResultCollection, so a subclass that overrides it
            // changes what callers see here.
            get
            {
                return this.GetTableResultCollection();
            }
        }

        internal bool HasTableResult
        {
            // True only when InitTableResults found at least one column set, either on the schema
            // itself or on a return-table field.
            get
            {
                return this.tableResults.Count > 0;
            }
        }

        internal IEnumerable<ISqlComponent> OutputParameterComponents
        {
            get
            {
                return this.parameterCollection.GetOutputParameterComponents();
            }
        }

        internal ISqlComponent ReturnValue
        {
            get
            {
                return this.returnValue;
            }
        }

        /// <summary>
        /// 创建MySQL存储过程的实体实例。
        /// </summary>
        /// <param name="dataSchema">描述实体的原型对象。</param>
        /// <param name="container">SQL语句的容器。</param>
        public MySqlUserDefinedStoredProcedure(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
            this.InitTableResults();
        }

        /// <summary>
        /// 获取实体类型的配置信息。
        /// </summary>
        /// <returns>实体类型的配置信息。</returns>
        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// 获取实体自身构成的SQL语句部分组件的集合。
        /// </summary>
        /// <returns>实体自身构成的SQL语句部分组件的集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The parameter list comes first and the return value second; returnValue is null when
            // no return value was added.
            ISqlComponent[] items = new ISqlComponent[]
            {
                parameterCollection,
                returnValue
            };
            return new SqlComponentCollection(items);
        }

        /// <summary>
        /// 获取在实例化实体时需要验证属性Component的成员变量。
        /// </summary>
        /// <returns>在实例化实体时需要验证属性Component的成员变量。</returns>
        protected override ParameterComponent[] GetParameterComponents()
        {
            // These are the parameter components the base class validates when the entity is
            // instantiated.
            return this.parameterCollection.ParameterComponents;
        }

        /// <summary>
        /// 获取描述参数列表的组件。
        /// </summary>
        /// <returns>描述参数列表的组件。</returns>
        protected virtual MySqlUserDefinedStoredProcedure.ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return this.parameterCollection;
        }

        /// <summary>
        /// 获取存储过程返回的结果集。
        /// </summary>
        /// <returns>存储过程返回的结果集。</returns>
        protected virtual MySqlSpTableResultCollection GetTableResultCollection()
        {
            return this.tableResults;
        }

        /// <summary>
        /// 添加SQL语句的组件。
        /// </summary>
        /// <param name="component">SQL语句的组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only two component kinds are accepted, and anything else raises an invalid-component
            // exception.
            if (component is MySqlUserDefinedStoredProcedure.ParameterCollectionComponent)
            {
                // Adding the instance that is already held does nothing, so Changed is not raised
                // and no rebuild is forced.
                if (this.parameterCollection != component)
                {
                    this.parameterCollection = component as MySqlUserDefinedStoredProcedure.ParameterCollectionComponent;
                    component.Site = this.CreateSqlSite(component);
                    Changed = true;
                }
            }
            else if (component is MySqlValueComponent)
            {
                // A new return-value component replaces the previous one and gets a site bound to
                // this container.
                if (this.returnValue != component)
                {
                    this.returnValue = component;
                    this.returnValue.Site = this.CreateSqlSite(this.returnValue);
                    (this.returnValue as MySqlValueComponent).Direction = ParameterDirection.Output;
                    // Later replacements reuse the existing CommandData, so it is allocated only
                    // once.
                    if (this.commandReturn == null)
                    {
                        this.commandReturn = new CommandData();
                    }
                    Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// 判断是否存在一个SQL语句的组件。
        /// </summary>
        /// <param name="component">SQL语句的组件。</param>
        /// <returns>判断是否存在一个SQL语句的组件。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Matches by reference against the two held components, and a null argument is never
            // contained.
            return component != null && (this.parameterCollection == component || this.returnValue == component);
        }

        /// <summary>
        /// 移除SQL语句的组件。
        /// </summary>
        /// <param name="component">SQL语句的组件。</param>
        /// <returns>表示移除是否成功的布尔值。返回true代表移除成功，返回false代表移除失败。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool rv = false;
            if (this.parameterCollection == component)
            {
                this.parameterCollection = null;
                rv = true;
            }
            else if (this.returnValue == component)
            {
                this.returnValue = null;
                rv = true;
            }
            // The removed component's site is detached, and Changed makes the next
            // ComponentSqlBuilder call regenerate the SQL without it.
            if (rv)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }
            return rv;
        }

        /// <summary>
        /// 将SQL文本注册到数据适配器上。
        /// </summary>
        /// <param name="component">SQL语句的组件。</param>
        /// <param name="sql">SQL文本。</param>
        /// <returns>表示注册是否成功的布尔值。返回true代表注册成功，返回false代表注册失败。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool rv = false;
            // Routes a child's SQL to the buffer that belongs to it; a component this entity does
            // not hold gets false and nothing is stored.
            if (this.parameterCollection == component)
            {
                innerCommandData.SqlText = sql;
                rv = true;
            }
            else if (this.returnValue == component)
            {
                commandReturn.SqlText = sql;
                rv = true;
            }
            return rv;
        }

        /// <summary>
        /// 将SQL参数注册到数据适配器上。
        /// </summary>
        /// <param name="component">SQL语句的组件。</param>
        /// <param name="parameters">SQL参数。</param>
        /// <returns>表示注册是否成功的布尔值。返回true代表注册成功，返回false代表注册失败。</returns>
        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool rv = false;
            if (this.parameterCollection == component)
            {
                // Clearing first keeps repeated builds from piling up duplicate parameters.
                innerCommandData.Parameters.Clear();
                innerCommandData.Parameters.AddRange(parameters);
                rv = true;
            }
            else if (this.returnValue == component)
            {
                commandReturn.Parameters.Clear();
                commandReturn.Parameters.AddRange(parameters);
                rv = true;
            }
            return rv;
        }

        /// <summary>
        /// 在此方法中将实现方法SqlBuilder的逻辑。
        /// </summary>
        /// <returns>表示是否成功生成SQL语句的布尔值。返回true，代表成功地生成了SQL语句。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool rv = false;
            // When nothing changed since the last successful build, this returns true and leaves
            // the previously registered SQL in place.
            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                ISqlComponent parameters = this.GetParameterCollectionComponent();
                // The buffers are reset before rebuilding so text from an earlier build is not
                // appended to.
                translateResult.Clear();
                parameterList.Clear();
                // The return value is built first; with no return value the step counts as
                // successful and the parameter list is still built.
                if (returnValue != null)
                {
                    rv = returnValue.SqlBuilder();
                }
                else
                {
                    rv = true;
                }
                if (rv)
                {
                    // Building the parameter list makes it call RegisterSql and RegisterParameter,
                    // which fill innerCommandData used just below.
                    rv = parameters.SqlBuilder();
                }
                #region Get T-SQL

                if (rv)
                {
                    // The call text is the procedure name followed by the parameter-list text
                    // produced by the child component.
                    translateResult.Add(GetName());
                    translateResult.Add(innerCommandData.SqlText);
                    parameterList.AddRange(innerCommandData.Parameters.ToArray());
                    // Without a container the text is still assembled in translateResult but is
                    // registered nowhere.
                    if (container != null)
                    {
                        container.RegisterSql(this, translateResult.ToString());
                        container.RegisterParameter(this, parameterList.ToArray());
                    }
                }
                #endregion
                // Changed is reset only when building succeeded, so a failed build is retried on
                // the next call.
                Changed = !rv;
            }
            else
            {
                rv = true;
            }
            return rv;
        }

        /// <summary>
        /// 初始化实体的实例。
        /// </summary>
        protected override void InitInstance()
        {
            // The buffers below are used by InitTableResults and ComponentSqlBuilder, so they must
            // exist before either runs.
            base.InitInstance();
            innerCommandData = new CommandData();
            tableResults = new MySqlSpTableResultCollection();
            translateResult = new SqlTextBuilder();
            parameterList = new ParameterCollection();
        }

        /// <summary>
        /// 初始化存储过程相关的参数信息。
        /// </summary>
        protected override void InitParameters()
        {
            base.InitParameters();
            // The new component is not assigned here; parameterCollection is set only through
            // AddComponent, so the loop below relies on this component having been handed to
            // AddComponent by then.
            new ParameterCollectionComponent(true, this);
            hasOutputParameter = false;
            foreach (Parameter param in GetParameters())
            {
                parameterCollection.Add(param);
                // Once a parameter sets the flag, later ones are not checked; for parameters In,
                // Output, In the flag turns true on the second and stays true.
                if (!hasOutputParameter)
                {
                    hasOutputParameter = (param.ParameterDirection == ParameterDirection.InputOutput || param.ParameterDirection == ParameterDirection.Output);
                }
            }
        }

        /// <summary>
        /// 初始化返回的结果集。
        /// </summary>
        protected virtual void InitTableResults()
        {
            object dataSchema = GetDataSchema();
            Dictionary<string, ColumnFieldInfo> columns = GetDataFactory().FunctionFactory.GetColumnFieldInfos(dataSchema);
            Dictionary<string, ReturnTableFieldInfo> returnTableFields = GetDataFactory().FunctionFactory.GetReturnTableFieldInfos(dataSchema);
            Column column = null;
            MySqlSpTableResult table = null;
            object leaf = null;

            // Columns declared on the schema itself form one result set keyed by the schema
            // object, and they add none if the schema has no column fields.
            if (columns.Count > 0)
            {
                table = new MySqlSpTableResult();
                foreach (ColumnFieldInfo columnField in columns.Values)
                {
                    // Field values that are not a Column (including null) are skipped rather than
                    // rejected.
                    column = columnField.FieldInfo.GetValue(dataSchema) as Column;
                    if (column != null)
                    {
                        table.Columns.Add(column);
                    }
                }
                tableResults.Add(dataSchema, table);
            }

            // Each return-table field adds its own result set keyed by the field's value. For
            // example, a schema with two Column fields and one return-table field holding a table
            // with three columns gives two entries, the schema with 2 columns and the table with
            // 3.
            foreach (ReturnTableFieldInfo returnTableField in returnTableFields.Values)
            {
                leaf = returnTableField.FieldInfo.GetValue(dataSchema);
                if (GetDataFactory().TableFactory.IsValidType(leaf))
                {
                    columns = GetDataFactory().TableFactory.GetColumnFieldInfos(leaf);
                    table = new MySqlSpTableResult();
                    foreach (ColumnFieldInfo columnField in columns.Values)
                    {
                        column = columnField.FieldInfo.GetValue(leaf) as Column;
                        if (column != null)
                        {
                            table.Columns.Add(column);
                        }
                    }
                    tableResults.Add(leaf, table);
                }
                else
                {
                    // A return-table field whose value the table factory does not accept as a
                    // valid table type aborts initialization with an exception naming the field.
                    ExceptionHelper.ThrowAttributeNotApplied(typeof(ReturnTableAttribute), returnTableField.Name, typeof(TableAttribute));
                }
            }
        }

        /// <summary>
        /// 描述存储过程参数列表的組件类。
        /// </summary>
        protected class ParameterCollectionComponent : MySqlParameterCollectionComponent
        {
            /// <summary>
            /// 创建存储过程参数列表的组件。
            /// </summary>
            /// <param name="usingCurveBracket">解析名称时是否忽略扩号。</param>
            /// <param name="container">SQL语句的容器。</param>
            public ParameterCollectionComponent(bool usingCurveBracket, ISqlContainer container)
                : base(usingCurveBracket, container)
            {
                // Setting FixedName marks the name of this parameter list as fixed; the base
                // component decides how that is used.
                FixedName = true;
            }
        }
    }
}
