using System;
using System.IO;

using System.Configuration;
using System.Reflection;

using Telremex.Data.Common;

namespace Telremex.Data
{
    /// <summary>
    /// Defines a set of data factories used for a specific database platform.
    /// </summary>
    public static class DataFactories
    {
        /// <summary>
        /// Cached instances of the optional provider factories, filled on first request by
        /// reflection so this assembly needs no compile-time reference to those providers. A failed
        /// lookup leaves the field null, so the next call tries again.
        /// </summary>
        private static DataFactory m_oracleDataFactory;
        private static DataFactory m_sqlCeDataFactory;
        private static DataFactory m_mysqlDataFactory;

        /// <summary>
        /// Gets a <see cref="DataFactory"/> for a specific <see cref="ProviderName"/>.
        /// </summary>
        /// <param name="provider">The database provider of the data factory.</param>
        /// <returns>The data factory for the database platform.</returns>
        public static DataFactory GetDataFactory(ProviderName provider)
        {
            DataFactory factory = null;

            if (provider == ProviderName.Unknown)
            {
                // Unknown is rejected here. Any other value not matched below falls through and
                // returns null rather than throwing.
                ExceptionHelper.ThrowArgumentOutOfRange("provider", provider);
            }
            else if (provider == ProviderName.OleDb)
            {
                // Looked up by name, like the optional providers below, so the core builds and
                // runs without the OleDb and SqlClient folders.
                factory = GetInstanceInAssembly("Telremex.Data", "Telremex.Data.OleDb.Common.OleDbDataFactory");
            }
            else if (provider == ProviderName.SqlClient)
            {
                factory = GetInstanceInAssembly("Telremex.Data", "Telremex.Data.SqlClient.Common.SqlDataFactory");
            }
            else if (provider == ProviderName.OracleClient)
            {
                // Unsynchronized lazy fill. Concurrent first calls may each resolve the type, but
                // all read the same static Instance field, so the cached value is the same.
                if (m_oracleDataFactory == null)
                {
                    Type factoryType = GetTypeInAssembly("Telremex.Data.OracleClient", "Telremex.Data.OracleClient.Common.OracleDataFactory");
                    if (factoryType != null)
                    {
                        // The provider assembly must expose a public static field named Instance.
                        // A property with that name is not found by GetField, and a value that is
                        // not a DataFactory becomes null through the "as" cast.
                        FieldInfo instanceField = factoryType.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
                        if (instanceField != null)
                        {
                            m_oracleDataFactory = instanceField.GetValue(null) as DataFactory;
                        }
                    }
                }
                // Null when the Oracle assembly or its factory type or Instance field cannot be
                // resolved, so callers must handle a null factory for optional providers.
                factory = m_oracleDataFactory;
            }
            else if (provider == ProviderName.SqlServerCe)
            {
                if (m_sqlCeDataFactory == null)
                {
                    Type factoryType = GetTypeInAssembly("Telremex.Data.SqlServerCe", "Telremex.Data.SqlServerCe.Common.SqlCeDataFactory");
                    if (factoryType != null)
                    {
                        FieldInfo instanceField = factoryType.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
                        if (instanceField != null)
                        {
                            m_sqlCeDataFactory = instanceField.GetValue(null) as DataFactory;
                        }
                    }
                }
                factory = m_sqlCeDataFactory;
            }
            else if (provider == ProviderName.MySql)
            {
                if (m_mysqlDataFactory == null)
                {
                    Type factoryType = GetTypeInAssembly("Telremex.Data.MySql", "Telremex.Data.MySql.Common.MySqlDataFactory");
                    if (factoryType != null)
                    {
                        FieldInfo instanceField = factoryType.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
                        if (instanceField != null)
                        {
                            m_mysqlDataFactory = instanceField.GetValue(null) as DataFactory;
                        }
                    }
                }
                factory = m_mysqlDataFactory;
            }

            return factory;
        }

        /// <summary>
        /// Initialize the data schema of a specific table data object.
        /// </summary>
        /// <param name="table">The table data object to be initialized.</param>
        public static void InitTableSchema(object table)
        {
            DataFactory.Instance.TableFactory.InitDataSchema(table);
        }

        /// <summary>
        /// Initialize the data schema of a specific table data function.
        /// </summary>
        /// <param name="function">The table data function to be initialized.</param>
        public static void InitFunctionSchema(object function)
        {
            DataFactory.Instance.FunctionFactory.InitDataSchema(function);
        }

        /// <summary>
        /// Initialize the data schema of a specific table data procedure.
        /// </summary>
        /// <param name="procedure">The table data procedure to be initialized.</param>
        public static void InitProcedureSchema(object procedure)
        {
            DataFactory.Instance.ProcedureFactory.InitDataSchema(procedure);
        }

