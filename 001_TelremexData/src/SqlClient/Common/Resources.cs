/*
 * Holds the SQL Server provider's message texts as compile-time string constants. The column
 * messages and the version message contain a {0} placeholder that string.Format fills with one
 * argument; the ORDER BY and component messages are complete as they stand.
 */
namespace Telremex.Data.SqlClient.Common
{
    /// <summary>
    /// Message resources of the SQL Server provider, under the names its classes use.
    /// </summary>
    internal static class Resources
    {
        internal const string ColumnCollection_ColumnAlreadyExists = "The column '{0}' already exists in the collection.";
        internal const string ColumnCollection_ColumnNotFound = "The column '{0}' is not in the collection.";
        internal const string ColumnCollection_ReadOnly = "The column '{0}' is read-only.";
        internal const string SqlCollection_InvalidColumnType = "The component is not a column of a valid type.";
        internal const string SqlComponentCollection_ColumnSchemaCanNotBeNull = "The column schema cannot be null.";
        internal const string OrderComponentExisted = "The ORDER BY component already exists.";
        internal const string OrderComponentNotRemovable = "The ORDER BY component cannot be removed.";
        internal const string UnknownOrderComponent = "The ORDER BY component is of an unknown type.";
        /// <summary>
        /// Takes one argument, the version text put in place of {0}.
        /// </summary>
        internal const string SqlServerVersionNotSupported = "This statement needs {0} or later.";
    }
}
