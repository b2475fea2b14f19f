using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;

using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Relations;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.User
{
    public class OracleTableUserDefinedFunction : TableUserDefinedFunction
    {
        protected class ParameterCollectionComponent : OracleParameterCollectionComponent
        {
            internal OracleTableUserDefinedFunction OracleSqlContainer
            {
                get
                {
                    return GetSqlContainer() as OracleTableUserDefinedFunction;
                }
            }

            public ParameterCollectionComponent(ISqlContainer container)
                : base(true, container)
            {
            }

            public override void Add(Parameter item)
            {
                // Only input parameters are accepted; any other direction goes to the direction
                // check before the item is added.
                if (item.ParameterDirection != ParameterDirection.Input)
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("item", "ParameterDirection", item.ParameterDirection, ParameterDirection.Input);
                }
                base.Add(item);
            }

            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
            {
                if (param != null)
                {
                    // A column argument is resolved against the table that owns its DataSchema in
                    // the surrounding collection, so a parameter can refer to columns of other
                    // tables in the same query or join.
                    if (param.Value is Column)
                    {
                        OracleTableUserDefinedFunction tableUserDefinedFunction = this.OracleSqlContainer;
                        // Null when this function has no container or its container offers no
                        // table collection.
                        if ((tableUserDefinedFunction == null) || (tableUserDefinedFunction.PlaceHold_TableCollections == null))
                        {
                            return null;
                        }
                        else
                        {
                            Column column = param.Value as Column;
                            OracleSelectTableCollection parameterOracleSelectTableCollection = tableUserDefinedFunction.PlaceHold_TableCollections;
                            ISqlComponent component = parameterOracleSelectTableCollection[column.DataSchema];
                            if (component is Telremex.Data.Common.SelectExpression)
                            {
                                return new Expressions.OracleColumnExpressionComponent(component as Telremex.Data.Common.SelectExpression, column, this);
                            }
                            else if (component is Telremex.Data.Common.TableComponent)
                            {
                                return new Expressions.OracleColumnExpressionComponent(component as Telremex.Data.Common.TableComponent, column, this);
                            }
                            else
                            {
                                ExceptionHelper.ThrowColumnNotFound(column.Name);
                            }
                        }
                    }
                    else if (param.Value is Expressions.OracleColumnExpressionComponent)
                    {
                        ISqlComponent component = param.Value as ISqlComponent;
                        container.Add(component);
                        return component;
                    }
                }
                return base.CreateExpressionComponent(container, param);
            }
        }

        protected class SelectTable : OracleSelectTable
        {
            internal OracleTableUserDefinedFunction OracleSqlContainer
            {
                get
                {
                    return GetSqlContainer() as OracleTableUserDefinedFunction;
                }
            }

            public SelectTable(object dataSchema, ISqlContainer container)
                : base(dataSchema, container)
            {
            }

            /// <summary>
            /// The table part is only its placeholder text, and this always reports success.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool returnValue = false;
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    SqlTextBuilder sqlFormat = new SqlTextBuilder();
                    sqlFormat.Add(this.DefinitionContent);
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlFormat.ToString());
                    }
                    returnValue = true;
                    Changed = false;
                }
                else
                {
                    returnValue = true;
                }
                return returnValue;
            }

            /// <summary>
            /// When no columns exist yet, the return class must hold exactly one field; that
            /// field's value is the table type whose Column fields become this table's columns.
            /// </summary>
            protected override void InitColumnSchema()
            {
                base.InitColumnSchema();
                OracleSelectColumnSchema realColumns = GetColumnSchema() as OracleSelectColumnSchema;
                Dictionary<string, ReturnTableFieldInfo> realFields = GetDataFactory().FunctionFactory.GetReturnTableFieldInfos(DataSchema);
                Dictionary<string, ColumnFieldInfo> realColumnFields = null;
                Column columnType = null;
                object typeValue = null;
                bool isReflect = false;
                int count = 0;
                if (realColumns.Count <= 0)
                {
                    if (realFields.Count == 1)
                    {
                        foreach (ReturnTableFieldInfo realField in realFields.Values)
                        {
                            typeValue = realField.FieldInfo.GetValue(DataSchema);
                            OracleTableUserDefinedFunction tempFunction = OracleSqlContainer;
                            if (tempFunction != null)
                            {
                                // Registers the table type with the function so it can be added to
                                // the surrounding table collection again when the container
                                // changes.
                                tempFunction.AddBase(DataSchema, typeValue);
                            }
                            if (GetDataFactory().TableFactory.IsValidType(typeValue))
                            {
                                do
                                {
                                    isReflect = false;
                                    realColumnFields = GetDataFactory().TableFactory.GetColumnFieldInfos(typeValue);
                                    foreach (ColumnFieldInfo columnField in realColumnFields.Values)
                                    {
                                        columnType = columnField.FieldInfo.GetValue(typeValue) as Column;
                                        if (columnType != null)
                                        {
                                            realColumns.Add(columnType);
                                        }
                                        else
                                        {
                                            // A field that is not yet a Column means the table
                                            // type is not initialised. It is initialised once, the
                                            // columns gathered so far are dropped and the read
                                            // starts again. A second miss reports the missing
                                            // column.
                                            if (count < 1)
                                            {
                                                // Entry the first reflection.
                                                GetDataFactory().TableFactory.InitDataSchema(typeValue);
                                                isReflect = true;
                                                count++;

                                                // Reset the component.
                                                realColumns.Clear();
                                                break;
                                            }
                                            else
                                            {
                                                ExceptionHelper.ThrowColumnNotFound(realField.FieldInfo.Name);
                                            }
                                        }
                                    }
                                } while (isReflect);
                            }
                            else
                            {
                                ExceptionHelper.ThrowAttributeNotApplied(typeof(ReturnTableAttribute), realField.Name, typeof(TableAttribute));
                            }
                        }
                    }
                    else
                    {
                        // Reached when the return class has zero fields or more than one.
                        OracleTableUserDefinedFunction tempFunction = OracleSqlContainer;
                        ExceptionHelper.ThrowInvalidReturn();
                    }
                }
                else if (realFields.Count > 0)
                {
                    OracleTableUserDefinedFunction tempFunction = OracleSqlContainer;
                    ExceptionHelper.ThrowInvalidReturn();
                }
            }

            protected override void ValidationDataSchema()
            {
            }
        }

        #region Private variables

        private ParameterCollectionComponent parameters;
        private SelectTable selectTable;
        private bool initRelations;

        private CommandData testCommand;
        private CommandData functionCommand;
        private SqlTextBuilder sqlFormat;
        private ParameterCollection sqlParameters;
        private ArrayList keyField;
        private OracleSelectTableCollection relationComponent;
        #endregion

        #region Internal propertys

        internal string PlaceHold_Function_Name
        {
            get
            {
                return GetName();
            }
        }

        internal OracleSelectTable PlaceHold_Table
        {
            get
            {
                return GetReturnComponent() as OracleSelectTable;
            }
        }

        /// <summary>
        /// Resolved lazily from the container: taken directly from a table collection, or from the
        /// component of a cross, inner or outer join. Stays null for any other container and is
        /// looked up again on the next read. SetSqlContainer clears the cached value.
        /// </summary>
        internal OracleSelectTableCollection PlaceHold_TableCollections
        {
            get
            {
                if (relationComponent == null)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container is OracleSelectTableCollection)
                    {
                        relationComponent = container as OracleSelectTableCollection;
                    }
                    else if (container is OracleCrossJoin)
                    {
                        relationComponent = (container as OracleCrossJoin).InternalTables;
                    }
                    else if (container is OracleInnerJoin)
                    {
                        relationComponent = (container as OracleInnerJoin).OracleSqlContainer;
                    }
                    else if (container is OracleOuterJoin)
                    {
                        relationComponent = (container as OracleOuterJoin).Tables;
                    }
                }
                return relationComponent;
            }
            set
            {
                if (relationComponent != value)
                {
                    relationComponent = value;
                }
            }
        }
        #endregion

        #region Internal functions

        /// <summary>
        /// keyField keeps every table type registered, so AnalyticItemColumn can add them to a
        /// later container's collection.
        /// </summary>
        internal void AddBase(object value, object typeValue)
        {
            keyField.Add(typeValue);
            if (PlaceHold_TableCollections != null)
            {
                PlaceHold_TableCollections.AddDataSchemaAlias(value, typeValue);
            }
        }

