namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Defines update all clause.
    /// </summary>
    public sealed class SqlUpdateAll : SqlUpdateColumn
    {
        private SqlUpdateColumnCollection m_collection;

        /// <summary>
        /// Gets the SqlUpdateColumnCollection object.
        /// </summary>
        protected SqlUpdateColumnCollection ColumnCollections
        {
            get { return this.m_collection; }
        }

        /// <summary>
        /// Used to create SqlUpdateColumn object to indicates all columns.
        /// </summary>
        internal SqlUpdateAll(SqlUpdateTable table, ISqlContainer container) : 
            base(Column.GetAllColumnName(), table, container)
        {
            // The column list is filled while the object is being constructed, so it reflects the
            // table schema at that moment.
            this.BuildColumnSchema();
        }

        /// <summary>
        /// Builds SQL within this component.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            // This component adds no SQL of its own and always reports success.
            return true;
        }

        /// <summary>
        /// Initializes elements in update all clause.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();

            // The container is kept only if it is an update column collection; otherwise the field
            // stays null and no columns are filled.
            this.m_collection = this.GetSqlContainer() as SqlUpdateColumnCollection;
            this.SetName("*");
        }

        // columns schema
        private void BuildColumnSchema()
        {
            if (this.ColumnCollections != null)
            {
                // The collection is cleared before the schema columns are added, so earlier
                // columns are replaced rather than duplicated.
                this.ColumnCollections.Clear();

                this.ColumnCollections.AddRange(this.Table.Columns.Schema);
            }
        }
    }
}
