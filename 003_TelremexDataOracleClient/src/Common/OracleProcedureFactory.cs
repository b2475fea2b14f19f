using Telremex.Data.Common;

namespace Telremex.Data.OracleClient.Common {
    /// <summary>
    /// 数据库(Oracle)存储过程工厂
    /// </summary>
    public class OracleProcedureFactory : ProcedureFactory {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OracleProcedureFactory() {
        }
    }
}
