/*
 * Holds an SQL component, container and mapper passed in at construction and hands them out
 * through public properties and explicit ISqlSite members, every one of which calls a protected
 * virtual getter, so a subclass can substitute any of them. The provider version is read from the
 * mapper and cast to DbProviderVersion, falling back to Common when that read or cast throws. The
 * provider ID is then derived from that version by range checks. Protected setters let subclasses
 * replace the stored objects, and later reads see the new values because nothing is cached.
 */
using Telremex.Data.Common;

namespace Telremex.Data.OleDb.Common
{
    /// <summary>
    /// SQL语句接入点。使用OLE DB类库的程序可通过该类的实例，处理一般的SQL语句。
    /// 不推荐使用该类的默认实例处理特定提供程序的SQL语句。与特定数据库引擎
    /// 紧密有关的语句应使用特定于该引擎的对象模型处理（如果该引擎有此对象
    /// 模型的话）。
    /// </summary>
    public class OleDbSite : ISqlSite
    {
        #region Field

        /// <summary>
        /// SQL语句部件
        /// </summary>
        private ISqlComponent _component;
        /// <summary>
        /// SQL语句器
        /// </summary>
        private ISqlContainer _container;
        /// <summary>
        /// SQL语句映射器
        /// </summary>
        private ISqlMapper _mapper;

        #endregion Field

        #region Property

        /// <summary>
        /// 提供程序无关的SQL语句包
        /// </summary>
        public ISqlComponent Component
        {
            get
            {
                // Goes through the virtual getter instead of the field, so an override in a
                // subclass changes both this property and ISqlSite.Component.
                return GetSqlComponent();
            }
        }

        /// <summary>
        /// 提供程序无关的SQL语句创建器
        /// </summary>
        public ISqlContainer Container
        {
            get
            {
                return GetSqlContainer();
            }
        }

        /// <summary>
        /// 提供程序无关的SQL语句映射器
        /// </summary>
        /// <remarks>
        /// 用于区分不同数据库提供程序
        /// </remarks>
        public ISqlMapper Mapper
        {
            get
            {
                return GetSqlMapper();
            }
        }

        /// <summary>
        /// 与SQL语句映射器对应的数据库提供程序版本号枚举值
        /// </summary>
        public DbProviderVersion ProviderVersion
        {
            get
            {
                return GetProviderVersion();
            }
        }

        /// <summary>
        /// 提供程序ID
        /// </summary>
        public DbProviderID ProviderID
        {
            get
            {
                return GetProviderID();
            }
        }

        #endregion Property

        #region Constructor

        /// <summary>
        /// 构造Telremex.Data.OleDb.Common.OleDbSite类的实例
        /// </summary>
        /// <param name="component">SQL语句包</param>
        /// <param name="container">SQL语句器</param>
        /// <param name="mapper">SQL语句映射器</param>
        public OleDbSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
        {
            // Arguments are stored as given with no null check; a null mapper later makes
            // GetProviderVersion return Common, because the resulting exception is caught there.
            _component = component;
            _container = container;
            _mapper = mapper;
        }

        #endregion Constructor

        #region Method

        /// <summary>
        /// 返回提供程序无关的SQL语句包
        /// </summary>
        /// <returns>
        /// 提供程序无关的SQL语句包
        /// </returns>
        protected virtual ISqlComponent GetSqlComponent()
        {
            return _component;
        }

        /// <summary>
        /// 返回提供程序无关的SQL语句创建器
        /// </summary>
        /// <returns>
        /// 提供程序无关的SQL语句创建器
        /// </returns>
        protected virtual ISqlContainer GetSqlContainer()
        {
            return _container;
        }

        /// <summary>
        /// 返回提供程序无关的SQL语句映射器
        /// </summary>
        /// <returns>
        /// 提供程序无关的SQL语句映射器
        /// </returns>
        protected virtual ISqlMapper GetSqlMapper()
        {
            return _mapper;
        }

        /// <summary>
        /// 返回SQL语句映射器对应的数据库提供程序对
        /// 应的提供程序版本号枚举值
        /// </summary>
        /// <returns>
        /// 数据库提供程序版本号枚举值
        /// </returns>
        protected virtual DbProviderVersion GetProviderVersion()
        {
            // Common is what callers get whenever the mapper's value cannot be read or converted.
            DbProviderVersion result = DbProviderVersion.Common;

            try
            {
                // Any exception here, such as a null mapper or a value that cannot be cast, is
                // swallowed and leaves result at Common.
                result = (DbProviderVersion)_mapper.ProviderVersion;
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// 返回数据库提供程序ID编号
        /// </summary>
        /// <returns>
        /// 数据库提供程序ID编号值
        /// </returns>
        protected virtual DbProviderID GetProviderID()
        {
            // Derived from GetProviderVersion rather than from the mapper directly, so a subclass
            // that overrides the version also changes the ID.
            DbProviderVersion providerVersion = GetProviderVersion();
            DbProviderID result = DbProviderID.Common;

            if (providerVersion == DbProviderVersion.MsAccess)
            {
                result = DbProviderID.MsAccess;
            }
            else if (providerVersion >= DbProviderVersion.Sql2000
                && providerVersion <= DbProviderVersion.Sql2008)
            {
                // These range tests depend on the numeric order of the enum members: every version
                // lying between Sql2000 and Sql2008 maps to SqlClient, and one declared outside
                // that span falls through to Common.
                result = DbProviderID.SqlClient;
            }
            else if (providerVersion == DbProviderVersion.SqlCe3_5)
            {
                result = DbProviderID.SqlServerCe;
            }
            else if (providerVersion >= DbProviderVersion.Oracle8
                && providerVersion <= DbProviderVersion.Oracle11)
            {
                result = DbProviderID.Oracle;
            }
            else if (providerVersion >= DbProviderVersion.MySql3_23
                && providerVersion <= DbProviderVersion.MySql5_7)
            {
                result = DbProviderID.MySql;
            }

            // A version matching no branch, including Common itself, yields DbProviderID.Common.
            return result;
        }

        /// <summary>
        /// 设置提供程序无关的SQL语句包
        /// </summary>
        /// <param name="component">提供程序无关的SQL语句包</param>
        protected virtual void SetSqlComponent(ISqlComponent component)
        {
            // Replaces the value that both the public Component property and ISqlSite.Component
            // return from now on.
            _component = component;
        }

        /// <summary>
        /// 设置提供程序无关的SQL语句创建器
        /// </summary>
        /// <param name="container">提供程序无关的SQL语句创建器</param>
        protected virtual void SetSqlContainer(ISqlContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// 设置提供程序无关的SQL语句映射器
        /// </summary>
        /// <param name="mapper">提供程序无关的SQL语句映射器</param>
        protected virtual void SetSqlMapper(ISqlMapper mapper)
        {
            _mapper = mapper;
        }

        #endregion Method

        #region ISqlSite成员

        /// <summary>
        /// Explicit implementation; callers holding an ISqlSite reach the same virtual getters as
        /// the public properties.
        /// </summary>
        ISqlComponent ISqlSite.Component
        {
            get { return GetSqlComponent(); }
        }

        ISqlContainer ISqlSite.Container
        {
            get { return GetSqlContainer(); }
        }

        ISqlMapper ISqlSite.Mapper
        {
            get { return GetSqlMapper(); }
        }

        object ISqlSite.ProviderVersion
        {
            // The interface types this as object, so the enum value comes back boxed.
            get { return GetProviderVersion(); }
        }

        #endregion ISqlSite成员
    }
}
