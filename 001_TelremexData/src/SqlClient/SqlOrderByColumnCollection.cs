/*
 * Keeps the ORDER BY columns of a SQL select, one entry per column, and turns them into a single
 * comma-joined SQL fragment with merged parameters. Each entry is keyed by its column and also by
 * its SQL component, so child components report their text and parameters back through RegisterSql
 * and RegisterParameter. ComponentSqlBuilder rebuilds only when Changed is set, then hands the
 * result to the owning container. The collection also watches the table collection and drops
 * ordering on columns whose table is removed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Collections.ObjectModel;

namespace Telremex.Data.SqlClient
{
	public sealed class SqlOrderByColumnCollection : OrderByColumnCollection
	{
		//--------Fields--------
		private MultiKeyValuePairCollection<Column, ContainerItem> sqlComponents;
		private SqlSelectFromColumnCollection selects;
		private SqlSelectTableCollection tables;
		/// <summary>
		/// Scratch buffers for the joined SQL and merged parameters, emptied and refilled on every
		/// rebuild in ComponentSqlBuilder.
		/// </summary>
		private DelimitedStringBuilder sql;
		private ParameterCollection parameters;

		//--------Properties--------
		public SqlOrderByColumn this[Column column]
		{
			get
			{
				// Yields null when the column is absent or its component is not a
				// SqlOrderByColumn.
				return GetColumn(column) as SqlOrderByColumn;
			}
		}

		//--------Construction Methods--------
		public SqlOrderByColumnCollection(SqlSelectFromColumnCollection columns, SqlSelectTableCollection tables, ISqlContainer container)
			:base()
		{
			// Fields are created first so the entry map and builders exist before the setters mark
			// the collection changed and subscribe to the table collection.
			this.InitFields();
			this.SetSelects(columns);
			this.SetTables(tables);
			this.SetSqlContainer(container);
		}

		//--------Add Methods--------
		//Add method for 'OrderByColumn'.
		public override void Add(Column column)
		{
			Add(column, SortOrder.Ascending);
		}
		//Add (SqlOrderByColumn) method for users.
		public void Add(Column column, SortOrder order)
		{
			// A column that is already ordered is rejected here, while AddRange skips it silently.
			// Entries enter sqlComponents only through AddComponent, keyed by the component's
			// ColumnSchema.
			if (!(this.sqlComponents.Contains(column)))
			{
				SqlOrderByColumn newColumn = new SqlOrderByColumn(column, CreateColumnObject(column), order, this);
			}
			else
			{
				throw new ArgumentException(ExceptionMessages.ColumnAlreadyExistsInTheOrderByClause);
			}
		}
		//Add (Column Range) method for users.
		public void AddRange(Column[] columns)
		{
			foreach (Column column in columns)
			{
				// Duplicates are skipped rather than thrown, and this overload passes no sort
				// order.
				if (!(this.sqlComponents.Contains(column)))
				{
					SqlOrderByColumn newColumn = new SqlOrderByColumn(column, CreateColumnObject(column), this);
				}
			}
		}

		//--------Clear & Remove Methods--------
		public override void Clear()
		{
			// Unlike RemoveComponent, this drops entries without resetting each component's Site.
			this.sqlComponents.Clear();
			this.Changed = true;
		}
		public override bool Remove(Column column)
		{
			// An absent column returns false; the indexer is read only once the column is found.
			return this.sqlComponents.Contains(column) && RemoveComponent(this.sqlComponents[column].Value.SqlComponent);
		}

		//--------Contains Method--------
		public bool Contains(Column column)
		{
			return this.sqlComponents.Contains(column);
		}

		//--------IEnumerable Interface Methods--------
		public override System.Collections.IEnumerator GetEnumerator()
		{
			return this.sqlComponents.Keys.GetEnumerator();
		}

		//--------Abstract Collection Methods--------
		protected override void AddComponent(ISqlComponent component)
		{
			Column column = null;
			ContainerItem container = null;

			// Only select columns can be ordered; any other component type is refused.
			if (component is SqlSelectColumn)
			{
				SqlSelectColumn c = component as SqlSelectColumn;
				column = c.ColumnSchema;
				container = new ContainerItem();
				container.SqlComponent = component;
			}
			else
			{
				throw GetDataFactory().CreateSqlObjectException(ExceptionMessages.ColumnNotFoundInTheSelectClause, null);
			}
			if (column != null)
			{
				if (!(this.sqlComponents.Contains(column)))
				{
					// The entry is added under the column before the component is attached as its
					// second key, so RegisterSql and RegisterParameter can later find it by
					// component.
					this.sqlComponents.Add(column, container);
					component.Site = CreateSqlSite(component);
					this.sqlComponents.AddRefKey(column, component);
					this.Changed = true;
				}
				else
				{
					throw GetDataFactory().CreateSqlObjectException(ExceptionMessages.ColumnAlreadyExistsInTheOrderByClause, null);
				}
			}
			else
			{
				throw GetDataFactory().CreateSqlObjectException(String.Format(CommonExceptionMessages.PropertyCanNotBeNull, "Column", component), null);
			}
		}
		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.sqlComponents.ContainsRefKey(component);
		}
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool isRemoved = false;
			// A null component returns false without touching the map.
			if (component != null)
			{
				isRemoved = this.sqlComponents.RemoveWithKey(component);
			}
			if (isRemoved)
			{
				// The site is cleared only for a component that was actually in the map.
				if (component.Site != null)
				{
					component.Site = null;
				}
				this.Changed = true;
			}
			return isRemoved;
		}
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// Returns false for a component that isn't in this collection, and nothing is stored.
			bool isChanged = this.sqlComponents.ContainsRefKey(component);
			if (isChanged)
			{
				this.sqlComponents.Key[component].Value.CommandData.SqlText = sql;
			}
			return isChanged;
		}
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool isChanged = this.sqlComponents.ContainsRefKey(component);
			if (isChanged)
			{
				ContainerItem containItem = this.sqlComponents.Key[component].Value;
				// Parameters are replaced, not appended, so repeated registration from the same
				// component leaves only its latest set.
				containItem.CommandData.Parameters.Clear();
				containItem.CommandData.Parameters.AddRange(parameters);
			}
			return isChanged;
		}
		protected override bool ComponentSqlBuilder()
		{
			bool isBuilded = true;
			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();

				this.sql.Clear();
				this.parameters.Clear();
				// The first pass builds every child and stops at the first failure, in which case
				// nothing is forwarded to the container.
				foreach (KeyValuePair<Column, ContainerItem> item in this.sqlComponents)
				{
					isBuilded = item.Value.SqlComponent.SqlBuilder();
					if (!isBuilded)
					{
						break;
					}
				}
				if (isBuilded)
				{
					// The second pass gathers what each child registered: empty text is skipped so
					// no empty item is joined, and parameter sets are appended in enumeration
					// order.
					foreach (KeyValuePair<Column, ContainerItem> item in this.sqlComponents)
					{
						if (!String.IsNullOrEmpty(item.Value.CommandData.SqlText))
						{
							this.sql.Add(item.Value.CommandData.SqlText);
						}
						if (item.Value.CommandData.Parameters != null)
						{
							this.parameters.AddRange(item.Value.CommandData.Parameters);
						}
					}
					// Without a container the fragment is still built but is not passed on.
					if (container != null)
					{
						container.RegisterSql(this, this.sql.ToString());
						container.RegisterParameter(this, this.parameters.ToArray());
					}
				}
				// Changed is reset only after a successful build, so a failed build is retried on
				// the next call.
				this.Changed = !isBuilded;
			}
			else
			{
				// With nothing changed, the SQL forwarded earlier still stands, so this reports
				// success.
				isBuilded = true;
			}
			return isBuilded;
		}
		protected override DataFactory GetDataFactory()
		{
			return SqlDataFactory.Instance;
		}
		protected override SqlComponentCollection  GetSqlComponentCollection()
		{
			// Returns a snapshot array, so later changes to the map don't alter it.
			List<ISqlComponent> componentList = new List<ISqlComponent>();
			
			foreach (KeyValuePair<Column, ContainerItem> item in this.sqlComponents)
			{
				componentList.Add(item.Value.SqlComponent);
			}
			return new SqlComponentCollection(componentList.ToArray());
		}
		protected override int GetItemsCount()
		{
			return this.sqlComponents.Count;
		}
		protected override ColumnComponent GetColumn(Column column)
		{
			ColumnComponent component = null;

			if (this.sqlComponents.Contains(column))
			{
				// Returns null for an absent column or for a component that isn't a
				// ColumnComponent.
				component = this.sqlComponents[column].Value.SqlComponent as ColumnComponent;
			}
			return component; 
		}
		//--------Private Methods-------
		private SqlSelectFromColumnCollection GetSelects()
		{
			return this.selects;
		}
		private SqlSelectTableCollection GetTables()
		{
			return this.tables;
		}
		private void SetSelects(SqlSelectFromColumnCollection columns)
		{
			// Assigning the same instance again does nothing and does not mark the collection
			// changed.
			if (!Object.ReferenceEquals(this.selects, columns))
			{
				this.selects = columns;
				this.Changed = true;
			}
		}
		private void SetTables(SqlSelectTableCollection newTables)
		{
			if (!Object.ReferenceEquals(this.tables, newTables))
			{
				// Switching to another table set clears all ordering and unsubscribes from the old
				// set, so its events no longer reach this collection.
				if (this.tables != null)
				{
					this.Clear();
					this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(SqlOrderByCollection_CollectionChanged);
				}
				this.tables = newTables;
				this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(SqlOrderByCollection_CollectionChanged);
				this.Changed = true;
			}
		}
		private void InitFields()
		{
			this.sqlComponents = new MultiKeyValuePairCollection<Column, ContainerItem>();
			this.sql = new DelimitedStringBuilder(",");
			this.parameters = new ParameterCollection();
		}
		private SqlSelectTable CreateColumnObject(Column column)
		{
			SqlSelectTable newColumnObject = null;

			try
			{
				// The owning table is found by the column's DataSchema; any failure of that lookup
				// surfaces as an ArgumentException.
				newColumnObject   = this.tables[column.DataSchema];
			}
			catch
			{
				throw new ArgumentException(ExceptionMessages.ColumnIsNotExistsInTheSelectClause);
			}
			return newColumnObject;
		}
		private void SqlOrderByCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only removals matter; adds and other actions leave the ordering alone.
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				List<Column> oldSelectList = new List<Column>();
				List<Column> oldOrderList = new List<Column>();

				// Collects every schema column of each removed table.
				foreach (KeyValuePair<object, SqlSelectTableCollection.SqlItem> item in e.OldItems)
				{
					foreach (Column column in item.Value.Table.Columns.Schema)
					{
						oldSelectList.Add(column);
					}
				}
				if (oldSelectList.Count > 0)
				{
					foreach (Column column in this.sqlComponents.Keys)
					{
						if (oldSelectList.Contains(column.Key))
						{
							oldOrderList.Add(column);
						}
					}
					// Removal happens after the scan over Keys so the map isn't modified while it
					// is being enumerated.
					foreach (Column column in oldOrderList)
					{
						Remove(column);
					}
				}
			}
		}
	}
}
