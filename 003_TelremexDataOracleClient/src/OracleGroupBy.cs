/*
 * Assembles an Oracle GROUP BY clause from a grouping-column collection and an optional having
 * component, then hands the text and parameters to its container. RegisterSql and
 * RegisterParameter keep each child's SQL text and parameters in its own CommandData buffer. When
 * Changed is set, ComponentSqlBuilder rebuilds the children, joins "GROUP BY", the column text and
 * the having text, and registers the result with the container. Replacing, removing or changing a
 * child sets Changed, which marks the clause for rebuilding.
 */
namespace Telremex.Data.OracleClient
{
	using System;
	using System.Data;
	using System.Data.OracleClient;
	using System.ComponentModel;
	using Telremex.Collections.Generic;
	using Telremex.Data.Common;

	public sealed class OracleGroupBy : GroupBy
	{
		public OracleHaving Having
		{
			get
			{
				// The cast gives null when no having is set, or when the stored having is not an
				// OracleHaving.
				return this.GetHaving() as OracleHaving;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public OracleGroupByColumnCollection Columns
		{
			get
			{
				return this.__column;
			}
		}

		internal bool Filter
		{
			get
			{
				return this.__filter;
			}
		}

		/// <summary>
		/// Initializes a new instance of the OracleGroupBy.
		/// </summary>
		public OracleGroupBy(OracleSelectTableCollection tables, ISqlContainer container)
		{
			// __Initialize allocates the buffers that the registration and build methods write
			// into. __InitializeComponent must run before __CreateComponents, because the column
			// collection is built from __tables.
			this.__Initialize();
			this.__InitializeComponent(tables);
			this.SetSqlContainer(container);
			this.__CreateComponents();
		}

		public override void By(Column column)
		{
			this.__column.Add(column);

			this.Changed = true;
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			bool result = false;

			if (component != null)
			{
				// Matching is by reference, so an equal but distinct object does not count as
				// contained.
				if (component == this.__column || component == this.__having)
				{
					result = true;
				}
			}

			return result;
		}

		protected override void AddComponent(ISqlComponent component)
		{
			// Only a different instance replaces the current child. Passing the same instance
			// again, or any other component type, ends in the ArgumentException below.
			if (component is OracleGroupByColumnCollection
				&& component != this.__column)
			{
				this.__column = component as OracleGroupByColumnCollection;
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;

				return;
			}

			if (component is OracleHaving
				&& component != this.__having)
			{
				this.__having = component as OracleHaving;
				component.Site = this.CreateSqlSite(component);
				this.Changed = true;

				return;
			}

			throw new ArgumentException("Invalid component : " + component);
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;

			if (component == this.__column)
			{
				this.__column = null;

				// Clearing the cached text and parameters stops a removed child's SQL from being
				// emitted on the next build.
				this.__column_sql.SqlText = string.Empty;
				this.__column_sql.Parameters.Clear();

				result = true;
			}
			else if (component == this.__having)
			{
				this.__having = null;

				this.__having_sql.SqlText = string.Empty;
				this.__having_sql.Parameters.Clear();

				result = true;
			}

			if (result)
			{
				if (component.Site != null)
				{
					component.Site = null;
				}

				this.Changed = true;
			}

			return result;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = false;

			if (component == this.__column)
			{
				this.__column_sql.SqlText = sql;
				result = true;
			}
			else if (component == this.__having)
			{
				this.__having_sql.SqlText = sql;
				result = true;
			}

			return result;
		}

		protected override bool RegisterParameter(
			ISqlComponent component,
			System.Data.IDataParameter[] parameters)
		{
			bool result = false;

			if (component == this.__column)
			{
				// Clear before AddRange means each registration replaces the earlier parameters
				// rather than adding to them.
				this.__column_sql.Parameters.Clear();
				this.__column_sql.Parameters.AddRange(parameters);
				result = true;
			}
			else if (component == this.__having)
			{
				this.__having_sql.Parameters.Clear();
				this.__having_sql.Parameters.AddRange(parameters);
				result = true;
			}

			return result;
		}

		protected override void BroadcastComponentChanged(
			ISqlComponent component, SqlComponentChangedEventArgs arg)
		{
			// Changes from components other than the two children are ignored and do not mark the
			// clause for rebuilding.
			if (component == this.__column)
			{
				this.Changed = true;
				return;
			}

			if (component == this.__having)
			{
				this.Changed = true;
				return;
			}
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();

				// SQL clear
				this.__final_sql.Clear();
				this.__final_params.Clear();

				// With zero grouping columns, result stays true and empty SQL and an empty
				// parameter array are registered, so the clause drops out of the statement.
				if (this.Filter)
				{
					// The having is built only after the columns succeed. On any failure the
					// container is not updated.
					result = ((ISqlComponent)this.__column).SqlBuilder();

					if (result && this.__having != null)
					{
						result = ((ISqlComponent)this.__having).SqlBuilder();
					}

					if (result)
					{
						this.__final_sql.Add("GROUP BY");
						this.__final_sql.Add(this.__column_sql.SqlText);
						// The having text is empty when no having was registered or after it was
						// removed, so this adds nothing in that case.
						this.__final_sql.Add(this.__having_sql.SqlText);

						this.__final_params.AddRange(this.__column_sql.Parameters);
						this.__final_params.AddRange(this.__having_sql.Parameters);
					}
				}
				else
				{
					result = true;
				}

				if (result && container != null)
				{
					container.RegisterSql(this, this.__final_sql.ToString());
					container.RegisterParameter(this, this.__final_params.ToArray());
				}

				// Clearing the flag makes later calls return true without rebuilding until a child
				// or column change sets it again.
				this.Changed = false;
			}
			else
			{
				result = true;
			}

			return result;
		}

		protected override GroupByColumnCollection GetColumns()
		{
			return this.__column;
		}

		protected override DataFactory GetDataFactory()
		{
			return OracleDataFactory.Instance;
		}

		protected override Having GetHaving()
		{
			return this.__having;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Entries can be null after RemoveComponent has detached a child.
			return new SqlComponentCollection(new ISqlComponent[]
				{ this.__column, this.__having });
		}

		private CommandData __column_sql;
		private CommandData __having_sql;
		private OracleGroupByColumnCollection __column;
		private OracleSelectTableCollection __tables;
		private Having __having;
		private ParameterCollection __final_params;
		private SqlNotifyStringBuilder __final_sql;

		private void __InitializeComponent(OracleSelectTableCollection tables)
		{
			if (this.__tables != tables)
			{
				this.__tables = tables;
				this.Changed = true;
			}
		}

		private void __Initialize()
		{
			this.__column_sql = new CommandData();
			this.__having_sql = new CommandData();

			this.__final_sql = new SqlNotifyStringBuilder();
			this.__final_params = new ParameterCollection();
		}

		private void __CreateComponents()
		{
			//
			// Column
			//
			this.__column = new OracleGroupByColumnCollection(this.__tables, this);

			//
			// Having
			//
			this.__having = new OracleHaving(this.__column, this);
		}

		/// <summary>
		/// True once at least one grouping column exists. ComponentSqlBuilder reads it to decide
		/// whether to emit a clause at all.
		/// </summary>
		private bool __filter
		{
			get
			{
				bool result = false;

				if (((IColumnCollection)this.__column).Count > 0)
				{
					result = true;
				}

				return result;
			}
		}
	}
}
