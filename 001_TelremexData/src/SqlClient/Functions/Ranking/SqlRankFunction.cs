/*
 * Defines the RANK and ROW_NUMBER ranking functions for SQL Server, passing their SQL names to
 * SqlRankingFunction. Each rejects SQL Server versions below 2005. Whenever its site is set to a
 * different non-null site, it reads the ProviderVersion from the site's mapper and throws through
 * ExceptionHelper if that version is older. If the site, mapper or version is missing, or the
 * version cannot be cast to SqlServerVersion, the function passes without error.
 */
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.Ranking{
    /// <summary>
    /// RANK函数
    /// </summary>
    public sealed class SqlRankFunction:SqlRankingFunction{
        public SqlRankFunction(SqlSelectTableCollection tables,ISqlContainer container):base("RANK",tables,container){
        }
        protected override void SetSqlSite(ISqlSite site){
            // The version is checked only when the site actually changes, after the base stores
            // it.
            bool changed = site != null && GetSqlSite() != site;
            base.SetSqlSite(site);
            if(changed){
                this.CheckSqlServerVersionLegal2000();
            }
        }
        private void CheckSqlServerVersionLegal2000(){
            ISqlSite site = GetSqlSite();

            if(site != null && site.Mapper != null && site.Mapper.ProviderVersion != null){
                bool result = false;
                SqlServerVersion version = SqlServerVersion.Sql2005;
                
                // The cast is guarded, so a ProviderVersion of another type leaves result false
                // and skips the check instead of throwing.
                try{
                    version     = (SqlServerVersion)site.Mapper.ProviderVersion;
                    result      = true;
                }
                catch{
                }

                // Versions compare by their enum values, so any member ordered below Sql2005
                // fails.
                if(result && version<SqlServerVersion.Sql2005){
                    ExceptionHelper.ThrowVersionNotSupported(this, SqlServerVersion.Sql2005);
                }
            }
        }
    }
    /// <summary>
    /// ROW_NUMBER()函数
    /// </summary>
    public sealed class SqlRowNumberFunction:SqlRankingFunction{
        public SqlRowNumberFunction(SqlSelectTableCollection tables,ISqlContainer container):base("ROW_NUMBER",tables,container){
        }
        protected override void SetSqlSite(ISqlSite site){
            // Checked only when the site changes, after the base stores it.
            bool changed = site != null && GetSqlSite() != site;
            base.SetSqlSite(site);
            if(changed){
                this.CheckSqlServerVersionLegal2000();
            }
        }
        private void CheckSqlServerVersionLegal2000(){
            ISqlSite site = GetSqlSite();

            if(site != null && site.Mapper != null && site.Mapper.ProviderVersion != null){
                bool result = false;
                SqlServerVersion version = SqlServerVersion.Sql2005;
                
                // This is the same guarded cast as in RANK; a version of another type skips the
                // check.
                try{
                    version     = (SqlServerVersion)site.Mapper.ProviderVersion;
                    result      = true;
                }
                catch{
                }

                // ROW_NUMBER likewise requires Sql2005 or a later enum value.
                if(result && version<SqlServerVersion.Sql2005){
                    ExceptionHelper.ThrowVersionNotSupported(this, SqlServerVersion.Sql2005);
                }
            }
        }
    }
}
