/*
 * Generates the SQL for a ranking function call of the form name(argument), then the OVER text,
 * then AS and the return column, together with its parameters. The constructors run a fixed
 * sequence: they create the text and parameter buffers, store the name, argument and tables, and
 * construct child components for the optional argument value and the return column, passing this
 * object as their container; the OVER child is created lazily. Children send their text and
 * parameters back through RegisterSql and RegisterParameter, which route them by identity into
 * three CommandData buffers. When Changed is set, ComponentSqlBuilder builds the children in
 * order, joins their registered output, and registers the result with the outer container.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.Ranking
{
    public abstract class SqlRankingFunction : AnalyticFunction
    {
        #region members

        /// <summary>
        /// Holds the SQL and parameters registered by the argument value component; when its text
        /// is empty, the call is rendered as name().
        /// </summary>
        private CommandData cmdUdt;
        /// <summary>
        /// Despite its name, this buffer holds whatever the OVER component registers, not only a
        /// partition clause.
        /// </summary>
        private CommandData cmdCalcPartition;
        /// <summary>
        /// Holds what the return column component registers; it is emitted after the AS keyword.
        /// </summary>
        private CommandData cmdCalcOrder;
        /// <summary>
        /// Assembled text of the whole call, cleared and rebuilt on every build that runs while
        /// Changed is set.
        /// </summary>
        internal SqlTextBuilder cmdCalc;
        private ISqlComponent sqlValue;
        private Column colReturn;
        private ColumnComponent sqlReturn;
        private string funName = string.Empty;
        /// <summary>
        /// The raw argument value, compared by reference in SetParameters; it is passed to
        /// CreateParameterComponents to pick a SqlDbType.
        /// </summary>
        private Object valOver;
        private Over sqlOver;
        private SqlSelectTableCollection tableColl;
        internal ParameterCollection cmdParams;
        
        #endregion

        #region properties

        public Column Return
        {
            get { return GetReturn(); }
        }

        /// <summary>
        /// Reading this property creates the OVER component on first access through
        /// GetOverComponent, so even a read has a side effect.
        /// </summary>
        public SqlOver Over
        {
            get { return GetOverComponent() as SqlOver; }
        }

        internal SqlSelectColumn ReturnComponent
        {
            get { return GetReturnComponent() as SqlSelectColumn; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// The call order matters: SetName must run before InitReturn, which names the return
        /// column after funName. InitReturn must run before CreateReturnComponent, which throws if
        /// colReturn is null. SetParameters must run before CreateParameterComponents, which reads
        /// valOver.
        /// </summary>
        public SqlRankingFunction(string name, Object param, SqlSelectTableCollection tables,
            ISqlContainer container)
            : base()
        {
            this.InitInstance();
            this.SetName(name);
            this.SetParameters(param);
            this.CreateParameterComponents();
            this.SetTableCollection(tables);
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }

        /// <summary>
        /// Variant for functions without an argument: it has no value component, so the generated
        /// call text is name().
        /// </summary>
        public SqlRankingFunction(string name, SqlSelectTableCollection tables,
            ISqlContainer container)
            : base()
        {
            this.InitInstance();
            this.SetName(name);
            this.SetTableCollection(tables);
            this.InitReturn();
            this.CreateReturnComponent();
            this.SetSqlContainer(container);
        }
        
        #endregion

        #region methods

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override string GetName()
        {
            return funName;
        }

        protected override Object[] GetParameters()
        {
            // Always returns a one-element array, even when no argument was given and valOver is
            // null.
            Object[] array = new Object[1] { valOver };
            return array;
        }
        
        protected override ISqlComponent[] GetParameterComponents()
        {
            ISqlComponent[] array = new ISqlComponent[1] { sqlValue };
            return array;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The order is value, OVER, return, and null children are skipped, so the collection
            // can have from zero to three entries.
            List<ISqlComponent> list = new List<ISqlComponent>();
            if (sqlValue != null) list.Add(sqlValue);
            if (sqlOver != null) list.Add((ISqlComponent)sqlOver);
            if (sqlReturn != null) list.Add((ISqlComponent)sqlReturn);

            return new SqlComponentCollection(list.ToArray());
        }

        protected virtual Column GetReturn()
        {
            return colReturn;
        }

        protected override ColumnComponent GetReturnComponent()
        {
            return sqlReturn;
        }

        protected virtual Over GetOverComponent()
        {
            if (sqlOver == null) this.CreateOverComponent();
            return sqlOver;
        }

        protected virtual void SetName(string name)
        {
            // Changed is set only when the name actually differs, which avoids a rebuild when the
            // same name is assigned again.
            if (funName != name)
            {
                funName = name;
                this.Changed = true;
            }
        }

        protected virtual void SetParameters(Object param)
        {
            // Both operands are object, so != compares references: two separately boxed equal
            // numbers count as a change and mark Changed.
            if (valOver != param)
            {
                valOver = param;
                this.Changed = true;
            }
        }

        protected virtual void SetTableCollection(SqlSelectTableCollection tables)
        {
            if (tableColl != tables)
            {
                tableColl = tables;
                this.Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            System.Type[] types = new System.Type[] {
                typeof(SqlValueComponent), 
                typeof(SqlOver), 
                typeof(SqlSelectColumn)};

            // Each of the three slots is matched by type. Re-adding the component that already
            // fills a slot only re-sites it, and only when its site is missing or belongs to
            // another container; Changed is not touched in that case.
            if (component is SqlValueComponent)
            {
                if (component == sqlValue)
                {
                    if ((component.Site == null) || (component.Site.Container != this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    // The value slot can be filled only once; adding a second, different value
                    // component throws instead of replacing the first.
                    if (sqlValue != null) ExceptionHelper.ThrowComponentExists("component", component, this);
                    sqlValue = component;
                    component.Site = CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else if (component is SqlOver)
            {
                if (component == sqlOver)
                {
                    if ((component.Site == null) || (component.Site.Container != this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    // Unlike the value and return slots, the OVER slot accepts a replacement: a
                    // different SqlOver takes the slot and marks Changed.
                    if (sqlOver != null) component.Site = null;
                    sqlOver = (SqlOver)component;
                    component.Site = CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else if (component is SqlSelectColumn)
            {
                if (component == sqlReturn)
                {
                    if ((component.Site == null) || (component.Site.Container != this))
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    // Like the value slot, the return slot can be filled only once.
                    if (sqlReturn != null) ExceptionHelper.ThrowComponentExists("component", component, this);
                    sqlReturn = (SqlSelectColumn)component;
                    component.Site = CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                // Any component outside the three accepted types is rejected, and the accepted
                // types are listed in the exception.
                ExceptionHelper.ThrowInvalidComponentType("component", this, types);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return ((component != null) &&
                ((sqlValue == component) || (component == sqlOver) || (sqlReturn == component)));
        }
        
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool flag = false;

            if (component != null)
            {
                // The value and return components cannot be detached; asking to remove either one
                // throws rather than returning false.
                if ((sqlValue == component) || (sqlReturn == component))
                {
                    ExceptionHelper.ThrowComponentNotFound(this);
                }
                else if (sqlOver == component)
                {
                    // Only the OVER component is removable. The next access through Over or
                    // Validation creates a fresh one.
                    sqlOver = null;
                    flag = true;
                }

                if (flag)
                {
                    if (component.Site != null) component.Site = null;
                    this.Changed = true;
                }
            }

            // Returns false for a null component or one this function does not hold.
            return flag;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool flag = false;
            if (component != null)
            {
                // Routing compares by reference identity, so only the exact child instances held
                // in the fields are accepted. Any other component returns false and its SQL is
                // dropped.
                if (component == sqlValue)
                {
                    cmdUdt.SqlText = sql;
                    flag = true;
                }
                else if (component == sqlOver)
                {
                    cmdCalcPartition.SqlText = sql;
                    flag = true;
                }
                else if (component == sqlReturn)
                {
                    cmdCalcOrder.SqlText = sql;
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
                if (component == sqlValue)
                {
                    // Clearing before AddRange makes each registration replace the earlier one
                    // instead of adding to it.
                    cmdUdt.Parameters.Clear();
                    cmdUdt.Parameters.AddRange(parameters);
                    flag = true;
                }
                else if (component == sqlOver)
                {
                    cmdCalcPartition.Parameters.Clear();
                    cmdCalcPartition.Parameters.AddRange(parameters);
                    flag = true;
                }
                else if (component == sqlReturn)
                {
                    cmdCalcOrder.Parameters.Clear();
                    cmdCalcOrder.Parameters.AddRange(parameters);
                    flag = true;
                }
            }
            return flag;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool flag = false;

            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                // Validation reads the Over property, which creates the OVER component if it is
                // missing before the children are built below.
                this.Validation();
                // Both buffers are cleared so that a repeated build does not append to text and
                // parameters from the previous one.
                cmdCalc.Clear();
                cmdParams.Clear();
                // With no argument component, the argument step counts as successful and building
                // goes on to OVER and return.
                if (sqlValue != null)
                {
                    flag = sqlValue.SqlBuilder();
                }
                else
                {
                    flag = true;
                }
                // Each step runs only if the one before it succeeded, so a failure stops the rest
                // of the build and skips assembly and registration.
                if (flag) flag = ((ISqlComponent)sqlOver).SqlBuilder();
                if (flag) flag = ((ISqlComponent)sqlReturn).SqlBuilder();
                if (flag)
                {
                    // For example, with funName "RANK" and no argument the call text is RANK();
                    // with an argument whose SQL is @p0, it is RANK(@p0). The OVER text, "AS" and
                    // the return column text follow.
                    if (string.IsNullOrEmpty(cmdUdt.SqlText))
                    {
                        cmdCalc.Add(
                            String.Format("{0}{1}", funName, "()"));
                    }
                    else
                    {
                        cmdCalc.Add(
                            String.Format("{0}{1}{2}{3}", funName, "(", cmdUdt.SqlText, ")"));
                    }
                    cmdCalc.Add(cmdCalcPartition.SqlText);
                    cmdCalc.Add("AS");
                    cmdCalc.Add(cmdCalcOrder.SqlText);
                    // Parameters are appended in the same order as the text pieces, so argument
                    // parameters come first and return column parameters last.
                    cmdParams.AddRange(cmdUdt.Parameters);
                    cmdParams.AddRange(cmdCalcPartition.Parameters);
                    cmdParams.AddRange(cmdCalcOrder.Parameters);

                    // Without a container, the text is still assembled into cmdCalc and cmdParams
                    // but is not registered anywhere.
                    if (container != null)
                    {
                        container.RegisterSql(this, cmdCalc.ToString());
                        container.RegisterParameter(this, cmdParams.ToArray());
                    }
                }

                // Changed is reset only when every child built, so a failed build is retried on
                // the next call.
                this.Changed = !flag;
            }
            else
            {
                // When nothing has changed, the earlier result is treated as current and no
                // rebuild happens.
                flag = true;
            }

            return flag;
        }

        protected virtual void CreateParameterComponents()
        {
            // valOver must not be null here, because GetType is called on it to map the runtime
            // type to a default SqlDbType.
            SqlDbType type = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(valOver.GetType());
            // The new component is held only in a local variable that shadows the field. The
            // sqlValue field is assigned only inside AddComponent.
            SqlValueComponent sqlValue = new SqlValueComponent(type, valOver, this);
        }

        protected virtual void CreateOverComponent()
        {
            // The local shadows the field as well; sqlOver is set only through AddComponent.
            SqlOver sqlOver = new SqlOver(tableColl, this);
        }

        protected virtual void CreateReturnComponent()
        {
            if (colReturn != null)
            {
                ReturnColumnComponent sqlReturn = new ReturnColumnComponent(colReturn, this);
            }
            else
            {
                // Reached only when InitReturn has not run first or has been overridden to leave
                // colReturn null.
                ExceptionHelper.ThrowArgumentNull("Return");
            }
        }

        protected virtual void InitInstance()
        {
            cmdUdt = new CommandData();
            cmdCalcPartition = new CommandData();
            cmdCalcOrder = new CommandData();
            cmdCalc = new SqlTextBuilder();
            cmdParams = new ParameterCollection();
        }

        protected virtual void InitReturn()
        {
            colReturn = new Column();
            // The return column takes the function name, so the name must be set before this runs.
            colReturn.SetName(funName);
            colReturn.SetDbType(DbType.VarNumeric);
        }
        
        protected virtual void Validation()
        {
            // A ranking call is accepted only when its OVER component reports an ORDER BY
            // condition; otherwise building stops with an exception.
            if (!Over.OrderByCondition)
            {
                ExceptionHelper.ThrowInvalidComponent("Over", this);
            }
        }

        #endregion

        #region class ReturnColumnComponent

        /// <summary>
        /// Represents the function's result column. It has no source table, which is why null is
        /// passed as the table to the base constructor.
        /// </summary>
        protected class ReturnColumnComponent : SqlSelectColumn
        {
            public ReturnColumnComponent(Column schema, ISqlContainer container)
                : base(schema, (SqlSelectTable)null, container) 
            { }

            /// <summary>
            /// For example, when the container's function name is "RANK", the column name is "R"
            /// and the UniqueID is 7, the result is RANK.R.7. Without a function name it is R.7.
            /// </summary>
            internal override string GetColumnName()
            {
                string func = this.GetSqlFunctionName();

                if (string.IsNullOrEmpty(func))
                {
                    return string.Format("{0}.{1}", base.Name, this.ColumnSchema.UniqueID);
                }
                else
                {
                    return string.Format("{0}.{1}.{2}", func, this.Name, this.ColumnSchema.UniqueID);
                }
            }

            internal virtual string GetSqlFunctionName()
            {
                string name = string.Empty;
                // Yields an empty name when the container is not a SqlRankingFunction, which
                // selects the two-part form in GetColumnName.
                SqlRankingFunction function = this.GetSqlContainer() as SqlRankingFunction;
                if (function != null)
                {
                    name = function.GetName();
                }
                return name;
            }

            protected override bool ComponentSqlBuilder()
            {
                bool flag = false;

                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // Registers the base class's reference column text rather than building
                        // new SQL; the owning function places this text after AS.
                        container.RegisterSql(this, this.sqlSelectReferenceColumn);
                    }
                    // This build always reports success, with or without a container, so the
                    // return step never stops the owning function's build.
                    flag = true;
                    this.Changed = false;
                }
                else
                {
                    flag = true;
                }

                return flag;
            }
        }
        #endregion
    }
}
