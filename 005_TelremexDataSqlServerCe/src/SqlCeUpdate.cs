/*
 * Builds a parameterized SQL UPDATE statement for SQL Server CE from a fixed chain of components
 * and runs it with ExecuteNonQuery. The constructors create five components: update keyword,
 * table, set, columns and where. They land in an ordered keyed linked list through AddComponent,
 * which keeps them in that order and puts any other component after them. Each component's
 * SqlBuilder fills its node's CommandData through RegisterSql and RegisterParameter. The two
 * builders then join those texts and parameters in list order into sqlText and sqlParameters. The
 * Changed flag decides whether a build is redone or the last result is reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Conditions;
using Telremex.Data.SqlServerCe.Tables;


namespace Telremex.Data.SqlServerCe
{
	/// <summary>
	/// SQL Update 语句操作类。
	/// </summary>
	public sealed class SqlCeUpdate : Update
	{
		/// <summary>
		/// Parameters of all components, joined in list order by the builders and attached to the
		/// command on each Execute.
		/// </summary>
		private ParameterCollection sqlParameters;

		/// <summary>
		/// Full statement text, joined from each node's SqlText in list order.
		/// </summary>
		private SqlTextBuilder sqlText;

		// 存放 SQL 语句内容组件的（有序）字典。
		private KeyedLinkedList<ISqlComponent, CommandData> sqlComponents;

		/// <summary>
		/// Any change through SetProviderVersion sets Changed, so the next build regenerates the
		/// SQL.
		/// </summary>
		private SqlServerCeVersion providerVersion;

		/// <summary>
		/// This field and the four below each hold at most one instance. AddComponent throws if a
		/// different instance of the same type is added, and RemoveComponent refuses to remove
		/// them.
		/// </summary>
		private UpdateComponent updateComponent;

		private SqlCeUpdateTable tableComponent;

		private SetComponent setComponent;

		private SqlCeUpdateColumnCollection columnsComponent;

		private SqlCeUpdateWhere whereComponent;


		/// <summary>
		/// 获取 Table 组件。
		/// </summary>
		/// <value>The table component.</value>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public SqlCeUpdateTable Table
		{
			get
			{
				// Returns the same object as the tableComponent field, cast through the protected
				// getter.
				return this.GetTableComponent() as SqlCeUpdateTable;
			}
		}

		/// <summary>
		/// 获取 Columns 组件。
		/// </summary>
		/// <value>The columns component.</value>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public SqlCeUpdateColumnCollection Columns
		{
			get
			{
				return this.GetColumns() as SqlCeUpdateColumnCollection;
			}
		}

		/// <summary>
		/// 获取 Where 组件。
		/// </summary>
		/// <value>The where component.</value>
		public SqlCeUpdateWhere Where
		{
			get
			{
				return this.GetWhere() as SqlCeUpdateWhere;
			}
		}


		/// <summary>
		/// 初始化 Telremex.Data.SqlServerCe.SqlCeUpdate 类的新实例。
		/// </summary>
		/// <param name="dataSchema">要返回数据的类型信息对象。</param>
		public SqlCeUpdate(object dataSchema)
			: this(dataSchema, SqlServerCeVersion.SSCE3_5)
		{ }

		/// <summary>
		/// 初始化 Telremex.Data.SqlServerCe.SqlCeUpdate 类的新实例。
		/// </summary>
		/// <param name="dataSchema">要返回数据的类型信息对象。</param>
		/// <param name="version">SQL Server CE 版本。</param>
		public SqlCeUpdate(object dataSchema, SqlServerCeVersion version)
		{
			// InitializeComponent must run first because the list and builders it creates are used
			// by every later step. The site must exist before InitializeSubComponents, which reads
			// GetSqlSite. This overload always uses version SSCE3_5.
			this.InitializeComponent();
			this.SetProviderVersion(version);
			this.InitializeSqlSite();
			this.InitializeSubComponents(dataSchema);
		}

		/// <summary>
		/// 初始化 Telremex.Data.SqlServerCe.SqlCeUpdate 类的新实例。
		/// </summary>
		/// <param name="dataSchema">要返回数据的类型信息对象。</param>
		/// <param name="version">SQL Server CE 版本。</param>
		/// <param name="connectionString">连接字符串。</param>
		public SqlCeUpdate(object dataSchema, SqlServerCeVersion version, string connectionString)
		{
			this.InitializeComponent();
			this.SetProviderVersion(version);
			// Same order as the two-argument constructor, with the connection string set before
			// the site and subcomponents are built.
			this.SetConnectionString(connectionString);
			this.InitializeSqlSite();
			this.InitializeSubComponents(dataSchema);
		}


		/// <summary>
		/// 指定 SQL Update 语句的 Column 组件为 *。
		/// </summary>
		/// <returns></returns>
		public SqlCeUpdate AllColumns()
		{
			// Returns this so calls can be chained, as Column does.
			this.columnsComponent.All();

			return this;
		}

		/// <summary>
		/// 指定 SQL Update 语句的 Column 组件。
		/// </summary>
		/// <param name="cols">字段片段列表。</param>
		/// <returns></returns>
		public SqlCeUpdate Column(params Column[] cols)
		{
			this.columnsComponent.AddRange(cols);

			return this;
		}


		/// <summary>
		/// 执行 Update 语句并返回受影响的行数。
		/// </summary>
		/// <returns>受影响的行数。</returns>
		public override int Execute()
		{
			// Checked before any build, so a missing connection string fails before any SQL is
			// generated.
			if (String.IsNullOrEmpty(this.ConnectionString))
			{
				ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
			}

			// Stays -1 unless ExecuteNonQuery actually runs.
			int result = -1;

			// An empty column list is filled through LoadAllColumns before the statement is built.
			if (((IColumnCollection)this.columnsComponent).Count < 1)
			{
				this.columnsComponent.LoadAllColumns();
			}

			// MapperSqlBuilder rebuilds only when Changed is set; otherwise the previous sqlText
			// and sqlParameters are reused as they are.
			if (this.MapperSqlBuilder())
			{
				using (SqlCeConnection connection = new SqlCeConnection(this.ConnectionString))
				{
					using (SqlCeCommand command = new SqlCeCommand(this.sqlText.ToString(), connection))
					{
						try
						{
							// The parameter objects are owned by sqlParameters and reused across
							// calls, so they are attached fresh to each new command.
							foreach (IDataParameter parameter in this.sqlParameters)
							{
								command.Parameters.Add(parameter);
							}

							// A newly constructed connection is closed, so this opens it before
							// the command runs.
							if (connection.State == ConnectionState.Closed)
							{
								connection.Open();
							}

							result = command.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							ExceptionHelper.ThrowExecuteFailed(ex);
						}
						finally
						{
							// Detaches the shared parameter objects from this command, even on
							// failure, because sqlParameters keeps them for the next Execute.
							command.Parameters.Clear();
						}
					}
				}
			}
			else
			{
				ExceptionHelper.ThrowSqlBuildFailed();
			}

			return result;
		}

		// 使用指定数据对象的字段值执行 Update 语句。
		internal int Execute(object data)
		{
			// Columns are loaded here as well as in Execute because SetColumnValues iterates
			// columnsComponent, and an empty list would copy no values.
			if (((IColumnCollection)this.columnsComponent).Count < 1)
			{
				this.columnsComponent.LoadAllColumns();
			}

			this.SetColumnValues(data);

			return this.Execute();
		}


		#region SqlComponent Abstract Methods

		/// <summary>
		/// 使用工厂类构造组件。
		/// </summary>
		/// <returns></returns>
		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		/// <summary>
		/// 使用工厂类获取 ProviderName。
		/// </summary>
		/// <returns>指示数据提供程序的值。</returns>
		protected override ProviderName GetProviderName()
		{
			return ProviderName.SqlServerCe;
		}

		/// <summary>
		/// 使用工厂类构造组件。
		/// </summary>
		/// <returns>指示提供程序版本的值。</returns>
		protected override object GetProviderVersion()
		{
			return this.providerVersion;
		}

		/// <summary>
		/// 获取组件集合。
		/// </summary>
		/// <returns>指定组件的集合。</returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Copies the keys into a new array in list order, so later additions or removals do
			// not change the returned collection.
			ISqlComponent[] components = new ISqlComponent[this.sqlComponents.Count];

			this.sqlComponents.Keys.CopyTo(components, 0);

			return new SqlComponentCollection(components);
		}

		/// <summary>
		/// 指示包含是否在容器中设置了指定的组件。
		/// </summary>
		/// <param name="component">ISqlComponent 统一建模语言 (UML) 构造。</param>
		/// <returns>如果包含容器中设置了指定的组件，则为 true；否则为 false。</returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.sqlComponents.ContainsKey(component);
		}

		/// <summary>
		/// 从 System.ComponentModel.Collections.IList 中移除指定的组件。
		/// </summary>
		/// <param name="component">ISqlComponent 统一建模语言 (UML) 构造。</param>
		/// <returns>如果元素被成功地移除，则为 true；否则为 false。该方法在此处也会同时返回 false，如果组件没有包含在 IList 集合中。</returns>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;

			// The five fixed components cannot be removed; only components appended through
			// AddComponentLast can be.
			if (component != null && (component == this.updateComponent || component == this.tableComponent
				|| component == this.setComponent || component == this.columnsComponent || component == this.whereComponent))
			{
				ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
			}
			else
			{
				result = this.sqlComponents.Remove(component);
			}

			if (result)
			{
				// Detaches the removed component from this container, and Changed forces the SQL
				// to be rebuilt without it.
				if (component.Site != null)
				{
					component.Site = null;
				}

				this.Changed = true;
			}

			return result;
		}

		/// <summary>
		/// 向 sqlComponents 中注册对应组件的 SQL 语句。
		/// </summary>
		/// <param name="component">ISqlComponent 统一建模语言 (UML) 构造。</param>
		/// <param name="sql">SQL 语句内容。</param>
		/// <returns>如果注册成功，则为 true；否则为 false。该方法在此处也会同时返回 false，如果组件没有包含在 IList 集合中。</returns>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = false;

			// Only components already in the list can register SQL; for any other component this
			// returns false and stores nothing.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.FindKey(component);

			if (node != null)
			{
				if (node.Value == null)
				{
					node.Value = new CommandData();
				}

				node.Value.SqlText = sql;
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 向 sqlComponents 中注册对应组件的参数（数组）。
		/// </summary>
		/// <param name="component">ISqlComponent 统一建模语言 (UML) 构造。</param>
		/// <param name="parameters">参数（数组）。</param>
		/// <returns>如果注册成功，则为 true；否则为 false。该方法在此处也会同时返回 false，如果组件没有包含在 IList 集合中。</returns>
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = false;

			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.FindKey(component);

			if (node != null)
			{
				if (node.Value == null)
				{
					node.Value = new CommandData();
				}

				// Replaces the node's earlier parameters instead of appending, so repeated builds
				// of a component do not accumulate duplicates.
				node.Value.Parameters.Clear();
				node.Value.Parameters.AddRange(parameters);
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 添加组件到 sqlComponents 中。
		/// </summary>
		/// <param name="component">ISqlComponent 统一建模语言 (UML) 构造。</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// Each of the five known types follows the same rule. If it is the instance already
			// held, it is re-inserted only when it has no site or is sited in another container.
			// If it is a new instance while one is held, ComponentExists is thrown. Otherwise the
			// field is assigned first, so later inserts can anchor on it, and the component is
			// placed at its fixed position.
			if (component is UpdateComponent)
			{
				if (component == this.updateComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						this.AddComponentFirst(component);
					}
				}
				else
				{
					if (this.updateComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.updateComponent = component as UpdateComponent;

					this.AddComponentFirst(component);
				}

			}
			else if (component is SqlCeUpdateTable)
			{
				if (component == this.tableComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						this.AddTableComponent(component);
					}
				}
				else
				{
					if (this.tableComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.tableComponent = component as SqlCeUpdateTable;

					this.AddTableComponent(component);
				}

			}
			else if (component is SetComponent)
			{
				if (component == this.setComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						this.AddSetComponent(component);
					}
				}
				else
				{
					if (this.setComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.setComponent = component as SetComponent;

					this.AddSetComponent(component);
				}
			}
			else if (component is SqlCeUpdateColumnCollection)
			{
				if (component == this.columnsComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						this.AddColumnsComponent(component);
					}
				}
				else
				{
					if (this.columnsComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.columnsComponent = component as SqlCeUpdateColumnCollection;

					this.AddColumnsComponent(component);
				}
			}
			else if (component is SqlCeUpdateWhere)
			{
				if (component == this.whereComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						this.AddWhereComponent(component);
					}
				}
				else
				{
					if (this.whereComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.whereComponent = component as SqlCeUpdateWhere;

					this.AddWhereComponent(component);
				}
			}
			else
			{
				// Any other component goes after the five fixed ones, so its SQL is appended at
				// the end of the statement.
				this.AddComponentLast(component);
			}
		}

		/// <summary>
		/// 设置提供程序版本。
		/// </summary>
		/// <param name="value">指示提供程序版本的值。</param>
		protected override void SetProviderVersion(object value)
		{
			// Unboxing throws InvalidCastException if value is not a SqlServerCeVersion. Changed
			// is set only when the version really differs.
			SqlServerCeVersion version = (SqlServerCeVersion)value;

			if (this.providerVersion != version)
			{
				this.providerVersion = version;
				base.Changed = true;
			}
		}

		#endregion // SqlComponent Abstract Methods


		#region Overrides

		/// <summary>
		/// 获取 Columns 组件。
		/// </summary>
		/// <returns>Columns 组件。</returns>
		protected override UpdateColumnCollection GetColumns()
		{
			return this.columnsComponent;
		}

		/// <summary>
		/// 获取 Table 组件。
		/// </summary>
		/// <returns>Table 组件。</returns>
		protected override TableComponent GetTableComponent()
		{
			return this.tableComponent;
		}

		/// <summary>
		/// 获取 Where 组件。
		/// </summary>
		/// <returns>Where 组件。</returns>
		protected override Where GetWhere()
		{
			return this.whereComponent;
		}

		#endregion // Overrides


		#region Private Methods

		// 返回创建该组件的强类型 KeyedLinkedListNode<ISqlComponent, CommandData>。
		private KeyedLinkedListNode<ISqlComponent, CommandData> FindComponent(ISqlComponent key)
		{
			return this.sqlComponents.FindKey(key);
		}

		// 在头部添加组件。
		private KeyedLinkedListNode<ISqlComponent, CommandData> AddComponentFirst(ISqlComponent component)
		{
			// Every node starts with an empty CommandData that RegisterSql and RegisterParameter
			// fill later. A site is created and Changed is set only when the list returned a node.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.AddFirst(component, new CommandData());
			if (node != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return node;
		}

		// 在指定组件之后添加组件。
		private KeyedLinkedListNode<ISqlComponent, CommandData> AddComponentAfter(ISqlComponent component, ISqlComponent key)
		{
			// Throws ComponentNotFound if the anchor component is not in the list.
			KeyedLinkedListNode<ISqlComponent, CommandData> keyNode = this.sqlComponents.FindKey(key);
			if (keyNode == null)
			{
				ExceptionHelper.ThrowComponentNotFound(key);
			}

			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.AddAfter(keyNode, component, new CommandData());
			if (node != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return node;
		}

		// 在指定组件之前添加组件。
		private KeyedLinkedListNode<ISqlComponent, CommandData> AddComponentBefore(ISqlComponent component, ISqlComponent key)
		{
			KeyedLinkedListNode<ISqlComponent, CommandData> keyNode = this.sqlComponents.FindKey(key);
			if (keyNode == null)
			{
				ExceptionHelper.ThrowComponentNotFound(key);
			}

			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.AddBefore(keyNode, component, new CommandData());
			if (node != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return node;
		}

		// 在集尾添加组件。
		private KeyedLinkedListNode<ISqlComponent, CommandData> AddComponentLast(ISqlComponent component)
		{
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.sqlComponents.AddLast(component, new CommandData());
			if (node != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return node;
		}

		// 在 Update 组件之后添加 Table 组件。
		private void AddTableComponent(ISqlComponent component)
		{
			// Each AddXComponent helper falls back to the previous helper when its anchor is null.
			// For example, a where component added while columns, set, table and update are all
			// null ends in AddComponentFirst.
			if (this.updateComponent == null)
			{
				this.AddComponentFirst(component);
				return;
			}

			this.AddComponentAfter(component, this.updateComponent);
		}

		// 在 Table 组件之后添加 Set 组件。
		private void AddSetComponent(ISqlComponent component)
		{
			if (this.tableComponent == null)
			{
				this.AddTableComponent(component);
				return;
			}

			this.AddComponentAfter(component, this.tableComponent);
		}

		// 在 Set 组件之后添加 Columns 组件。
		private void AddColumnsComponent(ISqlComponent component)
		{
			if (this.setComponent == null)
			{
				this.AddSetComponent(component);
				return;
			}

			this.AddComponentAfter(component, this.setComponent);
		}

		// 在 Columns 组件之后添加 Where 组件。
		private void AddWhereComponent(ISqlComponent component)
		{
			if (this.columnsComponent == null)
			{
				this.AddColumnsComponent(component);
				return;
			}

			this.AddComponentAfter(component, this.columnsComponent);
		}

		// 建立内部组件。
		private void InitializeSubComponents(object dataSchema)
		{
			// The components are built in statement order, and each constructor is expected to
			// register itself through AddComponent. The columns and where components receive
			// this.tableComponent, which is assigned only in AddComponent, so the table's
			// construction must register before those two lines run.
			new UpdateComponent(this);
			new SqlCeUpdateTable(dataSchema, this);
			new SetComponent(this);
			new SqlCeUpdateColumnCollection(this.tableComponent, this);
			new SqlCeUpdateWhere(this.tableComponent, this);

			if (this.GetSqlSite() != null)
			{
				// Passes the site's mapper provider name and connection string to the TableFactory
				// for this data schema.
				ISqlMapper mapper = this.GetSqlSite().Mapper;
				this.GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
				this.GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
			}
		}

		/// <summary>
		/// Creates the component list, text builder and parameter collection that AddComponent, the
		/// builders and Execute all use.
		/// </summary>
		private void InitializeComponent()
		{
			this.sqlComponents = new KeyedLinkedList<ISqlComponent, CommandData>();
			this.sqlText = new SqlTextBuilder();
			this.sqlParameters = new ParameterCollection();
		}

		// 创建本实例的 SqlSite。
		private void InitializeSqlSite()
		{
			// Creates the site with this instance as its container; AddComponentFirst and the
			// other insert helpers give each component its own site through CreateSqlSite.
			this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
		}

		// 将数据对象的字段值复制到数据架构的对应字段中。
		private void SetColumnValues(object data)
		{
			// Rejects null data and data whose type is not exactly the schema's type.
			this.ValidateData(data);

			object dataSchema = this.tableComponent.DataSchema;
			// Field infos are keyed by column name; the indexer below throws KeyNotFoundException
			// for a column name that has no matching field.
			Dictionary<string, ColumnFieldInfo> fieldInfos = this.GetDataFactory().TableFactory.GetColumnFieldInfos(data);

			ColumnFieldInfo fieldInfo = null;
			Column dataColumn = null;
			Column schemaColumn = null;

			foreach (Column column in this.columnsComponent)
			{
				fieldInfo = fieldInfos[column.Name];
				// Reads the Column object from the same field on both objects and copies only its
				// Value into the schema's column. For example, if data's column holds 5, the
				// schema's column now holds 5, and the SQL built from the schema carries that
				// value.
				dataColumn = fieldInfo.FieldInfo.GetValue(data) as Column;
				schemaColumn = fieldInfo.FieldInfo.GetValue(dataSchema) as Column;

				if (dataColumn != null && schemaColumn != null)
				{
					schemaColumn.Value = dataColumn.Value;
				}
			}
		}

		// 检查数据对象是否与数据架构的类型一致。
		private void ValidateData(object data)
		{
			if (data == null)
			{
				ExceptionHelper.ThrowArgumentNull("data");
			}

			// Requires exact type equality, so an instance of a derived type is rejected as well.
			if (!this.tableComponent.DataSchema.GetType().Equals(data.GetType()))
			{
				ExceptionHelper.ThrowTypeMismatch("data", data);
			}
		}

		#endregion Private Methods


		#region Sql Builders

		/// <summary>
		/// 构造单项式 SQL 语句。
		/// </summary>
		/// <returns>如果成功则为 true；否则为 false。</returns>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			// When nothing has changed, this returns true and keeps the text and parameters from
			// the last build.
			if (base.Changed)
			{
				this.sqlText.Clear();
				this.sqlParameters.Clear();

				// 构造 SQL 和参数。
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents)
				{
					// Runs every component's SqlBuilder in list order and stops at the first
					// failure. An empty list leaves result false.
					result = node.Key.SqlBuilder();

					if (!result)
					{
						break;
					}
				}

				if (result)
				{
					ISqlContainer container = this.GetSqlContainer();

					// List order is statement order: update keyword, table, set, columns, where,
					// then any extra components. Empty texts and null parameter lists are skipped.
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents)
					{
						if (!String.IsNullOrEmpty(node.Value.SqlText))
						{
							this.sqlText.Add(node.Value.SqlText);
						}

						if (node.Value.Parameters != null)
						{
							this.sqlParameters.AddRange(node.Value.Parameters);
						}
					}

					// 将数据注册到容器中。
					if (container != null)
					{
						// Registers the whole statement and its parameters with the enclosing
						// container, with this instance as the component.
						container.RegisterSql(this, this.sqlText.ToString());
						container.RegisterParameter(this, this.sqlParameters.ToArray());
					}
				}

				// On failure Changed stays true, so the next call tries again. Because sqlText was
				// already cleared above, a failed build leaves it empty.
				base.Changed = !result;
			}
			else
			{
				result = true;
			}

			return result;
		}
		
		/// <summary>
		/// 构造对象关系映射器 Mapper 的 SQL 语句片段。
		/// </summary>
		/// <returns>如果成功则为 true；否则为 false。</returns>
		protected override bool MapperSqlBuilder()
		{
			bool result = false;

			// Follows the same steps as ComponentSqlBuilder but registers nothing with a
			// container. Execute uses this builder and reads its result from sqlText and
			// sqlParameters.
			if (base.Changed)
			{
				this.sqlText.Clear();
				this.sqlParameters.Clear();

				// 构造 SQL 和参数。
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents)
				{
					result = node.Key.SqlBuilder();

					if (!result)
					{
						break;
					}
				}

				if (result)
				{
					// 构造 SQL 和参数。
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.sqlComponents)
					{
						if (!String.IsNullOrEmpty(node.Value.SqlText))
						{
							this.sqlText.Add(node.Value.SqlText);
						}

						if (node.Value.Parameters != null)
						{
							this.sqlParameters.AddRange(node.Value.Parameters);
						}
					}
				}

				// Changed is cleared only after a successful build, so Execute reuses this text
				// until a component or the version changes it again.
				base.Changed = !result;
			}
			else
			{
				result = true;
			}

			return result;
		}

		#endregion

	}
}
