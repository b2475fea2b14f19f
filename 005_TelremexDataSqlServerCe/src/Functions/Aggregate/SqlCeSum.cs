namespace Telremex.Data.SqlServerCe.Functions.Aggregate {
    using System.Data.SqlServerCe;
    using Telremex.Data;
    using Telremex.Data.SqlServerCe.Tables;

	/// <summary>
	/// Represents a SqlServerCe Aggregate original SUM function.
	/// </summary>
	public sealed class SqlCeSum : SqlCeAggregateFunction {
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="param">Indicate the first parameter of the function.</param>
		/// <param name="tables">Indicate the tables the function refers to.</param>
		/// <param name="container">Indicate the container of the function.</param>
		public SqlCeSum(Column param, SqlCeSelectTableCollection tables, ISqlContainer container) : base("SUM", param, tables, container) {}
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="param">Indicate the first parameter of the function.</param>
		/// <param name="container">Indicate the container of the function.</param>
		public SqlCeSum(object param, ISqlContainer container) : base("SUM", param, container) {}
	}
}
