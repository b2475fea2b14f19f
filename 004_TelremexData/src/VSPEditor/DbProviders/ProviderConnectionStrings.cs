using System.Data.Common;

namespace Telremex.Data.VSPEditor.DbProviders
{
    // The connection string of one provider rewritten for another when the wizard's provider
    // changes (written from the wizard's calls): only the OLE DB Provider keyword differs.

    internal static class OleDbProvider
    {
        /// <summary>
        /// The OLE DB driver named in the connection string; empty when it names none.
        /// </summary>
        internal static string GetProviderName(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object provider;
            return builder.TryGetValue("Provider", out provider) ? provider.ToString() : string.Empty;
        }

        internal static class SqlServer
        {
            /// <summary>
            /// A SQL Server connection string for OLE DB: SQLOLEDB unless it names a driver.
            /// </summary>
            internal static string FromConnectionString(string connectionString)
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                if (!builder.ContainsKey("Provider"))
                {
                    return "Provider=SQLOLEDB;" + builder.ConnectionString;
                }
                return builder.ConnectionString;
            }
        }
    }

    internal static class OracleProvider
    {
        internal static string FromConnectionString(string connectionString)
        {
            return SqlProvider.FromConnectionString(connectionString);
        }
    }

    internal static class SqlProvider
    {
        /// <summary>
        /// The connection string without the OLE DB driver, as the managed providers take it.
        /// </summary>
        internal static string FromConnectionString(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            builder.Remove("Provider");
            return builder.ConnectionString;
        }
    }
}
