using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    #region SqlUpdateTable Class

    /// <summary>
    /// Represents a TableComponent of a Sql object in a SqlClient data store.
    /// </summary>
    public class SqlUpdateTable : TableComponent
    {
        #region Properties

        /// <summary>
        /// Gets the schema of the UpdateColumns.
        /// </summary>
        public SqlUpdateColumnSchema Columns
        {
            // The cast yields null, not an exception, when the base returns a schema of another
            // type; callers must check for null.
            get { return this.GetColumnSchema() as SqlUpdateColumnSchema; }
        }

        /// <summary>
        /// Gets the Sql text of the table component.
        /// </summary>
        internal string SqlText
        {
            get { return this._GetSql_(); }
        }

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Initialize instance of the SqlUpdateTable class.
        /// </summary>
        /// <param name="table">The table of the component.</param>
        /// <param name="parent">The parent of the component.</param>
        protected internal SqlUpdateTable(object table, ISqlContainer parent) :
            base(table, parent)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// This method proivde the main implementation of building the Sql statement of the ISqlComponent object.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // Is the component changed.
            if (this.Changed)
            {
                // Get the parent.
                ISqlContainer parent = this.GetSqlContainer();

                // Is the parent invaild.
                if (parent != null)
                {
                    // Register the component in the Sql command.
                    parent.RegisterSql(this, this.SqlText);
                }

                // Success is reported even when no parent exists to register with, since the name
                // is still built and the state is reset.
                result = true;

                // Reset the stage of the component to unchanged.
                this.Changed = false;
            }
            else
            {
                // Nothing to do and no error.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Get the SqlDataFactory.
        /// </summary>
        protected SqlDataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        #region Abstract Table

        /// <summary>
        /// Builds the name of the table component.
        /// </summary>
        internal virtual string _GetSql_()
        {
            // The name goes between square brackets as given, so a name that itself holds a
            // closing bracket is not escaped here.
            return string.Format("[{0}]", this.Name);
        }

        /// <summary>
        /// Creates instance of the ColumnSchema.
        /// </summary>
        /// <param name="schema">The Column of the UpdateColumn.</param>
        /// <param name="table">The table of the UpdateColumn.</param>
        /// <returns>Instance of the ColumnSchema.</returns>
        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            // A table of another type passes as null to the schema, because the cast uses "as".
            return new SqlUpdateColumnSchema(schema, table as SqlUpdateTable);
        }

        #endregion

        #endregion
    }

    #endregion
}
