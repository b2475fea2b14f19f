using System.Data.Common;

namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal partial class DbProviderHost
	{
		/// <summary>
		/// The ADO.NET factory the Oracle schema readers open their connections, commands and
		/// adapters with.
		/// </summary>
		internal static DbProviderFactory ProviderFactory
		{
			get { return System.Data.OracleClient.OracleClientFactory.Instance; }
		}

		/// <summary>
		/// The Data Source of a connection string, or an empty string when it has none.
		/// </summary>
		internal static string GetDataSourceFromConnectionString(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			object value;
			return builder.TryGetValue("Data Source", out value) && value != null ? value.ToString() : string.Empty;
		}
	}
}
