/*
 * Builds the SQL for a call to a scalar user-defined function used as a select column, and the
 * parameters that go with it. The parameter collection component builds its own SQL and hands the
 * text and parameters back through RegisterSql and RegisterParameter, which store them in
 * commandData. ComponentSqlBuilder then joins the function name, that text, "AS" and the return
 * column's text, and registers the result with the outer container. The shared table collection is
 * passed down to nested aggregate and scalar functions given as parameters, so column arguments at
 * any depth resolve against the same tables.
 */
using System;
using System.Data;
using Telremex;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.MySql;

namespace Telremex.Data.MySql.Functions.User
{
    public class MySqlScalarUserDefinedFunctionColumn : Telremex.Data.Common.ScalarUserDefinedFunction
    {
        /// <summary>
        /// Set only through AddComponent and cleared by RemoveComponent; it is the sole component
        /// listed by GetSqlComponentCollection.
        /// </summary>
        private MySqlScalarUserDefinedFunctionColumn.ParameterCollectionComponent parameterCollectionComponent;

        /// <summary>
        /// Receives the SQL text and parameters that the parameter collection component registers
        /// back into this function.
        /// </summary>
        private CommandData commandData;

        /// <summary>
        /// Assigned directly by CreateReturnComponent or through AddComponent; its CommandText
        /// supplies the text after "AS".
        /// </summary>
        private MySqlScalarUserDefinedFunctionColumn.ReturnColumnComponent returnComponent;

        /// <summary>
        /// Reused across builds and cleared at the start of each one, so text from an earlier build
        /// never carries over.
        /// </summary>
        private SqlTextBuilder sqlParts;

        /// <summary>
        /// Stays null when the two-argument constructor is used; column-valued parameters then
        /// yield no expression component until Tables is set.
        /// </summary>
        private Telremex.Data.MySql.Tables.MySqlSelectTableCollection tables;

        internal Return FunctionReturn
        {
            get
            {
                return GetReturn();
            }
        }

        internal Telremex.Data.MySql.Columns.MySqlSelectColumn ReturnColumn
        {
            get
            {
                // Gives null when there is no return component or when it is not a
                // MySqlSelectColumn.
                return GetReturnComponent() as Telremex.Data.MySql.Columns.MySqlSelectColumn;
            }
        }

        internal Telremex.Data.MySql.Tables.MySqlSelectTableCollection Tables
        {
            get
            {
                return tables;
            }

            set
            {
                tables = value;
            }
        }

        public MySqlScalarUserDefinedFunctionColumn(object dataSchema, ISqlContainer container) : base(dataSchema, container)
        {
        }

        public MySqlScalarUserDefinedFunctionColumn(object dataSchema, Telremex.Data.MySql.Tables.MySqlSelectTableCollection tables, ISqlContainer container) : base(dataSchema, container)
        {
            this.tables = tables;
        }

        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return Telremex.Data.MySql.Common.MySqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            ISqlComponent[] sqlComponents = new ISqlComponent[1];
            sqlComponents[0] = parameterCollectionComponent;
            return new SqlComponentCollection(sqlComponents);
        }

        protected override IParameterComponent[] GetParameterComponents()
        {
            return parameterCollectionComponent.ParameterComponents;
        }

        protected override ISqlComponent GetReturnComponent()
        {
            return returnComponent;
        }

