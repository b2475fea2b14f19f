/*
 * Builds the SQL COUNT aggregate by passing the name "COUNT" and its argument to
 * OleDbAggregateFunction, and adds no behavior of its own.
 */
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Functions.Aggregate
{
    public sealed class OleDbCount : OleDbAggregateFunction
    {
        public OleDbCount(Column param, OleDbSelectTableCollection tables, ISqlContainer container)
            : base("COUNT", param, tables, container)
        {
        }

        public OleDbCount(object param, ISqlContainer container)
            : base("COUNT", param, container)
        {
        }
    }
}
