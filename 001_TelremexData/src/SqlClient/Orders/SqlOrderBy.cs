using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Resources = Telremex.Data.SqlClient.Common.Resources;

namespace Telremex.Data.SqlClient.Orders
{   
    /// <summary>
    /// Provide a SQL ORDER BY statement.
    /// This class is abstract.
    /// </summary>
    public abstract class SqlOrderBy : OrderBy
    {   
        #region Fields

        internal SqlTextBuilder m_CommandBuilder;
        internal ParameterCollection m_Parameters;
        internal CommandData m_CommandData;
        internal ColumnCollection m_Columns;

        #endregion

        #region Properties

        /// <summary>
        /// Needs m_Columns to be set, which the constructor leaves to CreateColumnCollection.
        /// </summary>
        internal bool HasColumns
        {
            get { return ((IColumnCollection)m_Columns).Count > 0; }
        }

        #endregion

        #region Methods

        protected abstract void CreateColumnCollection();

        #endregion

        #region Ctors

        /// <summary>
        /// InitInstance runs first so that m_CommandData and the builders exist before anything can
        /// register into them. Both virtual calls run before a derived constructor body.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public SqlOrderBy(ISqlContainer container, params object[] values)
        {   
            InitInstance(values);
            CreateColumnCollection();
            SetSqlContainer(container);
        }

        #endregion

        #region Methods of OrderBy
        
        public override void By(Column column)
        {
            By(column, SortOrder.Ascending);
        }

        /// <summary>
        /// Add a column to this order-by with sort order.
        /// </summary>
        /// <param name="column">
        /// Column to be added.
        /// </param>
        /// <param name="order">
        /// Sort order
        /// </param>
        /// <returns>
        /// This SQL component.
        /// </returns>
        public SqlOrderBy By(Column column, SortOrder order)
        {   
            // Changed is set so the next ComponentSqlBuilder call rebuilds the text. Returning
            // this allows chained calls.
            m_Columns.Add(column, order);
            Changed = true;
            return this;
        }

        #endregion

        #region Methods of SqlComponentContainerBase

        /// <summary>
        /// Get the data factory corresponding to SqlClient.
        /// </summary>
        /// <returns>
        /// The data factory.
        /// </returns>
        protected override DataFactory GetDataFactory()
        {   
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// Collect SQL components contained by this container.
        /// </summary>
        /// <returns>
        /// The components contained by this container.
        /// </returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { m_Columns });
        }

        protected override OrderByColumnCollection GetColumns()
        {
            return m_Columns;
        }

        /// <summary>
        /// Reads a flat list in which each Column may be followed by a SortOrder. For example (a,
        /// b, Descending, c) gives a ascending, b descending, c ascending. A SortOrder with no
        /// pending column, nulls and values of other types are skipped. A null array throws.
        /// </summary>
        protected virtual void SetComplexOrders(params object[] values)
        {
            if (values == null) {
                throw new ArgumentNullException("values");
            }

            Column currentColumn = null;
            foreach (object value in values) {
                if (currentColumn == null) {
                    if (value is Column) {
                        currentColumn = value as Column;
                    }
                } else {
                    if (value is Column) {
                        By(currentColumn, SortOrder.Ascending);
                        currentColumn = value as Column;
                    } else if (value is SortOrder) {
                        By(currentColumn, (SortOrder)value);
                        currentColumn = null;
                    }
                }
            }

            if (currentColumn != null) {
                By(currentColumn, SortOrder.Ascending);
            }
        }

        /// <summary>
        /// Add a SQL component to this container.
        /// </summary>
        /// <param name="component">
        /// Component to be added.
        /// </param>
        protected override void AddComponent(ISqlComponent component)
        {   
            // Only one ColumnCollection is accepted. Adding the same instance again does nothing.
            // A different one throws once m_Columns is set.
            if (component is ColumnCollection) {   
                if (m_Columns != component) {   
                    if (m_Columns != null) {   
                        throw new ArgumentException(Resources.OrderComponentExisted, "component");
                    }
                    m_Columns = component as ColumnCollection;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            } else {   
                throw new ArgumentException(Resources.UnknownOrderComponent, "component");
            }
        }

        /// <summary>
        /// Determine whether a component exists.
        /// </summary>
        /// <param name="component">
        /// Component whose existence is determined.
        /// </param>
        /// <returns>
        /// True if the component exists.
        /// </returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {   
            // Compares by reference with the single column collection.
            return (component != null && component == m_Columns);
        }

        /// <summary>
        /// Remove a SQL component from this container.
        /// The column collection of this order-by cannot be removed.
        /// </summary>
        /// <param name="component">
        /// Component to be removed.
        /// </param>
        /// <returns>
        /// True if the component exists and is removed.
        /// </returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {   
            // The column collection cannot be removed, so it throws. Any other component gives
            // false.
            bool result = false;

