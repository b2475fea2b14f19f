/*
 * Defines the AVG aggregate; both constructors pass the name "AVG" to SqlCeAggregateFunction,
 * which builds the SQL.
 */
#region using

using Telremex.Data.SqlServerCe.Tables;

#endregion

namespace Telremex.Data.SqlServerCe.Functions.Aggregate
{
    public sealed class SqlCeAvg : SqlCeAggregateFunction
    {
        #region Constructors

        public SqlCeAvg(Column param, SqlCeSelectTableCollection tables,
            ISqlContainer container)
            : base("AVG", param, tables, container)
        {
        }

        /// <summary>
        /// Takes an untyped param and no table collection.
        /// </summary>
        public SqlCeAvg(object param, ISqlContainer container)
            : base("AVG", param, container)
        {
        }

        #endregion
    }
}
