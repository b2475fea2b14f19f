using System;

namespace Telremex.Data.SqlServerCe.Relations {
	public class SqlCeInnerJoin: Telremex.Data.Common.InnerJoin {
		private object schema;
		private ISqlComponent tableForm;
		private Telremex.Data.Common.TableComponent tableComponent;
		private CommandData tableCommand;
		private Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn onCondition;
		private CommandData onCommand;
		private ParameterCollection sqlParameters;
		private SqlTextBuilder sqlParts;
		private Telremex.Data.SqlServerCe.Tables.SqlCeSelectTableCollection selectTables;

		/// <summary>
		/// Gets the data schema.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public object DataSchema { get {return GetDataSchema();} set {SetDataSchema(value);} }

		/// <summary>
		/// Gets the table component.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public new Telremex.Data.SqlServerCe.Tables.SqlCeSelectTable TableComponent {get {return GetTableComponent() as Telremex.Data.SqlServerCe.Tables.SqlCeSelectTable;}}

		/// <summary>
		/// Gets the join condition.
		/// </summary>
		public new Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn On {get {return GetOnCondition() as Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn;}}

		internal new Telremex.Data.SqlServerCe.Tables.SqlCeSelectTableCollection SelectTables {
			get {
				// This is resolved lazily from the container when no table collection was given to
				// the constructor. It stays null if the container is not a table collection.
				if (selectTables == null) {
					selectTables = GetSqlContainer() as Telremex.Data.SqlServerCe.Tables.SqlCeSelectTableCollection;
				}
				return selectTables;
			}
		}

		/// <summary>
		/// Initializes a new instance of the Telremex.Data.SqlServerCe.Relations.SqlCeInnerJoin class
		/// with the specified data schema and container.
		/// </summary>
		/// <param name="dataSchema">
		/// The factory used to create database specific data functionality classes.
		/// </param>
		/// <param name="container">
		/// The specified sql container that is used to contain sql component.
		/// </param>
		public SqlCeInnerJoin(object dataSchema, ISqlContainer container): base() {
			// The join condition is not kept from the return value here. It is expected to arrive
			// through AddComponent when the new SqlCeJoinOn registers with this join, and the
			// container cast below relies on it being set by then.
			InitInstance();
			SetDataSchema(dataSchema);
			CreateOnComponent();
			SetSqlContainer(container);
			// This is assigned after CreateOnComponent, so the condition was created without
			// tables. The block below hands them over when the container is a table collection.
			selectTables = container as Telremex.Data.SqlServerCe.Tables.SqlCeSelectTableCollection;
			if (selectTables != null) {
				onCondition.Tables = selectTables;
			}
		}

		/// <summary>
		/// Initializes a new instance of the Telremex.Data.SqlServerCe.Relations.SqlCeInnerJoin class
		/// with the specified data schema, tables and container.
		/// </summary>
		/// <param name="dataSchema">
		/// The factory used to create database specific data functionality classes.
		/// </param>
		/// <param name="tables">The specified tables that is used to contain other relation.</param>
		/// <param name="container">
		/// The specified sql container that is used to contain sql component.
		/// </param>
		public SqlCeInnerJoin(object dataSchema, Telremex.Data.SqlServerCe.Tables.SqlCeSelectTableCollection tables, ISqlContainer container): base() {
			InitInstance();
			// This is set before CreateOnComponent so the condition is created with these tables
			// already attached.
			selectTables = tables;
			SetDataSchema(dataSchema);
			CreateOnComponent();
			SetSqlContainer(container);
		}

		#region IDataFactory

		protected override Telremex.Data.Common.DataFactory GetDataFactory() {
			return Telremex.Data.SqlServerCe.Common.SqlCeDataFactory.Instance;
		}

		#endregion

		#region ISqlComponentContainer

		protected override SqlComponentCollection GetSqlComponentCollection() {
			ISqlComponent[] components = new ISqlComponent[] {
				tableForm,
				onCondition
			};
			return new SqlComponentCollection(components);
		}

