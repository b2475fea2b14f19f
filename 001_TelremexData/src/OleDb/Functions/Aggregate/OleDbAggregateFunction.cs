/*
 * Wraps a single-argument SQL aggregate call for the OleDb provider and renders it as
 * name(argument) AS alias, together with the argument's data parameters. Construction runs in a
 * fixed order: command-data buffers are created, then the name and argument are stored, then an
 * argument component is built (a column expression resolved through the referenced table
 * collection, or a typed value), and finally a return column is derived and given its own
 * component. Child components are created with this function as their container and hand their SQL
 * and parameters back through RegisterSql and RegisterParameter, which fill one of two CommandData
 * buffers. ComponentSqlBuilder builds the argument first and the return column second, then joins
 * both buffers and registers the result with the function's own container. The nested
 * ReturnColumnComponent contributes only an alias, prefixed with the owning function's name.
 */
namespace Telremex.Data.OleDb.Functions.Aggregate
{
    using System;
    using System.Collections.Generic;
    using System.Data.OleDb;
    using Telremex.Data.Common;
    using Telremex.Data.OleDb.Columns;
    using Telremex.Data.OleDb.Common;
    using Telremex.Data.OleDb.Expressions;
    using Telremex.Data.OleDb.Tables;

    /// <summary>
    /// 聚合函数。
    /// </summary>
    public abstract class OleDbAggregateFunction : AggregateFunction
    {
        /// <summary>
        /// 函数的参数。
        /// </summary>
        private object param;

        /// <summary>
        /// 参数构造体的命令数据。
        /// </summary>
        private CommandData callCommandData;

        /// <summary>
        /// 参数构造体。
        /// </summary>
        private ISqlComponent parameterComponent;

        /// <summary>
        /// 函数的返回对象。
        /// </summary>
        private object oleDbReturn;

        /// <summary>
        /// 函数的返回列构造体。
        /// </summary>
        private ColumnComponent returnComponent;

        /// <summary>
        /// 返回列构造体的命令数据。
        /// </summary>
        private CommandData oleDbReturnCommandData;

        /// <summary>
        /// 被引用的数据表集合。
        /// </summary>
        private OleDbSelectTableCollection oleDbTables;

        /// <summary>
        /// SQL语句的片段集合。
        /// </summary>
        private SqlTextBuilder sqlStringBuilder;

        /// <summary>
        /// SQL语句的数据参数集合。
        /// </summary>
        private ParameterCollection sqlParameterCollection;

        /// <summary>
        /// 指示是否为聚合函数。
        /// </summary>
        internal bool OLEDB_IsAggregateFunction
        {
            get
            {
                // Constant true for every instance and subclass, because the getter is not
                // virtual.
                return true;
            }
        }

        /// <summary>
        /// 获取函数的参数。
        /// </summary>
        internal object OLEDB_Parameter
        {
            get
            {
                return param;
            }
        }

        /// <summary>
        /// 获取函数的返回对象。
        /// </summary>
        internal object OLEDB_Return
        {
            get
            {
                return oleDbReturn;
            }
        }

        /// <summary>
        /// 获取或设置被引用的数据表集合。
        /// </summary>
        internal OleDbSelectTableCollection OLEDB_Tables
        {
            get
            {
                return oleDbTables;
            }
            set
            {
                if (oleDbTables != value)
                {
                    oleDbTables = value;
                    // Only a column argument is resolved against the tables; a value argument does
                    // not depend on them, so its component is kept. The slot is cleared first
                    // because AddComponent refuses a second argument component while one is held,
                    // and the component built for the new tables must take its place.
                    if (param is Column)
                    {
                        parameterComponent = null;
                        CreateParameterComponents();
                    }
                }
            }
        }

