/*
 * Builds a SUM aggregate by handing the fixed name "SUM" and its argument to the aggregate base.
 */
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Functions.Aggregate
{
	public sealed class MySqlSum : MySqlAggregateFunction
	{
		public MySqlSum(object param, ISqlContainer container)
			: base("SUM", param, container)
		{
		}

		/// <summary>
		/// The column overload also passes the table collection on to the base.
		/// </summary>
		public MySqlSum(Column param, MySqlSelectTableCollection tables, ISqlContainer container)
			: base("SUM", param, tables, container)
		{
		}
	}
}
