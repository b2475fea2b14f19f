/*
 * Holds the component, container and mapper that tie one SQL component to its place, and hands
 * them out through virtual getters. The public properties and the explicit ISqlSite members call
 * the same getters, so a derived class that overrides a getter changes both views. Replacing a
 * stored reference is possible only through the protected setters.
 */
namespace Telremex.Data.Common {
    using System;

    /// <summary>
    /// <see cref="ISqlSite">ISqlSite</see>的基本实现。
    /// </summary>
    public class SqlSite : ISqlSite {
        private ISqlComponent component;
        private ISqlContainer container;
        private ISqlMapper mapper;

        #region ISqlSite 成员

        /// <summary>
        /// 获取与当前站点关联的 SQL 组件。
        /// </summary>
        public ISqlComponent Component { get { return GetSqlComponent(); } }

        /// <summary>
        /// 获取与 SQl 组件关联的当前容器。
        /// </summary>
        public ISqlContainer Container { get { return GetSqlContainer(); } }

        /// <summary>
        /// 获取SqlMapper接口的实例。
        /// </summary>
        public ISqlMapper Mapper { get { return GetSqlMapper(); } }

        /// <summary>
        /// 获取组件映射到的Sql应用程序的版本。
        /// </summary>
        public Object ProviderVersion { get { return GetProviderVersion(); } }

        #endregion

        /// <summary>
        /// 初始化 SqlSite 类的新实例。
        /// </summary>
        /// <param name="component">为容器分配组件的组件。</param>
        /// <param name="container">由组件组成的转换对象。</param>
        /// <param name="mapper">与组件和组件对应的容器的映射环境。</param>
        public SqlSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper) {
            // References are stored as passed, with no null checks; any of the three may be null,
            // and the getters return it unchanged.
            this.component = component;
            this.container = container;
            this.mapper = mapper;
        }

        /// <summary>
        /// 当在派生类中重写时，获取当前组件。
        /// </summary>
        protected virtual ISqlComponent GetSqlComponent() {
            return this.component;
        }

        /// <summary>
        /// 当在派生类中重写时，获取当前容器。
        /// </summary>
        protected virtual ISqlContainer GetSqlContainer() {
            return this.container;
        }

        /// <summary>
        /// 当在派生类中重写时，获取当前映射环境。
        /// </summary>
        protected virtual ISqlMapper GetSqlMapper() {
            return this.mapper;
        }

        /// <summary>
        /// 当在派生类中重写时，获取组件映射到的Sql应用程序的版本。
        /// </summary>
        protected virtual Object GetProviderVersion() {
            // Reads the mapper field directly instead of calling GetSqlMapper, so overriding
            // GetSqlMapper does not change the version returned here unless this method is
            // overridden too. With no mapper the version is null.
            if (this.mapper != null) {
                return this.mapper.ProviderVersion;
            }
            return null;
        }

        /// <summary>
        /// 当在派生类中重写时，设置当前组件。
        /// </summary>
        protected virtual void SetSqlComponent(ISqlComponent component) { this.component = component; }

        /// <summary>
        /// 当在派生类中重写时，设置当前容器。
        /// </summary>
        protected virtual void SetSqlContainer(ISqlContainer container) { this.container = container; }

        /// <summary>
        /// 当在派生类中重写时，设置当前映射环境。
        /// </summary>
        protected virtual void SetSqlMapper(ISqlMapper mapper) { this.mapper = mapper; }

        #region ISqlSite 成员

        /// <summary>
        /// Calls made through ISqlSite bind to these explicit members, but they use the same
        /// virtual getters as the public properties, so both return the same values.
        /// </summary>
        ISqlComponent ISqlSite.Component {
            get { return this.GetSqlComponent(); }
        }

        ISqlContainer ISqlSite.Container {
            get { return this.GetSqlContainer(); }
        }

        ISqlMapper ISqlSite.Mapper {
            get { return this.GetSqlMapper(); }
        }

        Object ISqlSite.ProviderVersion {
            get { return this.GetProviderVersion(); }
        }
        #endregion
    }
}
