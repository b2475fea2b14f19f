using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Common
{
    public class SqlTableFactory : TableFactory
    {
        /// <summary>
        /// SQL Server inserts go through ExecuteWithScopeIdentity; any other insert type falls back
        /// to the base behaviour.
        /// </summary>
        internal override int Create(InsertInto insert, object transaction)
        {
            if (insert is SqlInsertInto)
            {
                return ((SqlInsertInto)insert).ExecuteWithScopeIdentity(transaction);
            }
            else
            {
                return base.Create(insert, transaction);
            }
        }

        /// <summary>
        /// SQL Server updates use ExecuteWithSelectTables; other update types use the base
        /// implementation.
        /// </summary>
        internal override int Update(Telremex.Data.Common.Update update, object transaction)
        {
            if (update is SqlUpdate)
            {
                return ((SqlUpdate)update).ExecuteWithSelectTables(transaction);
            }
            else
            {
                return base.Update(update, transaction);
            }
        }
    }
}
