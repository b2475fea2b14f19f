/*
 * Holds the three collaborators a SQL site hands out: the component, the statement container and
 * the mapper. All three are given to the constructor and can be replaced later through protected
 * setters. Both the public properties and the explicit ISqlSite members read them through the same
 * protected virtual getters, so one override changes every view. ProviderVersion converts the
 * mapper's version to OracleVersion and falls back to Oracle9 when that fails.
 */
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient.Common
{
    /// <summary>
    /// Oracle数据库的SQL站点类。
    /// </summary>
    public class OracleSite : ISqlSite
    {
        #region 域
        /// <summary>
        /// None of the constructor or the setters checks for null, so a null collaborator is passed
        /// on unchanged by its getter.
        /// </summary>
        private ISqlComponent component;
        private ISqlContainer container;
        private ISqlMapper mapper;
        #endregion

        #region 属性
        /// <summary>
        /// 获取SQL组件。
        /// </summary>
        /// <value>SQL组件。</value>
        public ISqlComponent Component
        {
            get { return this.GetSqlComponent(); }
        }

        /// <summary>
        /// 获取SQL语句的容器。
        /// </summary>
        /// <value>SQL语句的容器。</value>
        public ISqlContainer Container
        {
            get { return this.GetSqlContainer(); }
        }

        /// <summary>
        /// 获取映射器。
        /// </summary>
        /// <value>映射器。</value>
        public ISqlMapper Mapper
        {
            get { return this.GetSqlMapper(); }
        }

        /// <summary>
        /// 获取对应provider的版本。
        /// </summary>
        /// <value>provider的版本。</value>
        public OracleVersion ProviderVersion
        {
            get { return this.GetProviderVersion(); }
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// 构造一个新的实例。
        /// </summary>
        /// <param name="component">SQL组件。</param>
        /// <param name="container">SQL语句的容器。</param>
        /// <param name="mapper">映射器。</param>
        public OracleSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
        {
            this.component = component;
            this.container = container;
            this.mapper = mapper;
        }
        #endregion

        #region 保护方法
        /// <summary>
        /// 获取SQL组件。
        /// </summary>
        /// <returns>SQL组件。</returns>
        protected virtual ISqlComponent GetSqlComponent()
        {
            return this.component;
        }

        /// <summary>
        /// 获取SQL语句的容器。
        /// </summary>
        /// <returns>SQL语句的容器。</returns>
        protected virtual ISqlContainer GetSqlContainer()
        {
            return this.container;
        }

        /// <summary>
        /// 获取映射器。
        /// </summary>
        /// <returns>映射器。</returns>
        protected virtual ISqlMapper GetSqlMapper()
        {
            return this.mapper;
        }

        /// <summary>
        /// 获取对应provider的版本。
        /// </summary>
        /// <returns>provider的版本。</returns>
        protected virtual OracleVersion GetProviderVersion()
        {
            // Oracle9 is what callers get whenever the mapper's version cannot be read or
            // converted.
            OracleVersion providerVersion = OracleVersion.Oracle9;

            // The empty catch swallows any exception, such as from a null mapper or a value that
            // cannot be unboxed to OracleVersion, so callers cannot tell a real Oracle9 from the
            // fallback.
            try
            {
                // Reads the mapper field directly rather than through GetSqlMapper, so an override
                // of that getter is not consulted here.
                providerVersion =
                    (OracleVersion)this.mapper.ProviderVersion;
            }
            catch
            {
            }

            return providerVersion;
        }

        /// <summary>
        /// 设置SQL组件。
        /// </summary>
        /// <param name="component">SQL组件。</param>
        protected virtual void SetSqlComponent(ISqlComponent component)
        {
            // Nothing is cached, so the next call of the matching getter returns the replaced
            // value.
            this.component = component;
        }

        /// <summary>
        /// 设置SQL语句的容器。
        /// </summary>
        /// <param name="container">SQL语句的容器。</param>
        protected virtual void SetSqlContainer(ISqlContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// 设置映射器。
        /// </summary>
        /// <param name="mapper">映射器。</param>
        protected virtual void SetSqlMapper(ISqlMapper mapper)
        {
            this.mapper = mapper;
        }
        #endregion

        #region 显示的接口
        /// <summary>
        /// Delegates to the same virtual getters as the public properties, so both views of the
        /// site agree.
        /// </summary>
        ISqlComponent ISqlSite.Component
        {
            get { return this.GetSqlComponent(); }
        }

        ISqlContainer ISqlSite.Container
        {
            get { return this.GetSqlContainer(); }
        }

        ISqlMapper ISqlSite.Mapper
        {
            get { return this.GetSqlMapper(); }
        }

        object ISqlSite.ProviderVersion
        {
            // The enum is boxed here because the interface exposes ProviderVersion as object.
            get { return this.GetProviderVersion(); }
        }
        #endregion
    }
}
