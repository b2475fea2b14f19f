using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.ComponentModel;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Insert;

namespace Telremex.Data.OleDb
{
	/// <summary>
	///   <para>
	///     OleDb 插入数据库(<see cref="OleDbInsertInto"/>)通过使用
	///     <see cref="Telremex.Data.Common.DataFactory">数据库工厂</see>，实现了
	///     <see cref="Telremex.Data.Common.InsertInto">插入数据库</see>抽象类中所定义
	///     的插入数据操作，并使用<see cref="Telremex.Data.OleDb">OleDb 命名空间</see>的插入
	///     数据操作类(<see cref="OleDbInsertInto"/>)进行语句构造。
	///   </para>
	///   <para>
	///     <see cref="OleDbInsertInto"/>的主要成员有：
	///   </para>
	///   <list type="bullet">
	///     <item>
	///       <term>
	///         <see cref="OleDbInsertInto.Table"/>
	///       </term>
	///     </item>
	///     <item>
	///       <term>
	///         <see cref="OleDbInsertInto.Columns"/>
	///       </term>
	///     </item>
	///     <item>
	///       <term>
	///         已实现的构造函数：
	///         <see cref="OleDbInsertInto.#ctor(object)">OleDbInsertInto</see>、
	///         <see cref="OleDbInsertInto.#ctor(object, DbProviderVersion)">OleDbInsertInto</see>、
	///         <see cref="OleDbInsertInto.#ctor(object, DbProviderVersion, string)">OleDbInsertInto</see>
	///       </term>
	///     </item>
	///     <item>
	///       <term>
	///         已实现的方法：
	///         <see cref="OleDbInsertInto.AllColumns()">AllColumns</see>、
	///         <see cref="OleDbInsertInto.Column(Column[])">Column(Column[])</see>、
	///         <see cref="OleDbInsertInto.Execute()">Execute</see>
	///       </term>
	///     </item>
	///   </list>
	/// </summary>
	public sealed class OleDbInsertInto : InsertInto
	{
		/// <summary>
		/// Maps each SQL part to its CommandData (SQL text plus parameters). The list order is the
		/// order in which the parts' text is joined into the final statement, and lookups by part
		/// go straight to its node.
		/// </summary>
		private KeyedLinkedList<ISqlComponent, CommandData> gs_components;  //提供线性存储和O(1)查询的集合的值，保存了所有SQL语句部件、SQL语句以及SQL语句中的所有参数
		/// <summary>
		/// Changed only through SetProviderVersion, which marks the statement for rebuilding.
		/// </summary>
		private DbProviderVersion dbpv_version;  //数据库访问接口 提供程序版本
		/// <summary>
		/// Each of these five part fields is assigned only in AddComponent, once per instance.
		/// RemoveComponent refuses to remove any of them.
		/// </summary>
		private InsertComponent component_intoInsert;  //数据库插入部件(构造)类
		private IntoComponent component_into;  //数据库表部件(构造)类
		private OleDbInsertTable component_table;  //OleDb 插入表部件(构造)类
		private OleDbInsertColumnCollection component_columns;  //OleDb 插入数据库表列部件集合类
		private OleDbInsertValues component_values;  //OleDb 插入数据库表列的值部件类
		/// <summary>
		/// Holds the parameters gathered from every part by the last successful build. Execute
		/// reuses it until Changed forces a rebuild.
		/// </summary>
		private ParameterCollection lt_allParameters;  //数据库参数集合对象
		private SqlTextBuilder gbf_sqlText;  //SQL语句文本集合

		/// <summary>
		///  插入的数据库表
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OleDbInsertTable Table
		{
			get
			{
				// Returns the same object as component_table. The cast cannot change it, because
				// GetTableComponent returns that typed field.
				return this.GetTableComponent() as OleDbInsertTable;
			}
		}

