using System;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Tables;
using Telremex.Data.SqlServerCe.Orders;

namespace Telremex.Data.SqlServerCe.Orders
{
	/// <summary>
	/// Represents a SQL Server CE ORDER BY clause.
	/// </summary>
	public sealed class SqlCeOrderBy : OrderBy
	{
		#region "Private Fields"

		private CommandData m_CommandData = new CommandData();

		private SqlCeOrderBy.ColumnCollection m_Columns = null;

		private SqlCeSelectColumnCollection m_SelectFromColumns = null;

		private SqlCeSelectTableCollection m_SelectTables = null;

		private ParameterCollection m_Parameters = new ParameterCollection();

		private SqlTextBuilder m_SqlBuilder = new SqlTextBuilder();

		#endregion

		#region "Public Properties"

		/// <summary>
		/// Gets the <see cref="SqlCeOrderBy.ColumnCollection"/> associated with the <see cref="SqlCeOrderBy"/>. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new SqlCeOrderBy.ColumnCollection Columns
		{
			get
			{
				return (this.GetColumns() as SqlCeOrderBy.ColumnCollection);
			}
		}

		#endregion

		#region "Constructors"

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlCeOrderBy"/> class as an instance of the <see cref="ISqlComponent"/> interface.
		/// </summary>
		/// <param name="columns">A <see cref="SqlCeSelectColumnCollection"/> instance that contains the <see cref="SqlCeSelectFromColumn"/> collection from which the <see cref="SqlCeOrderBy.ColumnCollection"/> is to be obtained.</param>
		/// <param name="tables">A <see cref="SqlCeSelectTableCollection"/> instance that contains the <see cref="SqlCeSelectTable"/> collection from which the <see cref="SqlCeOrderBy.ColumnCollection"/> is to be obtained.</param>
		/// <param name="container">A <see cref="ISqlContainer"/> instance that represents the parent of the <see cref="SqlCeOrderBy"/>.</param>
		public SqlCeOrderBy(SqlCeSelectColumnCollection columns, SqlCeSelectTableCollection tables, ISqlContainer container)
		{
			// The two source collections have to be stored before CreateColumnCollection reads
			// them. The Columns property is still null at this point, so no collection is given
			// them here.
			this.CreateSelectFromColumnCollection(columns);
			this.CreateSelectTableCollection(tables);
			// The collection constructor receives this instance as its container, and that is how
			// it registers its SQL text and parameters with this ORDER BY.
			this.CreateColumnCollection();
			this.SetSqlContainer(container);
		}

		#endregion

		#region "Public Methods"

		/// <summary>
		/// Creates an ascending order by using the specified column's for key.
		/// </summary>
		/// <param name="column">The <see cref="Column"/> to order.</param>
		public override void By(Column column)
		{
			this.By(column, SortOrder.Ascending);
		}

		/// <summary>
		/// Creates an order by using the supplied column's for key.
		/// </summary>
		/// <param name="column">The <see cref="Column"/> to order.</param>
		/// <param name="order">The <see cref="SortOrder"/> associated with the specified column.</param>
		public SqlCeOrderBy By(Column column, SortOrder order)
		{
			this.m_Columns.Add(column, order);
			base.Changed = true;
			return this;
		}

		/// <summary>
		/// Returns the container of the current ORDER BY clause with the ordering(s) 
		/// performed on the supplied column's.
		/// </summary>
		/// <param name="values">Zero or more ordering columns and sort order pairs.</param>
		public SqlCeSelectFrom By(params object[] values)
		{
			// Duplicate columns throw from ColumnCollection.Add, so a repeated column in values
			// stops the loop partway, after the earlier pairs have already been added.
			this.SetComplexOrders(values);
			return (this.GetSqlContainer() as SqlCeSelectFrom);
		}

		#endregion

		#region "Protected Methods"

		/// <summary>
		/// Gets the <see cref="DataFactory"/> class.
		/// </summary>
		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		/// <summary>
		/// Gets an array of <see cref="ISqlComponent"/>.
		/// </summary>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			return new SqlComponentCollection(new ISqlComponent[]{ this.m_Columns });
		}

