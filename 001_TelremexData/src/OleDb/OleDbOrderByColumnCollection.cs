using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;

using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Tables;
namespace Telremex.Data.OleDb
{
	/// <summary>
	/// 表示 ORDER BY 中的字段集合。
	/// </summary>
	public sealed class OleDbOrderByColumnCollection :
		OrderByColumnCollection
	{
		#region Fields
		private Telremex.Collections.Generic.MultiKeyValuePairCollection<Column, ContainerItem>
			components;
		private OleDbSelectTableCollection tables;
		private SqlTextBuilder sqlText;
		private ParameterCollection parameters;
		#endregion

		#region Constructors

		/// <summary>
		/// 使用指定的数据表集合初始化 <see cref="OleDbOrderByColumnCollection" /> 类的新实例。
		/// </summary>
		/// <param name="tables">字段所属的数据表集合。</param>
		/// <param name="container">
		/// 包含当前 OleDb 字段集合的 SQL 语句容器。
		/// </param>
		public OleDbOrderByColumnCollection(
			OleDbSelectTableCollection tables, ISqlContainer container)
		{
			// 初始化实例
			this.CreateComponentsInstance();

			// 设置属性
			this.Tables = tables;
			this.SetSqlContainer(container);
		}

		#endregion

		#region Properties

		/// <summary>
		/// 获取指定的字段。
		/// </summary>
		/// <param name="column">要获取的字段。</param>
		/// <returns>已获取的字段。</returns>
		public OleDbOrderByColumn this[Column column]
		{
			get { return this.GetColumn(column) as OleDbOrderByColumn; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// 将字段添加到集合中。
		/// </summary>
		/// <param name="column">要添加的字段。</param>
		public override void Add(Column column)
		{
			this.Add(column, SortOrder.Ascending);
		}

		/// <summary>
		/// 将字段添加到集合中。
		/// </summary>
		/// <param name="column">要添加的字段。</param>
		/// <param name="order">字段的排序顺序。</param>
		public void Add(Column column, SortOrder order)
		{
			// A duplicate column is rejected here with ArgumentException, before the table lookup,
			// so no component is created for it.
			if (this.components.Contains(column))
			{
				throw new ArgumentException(Resources.COL_REPEAT);
			}

			// The column is never added here: the constructor is expected to register itself with
			// this collection through AddComponent, which rejects anything that is not an
			// OleDbSelectColumn.
			new OleDbOrderByColumn(column, this.GetTable(column), order, this);
		}

		/// <summary>
		/// 将一组字段添加到集合中。
		/// </summary>
		/// <param name="columns">要添加的字段。</param>
		public void AddRange(Column[] columns)
		{
			// Unlike Add, columns already present are skipped silently, and each new one gets the
			// constructor's default sort order.
			foreach (Column column in columns)
			{
				if (!this.components.Contains(column))
				{
					new OleDbOrderByColumn(column, this.GetTable(column), this);
				}
			}
		}

		/// <summary>
		/// 从集合中移除所有的元素。
		/// </summary>
		public override void Clear()
		{
			this.components.Clear();
			this.Changed = true;
		}

		/// <summary>
		/// 从集合中移除字段的第一个匹配项。
		/// </summary>
		/// <param name="column">要移除的字段。</param>
		/// <returns>
		/// 如果已从集合中移除 <paramref name="column" />，则为 true；否则为 false。
		/// </returns>
		public override bool Remove(Column column)
		{
			// A column that is not in the collection is reported as not removed before the
			// indexer is read.
			if (!this.components.Contains(column))
			{
				return false;
			}
			return this.RemoveComponent(this.components[column].Value.SqlComponent);
		}

		/// <summary>
		/// 确定某个字段是否在 <see cref="OleDbOrderByColumnCollection" />
		/// 中。
		/// </summary>
		/// <param name="column">
		/// 要在 <see cref="OleDbOrderByColumnCollection" /> 中定位的字段。
		/// </param>
		/// <returns>
		/// 如果在 <see cref="OleDbOrderByColumnCollection" />
		/// 中找到该字段，则为 true；否则为 false。
		/// </returns>
		public bool Contains(Column column)
		{
			return this.components.Contains(column);
		}
		#endregion

		#region Override Methods

		/// <summary>
		/// 返回一个循环访问该实例所表示的集合的枚举器。
		/// </summary>
		/// <returns>
		/// 一个可用于循环访问集合的 <see cref="T:System.Collections.IEnumerator" /> 对象。
		/// </returns>
		public override IEnumerator GetEnumerator()
		{
			return this.components.Keys.GetEnumerator();
		}

		/// <summary>
		/// 在派生类中使用时，将 <see cref="Telremex.Data.ISqlComponent" /> 添加到集合中。
		/// </summary>
		/// <param name="component">要添加的组件。</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// 当源对象未定义时，通过给变量赋值以创建引用
			Column column = null;
			ContainerItem obj = null;

			// 强制类型转换手动添加进集合
			if (component is OleDbSelectColumn)
			{
				OleDbSelectColumn columnComp = component as OleDbSelectColumn;
				column = columnComp.ColumnSchema;

				obj = new Telremex.Data.Common.ContainerItem();
				obj.SqlComponent = component;
			}
			else
			{
				// Only OleDbSelectColumn components are accepted; every other type ends here, so
				// the null-column branch below is reached only when ColumnSchema is null.
				throw this.GetDataFactory().CreateSqlObjectException(
					Resources.COL_ADD_INVALID, null);
			}

			// 判断字段对象被定义
			if (column != null)
			{
				// 判断字段是否已添加至集合
				if (!this.components.Contains(column))
				{
					// The column key is stored before the Site is created, and the component is
					// linked as a reference key only after that; RegisterSql and RegisterParameter
					// locate items through that reference key.
					this.components.Add(column, obj);

					// 创建 Site 对象
					component.Site = this.CreateSqlSite(component);

					this.components.AddRefKey(column, component);
					this.Changed = true;
				}
				else
				{
					// AddComponent reports a duplicate through the data factory's exception, while
					// Add throws ArgumentException for the same case.
					throw this.GetDataFactory().CreateSqlObjectException(
						Resources.COL_REPEAT, null);
				}
			}
			else
			{
				// 基本组件项无效
				throw this.GetDataFactory().CreateSqlObjectException(string.Format(
					CommonResources.ITEM_ADD_INVALID, "Column",
					component), null);
			}
		}

		/// <summary>
		/// 确定 <see cref="Telremex.Data.SqlComponentCollection" /> 
		/// 是否包含对应的组件。
		/// </summary>
		/// <param name="component">
		/// 要从 <see cref="Telremex.Data.SqlComponentCollection" /> 
		/// 中定位的组件。
		/// </param>
		/// <returns>
		/// 如果在 <see cref="Telremex.Data.SqlComponentCollection" /> 
		/// 中已找到该组件，则为 true；否则为 false。
		/// </returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.components.ContainsRefKey(component);
		}

		/// <summary>
		/// 从 <see cref="Telremex.Data.SqlComponentCollection" /> 中移除组件的第一个匹配项。
		/// </summary>
		/// <param name="component">要移除的组件。</param>
		/// <returns>
		/// 如果已从集合中移除 <paramref name="component"/>，则为 true；
		/// 否则为 false。
		/// </returns>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			// 从集合中移除指定的组件
			bool removed = false;

			if (component != null)
			{
				// Removal is by reference key, so only the same component instance that was added
				// can be removed.
				removed = this.components.RemoveWithKey(component);
			}

			// 通知更改
			if (removed)
			{
				// 移除组件关联的 Site 对象
				if (component.Site != null)
				{
					// The Site is detached only after a successful removal, so a component that
					// was not found keeps its Site.
					component.Site = null;
				}
				this.Changed = true;
			}

			return removed;
		}

