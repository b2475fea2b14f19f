/*
 * Builds and runs an OLE DB SELECT statement from separate SQL components kept in one ordered
 * list. Construction creates the select, table, column, from, where, group and order parts.
 * AddComponent stores each part in its field and places it at its clause position, with an
 * optional distinct part and any other components placed around them. Each component stores its
 * SQL text and parameters through RegisterSql and RegisterParameter. When Changed is set, a build
 * joins these in list order. Execute then runs the text on an OleDbConnection and fills a
 * DataView, while ComponentSqlBuilder passes the text to a parent container.
 */
namespace Telremex.Data.OleDb {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using Telremex.Collections;
	using Telremex.Collections.Generic;
	using Telremex.Data;
	using Telremex.Data.Common;
	using Telremex.Data.OleDb.Columns;
	using Telremex.Data.OleDb.Common;
	using Telremex.Data.OleDb.Conditions;
	using Telremex.Data.OleDb.Functions.Aggregate;
	using Telremex.Data.OleDb.Groups;
	using Telremex.Data.OleDb.Orders;
	using Telremex.Data.OleDb.Tables;

	public sealed class OleDbSelectFrom : SelectFrom {
		#region Fields
		/// <summary>
		/// List order is the order in which the components' SQL fragments are joined. Each node's
		/// CommandData holds the text and parameters that component last registered.
		/// </summary>
		private KeyedLinkedList<ISqlComponent, CommandData> components;
		private DbProviderVersion version;
		private SelectComponent select;
		/// <summary>
		/// Fields select through order are assigned only in AddComponent, so each one stays null
		/// until its component has been passed there.
		/// </summary>
		private OleDbSelectFromColumnCollection columns;
		private FromComponent from;
		private OleDbSelectTableCollection tables;
		private OleDbSelectWhere where;
		private OleDbGroupBy group;
		private OleDbOrderBy order;
		/// <summary>
		/// Null unless Distinct has been called. This is the only clause component that
		/// RemoveComponent lets go.
		/// </summary>
		private DistinctComponent distinct;
		private ParameterCollection parameters;
		/// <summary>
		/// Holds the SQL text joined by the last successful build; Execute and ComponentSqlBuilder
		/// read it instead of rebuilding.
		/// </summary>
		private SqlTextBuilder count;
		#endregion

		#region Properties
		/// <summary>
		/// The typed properties cast the results of the base getters, which return the fields
		/// below.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbSelectFromColumnCollection Columns {
			get { return this.GetColumns() as OleDbSelectFromColumnCollection; }
		}

		public OleDbSelectTableCollection Tables {
			get { return this.GetTables() as OleDbSelectTableCollection; }
		}

		public OleDbSelectWhere Where {
			get { return this.GetWhere() as OleDbSelectWhere; }
		}

		public OleDbGroupBy Group {
			get { return this.GetGroupBy() as OleDbGroupBy; }
		}

		public OleDbOrderBy Order {
			get { return this.GetOrderBy() as OleDbOrderBy; }
		}
		#endregion

		#region Constructors
		public OleDbSelectFrom(object dataSchema)
			: this(dataSchema, DbProviderVersion.Common) {
		}

		/// <summary>
		/// InitializeObjects must run first, because constructing the components inserts them into
		/// the list it creates. The tables are set up by InitializeComponents, so FirstDataSchema
		/// can only be assigned afterwards.
		/// </summary>
		public OleDbSelectFrom(object dataSchema, DbProviderVersion version) {
			this.InitializeObjects();
			this.SetProviderVersion(version);
			this.InitializeSqlSite();
			this.InitializeComponents();
			if (dataSchema != null) {
				this.Tables.FirstDataSchema = dataSchema;
			}
		}

		/// <summary>
		/// The connection string is set before the site is created. When it is left empty here,
		/// GetConnectionString later falls back to the tables.
		/// </summary>
		public OleDbSelectFrom(object dataSchema, DbProviderVersion version, string connectionString) {
			this.InitializeObjects();
			this.SetProviderVersion(version);
			this.SetConnectionString(connectionString);
			this.InitializeSqlSite();
			this.InitializeComponents();
			if (dataSchema != null) {
				this.Tables.FirstDataSchema = dataSchema;
			}
		}

