/*
 * Represents the DENSE_RANK ranking function and, whenever it is attached to a different non-null
 * site, passes it to ExceptionHelper.ThrowVersionNotSupported if the site's provider version is
 * below SQL Server 2005.
 */
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.Ranking
{
    public sealed class SqlDenseRankFunction : SqlRankingFunction
    {
        public SqlDenseRankFunction(SqlSelectTableCollection tables, ISqlContainer container)
            : base("DENSE_RANK", tables, container)
        {
        }

        protected override void SetSqlSite(ISqlSite site)
        {
            ISqlSite previousSite = this.GetSqlSite();

            base.SetSqlSite(site);

            // The check runs only when the site changes to a non-null one, so setting the same
            // site again or detaching with null skips it.
            if (site != null && previousSite != site)
            {
                EnsureSqlServer2005VersionAsMinimum();
            }
        }

        private void EnsureSqlServer2005VersionAsMinimum()
        {
            ISqlSite site = this.GetSqlSite();

            if (site != null && site.Mapper != null
                && site.Mapper.ProviderVersion != null)
            {
                bool isCorrectVersion = false;
                SqlServerVersion dbVersion = SqlServerVersion.Sql2005;

                // If the provider version cannot be cast, isCorrectVersion stays false and the
                // version is not reported.
                try
                {
                    dbVersion = (SqlServerVersion)site.Mapper.ProviderVersion;
                    isCorrectVersion = true;
                }
                catch
                {
                }

                if (isCorrectVersion && dbVersion < SqlServerVersion.Sql2005)
                {
                    ExceptionHelper.ThrowVersionNotSupported(this, SqlServerVersion.Sql2005);
                }
            }
        }
    }
}
