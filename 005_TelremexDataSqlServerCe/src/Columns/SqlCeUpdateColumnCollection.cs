/*
 * Keeps the set of columns chosen for an SQL Server CE update, mapping each column schema to a
 * container item that holds its SqlCeUpdateColumn component and the SQL text and parameters that
 * component produces. Columns enter through Add, AddRange, All or LoadAllColumns, but they reach
 * the dictionary only through AddComponent, which also gives each component a site.
 * ComponentSqlBuilder has each component rebuild itself; the components report back through
 * RegisterSql and RegisterParameter. It then joins their text and parameters and passes them to
 * the owning SQL container. The Changed flag from the base class decides whether a rebuild is
 * needed, and every change to the set sets it.
 */
using System;
using System.Data;
using System.ComponentModel;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Tables;
using Telremex.Data.Common;
using Telremex.Collections.Generic;
using System.Collections.Generic;

namespace Telremex.Data.SqlServerCe.Columns
{
	/// <summary>
	/// 实现表示需要更新的数据列集合的类。
	/// </summary>
	public class SqlCeUpdateColumnCollection : UpdateColumnCollection
	{
		/// <summary>
		/// Keyed by Column, and through AddRefKey also by component reference, so that
		/// component-based lookups such as ContainsRefKey and RemoveWithKey work.
		/// </summary>
		private MultiKeyValuePairCollection<Column, ContainerItem> componentDictionary;
		private SqlCeUpdateTable table = null;
		/// <summary>
		/// Joins the component texts with the comma separator set in InitInstance; cleared and
		/// refilled on each rebuild.
		/// </summary>
		private SqlTextBuilder temp;
		private ParameterCollection sqlParameters;

		/// <summary>
		/// 获取列集合中指定名称的列
		/// </summary>
		/// <param name="column">对象的关键值。</param>
		/// <returns>指定名称的列</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new SqlCeUpdateColumn this[Column column] {
			get {
				// Yields null when the column is not in the collection, because GetColumnComponent
				// returns null in that case.
				return this.GetColumnComponent(column) as SqlCeUpdateColumn;
			}
		}

		/// <summary>
		/// 获取集合关联的数据表对象。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new SqlCeUpdateTable Table
		{
			get
			{
				return this.table;
			}
		}

		/// <summary>
		/// 初始化 SqlCeUpdateColumnCollection 类的新实例。
		/// </summary>
		/// <param name="table"></param>
		/// <param name="sqlContainer"></param>
		protected internal SqlCeUpdateColumnCollection(SqlCeUpdateTable table, ISqlContainer sqlContainer)
		{
			// Must run first, because the dictionary and the build buffers are created here.
			// Because table starts as null, passing a non-null table marks the collection changed.
			this.InitInstance();

			this.SetTable(table);
			this.SetSqlContainer(sqlContainer);
		}

		/// <summary>
		/// 将数据表的所有数据列添加至集合集合中。
		/// </summary>
		public override void All()
		{
			// The work is done by the SqlCeUpdateAll object, which is given both the table and
			// this collection.
			new SqlCeUpdateAll(this.Table, this);
		}

		/// <summary>
		/// 添加一个数据列到集合中。
		/// </summary>
		/// <param name="column">相关的数据列。</param>
		public override void Add(Column column)
		{
			// Read-only and already-present columns both throw an invalid-column error here, while
			// AddRange silently skips them.
			if (column == null)
			{
				throw new ArgumentNullException("column");
			}

			//判断是否时可设置的列
			if (column.ReadOnly)
			{
				ExceptionHelper.ThrowInvalidColumn("column", ((FieldBase)column).Name);
			}

			//判断是否有已经存在
			if (this.componentDictionary.Contains(column))
			{
				ExceptionHelper.ThrowInvalidColumn("column", ((FieldBase)column).Name);
			}

			SqlCeUpdateColumn sqlColumn = null;
			//获取相关的表对象
			try
			{
				// Any failure while looking the column up in the table's own collection is
				// reported as column-not-found.
				sqlColumn = this.Table.Columns[column];
			}
			catch
			{
				ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
			}

			//创建新的数据列
			new SqlCeUpdateColumn(sqlColumn, this, true);
		}

