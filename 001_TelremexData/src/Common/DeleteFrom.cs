using System.ComponentModel;

namespace Telremex.Data.Common
{
	/// <summary>
	/// Represents a SQL DELETE statement that can be executed against a database.
	/// </summary>
	public abstract class DeleteFrom : SqlComponentContainerBase, IDeleteFrom
	{
		#region Variables

		private string connectionString = string.Empty;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the table definition associated with this DELETE statement.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TableComponent Table
		{
			get { return this.GetTableComponent(); }
		}

		/// <summary>
		/// Gets the WHERE clause associated with this DELETE statement.
		/// </summary>
		public Where Where
		{
			get { return this.GetWhere(); }
		}

		/// <summary>
		/// Gets or sets the connection string used to execute this DELETE statement.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string ConnectionString
		{
			get { return this.GetConnectionString(); }
			set { this.SetConnectionString(value); }
		}

		#endregion

		#region Constructors

		public DeleteFrom()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// An unset value (null or empty) falls back to the table's connection string, and the
		/// first non-empty one found is cached in the field. Later changes to the table's string
		/// are not picked up until this one is set back to null or empty. With no table, or a table
		/// without a string, the stored value is returned as is.
		/// </summary>
		protected virtual string GetConnectionString()
		{
			if (string.IsNullOrEmpty(this.connectionString))
			{
				TableComponent table = this.GetTableComponent();

				if (table != null && !string.IsNullOrEmpty(table.MappedConnectionString))
				{
					this.connectionString = table.MappedConnectionString;
				}
			}

			return this.connectionString;
		}

		/// <summary>
		/// Setting null or an empty string turns the table fallback back on at the next read.
		/// </summary>
		protected virtual void SetConnectionString(string value)
		{
			this.connectionString = value;
		}

		#endregion

		#region IDeleteFrom Interface

		/// <summary>
		/// Gets the table definition associated with this DELETE statement.
		/// </summary>
		ITableComponent IDeleteFrom.Table
		{
			get { return this.GetTableComponent(); }
		}

		/// <summary>
		/// Gets the WHERE clause associated with this DELETE statement.
		/// </summary>
		IWhere IDeleteFrom.Where
		{
			get { return this.GetWhere(); }
		}

		#endregion

		#region ISqlMapper Interface

		/// <summary>
		/// Gets the type of database the associated connection is going to.
		/// </summary>
		ProviderName ISqlMapper.ProviderName
		{
			get { return this.GetProviderName(); }
		}

		/// <summary>
		/// Gets or sets the provider version of the database this mapper is attempting to map to.
		/// </summary>
		object ISqlMapper.ProviderVersion
		{
			get { return this.GetProviderVersion(); }
			set { this.SetProviderVersion(value); }
		}

		/// <summary>
		/// Gets or sets the connection string used to execute the associated command.
		/// </summary>
		string ISqlMapper.ConnectionString
		{
			// Shares the field and the table fallback with the public ConnectionString property.
			get { return this.GetConnectionString(); }
			set { this.SetConnectionString(value); }
		}

		protected abstract bool MapperSqlBuilder();

		#endregion

		#region Abstract Methods

		protected abstract ProviderName GetProviderName();
		protected abstract object GetProviderVersion();

		protected abstract TableComponent GetTableComponent();
		protected abstract Where GetWhere();

		protected abstract void SetProviderVersion(object value);

		#endregion

		#region Public Methods

		/// <summary>
		/// Executes the DELETE statement and returns the number of rows affected.
		/// </summary>
		/// <returns>Returns the number of rows affacted.</returns>
		public abstract int Execute();

		#endregion
	}
}
