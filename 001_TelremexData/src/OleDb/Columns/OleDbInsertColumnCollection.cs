/*
 * Holds the columns of an OLE DB insert statement and builds the parenthesized column list and its
 * parameters from them. Each entry is keyed by its schema Column. The entry holds the column's
 * component together with the SQL text and parameters recorded for it. Add, AddRange, All and
 * RebuildColumns create insert columns against this collection, and AddComponent is where a
 * component is actually stored. SetTable, AddComponent, RemoveComponent and Clear set Changed.
 * ComponentSqlBuilder rebuilds only while Changed is set, and clears it after a successful build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Resources;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;
namespace Telremex.Data.OleDb.Columns
{
	public class OleDbInsertColumnCollection : InsertColumnCollection
	{
		/// <summary>
		/// Maps each schema Column to a ContainerItem. It also keeps a reference key from each
		/// component back to its entry, which ContainsComponent, RemoveComponent, RegisterSql and
		/// RegisterParameter use to find entries by component.
		/// </summary>
		private MultiKeyValuePairCollection<Column, ContainerItem> components;

		private OleDbInsertTable table;

		/// <summary>
		/// Reused buffer for the last built "( ... )" text; it is cleared at the start of each
		/// rebuild.
		/// </summary>
		private SqlTextBuilder sqlText;

		/// <summary>
		/// Reused buffer for the parameters gathered from all entries in the last build.
		/// </summary>
		private ParameterCollection parameters;

		/// <summary>
		/// Get specified column by column object;
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public OleDbInsertColumn this[Column column]
		{
			get
			{
				// Yields null when the column is not in the collection, because GetColumnComponent
				// returns null in that case.
				return GetColumnComponent(column) as OleDbInsertColumn;
			}
		}

		/// <summary>
		/// Gets the parent InsertTable;
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public OleDbInsertTable Table
		{
			get
			{
				return GetTable();
			}
		}

		internal IEnumerable<OleDbInsertColumn> InsertColumns
		{
			get
			{
				return new EnumerableCollection(components);
			}
		}

		/// <summary>
		/// Exposes the live entries typed as OleDbInsertColumn. Each enumeration starts a fresh
		/// Enumerator over the same collection.
		/// </summary>
		private sealed class EnumerableCollection : IEnumerable<OleDbInsertColumn>
		{
			ICollection<KeyValuePair<Column, ContainerItem>> collection;
			public EnumerableCollection(ICollection<KeyValuePair<Column, ContainerItem>> collection)
			{
				this.collection = collection;
			}
			IEnumerator<OleDbInsertColumn> IEnumerable<OleDbInsertColumn>.GetEnumerator()
			{
				return new Enumerator(collection);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new Enumerator(collection);
			}
		}

		private sealed class Enumerator : IEnumerator<OleDbInsertColumn>
		{
			System.Collections.Generic.IEnumerator<KeyValuePair<Column, ContainerItem>> enumerator;
			public Enumerator(ICollection<KeyValuePair<Column, ContainerItem>> coollection)
			{
				enumerator = coollection.GetEnumerator();
			}

			private OleDbInsertColumn CurrentItem
			{
				get
				{
					// Reads the component stored in the current entry. AddComponent admits only
					// OleDbInsertColumn, so the cast matches for stored entries.
					return enumerator.Current.Value.SqlComponent as OleDbInsertColumn;
				}
			}

			OleDbInsertColumn IEnumerator<OleDbInsertColumn>.Current
			{
				get { return CurrentItem; }
			}

			void IDisposable.Dispose()
			{
				enumerator = null;
			}

			object IEnumerator.Current
			{
				get { return CurrentItem; }
			}

			bool IEnumerator.MoveNext()
			{
				return enumerator.MoveNext();
			}

			void IEnumerator.Reset()
			{
				enumerator.Reset();
			}
		}

		/// <summary>
		/// Creates and initializes a new instance of the OleDbInsertColumnCollection class;
		/// </summary>
		protected internal OleDbInsertColumnCollection(OleDbInsertTable table, ISqlContainer container) {
			// InitInstance must run first so the containers exist before the table is set or any
			// column is added.
			InitInstance();
			SetTable(table);
			SetSqlContainer(container);
		}

		/// <summary>
		/// Adds all columns in this table into this collection
		/// </summary>
		public override void All()
		{
			// Delegates adding every column to OleDbInsertAll, passing the table and this
			// collection.
			new OleDbInsertAll(table, this);
		}

		/// <summary>
		/// Inserts a column to the collection;
		/// </summary>
		public override void Add(Column column) {
			#region Argument check
			// Null, read-only and already present columns are rejected before the table lookup.
			if (column == null)
				ExceptionHelper.ThrowArgumentNull("column");
			if (column.ReadOnly == true)
				ExceptionHelper.ThrowInvalidColumn("column", column.Name);
			// No column object with the same definition can be added more than once;
			if (components.Contains(column) == true)
				ExceptionHelper.ThrowColumnExists("column");
			#endregion
			OleDbInsertColumn column2 = null;
			try
			{
                // Any exception from the table's column lookup is turned into an invalid-column
                // error that names the column.
                column2 = table.Columns[column];
			}
			catch
			{
				ExceptionHelper.ThrowInvalidColumn("column", column.Name);
			}
			// The new instance is not kept here; joining this collection is left to the
			// OleDbInsertColumn constructor, called with this collection and true.
			new OleDbInsertColumn(column2, this, true);
		}

		/// <summary>
		/// Inserts a column to the collection;
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void AddRange(Column[] columns)
		{
			// Unlike Add, read-only and already present columns are skipped without error. Only a
			// failed table lookup throws, and columns added before that failure stay in the
			// collection.
			foreach (Column item in columns)
			{
				if (item.ReadOnly == false)
				{
					if (components.Contains(item) == false)
					{
						OleDbInsertColumn column = null;
						try
						{
							column = table.Columns[item];
						}
						catch
						{
							ExceptionHelper.ThrowInvalidColumn("columns", item.Name);
						}
						new OleDbInsertColumn(column, this, true);
					}
				}
			}
		}

		/// <summary>
		/// Removes all elements from the OleDbInsertColumnCollection;
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void Clear()
		{
			// Adapting to current programming style;
			if (components != null)
				components.Clear();
			// Updated indicator;
			Changed = true;
		}

		/// <summary>
		/// Removes the specified column;
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override bool Remove(Column column)
		{
			// The short-circuit keeps the indexer from running on a missing column, so a missing
			// column returns false.
			return components.Contains(column) && RemoveComponent(components[column].Value.SqlComponent);
		}

		/// <summary>
		/// Returns an enumerator for the OleDbInsertColumnCollection;
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator()
		{
			// Enumerates the schema Column keys, not the components; InsertColumns yields the
			// components.
			return (IEnumerator)components.Keys.GetEnumerator();
		}

		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			List<ISqlComponent> tempList = new List<ISqlComponent>();
			if (components != null)
			{
				foreach (KeyValuePair<Column, ContainerItem> pair in components)
				{
					tempList.Add(pair.Value.SqlComponent);
				}
			}
			// Components appear in the order the entries enumerate.
			return new SqlComponentCollection(tempList.ToArray());
		}

		protected override int GetItemsCount()
		{
			return components.Count;
		}

		protected override ColumnComponent GetColumnComponent(Column column)
		{
			ColumnComponent item = null;
			if (components.Contains(column) == true)
			{
				item = components[column].Value.SqlComponent as ColumnComponent;
			}
			return item;
		}

		protected override Column[] GetColumnSchema()
		{
			// The array is sized to the entry count, so CopyTo fills it exactly with the keys.
			Column[] array = new Column[components.Count];
			// Get keys only;
			components.Keys.CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// Gets the parent InsertTable;
		/// </summary>
		protected virtual OleDbInsertTable GetTable()
		{
			return table;
		}

		protected virtual void SetTable(OleDbInsertTable table)
		{
			// This is a reference comparison, so assigning the same table again leaves Changed
			// untouched.
			if (this.table != table)
			{
				this.table = table;
				Changed = true;
			}
		}

		protected override void AddComponent(ISqlComponent component)
		{
			Column column = null;
			ContainerItem item = null;
			// Only OleDbInsertColumn is accepted, and any other component throws. A null
			// ColumnSchema then throws an invalid-property error.
			if (component is OleDbInsertColumn)
			{
				OleDbInsertColumn insertColumn = component as OleDbInsertColumn;
				column = insertColumn.ColumnSchema;
				item = new ContainerItem();
				item.SqlComponent = component;
			}
			else
			{
				ExceptionHelper.ThrowInvalidComponent("component", component);
			}
			if (column != null)
			{
				if (components.Contains(column) == false)
				{
					components.Add(column, item);
					// The entry is stored first, then the site is created and the reference key is
					// added, so RegisterSql and RegisterParameter can locate this component
					// afterwards.
					component.Site = CreateSqlSite(component);
					components.AddRefKey(column, component);
					// Change indicator;
					Changed = true;
				}
				else
				{
					ExceptionHelper.ThrowComponentExists("component", component, this);
				}
			}
			else
			{
				ExceptionHelper.ThrowInvalidPropertyValue("component", "ColumnSchema", component, null);
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return components.ContainsRefKey(component);
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;
			if (component != null)
			{
				// Removal is found by the component's reference key, not by its column.
				result = components.RemoveWithKey(component);
			}
			// Does not remove column object from its table;
			if (result == true)
			{
				if ((component.Site == null) == false)
				{
					// A column should not be derivative any more;
					component.Site = null;
				}
				// Change indicator;
				Changed = true;
			}
			return result;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// An unknown component returns false and changes nothing.
			bool result = components.ContainsRefKey(component);
			if (result == true)
			{
				components.Key[component].Value.CommandData.SqlText = sql;
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = components.ContainsRefKey(component);
			if (result == true)
			{
				ContainerItem item = components.Key[component].Value;
				// Parameters are replaced rather than appended, so repeated builds do not
				// duplicate them.
				item.CommandData.Parameters.Clear();
				item.CommandData.Parameters.AddRange(parameters);
			}
			return result;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = true;
			if (Changed == true)
			{
				// Build SQL text & parameters;
				sqlText.Clear();
				parameters.Clear();
				#region Update SQL string
				ISqlContainer container = GetSqlContainer();
				SqlTextBuilder columnList = new SqlTextBuilder(",");
				// The first pass runs every component's builder and stops at the first failure. In
				// that case nothing is registered and Changed stays set, so the next call retries.
				foreach (KeyValuePair<Column, ContainerItem> pair in components)
				{
					result = pair.Value.SqlComponent.SqlBuilder();
					if (result == false)
					{
						break;
					}
				}
				if (result == true)
				{
					foreach (KeyValuePair<Column, ContainerItem> pair in components)
					{
						// Empty texts are skipped. For example, two entries with texts "A" and "B"
						// are joined by the comma separator given to columnList and wrapped as
						// "(A,B)".
						if (string.IsNullOrEmpty(pair.Value.CommandData.SqlText) == false)
						{
							columnList.Add(pair.Value.CommandData.SqlText);
						}
						if ((pair.Value.CommandData.Parameters == null) == false)
						{
							parameters.AddRange(pair.Value.CommandData.Parameters);
						}
					}
					sqlText.Add("(");
					sqlText.Add(columnList.ToString());
					sqlText.Add(")");
					// Without a container the text and parameters are still built but not reported
					// anywhere.
					if ((container == null) == false)
					{
						container.RegisterSql(this, sqlText.ToString());
						container.RegisterParameter(this, parameters.ToArray());
					}
				}
				#endregion
				// Reset only after a successful build, so the next call returns true without
				// rebuilding until something marks the collection changed again.
				if (result == true)
					Changed = false;
			}
			else
			{
				// When nothing has changed, the previous result stands and success is reported
				// without rebuilding.
				result = true;
			}
			return result;
		}

		protected virtual void InitInstance()
		{
			components = new MultiKeyValuePairCollection<Column, ContainerItem>();
			sqlText = new SqlTextBuilder();
			parameters = new ParameterCollection();
		}

		internal void RebuildColumns()
		{
			// Entries are cleared directly rather than through Clear, so Changed is set only if
			// AddRange adds a column. Every writable column of the table's schema is then added
			// again.
			components.Clear();
			this.AddRange(table.Columns.Schema);
		}
	}
}
