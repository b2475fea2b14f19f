/*
 * Holds the component, container and mapper that a SQL component works with, and reports the
 * Oracle version. The public properties and the explicit ISqlSite members both go through the same
 * protected virtual getters, so a subclass that overrides a getter changes both views at once.
 * Protected setters let subclasses replace the references after construction. The version is read
 * from the mapper, with Oracle9 as the fallback.
 */
namespace Telremex.Data.OracleClient
{
    public class OracleSite : ISqlSite
    {
        private ISqlComponent _component = null;
        private ISqlContainer _container = null;
        private ISqlMapper _mapper = null;

        public ISqlComponent Component
        {
            get
            {
                return GetSqlComponent();
            }
        }

        public ISqlContainer Container
        {
            get
            {
                return GetSqlContainer();
            }
        }

        public ISqlMapper Mapper
        {
            get
            {
                return GetSqlMapper();
            }
        }

        public OracleVersion ProviderVersion
        {
            get
            {
                return GetProviderVersion();
            }
        }

        /// <summary>
        /// No argument is checked, so any of them may be null, and the matching getter then returns
        /// null.
        /// </summary>
        public OracleSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper)
        {
            _component = component;
            _container = container;
            _mapper = mapper;
        }

        protected virtual ISqlComponent GetSqlComponent()
        {
            return _component;
        }

        protected virtual ISqlContainer GetSqlContainer()
        {
            return _container;
        }

        protected virtual ISqlMapper GetSqlMapper()
        {
            return _mapper;
        }

        protected virtual OracleVersion GetProviderVersion()
        {
            // Oracle9 is returned when reading or casting the mapper's version throws for any
            // reason, including a null mapper; the empty catch discards the exception.
            OracleVersion result = OracleVersion.Oracle9;

            try
            {
                result = (OracleVersion)_mapper.ProviderVersion;
            }
            catch
            {
            }

            return result;
        }

        protected virtual void SetSqlComponent(ISqlComponent component)
        {
            _component = component;
        }

        protected virtual void SetSqlContainer(ISqlContainer container)
        {
            _container = container;
        }

        protected virtual void SetSqlMapper(ISqlMapper mapper)
        {
            _mapper = mapper;
        }

        #region ISqlSite Members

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

        /// <summary>
        /// The same value as ProviderVersion, boxed as object for the untyped interface.
        /// </summary>
        object ISqlSite.ProviderVersion
        {
            get
            {
                return GetProviderVersion();
            }
        }

        #endregion
    }
}
