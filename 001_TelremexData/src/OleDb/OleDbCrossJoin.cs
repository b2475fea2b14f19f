/*
 * Builds the CROSS JOIN clause of an OleDb query around a single table component that it owns as
 * its only child. A table becomes the child through AddComponent, which accepts only
 * OleDbSelectTable, gives it a site and raises a change event. When built, the child hands its SQL
 * text and parameters back through RegisterSql and RegisterParameter, and these take effect only
 * for the current table. ComponentSqlBuilder then wraps that text and passes the result and the
 * parameters on to this object's own container. The buffers must exist before a child can
 * register, which sets the order of calls in the constructor.
 */
namespace Telremex.Data.OleDb
{
    using System;
	using System.Data;
	using System.Data.OleDb;
	using Telremex.Data.Common;

	public class OleDbCrossJoin : CrossJoin
	{
		/// <summary>
		/// Filled only by RegisterSql and RegisterParameter when the caller is the current table,
		/// and read back by ComponentSqlBuilder.
		/// </summary>
		private CommandData sqlData;
        private SqlTextCollection sqlComponents;
		private ParameterCollection oleParam;
		private object dataSchema = null;
		private ISqlComponent table = null;
		/// <summary>
		/// The same object as table, typed so that its DataSchema can be reported in change events.
		/// </summary>
		private OleDbSelectTable tableForm = null;
		/// <summary>
		/// When false the clause is prefixed with "CROSS JOIN"; when true only the table's SQL is
		/// emitted.
		/// </summary>
		private bool strongTyped = false;

		public object DataSchema
		{
			get { return GetDataSchema(); }
		}

		public OleDbSelectTable TableComponent
		{
			get { return GetTableComponent() as OleDbSelectTable; }
		}

		internal bool StrongTyped
		{
			get { return this.strongTyped; }
			set { this.strongTyped = value; }
		}

		public OleDbCrossJoin(object dataSchema, ISqlContainer container)
		{
			// Runs first so that the buffers exist before SetDataSchema can attach or remove a
			// table.
			this.InitInstance();
			this.SetDataSchema(dataSchema);
			this.SetSqlContainer(container);
		}

		protected override void AddComponent(ISqlComponent component)
		{
			// Null input and the table already held are ignored without raising any event.
			if ((component != null) && (!component.Equals(this.table)))
			{
				if (component is OleDbSelectTable)
				{
					SqlComponentChangedEventArgs args = new SqlComponentChangedEventArgs(this);
					args.PropertyName = "TableComponent";
					if (this.table != null)
					{
						args.OldChildComponent = this.table;
						// The old schema is recorded only when a table was already attached, so
						// the event also covers replacing one table with another.
						args.OldValue = this.tableForm.DataSchema;
					}
					this.table = component;
					component.Site = this.CreateSqlSite(component);
					this.tableForm = component as OleDbSelectTable;
					args.NewChildComponent = this.table;
					args.NewValue = this.tableForm.DataSchema;
					this.SetChanged(true, args);
				}
				else
					throw this.GetDataFactory().CreateSqlObjectException(
						"Table component type mismatch. It must be [TableForm].", null);
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return ((component != null) && (component == this.table));
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;

			// Only the table currently held can be removed; any other component returns false and
			// changes nothing.
			if ((component != null) && (this.table == component))
			{
				SqlComponentChangedEventArgs args = new SqlComponentChangedEventArgs(this);
				args.PropertyName = "TableComponent";
				args.OldChildComponent = this.table;
				args.OldValue = this.tableForm.DataSchema;
				this.table = null;
				this.tableForm = null;
				if (component.Site != null)
					component.Site = null;
				result = true;
				this.SetChanged(true, args);
			}

			return result;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool result = false;

			if (this.table == component)
			{
				this.sqlData.SqlText = sql;
				result = true;
			}

			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = false;

			if (this.table == component)
			{
				// Each registration replaces the previous parameter set rather than adding to it.
				this.sqlData.Parameters.Clear();
				this.sqlData.Parameters.AddRange(parameters);
				result = true;
			}

			return result;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// Both output buffers are rebuilt from scratch, so a rebuild never keeps stale
				// text from an earlier table.
				this.sqlComponents.Clear();
				this.oleParam.Clear();
				if (this.table != null)
					result = this.table.SqlBuilder();
				if (result)
				{
					// For example, if the table registered "T1", the clause holds "CROSS JOIN"
					// followed by "T1"; when StrongTyped is set it holds "T1" alone.
					if (!this.StrongTyped)
						this.sqlComponents.Add("CROSS JOIN");
					this.sqlComponents.Add(this.sqlData.SqlText);
					this.oleParam.AddRange(this.sqlData.Parameters);
					if (container != null)
					{
						container.RegisterSql(this, this.sqlComponents.ToString());
						container.RegisterParameter(this, this.oleParam.ToArray());
					}
				}
				// Changed is cleared even when there is no table or its build returned false, so
				// the next call returns true without rebuilding.
				this.Changed = false;
			}
			else
				result = true;

			return result;
		}

		protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            return this.GetDataFactory().CreateTableForm(dataSchema, container);
        }

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// With no table attached, the collection holds one null entry.
			return new SqlComponentCollection(new ISqlComponent[] { this.table } );
		}

		protected virtual object GetDataSchema()
		{
			return this.dataSchema;
		}

		protected override TableComponent GetTableComponent()
		{
			return this.tableForm;
		}

		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		protected virtual void SetDataSchema(object dataSchema)
		{
			// A reference comparison, so passing the same schema object again does nothing; null
			// detaches the current table.
			if (this.dataSchema != dataSchema)
			{
				this.dataSchema = dataSchema;
				if (this.dataSchema != null)
					this.CreateTableForm(this.dataSchema, this);
				else
					this.RemoveComponent(this.table);
			}
		}

		protected virtual void InitInstance()
		{
            this.sqlData = new CommandData();
			this.sqlComponents = new SqlTextCollection();
			this.oleParam = new ParameterCollection();
		}
	}
}