		/// <summary>
		/// 获取插入数据集合中的表列
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbInsertColumnCollection Columns
		{
			get
			{
				// Returns component_columns, the collection that AllColumns, Column and Execute
				// read and fill.
				return this.GetColumns() as OleDbInsertColumnCollection;
			}
		}

		/// <summary>
		/// 初始化<see cref="OleDbInsertInto"/>类的新实例
		/// </summary>
		/// <param name="dataSchema">插入数据的数据库架构(<see cref="Telremex.Data.DataSchema.DataSchema"/>)派生类</param>
		public OleDbInsertInto(object dataSchema)
			: this(dataSchema, DbProviderVersion.Common)
		{
		}

		/// <summary>
		/// 初始化<see cref="OleDbInsertInto"/>类的新实例
		/// </summary>
		/// <param name="dataSchema">插入数据的数据库架构(<see cref="Telremex.Data.DataSchema.DataSchema"/>)派生类</param>
		/// <param name="version">数据库访问接口提供程序版本</param>
		public OleDbInsertInto(object dataSchema, DbProviderVersion version)
		{
			// The order matters: the collections must exist before any part registers, and the
			// site must exist before InitializeComponent reads it. component_table and
			// component_columns are set only by AddComponent, so the part constructors are
			// expected to register themselves with this container.
			this.InitializeMember();  //初始化成员
			this.SetProviderVersion((object)version);  //设置访问接口提供程序版本
			this.InitializeObject();  //初始化对象
			this.InitializeComponent(dataSchema);  //初始化数据库插入的构造部件
		}

		/// <summary>
		/// 初始化<see cref="OleDbInsertInto"/>类的新实例
		/// </summary>
		/// <param name="dataSchema">插入数据的数据库架构(<see cref="Telremex.Data.DataSchema.DataSchema"/>)派生类</param>
		/// <param name="version">数据库访问接口提供程序版本</param>
		/// <param name="connectionString">数据库连接字符串</param>
		public OleDbInsertInto(object dataSchema, DbProviderVersion version, string connectionString)
		{
			this.InitializeMember();  //初始化成员
			this.SetProviderVersion((object)version);  //设置访问接口提供程序版本
			// The connection string is stored before the site is created. The two-argument
			// constructor skips this step, and Execute rejects a null or empty ConnectionString.
			this.SetConnectionString(connectionString);  //设置数据库连接字符串
			this.InitializeObject();  //初始化对象
			this.InitializeComponent(dataSchema);  //初始化数据库插入的构造部件
		}

		/// <summary>
		/// 获取插入数据集合架构中的所有表列
		/// </summary>
		/// <returns>插入数据集合的当前实例</returns>
		public OleDbInsertInto AllColumns()
		{
			// Puts every column of the schema into the insert and returns this instance, so calls
			// can be chained.
			this.Columns.All();
			return this;
		}

		/// <summary>
		/// 向插入语句的表列集合中添加一个或多个表列
		/// </summary>
		/// <param name="cols">插入语句的一个或多个表列</param>
		/// <returns>插入数据集合的当前实例</returns>
		public OleDbInsertInto Column(params Column[] cols)
		{
			// Adds only the given columns. If none are ever added, Execute falls back to all
			// columns.
			this.Columns.AddRange(cols);
			return this;
		}