		/// <summary>
		/// 添加一系列数据列到集合中。
		/// </summary>
		/// <param name="columns">相关的数据列。</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void AddRange(Column[] columns)
		{
			// The same checks as Add, but rejected columns are skipped instead of throwing. A
			// missing column still throws.
			foreach (Column column in columns)
			{
				if (!column.ReadOnly)
				{
					if (!this.componentDictionary.Contains(column))
					{
						SqlCeUpdateColumn sqlColumn = null;
						//获取相关的表对象
						try
						{
							sqlColumn = this.Table.Columns[column];
						}
						catch
						{
							ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
						}
						//创建新的数据列
						new SqlCeUpdateColumn(sqlColumn, this, true);
					}
				}
			}
		}

		/// <summary>
		/// 清空集合。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear()
		{
			this.componentDictionary.Clear();
			// Marks the collection changed so the next ComponentSqlBuilder call rebuilds from the
			// now-empty set.
			base.Changed = true;
		}

		/// <summary>
		/// 从集合中移除一个数据列。
		/// </summary>
		/// <param name="column">相关的数据列。</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Remove(Column column)
		{
			// Finds the component by column, then removes it through RemoveComponent, so site
			// clearing and the Changed flag are handled in one place.
			return this.RemoveComponent(this.componentDictionary[column].Value.SqlComponent);
		}

		/// <summary>
		/// 获取枚举器。
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override System.Collections.IEnumerator GetEnumerator()
		{
			// Enumerates the Column keys, not the components.
			return this.componentDictionary.Keys.GetEnumerator();
		}

		/// <summary>
		/// 获取集合相关的DataFactory实例。
		/// </summary>
		/// <returns>DataFactory</returns>
		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		/// <summary>
		/// 获取包含的组件集合。
		/// </summary>
		/// <returns></returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			List<ISqlComponent> list = new List<ISqlComponent>();

			// Yields an empty component collection if the dictionary has not been created yet.
			if(this.componentDictionary != null)
			{
				foreach ( KeyValuePair<Column, ContainerItem> pair in this.componentDictionary)
				{
					list.Add(pair.Value.SqlComponent);
				}
			}

