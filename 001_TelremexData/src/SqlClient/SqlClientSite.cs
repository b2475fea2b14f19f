using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Default ISqlSite implementation
    /// </summary>
    public class SqlClientSite : ISqlSite
    {
        #region Private Fields

        // ISqlComponent instance
        private ISqlComponent component;
        // ISqlContainer instance
        private ISqlContainer container;
        // ISqlMapper instance
        private ISqlMapper mapper;

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the ISqlComponent instance
        /// </summary>
        public ISqlComponent Component
        {
            // Every public getter goes through a virtual method, so a subclass can override once
            // and affect both the public and the interface view.
            get { return this.GetSqlComponent(); }
        }

        /// <summary>
        /// Get the ISqlContainer containing this ISqlComponent instance
        /// </summary>
        public ISqlContainer Container
        {
            get { return this.GetSqlContainer(); }
        }

        /// <summary>
        /// Get the ISqlMapper object mapping this ISqlComponent instance
        /// </summary>
        public ISqlMapper Mapper
        {
            get { return this.GetSqlMapper(); }
        }

        /// <summary>
        /// Get Sql Server version information
        /// </summary>
        public SqlServerVersion ProviderVersion
        {
            get { return this.GetProviderVersion(); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public SqlClientSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
        {
            this.component = component;
            this.container = container;
            this.mapper = mapper;
        }

        #endregion

        #region ISqlSite Members

        #region Protected Methods

        /// <summary>
        /// Get the ISqlComponent instance
        /// </summary>
        protected virtual ISqlComponent GetSqlComponent()
        {
            return this.component;
        }

        /// <summary>
        /// Get the ISqlContainer containing this ISqlComponent instance
        /// </summary>
        protected virtual ISqlContainer GetSqlContainer()
        {
            return this.container;
        }

        /// <summary>
        /// Get the ISqlMapper object mapping this ISqlComponent instance
        /// </summary>
        protected virtual ISqlMapper GetSqlMapper()
        {
            return this.mapper;
        }

        /// <summary>
        /// Get Sql Server version information
        /// </summary>
        protected virtual SqlServerVersion GetProviderVersion()
        {
            // Sql2005 is the fallback when the mapper is null, throws, or returns a value that
            // cannot be cast.
            SqlServerVersion version = SqlServerVersion.Sql2005;

            try
            {
                version = (SqlServerVersion)this.mapper.ProviderVersion;
            }
            catch { }

            return version;
        }

        /// <summary>
        /// Set the ISqlComponent instance
        /// </summary>
        protected virtual void SetSqlComponent(ISqlComponent component)
        {
            // The setters are protected, so only subclasses can rebind a site after construction.
            this.component = component;
        }

        /// <summary>
        /// Set the ISqlContainer containing this ISqlComponent instance
        /// </summary>
        protected virtual void SetSqlContainer(ISqlContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Set the ISqlMapper object mapping this ISqlComponent instance
        /// </summary>
        protected virtual void SetSqlMapper(ISqlMapper mapper)
        {
            this.mapper = mapper;
        }

        #endregion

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

        /// <summary>
        /// The interface exposes the version as an object, which boxes the SqlServerVersion value.
        /// </summary>
        object ISqlSite.ProviderVersion
        {
            get { return this.GetProviderVersion(); }
        }

        #endregion
    }
}
