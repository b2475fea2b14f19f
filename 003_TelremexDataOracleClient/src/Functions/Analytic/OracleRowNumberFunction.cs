using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.Analytic
{
	/// <summary>
	/// OracleRowNumberFunction is used to create ROW_NUMBER() funciton for Oracle Database.
	/// </summary>
	public sealed class OracleRowNumberFunction : OracleAnalyticFunction
	{
		#region Constructor

		#region Public Constructor

		/// <summary>
		/// Construct a OracleRowNumberFunction object with specified table collection and sql container.
		/// </summary>
		/// <param name="tables">table collection</param>
		/// <param name="container">sql container object</param>
		public OracleRowNumberFunction(OracleSelectTableCollection tables, ISqlContainer container)
			: base("ROW_NUMBER", tables, container)
		{
		}

		#endregion

		#endregion
	}
}
