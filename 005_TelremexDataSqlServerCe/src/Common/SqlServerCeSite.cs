namespace Telremex.Data.SqlServerCe.Common {
	using System.ComponentModel;

	/// <summary>
	/// Represents an object which provides objects of necessary interface of a SqlCeComponent to complete common operations of the components.
	/// </summary>
	public class SqlServerCeSite : ISqlSite {
		private ISqlComponent component;
		private ISqlContainer container;
		private ISqlMapper mapper;

		/// <summary>
		/// Gets an instance of ISqlComponent.
		/// </summary>
		public ISqlComponent Component { get { return this.GetSqlComponent(); } }

		/// <summary>
		/// Gets an instance of ISqlContainer.
		/// </summary>
		public ISqlContainer Container { get { return this.GetSqlContainer(); } }

		/// <summary>
		/// Gets an instance of ISqlMapper.
		/// </summary>
		public ISqlMapper Mapper { get { return this.GetSqlMapper(); } }

		/// <summary>
		/// Gets an instance of the SqlServerCeVersion enum.
		/// </summary>
		public SqlServerCeVersion ProviderVersion { get { return this.GetProviderVersion(); } }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="component">An object of the interface ISqlComponent.</param>
		/// <param name="container">An object of the interface ISqlContainer.</param>
		/// <param name="mapper">An object of the interface mapper.</param>
		public SqlServerCeSite(ISqlComponent component, ISqlContainer container, ISqlMapper mapper) {
			this.component = component;
			this.container = container;
			this.mapper    = mapper;
		}

		/// <summary>
		/// Gets the instance of ISqlComponent.
		/// </summary>
		protected virtual ISqlComponent GetSqlComponent() {
			return this.component;
		}

		/// <summary>
		/// Gets the instance of ISqlContainer.
		/// </summary>
		protected virtual ISqlContainer GetSqlContainer() {
			return this.container;
		}

		/// <summary>
		/// Gets the instance of ISqlMapper.
		/// </summary>
		protected virtual ISqlMapper GetSqlMapper() {
			return this.mapper;
		}

		/// <summary>
		/// Gets the instance of SqlServerCeVersion.
		/// </summary>
		protected virtual SqlServerCeVersion GetProviderVersion() {
			SqlServerCeVersion version = SqlServerCeVersion.SSCE3_5;
			try {
				// Any failure while reading the mapper version, including a null mapper or a value
				// that cannot be cast, falls back to SSCE3_5.
				version = (SqlServerCeVersion)this.mapper.ProviderVersion;
			} catch {}
			return version;
		}

		/// <summary>
		/// Sets the instance of ISqlComponent.
		/// </summary>
		protected virtual void SetSqlComponent(ISqlComponent component) {
		   this.component = component;			
		}

		/// <summary>
		/// Sets the instance of ISqlContainer.
		/// </summary>
		protected virtual void SetSqlContainer(ISqlContainer container) {
		   this.container = container;			
		}

		/// <summary>
		/// Sets the instance of ISqlMapper.
		/// </summary>
		protected virtual void SetSqlMapper(ISqlMapper mapper) {
		   this.mapper = mapper;			
		}

		/// <summary>
		/// The explicit interface members go through the same virtual getters, so an override of a
		/// getter also changes what ISqlSite callers see.
		/// </summary>
		ISqlComponent ISqlSite.Component  { get { return this.GetSqlComponent(); } }
		ISqlContainer ISqlSite.Container  { get { return this.GetSqlContainer(); } }
		ISqlMapper ISqlSite.Mapper        { get { return this.GetSqlMapper(); } }
		/// <summary>
		/// The version is returned as an object here, so ISqlSite callers receive it boxed and must
		/// cast it back to SqlServerCeVersion.
		/// </summary>
		object ISqlSite.ProviderVersion   { get { return this.GetProviderVersion(); } }
	}
}