        /// <summary>
        /// 函数的名称。
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// 创建实例。
        /// </summary>
        /// <param name="name">函数的名称。</param>
        /// <param name="param">函数的参数。</param>
        /// <param name="container">指定的SQL容器。</param>
        public OleDbAggregateFunction(string name, object param, ISqlContainer container)
        {
            // The command-data buffers, text builder and parameter collection must exist before
            // any child component is created, because children register their SQL and parameters
            // into them.
            InitInstance();

            SetName(name);
            SetParameters(param);

            // Depends on param having been stored just above; the argument component is created
            // before the return column, the same order ComponentSqlBuilder later uses.
            CreateParameterComponents();

            // 初始化函数的返回列
            InitReturn();
            // InitReturn has to run first, since CreateReturnComponent throws unless oleDbReturn
            // already holds a Column.
            CreateReturnComponent();

            // The container is attached last, once both child components are in place.
            SetSqlContainer(container);
        }

        /// <summary>
        /// 创建实例。
        /// </summary>
        /// <param name="name">函数的名称。</param>
        /// <param name="param">函数的参数。</param>
        /// <param name="tables">被引用的数据表集合。</param>
        /// <param name="container">指定的SQL容器。</param>
        public OleDbAggregateFunction(string name, Column param, OleDbSelectTableCollection tables, ISqlContainer container)
        {
            InitInstance();

            SetName(name);
            // Stores the table collection together with the column, so CreateParameterComponents
            // can find the table or select expression that owns the column's schema.
            SetParameters(param, tables);

            CreateParameterComponents();

            // 初始化函数的返回列
            InitReturn();
            CreateReturnComponent();

            SetSqlContainer(container);
        }

        /// <summary>
        /// 获取DataFactory。
        /// </summary>
        /// <returns>DataFactory实例。</returns>
        protected override DataFactory GetDataFactory()
        {
            return Common.OleDbDataFactory.Instance;
        }

        /// <summary>
        /// 获取函数的SQL构造体集合。
        /// </summary>
        /// <returns>SQL构造体集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Empty slots are skipped, so the collection holds zero, one or two components, with
            // the argument first.
            List<ISqlComponent> components = new List<ISqlComponent>();

            if (parameterComponent != null)
            {
                components.Add(parameterComponent);
            }

            if (returnComponent != null)
            {
                components.Add(returnComponent);
            }

            return new SqlComponentCollection(components.ToArray());
        }

        /// <summary>
        /// 获取函数的名称。
        /// </summary>
        /// <returns>函数的名称。</returns>
        protected override string GetName()
        {
            return name;
        }

        /// <summary>
        /// 获取函数的参数。
        /// </summary>
        /// <returns>函数的参数。</returns>
        protected override object[] GetParameters()
        {
            // The function takes exactly one argument, so the array always has length one, even
            // when param is null.
            object[] parameters = new object[1];
            parameters[0] = param;
            return parameters;
        }

        /// <summary>
        /// 获取函数的参数组。
        /// </summary>
        /// <returns>函数的参数组。</returns>
        protected override ISqlComponent[] GetParameterComponents()
        {
            // Mirrors GetParameters with one slot holding the argument component, which is null
            // until a component has been added.
            ISqlComponent[] components = new ISqlComponent[1];
            components[0] = parameterComponent;
            return components;
        }

        /// <summary>
        /// 获取函数的返回对象。
        /// </summary>
        /// <returns>函数的返回对象。</returns>
        protected override object GetReturn()
        {
            return oleDbReturn;
        }

        /// <summary>
        /// 获取函数的返回列。
        /// </summary>
        /// <returns>函数的返回列。</returns>
        protected override ColumnComponent GetReturnComponent()
        {
            return returnComponent;
        }

        /// <summary>
        /// 设置函数的名称。
        /// </summary>
        /// <param name="name">函数的名称。</param>
        protected virtual void SetName(string name)
        {
            // String comparison is by value, so setting the same name again leaves Changed alone
            // and forces no rebuild.
            if (this.name != name)
            {
                this.name = name;
                Changed = true;
            }
        }

        /// <summary>
        /// 设置函数的参数。
        /// </summary>
        /// <param name="param">函数的参数。</param>
        protected virtual void SetParameters(object param)
        {
            // The != operator on object compares references, so an equal but distinct boxed value,
            // for example two separately boxed 5s, still counts as a change and sets Changed.
            if (this.param != param)
            {
                this.param = param;
                Changed = true;
            }
        }

