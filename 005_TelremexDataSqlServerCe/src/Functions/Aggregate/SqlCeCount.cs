/*
 * Supplies the COUNT aggregate for SQL Server CE by passing its function name to
 * SqlCeAggregateFunction, either for a column resolved against select tables or for an arbitrary
 * argument.
 */
using System;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Functions.Aggregate
{
	#region Count Aggregate Function Class

	public sealed class SqlCeCount : SqlCeAggregateFunction
	{
		#region Class And Instance Construction And Destruction

		public SqlCeCount( Column param, SqlCeSelectTableCollection tables, ISqlContainer container )
			: base( "COUNT", param, tables, container )
		{
		}

		public SqlCeCount( Object param, ISqlContainer container )
			: base( "COUNT", param, container )
		{
		}

		#endregion
	}

	#endregion
}
