/*
 * Builds and runs an SQL DELETE statement through the ADO.NET OLE DB provider. The statement keeps
 * its parts in a keyed linked list, each part mapped to a CommandData holding that part's SQL text
 * and parameters. The list order is the SQL order: the delete keyword, then from, the table, the
 * where part, and then any other parts appended at the end. Building asks every part, in list
 * order, to build itself, then joins the texts and parameters stored in CommandData. Any change to
 * parts or provider version sets Changed, and a build happens only while Changed is true.
 */
namespace Telremex.Data.OleDb
{
	using System;
	using System.ComponentModel;
	using System.Data.OleDb;

	using Telremex.Collections.Generic;
	using Telremex.Data;
	using Telremex.Data.Common;
	using Telremex.Data.OleDb.Common;
	using Telremex.Data.OleDb.Conditions;
	using Telremex.Data.OleDb.Tables;

	/// <summary>
	/// 表示删除记录的 SQL 语句。
	/// </summary>
	public sealed class OleDbDeleteFrom : DeleteFrom
	{
		// fields

		private KeyedLinkedList<ISqlComponent, CommandData> componentData;

		/// <summary>
		/// Provider version reported through GetProviderVersion; changing it through
		/// SetProviderVersion marks the statement for rebuilding.
		/// </summary>
		private DbProviderVersion providerVersion;

		/// <summary>
		/// The four core part fields are set in AddComponent when a part of that kind is first
		/// added, and RemoveComponent refuses to remove any of them.
		/// </summary>
		private DeleteComponent deleteComponent;

		private FromComponent fromComponent;

		private OleDbDeleteTable tableComponent;

		private OleDbDeleteWhere whereComponent;

		/// <summary>
		/// Parameters gathered from every part in list order by the last successful build, and the
		/// set bound to the command in Execute.
		/// </summary>
		private ParameterCollection parameters;

		/// <summary>
		/// SQL text joined from every part by the last successful build; Execute uses its string as
		/// the command text.
		/// </summary>
		private SqlTextBuilder detailedSql;

		// properties

		/// <summary>
		/// 获取专门用于 OLE DB 的删除记录的表。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OleDbDeleteTable Table
		{
			get
			{
				// Reads tableComponent through the overridable getter and narrows it with as, so
				// the result is null instead of an exception if the getter returns another table
				// type.
				return GetTableComponent() as OleDbDeleteTable;
			}
		}

		/// <summary>
		/// 获取专门用于 OLE DB 的条件语句。
		/// </summary>
		public OleDbDeleteWhere Where
		{
			get
			{
				return GetWhere() as OleDbDeleteWhere;
			}
		}

		//methods

		/// <summary>
		/// 初始化 <see cref="OleDbDeleteFrom"/> 的新实例。
		/// </summary>
		/// <param name="dataSchema">数据结构对象。</param>
		public OleDbDeleteFrom(object dataSchema) : this(dataSchema, DbProviderVersion.Common)
		{
		}

		/// <summary>
		/// 初始化 <see cref="OleDbDeleteFrom"/> 的新实例。
		/// </summary>
		/// <param name="dataSchema">数据结构对象。</param>
		/// <param name="version">提供程序版本。</param>
		public OleDbDeleteFrom(object dataSchema, DbProviderVersion version)
		{
			// The list and buffers must exist before any part registers, and the site from
			// AttachResources must exist before InitializeSqlParts reads its mapper, so these
			// calls cannot be reordered.
			InitializeOleDbDeleteFrom();
			SetProviderVersion(version);
			AttachResources();
			InitializeSqlParts(dataSchema);
		}

		/// <summary>
		/// 初始化 <see cref="OleDbDeleteFrom"/> 的新实例。
		/// </summary>
		/// <param name="dataSchema">数据结构对象。</param>
		/// <param name="version">提供程序版本。</param>
		/// <param name="connectionString">数据库链接字符串。</param>
		public OleDbDeleteFrom(object dataSchema, DbProviderVersion version, string connectionString)
		{
			InitializeOleDbDeleteFrom();
			SetProviderVersion(version);
			SetConnectionString(connectionString);
			AttachResources();
			InitializeSqlParts(dataSchema);
		}

