/*
 * Represents the "*" entry of an UPDATE. When it has an update column collection, it refills that
 * collection with the table's schema columns. Its own SQL build registers nothing and reports
 * success.
 */
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns
{
    public sealed class SqlUpdateAll : SqlUpdateColumn
    {
        private SqlUpdateColumnCollection columns;

        protected SqlUpdateColumnCollection ColumnCollections
        {
            get { return columns; }
        }

        internal SqlUpdateAll(SqlUpdateTable table, ISqlContainer sqlContainer)
            : base(
            new Column(), 
            table, 
            sqlContainer) 
        {
            ClearColumnCollectionConnection();
        }

        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);
            // Cached for the constructor's refill. The as cast leaves it null for any other
            // container type.
            columns = base.GetSqlContainer() as SqlUpdateColumnCollection;
        }

        protected override bool ComponentSqlBuilder()
        {
            return true;
        }

        protected override void InitInstance()
        {
            base.InitInstance();
            SetName("*");
        }

        #region 私有方法
        private void ClearColumnCollectionConnection()
        {
            if (ColumnCollections != null)
            {
                // Clearing first keeps the schema columns from being appended to entries the
                // collection already holds.
                ColumnCollections.Clear();
                ColumnCollections.AddRange(Table.Columns.Schema);
            }
        }
        #endregion
    }
}