		/// <summary>
		/// Gets the <see cref="Columns"/> collection in the derived object.
		/// </summary>
		protected override OrderByColumnCollection GetColumns()
		{
			return this.m_Columns;
		}

		#endregion

		#region "Non-Public Methods"

		/// <summary>
		/// Interprets and performs ordering according to the supplied values.
		/// </summary>
		/// <param name="values">The sequence of objects, in which column objects represents columns that
		/// asked to calling orderd and the objects which after the a SortOrder object represents that 
		/// the column order by the sortoder. If values is null, a ArgumentNullException will be thrown. 
		/// If a SortOrder object is found but no foregoing ordering column, no ordering be performed
		/// with it.</param>
		protected void SetComplexOrders(params object[] values)
		{
			if(values == null)
			{
				throw new ArgumentNullException("values");
			}
			Column column = null;
			foreach(object value in values)
			{
				// Any value that is neither a Column nor a SortOrder is skipped. A SortOrder that
				// has no pending column before it is skipped too, so (SortOrder.Descending, a)
				// orders only a, and ascending.
				if(column == null)
				{
					if(value is Column)
					{
						column = value as Column;
					}
				}
				else if(value is Column)
				{
					// A Column that comes straight after another Column closes the earlier one as
					// ascending. For example, (a, b, SortOrder.Descending) orders a ascending and
					// b descending.
					this.By(column, SortOrder.Ascending);
					column = value as Column;
				}
				else if(value is SortOrder)
				{
					this.By(column, (SortOrder)value);
					column = null;
				}
			}
			// A column left pending at the end of the sequence gets the ascending default. An
			// empty array therefore adds nothing.
			if(column != null)
			{
				this.By(column, SortOrder.Ascending);
			}
		}

		private void CreateSelectFromColumnCollection(SqlCeSelectColumnCollection columns)
		{
			if(m_SelectFromColumns != columns)
			{
				m_SelectFromColumns = columns;
				if(this.Columns != null)
				{
					this.Columns.SelectFromColumns = m_SelectFromColumns;
				}
			}
		}

		private void CreateSelectTableCollection(SqlCeSelectTableCollection tables)
		{
			if(m_SelectTables != tables)
			{
				m_SelectTables = tables;
				if(this.Columns != null)
				{
					this.Columns.SelectedTables = m_SelectTables;
				}
			}
		}

		private void CreateColumnCollection()
		{
			m_Columns = new SqlCeOrderBy.ColumnCollection(m_SelectFromColumns, m_SelectTables, this);
		}

		private bool IsParamsSqlBuilder()
		{
			// An ORDER BY with no columns emits no keyword and registers empty text, so a SELECT
			// with no ordering stays valid.
			return (((IColumnCollection)m_Columns).Count > 0);
		}

		/// <summary>
		/// Adds an element to the current order by component.
		/// </summary>
		/// <param name="component">The <see cref="ISqlComponent"/> to add.</param>
		protected override void AddComponent(ISqlComponent component)
		{
			if(component is SqlCeOrderBy.ColumnCollection)
			{
				if(m_Columns != component)
				{
					m_Columns = component as SqlCeOrderBy.ColumnCollection;
					component.Site = this.CreateSqlSite(component);
					base.Changed = true;
				}
			}
			else
			{
				// Any component type other than the column collection is rejected.
				throw new ArgumentNullException("component");
			}
		}

