using Telremex.Data.Common;

namespace Telremex.Data.MySql.Common
{
	public class MySqlTableFactory : TableFactory
	{
		public MySqlTableFactory()
		{
		}

		internal override int Delete(Telremex.Data.Common.InsertInto command, object before_result)
		{
			if (command is MySqlInsertInto)
			{
				// The runtime type picks the MySQL-specific delete handling; any other insert
				// command falls through to the common factory behaviour.
				return ((MySqlInsertInto)command).Delete(before_result);
			}

			return base.Delete(command, before_result);
		}

		internal override int Delete(Telremex.Data.Common.Update command, object before_result)
		{
			if (command is MySqlUpdate)
			{
				// MySQL update commands use their own delete handling; others fall back to the
				// base factory.
				return ((MySqlUpdate)command).Delete(before_result);
			}

			return base.Delete(command, before_result);
		}
	}
}
