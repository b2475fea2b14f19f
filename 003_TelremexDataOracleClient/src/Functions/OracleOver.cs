using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient.Functions
{
	/// <summary>
	/// Provides properties and methods for SQL statement of OVER clause in ORACLE database.
	/// </summary>
	public sealed class OracleOver : Over
	{
		private OracleOverPartitionBy partitionby;
		private CommandData partitionbyCmdData;
		private OracleOverOrderBy orderby;
		private CommandData orderbyCmdData;
		private Telremex.Data.OracleClient.Tables.OracleSelectTableCollection selectTables;
		private ParameterCollection cmdParams;
		private SqlTextBuilder sqlStatement;
		private bool buildPartitionBy = true;
		private bool buildOrderBy = true;

		/// <summary>
		/// Gets a <see cref="OracleOverPartitionBy"/> component.
		/// </summary>
		public OracleOverPartitionBy Partition
		{
			// Reading this property creates the partition part on first access, which marks the
			// clause changed.
			get { return GetPartitionBy() as OracleOverPartitionBy; }
		}

		/// <summary>
		/// Gets a <see cref="OracleOverOrderBy"/> component.
		/// </summary>
		public OracleOverOrderBy Order
		{
			// Reading this property creates the order part on first access, which marks the clause
			// changed.
			get { return GetOrderBy() as OracleOverOrderBy; }
		}

		/// <summary>
		/// Gets or sets a status that the order by clause build whether or not.
		/// </summary>
		protected internal bool OrderByBuildStatus
		{
			get { return buildOrderBy; }
			set
			{
				// Changed is raised only on a real toggle, so setting the same value does not
				// force a rebuild.
				if (buildOrderBy != value)
				{
					buildOrderBy = value;
					Changed = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets a status that the partition by clause build whether or not.
		/// </summary>
		protected internal bool PartitionByBuildStatus
		{
			get { return buildPartitionBy; }
			set
			{
				// Changed is raised only on a real toggle, so setting the same value does not
				// force a rebuild.
				if (buildPartitionBy != value)
				{
					buildPartitionBy = value;
					Changed = true;
				}
			}
		}

		/// <summary>
		/// Gets a status that whether or not the partition by or the order by can be built.
		/// </summary>
		internal bool CanBuild
		{
			// True when at least one part exists and reports itself built; otherwise the OVER
			// clause is emitted as empty text.
			get { return PartitionByBuilded || OrderByBuilded; }
		}

		/// <summary>
		/// Gets a status that whether or not the order by build.
		/// </summary>
		internal bool OrderByBuilded
		{
			get { return orderby != null && orderby.IsBuilded; }
		}

		/// <summary>
		/// Gets a status that whether or not the partition by build.
		/// </summary>
		internal bool PartitionByBuilded
		{
			get { return partitionby != null && partitionby.IsBuilded; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OracleOver"/> class.
		/// </summary>
		public OracleOver(Telremex.Data.OracleClient.Tables.OracleSelectTableCollection tables, ISqlContainer container)
		{
			// The command data holders must exist before any component registers SQL or parameters
			// into them.
			InitializeBasicData();
			InitializeComponent(tables);
			this.SetSqlContainer(container);
		}

		/// <summary>
		/// Gets the supplied data's factory.
		/// </summary>
		/// <returns>
		/// <see cref="Common.OracleDataFactory"/> instance.
		/// </returns>
		protected override DataFactory GetDataFactory()
		{
			return Common.OracleDataFactory.Instance;
		}

		/// <summary>
		/// Gets a <see cref="PartitionBy"/> component.
		/// </summary>
		/// <returns>
		/// <see cref="OracleOverPartitionBy"/> instance.
		/// </returns>
		protected override PartitionBy GetPartitionBy()
		{
			// The constructor's result is discarded on purpose: the new component registers itself
			// with this container, which reaches AddComponent and assigns the partitionby field
			// there.
			if (partitionby == null)
				new OracleOverPartitionBy(selectTables, this);
			return partitionby;
		}

		/// <summary>
		/// Gets a <see cref="OrderBy"/> component.
		/// </summary>
		/// <returns>
		/// <see cref="OracleOverOrderBy"/> instance.
		/// </returns>
		protected override OrderBy GetOrderBy()
		{
			// As with the partition part, the new order component is stored by its callback into
			// AddComponent, not by this assignment.
			if (orderby == null)
				new OracleOverOrderBy(selectTables, this);
			return orderby;
		}

		/// <summary>
		/// Gets SQL component collection for SQL statement.
		/// </summary>
		/// <returns>
		/// <see cref="SqlComponentCollection"/> instance.
		/// </returns>
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			List<ISqlComponent> componentList = new List<ISqlComponent>();
			if (partitionby != null)
				componentList.Add(partitionby);
			if (orderby != null)
				componentList.Add(orderby);
			return new SqlComponentCollection(componentList.ToArray());
		}

		/// <summary>
		/// Initializes the basic data.
		/// </summary>
		private void InitializeBasicData()
		{
			partitionbyCmdData = new CommandData();
			orderbyCmdData = new CommandData();
			sqlStatement = new SqlTextBuilder();
			cmdParams = new ParameterCollection();
		}

		/// <summary>
		/// Initializes the component association.
		/// </summary>
		/// <param name="tables">The select tables.</param>
		private void InitializeComponent(Telremex.Data.OracleClient.Tables.OracleSelectTableCollection tables)
		{
			if (selectTables != tables)
			{
				selectTables = tables;
				Changed = true;
			}
		}

		/// <summary>
		/// Callback from <see cref="Common.SqlComponent.AddComponent"/> method when adding an appendent <see cref="ISqlComponent"/> and only called directly.
		/// </summary>
		/// <param name="component">An appendent <see cref="ISqlComponent"/></param>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is OracleOverPartitionBy)
			{
				// Re-adding the current partition part only repairs its site when it is missing or
				// points to another container; it does not mark the clause changed.
				if (component == partitionby)
				{
					if (component.Site == null || component.Site.Container != this)
						component.Site = CreateSqlSite(component);
				}
				else
				{
					// A replacement partition part drops any site it carries before it is bound to
					// this container.
					if (partitionby != null)
						component.Site = null;
					partitionby = component as OracleOverPartitionBy;
					component.Site = CreateSqlSite(component);
					Changed = true;
				}
			}
			else if (component is OracleOverOrderBy)
			{
				// Re-adding the current order part only repairs its site; the clause is not marked
				// changed.
				if (component == orderby)
				{
					if (component.Site == null || component.Site.Container != this)
						component.Site = CreateSqlSite(component);
				}
				else
				{
					// A replacement order part drops any site it carries before it is bound to
					// this container.
					if (orderby != null)
						component.Site = null;
					orderby = component as OracleOverOrderBy;
					component.Site = CreateSqlSite(component);
					Changed = true;
				}
			}
			else
				ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleOverPartitionBy), typeof(OracleOverOrderBy) });
		}

		/// <summary>
		/// Callback from <see cref="Common.SqlComponent.ContainsComponent"/> method when checking a <see cref="ISqlComponent"/> and only called directly.
		/// </summary>
		/// <param name="component">Checked <see cref="ISqlComponent"/></param>
		/// <returns>
		/// <b>true</b> - is containing; <b>false</b> - is not containing.
		/// </returns>
		protected override bool ContainsComponent(ISqlComponent component)
		{
			// Null never counts as contained, even while both parts are unset.
			return component != null && (component == partitionby || component == orderby);
		}

		/// <summary>
		/// Callback from <see cref="Common.SqlComponent.RemoveComponent"/> method when removing an existed <see cref="ISqlComponent"/> and only called directly.
		/// </summary>
		/// <param name="component">An removed <see cref="ISqlComponent"/></param>
		/// <returns>
		/// <b>true</b> - remove sucess; <b>false</b> - remove failure.
		/// </returns>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool isSuccess = false;
			if (component != null)
			{
				if (component == partitionby)
				{
					partitionby = null;
					isSuccess = true;
				}
				else if (component == orderby)
				{
					orderby = null;
					isSuccess = true;
				}
			}
			// Only a component that was actually held is unbound and marks the clause for rebuild;
			// an unknown component leaves the state untouched.
			if (isSuccess)
			{
				// 注销中断关系。
				if (component.Site != null)
					component.Site = null;
				Changed = true;
			}
			return isSuccess;
		}

		/// <summary>
		/// Callback from <see cref="Common.SqlComponent.RegisterSql"/> method when registering a new sql string and only called directly.
		/// </summary>
		/// <param name="component">An <see cref="ISqlComponent"/> instance</param>
		/// <param name="sql">New SQL statement</param>
		/// <returns>
		/// <b>true</b> - register sucess; <b>false</b> - register failure.
		/// </returns>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool isSucceeded = false;
			// SQL from a component that is neither current part is rejected and returns false.
			if (partitionby == component)
			{
				partitionbyCmdData.SqlText = sql;
				isSucceeded = true;
			}
			else if (orderby == component)
			{
				orderbyCmdData.SqlText = sql;
				isSucceeded = true;
			}
			return isSucceeded;
		}

		/// <summary>
		/// Callback from <see cref="Common.SqlComponent.RegisterParameter"/> method when registering new database parameters and only called directly.
		/// </summary>
		/// <param name="component">An <see cref="ISqlComponent"/> instance</param>
		/// <param name="parameters">Database parameters</param>
		/// <returns>
		/// <b>true</b> - register sucess; <b>false</b> - register failure.
		/// </returns>
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool isSucceeded = false;
			if (partitionby == component)
			{
				// Each registration replaces the part's earlier parameters instead of adding to
				// them.
				partitionbyCmdData.Parameters.Clear();
				partitionbyCmdData.Parameters.AddRange(parameters);
				isSucceeded = true;
			}
			else if (orderby == component)
			{
				orderbyCmdData.Parameters.Clear();
				orderbyCmdData.Parameters.AddRange(parameters);
				isSucceeded = true;
			}
			return isSucceeded;
		}

		/// <summary>
		/// The SQL statement builder.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool isSucceeded = false;
			if (Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				sqlStatement.Clear();
				cmdParams.Clear();
				if (CanBuild)
				{
					// A disabled or absent partition part counts as success so the order part can still
					// build on its own.
					if (PartitionByBuildStatus && partitionby != null)
						isSucceeded = ((ISqlComponent)partitionby).SqlBuilder();
					else
						isSucceeded = true;
					// This else also runs when the partition build failed, so a failed partition
					// build with the order part enabled still ends with isSucceeded set to true.
					if (OrderByBuildStatus && orderby != null && isSucceeded != false)
						isSucceeded = ((ISqlComponent)orderby).SqlBuilder();
					else
						isSucceeded = true;
					if (isSucceeded)
					{
						sqlStatement.Add("OVER");
						sqlStatement.Add("(");
						// Both parts are always emitted in partition-then-order order; a part
						// switched off by its build status still contributes whatever SQL text it
						// last registered.
						sqlStatement.Add(partitionbyCmdData.SqlText);
						sqlStatement.Add(orderbyCmdData.SqlText);
						sqlStatement.Add(")");
						// Parameters are appended in the same order as the SQL text, so positional
						// binding matches the clause.
						cmdParams.AddRange(partitionbyCmdData.Parameters);
						cmdParams.AddRange(orderbyCmdData.Parameters);
					}
				}
				else
					isSucceeded = true;
				// With nothing to build, an empty statement and no parameters are registered,
				// clearing any clause the container held before.
				if (isSucceeded && container != null)
				{
					container.RegisterSql(this, sqlStatement.ToString());
					container.RegisterParameter(this, cmdParams.ToArray());
				}
				// Changed is reset only when the build succeeded, so a repeat call after a failure
				// builds again.
				if (isSucceeded)
					Changed = false;
			}
			else
				isSucceeded = true;
			return isSucceeded;
		}
	}
}
