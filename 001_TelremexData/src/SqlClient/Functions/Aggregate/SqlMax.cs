/*
 * Represents the SQL MAX aggregate by passing the name "MAX" to SqlAggregateFunction, either over
 * a column with its select tables or over any other argument.
 */
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.Aggregate
{
    public sealed class SqlMax : SqlAggregateFunction
    {
        public SqlMax(Column param, SqlSelectTableCollection tables, ISqlContainer container)
            : base("MAX", param, tables, container)
        {
        }

        public SqlMax(object param, ISqlContainer container)
            : base("MAX", param, container)
        {
        }
    }
}