        #region Internal Members

        private static DataFactory GetInstanceInAssembly(string assemblyName, string typeName)
        {
            Type factoryType = GetTypeInAssembly(assemblyName, typeName);
            if (factoryType != null)
            {
                FieldInfo instanceField = factoryType.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
                if (instanceField != null)
                {
                    return instanceField.GetValue(null) as DataFactory;
                }
            }
            return null;
        }

        /// <summary>
        /// Prefers an assembly already loaded in the current AppDomain, matched by exact,
        /// case-sensitive simple name. Otherwise it loads by name, and an assembly that cannot be
        /// found yields a null type.
        /// </summary>
        internal static Type GetTypeInAssembly(string assemblyName, string typeName)
        {
            Type factoryType = null;
            Assembly factoryAssembly = null;

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies != null)
            {
                foreach (var assembly in assemblies)
                {
                    if (assembly.GetName().Name.Equals(assemblyName))
                    {
                        factoryAssembly = assembly;
                        break;
                    }
                }
            }

            if (factoryAssembly == null)
            {
                try
                {
                    factoryAssembly = Assembly.Load(assemblyName);
                }
                catch (FileNotFoundException)
                {
                    factoryAssembly = null;
                }
            }

            if (factoryAssembly != null)
            {
                // Assembly.GetType returns null when the type name is not found, which callers
                // treat as "provider not available".
                factoryType = factoryAssembly.GetType(typeName);
            }

            return factoryType;
        }

        internal static string GetConnectionString(string connectionName)
        {
            // A null or empty name yields an empty string, not an exception. The same value is
            // returned when the name is missing from configuration, so callers cannot tell the two
            // cases apart.
            if (string.IsNullOrEmpty(connectionName))
            {
                return string.Empty;
            }

            // Get and execute from the web.config file.
            //      From using reflection since System.Web may not be added to some projects.
            //
            string configFileName = Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            ConnectionStringSettingsCollection connSettings = null;
            ConnectionStringSettings settings = null;

            //   Get the current execution settings.
            if (configFileName.ToLower().Equals("web.config"))
            {
                Type configManagerType = GetTypeInAssembly("System.Web",
                    "System.Web.Configuration.WebConfigurationManager");
                if (configManagerType != null)
                {
                    PropertyInfo connSettingProperty = configManagerType.GetProperty("ConnectionStrings", BindingFlags.Static | BindingFlags.Public);
                    if (connSettingProperty != null)
                    {
                        // WebConfigurationManager is reached by reflection so this assembly needs
                        // no System.Web reference. If the type or property cannot be found, the
                        // collection stays null and the method returns an empty string.
                        connSettings = connSettingProperty.GetValue(null, null) as ConnectionStringSettingsCollection;
                    }
                }
            }
            else
            {
                connSettings = ConfigurationManager.ConnectionStrings;
            }

            //   Get the connection setting of source connection.
            if (connSettings != null)
            {
                // The collection indexer returns null for an unknown name, which falls through to
                // the empty-string result.
                settings = connSettings[connectionName];
                if (settings != null)
                {
                    return settings.ConnectionString;
                }
            }

            return string.Empty;
        }

        internal static ConnectionStringSettings GetConnectionSettings(string connectionName)
        {
            // Mirrors GetConnectionString but returns the whole settings entry, including the
            // provider name, with null in place of an empty string for every miss.
            if (string.IsNullOrEmpty(connectionName))
            {
                return null;
            }

            // Get and execute from the web.config file.
            //      From using reflection since System.Web may not be added to some projects.
            //
            string configFileName = Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            ConnectionStringSettingsCollection connectionSettings = null;

            //   Get the current execution settings.
            if (configFileName.ToLower().Equals("web.config"))
            {
                Type configManagerType = GetTypeInAssembly("System.Web",
                    "System.Web.Configuration.WebConfigurationManager");
                if (configManagerType != null)
                {
                    PropertyInfo connSettingProperty = configManagerType.GetProperty("ConnectionStrings", BindingFlags.Static | BindingFlags.Public);
                    if (connSettingProperty != null)
                    {
                        connectionSettings = connSettingProperty.GetValue(null, null) as ConnectionStringSettingsCollection;
                    }
                }
            }
            else
            {
                connectionSettings = ConfigurationManager.ConnectionStrings;
            }

            //   Get the connection setting of source connection.
            if (connectionSettings != null)
            {
                // Null when the name is not configured.
                return connectionSettings[connectionName];
            }

            return null;
        }
        #endregion
    }
}
