using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Telremex.Data;

namespace Telremex.Data.SqlClient
{
    #region SqlClientSqlObjectException

    /// <summary>
    /// SqlClient 异常构造器
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class SqlClientSqlObjectException : SqlObjectException
    {
        #region Constructor

        /// <summary>
        /// 构造器
        /// </summary>
        public SqlClientSqlObjectException()
            : base()
		{ 
            // 此构造函数不执行操作
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="message">错误信息</param>
        public SqlClientSqlObjectException(string message)
            : base(message)
		{ 
            // 此构造函数只能将异常消息传递给基类构造函数
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="info">序列化信息</param>
        /// <param name="context">数据流环境</param>
        protected SqlClientSqlObjectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{ 
            // 由序列化处理默认的可序列化基，中间为可序列化类
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="message">错误信息</param>
        /// <param name="innerException">异常对象</param>
        public SqlClientSqlObjectException(string message, Exception innerException)
            : base(message, innerException)
		{
            // 此构造函数只能将异常消息传递给基类构造函数
        }

        #endregion
    }

    #endregion

    #region SqlSum

    /// <summary>
    /// Sql Server 之 SUM 聚合函数
    /// </summary>
    public sealed class SqlSum : SqlAggregateFunction
    {
        #region Constructor

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="param">参数</param>
        /// <param name="tables">Table 对象容器</param>
        /// <param name="container">SqlContainer 对象</param>
        public SqlSum(Column param, SqlSelectTableCollection tables, ISqlContainer container)
            : base("SUM", param, tables, container)
        {
            // Both SUM constructors only pass the function name and arguments to the base
            // aggregate; all SQL generation is inherited.
            return;
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="param">参数</param>
        /// <param name="container">SqlContainer 对象</param>
        public SqlSum(object param, ISqlContainer container)
            : base("SUM", param, container)
        {
            // This overload takes an arbitrary argument instead of a schema column, so no table
            // collection is passed to resolve it.
            return;
        }

        #endregion
    }

    #endregion
}