		/// <summary>
		/// Determines whether the current order by component contains a specific value.
		/// </summary>
		/// <param name="component">The <see cref="ISqlComponent"/> to locate in the current order by component.</param>
		/// <returns>
		/// he true if the <see cref="ISqlComponent"/> for <param name="component"/> is found in the 
		/// current order by component; otherwise, false.
		/// </returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			return ((component != null) && (component == m_Columns));
		}

		/// <summary>
		/// Removes the specified <see cref="ISqlComponent"/> from the current order by sql component.
		/// </summary>
		/// <param name="component">The <see cref="ISqlComponent"/> to remove.</param>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool removed = false;
			if(component == m_Columns)
			{
				m_Columns = null;
				removed = true;
			}
			if(removed)
			{
				if(component.Site != null)
				{
					component.Site = null;
				}
				base.Changed = true;
			}
			return removed;
		}

		/// <summary>
		///  Associates the specified component with a SQL script.
		///  This method is internal and not intended to be used directly from your code. 
		/// </summary>
		/// <param name="component">The component to be associated with a paticular SQL script.</param>
		/// <param name="sql">The string that specifies the SQL script.</param>
		/// <returns>true if the component implemented this method successfully; otherwise, false.</returns>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool success = false;
			if(component == m_Columns)
			{
				m_CommandData.SqlText = sql;
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Associates the specified component with a set of parameter.
		///  This method is internal and not intended to be used directly from your code. 
		/// </summary>
		/// <param name="component">The component to be associated with a paticular set of parameter.</param>
		/// <param name="parameters">A set of parameter.</param>
		/// <returns>true if the component implemented this method successfully; otherwise, false.</returns>
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool success = false;
			if(component == m_Columns)
			{
				// Parameters are replaced rather than appended, so a rebuild never duplicates
				// them.
				m_CommandData.Parameters.Clear();
				m_CommandData.Parameters.AddRange(parameters);
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Prepare Sql statement and parameters and registers with the <see cref="ISqlContainer"/> class. 
		/// This method is by the <see cref="ISqlContainer"/> class and is not intended to be used directly
		/// from your code.
		/// </summary>
		/// <returns>true if the classes that derive from <see cref="ISqlComponent"/> implemented this method successfully; otherwise, false.</returns>
		protected override bool ComponentSqlBuilder()
		{
			bool success = false;
			if(this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// Both buffers are cleared on every rebuild, so text and parameters from earlier
				// builds never pile up.
				m_SqlBuilder.Clear();
				m_Parameters.Clear();
				if(this.IsParamsSqlBuilder())
				{
					// This build is what calls RegisterSql/RegisterParameter back on this instance
					// and fills m_CommandData, so m_CommandData can only be read after it returns
					// true.
					success = ((ISqlComponent)m_Columns).SqlBuilder();
					if(success)
					{
						m_SqlBuilder.Add("ORDER BY");
						m_SqlBuilder.Add(m_CommandData.SqlText);
						m_Parameters.AddRange(m_CommandData.Parameters);
					}
				}
				else
				{
					success = true;
				}
				// The container receives the text and parameters only on success. On failure,
				// whatever it registered earlier is left in place.
				if(success && (container != null))
				{
					container.RegisterSql(this, m_SqlBuilder.ToString());
					container.RegisterParameter(this, m_Parameters.ToArray());
				}
				// Changed is reset only when the build succeeded, so a failed build is retried on
				// the next call.
				base.Changed = !success;
			}
			else
			{
				success = true;
			}
			return success;
		}

		#endregion

		#region "ColumnComponent_SqlCeOrderBy Class"

		/// <summary>
		/// Represents a component of the <see cref="SqlCeOrderBy.ColumnCollection"/> class.
		/// </summary>
		public sealed class ColumnComponent : SqlCeSelectColumn
		{
			#region "Private Fields"

			private SortOrder m_SortOrder = SortOrder.Ascending;

			#endregion

			#region "Public Properties"

			/// <summary>
			/// Gets or sets wheater the sord order for the order by column to be select. 
			/// </summary>
			public SortOrder SortOrder
			{
				get
				{
					return m_SortOrder;
				}
				set
				{
					// Setting the same order again does not mark the component changed, which
					// avoids a needless rebuild.
					if(m_SortOrder != value)
					{
						m_SortOrder = value;
						base.Changed = true;
					}
				}
			}

			#endregion

			#region "Internal"

			internal ColumnComponent(Column column, SqlCeSelectTable table, ISqlContainer container)
				: this(column, table, SortOrder.Ascending, container)
			{
			}

			#endregion

			#region "Non-Public Fields"

			private string m_AliasCached = String.Empty;

			#endregion

			#region "Internal"

			internal ColumnComponent(Column column, SqlCeSelectTable table, SortOrder order, ISqlContainer container)
				: base(column, table, container)
			{
				this.SortOrder = order;
			}

			internal ColumnComponent(SqlCeSelectColumn column, ISqlContainer container)
				: this(column, SortOrder.Ascending, container)
			{
			}

			internal ColumnComponent(SqlCeSelectColumn column, SortOrder order, ISqlContainer container)
				: base(column, container)
			{
				this.SortOrder = order;
			}

			#endregion

			#region "Public Methods"

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override void Copy(object obj)
			{
				base.Copy(obj);
				if(obj is SqlCeSelectColumn)
				{
					this.SetAlias((obj as SqlCeSelectColumn).Alias);
				}
			}

			#endregion

			#region "Internal Methods"

			internal override string GetAlias()
			{
				// A cached alias copied from another select column wins. When none is set, the
				// base alias is used.
				if(String.IsNullOrEmpty(m_AliasCached))
				{
					return base.GetAlias();
				}
				else
				{
					return m_AliasCached;
				}
			}

			#endregion

			#region "Non-Public Methods"

			private string GetSortOrder()
			{
				// Every value other than Ascending, including Unspecified, is written as DESC.
				if(this.SortOrder == SortOrder.Ascending)
				{
					return "ASC";
				}
				else
				{
					return "DESC";
				}
			}

			private void SetAlias(string aliasName)
			{
				if(m_AliasCached != aliasName)
				{
					m_AliasCached = aliasName;
					base.Changed = true;
				}
			}

			protected override bool ComponentSqlBuilder()
			{
				bool success = false;
				if(this.Changed)
				{
					ISqlContainer container = this.GetSqlContainer();
					SqlBuilder.Clear();
					// Construct the schema SQL definition.
					SqlBuilder.Add(this.GetNewName());
					// The sort keyword is added right after the column name, giving text such as
					// "name DESC".
					SqlBuilder.Add(this.GetSortOrder());
					// Register the SQL script into the container.
					if(container != null)
					{
						container.RegisterSql(this, SqlBuilder.ToString());
					}
					success = true;
					base.Changed = false;
				}
				else
				{
					success = true;
				}
				return success;
			}

			#endregion
		}

		#endregion

		#region "ColumnCollection Class"

		/// <summary>
		/// Represents a collection of <see cref="SqlCeOrderBy.ColumnComponent"/> objects.
		/// </summary>
		public sealed class ColumnCollection : OrderByColumnCollection
		{
			#region "Private Fields"

			private MultiKeyValuePairCollection<Column, ContainerItem> m_Columns = null;

			private SqlCeSelectColumnCollection m_SelectFromColumns = null;

			private SqlCeSelectTableCollection m_SelectedTables = null;

			private SqlTextBuilder m_SqlBuilder = null;

			private ParameterCollection m_Parameters = null;

			#endregion

			#region "Public Properties"

			/// <summary>
			/// Gets the <see cref="SqlCeOrderBy.ColumnCollection"/> by specified <see cref="Column"/>.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public new SqlCeOrderBy.ColumnComponent this[Column column]
			{
				get
				{
					return (this.GetColumnComponent(column) as SqlCeOrderBy.ColumnComponent);
				}
			}

			#endregion

			#region "Internal Methods"

			internal SqlCeSelectColumnCollection SelectFromColumns
			{
				get
				{
					return m_SelectFromColumns;
				}
				set
				{
					// Swapping in a different source collection wipes every ordering, since those
					// orderings were resolved against the old sources. The first assignment, from
					// null, does not clear anything.
					if(m_SelectFromColumns != value)
					{
						if(m_SelectFromColumns != null)
						{
							this.Clear();
						}
						m_SelectFromColumns = value;
						base.Changed = true;
					}
				}
			}

			internal SqlCeSelectTableCollection SelectedTables
			{
				get
				{
					return m_SelectedTables;
				}
				set
				{
					if(m_SelectedTables != value)
					{
						if(m_SelectedTables != null)
						{
							this.Clear();
							// The handler is detached from the old table collection so that
							// removals there no longer touch this ordering.
							m_SelectedTables.CollectionChanged -= 
								new NotifyCollectionChangedEventHandler(
									OnSelectTableCollectionChanged);
						}
						m_SelectedTables = value;
						// A null value would throw here, so the constructor needs a non-null
						// tables argument.
						m_SelectedTables.CollectionChanged += 
							new NotifyCollectionChangedEventHandler(
								OnSelectTableCollectionChanged);
						base.Changed = true;
					}
				}
			}

			#endregion

			#region "Constructors"

			internal ColumnCollection(SqlCeSelectColumnCollection columns, SqlCeSelectTableCollection tables, ISqlContainer container)
				: base()
			{
				m_Columns = new MultiKeyValuePairCollection<Column, ContainerItem>();
				m_SqlBuilder = new SqlTextBuilder(",");
				m_Parameters = new ParameterCollection();
				this.SelectFromColumns = columns;
				this.SelectedTables = tables;
				this.SetSqlContainer(container);
			}

			#endregion

			#region "Public Methods"

			/// <summary>
			/// Creates an order by using the supplied column.
			/// </summary>
			/// <param name="column">The <see cref="Column"/> to order by.</param>
			public override void Add(Column column)
			{
				this.Add(column, SortOrder.Ascending);
			}

			/// <summary>
			/// Creates an order by using the supplied column and the supplied sort order.
			/// </summary>
			/// <param name="column">The <see cref="Column"/> to order.</param>
			/// <param name="order">The <see cref="SortOrder"/> associated with the specified column.</param>
			public void Add(Column column, SortOrder order)
			{
				if(m_Columns.Contains(column))
				{
					// One column can be ordered only once. A second Add with the same column
					// throws, even if the sort order differs.
					throw new ArgumentException("column");
				}
				// The new component is never stored here; its base constructor is assumed to add
				// it to this collection through the container argument. The duplicate check comes
				// first so a clearer exception is thrown before that happens.
				new ColumnComponent(column, this.GetSelectTable(column), order, this);
			}

			/// <summary>
			/// Creates an order by using the supplied columns.
			/// </summary>
			/// <param name="columns">The <see cref="Column"/> array to order by.</param>
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public void AddRange(Column[] columns)
			{
				foreach(Column column in columns)
				{
					// Unlike Add, AddRange skips duplicates without throwing, and every column it
					// adds is ascending.
					if(!m_Columns.Contains(column))
					{
						new ColumnComponent(column, this.GetSelectTable(column), this);
					}
				}
			}

			/// <summary>
			/// Clears the order by columns.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override void Clear()
			{
				m_Columns.Clear();
				base.Changed = true;
			}

			/// <summary>
			/// Removes the specified column from the order by.
			/// </summary>
			/// <param name="column">The <see cref="Column"/> to remove.</param>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool Remove(Column column)
			{
				return m_Columns.Contains(column) && this.RemoveComponent(m_Columns[column].Value.SqlComponent);
			}

			/// <summary>
			/// Indicates whether the specified column is a part of the order by.
			/// </summary>
			/// <param name="column">The <see cref="Column"/> to locate.</param>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public bool Contains(Column column)
			{
				return m_Columns.Contains(column);
			}

			/// <summary>
			/// Returns an enumerator that iterates through the collection.
			/// </summary>
			/// <returns>A <see cref="IEnumerator"/> for the <see cref="SqlCeOrderBy.ColumnCollection"/>.</returns>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override System.Collections.IEnumerator GetEnumerator()
			{
				return m_Columns.Keys.GetEnumerator();
			}

			#endregion

			#region "Non-Public Methods"

			/// <summary>
			/// Gets the <see cref="DataFactory"/> class.
			/// </summary>
			protected override DataFactory GetDataFactory()
			{
				return SqlCeDataFactory.Instance;
			}

			/// <summary>
			/// Gets an array of <see cref="ISqlComponent"/>.
			/// </summary>
			protected override SqlComponentCollection GetSqlComponentCollection()
			{
				List<ISqlComponent> sources = new List<ISqlComponent>();
				foreach(KeyValuePair<Column, ContainerItem> column in m_Columns)
				{
					sources.Add(column.Value.SqlComponent);
				}
				return new SqlComponentCollection(sources.ToArray());
			}

			/// <summary>
			/// Gets the total count of this collection.
			/// </summary>
			/// <returns>The total count of this collection.</returns>
			protected override int GetItemsCount()
			{
				return m_Columns.Count;
			}

			/// <summary>
			/// Gets the <see cref="ColumnComponent"/> by specified column.
			/// </summary>
			/// <param name="column">The <see cref="Column"/> to obtain.</param>
			/// <returns>a <see cref="ColumnComponent"/>, if the <see cref="Column"/>
			/// you want to obtain has been added, otherwise, null.</returns>
			protected override Telremex.Data.Common.ColumnComponent GetColumnComponent(Column column)
			{
				Telremex.Data.Common.ColumnComponent component = null;
				if(m_Columns.Contains(column))
				{
					component = m_Columns[column].Value.SqlComponent as Telremex.Data.Common.ColumnComponent;
				}
				return component;
			}

			/// <summary>
			/// Adds an element to the current columns collection. 
			/// </summary>
			/// <param name="component">The <see cref="ISqlComponent"/> to add.</param>
			protected override void AddComponent(ISqlComponent component)
			{
				Column column = null;
				ContainerItem item = null;
				if(component is SqlCeSelectColumn)
				{
					SqlCeSelectColumn seleccol = component as SqlCeSelectColumn;
					column = seleccol.ColumnSchema;
					item = new ContainerItem();
					item.SqlComponent = component;
				}
				else
				{
					throw new ArgumentNullException("component");
				}
				if(column != null)
				{
					if(!m_Columns.Contains(column))
					{
						// The column key is added before the component's site is created and
						// before its reference key is recorded. The reference key is what lets
						// RegisterSql and ContainsComponent find the item by component later.
						m_Columns.Add(column, item);
						component.Site = this.CreateSqlSite(component);
						m_Columns.AddRefKey(column, component);
						base.Changed = true;
					}
					else
					{
						// A second component for a column that is already present is rejected,
						// which keeps one ordering per column.
						throw new ArgumentException();
					}
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponent("component", component);
				}
			}

			/// <summary>
			/// Determines whether the current columns collection contains a specific value.
			/// </summary>
			/// <param name="component">The <see cref="ISqlComponent"/> to locate in the columns collection.</param>
			/// <returns>The boolean value if the <see cref="ISqlComponent"/> for <param name="component"/>
			/// is found in the current columns collection; otherwise, false.</returns>
			protected override bool ContainsComponent(ISqlComponent component)
			{
				return m_Columns.ContainsRefKey(component);
			}

			/// <summary>
			/// Removes the specified <see cref="ISqlComponent"/> from the current columns's sql component.
			/// </summary>
			/// <param name="component">The <see cref="ISqlComponent"/> to remove.</param>
			protected override bool RemoveComponent(ISqlComponent component)
			{
				bool removed = false;
				if(component != null)
				{
					removed = m_Columns.RemoveWithKey(component);
				}
				if(removed)
				{
					if(component.Site != null)
					{
						component.Site = null;
					}
					base.Changed = true;
				}
				return removed;
			}

			protected override bool RegisterSql(ISqlComponent component, string sql)
			{
				bool success = m_Columns.ContainsRefKey(component);
				if(success)
				{
					m_Columns.Key[component].Value.CommandData.SqlText = sql;
				}
				return success;
			}

			protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
			{
				bool success = m_Columns.ContainsRefKey(component);
				if(success)
				{
					ContainerItem item = m_Columns.Key[component].Value;
					item.CommandData.Parameters.Clear();
					item.CommandData.Parameters.AddRange(parameters);
				}
				return success;
			}

			/// <summary>
			/// Prepare Sql statement and parameters and registers with the <see cref="ISqlContainer"/> class. 
			/// This method is by the <see cref="ISqlContainer"/> class and is not intended to be used directly
			/// from your code.
			/// </summary>
			/// <returns>true if the classes that derive from <see cref="ISqlComponent"/> implemented this method successfully; otherwise, false.</returns>
			protected override bool ComponentSqlBuilder()
			{
				bool success = true;
				if(this.Changed)
				{
					ISqlContainer container = this.GetSqlContainer();
					m_SqlBuilder.Clear();
					m_Parameters.Clear();
					// Every component builds its SQL first. The text is gathered only if all of
					// them succeed, so the clause is never registered half-built.
					foreach(KeyValuePair<Column, ContainerItem> column in m_Columns)
					{
						success = column.Value.SqlComponent.SqlBuilder();
						if(!success)
						{
							break;
						}
					}
					if(success)
					{
						foreach(KeyValuePair<Column, ContainerItem> column in m_Columns)
						{
							// Empty texts are skipped so the comma-joined list never has empty
							// entries. For example, a ASC and b DESC join to "a ASC,b DESC".
							if(!String.IsNullOrEmpty(column.Value.CommandData.SqlText))
							{
								m_SqlBuilder.Add(column.Value.CommandData.SqlText);
							}
							if(column.Value.CommandData.Parameters != null)
							{
								m_Parameters.AddRange(column.Value.CommandData.Parameters);
							}
						}
						if(container != null)
						{
							container.RegisterSql(this, m_SqlBuilder.ToString());
							container.RegisterParameter(this, m_Parameters.ToArray());
						}
					}
					base.Changed = !success;
				}
				else
				{
					success = true;
				}
				return success;
			}

			#endregion

			#region "Private Methods"

			private SqlCeSelectTable GetSelectTable(Telremex.Data.Column column)
			{
				SqlCeSelectTable table = null;
				try
				{
					// Any lookup failure, whether a missing table or a null schema, is turned into
					// one ArgumentException that names the column.
					table = m_SelectedTables[column.DataSchema];
				}
				catch
				{
					ExceptionHelper.ThrowColumnNotFound(column.Name);
				}
				return table;
			}

			private void OnSelectTableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				// Only removals are handled; if a table is added or replaced, the existing
				// orderings stay as they are.
				if(e.Action == NotifyCollectionChangedAction.Remove)
				{
					List<Column> columnsToRemove = new List<Column>();
					List<Column> columnsReadyRemoved = new List<Column>();
					// OldItems holds key/value pairs whose values are table components, so every
					// schema column of each removed table is gathered first and then compared
					// against the ordered keys.
					foreach(KeyValuePair<object, SqlCeSelectTableCollection.SqlCeSelectTableItem> element in e.OldItems)
					{
						foreach(Column column in element.Value.Table.Columns.Schema)
						{
							columnsToRemove.Add(column);
						}
					}
					if(columnsToRemove.Count > 0)
					{
						foreach(Column column in m_Columns.Keys)
						{
							// A key is matched through its SourceColumn rather than itself, so an
							// ordering goes away when the column it was built from belongs to a
							// removed table.
							if(columnsToRemove.Contains(column.SourceColumn))
							{
								columnsReadyRemoved.Add(column);
							}
						}
						// Removal happens after the scan over m_Columns.Keys ends, because
						// removing inside that loop would change the collection while it is being
						// enumerated.
						foreach(Column column in columnsReadyRemoved)
						{
							this.Remove(column);
						}
					}
				}
			}

			#endregion
		}

		#endregion
	}
}
