/*
 * Models an SQL aggregate call of the form NAME(argument) AS alias as a container holding two
 * child components: one for the argument and one for the returned column. The constructors run a
 * fixed sequence: they allocate buffers, record the name and argument, build the argument
 * component (a column reference or a typed literal value), derive a return column schema, wrap it
 * in a return component, and attach to the outer container. At build time each child renders its
 * own text and registers it back into this function. The function then joins the pieces, merges
 * their parameters and passes the result up to its own container. A Changed flag, set by every
 * mutation, decides whether the text is regenerated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using Telremex.Errors;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// 表示一个聚合函数。
    /// </summary>
    public abstract class SqlAggregateFunction : AggregateFunction, IValidation
    {
        #region Variable

        /// <summary>
        /// Reported through IValidation.IsValid; SetChanged resets it to false whenever the
        /// function moves from unchanged to changed.
        /// </summary>
        private bool isValid;
        private string name = string.Empty;
        /// <summary>
        /// The raw argument, either a Column or a plain value; SetParameters compares it by
        /// reference, not by value.
        /// </summary>
        private object parameter;
        /// <summary>
        /// The single argument slot, filled with either a ParameterColumnComponent or a
        /// SqlValueComponent; adding another of either kind replaces it.
        /// </summary>
        private ISqlComponent parameterComponent;
        /// <summary>
        /// Column schema of the result, produced by InitReturn before CreateReturnComponent reads
        /// it.
        /// </summary>
        private object returnSchema;
        private ColumnComponent returnComponent;
        /// <summary>
        /// Receives the argument child's SQL text and parameters through RegisterSql and
        /// RegisterParameter; its text is what goes inside the parentheses.
        /// </summary>
        private CommandData functionComponent;
        /// <summary>
        /// Receives the return child's alias text and parameters, which are emitted after the AS
        /// keyword.
        /// </summary>
        private CommandData returnData;
        /// <summary>
        /// Only the Column constructor sets this; CreateParameterComponents uses it to find the
        /// table that owns the argument column.
        /// </summary>
        private SqlSelectTableCollection tables;

        /// <summary>
        /// Both buffers are cleared at the start of every rebuild, so text and parameters from an
        /// earlier build are never appended twice.
        /// </summary>
        private SqlTextBuilder sqlbuilder;
        private ParameterCollection parameters;

        #endregion

        #region Property

        internal bool IsAggregate
        {
            // Always true for every instance of this type.
            get { return true; }
        }

        internal object Parameter
        {
            get { return this.parameter; }
        }

        #endregion

        /// <summary>
        /// 创建一个实例对象。
        /// </summary>
        /// <param name="name">函数的名称。</param>
        /// <param name="param">函数的参数。</param>
        /// <param name="container">函数所属的容器。</param>
        public SqlAggregateFunction(string name, object param, ISqlContainer container)
            : base()
        {
            // Must run first, because the later steps and the build rely on the CommandData and
            // builder objects it allocates.
            this.InitInstance();
            this.SetName(name);
            this.SetParameters(param);
            this.CreateParameterComponents();
            // InitReturn has to precede CreateReturnComponent, which throws unless returnSchema is
            // already a Column.
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }

        /// <summary>
        /// 创建一个实例对象。
        /// </summary>
        /// <param name="name">函数的名称。</param>
        /// <param name="param">函数的参数。</param>
        /// <param name="tables">函数参数的所属表。</param>
        /// <param name="container">函数所属的容器。</param>
        public SqlAggregateFunction(string name, Column param, SqlSelectTableCollection tables, ISqlContainer container)
            : base()
        {
            this.InitInstance();
            this.SetName(name);
            // The tables are stored together with the argument so that CreateParameterComponents,
            // called next, can resolve the column's owning table.
            this.SetParameters(param, tables);
            this.CreateParameterComponents();
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }

        #region Override Method

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Membership is by reference, so an equal but distinct component object is not counted
            // as contained.
            return object.ReferenceEquals(this.parameterComponent, component)
                || object.ReferenceEquals(this.returnComponent, component);
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                this.sqlbuilder.Clear();
                this.parameters.Clear();
                // Runs before the children are built; both buffers have already been emptied at
                // this point.
                this.Validation();
                // Each child is created with this function as its container and reports its text
                // back through RegisterSql and RegisterParameter below. Those calls fill
                // functionComponent and returnData, so both children must build before the text is
                // assembled.
                result = this.parameterComponent.SqlBuilder();
                if (result)
                {
                    result = ((ISqlComponent)this.returnComponent).SqlBuilder();
                }
                if (result)
                {
                    // The function text is assembled from three pieces. For example, name "SUM",
                    // argument text "t.Amount" and alias "Total" give the pieces "SUM(t.Amount)",
                    // "AS" and "Total".
                    this.sqlbuilder.Add(string.Concat(this.name, '(', this.functionComponent.SqlText, ')'));
                    this.sqlbuilder.Add("AS");
                    this.sqlbuilder.Add(this.returnData.SqlText);
                    this.parameters.AddRange(this.functionComponent.Parameters);
                    this.parameters.AddRange(this.returnData.Parameters);
                    // Without an outer container the text is still built, but it is only kept
                    // locally in sqlbuilder and parameters.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.sqlbuilder.ToString());
                        container.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Cleared only when every child built, so a failed build is retried on the next
                // call.
                this.Changed = !result;
            }
            else
            {
                // An unchanged function reports success without re-registering anything, so the
                // container keeps its earlier registration.
                result = true;
            }
            return result;
        }

        protected override void AddComponent(ISqlComponent component)
        {
            ISqlComponent oldComponent = null;
            // A component of an accepted kind that is already in its slot fails every branch and
            // reaches the throw below, as does a null or unrecognised component.
            if (component is ParameterColumnComponent
                && !object.ReferenceEquals(this.parameterComponent, component))
            {
                if (this.parameterComponent != null)
                {
                    oldComponent = this.parameterComponent;
                }
                this.parameterComponent = component;
            }
            else if (component is SqlValueComponent
                && !object.ReferenceEquals(this.parameterComponent, component))
            {
                if (this.parameterComponent != null)
                {
                    oldComponent = this.parameterComponent;
                }
                this.parameterComponent = component;
            }
            else if (component is ReturnColumnComponent
                && !object.ReferenceEquals(this.returnComponent, component))
            {
                if (this.returnComponent != null)
                {
                    oldComponent = this.returnComponent;
                }
                this.returnComponent = component as ReturnColumnComponent;
            }
            else
            {
                throw this.GetDataFactory().CreateSqlObjectException(SqlResources.InvalidComponent, null);
            }
            // The new child gets a site from this function before the replaced child is detached,
            // and Changed forces a rebuild with the new child.
            component.Site = this.CreateSqlSite(component);
            if (oldComponent != null)
            {
                oldComponent.Site = null;
            }
            this.Changed = true;
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            // Returns false for null or for a component that is in neither slot; in that case
            // nothing changes and Changed is left as it was.
            bool result = false;
            if (component != null)
            {
                if (object.ReferenceEquals(this.parameterComponent, component))
                {
                    this.parameterComponent = null;
                    result = true;
                }
                else if (object.ReferenceEquals(this.returnComponent, component))
                {
                    this.returnComponent = null;
                    result = true;
                }
                if (result)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    this.Changed = true;
                }
            }
            return result;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Routes a child's rendered text into the matching buffer. Returns false for a
            // component this function does not hold, and the text is then dropped.
            bool result = false;
            if (component != null)
            {
                if (object.ReferenceEquals(this.parameterComponent, component))
                {
                    this.functionComponent.SqlText = sql;
                    result = true;
                }
                else if (object.ReferenceEquals(this.returnComponent, component))
                {
                    this.returnData.SqlText = sql;
                    result = true;
                }
            }
            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (component != null)
            {
                if (object.ReferenceEquals(this.parameterComponent, component))
                {
                    // Clearing first makes the stored parameters reflect only the child's latest
                    // registration, even across repeated builds.
                    this.functionComponent.Parameters.Clear();
                    this.functionComponent.Parameters.AddRange(parameters);
                    result = true;
                }
                else if (object.ReferenceEquals(this.returnComponent, component))
                {
                    this.returnData.Parameters.Clear();
                    this.returnData.Parameters.AddRange(parameters);
                    result = true;
                }
            }
            return result;
        }

        protected override DataFactory GetDataFactory()
        {
            // Every instance uses the shared SqlDataFactory, for example to create the exception
            // thrown by AddComponent.
            return SqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Empty slots are skipped, so the collection holds zero, one or two components.
            List<ISqlComponent> components = new List<ISqlComponent>();
            if (this.parameterComponent != null)
            {
                components.Add(this.parameterComponent);
            }
            if (this.returnComponent != null)
            {
                components.Add((ISqlComponent)this.returnComponent);
            }
            return new SqlComponentCollection(components.ToArray());
        }

        /// <summary>
        /// 获取函数的名称。
        /// </summary>
        /// <returns>函数的名称。</returns>
        protected override string GetName()
        {
            return this.name;
        }

        /// <summary>
        /// 获取函数的参数。
        /// </summary>
        /// <returns>函数的参数。</returns>
        protected override object[] GetParameters()
        {
            // An aggregate takes exactly one argument, so the array always has one element, even
            // when that element is null.
            object[] result = new object[1];
            result[0] = this.parameter;
            return result;
        }

        /// <summary>
        /// 获取函数参数组件。
        /// </summary>
        /// <returns>函数参数组件。</returns>
        protected override ISqlComponent[] GetParameterComponents()
        {
            ISqlComponent[] result = new ISqlComponent[1];
            result[0] = this.parameterComponent;
            return result;
        }

        /// <summary>
        /// 获得返回值所对应的列架构。
        /// </summary>
        /// <returns>返回值所对应的列架构。</returns>
        protected override object GetReturn()
        {
            return this.returnSchema;
        }

        /// <summary>
        /// 获取返回值组件。
        /// </summary>
        /// <returns>返回值组件。</returns>
        protected override ColumnComponent GetReturnComponent()
        {
            return this.returnComponent;
        }

        #endregion

        /// <summary>
        /// 初始化实例对象。
        /// </summary>
        protected virtual void InitInstance()
        {
            this.functionComponent = new CommandData();
            this.returnData = new CommandData();
            this.sqlbuilder = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        /// <summary>
        /// 设置聚合函数名称。
        /// </summary>
        /// <param name="name">聚合函数名称。</param>
        protected virtual void SetName(string name)
        {
            // Changed is raised only on a real change of name, because string inequality compares
            // values.
            if (this.name != name)
            {
                this.name = name;
                this.Changed = true;
            }
        }

        /// <summary>
        /// 设置聚合函数参数。
        /// </summary>
        /// <param name="param">聚合函数参数。</param>
        protected virtual void SetParameters(object param)
        {
            // The comparison is by reference, so a boxed value such as 5 passed again as a new box
            // still counts as a change.
            if (this.parameter != param)
            {
                this.parameter = param;
                this.Changed = true;
            }
        }

        /// <summary>
        /// 设置聚合函数参数。
        /// </summary>
        /// <param name="param">聚合函数参数。</param>
        /// <param name="tables">聚合函数参数的所属表。</param>
        protected virtual void SetParameters(Column param, SqlSelectTableCollection tables)
        {
            if (this.parameter != (param as object))
            {
                this.parameter = param;
                this.tables = tables;
                this.Changed = true;
            }
        }

        protected override void SetChanged(bool value)
        {
            // isValid is reset only on the transition from unchanged to changed; setting true
            // again while already changed leaves it alone.
            if (!this.Changed)
            {
                if (value)
                {
                    this.isValid = false;
                }
            }
            base.SetChanged(value);
        }

        /// <summary>
        /// 创建函数参数组件。
        /// </summary>
        protected virtual void CreateParameterComponents()
        {
            if (this.parameter is Column)
            {
                Column column = this.parameter as Column;
                // The owning table is looked up by the column's DataSchema; with no tables, as in
                // the object constructor, the column has no table.
                this.parameterComponent = new ParameterColumnComponent(column, this.tables != null ? this.tables[column.DataSchema] : null, this);
            }
            else
            {
                // A non-Column argument becomes a literal whose SQL type comes from the default
                // mapping of its runtime type. This step needs a non-null parameter, because it
                // calls GetType on it.
                SqlDbType type = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(this.parameter.GetType());
                this.parameterComponent = new SqlValueComponent(type, this.parameter, (ISqlContainer)this);
            }
        }

        /// <summary>
        /// 创建返回值组件。
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            if (this.returnSchema is Column)
            {
                // The return column is created without a table, and its rendered text is its alias
                // name.
                this.returnComponent = new ReturnColumnComponent(this.returnSchema as Column, null, this);
            }
            else
            {
                throw new Exception(SqlResources.ReturnMustBeColumn);
            }
        }

        /// <summary>
        /// 初始化返回值的列架构。
        /// </summary>
        protected virtual void InitReturn()
        {
            if (this.parameter is Column)
            {
                // The argument column is cloned, so the return schema is a separate object from
                // the argument schema.
                Column column = ((ICloneable)this.parameter).Clone() as Column;
                this.returnSchema = column;
            }
            else
            {
                // A literal argument has no column to copy, so a column named RETURN with
                // DbType.VarNumeric stands in as the result schema.
                Column column = new Column(DataFactories.GetDefaultFactory());
                column.SetName("RETURN");
                column.SetDbType(DbType.VarNumeric);
                this.returnSchema = column;
            }
        }

        /// <summary>
        /// 验证函数。
        /// </summary>
        protected virtual void Validation()
        {
        }

        bool IValidation.IsValid
        {
            get { return this.isValid; }
        }

        void IValidation.Validation()
        {
            this.Validation();
        }

        /// <summary>
        /// 表示函数参数所对应的列组件。
        /// </summary>
        protected class ParameterColumnComponent : SqlSelectColumn
        {
            /// <summary>
            /// Differs from a plain select column only in how it renders: it registers its
            /// qualified name as the text placed inside the function's parentheses.
            /// </summary>
            public ParameterColumnComponent(Column schema, SqlSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // Changed is cleared even when there is no container to receive the text,
                        // so a later build will not register it again.
                        container.RegisterSql(this, this.QualifiedName);
                    }
                    result = true;
                    this.Changed = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// 表示函数返回值所对应的列组件。
        /// </summary>
        protected class ReturnColumnComponent : SqlSelectColumn
        {
            public ReturnColumnComponent(Column schema, SqlSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // Registers the alias rather than the qualified name, since this text
                        // follows AS.
                        container.RegisterSql(this, this.AliasName);
                    }
                    result = true;
                    this.Changed = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }

            internal override string GetUniqueName()
            {
                // Example: inside a function named "SUM", a column named "Amount" with UniqueID u
                // yields "SUM.Amount.u"; with an empty prefix it yields "Amount.u".
                string prefix = this.GetPrefix();
                if (string.IsNullOrEmpty(prefix))
                {
                    return string.Format("{0}.{1}", this.Name, this.ColumnSchema.UniqueID);
                }
                return string.Format("{0}.{1}.{2}", prefix, this.Name, this.ColumnSchema.UniqueID);
            }

            internal virtual string GetPrefix()
            {
                string prefix = string.Empty;
                // A prefix is produced only when the container is an aggregate function; any other
                // container yields an empty prefix.
                SqlAggregateFunction function = this.GetSqlContainer() as SqlAggregateFunction;
                if (function != null)
                {
                    prefix = function.GetName();
                }
                return prefix;
            }
        }
    }
}
