using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Functions.Aggregate
{
    ///<summary>Sql Server聚合函数AVG。</summary>
    public sealed class SqlAvg : SqlAggregateFunction
    {
        ///<summary>
        ///初始化Sql Server聚合函数AVG的新实例，指定列、表列表和容器。
        ///</summary>
        ///<param name="param">参数，列。</param>
        ///<param name="tables">表列表。</param>
        ///<param name="container">容器。</param>
        public SqlAvg(Column param,
                      Tables.SqlSelectTableCollection tables,
                      ISqlContainer container)
            : base("AVG", param, tables, container)
        {
            
        }

        ///<summary>
        ///初始化Sql Server聚合函数AVG的新实例，指定参数和容器。
        ///</summary>
        ///<param name="param">参数。</param>
        ///<param name="container">容器。</param>
        public SqlAvg(object param, ISqlContainer container)
            : base("AVG", param, container)
        {
            
        }  
    }
}
