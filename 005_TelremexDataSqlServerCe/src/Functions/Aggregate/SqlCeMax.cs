/*
 * Supplies the MAX aggregate for SQL Server CE. It hands the function name to
 * SqlCeAggregateFunction, taking either a column with its select tables or any other argument.
 */
using System;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Functions.Aggregate
{
	#region Max Aggregate Function Class

	public sealed class SqlCeMax : SqlCeAggregateFunction
	{
		#region Class And Instance Construction And Destruction

		public SqlCeMax( Column param, SqlCeSelectTableCollection tables, ISqlContainer container )
			: base( "MAX", param, tables, container )
		{
		}

		public SqlCeMax( Object param, ISqlContainer container )
			: base( "MAX", param, container )
		{
		}

		#endregion
	}

	#endregion
}
