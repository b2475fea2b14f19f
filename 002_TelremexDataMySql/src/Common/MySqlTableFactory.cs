using Telremex.Data.Common;

namespace Telremex.Data.MySql.Common
{
	public class MySqlTableFactory : TableFactory
	{
		public MySqlTableFactory()
		{
		}

		internal override int Insert(Telremex.Data.Common.InsertInto command, object before_result)
		{
			if (command is MySqlInsertInto)
			{
				// The runtime type picks the MySQL-specific insert handling; any other insert
				// command falls through to the common factory behaviour.
				return ((MySqlInsertInto)command).Execute(before_result);
			}

			return base.Insert(command, before_result);
		}

		internal override int Update(Telremex.Data.Common.Update command, object before_result)
		{
			if (command is MySqlUpdate)
			{
				// MySQL update commands use their own update handling; others fall back to the
				// base factory.
				return ((MySqlUpdate)command).Execute(before_result);
			}

			return base.Update(command, before_result);
		}
	}
}