#if TABLEUDF_CREATETABLE // Left out: nothing calls it, and OracleSelectTableCollection has no CreateSqlComponent (see README).
        internal void CreateTable()
        {
            if (PlaceHold_TableCollections != null)
            {
                PlaceHold_TableCollections.CreateSqlComponent();
            }
        }
#endif

        internal bool ValidationTable(object table)
        {
            bool returnValue = false;
            if (PlaceHold_TableCollections != null)
            {
                returnValue = PlaceHold_TableCollections.Contains(table);
            }
            return returnValue;
        }

        /// <summary>
        /// Runs once per container, and only after that container's collection holds this
        /// function's DataSchema. Table types the collection already contains are skipped, so none
        /// is added twice.
        /// </summary>
        internal void AnalyticItemColumn()
        {
            if ((!initRelations) && (PlaceHold_TableCollections != null) && (PlaceHold_TableCollections.Contains(DataSchema)))
            {
                foreach (object keyValue in keyField)
                {
                    if (!PlaceHold_TableCollections.ContainsDataSchemaAlias(keyValue))
                    {
                        PlaceHold_TableCollections.AddDataSchemaAlias(DataSchema, keyValue);
                    }
                }
                initRelations = true;
            }
        }
        #endregion


        public OracleTableUserDefinedFunction(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Components are listed with the parameter list before the table, the same order in which
        /// they are built.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { this.parameters,
                this.selectTable });
        }

        protected override ParameterComponent[] GetParameterComponents()
        {
            return this.parameters.ParameterComponents;
        }

        protected override Column[] GetReturn()
        {
            return this.selectTable.Columns.Schema;
        }

        protected override TableComponent GetReturnComponent()
        {
            return this.selectTable;
        }

        protected virtual ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return this.parameters;
        }

        /// <summary>
        /// The cached collection and the once-only flag are cleared before re-analysing, so the new
        /// container's collection is used.
        /// </summary>
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);

            // Reset relations commponents.
            relationComponent = null;
            initRelations = false;
            AnalyticItemColumn();
        }

        /// <summary>
        /// Only two slots exist. Adding the instance already held changes nothing. A new instance
        /// gets a site and marks the SQL for rebuilding.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is ParameterCollectionComponent)
            {
                if (this.parameters != (component as ParameterCollectionComponent))
                {
                    this.parameters = component as ParameterCollectionComponent;
                    component.Site = this.CreateSqlSite(component);
                    Changed = true;
                }
            }
            else if (component is SelectTable)
            {
                if (this.selectTable != (component as SelectTable))
                {
                    this.selectTable = component as SelectTable;
                    component.Site = this.CreateSqlSite(component);
                    Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { 
                    typeof(ParameterCollectionComponent), 
                    typeof(SelectTable) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Null is never reported as contained, even when a slot is empty.
            return component != null && (this.parameters == component || this.selectTable == component);
        }

        /// <summary>
        /// Returns false for a component held in neither slot. A removed component loses its site
        /// and the SQL is marked for rebuilding.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool returnValue = false;
            if (this.parameters == component)
            {
                this.parameters = null;
                returnValue = true;
            }
            else if (this.selectTable == component)
            {
                this.selectTable = null;
                returnValue = true;
            }
            if (returnValue)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Text is routed by slot: the parameter list goes to testCommand and the table part to
        /// functionCommand. Any other component is ignored and false is returned.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool returnValue = false;
            if (this.parameters == component)
            {
                testCommand.SqlText = sql;
                returnValue = true;
            }
            else if (this.selectTable == component)
            {
                functionCommand.SqlText = sql;
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Each register replaces the slot's earlier parameters rather than appending to them.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool returnValue = false;
            if (this.parameters == component)
            {
                testCommand.Parameters.Clear();
                testCommand.Parameters.AddRange(parameters);
                returnValue = true;
            }
            else if (this.selectTable == component)
            {
                functionCommand.Parameters.Clear();
                functionCommand.Parameters.AddRange(parameters);
                returnValue = true;
            }
            return returnValue;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool returnValue = false;
            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                sqlFormat.Clear();
                sqlParameters.Clear();
                // The table part is built only when the parameter list built successfully.
                returnValue = ((ISqlComponent)this.parameters).SqlBuilder();
                if (returnValue)
                {
                    returnValue = ((ISqlComponent)this.selectTable).SqlBuilder();
                }
                if (returnValue)
                {
                    // Emits TABLE ( name parameterText ) tableText, with the parameter list text
                    // taken from testCommand and the table text from functionCommand, as routed by
                    // RegisterSql.
                    sqlFormat.Add("TABLE");
                    sqlFormat.Add("(");
                    sqlFormat.Add(this.PlaceHold_Function_Name);
                    sqlFormat.Add(testCommand.SqlText);
                    sqlFormat.Add(")");
                    sqlFormat.Add(functionCommand.SqlText);

                    // Parameters are gathered in the same order as their text appears in the
                    // fragment, parameter list first, so each value lines up with its placeholder.
                    sqlParameters.AddRange(testCommand.Parameters);
                    sqlParameters.AddRange(functionCommand.Parameters);

                    if (container != null)
                    {
                        container.RegisterSql(this, sqlFormat.ToString());
                        container.RegisterParameter(this, sqlParameters.ToArray());
                    }
                }
                if (returnValue)
                {
                    Changed = false;
                }
            }
            else
            {
                returnValue = true;
            }
            return returnValue;
        }

        protected override void InitDataEntityName()
        {
            if (DataSchema == null)
            {
                this._dataEntityName = String.Empty;
            }
            else
            {
                // Upper-cased because Oracle stores unquoted identifiers in upper case.
                this._dataEntityName = GetDataFactory().TableFactory.GetDataEntityName(DataSchema).ToUpper();
            }
        }

        protected override void InitInstance()
        {
            base.InitInstance();
            this.testCommand = new CommandData();
            this.functionCommand = new CommandData();
            this.sqlFormat = new SqlTextBuilder();
            this.sqlParameters = new ParameterCollection();
            this.keyField = new ArrayList();
            // The parameter collection must exist before InitParameters adds to it.
            this.parameters = new ParameterCollectionComponent(this);
        }

        protected override void InitParameters()
        {
            base.InitParameters();
            foreach (Parameter param in GetParameters())
            {
                this.parameters.Add(param);
            }
        }

        protected override void InitReturn()
        {
            object dataSchema = this.GetDataSchema();
            // The new table is not stored here; selectTable is only assigned through AddComponent.
            new SelectTable(dataSchema, this);
        }
    }
}