		#endregion

		#region IJoin

		/// <summary>Gets the data schema.</summary>
		/// <returns>The data schema.</returns>
		protected virtual object GetDataSchema() {
			return schema;
		}

		protected override Telremex.Data.Common.On GetOnCondition() {
			return onCondition;
		}

		protected override Telremex.Data.Common.TableComponent GetTableComponent() {
			return tableComponent;
		}

		/// <summary>Sets the data schema.</summary>
		/// <param name="dataSchema">The data schema.</param>
		protected virtual void SetDataSchema(object dataSchema) {
			// Passing the same schema reference does nothing. A new schema creates a table form
			// that reaches this join through AddComponent.
			if (schema != dataSchema) {
				schema = dataSchema;
				if (schema != null) {
					CreateTableForm(schema, this);
				}
				else {
					// A null schema detaches the current table form.
					RemoveComponent(tableForm);
				}
			}
		}

		#endregion

		#region NotificationList

		protected override void AddComponent(ISqlComponent component) {
			// Only one table form and one condition are held, so adding a new one replaces the
			// previous one.
			if (component is Telremex.Data.SqlServerCe.Tables.SqlCeSelectTable) {
				if (component != tableForm) {
					SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
					arg.PropertyName = "DataSchema";
					if (tableForm != null) {
						arg.OldChildComponent = tableForm;
						// The change arguments carry the previous schema so subscribers can
						// compare it with NewValue.
						arg.OldValue = tableComponent.DataSchema;
					}
					tableForm = component;
					component.Site = CreateSqlSite(component);
					tableComponent = component as Telremex.Data.SqlServerCe.Tables.SqlCeSelectTable;
					// The schema is loaded only once this join has a site, because the mapper
					// supplies the provider name and connection string.
					if (GetSqlSite() != null) {
						ISqlMapper mapper = GetSqlSite().Mapper;
						GetDataFactory().TableFactory.SetDatabaseProvider(tableComponent.DataSchema, mapper.ProviderName);
						GetDataFactory().TableFactory.SetUpDataProvider(tableComponent.DataSchema, mapper.ConnectionString);
					}
					arg.NewChildComponent = tableForm;
					arg.NewValue = tableComponent.DataSchema;
					SetChanged(true, arg);
				}
			}
			else if (component is Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn) {
				if (component != onCondition) {
					onCondition = component as Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn;
					((ISqlComponent)onCondition).Site = CreateSqlSite((ISqlComponent)onCondition);
					Changed = true;
				}
			}
			else {
				// Any other component type is rejected, with the two accepted types listed.
				ExceptionHelper.ThrowInvalidComponentType("component", this, new System.Type[]{typeof(Telremex.Data.SqlServerCe.Tables.SqlCeSelectTable), typeof(Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn)});
			}
		}

		protected override bool ContainsComponent(ISqlComponent component) {
			return component != null && (component == tableForm || component == onCondition);
		}

		/// <summary>
		/// Returns false for null or for a component this join does not hold, and nothing changes
		/// in that case.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component) {
			bool result = false;
			if (component != null) {
				if (tableForm == component) {
					SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
					arg.PropertyName = "DataSchema";
					arg.OldChildComponent = tableForm;
					arg.OldValue = tableComponent.DataSchema;
					tableForm = null;
					tableComponent = null;
					if (component.Site != null) {
						component.Site = null;
					}
					result = true;
					SetChanged(true, arg);
				}
				else if (onCondition == component) {
					onCondition = null;
					result = true;
					Changed = true;
				}
				if (result) {
					if (component.Site != null) {
						component.Site = null;
					}
					Changed = true;
				}
			}
			return result;
		}

		#endregion

		#region ISqlComponent

