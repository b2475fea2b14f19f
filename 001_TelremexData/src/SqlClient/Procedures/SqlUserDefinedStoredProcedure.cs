/*
 * Builds the call text and parameter list for a user-defined SQL Server stored procedure from a
 * schema object, using reflected fields to find its parameters, result-set columns and an optional
 * scalar return. Two child components hold its pieces: a parameter collection and an optional
 * output value for the return. Children report their SQL and parameters back through RegisterSql
 * and RegisterParameter, which route them by identity into separate CommandData holders.
 * ComponentSqlBuilder then joins them into one "return = name arguments" command and passes it to
 * the owning container. A rebuild happens only while Changed is set.
 */
namespace Telremex.Data.SqlClient.Procedures
{
    using Telremex.Data.Common;
    using Telremex.Data.SqlClient.Attributes;
    using Telremex.Data.SqlClient.Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;

    public class SqlUserDefinedStoredProcedure : UserDefinedStoredProcedure
    {
        /// <summary>
        /// SQL text and parameters reported by the parameter collection component, holding the
        /// argument part of the call.
        /// </summary>
        private CommandData procedureCommandData;
        private SqlUserDefinedStoredProcedure.ParameterCollectionComponent parameterComponent;
        private SqlSpTableResultCollection tableResults;
        private Return returnValue;
        /// <summary>
        /// SQL text and parameters reported by the return component; created only once a value
        /// component is first attached.
        /// </summary>
        private CommandData returnCommandData;
        private ISqlComponent returnComponent;
        /// <summary>
        /// The text builder and parameter list below are scratch buffers, cleared and refilled on
        /// every rebuild.
        /// </summary>
        private SqlTextBuilder sqlText;
        private ParameterCollection commandParameters;

