namespace Telremex.Data.Common
{
	using System;

	/// <summary>
	/// SQL compare operator component.
	/// </summary>
	public class CompareOperatorComponent : SqlComponentBase
	{
		#region fields
		/// <summary>
		/// Starts as Equal, so the constructor's SetCompareOperator with Equal sees no change and
		/// leaves Changed untouched.
		/// </summary>
		private CompareOperator	_operator = CompareOperator.Equal;
		/// <summary>
		/// Cleared whenever the operator changes and filled again on the next build.
		/// </summary>
		private	string			_opText = string.Empty;
		#endregion

		#region public properties
		/// <summary>
		/// Gets or sets the compare operator.
		/// </summary>
		public CompareOperator Operator
		{
			get	{	return this.GetCompareOperator();	}
			set	
			{
				// A change to the operator marks the component changed, so the next build emits
				// the new symbol.
				this.SetCompareOperator(value);
			}
		}
		#endregion

		#region constructors
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		/// <param name="value">Specify the compare operator</param>
		/// <param name="container">Specify host container.</param>
		public CompareOperatorComponent(CompareOperator value, 
			ISqlContainer container)
		{
			// Set attribute.
			this.SetSqlContainer(container);
			// The container is set first so the later build can register its text.
			this.SetCompareOperator(value);
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Build the SQL statement.
		/// </summary>
		/// <returns>Return true is builded successfully; otherwise returns
		/// false</returns>
		protected override bool ComponentSqlBuilder()
		{
			// Initialize output
			bool	output = false;

			// Build sql text and parameters.
			if(this.Changed)
			{
				// Get sql container.
				ISqlContainer	container = this.GetSqlContainer();

				// Build sql text.
				switch(this._operator)
				{
					// ">".
					case CompareOperator.Greater:
						// Each enum value maps to a single SQL comparison symbol.
						this._opText = ">";
						break;

					// ">=",
					case CompareOperator.GreaterOrEqual:
						this._opText = ">=";
						break;

					// "<",
					case CompareOperator.Less:
						this._opText = "<";
						break;

					// "<=",
					case CompareOperator.LessOrEqual:
						this._opText = "<=";
						break;
		
					// "<>",
					case CompareOperator.NotEqual:
						this._opText = "<>";
						break;

					// "=", 
					case CompareOperator.Equal:
						this._opText = "=";
						break;

						// Unrecognized operator.
					default:
						// An enum value outside the six known ones throws here, before anything is
						// registered and before Changed is reset.
						throw new ArgumentException(
							string.Format(Resource.UnrecoginizedValue,
							this.Operator));
				}

				// Register sql and parmaeters.
				if(container != null)
				{
					// An operator carries no parameters, so a null array is registered.
					container.RegisterSql(this, this._opText);
					container.RegisterParameter(this, null);
				}

				// Reset the changed flag.
				this.Changed = false;

				// Reset output.
				output = true;
			}
			else
			{
				// Reset output.
				output = true;
			}

			// Return build result.
			return output;
		}
		/// <summary>
		/// Get the compare opeartor.
		/// </summary>
		/// <returns>Return the compare operator.</returns>
		protected virtual CompareOperator GetCompareOperator()
		{
			// Returns the stored enum even if the text has not been built yet.
			return this._operator;
		}
		/// <summary>
		/// Set the compare operator.
		/// </summary>
		/// <param name="value">Compare operator.</param>
		protected virtual void SetCompareOperator(CompareOperator value)
		{
			// Is compare operator changed?
			if(!this._operator.Equals(value))
			{
				// Only a real change clears the cached text and marks the component changed, so
				// setting the same value twice causes no rebuild.
				this._operator = value;
				this._opText = string.Empty;
				this.Changed = true;
			}
		}
		#endregion
	}
}
