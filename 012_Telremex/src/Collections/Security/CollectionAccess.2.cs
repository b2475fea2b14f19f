using System;

namespace Telremex.Collections.Security
{
    /// <summary>
    /// 支持按位“或”组合的访问权限。
    /// </summary>
    [Flags]
    public enum CollectionAccess : uint
    {
        /// <summary>
        /// 允许读取操作。
        /// </summary>
        Read = 1,

        /// <summary>
        /// 允许添加操作。
        /// </summary>
        Add = 1 << 1,

        /// <summary>
        /// 允许修改操作。
        /// </summary>
        Change = 1 << 2,

        /// <summary>
        /// 允许移除操作。
        /// </summary>
        Remove = 1 << 3,

        /// <summary>
        /// 允许除读取操作外的任何操作。
        /// </summary>
        Modify = Add | Change | Remove,

        /// <summary>
        /// 允许清除操作。
        /// </summary>
        Clear = 1 << 4,

        /// <summary>
        /// 允许任何操作。
        /// </summary>
        Full = uint.MaxValue

    }
}