		/// <summary>
		/// A nested form: it sets no provider version and no SQL site, and is tied to a parent
		/// container whose RegisterSql and RegisterParameter receive the built text.
		/// </summary>
		internal OleDbSelectFrom(ISqlContainer container) {
			this.InitializeObjects();
			this.InitializeComponents();
			this.SetSqlContainer(container);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Turns DISTINCT off by removing its component. This has no effect when no distinct
		/// component is present.
		/// </summary>
		public OleDbSelectFrom All() {
			this.RemoveComponent(this.distinct);
			return this;
		}

		public OleDbSelectFrom AllColmns() {
			this.Columns.All();
			return this;
		}

		public OleDbSelectFrom AllColmns(object tableForm) {
			this.Columns.All(tableForm);
			return this;
		}

		public OleDbSelectFrom Column(params Column[] cols) {
			this.Columns.AddRange(cols);
			return this;
		}

		/// <summary>
		/// Each call makes a fresh DistinctComponent. AddComponent removes any earlier one, so the
		/// list holds at most one.
		/// </summary>
		public OleDbSelectFrom Distinct() {
			this.SetDistinctComponent();
			return this;
		}

		public override DataView Execute() {
			// With no columns chosen, the query falls back to selecting all columns.
			if (((IColumnCollection)this.columns).Count < 1) {
				this.columns.All();
			}
			ProviderName providerName = ((ISqlMapper)this).ProviderName;
			DataView result = new DataView(providerName, this.Columns.Schema, this.ConnectionString);
			// MapperSqlBuilder rebuilds only if Changed is set; otherwise the text from the
			// previous build is reused.
			if (this.MapperSqlBuilder()) {
				using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(this.ConnectionString)) {
					using (System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand(this.count.ToString(), conn)) {
						try {
							foreach (System.Data.IDataParameter parameter in this.parameters) {
								// The same parameter objects from this.parameters are added on
								// every call. This works only because the finally block detaches
								// them, since an ADO.NET parameter cannot sit in two parameter
								// collections at once.
								command.Parameters.Add(parameter);
							}
							if (conn.State == System.Data.ConnectionState.Closed) {
								conn.Open();
							}
							using (System.Data.OleDb.OleDbDataReader reader = command.ExecuteReader()) {
								DataRow row;
								int count;
								while (reader.Read()) {
									// The row is added to Rows before it is filled, and values go
									// in by ordinal. Column i of the reader therefore lines up
									// with column i of the schema.
									row = result.NewRow();
									result.Rows.Add(row);
									for (count = 0; count < reader.FieldCount; count++) {
										row.columnValues.Add(reader.GetValue(count));
									}
								}
							}
						}
						catch (Exception exception) {
							// Any failure from opening, executing or reading is passed to
							// ExceptionHelper along with the original exception.
							ExceptionHelper.ThrowExecuteFailed(exception);
						}
						finally {
							// Runs on success and on failure, so the next Execute can attach the
							// same parameters to a new command.
							command.Parameters.Clear();
						}
					}
				}
			}
			else {
				ExceptionHelper.ThrowSqlBuildFailed();
			}
			return result;
		}

		public OleDbSelectFrom From(object dataSchema) {
			this.Tables.FirstDataSchema = dataSchema;
			return this;
		}

		#region InitializeComponents
		/// <summary>
		/// Creates the list and the buffers that AddComponent and the builders write to.
		/// </summary>
		private void InitializeObjects() {
			this.components = new KeyedLinkedList<ISqlComponent, CommandData>();
			this.count = new SqlTextBuilder();
			this.parameters = new ParameterCollection();
		}

		/// <summary>
		/// The order here matters. The column collection takes Tables, and the order-by takes
		/// Columns and Tables, so each must be in its field before the next is constructed. These
		/// objects are not kept here; only AddComponent fills the fields. Traced through the Insert
		/// helpers, the list becomes select, columns, from, tables, where, group, order. A later
		/// distinct goes right after select.
		/// </summary>
		private void InitializeComponents() {
			new SelectComponent(this);
			new OleDbSelectTableCollection(this);
			new OleDbSelectFromColumnCollection(this.Tables, this);
			new FromComponent(this);
			new OleDbSelectWhere(this.Tables, this);
			new OleDbGroupBy(this.Tables, this);
			new OleDbOrderBy(this.Columns, this.Tables, this);
		}

