/*
 * Holds the GROUP BY column list of an OLE DB select statement and turns it into SQL text and
 * parameters. Each column's component is stored twice, by its Column key and by the component
 * itself, so callbacks from a component (RegisterSql, RegisterParameter) can find their entry.
 * ComponentSqlBuilder has every stored component build its SQL, joins the results and passes them,
 * with the parameters, to the outer container. The collection also watches the owning table
 * collection and drops group-by columns whose table is removed, reporting each drop through
 * ColumnsChanged. A shared Changed flag marks when the text must be rebuilt.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;

using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Tables;
namespace Telremex.Data.OleDb
{
	/// <summary>
	/// OleDbGroupBy语句内的字段集合类。
	/// </summary>
	public sealed class OleDbGroupByColumnCollection : GroupByColumnCollection
	{
		#region 字段

		/// <summary>
		/// Keyed by Column; AddRefKey also links each entry to its component, so lookups work from
		/// either side.
		/// </summary>
		private MultiKeyValuePairCollection<Column, ContainerItem> columns = null;

		private OleDbSelectTableCollection selectTables;

		private SqlTextBuilder columnNames;

		private ParameterCollection commandParameters;

		/// <summary>
		/// Backing delegate for ColumnsChanged; RemoveComponent invokes it directly.
		/// </summary>
		private NotifyCollectionChangedEventHandler colsChanged;

		#endregion

		#region 属性

		/// <summary>
		/// 获取指定索引的字段组件。
		/// </summary>
		public OleDbSelectColumn this[Column column]
		{
			get
			{
				// Gives null when the column is absent or its component is not an
				// OleDbSelectColumn.
				return GetColumnComponent(column) as OleDbSelectColumn;
			}
		}

		/// <summary>
		/// 发生在对象中的字段集操作进行时的事件。
		/// </summary>
		internal event NotifyCollectionChangedEventHandler ColumnsChanged
		{
			add
			{
				// Lock-free subscribe: combine onto a snapshot and retry when another thread
				// replaced the delegate between the read and the CompareExchange.
				NotifyCollectionChangedEventHandler handler = this.colsChanged;
				NotifyCollectionChangedEventHandler handler2;
				do
				{
					handler2 = handler;
					NotifyCollectionChangedEventHandler value2 = (NotifyCollectionChangedEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.colsChanged, value2, handler2);
				} while (handler != handler2);
			}
			remove
			{
				// Same retry loop as add, using Delegate.Remove.
				NotifyCollectionChangedEventHandler handler = this.colsChanged;
				NotifyCollectionChangedEventHandler handler2;
				do
				{
					handler2 = handler;
					NotifyCollectionChangedEventHandler value2 = (NotifyCollectionChangedEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.colsChanged, value2, handler2);
				} while (handler != handler2);
			}
		}

		#endregion

		#region 构造函数

		#region OleDbGroupByColumnCollection(OleDbSelectTableCollection tables)
		/// <summary>
		/// 初始化<see cref="OleDbGroupByColumnCollection"/>类的新实例。
		/// </summary>
		/// <param name="tables">参与构造表达式的表集合。</param>
		/// <param name="container">组成的源组件的容器。</param>
		public OleDbGroupByColumnCollection(OleDbSelectTableCollection tables, ISqlContainer container)
		{
			// Must run first, because SetTables and every later member rely on the collections
			// created here.
			Init();

			SetTables(tables);

			SetSqlContainer(container);
		}
		#endregion

		#endregion

		#region 方法

		#region Add
		/// <summary>
		/// 添加新字段组件。
		/// </summary>
		/// <param name="column">字段组件。</param>
		public override void Add(Column column)
		{
			// Duplicates throw here, while AddRange skips them instead.
			if (columns.Contains(column))
			{
				throw new ArgumentException(System.Resources.Resource.AlreadyContainColumn);
			}

			// Throws ArgumentException when the column's table is not in the select tables.
			OleDbSelectTable table = GetTable(column);

			// The component is built with this collection as its container; the only shown code
			// that stores an entry in columns is AddComponent.
			OleDbGroupByColumn groupbyCol =
				new OleDbGroupByColumn(table.Columns[column], this);
		}

		#endregion

		#region AddRange

		/// <summary>
		/// 添加一组字段组件。
		/// </summary>
		/// <param name="columns"></param>
		public void AddRange(Column[] columns)
		{
			OleDbSelectTable table = null;

			foreach (Column column in columns)
			{
				// Columns already held are skipped silently, and a column from a table that was
				// not joined stops the loop partway with an ArgumentException.
				if (!this.columns.Contains(column))
				{
					table = GetTable(column);

					OleDbGroupByColumn groupbyCol =
						new OleDbGroupByColumn(table.Columns[column], this);
				}
			}
		}

		#endregion

		#region Clear

		/// <summary>
		/// 清除所有的字段组件。
		/// </summary>
		public override void Clear()
		{
			// Unlike RemoveComponent, this neither resets component sites nor raises
			// ColumnsChanged.
			this.columns.Clear();

			Changed = true;
		}

		#endregion

		#region Remove

		/// <summary>
		/// 删除指定的字段组件。
		/// </summary>
		public override bool Remove(Column column)
		{
			// Looks up the entry by Column and removes it through its component, so site reset,
			// event and Changed all apply.
			return RemoveComponent(this.columns[column].Value.SqlComponent);
		}

		#endregion

		#region Contains
		/// <summary>
		/// 确定OleDbGroupByColumnCollection是否含有特定的值。
		/// </summary>
		/// <param name="column">要在OleDbGroupByColumnCollection中定位的对象。</param>
		/// <returns>如果在OleDbGroupByColumnCollection中找到<paramref name="column"/>则为
		/// <value>true</value>；否则为<value>false</value>。</returns>
		public bool Contains(Column column)
		{
			return columns.Contains(column);
		}

		#endregion

		#region GetEnumerator
		/// <summary>
		/// 返回循环访问集合的枚举数。
		/// </summary>
		public override System.Collections.IEnumerator GetEnumerator()
		{
			return columns.Keys.GetEnumerator();
		}

		#endregion

		internal bool EqualsInDataSchema(Column column)
		{
			bool result = false;

			// An empty collection returns false.
			if (columns.Count > 0)
			{
				foreach (Column col in columns.Keys)
				{
					result = column.EqualsInDataSchema(col);

					if (result)
					{
						break;
					}
				}
			}

			return result;
		}

		#region AddComponent

		protected override void AddComponent(ISqlComponent component)
		{
			Column column = null;
			ContainerItem item = null;

			// Only OleDbSelectColumn components are accepted; the entry key is the component's
			// ColumnSchema.
			if (component is OleDbSelectColumn)
			{
				OleDbSelectColumn col = component as OleDbSelectColumn;

				column = col.ColumnSchema;

				item = new ContainerItem();
				item.SqlComponent = component;
			}
			else
			{
				throw GetDataFactory().CreateSqlObjectException(System.Resources.Resource.SqlComponentTypeError, null);
			}

			if (column != null)
			{
				if (!columns.Contains(column))
				{
					columns.Add(column, item);

					// The site is created after the entry exists, then AddRefKey lets
					// ContainsComponent and RegisterSql find the entry from the component.
					component.Site = CreateSqlSite(component);

					columns.AddRefKey(column, component);

					Changed = true;
				}
				else
				{
					throw GetDataFactory().CreateSqlObjectException(System.Resources.Resource.AlreadyContainColumn, null);
				}
			}
			else
			{
				throw GetDataFactory().CreateSqlObjectException(string.Format(
					System.Resources.Resource.InvalidSqlCompositionComponent, "Column", component), null);
			}
		}

		#endregion

		#region ContainsComponent

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.columns.ContainsRefKey(component);
		}

		#endregion

		#region RemoveComponent

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;

			if (component != null)
			{
				// A null component or one not held returns false and changes nothing.
				result = this.columns.RemoveWithKey(component);
			}

			if (result)
			{
				if (component.Site != null)
				{
					component.Site = null;
				}

				// The event carries the removed column's ColumnSchema.ColumnSchema as the single
				// old item, with index 0.
				if (colsChanged != null && component is OleDbSelectColumn)
				{
					NotifyCollectionChangedEventArgs eventArgs =
						new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Remove,
							null,
							0,
							new Column[] { (component as OleDbSelectColumn).ColumnSchema.ColumnSchema },
							0);
                    colsChanged(this, eventArgs);
				}

				Changed = true;
			}

			return result;
		}

		#endregion

		#region RegisterSql

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// Calls from components not held here are ignored and return false.
			bool result = columns.ContainsRefKey(component);

			if (result)
			{
				columns.Key[component].Value.CommandData.SqlText = sql;
			}

			return result;
		}

		#endregion

		#region RegisterParameter

		protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
		{
			bool result = columns.ContainsRefKey(component);

			if (result)
			{
				ContainerItem item = columns.Key[component].Value;

				// Replaces, not appends, the component's previously registered parameters.
				item.CommandData.Parameters.Clear();
				item.CommandData.Parameters.AddRange(parameters);
			}

			return result;
		}

		#endregion

		#region ComponentSqlBuilder

		protected override bool ComponentSqlBuilder()
		{
			bool result = true;

			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();

				// The buffers are rebuilt from scratch on every pass with changes, so text from
				// removed columns never lingers.
				columnNames.Clear();
				commandParameters.Clear();

				foreach (KeyValuePair<Column, ContainerItem> item in this.columns)
				{
					// Stops at the first component that fails; nothing is then registered with the
					// container, yet Changed is still reset below.
					result = item.Value.SqlComponent.SqlBuilder();

					if (!result)
					{
						break;
					}
				}

				if (result)
				{
					foreach (KeyValuePair<Column, ContainerItem> item in this.columns)
					{
						// Empty texts are skipped, so for two columns whose texts are "T.A" and
						// "T.B" the builder set up with "," in Init yields "T.A,T.B".
						if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText))
						{
							columnNames.Add(item.Value.CommandData.SqlText);
						}

						if (item.Value.CommandData.Parameters != null)
						{
							commandParameters.AddRange(item.Value.CommandData.Parameters);
						}
					}

					// Without a container the SQL is built but goes nowhere.
					if (container != null)
					{
						container.RegisterSql(this, columnNames.ToString());

						container.RegisterParameter(this, commandParameters.ToArray());
					}
				}

				Changed = false;
			}
			else
			{
				//Nothing changed
				result = true;
			}

			return result;
		}

		#endregion

		#region GetDataFactory

		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		#endregion

		#region GetItemsCount

		protected override int GetItemsCount()
		{
			return columns.Count;
		}

		#endregion

		#region GetColumnComponent

		protected override Telremex.Data.Common.ColumnComponent GetColumnComponent(Column column)
		{
			ColumnComponent col = null;

			if (this.columns.Contains(column))
			{
				// Null when the stored component is not a ColumnComponent.
				col = this.columns[column].Value.SqlComponent as ColumnComponent;
			}

			return col;
		}

		#endregion

		#region GetSqlComponentCollection

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Returns a snapshot; later changes to columns do not alter it.
			List<ISqlComponent> components = new List<ISqlComponent>();

			if (this.columns != null)
			{
				foreach (KeyValuePair<Column, ContainerItem> item in this.columns)
				{
					components.Add(item.Value.SqlComponent);
				}
			}

			return new SqlComponentCollection(components.ToArray());
		}

		#endregion

		#region SetTables

		private void SetTables(OleDbSelectTableCollection tables)
		{
			// Reference comparison: passing the same collection again does nothing.
			if (((object)this.selectTables) != ((object)tables))
			{
				if (this.selectTables != null)
				{
					// Switching table sets empties the group-by list first and unsubscribes from
					// the old set, so its removals no longer reach here.
					Clear();

					this.selectTables.columnsChanged -= new NotifyCollectionChangedEventHandler(OleDbTables_SelectColumnsChanged);
				}

				this.selectTables = tables;

				// tables must not be null, since the handler is attached to it unconditionally.
				this.selectTables.columnsChanged += new NotifyCollectionChangedEventHandler(OleDbTables_SelectColumnsChanged);

				Changed = true;
			}
		}

		#endregion

		#region Init

		private void Init()
		{
			this.columns = new MultiKeyValuePairCollection<Column, ContainerItem>();

			this.columnNames = new SqlTextBuilder(",");

			this.commandParameters = new ParameterCollection();
		}

		#endregion

		#region GetSelectTable

		private OleDbSelectTable GetTable(Column column)
		{
			OleDbSelectTable result = null;

			try
			{
				// Any failure of the lookup, whatever its cause, is reported as ArgumentException
				// with the ColumnNotJoin message.
				result = this.selectTables[column.DataSchema];
			}
			catch
			{
				throw new ArgumentException(System.Resources.Resource.ColumnNotJoin);
			}

			return result;
		}

		#endregion

		#region OleDbTables_SelectColumnsChanged

		/// <summary>
		/// Only Remove actions matter; e.OldItems holds key/value pairs whose values are the
		/// removed tables.
		/// </summary>
		private void OleDbTables_SelectColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			//删除表集合中删除的表时将发生改变
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				List<Column> oldItems = new List<Column>();

				foreach (KeyValuePair<object, OleDbSelectTableCollection.TableItem> item in e.OldItems)
				{
					foreach (Column col in item.Value.Table.Columns.Schema)
					{
						oldItems.Add(col);
					}
				}

				if (oldItems.Count > 0)
				{
					List<Column> removeCols = new List<Column>();

					foreach (Column col in this.columns.Keys)
					{
						// Matches by each held column's ColumnSchema against the removed tables'
						// schema columns.
						if (oldItems.Contains(col.ColumnSchema))
						{
							removeCols.Add(col);
						}
					}

					// Removal happens after the scan because Remove changes columns, which the
					// first loop was enumerating.
					foreach (Column col in removeCols)
					{
						Remove(col);
					}
				}
			}
		}

		#endregion

		#endregion

		#region OleDbGroupByColumn

		private sealed class OleDbGroupByColumn : OleDbSelectColumn
		{
			///	<summary>
			///	初始化<see cref="OleDbGroupByColumn"/>类的新实例。
			///	</summary>
			///	<param name="sourceDataSchema">参与生成的字段的数据结构。</param>
			///	<param name="table">
			///	<see cref="OleDbSelectColumn"/>所属的
			///	<see cref="OleDbSelectTable"/>。
			///	</param>
			///	<param name="container">
			///	组成的源组件的容器。
			///	</param>
			protected internal OleDbGroupByColumn(Column sourceDataSchema,
				OleDbSelectTable table, ISqlContainer container)
				: base(sourceDataSchema, table, container)
			{
			}

			///	<summary>
			///	初始化<see cref="OleDbGroupByColumn"/>类的新实例。
			///	</summary>
			///	<param name="refCol">要复制的源字段组件。</param>
			///	<param name="container">
			///	组成的源组件的容器。
			///	</param>
			protected internal OleDbGroupByColumn(OleDbSelectColumn refCol, ISqlContainer container)
				: base(refCol, container)
			{
			}

			#region ComponentSqlBuilder

			/// <summary>
			/// A group-by column registers only its FullName as SQL and no parameters, and always
			/// reports success.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool result = false;

				if (Changed)
				{
					ISqlContainer container = GetSqlContainer();

					if (container != null)
					{
						container.RegisterSql(this, FullName);
					}

					result = true;

					Changed = false;
				}
				else
				{
					result = true;
				}

				return result;
			}

			#endregion
		}

		#endregion
	}
}
