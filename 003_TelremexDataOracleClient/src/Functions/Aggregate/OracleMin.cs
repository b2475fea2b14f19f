using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions.Aggregate
{
    /// <summary>
    ///Oracle数据库的最小值聚合函数类。
    /// </summary>
    public sealed class OracleMin : OracleAggregateFunction
    {
        /// <summary>
        /// 构造一个新的OracleMin的实例。
        /// </summary>
        /// <param name="param">用于汇总的列。</param>
        /// <param name="tables">SELECT语句中使用的表的集合。</param>
        /// <param name="container">SQL语句的容器。</param>
        public OracleMin(Column param, OracleSelectTableCollection tables, ISqlContainer container)
            : base("MIN", param, tables, container)
        {
        }

        /// <summary>
        /// 构造一个新的OracleMin的实例。
        /// </summary>
        /// <param name="param">用于汇总的参数。</param>
        /// <param name="container">SQL语句的容器。</param>
        public OracleMin(object param, ISqlContainer container)
            : base("MIN", param, container)
        {
        }
    }
}
