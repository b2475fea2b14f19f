using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
	/// <summary>
	/// Target table of an OLE DB insert statement.
	/// </summary>
	public class OleDbInsertTable : TableComponent
	{
		#region public proiperties
		/// <summary>
		/// Gets the column schema component collection.
		/// </summary>
		public OleDbInsertColumnSchema Columns
		{
			// Null if the column schema is not an OleDbInsertColumnSchema.
			get	{	return this.GetColumnSchema() as OleDbInsertColumnSchema;	}
		}
		/// <summary>
		/// Gets the formatted table name.
		/// </summary>
		internal string TableName
		{
			// The insert statement reads the name here; subclasses can change the formatting by
			// overriding GetTableName.
			get	{	return this.GetTableName();	}
		}
		#endregion
		#region constructors
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		/// <param name="tableSchema">Data schema object.</param>
		/// <param name="container">A <see cref="ISqlContainer"/>object.</param>
		protected internal OleDbInsertTable(object tableSchema, 
			ISqlContainer container) : base(tableSchema, container)
		{
		}
		#endregion

		#region protected methods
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

				// Register sql.
				if(container != null)
				{
					// Only the table name is registered, with no parameters, because an insert
					// target has no values of its own.
					container.RegisterSql(this, this.TableName);
				}

				// Reset the output.
				output = true;

				// Reset the changed flag.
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
		/// Gets the data factory object.
		/// </summary>
		/// <returns>Returns the data factory object</returns>
		protected OleDbDataFactory GetDataFactory()
		{
			// Hides any base member of the same name rather than overriding it, so callers typed
			// as the base do not reach it.
			return OleDbDataFactory.Instance;
		}
		/// <summary>
		/// Gets the column schema component.
		/// </summary>
		/// <param name="schema">Column schemas.</param>
		/// <returns>Returns a column schema component.</returns>
		protected override ColumnSchema CreateColumnSchema(
			Column[] schema, TableComponent table)
		{
			// Create column schema component.
			return new OleDbInsertColumnSchema(schema, 
				table as OleDbInsertTable);
		}
		/// <summary>
		/// Gets the formatted table name.
		/// </summary>
		/// <returns>Returns the table name.</returns>
		internal virtual string GetTableName()
		{
			// Returns the name unchanged; an override can add quoting or qualification.
			return this.Name;
		}
		#endregion
	}
}
