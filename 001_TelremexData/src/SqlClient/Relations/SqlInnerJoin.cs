/*
 * Builds the SQL text and parameters for one INNER JOIN clause from two child components: a table
 * source (a select table or a table-valued user function) and an ON condition. Children are
 * attached through AddComponent and report their built SQL and parameters back through RegisterSql
 * and RegisterParameter. These are kept in per-child buffers. ComponentSqlBuilder runs only while
 * Changed is set. It builds the table first and then the ON condition, joins their text behind
 * "INNER JOIN", and hands the result and the merged parameters to the container. Any change to
 * either child sets Changed again, so the next build redoes the clause.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Conditions;
using Telremex.Data.SqlClient.Functions.User;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Relations
{
	/// <summary>
	/// SqlInnerJoin 的摘要说明。
	/// </summary>
	public class SqlInnerJoin : InnerJoin
	{
		private object mDataSchema;
		/// <summary>
		/// Current table child as an ISqlComponent; for a user function this is the function
		/// itself, not its return table.
		/// </summary>
		private ISqlComponent mTableComponent;
		/// <summary>
		/// Table whose DataSchema is reported in change events: the select table itself, or a user
		/// function's ReturnTable, which may be null.
		/// </summary>
		private TableComponent mTable;
		/// <summary>
		/// Per-child buffers filled by RegisterSql and RegisterParameter; ComponentSqlBuilder reads
		/// them right after calling each child's SqlBuilder.
		/// </summary>
		private CommandData mTableCommandData;
		private SqlJoinOn mOnComponent;
		private CommandData mOnCommandData;
		private ParameterCollection mParameters;
		private SqlTextBuilder mCommandText;
		/// <summary>
		/// Table collection given to the ON condition; it stays null when neither constructor can
		/// supply one.
		/// </summary>
		private SqlSelectTableCollection mSqlTables;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public object DataSchema
		{
			get
			{
				return this.GetDataSchema();
			}
			set
			{
				this.SetDataSchema(value);
			}
		}

		/// <summary>
		/// Sql查询表
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public SqlSelectTable TableComponent
		{
			get
			{
				return this.GetTableComponent() as SqlSelectTable;
			}
		}

		/// <summary>
		/// ON条件
		/// </summary>
		public SqlJoinOn On
		{
			get
			{
				return this.GetOnCondition() as SqlJoinOn;
			}
		}

		internal SqlSelectTableCollection Tables
		{
			get
			{
				// The cast yields null when the container is not a table collection, so the lookup
				// is repeated on every access until it succeeds.
				if (mSqlTables == null)
				{
					mSqlTables = this.GetSqlContainer() as SqlSelectTableCollection;
				}
				return mSqlTables;
			}
		}

		public SqlInnerJoin(object dataSchema, ISqlContainer container)
		{
			this.InitInstance();
			// Buffers come from InitInstance first, so they exist before any child can be created
			// or register SQL. mOnComponent is assigned only in AddComponent, not from
			// CreateOnComponent's return value.
			this.SetDataSchema(dataSchema);
			this.CreateOnComponent();
			this.SetSqlContainer(container);

			mSqlTables = container as SqlSelectTableCollection;
			// Here mSqlTables was still null when the ON condition was created, so it is passed to
			// the condition afterwards.
			if (mSqlTables != null)
			{
				mOnComponent.Tables = mSqlTables;
			}
		}

		public SqlInnerJoin(object dataSchema, SqlSelectTableCollection tables, ISqlContainer container)
		{
			this.InitInstance();
			// Set before CreateOnComponent so the ON condition receives the collection when it is
			// constructed.
			mSqlTables = tables;
			this.SetDataSchema(dataSchema);
			this.CreateOnComponent();
			this.SetSqlContainer(container);
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			return new SqlComponentCollection(new ISqlComponent[] { mTableComponent, mOnComponent });
		}

		protected override DataFactory GetDataFactory()
		{
			return SqlDataFactory.Instance;
		}

		protected virtual object GetDataSchema()
		{
			return mDataSchema;
		}

		protected override On GetOnCondition()
		{
			return mOnComponent;
		}

		protected override TableComponent GetTableComponent()
		{
			return mTable;
		}

		protected virtual void SetDataSchema(object dataSchema)
		{
			// Passing the same schema again does nothing; passing null detaches the current table
			// child.
			if (mDataSchema != dataSchema)
			{
				mDataSchema = dataSchema;
				if (dataSchema != null)
				{
					this.CreateTableForm(mDataSchema, this);
				}
				else
				{
					this.RemoveComponent(mTableComponent);
				}
			}
		}

		protected override void SetSqlContainer(ISqlContainer container)
		{
			base.SetSqlContainer(container);

			// Only a user-function table placed in a select-table collection gets this call; other
			// combinations just take the base container.
			if (container is SqlSelectTableCollection && mTableComponent is SqlTableUserDefinedFunction)
			{
				((SqlTableUserDefinedFunction)mTableComponent).OperationFunctionInstance();
			}
		}

		protected override void AddComponent(ISqlComponent component)
		{
			if (component is SqlSelectTable)
			{
				// Re-adding the current child is a no-op, so no change event is raised.
				if (component != mTableComponent)
				{
					SqlComponentChangedEventArgs argv = new SqlComponentChangedEventArgs(this);
					argv.PropertyName = "DataSchema";
					if (mTableComponent != null)
					{
						argv.OldChildComponent = mTableComponent;
						argv.OldValue = (mTable == null ? null : mTable.DataSchema);
					}
					mTableComponent = component;
					component.Site = this.CreateSqlSite(component);
					mTable = component as SqlSelectTable;

					// Provider name and connection string for the new table's schema come from the
					// mapper, and only when this join already has a site.
					if (this.GetSqlSite() != null)
					{
						ISqlMapper mapper = this.GetSqlSite().Mapper;
						this.GetDataFactory().TableFactory.SetDatabaseProvider(mTable.DataSchema, mapper.ProviderName);
						this.GetDataFactory().TableFactory.SetUpDataProvider(mTable.DataSchema, mapper.ConnectionString);
					}

					argv.NewChildComponent = mTableComponent;
					argv.NewValue = mTable.DataSchema;
					this.SetChanged(true, argv);
				}
			}
			else if (component is SqlTableUserDefinedFunction)
			{
				if (component != mTableComponent)
				{
					SqlTableUserDefinedFunction udf = component as SqlTableUserDefinedFunction;
					SqlComponentChangedEventArgs argv = new SqlComponentChangedEventArgs(this);
					argv.PropertyName = "DataSchema";
					if (mTableComponent != null)
					{
						argv.OldChildComponent = mTableComponent;
						argv.OldValue = (mTable == null ? null : mTable.DataSchema);
					}
					mTableComponent = component;
					component.Site = this.CreateSqlSite(component);
					// A function's table is its ReturnTable; when that is null, the event's
					// NewValue is null too.
					mTable = udf.ReturnTable;
					argv.NewChildComponent = mTableComponent;
					argv.NewValue = (mTable == null ? null : mTable.DataSchema);
					this.SetChanged(true, argv);
				}
			}
			else if (component is SqlJoinOn)
			{
				if (component != mOnComponent)
				{
					mOnComponent = component as SqlJoinOn;
					((ISqlComponent)mOnComponent).Site = this.CreateSqlSite(mOnComponent);
					Changed = true;
				}
			}
			else
			{
				// Any other component type is rejected with an exception listing the three
				// accepted types.
				ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectTable), typeof(SqlTableUserDefinedFunction), typeof(SqlJoinOn) });
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			// Null or unknown components return false.
			return (component != null && (component == mTableComponent || component == mOnComponent));
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;
			if (component != null)
			{
				if (mTableComponent == component)
				{
					SqlComponentChangedEventArgs argv = new SqlComponentChangedEventArgs(this);
					argv.PropertyName = "DataSchema";
					argv.OldChildComponent = mTableComponent;
					// The old value is read before mTable is cleared. mTable may be null for a
					// function without a mapper.
					argv.OldValue = (mTable == null ? null : mTable.DataSchema);

					// Both references are cleared together, so GetTableComponent returns null
					// until another table child is added.
					mTableComponent = null;
					mTable = null;

					if (component.Site != null)
					{
						component.Site = null;
					}

					result = true;
					this.SetChanged(true, argv);
				}
				else if (mOnComponent == component)
				{
					mOnComponent = null;
					result = true;
					Changed = true;
				}

				// A component that is not one of the two children leaves result false and the
				// state unchanged.
				if (result)
				{
					if (component.Site != null)
					{
						component.Site = null;
					}
					Changed = true;
				}
			}
			return result;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = false;
			if (mTableComponent == component)
			{
				// Each call replaces the stored text or parameters rather than appending to them;
				// components other than the two children are ignored and return false.
				mTableCommandData.SqlText = sql;
				result = true;
			}
			else if (mOnComponent == component)
			{
				mOnCommandData.SqlText = sql;
				result = true;
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = false;
			if (mTableComponent == component)
			{
				mTableCommandData.Parameters.Clear();
				mTableCommandData.Parameters.AddRange(parameters);
				result = true;
			}
			else if (mOnComponent == component)
			{
				mOnCommandData.Parameters.Clear();
				mOnCommandData.Parameters.AddRange(parameters);
				result = true;
			}
			return result;
		}

		protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
		{
			// A change reported by either child marks this join dirty, so the next
			// ComponentSqlBuilder rebuilds it.
			if (mTableComponent == component)
			{
				Changed = true;
			}
			else if (mOnComponent == component)
			{
				Changed = true;
			}
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// Old output is discarded before Init, so a thrown invalid-condition error leaves
				// no stale text or parameters behind.
				mCommandText.Clear();
				mParameters.Clear();
				this.Init();
				// Without both children the result stays false and nothing is registered with the
				// container.
				if (mTableComponent != null && mOnComponent != null)
				{
					// The ON condition is built only after the table succeeds; each build fills
					// its buffer through RegisterSql and RegisterParameter.
					result = mTableComponent.SqlBuilder();
					if (result)
					{
						result = ((ISqlComponent)mOnComponent).SqlBuilder();
					}
					if (result)
					{
						mCommandText.Add("INNER JOIN");
						mCommandText.Add(mTableCommandData.SqlText);
						mCommandText.Add(mOnCommandData.SqlText);
						// Parameters are merged in table-then-ON order, matching the order of the
						// text.
						mParameters.AddRange(mTableCommandData.Parameters);
						mParameters.AddRange(mOnCommandData.Parameters);
						if (container != null)
						{
							container.RegisterSql(this, mCommandText.ToString());
							container.RegisterParameter(this, mParameters.ToArray());
						}
					}
				}
				// Cleared only when building succeeded, so a failed build is retried on the next
				// call.
				this.Changed = !result;
			}
			else
			{
				// An unchanged join reports success without rebuilding; the container keeps what
				// it was last given.
				result = true;
			}
			return result;
		}

		protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
		{
			// The returned component is not stored here; the table field is set only through
			// AddComponent.
			return this.GetDataFactory().CreateTableForm(dataSchema, container);
		}

		protected virtual SqlJoinOn CreateOnComponent()
		{
			return new SqlJoinOn(mSqlTables, this);
		}

		protected virtual void InitInstance()
		{
			mTableCommandData = new CommandData();
			mOnCommandData = new CommandData();
			mCommandText = new SqlTextBuilder();
			mParameters = new ParameterCollection();
		}

		private void Init()
		{
			// An ON condition that exists but is inactive throws. A missing ON condition passes
			// this check and later fails the null test in ComponentSqlBuilder.
			if (mOnComponent != null && !mOnComponent.IsActive)
			{
				ExceptionHelper.ThrowInvalidCondition();
			}
		}
	}
}
