/*
 * Supplies the MIN aggregate for SQL Server CE. The base SqlCeAggregateFunction receives the
 * function name, with either a column and select tables or a plain argument object.
 */
using System;
using Telremex.Data.SqlServerCe.Tables;


namespace Telremex.Data.SqlServerCe.Functions.Aggregate
{
	#region Min Aggregate Function Class

	public sealed class SqlCeMin : SqlCeAggregateFunction
	{
		#region Class And Instance Construction And Destruction

		public SqlCeMin( Column param, SqlCeSelectTableCollection tables, ISqlContainer container )
			: base( "MIN", param, tables, container )
		{
		}

		public SqlCeMin( Object param, ISqlContainer container )
			: base( "MIN", param, container )
		{
		}

		#endregion
	}

	#endregion
}
