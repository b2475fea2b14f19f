/*
 * Builds and runs an SQL Server CE INSERT statement from an ordered chain of child components:
 * insert keyword, into, table, columns and values, plus any extra components appended after them.
 * Each component is stored in a keyed linked list together with the SQL text and parameters it
 * registers back through RegisterSql and RegisterParameter. Placement helpers keep the list in
 * statement order, and every structural change sets Changed. Execute rebuilds the SQL only when
 * Changed is set, by asking each component to build its SQL and then concatenating the registered
 * fragments and parameters in list order, and then runs the statement on a new connection.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Insert;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe
{
	public sealed class SqlCeInsertInto : InsertInto
	{
		/// <summary>
		/// Maps each child component to its CommandData; list order is the order in which SQL
		/// fragments and parameters are concatenated, so placement decides the statement layout.
		/// </summary>
		private KeyedLinkedList<ISqlComponent, CommandData> mSqlComponents;
		private SqlServerCeVersion mVersion;
		/// <summary>
		/// Holds the single instance of each fixed component. AddComponent throws if a different
		/// instance of the same kind arrives, and RemoveComponent refuses to remove any of them.
		/// </summary>
		private InsertComponent mInsert;
		private IntoComponent mInto;
		private SqlCeInsertTable mTable;
		private SqlCeInsertColumnCollection mColumns;
		private SqlCeInsertValues mValues;
		/// <summary>
		/// Output buffers filled by the SQL builders and read by Execute; they are only rebuilt
		/// when Changed is set, so they persist between executions.
		/// </summary>
		private ParameterCollection mParameters;
		private SqlTextBuilder mSqlBuilder;

		/// <summary>
		/// Uses SSCE3_5 as the provider version when none is given.
		/// </summary>
		public SqlCeInsertInto( object dataSchema ) : this( dataSchema, SqlServerCeVersion.SSCE3_5 )
		{
		}

		/// <summary>
		/// Fields must exist before the version is set and components are created, and
		/// InitializeComponent must run before InitializeComponentField, because the latter reads
		/// the site that InitializeComponent sets.
		/// </summary>
		public SqlCeInsertInto( object dataSchema, SqlServerCeVersion version )
		{
			InitializeFields();
			SetProviderVersion( version );
			InitializeComponent();
			InitializeComponentField( dataSchema );
		}

		/// <summary>
		/// Sets the connection string before the components are created, so it is in place when
		/// InitializeComponentField configures the table factory from the site.
		/// </summary>
		public SqlCeInsertInto( object dataSchema, SqlServerCeVersion version, string connectionString )
		{
			InitializeFields();
			SetProviderVersion( version );
			SetConnectionString( connectionString );
			InitializeComponent();
			InitializeComponentField( dataSchema );
		}

		#region Child Components
		[EditorBrowsable( EditorBrowsableState.Never )]
		public new SqlCeInsertTable Table
		{
			// The "as" cast yields null if the base table component is not a SqlCeInsertTable.
			get { return GetTableComponent() as SqlCeInsertTable; }
		}

		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public new SqlCeInsertColumnCollection Columns
		{
			get { return GetColumns() as SqlCeInsertColumnCollection; }
		}
		#endregion

		/// <summary>
		/// Delegates column selection to the column collection and returns this so calls can be
		/// chained.
		/// </summary>
		public SqlCeInsertInto AllColumns()
		{
			mColumns.All();
			return this;
		}

		public SqlCeInsertInto Column( params Column[] cols )
		{
			Columns.AddRange( cols );

			return this;
		}

		/// <summary>
		/// Throws if no connection string is set. If no columns were chosen, all columns are
		/// loaded. Returns -1 when the SQL build fails or when opening or executing throws, because
		/// the exception is caught and result keeps its initial value; otherwise returns the
		/// affected-row count from ExecuteNonQuery.
		/// </summary>
		public override int Execute()
		{
			if ( string.IsNullOrEmpty( ConnectionString ) )
				throw new ApplicationException( "ConnectionString" );

			int result = -1;
			if ( 1 > ((IColumnCollection)Columns).Count )
				Columns.LoadAll();

			if ( MapperSqlBuilder() )
			{
				using ( SqlCeConnection conn = new SqlCeConnection( ConnectionString ) )
				{
					using ( SqlCeCommand comm = new SqlCeCommand( mSqlBuilder.ToString(), conn ) )
					{
						try
						{
							// The command receives the same parameter objects held in mParameters;
							// the finally block detaches them again before the command is
							// disposed, since mParameters is reused by later calls that do not
							// rebuild.
							foreach ( IDataParameter parameter in mParameters )
							{
								comm.Parameters.Add( parameter );
							}

							if ( ConnectionState.Closed == conn.State )
								conn.Open();

							result = comm.ExecuteNonQuery();
						}
						catch ( Exception )
						{
						}
						finally
						{
							comm.Parameters.Clear();
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Copies column values from a schema object of the same runtime type into the table's
		/// schema, then executes. ValidDataSchema throws for null or for a different type.
		/// </summary>
		internal int Execute( object dataSchema )
		{
			AssignValuesToSchema( dataSchema );
			return Execute();
		}

		#region implement ISqlContainer members
		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Snapshots the component keys in list order into a new array, so the returned
			// collection does not change with later additions.
			var components = new ISqlComponent[mSqlComponents.Count];
			mSqlComponents.Keys.CopyTo( components, 0 );

			return new SqlComponentCollection( components );
		}

		protected override ProviderName GetProviderName()
		{
			return ProviderName.SqlServerCe;
		}

		protected override object GetProviderVersion()
		{
			return mVersion;
		}

		protected override InsertColumnCollection GetColumns()
		{
			return mColumns;
		}

		protected override TableComponent GetTableComponent()
		{
			return mTable;
		}

		protected override void SetProviderVersion( object value )
		{
			// Unboxing throws if value is not a SqlServerCeVersion; Changed is set only when the
			// version actually differs.
			var version = (SqlServerCeVersion)value;

			if ( mVersion != version )
			{
				mVersion = version;
				Changed = true;
			}
		}
		#endregion

		#region implement ISqlComponentContainer members
		/// <summary>
		/// For each of the five fixed kinds: the same instance already sited in this container is a
		/// no-op, and the same instance without that site is placed again. A different instance
		/// while the field is already set throws; otherwise the instance is recorded and placed.
		/// For example, adding a second IntoComponent while mInto is set throws
		/// InvalidOperationException. Any other component is appended at the end.
		/// </summary>
		protected override void AddComponent( ISqlComponent component )
		{
			if ( component is InsertComponent )
			{
				if ( component == mInsert )
				{
					if ( component.Site != null && component.Site.Container == this )
						return;
					else
						AddFirst( component );
				}
				else
				{
					if ( mInsert != null )
						throw new InvalidOperationException( component.ToString() );

					mInsert = component as InsertComponent;
					AddFirst( component );
				}
				return;
			}

			if ( component is IntoComponent )
			{
				if ( component == mInto )
				{
					if ( component.Site != null && component.Site.Container == this )
						return;
					else
						AddIntoComponent( component );
				}
				else
				{
					if ( mInto != null )
						throw new InvalidOperationException( component.ToString() );

					mInto = component as IntoComponent;
					AddIntoComponent( component );
				}
				return;
			}

			if ( component is SqlCeInsertTable )
			{
				if ( component == mTable )
				{
					if ( component.Site != null && component.Site.Container == this )
						return;
					else
						AddTableComponent( component );
				}
				else
				{
					if ( mTable != null )
						throw new InvalidOperationException( component.ToString() );

					mTable = component as SqlCeInsertTable;
					AddTableComponent( component );
				}
				return;
			}

			if ( component is SqlCeInsertColumnCollection )
			{
				if ( component == mColumns )
				{
					if ( component.Site != null && component.Site.Container == this )
						return;
					else
						AddColumnComponent( component );
				}
				else
				{
					if ( mColumns != null )
						throw new InvalidOperationException( component.ToString() );

					mColumns = component as SqlCeInsertColumnCollection;
					AddColumnComponent( component );
				}
				return;
			}

			if ( component is SqlCeInsertValues )
			{
				if ( component == mValues )
				{
					if ( component.Site != null && component.Site.Container == this )
						return;
					else
						AddValuesComponent( component );
				}
				else
				{
					if ( mValues != null )
						throw new InvalidOperationException( component.ToString() );

					mValues = component as SqlCeInsertValues;
					AddValuesComponent( component );
				}
				return;
			}

			AddLast( component );
		}

		protected override bool ContainsComponent( ISqlComponent component )
		{
			return mSqlComponents.ContainsKey( component );
		}

		protected override bool RemoveComponent( ISqlComponent component )
		{
			bool result = false;

			if ( null != component )
			{
				// The five fixed components anchor the placement chain, so removing one is
				// rejected with an exception.
				if ( component == mInsert || component == mInto || component == mTable || component == mColumns || component == mValues )
				{
					throw new InvalidOperationException( "component" );
				}
			}

			result = mSqlComponents.Remove( component );

			// A removed component loses its site, and Changed forces the SQL to be rebuilt without
			// its fragment.
			if ( result )
			{
				if ( null != component.Site )
				{
					component.Site = null;
				}
				Changed = true;
			}
			return result;
		}

		/// <summary>
		/// Returns false when the component is not in this container. Otherwise it creates
		/// CommandData on demand and overwrites any earlier SQL text.
		/// </summary>
		protected override bool RegisterSql( ISqlComponent component, string sql )
		{
			bool result = false;

			var parent = mSqlComponents.FindKey( component );
			if ( null != parent )
			{
				if ( null == parent.Value )
				{
					parent.Value = new CommandData();
				}
				parent.Value.SqlText = sql;
				result = true;
			}

			return result;
		}

		protected override bool RegisterParameter( ISqlComponent component, IDataParameter[] parameters )
		{
			bool result = false;

			var parent = mSqlComponents.FindKey( component );
			if ( null != parent )
			{
				if ( null == parent.Value )
				{
					parent.Value = new CommandData();
				}
				// Replaces, rather than appends to, the parameters the component registered
				// before.
				parent.Value.Parameters.Clear();
				parent.Value.Parameters.AddRange( parameters );
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Nested variant of MapperSqlBuilder that also hands the assembled SQL and parameters to
		/// the parent container. When nothing changed it returns true and leaves the cached buffers
		/// untouched. Changed is cleared only on success, so a failed build is retried next time.
		/// With no components, result stays false and Changed stays true.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if ( Changed )
			{
				// 清空語句執行緩衝區
				mSqlBuilder.Clear();
				mParameters.Clear();

				// 執行所有子元件的取得SQL邏輯
				foreach ( var component in mSqlComponents )
				{
					// Stops at the first component that fails; fragments are collected only once
					// every component has succeeded.
					result = component.Key.SqlBuilder();
					if ( !result )
						break;
				}

				if ( result )
				{
					// 取得容器元件
					var container = GetSqlContainer();

					// 儲存所有子元件的SQL
					foreach ( var component in mSqlComponents )
					{
						// Nodes added through the Add helpers below always carry a CommandData, so
						// Value is read directly; empty text is skipped, so a component may
						// contribute only parameters.
						if ( !string.IsNullOrEmpty( component.Value.SqlText ) )
						{
							mSqlBuilder.Add( component.Value.SqlText );
						}

						if ( null != component.Value.Parameters )
						{
							mParameters.AddRange( component.Value.Parameters );
						}
					}

					if ( null != container )
					{
						// 儲存元件取得的SQL
						container.RegisterSql( this, mSqlBuilder.ToString() );
						container.RegisterParameter( this, mParameters.ToArray() );
					}
				}

				Changed = !result;
			}
			else
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Top-level variant used by Execute: it builds into mSqlBuilder and mParameters but
		/// registers nothing with a parent container.
		/// </summary>
		protected override bool MapperSqlBuilder()
		{
			bool result = false;

			if ( Changed )
			{
				// 清空語句執行緩衝區
				mSqlBuilder.Clear();
				mParameters.Clear();

				// 執行所有子元件的取得SQL邏輯
				foreach ( var component in mSqlComponents )
				{
					result = component.Key.SqlBuilder();
					if ( !result )
						break;
				}

				if ( result )
				{
					// 儲存所有子元件的SQL
					foreach ( var component in mSqlComponents )
					{
						if ( !string.IsNullOrEmpty( component.Value.SqlText ) )
						{
							mSqlBuilder.Add( component.Value.SqlText );
						}

						if ( null != component.Value.Parameters )
						{
							mParameters.AddRange( component.Value.Parameters );
						}
					}
				}

				Changed = !result;
			}
			else
			{
				result = true;
			}

			return result;
		}
		#endregion

		#region Private Component Placement Members
		/// <summary>
		/// The placement helpers form a chain. Each one goes after its predecessor field, or falls
		/// back to the predecessor's own placement when that field is null. For example, a table
		/// added while mInto is null but mInsert is set goes after mInsert; with both null it goes
		/// first.
		/// </summary>
		private void AddIntoComponent( ISqlComponent component )
		{
			if ( null == mInsert )
				AddFirst( component );
			else
				AddAfter( mInsert, component );
		}

		private void AddTableComponent( ISqlComponent component )
		{
			if ( null == mInto )
				AddIntoComponent( component );
			else
				AddAfter( mInto, component );
		}

		private void AddColumnComponent( ISqlComponent component )
		{
			if ( null == mTable )
				AddTableComponent( component );
			else
				AddAfter( mTable, component );
		}

		private void AddValuesComponent( ISqlComponent component )
		{
			if ( null == mColumns )
				AddColumnComponent( component );
			else
				AddAfter( mColumns, component );
		}
		#endregion

		#region Private Constructor Members
		private void InitializeFields()
		{
			mSqlComponents = new KeyedLinkedList<ISqlComponent, CommandData>();
			mSqlBuilder = new SqlTextBuilder();
			mParameters = new ParameterCollection();
		}

		/// <summary>
		/// The site is created by the data factory with this object passed as the container.
		/// </summary>
		private void InitializeComponent()
		{
			SetSqlSite( GetDataFactory().CreateSqlSite( this, null, this ) );
		}

		private void InitializeComponentField( object dataSchema )
		{
			// 初始化容器內各項資料元件
			// Initializing every data components that are placed in the container.
			mInsert = new InsertComponent( this );
			mInto = new IntoComponent( this );
			mTable = new SqlCeInsertTable( dataSchema, this );
			mColumns = new SqlCeInsertColumnCollection( mTable, this );
			mValues = new SqlCeInsertValues( mColumns, this );

			// When a site exists, the table factory is configured for this schema with the site
			// mapper's provider name and connection string.
			if ( null != GetSqlSite() )
			{
				var mapper = GetSqlSite().Mapper;
				GetDataFactory().TableFactory.SetDatabaseProvider(this.mTable.DataSchema, mapper.ProviderName);
				GetDataFactory().TableFactory.SetUpDataProvider(this.mTable.DataSchema, mapper.ConnectionString);
			}
		}

		private void ValidDataSchema( object dataSchema )
		{
			if ( null == dataSchema )
				throw new ArgumentNullException( "dataSchema" );

			// Requires the exact same runtime type; a subclass of the schema type is rejected.
			if ( !mTable.DataSchema.GetType().Equals( dataSchema.GetType() ) )
				throw new ArgumentException( "dataSchema" );
		}
		#endregion
		
		#region Private Values Assignment Members
		/// <summary>
		/// For each selected column, looks up the field by column name on the incoming object,
		/// reads the Column instance from both objects and copies only its Value. Columns null on
		/// either side are skipped.
		/// </summary>
		private void AssignValuesToSchema( object dataSchema )
		{
			ValidDataSchema( dataSchema );

			object obj = mTable.DataSchema;

			var members = GetDataFactory().TableFactory.GetColumnFieldInfos( dataSchema );

			foreach ( Column column in mColumns )
			{
				var field = members[column.Name];
				var colSource = field.FieldInfo.GetValue( dataSchema ) as Column;
				var colTarget = field.FieldInfo.GetValue( obj ) as Column;

				if ( null != colSource && null != colTarget )
				{
					colTarget.Value = colSource.Value;
				}
			}
		}
		#endregion
		
		#region Private Component Operation Members
		private KeyedLinkedListNode<ISqlComponent, CommandData> FindNode( ISqlComponent component )
		{
			return mSqlComponents.FindKey( component );
		}

		/// <summary>
		/// Each add helper inserts the component with a fresh CommandData, gives it a site in this
		/// container and marks the SQL for rebuilding.
		/// </summary>
		private KeyedLinkedListNode<ISqlComponent, CommandData> AddFirst( ISqlComponent component )
		{
			var node = mSqlComponents.AddFirst( component, new CommandData() );
			if ( null != node )
			{
				component.Site = CreateSqlSite( component );
				Changed = true;
			}
			return node;
		}

		private KeyedLinkedListNode<ISqlComponent, CommandData> AddBefore( ISqlComponent component, ISqlComponent addedComponent )
		{
			// Throws ArgumentException when the anchor component is not in the list.
			var node = mSqlComponents.FindKey( component );
			if ( null == node )
				throw new ArgumentException( "component" );

			var result = mSqlComponents.AddBefore( node, addedComponent, new CommandData() );
			if ( null != result )
			{
				addedComponent.Site = CreateSqlSite( addedComponent );
				Changed = true;
			}

			return result;
		}

		private KeyedLinkedListNode<ISqlComponent, CommandData> AddAfter( ISqlComponent component, ISqlComponent addedComponent )
		{
			var node = mSqlComponents.FindKey( component );
			if ( null == node )
				throw new ArgumentException( "component" );

			var result = mSqlComponents.AddAfter( node, addedComponent, new CommandData() );
			if ( null != result )
			{
				addedComponent.Site = CreateSqlSite( addedComponent );
				Changed = true;
			}

			return result;
		}

		private KeyedLinkedListNode<ISqlComponent, CommandData> AddLast( ISqlComponent component )
		{
			var node = mSqlComponents.AddLast( component, new CommandData() );
			if ( null != node )
			{
				component.Site = CreateSqlSite( component );
				Changed = true;
			}
			return node;
		}
		#endregion
	}
}
