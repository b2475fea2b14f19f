/*
 * Holds free SQL text and a parameter collection, and passes both to its container when a build
 * runs while the text has changed. The setter marks a change only when the text really differs, so
 * rebuilding with unchanged text registers nothing.
 */
namespace Telremex.Data.Common
{
	/// <summary>
	/// SQL computing component.
	/// </summary>
	public sealed class SqlComponent : SqlComponentBase
	{
		/// <summary>
		/// Get or set the SQL command text.
		/// </summary>
		public string SqlText
		{
			get
			{
				return this.sqlText;
			}
			set
			{
				this.CheckChanged(value);
			}
		}

		/// <summary>
		/// Get the collection of SQL parameters.
		/// </summary>
		public ParameterCollection Parameters
		{
			get
			{
				return this.parameterCollection;
			}
		}

		private string sqlText = string.Empty;

		private ParameterCollection parameterCollection = new ParameterCollection();

		#region Constructors
		public SqlComponent(ISqlContainer container, string sqlText)
		{
			// Assigned before the container is set, through the change check: passing an empty
			// string matches the initial value and leaves Changed as the base class set it.
			this.SqlText = sqlText;
			this.SetSqlContainer(container);
		}
		#endregion

		protected override bool ComponentSqlBuilder()
		{
			bool isDone = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();

				if (container != null)
				{
					container.RegisterSql(this, this.sqlText);
					// The parameters are registered together with the text, so a build after a
					// text change resubmits the current collection.
					container.RegisterParameter(this, this.parameterCollection.ToArray());
				}

				isDone = true;
				this.Changed = false;
			}
			else
			{
				isDone = true;
			}

			return isDone;
		}

		private void CheckChanged(string value)
		{
			// Uses string equality, so assigning "SELECT 1" twice sets Changed once and stops the
			// second build from registering again.
			if (this.sqlText != value)
			{
				this.sqlText = value;
				this.Changed = true;
			}
		}
	}
}
