namespace Telremex.Data.OleDb
{
	using System;
	using System.Data;

	using Telremex.Data;
	using Telremex.Data.Common;

	/// <summary>
	/// Outer join clause of an OLE DB select statement.
	/// </summary>
	public class OleDbOuterJoin : OuterJoin
	{
		#region fields
		/// <summary>
		/// Set through SetDataSchema, which adds a table form only when the reference changes, so
		/// assigning the same schema again does nothing.
		/// </summary>
		private	object					_dataSchema = null;
		private	ISqlComponent			_component = null;
		private	TableComponent			_tableComponent = null;
		/// <summary>
		/// Holds the table component's SQL and parameters as registered by that component;
		/// ComponentSqlBuilder reads it back when assembling the join.
		/// </summary>
		private CommandData				_innerTable = null;
		private	On						_innerOn = null;
		/// <summary>
		/// Holds the on condition's SQL and parameters as registered by that component, kept apart
		/// from the table's so either can be rebuilt alone.
		/// </summary>
		private	CommandData				_innerOnSql = null;
		private	ParameterCollection		_tableParams = null;
		private	SqlTextBuilder			_tableSql = null;
		private	OleDbSelectTableCollection	_tables = null;
		/// <summary>
		/// Stays empty until SetOuterJoinType maps the join type; a join type outside Left, Right
		/// and Full leaves it empty.
		/// </summary>
		private	string					_joinOperator = string.Empty;
		#endregion

		#region public properties
		/// <summary>
		/// Gets or sets a schema object.
		/// </summary>
		/// <remarks>
		/// When you set a schema object, the <see cref="TableComponent"/>
		/// property is changed.
		/// </remarks>
		public object DataSchema
		{
			get	{	return GetDataSchema();	}
			set	{	SetDataSchema(value);	}
		}
		/// <summary>
		/// Gets a joined <see cref="OleDbSelectTable"/>.
		/// </summary>
		public OleDbSelectTable TableComponent
		{
			get	{	return GetTableComponent() as OleDbSelectTable;	}
		}
		/// <summary>
		/// Gets a join on condition.
		/// </summary>
		public OleDbJoinOn On
		{
			get	{	return GetOnCondition() as OleDbJoinOn;	}
		}
		#endregion

		#region constructors
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		/// <param name="joinType">A <see cref="OuterJoinType"/> enumeration.</param>
		/// <param name="dataSchema">A schema object.</param>
		/// <param name="container">An object implement <see cref="ISqlContainer"/>.</param>
		public OleDbOuterJoin(OuterJoinType joinType, object dataSchema, ISqlContainer container)
		{
			// Initialize the instance.
			this.InitInstance();

			// Set attributes.
			this.SetOuterJoinType(joinType);
			// The schema is set before the container, so the table form is created while this
			// instance's container may still be unset.
			this.SetDataSchema(dataSchema);
			this.SetSqlContainer(container);

			// Create the on condition component.
			this.CreateOnComponent();
		}
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		/// <param name="joinType">A <see cref="OuterJoinType"/> enumeration.</param>
		/// <param name="dataSchema">A schema object.</param>
		/// <param name="tables">A <see cref="OleDbSelectTableCollection"/> 
		/// instance which belong to the current <see cref="OleDbSelectStatement"/></param>
		/// <param name="container">An object implement <see cref="ISqlContainer"/>.</param>
		public OleDbOuterJoin(OuterJoinType joinType, object dataSchema, 
			OleDbSelectTableCollection tables, ISqlContainer container)
		{
			// Initialize the instance.
			this.InitInstance();

			// Set cuntion's attibutes.
			this.SetOuterJoinType(joinType);
			this.SetDataSchema(dataSchema);
			this.SetSqlContainer(container);
			// The tables must be set before CreateOnComponent, which uses them first and falls
			// back to the container only when they are null.
			this.SetTableCollection(tables);

			// Create the on condition component.
			this.CreateOnComponent();
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Adds a sql component.
		/// </summary>
		/// <param name="component">A sql component object.</param>
		protected override void AddComponent(ISqlComponent component)
		{
			// Is sql component a <see cref="OleDbSelectTable"/> instance?
			if(component is OleDbSelectTable && 
				!component.Equals(this._component))
			{
				// Init SQL component changed event arguement.
				SqlComponentChangedEventArgs	arg = 
					new SqlComponentChangedEventArgs(this);
				// The property name and old and new schemas let listeners tell a table swap apart
				// from other changes.
				arg.PropertyName = "TableComponent";

				// Has this component a sql component.
				if(this._component != null)
				{
					// Init event arguement.
					arg.OldChildComponent = this._component;
					// The old schema is read from the table component being replaced, before the
					// fields are overwritten below.
					arg.OldValue = ((TableComponent)(this._tableComponent)).DataSchema;
				}

				// Add sql component.
				this._component = component;
				// The site is created before the field is used, so the new table registers its SQL
				// through this join.
				component.Site = this.CreateSqlSite(component);
				this._tableComponent = component as OleDbSelectTable;

				// Init event arguement.
				arg.NewChildComponent = this._component;
				// Read after the swap so the argument carries the new table's schema.
				arg.NewValue = ((TableComponent)(this._tableComponent)).DataSchema;

				// Set compoennt change flag.
				this.SetChanged(true, arg);
			}
			// The component add to on condition component.
			else if(component is OleDbJoinOn)
			{
				// Add component to on condition component.
				this._innerOn = component as OleDbJoinOn;
				((ISqlComponent)this._innerOn).Site = this.CreateSqlSite(this._innerOn);

				// Careat new outplot.
				this.Changed = true;
			}
			// Arguement is invalide.
			else
			{
				// Invalide arguement.
				throw this.GetDataFactory().CreateSqlObjectException(
					OleDbResource.InvalideArgument, null);
			}
		}
		/// <summary>
		/// Detemines whether contains a sql component.
		/// </summary>
		/// <param name="component">A sql component object.</param>
		/// <returns>return true ,if has the sql component object;
		/// else return false.</returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			// Is null or has the sql component object.
			return component != null && (component == this._component || 
				component == this._innerOn);
		}
		/// <summary>
		/// Removes the sql compoennt from the list of sql compoennt.
		/// </summary>
		/// <param name="component">A <see cref="ISqlComponent"/>
		/// object.</param>
		/// <returns>Returns true, if remove the <paramref name="component"/>
		/// seccussfully; else returns false.</returns>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			// Init otput.
			bool	output = false;

