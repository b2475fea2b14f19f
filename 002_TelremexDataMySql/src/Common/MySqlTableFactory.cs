using Telremex.Data.Common;

namespace Telremex.Data.MySql.Common
{
	public class MySqlTableFactory : TableFactory
	{
		public MySqlTableFactory()
		{
		}
	}
}
