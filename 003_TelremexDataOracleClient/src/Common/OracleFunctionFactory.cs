using Telremex.Data.Common;

namespace Telremex.Data.OracleClient.Common {
    /// <summary>
    /// 数据库(Oracle)函数工厂
    /// </summary>
    public class OracleFunctionFactory : FunctionFactory {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OracleFunctionFactory() {
        }
    }
}
