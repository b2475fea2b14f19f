using Telremex.Diagnostics;
using Telremex.Data.Extensions;
using Telremex.Collections.Generic;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Represents a column of an SQL ORDER BY clause for Oracle database.
    /// </summary>
    public sealed class OracleOrderByColumn : OracleSelectColumn
    {
        #region Instance Fields

        private SortOrder sortOrder;
        private string sqlComponent = string.Empty;

        #endregion
        #region Instance Property

        /// <summary>
        /// Gets and sets the sort order.
        /// </summary>
        /// <value><see cref="SortOrder"/> enumeration value of the column.</value>
        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set { SetSortOrder(value); }
        }

        #endregion // Instance Property
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleOrderByColumn"/> class with a specified schema model 
        /// of column provider, belonging table and <see cref="ISqlContainer"/> object.
        /// </summary>
        /// <param name="schema"><see cref="Column"/> schema model of column provider.</param>
        /// <param name="table">A column belonging <see cref="OracleSelectTable"></see>.</param>
        /// <param name="container"><see cref="ISqlContainer"/> object that contains SQL statement string.</param>
        public OracleOrderByColumn(Column schema, OracleSelectTable table, ISqlContainer container)
            : this(schema, table, SortOrder.Ascending, container)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleOrderByColumn"/> class with a specified schema model 
        /// of column provider, belonging <see cref="OracleSelectTable"/>object, <see cref="SortOrder"/>enumeration 
        /// value of sort order and <see cref="ISqlContainer"/> object as its SQL statemenet container.
        /// </summary>
        /// <param name="schema"><see cref="Column"/> schema model of column provider.</param>
        /// <param name="table">A column belonging <see cref="OracleSelectTable"></see>.</param>
        /// <param name="order"><see cref="SortOrder"/> enumeration value of sort order.</param>
        /// <param name="container"><see cref="ISqlContainer"/> object as its SQL statement.</param>
        public OracleOrderByColumn(Column schema, OracleSelectTable table, SortOrder order, ISqlContainer container)
            : base(schema, table, container)
        {
            // When the field already holds the requested order, SetSortOrder does not mark the
            // column changed, so this call alone does not force a rebuild.
            SetSortOrder(order);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleOrderByColumn"></see> class with an 
        /// <see cref="OracleSelectColumn"/> object and <see cref="ISqlContainer"/> object.
        /// </summary>
        /// <param name="column"><see cref="OracleSelectColumn"/> object as the base data of the 
        /// <see cref="OracleOrderByColumn"/> object.</param>
        /// <param name="container"><see cref="ISqlContainer"/> object that contains SQL statement string.</param>
        public OracleOrderByColumn(OracleSelectColumn column, ISqlContainer container)
            : this(column, SortOrder.Ascending, container) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleOrderByColumn"></see> class with an 
        /// <see cref="OracleSelectColumn"/> object, <see cref="SortOrder"/>enumeration value of the sort order and 
        /// <see cref="ISqlContainer"/> object.
        /// </summary>
        /// <param name="column"><see cref="OracleSelectColumn"/> object as the base data of the 
        /// <see cref="OracleOrderByColumn"/> object.</param>
        /// <param name="order"><see cref="SortOrder"/> enumeration value of sort order.</param>
        /// <param name="container"><see cref="ISqlContainer"/> object as its SQL statement.</param>
        public OracleOrderByColumn(OracleSelectColumn column, SortOrder order, ISqlContainer container)
            : base(column, container)
        {
            SetSortOrder(order);
        }

        #endregion // Constructors

        #region Instance Methods

        /// <summary>
        /// Copies the data of a specified <see cref="OracleSelectColumn"/> object to this instance.
        /// </summary>
        /// <param name="obj"><see cref="OracleSelectColumn"/> object which is to be copied.</param>
        public override void Copy(object obj)
        {
            // The base copy runs first; the statement is taken only when the source is an
            // OracleSelectColumn, and other objects leave the component text as it was.
            base.Copy(obj);

            if (obj is OracleSelectColumn)
            {
                // The source's SQL statement is stored as the component text, and GetObjectName
                // returns it ahead of the base name from then on.
                SetStatement(((OracleSelectColumn)obj).sqlStatement);

                if (obj is OracleOrderByColumn)
                {
                    SetSortOrder(((OracleOrderByColumn)obj).sortOrder);
                }
            }
        }

        /// <summary>
        /// Builds a SQL string as component of container using specific SQL syntax.
        /// </summary>
        /// <returns>If generates string successfully then returns <see langword="true"/>; otherwise returns 
        /// <see langword="false"/>.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // Unchanged columns skip the rebuild and still report success, because the SQL
            // registered earlier stays valid.
            if (Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // The buffer is cleared first so that a rebuild never appends to text from an
                // earlier build.
                sqlAliasBuffer.Clear();
                sqlAliasBuffer.Add(sqlColumnName);
                // The sort keyword follows the column name, for example a column name then "DESC".
                sqlAliasBuffer.Add(GetSortOrder());

                // Without a container the text is built but not registered, and the build still
                // counts as successful.
                if (container != null)
                {
                    container.RegisterSql(this, sqlAliasBuffer.ToString());
                }

                result = true;
                // Changed is reset only after registration, so later calls return early until the
                // sort order or statement changes again.
                Changed = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        internal override string GetObjectName()
        {
            // A null or empty component falls back to the base name, so the column keeps a name
            // before any Copy.
            if (string.IsNullOrEmpty(sqlComponent))
            {
                return base.GetObjectName();
            }

            return sqlComponent;
        }

        #endregion // Instance Methods
        #region Instance Private Methods

        private string GetSortOrder()
        {
            if (sortOrder == SortOrder.Ascending)
            {
                return "ASC";
            }

            return "DESC";
        }

        private void SetSortOrder(SortOrder value)
        {
            // Changed is raised only on a real change, so setting the same order again keeps the
            // cached SQL and skips a rebuild in ComponentSqlBuilder.
            if (sortOrder != value)
            {
                sortOrder = value;
                base.Changed = true;
            }
        }

        private void SetStatement(string value)
        {
            // Changed is raised only when the stored text differs, so copying an equal statement
            // causes no rebuild.
            if (sqlComponent != value)
            {
                sqlComponent = value;
                base.Changed = true;
            }
        }

        #endregion
    }
}
