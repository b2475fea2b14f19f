/*
 * Holds the component, container and mapper used to generate OLE DB SQL, and reports the provider
 * version taken from the mapper. Every public property and explicit interface property reads
 * through a protected virtual getter, so a subclass that overrides a getter changes what both
 * views return. The three references are set in the constructor and can be replaced later only
 * through the protected setters.
 */
namespace Telremex.Data.OleDb {
    public class OleDbSite : ISqlSite {
        private ISqlComponent _component;
        private ISqlContainer _container;
        private ISqlMapper _mapper;

        public ISqlComponent Component {
            get {
                return GetSqlComponent();
            }
        }

        public ISqlContainer Container {
            get {
                return GetSqlContainer();
            }
        }

        public ISqlMapper Mapper {
            get {
                return GetSqlMapper();
            }
        }

        public DbProviderVersion ProviderVersion {
            get {
                return GetProviderVersion();
            }
        }

        public OleDbSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper) {
            _component = component;
            _container = container;
            _mapper = mapper;
        }

        protected virtual ISqlComponent GetSqlComponent() {
            return _component;
        }

        protected virtual ISqlContainer GetSqlContainer() {
            return _container;
        }

        protected virtual ISqlMapper GetSqlMapper() {
            return _mapper;
        }

        /// <summary>
        /// Any exception from reading or casting the mapper's version, including one from a null
        /// mapper, is swallowed, and Common is returned instead.
        /// </summary>
        protected virtual DbProviderVersion GetProviderVersion() {
            DbProviderVersion result = DbProviderVersion.Common;
            try {
                result = (DbProviderVersion)_mapper.ProviderVersion;
            } catch {
            }
            return result;
        }

        protected virtual void SetSqlComponent(ISqlComponent component) {
            _component = component;
        }

        protected virtual void SetSqlContainer(ISqlContainer container) {
            _container = container;
        }

        protected virtual void SetSqlMapper(ISqlMapper mapper) {
            _mapper = mapper;
        }

        /// <summary>
        /// These explicit members call the same virtual getters as the public properties, so
        /// callers through ISqlSite see any subclass override too.
        /// </summary>
        ISqlComponent ISqlSite.Component {
            get {
                return GetSqlComponent();
            }
        }

        ISqlContainer ISqlSite.Container {
            get {
                return GetSqlContainer();
            }
        }

        ISqlMapper ISqlSite.Mapper {
            get {
                return GetSqlMapper();
            }
        }

        /// <summary>
        /// The interface exposes the version as object, so the enum value is boxed here.
        /// </summary>
        object ISqlSite.ProviderVersion {
            get {
                return GetProviderVersion();
            }
        }
    }
}
