/*
 * Builds the MIN aggregate by passing "MIN" to MySqlAggregateFunction, either for a Column with
 * its select tables or for any other object.
 */
using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Functions.Aggregate
{
	public sealed class MySqlMin : MySqlAggregateFunction
	{
		public MySqlMin(Column param, MySqlSelectTableCollection tables,
			ISqlContainer container) : base("MIN", param, tables, container)
		{
		}

		public MySqlMin(object param, ISqlContainer container) :
			base("MIN", param, container)
		{
		}
	}
}