        protected virtual MySqlScalarUserDefinedFunctionColumn.ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return parameterCollectionComponent;
        }

        /// <summary>
        /// Builds only when Changed is set; otherwise it reports success and keeps the SQL
        /// registered earlier. The parameter component's build fills commandData through
        /// RegisterSql and RegisterParameter before the parts are joined. For a function named fn
        /// with parameter text (a, b) and return column `ret`, the parts are fn, (a, b), AS and
        /// `ret`, in that order.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool bResult = false;
            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                ISqlComponent parameterComponent = GetParameterCollectionComponent();
                sqlParts.Clear();
                bResult = parameterComponent.SqlBuilder();
                if (bResult)
                {
                    sqlParts.Add(GetName());
                    sqlParts.Add(commandData.SqlText);
                    sqlParts.Add("AS");
                    sqlParts.Add(ReturnColumn.CommandText);
                    // With no container the SQL is still built, but nothing is registered.
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlParts.ToString());
                        container.RegisterParameter(this, commandData.Parameters.ToArray());
                    }
                }
                // Changed is cleared only when the build succeeded, so a failed build is retried
                // on the next call.
                Changed = !bResult;
            }
            else
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Adding the instance already held changes nothing and leaves Changed as it is; a new
        /// instance gets a site from this function and marks it for rebuild. Any other component
        /// type goes to ThrowInvalidComponent.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is MySqlScalarUserDefinedFunctionColumn.ParameterCollectionComponent)
            {
                if (parameterCollectionComponent != component)
                {
                    parameterCollectionComponent = component as MySqlScalarUserDefinedFunctionColumn.ParameterCollectionComponent;
                    component.Site = this.CreateSqlSite(component);
                    Changed = true;
                }
            }
            else if (component is MySqlScalarUserDefinedFunctionColumn.ReturnColumnComponent)
            {
                if (returnComponent != component)
                {
                    returnComponent = component as MySqlScalarUserDefinedFunctionColumn.ReturnColumnComponent;
                    component.Site = this.CreateSqlSite(component);
                    Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Matches only the parameter collection component; the return component is not
            // compared here.
            return component != null && component == parameterCollectionComponent;
        }

        /// <summary>
        /// A component that is neither held component returns false and leaves Changed untouched.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool bResult = false;
            if (parameterCollectionComponent == component)
            {
                parameterCollectionComponent = null;
                bResult = true;
            }
            else if (returnComponent == component)
            {
                returnComponent = null;
                bResult = true;
            }
            if (bResult)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }
            return bResult;
        }

        /// <summary>
        /// Accepts SQL only from the current parameter collection component and returns false for
        /// any other caller, leaving commandData unchanged.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool bResult = false;
            if (GetParameterCollectionComponent() == component)
            {
                commandData.SqlText = sql;
                bResult = true;
            }
            return bResult;
        }

        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool bResult = false;
            if (GetParameterCollectionComponent() == component)
            {
                // Clearing before AddRange replaces the earlier set, so repeated builds do not
                // pile up duplicate parameters.
                commandData.Parameters.Clear();
                commandData.Parameters.AddRange(parameters);
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Assigns the field directly, so unlike AddComponent it sets no site and does not mark the
        /// function changed.
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            returnComponent = new MySqlScalarUserDefinedFunctionColumn.ReturnColumnComponent(GetReturn().Column, this);
        }

        protected override void InitInstance()
        {
            base.InitInstance();
            // commandData and sqlParts are created here, before any build or registration can use
            // them.
            commandData = new CommandData();
            sqlParts = new SqlTextBuilder();
        }

        protected override void InitParameters()
        {
            base.InitParameters();
            // The new component is not stored here; the loop below reads the field, which in this
            // class only AddComponent sets.
            new MySqlScalarUserDefinedFunctionColumn.ParameterCollectionComponent(this);
            foreach (Parameter param in GetParameters())
            {
                parameterCollectionComponent.Add(param);
            }
        }

        protected override void InitReturn()
        {
            base.InitReturn();
            // A function without a return gets no return component.
            if (GetReturn() != null)
            {
                GetReturn().InitDefaultColumn();
                CreateReturnComponent();
            }
        }

        /// <summary>
        /// Holds the function's arguments and turns each argument value into a SQL component,
        /// resolving columns against the owning function's tables.
        /// </summary>
        protected class ParameterCollectionComponent : Telremex.Data.MySql.Common.MySqlParameterCollectionComponent
        {
            private Column parameterColumn;

            internal MySqlScalarUserDefinedFunctionColumn Function
            {
                get
                {
                    // Null when the container is not a MySqlScalarUserDefinedFunctionColumn.
                    return this.GetSqlContainer() as MySqlScalarUserDefinedFunctionColumn;
                }
            }

            public ParameterCollectionComponent(ISqlContainer container) : base(true, container)
            {
            }

            public override void Add(Parameter item)
            {
                // Only input parameters are allowed; any other direction is passed to
                // ThrowInvalidPropertyValue before the item would be added.
                if (item.ParameterDirection != System.Data.ParameterDirection.Input)
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("item", "ParameterDirection", item, System.Data.ParameterDirection.Input);
                }
                base.Add(item);
            }

            /// <summary>
            /// Chooses a component by the argument's value: a Column is resolved through the
            /// owner's tables, while column expressions and nested aggregate or scalar functions
            /// are added to the container and reused as they are. Any other value, and a null
            /// param, goes to the base implementation.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
            {
                if (param != null)
                {
                    if (param.Value is Column)
                    {
                        MySqlScalarUserDefinedFunctionColumn ownerFunction = Function;
                        // No owner or no tables means a column cannot be resolved, so null is
                        // returned rather than an expression.
                        if (ownerFunction == null || ownerFunction.tables == null)
                        {
                            return null;
                        }
                        Column column = param.Value as Column;
                        // The column's DataSchema is the key that finds the table or subquery it
                        // belongs to.
                        ISqlComponent tableComponent = ownerFunction.tables.dataSchemaTableDictionary[column.DataSchema].Component;
                        if (tableComponent is Telremex.Data.Common.SelectExpression)
                        {
                            return new Telremex.Data.MySql.Expressions.MySqlColumnExpressionComponent(tableComponent as Telremex.Data.Common.SelectExpression, column, this);
                        }
                        if (tableComponent is Telremex.Data.Common.TableComponent)
                        {
                            return new Telremex.Data.MySql.Expressions.MySqlColumnExpressionComponent(tableComponent as Telremex.Data.Common.TableComponent, column, this);
                        }
                        // A table entry that is neither a select expression nor a table component
                        // leads to ThrowColumnNotFound.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    else
                    {
                        if (param.Value is Telremex.Data.MySql.Expressions.MySqlColumnExpressionComponent)
                        {
                            ISqlComponent columnComponent = param.Value as ISqlComponent;
                            container.Add(columnComponent);
                            return columnComponent;
                        }
                        if (param.Value is Telremex.Data.MySql.Functions.Aggregate.MySqlAggregateFunction)
                        {
                            Telremex.Data.MySql.Functions.Aggregate.MySqlAggregateFunction function = param.Value as Telremex.Data.MySql.Functions.Aggregate.MySqlAggregateFunction;
                            container.Add(function);
                            if (Function != null)
                            {
                                // Giving the nested aggregate this function's tables lets its own
                                // column arguments resolve against the same tables.
                                function.Tables = Function.tables;
                            }
                            return function;
                        }
                        if (param.Value is MySqlScalarUserDefinedFunctionColumn)
                        {
                            MySqlScalarUserDefinedFunctionColumn scalarFunction = param.Value as MySqlScalarUserDefinedFunctionColumn;
                            container.Add(scalarFunction);
                            if (Function != null)
                            {
                                scalarFunction.Tables = Function.tables;
                            }
                            return scalarFunction;
                        }
                    }
                }
                return base.CreateExpressionComponent(container, param);
            }
        }

        /// <summary>
        /// Stands for the function's return value in the select list; it builds no SQL of its own,
        /// and only its text and alias are read.
        /// </summary>
        private class ReturnColumnComponent : Telremex.Data.MySql.Columns.MySqlSelectColumn
        {
            public string PlainName
            {
                get
                {
                    // Backticks are removed so the alias is built from the bare name.
                    return base.Name.Replace("`", string.Empty);
                }
            }

            protected internal ReturnColumnComponent(Column column, ISqlContainer container) : base(column, (Telremex.Data.MySql.Tables.MySqlSelectTable)null, container)
            {
            }

            protected override bool ComponentSqlBuilder()
            {
                // Nothing to build; the outer function reads this column's CommandText directly.
                return true;
            }

            /// <summary>
            /// A non-empty alias from the schema wins; otherwise the alias is the plain name, a dot
            /// and the schema's UniqueID, so a column named `total` with UniqueID 5 gives total.5.
            /// </summary>
            internal override string GetAliasName()
            {
                if (ColumnSchema != null && !string.IsNullOrEmpty(ColumnSchema.AliasName))
                {
                    return ColumnSchema.AliasName;
                }
                return string.Format("{0}.{1}", PlainName, ColumnSchema.UniqueID);
            }
        }
    }
}
