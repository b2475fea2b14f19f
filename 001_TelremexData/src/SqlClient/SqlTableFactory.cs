/*
 * Runs insert and update requests of the SQL Server kind through their own Insert and Update with
 * the given data, and passes every other kind to the shared base behaviour, returning that call's
 * int result in each case.
 */
namespace Telremex.Data.SqlClient
{
    public class SqlTableFactory : Common.TableFactory
    {
        internal override int Insert(Telremex.Data.Common.InsertInto items, object data)
        {
            SqlInsertInto sqlInsert = items as SqlInsertInto;
            if (null != sqlInsert)
            {
                return sqlInsert.Insert(data);
            }
            else
            {
                return base.Insert(items, data);
            }
        }

        internal override int Update(Telremex.Data.Common.Update items, object data)
        {
            SqlUpdate sqlUpdate = items as SqlUpdate;
            if (null != sqlUpdate)
            {
                return sqlUpdate.Update(data);
            }
            else
            {
                return base.Update(items, data);
            }
        }
    }
}