		protected override bool RegisterSql(ISqlComponent component, string sql) {
			bool result = false;
			// Children report their SQL here. Text from an unknown component is ignored and false
			// is returned.
			if (tableForm == component) {
				tableCommand.SqlText = sql;
				result = true;
			}
			else if (onCondition == component) {
				onCommand.SqlText = sql;
				result = true;
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters) {
			bool result = false;
			if (tableForm == component) {
				// Each call replaces the child's earlier parameters, so a rebuild never
				// accumulates duplicates.
				tableCommand.Parameters.Clear();
				tableCommand.Parameters.AddRange(parameters);
				result = true;
			}
			else if (onCondition == component) {
				onCommand.Parameters.Clear();
				onCommand.Parameters.AddRange(parameters);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Broadcast the changed event to the subscribing object (parent container).
		/// </summary>
		/// <param name="component">The specified component that is changed.</param>
		/// <param name="arg">
		/// A SqlComponentChangedEventArgs that contains the event data.
		/// </param>
		protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
			// Any change in either child marks the join for rebuilding on the next
			// ComponentSqlBuilder call.
			if (tableForm == component) {
				Changed = true;
			}
			else if (onCondition == component) {
				Changed = true;
			}
		}

		/// <summary>Build the sql statement for this component.</summary>
		/// <returns>True if success, false otherwise.</returns>
		protected override bool ComponentSqlBuilder() {
			// Work is done only when something changed. An unchanged join reports success without
			// re-registering its SQL.
			bool result = false;
			if (Changed) {
				ISqlContainer container = GetSqlContainer();
				sqlParts.Clear();
				sqlParameters.Clear();
				// This throws when the condition is inactive, before any child SQL is built.
				ValidateOnCondition();
				if (tableForm != null && onCondition != null) {
					// The table builds first, then the condition. Each child calls back into
					// RegisterSql and RegisterParameter to fill tableCommand and onCommand.
					result = tableForm.SqlBuilder();
					if (result) {
						result = ((ISqlComponent)onCondition).SqlBuilder();
					}
					if (result) {
						SqlTextBuilder parts = sqlParts;
						// The text reads "INNER JOIN", then the table SQL, then the condition SQL.
						// The parameters are added in the same order so they line up with the
						// text.
						parts.Add("INNER JOIN");
						parts.Add(tableCommand.SqlText);
						parts.Add(onCommand.SqlText);
						sqlParameters.AddRange(tableCommand.Parameters);
						sqlParameters.AddRange(onCommand.Parameters);
						if (container != null) {
							container.RegisterSql(this, parts.ToString());
							container.RegisterParameter(this, sqlParameters.ToArray());
						}
					}
				}
				// This is reset only when the build succeeded, so a failed build is retried on
				// the next call.
				Changed = !result;
			}
			else {
				result = true;
			}
			return result;
		}

		#endregion

		#region Method

		/// <summary>
		/// Create an sql component for the specified data schema and add it to the specified container.
		/// </summary>
		/// <param name="dataSchema">
		/// The factory used to create database specific data functionality classes.
		/// </param>
		/// <param name="container">The specified sql container contains the created component.</param>
		/// <returns>An sql component with the specified data schema.</returns>
		protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container) {
			return GetDataFactory().CreateTableForm(dataSchema, container);
		}

		/// <summary>
		/// Creates an instance of the join condition.
		/// </summary>
		/// <returns>An instance of the join condition.</returns>
		protected virtual IOn CreateOnComponent() {
			return new Telremex.Data.SqlServerCe.Conditions.SqlCeJoinOn(selectTables, this);
		}

		/// <summary>
		/// Initializes variables.
		/// </summary>
		protected virtual void InitInstance() {
			// These buffers must exist before SetDataSchema and CreateOnComponent, because
			// children may register SQL or parameters straight away.
			tableCommand = new CommandData();
			onCommand = new CommandData();
			sqlParts = new SqlTextBuilder();
			sqlParameters = new ParameterCollection();
		}

		private void ValidateOnCondition() {
			if (onCondition != null && !onCondition.IsActive) {
				ExceptionHelper.ThrowInvalidCondition();
			}
		}

		#endregion
	}
}
