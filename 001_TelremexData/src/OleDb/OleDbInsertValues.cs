using System.Collections.Generic;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
	/// <summary>
	/// OleDb 数据库 INSERT 语句 VALUES 表达式相关对象的数据类。
	/// </summary>
	public class OleDbInsertValues : InsertValuesComponent
	{
		#region Fields
		private Dictionary<ISqlComponent, CommandData> constantDict;
		private OleDbInsertColumnCollection selectedColumn;
		private DelimitedStringBuilder sqlText;
		private ParameterCollection parameters;
		#endregion

		#region Constructors
		/// <summary>
		/// 使用指定的 OleDb 表达式集合和容器初始化
		/// <see cref="OleDbInsertValues" /> 类的新实例。
		/// </summary>
		/// <param name="columns">表达式集合。</param>
		/// <param name="container">
		/// 保存本实例及属于本实例下的 SQL 组件的容器。
		/// </param>
		public OleDbInsertValues(
			OleDbInsertColumnCollection columns, ISqlContainer container)
		{
			// 初始化 SQL 语句、组件、容器等实例
			this.InitInstance();

			// 设置要插入的表达式
			this.SetInsertColumns(columns);

			// 设置 SQL 语句容器
			this.SetSqlContainer(container);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// 获取 <see cref="Telremex.Data.OleDb.OleDbInsertColumnCollection" />
		/// 以获得当前 INSERT 语句要插入的表达式。
		/// </summary>
		/// <value>
		/// <see cref="Telremex.Data.OleDb.OleDbInsertColumnCollection" />，
		/// 它包含当前 INSERT 语句要插入的表达式。
		/// </value>
		public OleDbInsertColumnCollection Columns
		{
			get { return this.GetSelectedColumns() as OleDbInsertColumnCollection; }
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// 在派生类中实现时，分析当前 SQL 组件对应的 SQL 语句。
		/// </summary>
		/// <returns>
		/// 如果成功分析当前 SQL 组件对应的 SQL 语句，则为 true；否则为 false。
		/// </returns>
		protected override bool ComponentSqlBuilder()
		{
			// 初始化方法返回值
			bool result = false;

			// 分析当前 SQL 组件对应的 SQL 语句
			if (this.Changed)
			{
				// 初始化 SQL 语句
				this.constantDict.Clear();
				this.sqlText.Clear();

				// 初始化参数集合
				this.parameters.Clear();

				// An empty column collection leaves the result false and registers nothing, yet
				// Changed is still reset, so later calls return true with no VALUES clause.
				if (((IColumnCollection)this.selectedColumn).Count > 0)
				{
					DelimitedStringBuilder constantSql = new DelimitedStringBuilder(",");
					CommandData constantData = null;
					foreach (OleDbInsertColumn column in this.selectedColumn.Items)
					{
						constantData = this.AnalyzeExpression(column, column.DataSource);
						// Dictionary.Add throws if the same column appears twice in Items.
						this.constantDict.Add(column, constantData);
					}

					// Values are joined in dictionary enumeration order, not in the order of
					// Items.
					foreach (KeyValuePair<ISqlComponent, CommandData>
						item in this.constantDict)
					{
						// Empty value fragments are dropped, so the number of values can be
						// smaller than the number of columns.
						if (!string.IsNullOrEmpty(item.Value.SqlText))
						{
							constantSql.Add(item.Value.SqlText);
						}
						if (item.Value.Parameters != null)
						{
							this.parameters.AddRange(item.Value.Parameters);
						}
					}

					// The builder here has no explicit delimiter, so these four pieces are joined
					// by its default delimiter, whatever that is.
					this.sqlText.Add("VALUES");

					this.sqlText.Add("(");
					this.sqlText.Add(constantSql.ToString());
					this.sqlText.Add(")");

					if (this.GetSqlContainer() != null)
					{
						// 注册 SQL 语句及其参数
						this.GetSqlContainer().RegisterSql(this, this.sqlText.ToString());
						this.GetSqlContainer().RegisterParameter(this, this.parameters.ToArray());
					}

					result = true;
				}

				// 重置修改状态
				this.Changed = false;
			}
			else
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 获取用于访问 SQL 语句组件的数据工厂。
		/// </summary>
		/// <returns>一个 <see cref="Telremex.Data.Common.DataFactory" />。</returns>
		protected override Telremex.Data.Common.DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		/// <summary>
		/// 获取要插入的表达式。
		/// </summary>
		/// <returns>一个 <see cref="Telremex.Data.Common.InsertColumnCollection" />。</returns>
		protected override InsertColumnCollection GetSelectedColumns()
		{
			return this.selectedColumn;
		}

		/// <summary>
		/// 设置要插入的表达式。这是一个虚拟方法。
		/// </summary>
		/// <param name="columns">OleDb 表达式集合。</param>
		protected virtual void SetInsertColumns(OleDbInsertColumnCollection columns)
		{
			// Assigning the same collection again leaves Changed as it is.
			if (this.selectedColumn != columns)
			{
				this.selectedColumn = columns;
				this.Changed = true;
			}
		}

		/// <summary>
		/// 设置当前 SQL 组件的 SQL 语句容器。
		/// </summary>
		/// <param name="container">SQL 语句容器。</param>
		protected override void SetSqlContainer(ISqlContainer container)
		{
			// 首先执行基本操作
			base.SetSqlContainer(container);

			// 表达式容器侦听 SQL 字段对象容器
			ISqlSite site = this.GetSqlSite();
			// Change events are only heard when the container holding this component broadcasts
			// them; otherwise column edits do not mark this clause as changed.
			if (site != null && site.Container
				is IBroadcastSqlContainerChanged)
			{
				((IBroadcastSqlContainerChanged)site.Container)
					.SqlComponentChanged += new SqlComponentChangedEventHandler(
					this.ColumnsComponentChanged);
			}
		}

		/// <summary>
		/// 响应表达式集合中的项的更改事件。这是一个虚拟方法。
		/// </summary>
		/// <param name="sender">发送方对象。</param>
		/// <param name="e">描述事件数据的对象。</param>
		protected virtual void ColumnsComponentChanged(
			ISqlContainer sender, SqlComponentChangedEventArgs e)
		{
			// 响应事件
			if (e != null && e.SqlComponent
				is OleDbInsertColumnCollection)
			{
				// Only changes raised by an insert column collection force a rebuild.
				this.Changed = true;
			}
		}

		/// <summary>
		/// 初始化实例。这是一个虚拟方法。
		/// </summary>
		protected virtual void InitInstance()
		{
			this.constantDict =
				new Dictionary<ISqlComponent, CommandData>();

			// 初始化构造 SQL 语句的实例
			this.sqlText = new DelimitedStringBuilder();

			// 初始化构造 SQL 语句的变量
			this.parameters = new ParameterCollection();
		}
		#endregion
	}
}