            if (component != null && component == m_Columns) {   
                throw new ArgumentException(Resources.OrderComponentNotRemovable, "component");
            }

            if (result) {   
                if (component.Site != null) {   
                    component.Site = null;
                }
                Changed = true;
            }

            return result;
        }

        /// <summary>
        /// Register the SQL statement for a component.
        /// </summary>
        /// <param name="component">
        /// The SQL component that contains the statement.
        /// </param>
        /// <param name="sql">
        /// The SQL statement.
        /// </param>
        /// <returns>
        /// True if registration is successful.
        /// </returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {   
            bool result = false;

            // Only text from m_Columns is accepted. ComponentSqlBuilder reads it back from
            // m_CommandData.
            result = component == m_Columns;

            if (result) {   
                m_CommandData.SqlText = sql;
            }

            return result;
        }

        /// <summary>
        /// Register the parameters for a component.
        /// </summary>
        /// <param name="component">
        /// The SQL component that contains the parameters.
        /// </param>
        /// <param name="parameters">
        /// Parameters to be registered.
        /// </param>
        /// <returns>
        /// True if registration is successful.
        /// </returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {   
            bool result = false;

            result = component == m_Columns;

            if (result) {   
                // The list is cleared first so each rebuild replaces the parameters instead of
                // appending to them.
                m_CommandData.Parameters.Clear();
                m_CommandData.Parameters.AddRange(parameters);
            }

            return result;
        }

        /// <summary>
        /// Build the SQL statement for this SQL component.
        /// </summary>
        /// <returns>
        /// True if the SQL statement is built successfully.
        /// </returns>
        protected override bool ComponentSqlBuilder()
        {
            // When there are columns, the registered text is the ORDER BY prefix followed by the
            // text m_Columns registered. When there are none, nothing is added, so the container
            // receives the builder's text with no prefix and an empty parameter array.
            bool result = false;

            if (Changed) {   
                var container = GetSqlContainer();
                m_CommandBuilder.Clear();
                m_Parameters.Clear();

                const string PREFIX = "ORDER BY";

                if (HasColumns) {
                    // m_CommandData is read only after m_Columns is built, because its text and
                    // parameters arrive only through RegisterSql and RegisterParameter.
                    result = ((ISqlComponent)m_Columns).SqlBuilder();
                    if (result) {
                        m_CommandBuilder.Add(PREFIX);
                        m_CommandBuilder.Add(m_CommandData.SqlText);
                        m_Parameters.AddRange(m_CommandData.Parameters);
                    }
                } else {   
                    result = true;
                }

                if (result) {
                    if (container != null) {
                        container.RegisterSql(this, m_CommandBuilder.ToString());
                        container.RegisterParameter(this, m_Parameters.ToArray());
                    }
                }

                // Cleared only when the build succeeded, so a failed build is retried on the next
                // call.
                Changed = !result;
            } else {   
                result = true;
            }

            return result;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The values argument is not used here. It is passed on for overrides, which run from the
        /// base constructor.
        /// </summary>
        protected virtual void InitInstance(object[] values)
        {
            m_CommandBuilder = new SqlTextBuilder();
            m_Parameters = new ParameterCollection();
            m_CommandData = new CommandData();
        }

        #endregion
        
        /// <summary>
        /// Each entry is reachable both by its Column and by its SQL component. Each entry keeps
        /// the component together with the CommandData that the component registers into.
        /// </summary>
        public abstract class ColumnCollection : OrderByColumnCollection
        {   
            #region Fields

            internal MultiKeyValuePairCollection<Column, ContainerItem> m_List;
            internal SqlTextBuilder m_CommandBuilder;
            internal ParameterCollection m_Parameters;

            #endregion

            #region Methods

            public abstract void Add(Column column, SortOrder order);

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public abstract void AddRange(Column[] columns);

            #endregion

            #region Ctors

            public ColumnCollection(ISqlContainer container)
            {
                m_List = new MultiKeyValuePairCollection<Column, ContainerItem>();
                // The separator joins the text of each column, so "a ASC" and "b DESC" become "a
                // ASC,b DESC".
                m_CommandBuilder = new SqlTextBuilder(",");
                m_Parameters = new ParameterCollection();

                SetSqlContainer(container);
            }

            #endregion

            #region Methods of OrderByColumnCollection

            public override void Add(Column column)
            {
                Add(column, SortOrder.Ascending);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Clear()
            {
                m_List.Clear();
                Changed = true;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Remove(Column column)
            {
                // Removal goes through the column's component, so clearing the site and setting
                // Changed happen in RemoveComponent.
                return m_List.Contains(column) && RemoveComponent(m_List[column].Value.SqlComponent);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool Contains(Column column)
            {
                return m_List.Contains(column);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override IEnumerator GetEnumerator()
            {
                // Enumerates the Column keys, not their components.
                return m_List.Keys.GetEnumerator();
            }

            #endregion

            #region Methods of SqlComponentContainerBase

            /// <summary>
            /// Get the data factory corresponding to SqlClient.
            /// </summary>
            /// <returns>
            /// The data factory.
            /// </returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }
            
            /// <summary>
            /// Collect SQL components contained by this container.
            /// </summary>
            /// <returns>
            /// The components contained by this container.
            /// </returns>
            protected override SqlComponentCollection GetSqlComponentCollection()
            {   
                List<ISqlComponent> list = new List<ISqlComponent>();
                foreach (var item in m_List) {
                    list.Add(item.Value.SqlComponent);
                }
                return new SqlComponentCollection(list.ToArray());
            }
            
            protected override int GetItemsCount()
            {
                return m_List.Count;
            }
            
            protected override ColumnComponent GetColumnComponent(Column column)
            {
                ColumnComponent result = null;

                if (m_List.Contains(column)) {
                    // The result is null when the stored component is not a ColumnComponent, and
                    // also when the column is absent.
                    result = m_List[column].Value.SqlComponent as ColumnComponent;
                }

                return result;
            }
            
            /// <summary>
            /// Determine whether a component exists.
            /// </summary>
            /// <param name="component">
            /// Component whose existence is determined.
            /// </param>
            /// <returns>
            /// True if the component exists.
            /// </returns>
            protected override bool ContainsComponent(ISqlComponent component)
            {
                // The lookup uses the component key, not the column.
                return m_List.ContainsRefKey(component);
            }

            /// <summary>
            /// Remove a SQL component from this container.
            /// </summary>
            /// <param name="component">
            /// Component to be removed.
            /// </param>
            /// <returns>
            /// True if the component exists and is removed.
            /// </returns>
            protected override bool RemoveComponent(ISqlComponent component)
            {   
                bool result = false;

                // A null component is never looked up and gives false.
                if (component != null) {
                    result = m_List.RemoveWithKey(component);
                }

                if (result) {   
                    // The site is cleared so the removed component stops reporting to this
                    // collection.
                    if (component.Site != null) {   
                        component.Site = null;
                    }
                    Changed = true;
                }

                return result;
            }

            /// <summary>
            /// Register the SQL statement for a component.
            /// </summary>
            /// <param name="component">
            /// The SQL component that contains the statement.
            /// </param>
            /// <param name="sql">
            /// The SQL statement.
            /// </param>
            /// <returns>
            /// True if registration is successful.
            /// </returns>
            protected override bool RegisterSql(ISqlComponent component, string sql)
            {   
                // Components that are not in the list are rejected with false.
                bool result = m_List.ContainsRefKey(component);

                if (result) {   
                    m_List.Key[component].Value.CommandData.SqlText = sql;
                }

                return result;
            }

            /// <summary>
            /// Register the parameters for a component.
            /// </summary>
            /// <param name="component">
            /// The SQL component that contains the parameters.
            /// </param>
            /// <param name="parameters">
            /// Parameters to be registered.
            /// </param>
            /// <returns>
            /// True if registration is successful.
            /// </returns>
            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
            {   
                bool result = m_List.ContainsRefKey(component);

                if (result) {
                    var item = m_List.Key[component].Value;
                    // The list is cleared first so a rebuild replaces the entry's parameters
                    // instead of appending to them.
                    item.CommandData.Parameters.Clear();
                    item.CommandData.Parameters.AddRange(parameters);
                }

                return result;
            }

            /// <summary>
            /// Build the SQL statement for this SQL component.
            /// </summary>
            /// <returns>
            /// True if the SQL statement is built successfully.
            /// </returns>
            protected override bool ComponentSqlBuilder()
            {
                // Two passes. Every child is built first, stopping at the first failure, and each
                // child registers its text into its own entry. Only if all children succeed are
                // the texts and parameters collected in list order.
                bool result = true;

                if (Changed) {
                    var container = GetSqlContainer();
                    m_CommandBuilder.Clear();
                    m_Parameters.Clear();

                    foreach (var item in m_List) {
                        result = item.Value.SqlComponent.SqlBuilder();
                        if (!result) {
                            break;
                        }
                    }

                    if (result) {
                        foreach (var item in m_List)
                        {
                            // Empty text is skipped so no blank item appears between separators.
                            if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText)) {
                                m_CommandBuilder.Add(item.Value.CommandData.SqlText);
                            }
                            if (item.Value.CommandData.Parameters != null) {
                                m_Parameters.AddRange(item.Value.CommandData.Parameters);
                            }
                        }
                        if (container != null) {
                            container.RegisterSql(this, m_CommandBuilder.ToString());
                            container.RegisterParameter(this, m_Parameters.ToArray());
                        }
                    }

                    // Cleared only when every child built, so a failed build is retried on the next
                    // call.
                    Changed = !result;
                } else {   
                    result = true;
                }

                return result;
            }

            #endregion
        }
    }
}
