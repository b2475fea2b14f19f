using System;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Attributes
{
    /// <summary>
    /// 表示声明数据库存储过程的特性。
    /// <remarks>
    /// 特性是通过系统提供的元数据机制将元数据添加到程序实体（如类和方法）中的一种方式。
    /// 本类生成的实例用于在基于 .NET Framework 基类库中 ADO.NET SQL Server 数据
    /// 提供程序类型（System.Data.SqlClient）的数据实体中声明数据库存储过程。
    /// </remarks>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public sealed class SqlUserDefinedProcedureAttribute : ProcedureAttribute
    {
        #region Properties ...

        /// <summary>
        /// 获取数据存储过程所属的数据库方案架构的名称。
        /// </summary>
        public string SchemaName { get; } = string.Empty;

        #endregion

        #region Constructions and Destructor ...

        /// <summary>
        /// 初始化 <see cref="SqlUserDefinedProcedureAttribute"/> 类的新实例。
        /// </summary>
        /// <param name="schemaName">声明的数据存储过程所属的数据库方案架构的名称。</param>
        /// <param name="procedureName">声明的数据存储过程名称。</param>
        public SqlUserDefinedProcedureAttribute(string schemaName, string procedureName)
            : base(procedureName)
        {
            // SchemaName is get-only and set here once, so a schema given as null replaces the
            // empty-string default and stays null for the life of the attribute.
            SchemaName = schemaName;
        }

        #endregion
    }
}