		/// <summary>
		/// 向数据库插入数据集合中的数据行
		/// </summary>
		/// <returns>执行查询后所影响的行数或-1</returns>
		public override int Execute()
		{
			// Checked before any SQL is built, so a missing connection string fails before any
			// part runs.
			if (string.IsNullOrEmpty(this.ConnectionString))  //当数据库连接字符串没有设置的情况下
			{
				ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
			}

			// Stays -1 unless ExecuteNonQuery returns a row count.
			int resulte = -1;
			// An insert with no chosen columns defaults to all schema columns rather than
			// producing an empty column list.
			if (((IColumnCollection)this.Columns).Count < 1)
			{
				this.Columns.All();  //选择插入数据集合中的所有表列
			}

			// Rebuilds the text and parameter list only when Changed is true. Otherwise the cached
			// gbf_sqlText and lt_allParameters from the last build are used as they are.
			if (this.MapperSqlBuilder())
			{
				using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
				{
					using (OleDbCommand command = new OleDbCommand(this.gbf_sqlText.ToString(), connection))
					{
						try
						{
							// Parameters are added in component-list order. OleDbCommand binds
							// text parameters by position, not by name, so this order must match
							// the placeholder order in the joined SQL.
							foreach (IDataParameter parameter in this.lt_allParameters)
							{
								command.Parameters.Add(parameter);
							}

							// The connection was created just above, so in practice it is always
							// opened here.
							if (connection.State == ConnectionState.Closed)
							{
								connection.Open();
							}

							resulte = command.ExecuteNonQuery();
						}
						catch (Exception exc)
						{
							ExceptionHelper.ThrowExecuteFailed(exc);
						}
						finally
						{
							// The cached parameter objects are reused on the next Execute. An
							// OleDbParameter cannot be added to a second command's collection
							// while it still belongs to another, so they are detached even when
							// execution fails.
							command.Parameters.Clear();
						}
					}
				}
			}
			else
			{
				ExceptionHelper.ThrowSqlBuildFailed();
			}

			return resulte;
		}

		/// <summary>
		/// Copies the column values of the given schema object into the table's own schema, then
		/// runs a normal Execute against them.
		/// </summary>
		internal int Into(object dataSchema)
		{
			this.MapperValues(dataSchema);
			return this.Execute();
		}

		/// <summary>
		/// 获取数据库访问工厂
		/// </summary>
		/// <returns>数据库访问工厂</returns>
		protected override DataFactory GetDataFactory()
		{
			//返回OleDb 命名空间的数据库访问工厂
			return OleDbDataFactory.Instance;
		}

		/// <summary>
		/// 获取SQL语句部件(构造)集合
		/// </summary>
		/// <returns>SQL语句部件(构造)集合库</returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Returns a snapshot of the parts in list order. Later additions or removals do not
			// affect the returned collection.
			ISqlComponent[] components = new ISqlComponent[this.gs_components.Count];
			this.gs_components.Keys.CopyTo(components, 0);
			return new SqlComponentCollection(components);
		}

		/// <summary>
		/// 获取驱动程序名称
		/// </summary>
		/// <returns>驱动程序名称</returns>
		protected override ProviderName GetProviderName()
		{
			return ProviderName.OleDb;
		}

		/// <summary>
		/// 获取提供程序版本
		/// </summary>
		/// <returns><see cref="DbProviderVersion"/>枚举值</returns>
		protected override object GetProviderVersion()
		{
			return this.dbpv_version;
		}

		/// <summary>
		/// 获取数据库插入数据集合
		/// </summary>
		/// <returns>数据库插入数据集合</returns>
		protected override InsertColumnCollection GetColumns()
		{
			return this.component_columns;
		}

		/// <summary>
		/// 获取数据库表构造部件
		/// </summary>
		/// <returns>数据库表构造部件</returns>
		protected override TableComponent GetTableComponent()
		{
			return this.component_table;
		}

		/// <summary>
		/// 设置访问接口的数据库提供程序版本
		/// </summary>
		/// <param name="value">提供程序版本</param>
		protected override void SetProviderVersion(object value)
		{
			// Changed is raised only on a real change, so setting the same version again does not
			// force a rebuild.
			DbProviderVersion temp = (DbProviderVersion)value;
			if (this.dbpv_version != temp)
			{
				this.dbpv_version = temp;
				this.Changed = true;
			}
		}

