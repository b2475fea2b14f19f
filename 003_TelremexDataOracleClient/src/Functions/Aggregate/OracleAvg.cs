using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.Aggregate
{
    /// <summary>
    /// The OracleAvg class specifies an AVG aggregate function.
    /// </summary>
    public sealed class OracleAvg : OracleAggregateFunction
    {
        /// <summary>
        /// Constructs the OracleAvg object.
        /// </summary>
        /// <param name="param">The column for AVG aggregate function.</param>
        /// <param name="tables">The source tables for select command.</param>
        /// <param name="container">The owner of the function.</param>
        public OracleAvg(Column param, OracleSelectTableCollection tables, ISqlContainer container)
            : base("AVG", param, tables, container) { }

        /// <summary>
        /// Constructs the OracleAvg object.
        /// </summary>
        /// <param name="param">The column for AVG aggregate function.</param>
        /// <param name="container">The owner of the function.</param>
        public OracleAvg(object param, ISqlContainer container)
            : base("AVG", param, container) { }
    }
}
