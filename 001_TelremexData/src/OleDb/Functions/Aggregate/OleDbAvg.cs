/*
 * Builds the SQL AVG aggregate by passing the name "AVG" and its argument to
 * OleDbAggregateFunction, and adds no behavior of its own.
 */
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Functions.Aggregate
{
    public sealed class OleDbAvg : OleDbAggregateFunction
    {
        public OleDbAvg(Column param, OleDbSelectTableCollection tables, ISqlContainer container)
            : base("AVG", param, tables, container)
        {
        }

        public OleDbAvg(object param, ISqlContainer container)
            : base("AVG", param, container)
        {
        }
    }
}
