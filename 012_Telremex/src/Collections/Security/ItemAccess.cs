using System;

namespace Telremex.Collections.Security
{
    /// <summary>
    /// 支持按位“或”组合的访问权限。
    /// </summary>
    [Flags]
    public enum ItemAccess : uint
    {
        /// <summary>
        /// 不允许任何操作。
        /// </summary>
        NoAccess = 0,

        /// <summary>
        /// 允许读取操作。
        /// </summary>
        Read = 1,

        /// <summary>
        /// 允许写入操作。
        /// </summary>
        Write = 1 << 1,

        /// <summary>
        /// 允许任何操作。
        /// </summary>
        Full = uint.MaxValue
    }
}
