namespace Telremex.Data.SqlClient.Functions.Ranking
{
    using Telremex.Data.SqlClient;
    using Telremex.Data.SqlClient.Orders;
    using Telremex.Data.SqlClient.Tables;

    /// <summary>
    /// 提供对 Transact-SQL 中的 NTILE 成员的封装。
    /// </summary>
    public sealed class SqlNTileFunction : SqlRankingFunction
    {
        /// <summary>
        /// Stays 1 unless SetNumberOfGroups runs; the constructor hands its argument to the base
        /// class only, so this field is not set there.
        /// </summary>
        uint numberOfGroups = 1;

        /// <summary>
        /// 初始化 Telremex.Data.SqlClient.Functions.Ranking.SqlNTileFunction 类的新实例。
        /// </summary>
        /// <param name="numberOfGroups">NTILE 分区数。</param>
        /// <param name="tables">SQL 查询包含的表的集合。</param>
        /// <param name="container">初始化该 Telremex.Data.SqlClient.SqlParentComponent 实例的 SQL 组件容器。</param>
        public SqlNTileFunction(uint numberOfGroups, SqlSelectTableCollection tables, ISqlContainer container)
            : base("NTILE", numberOfGroups, tables, container)
        { }

        protected override void SetSqlSite(ISqlSite site)
        {
            // The version check runs only when a non-null site differs from the current one, so
            // re-attaching to the same site never re-checks and detaching never throws.
            bool siteChanged = site != null && this.GetSqlSite() != site;

            base.SetSqlSite(site);

            if (siteChanged)
            {
                // The check runs after the base call, so it reads the site being attached.
                this.CheckSqlServerVersion();
            }
        }

        /// <summary>
        /// 设置 NTILE 分区数。
        /// </summary>
        private void SetNumberOfGroups(uint numberOfGroups)
        {
            if (this.numberOfGroups != numberOfGroups)
            {
                this.numberOfGroups = numberOfGroups;
                // Marks the component dirty so its SQL text is rebuilt; setting the same count
                // leaves the cached text alone.
                base.Changed = true;
            }
        }

        private void CheckSqlServerVersion()
        {
            ISqlSite site = this.GetSqlSite();

            if (site != null && site.Mapper != null && site.Mapper.ProviderVersion != null)
            {
                bool needCheck = false;
                SqlServerVersion version = SqlServerVersion.Sql2005;

                // A provider version that cannot be cast to SqlServerVersion skips the check
                // instead of throwing, so unknown providers are allowed.
                try
                {
                    version = (SqlServerVersion)site.Mapper.ProviderVersion;
                    needCheck = true;
                }
                catch { needCheck = false; }

                // NTILE needs SQL Server 2005 or later; any lower known version throws.
                if (needCheck && version < SqlServerVersion.Sql2005)
                {
                    ExceptionHelper.ThrowVersionNotSupported(this, SqlServerVersion.Sql2005);
                }
            }
        }
    }
}