			// Remove component.
			if(component != null)
			{
				// Is compoennt the <see cref="OleDbSelectTable"/>?
				if(this._component == component)
				{
					// Init event arguement.
					SqlComponentChangedEventArgs	arg = 
						new SqlComponentChangedEventArgs(this);
					// Removing the table raises the same property change as adding one, with no
					// new value.
					arg.PropertyName = "TableComponent";

					// Has component?
					arg.OldChildComponent = this._component;
					// Captured before both fields are cleared; once cleared, the old schema cannot
					// be read.
					arg.OldValue = ((TableComponent)(this._tableComponent)).DataSchema;

					// Remove component.
					this._component = null;
					// Both fields are cleared together, so ContainsComponent and GetTableComponent
					// agree that no table is present.
					this._tableComponent = null;

					// Is the component containable?
					if(component.Site != null)
					{
						// Reset component's site.
						component.Site = null;
					}

					// Reset output.
					output = true;
					// The site was already cleared above, so the later site check finds nothing
					// left to do for the table.
					this.SetChanged(true, arg);
				}
				// Is component a <see cref="OleDbJoinOn"/> instance.
				else if(this._innerOn == component)
				{
					// Remove compoennt and reset changed.
					this._innerOn = null;

					// Reset output
					output = true;
					// Removing the on condition only marks the join changed and raises no property
					// event.
					this.Changed = true;
				}

				// Is need remove the site of parameter?
				if(output && component.Site != null)
				{
					// Reset component's site.
					component.Site = null;
				}
			}

			// Return remove result.
			return output;
		}
		/// <summary>
		/// Registers a SQL statement.
		/// </summary>
		/// <param name="component">A sql component object.</param>
		/// <param name="sql">A SQL statement.</param>
		/// <returns>Returns true, if component is valid and sql is
		/// set; else returns false.</returns>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// Initialize output.
			bool	output = false;

			// Register table sql.
			if(this._component == component)
			{
				// Only the two owned children can register SQL; any other component is refused and
				// the method returns false.
				this._innerTable.SqlText = sql;
				output = true;
			}
			// Register on condition.
			else if(this._innerOn == component)
			{
				// The text is cached and is placed after the table text when the join is
				// assembled.
				this._innerOnSql.SqlText = sql;
				output = true;
			}

