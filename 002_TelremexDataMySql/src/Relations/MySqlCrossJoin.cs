/*
 * Produces a CROSS JOIN clause from two child components: a table built by a subclass from a data
 * schema, and a MySqlJoinOn condition. Each child builds its own SQL and reports it back through
 * RegisterSql and RegisterParameter. Those calls store the text and parameters in a per-child
 * CommandData slot. ComponentSqlBuilder then joins the pieces and passes the combined text and
 * parameters up to this join's own container. The children are matched by reference everywhere, so
 * each slot belongs to whichever component currently fills it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Telremex;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Conditions;
using Telremex.Data.MySql.Relations;

#endregion

namespace Telremex.Data.MySql.Relations
{
	public abstract class MySqlCrossJoin : CrossJoin
	{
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

		public MySqlJoinOn On
		{
			get
			{
				return this.GetOnCondition();
			}
		}

		/// <summary>
		/// InitInstance runs first so the buffers exist before any child is created. The container
		/// is set last.
		/// </summary>
		protected MySqlCrossJoin(Object dataSchema, ISqlContainer container, params Object[] values)
			: base()
		{
			this.InitInstance(values);
			this.SetDataSchema(dataSchema);
			this.CreateOnComponent();
			this.SetSqlContainer(container);
		}

		protected override DataFactory GetDataFactory()
		{
			return MySqlDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Lists the table first and the ON component second; either entry may be null.
			return new SqlComponentCollection(new ISqlComponent[] { this.tableComponent, this.onComponent });
		}

		protected override Telremex.Data.Common.TableComponent GetTableComponent()
		{
			return this.joinTable;
		}

		protected virtual object GetDataSchema()
		{
			return this.dataSchema;
		}

		protected virtual MySqlJoinOn GetOnCondition()
		{
			return this.onComponent;
		}

		/// <summary>
		/// Acts only when the reference changes, so setting the same schema twice does nothing.
		/// Setting null detaches the current table; a new schema asks the subclass to create a
		/// table form.
		/// </summary>
		protected virtual void SetDataSchema(Object dataSchema)
		{
			if (this.dataSchema != dataSchema)
			{
				this.dataSchema = dataSchema;
				if (this.dataSchema == null)
				{
					this.RemoveComponent(this.joinTable);
				}
				else
				{
					this.CreateTableForm(this.dataSchema);
				}
			}
		}

		/// <summary>
		/// Only table components and MySqlJoinOn are accepted; anything else is ignored. A
		/// replacement first clears the old child's Site, then sites the new one and marks the join
		/// changed. Adding the current child again is a no-op.
		/// </summary>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is Telremex.Data.Common.TableComponent)
			{
				if (component != this.tableComponent)
				{
					if (this.tableComponent != null)
					{
						this.tableComponent.Site = null;
					}
					this.tableComponent = component;
					this.joinTable = component as Telremex.Data.Common.TableComponent;
					component.Site = this.CreateSqlSite(component);
					base.Changed = true;
				}
			}
			else if (component is MySqlJoinOn)
			{
				if (component != this.onComponent)
				{
					if (this.onComponent != null)
					{
						((ISqlComponent)this.onComponent).Site = null;
					}
					this.onComponent = component as MySqlJoinOn;
					component.Site = this.CreateSqlSite(component);
					base.Changed = true;
				}
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return (component != null &&
					(component == this.tableComponent ||
					component == this.onComponent));
		}

		/// <summary>
		/// The ON component cannot be removed and causes a throw. Removing the table clears both of
		/// its references. Null or unknown components give false.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			Boolean removeResult = false;
			if (component != null)
			{
				if (component == this.onComponent)
				{
					ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
				}
				else if (component == this.tableComponent)
				{
					this.tableComponent.Site = null;
					this.tableComponent = null;
					this.joinTable = null;
					removeResult = true;
					base.Changed = true;
				}
			}
			return removeResult;
		}

		/// <summary>
		/// Stores a child's built text in the slot that matches the child; a component that is
		/// neither child gives false.
		/// </summary>
		protected override Boolean RegisterSql(ISqlComponent component, String sql)
		{
			Boolean registerResult = false;
			if (this.tableComponent == component)
			{
				this.tableCommand.SqlText = sql;
				registerResult = true;
			}
			else if (this.onComponent == component)
			{
				this.onCommand.SqlText = sql;
				registerResult = true;
			}
			return registerResult;
		}

		/// <summary>
		/// Parameters are replaced rather than appended, so a rebuilt child does not leave
		/// duplicates.
		/// </summary>
		protected override Boolean RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			Boolean registerResult = false;
			if (this.tableComponent == component)
			{
				this.tableCommand.Parameters.Clear();
				this.tableCommand.Parameters.AddRange(parameters);
				registerResult = true;
			}
			else if (this.onComponent == component)
			{
				this.onCommand.Parameters.Clear();
				this.onCommand.Parameters.AddRange(parameters);
				registerResult = true;
			}
			return registerResult;
		}

		/// <summary>
		/// A change in either child marks the join changed, so the next build runs again.
		/// </summary>
		protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
		{
			if (this.tableComponent == component)
			{
				base.Changed = true;
			}
			else if (this.onComponent == component)
			{
				base.Changed = true;
			}
		}

		/// <summary>
		/// If the table registered T and an active ON registered O, the tokens are CROSS JOIN, T,
		/// O. The parameters follow the same order: the table's, then the ON component's. The ON
		/// component is built only after the table builds successfully.
		/// </summary>
		protected override Boolean ComponentSqlBuilder()
		{
			Boolean builderResult = false;
			if (base.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				this.selectStatement.Clear();
				this.parameters.Clear();
				if (this.tableComponent != null)
				{
					// With no table component builderResult stays false, so nothing is emitted,
					// and Changed stays set below.
					builderResult = this.tableComponent.SqlBuilder();
				}
				if (builderResult &&
					this.onComponent != null &&
					this.onComponent.IsActive)
				{
					builderResult = ((ISqlComponent)this.onComponent).SqlBuilder();
				}
				if (builderResult)
				{
					this.selectStatement.Add("CROSS JOIN");
					this.selectStatement.Add(this.tableCommand.SqlText);
					if (this.onComponent.IsActive)
					{
						this.selectStatement.Add(this.onCommand.SqlText);
					}
					this.parameters.AddRange(this.tableCommand.Parameters);
					if (this.onComponent.IsActive)
					{
						this.parameters.AddRange(this.onCommand.Parameters);
					}
					if (container != null)
					{
						container.RegisterSql(this, this.selectStatement.ToString());
						container.RegisterParameter(this, this.parameters.ToArray());
					}
				}
				// On failure Changed stays set, so the next call tries the whole build again.
				base.Changed = !builderResult;
			}
			else
			{
				// Unchanged joins report success without registering again, so the container keeps
				// the previously registered text.
				builderResult = true;
			}
			return builderResult;
		}

		protected abstract ISqlComponent CreateTableForm(Object dataSchema);

		protected abstract MySqlJoinOn CreateOnComponent();

		protected virtual void InitInstance(Object[] values)
		{
			this.selectStatement = new SqlTextBuilder();
			this.parameters = new ParameterCollection();
			this.tableCommand = new CommandData();
			this.onCommand = new CommandData();
		}

		#region Field members

		internal Object dataSchema;
		/// <summary>
		/// tableComponent and joinTable hold the same object; joinTable is the typed view that
		/// GetTableComponent returns.
		/// </summary>
		internal ISqlComponent tableComponent;
		internal Telremex.Data.Common.TableComponent joinTable;
		internal MySqlJoinOn onComponent;

		internal SqlTextBuilder selectStatement;
		internal ParameterCollection parameters;
		/// <summary>
		/// Latest SQL and parameters registered by the table child; onCommand holds the same for
		/// the ON child.
		/// </summary>
		private CommandData tableCommand;
		private CommandData onCommand;

		#endregion
	}
}
