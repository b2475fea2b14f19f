namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// SqlClient AVG函数类。
    /// </summary>
    public sealed class SqlAvg : SqlAggregateFunction
    {
        #region 构造函数

        /// <summary>
        /// 初始化 SqlAvg 类的新实例。
        /// </summary>
        /// <param name="param">一个实参。</param>
        /// <param name="tables">一个数据表对象集合。</param>
        /// <param name="container">一个SQL容器。</param>
        public SqlAvg(Column param, SqlSelectTableCollection tables, ISqlContainer container)
            : base("AVG", param, tables, container)
        {
        }

        /// <summary>
        /// 初始化 SqlAvg 类的新实例。
        /// </summary>
        /// <param name="param">一个实参。</param>
        /// <param name="container">一个SQL容器。</param>
        public SqlAvg(object param, ISqlContainer container)
            : base("AVG", param, container)
        {
        }
        #endregion
    }
}
