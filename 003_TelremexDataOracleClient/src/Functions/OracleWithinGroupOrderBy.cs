/*
 * Builds the Oracle WITHIN GROUP (ORDER BY column [ASC|DESC], ...) fragment from sort columns that
 * belong to the statement's tables. The table collection passes through the base constructor's
 * values array into InitInstance, which stores it and hands it to the nested ColumnCollection.
 * Each ColumnComponent renders its qualified column name and sort keyword and registers that text
 * with its container when it has changed. The collection listens to the table collection and drops
 * sort columns whose source table is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Orders;
using Telremex.Data.OracleClient.Tables;
using Telremex.Collections.Generic;
using Telremex.Collections;

namespace Telremex.Data.OracleClient.Functions
{
	/// <summary>
	/// 表示 Sql 语句 WITHIN GROUP (ORDER BY columnA [ASC|DESC], ...) 组成部分的类型。
	/// </summary>
	public sealed class OracleWithinGroupOrderBy : OracleOrderBy
	{
		#region Fields

		/// <summary>
		/// Tables of the enclosing statement; CreateColumnCollection binds a new column collection
		/// to them so each sort column can be resolved to its owning table.
		/// </summary>
		private OracleSelectTableCollection _tables;

		#endregion //Fields

		/// <summary>
		/// 初始化 OracleWithinGroupOrderBy 类的新实例。
		/// </summary>
		/// <param name="tables">SQL 语句中包含的表的集合。</param>
		/// <param name="container">将要包含此实例的 ISqlContainer 实例。</param>
		public OracleWithinGroupOrderBy(OracleSelectTableCollection tables, ISqlContainer container)
			: base(container, new object[] { tables })
		{
		}

		#region Properties

		/// <summary>
		/// 获取排序字段列的集合。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ColumnCollection Columns
		{
			// The cast uses as, so the result is null whenever GetColumns returns anything other
			// than this nested ColumnCollection.
			get { return GetColumns() as OracleWithinGroupOrderBy.ColumnCollection; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// 添加一个 ORDER BY 子句中的一项排序列，并指定排序列的排序顺序。
		/// </summary>
		/// <param name="column">要设置排序条件的列。</param>
		/// <param name="order">数据排序顺序。</param>
		/// <returns>返回一个用于继续进行连贯 SQL 语句声明的当前实例。</returns>
		public OracleWithinGroupOrderBy By(Column column, SortOrder order)
		{
			// Narrows the base result so fluent calls keep this type; the result is null if the
			// base returns a different type.
			return base.By(column, order) as OracleWithinGroupOrderBy;
		}

		/// <summary>
		/// Does nothing when the same reference is passed; otherwise it pushes the new tables into
		/// an existing column collection, whose setter clears the old sort columns.
		/// </summary>
		private void SetTables(OracleSelectTableCollection tables)
		{
			if (_tables != tables)
			{
				_tables = tables;
				if (this.Columns != null)
				{
					this.Columns.Tables = tables;
				}
			}
		}

		#endregion //Methods

		#region Columns

		/// <summary>
		/// 表示在 ORDER BY 子句中的一项排序列组件。
		/// </summary>
		public sealed class ColumnComponent : OracleSelectColumn
		{
			#region Fields

			/// <summary>
			/// Overloads without an order store default(SortOrder) here.
			/// </summary>
			private SortOrder _sortOrder;

			#endregion //Fields

			internal ColumnComponent(Column column, OracleSelectTable owner, ISqlContainer container)
				: this(column, owner, default(SortOrder), container)
			{
			}

			internal ColumnComponent(Column column, OracleSelectTable owner, SortOrder sortOrder, ISqlContainer container)
				: base(column, owner, container)
			{
				this.SortOrder = sortOrder;
			}

			internal ColumnComponent(OracleSelectColumn column, ISqlContainer container)
				: this(column, default(SortOrder), container)
			{
			}

			internal ColumnComponent(OracleSelectColumn column, SortOrder order, ISqlContainer container)
				: base(column, container)
			{
				this.SortOrder = order;
			}

			#region Properties

			/// <summary>
			/// 获取或设置给定列的排序顺序。
			/// </summary>
			public SortOrder SortOrder
			{
				get { return _sortOrder; }
				set
				{
					// Assigning the current value leaves Changed alone, so no SQL rebuild is
					// triggered.
					if (_sortOrder != value)
					{
						_sortOrder = value;
						base.Changed = true;
					}
				}
			}

			#endregion //Properties

			#region Methods

			private string GetSortOrderString()
			{
				// Any value other than SortOrder.Ascending, including an unset default, renders as
				// DESC.
				return _sortOrder == SortOrder.Ascending ? "ASC" : "DESC";
			}

			/// <summary>
			/// Rebuilds only when Changed: for an Ascending column, mSqlParts gets the qualified
			/// name followed by "ASC", and the combined text is registered with the container if
			/// one exists. Changed is reset afterwards so later calls skip the rebuild; both paths
			/// return true.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool result = false;
				if (Changed)
				{
					ISqlContainer cont = GetSqlContainer();
					mSqlParts.Clear();
					mSqlParts.Add(QualifiedName);
					mSqlParts.Add(GetSortOrderString());
					if (cont != null)
					{
						cont.RegisterSql(this, mSqlParts.ToString());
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

			#endregion //Methods

		}

		/// <summary>
		/// 排序字段列的集合。
		/// </summary>
		public sealed class ColumnCollection : OracleOrderBy.ColumnCollection
		{
			#region Constructs

			/// <summary>
			/// 初始化 OracleWithinGroupOrderBy.ColumnCollection 类的新实例。
			/// </summary>
			/// <param name="tables">SQL 语句中的数据表集合。</param>
			/// <param name="container">包含此集合的实例。</param>
			public ColumnCollection(OracleSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				//可用表
				Tables = tables;
			}

			#endregion //Constructs

			#region Fields

			private OracleSelectTableCollection _tables;

			#endregion //Fields

			#region Properties

			/// <summary>
			/// 获取或设置当前可用的表集合。
			/// </summary>
			internal OracleSelectTableCollection Tables
			{
				get { return _tables; }
				set
				{
					// Switching tables clears the existing sort entries and moves the
					// CollectionChanged subscription to the new collection; the first assignment,
					// from the constructor, has nothing to clear or unsubscribe.
					if (_tables != value)
					{
						if (_tables != null)
						{
							Clear();
							_tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(Tables_CollectionChanged);
						}
						_tables = value;
						_tables.CollectionChanged += new NotifyCollectionChangedEventHandler(Tables_CollectionChanged);
						Changed = true;
					}
				}
			}

			//索引器
			/// <summary>
			/// 获取指定排序字段的相关信息。
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public ColumnComponent this[Column column]
			{
				// Looks up the component by column; the as cast yields null if the stored
				// component is of another type.
				get { return this.GetColumnComponent(column) as OracleWithinGroupOrderBy.ColumnComponent; }
			}

			#endregion //Properties

			#region Methods

			//增加一个元素
			/// <summary>
			/// 将带有排序方式的数据列添加到集合中。
			/// </summary>
			/// <param name="column">要添加到排序列集合中的数据列。</param>
			/// <param name="order">数据排序顺序。</param>
			public override void Add(Column column, SortOrder order)
			{
				// Add rejects a duplicate column with an exception, whereas AddRange skips
				// duplicates silently.
				if (InnerCollection.Contains(column))
				{
					throw new SqlObjectException(Resources.GetString(SqlResource.ColumnAlreadyExists, "column"));
				}
				// The new component is not kept here; it is created with this collection as its
				// container and indexed in AddComponent.
				new OracleWithinGroupOrderBy.ColumnComponent(column, GetOwnerTable(column), order, this);
			}

			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public override void AddRange(Column[] columns)
			{
				foreach (Column column in columns)
				{
					if (!InnerCollection.Contains(column))
					{
						new OracleWithinGroupOrderBy.ColumnComponent(column, GetOwnerTable(column), this);
					}
				}
			}

			protected override void AddComponent(ISqlComponent component)
			{
				ContainerItem item = null;
				// Only this nested ColumnComponent is accepted; it is keyed by its ColumnSchema,
				// with a reference key back to the component.
				if (component is OracleWithinGroupOrderBy.ColumnComponent)
				{
					OracleWithinGroupOrderBy.ColumnComponent cmpt = component as OracleWithinGroupOrderBy.ColumnComponent;
					item = new ContainerItem();
					item.SqlComponent = component;
					InnerCollection.Add(cmpt.ColumnSchema, item);
					InnerCollection.AddRefKey(cmpt.ColumnSchema, component);
				}
				else
				{
					throw new SqlObjectException(Resources.GetString(SqlResource.Unexpected, "component"));
				}
				// The site is assigned after indexing, and Changed marks the collection for
				// rebuilding.
				component.Site = this.CreateSqlSite(component);
				Changed = true;
			}

			private OracleSelectTable GetOwnerTable(Column column)
			{
				OracleSelectTable table = null;
				try
				{
					// The owning table is found by the column's DataSchema; any exception from the
					// lookup is replaced by a TableNotFound error that names the column.
					table = _tables[((FieldBase)column).DataSchema];
				}
				catch
				{
					throw new SqlObjectException(Resources.GetString(SqlResource.TableNotFound, ((FieldBase)column).Name));
				}
				return table;
			}

			private void Tables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				// Only Remove events are handled; additions, and other actions such as a reset,
				// leave the sort columns as they are.
				if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					List<Column> removedTableColumns = new List<Column>();
					List<Column> removedColumns = new List<Column>();
					foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> item in e.OldItems)
					{
						// Gathers every schema column of every removed table so sort entries can
						// be matched by their SourceColumn.
						foreach (Column column in item.Value.Table.Columns.Schema)
						{
							removedTableColumns.Add(column);
						}
					}
					if (removedTableColumns.Count > 0)
					{
						foreach (Column column in InnerCollection.Keys)
						{
							if (removedTableColumns.Contains(column.SourceColumn))
							{
								removedColumns.Add(column);
							}
						}
						// Removal is a separate pass so InnerCollection.Keys is not modified while
						// it is being enumerated.
						foreach (Column column in removedColumns)
						{
							this.Remove(column);
						}
					}
				}
			}

			#endregion //Methods
		}

		#endregion //Columns

		#region Overrides

		/// <summary>
		/// 初始化该实例的默认设置或接受的参数的默认值。
		/// </summary>
		/// <param name="values">将要被用于初始化该实例的非默认值的集合。</param>
		protected override void InitInstance(object[] values)
		{
			// The constructor places the table collection at values[0], so after base
			// initialisation it is picked up here; any other first value is ignored.
			base.InitInstance(values);
			if (values != null && values.Length > 0)
			{
				if (values[0] is OracleSelectTableCollection)
				{
					SetTables(values[0] as OracleSelectTableCollection);
				}
			}
		}

		protected override void AddComponent(ISqlComponent component)
		{
			// Accepts a single ColumnCollection only: the current one is re-sited if its site is
			// missing or points to another container, a second one throws, and any other component
			// type throws.
			if (component is OracleWithinGroupOrderBy.ColumnCollection)
			{
				if (component == this._columns)
				{
					if (component.Site == null || component.Site.Container != this)
					{
						component.Site = this.CreateSqlSite(component);
					}
				}
				else
				{
					if (this._columns != null)
					{
						throw new SqlObjectException(Resources.GetString(SqlResource.Unexpected, "component"));
					}
					this._columns = component as ColumnCollection;
					component.Site = this.CreateSqlSite(component);
					Changed = true;
				}
			}
			else
			{
				throw new SqlObjectException(Resources.GetString(SqlResource.Unexpected, "component"));
			}
		}

		protected override void CreateColumnCollection()
		{
			// The collection is bound to the current _tables; it is not assigned to _columns here.
			new ColumnCollection(_tables, this);
		}

		#endregion //Overrides


	}
}