			return new SqlComponentCollection(list.ToArray());
		}

		/// <summary>
		/// 获取所包含的组件的数量。
		/// </summary>
		/// <returns></returns>
		protected override int GetItemsCount()
		{
			return this.componentDictionary.Count;
		}

		/// <summary>
		/// 获取相应的数据列组件。
		/// </summary>
		/// <param name="column">相关的数据列。</param>
		/// <returns></returns>
		protected override ColumnComponent GetColumnComponent(Column column)
		{
			ColumnComponent component = null;
			
			//如果包含则获取
			if (this.componentDictionary.Contains(column))
			{
				component = this.componentDictionary[column].Value.SqlComponent as ColumnComponent;
			}

			return component;
		}

		/// <summary>
		/// 获取包含的数据列的显示。
		/// </summary>
		/// <returns></returns>
		protected override Column[] GetColumnSchema()
		{
			// For three stored columns this gives an array of length three, in the dictionary's
			// key order.
			Column[] schemas = new Column[this.componentDictionary.Count];
			this.componentDictionary.Keys.CopyTo(schemas, 0);

			return schemas;
		}

		/// <summary>
		/// 获取关联的表对象。
		/// </summary>
		/// <returns></returns>
		protected virtual SqlCeUpdateTable GetTable()
		{
			return this.table;
		}

		/// <summary>
		/// 设置相应的表对象。
		/// </summary>
		/// <param name="table"></param>
		protected virtual void SetTable(SqlCeUpdateTable table)
		{
			// Changed is set only when the reference actually differs.
			if (this.table != table)
			{
				this.table = table;
				base.Changed = true;
			}
		}

		/// <summary>
		/// 添加/创建组件。
		/// </summary>
		/// <param name="component">相应的组件。</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// Only SqlCeUpdateColumn is accepted. Its ColumnSchema is the key: a null key throws
			// argument-null and a duplicate key throws column-exists. The entry is stored first,
			// then given a site, then indexed by reference, so that later ContainsRefKey checks
			// find it.
			Column key = null;
			ContainerItem item = null;

			//判断组件类型
			if (component is SqlCeUpdateColumn)
			{
				SqlCeUpdateColumn column = component as SqlCeUpdateColumn;

				key = column.ColumnSchema;
				item = new ContainerItem();
				item.SqlComponent = component;
			}
			else
			{
				throw new ArgumentException("component");
			}

			//如果可以加载
			if (key != null)
			{
				//如果没有包含
				if (!this.componentDictionary.Contains(key))
				{
					//进行加载
					this.componentDictionary.Add(key, item);
					//创建站点
					component.Site = this.CreateSqlSite(component);
					//加载引用
					this.componentDictionary.AddRefKey(key, component);
					//标志为改变
					base.Changed = true;
				}
				else
				{
					ExceptionHelper.ThrowColumnExists("ColumnSchema");
				}
			}
			else
			{
				ExceptionHelper.ThrowArgumentNull("ColumnSchema");
			}
		}

		/// <summary>
		/// 检查是否包含需要的组件。
		/// </summary>
		/// <param name="component">相应的组件</param>
		/// <returns></returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.componentDictionary.ContainsRefKey(component);
		}

		/// <summary>
		/// 从集合中移除一个组件。
		/// </summary>
		/// <param name="component">相应的组件。</param>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;

			if (component != null)
			{
				// Removes the entry by component reference. A null or unknown component gives
				// false and leaves Changed untouched.
				result = this.componentDictionary.RemoveWithKey(component);
			}

			//判断是否存在和删除
			if (result)
			{
				//清除站点
				if (component.Site != null)
				{
					component.Site = null;
				}

				//标志为改变
				base.Changed = true;
			}

			return result;
		}

		/// <summary>
		/// Called back by a component while it builds. It stores the component's text in its
		/// container item, and returns false if the component does not belong to this collection.
		/// </summary>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = this.componentDictionary.ContainsRefKey(component);

			if (result)
			{
				this.componentDictionary.Key[component].Value.CommandData.SqlText = sql;
			}

			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = this.componentDictionary.ContainsRefKey(component);

			if (result)
			{
				ContainerItem item = this.componentDictionary.Key[component].Value;

				// Replaces rather than appends, so repeated builds do not duplicate parameters.
				item.CommandData.Parameters.Clear();
				item.CommandData.Parameters.AddRange(parameters);
			}

			return result;
		}

		/// <summary>
		/// Example: with Changed set and columns A and B, A and B each run SqlBuilder. Their
		/// non-empty texts are then joined with commas, and their parameters are gathered into one
		/// list for the container.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool result = true;

			//如果改变则重建语句
			if (base.Changed)
			{
				//清空临时存储变量
				this.temp.Clear();
				this.sqlParameters.Clear();

				//调用相应的组件重建语句
				foreach (KeyValuePair<Column, ContainerItem> pair in this.componentDictionary)
				{
					//组件重建语句
					result = pair.Value.SqlComponent.SqlBuilder();
					//如果重建失败，则中止循环
					if (!result)
					{
						// Stops at the first failing component; Changed stays true, so the next
						// call retries the whole build.
						break;
					}
				}

				if (result)
				{
					//获取相应的容器对象
					ISqlContainer component = this.GetSqlContainer();
					
					//获取SQL语句
					foreach (KeyValuePair<Column, ContainerItem> pair in this.componentDictionary)
					{
						// Components that produced no text add nothing to the joined statement.
						if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText))
						{
							this.temp.Add(pair.Value.CommandData.SqlText);
						}

						if (pair.Value.CommandData.Parameters != null)
						{
							this.sqlParameters.AddRange(pair.Value.CommandData.Parameters);
						}
					}

					//如果可用则向相应的容器注册
					if (component != null)
					{
						// Without a container the text is built but not passed on, and Changed is
						// still cleared.
						component.RegisterSql(this, this.temp.ToString());
						component.RegisterParameter(this, this.sqlParameters.ToArray());
					}
				}

				// Changed is cleared only when every component built successfully.
				base.Changed = !result;
			}
			else
			{
				// Nothing changed since the last successful build, so the previously registered
				// text stands.
				result = true;
			}

			//返回结果
			return result;
		}

		/// <summary>
		/// 用于初始化的操作，取代构造函数的初始化操作。
		/// </summary>
		protected virtual void InitInstance()
		{
			// Separator and buffers are fixed here; ComponentSqlBuilder relies on all three
			// existing.
			this.componentDictionary = new MultiKeyValuePairCollection<Column, ContainerItem>();
			this.temp = new SqlTextBuilder(",");
			this.sqlParameters = new ParameterCollection();
		}

		internal void LoadAllColumns()
		{
			// Clears directly without setting Changed; AddRange then adds every non-read-only
			// schema column, and each addition marks the collection changed.
			this.componentDictionary.Clear();
			this.AddRange(this.Table.Columns.Schema);
		}
	}
}
