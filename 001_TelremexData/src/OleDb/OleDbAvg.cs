using System.Diagnostics.CodeAnalysis;
using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    /// <summary>
    ///   AVG 用于计算指定组中的值的算术平均值
    /// </summary>
    /// <remarks>
    ///   使用 AVG() 函数，格式为：AVG([ALL | DISTINCT] expression)
    /// </remarks>
    public sealed class OleDbAvg : OleDbAggregateFunction
    {
        #region  构造函数

        /// <summary>
        ///   初始化参数和函数名称为 AVG 的 <see cref = "OleDbAvg" /> 类的新实例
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
        public OleDbAvg(Column param, OleDbSelectTableCollection tables, ISqlContainer container)
            : base("AVG", param, tables, container)
        {          
        }

        /// <summary>
        ///   初始化参数和函数名称为 AVG 的 <see cref = "OleDbAvg" /> 类的新实例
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
        public OleDbAvg(object param, ISqlContainer container)
            : base("AVG", param, container)
        { 
            
        }

        #endregion
    }
}
