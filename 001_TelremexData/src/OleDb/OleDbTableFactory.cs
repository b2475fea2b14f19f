/*
 * Sends an insert or update that is an OLE DB command to that command's own Execute with the given
 * transaction. It leaves any other statement to the base TableFactory.
 */
namespace Telremex.Data.OleDb
{
	using Telremex.Data.Common;

	public class OleDbTableFactory : TableFactory
	{
		internal override int ExecuteInsertInto(InsertInto insertInto, object transaction)
		{
			if (insertInto is OleDbInsertInto)
			{
				return ((OleDbInsertInto)insertInto).Execute(transaction);
			}
			return base.ExecuteInsertInto(insertInto, transaction);
		}

		internal override int ExecuteUpdate(Update update, object transaction)
		{
			if (update is OleDbUpdate)
			{
				return ((OleDbUpdate)update).Execute(transaction);
			}
			return base.ExecuteUpdate(update, transaction);
		}
	}
}
