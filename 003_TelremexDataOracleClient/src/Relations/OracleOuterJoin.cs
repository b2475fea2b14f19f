/*
 * Builds the SQL fragment for an Oracle outer join from two child components: a table source (an
 * OracleSelectTable or an OracleTableUserDefinedFunction) and an OracleJoinOn condition. Children
 * are attached through AddComponent, report their text and parameters back through RegisterSql and
 * RegisterParameter, and signal edits through BroadcastComponentChanged, which marks the join as
 * Changed. ComponentSqlBuilder rebuilds both children, joins the keyword, table text and ON text,
 * and registers the result with the owning container. InitInstance must run first in construction,
 * because the buffers it creates are used by registration and building.
 */
using System;
using System.ComponentModel;
using System.Data;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Conditions;
using Telremex.Data.OracleClient.Tables;
using Telremex.Data.OracleClient.Functions.User;

namespace Telremex.Data.OracleClient.Relations
{
	public class OracleOuterJoin : OuterJoin
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object DataSchema
		{
			get
			{
				return GetDataSchema();
			}
			set
			{
				SetDataSchema(value);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public OracleSelectTable TableComponent
		{
			get
			{
				// Yields null when the current table component is not an OracleSelectTable.
				return GetTableComponent() as OracleSelectTable;
			}
		}

		public OracleJoinOn On
		{
			get
			{
				return GetOnCondition() as OracleJoinOn;
			}
		}

		/// <summary>
		/// The raw schema object; SetDataSchema compares against it by reference to skip redundant
		/// rebuilds of the table component.
		/// </summary>
		private object dataSchema_ = null;
		/// <summary>
		/// The attached table-source child, either an OracleSelectTable or an
		/// OracleTableUserDefinedFunction; AddComponent is the only place that assigns a non-null
		/// value.
		/// </summary>
		private ISqlComponent dataSchemaComponent_ = null;
		/// <summary>
		/// The table view of the source child; for a user-defined function it is the function's
		/// PlaceHold_Table, which may be null.
		/// </summary>
		private TableComponent tableComponent_ = null;
		/// <summary>
		/// Holds the text and parameters last registered by the table-source child.
		/// </summary>
		private CommandData comparisonSql_ = null;
		private OracleJoinOn onComponent_ = null;
		/// <summary>
		/// Holds the text and parameters last registered by the ON child.
		/// </summary>
		private CommandData insertSql_ = null;
		private string joinType_ = string.Empty;
		private ParameterCollection insertParameters_ = null;
		/// <summary>
		/// The assembled join text and its parameters, rebuilt from scratch on every changed build.
		/// </summary>
		private SqlTextBuilder insertSqlList_ = null;
		private OracleSelectTableCollection tables_ = null;

		internal OracleSelectTableCollection Tables
		{
			get
			{
				// Falls back to the container on first read; stays null if the container is not an
				// OracleSelectTableCollection.
				if (tables_ == null)
				{
					tables_ = GetSqlContainer() as OracleSelectTableCollection;
				}
				return tables_;
			}
		}

		public OracleOuterJoin(OuterJoinType joinType, object dataSchema, ISqlContainer container)
		{
			InitInstance();
			SetOuterJoinType(joinType);
			SetDataSchema(dataSchema);
			// The returned component is not stored here; onComponent_ is only assigned inside
			// AddComponent.
			CreateOnComponent();
			SetSqlContainer(container);
			// tables_ was still null when the ON component was created above, so the collection is
			// handed to it afterwards.
			tables_ = container as OracleSelectTableCollection;
			if (tables_ != null)
			{
				onComponent_.Tables = tables_;
			}
		}

		public OracleOuterJoin(OuterJoinType joinType, object dataSchema, OracleSelectTableCollection tables, ISqlContainer container)
		{
			InitInstance();
			// Assigned before CreateOnComponent so the new OracleJoinOn receives the collection at
			// construction.
			tables_ = tables;
			SetOuterJoinType(joinType);
			SetDataSchema(dataSchema);
			CreateOnComponent();
			SetSqlContainer(container);
		}

		protected override DataFactory GetDataFactory()
		{
			return OracleDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			ISqlComponent[] components = { dataSchemaComponent_, onComponent_ };
			return new SqlComponentCollection(components);
		}

		protected virtual object GetDataSchema()
		{
			return dataSchema_;
		}

		protected override On GetOnCondition()
		{
			return onComponent_;
		}

		protected override TableComponent GetTableComponent()
		{
			return tableComponent_;
		}

		protected override void SetOuterJoinType(OuterJoinType joinType)
		{
			base.SetOuterJoinType(joinType);
			// Maps the enum to its keyword, for example OuterJoinType.Full becomes "FULL OUTER
			// JOIN"; any other value leaves the previous keyword in place.
			if (Changed || String.IsNullOrEmpty(joinType_))
			{
				switch (joinType)
				{
					case OuterJoinType.Left:
						joinType_ = "LEFT OUTER JOIN";
						break;
					case OuterJoinType.Right:
						joinType_ = "RIGHT OUTER JOIN";
						break;
					case OuterJoinType.Full:
						joinType_ = "FULL OUTER JOIN";
						break;
				}
			}
		}

		protected virtual void SetDataSchema(object dataSchema)
		{
			// Reference comparison, so passing the same schema object again does nothing.
			if (dataSchema_ != dataSchema)
			{
				dataSchema_ = dataSchema;
				if (dataSchema_ == null)
				{
					RemoveComponent(dataSchemaComponent_);
				}
				else
				{
					// The created component is not kept here; dataSchemaComponent_ and
					// tableComponent_ are only set through AddComponent.
					CreateTableForm(dataSchema_, this);
				}
			}
		}

		protected override void SetSqlContainer(ISqlContainer container)
		{
			base.SetSqlContainer(container);
			// Only a table-valued function source needs extra work when the join is placed in a
			// select table collection.
			if (container is OracleSelectTableCollection)
			{
				if (dataSchemaComponent_ is OracleTableUserDefinedFunction)
				{
					((OracleTableUserDefinedFunction)dataSchemaComponent_).AnalyticItemColumn();
				}
			}
		}

		protected override void AddComponent(ISqlComponent component)
		{
			if (component is OracleSelectTable)
			{
				if (component != dataSchemaComponent_)
				{
					// The event carries old and new child plus old and new DataSchema so listeners
					// can see the replacement.
					SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
					arg.PropertyName = "DataSchema";
					if (dataSchemaComponent_ != null)
					{
						arg.OldChildComponent = dataSchemaComponent_;
						arg.OldValue = tableComponent_ == null ? null : tableComponent_.DataSchema;
					}
					dataSchemaComponent_ = component;
					component.Site = CreateSqlSite(component);
					tableComponent_ = component as OracleSelectTable;
					// Related table status is refreshed only once the join is sited, since the
					// mapper supplies the provider name and connection string.
					if (GetSqlSite() != null)
					{
						ISqlMapper mapper = GetSqlSite().Mapper;
						GetDataFactory().TableFactory.UpdateRelatedTablesStatus(tableComponent_.DataSchema, mapper.ProviderName, mapper.ConnectionString);
					}
					arg.NewChildComponent = dataSchemaComponent_;
					arg.NewValue = tableComponent_.DataSchema;
					SetChanged(true, arg);
				}
			}
			else if (component is OracleTableUserDefinedFunction)
			{
				if (component != dataSchemaComponent_)
				{
					OracleTableUserDefinedFunction udf = component as OracleTableUserDefinedFunction;
					SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
					arg.PropertyName = "DataSchema";
					if (dataSchemaComponent_ != null)
					{
						arg.OldChildComponent = dataSchemaComponent_;
						arg.OldValue = tableComponent_ == null ? null : tableComponent_.DataSchema;
					}
					dataSchemaComponent_ = component;
					component.Site = CreateSqlSite(component);
					// The function's placeholder table stands in as the table component, so
					// NewValue is null when it has none.
					tableComponent_ = udf.PlaceHold_Table;
					arg.NewChildComponent = dataSchemaComponent_;
					arg.NewValue = tableComponent_ == null ? null : tableComponent_.DataSchema;
					SetChanged(true, arg);
				}
			}
			else if (component is OracleJoinOn)
			{
				if (component != onComponent_)
				{
					onComponent_ = component as OracleJoinOn;
					((ISqlComponent)onComponent_).Site = CreateSqlSite(onComponent_);
					// Replacing the condition marks the join dirty but raises no detailed change
					// event.
					Changed = true;
				}
			}
			else
			{
				string parameterName = "component";
				Type[] allowedTypes = { typeof(OracleSelectTable), typeof(OracleTableUserDefinedFunction), typeof(OracleJoinOn) };
				// Any other component type is rejected by throwing.
				ExceptionHelper.ThrowInvalidComponentType(parameterName, this, allowedTypes);
			}
		}

		protected override Boolean ContainsComponent(ISqlComponent component)
		{
			// A null component is never contained, even while both child slots are empty.
			return component != null && (component == dataSchemaComponent_ || component == onComponent_);
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			// Returns false for null or for a component that is neither child.
			Boolean result = false;
			if (component != null)
			{
				if (dataSchemaComponent_ == component)
				{
					SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
					arg.PropertyName = "DataSchema";
					arg.OldChildComponent = dataSchemaComponent_;
					arg.OldValue = tableComponent_ == null ? null : tableComponent_.DataSchema;
					dataSchemaComponent_ = null;
					tableComponent_ = null;
					if (component.Site != null)
					{
						component.Site = null;
					}
					result = true;
					SetChanged(true, arg);
				}
				else if (onComponent_ == component)
				{
					onComponent_ = null;
					result = true;
					Changed = true;
				}
				if (result && component.Site != null)
				{
					component.Site = null;
				}
			}
			return result;
		}

		protected override bool RegisterSql(ISqlComponent component, String sql)
		{
			Boolean response = false;
			// Children report their built text here; only the two current children are accepted,
			// others get false.
			if (dataSchemaComponent_ == component)
			{
				comparisonSql_.SqlText = sql;
				response = true;
			}
			else if (onComponent_ == component)
			{
				insertSql_.SqlText = sql;
				response = true;
			}
			return response;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			Boolean response = false;
			if (dataSchemaComponent_ == component)
			{
				// Parameters are replaced rather than appended, so repeated builds do not
				// accumulate duplicates.
				comparisonSql_.Parameters.Clear();
				comparisonSql_.Parameters.AddRange(parameters);
				response = true;
			}
			else if (onComponent_ == component)
			{
				insertSql_.Parameters.Clear();
				insertSql_.Parameters.AddRange(parameters);
				response = true;
			}
			return response;
		}

		protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
		{
			// Changes from either child mark the join dirty so the next ComponentSqlBuilder call
			// rebuilds; changes from other components are ignored.
			if (dataSchemaComponent_ == component)
			{
				Changed = true;
			}
			else if (onComponent_ == component)
			{
				Changed = true;
			}
		}

		protected override bool ComponentSqlBuilder()
		{
			bool response = false;
			// When nothing changed, the previously registered text is still valid and the build
			// reports success.
			if (Changed)
			{
				ISqlContainer root = GetSqlContainer();
				insertSqlList_.Clear();
				insertParameters_.Clear();
				// Throws before any child is built if the ON condition is present but inactive.
				SqlBuilder();
				// With either child missing the build fails and Changed stays true.
				if (dataSchemaComponent_ != null && onComponent_ != null)
				{
					response = dataSchemaComponent_.SqlBuilder();
					if (response)
					{
						response = ((ISqlComponent)onComponent_).SqlBuilder();
					}
					if (response)
					{
						// Parts are joined in order keyword, table text, ON text, for example
						// "LEFT OUTER JOIN", then the table text, then the ON text; parameters
						// follow the same order.
						insertSqlList_.Add(joinType_);
						insertSqlList_.Add(comparisonSql_.SqlText);
						insertSqlList_.Add(insertSql_.SqlText);
						insertParameters_.AddRange(comparisonSql_.Parameters);
						insertParameters_.AddRange(insertSql_.Parameters);
						// Without a root container the build still succeeds, but the result is not
						// passed anywhere.
						if (root != null)
						{
							root.RegisterSql(this, insertSqlList_.ToString());
							root.RegisterParameter(this, insertParameters_.ToArray());
						}
					}
				}
				// Cleared only after a successful build, so a failed or incomplete build is retried.
				if (response)
				{
					Changed = false;
				}
			}
			else
			{
				response = true;
			}
			return response;
		}

		protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
		{
			return GetDataFactory().CreateTableForm(dataSchema, container);
		}

		protected virtual On CreateOnComponent()
		{
			return new OracleJoinOn(tables_, this);
		}

		protected virtual void InitInstance()
		{
			comparisonSql_ = new CommandData();
			insertSql_ = new CommandData();
			insertSqlList_ = new SqlTextBuilder();
			insertParameters_ = new ParameterCollection();
		}

		private void SqlBuilder()
		{
			// A null condition passes this check; a missing one makes ComponentSqlBuilder fail
			// without throwing.
			if (onComponent_ != null && !onComponent_.IsActive)
			{
				ExceptionHelper.ThrowInvalidCondition();
			}
		}
	}
}