		/// <summary>
		/// 向组件的容器注册 SQL 语句。
		/// </summary>
		/// <param name="component">SQL 组件。</param>
		/// <param name="sql">SQL 语句。</param>
		/// <returns>
		/// 如果集合中包含该组件，则为 true；否则为 false。
		/// </returns>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// 判断集合中是否包含指定的组件
			bool found = this.components.ContainsRefKey(component);

			if (found)
			{
				// 注册组件特有的的 SQL 语句与参数
				this.components.Key[component].Value.CommandData.SqlText = sql;
			}

			return found;
		}

		/// <summary>
		/// 向组件的容器注册参数集合。
		/// </summary>
		/// <param name="component">SQL 组件。</param>
		/// <param name="parameters">参数集合。</param>
		/// <returns>
		/// 如果集合中包含该组件，则为 true；否则为 false。
		/// </returns>
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool found = this.components.ContainsRefKey(component);

			if (found)
			{
				ContainerItem info = this.components.Key[component].Value;
				// Parameters are replaced rather than appended, so rebuilding a component does not
				// accumulate its earlier parameters.
				info.CommandData.Parameters.Clear();
				info.CommandData.Parameters.AddRange(parameters);
			}

			return found;
		}

		/// <summary>
		/// 在派生类中实现时，分析每个 SQL 组件自身对应的 SQL 语句。
		/// </summary>
		/// <returns>
		/// 如果成功分析组件自身对应的 SQL 语句，则为 true；否则为 false。
		/// </returns>
		protected override bool ComponentSqlBuilder()
		{
			// 初始化方法返回值
			bool result = true;

			// 分析组件自身对应的 SQL 语句
			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();

				// 初始化 SQL 语句
				this.sqlText.Clear();

				// 初始化参数集合
				this.parameters.Clear();

				// 尝试通知集合中所有组件对象分析自身对应的 SQL 语句
				foreach (KeyValuePair<Column, ContainerItem>
					pair in this.components)
				{
					// Every component rebuilds its own SQL first; the first failure stops the
					// loop, and nothing is sent to the container.
					result = pair.Value.SqlComponent.SqlBuilder();
					if (!result) break;
				}

				// 判断成功通知组件对象
				if (result)
				{
					// 将组件对象的 SQL 语句及参数注册到 SQL 语句容器中
					foreach (KeyValuePair<Column, ContainerItem>
						pair in this.components)
					{
						// Empty fragments are skipped so the comma delimiter never produces an
						// empty entry; for example, fragments "A ASC", "" and "B DESC" join as "A
						// ASC,B DESC".
						if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText))
						{
							this.sqlText.Add(pair.Value.CommandData.SqlText);
						}
						if (pair.Value.CommandData.Parameters != null)
						{
							this.parameters.AddRange(
								pair.Value.CommandData.Parameters);
						}
					}

					// With no container the text is still built but goes nowhere, and Changed is
					// cleared all the same, so it is not rebuilt until something changes again.
					if (container != null)
					{
						container.RegisterSql(this, this.sqlText.ToString());
						container.RegisterParameter(this, this.parameters.ToArray());
					}
				}

				// 重置修改状态
				this.Changed = false;
			}
			else
			{
				// Nothing has changed, so the text registered earlier is still current.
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
		/// 获取元素节点的 SQL 组件集合。
		/// </summary>
		/// <returns>一个 <see cref="Telremex.Data.SqlComponentCollection" />。</returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			System.Collections.Generic.List<ISqlComponent> list =
				new System.Collections.Generic.List<ISqlComponent>();

			foreach (KeyValuePair<Column, ContainerItem>
				pair in this.components)
			{
				list.Add(pair.Value.SqlComponent);
			}

			return new SqlComponentCollection(list.ToArray());
		}

		/// <summary>
		/// 获取集合中的元素总个数。
		/// </summary>
		/// <returns>元素总个数。</returns>
		protected override int GetItemsCount()
		{
			return this.components.Count;
		}

		/// <summary>
		/// 获取指定的字段。
		/// </summary>
		/// <param name="column">要获取的字段。</param>
		/// <returns>已获取的字段。</returns>
		protected override Telremex.Data.Common.ColumnComponent GetColumn(
			Column column)
		{
			Telremex.Data.Common.ColumnComponent result = null;

			if (this.components.Contains(column))
			{
				result = this.components[column].Value.SqlComponent as
					Telremex.Data.Common.ColumnComponent;
			}

			return result;
		}

		#endregion

		#region Properties
		private OleDbSelectTableCollection Tables
		{
			get { return this.tables; }
			set
			{
				if (this.tables != value)
				{
					this.tables = value;
					// Replacing the table collection marks the clause as changed, since each
					// column's table was resolved against the old collection.
					this.Changed = true;
				}
			}
		}
		#endregion

		#region Methods
		private void CreateComponentsInstance()
		{
			this.components =
				new Telremex.Collections.Generic.MultiKeyValuePairCollection
				<Column, ContainerItem>();

			// 初始化构造 SQL 语句时使用的变量
			this.sqlText = new SqlTextBuilder(",");
			this.parameters = new ParameterCollection();
		}

		private OleDbSelectTable GetTable(Column column)
		{
			// 检测包含该字段的数据表是否存在
			OleDbSelectTable table = null;
			// Any failure in the table lookup, such as a missing key or a null column, becomes the
			// same ArgumentException.
			try
			{
				table = this.tables[column.DataSchema];
			}
			catch
			{
				throw new System.ArgumentException(
					Resources.COL_TABLE_NOT_EXIST);
			}

			return table;
		}
		#endregion
	}
}
