/*
 * Builds the SQL fragment for one Oracle aggregate call, shaped as name(argument), an optional
 * window clause, then AS and an alias, from at most three child components: an argument (a column
 * expression or a bound value), an OracleOver window and a return column. Child components report
 * their SQL and parameters back through RegisterSql and RegisterParameter, which keep them in one
 * CommandData per slot. ComponentSqlBuilder builds each child in turn, joins the stored texts and
 * parameters, and registers the result with its own container. The Changed flag marks when a
 * rebuild is needed, and the window is created lazily on first access to Over.
 */
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Expressions;
using Telremex.Data.OracleClient.Tables;
using Oracle.DataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;

namespace Telremex.Data.OracleClient.Functions.Aggregate
{
    /// <summary>
    /// 用于 SQL 语句的 Oracle 数据库聚合函数组件
    /// </summary>
    public abstract class OracleAggregateFunction : AggregateFunction
    {
        #region 字段

        /// <summary>
        /// 参数控件
        /// </summary>
        private object parameter = null;
        /// <summary>
        /// 聚合函数参数语句
        /// </summary>
        private CommandData parameterCommand = new CommandData();
        /// <summary>
        /// 聚合函数参数组件
        /// </summary>
        private ISqlComponent parameterComponent = null;
        /// <summary>
        /// 返回控件
        /// </summary>
        private object returnObject = null;
        /// <summary>
        /// 返回值组件
        /// </summary>
        private ColumnComponent returnComponent = null;
        /// <summary>
        /// 返回值语句
        /// </summary>
        private CommandData returnCommand = new CommandData();
        /// <summary>
        /// Oracle 数据库 SELECT 表组件集合
        /// </summary>
        private OracleSelectTableCollection tables = null;
        /// <summary>
        /// SQL 语句文本
        /// </summary>
        private SqlTextBuilder text = new SqlTextBuilder();
        /// <summary>
        /// 参数列表
        /// </summary>
        private ParameterCollection parameters = new ParameterCollection();
        /// <summary>
        /// 窗口组件
        /// </summary>
        private Over over = null;
        /// <summary>
        /// 窗口语句
        /// </summary>
        private CommandData overCommand = new CommandData();
        /// <summary>
        /// 聚合函数名称
        /// </summary>
        private string name = string.Empty;

        #endregion

        #region 属性

        /// <summary>
        /// 窗口组件
        /// </summary>
        /// <returns>Oracle 数据库 SQL 语句窗口口组件</returns>
        public new OracleOver Over
        {
            get
            {
                // The as-cast yields null if an override of GetOverComponent returns a window that
                // is not an OracleOver.
                return this.GetOverComponent() as OracleOver;
            }
        }

