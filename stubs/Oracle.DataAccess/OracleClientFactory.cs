// Stand-in for ODP.NET (Oracle.DataAccess.Client.OracleClientFactory), which no package registry serves.
// It hands out the stand-in connection, command and parameter objects.
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
	/// <summary>The ADO.NET provider factory of the Oracle client.</summary>
	public sealed class OracleClientFactory : DbProviderFactory
	{
		public static readonly OracleClientFactory Instance = new OracleClientFactory();

		OracleClientFactory()
		{
		}

		public override DbCommand CreateCommand()
		{
			return new OracleCommand();
		}

		public override DbConnection CreateConnection()
		{
			return new OracleConnection();
		}

		public override DbParameter CreateParameter()
		{
			return new OracleParameter();
		}
	}
}