			// Return the output.
			return output;
		}
		/// <summary>
		/// Registers the SQL parameters.
		/// </summary>
		/// <param name="component">A sql compoennt object.</param>
		/// <param name="parameters">Parameters.</param>
		/// <returns>Returns true, if component is valid and parameters
		/// is set; otherwise returns false.</returns>
		protected override bool RegisterParameter(ISqlComponent component, 
			IDataParameter[] parameters)
		{
			// Initialize output.
			bool	output = false;

			// Set parameters
			if(this._component == component)
			{
				// The list is cleared first so a repeated build replaces the old parameters
				// instead of adding to them.
				this._innerTable.Parameters.Clear();
				this._innerTable.Parameters.AddRange(parameters);
				output = true;
			}
			else if(this._innerOn == component)
			{
				// Cleared for the same reason as the table list, so on condition parameters are
				// never counted twice.
				this._innerOnSql.Parameters.Clear();
				this._innerOnSql.Parameters.AddRange(parameters);
				output = true;
			}

			// Return the output.
			return output;
		}
		/// <summary>
		/// Broadcasts the sql compoennt is changed.
		/// </summary>
		/// <param name="component">A sql compoennt object.</param>
		/// <param name="arg">The sql component changed event argument.</param>
		protected override void BroadcastComponentChanged(ISqlComponent 
			component, SqlComponentChangedEventArgs arg)
		{
			// Was the component the table component.
			if(this._component == component)
			{
				// Create new outplot.
				this.Changed = true;
			}
			else if(this._innerOn == component)
			{
				// Has the component chaged?
				bool	changed = this.Changed;

				// Create new outplot only when component is changed before.
				if(changed)
				{
					// Broadcast old changed outplot.
					((IBroadcastSqlContainerChanged)
						this.GetSqlContainer()).BroadcastChanged(this, arg);
				}
				else
				{
					// Create new outplot.
					this.Changed = true;
				}
			}
		}
		/// <summary>
		/// Create the SQL statement builder for sql component.
		/// </summary>
		/// <returns>Returns true, if build successfully; 
		/// else returns false.</returns>
		protected override bool ComponentSqlBuilder()
		{
			// Initialize output.
			bool	output = false;

			// Build sql and parameters.
			if(this.Changed)
			{
				// Get sql container.
				ISqlContainer	container = this.GetSqlContainer();

				// Clear the cache builder.
				this._tableSql.Clear();
				// Both caches are emptied before assembly, so a failed build leaves no partial
				// text from an earlier run.
				this._tableParams.Clear();

				// Build sql text.
				if(this._component != null && this._innerOn != null)
				{
					// Build sql text.
					output = this._component.SqlBuilder();
					// The on condition is built only after the table builds; if either fails,
					// nothing is registered and the changed flag stays set.
					if(output)
						output = ((ISqlComponent)this._innerOn).SqlBuilder();

					// Assembly SQL text.
					if(output)
					{
						// Append join operator.
						this._tableSql.Add(this._joinOperator);
						// Append table sql.
						this._tableSql.Add(this._innerTable.SqlText);
						// Append on condition sql.
						this._tableSql.Add(this._innerOnSql.SqlText);
						// Append table parameters.
						this._tableParams.AddRange(
							this._innerTable.Parameters);
						// Append on conditio parameters.
						this._tableParams.AddRange(
							this._innerOnSql.Parameters);

						// Register sql and parmaeters.
						if(container != null)
						{
							// Register sql text.
							container.RegisterSql(this, 
								this._tableSql.ToString());
							// Register parameters.
							container.RegisterParameter(this, 
								this._tableParams.ToArray());
						}
					}
				}

				// Reset the changed flag.
				if(output)
					this.Changed = false;
			}
			else
			{
				// SQL text is not changed , do nothing.
				output = true;
			}

			// Return the output.
			return output;
		}
		/// <summary>
		/// Creates a table form.
		/// </summary>
		/// <param name="dataSchema">The data schema.</param>
		/// <param name="container">SQL container.</param>
		/// <returns>Returns a table form object.</returns>
		protected virtual ISqlComponent CreateTableForm(object dataSchema, 
			ISqlContainer container)
		{
			// The data factory creates the table form with this join as its container; the form is
			// expected to attach itself through AddComponent.
			return this.GetDataFactory().CreateTableForm(dataSchema, container);
		}
		/// <summary>
		/// Gets the sql compoennt collection.
		/// </summary>
		/// <returns>Returns a sql compoennt collection.</returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Either entry may be null when the table or on condition has not been set.
			return new SqlComponentCollection(new ISqlComponent[] 
				{this._component, this._innerOn});
		}
		/// <summary>
		/// Gets the data schema.
		/// </summary>
		/// <returns>Returns the data schema.</returns>
		protected virtual object GetDataSchema()
		{
			// Return data schema.
			return this._dataSchema;
		}
		/// <summary>
		/// Gets the on condition object.
		/// </summary>
		/// <returns>Returns the on condition object.</returns>
		protected override Telremex.Data.Common.On GetOnCondition()
		{
			// Returns null until an OleDbJoinOn has been added through AddComponent.
			return this._innerOn;
		}
		/// <summary>
		/// Gets the table component.
		/// </summary>
		/// <returns>Returns a table component object.</returns>
		protected override Telremex.Data.Common.TableComponent GetTableComponent()
		{
			return this._tableComponent;
		}
		/// <summary>
		/// Gets the data factory object.
		/// </summary>
		/// <returns>Returns the data factory object</returns>
		protected override DataFactory GetDataFactory()
		{
			// All OLE DB components share the factory singleton.
			return OleDbDataFactory.Instance;
		}
		/// <summary>
		/// Sets the OuterJoinType.
		/// </summary>
		/// <param name="joinType">Specify the join type.</param>
		protected override void SetOuterJoinType(OuterJoinType joinType)
		{
			// Call base method.
			base.SetOuterJoinType(joinType);

			// Set join operator.
			if(this.Changed || string.IsNullOrEmpty(this._joinOperator))
			{
				// Detemine the join type.
				switch(joinType)
				{
					// Each join type maps to a fixed keyword placed before the joined table's SQL,
					// for example "LEFT OUTER JOIN" + table + on condition.
					case OuterJoinType.Left:
						this._joinOperator	= "LEFT OUTER JOIN";
						break;

					case OuterJoinType.Right:
						this._joinOperator	= "RIGHT OUTER JOIN";
						break;

					case OuterJoinType.Full:
						this._joinOperator	= "FULL OUTER JOIN";
						break;
				}
			}
		}
		/// <summary>
		/// Sets the data schema.
		/// </summary>
		/// <param name="dataSchema">The data schema.</param>
		protected virtual void SetDataSchema(object dataSchema)
		{
			// Is data schema changed?
			if(this._dataSchema != dataSchema)
			{
				// Reset data schema.
				this._dataSchema = dataSchema;

				// Create table form.
				if(this._dataSchema != null)
					this.CreateTableForm(this._dataSchema, this);
				// Remove table form.
				else
					this.RemoveComponent(this._component);
			}
		}
		/// <summary>
		/// Sets the table component collection.
		/// </summary>
		/// <param name="tables">A select table component
		/// collection.</param>
		/// <remarks>
		/// The tables provide information for on condition object.
		/// </remarks>
		protected virtual void SetTableCollection(OleDbSelectTableCollection tables)
		{
			// Is reset table collection?
			if(!object.ReferenceEquals(this._tables, tables))
			{
				// Reset table collection.
				this._tables = tables;
			}
		}
		/// <summary>
		/// Creates a on condition component.
		/// </summary>
		/// <returns>Returns a on condition component.</returns>
		/// <remarks>
		/// Tables is requirement. if table collection is null, this method
		/// retrieve table collection from sql container.
		/// </remarks>
		protected virtual IOn CreateOnComponent()
		{
			// Initialize output.
			IOn	output = null;

			// Create new component.
			if(this._tables != null)
			{
				// The on condition takes its table list from the owning select statement so it can
				// refer to the tables already in the statement.
				output = new OleDbJoinOn(this._tables, this);
			}
			else
			{
				// Get the select table collection.
				OleDbSelectTableCollection	collection = 
					   this.GetSqlContainer() as OleDbSelectTableCollection;

				// Create on condition component.
				if(collection != null)
					output = new OleDbJoinOn(collection, this);
			}

			// Return on condition component.
			return output;
		}
		/// <summary>
		/// Initialize the instance.
		/// </summary>
		protected virtual void InitInstance()
		{
			// Create CommandData instane for builder.
			this._innerTable = new CommandData();
			// These builders are created before any setter runs, because adding a table form may
			// trigger registration into them.
			this._innerOnSql = new CommandData();
			this._tableSql = new SqlTextBuilder();
			this._tableParams = new ParameterCollection();
		}
		#endregion
	}
}
