/*
 * Emits the MySQL IGNORE keyword as a statement option for its container. The option has no
 * parameters and its text never varies, so a build re-registers the keyword only when Changed is
 * set. Attaching a site rejects provider versions below MySQL 4.1.
 */
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.MySql.Options
{
    /// <summary>
    /// “IGNORE”选项，用于 “INSERT”、“UPDATE” 和 “DELETE” 操作。
    /// </summary>
    public sealed class MySqlIgnore : SqlComponentBase
    {
        /// <summary>
        /// 初始化 Telremex.Data.MySql.Options.MySqlIgnore 类</summary>
        /// <param name="container">当前组件容器。</param>
        public MySqlIgnore(ISqlContainer container)
        {
            SetSqlContainer(container);
        }
        /// <summary>
        /// 设置当前组件场景。
        /// </summary>
        /// <param name="site">当前组件场景。</param>
        protected override void SetSqlSite(ISqlSite site)
        {
            // Setting the same site again does nothing; the version check runs before the base
            // call.
            if (GetSqlSite() != site)
            {
                if (site != null)
                {
                    CheckVersion4_1(site);
                }
                base.SetSqlSite(site);
            }
        }

        /// <summary>
        /// 调用容器中每个组件的 SQL 语句生产器，得到容器的 SQL 语句和参数，
        /// 然后向具体 SQL 语句生产器传递新的 SQL 语句。
        /// </summary>
        /// <returns>如果语句组件中没有未识别的 SQL 语句和参数，那么返回 <c>true</c>；
        /// 反之，返回 <c>false</c>。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool isSuccess = false;
            // When unchanged, nothing is re-registered; both branches report success.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this, "IGNORE");
                    // Null is passed as the parameters, since the keyword binds no values.
                    container.RegisterParameter(this, null);
                }
                isSuccess = true;
                Changed = false;
            }
            else
            {
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// A missing mapper or version skips the check, and a failed cast leaves isSuccess false,
        /// so the MySql5_6 default is never compared; only a readable version below 4.1 is
        /// rejected.
        /// </summary>
        private void CheckVersion4_1(ISqlSite site)
        {
            if (site != null && site.Mapper != null &&
                site.Mapper.ProviderVersion != null)
            {
                bool isSuccess = false;
                MySqlVersion version = MySqlVersion.MySql5_6;
                try
                {
                    version = (MySqlVersion)site.Mapper.ProviderVersion;
                    isSuccess = true;
                }
                catch { }
                if (isSuccess && version < MySqlVersion.MySql4_1)
                {
                    ExceptionHelper.ThrowVersionNotSupported(this,
                        MySqlVersion.MySql4_1);
                }
            }
        }
    }
}
