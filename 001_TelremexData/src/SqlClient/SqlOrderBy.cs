using System.Data;
using System.ComponentModel;
using Telremex.Data.Common;
using System.Collections.Generic;
using Telremex.Data.Components;
using System.Data.Common;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Specifies the order of the returned data in SQL for Microsoft SQL Server.
    /// </summary>
    public sealed class SqlOrderBy : OrderBy
    {
        private CommandData cmdData = new CommandData();
        private SqlOrderByColumnCollection columns;

        private SqlSelectFromColumnCollection Columns_;
        private SqlSelectTableCollection Tables_;

        private ParameterCollection sqlParameters = new ParameterCollection();
        private SqlTextBuilder sql = new SqlTextBuilder();

        /// <summary>
        /// Gets the columns of the order by expression.
        /// </summary>
        /// <value>
        /// Returns the columns of the order by expression.
        /// </value>
        /// <remarks>
        /// The <see cref="Telremex.Data.Common.OrderByColumnCollection"/> property will return a reference to the 
        /// columns of the SQL component.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlOrderByColumnCollection Columns
        {
            get
            {
                return GetColumns() as SqlOrderByColumnCollection;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Telremex.Data.SqlClient.SqlOrderBy"/> class.
        /// </summary>
        /// <param name="columns">The columns that the returned.</param>
        /// <param name="tables">The tables that the returned.</param>
        /// <param name="container">The <see cref="Telremex.Data.SqlClient.ISqlContainer"/> that contins this object.</param>
        public SqlOrderBy(SqlSelectFromColumnCollection columns, 
            SqlSelectTableCollection tables, ISqlContainer container) : base()
        {
            SetColumns(columns);
            SetTables_(tables);
            
            SetSqlContainer(container);

            // SetColumns and SetTables_ must run first because the new collection receives the
            // values they store.
            this.columns = new SqlOrderByColumnCollection(this.Columns_, this.Tables_, this);
        }

        /// <summary>
        /// Add column to this order by expression.
        /// </summary>
        /// <param name="column">A <see cref="Telremex.Data.Common.Column"/> object that represents the column for this order by expression.</param>
        public override void By(Column column)
        {
            // A column given without a direction is sorted ascending.
            By(column, SortOrder.Ascending);
        }

        /// <summary>
        /// Add column to this order by expression.
        /// </summary>
        /// <param name="column">A <see cref="Telremex.Data.Common.Column"/> object that represents the column for this order by expression.</param>
        /// <param name="order">Specifies the order of the returned values in the specified column.</param>
        public void By(Column column, SortOrder order)
        {
            columns.Add(column, order);

            // Marks the clause for rebuilding on the next ComponentSqlBuilder call.
            Changed = true;
        }

        protected override void AddComponent(ISqlComponent component)
        {
            if (component is SqlOrderByColumnCollection) {
                // Adding the collection that is already held does nothing, so its site is not
                // recreated and no rebuild is triggered.
                if (this.columns != component) {
                    this.columns = component as SqlOrderByColumnCollection;

                    component.Site = CreateSqlSite(component);

                    Changed = true;
                }
            } else {
                // This component accepts nothing but an order-by column collection.
                throw GetDataFactory().CreateSqlObjectException(
                    Properties.Resources.UNACCEPTABLE_SQL_COMPONENT,
                    null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return (component != null && component == this.columns);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool changed = false;

            if (component == this.columns) {
                // After removal the columns field is null, so the Columns property returns null
                // until a collection is added again.
                this.columns = null;
                changed = true;
            }

            if (changed) {
                if (component.Site != null) {
                    component.Site = null;
                }

                Changed = true;
            }

            return changed;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool registered = false;

            // Only the current column collection may register text; any other component is refused
            // and false is returned.
            if (component == this.columns) {
                cmdData.SqlText = sql;

                registered = true;
            }

            return registered;
        }

        protected override bool RegisterParameter(ISqlComponent component, 
            IDataParameter[] parameters)
        {
            bool registered = false;

            if (component == this.columns) {
                // Parameters are replaced rather than appended, so each registration from the
                // columns overwrites the previous set.
                cmdData.Parameters.Clear();
                cmdData.Parameters.AddRange(parameters);

                registered = true;
            }

            return registered;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool builded = false;

            // Rebuilds only after a change; when nothing changed, the text already registered with
            // the container stays in effect and the method reports success.
            if (Changed) {
                ISqlContainer sqlContainer = GetSqlContainer();

                // Both buffers are cleared before every rebuild so text and parameters from an
                // earlier build never carry over into the new clause.
                this.sql.Clear();
                this.sqlParameters.Clear();

                if (HasColumns()) {
                    // The column collection registers its text and parameters back through
                    // RegisterSql and RegisterParameter, which fill cmdData; the keyword and
                    // cmdData are read only after this call returns.
                    builded = ((ISqlComponent)columns).SqlBuilder();

                    if (builded) {
                        this.sql.Add("ORDER BY");
                        this.sql.Add(cmdData.SqlText);
                        this.sqlParameters.AddRange(cmdData.Parameters);
                    }
                } else {
                    // With no columns the clause is empty, which counts as a successful build, so
                    // the container is still sent an empty text and no parameters.
                    builded = true;
                }

                // Without a container the clause is built but never passed on; Changed is still
                // reset, so a container set later gets nothing until something changes again.
                if (builded && sqlContainer != null) {
                    sqlContainer.RegisterSql(this, 
                        this.sql.ToString());
                    sqlContainer.RegisterParameter(this, 
                        this.sqlParameters.ToArray());
                }

                // Changed is reset only when the build succeeded, so a failed build is retried on
                // the next call.
                Changed = !builded;
            } else {
                builded = true;
            }

            return builded;
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The collection holds just the current order-by columns, which may be null after
            // RemoveComponent.
            return new SqlComponentCollection(new ISqlComponent[] { this.columns });
        }

        protected override OrderByColumnCollection GetColumns()
        {
            return this.columns;
        }

        private SqlSelectFromColumnCollection GetColumns_()
        {
            return Columns_;
        }

        private SqlSelectTableCollection GetTables_()
        {
            return Tables_;
        }

        private void SetColumns(SqlSelectFromColumnCollection value)
        {
            // Assigning the same reference leaves Changed untouched, so no needless rebuild
            // follows.
            if (Columns_ != value) {
                Columns_ = value;

                Changed = true;
            }
        }

        private void SetTables_(SqlSelectTableCollection value)
        {
            if (Tables_ != value) {
                Tables_ = value;

                Changed = true;
            }
        }

        private bool HasColumns()
        {
            bool b = false;

            if (columns != null && ((IColumnCollection)columns).Count > 0) {
                b = true;
            }

            return b;
        }
    }
}
