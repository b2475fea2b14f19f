/*
 * Fixed English exception message texts, held as internal const strings so that only code in this
 * assembly can use them.
 */
namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Messages of NotifyKeyedCollection.
    /// </summary>
    internal static class Resources
    {
        internal const string KeyNotFoundException = "The given key was not present in the collection.";
        internal const string ArgumentOutOfRange_Index = "Index was out of range. Must be non-negative and less than the size of the collection.";
        /// <summary>
        /// The message for a replacement whose new item has a different key from the item it
        /// replaces.
        /// </summary>
        internal const string Argument_ItemKeyMismatch = "The key of the item does not match the key of the replaced item.";
        internal const string Argument_TwoItemsWithEqualKey = "An item with the same key has already been added.";
        /// <summary>
        /// Unlike Argument_TwoItemsWithEqualKey, which refuses an added item, this text describes
        /// two items that are already in the collection.
        /// </summary>
        internal const string InvalidOperation_DuplicateKeys = "The collection holds two items with the same key.";
    }
}
