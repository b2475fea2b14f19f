using System;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Attributes
{
    /// <summary>
    /// 表示声明标量值类型数据库存储函数的特性。
    /// <remarks>
    /// 特性是通过系统提供的元数据机制将元数据添加到程序实体（如类和方法）中的一种方式。
    /// 本类生成的实例用于在基于 .NET Framework 基类库中 ADO.NET SQL Server 数据
    /// 提供程序类型（System.Data.SqlClient）的数据实体中声明标量值类型数据库存储函数。
    /// </remarks>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public sealed class SqlScalarUserDefinedFunctionAttribute : FunctionAttribute
    {
        #region Properties ...

        /// <summary>
        /// 获取数据存储函数所属的数据库方案架构的名称。
        /// </summary>
        public string SchemaName { get; } = string.Empty;

        #endregion

        #region Constructions and Destructor ...

        /// <summary>
        /// 初始化 <see cref="SqlScalarUserDefinedFunctionAttribute"/> 类的新实例。
        /// </summary>
        /// <param name="schemaName">声明的数据存储函数所属的数据库方案架构的名称。</param>
        /// <param name="functionName">声明的数据存储函数名称。</param>
        public SqlScalarUserDefinedFunctionAttribute(string schemaName, string functionName)
            : base(functionName, Telremex.Data.FunctionType.Scalar)
        {
            // The base call always passes FunctionType.Scalar, so this attribute can only declare
            // a scalar function; a null schema replaces the empty-string default.
            SchemaName = schemaName;
        }

        #endregion
    }
}
