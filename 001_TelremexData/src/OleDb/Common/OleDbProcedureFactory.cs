using System;
using Telremex.Data.Common;
using System.Data.OleDb;

namespace Telremex.Data.OleDb.Common
{
    /// <summary>
    /// OleDb 数据存储过程工厂类。
    /// </summary>
    public class OleDbProcedureFactory : ProcedureFactory
    {
        /// <summary>
        /// 确定指定的存储过程类型是否受支持。
        /// </summary>
        /// <param name="procedure">存储过程类型。</param>
        /// <returns>如果此数据存储支持指定的存储过程类型为 true；否则，为 false。</returns>
        public override bool IsSupported(object procedure)
        {
            return false;
        }

        /// <summary>
        /// 确定指定的存储过程类型是否受支持。
        /// </summary>
        /// <param name="procType">存储过程类型。</param>
        /// <returns>如果此数据存储支持指定的存储过程类型为 true；否则，为 false。</returns>
        public override bool IsSupported(Type procType)
        {
            return false;
        }
    }
}
