using System;

namespace Telremex.Collections.Security
{
    /// <summary>
    /// Contains the access flags for access verification.
    /// </summary>
    [Flags]
    public enum CollectionAccess : uint
    {
        /// <summary>
        /// No access.
        /// </summary>
        None = 0,
        /// <summary>
        /// Read data from the collection.
        /// </summary>
        Read = 1,
        /// <summary>
        /// Change item value in the collection.
        /// </summary>
        Change = 4,
        /// <summary>
        /// Add value to the collection.
        /// </summary>
        Add = 256,
        /// <summary>
        /// Remove value from the collection.
        /// </summary>
        Remove = 131072,
        /// <summary>
        /// Clear the collection.
        /// </summary>
        Clear = 16777216
    }
}
