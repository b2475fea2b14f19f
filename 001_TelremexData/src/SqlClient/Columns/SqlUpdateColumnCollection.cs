/*
 * Holds the columns of an UPDATE set list, each filed under its Column schema together with a
 * ContainerItem that carries the column component and the SQL text and parameters registered for
 * it. Columns arrive through Add, AddRange, All or AddAllColumns, which look the column up in the
 * owning SqlUpdateTable before creating a SqlUpdateColumn for this collection. RegisterSql and
 * RegisterParameter store each component's text and parameters in its own item.
 * ComponentSqlBuilder has every component build, gathers the stored pieces into one
 * comma-separated clause and a combined parameter list, and hands both to the container. The
 * shared Changed flag decides whether that rebuild happens at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns {
	/// <summary>
	/// Represents the collection of all Columns for an SqlUpdateTable.
	/// </summary>
	public class SqlUpdateColumnCollection : UpdateColumnCollection {
		/// <summary>
		/// Every entry is reachable by its Column key and, once AddRefKey has run, by the component
		/// itself, which is how RegisterSql and RemoveComponent find it.
		/// </summary>
		MultiKeyValuePairCollection<Column, ContainerItem> itemCollection;
		SqlUpdateTable table;
		/// <summary>
		/// Reused across builds with "," as separator, and cleared at the start of each rebuild
		/// together with commandParameters.
		/// </summary>
		SqlTextBuilder sqlText;
		ParameterCollection commandParameters;

		/// <summary>
		/// Returns the specific Column from this collection.
		/// </summary>
		/// <param name="column">A Column whose property is requested.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlUpdateColumn this[Column column] {
			get { return this.GetColumnComponent(column) as SqlUpdateColumn; }
		}

		/// <summary>
		/// Returns the corroresponding SqlUpdateTable object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlUpdateTable Table {
			get { return table; }
		}

		/// <summary>
		/// Constructs a new instance of the SqlUpdateColumnCollection class.
		/// </summary>
		/// <param name="table">An SqlUpdateTable object that contains the collection.</param>
		/// <param name="container">An ISqlContainer object that contains the collection.</param>
		protected internal SqlUpdateColumnCollection(SqlUpdateTable table, ISqlContainer container) {
			// InitInstance has to run first, because every later member reads the store and
			// builders it creates.
			this.InitInstance();
			this.SetTable(table);
			this.SetSqlContainer(container);
		}

		#region Public Method
		/// <summary>
		/// Adds all columns of the current table.
		/// </summary>
		public override void All() {
			new SqlUpdateAll(this.table, this);
		}

		/// <summary>
		/// Adds a Column to this UpdateColumnCollection.
		/// </summary>
		/// <param name="column">A Column to be added.</param>
		public override void Add(Column column) {
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			// Add rejects read-only columns with an exception, whereas AddRange passes over them
			// without complaint.
			if (column.ReadOnly) {
				throw new ArgumentException(string.Format(Resources.ColumnCollection_ReadOnly, column.Name), "column");
			}
			if (this.itemCollection.Contains(column)) {
				throw new ArgumentException(string.Format(Resources.ColumnCollection_ColumnAlreadyExists, column.Name), "column");
			}
			SqlUpdateColumn sqlColumn = null;
			// Any exception from the table's own column lookup is turned into a ColumnNotFound
			// ArgumentException for the caller.
			try {
				sqlColumn = this.table.Columns[column];
			} catch {
				throw new ArgumentException(string.Format(Resources.ColumnCollection_ColumnNotFound, column.Name), "column");
			}
			new SqlUpdateColumn(sqlColumn, this, true);
		}

		/// <summary>
		/// Skips read-only columns and columns already present, but throws on a column the table
		/// does not know. Columns added before that point stay in the collection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void AddRange(Column[] columns) {
			SqlUpdateColumn scolumn;
			for (int index = 0; index < columns.Length; index++) {
				if (columns[index].ReadOnly || itemCollection.Contains(columns[index])) {
					continue;
				}
				scolumn = null;
				try {
					scolumn = table.Columns[columns[index]];
				}
				catch {
					throw new ArgumentException(string.Format(Resources.ColumnCollection_ColumnNotFound, columns[index].Name), "columns");
				}
				new SqlUpdateColumn(scolumn, this, true);
			}
		}
		#endregion

		#region Public Methods Inherited from UpdateColumnCollection
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear() {
			this.itemCollection.Clear();
			// Setting Changed makes the next ComponentSqlBuilder call rebuild, and with no items
			// that rebuild produces an empty clause.
			this.Changed = true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Remove(Column column) {
			// The indexer on itemCollection is read only once the column is known to be present.
			return this.itemCollection.Contains(column) && this.RemoveComponent(this.itemCollection[column].Value.SqlComponent);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator() {
			// Enumerates the Column keys, not the components.
			return this.itemCollection.Keys.GetEnumerator();
		}
		#endregion

		#region Protected Methods Implemented from AbstractSqlCollection
		protected override DataFactory GetDataFactory() {
			return SqlDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection() {
			List<ISqlComponent> rtn = new List<ISqlComponent>();
			// Yields an empty component collection while no store has been created.
			if (this.itemCollection != null) {
				foreach (KeyValuePair<Column, ContainerItem> pair in this.itemCollection) {
					rtn.Add(pair.Value.SqlComponent);
				}
			}
			return new SqlComponentCollection(rtn.ToArray());
		}

		protected override int GetItemsCount() {
			return this.itemCollection.Count;
		}
		#endregion

		#region Protected Methods Implemented from AbstractColumnCollection
		protected override ColumnComponent GetColumnComponent(Column column) {
			ColumnComponent rtn = null;
			if (this.itemCollection.Contains(column)) {
				rtn = this.itemCollection[column].Value.SqlComponent as ColumnComponent;
			}
			return rtn;
		}

		protected override Column[] GetColumnSchema() {
			// The schema array follows the order of the store's keys.
			Column[] rtn = new Column[this.itemCollection.Count];
			this.itemCollection.Keys.CopyTo(rtn, 0);
			return rtn;
		}
		#endregion

		#region Protected Virtual Methods
		/// <summary>
		/// Returns the corroresponding SqlUpdateTable object.
		/// </summary>
		protected virtual SqlUpdateTable GetTable() {
			return table;
		}

		/// <summary>
		/// Sets the corroresponding SqlUpdateTable object.
		/// </summary>
		protected virtual void SetTable(SqlUpdateTable table) {
			if (this.table != table) {
				this.table = table;
				this.Changed = true;
			}
		}
		#endregion

		#region Methods Inherited from AbstractSqlCollection
		/// <summary>
		/// Accepts only SqlUpdateColumn. A second component for the same ColumnSchema is refused,
		/// and a null ColumnSchema raises NotSupportedException. The item is stored before the site
		/// is set and the reference key is added.
		/// </summary>
		protected override void AddComponent(ISqlComponent component) {
			Column column = null;
			ContainerItem item = null;
			if (component is SqlUpdateColumn) {
				SqlUpdateColumn temp = component as SqlUpdateColumn;
				column = temp.ColumnSchema;
				item = new ContainerItem();
				item.SqlComponent = component;
			}
			else {
				throw new ArgumentException(Resources.SqlCollection_InvalidColumnType, "component");
			}
			if (column != null) {
				if (!this.itemCollection.Contains(column)) {
					this.itemCollection.Add(column, item);
					component.Site = this.CreateSqlSite(component);
					this.itemCollection.AddRefKey(column, component);
					this.Changed = true;
				}
				else {
					throw new ArgumentException(string.Format(Resources.ColumnCollection_ColumnAlreadyExists, column.Name));
				}
			}
			else {
				throw new NotSupportedException(Resources.SqlComponentCollection_ColumnSchemaCanNotBeNull);
			}
		}

		protected override bool ContainsComponent(ISqlComponent component) {
			return this.itemCollection.ContainsRefKey(component);
		}

		/// <summary>
		/// A null component returns false. The site is cleared and Changed is set only when an
		/// entry was actually removed.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component) {
			bool rtn = false;
			if (component != null) {
				rtn = this.itemCollection.RemoveWithKey(component);
			}
			if (rtn) {
				if (component.Site != null) {
					component.Site = null;
				}
				this.Changed = true;
			}
			return rtn;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql) {
			bool rtn = this.itemCollection.ContainsRefKey(component);
			if (rtn) {
				// The lookup goes through the component's reference key, so only components added
				// through AddComponent can register text.
				this.itemCollection.Key[component].Value.CommandData.SqlText = sql;
			}
			return rtn;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
			bool rtn = this.itemCollection.ContainsRefKey(component);
			if (rtn) {
				ContainerItem item = this.itemCollection.Key[component].Value;
				// Clears before adding, so repeated builds replace the component's parameters
				// instead of piling them up.
				item.CommandData.Parameters.Clear();
				item.CommandData.Parameters.AddRange(parameters);
			}
			return rtn;
		}

		/// <summary>
		/// Rebuilds only when Changed is set; otherwise the clause and parameters registered last
		/// time stay valid and true is returned. Changed is cleared only when every column built,
		/// so a failed build is retried on the next call.
		/// </summary>
		protected override bool ComponentSqlBuilder() {
			bool rtn = true;
			if (this.Changed) {
				sqlText.Clear();
				commandParameters.Clear();
				foreach (KeyValuePair<Column, ContainerItem> pair in this.itemCollection) {
					// Stops at the first column that fails to build. Nothing is then registered
					// with the container, and Changed stays set.
					rtn = pair.Value.SqlComponent.SqlBuilder();
					if (!rtn) {
						break;
					}
				}
				if (rtn) {
					ISqlContainer container = this.GetSqlContainer();
					foreach (KeyValuePair<Column, ContainerItem> pair in this.itemCollection) {
						// Only non-empty text is passed to the builder, so a column that
						// registered nothing adds no entry to the clause.
						if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText)) {
							sqlText.Add(pair.Value.CommandData.SqlText);
						}
						if (pair.Value.CommandData.Parameters != null) {
							commandParameters.AddRange(pair.Value.CommandData.Parameters);
						}
					}
					// Without a container the clause is still assembled and Changed is still
					// cleared, but the result goes nowhere.
					if (container != null) {
						container.RegisterSql(this, sqlText.ToString());
						container.RegisterParameter(this, commandParameters.ToArray());
					}
				}
				this.Changed = !rtn;
			}
			else {
				rtn = true;
			}
			return rtn;
		}
		#endregion

		#region Private Methods
		protected virtual void InitInstance() {
			this.itemCollection = new MultiKeyValuePairCollection<Column, ContainerItem>();
			this.sqlText = new SqlTextBuilder(",");
			this.commandParameters = new ParameterCollection();
		}

		/// <summary>
		/// Refills the store from the table's full schema. Because this goes through AddRange,
		/// read-only columns are left out.
		/// </summary>
		internal void AddAllColumns() {
			this.itemCollection.Clear();
			this.AddRange(this.table.Columns.Schema);
		}

		/// <summary>
		/// The value part of "column = value" for a column: the parameter marker as text and one
		/// SqlParameter holding the column's value (DBNull for null).
		/// </summary>
		internal CommandData SqlValue(SqlUpdateColumn column, string paramName) {
			CommandData data = new CommandData();
			System.Data.SqlClient.SqlParameter parameter = new System.Data.SqlClient.SqlParameter(
				SqlDataFactory.Instance.GetParameterName(paramName),
				SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType));
			// A null Value is sent as DBNull.Value. For example, a column whose Value is null
			// produces one parameter holding DBNull, with its type taken from the column's DbType.
			parameter.Value = column.Value == null ? DBNull.Value : column.Value;
			// The SQL text holds only the marker for paramName, while the parameter carries the
			// name from GetParameterName. Both are derived from the same paramName.
			data.SqlText = SqlDataFactory.Instance.GetParameterMarker(paramName);
			data.Parameters.Add(parameter);
			return data;
		}
		#endregion
	}
}
