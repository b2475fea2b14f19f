/*
 * Represents an Oracle scalar user-defined function call used as a select column, built from two
 * child components: a parameter collection and a return column. Initialization first creates the
 * command data and text builder, then the parameter and return children, which AddComponent stores
 * while marking the function changed. When changed, ComponentSqlBuilder has the parameter
 * collection build, then joins the function name, the parameter SQL held in commandData, the
 * keyword AS and the return column's alias, and passes the text and parameters up to its own
 * container. Column arguments are resolved against the Tables collection, which nested aggregates
 * and nested functions also receive.
 */
namespace Telremex.Data.OracleClient.Functions.User
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.OracleClient.Common;

    public class OracleScalarUserDefinedFunctionColumn : ScalarUserDefinedFunction
    {
        public OracleScalarUserDefinedFunctionColumn(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
        }

        /// <summary>
        /// Tables supplies the table and subquery components that column arguments are looked up
        /// in; without it, column arguments resolve to null.
        /// </summary>
        public OracleScalarUserDefinedFunctionColumn(object dataSchema, Tables.OracleSelectTableCollection tables, ISqlContainer container)
            : base(dataSchema, container)
        {
            this.Tables = tables;
        }

        #region Properties

        /// <summary>
        /// Null when no return component is set; ComponentSqlBuilder reads its SqlAliasName, so a
        /// return component must exist before a build.
        /// </summary>
        internal Columns.OracleSelectColumn ColumnReturn
        {
            get { return this.GetReturnComponent() as Columns.OracleSelectColumn; }
        }

        internal Tables.OracleSelectTableCollection Tables { get; set; }

        #endregion Properties

        #region Properties Overrides

        internal Return DefineReturn
        {
            get { return this.GetReturn(); }
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        #endregion Properties Overrides

        #region Methods Overrides

        #region Component Methods Overrides

        /// <summary>
        /// Lists the two children in the order parameters then return column; either slot may be
        /// null after RemoveComponent.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(
                new ISqlComponent[] { this.parameterCollection, this.returnComponent });
        }

        protected override IParameterComponent[] GetParameterComponents()
        {
            return this.parameterCollection.ParameterComponents;
        }

        protected override ISqlComponent GetReturnComponent()
        {
            return this.returnComponent;
        }

        protected virtual ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return this.parameterCollection;
        }

        /// <summary>
        /// Holds at most one parameter collection and one return component: a new instance replaces
        /// the old one, gets a site from this container and marks the function changed, while
        /// re-adding the same instance does nothing. Any other component type throws.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is ParameterCollectionComponent)
            {
                if (this.parameterCollection != component)
                {
                    this.parameterCollection = component as ParameterCollectionComponent;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else if (component is ReturnComponent)
            {
                if (this.returnComponent != component)
                {
                    this.returnComponent = component as ReturnComponent;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                    new Type[] { typeof(ParameterCollectionComponent), typeof(ReturnComponent) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null && (component == this.parameterCollection || component == this.returnComponent);
        }

        /// <summary>
        /// Clears the matching slot, detaches the component's site and marks the function changed
        /// so the next build regenerates text; a component that is neither child returns false and
        /// leaves state untouched.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool isRemove = false;
            if (this.parameterCollection == component)
            {
                this.parameterCollection = null;
                isRemove = true;
            }
            else if (this.returnComponent == component)
            {
                this.returnComponent = null;
                isRemove = true;
            }
            if (isRemove)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return isRemove;
        }

        #endregion Compoent Methods Overrides

        #region SQL Methods Overrides

        /// <summary>
        /// Only the parameter collection's text is kept, in commandData.SqlText, where
        /// ComponentSqlBuilder later places it after the function name; text from any other
        /// component is ignored and reported as false.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool isRegister = false;
            if (isRegister = (this.parameterCollection == component))
            {
                this.commandData.SqlText = sql;
            }
            return isRegister;
        }

        /// <summary>
        /// Replaces rather than appends, so after each registration commandData holds only the
        /// parameter collection's latest set.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool isRegister = false;
            if (isRegister = (this.parameterCollection == component))
            {
                this.commandData.Parameters.Clear();
                this.commandData.Parameters.AddRange(parameters);
            }
            return isRegister;
        }

        #endregion SQL Methods Overrides

        #region SqlTextBuilder Methods Overrides

        /// <summary>
        /// Rebuilds only when Changed is set; an unchanged function reports success without
        /// touching the builder or the container.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool build = false;
            if (this.Changed)
            {
                #region SqlTextBuilder

                ISqlContainer container = this.GetSqlContainer();
                ISqlComponent component;

                // Parameter Builder
                component = this.GetParameterCollectionComponent();
                // Clearing first stops text from an earlier build being joined with the new one.
                this.builder.Clear();
                build = component.SqlBuilder();
                if (build)
                {
                    // Pieces go in this order: upper-cased function name, parameter SQL, AS,
                    // return alias; for a function FN_TAX whose return alias is FN_TAX_3, the
                    // output has FN_TAX, then the parameter text, then AS FN_TAX_3.
                    this.builder.Add(this.GetName());
                    this.builder.Add(this.commandData.SqlText);
                    this.builder.Add("AS");
                    this.builder.Add(this.ColumnReturn.SqlAliasName);

                    // Without a container the text is built but registered nowhere, and Changed is
                    // still cleared below.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.builder.ToString());
                        container.RegisterParameter(this, this.commandData.Parameters.ToArray());
                    }
                }

                // Changed is cleared only after a successful build.
                if (build)
                {
                    this.Changed = false;
                }
                #endregion SqlTextBuilder
            }
            else
            {
                build = true;
            }

            return build;
        }

        #endregion SqlTextBuilder Methods Overrides
        #endregion Methods Overrides

        #region Other Virtual Methods
        
        #region SqlTextBuilder Methods Virtual Methods
        
        /// <summary>
        /// The ReturnComponent is constructed with this function as its container and the column
        /// from GetReturn; this method keeps no reference to it.
        /// </summary>
        protected virtual void CreateReturnComponent()
        {
            ReturnComponent component = new ReturnComponent(this.GetReturn().Column, this);
        }

        #endregion SqlTextBuilder Methods Virtual Methods
        #endregion Other Virtual Methods

        #region Methods Virtual Methods
        /// <summary>
        /// A null schema gives an empty name; otherwise the table factory's entity name is
        /// upper-cased before use in SQL.
        /// </summary>
        protected override void InitDataEntityName()
        {
            if (this.DataSchema == null) { this.name = string.Empty; return; }
            this.name = ((DataEntityFactoryBase)this.GetDataFactory().TableFactory).GetDataEntityName(DataSchema).ToUpper();
        }

        /// <summary>
        /// Base setup runs first, then the command data and builder that RegisterSql,
        /// RegisterParameter and ComponentSqlBuilder all rely on are created.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            this.commandData = new CommandData();
            this.builder = new SqlTextBuilder();
        }

        protected override void InitParameters()
        {
            base.InitParameters();
            // Parameter Component
            ParameterCollectionComponent component = new ParameterCollectionComponent(this);
            
            // Parameter Initialize
            foreach (Parameter param in this.GetParameters())
            {
                // Each parameter goes through ParameterCollectionComponent.Add on the field
                // AddComponent sets, so a parameter whose direction is not Input throws during
                // initialization.
                this.parameterCollection.Add(param);
            }
        }

        protected override void InitReturn()
        {
            base.InitReturn();

            // Without a return definition neither a default column nor a return component is
            // created, leaving ColumnReturn null.
            if (this.GetReturn() != null)
            {
                this.GetReturn().InitDefaultColumn();

                CreateReturnComponent();
            }
        }

        #endregion Methods Virtual Methods

        #region ReturnComponent Class Definition

        /// <summary>
        /// Return column with no owning table; the function's SQL uses only its alias.
        /// </summary>
        private class ReturnComponent : Columns.OracleSelectColumn
        {
            internal ReturnComponent(Column column, ISqlContainer container)
                : base(column, (Tables.OracleSelectTable)null, container)
            {
            }

            /// <summary>
            /// Prefers the schema's alias; otherwise joins name and unique ID with an underscore,
            /// so name TOTAL with UniqueID 7 gives TOTAL_7.
            /// </summary>
            internal override string GetAliasName()
            {
                if (this.ColumnSchema != null && !string.IsNullOrEmpty(this.ColumnSchema.AliasName))
                {
                    return this.ColumnSchema.AliasName;
                }

                return string.Format("{0}_{1}", this.Name, this.ColumnSchema.UniqueID);
            }

            /// <summary>
            /// Reports success with nothing to build, since the owner reads only this column's
            /// alias.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                return true;
            }
        }
        #endregion ReturnComponent Class Definition

        #region ParameterCollectionComponent Class Definition
        protected class ParameterCollectionComponent : OracleParameterCollectionComponent
        {
            #region Properties

            /// <summary>
            /// Null when the container is not an OracleScalarUserDefinedFunctionColumn, which the
            /// expression factory below checks before using Tables.
            /// </summary>
            internal OracleScalarUserDefinedFunctionColumn OwnerUDF
            {
                get { return this.GetSqlContainer() as OracleScalarUserDefinedFunctionColumn; }
            }

            #endregion Properties

            #region Methods

            public ParameterCollectionComponent(ISqlContainer container)
                : base(true, container)
            {
            }

            /// <summary>
            /// Scalar function arguments may only be inputs; any other direction throws before the
            /// item reaches the base collection.
            /// </summary>
            public override void Add(Parameter item)
            {
                if (item.ParameterDirection != ParameterDirection.Input)
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("item", "ParameterDirection", item.ParameterDirection, ParameterDirection.Input);
                }

                base.Add(item);
            }

            /// <summary>
            /// Picks a SQL component for each argument value: columns are bound to a table or
            /// subquery from the owner's Tables, ready-made column expressions, aggregates and
            /// nested functions are added as they are, and everything else, including a null
            /// parameter, falls to the base factory.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
            {
                if (param != null)
                {
                    if (param.Value is Column)
                    {
                        OracleScalarUserDefinedFunctionColumn udf = this.OwnerUDF;
                        // Without an owning function or its Tables a column argument cannot be
                        // resolved and yields null.
                        if (udf == null || udf.Tables == null) { return null; }

                        Column column = param.Value as Column;
                        // The lookup key is the column's DataSchema; a subquery result or a table
                        // result is wrapped in a column expression bound to this collection.
                        ISqlComponent component = udf.Tables[column.DataSchema];

                        if (component is SelectExpression)
                        {
                            return new Expressions.OracleColumnExpressionComponent(
                                component as SelectExpression,
                                column,
                                this);
                        }
                        else if (component is TableComponent)
                        {
                            return new Expressions.OracleColumnExpressionComponent(
                                component as TableComponent,
                                column,
                                this);
                        }
                        else
                        {
                            // Any other lookup result throws a column-not-found error named after
                            // the column.
                            ExceptionHelper.ThrowColumnNotFound(column.Name);
                        }
                    }
                    else
                    {
                        if (param.Value is Expressions.OracleColumnExpressionComponent)
                        {
                            ISqlComponent component = param.Value as ISqlComponent;
                            // A prebuilt column expression is added to the container and used as
                            // is.
                            container.Add(component);
                            return component;
                        }
                        if (param.Value is Functions.Aggregate.OracleAggregateFunction)
                        {
                            Functions.Aggregate.OracleAggregateFunction component = param.Value as Functions.Aggregate.OracleAggregateFunction;
                            container.Add(component);

                            OracleScalarUserDefinedFunctionColumn udf = this.OwnerUDF;
                            if (udf != null)
                            {
                                // The aggregate shares the owner's Tables so its own column
                                // arguments resolve against the same tables.
                                component.Tables = this.OwnerUDF.Tables;
                            }

                            return component;
                        }
                        if (param.Value is OracleScalarUserDefinedFunctionColumn)
                        {
                            OracleScalarUserDefinedFunctionColumn udf = param.Value as OracleScalarUserDefinedFunctionColumn;
                            container.Add(udf);

                            OracleScalarUserDefinedFunctionColumn ownerUDF = this.OwnerUDF;
                            if (ownerUDF != null)
                            {
                                // The nested function gets the owner's Tables, so column arguments
                                // resolve against the same tables at every nesting level.
                                udf.Tables = ownerUDF.Tables;
                            }

                            return udf;
                        }
                    }
                }

                return base.CreateExpressionComponent(container, param);
            }
            #endregion Methods
        }
        #endregion ParameterCollectionComponent Class Definition

        #region Fields
        /// <summary>
        /// Holds the parameter SQL text and parameters registered by the parameter collection;
        /// replaced on each registration.
        /// </summary>
        private CommandData commandData;
        /// <summary>
        /// Return column child whose alias ends the generated SQL.
        /// </summary>
        private ReturnComponent returnComponent;
        /// <summary>
        /// Reused text builder, cleared at the start of each rebuild.
        /// </summary>
        private SqlTextBuilder builder;
        /// <summary>
        /// Parameter child whose SQL and parameters feed commandData.
        /// </summary>
        private ParameterCollectionComponent parameterCollection;
        #endregion Fields
    }
}
