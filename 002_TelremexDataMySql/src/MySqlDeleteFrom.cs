/*
 * Builds and runs a MySQL DELETE statement out of separate clause components: DELETE, the optional
 * LOW_PRIORITY, QUICK and IGNORE modifiers, FROM, the target table, WHERE, ORDER BY and LIMIT.
 * Components enter through AddComponent, which keeps one field per clause. It inserts each one
 * into the keyed linked list _sqlComponent right after the nearest earlier clause that exists, so
 * list order is SQL order. RegisterSql and RegisterParameter record each component's SQL text and
 * parameters on its own list node. The two builder methods join those nodes in order into
 * _tokensBuilder and _sqlParameters, and Execute runs the result over a new MySqlConnection. Any
 * change to the list or the version sets Changed, which makes the next build redo the text.
 */
namespace Telremex.Data.MySql
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;

	using global::MySql.Data.MySqlClient;

	using Telremex.Collections.Generic;
	using Telremex.Errors;

	using Telremex.Data.Common;
	using Telremex.Data.MySql.Common;
	using Telremex.Data.MySql.Conditions;
	using Telremex.Data.MySql.Options;
	using Telremex.Data.MySql.Orders;
	using Telremex.Data.MySql.Tables;


	/// <summary>
	/// 表示一个实现了 MySql 的 DELETE FROM 语句。
	/// </summary>
	public sealed class MySqlDeleteFrom : DeleteFrom, IValidation
	{
		// Section: Fields

		#region Fields

		private bool _isValid = false;

		/// <summary>
		/// One field per clause. AddComponent sets them, and RemoveComponent clears only the four
		/// optional ones (LOW_PRIORITY, QUICK, IGNORE, LIMIT), because the other five cannot be
		/// removed.
		/// </summary>
		private DeleteComponent _deleteComponent = null;
		private FromComponent _fromComponent = null;
		private MySqlLowPriority _lowPriorityComponent = null;
		private MySqlQuick _quickComponent = null;
		private MySqlIgnore _ignoreComponent = null;
		private MySqlDeleteTable _deleteTable = null;
		private MySqlDeleteFromWhere _deleteFromWhere = null;
		private MySqlDeleteFromOrderBy _deleteFromOrderBy = null;
		private MySqlLimit _limitComponent = null;

		/// <summary>
		/// Defaults to MySql5_6. SetProviderVersion changes it and marks the statement Changed only
		/// when the value differs.
		/// </summary>
		private MySqlVersion _ProviderVersion = MySqlVersion.MySql5_6;
		/// <summary>
		/// _sqlParameters and _tokensBuilder hold the output of the last successful build. While
		/// Changed stays false the builders leave them as they are, so Execute reuses the same text
		/// and parameter objects.
		/// </summary>
		private ParameterCollection _sqlParameters = null;
		private SqlTextBuilder _tokensBuilder = null;
		/// <summary>
		/// Keys are the registered components and values hold their rendered SQL and parameters.
		/// The node order is the order in which text is joined into the statement.
		/// </summary>
		private KeyedLinkedList<ISqlComponent, CommandData> _sqlComponent = null;

		#endregion

		// Section: Properties

		#region Properties

		/// <summary>
		/// 表示 DELETE 操作的表。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MySqlDeleteTable Table
		{
			get
			{
				// Reads _deleteTable through GetTableComponent, so it is null only until a table
				// has been registered.
				return this.GetTableComponent() as MySqlDeleteTable;
			}
		}

		/// <summary>
		/// 表示 DELETE 操作的条件。
		/// </summary>
		public MySqlDeleteFromWhere Where
		{
			get
			{
				// Reads _deleteFromWhere through GetWhere, so it is null only until a WHERE has
				// been registered.
				return this.GetWhere() as MySqlDeleteFromWhere;
			}
		}

		/// <summary>
		/// 表示影响执行结果的排序规则。
		/// </summary>
		public MySqlDeleteFromOrderBy Order
		{
			get
			{
				return this._deleteFromOrderBy;
			}
		}

		#endregion

		// Section: Constructors

		#region Constructors

		/// <overloads>
		/// 初始化 Telremex.Data.MySql.MySqlDeleteFrom 类的新实例。
		/// </overloads>

		/// <summary>
		/// 初始化 Telremex.Data.MySql.MySqlDeleteFrom 类的新实例，该实例使用指定的数据库对象描述符。
		/// </summary>
		/// <param name="dataSchema">数据库对象描述符。</param>
		public MySqlDeleteFrom(Object dataSchema)
			: this(dataSchema, MySqlVersion.MySql5_6)
		{
		}

		/// <summary>
		/// 初始化 Telremex.Data.MySql.MySqlDeleteFrom 类的新实例，该实例使用指定的数据库对象描述符、数据库版本。
		/// </summary>
		/// <param name="dataSchema">数据库对象描述符。</param>
		/// <param name="version">数据库版本。</param>
		public MySqlDeleteFrom(Object dataSchema, MySqlVersion version)
		{
			// InitializeField must run first, because the list, text builder and parameter
			// collection it creates are used by every registration and build step that follows.
			this.InitializeField();

			// Set MySql version.
			this.SetProviderVersion(version);

			// Generate DELETE components.
			this.InitializeComponent();
			// InitializeComponent has to come before this, because InitializeTable reads
			// GetSqlSite() to reach the mapper when it updates related tables.
			this.InitializeTable(dataSchema);
		}

		/// <summary>
		/// 初始化 Telremex.Data.MySql.MySqlDeleteFrom 类的新实例，该实例使用指定的数据库对象描述符、数据库版本和连接字符串。
		/// </summary>
		/// <param name="dataSchema">数据库对象描述符。</param>
		/// <param name="version">数据库版本。</param>
		/// <param name="connectionString">数据库连接字符串。</param>
		public MySqlDeleteFrom(Object dataSchema, MySqlVersion version, String connectionString)
		{
			// Same steps as the two-argument constructor, plus SetConnectionString, which Execute
			// later requires to be non-empty.
			this.InitializeField();

			// Set MySql version.
			this.SetProviderVersion(version);

			// Set connection string.
			this.SetConnectionString(connectionString);

			// Generate DELETE components.
			this.InitializeComponent();
			this.InitializeTable(dataSchema);
		}

		#endregion

		// Section: Methods

		#region Methods

		/// <summary>
		/// 将 DELETE FROM 语句设置为低优先规则 DELETE FROM。
		/// </summary>
		/// <returns>当前 <see cref="Telremex.Data.MySql.MySqlDeleteFrom" /> 类的新实例。</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MySqlDeleteFrom LowPriority()
		{
			// The object is not kept here. AddComponent is where _lowPriorityComponent is set, and
			// it removes any earlier LOW_PRIORITY first, so repeated calls leave only one. Returns
			// this same instance so calls chain, e.g. LowPriority().Quick().Limit(10).
			new MySqlLowPriority(this);

			return this;
		}

		/// <summary>
		/// 将 DELETE FROM 语句设置为快速 DELETE FROM。
		/// </summary>
		/// <returns>当前 <see cref="Telremex.Data.MySql.MySqlDeleteFrom" /> 类的新实例。</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MySqlDeleteFrom Quick()
		{
			// Placed after LOW_PRIORITY if present, otherwise right after DELETE. This way the
			// modifiers come out as LOW_PRIORITY QUICK IGNORE whichever method is called first.
			new MySqlQuick(this);

			return this;
		}

		/// <summary>
		/// 将 DELETE FROM 语句设置为忽略错误 DELETE FROM。
		/// </summary>
		/// <returns>当前 <see cref="Telremex.Data.MySql.MySqlDeleteFrom" /> 类的新实例。</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MySqlDeleteFrom Ignore()
		{
			// Inserted after QUICK, or after LOW_PRIORITY or DELETE when the earlier modifiers are
			// absent.
			new MySqlIgnore(this);

			return this;
		}

		/// <summary>
		/// 设置 DELETE FROM 语句的 LIMIT 子句。
		/// </summary>
		/// <param name="rowCount">要删除的行数。</param>
		/// <returns>当前 <see cref="Telremex.Data.MySql.MySqlDeleteFrom" /> 类的新实例。</returns>
		public MySqlDeleteFrom Limit(UInt32 rowCount)
		{
			// The starting row is fixed at 0, so only a row count is set; e.g. Limit(10) gives
			// StartingRow 0 and RowCount 10. A later call replaces the earlier LIMIT in
			// AddComponent.
			new MySqlLimit(0, rowCount, this, false);

			return this;
		}

		/// <summary>
		/// 通过数据源执行 DELETE FROM 语句。
		/// </summary>
		/// <returns>受影响的行数。</returns>
		public override Int32 Execute()
		{
			// Checked before building, so a missing connection string fails without touching the
			// component list.
			if(String.IsNullOrEmpty(this.ConnectionString))
			{
				ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
			}

			// Stays -1 unless ExecuteNonQuery returns.
			Int32 result = -1;

			// MapperSqlBuilder reuses the last text when nothing changed. It returns false when a
			// component fails to render or the list is empty.
			if(this.MapperSqlBuilder())
			{
				// A new connection and command are made on every call and disposed by the using
				// blocks.
				using(MySqlConnection conection = new MySqlConnection(this.ConnectionString))
				{
					using(MySqlCommand command = new MySqlCommand(this._tokensBuilder.ToString(), conection))
					{
						// Sets command parameters.
						try
						{
							// These parameter objects stay in _sqlParameters for later calls,
							// which is why the finally block clears them from this command before
							// it is disposed.
							foreach(IDataParameter i in this._sqlParameters)
							{
								command.Parameters.Add(i);
							}

							// Open connection.
							if(conection.State == ConnectionState.Closed)
							{
								// A newly created connection starts Closed, so it is opened here
								// before executing.
								conection.Open();
							}

							// Executes command.
							result = command.ExecuteNonQuery();

						}
						catch(Exception ex)
						{
							// Any failure in adding parameters, opening or executing is handed to
							// ExceptionHelper.ThrowExecuteFailed along with the original
							// exception.
							ExceptionHelper.ThrowExecuteFailed(ex);
						}
						finally
						{
							// Remove command parameters.
							command.Parameters.Clear();
						}
					}
				}
			}
			else
			{
				// Reached when MapperSqlBuilder returns false.
				ExceptionHelper.ThrowSqlBuildFailed();
			}

			return result;
		}

		#endregion

		// Section: Methods : Override

		#region Methods : Override

		/// <summary>
		/// 获取 Telremex.Data.Common.DataFactory 实例。
		/// </summary>
		/// <returns>Telremex.Data.Common.DataFactory 实例。</returns>
		protected override DataFactory GetDataFactory()
		{
			// This factory creates the site in InitializeComponent and supplies TableFactory in
			// InitializeTable.
			return MySqlDataFactory.Instance;
		}

		/// <summary>
		/// 获取 SqlComponentCollection 实例。
		/// </summary>
		/// <returns>SqlComponentCollection 实例。</returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// The array has one extra slot for LIMIT only when a LIMIT exists that is not already
			// among the keys.
			ISqlComponent[] components = new ISqlComponent[this._limitComponent != null && !this._sqlComponent.ContainsKey(this._limitComponent) ? this._sqlComponent.Count + 1 : this._sqlComponent.Count];

			this._sqlComponent.Keys.CopyTo(components, 0);

			// Example: with 8 registered keys and a LIMIT not among them, the array has 9 slots
			// and LIMIT goes at index 8, after the copied keys.
			if(components.Length > this._sqlComponent.Count)
			{
				components[this._sqlComponent.Count] = this._limitComponent;
			}

			return new SqlComponentCollection(components);
		}

		/// <summary>
		/// 获取供应程序标识。
		/// </summary>
		/// <returns>供应程序标识。</returns>
		protected override ProviderName GetProviderName()
		{
			return ProviderName.MySql;
		}

		/// <summary>
		/// 获取数据库版本。
		/// </summary>
		/// <returns>数据库版本。</returns>
		protected override Object GetProviderVersion()
		{
			return this._ProviderVersion;
		}

		/// <summary>
		/// 获取待删除的表。
		/// </summary>
		/// <returns>待删除的表。</returns>
		protected override TableComponent GetTableComponent()
		{
			return this._deleteTable;
		}

		/// <summary>
		/// 获取 DELETE 操作的查询条件。
		/// </summary>
		/// <returns>DELETE 操作的查询条件。</returns>
		protected override Where GetWhere()
		{
			return this._deleteFromWhere;
		}

		/// <summary>
		/// 设置数据库版本。
		/// </summary>
		/// <param name="value">数据库版本。</param>
		protected override void SetProviderVersion(Object value)
		{
			// The value is cast directly, so an object of another type fails with an invalid cast.
			MySqlVersion version = (MySqlVersion)value;

			if(this._ProviderVersion != version)
			{
				this._ProviderVersion = version;
				// Only a real change marks Changed, so setting the same version again does not
				// force a rebuild.
				this.Changed = true;
			}
		}

		/// <summary>
		/// 将组件添加到集合中。
		/// </summary>
		/// <param name="component">组件。</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// Each known clause type has its own branch. Adding the instance already held only
			// re-registers it when its site is missing or belongs to another container. DELETE,
			// FROM, table, WHERE and ORDER BY are single, so a second, different instance throws.
			// LOW_PRIORITY, QUICK, IGNORE and LIMIT replace the one already held.
			if(component is DeleteComponent)
			{
				if(component == this._deleteComponent)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						// Re-registered at the front of the list, where DELETE belongs.
						this.RegisterComponent(component);
					}
				}
				else
				{
					if(this._deleteComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this._deleteComponent = component as DeleteComponent;

					this.RegisterComponent(component);
				}
			}
			else if(component is MySqlLowPriority)
			{
				if(component == this._lowPriorityComponent)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeLowPriorityComponent(component);
					}
				}
				else
				{
					if(this._lowPriorityComponent != null)
					{
						// The old modifier is removed first, which also clears its field and site,
						// before the new one is stored.
						this.RemoveComponent(this._lowPriorityComponent);
					}

					this._lowPriorityComponent = component as MySqlLowPriority;

					this.InitializeLowPriorityComponent(component);
				}
			}
			else if(component is MySqlQuick)
			{
				if(component == this._quickComponent)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeQuickComponent(component);
					}
				}
				else
				{
					if(this._quickComponent != null)
					{
						this.RemoveComponent(this._quickComponent);
					}

					this._quickComponent = component as MySqlQuick;

					this.InitializeQuickComponent(component);
				}
			}
			else if(component is MySqlIgnore)
			{
				if(component == this._ignoreComponent)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeIgnoreComponent(component);
					}
				}
				else
				{
					if(this._ignoreComponent != null)
					{
						this.RemoveComponent(this._ignoreComponent);
					}

					this._ignoreComponent = component as MySqlIgnore;

					this.InitializeIgnoreComponent(component);
				}
			}
			else if(component is FromComponent)
			{
				if(component == this._fromComponent)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeFromComponent(component);
					}
				}
				else
				{
					if(this._fromComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this._fromComponent = component as FromComponent;

					this.InitializeFromComponent(component);
				}
			}
			else if(component is MySqlDeleteTable)
			{
				if(component == this._deleteTable)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeDeleteTable(component);

						// After re-registering the table, WHERE and ORDER BY are pointed at it
						// again if they refer to a different table object.
						if(this._deleteFromWhere != null && this._deleteFromWhere.MySqlDeleteTable != this._deleteTable)
						{
							this._deleteFromWhere.MySqlDeleteTable = this._deleteTable;
						}

						if(this._deleteFromOrderBy != null && this._deleteFromOrderBy.Table != this._deleteTable)
						{
							this._deleteFromOrderBy.Table = this._deleteTable;
						}
					}
				}
				else
				{
					if(this._deleteTable != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this._deleteTable = component as MySqlDeleteTable;

					this.InitializeDeleteTable(component);

					// When the table arrives after WHERE or ORDER BY, these lines keep both on the
					// same table object.
					if(this._deleteFromWhere != null)
					{
						this._deleteFromWhere.MySqlDeleteTable = this._deleteTable;
					}

					if(this._deleteFromOrderBy != null)
					{
						this._deleteFromOrderBy.Table = this._deleteTable;
					}
				}
			}
			else if(component is MySqlDeleteFromWhere)
			{
				if(component == this._deleteFromWhere)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeDeleteFromWhere(component);
					}
				}
				else
				{
					if(this._deleteFromWhere != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this._deleteFromWhere = component as MySqlDeleteFromWhere;

					this.InitializeDeleteFromWhere(component);
				}
			}
			else if(component is MySqlDeleteFromOrderBy)
			{
				if(component == this._deleteFromOrderBy)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeDeleteFromOrderBy(component);
					}
				}
				else
				{
					if(this._deleteFromOrderBy != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this._deleteFromOrderBy = component as MySqlDeleteFromOrderBy;

					this.InitializeDeleteFromOrderBy(component);
				}
			}
			else if(component is MySqlLimit)
			{
				if(component == this._limitComponent)
				{
					if(component.Site == null || component.Site.Container != this)
					{
						this.InitializeLimitComponent(component);
					}
				}
				else
				{
					if(this._limitComponent != null)
					{
						this.RemoveComponent(this._limitComponent);
					}

					this._limitComponent = component as MySqlLimit;

					this.InitializeLimitComponent(component);
				}
			}
			else
			{
				// Types without a branch have no fixed slot and are appended after all clauses.
				this.RegisterComponentLast(component);
			}
		}

		/// <summary>
		/// 确定组件是否位于集合中。
		/// </summary>
		/// <param name="component">组件。</param>
		/// <returns>true：该组件位于集合中；false：该组件不在集合中。</returns>
		protected override Boolean ContainsComponent(ISqlComponent component)
		{
			return this._sqlComponent.ContainsKey(component);
		}

		/// <summary>
		/// 从集合中删除组件。
		/// </summary>
		/// <param name="component">组件。</param>
		/// <returns>true：该组件成功地从集合中删除；false：该组件未能从集合中删除。</returns>
		protected override Boolean RemoveComponent(ISqlComponent component)
		{
			Boolean result = false;

			// The five fixed clauses cannot be removed. Only LOW_PRIORITY, QUICK, IGNORE, LIMIT or
			// other added components can be.
			if(component != null && (component == this._deleteComponent || component == this._fromComponent || component == this._deleteTable || component == this._deleteFromWhere || component == this._deleteFromOrderBy))
			{
				ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
			}
			else
			{
				result = this._sqlComponent.Remove(component);
			}

			// If the component is an instance of MySqlLowPriority or MySqlQuick or MySqlIgnore or MySqlLimit.
			if(result)
			{
				// The matching field is cleared only after a successful list removal, so
				// AddComponent's replacement path can then store the new one.
				if(component is MySqlLowPriority)
				{
					this._lowPriorityComponent = null;
				}
				else if(component is MySqlQuick)
				{
					this._quickComponent = null;
				}
				else if(component is MySqlIgnore)
				{
					this._ignoreComponent = null;
				}
				else if(component is MySqlLimit)
				{
					this._limitComponent = null;
				}

				// Removes the site of component.
				if(component.Site != null)
				{
					component.Site = null;
				}

				// Marks Changed so the next build drops the removed clause's text.
				this.Changed = true;
			}
			return result;
		}

		/// <summary>
		/// 注册命令组件的 SQL 语句。
		/// </summary>
		/// <param name="component">SQL 组件。</param>
		/// <param name="sql">SQL 语句。</param>
		/// <returns>true 表示注册成功；false 表示注册失败。</returns>
		protected override Boolean RegisterSql(ISqlComponent component, String sql)
		{
			Boolean result = false;

			// Only a registered component has a node. Any other gets false, and its SQL is not
			// stored.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this._sqlComponent.FindKey(component);

			if(node != null)
			{
				if(node.Value == null)
				{
					// The node's data is created lazily if the node lacks it.
					node.Value = new CommandData();
				}

				// Overwrites the node's text, so a component that renders again replaces its
				// earlier SQL.
				node.Value.SqlText = sql;

				result = true;
			}

			return result;
		}

		/// <summary>
		/// 注册命令组件的参数。
		/// </summary>
		/// <param name="component">SQL 组件。</param>
		/// <param name="parameters">命令参数。</param>
		/// <returns>true 表示注册成功；false 表示注册失败。</returns>
		protected override Boolean RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			Boolean result = false;

			KeyedLinkedListNode<ISqlComponent, CommandData> node = this._sqlComponent.FindKey(component);

			if(node != null)
			{
				if(node.Value == null)
				{
					node.Value = new CommandData();
				}

				// Cleared before AddRange so the node holds only the latest parameters rather than
				// an accumulation from earlier renders.
				node.Value.Parameters.Clear();
				node.Value.Parameters.AddRange(parameters);

				result = true;
			}

			return result;
		}

		/// <summary>
		/// 根据 DELETE FROM 对象的各子句生成 SQL 语句。
		/// </summary>
		/// <returns>成功返回 true，否则返回 false。</returns>
		protected override Boolean ComponentSqlBuilder()
		{
			// Works like MapperSqlBuilder, and also passes the finished text and parameters up to
			// the containing SQL container when there is one.
			Boolean success = false;

			if(this.Changed)
			{
				// Clear the command.
				this._tokensBuilder.Clear();
				this._sqlParameters.Clear();

				// HandlerParameters throws for an invalid LIMIT; otherwise it sets _isValid to
				// true.
				this.HandlerParameters();

				// Generate all components.
				if(this._isValid)
				{
					foreach(KeyedLinkedListNode<ISqlComponent, CommandData> i in this._sqlComponent)
					{
						// Each component renders in list order. The first failure stops the loop
						// and leaves success false, so no text is joined.
						success = i.Key.SqlBuilder();

						if(!success)
						{
							break;
						}
					}
				}

				if(success)
				{
					ISqlContainer container = this.GetSqlContainer();

					// Generate DELETE FROM command.
					foreach(KeyedLinkedListNode<ISqlComponent, CommandData> i in this._sqlComponent)
					{
						// Empty text is skipped, so clauses that rendered nothing add no token.
						if(!String.IsNullOrEmpty(i.Value.SqlText))
						{
							this._tokensBuilder.Add(i.Value.SqlText);
						}

						if(i.Value.Parameters != null)
						{
							// Parameters are joined in the same order as the text, so their order
							// follows their clauses.
							this._sqlParameters.AddRange(i.Value.Parameters);
						}
					}

					if(container != null)
					{
						// The container records the text and parameters with this statement as the
						// component.
						container.RegisterSql(this, this._tokensBuilder.ToString());
						container.RegisterParameter(this, this._sqlParameters.ToArray());
					}
				}

				// Changed is cleared only on success, so a later call after a failure rebuilds.
				this.Changed = !success;
			}
			else
			{
				// Nothing has changed since the last successful build, so the cached text and
				// parameters stand.
				success = true;
			}

			return success;
		}

		/// <summary>
		/// 根据 DELETE FROM 对象的各子句生成 SQL 语句。
		/// </summary>
		/// <returns>成功返回 true，否则返回 false。</returns>
		protected override Boolean MapperSqlBuilder()
		{
			// Used by Execute. Unlike ComponentSqlBuilder, it does not report the result to any
			// container.
			Boolean success = false;

			if(this.Changed)
			{
				// Clear the command.
				this._tokensBuilder.Clear();
				this._sqlParameters.Clear();

				this.HandlerParameters();

				// Generate all components.
				if(this._isValid)
				{
					foreach(KeyedLinkedListNode<ISqlComponent, CommandData> i in this._sqlComponent)
					{
						// If the list is empty the loop never runs and success stays false, which
						// Execute turns into a build failure.
						success = i.Key.SqlBuilder();

						if(!success)
						{
							break;
						}
					}
				}

				if(success)
				{
					// Generate DELETE FROM command.
					foreach(KeyedLinkedListNode<ISqlComponent, CommandData> i in this._sqlComponent)
					{
						if(!String.IsNullOrEmpty(i.Value.SqlText))
						{
							this._tokensBuilder.Add(i.Value.SqlText);
						}

						if(i.Value.Parameters != null)
						{
							this._sqlParameters.AddRange(i.Value.Parameters);
						}
					}
				}

				this.Changed = !success;
			}
			else
			{
				success = true;
			}

			return success;
		}

		#endregion

		// Section: Methods : IValidation

		#region Methods : IValidation

		Boolean IValidation.IsValid
		{
			get
			{
				// False from field initialization until HandlerParameters first completes.
				return this._isValid;
			}
		}

		void IValidation.Validation()
		{
			// Runs the same LIMIT check that both builders run.
			this.HandlerParameters();
		}

		#endregion

		// Section: Methods : Non-public

		#region Methods : Non-public

		void InitializeField()
		{
			this._sqlComponent = new KeyedLinkedList<ISqlComponent, CommandData>();
			this._tokensBuilder = new SqlTextBuilder();
			this._sqlParameters = new ParameterCollection();
		}

		/// <summary>
		/// The site made here is what GetSqlSite returns later in InitializeTable.
		/// </summary>
		void InitializeComponent()
		{
			this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
		}

		void HandlerParameters()
		{
			// Cleared first, so that if the check below throws, IsValid reports false.
			this._isValid = false;

			// Checks the LIMIT parameters.
			if(this._limitComponent != null && this._limitComponent.StartingRow != 0 && this._limitComponent.RowCount < 1)
			{
				// Only a LIMIT with a non-zero starting row is checked; e.g. StartingRow 5 with
				// RowCount 0 throws here. A LIMIT made by Limit() has StartingRow 0, so it passes
				// for any count.
				ExceptionHelper.ThrowArgumentOutOfRange("RowCount", this._limitComponent.RowCount);
			}

			this._isValid = true;
		}

		/// <summary>
		/// Each Initialize* method inserts after the slot just before it in SQL order, and falls
		/// back to the previous method when that slot is empty. Example: with no QUICK or
		/// LOW_PRIORITY, IGNORE passes through InitializeQuickComponent and
		/// InitializeLowPriorityComponent and lands right after DELETE.
		/// </summary>
		void InitializeLowPriorityComponent(ISqlComponent component)
		{
			// With no DELETE, the component goes to the front of the list.
			if(this._deleteComponent == null)
			{
				this.RegisterComponent(component);
			}
			else
			{
				this.RegisterComponent(component, this._deleteComponent);
			}
		}

		void InitializeQuickComponent(ISqlComponent component)
		{
			if(this._lowPriorityComponent == null)
			{
				this.InitializeLowPriorityComponent(component);
			}
			else
			{
				this.RegisterComponent(component, this._lowPriorityComponent);
			}
		}

		void InitializeIgnoreComponent(ISqlComponent component)
		{
			if(this._quickComponent == null)
			{
				this.InitializeQuickComponent(component);
			}
			else
			{
				this.RegisterComponent(component, this._quickComponent);
			}
		}

		void InitializeFromComponent(ISqlComponent component)
		{
			if(this._ignoreComponent == null)
			{
				this.InitializeIgnoreComponent(component);
			}
			else
			{
				this.RegisterComponent(component, this._ignoreComponent);
			}
		}

		/// <summary>
		/// Table goes after FROM, WHERE after table, ORDER BY after WHERE and LIMIT after ORDER BY,
		/// giving DELETE ... FROM table WHERE ORDER BY LIMIT.
		/// </summary>
		void InitializeDeleteTable(ISqlComponent component)
		{
			if(this._fromComponent == null)
			{
				this.InitializeFromComponent(component);
			}
			else
			{
				this.RegisterComponent(component, this._fromComponent);
			}
		}

		void InitializeDeleteFromWhere(ISqlComponent component)
		{
			if(this._deleteTable == null)
			{
				this.InitializeDeleteTable(component);
			}
			else
			{
				this.RegisterComponent(component, this._deleteTable);
			}
		}

		void InitializeDeleteFromOrderBy(ISqlComponent component)
		{
			if(this._deleteFromWhere == null)
			{
				this.InitializeDeleteFromWhere(component);
			}
			else
			{
				this.RegisterComponent(component, this._deleteFromWhere);
			}
		}

		/// <summary>
		/// Once ORDER BY is in the list, LIMIT lands right after it, at the end of the clause
		/// chain.
		/// </summary>
		void InitializeLimitComponent(ISqlComponent component)
		{
			if(this._deleteFromOrderBy == null)
			{
				this.InitializeDeleteFromOrderBy(component);
			}
			else
			{
				this.RegisterComponent(component, this._deleteFromOrderBy);
			}
		}

		/// <summary>
		/// Looks up a component's node, returning null when the component is absent.
		/// </summary>
		KeyedLinkedListNode<ISqlComponent, CommandData> FindComponent(ISqlComponent component)
		{
			return this._sqlComponent.FindKey(component);
		}

		KeyedLinkedListNode<ISqlComponent, CommandData> RegisterComponent(ISqlComponent component)
		{
			// AddFirst puts the component at the head. Site and Changed are set only when the list
			// returned a node.
			KeyedLinkedListNode<ISqlComponent, CommandData> result = this._sqlComponent.AddFirst(component, new CommandData());

			if(result != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return result;
		}

		KeyedLinkedListNode<ISqlComponent, CommandData> RegisterComponent(ISqlComponent component, ISqlComponent anchor)
		{
			// The anchor must already be in the list; otherwise ComponentNotFound is thrown.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this._sqlComponent.FindKey(anchor);

			if(node == null)
			{
				ExceptionHelper.ThrowComponentNotFound(anchor);
			}

			// Inserted immediately after the anchor, so later clauses already in the list keep
			// their place behind it.
			KeyedLinkedListNode<ISqlComponent, CommandData> result = this._sqlComponent.AddAfter(node, component, new CommandData());

			if(result != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return result;
		}

		KeyedLinkedListNode<ISqlComponent, CommandData> RegisterComponentBeforeAnchor(ISqlComponent component, ISqlComponent anchor)
		{
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this._sqlComponent.FindKey(anchor);

			if(node == null)
			{
				ExceptionHelper.ThrowComponentNotFound(anchor);
			}

			// Mirrors the anchored RegisterComponent but inserts immediately before the anchor.
			KeyedLinkedListNode<ISqlComponent, CommandData> result = this._sqlComponent.AddBefore(node, component, new CommandData());

			if(result != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return result;
		}

		KeyedLinkedListNode<ISqlComponent, CommandData> RegisterComponentLast(ISqlComponent component)
		{
			// Appended at the tail, after LIMIT and any other added component.
			KeyedLinkedListNode<ISqlComponent, CommandData> result = this._sqlComponent.AddLast(component, new CommandData());

			if(result != null)
			{
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}

			return result;
		}

		void InitializeTable(Object dataSchema)
		{
			// Creation order matters for placement: the table anchors on FROM, and FROM anchors
			// through the modifier chain on DELETE.
			new DeleteComponent(this);
			new FromComponent(this);

			new MySqlDeleteTable(dataSchema, this);
			// Reads _deleteTable, which only AddComponent assigns, so this depends on the table
			// constructor above having added itself to this statement.
			new MySqlDeleteFromWhere(this._deleteTable, this);
			new MySqlDeleteFromOrderBy(this._deleteTable, this);

			// Skipped when no site was set. Otherwise the mapper's provider name and connection
			// string are passed to TableFactory for the tables related to dataSchema.
			if(this.GetSqlSite() != null)
			{
				ISqlMapper mapper = this.GetSqlSite().Mapper;

				this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus(dataSchema, mapper.ProviderName, mapper.ConnectionString);
			}
		}

		#endregion
	}
}
