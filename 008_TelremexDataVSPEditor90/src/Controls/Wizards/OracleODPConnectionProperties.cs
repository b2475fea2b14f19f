/*
 * Supplies connection-property objects for a data connection dialog: an Oracle one that builds an
 * OLE DB connection string, and an SQL Server Compact family that checks for a .sdf file path and
 * tests by opening a connection whose type is created at run time. The Oracle class fills in a
 * default OLE DB provider just before any connection string is produced, so callers that never set
 * Provider still get one. The Compact base stores a provider error code when a test fails and then
 * rethrows. Its subclass chooses the connection type and derives a path from the registry.
 */
#region Using directives

using System;
using System.Data.Common;
using System.IO;

using Telremex.Data.VSPEditor90.DbProviders;
using Microsoft.Data.ConnectionUI;
using Microsoft.Win32;

#endregion

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal class OracleConnectionProperties : OleDBSpecializedConnectionProperties
    {
        #region 常量和字段

        private const string KeyProvider = "Provider";
        private const string ValueProvider = "OraOLEDB.Oracle";

        #endregion

        #region 构造函数和析构函数

        public OracleConnectionProperties() : base(ValueProvider)
        {
        }

        #endregion

        #region 属性

        public override bool IsComplete
        {
            get
            {
                if (!base.IsComplete)
                {
                    return false;
                }

                // Data Source and User ID must each be a non-empty string; a value that is not a
                // string fails the pattern match and counts as missing.
                if (!(this.ConnectionStringBuilder["Data Source"] is string dataSource) || dataSource.Length == 0)
                {
                    return false;
                }

                if (!(this.ConnectionStringBuilder["User ID"] is string userId) || userId.Length == 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 获取或设置OLEDB的数据提供程序代码。未设置时使用OraOLEDB.Oracle。
        /// </summary>
        public string Provider
        {
            get
            {
                // Yields null when the key is unset or holds a non-string value, which
                // EnsureProvider treats as unset.
                return this[KeyProvider] as string;
            }
            set
            {
                this[KeyProvider] = value;
            }
        }

        #endregion

        #region 内部方法

        public override string ToDisplayString()
        {
            // Setting the default first means the produced string includes
            // Provider=OraOLEDB.Oracle; note that this call changes the stored Provider as a side
            // effect.
            this.EnsureProvider();

            return base.ToDisplayString();
        }

        public override string ToFullString()
        {
            this.EnsureProvider();

            return base.ToFullString();
        }

        protected override string ToTestString()
        {
            this.EnsureProvider();

            return base.ToTestString();
        }

        #endregion

        #region 私有方法

        private void EnsureProvider()
        {
            // Only null or empty values are replaced, so a provider the user typed is kept.
            if (string.IsNullOrEmpty(this.Provider))
            {
                this.Provider = ValueProvider;
            }
        }

        #endregion
    }

    internal abstract class SqlCeConnectionPropertiesBase : ConnectionPropertiesBase
    {
        #region 字段

        /// <summary>
        /// Starts at 0 and is assigned only in Test's catch block, so LastErrorCode reports the
        /// most recent failed test and is not cleared by a later success.
        /// </summary>
        protected int ErrorCode = 0;

        #endregion

        #region 构造函数和析构函数

        public SqlCeConnectionPropertiesBase() : base(string.Empty)
        {
        }

        #endregion

        #region 属性

        public int LastErrorCode => this.ErrorCode;

        public abstract string GetProviderPath();

        protected abstract Type GetConnectionType();

        public override bool IsComplete
        {
            get
            {
                string database = this["Data Source"] as string;
                if (string.IsNullOrEmpty(database))
                {
                    return false;
                }

                // For example "C:\data\app.SDF" passes, while "app.db" or a name without an
                // extension fails.
                if (Path.GetExtension(database).Equals(".sdf", StringComparison.OrdinalIgnoreCase) == false)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region 公共方法

        public override void Reset()
        {
            base.Reset();
        }

        public override void Test()
        {
            DbConnection connection = null;
            try
            {
                connection = this.CreateConnection();
                // CreateConnection returns null when the type is missing or is not a DbConnection,
                // and both cases raise the ProviderInstanceNotCreated error.
                if (connection == null)
                {
                    ((Telremex.Common.Diagnostics.ErrorMessage)Messages.Errors.ProviderInstanceNotCreated).Throw(this.GetConnectionType(), this);
                }

                // The full string is used here, not ToTestString.
                connection.ConnectionString = this.ToFullString();
                connection.Open();
            }
            catch (Exception ex)
            {
                this.ErrorCode = DbProviderHelper.GetErrorCode(ex);
                // A bare throw keeps the original stack trace after the code is recorded; the
                // finally block still disposes the connection.
                throw;
            }
            finally
            {
                connection?.Dispose();
            }
        }

        #endregion

        #region 受保护的方法

        protected override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new SqlCeConnectionStringBuilder();
        }

        protected virtual DbConnection CreateConnection()
        {
            Type providerInstanceType = this.GetConnectionType();
            if (providerInstanceType != null)
            {
                // The type needs a public parameterless constructor; the "as" cast turns a
                // non-DbConnection instance into null.
                return Activator.CreateInstance(providerInstanceType) as DbConnection;
            }

            return null;
        }

        #endregion
    }

    internal class SqlCeConnectionProperties : SqlCeConnectionPropertiesBase
    {
        public SqlCeConnectionProperties()
        {
        }

        public override string GetProviderPath()
        {
            string providerPath = null;
            // A missing key, or an InstallDir that is absent or not a string, makes this return
            // null; for example, InstallDir "C:\X" gives "C:\X\Samples".
            using (RegistryKey subRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v3.5"))
            {
                if (subRegKey != null)
                {
                    providerPath = subRegKey.GetValue("InstallDir") as string;
                    if (providerPath != null)
                    {
                        providerPath = Path.Combine(providerPath, "Samples");
                    }
                }
            }

            return providerPath;
        }

        protected override Type GetConnectionType()
        {
            return DbProviderHelper.SqlCeConnectionType;
        }
    }
}
