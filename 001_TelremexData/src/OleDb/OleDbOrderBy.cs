/*
 * Builds the ORDER BY clause of a query from one owned collection of order-by columns. Columns are
 * added through By, which sets Changed. ComponentSqlBuilder then asks the collection to build and
 * reads back the text and parameters that RegisterSql and RegisterParameter stored in commandData.
 * It prefixes that text with ORDER BY and passes the result and parameters to the container. When
 * nothing has changed, a build reports success without regenerating anything.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    public sealed class OleDbOrderBy : OrderBy
    {
        /// <summary>
        /// Holds the SQL text and parameters last registered by the column collection, read back
        /// right after the collection builds.
        /// </summary>
        private CommandData commandData;
        private OleDbOrderByColumnCollection columns;
        private OleDbSelectTableCollection tables;
        private ParameterCollection parameters;
        private StringList sqlList;

        /// <summary>
        /// Order matters: tables must be stored before InitializeColumns, because the new column
        /// collection is created from this.tables with this object as its container.
        /// </summary>
        public OleDbOrderBy(OleDbSelectTableCollection tables, ISqlContainer container)
        {
            commandData = new CommandData();
            sqlList = new StringList();
            parameters = new ParameterCollection();
            InitializeComponent(tables);
            SetSqlContainer(container);
            InitializeColumns();
        }

        #region Public Methods

        public override void By(Column column)
        {
            By(column, SortOrder.Ascending);
        }

        /// <summary>
        /// Setting Changed makes the next ComponentSqlBuilder call regenerate the clause instead of
        /// returning early.
        /// </summary>
        public void By(Column column, SortOrder order)
        {
            columns.Add(column, order);
            Changed = true;
        }

        #endregion

        #region Protected Methods

        protected override void AddComponent(ISqlComponent component)
        {
            // Only the column collection is accepted, and any other component type raises the
            // factory's unexpected-component exception. Re-adding the current collection leaves
            // Changed untouched.
            if (component is OleDbOrderByColumnCollection)
            {
                if (columns != component)
                {
                    columns = (component as OleDbOrderByColumnCollection);
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException(SqlErrorMessages.UnexpectedComponentExceptionMessage, null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return (component == columns);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            // Only the current column collection can be removed. Its site is then cleared and
            // Changed set so the clause is rebuilt.
            if (component == columns)
            {
                columns = null;
                result = true;
            }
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

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            // Text from any other component returns false and leaves commandData as it was.
            if (component == columns)
            {
                commandData.SqlText = sql;
                result = true;
            }
            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (component == columns)
            {
                // Clearing first stops parameters from an earlier build from accumulating
                // alongside the new ones.
                commandData.Parameters.Clear();
                commandData.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                // Buffers are reset on each rebuild so output from a previous build does not carry
                // over.
                sqlList.Clear();
                parameters.Clear();
                if (ColumnCollectionIsNotEmpty())
                {
                    result = ((ISqlComponent)columns).SqlBuilder();
                    if (result)
                    {
                        // The keyword goes first, followed by the text the column collection
                        // registered during its SqlBuilder call.
                        sqlList.Add("ORDER BY");
                        sqlList.Add(commandData.SqlText);
                        parameters.AddRange(commandData.Parameters);
                    }
                }
                else
                {
                    // With no columns the build still succeeds, so the container receives the
                    // empty list's text and an empty parameter array.
                    result = true;
                }
                if (result)
                {
                    // Without a container the clause is assembled but delivered nowhere.
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlList.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }
                // Changed is cleared even when the column build returned false, so a later call
                // with no new changes returns true without rebuilding.
                Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { columns });
        }

        protected override OrderByColumnCollection GetColumns()
        {
            return columns;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Changed is set only when the reference differs. In the constructor the field starts
        /// null, so any non-null argument marks the object changed.
        /// </summary>
        private void InitializeComponent(OleDbSelectTableCollection tables)
        {
            if (this.tables != tables)
            {
                this.tables = tables;
                Changed = true;
            }
        }

        private void InitializeColumns()
        {
            columns = new OleDbOrderByColumnCollection(this.tables, this);
        }

        private OleDbSelectTableCollection GetTables()
        {
            return tables;
        }

        private bool ColumnCollectionIsNotEmpty()
        {
            bool result = false;
            // Count is read through the IColumnCollection interface rather than the concrete
            // collection type.
            if (((IColumnCollection)columns).Count > 0)
            {
                result = true;
            }
            return result;
        }

        #endregion

    }
}
