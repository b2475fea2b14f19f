/*
 * Builds a SUM aggregate by handing the name "SUM" and its argument, a Column with its tables or
 * any object, to SqlAggregateFunction.
 */
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.Aggregate
{
    public sealed class SqlSum : SqlAggregateFunction
    {
        public SqlSum(Column param, SqlSelectTableCollection tables, ISqlContainer container)
            : base("SUM", param, tables, container)
        {
        }

        public SqlSum(object param, ISqlContainer container)
            : base("SUM", param, container)
        {
        }
    }
}
