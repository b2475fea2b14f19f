namespace Telremex.Data.VSPEditor90
{
    internal static partial class Utilities
    {
        /// <summary>
        /// The provider of a model database (its Provider text: the ADO.NET invariant name, or the
        /// provider's own name) as the data library names it; <see cref="ProviderName.Unknown"/>
        /// for any other text.
        /// </summary>
        internal static ProviderName GetProviderName(string provider)
        {
            switch (provider)
            {
                case "System.Data.SqlClient":
                    return ProviderName.SqlClient;
                case "System.Data.OleDb":
                    return ProviderName.OleDb;
                case "System.Data.Odbc":
                    return ProviderName.Odbc;
                case "System.Data.OracleClient":
                case "Oracle.DataAccess.Client":
                    return ProviderName.OracleClient;
                case "System.Data.SqlServerCe":
                case "System.Data.SqlServerCe.3.5":
                    return ProviderName.SqlServerCe;
                case "MySql.Data.MySqlClient":
                    return ProviderName.MySql;
            }

            ProviderName name;
            return System.Enum.TryParse(provider, true, out name) ? name : ProviderName.Unknown;
        }
    }
}
