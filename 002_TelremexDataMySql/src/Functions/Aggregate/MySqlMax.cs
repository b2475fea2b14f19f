/*
 * Builds the MAX aggregate by passing "MAX" to MySqlAggregateFunction, either for a Column with
 * its select tables or for any other object.
 */
using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Functions.Aggregate
{
	public sealed class MySqlMax : MySqlAggregateFunction
	{
		public MySqlMax(Column param, MySqlSelectTableCollection tables,
			ISqlContainer container) : base("MAX", param, tables, container)
		{
		}

		public MySqlMax(object param, ISqlContainer container) :
			base("MAX", param, container)
		{
		}
	}
}
