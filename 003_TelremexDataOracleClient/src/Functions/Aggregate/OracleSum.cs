using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.Aggregate {
	#region OracleSum class
	/// <summary>
	/// Provides an aggregate sql function that returns the sum of the numeric column
	/// values.
	/// </summary>
	public sealed class OracleSum : OracleAggregateFunction {
		#region Constructors
		/// <summary>
		/// Creates a new OracleSum instance.
		/// </summary>
		/// <param name="param">The text-mode function parameter.</param>
		/// <param name="tables">The collection of OracleSelectTable objects.</param>
		/// <param name="container">The parent ISqlContainer object.</param>
		public OracleSum(Column param, OracleSelectTableCollection tables, ISqlContainer container)
			: base("SUM", param, tables, container) {
		}
		/// <summary>
		/// Creates a new OracleSum instance.
		/// </summary>
		/// <param name="param">Either a literal built-in data type or a Column.</param>
		/// <param name="container">The parent ISqlContainer object.</param>
		public OracleSum(object param, ISqlContainer container)
			: base("SUM", param, container) {
		}
		#endregion Constructors
	}
	#endregion OracleSum class
}
