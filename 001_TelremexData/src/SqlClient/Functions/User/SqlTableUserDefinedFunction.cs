using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Attributes;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Expressions;
using Telremex.Data.SqlClient.Relations;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.User
{
    /// <summary>
    /// The class to encapsulate a table-valued user-defined function on SQL-92.
    /// </summary>
    public partial class SqlTableUserDefinedFunction : TableUserDefinedFunction
    {
        #region Construction Function
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlTableUserDefinedFunction"/> class.
        /// </summary>
        /// <param name="dataSchema">The data schema data entity of the table value function.</param>
        /// <param name="container">The data container.</param>
        public SqlTableUserDefinedFunction(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
        }
        #endregion

        #region Private Member
        /// <summary>
        /// Holds the function's parameter list; its built SQL lands in m_CallData through
        /// RegisterSql.
        /// </summary>
        private ParameterCollectionComponent m_Parameters;

        private CommandData m_CallData;

        private SelectTable m_Select;

        /// <summary>
        /// Receives the SQL text and parameters registered by m_Select; ComponentSqlBuilder reads
        /// them after the select has been built.
        /// </summary>
        private CommandData m_SelectData;

        private SqlTextBuilder m_DataBuilder;

        private ParameterCollection m_DataParameter;

        /// <summary>
        /// Table objects returned by the function, kept so they can be replayed into a select table
        /// collection that appears later, after a container change.
        /// </summary>
        private ArrayList m_ParameterList;

        private SqlSelectTableCollection m_SelectTables;

        /// <summary>
        /// Set once the returned tables have been pushed into the current SelectTables; cleared
        /// when the container changes so they are pushed again.
        /// </summary>
        private bool m_IsReturnTypeApplied;

        private System.Nullable<bool> m_IsLatestSqlClient = null;

        private string m_SchemaName = string.Empty;
        #endregion

        #region Property
        /// <summary>
        /// Gets a value indicating whether the latest SQL client is used.
        /// </summary>
        internal bool IsLatestSqlClient
        {
            get
            {
                // Cached after the first read and reset to null by SetSqlContainer; as written it
                // always resolves to true.
                if (!m_IsLatestSqlClient.HasValue)
                {
                    m_IsLatestSqlClient = true;
                }
                return m_IsLatestSqlClient.Value;
            }
        }
        /// <summary>
        /// Gets the bracketed name of the function, qualified by the schema name when one is set.
        /// </summary>
        internal string FunctionName
        {
            get
            {
                // With no schema the name is "[Fn]"; with schema "dbo" it is "[dbo].[Fn]". The
                // parts are bracketed as they stand, so a name containing "]" is not escaped.
                if (string.IsNullOrEmpty(m_SchemaName))
                {
                    return string.Format("[{0}]", _dataEntityName);
                }
                return string.Format("[{0}].[{1}]", m_SchemaName, _dataEntityName);
            }
        }
        /// <summary>
        /// Gets the select table that is returned by the function.
        /// </summary>
        internal SqlSelectTable ReturnTable
        {
            get
            {
                return GetReturnComponent() as SqlSelectTable;
            }
        }
        /// <summary>
        /// Gets or sets the select table collection of the container that holds the function.
        /// </summary>
        internal SqlSelectTableCollection SelectTables
        {
            get
            {
                // Resolved lazily from the container and cached; stays null for any container that
                // is not a select table collection or a cross, inner or outer join, and callers
                // check for that.
                if (m_SelectTables == null)
                {
                    ISqlContainer container = GetSqlContainer();

                    if (container is SqlSelectTableCollection)
                    {
                        m_SelectTables = container as SqlSelectTableCollection;
                    }
                    else if (container is SqlCrossJoin)
                    {
                        m_SelectTables = (container as SqlCrossJoin).Container;
                    }
                    else if (container is SqlInnerJoin)
                    {
                        m_SelectTables = (container as SqlInnerJoin).Tables;
                    }
                    else if (container is SqlOuterJoin)
                    {
                        m_SelectTables = (container as SqlOuterJoin).Tables;
                    }
                }
                return m_SelectTables;
            }
            set
            {
                if (m_SelectTables != value)
                {
                    m_SelectTables = value;
                }
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Gets the data factory used to construct this instance of the class.
        /// </summary>
        /// <returns>The data factory used to construct this instance of the class.</returns>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }
        /// <summary>
        /// Gets a collection which contains all the child objects that make up this object.
        /// </summary>
        /// <returns>A collection which contains all the child objects that make up this object.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            ISqlComponent[] components = { m_Parameters, m_Select };
            return new SqlComponentCollection(components);
        }
        /// <summary>
        /// Gets an array of ParameterComponent.
        /// </summary>
        /// <returns>An array of ParameterComponent.</returns>
        protected override ParameterComponent[] GetParameterComponents()
        {
            return m_Parameters.ParameterComponents;
        }
        /// <summary>
        /// Gets the table columns schema data that is returned by the function.
        /// </summary>
        /// <returns>
        /// The table columns schema data that is returned by the function.
        /// </returns>
        protected override Column[] GetReturn()
        {
            return m_Select.Columns.Schema;
        }
        /// <summary>
        /// Gets the table declaration data for the object.
        /// </summary>
        /// <returns>The table declaration data for the object.</returns>
        protected override TableComponent GetReturnComponent()
        {
            return m_Select;
        }
        /// <summary>
        /// Gets the parameter collection component of the function.
        /// </summary>
        /// <returns>The parameter collection component of the function.</returns>
        protected virtual ParameterCollectionComponent GetParameterCollectionComponent()
        {
            return m_Parameters;
        }

        /// <summary>
        /// Sets the data container.
        /// </summary>
        /// <param name="container">The data container.</param>
        protected override void SetSqlContainer(ISqlContainer container)
        {
            // The cached select tables and the applied flag belong to the old container, so they
            // are dropped before the returned tables are offered to the new one.
            base.SetSqlContainer(container);
            m_SelectTables = null;
            m_IsReturnTypeApplied = false;
            m_IsLatestSqlClient = null;
            OperationFunctionInstance();
        }
        /// <summary>
        /// Adds a Hierarchy object to the SqlComponent.
        /// </summary>
        /// <param name="component">The specified child Hierarchy object.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only one parameter collection and one select table are held; adding a different
            // instance replaces the old one without unsiting it.
            if (component is ParameterCollectionComponent)
            {
                // Re-adding the same instance is a no-op, so Changed is not raised and no rebuild
                // is forced.
                if (!object.ReferenceEquals(m_Parameters, component))
                {
                    m_Parameters = component as ParameterCollectionComponent;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else if (component is SelectTable)
            {
                if (!object.ReferenceEquals(m_Select, component))
                {
                    m_Select = component as SelectTable;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(ParameterCollectionComponent), typeof(SelectTable) });
            }
        }
        /// <summary>
        /// Determines whether the specified ISqlComponent is a child object of the current hierarchical object.
        /// </summary>
        /// <param name="component">The specified ISqlComponent instance.</param>
        /// <returns>
        /// True if the specified ISqlComponent is found in the hierarchical object; otherwise, false.
        /// </returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return ((component != null) &&
                ((m_Parameters == component) || (m_Select == component)));
        }
        /// <summary>
        /// Removes a ISqlComponent object from a Hierarchy see the ISqlContainer.
        /// </summary>
        /// <param name="component">The specified ISqlComponent.</param>
        /// <returns>
        /// true if component was removed from the Hierarchy SqlComponent; otherwise, false.
        /// </returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (m_Parameters == component)
            {
                m_Parameters = null;
                result = true;
            }
            else if (m_Select == component)
            {
                m_Select = null;
                result = true;
            }

            // Only a component this function actually held loses its site and marks the function
            // changed; anything else leaves state untouched.
            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }
            return result;
        }
        /// <summary>
        /// The specified ISqlComponent object registered by using sql.
        /// </summary>
        /// <param name="component">The specified ISqlComponent.</param>
        /// <param name="sql">The SQL to registered it.</param>
        /// <returns>
        /// True if the specified ISqlComponent is registered; otherwise, false.
        /// </returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;

            // Children report their SQL here while they build, which is how ComponentSqlBuilder
            // gets the call and select text.
            if (m_Parameters == component)
            {
                m_CallData.SqlText = sql;
                result = true;
            }
            else if (m_Select == component)
            {
                m_SelectData.SqlText = sql;
                result = true;
            }
            return result;
        }
        /// <summary>
        /// The specified ISqlComponent object registered by using parameter collection.
        /// </summary>
        /// <param name="component">The specified ISqlComponent.</param>
        /// <param name="parameters">
        /// The parameter collection that should be registered.
        /// </param>
        /// <returns>
        /// True if the specified ISqlComponent is registered; otherwise, false.
        /// </returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;

            if (m_Parameters == component)
            {
                // Cleared first so a rebuild replaces the previous parameters instead of appending
                // duplicates.
                m_CallData.Parameters.Clear();
                m_CallData.Parameters.AddRange(parameters);
                result = true;
            }
            else if (m_Select == component)
            {
                m_SelectData.Parameters.Clear();
                m_SelectData.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Builds the SQL text for the function and the command parameters in the function.
        /// </summary>
        /// <returns>True in success otherwise, false.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // Skipped when nothing changed; the text registered last time with the container is
            // still current, so true is returned.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                m_DataBuilder.Clear();
                m_DataParameter.Clear();
                // The parameter list must build before the select, and both must succeed, because
                // their SQL is read from m_CallData and m_SelectData just below.
                result = ((ISqlComponent)m_Parameters).SqlBuilder();

                if (result)
                {
                    result = ((ISqlComponent)m_Select).SqlBuilder();
                }

                if (result)
                {
                    // Produces "[schema].[name] (params) AS SELECT ..."; the parameters of the
                    // call come before those of the select in the same order as the text.
                    m_DataBuilder.Add(FunctionName);
                    m_DataBuilder.Add(m_CallData.SqlText);
                    m_DataBuilder.Add("AS");
                    m_DataBuilder.Add(m_SelectData.SqlText);
                    m_DataParameter.AddRange(m_CallData.Parameters);
                    m_DataParameter.AddRange(m_SelectData.Parameters);

                    if (container != null)
                    {
                        container.RegisterSql(this, m_DataBuilder.ToString());
                        container.RegisterParameter(this, m_DataParameter.ToArray());
                    }
                }
                // Reset only after a successful build, so a failed build is retried on the next
                // call.
                Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Initializes the name of the data entities.
        /// </summary>
        protected override void InitDataEntityName()
        {
            FunctionAttribute attribute =
                SqlDataFactory.Instance.FunctionFactory.GetFunctionAttribute(_dataSchema);

            if (attribute is SqlTableUserDefinedFunctionAttribute)
            {
                SqlTableUserDefinedFunctionAttribute targetAttribute =
                    attribute as SqlTableUserDefinedFunctionAttribute;
                m_SchemaName = targetAttribute.SchemaName;

                // A schema attribute without a schema name is reported, but building continues
                // with the unqualified name.
                if (string.IsNullOrEmpty(m_SchemaName))
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("attribute", "SchemaName", targetAttribute, null);
                }
            }
            _dataEntityName = attribute.Name;

            if (string.IsNullOrEmpty(_dataEntityName))
            {
                // Without an attribute name the CLR type name of the data schema is used as the
                // function name.
                _dataEntityName = _dataSchema.GetType().Name;
            }
        }
        /// <summary>
        /// Performs the initialization for the fields in instance.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            m_CallData = new CommandData();
            m_SelectData = new CommandData();
            m_DataBuilder = new SqlTextBuilder();
            m_DataParameter = new ParameterCollection();
            m_ParameterList = new ArrayList();
            m_Parameters = new ParameterCollectionComponent(this);
        }
        /// <summary>
        /// Performs the initialization for the parameters in components.
        /// </summary>
        protected override void InitParameters()
        {
            base.InitParameters();
            Parameter[] pars = GetParameters();

            foreach (Parameter item in pars)
            {
                m_Parameters.Add(item);
            }
        }
        /// <summary>
        /// Performs the initialization for the return in components.
        /// </summary>
        protected override void InitReturn()
        {
            object dataTable = GetDataSchema();
            // The SelectTable registers itself with this function through its constructor, which
            // sets m_Select via AddComponent.
            new SelectTable(dataTable, this);
        }
        /// <summary>
        /// Adds a table object that is returned by the function.
        /// </summary>
        /// <param name="dataSchema">The data schema the table object belongs to.</param>
        /// <param name="tableObject">The returned table object.</param>
        internal void AddReturnType(object dataSchema, object tableObject)
        {
            // Recorded even when no select tables exist yet, so OperationFunctionInstance can add
            // it later.
            m_ParameterList.Add(tableObject);

            if (SelectTables != null)
            {
                SelectTables.AddAlias(dataSchema, tableObject);
            }
        }
        /// <summary>
        /// Refreshes the select table collection that holds the returned tables.
        /// </summary>
        internal void RefreshReturnTypes()
        {
            if (SelectTables != null)
            {
                SelectTables.ClearAliases();
            }
        }
        /// <summary>
        /// Determines whether the select table collection contains the specified data schema.
        /// </summary>
        /// <param name="dataSchema">The specified data schema.</param>
        /// <returns>True if the data schema is found; otherwise, false.</returns>
        internal bool ContainsReturnType(object dataSchema)
        {
            bool result = false;

            if (SelectTables != null)
            {
                result = SelectTables.Contains(dataSchema);
            }
            return result;
        }
        /// <summary>
        /// Adds the returned table objects to the select table collection once it holds the function.
        /// </summary>
        internal void OperationFunctionInstance()
        {
            // Runs once per container and only when that collection already knows this function's
            // data schema; tables it already contains are not added again.
            if (!m_IsReturnTypeApplied && SelectTables != null &&
                SelectTables.Contains(_dataSchema))
            {
                foreach (object item in m_ParameterList)
                {
                    if (!SelectTables.ContainsAlias(item))
                    {
                        SelectTables.AddAlias(_dataSchema, item);
                    }
                }
                m_IsReturnTypeApplied = true;
            }
        }
        #endregion
    }
}
