/*
 * MySQL variant of ProcedureFactory that adds nothing to the base type.
 */
namespace Telremex.Data.MySql.Common
{
	using Telremex.Data.Common;

	public class MySqlProcedureFactory : ProcedureFactory
	{
		public MySqlProcedureFactory()
		{
		}
	}
}