		private void InitializeSqlSite() {
			this.SetSqlSite(this.GetDataFactory().CreateSqlSite(this, null, this));
		}
		#endregion

		/// <summary>
		/// When at least one selected column is a real aggregate, every plain column must appear in
		/// GROUP BY. For example, selecting Name together with COUNT(Id), without Name in
		/// Group.Columns, is reported as an invalid column. With no aggregate, nothing is checked.
		/// </summary>
		private void ValidateGroupedColumns() {
			bool hasAggregate = false;
			Collection<Column> selected = new Collection<Column>();
			foreach (ISqlComponent component in ((ISqlContainer)this.columns).Components) {
				if (component is OleDbAggregateFunction) {
					if (((OleDbAggregateFunction)component).OLEDB_IsAggregateFunction && !hasAggregate) {
						hasAggregate = true;
					}
				}
				else if (component is OleDbSelectColumn) {
					selected.Add(((OleDbSelectColumn)component).ColumnSchema);
				}
			}
			if (hasAggregate) {
				foreach (Column column in selected) {
					if (!this.Group.Columns.Contains(column)) {
						ExceptionHelper.ThrowInvalidColumn("column", column.Name);
					}
				}
			}
		}
		#endregion

		#region Abstract methods
		/// <summary>
		/// Uses the connection string found through the tables when none was set, and stores it in
		/// the base so the lookup is not repeated.
		/// </summary>
		protected override string GetConnectionString() {
			if (string.IsNullOrEmpty(base.GetConnectionString())) {
				base.SetConnectionString(this.tables.FindConnectionString());
			}
			return base.GetConnectionString();
		}

		protected override DataFactory GetDataFactory() {
			return OleDbDataFactory.Instance;
		}

		/// <summary>
		/// Returns a snapshot of the keys in list order, built from a new array. Components added
		/// or removed later do not change it.
		/// </summary>
		protected override SqlComponentCollection GetSqlComponentCollection() {
			List<ISqlComponent> components = new List<ISqlComponent>();
			foreach (ISqlComponent key in this.components.Keys) {
				components.Add(key);
			}
			return new SqlComponentCollection(components.ToArray());
		}

		protected override ProviderName GetProviderName() {
			return ProviderName.OleDb;
		}

		protected override object GetProviderVersion() {
			return this.version;
		}

		protected override SelectColumnCollection GetColumns() {
			return this.columns;
		}

		protected override RelationTableCollection GetTables() {
			return this.tables;
		}

		protected override Where GetWhere() {
			return this.where;
		}

		protected override GroupBy GetGroupBy() {
			return this.group;
		}

		protected override OrderBy GetOrderBy() {
			return this.order;
		}

		/// <summary>
		/// Marks the statement for rebuilding only when the version actually changes.
		/// </summary>
		protected override void SetProviderVersion(object value) {
			DbProviderVersion version = (DbProviderVersion)value;
			if (this.version != version) {
				this.version = version;
				this.Changed = true;
			}
		}

		protected override void SetDistinctComponent() {
			new DistinctComponent(this);
		}