        public SqlSpTableResultCollection TableResults
        {
            get
            {
                return this.GetTableResultCollection();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Return Return
        {
            get
            {
                return this.GetReturn();
            }
        }

        /// <summary>
        /// True when InitTableResults found at least one result set, either from the schema's own
        /// columns or from a return table.
        /// </summary>
        internal bool HasTableResults
        {
            get
            {
                return (this.tableResults.Count > 0);
            }
        }

        internal IEnumerable<ISqlComponent> ParameterSqlComponents
        {
            get
            {
                return this.parameterComponent.GetSqlComponents();
            }
        }

        /// <summary>
        /// Examples: schema "dbo" and name "GetOrders" give "[dbo].[GetOrders]"; an empty schema
        /// gives "[GetOrders]".
        /// </summary>
        internal string QualifiedName
        {
            get
            {
                if (string.IsNullOrEmpty(this.schemaName))
                {
                    return string.Format("[{0}]", this.dataEntityName);
                }
                return string.Format("[{0}].[{1}]", this.schemaName, this.dataEntityName);
            }
        }

        internal ISqlComponent ReturnComponent
        {
            get
            {
                return this.returnComponent;
            }
        }

        /// <summary>
        /// Field initializers run before the base constructor, so this is already empty if
        /// InitDataEntityName runs during base construction.
        /// </summary>
        private string schemaName = string.Empty;

        /// <summary>
        /// The body relies on tableResults having been created by InitInstance before it runs,
        /// since InitTableResults adds straight into it.
        /// </summary>
        public SqlUserDefinedStoredProcedure(object dataSchema, ISqlContainer container) : base(dataSchema, container)
        {
            this.InitTableResults();
            this.InitReturn();
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            ISqlComponent[] components = new ISqlComponent[] { this.parameterComponent, this.returnComponent };
            return new SqlComponentCollection(components);
        }

        protected override ParameterComponent[] GetParameterComponents()
        {
            return this.parameterComponent.ParameterComponents;
        }

        protected virtual Return GetReturn()
        {
            return this.returnValue;
        }

        protected virtual SqlUserDefinedStoredProcedure.ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return this.parameterComponent;
        }

        protected virtual SqlSpTableResultCollection GetTableResultCollection()
        {
            return this.tableResults;
        }

        /// <summary>
        /// Holds at most one component of each accepted kind; attaching the same instance again
        /// changes nothing and does not mark the procedure dirty.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is SqlUserDefinedStoredProcedure.ParameterCollectionComponent)
            {
                if (this.parameterComponent != (component as SqlUserDefinedStoredProcedure.ParameterCollectionComponent))
                {
                    this.parameterComponent = component as SqlUserDefinedStoredProcedure.ParameterCollectionComponent;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else if (component is SqlValueComponent)
            {
                if (this.returnComponent != component)
                {
                    this.returnComponent = component;
                    this.returnComponent.Site = this.CreateSqlSite(this.returnComponent);
                    (this.returnComponent as SqlValueComponent).Direction = ParameterDirection.Output;
                    // Created lazily so RegisterSql and RegisterParameter have somewhere to store
                    // the return component's output; it is kept if the component is later removed.
                    if (this.returnCommandData == null)
                    {
                        this.returnCommandData = new CommandData();
                    }
                    this.Changed = true;
                }
            }
            else
            {
                // Any other component type is rejected by throwing, listing the two accepted
                // types.
                Type[] componentTypes = new Type[] { typeof(SqlUserDefinedStoredProcedure.ParameterCollectionComponent), typeof(SqlValueComponent) };
                ExceptionHelper.ThrowInvalidComponentType("component", this, componentTypes);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return ((component != null) && ((this.parameterComponent == component) || (this.returnComponent == component)));
        }

        /// <summary>
        /// Clears whichever slot holds the component by reference, detaches its site and marks the
        /// procedure for rebuild; returns false if the component is not held.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool flag = false;
            if (this.parameterComponent == component)
            {
                this.parameterComponent = null;
                flag = true;
            }
            else if (this.returnComponent == component)
            {
                this.returnComponent = null;
                flag = true;
            }
            if (flag)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return flag;
        }

        /// <summary>
        /// Callback from a child component: its SQL goes to the holder matching its identity, and
        /// false is returned for a component this procedure does not hold.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool flag = false;
            if (this.parameterComponent == component)
            {
                this.procedureCommandData.SqlText = sql;
                flag = true;
            }
            else if (this.returnComponent == component)
            {
                this.returnCommandData.SqlText = sql;
                flag = true;
            }
            return flag;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool flag = false;
            if (this.parameterComponent == component)
            {
                // Parameters are replaced, not appended, so a child that rebuilds does not leave
                // earlier parameters behind.
                this.procedureCommandData.Parameters.Clear();
                this.procedureCommandData.Parameters.AddRange(parameters);
                flag = true;
            }
            else if (this.returnComponent == component)
            {
                this.returnCommandData.Parameters.Clear();
                this.returnCommandData.Parameters.AddRange(parameters);
                flag = true;
            }
            return flag;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool flag = false;
            if (this.Changed)
            {
                ISqlContainer sqlContainer = this.GetSqlContainer();
                ISqlComponent parameterCollectionComponent = this.GetParameterCollectionComponent();
                this.sqlText.Clear();
                this.commandParameters.Clear();
                if (this.returnComponent != null)
                {
                    flag = this.returnComponent.SqlBuilder();
                }
                else
                {
                    // With no return component there is nothing to build, so the parameter step
                    // still runs.
                    flag = true;
                }
                if (flag)
                {
                    flag = parameterCollectionComponent.SqlBuilder();
                }
                if (flag)
                {
                    if (this.Return != null)
                    {
                        this.sqlText.Add(this.returnCommandData.SqlText);
                        this.sqlText.Add("=");
                        this.commandParameters.AddRange(this.returnCommandData.Parameters.ToArray());
                    }
                    this.sqlText.Add(this.QualifiedName);
                    this.sqlText.Add(this.procedureCommandData.SqlText);
                    this.commandParameters.AddRange(this.procedureCommandData.Parameters.ToArray());
                    // Without a container the text is still assembled but not passed anywhere.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this.sqlText.ToString());
                        sqlContainer.RegisterParameter(this, this.commandParameters.ToArray());
                    }
                }
                // A failed build leaves Changed set, so the next call tries again; a successful
                // one skips rebuilding until something changes.
                this.Changed = !flag;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        protected override void InitDataEntityName()
        {
            // A schema name is required only for the SQL Server user-defined attribute; other
            // attributes leave it empty, and QualifiedName then uses the one-part form.
            ProcedureAttribute schemaInfo = SqlDataFactory.Instance.ProcedureFactory.GetAttribute(this.dataSchema);
            if (schemaInfo is SqlUserDefinedProcedureAttribute)
            {
                SqlUserDefinedProcedureAttribute method = schemaInfo as SqlUserDefinedProcedureAttribute;
                this.schemaName = method.SchemaName;
                if (string.IsNullOrEmpty(this.schemaName))
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("attribute", "SchemaName", method, null);
                }
            }
            this.dataEntityName = schemaInfo.Name;
            // An attribute without a name falls back to the schema object's type name, so a class
            // named GetOrders calls [GetOrders].
            if (string.IsNullOrEmpty(this.dataEntityName))
            {
                this.dataEntityName = this.dataSchema.GetType().Name;
            }
        }

        protected override void InitInstance()
        {
            base.InitInstance();
            this.procedureCommandData = new CommandData();
            this.tableResults = new SqlSpTableResultCollection();
            this.sqlText = new SqlTextBuilder();
            this.commandParameters = new ParameterCollection();
        }

        /// <summary>
        /// Constructing the collection with this as its container does not keep the instance here;
        /// the loop needs parameterComponent to have been set through AddComponent as it attached.
        /// </summary>
        protected override void InitParameters()
        {
            base.InitParameters();
            new SqlUserDefinedStoredProcedure.ParameterCollectionComponent(this);
            foreach (Parameter parameter in base.GetParameters())
            {
                this.parameterComponent.Add(parameter);
            }
        }

        /// <summary>
        /// Result sets are keyed by the object that declares their columns. Columns declared
        /// directly on the schema form one result keyed by the schema, and each return-table field
        /// adds one more keyed by its table object. Example: a schema with two Column fields and
        /// one return table with three gives two results, of two and three columns.
        /// </summary>
        protected virtual void InitTableResults()
        {
            object dataSchema = this.GetDataSchema();
            Dictionary<string, ColumnFieldInfo> columnFieldInfoList = this.GetDataFactory().FunctionFactory.GetColumnFieldInfos(dataSchema);
            Dictionary<string, ReturnTableFieldInfo> returnTableFieldInfoList = this.GetDataFactory().FunctionFactory.GetReturnTableFieldInfos(dataSchema);
            Column column = null;
            SqlSpTableResult result = null;
            if (columnFieldInfoList.Count > 0)
            {
                result = new SqlSpTableResult();
                foreach (ColumnFieldInfo columnFieldInfo in columnFieldInfoList.Values)
                {
                    // Fields that are null or not a Column are skipped rather than failing.
                    column = columnFieldInfo.FieldInfo.GetValue(dataSchema) as Column;
                    if (column != null)
                    {
                        result.Columns.Add(column);
                    }
                }
                this.tableResults.Add(dataSchema, result);
            }
            foreach (ReturnTableFieldInfo returnTableFieldInfo in returnTableFieldInfoList.Values)
            {
                object returnTable = returnTableFieldInfo.FieldInfo.GetValue(dataSchema);
                if (this.GetDataFactory().TableFactory.IsValidType(returnTable))
                {
                    columnFieldInfoList = this.GetDataFactory().TableFactory.GetColumnFieldInfos(returnTable);
                    result = new SqlSpTableResult();
                    foreach (ColumnFieldInfo columnFieldInfo in columnFieldInfoList.Values)
                    {
                        column = columnFieldInfo.FieldInfo.GetValue(returnTable) as Column;
                        if (column != null)
                        {
                            result.Columns.Add(column);
                        }
                    }
                    this.tableResults.Add(returnTable, result);
                }
                else
                {
                    // A return-table field whose value is not a valid table type throws, naming
                    // the field and the required table attribute.
                    ExceptionHelper.ThrowAttributeNotApplied(typeof(ReturnTableAttribute), returnTableFieldInfo.Name, typeof(TableAttribute));
                }
            }
        }

        /// <summary>
        /// Allows at most one scalar return field: a second throws, and a field whose value is not
        /// a Return throws. With no such field, returnValue stays null and no return component is
        /// made. The component is an Int output value attached to this procedure.
        /// </summary>
        protected virtual void InitReturn()
        {
            object dataSchema = this.GetDataSchema();
            Dictionary<string, ReturnScalarFieldInfo> returnScalarFieldInfoList = this.GetDataFactory().FunctionFactory.GetReturnScalarFieldInfos(dataSchema);
            foreach (ReturnScalarFieldInfo info2 in returnScalarFieldInfoList.Values)
            {
                if (this.returnValue == null)
                {
                    this.returnValue = info2.FieldInfo.GetValue(dataSchema) as Return;
                    if (this.returnValue == null)
                    {
                        ExceptionHelper.ThrowAttributeNotApplied(typeof(ReturnScalarAttribute), info2.Name, typeof(Return));
                    }
                    else
                    {
                        new SqlValueComponent(SqlDbType.Int, ParameterDirection.Output, null, this);
                    }
                }
                else
                {
                    ExceptionHelper.ThrowInvalidReturn();
                }
            }
        }

        protected class ParameterCollectionComponent : SqlParameterCollectionComponent
        {
            public ParameterCollectionComponent(ISqlContainer container) : base(false, container)
            {
            }

            /// <summary>
            /// Only Input and Output are accepted; any other direction, such as InputOutput or
            /// ReturnValue, throws before the item is added.
            /// </summary>
            public override void Add(Parameter item)
            {
                if ((item.ParameterDirection != ParameterDirection.Input) && (item.ParameterDirection != ParameterDirection.Output))
                {
                    Enum[] enumValuesePD = new Enum[] { ParameterDirection.Input, ParameterDirection.Output };
                    ExceptionHelper.ThrowArgumentOutOfRange("item", enumValuesePD);
                }
                base.Add(item);
            }
        }
    }
}
