/*
 * Builds the "INNER JOIN" fragment of an OleDb select statement from two child components: a table
 * component created from a data schema, and a join condition. Children are attached through
 * AddComponent. RegisterSql and RegisterParameter store SQL text and parameters for whichever
 * child they are called with, using one of two CommandData buffers. BroadcastComponentChanged
 * turns child edits into the Changed flag. When Changed is set, ComponentSqlBuilder builds both
 * children, joins the keyword, the table text and the condition text, and registers the result
 * with the enclosing container.
 */
using System;
using System.ComponentModel;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Conditions;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Relations
{
	/// <summary>
	/// Access OleDb的内连接定义对象
	/// </summary>
	public class OleDbInnerJoin : InnerJoin
	{
		#region Record
		// 数据架构
		private object dataSchema = null;
		// 数据表架构对象
		private ISqlComponent xformTable = null;
		// 物理数据表对象
		private TableComponent tableComponent = null;
		// 命令数据
		private CommandData cd = null;
		// Join条件的构建
		private OleDbJoinOn onComponent = null;
		// Join条件命令数据
		private CommandData onCd = null;
		// Join参数
		private ParameterCollection joinParams = null;
		// Join SQL
		private SqlTextBuilder joinSql = null;
		// 绑定的物理数据表对象集合
		private OleDbSelectTableCollection tables = null;
		#endregion Record

		#region Property
		/// <summary>
		/// 获取或者设置数据架构对象
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object DataSchema
		{
			// The getter goes through the virtual GetDataSchema, so a subclass override changes
			// what this property returns.
			get { return this.GetDataSchema(); }
			// SetDataSchema compares by reference, so assigning the object already held does
			// nothing; assigning null removes the current table component.
			set { this.SetDataSchema(value); }
		}
        
		/// <summary>
		/// 获取物理数据表对象
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OleDbSelectTable TableComponent
		{
			// Null while no table is attached, since tableComponent is only assigned in
			// AddComponent and cleared in RemoveComponent.
			get { return this.GetTableComponent() as OleDbSelectTable; }
		}

		/// <summary>
		/// 获取Join条件对象
		/// </summary>
		public OleDbJoinOn On
		{
			get { return this.GetOnCondition() as OleDbJoinOn; }
		}
		#endregion Property

		#region Constructor
		/// <summary>
		/// OleDbInnerJoin构造函数
		/// </summary>
		/// <param name="dataSchema">数据架构对象</param>
		/// <param name="container">SQL语句容器</param>
		public OleDbInnerJoin(object dataSchema, ISqlContainer container)
		{
			// 初始化实例变量
			this.InitInstance();
			// 设置实例变量
			this.SetDataSchema(dataSchema);
			// 创建默认的Join条件构建器
			this.CreateOnComponent();
			this.SetSqlContainer(container);
			// The `as` cast yields null when the container is not an OleDbSelectTableCollection;
			// the condition then keeps the null collection it was created with.
			this.tables = container as OleDbSelectTableCollection;
			// 更新Join条件的数据选择多表的对象集合
			if (this.tables != null)
			{
				// CreateOnComponent ran while tables was still null in this constructor, so the
				// collection is handed to the condition afterwards.
				this.onComponent.Tables = tables;
			}
		}

		/// <summary>
		/// OleDbInnerJoin构造函数
		/// </summary>
		/// <param name="dataSchema">数据架构对象</param>
		/// <param name="tables">绑定的物理数据表对象集合</param>
		/// <param name="container">SQL语句容器</param>
		public OleDbInnerJoin(object dataSchema, OleDbSelectTableCollection tables, ISqlContainer container)
		{
			// 初始化实例变量
			this.InitInstance();
			// Assigned before CreateOnComponent, so the condition is constructed with this
			// collection directly.
			this.tables = tables;
			// 设置实例变量
			this.SetDataSchema(dataSchema);
			// 创建默认的Join条件构建器
			this.CreateOnComponent();
			this.SetSqlContainer(container);
		}
		#endregion Constructor

        #region Override Method
        /// <summary>
        /// 获取当前数据表连接对象的数据工厂对象
        /// </summary>
        /// <returns>数据工厂对象</returns>
        protected override DataFactory GetDataFactory()
        {
            // A single shared factory; table creation and provider setup in this class both go
            // through it.
            return OleDbDataFactory.Instance;            
        }

        /// <summary>
        /// 获取当前数据表连接对象内的所有的组件
        /// </summary>
        /// <returns>所有组件的集合</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Always exactly two slots, table first and condition second; either may be null, for
            // example after the data schema is set to null.
            ISqlComponent[] result = new ISqlComponent[2];
            // 获取当前数据再构类
            result[0] = this.xformTable;
            // 获取当前Join条件构建器
            result[1] = this.onComponent;
            // 返回所有的组件对象
            return new SqlComponentCollection(result);
        }
        #endregion Override Method

        #region Protected Method
        /// <summary>
        /// 获取数据架构对象
        /// </summary>
        /// <returns>数据架构对象</returns>
        protected virtual object GetDataSchema()
        {
            return this.dataSchema;
        }
        
		/// <summary>
		/// 获取Join条件对象
		/// </summary>
		/// <returns>Join条件对象</returns>
		protected override On GetOnCondition()
		{
			return this.onComponent;
		}

		/// <summary>
		/// 获取物理数据表对象
		/// </summary>
		/// <returns>物理数据表对象</returns>
		protected override TableComponent GetTableComponent()
		{
			return this.tableComponent;
		}

        /// <summary>
        /// 设置数据架构对象
        /// </summary>
        /// <param name="dataSchema">数据架构对象</param>
        protected virtual void SetDataSchema(object dataSchema)
        {
			// 如果数据架构对象发生了更新
            if (this.dataSchema != dataSchema)
            {
				// 记录数据架构对象
                this.dataSchema = dataSchema;
                // A non-null schema asks the factory for a new table form with this join as its
                // container. The returned component isn't stored here, because xformTable is only
                // assigned in AddComponent. With null, RemoveComponent returns false and changes
                // nothing when no table is attached.
                if (this.dataSchema != null)
                {
					// 构建新的数据再构类
                    this.CreateTableForm(this.dataSchema, this);
                }
                else
                {
                    // 移除数据架构类
                    this.RemoveComponent(this.xformTable);
                }
            }
		}
		#endregion Protected Method

		#region Wrapper to Group
		/// <summary>
		/// 增加组件
		/// </summary>
		/// <param name="component">需要增加的组件</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// A table counts as new only when it is not Equals to the one already held.
			if ((component as OleDbSelectTable) != null && component.Equals(this.xformTable) == false)
			{
				SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
				// 设置事件的参数信息
				arg.PropertyName = "DataSchema";
				// Old child and old value are filled only when a table was already attached, so
				// the first attach raises the change with those fields unset.
				if (this.xformTable != null)
				{
					arg.OldChildComponent = this.xformTable;
					arg.OldValue = this.tableComponent.DataSchema;
				}
				this.xformTable = component;
				// The table's site is set before the provider setup below, which reads this join's
				// own site.
				component.Site = this.CreateSqlSite(component);
				this.tableComponent = component as OleDbSelectTable;

				// 绑定新的物理数据库表对象
				if (this.GetSqlSite() != null)
				{
					ISqlMapper mapper = this.GetSqlSite().Mapper;
					// Provider name and connection string come from this join's site mapper; if
					// this join has no site yet, the table's schema is not configured here.
					this.GetDataFactory().TableFactory.SetDatabaseProvider(this.tableComponent.DataSchema, mapper.ProviderName);
					this.GetDataFactory().TableFactory.SetUpDataProvider(this.tableComponent.DataSchema, mapper.ConnectionString);
				}

				arg.NewChildComponent = this.xformTable;
				arg.NewValue = this.tableComponent.DataSchema;
				// 设置当前连接符语句发生了变化
				this.SetChanged(true, arg);
			}
			else if (component as OleDbJoinOn != null)
			{
				if (this.onComponent != component)
				{
					this.onComponent = component as OleDbJoinOn;
					((ISqlComponent)this.onComponent).Site = this.CreateSqlSite(this.onComponent);
					// Replacing the condition only marks the join dirty; unlike a table
					// replacement, no event arguments are produced.
					this.Changed = true;
				}
			}
			else
			{
				// 组装增加组件的提示信息
				string text = "component";
				// 组装方法的参数类型
				Type[] paras = 
                    {
                        typeof(OleDbSelectTable),
                        typeof(OleDbJoinOn)
                    };
				// 使用信息提示类，输出需要的信息
				ExceptionHelper.ThrowInvalidComponentType(text, this, paras);
			}
		}

		/// <summary>
		/// 查询当前的数据查询模块中是否存在指定的组件
		/// </summary>
		/// <param name="component">需要查询的组件</param>
		/// <returns>存在指定组件返回true，否则false</returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			// Reference comparison against the two children; null is never contained.
			return component != null &&
				(component == this.xformTable || component == this.onComponent);
		}

		/// <summary>
		/// 移除当前的组件
		/// </summary>
		/// <param name="component">需要移除的组件</param>
		/// <returns>如果成功移除当前的组件返回true，否则返回false</returns>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;
			if (component != null)
			{
				// Only the table can be removed; removing the condition throws, and any other
				// component returns false.
				if (this.xformTable == component)
				{
					// 发出组件移除的事件
					SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
					arg.PropertyName = "DataSchema";
					arg.OldChildComponent = this.xformTable;
					// Read before the fields are cleared below, so the event carries the schema
					// being removed.
					arg.OldValue = this.tableComponent.DataSchema;

					this.xformTable = null;
					this.tableComponent = null;
					//释放组件所属于的站点
					if (component.Site != null)
					{
						// remove component
						component.Site = null;
					}
					result = true;
					// 设置当然连接符语句发生了变化
					this.SetChanged(true, arg);
				}
				else if (this.onComponent == component)
				{
					// 使用信息提示类，输出需要的信息
					ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
				}
			}
			return result;
		}

		/// <summary>
		/// 记录当前组件对应的数据库命令语句
		/// </summary>
		/// <param name="component">查询组件对象</param>
		/// <param name="sql">SQL语句(Select * From Table1)</param>
		/// <returns>成功记录返回true，否则返回false</returns>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = false;
			// 如果是数据查询对象，直接记录SQL语句
			if (this.xformTable == component)
			{
				// ComponentSqlBuilder reads cd.SqlText right after calling the table's SqlBuilder,
				// so text stored here becomes the table segment of the join.
				this.cd.SqlText = sql;
				result = true;
			}
				// 如果是Join条件，直接记录
			else if (this.onComponent == component)
			{
				this.onCd.SqlText = sql;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// 注册当前组件对应的数据库参数
		/// </summary>
		/// <param name="component">数据查询组件</param>
		/// <param name="parameters">数据库参数</param>
		/// <returns>成功注册返回true，否则返回false</returns>
		protected override bool RegisterParameter(ISqlComponent component,
			IDataParameter[] parameters)
		{
			bool result = false;
			if (this.xformTable == component)
			{
				// Cleared before adding, so repeated registrations replace rather than accumulate;
				// a table that registers two parameters twice leaves two.
				this.cd.Parameters.Clear();
				this.cd.Parameters.AddRange(parameters);
				result = true;
			}
			else if (this.onComponent == component)
			{
				this.onCd.Parameters.Clear();
				this.onCd.Parameters.AddRange(parameters);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// 将当前组件发生的变化，以事件方式广播给相关的容器
		/// </summary>
		/// <param name="component">产生变化的组件</param>
		/// <param name="arg">组件变化传递的参数信息</param>
		protected override void BroadcastComponentChanged(ISqlComponent component,
            SqlComponentChangedEventArgs arg)
		{
			// 如果是当前物理连接类中，数据再构类发生变化，则设置当前语句改变
			if (this.xformTable == component)
			{
				// Table changes only mark the join dirty and are not forwarded to the container.
				this.Changed = true;
			}
				// 当前的Join条件语句发生了变化
			else if (this.onComponent == component)
			{
				// 如果已经发生了改变，则上报
				if (this.Changed == true)
				{
					// 向SQL语口容器中发出自身的语句发生改变了
					IBroadcastSqlContainerChanged bscc =
						(IBroadcastSqlContainerChanged)this.GetSqlContainer();
					// The explicit cast throws InvalidCastException if the container lacks this
					// interface. Trace: the first condition change while clean only sets Changed;
					// a second change before a rebuild is forwarded upward.
					bscc.BroadcastChanged(this, arg);
				}
				else
				{
					// 设置连接语句改变
					this.Changed = true;
				}
			}
		}

		/// <summary>
		/// 组装当前内连接的SQL语句和参数
		/// </summary>
		/// <returns>成功组装返回true，否则返回false</returns>
		protected override bool ComponentSqlBuilder()
		{
			// Changed stays set when the build fails or the table or condition is missing, so a
			// later call builds again.
			bool result = false;
			// 如果当前Join组件发生了改变的情况下，才需要重新组装SQL语句
			if (this.Changed == true)
			{
				// 获取当前的SQL语句容器
				ISqlContainer container = this.GetSqlContainer();
				// 清除原来的SQL语句
				this.joinSql.Clear();
				// 清除原来的SQL参数
				this.joinParams.Clear();
				// 组装连接条件的SQL语句段
				if (this.xformTable != null && this.onComponent != null)
				{
					// The table is built before the condition, and the condition is not built when
					// the table fails.
					result = this.xformTable.SqlBuilder();
					if (result == true)
					{
						result = ((ISqlComponent)this.onComponent).SqlBuilder();
					}
					if (result == true)
					{
						// 组装选择数据表的SQL语句
						this.joinSql.Add("INNER JOIN");
						// Segment order is fixed: "INNER JOIN", then the table text, then the
						// condition text, matching the order of the parameters below.
						this.joinSql.Add(this.cd.SqlText);
						// 增加Join条件语句
						this.joinSql.Add(this.onCd.SqlText);
						// 增加当前的SQL参数
						this.joinParams.AddRange(this.cd.Parameters);
						// Table parameters come before condition parameters because OleDb binds
						// parameters by position, so this order must follow the order of the text.
						this.joinParams.AddRange(this.onCd.Parameters);
						// 向外广播语句发生变化
						if (container != null)
						{
							// Without a container, the fragment is built but only kept locally,
							// and Changed is still cleared.
							container.RegisterSql(this, this.joinSql.ToString());
							container.RegisterParameter(this, this.joinParams.ToArray());
						}
					}
				}
				// 恢复变化状态
				if (result == true)
				{
					// Cleared only after a successful build, so a failed or incomplete build is
					// retried on the next call.
					this.Changed = false;
				}
			}
			else
			{
				// 未发生改变的情况下，直接返回成功
				result = true;
			}
			// True when nothing changed, so callers can rebuild without checking Changed first.
			return result;
		}
		#endregion Protected Method

		#region Private Method
		/// <summary>
		/// 创建数据表架构对象
		/// </summary>
		/// <param name="dataSchema">数据表架构对象</param>
		/// <param name="container">SQL语口容器</param>
		/// <returns>创建的数据表架构对象</returns>
		protected virtual ISqlComponent CreateTableForm(object dataSchema,
			ISqlContainer container)
		{
            // Delegates to the shared OleDb factory, passing this join as the container for the
            // new table form.
            return this.GetDataFactory().CreateTableForm(dataSchema, container);
        }

		/// <summary>
		/// 创建Join条件语句对象
		/// </summary>
		/// <returns>创建的Join条件语句对象</returns>
		protected virtual IOn CreateOnComponent()
		{
			// Uses the current tables field, which is still null when the single-container
			// constructor calls this.
			return new OleDbJoinOn(this.tables, this);
		}

		/// <summary>
		/// 初始化当前的实例变量
		/// </summary>
		protected virtual void InitInstance()
		{
			// Created once and reused; later builds clear them instead of creating new ones. The
			// register methods and ComponentSqlBuilder use them without null checks, so both
			// constructors call this first.
			this.cd = new CommandData();
			this.onCd = new CommandData();
			this.joinSql = new SqlTextBuilder();
			this.joinParams = new ParameterCollection();
		}
		#endregion Private Method
	}
}
