/*
 * Builds the VALUES clause of an INSERT from a column collection. Each column becomes either
 * DEFAULT or a parameter marker with a matching SqlParameter. The joined text and the gathered
 * parameters are then registered with the SQL container. A rebuild happens only when this
 * component or its column collection is flagged Changed. It listens to the container's change
 * broadcast, so a changed column collection marks it dirty again.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Insert
{
    public class SqlInsertValues : InsertValuesComponent
    {
        /// <summary>
        /// Maps each column to its generated text and parameters for the current build; emptied at
        /// the start of every rebuild.
        /// </summary>
        private Dictionary<ISqlComponent, CommandData> m_parameterQueue;
        private SqlInsertColumnCollection m_columns;
        private SqlInsertTable m_table;
        private ParameterCollection m_parameters;
        private SqlTextBuilder m_commandQueue;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlInsertColumnCollection Columns
        {
            get
            {
                return (GetSelectedColumns() as SqlInsertColumnCollection);
            }
        }

        public SqlInsertValues(SqlInsertColumnCollection columns, SqlInsertTable table, ISqlContainer container)
        {
            // Must run first: the queues it creates are cleared by ComponentSqlBuilder, which
            // would fail on null fields otherwise.
            InitInstance();

            SetInsertColumns(columns);
            m_table = table;
            SetSqlContainer(container);
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override InsertColumnCollection GetSelectedColumns()
        {
            return m_columns;
        }

        protected virtual void SetInsertColumns(SqlInsertColumnCollection columns)
        {
            // Reference comparison, so setting the same collection again leaves Changed as it was.
            if (m_columns != columns)
            {
                m_columns = columns;
                Changed = true;
            }
        }

        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);

            ISqlSite site = GetSqlSite();
            // Only containers implementing IBroadcastSqlContainerChanged get the handler; with no
            // site or another container type, column-collection changes are not seen here.
            if ((site != null) && (site.Container is IBroadcastSqlContainerChanged))
            {
                (site.Container as IBroadcastSqlContainerChanged).SqlComponentChanged += new SqlComponentChangedEventHandler(
                    Container_ChildSqlComponentChanged);
            }
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // Either flag forces a full rebuild; otherwise the earlier registration is kept and
            // true is returned.
            if (Changed || m_columns.Changed)
            {
                // Clearing all three buffers keeps a rebuild from appending to the previous clause
                // and parameters.
                m_parameterQueue.Clear();
                m_commandQueue.Clear();
                m_parameters.Clear();

                // With no columns nothing is registered and false is returned, and Changed stays
                // set below.
                if (((IColumnCollection)m_columns).Count > 0)
                {
                    ISqlContainer sqlContainer = GetSqlContainer();

                    SqlTextBuilder columnBuilder = new SqlTextBuilder(",");
                    CommandData columnCommand = null;
                    // Dictionary.Add throws if the same column object appears twice in the
                    // collection.
                    foreach (SqlInsertColumn column in m_columns.Columns)
                    {
                        columnCommand = ComponentSqlBuilderHelper(column, column.Table);

                        m_parameterQueue.Add(column, columnCommand);
                    }

                    // Second pass: texts are comma-joined and parameters collected; for a column
                    // with value 5 and one set to DEFAULT this gives the first column's marker,
                    // then DEFAULT, and a single parameter.
                    foreach (KeyValuePair<ISqlComponent, CommandData> item in m_parameterQueue)
                    {
                        if (!(String.IsNullOrEmpty(item.Value.SqlText)))
                        {
                            columnBuilder.Add(item.Value.SqlText);
                        }

                        if (item.Value.Parameters != null)
                        {
                            m_parameters.AddRange(item.Value.Parameters);
                        }
                    }

                    m_commandQueue.Add("VALUES");
                    m_commandQueue.Add("(");
                    m_commandQueue.Add(columnBuilder.ToString());
                    m_commandQueue.Add(")");

                    // Without a container nothing is registered, yet result is still true and
                    // Changed is cleared, so the clause is not rebuilt until another change.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, m_commandQueue.ToString());
                        sqlContainer.RegisterParameter(this, m_parameters.ToArray());
                    }

                    result = true;
                }

                Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected virtual void InitInstance()
        {
            m_parameterQueue = new Dictionary<ISqlComponent, CommandData>();
            m_commandQueue = new SqlTextBuilder();
            m_parameters = new ParameterCollection();
        }

        /// <summary>
        /// The VALUES entry of one column: DEFAULT for Column.DEFAULT, otherwise the column's
        /// parameter marker with one SqlParameter holding its value (DBNull for null).
        /// </summary>
        private CommandData ComponentSqlBuilderHelper(SqlInsertColumn column, SqlInsertTable table)
        {
            CommandData data = new CommandData();
            if (column.Value == Column.DEFAULT)
            {
                data.SqlText = "DEFAULT";
                return data;
            }
            // Marker and parameter name both derive from the column's UniqueKey, so the text and
            // the parameter match; the SqlDbType is the default mapping of the column's DbType.
            System.Data.SqlClient.SqlParameter parameter = new System.Data.SqlClient.SqlParameter(
                SqlDataFactory.Instance.GetParameterName(column.UniqueKey),
                SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType));
            parameter.Value = column.Value == null ? DBNull.Value : column.Value;
            data.SqlText = SqlDataFactory.Instance.GetParameterMarker(column.UniqueKey);
            data.Parameters.Add(parameter);
            return data;
        }

        private void Container_ChildSqlComponentChanged(ISqlContainer sender, SqlComponentChangedEventArgs e)
        {
            // Any SqlInsertColumnCollection change reported by the container marks this component
            // dirty, not only a change to its own columns.
            if ((e != null) && (e.SqlComponent is SqlInsertColumnCollection))
            {
                Changed = true;
            }
        }
    }
}
