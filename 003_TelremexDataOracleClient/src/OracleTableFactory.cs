/*
 * Runs inserts and updates: an Oracle statement object runs its own Execute with the parameter,
 * and any other object goes to the base TableFactory.
 */
using Telremex.Data;
using Telremex.Data.Common;


namespace Telremex.Data.OracleClient {
	public class OracleTableFactory : TableFactory {
		
		internal override int ExecuteInsertInto(InsertInto insertInto, object parameter) {
			if (insertInto is OracleInsertInto) {
				return ((OracleInsertInto)insertInto).Execute(parameter);
			}
			return base.ExecuteInsertInto(insertInto, parameter);
		}

		internal override int ExecuteUpdate(Update update, object parameter) {
			if (update is OracleUpdate) {
				return ((OracleUpdate)update).Execute(parameter);
			}
			return base.ExecuteUpdate(update, parameter);
		}
	}
	
}
