/*
 * Routes inserts and updates to their SQL Server CE forms, which execute themselves against the
 * container; any other statement object falls back to the base factory.
 */
using Telremex.Data;
using Telremex.Data.Common;
using SqlCeOp = Telremex.Data.SqlServerCe.Options;

namespace Telremex.Data.SqlServerCe.Common
{
	public class SqlCeTableFactory : TableFactory
	{
		#region 重载的制造 InsertInto 语法块的方法

		internal override int Insert(InsertInto ins, object container)
		{
			// A null statement fails this type test, so it reaches the base method too.
			if (ins is SqlCeInsertInto)
			{
				return ((SqlCeInsertInto)ins).Execute(container);
			}

			return base.Insert(ins, container);
		}

		#endregion

		#region 重载的制造 Update 语法块的方法

		internal override int Update(Update upd, object container)
		{
			if (upd is SqlCeUpdate)
			{
				return ((SqlCeUpdate)upd).Execute(container);
			}

			return base.Update(upd, container);
		}

		#endregion
	}
}
