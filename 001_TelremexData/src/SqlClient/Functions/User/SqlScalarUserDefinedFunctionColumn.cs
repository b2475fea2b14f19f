/*
 * Represents a scalar user-defined SQL function used as a select column, and produces its call
 * text in the form "[schema].[name]" followed by the argument text, then "AS" and the return
 * column reference. The function owns two sub-components: a parameter collection and a return
 * column, each attached through AddComponent. During setup, InitInstance, InitDataEntityName,
 * InitParameters and InitReturn prepare the command data, the names, the parameters and the return
 * column. When ComponentSqlBuilder runs, the parameter collection builds first and registers its
 * text and parameters back into the function's CommandData. The function then assembles its own
 * text and forwards it, with those parameters, to its container.
 */
using System;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Attributes;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Expressions;
using Telremex.Data.SqlClient.Functions.Aggregate;

namespace Telremex.Data.SqlClient.Functions.User
{
    /// <summary>
    /// SqlClient 用户自定义的标量数值型函数类。
    /// </summary>
    public class SqlScalarUserDefinedFunctionColumn : ScalarUserDefinedFunction
    {
        /// <summary>
        /// 函数的参数信息。
        /// </summary>
        private ParameterCollectionComponent pc = null;

        /// <summary>
        /// 函数的数据模式信息。
        /// </summary>
        private CommandData cd = null;

        /// <summary>
        /// 函数返回值对应的列部件。
        /// </summary>
        private ReturnColumnComponent ret = null;

        /// <summary>
        /// 函数的 SQL 命令文本。
        /// </summary>
        private SqlTextBuilder txt = null;

        /// <summary>
        /// 函数所供查询列调用的数据表。
        /// </summary>
        private SqlSelectTableCollection st = null;

        /// <summary>
        /// 函数的模式名。
        /// </summary>
        private string schemaName = string.Empty;

        /// <summary>
        /// 函数返回值部件。
        /// </summary>
        internal new Return Return
        {
            // Hides the base Return member with an internal one that reads the same value through
            // GetReturn.
            get
            {
                return this.GetReturn();
            }
        }

        /// <summary>
        /// 函数返回值对应的列部件。
        /// </summary>
        internal SqlSelectColumn ReturnColumn
        {
            get
            {
                // The "as" cast yields null when no return component is attached yet, or when it
                // is not a SqlSelectColumn.
                return this.GetReturnComponent() as SqlSelectColumn;
            }
        }

        /// <summary>
        /// 生成的 SQL 中使用的函数名。
        /// </summary>
        internal string Name
        {
            // Brackets both parts, so schemaName "dbo" and name "GetTotal" give
            // "[dbo].[GetTotal]". Both parts are filled in by InitDataEntityName.
            get
            {
                return string.Format("[{0}].[{1}]", this.schemaName, this.name); ;
            }
        }

        /// <summary>
        /// 函数所供查询列调用的数据表。
        /// </summary>
        internal new SqlSelectTableCollection Tables
        {
            // These are the tables that column arguments are resolved against. Nested function
            // arguments share them through CreateExpressionComponent.
            get
            {
                return this.st;
            }
            set
            {
                this.st = value;
            }
        }

        /// <summary>
        /// 构造函数，设置函数所属的数据表对象和数据库操作基础接口。
        /// </summary>
        /// <param name="dataSchema">函数的数据模式信息。</param>
        /// <param name="container">数据库操作基础接口。</param>
        public SqlScalarUserDefinedFunctionColumn(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
        }

        /// <summary>
        /// 构造函数，设置函数所属的数据表对象、所供查询列调用的数据表和数据库操作基础接口。
        /// </summary>
        /// <param name="dataSchema">函数的数据模式信息。</param>
        /// <param name="tables">函数所供查询列调用的数据表。</param>
        /// <param name="container">数据库操作基础接口。</param>
        public SqlScalarUserDefinedFunctionColumn(object dataSchema, SqlSelectTableCollection tables, ISqlContainer container)
            : base(dataSchema, container)
        {
            // This runs only after the base constructor returns, so any work done inside the base
            // constructor sees Tables as null.
            this.Tables = tables;
        }

        /// <summary>
        /// 获取数据工厂对象。
        /// </summary>
        /// <returns>数据工厂对象 SqlDataFactory.Instance。</returns>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 获取函数的子部件集合。
        /// </summary>
        /// <returns>函数的子部件集合 SqlComponentCollection。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Lists the parameter collection first and the return component second. Either entry
            // is null if that slot has not been filled.
            return new SqlComponentCollection(new ISqlComponent[]
				{
					this.pc,
					this.GetReturnComponent()
				});
        }

