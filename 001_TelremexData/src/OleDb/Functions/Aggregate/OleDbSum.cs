/*
 * Builds a SUM aggregate by handing the name "SUM" to OleDbAggregateFunction, either with a column
 * and the tables it is drawn from or with any object argument, plus the SQL container used to
 * build it.
 */
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Functions.Aggregate
{
    /// <summary>
    /// Sealed and made only of two constructors, so everything else about the SUM call comes from
    /// the base class.
    /// </summary>
    public sealed class OleDbSum : OleDbAggregateFunction
    {
        /// <summary>
        /// 构造Telremex.Data.OleDb.Functions.Aggregate.OleDbSum类的实例
        /// </summary>
        /// <param name="param">用于SUM函数的列</param>
        /// <param name="tables">用于SUM函数所引自的表名</param>
        /// <param name="container">SQL创建器</param>
        public OleDbSum(Column param, OleDbSelectTableCollection tables, ISqlContainer container)
            : base("SUM", param, tables, container)
        {

        }

        /// <summary>
        /// 构造Telremex.Data.OleDb.Functions.Aggregate.OleDbSum类的实例
        /// </summary>
        /// <param name="param">用于SUM函数的对象</param>
        /// <param name="container">SQL创建器</param>
        public OleDbSum(object param, ISqlContainer container)
            : base("SUM", param, container)
        {

        }
    }
}
