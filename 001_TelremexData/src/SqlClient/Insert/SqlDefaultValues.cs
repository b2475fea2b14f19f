/*
 * Emits the fixed DEFAULT VALUES clause for an insert, with no parameters, and refuses a site
 * whose mapper reports a known provider version below Sql2005Express. SetSqlSite runs that version
 * check before passing the site to the base class. ComponentSqlBuilder registers the text with the
 * container only while Changed is set, then clears the flag.
 */
using System;
using Resources = Telremex.Data.SqlClient.Common.Resources;

namespace Telremex.Data.SqlClient.Insert
{   
    /// <summary>
    /// Provide a SQL statement that inserts a row with default values.
    /// </summary>
    public sealed class SqlDefaultValues : Telremex.Data.Common.SqlComponentBase
    {   
        #region Const fields

        private const string DEFAULT_VALUES = "DEFAULT VALUES";

        #endregion

        public SqlDefaultValues(ISqlContainer container)
        {   
            SetSqlContainer(container);
        }

        protected override void SetSqlSite(ISqlSite site)
        {
            // Setting the same site again skips both the check and the base call; a null site goes
            // to the base unchecked.
            if (GetSqlSite() != site) {
                if (site != null) {
                    CheckProviderVersion(site);
                }
                base.SetSqlSite(site);
            }
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                if (container != null) {
                    container.RegisterSql(this, DEFAULT_VALUES);
                    // The clause carries no parameters, so a null array is registered.
                    container.RegisterParameter(this, null);
                }
                // Success does not depend on having a container, so Changed is cleared even when
                // none is attached.
                result = true;

                Changed = false;
            } else {
                result = true;
            }

            return result;
        }

        private void CheckProviderVersion()
        {
            CheckProviderVersion(GetSqlSite());
        }

        private void CheckProviderVersion(ISqlSite site)
        {
            if (site != null && site.Mapper != null && site.Mapper.ProviderVersion != null) {
                bool isKnown = false;
                SqlServerVersion version = SqlServerVersion.Sql2005;
                // If ProviderVersion is not a SqlServerVersion, the cast throws, isKnown stays
                // false, and the site is accepted.
                try {
                    version = (SqlServerVersion)site.Mapper.ProviderVersion;
                    isKnown = true;
                } catch {
                    // ignore unexpected exception
                }
                if (isKnown && version < SqlServerVersion.Sql2005Express) {
                    throw new NotSupportedException(string.Format(
                        Resources.SqlServerVersionNotSupported, SqlServerVersion.Sql2005Express));
                }
            }
        }
    }
}
