using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Common
{
    /// <summary>
    /// Provides Oracle implementation to create a table.
    /// </summary>
	public class OracleTableFactory : TableFactory
    {
#if TABLEFACTORY_RUNPROCESS // Left out: the core TableFactory.Insert/Update (not virtual) copy the row and run the statement for every provider, and the statements have no RunProcess (see README).
        #region Internal Methods
        /// <summary>
        /// Oracle insert statements run through their own RunProcess; any other InsertInto falls
        /// back to the base factory.
        /// </summary>
        internal override int CreateTable(InsertInto insert, object parameters)
        {
            if (insert is OracleInsertInto) {
                return (insert as OracleInsertInto).RunProcess(parameters);
            }
            return base.CreateTable(insert, parameters);
        }

        /// <summary>
        /// Same dispatch for updates: OracleUpdate runs itself, other updates go to the base
        /// implementation.
        /// </summary>
        internal override int UpdateTable(Update update, object parameters)
        {
            if (update is OracleUpdate) {
                return (update as OracleUpdate).RunProcess(parameters);
            }
            return base.UpdateTable(update, parameters);
        }
        #endregion
#endif
    }
}
