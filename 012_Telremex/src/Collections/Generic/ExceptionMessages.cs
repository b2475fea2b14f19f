/*
 * Fixed message texts for a missing key, a duplicate key and a missing anchor node; none has
 * placeholders, so each is used as it stands.
 */
namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Exception messages of KeyedLinkedList.
    /// </summary>
    internal static class ExceptionMessages
    {
        internal const string IdentifierNotPresent = "The node with the specified key does not exist in this collection.";
        internal const string IdentifierDuplicated = "A node with the same key exists already in this collection.";
        internal const string AnchorNodeNotPresent = "The anchor node does not exist in this collection.";
    }
}