        /// <summary>
        /// 是否需要创建参数组件
        /// </summary>
        internal bool NeedCreateParameterComponent
        {
            get
            {
                // Reading this property goes through Over, so the first read also creates the
                // window component.
                return this.Over.CanBuild;
            }
        }
        /// <summary>
        /// 聚合函数参数控件
        /// </summary>
        internal object Parameter
        {
            get
            {
                return this.parameter;
            }
        }
        /// <summary>
        /// 返回控件
        /// </summary>
        internal object Return
        {
            get
            {
                return this.returnObject;
            }
        }
        /// <summary>
        /// Oracle 数据库 SELECT 表组件集合
        /// </summary>
        internal OracleSelectTableCollection Tables
        {
            get
            {
                return this.tables;
            }
            set
            {
                // Assigning the same collection again does nothing, so no rebuild is triggered.
                if (this.tables != value)
                {
                    this.tables = value;
                    // A value argument does not depend on tables, so only a column argument has
                    // its expression rebuilt against the new collection.
                    if (this.parameter is Column)
                    {
                        // The slot is cleared first because AddComponent throws when a different
                        // argument component is already held.
                        this.parameterComponent = null;
                        this.Changed = true;
                        this.CreateParameterComponents();
                    }
                }
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 使用指定的名称、参数初始化 Oracle 数据库 SQL 语句聚合函数组件
        /// </summary>
        /// <param name="name">指定的名称</param>
        /// <param name="param">指定的参数</param>
        /// <param name="container">SQL 语句容器</param>
        public OracleAggregateFunction(string name, object param, ISqlContainer container)
        {
            // The order matters. The name comes before the components because the return column's
            // alias reads it through GetName. InitReturn needs the parameter already set, and
            // CreateReturnComponent needs InitReturn's column.
            this.InitInstance();
            this.SetName(name);
            // With this overload no tables are set, so a Column argument makes
            // CreateParameterComponents return without an argument component until Tables is
            // assigned.
            this.SetParameters(param);
            this.CreateParameterComponents();
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }

        /// <summary>
        /// 使用指定的名称、参数、集合初始化 Oracle 数据库 SQL 语句聚合函数组件
        /// </summary>
        /// <param name="name">指定的名称</param>
        /// <param name="param">指定的参数</param>
        /// <param name="tables">Oracle 数据库 SELECT 表组件集合</param>
        /// <param name="container">SQL 语句容器</param>
        public OracleAggregateFunction(string name, Column param, OracleSelectTableCollection tables, ISqlContainer container)
        {
            this.InitInstance();
            this.SetName(name);
            // The column and its tables are stored together so CreateParameterComponents can
            // resolve the column's table straight away.
            this.SetParameters(param, tables);
            this.CreateParameterComponents();
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }

        #endregion

        #region 函数

        /// <summary>
        /// 获取数据工厂
        /// </summary>
        /// <returns>数据工厂</returns>
        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }
        /// <summary>
        /// 获取完整的 SQL 语句组件集合
        /// </summary>
        /// <returns>SQL 语句组件集合</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The order argument, window, return matches the order of the parts in the finished
            // SQL, and empty slots are skipped.
            List<ISqlComponent> list = new List<ISqlComponent>();
            if (this.parameterComponent != null)
            {
                list.Add(this.parameterComponent);
            }
            if (this.over != null)
            {
                list.Add(this.over);
            }
            if (this.returnComponent != null)
            {
                list.Add(this.returnComponent);
            }
            return new SqlComponentCollection(list.ToArray());
        }
        /// <summary>
        /// 获取聚合函数名称
        /// </summary>
        /// <returns>聚合函数名称</returns>
        protected override string GetName()
        {
            return this.name;
        }
        /// <summary>
        /// 获取聚合函数参数
        /// </summary>
        /// <returns>聚合函数参数</returns>
        protected override object[] GetParameters()
        {
            // The single element is null when no argument was given.
            return new object[] { this.parameter };
        }
        /// <summary>
        /// 获取参数的组件
        /// </summary>
        /// <returns>参数的组件</returns>
        protected override ISqlComponent[] GetParameterComponents()
        {
            // The element can be null, for example when a column argument had no tables to resolve
            // against.
            return new ISqlComponent[] { this.parameterComponent };
        }
        /// <summary>
        /// 获取聚合函数返回类型
        /// </summary>
        /// <returns>聚合函数返回类型</returns>
        protected override object GetReturn()
        {
            return this.returnObject;
        }
        /// <summary>
        /// 获取返回类型的组件
        /// </summary>
        /// <returns>返回类型的组件</returns>
        protected override ColumnComponent GetReturnComponent()
        {
            return this.returnComponent;
        }
        /// <summary>
        /// 获取聚合函数窗口组件
        /// </summary>
        /// <returns>聚合函数窗口组件</returns>
        protected virtual Over GetOverComponent()
        {
            // The window is created only when first asked for, so a function that never uses Over
            // carries no window.
            if (this.over == null)
            {
                this.CreateOverComponent();
            }
            return this.over;
        }
        /// <summary>
        /// 设置聚合函数名称
        /// </summary>
        /// <param name="name">聚合函数名称</param>
        protected virtual void SetName(string name)
        {
            // Changed is set only on a real change, so an unchanged name does not force a rebuild.
            if (this.name != name)
            {
                this.name = name;
                this.Changed = true;
            }
        }
        /// <summary>
        /// 设置聚合函数参数
        /// </summary>
        /// <param name="param">聚合函数参数</param>
        protected virtual void SetParameters(object param)
        {
            // For object, != compares references, so two separately boxed values that are equal,
            // such as two boxed 5s, still count as a change.
            if (this.parameter != param)
            {
                this.parameter = param;
                this.Changed = true;
            }
        }
        /// <summary>
        /// 设置聚合函数参数
        /// </summary>
        /// <param name="param">聚合函数参数</param>
        /// <param name="tables">Oracle 数据库 SELECT 表组件集合</param>
        protected virtual void SetParameters(Column param, OracleSelectTableCollection tables)
        {
            // The tables are replaced only when the column differs; passing the same column with
            // new tables leaves the old tables in place.
            if (this.parameter != param)
            {
                this.parameter = param;
                this.tables = tables;
                this.Changed = true;
            }
        }
        /// <summary>
        /// 增加组件
        /// </summary>
        /// <param name="component">SQL 语句组件</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Four component types are accepted into three slots; the argument slot takes either a
            // column expression or a bound value.
            if (component is OracleColumnExpressionComponent || component is OracleValueComponent)
            {
                // Adding the component already held does not register it twice; it only gives it a
                // site with this container if it lacks one.
                if (component == this.parameterComponent)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                    return;
                }
                // A second, different argument throws; to replace the argument, the field must be
                // cleared first, as the Tables setter does.
                if (this.parameterComponent != null)
                {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
                this.parameterComponent = component;
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
                return;
            }
            if (component is OracleOver)
            {
                if (component == this.over)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                    return;
                }
                if (this.over != null)
                {
                    component.Site = null;
                }
                // Unlike the argument and return slots, a new window replaces the current one
                // instead of throwing.
                this.over = component as OracleOver;
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
                return;
            }
            if (component is ReturnColumnComponent)
            {
                if (component == this.returnComponent)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                    return;
                }
                if (this.returnComponent != null)
                {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
                // Adding the return component already held only repairs its site; a second,
                // different one throws.
                this.returnComponent = component as ReturnColumnComponent;
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
                return;
            }
            // Any other component type throws, and the exception lists the four accepted types.
            ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleColumnExpressionComponent), typeof(OracleValueComponent), typeof(OracleOver), typeof(ReturnColumnComponent) });
        }
        /// <summary>
        /// 是否包含 SQL 语句组件
        /// </summary>
        /// <param name="component">SQL 语句组件</param>
        /// <returns>如果包含则返回 true，否则返回 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Matching is by reference against the three slots, and null is never reported as
            // contained.
            return component != null &&
                (this.parameterComponent == component ||
                this.over == component ||
                this.returnComponent == component);
        }
        /// <summary>
        /// 删除 SQL 语句组件
        /// </summary>
        /// <param name="component">SQL 语句组件</param>
        /// <returns>删除成功则返回 true ，否则返回 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool flag = false;
            if (component != null)
            {
                // The argument and the return column are required parts of the call, so removing
                // either throws; only the window can be removed.
                if (this.parameterComponent == component || this.returnComponent == component)
                {
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
                else if (this.over == component)
                {
                    this.over = null;
                    flag = true;
                }
                // A removed window loses its site, and Changed makes the next ComponentSqlBuilder
                // call rebuild.
                if (flag)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    this.Changed = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// 注册 DataTable 表并获取 DataTable 表名
        /// </summary>
        /// <param name="component">SQL 语句组件</param>
        /// <param name="sql">SQL 语句</param>
        /// <returns>如果成功则返回 true，否则返回 false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Children call this to hand over their built SQL, which is stored in the CommandData
            // of their slot; a component not held here is rejected with false.
            bool flag = false;
            if (component != null)
            {
                if (component == this.parameterComponent)
                {
                    this.parameterCommand.SqlText = sql;
                    flag = true;
                }
                else if (component == this.over)
                {
                    this.overCommand.SqlText = sql;
                    flag = true;
                }
                else if (component == this.returnComponent)
                {
                    this.returnCommand.SqlText = sql;
                    flag = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// 注册 IDataParameter 数组
        /// </summary>
        /// <param name="component">SQL 语句组件</param>
        /// <param name="parameters">IDataParameter 数组</param>
        /// <returns>如果成功则返回 true，否则返回 false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            // Same routing as RegisterSql, but for the parameters each child produced.
            bool flag = false;
            if (component != null)
            {
                if (component == this.parameterComponent)
                {
                    // The old list is cleared before adding, so repeated builds replace the slot's
                    // parameters instead of piling them up.
                    this.parameterCommand.Parameters.Clear();
                    this.parameterCommand.Parameters.AddRange(parameters);
                    flag = true;
                }
                else if (component == this.over)
                {
                    this.overCommand.Parameters.Clear();
                    this.overCommand.Parameters.AddRange(parameters);
                    flag = true;
                }
                else if (component == this.returnComponent)
                {
                    this.returnCommand.Parameters.Clear();
                    this.returnCommand.Parameters.AddRange(parameters);
                    flag = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// 构造 SQL 语句
        /// </summary>
        /// <returns>如果成功则返回 true，否则返回 false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            // A build runs only when something changed; otherwise the earlier result stands.
            bool flag = false;
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                // The combined text and parameters are rebuilt from scratch on each real build.
                this.text.Clear();
                this.parameters.Clear();
                // If a column argument was given without tables, CreateParameterComponents returned
                // early and no parameter component exists, so the build does not succeed.
                flag = this.parameterComponent != null && this.parameterComponent.SqlBuilder();
                // The window is optional, so a missing window does not make the build fail.
                if (flag && this.over != null)
                {
                    flag = ((ISqlComponent)this.over).SqlBuilder();
                }
                if (flag)
                {
                    // The return component supplies the alias that follows AS.
                    flag = ((ISqlComponent)this.returnComponent).SqlBuilder();
                }
                if (flag)
                {
                    //重新生成SQL语句
                    this.text.Add(this.name + "(" + this.parameterCommand.SqlText + ")");
                    // For a function named SUM whose argument built the text X, the first piece is
                    // SUM(X), followed by the window text, the word AS and the alias, in that
                    // order.
                    this.text.Add(this.overCommand.SqlText);
                    this.text.Add("AS");
                    this.text.Add(this.returnCommand.SqlText);
                    //重组参数
                    this.parameters.AddRange(this.parameterCommand.Parameters);
                    this.parameters.AddRange(this.overCommand.Parameters);
                    this.parameters.AddRange(this.returnCommand.Parameters);
                    //注册SQL语句
                    if (container != null)
                    {
                        container.RegisterSql(this, this.text.ToString());
                        container.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Changed is cleared only when every part built, so a later call after a failure
                // builds again.
                if (flag)
                {
                    this.Changed = false;
                }
            }
            else
            {
                // Nothing changed, so nothing is rebuilt and success is reported; the container
                // keeps what was registered earlier.
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// 创建参数组件
        /// </summary>
        protected virtual void CreateParameterComponents()
        {
            // A column argument becomes a column expression bound to its table; any other value
            // becomes a bound parameter value.
            if (this.parameter is Column)
            {
                // Without tables the column cannot be resolved yet, so no component is made;
                // assigning Tables later calls this again.
                if (this.tables == null)
                {
                    return;
                }
                Column column = this.parameter as Column;
                // The table is looked up by the column's DataSchema. A SelectExpression and a
                // TableComponent each get their own expression overload, and anything else means
                // the column is not found.
                ISqlComponent table = this.tables[column.DataSchema];
                if (table is SelectExpression)
                {
                    // The new component is not stored here; parameterComponent is set only by
                    // AddComponent, which accepts this type.
                    new OracleColumnExpressionComponent(table as SelectExpression, column, this);
                    return;
                }
                if (table is TableComponent)
                {
                    new OracleColumnExpressionComponent(table as TableComponent, column, this);
                    return;
                }
                ExceptionHelper.ThrowColumnNotFound(column.Name);
            }
            else
            {
                // The value's CLR type is mapped to the default OracleDbType, and the value is
                // bound with that type.
                OracleDbType ftype = OracleTypeMapper.Instance.GetDefaultOracleDbType(this.parameter.GetType());
                new OracleValueComponent(ftype, this.parameter, this);
            }
        }
        /// <summary>
        /// 创建返回值组件
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            // InitReturn sets a Column in both of its branches, so the throw is reached only if an
            // override leaves something else.
            if (this.returnObject is Column)
            {
                // The return column is built with no table, so its SQL is just the alias and is
                // not tied to any table.
                new ReturnColumnComponent(this.returnObject as Column, null, this);
            }
            else
            {
                ExceptionHelper.ThrowInvalidReturn();
            }
        }
        /// <summary>
        /// 创建窗口组件
        /// </summary>
        protected virtual void CreateOverComponent()
        {
            // The window gets the tables collection held at the moment it is created.
            new OracleOver(this.tables, this);
        }
        /// <summary>
        /// 初始化实例
        /// </summary>
        protected virtual void InitInstance()
        {
            // Resets the five buffers the build writes into; both constructors call this first,
            // before any child can register SQL or parameters.
            this.parameterCommand = new CommandData();
            this.returnCommand = new CommandData();
            this.text = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
            this.overCommand = new CommandData();
        }
        /// <summary>
        /// 初始化返回值
        /// </summary>
        protected virtual void InitReturn()
        {
            if (this.parameter is Column)
            {
                // A clone lets the return column carry the argument column's schema without
                // sharing the argument's instance.
                Column column = (this.parameter as ICloneable).Clone() as Column;
                this.returnObject = column;
            }
            else
            {
                // A value argument has no column to copy, so a column named RETURN of type
                // VarNumeric is created with the Oracle data factory.
                Column column = new Column("RETURN", DbType.VarNumeric, this.GetDataFactory());
                this.returnObject = column;
            }
        }

        #endregion

        #region 类

        /// <summary>
        /// Oracle 数据库用于 SQL 语句表字段组件
        /// </summary>
        protected class ReturnColumnComponent : OracleSelectColumn
        {
            #region 构造函数

            /// <summary>
            /// 使用指定的字段结构、SELECT 表初始化 Oracle 数据库 SQL 语句字段组件
            /// </summary>
            /// <param name="schema">指定的字段结构</param>
            /// <param name="table">SELECT 表</param>
            /// <param name="container">SQL 语句容器</param>
            public ReturnColumnComponent(Column schema, OracleSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            #endregion

            #region 函数

            /// <summary>
            /// 获取不重复的字段参数名称
            /// </summary>
            /// <returns>不重复的字段参数名称</returns>
            internal override string GetAliasName()
            {
                // For parent name SUM, column Name AMOUNT and UniqueID 7 the alias is
                // SUM_AMOUNT_7; without a parent name it is AMOUNT_7.
                string parentName = this.GetParentName();
                if (string.IsNullOrEmpty(parentName))
                {
                    return string.Format("{0}_{1}",
                        this.Name,
                        this.ColumnSchema.UniqueID);
                }
                else
                {
                    return string.Format("{0}_{1}_{2}",
                        parentName,
                        this.Name,
                        this.ColumnSchema.UniqueID);
                }
            }
            /// <summary>
            /// 获取父容器名称
            /// </summary>
            /// <returns>父容器名称</returns>
            internal virtual string GetParentName()
            {
                string name = string.Empty;
                // The parent name comes from the owning aggregate's GetName; under any other kind
                // of container the name stays empty.
                OracleAggregateFunction parent = this.GetSqlContainer() as OracleAggregateFunction;
                if (parent != null)
                {
                    name = parent.GetName();
                }
                return name;
            }
            /// <summary>
            /// 构造 SQL 语句
            /// </summary>
            /// <returns>如果成功则返回 true，否则返回 false。</returns>
            protected override bool ComponentSqlBuilder()
            {
                // Only the alias name is registered as SQL, and no parameters are registered, so
                // the return slot adds just the text after AS.
                bool flag = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, this.SqlAliasName);
                    }
                    flag = true;
                    // Changed is cleared even when there is no container to register with.
                    this.Changed = false;
                }
                else
                {
                    flag = true;
                }
                return flag;
            }

            #endregion
        }

        #endregion
    }
}
