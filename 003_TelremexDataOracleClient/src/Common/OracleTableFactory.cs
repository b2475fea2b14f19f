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
        #region Internal Methods
        /// <summary>
        /// Oracle insert statements run through their own Execute; any other InsertInto falls
        /// back to the base factory.
        /// </summary>
        internal override int Insert(InsertInto insert, object parameters)
        {
            if (insert is OracleInsertInto) {
                return (insert as OracleInsertInto).Execute(parameters);
            }
            return base.Insert(insert, parameters);
        }

        /// <summary>
        /// Same dispatch for updates: OracleUpdate runs itself, other updates go to the base
        /// implementation.
        /// </summary>
        internal override int Update(Update update, object parameters)
        {
            if (update is OracleUpdate) {
                return (update as OracleUpdate).Execute(parameters);
            }
            return base.Update(update, parameters);
        }
        #endregion
    }
}
