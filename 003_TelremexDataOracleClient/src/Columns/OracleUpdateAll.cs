using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Columns
{
    /// <summary>
    /// Represents Oracle update(*) column for OracleUpdateTable.
    /// </summary>
    public sealed class OracleUpdateAll : OracleUpdateColumn
    {
        #region Fields
        /// <summary>
        /// Cached from the container in SetSqlContainer; null when the container is not an update
        /// column collection.
        /// </summary>
        private OracleUpdateColumnCollection columnCollection;
        #endregion

        #region Properties
        protected OracleUpdateColumnCollection ColumnCollections
        {
            get { return columnCollection; }
        }
        #endregion

        #region Interst Constructor
        /// <summary>
        /// Initializes a new instnce of the OracleUpdateAll class with the OracleUpdateTable object specified as reference.
        /// </summary>
        /// <param name="table">The update table object to be copied.</param>
        internal OracleUpdateAll(OracleUpdateTable table, ISqlContainer container)
            : base(new Column("*", System.Data.DbType.Object, table.DataSchema), table, container)
        {
            // Fills the owning collection with every schema column of the table, standing in for
            // "*".
            AddSyncColumns();
        }
        #endregion

        #region Overrides OracleUpdateColumn
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);
            columnCollection = GetSqlContainer() as OracleUpdateColumnCollection;
        }

        /// <summary>
        /// Implements the SQL text/variable building for the component by implementing class.
        /// </summary>
        /// <returns>Returns true if building SQL text/variable success. Otherwise returns false.</returns>
        protected override bool ComponentSqlBuilder()
        {
            // The "*" column writes no SQL of its own; the assignments come from the columns added
            // to the collection.
            return true;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            // Called after the base initialisation, so the quoted query name was built from the
            // name before "*" was set.
            SetName("*");
        }
        #endregion

        #region Private Methods
        private void AddSyncColumns()
        {
			if (ColumnCollections != null)
            {
                // Cleared first so repeated syncing does not duplicate columns.
                ColumnCollections.Clear();
                ColumnCollections.AddRange(Table.Columns.Schema);
            }
        }
        #endregion
    }
}
