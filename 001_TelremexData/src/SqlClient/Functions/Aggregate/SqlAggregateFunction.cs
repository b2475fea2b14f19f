/*
 * Builds the SQL text and parameter list for an aggregate call of the form name(argument), an
 * optional OVER clause, AS and a return column, from child components held in three fixed slots:
 * argument, OVER and return. The constructors create the children with this object as container,
 * the slots are filled through AddComponent, and each child later reports its built SQL and
 * parameters back through RegisterSql and RegisterParameter into one CommandData per slot.
 * ComponentSqlBuilder runs only while Changed is set; it builds the children in order, joins their
 * output and passes the result to the outer container. Setting Tables re-creates a column argument
 * against the new table collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Expressions;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.Aggregate
{
    public abstract class SqlAggregateFunction : AggregateFunction
    {
        /// <summary>
        /// The aggregate argument: either a Column, resolved against tables, or a plain value
        /// turned into a SqlValueComponent.
        /// </summary>
        private object param;
        /// <summary>
        /// Holds the SQL and parameters the argument component reports through RegisterSql and
        /// RegisterParameter; sqlOverCommand and resultCommand do the same for the OVER and return
        /// slots.
        /// </summary>
        private CommandData sqlParameterCommand;
        private ISqlComponent sqlParameterComponent;
        /// <summary>
        /// A Column once InitReturn has run, unless cloning a column argument yields another type:
        /// either that clone or a synthetic RETURN column.
        /// </summary>
        private object returnOutput;
        private ColumnComponent returnComponent;
        private CommandData resultCommand;
        /// <summary>
        /// Used to find the table or select expression that owns a column argument, and handed to
        /// any SqlOver created here.
        /// </summary>
        private SqlSelectTableCollection tables;
        private SqlTextBuilder sqlStringBuilder;
        private ParameterCollection sqlParameterCollection;
        private Over sqlOverComponent;
        private CommandData sqlOverCommand;
        private string name = string.Empty;

        public SqlAggregateFunction(string name, object param, ISqlContainer container)
        {
            // InitInstance must run first, because the child components created below report back
            // into the CommandData objects it allocates; the argument is set before
            // CreateParameterComponents and InitReturn, which both branch on it.
            InitInstance();
            SetName(name);
            SetParameters(param);
            CreateParameterComponents();
            InitReturn();
            CreateReturnComponent();
            SetSqlContainer(container);
        }

        /// <summary>
        /// The table collection is stored together with the column argument; if it is null, no
        /// argument component is created until Tables is assigned.
        /// </summary>
        public SqlAggregateFunction(string name, Column param, SqlSelectTableCollection tables,
            ISqlContainer container)
        {
            InitInstance();
            SetName(name);
            SetParameters(param, tables);
            CreateParameterComponents();
            InitReturn();
            CreateReturnComponent();
            SetSqlContainer(container);
        }

        public SqlOver Over
        {
            get { return GetOverComponent() as SqlOver; }
        }

        /// <summary>
        /// Reading this goes through Over and so creates the OVER component when none exists.
        /// </summary>
        internal bool HasOver
        {
            get { return Over.IsBuildOver; }
        }

        internal object Parameter
        {
            get { return param; }
        }

        internal object ReturnOutput
        {
            get { return returnOutput; }
        }

        internal SqlSelectTableCollection Tables
        {
            get { return tables; }
            set
            {
                // Assigning the same collection again does nothing, and a non-column argument
                // ignores the tables.
                if (tables != value)
                {
                    tables = value;
                    if (param is Column)
                    {
                        // When the new collection is null the existing argument component is kept,
                        // and CreateParameterComponents then returns without creating one.
                        if ((sqlParameterComponent != null) && (tables != null))
                        {
                            // The slot is cleared before the site is dropped, so during that step
                            // the old component no longer matches the argument slot, which
                            // RemoveComponent refuses to remove.
                            ISqlComponent oldComponent = sqlParameterComponent;
                            sqlParameterComponent = null;
                            oldComponent.Site = null;
                        }
                        // The new component fills the emptied slot; had the old one still been
                        // there, AddComponent would reject a second argument.
                        CreateParameterComponents();
                    }
                }
            }
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// Children are listed in the order argument, OVER, return, leaving out empty slots.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> list = new List<ISqlComponent>();
            if (sqlParameterComponent != null)
            {
                list.Add(sqlParameterComponent);
            }
            if (sqlOverComponent != null)
            {
                list.Add((ISqlComponent)sqlOverComponent);
            }
            if (returnComponent != null)
            {
                list.Add((ISqlComponent)returnComponent);
            }
            return new SqlComponentCollection(list.ToArray());
        }

        protected override string GetName()
        {
            return name;
        }

        protected override object[] GetParameters()
        {
            return new object[] { param };
        }

        /// <summary>
        /// The array holds a null element when no argument component exists, for example a column
        /// argument with no tables.
        /// </summary>
        protected override ISqlComponent[] GetParameterComponents()
        {
            return new ISqlComponent[] { sqlParameterComponent };
        }

        protected override object GetReturn()
        {
            return returnOutput;
        }

        protected override ColumnComponent GetReturnComponent()
        {
            return returnComponent;
        }

        /// <summary>
        /// The OVER component is created on first access; the slot itself is only assigned in
        /// AddComponent.
        /// </summary>
        protected virtual Over GetOverComponent()
        {
            if (sqlOverComponent == null)
            {
                CreateOverComponent();
            }
            return sqlOverComponent;
        }

        protected virtual void SetName(string name)
        {
            if (this.name != name)
            {
                this.name = name;
                Changed = true;
            }
        }

        protected virtual void SetParameters(object param)
        {
            if (this.param != param)
            {
                this.param = param;
                Changed = true;
            }
        }

        /// <summary>
        /// Tables are only stored when the argument changes; passing the same column with another
        /// collection leaves tables untouched.
        /// </summary>
        protected virtual void SetParameters(Column param, SqlSelectTableCollection tables)
        {
            if (this.param != (object)param)
            {
                this.param = param;
                this.tables = tables;
                Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // Each slot accepts one kind of child. Passing the child already in a slot only
            // re-creates its site when it has none or it belongs to another container, and does
            // not mark the function changed.
            if (component is SqlColumnExpressionComponent || component is SqlValueComponent)
            {
                if (component == sqlParameterComponent)
                {
                    if ((component.Site == null) || (component.Site.Container != this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                    return;
                }
                // A second, different argument component is refused.
                if (sqlParameterComponent != null)
                {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
                sqlParameterComponent = component;
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            else if (component is SqlOver)
            {
                if (component == sqlOverComponent)
                {
                    if ((component.Site == null) || (component.Site.Container != this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                    return;
                }
                if (sqlOverComponent != null)
                {
                    component.Site = null;
                }
                // Unlike the other slots, the OVER slot may be replaced. Its ORDER BY building is
                // switched off, and Validation separately rejects any order columns.
                sqlOverComponent = (component as SqlOver);
                component.Site = CreateSqlSite(component);
                ((SqlOver)sqlOverComponent).OrderByBuildStatus = false;
                Changed = true;
            }
            else if (component is ReturnColumnComponent)
            {
                if (component == returnComponent)
                {
                    if ((component.Site == null) || (component.Site.Container != this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                    return;
                }
                // Only one return column is allowed.
                if (returnComponent != null)
                {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
                returnComponent = (component as ReturnColumnComponent);
                component.Site = CreateSqlSite(component);
                Changed = true;
            }
            else
            {
                // Any other component type is rejected, with the four accepted types listed.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlColumnExpressionComponent), typeof(SqlValueComponent), typeof(SqlOver), typeof(ReturnColumnComponent) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // A null component is never contained, even while a slot is empty.
            return ((component != null) && ((sqlParameterComponent == component) || (component == sqlOverComponent)
                || (returnComponent == component)));
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool flag = false;
            if (component != null)
            {
                // Argument and return are fixed for the life of the function; only the OVER
                // component can be removed, which clears its site and marks the function changed.
                if ((sqlParameterComponent == component) || (returnComponent == component))
                {
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
                else if (sqlOverComponent == component)
                {
                    sqlOverComponent = null;
                    flag = true;
                }
                if (flag)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    Changed = true;
                }
            }
            // Returns false for null or for a component in no slot.
            return flag;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool flag = false;
            if (component != null)
            {
                if (sqlParameterComponent == component)
                {
                    // Children call this while building; the text is stored per slot and joined
                    // later in ComponentSqlBuilder.
                    sqlParameterCommand.SqlText = sql;
                    flag = true;
                }
                else if (sqlOverComponent == component)
                {
                    sqlOverCommand.SqlText = sql;
                    flag = true;
                }
                else if (returnComponent == component)
                {
                    resultCommand.SqlText = sql;
                    flag = true;
                }
            }
            return flag;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool flag = false;
            if (component != null)
            {
                if (sqlParameterComponent == component)
                {
                    // Each call replaces that slot's parameter list instead of appending, so
                    // rebuilding a child does not duplicate its parameters.
                    sqlParameterCommand.Parameters.Clear();
                    sqlParameterCommand.Parameters.AddRange(parameters);
                    flag = true;
                }
                else if (sqlOverComponent == component)
                {
                    sqlOverCommand.Parameters.Clear();
                    sqlOverCommand.Parameters.AddRange(parameters);
                    flag = true;
                }
                else if (returnComponent == component)
                {
                    resultCommand.Parameters.Clear();
                    resultCommand.Parameters.AddRange(parameters);
                    flag = true;
                }
            }
            return flag;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool flag = false;
            // When nothing changed, the earlier registration with the container stands and the
            // call reports success without rebuilding.
            if (Changed)
            {
                ISqlContainer sqlContainer = GetSqlContainer();
                // Both buffers are cleared so a rebuild starts from nothing.
                sqlStringBuilder.Clear();
                sqlParameterCollection.Clear();
                // Validation reads Over, which creates the OVER component when the slot is empty,
                // so it runs before the OVER check below.
                Validation();
                // The argument component must exist by now; with a column argument and no tables
                // it is null and this call throws.
                flag = sqlParameterComponent.SqlBuilder();
                if (flag && (sqlOverComponent != null))
                {
                    flag = ((ISqlComponent)sqlOverComponent).SqlBuilder();
                }
                if (flag)
                {
                    flag = ((ISqlComponent)returnComponent).SqlBuilder();
                }
                if (flag)
                {
                    // For an aggregate named SUM whose argument builds to t.Amount, the pieces are
                    // added as SUM(t.Amount), the OVER text, AS, then the return column text;
                    // parameters follow in the same order.
                    sqlStringBuilder.Add(name + "(" + sqlParameterCommand.SqlText + ")");
                    sqlStringBuilder.Add(sqlOverCommand.SqlText);
                    sqlStringBuilder.Add("AS");
                    sqlStringBuilder.Add(resultCommand.SqlText);
                    sqlParameterCollection.AddRange(sqlParameterCommand.Parameters);
                    sqlParameterCollection.AddRange(sqlOverCommand.Parameters);
                    sqlParameterCollection.AddRange(resultCommand.Parameters);
                    // Without a container the text is built but not passed on.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, sqlStringBuilder.ToString());
                        sqlContainer.RegisterParameter(this, sqlParameterCollection.ToArray());
                    }
                }
                // Changed is cleared only when every child built, so a failed build is retried on
                // the next call.
                Changed = !flag;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        protected virtual void CreateParameterComponents()
        {
            // The created component is not kept here; the argument slot is only assigned in
            // AddComponent.
            if (param is Column)
            {
                Column column = param as Column;
                if (tables == null)
                {
                    return;
                }
                // The owning table is looked up by the column's DataSchema; a select expression
                // and a table component each use their own constructor, and anything else means
                // the column is not found.
                ISqlComponent component = tables[column.DataSchema];
                if (component is SelectExpression)
                {
                    new SqlColumnExpressionComponent(component as SelectExpression, column, this);
                }
                else
                {
                    if (!(component is TableComponent))
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                        return;
                    }
                    new SqlColumnExpressionComponent(component as TableComponent, column, this);
                }
            }
            else
            {
                // The value's runtime type picks the default SqlDbType, so a non-column argument
                // must not be null.
                SqlDbType dbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(param.GetType());
                new SqlValueComponent(dbType, param, this);
            }
        }

        protected virtual void CreateReturnComponent()
        {
            // A type other than Column here stops construction with an exception.
            if (returnOutput is Column)
            {
                new ReturnColumnComponent(returnOutput as Column, null, this);
            }
            else
            {
                ExceptionHelper.ThrowInvalidReturn();
            }
        }

        protected virtual void CreateOverComponent()
        {
            new SqlOver(tables, this);
        }

        protected virtual void InitInstance()
        {
            sqlParameterCommand = new CommandData();
            resultCommand = new CommandData();
            sqlStringBuilder = new SqlTextBuilder();
            sqlParameterCollection = new ParameterCollection();
            sqlOverCommand = new CommandData();
        }

        /// <summary>
        /// A column argument returns a clone of itself, so the return column keeps the argument's
        /// schema; any other argument gets a column named RETURN of type VarNumeric.
        /// </summary>
        protected virtual void InitReturn()
        {
            if (param is Column)
            {
                Column column = ((ICloneable)param).Clone() as Column;
                returnOutput = column;
            }
            else
            {
                Column column2 = new Column();
                column2.SetName("RETURN");
                column2.SetDbType(DbType.VarNumeric);
                returnOutput = column2;
            }
        }

        protected virtual void Validation()
        {
            // The OVER clause of these aggregates cannot carry ORDER BY columns; any order column
            // stops the build with an exception.
            if (Over.Order.HasColumns)
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }
        }

        /// <summary>
        /// The function's return column, named with the function's name as a prefix.
        /// </summary>
        protected class ReturnColumnComponent : SqlSelectColumn
        {
            public ReturnColumnComponent(Column schema, SqlSelectTable table, ISqlContainer container)
                : base(schema, table, container)
            {
            }

            /// <summary>
            /// For function SUM and a return column named Amount this gives
            /// SUM.Amount.&lt;UniqueID&gt;; with no aggregate container or an empty function name
            /// the prefix is dropped, giving Amount.&lt;UniqueID&gt;.
            /// </summary>
            internal override string GetSelectColumn()
            {
                string namespaceName = GetNamespaceName();
                if (string.IsNullOrEmpty(namespaceName))
                {
                    return string.Format("{0}.{1}", Name, ColumnSchema.UniqueID);
                }
                return string.Format("{0}.{1}.{2}", namespaceName, Name, ColumnSchema.UniqueID);
            }

            internal virtual string GetNamespaceName()
            {
                string str = string.Empty;
                SqlAggregateFunction container = GetSqlContainer() as SqlAggregateFunction;
                if (container != null)
                {
                    str = container.GetName();
                }
                return str;
            }

            /// <summary>
            /// Registers the inherited sqlSelectReferenceColumn text, not GetSelectColumn, with the
            /// container, and always reports success since there are no children to build.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool flag = false;
                if (Changed)
                {
                    ISqlContainer sqlContainer = GetSqlContainer();
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, sqlSelectReferenceColumn);
                    }
                    flag = true;
                    Changed = false;
                }
                else
                {
                    flag = true;
                }
                return flag;
            }
        }
    }
}
