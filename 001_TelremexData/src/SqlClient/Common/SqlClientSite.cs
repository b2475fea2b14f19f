/*
 * Gives a SQL component a site that holds three parts passed to the constructor: the component,
 * its container and its mapper. The public properties and the explicit ISqlSite members both read
 * through the same protected virtual getters, so a subclass that overrides one getter changes both
 * views at once. Protected setters replace the stored parts. The provider version comes from the
 * mapper, with Sql2005 returned whenever that value cannot be read as a SqlServerVersion.
 */
using System.Data.SqlClient;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Common
{
    ///<summary>Sql Server组件站点类。</summary>
    public class SqlClientSite : ISqlSite
    {
        ///<summary>当前站点的Sql Server组件。</summary>
        private ISqlComponent component;

        ///<summary>当前站点的容器。</summary>
        private ISqlContainer container;

        ///<summary>当前站点的Sql Server组件事件中介器。</summary>
        private ISqlMapper mapper;

        ///<summary>
        ///获取当前站点的Sql Server组件。
        ///</summary>
        ///<value>当前站点的Sql Server组件对象。</value>
        public ISqlComponent Component
        {
            get
            {
                // Reads through the virtual getter, so an override of GetSqlComponent also changes
                // what this property and ISqlSite.Component return.
                return GetSqlComponent();
            }
        }

        ///<summary>
        ///获取当前站点的容器。
        ///</summary>
        ///<value>当前站点的容器对象。</value>
        public ISqlContainer Container
        {
            get
            {
                return GetSqlContainer();
            }
        }

        ///<summary>
        ///获取当前站点的Sql Server组件事件中介器。
        ///</summary>
        ///<value>当前站点的Sql Server组件事件中介器对象。</value>
        public ISqlMapper Mapper
        {
            get
            {
                return GetSqlMapper();
            }
        }

        ///<summary>
        ///获取当前Sql Server版本。
        ///</summary>
        ///<value>当前Sql Server版本。</value>
        public SqlServerVersion ProviderVersion
        {
            get
            {
                return GetProviderVersion();
            }
        }

        ///<summary>
        ///初始化Sql Server组件站点类的新实例，指定Sql Server组件对象、容器对象和Sql Server组件事件中介器对象。
        ///</summary>
        ///<param name="component">Sql Server组件对象。</param>
        ///<param name="container">容器对象。</param>
        ///<param name="mapper">Sql Server组件事件中介器。</param>
        public SqlClientSite(ISqlComponent component,
                             ISqlContainer container,
                             ISqlMapper mapper)
        {
            // The arguments are stored as given with no null checks; even a null mapper still
            // yields a provider version through the fallback in GetProviderVersion.
            this.component = component;
            this.container = container;
            this.mapper = mapper;
        }

        ///<summary>
        ///获取当前站点的Sql Server组件。
        ///</summary>
        ///<returns>当前站点的Sql Server组件对象。</returns>
        protected virtual ISqlComponent GetSqlComponent()
        {
            return component;
        }

        ///<summary>
        ///获取当前站点的容器。
        ///</summary>
        ///<returns>当前站点的容器对象。</returns>
        protected virtual ISqlContainer GetSqlContainer()
        {
            return container;
        }

        ///<summary>
        ///获取当前站点的Sql Server组件事件中介器。
        ///</summary>
        ///<returns>当前站点的Sql Server组件事件中介器对象。</returns>
        protected virtual ISqlMapper GetSqlMapper()
        {
            return mapper;
        }

        ///<summary>
        ///获取当前Sql Server版本。
        ///</summary>
        ///<returns>当前Sql Server版本。</returns>
        protected virtual SqlServerVersion GetProviderVersion()
        {
            // Sql2005 is the value returned when the mapper's version cannot be read or cast, for
            // example when mapper is null.
            SqlServerVersion version = SqlServerVersion.Sql2005;
            
            try
            {
                // The mapper exposes the version as an object, so this is an unboxing cast that
                // throws for a null or differently typed value; the empty catch turns any such
                // failure into the Sql2005 fallback.
                version = (SqlServerVersion)mapper.ProviderVersion;
            }
            catch
            {}
            
            return version;
        }

        ///<summary>
        ///设置当前站点的Sql Server组件对象。
        ///</summary>
        ///<param name="component">Sql Server组件对象。</param>
        protected virtual void SetSqlComponent(ISqlComponent component)
        {
            // The setters only replace the stored field; the component's own Site is not changed
            // here.
            this.component = component;
        }

        ///<summary>
        ///设置当前站点的容器对象。
        ///</summary>
        ///<param name="container">容器对象。</param>
        protected virtual void SetSqlContainer(ISqlContainer container)
        {
            this.container = container;
        }

        ///<summary>
        ///设置当前站点的Sql Server组件事件中介器。
        ///</summary>
        ///<param name="mapper">Sql Server组件事件中介器对象。</param>
        protected virtual void SetSqlMapper(ISqlMapper mapper)
        {
            this.mapper = mapper;
        }

        #region ISqlSite 成员
        /// <summary>
        /// The explicit interface members route through the same virtual getters as the public
        /// properties, so both views of the site always agree.
        /// </summary>
        ISqlComponent ISqlSite.Component
        {
            get
            {
                return GetSqlComponent();
            }
        }

        ISqlContainer ISqlSite.Container
        {
            get
            {
                return GetSqlContainer();
            }
        }

        ISqlMapper ISqlSite.Mapper
        {
            get
            {
                return GetSqlMapper();
            }
        }

        object ISqlSite.ProviderVersion
        {
            get
            {
                // The enum value is boxed to match the interface's object-typed property.
                return GetProviderVersion();
            }
        }
        #endregion
    }
}