		/// <summary>
		/// 使用 ADO.NET OleDb 托管提供程序，将 SQL 语句的内容发送到 <see cref="System.Data.OleDb.OleDbConnection"/> 并通过 <see cref="System.Data.OleDb.OleDbCommand"/> 执行。
		/// </summary>
		/// <returns>受影响的行数。</returns>
		public override int Execute()
		{
			// A missing connection string is reported before any SQL is built.
			if (string.IsNullOrEmpty(ConnectionString))
			{
				ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
			}
			int affectedRows = -1;
			// MapperSqlBuilder rebuilds only while Changed is true; otherwise the text and
			// parameters from the previous build are reused.
			if (MapperSqlBuilder())
			{
				using (OleDbConnection connection = new OleDbConnection(ConnectionString))
				{
					using (OleDbCommand command = new OleDbCommand(detailedSql.ToString(), connection))
					{
						try
						{
							foreach (System.Data.IDataParameter parameter in parameters)
							{
								command.Parameters.Add(parameter);
							}
							if (connection.State == System.Data.ConnectionState.Closed)
							{
								connection.Open();
							}
							affectedRows = command.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							ExceptionHelper.ThrowExecuteFailed(ex);
						}
						finally
						{
							// The parameter objects belong to the shared parameters collection and
							// are reused on the next call. ADO.NET lets an OleDbParameter sit in
							// only one collection at a time, so they must be detached here before
							// another command can add them.
							command.Parameters.Clear();
						}
					}
				}
			}
			else
			{
				ExceptionHelper.ThrowSqlBuildFailed();
			}
			return affectedRows;
		}

		/// <summary>
		/// 获取当前 DataFactory 对象。
		/// </summary>
		/// <returns>一个 <see cref="DataFactory"/> 对象。</returns>
		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		/// <summary>
		/// 获取该 SQL 语句的 SqlComponent 集合。
		/// </summary>
		/// <returns>一个 <see cref="SqlComponentCollection"/> 对象。</returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Copies the keys into an array in list order, giving a snapshot in SQL order that
			// later registrations do not change.
			ISqlComponent[] keys = new ISqlComponent[componentData.Count];
			componentData.Keys.CopyTo(keys, 0);
			return new SqlComponentCollection(keys);
		}

		/// <summary>
		/// 获取当前 ProviderName 对象。
		/// </summary>
		/// <returns>一个 <see cref="ProviderName"/> 值。</returns>
		protected override ProviderName GetProviderName()
		{
			return ProviderName.OleDb;
		}

		/// <summary>
		/// 获取当前的 ProviderVersion 对象。
		/// </summary>
		/// <returns>一个 <see cref="DbProviderVersion"/> 类别成员。</returns>
		protected override object GetProviderVersion()
		{
			return providerVersion;
		}

		/// <summary>
		/// 获取当前 TableComponent 对象。
		/// </summary>
		/// <returns>一个 <see cref="TableComponent"/> 对象。</returns>
		protected override TableComponent GetTableComponent()
		{
			return tableComponent;
		}

		/// <summary>
		/// 获取当前 Where 对象。
		/// </summary>
		/// <returns>一个 <see cref="Where"/> 对象。</returns>
		protected override Where GetWhere()
		{
			return whereComponent;
		}