        /// <summary>
        /// 设置函数的参数。
        /// </summary>
        /// <param name="param">函数的参数。</param>
        /// <param name="tables">被引用的数据表集合。</param>
        protected virtual void SetParameters(Column param, OleDbSelectTableCollection tables)
        {
            // The table collection is stored only together with a different column; passing the
            // same column again leaves both fields and Changed untouched.
            if (this.param != param)
            {
                this.param = param;
                oleDbTables = tables;

                Changed = true;
            }
        }

        /// <summary>
        /// 向SQL构造体集合中添加指定的构造体。
        /// </summary>
        /// <param name="component">指定的构造体。</param>
        /// <exception cref="SqlComponentException">指定的构造体为空，或者指定的构造体不能被添加到SQL构造体集合中。</exception>
        protected override void AddComponent(ISqlComponent component)
        {
            // Column expressions and values are the two kinds of argument component, and both
            // share the single argument slot.
            if (component is OleDbColumnExpressionComponent || component is OleDbValueComponent)
            {
                // Adding the component that already fills the slot only re-sites it, and only when
                // it has no site or is sited in another container; Changed is not touched.
                if (component == parameterComponent)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    if (parameterComponent != null)
                    {
                        // A different argument component while the slot is filled is refused, so
                        // the function never holds two arguments.
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    parameterComponent = component;
                    component.Site = CreateSqlSite(component);

                    Changed = true;
                }
            }
            else if (component is ReturnColumnComponent)
            {
                // Same rule as for the argument: the held return column is only re-sited, and a
                // second one is refused.
                if (component == returnComponent)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    if (returnComponent != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    returnComponent = component as ReturnColumnComponent;
                    component.Site = CreateSqlSite(component);

                    Changed = true;
                }
            }
            else
            {
                // Any other component type is refused, and the three accepted types are passed
                // along for the exception.
                Type[] types = new Type[] { typeof(OleDbColumnExpressionComponent), typeof(OleDbValueComponent), typeof(ReturnColumnComponent), };
                ExceptionHelper.ThrowInvalidComponentType("component", this, types);
            }
        }

