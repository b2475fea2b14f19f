using System;

namespace Telremex.Data
{
    /// <summary>
    /// 数据实体特性基类。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public class DataEntityAttribute : Attribute
    {
        #region Properties ...

        /// <summary>
        /// 获取或设置数据实体名称。
        /// </summary>
        public string Name { get; protected set; } = string.Empty;

        /// <summary>
        /// 获取或设置数据库连接名称。
        /// <remarks>
        /// 数据库连接名称和数据库连接字符串必须同时声明。
        /// </remarks>
        /// </summary>
        public string ConnectionName { get; set; } = string.Empty;

        /// <summary>
        /// 获取或设置数据库连接字符串。
        /// <remarks>
        /// 数据库连接名称和数据库连接字符串必须同时声明。
        /// </remarks>
        /// </summary>
        public string ConnectionString { get; set; } = string.Empty;

        #endregion
    }
}
