using Telremex.Data;
using Telremex.Data.Common;
using SqlCeOp = Telremex.Data.SqlServerCe.Options;

namespace Telremex.Data.SqlServerCe.Common
{
	/// <summary>
	/// Table factory of SQL Server Compact. (Its MakeInsertInto/MakeUpdateExpression overrides named
	/// hooks the core TableFactory no longer has; statements run through SqlCeInsertInto/SqlCeUpdate.)
	/// </summary>
	public class SqlCeTableFactory : TableFactory
	{
	}
}
