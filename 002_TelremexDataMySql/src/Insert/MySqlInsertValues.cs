/*
 * Produces the VALUES ( ... ) clause of a MySQL INSERT from an insert column collection. When this
 * component or its columns have changed, ComponentSqlBuilder gets each column's CommandData
 * through BuildValues and joins the non-empty texts with commas. It also gathers their parameters
 * and registers the text and parameters with the container under this component. A changed event
 * from the container for a column collection also sets Changed, so the next build redoes the
 * clause.
 */
using System.Collections.Generic;
using Telremex.Data.Common;


namespace Telremex.Data.MySql.Insert
{
	public class MySqlInsertValues : Telremex.Data.Common.InsertValuesComponent
	{
		/// <summary>
		/// Per-column build results keyed by column; cleared and refilled on every rebuild.
		/// </summary>
		private Dictionary<ISqlComponent, CommandData> textMap = null;
		private Columns.MySqlInsertColumnCollection columns = null;
		private Tables.MySqlInsertTable table = null;
		private SqlTextBuilder valueList = null;
		private ParameterCollection valuePars = null;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public Columns.MySqlInsertColumnCollection Columns
		{
			get { return this.GetSelectedColumns() as Columns.MySqlInsertColumnCollection; }
		}

		public MySqlInsertValues(Columns.MySqlInsertColumnCollection columns,
			Tables.MySqlInsertTable table, ISqlContainer container)
		{
			// InitInstance comes first because ComponentSqlBuilder clears the collections it
			// creates without checking for null.
			this.InitInstance();
			// Replacing the initial null with a collection sets Changed, so the first build runs.
			this.SetInsertColumns(columns);
			this.table = table;
			this.SetSqlContainer(container);
		}

		protected override Telremex.Data.Common.DataFactory GetDataFactory()
		{
			return Common.MySqlDataFactory.Instance;
		}

		protected override InsertColumnCollection GetSelectedColumns()
		{
			return this.columns;
		}

		protected virtual void SetInsertColumns(Columns.MySqlInsertColumnCollection columns)
		{
			if (this.columns != columns)
			{
				this.columns = columns;
				this.Changed = true;
			}
		}

		protected override void SetSqlContainer(ISqlContainer container)
		{
			base.SetSqlContainer(container);

			// The site is read after the base call, which sets the container it comes from.
			ISqlSite site = this.GetSqlSite();
			if (site != null && site.Container is IBroadcastSqlContainerChanged)
			{
				(site.Container as IBroadcastSqlContainerChanged).SqlComponentChanged
					+= new SqlComponentChangedEventHandler(MySqlInsertValues_SqlComponentChanged);
			}
		}

		protected override bool ComponentSqlBuilder()
		{
			bool ret = false;

			// Either flag forces a rebuild; the columns' own Changed flag is read here but not
			// cleared.
			if (this.Changed || this.columns.Changed)
			{
				this.textMap.Clear();
				this.valueList.Clear();
				this.valuePars.Clear();

				// With no columns nothing is registered and false is returned, yet Changed is
				// still cleared below.
				if (this.columns.Count > 0)
				{
					ISqlContainer container = this.GetSqlContainer();
					SqlTextBuilder valueBuilder = new SqlTextBuilder(",");
					CommandData cmdData = null;
					foreach (Columns.MySqlInsertColumn column in this.columns.Items)
					{
						cmdData = this.BuildValues(column);
						this.textMap.Add(column, cmdData);
					}
					foreach (CommandData valueData in this.textMap.Values)
					{
						// Empty texts are skipped to avoid stray separators; texts "a", "" and "b"
						// give "a,b".
						if (!string.IsNullOrEmpty(valueData.SqlText))
						{
							valueBuilder.Add(valueData.SqlText);
						}
						if (valueData.Parameters != null)
						{
							this.valuePars.AddRange(valueData.Parameters);
						}
					}
					// The keyword, both parentheses and the joined values are added as separate
					// pieces of the default SqlTextBuilder.
					this.valueList.Add("VALUES");
					this.valueList.Add("(");
					this.valueList.Add(valueBuilder.ToString());
					this.valueList.Add(")");
					if (container != null)
					{
						container.RegisterSql(this, this.valueList.ToString());
						container.RegisterParameter(this, this.valuePars.ToArray());
					}

					ret = true;
				}

				this.Changed = false;
			}
			else
			{
				ret = true;
			}

			return ret;
		}

		protected virtual void InitInstance()
		{
			this.valueList = new SqlTextBuilder();
			this.valuePars = new ParameterCollection();
			this.textMap = new Dictionary<ISqlComponent, CommandData>();
		}

		private void MySqlInsertValues_SqlComponentChanged(ISqlContainer sender,
			SqlComponentChangedEventArgs e)
		{
			// Any insert column collection reported by the container marks this component Changed,
			// not only its own collection.
			if (e != null && e.SqlComponent is Columns.MySqlInsertColumnCollection)
			{
				this.Changed = true;
			}
		}
	}
}
