using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Common
{
    public class SqlTableFactory : TableFactory
    {
        /// <summary>
        /// SQL Server inserts go through SqlInsertInto.Execute(object); any other insert type falls back
        /// to the base behaviour.
        /// </summary>
        internal override int Insert(InsertInto insert, object transaction)
        {
            if (insert is SqlInsertInto)
            {
                return ((SqlInsertInto)insert).Execute(transaction);
            }
            else
            {
                return base.Insert(insert, transaction);
            }
        }

        /// <summary>
        /// SQL Server updates use SqlUpdate.Execute(object); other update types use the base
        /// implementation.
        /// </summary>
        internal override int Update(Telremex.Data.Common.Update update, object transaction)
        {
            if (update is SqlUpdate)
            {
                return ((SqlUpdate)update).Execute(transaction);
            }
            else
            {
                return base.Update(update, transaction);
            }
        }
    }
}