        /// <summary>
        /// 指示指定的构造体是否包含在该SQL构造体中。
        /// </summary>
        /// <param name="component">指定的构造体。</param>
        /// <returns>如果包含在该SQL构造体中，则返回true，否则返回false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Compares by reference against both slots, so a null component returns true while
            // either slot is still empty.
            return (parameterComponent == component) || (returnComponent == component);
        }

        /// <summary>
        /// 从SQL构造体集合中删除指定的构造体。
        /// </summary>
        /// <param name="component">指定的构造体。</param>
        /// <returns>如果成功删除了指定的构造体，则返回true。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool isRemoved = false;
            if (component != null)
            {
                // Both owned components stay fixed for the life of the function, so removing
                // either throws; this function holds no other component, so any other one leaves
                // the method returning false.
                if ((parameterComponent == component) || (returnComponent == component))
                {
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }

                if (isRemoved)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    Changed = true;
                }
            }

            return isRemoved;
        }

        /// <summary>
        /// 向SQL容器注册指定构造体的SQL语句。
        /// </summary>
        /// <param name="component">指定的构造体。</param>
        /// <param name="sql">在当前数据库驱动下可以被执行的SQL语句。</param>
        /// <returns>如果已经向SQL容器注册了指定构造体的SQL语句，则返回true;否则返回false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool isRegistered = false;
            if (component != null)
            {
                // Called back by a child while it builds its SQL; the text goes into that child's
                // buffer for ComponentSqlBuilder to read, and a component that is neither child is
                // reported as not registered.
                if (parameterComponent == component)
                {
                    callCommandData.SqlText = sql;
                    isRegistered = true;
                }
                else if (returnComponent == component)
                {
                    oleDbReturnCommandData.SqlText = sql;
                    isRegistered = true;
                }
            }

            return isRegistered;
        }

        /// <summary>
        /// 向SQL容器注册指定构造体的数据参数。
        /// </summary>
        /// <param name="component">指定的构造体。</param>
        /// <param name="parameters">在当前数据库驱动下可以被执行的数据参数。</param>
        /// <returns>如果已经向SQL容器注册了指定构造体的数据参数，则返回true;否则返回false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool isRegistered = false;
            if (component != null)
            {
                if (parameterComponent == component)
                {
                    // Cleared before adding, so a rebuild replaces the earlier parameters instead
                    // of appending a second copy.
                    callCommandData.Parameters.Clear();
                    callCommandData.Parameters.AddRange(parameters);
                    isRegistered = true;
                }
                else if (returnComponent == component)
                {
                    oleDbReturnCommandData.Parameters.Clear();
                    oleDbReturnCommandData.Parameters.AddRange(parameters);
                    isRegistered = true;
                }
            }

            return isRegistered;
        }

        /// <summary>
        /// 构造当前构造体的SQL代码。
        /// </summary>
        /// <returns>如果已经成功地构造了当前构造体的SQL代码，则返回true;否则返回false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool isBuilt = false;
            // When nothing has changed, the SQL registered last time is still valid and the build
            // counts as successful.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                // Cleared so that text and parameters from an earlier build do not leak into this
                // one.
                sqlStringBuilder.Clear();
                sqlParameterCollection.Clear();

                // The argument is built first and the return column only if that succeeded, so a
                // failure in the argument leaves the return column unbuilt and isBuilt false. Each
                // child's build is what fills its CommandData buffer through RegisterSql and
                // RegisterParameter.
                isBuilt = parameterComponent.SqlBuilder();
                if (isBuilt)
                {
                    isBuilt = ((ISqlComponent)returnComponent).SqlBuilder();
                }

                if (isBuilt)
                {
                    // Example: name SUM, argument text T.PRICE and return alias SUM_PRICE_7 give
                    // the text SUM(T.PRICE) AS SUM_PRICE_7.
                    sqlStringBuilder.Add(name);
                    sqlStringBuilder.Add("(");
                    sqlStringBuilder.Add(callCommandData.SqlText);
                    sqlStringBuilder.Add(")");
                    sqlStringBuilder.Add(" ");
                    sqlStringBuilder.Add("AS");
                    sqlStringBuilder.Add(" ");
                    sqlStringBuilder.Add(oleDbReturnCommandData.SqlText);

                    // Argument parameters are placed before return-column parameters, matching the
                    // order their SQL appears in the text.
                    sqlParameterCollection.AddRange(callCommandData.Parameters);
                    sqlParameterCollection.AddRange(oleDbReturnCommandData.Parameters);

                    // Without a container the SQL is still built and Changed still cleared, but
                    // the text is registered nowhere.
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlStringBuilder.ToString());
                        container.RegisterParameter(this, sqlParameterCollection.ToArray());
                    }
                }

                // Changed is cleared only when the build succeeded, so a failed build is tried
                // again on the next call.
                if (isBuilt)
                {
                    Changed = false;
                }
            }
            else
            {
                isBuilt = true;
            }

            return isBuilt;
        }

        /// <summary>
        /// 创建该聚合函数的参数构造体。
        /// </summary>
        protected virtual void CreateParameterComponents()
        {
            if (param is Column)
            {
                Column column = param as Column;
                // The column's DataSchema selects the owning table or select expression from the
                // collection, and each of the two kinds needs its own
                // OleDbColumnExpressionComponent constructor. The new component is created with
                // this function as its container rather than being stored here.
                ISqlComponent expression = oleDbTables.FindTable(column.DataSchema);
                if (expression is SelectExpression)
                {
                    new OleDbColumnExpressionComponent(expression as SelectExpression, column, this);
                }
                else if (expression is TableComponent)
                {
                    new OleDbColumnExpressionComponent(expression as TableComponent, column, this);
                }
                else
                {
                    // A column whose schema matches no table or select expression in the
                    // collection cannot be referenced, so construction stops with an error naming
                    // the column and the schema.
                    throw new InvalidOperationException(string.Format(CodeMessages.ColumnNotAvailableInTableComponent, column.Name, column.DataSchema));
                }
            }
            else
            {
                // A non-column argument becomes a value component, typed with the mapper's default
                // OleDb type for the runtime type of param.
                OleDbType dataType = OleDbTypeMapper.Instance.GetDefaultOleDbType(param.GetType());
                new OleDbValueComponent(dataType, param, this);
            }
        }

        /// <summary>
        /// 创建该聚合函数的返回列。
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            // Only a Column can become a return column; any other return object ends construction
            // with an exception, so a subclass with a different InitReturn has to override this
            // method as well.
            if (oleDbReturn is Column)
            {
                new ReturnColumnComponent(oleDbReturn as Column, null, this);
            }
            else
            {
                throw new InvalidOperationException(string.Format(CodeMessages.OleDbAggregateFunction_MustOverrideCreateReturnComponent, oleDbReturn, this));
            }
        }

        /// <summary>
        /// 实例化该聚合函数所有必须的对象实例。
        /// </summary>
        protected virtual void InitInstance()
        {
            // Two separate buffers keep the argument's and the return column's SQL and parameters
            // apart until ComponentSqlBuilder joins them.
            callCommandData = new CommandData();
            oleDbReturnCommandData = new CommandData();
            sqlStringBuilder = new SqlTextBuilder();
            sqlParameterCollection = new ParameterCollection();
        }

        /// <summary>
        /// 初始化该聚合函数的返回对象。
        /// </summary>
        protected virtual void InitReturn()
        {
            // A column argument yields a return column taken from its Clone. A value argument has
            // no schema to take over, so a generic VarNumeric column named RETURN is made instead.
            if (param is Column)
            {
                Column column = (param as ICloneable).Clone() as Column;
                oleDbReturn = column;
            }
            else
            {
                Column column = new Column();
                column.SetName("RETURN");
                column.SetDbType(System.Data.DbType.VarNumeric);
                oleDbReturn = column;
            }
        }

        /// <summary>
        /// 聚合函数的返回列构造体。
        /// </summary>
        protected class ReturnColumnComponent : OleDbSelectColumn
        {
            /// <summary>
            /// 创建实例。
            /// </summary>
            /// <param name="schema">指定的列构式。</param>
            /// <param name="table">指定的数据表。</param>
            /// <param name="container">指定的SQL容器。</param>
            public ReturnColumnComponent(Column schema, OleDbSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {

            }

            /// <summary>
            /// 构造当前构造体的SQL代码。
            /// </summary>
            /// <returns>如果已经成功地构造了当前构造体的SQL代码，则返回true;否则返回false。</returns>
            protected override bool ComponentSqlBuilder()
            {
                // Registers only the alias and never any parameters, so the part after AS in the
                // function's SQL is the bare alias.
                bool isBuilt = false;
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, SqlAlias);
                    }

                    // There is no step here that can fail, so this build always reports success.
                    isBuilt = true;
                    Changed = false;
                }
                else
                {
                    isBuilt = true;
                }

                return isBuilt;
            }

            internal override string GetSqlAlias()
            {
                // Example: inside a function named SUM, a column named PRICE with UniqueID 7 gets
                // the alias SUM_PRICE_7; with an empty function name the prefix is dropped and the
                // alias becomes PRICE_7.
                string functionName = OLEDB_GetFunctionName();
                if (string.IsNullOrEmpty(functionName))
                {
                    return string.Format("{0}_{1}", Name, ColumnSchema.UniqueID);
                }
                else
                {
                    return string.Format("{0}_{1}_{2}", functionName, Name, ColumnSchema.UniqueID);
                }
            }

            internal virtual string OLEDB_GetFunctionName()
            {
                string name = string.Empty;

                // A container that is not an OleDbAggregateFunction gives an empty name, which
                // GetSqlAlias treats as having no prefix.
                OleDbAggregateFunction owner = GetSqlContainer() as OleDbAggregateFunction;
                if (owner != null)
                {
                    name = owner.GetName();
                }

                return name;
            }
        }
    }
}
