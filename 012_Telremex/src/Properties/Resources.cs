/*
 * Fixed English exception message texts as internal const strings. ArgumentExeption_DuplicatedKey
 * has the same text as Argument_TwoItemsWithEqualKey in Telremex.Collections.Generic.Resources.
 */
namespace Telremex.Properties
{
    /// <summary>
    /// Messages of MultiKeyedCollection.
    /// </summary>
    internal static class Resources
    {
        internal const string KeyNotFoundExeption_NotContainsPrimaryKey = "The collection does not contain the specified primary key.";
        internal const string KeyNotFoundExeption_CollectionNotContainsKey = "The collection does not contain the specified key.";
        internal const string ArgumentExeption_DuplicatedKey = "An item with the same key has already been added.";
        internal const string ArgumentExeption_DoNotChangeKey = "The key of an item in the collection must not be changed.";
    }
}
