using System.Diagnostics.CodeAnalysis;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    ///   MAX 用于计算指定组中的值的最大值
    /// </summary>
    /// <remarks>
    ///   使用 MAX() 函数，格式为：MAX([ALL | DISTINCT] expression)
    /// </remarks>
    public sealed class SqlMax : SqlAggregateFunction
    {
        #region  构造函数

        /// <summary>
        ///   初始化参数和函数名称为 MAX 的 <see cref = "SqlMax" /> 类的新实例
        /// </summary>
        /// <param name = "param">
        ///   作为参数的列
        /// </param>
        /// <param name = "tables">
        ///   引用的表或视图的集合
        /// </param>
        /// <param name = "container">
        ///   SQL 容器的一个实例，用作此组件所属的查询容器
        /// </param>
        /// <exception cref = "System.ArgumentNullException">
        ///   <paramref name = "param" /> 或 <paramref name = "container" /> 为空引用。
        /// </exception>
        public SqlMax(Column param, SqlSelectTableCollection tables, ISqlContainer container)
            : base("MAX", param, tables, container)
        {          
        }

        /// <summary>
        ///   初始化参数和函数名称为 MAX 的 <see cref = "SqlMax" /> 类的新实例
        /// </summary>
        /// <param name = "param">
        ///   作为参数的列
        /// </param>
        /// <param name = "container">
        ///   SQL 容器的一个实例，用作此组件所属的查询容器
        /// </param>
        /// <exception cref = "System.ArgumentNullException">
        ///   <paramref name = "param" />
        ///   为空引用。
        ///   <para />
        ///   <paramref name = "container" />
        ///   为空引用。
        /// </exception>
        public SqlMax(object param, ISqlContainer container)
            : base("MAX", param, container)
        { 
            
        }

        #endregion
    }
}