		/// <summary>
		/// 设置当前 ProviderVersion 对象。
		/// </summary>
		/// <param name="value">一个 <see cref="DbProviderVersion"/> 类别成员。</param>
		protected override void SetProviderVersion(object value)
		{
			// Changed is set only when the value really differs, so setting the same version does
			// not force a rebuild.
			DbProviderVersion version = (DbProviderVersion)value;
			if (providerVersion != version)
			{
				providerVersion = version;
				Changed = true;
			}
		}
		/// <summary>
		/// 添加组成 SQL 语句的片段。
		/// </summary>
		/// <param name="component">SQL 语句的片段。</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// Each core kind may hold only one instance. Passing the already stored instance again
			// only re-registers it when its site does not belong to this statement. Any type
			// matching none of the four kinds becomes an extra part appended at the end.
			if (component is DeleteComponent)
			{
				if (component == (ISqlComponent)deleteComponent)
				{
					// Re-adding the registered part only registers it again when its site does not
					// belong to this statement. A second, different part of the same kind is
					// reported through ExceptionHelper.ThrowComponentExists.
					if (component.Site == null || component.Site.Container != this)
					{
						RegisterDeleteComponent(component);
					}
				}
				else
				{
					if (deleteComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					deleteComponent = (DeleteComponent)component;
					RegisterDeleteComponent(component);
				}
			}
			else if (component is FromComponent)
			{
				if (component == (ISqlComponent)fromComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						RegisterFromComponent(component);
					}
				}
				else
				{
					if (fromComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					fromComponent = (FromComponent)component;
					RegisterFromComponent(component);
				}
			}
			else if (component is OleDbDeleteTable)
			{
				if (component == (ISqlComponent)tableComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						RegisterTableComponent(component);
						// A re-registered table may have been replaced in the where part, so the
						// where part is pointed back at the stored table to keep the two in
						// agreement.
						if (whereComponent != null && whereComponent.Table != tableComponent)
						{
							whereComponent.Table = tableComponent;
						}
					}
				}
				else
				{
					if (tableComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					tableComponent = (OleDbDeleteTable)component;
					RegisterTableComponent(component);
					// A where part that already exists is bound to the newly stored table, so its
					// conditions refer to the table being deleted from.
					if (whereComponent != null)
					{
						whereComponent.Table = tableComponent;
					}
				}
			}
			else if (component is OleDbDeleteWhere)
			{
				if (component == (ISqlComponent)whereComponent)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						RegisterConditionComponent(component);
					}
				}
				else
				{
					if (whereComponent != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					whereComponent = (OleDbDeleteWhere)component;
					RegisterConditionComponent(component);
				}
			}
			else
			{
				RegisterExtendComponent(component);
			}
		}

		/// <summary>
		/// 确定某一 SqlComponent 是否位于 <see cref="OleDbDeleteFrom"/> 中。
		/// </summary>
		/// <param name="component">要在 <see cref="OleDbDeleteFrom"/> 中定位的 SqlComponent。</param>
		/// <returns>如果在 <see cref="OleDbDeleteFrom"/> 中找到 component，则为 true；否则为 false。</returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			return componentData.ContainsKey(component);
		}

		/// <summary>
		/// 从 <see cref="OleDbDeleteFrom"/> 中移除特定的对象。
		/// </summary>
		/// <param name="component">要从中移除的 SqlComponent。</param>
		/// <returns>如果成功移除 component，则为 true，否则为 false。如果 component 不在 <see cref="OleDbDeleteFrom"/> 中，则此方法也返回 false。</returns>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool foo = false;
			// The four core parts are part of every DELETE and cannot be removed. Only extra parts
			// reach componentData.Remove.
			if (component != null && (component == (ISqlComponent)deleteComponent || component == (ISqlComponent)fromComponent || component == (ISqlComponent)tableComponent || component == (ISqlComponent)whereComponent))
			{
				ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
			}
			else
			{
				foo = componentData.Remove(component);
			}
			if (foo)
			{
				// A removed part loses its site so it no longer counts as belonging to this
				// statement, and the SQL is rebuilt on the next build.
				if (component.Site != null)
				{
					component.Site = null;
				}
				Changed = true;
			}
			return foo;
		}

		/// <summary>
		/// 将 SQL 注册到相应的 SqlComponent。
		/// </summary>
		/// <param name="component">SqlComponent。</param>
		/// <param name="sql">SQL 语句。</param>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool dealt = false;
			// Returns false when the component is not registered here. The CommandData is created
			// on first use if the node has none.
			KeyedLinkedListNode<ISqlComponent, CommandData> item = componentData.FindKey(component);
			if (item != null)
			{
				if (item.Value == null)
				{
					item.Value = new CommandData();
				}
				item.Value.SqlText = sql;
				dealt = true;
			}
			return dealt;
		}

		/// <summary>
		/// 将参数注册到相应的 SqlComponent。
		/// </summary>
		/// <param name="component">SqlComponent。</param>
		/// <param name="parameters">参数。</param>
		protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
		{
			bool dealt = false;
			KeyedLinkedListNode<ISqlComponent, CommandData> item = componentData.FindKey(component);
			if (item != null)
			{
				if (item.Value == null)
				{
					item.Value = new CommandData();
				}
				// Clearing first replaces the earlier parameters instead of adding to them, so
				// repeated builds do not pile up copies.
				item.Value.Parameters.Clear();
				item.Value.Parameters.AddRange(parameters);
				dealt = true;
			}
			return dealt;
		}

		/// <summary>
		/// 构成 SQL 片段。
		/// </summary>
		/// <returns>构成成功返回 true，否则返回 false。</returns>
		protected override bool ComponentSqlBuilder()
		{
			bool dealt = false;
			// With no change the earlier build is still valid and counts as success.
			if (Changed)
			{
				detailedSql.Clear();
				parameters.Clear();
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in componentData)
				{
					// Each part builds its own text and parameters, which end up in that node's
					// CommandData. The loop stops at the first part that fails. Changed then stays
					// true, so the next call tries again. With an empty list dealt stays false and
					// the build fails.
					dealt = node.Key.SqlBuilder();
					if (!dealt)
					{
						break;
					}
				}
				if (dealt)
				{
					// Unlike MapperSqlBuilder, this build also passes the finished text and
					// parameters to an enclosing container, if there is one. That lets this
					// statement act as one part of a larger statement.
					ISqlContainer container = GetSqlContainer();
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in componentData)
					{
						// Parts that produce no text add nothing, so an empty part leaves no gap
						// in the joined SQL.
						if (!string.IsNullOrEmpty(node.Value.SqlText))
						{
							detailedSql.Add(node.Value.SqlText);
						}
						if (node.Value.Parameters != null)
						{
							parameters.AddRange(node.Value.Parameters);
						}
					}
					if (container != null)
					{
						container.RegisterSql(this, detailedSql.ToString());
						container.RegisterParameter(this, parameters.ToArray());
					}
				}
				if (dealt)
				{
					Changed = false;
				}
			}
			else
			{
				dealt = true;
			}
			return dealt;
		}

		/// <summary>
		/// 构成对数据库执行的 SQL 语句。
		/// </summary>
		/// <returns>构成成功返回 true，否则返回 false。</returns>
		protected override bool MapperSqlBuilder()
		{
			// Same build as ComponentSqlBuilder, but the result stays local for Execute and is not
			// passed to any container.
			bool dealt = false;
			if (Changed)
			{
				detailedSql.Clear();
				parameters.Clear();
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in componentData)
				{
					dealt = node.Key.SqlBuilder();
					if (!dealt)
					{
						break;
					}
				}
				if (dealt)
				{
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in componentData)
					{
						if (!string.IsNullOrEmpty(node.Value.SqlText))
						{
							detailedSql.Add(node.Value.SqlText);
						}
						if (node.Value.Parameters != null)
						{
							parameters.AddRange(node.Value.Parameters);
						}
					}
				}
				if (dealt)
				{
					Changed = false;
				}
			}
			else
			{
				dealt = true;
			}
			return dealt;
		}

		// utility methods

		private void InitializeOleDbDeleteFrom()
		{
			componentData = new KeyedLinkedList<ISqlComponent, CommandData>();
			detailedSql = new SqlTextBuilder();
			parameters = new ParameterCollection();
		}

		private void AttachResources()
		{
			// The site gives the statement access to a mapper. InitializeSqlParts reads that
			// mapper's provider name and connection string.
			SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));
		}

		private void InitializeSqlParts(object dataSchema)
		{
			// The new parts are not stored here. Each is given this statement, and the where part
			// is given tableComponent on the next line. So the table part must already be held in
			// that field by the time it is read.
			new DeleteComponent(this);
			new FromComponent(this);
			new OleDbDeleteTable(dataSchema, this);
			new OleDbDeleteWhere(tableComponent, this);
			if (GetSqlSite() != null)
			{
				// The data schema is set up with the provider name and connection string of the
				// site's mapper. It is skipped when the factory created no site.
				ISqlMapper mapper = GetSqlSite().Mapper;
				GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
				GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
			}
		}

		/// <summary>
		/// Returns the list node for a component, or null when it is not registered.
		/// </summary>
		private KeyedLinkedListNode<ISqlComponent, CommandData> FindComponentData(ISqlComponent component)
		{
			return componentData.FindKey(component);
		}

		internal KeyedLinkedListNode<ISqlComponent, CommandData> RegisterDeleteComponent(ISqlComponent target)
		{
			// The delete keyword always goes to the head of the list. A site and a rebuild follow
			// only when the list accepts the node.
			KeyedLinkedListNode<ISqlComponent, CommandData> item = componentData.AddFirst(target, new CommandData());
			if (item != null)
			{
				target.Site = CreateSqlSite(target);
				Changed = true;
			}
			return item;
		}

		/// <summary>
		/// Each Register method places a part after the part one level above it, dropping to the
		/// next level up when that part is missing. For example, a table added while from and
		/// delete are both null goes to the head through RegisterDeleteComponent.
		/// </summary>
		private void RegisterFromComponent(ISqlComponent source)
		{
			if (deleteComponent == null)
			{
				RegisterDeleteComponent(source);
			}
			else
			{
				RegisterComponentAfter(deleteComponent, source);
			}
		}

		private void RegisterTableComponent(ISqlComponent source)
		{
			if (fromComponent == null)
			{
				RegisterFromComponent(source);
			}
			else
			{
				RegisterComponentAfter(fromComponent, source);
			}
		}

		/// <summary>
		/// The where part goes right after the table, which keeps WHERE after the table name in the
		/// joined SQL.
		/// </summary>
		private void RegisterConditionComponent(ISqlComponent source)
		{
			if (tableComponent == null)
			{
				RegisterTableComponent(source);
			}
			else
			{
				RegisterComponentAfter(tableComponent, source);
			}
		}

		/// <summary>
		/// The anchor must already be registered. The new node gets an empty CommandData, which the
		/// part fills when it builds.
		/// </summary>
		internal KeyedLinkedListNode<ISqlComponent, CommandData> RegisterComponentAfter(ISqlComponent existing, ISqlComponent source)
		{
			KeyedLinkedListNode<ISqlComponent, CommandData> item = componentData.FindKey(existing);
			if (item == null)
			{
				ExceptionHelper.ThrowComponentNotFound(existing);
			}
			KeyedLinkedListNode<ISqlComponent, CommandData> target = componentData.AddAfter(item, source, new CommandData());
			if (target != null)
			{
				source.Site = CreateSqlSite(source);
				Changed = true;
			}
			return target;
		}

		/// <summary>
		/// Mirrors RegisterComponentAfter but inserts the part before the anchor, for parts that
		/// must come before an existing part in the SQL.
		/// </summary>
		internal KeyedLinkedListNode<ISqlComponent, CommandData> RegisterComponentBefore(ISqlComponent existing, ISqlComponent source)
		{
			KeyedLinkedListNode<ISqlComponent, CommandData> item = componentData.FindKey(existing);
			if (item == null)
			{
				ExceptionHelper.ThrowComponentNotFound(existing);
			}
			KeyedLinkedListNode<ISqlComponent, CommandData> target = componentData.AddBefore(item, source, new CommandData());
			if (target != null)
			{
				source.Site = CreateSqlSite(source);
				Changed = true;
			}
			return target;
		}

		/// <summary>
		/// Extra parts go after everything else, so their text comes after the WHERE part in the
		/// joined SQL.
		/// </summary>
		internal KeyedLinkedListNode<ISqlComponent, CommandData> RegisterExtendComponent(ISqlComponent source)
		{
			KeyedLinkedListNode<ISqlComponent, CommandData> target = componentData.AddLast(source, new CommandData());
			if (target != null)
			{
				source.Site = CreateSqlSite(source);
				Changed = true;
			}
			return target;
		}

		// end methods
	}
}
