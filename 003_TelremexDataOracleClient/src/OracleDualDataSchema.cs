/*
 * Describes Oracle's one-row Dual table with a single DUMMY string column, shared through one
 * instance whose constructor hands itself to DataFactories for schema setup.
 */
using System;
using System.Data;
using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    [TableAttribute("Dual")]
    public sealed class OracleDualDataSchema
    {
        [ColumnAttribute("DUMMY", DbType.String)]
        private Column _dummy = null;

        #region Singleton Class

        private OracleDualDataSchema()
        {
            DataFactories.InitTableSchema(this);
        }

        /// <summary>
        /// Built during type initialization, so it is ready on first use of the class.
        /// </summary>
        public static OracleDualDataSchema Instance = new OracleDualDataSchema();

        #endregion
    }
}
