/*
 * Fixed message texts for a null key, an index outside the collection and an item already in the
 * list; none has format placeholders.
 */
namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Error messages of UniqueCollection and KeyedLinkedListNode.
    /// </summary>
    internal static class ErrorMessages
    {
        internal const string ArgumentNull_Key = "Key cannot be null.";
        internal const string ArgumentOutOfRange_IndexOutOfRange = "Index was out of range. Must be non-negative and less than the size of the collection.";
        internal const string Argument_AlreadyExistsInList = "The item exists already in the list.";
    }
}