        /// <summary>
        /// 获取函数的参数信息。
        /// </summary>
        /// <returns>存有函数参数信息的数组 IParameterComponent[]。</returns>
        protected override IParameterComponent[] GetParameterComponents()
        {
            // Reads through pc, so the parameter collection must be attached before this is
            // called.
            return this.pc.ParameterComponents;
        }

        /// <summary>
        /// 获取函数的返回值信息。
        /// </summary>
        /// <returns>函数返回值信息 ISqlComponent。</returns>
        protected override ISqlComponent GetReturnComponent()
        {
            return this.ret;
        }

        /// <summary>
        /// 获取函数的参数信息。
        /// </summary>
        /// <returns>函数参数信息 ParameterCollectionComponent。</returns>
        protected virtual ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return this.pc;
        }

        /// <summary>
        /// 添加函数子部件。
        /// </summary>
        /// <param name="component">函数子部件信息 ISqlComponent。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only the two owned component kinds are accepted, and each kind occupies a single
            // slot.
            if (component is ParameterCollectionComponent)
            {
                // Re-adding the instance already held is a no-op: no new site is created and
                // Changed stays as it is.
                if (this.pc != component)
                {
                    this.pc = component as ParameterCollectionComponent;
                    // The site is created only after the slot is assigned. Any earlier component
                    // in the slot is simply replaced.
                    component.Site = this.CreateSqlSite(component);
                    // Marks the cached SQL as out of date, so the next ComponentSqlBuilder
                    // rebuilds it.
                    this.Changed = true;
                }
            }
            else if (component is ReturnColumnComponent)
            {
                if (this.ret != component)
                {
                    this.ret = component as ReturnColumnComponent;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                // Any other component type is rejected instead of being silently ignored.
                throw new ArgumentException("不支持的部件类型。", "component");
            }
        }

        /// <summary>
        /// 判断是否含有某个函数部件。
        /// </summary>
        /// <param name="component">指定的函数部件。</param>
        /// <returns>是否含有</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // A null argument returns false even when both slots are empty. Only reference
            // equality with the held instances counts.
            return component != null && (component == this.pc || component == this.ret);
        }

        /// <summary>
        /// 移除函数的指定部件。
        /// </summary>
        /// <param name="component">指定的部件。</param>
        /// <returns>是否成功。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool success = false;

            // The parameter slot is checked before the return slot. A component that matches
            // neither leaves state untouched and returns false.
            if (this.pc == component)
            {
                this.pc = null;
                success = true;
            }
            else if (this.ret == component)
            {
                this.ret = null;
                success = true;
            }

            if (success)
            {
                // Detaches the removed component from this function's site. The function is then
                // flagged for a rebuild.
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }

            return success;
        }

        /// <summary>
        /// 向数据库操作基础接口注册指定部件的 SQL 命令文本。
        /// </summary>
        /// <param name="component">函数部件。</param>
        /// <param name="sql">SQL 命令文本。</param>
        /// <returns>是否成功。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool success = false;

            // The assignment inside the condition sets success to whether the caller is the
            // parameter collection. Text from the return component or from anything else is
            // refused, and false is returned.
            if (success = this.pc == component)
            {
                // The stored argument text is what ComponentSqlBuilder later places directly after
                // the function name.
                this.cd.SqlText = sql;
            }

            return success;
        }

        /// <summary>
        /// 向数据库操作基础接口注册指定部件的 SQL 参数集合。
        /// </summary>
        /// <param name="component">函数部件。</param>
        /// <param name="parameters">SQL 参数集合。</param>
        /// <returns>是否成功。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool success = false;

            // As with RegisterSql, only the parameter collection may register parameters.
            if (success = this.pc == component)
            {
                // Clearing before AddRange means each rebuild replaces the parameter list rather
                // than adding duplicates to it.
                this.cd.Parameters.Clear();
                this.cd.Parameters.AddRange(parameters);
            }

            return success;
        }

        /// <summary>
        /// 组合函数的 SQL 命令文本。
        /// </summary>
        /// <returns>操作是否成功。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool success = false;

            // Without changes, the previously registered text is kept and the call reports success
            // without rebuilding.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // Building the parameter collection triggers its registration calls back into
                // RegisterSql and RegisterParameter, which fill cd before it is read below.
                ISqlComponent cc = this.GetParameterCollectionComponent();
                // The text builder is cleared first, so a rebuild never appends to the previous
                // output.
                this.txt.Clear();
                if (success = cc.SqlBuilder())
                {
                    // The four parts follow the order name, argument text, "AS", return column
                    // reference. For example: "[dbo].[GetTotal]", the argument text, "AS", then
                    // the return column reference.
                    this.txt.Add(this.Name);
                    this.txt.Add(this.cd.SqlText);
                    this.txt.Add("AS");
                    this.txt.Add(this.ReturnColumn.sqlSelectReferenceColumn);

                    // Without a container, the text is assembled but not registered anywhere.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.txt.ToString());
                        container.RegisterParameter(this, this.cd.Parameters.ToArray());
                    }
                }

                // Changed is cleared only when the parameter build succeeded, so a failed build is
                // retried on the next call.
                this.Changed = !success;
            }
            else
            {
                // Nothing changed, so the previous build still stands.
                success = true;
            }

            return success;
        }

        /// <summary>
        /// 创建函数返回值对应的列部件。
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            // The created object is not stored here. ret is assigned only through AddComponent.
            new SqlScalarUserDefinedFunctionColumn.ReturnColumnComponent(this.GetReturn().Column, this);
        }

        /// <summary>
        /// 初始化函数的元素名。
        /// </summary>
        protected override void InitDataEntityName()
        {
            // The function's identity comes from the attribute attached to its data schema, not
            // from this class.
            FunctionAttribute attr = SqlDataFactory.Instance.FunctionFactory.GetFunctionAttribute(this.DataSchema);

            // Only the scalar user-defined function attribute is supported. Any other attribute
            // type, or none, ends in an ArgumentException.
            if (attr is SqlScalarUserDefinedFunctionAttribute)
            {
                SqlScalarUserDefinedFunctionAttribute fuac = attr as SqlScalarUserDefinedFunctionAttribute;

                this.schemaName = fuac.SchemaName;
                this.name = fuac.Name;

                // When the attribute gives no schema name, it is reported as an invalid property
                // value.
                if (string.IsNullOrEmpty(this.schemaName))
                {
                    // An empty schema name is an error because Name always writes a bracketed
                    // schema part.
                    ExceptionHelper.ThrowInvalidPropertyValue("attribute", "SchemaName", fuac, null);
                }

                if (string.IsNullOrEmpty(this.name))
                {
                    // Falls back to the schema type's name. For example, a schema class named
                    // OrderTotal yields the function name "OrderTotal".
                    this.name = this.DataSchema.GetType().Name;
                }
            }
            else
            {
                throw new ArgumentException("不支持的特性类型。", "attr");
            }
        }

        /// <summary>
        /// 初始化一些函数的实例。
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();

            // Both objects must exist before any build, because ComponentSqlBuilder and the
            // Register methods dereference them.
            this.cd = new CommandData();
            this.txt = new SqlTextBuilder();
        }

        /// <summary>
        /// 初始化函数的参数集合。
        /// </summary>
        protected override void InitParameters()
        {
            base.InitParameters();

            // The new collection is not kept here. The loop below reads this.pc, which this class
            // assigns only in AddComponent.
            new ParameterCollectionComponent(this);
            foreach (Parameter param in this.GetParameters())
            {
                // Each parameter goes through ParameterCollectionComponent.Add, so a non-input
                // parameter stops initialization with an exception.
                this.pc.Add(param);
            }
        }

        /// <summary>
        /// 初始化函数的返回值。
        /// </summary>
        protected override void InitReturn()
        {
            base.InitReturn();

            // A function without a Return gets no default column and no return component.
            if (this.GetReturn() != null)
            {
                // The default column is prepared first, because CreateReturnComponent reads
                // GetReturn().Column.
                this.GetReturn().InitDefaultColumn();
                this.CreateReturnComponent();
            }
        }

        /// <summary>
        /// TelreMex SqlClient 函数参数部件类。
        /// </summary>
        protected class ParameterCollectionComponent : SqlParameterCollectionComponent
        {
            /// <summary>
            /// 内部使用的函数容器对象。
            /// </summary>
            internal SqlScalarUserDefinedFunctionColumn mySqlScalarUserDefinedFunctionColumn
            {
                get
                {
                    // Yields null when the collection's container is not a scalar user-defined
                    // function column.
                    return this.GetSqlContainer() as SqlScalarUserDefinedFunctionColumn;
                }
            }

            /// <summary>
            /// 构造函数，设置数据库操作基础接口。
            /// </summary>
            /// <param name="container">数据库操作基础接口。</param>
            public ParameterCollectionComponent(ISqlContainer container)
                : base(true, container)
            {
            }

            /// <summary>
            /// 向集合中添加指定的对象。
            /// </summary>
            /// <param name="item">要添加到集合中的对象。</param>
            public override void Add(Parameter item)
            {
                // Output, InputOutput and ReturnValue parameters are all rejected before reaching
                // the base collection.
                if (item.ParameterDirection != ParameterDirection.Input)
                {
                    throw new NotSupportedException("标量数值型函数参数只能为输入方向。");
                }

                base.Add(item);
            }

            /// <summary>
            /// 创建参数值对应的表达式部件对象。
            /// </summary>
            /// <param name="container">对象内部使用的参数，相关数据库操作基础接口。</param>
            /// <param name="param">对象内部使用的参数，相关参数对象。</param>
            /// <returns>参数值对应的表达式部件对象。</returns>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
            {
                // Chooses how an argument is rendered from the runtime type of its value.
                // Unmatched and null parameters fall through to the base behaviour.
                if (param != null)
                {
                    if (param.Value is Column)
                    {
                        SqlScalarUserDefinedFunctionColumn fuc = this.mySqlScalarUserDefinedFunctionColumn;
                        // A column argument cannot be resolved without the owning function's
                        // tables, so null is returned instead of a component.
                        if (fuc == null || fuc.Tables == null)
                        {
                            return null;
                        }

                        Column c = param.Value as Column;
                        // Looks up the table or subquery that owns the column, using the column's
                        // DataSchema as the key.
                        ISqlComponent cc = fuc.Tables[c.DataSchema];
                        if (cc is SelectExpression)
                        {
                            return new SqlColumnExpressionComponent(cc as SelectExpression, c, this);
                        }
                        else if (cc is TableComponent)
                        {
                            return new SqlColumnExpressionComponent(cc as TableComponent, c, this);
                        }
                        else
                        {
                            // Reached when the lookup finds neither a select expression nor a
                            // table component.
                            throw new ArgumentException(string.Format("在指定的表中未找到指定的字段“{0}”。", c.Name));
                        }
                    }
                    else if (param.Value is SqlColumnExpressionComponent)
                    {
                        ISqlComponent cc = param.Value as ISqlComponent;

                        // A ready-made column expression is attached to the container as is,
                        // without being rebound to this function's tables.
                        container.Add(cc);

                        return cc;

                    }
                    else if (param.Value is SqlAggregateFunction)
                    {
                        SqlAggregateFunction func = param.Value as SqlAggregateFunction;

                        container.Add(func);

                        SqlScalarUserDefinedFunctionColumn fuc = this.mySqlScalarUserDefinedFunctionColumn;
                        if (fuc != null)
                        {
                            // A nested aggregate shares the outer function's tables, so its own
                            // column arguments resolve against the same sources.
                            func.Tables = fuc.Tables;
                        }

                        return func;
                    }
                    else if (param.Value is SqlScalarUserDefinedFunctionColumn)
                    {
                        SqlScalarUserDefinedFunctionColumn func = param.Value as SqlScalarUserDefinedFunctionColumn;

                        container.Add(func);

                        SqlScalarUserDefinedFunctionColumn fuc = this.mySqlScalarUserDefinedFunctionColumn;
                        if (fuc != null)
                        {
                            // A nested scalar function is bound to the outer tables in the same
                            // way, so nesting can go to any depth.
                            func.Tables = fuc.Tables;
                        }

                        return func;
                    }
                }

                return base.CreateExpressionComponent(container, param);
            }
        }

        /// <summary>
        /// TelreMex SqlClient 标量数值型函数返回值列类。
        /// </summary>
        private class ReturnColumnComponent : SqlSelectColumn
        {
            /// <summary>
            /// 获取其所属模式所在的数据表的名称。
            /// </summary>
            public string TableName
            {
                get
                {
                    // Strips every square bracket, so "[a].[b]" becomes "a.b".
                    return this.Name.Replace("[", string.Empty).Replace("]", string.Empty);
                }
            }

            /// <summary>
            /// 构造函数，设置列信息、所属的数据表和数据库操作基础接口。
            /// </summary>
            /// <param name="column">列信息。</param>
            /// <param name="container">数据库操作基础接口。</param>
            internal ReturnColumnComponent(Column column, ISqlContainer container)
                : base(column, null, container)
            {
            }

            /// <summary>
            /// 获取部件的全称。
            /// </summary>
            /// <returns>部件的全称。</returns>
            internal override string GetSelectColumn()
            {
                // A non-empty alias takes precedence over the table-qualified name.
                if (this.ColumnSchema != null && !string.IsNullOrEmpty(this.ColumnSchema.AliasName))
                {
                    return this.ColumnSchema.AliasName;
                }

                // Without an alias, the reference is the bracket-free table name, a dot, and the
                // column's UniqueID.
                return string.Format("{0}.{1}", this.TableName, this.ColumnSchema.UniqueID);
            }

            /// <summary>
            /// 组合 SQL 命令文本。
            /// </summary>
            /// <returns>操作是否成功。</returns>
            protected override bool ComponentSqlBuilder()
            {
                // The return column adds no text of its own. The enclosing function writes its
                // reference after "AS".
                return true;
            }
        }
    }
}