		/// <summary>
		/// 向数据库插入组件集合添加一个新成员
		/// </summary>
		/// <param name="component">需要添加的部件</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// Each of the five fixed part kinds is accepted once. They are kept in the order
			// insert, into, table, columns, values; any other part is appended after them. A
			// second, different instance of a fixed kind throws. Re-adding the current instance is
			// acted on only when its Site is null or belongs to another container. Otherwise it
			// falls through and nothing happens.
			if (component is InsertComponent)  //数据库插入部件
			{
				if (component == this.component_intoInsert)
				{
					// A fixed part whose site was cleared, or which points elsewhere, is
					// reinserted at its fixed position instead of being treated as a duplicate.
					if (component.Site == null || component.Site.Container != this)
					{
						this.AddFirst(component);
						return;
					}
				}
				else
				{
					if (this.component_intoInsert != null)
					{
						// Only one insert keyword part is allowed per statement.
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.component_intoInsert = component as InsertComponent;
					this.AddFirst(component);
					return;
				}
			}
			else if (component is IntoComponent)  //数据库表部件
			{
				if (component == this.component_into)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						// AddAfterInsert falls back to the front of the list if the insert part is
						// not yet set.
						this.AddAfterInsert(component);
						return;
					}
				}
				else
				{
					if (this.component_into != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.component_into = component as IntoComponent;
					this.AddAfterInsert(component);
					return;
				}
			}
			else if (component is OleDbInsertTable)  //OleDb 插入数据集合中的表部件
			{
				if (component == this.component_table)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						// Falls back through the into part and then the insert part when the
						// anchor is missing.
						this.AddAfterInto(component);
						return;
					}
				}
				else
				{
					if (this.component_table != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.component_table = component as OleDbInsertTable;
					this.AddAfterInto(component);
					return;
				}
			}
			else if (component is OleDbInsertColumnCollection)  //OleDb 插入数据集合中的表列部件的集合
			{
				if (component == this.component_columns)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						// Columns always follow the table part, so the column list comes out after
						// the table text.
						this.AddAfterTable(component);
						return;
					}
				}
				else
				{
					if (this.component_columns != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.component_columns = component as OleDbInsertColumnCollection;
					this.AddAfterTable(component);
					return;
				}
			}
			else if (component is OleDbInsertValues)  //OleDb 插入数据集合中的表列对应部分的值部件的集合
			{
				if (component == this.component_values)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						// Values follow the columns, so the value list is joined after the column
						// list.
						this.AddAfterColumns(component);
						return;
					}
				}
				else
				{
					if (this.component_values != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}

					this.component_values = component as OleDbInsertValues;
					this.AddAfterColumns(component);
					return;
				}
			}
			else
			{
				// Parts of any other type go to the end, after the values part, with no uniqueness
				// check here.
				this.AddLast(component);
			}
		}

		/// <summary>
		/// 确定数据库插入组件集合中是否包含特定值
		/// </summary>
		/// <param name="component">要在数据库插入组件集合中查找的部件对象</param>
		/// <returns>如果值为true，则存在；否则为false</returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.gs_components.ContainsKey(component);
		}

		/// <summary>
		/// 从数据库插入组件集合中移除特定值的第一个匹配项
		/// </summary>
		/// <param name="component">要从数据库插入组件集合中移除的部件对象</param>
		/// <returns>如果成功移除部件，则为true；否则为false</returns>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool resulte = false;
			if (component != null)
			{
				// The five fixed parts make up the basic statement, so removing them is refused
				// with an exception rather than returning false.
				if (component == this.component_intoInsert ||
					component == this.component_into ||
					component == this.component_table ||
					component == this.component_columns ||
					component == this.component_values)
				{
					ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
					return resulte;
				}
			}

			resulte = this.gs_components.Remove(component);
			if (resulte)
			{
				// Clearing the site lets a later AddComponent of the same object be treated as a
				// detached part.
				if (component.Site != null)
				{
					component.Site = null;
				}

				// The statement text must be rebuilt without the removed part.
				this.Changed = true;
			}

			return resulte;
		}

		/// <summary>
		/// 注册插入语句部件的特定SQL语句
		/// </summary>
		/// <param name="component">SQL语句部件</param>
		/// <param name="sql">插入语句</param>
		/// <returns>true注册成功或false注册失败</returns>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool resulte = false;
			// Returns false when the part is not in this container, so a part cannot register SQL
			// in a container it does not belong to.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.gs_components.FindKey(component);
			if (node != null)
			{
				if (node.Value == null)
				{
					// Created on demand for nodes whose value is null. Nodes added through
					// AddFirst, AddAfter, AddBefore and AddLast already carry an empty
					// CommandData.
					node.Value = new CommandData();
				}

				// Replaces any earlier text for this part, so repeated builds overwrite the text
				// rather than append to it.
				node.Value.SqlText = sql;
				resulte = true;
			}

			return resulte;
		}

		/// <summary>
		/// 注册插入语句部件的特定参数
		/// </summary>
		/// <param name="component">SQL语句部件</param>
		/// <param name="parameters">插入语句部件的参数</param>
		/// <returns>true注册成功或false注册失败</returns>
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool resulte = false;
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.gs_components.FindKey(component);
			if (node != null)
			{
				if (node.Value == null)
				{
					node.Value = new CommandData();
				}

				// Cleared first so that rebuilding a part replaces its parameters instead of
				// stacking duplicates.
				node.Value.Parameters.Clear();
				node.Value.Parameters.AddRange(parameters);
				resulte = true;
			}

			return resulte;
		}

		/// <summary>
		/// 创建插入语句包括它的部件的具体SQL语句
		/// </summary>
		/// <returns>当SQL语句部署成功为true，否则为false</returns>
		protected override bool ComponentSqlBuilder()
		{
			// With an empty component list the loop never runs, resulte stays false, and the build
			// reports failure.
			bool resulte = false;
			if (this.Changed == true)
			{
				this.gbf_sqlText.Clear();
				this.lt_allParameters.Clear();
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.gs_components)
				{
					// Every part builds its own piece. The loop stops at the first part that
					// fails, leaving the later parts unbuilt.
					resulte = node.Key.SqlBuilder();
					if (resulte == false)
					{
						break;
					}
				}

				if (resulte)
				{
					ISqlContainer container = this.GetSqlContainer();
					// Pieces are joined in list order, and parts with empty text are skipped.
					// Parameters are appended in the same order, so their positions line up with
					// the text.
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.gs_components)
					{
						if (string.IsNullOrEmpty(node.Value.SqlText) == false)
						{
							this.gbf_sqlText.Add(node.Value.SqlText);
						}

						if (node.Value.Parameters != null)
						{
							this.lt_allParameters.AddRange(node.Value.Parameters);
						}
					}

					// When this insert sits inside another SQL container, the combined text and
					// parameters are also registered with that container as a single part.
					if (container != null)
					{
						container.RegisterSql(this, this.gbf_sqlText.ToString());
						container.RegisterParameter(this, this.lt_allParameters.ToArray());
					}
				}

				// Changed is cleared only on success, so a failed build is attempted again on the
				// next call.
				if (resulte == true)
				{
					this.Changed = false;
				}
			}
			else
			{
				// Nothing changed since the last successful build, so the cached text and
				// parameters are still valid.
				resulte = true;
			}

			return resulte;
		}

		/// <summary>
		/// 创建插入语句包括它的部件的具体SQL语句，为了映射SQL语句构造
		/// </summary>
		/// <returns>当SQL语句部署成功为true，否则为false</returns>
		protected override bool MapperSqlBuilder()
		{
			// Works the same as ComponentSqlBuilder but does not report to a parent container.
			// Execute uses it to build the command text for its own connection.
			bool resulte = false;
			if (this.Changed == true)
			{
				this.gbf_sqlText.Clear();
				this.lt_allParameters.Clear();
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.gs_components)
				{
					resulte = node.Key.SqlBuilder();
					if (resulte == false)
					{
						break;
					}
				}

				if (resulte)
				{
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.gs_components)
					{
						if (string.IsNullOrEmpty(node.Value.SqlText) == false)
						{
							this.gbf_sqlText.Add(node.Value.SqlText);
						}

						if (node.Value.Parameters != null)
						{
							this.lt_allParameters.AddRange(node.Value.Parameters);
						}
					}
				}

				if (resulte == true)
				{
					this.Changed = false;
				}
			}
			else
			{
				resulte = true;
			}

			return resulte;
		}

		#region 引用的函数

		#region 按顺序将数据库插入部件添加到SQL语句部件集合中

		private void AddAfterInsert(ISqlComponent component)
		{
			// Without an insert part there is no anchor, so the part goes to the front of the
			// list.
			if (this.component_intoInsert == null)
			{
				this.AddFirst(component);
				return;
			}

			this.AddAfter(this.component_intoInsert, component);
		}

		private void AddAfterInto(ISqlComponent component)
		{
			// Each helper falls back to the previous anchor. For example, adding the table while
			// the into part is null goes after the insert part, or to the front if that is null
			// too.
			if (this.component_into == null)
			{
				this.AddAfterInsert(component);
				return;
			}

			this.AddAfter(this.component_into, component);
		}

		private void AddAfterTable(ISqlComponent component)
		{
			if (this.component_table == null)
			{
				this.AddAfterInto(component);
				return;
			}

			this.AddAfter(this.component_table, component);
		}

		private void AddAfterColumns(ISqlComponent component)
		{
			if (this.component_columns == null)
			{
				this.AddAfterTable(component);
				return;
			}

			this.AddAfter(this.component_columns, component);
		}

		#endregion 按顺序将数据库插入部件添加到SQL语句部件集合中

		#region 设置数据库插入组件对象关联的数据架构的值

		//将数据架构中所有可以对应的表字段的值设置到插入表的数据架构中
		private void MapperValues(object dataSchema)
		{
			// The type check runs first, because the field infos read below come from the source
			// type and are then applied to the table's schema object.
			this.CheckDataSchema(dataSchema);
			object tableSchema = this.component_table.DataSchema;
			// Keyed by column name. The Dictionary indexer below throws KeyNotFoundException if a
			// selected column has no entry.
			Dictionary<string, ColumnFieldInfo> fieldsInfo = this.GetDataFactory().TableFactory.GetColumnFieldInfos(dataSchema);
			ColumnFieldInfo info = null;
			Column sColumn = null;
			Column tColumn = null;
			foreach (Column column in this.Columns)
			{
				info = fieldsInfo[column.Name];
				sColumn = info.FieldInfo.GetValue(dataSchema) as Column;
				tColumn = info.FieldInfo.GetValue(tableSchema) as Column;
				// A value is copied only when both objects hold a Column in that field. Fields
				// that are null on either side are left unchanged.
				if (sColumn != null && tColumn != null)
				{
					tColumn.Value = sColumn.Value;
				}
			}
		}

		//检查数据架构是否与插入表的数据架构类型一致
		private void CheckDataSchema(object dataSchema)
		{
			if (dataSchema == null)
			{
				ExceptionHelper.ThrowArgumentNull("dataSchema");
			}

			// Requires exactly the same runtime type. A subclass of the table's schema type is
			// rejected as a mismatch.
			if (this.Table.DataSchema.GetType().Equals(dataSchema.GetType()) == false)
			{
				ExceptionHelper.ThrowTypeMismatch("dataSchema", dataSchema);
			}
		}

		#endregion 设置数据库插入组件对象关联的数据架构的值

		#endregion 引用的函数

		#region 往SQL语句部件集合中添加一个新部件

		#region 返回并添加到SQL语句部件集合开头

		internal KeyedLinkedListNode<ISqlComponent, CommandData> AddFirst(ISqlComponent addcomponent)
		{
			// Every new node gets its own empty CommandData. The part is then given a site in this
			// container, and Changed forces a rebuild.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = gs_components.AddFirst(addcomponent, new CommandData());
			if (node != null)
			{
				addcomponent.Site = CreateSqlSite(addcomponent);
				Changed = true;
			}

			return node;
		}

		#endregion 返回并添加到SQL语句部件集合开头

		#region 返回并添加到SQL语句部件集合中某部件之前或之后

		internal KeyedLinkedListNode<ISqlComponent, CommandData> AddAfter(ISqlComponent beforeOrAfter, ISqlComponent addcomponent)
		{
			// The anchor part must already be in this list. ThrowComponentNotFound is called when
			// it is not.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.gs_components.FindKey(beforeOrAfter);
			if (node == null)
			{
				ExceptionHelper.ThrowComponentNotFound(beforeOrAfter);
			}

			KeyedLinkedListNode<ISqlComponent, CommandData> resulte = this.gs_components.AddAfter(node, addcomponent, new CommandData());
			if (resulte != null)
			{
				addcomponent.Site = CreateSqlSite(addcomponent);
				Changed = true;
			}

			return resulte;
		}

		internal KeyedLinkedListNode<ISqlComponent, CommandData> AddBefore(ISqlComponent beforeOrAfter, ISqlComponent addcomponent)
		{
			// The same as AddAfter but inserts before the anchor. The new part also receives a
			// site and sets Changed.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.gs_components.FindKey(beforeOrAfter);
			if (node == null)
			{
				ExceptionHelper.ThrowComponentNotFound(beforeOrAfter);
			}

			KeyedLinkedListNode<ISqlComponent, CommandData> resulte = this.gs_components.AddBefore(node, addcomponent, new CommandData());
			if (resulte != null)
			{
				addcomponent.Site = CreateSqlSite(addcomponent);
				Changed = true;
			}

			return resulte;
		}

		#endregion 返回并添加到SQL语句部件集合中某部件之前或之后

		internal KeyedLinkedListNode<ISqlComponent, CommandData> AddLast(ISqlComponent addcomponent)
		{
			// Used by AddComponent for parts that are not one of the five fixed kinds.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = gs_components.AddLast(addcomponent, new CommandData());
			if (node != null)
			{
				addcomponent.Site = CreateSqlSite(addcomponent);
				Changed = true;
			}

			return node;
		}

		#endregion 往SQL语句部件集合中添加一个新部件

		#region 集合初始化与设置

		//初始化成员
		private void InitializeMember()
		{
			// Must run first: AddComponent, RegisterSql and the builders all use these
			// collections.
			this.gs_components = new KeyedLinkedList<ISqlComponent, CommandData>();
			this.gbf_sqlText = new SqlTextBuilder();
			this.lt_allParameters = new ParameterCollection();
		}

		//初始化对象
		private void InitializeObject()
		{
			// The factory creates this insert's own site. InitializeComponent reads that site's
			// mapper to pass the provider name and connection string on to the schema.
			this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
		}

		//初始化数据库插入的构造部件
		private void InitializeComponent(object dataSchema)
		{
			new InsertComponent(this);
			new IntoComponent(this);
			new OleDbInsertTable(dataSchema, this);
			new OleDbInsertColumnCollection(this.component_table, this);
			new OleDbInsertValues(this.component_columns, this);
			if (this.GetSqlSite() != null)
			{
				ISqlMapper mapper = this.GetSqlSite().Mapper;
				this.GetDataFactory().TableFactory.SetDatabaseProvider(dataSchema, mapper.ProviderName);
				this.GetDataFactory().TableFactory.SetUpDataProvider(dataSchema, mapper.ConnectionString);
			}
		}

		#endregion 集合初始化与设置
	}
}
