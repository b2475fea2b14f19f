// Stand-in for System.Data.SqlServerCe.SqlCeProviderFactory (SQL Server Compact is served by no
// registry): the ADO.NET factory of the SQLite-backed SqlCeConnection, SqlCeCommand and SqlCeParameter.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeProviderFactory : DbProviderFactory
	{
		public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

		private SqlCeProviderFactory()
		{
		}

		public override DbConnection CreateConnection()
		{
			return new SqlCeConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new SqlCeCommand();
		}

		public override DbParameter CreateParameter()
		{
			return new SqlCeParameter();
		}
	}
}
