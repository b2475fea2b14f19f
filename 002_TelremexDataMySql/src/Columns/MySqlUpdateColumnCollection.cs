/*
 * Keeps the SET columns of a MySQL UPDATE statement and builds its assignment list. Each column is
 * a MySqlUpdateColumn component held in itemCollection, where it can be found both by its Column
 * schema and by the component itself. Add, AddRange and AddComponent put components in, and
 * RegisterSql and RegisterParameter store each component's built text and parameters in its
 * ContainerItem. ComponentSqlBuilder runs only while Changed is set: it has every component build,
 * joins the texts with commas without parentheses, and registers the result and all parameters
 * with the container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns
{
	/// <summary>
	/// Update指令SET欄位集合，產生 `a`=@p1,`b`=@p2。
	/// </summary>
	public class MySqlUpdateColumnCollection : UpdateColumnCollection
	{
		/// <summary>
		/// Column schema keys serve Add, Contains and the indexer; the component reference keys
		/// added by AddRefKey serve the Register and Remove calls.
		/// </summary>
		private MultiKeyValuePairCollection<Column, ContainerItem> itemCollection;
		private MySqlUpdateTable table;
		/// <summary>
		/// Comma-joined SET text, rebuilt on each build.
		/// </summary>
		private SqlTextBuilder sqlText;
		private ParameterCollection commandParameters;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new MySqlUpdateColumn this[Column column]
		{
			get { return this.GetColumnComponent(column) as MySqlUpdateColumn; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public MySqlUpdateTable Table
		{
			get { return table; }
		}

		/// <summary>
		/// 集合中的欄位數。
		/// </summary>
		public int Count
		{
			get { return this.GetItemsCount(); }
		}

		protected internal MySqlUpdateColumnCollection(MySqlUpdateTable table, ISqlContainer container)
		{
			this.itemCollection = new MultiKeyValuePairCollection<Column, ContainerItem>();
			this.sqlText = new SqlTextBuilder(",");
			this.commandParameters = new ParameterCollection();
			this.table = table;
			// The container receives the joined SET text and parameters after each successful
			// build.
			this.SetSqlContainer(container);
		}

		public override void All()
		{
			new MySqlUpdateAll(this.table, this);
		}

		public override void Add(Column column)
		{
			// Order of checks: null, read-only, already present, then not a column of the table;
			// each throws before anything is added.
			if (column == null)
			{
				throw new ArgumentNullException("column");
			}
			if (column.ReadOnly)
			{
				throw new ArgumentException(string.Format(MySqlMessages.ColumnReadOnly, column.Name), "column");
			}
			if (this.itemCollection.Contains(column))
			{
				throw new ArgumentException(string.Format(MySqlMessages.ColumnAlreadyExists, column.Name), "column");
			}
			// Not stored here; items enter itemCollection only through AddComponent, which refuses
			// a schema already present.
			new MySqlUpdateColumn(this.GetTableColumn(column, "column"), this, true);
		}

		/// <summary>
		/// 唯讀欄位及已加入的欄位略過。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void AddRange(Column[] columns)
		{
			// Read-only and already present columns are skipped without an error. A column that is
			// not in the table still throws under the name columns, keeping the columns added
			// before it.
			foreach (Column column in columns)
			{
				if (!column.ReadOnly && !this.itemCollection.Contains(column))
				{
					new MySqlUpdateColumn(this.GetTableColumn(column, "columns"), this, true);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear()
		{
			this.itemCollection.Clear();
			// Setting Changed makes the next build register again; an empty collection registers
			// empty text.
			this.Changed = true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Remove(Column column)
		{
			return this.RemoveComponent(this.itemCollection[column].Value.SqlComponent);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator()
		{
			// Yields Column keys; Items gives the components.
			return this.itemCollection.Keys.GetEnumerator();
		}

		protected override DataFactory GetDataFactory()
		{
			return MySqlDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			List<ISqlComponent> items = new List<ISqlComponent>();
			// Guards the time before the constructor body assigns itemCollection, when the result
			// is simply empty.
			if (this.itemCollection != null)
			{
				foreach (KeyValuePair<Column, ContainerItem> pair in this.itemCollection)
				{
					items.Add(pair.Value.SqlComponent);
				}
			}
			return new SqlComponentCollection(items.ToArray());
		}

		protected override int GetItemsCount()
		{
			return this.itemCollection.Count;
		}

		protected override ColumnComponent GetColumnComponent(Column column)
		{
			ColumnComponent result = null;
			if (this.itemCollection.Contains(column))
			{
				// The as cast gives null when the stored component is not a ColumnComponent.
				result = this.itemCollection[column].Value.SqlComponent as ColumnComponent;
			}
			return result;
		}

		protected override Column[] GetColumnSchema()
		{
			Column[] result = new Column[this.itemCollection.Count];
			this.itemCollection.Keys.CopyTo(result, 0);
			return result;
		}

		protected override void AddComponent(ISqlComponent component)
		{
			MySqlUpdateColumn column = component as MySqlUpdateColumn;
			if (column == null)
			{
				throw new ArgumentException(MySqlMessages.InvalidColumnType, "component");
			}
			// Compared by schema, so another instance for the same column is refused.
			if (this.itemCollection.Contains(column.ColumnSchema))
			{
				throw new ArgumentException(string.Format(MySqlMessages.ColumnAlreadyExists, column.ColumnSchema.Name));
			}
			ContainerItem item = new ContainerItem();
			item.SqlComponent = component;
			// The entry is stored before the site is set, so a component calling back through its
			// site already finds itself.
			this.itemCollection.Add(column.ColumnSchema, item);
			component.Site = this.CreateSqlSite(component);
			// The reference key lets the Register and Remove calls look the component up directly.
			this.itemCollection.AddRefKey(column.ColumnSchema, component);
			this.Changed = true;
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return this.itemCollection.ContainsRefKey(component);
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			// False for null or unknown components, with Changed left as it is.
			bool removed = component != null && this.itemCollection.RemoveWithKey(component);
			if (removed)
			{
				component.Site = null;
				this.Changed = true;
			}
			return removed;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool found = this.itemCollection.ContainsRefKey(component);
			if (found)
			{
				this.itemCollection.Key[component].Value.CommandData.SqlText = sql;
			}
			return found;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool found = this.itemCollection.ContainsRefKey(component);
			if (found)
			{
				ContainerItem item = this.itemCollection.Key[component].Value;
				// The new parameters replace the old ones, so a rebuilt assignment keeps no stale
				// parameters.
				item.CommandData.Parameters.Clear();
				if (parameters != null)
				{
					item.CommandData.Parameters.AddRange(parameters);
				}
			}
			return found;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = true;
			// An unchanged collection returns true without rebuilding or registering again.
			if (this.Changed)
			{
				this.sqlText.Clear();
				this.commandParameters.Clear();
				foreach (KeyValuePair<Column, ContainerItem> pair in this.itemCollection)
				{
					// Item texts arrive only through RegisterSql and RegisterParameter; the first
					// failing item ends the loop.
					result = pair.Value.SqlComponent.SqlBuilder();
					if (!result)
					{
						break;
					}
				}
				if (result)
				{
					ISqlContainer container = this.GetSqlContainer();
					foreach (KeyValuePair<Column, ContainerItem> pair in this.itemCollection)
					{
						// Skipping empty texts keeps them out of the join. For items `a`=@p1 and
						// `b`=@p2, the result is `a`=@p1,`b`=@p2.
						if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText))
						{
							this.sqlText.Add(pair.Value.CommandData.SqlText);
						}
						if (pair.Value.CommandData.Parameters != null)
						{
							this.commandParameters.AddRange(pair.Value.CommandData.Parameters);
						}
					}
					if (container != null)
					{
						// Unlike the INSERT list, the text is registered without parentheses.
						container.RegisterSql(this, this.sqlText.ToString());
						container.RegisterParameter(this, this.commandParameters.ToArray());
					}
				}
				// Changed stays true after a failure, so the next build retries.
				this.Changed = !result;
			}
			return result;
		}

		/// <summary>
		/// 以資料表的全部非唯讀欄位取代集合內容。
		/// </summary>
		internal void AddAllColumns()
		{
			this.itemCollection.Clear();
			// AddRange drops the read-only columns of the table's schema.
			this.AddRange(this.table.Columns.Schema);
		}

		private MySqlUpdateColumn GetTableColumn(Column column, string paramName)
		{
			MySqlUpdateColumn result = null;
			try
			{
				// Any exception from the table's indexer counts as a missing column.
				result = this.table.Columns[column];
			}
			catch
			{
			}
			if (result == null)
			{
				throw new ArgumentException(string.Format(MySqlMessages.ColumnNotFound, column.Name), paramName);
			}
			return result;
		}
	}
}
