namespace Telremex.Data.SqlServerCe.Columns {
    using Telremex.Data;
    using Telremex.Data.SqlServerCe.Tables;
	
	/// <summary>
	/// Represents an All (*) select column for a SqlServerCe select statement.
	/// </summary>
	public sealed class SqlCeSelectAll : SqlCeSelectColumn {
		private SqlCeSelectColumnCollection columnCollections;
		
		/// <summary>
		/// An instance of SqlCeSelectColumnCollection representing a collection of child columns
		/// </summary>
		protected SqlCeSelectColumnCollection ColumnCollections { get { return this.columnCollections; } }

		/// <summary>
		/// Only the constructor calls OnTableChanged, so the column list reflects the table given
		/// at construction and is not refreshed if the table changes later.
		/// </summary>
		internal SqlCeSelectAll(SqlCeSelectTable table, ISqlContainer container) : base(new Column("*", System.Data.DbType.Object), table, container) {
			this.OnTableChanged();
		}
		
		/// <summary>
		/// Sets the container from where the controller is called.
		/// </summary>
		/// <param name="container">Indicates the container that calls the controller.</param>
		protected override void SetSqlContainer(ISqlContainer container) {
			base.SetSqlContainer(container);
			// The column list is read from the container, so it stays null unless the container is
			// a SqlCeSelectColumnCollection.
			this.columnCollections = this.GetSqlContainer() as SqlCeSelectColumnCollection;
		}
		
		/// <summary>
		/// Builds the SQL string for the component.
		/// </summary>
		protected override bool ComponentSqlBuilder() {
			bool flag = false;
			
			// Registration with the container happens once per change, and the build always
			// reports success, whether or not anything changed.
			if (this.Changed) {
				ISqlContainer container = this.GetSqlContainer();
				if (container != null) container.RegisterSql(this, this.Name);
				flag = true;
				this.Changed = false;
			} else {
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		protected override void InitInstance() {
			base.InitInstance();
			this.SetName("*");
		}

		private void OnTableChanged() {
			if (this.ColumnCollections != null) {
				// With no table, the list is rebuilt from the schema columns of every table in the
				// collection.
				if (this.Table == null) {
					this.ColumnCollections.Clear();
					
					foreach (SqlCeSelectTable table in this.ColumnCollections.Tables) {
						this.ColumnCollections.AddRange(table.Columns.Schema);
					}
				} else {
					// With a table, the schema of this column is taken out of the list and
					// replaced by all columns of that table.
					this.ColumnCollections.Remove(this.ColumnSchema);
					this.ColumnCollections.AddRange(this.Table.Columns.Schema);
				}
			}
		}
	}
}
