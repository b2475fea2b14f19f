using Telremex.Diagnostics;
using Telremex.Data;
using Telremex.Data.Extensions;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Represents the SQL <see langword="SUM"/> aggregate function.
    /// </summary>
    public sealed class OracleSum : OracleAggregateFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OracleSum"></see> class with a specified schema model of 
        /// aggregate parameter column and selected tables.
        /// </summary>
        /// <param name="param"><see cref="Column"/> column as a parameter of aggregate function.</param>
        /// <param name="tables"><see cref="OracleSelectTableCollection"/> collection containing all tables of a 
        /// select statement which used the aggregate function.</param>
        /// <param name="container"><see cref="ISqlContainer"/> object that contains SQL statement string.</param>
        public OracleSum(Column param, OracleSelectTableCollection tables, ISqlContainer container)
            : base("SUM", param, tables, container)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleSum"></see> class with a specified object as its 
        /// aggregate parameter and <see cref="ISqlContainer"/> object.
        /// </summary>
        /// <param name="param">An object as a aggregate parameter.</param>
        /// <param name="container"><see cref="ISqlContainer"/> object that contains SQL statement string.</param>
        public OracleSum(object param, ISqlContainer container)
            : base("SUM", param, container)
        { }
    }
}
