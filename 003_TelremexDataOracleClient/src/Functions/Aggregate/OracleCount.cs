/*
 * Builds Oracle COUNT aggregate calls by passing the name COUNT to OracleAggregateFunction. One
 * constructor takes a column with its select tables, and the other takes an untyped argument.
 */
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.Aggregate
{
    public sealed class OracleCount : OracleAggregateFunction
    {
        #region Constructor and Destructor
        public OracleCount(Column param, OracleSelectTableCollection tables,
                            ISqlContainer container)
            : base("COUNT", param, tables, container)
        {
        }

        public OracleCount(object param, ISqlContainer container)
            : base("COUNT", param, container)
        {
        }
        #endregion
    }
}
