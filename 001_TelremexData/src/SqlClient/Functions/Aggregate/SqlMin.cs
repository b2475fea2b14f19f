/*
 * Represents the SQL MIN aggregate by passing the name "MIN" to SqlAggregateFunction, either over
 * a column with its select tables or over any other argument.
 */
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.Aggregate
{
    public sealed class SqlMin : SqlAggregateFunction
    {
        public SqlMin(Column param, SqlSelectTableCollection tables, ISqlContainer container)
            : base("MIN", param, tables, container)
        {
        }

        public SqlMin(object param, ISqlContainer container)
            : base("MIN", param, container)
        {
        }
    }
}
