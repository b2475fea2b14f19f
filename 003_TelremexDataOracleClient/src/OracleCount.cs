namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Represents an Oracle <strong>COUNT</strong> function.
    /// </summary>
    public sealed class OracleCount : OracleAggregateFunction
    {
        /// <summary>
        /// Initializes a new instance of the OracleCount class with the specified column as parameter.
        /// </summary>
        public OracleCount(Column param, OracleSelectTableCollection tables, ISqlContainer container)
            : base("COUNT", param, tables, container)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OracleCount class with the specified object as parameter.
        /// </summary>
        public OracleCount(object param, ISqlContainer container)
            : base("COUNT", param, container)
        {
        }
    }
}
