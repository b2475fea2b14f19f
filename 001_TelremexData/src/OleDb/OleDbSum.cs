/*
 * Supplies the SUM function name to the aggregate base, for either a column with its tables or any
 * other value.
 */
namespace Telremex.Data.OleDb {
    public sealed class OleDbSum : OleDbAggregateFunction {
        public OleDbSum(Column param, OleDbSelectTableCollection tables,
            ISqlContainer container)
            : base("SUM", param, tables, container) {
        }

        public OleDbSum(object param, ISqlContainer container)
            : base("SUM", param, container) {
        }
    }
}