		/// <summary>
		/// Every known clause kind follows the same pattern. If the component is already the one in
		/// its field, it is re-inserted only when it has no site or belongs to another container;
		/// if it is already sited here, nothing happens. A different instance is refused when the
		/// slot is taken, except distinct, where the new one replaces the old. Any unrecognised
		/// component is appended at the end.
		/// </summary>
		protected override void AddComponent(ISqlComponent component) {
			if (component is SelectComponent) {
				if (component == this.select) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertComponent(component);
						return;
					}
				}
				else {
					if (this.select != null) {
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					this.select = component as SelectComponent;
					this.InsertComponent(component);
					return;
				}
			}
			else if (component is DistinctComponent) {
				if (component == this.distinct) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertDistinctComponent(component);
						return;
					}
				}
				else {
					if (this.distinct != null) {
						// Removes the old distinct node so the list holds only one DISTINCT
						// fragment.
						this.RemoveComponent(this.distinct);
					}
					this.distinct = component as DistinctComponent;
					this.InsertDistinctComponent(component);
					return;
				}
			}
			else if (component is OleDbSelectFromColumnCollection) {
				if (component == this.columns) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertColumnCollection(component);
						return;
					}
				}
				else {
					if (this.columns != null) {
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					this.columns = component as OleDbSelectFromColumnCollection;
					this.InsertColumnCollection(component);
					return;
				}
			}
			else if (component is FromComponent) {
				if (component == this.from) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertFromComponent(component);
						return;
					}
				}
				else {
					if (this.from != null) {
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					this.from = component as FromComponent;
					this.InsertFromComponent(component);
					return;
				}
			}
			else if (component is OleDbSelectTableCollection) {
				if (component == this.tables) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertTableCollection(component);
						return;
					}
				}
				else {
					if (this.tables != null) {
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					this.tables = component as OleDbSelectTableCollection;
					this.InsertTableCollection(component);
					return;
				}
			}
			else if (component is OleDbSelectWhere) {
				if (component == this.where) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertWhereCondition(component);
						return;
					}
				}
				else {
					if (this.where != null) {
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					this.where = component as OleDbSelectWhere;
					this.InsertWhereCondition(component);
					return;
				}
			}
			else if (component is OleDbGroupBy) {
				if (component == this.group) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertGroupByCondition(component);
						return;
					}
				}
				else {
					if (this.group != null) {
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					this.group = component as OleDbGroupBy;
					this.InsertGroupByCondition(component);
					return;
				}
			}
			else if (component is OleDbOrderBy) {
				if (component == this.order) {
					if (component.Site == null || component.Site.Container != this) {
						this.InsertOrderByCondition(component);
						return;
					}
				}
				else {
					if (this.order != null) {
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					this.order = component as OleDbOrderBy;
					this.InsertOrderByCondition(component);
					return;
				}
			}
			else {
				this.InsertOtherComponent(component);
			}
		}

		/// <summary>
		/// Checks list membership by key, not by the clause fields.
		/// </summary>
		protected override bool ContainsComponent(ISqlComponent component) {
			return this.components.ContainsKey(component);
		}

		protected override bool RemoveComponent(ISqlComponent component) {
			bool result = false;
			if (component != null) {
				// The seven clause components are fixed parts of the statement. Only distinct and
				// other appended components may be removed.
				if (component == this.select || component == this.columns || component == this.from || component == this.tables || component == this.where || component == this.group || component == this.order) {
					ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
					return false;
				}
			}
			result = this.components.Remove(component);
			if (result) {
				if (component is DistinctComponent) {
					this.distinct = null;
				}
				// Clearing the site lets AddComponent re-insert the same instance later, since it
				// checks for a null site.
				if (component.Site != null) {
					component.Site = null;
				}
				this.Changed = true;
			}
			return result;
		}

		/// <summary>
		/// Called back by a component to store its fragment. It returns false when the component is
		/// not in this list, so the text of components that are not in the list is ignored.
		/// </summary>
		protected override bool RegisterSql(ISqlComponent component, string sql) {
			bool result = false;
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);
			if (node != null) {
				if (node.Value == null) {
					node.Value = new CommandData();
				}
				node.Value.SqlText = sql;
				result = true;
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters) {
			bool result = false;
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(component);
			if (node != null) {
				if (node.Value == null) {
					node.Value = new CommandData();
				}
				// Parameters are replaced, not added, so re-registering does not duplicate them.
				node.Value.Parameters.Clear();
				node.Value.Parameters.AddRange(parameters);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same as MapperSqlBuilder, except it also registers the joined text and parameters with a
		/// parent container when there is one.
		/// </summary>
		protected override bool ComponentSqlBuilder() {
			bool result = false;
			if (this.Changed) {
				ISqlContainer container = this.GetSqlContainer();
				this.count.Clear();
				this.parameters.Clear();
				this.ValidateGroupedColumns();
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components) {
					// Every component builds its fragment, in list order, and the loop stops at
					// the first failure. With an empty list, result stays false.
					result = node.Key.SqlBuilder();
					if (!result) {
						break;
					}
				}
				if (result) {
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components) {
						if (!string.IsNullOrEmpty(node.Value.SqlText)) {
							this.count.Add(node.Value.SqlText);
						}
						if (node.Value.Parameters != null) {
							this.parameters.AddRange(node.Value.Parameters);
						}
					}
					if (container != null) {
						container.RegisterSql(this, this.count.ToString());
						container.RegisterParameter(this, this.parameters.ToArray());
					}
				}
				// Changed is cleared only on success, so a failed build is fully redone on the
				// next call.
				if (result) {
					this.Changed = false;
				}
			}
			else {
				result = true;
			}
			return result;
		}

		protected override bool MapperSqlBuilder() {
			bool result = false;
			if (this.Changed) {
				this.count.Clear();
				this.parameters.Clear();
				this.ValidateGroupedColumns();
				// Every component rebuilds, in list order, and the loop stops at the first one
				// that reports failure.
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components) {
					result = node.Key.SqlBuilder();
					if (!result) {
						break;
					}
				}
				if (result) {
					foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components) {
						// Empty fragments are skipped. Parameters are gathered in the same order
						// as the text, so they match the positions of their placeholders.
						if (!string.IsNullOrEmpty(node.Value.SqlText)) {
							this.count.Add(node.Value.SqlText);
						}
						if (node.Value.Parameters != null) {
							this.parameters.AddRange(node.Value.Parameters);
						}
					}
				}
				if (result) {
					this.Changed = false;
				}
			}
			else {
				result = true;
			}
			return result;
		}
		#endregion

		#region Methods: Inserting
		/// <summary>
		/// Adds the component at the head of the list, which is the position used for SELECT. The
		/// site and Changed are set only when the list returned a node.
		/// </summary>
		internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertComponent(ISqlComponent component) {
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddFirst(component, new CommandData());
			if (node != null) {
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}
			return node;
		}

		internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertComponentAfter(ISqlComponent previous, ISqlComponent component) {
			// The neighbour must already be in the list. ExceptionHelper reports it when it is not
			// found.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(previous);
			if (node == null) {
				ExceptionHelper.ThrowComponentNotFound(previous);
			}
			KeyedLinkedListNode<ISqlComponent, CommandData> tmp = this.components.AddAfter(node, component, new CommandData());
			if (tmp != null) {
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}
			return tmp;
		}

		internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertComponentBefore(ISqlComponent next, ISqlComponent component) {
			KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.FindKey(next);
			if (node == null) {
				ExceptionHelper.ThrowComponentNotFound(next);
			}
			KeyedLinkedListNode<ISqlComponent, CommandData> tmp = this.components.AddBefore(node, component, new CommandData());
			if (tmp != null) {
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}
			return tmp;
		}

		/// <summary>
		/// Each Insert helper below puts its component after the clause that comes before it. When
		/// that clause is missing, it falls back to that clause's own rule. For example, tables
		/// inserted before any from, columns or distinct ends up right after select.
		/// </summary>
		private void InsertDistinctComponent(ISqlComponent component) {
			if (this.select == null) {
				this.InsertComponent(component);
				return;
			}
			this.InsertComponentAfter(this.select, component);
		}

		private void InsertColumnCollection(ISqlComponent component) {
			if (this.distinct == null) {
				this.InsertDistinctComponent(component);
				return;
			}
			this.InsertComponentAfter(this.distinct, component);
		}

		private void InsertFromComponent(ISqlComponent component) {
			if (this.columns == null) {
				this.InsertColumnCollection(component);
				return;
			}
			this.InsertComponentAfter(this.columns, component);
		}

		private void InsertTableCollection(ISqlComponent component) {
			if (this.from == null) {
				this.InsertFromComponent(component);
				return;
			}
			this.InsertComponentAfter(this.from, component);
		}

		private void InsertWhereCondition(ISqlComponent component) {
			if (this.tables == null) {
				this.InsertTableCollection(component);
				return;
			}
			this.InsertComponentAfter(this.tables, component);
		}

		private void InsertGroupByCondition(ISqlComponent component) {
			if (this.where == null) {
				this.InsertWhereCondition(component);
				return;
			}
			this.InsertComponentAfter(this.where, component);
		}

		private void InsertOrderByCondition(ISqlComponent component) {
			if (this.group == null) {
				this.InsertGroupByCondition(component);
				return;
			}
			this.InsertComponentAfter(this.group, component);
		}

		/// <summary>
		/// Components of any unrecognised kind go last, after ORDER BY, and are marked to be built.
		/// </summary>
		internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertOtherComponent(ISqlComponent component) {
			KeyedLinkedListNode<ISqlComponent, CommandData> tmp = this.components.AddLast(component, new CommandData());
			if (tmp != null) {
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;
			}
			return tmp;
		}
		#endregion
	}
}
