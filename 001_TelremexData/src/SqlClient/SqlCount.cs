/*
 * Defines the COUNT aggregate by passing its function name to the base, with either a column and
 * its tables or a plain object.
 */
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
	public sealed class SqlCount: SqlAggregateFunction
	{
		public SqlCount(Column param, SqlSelectTableCollection tables, ISqlContainer container)
			: base("COUNT", param, tables, container)
		{
		}
		public SqlCount(object param, ISqlContainer container)
			: base("COUNT", param, container)
		{
		}
	}
}
