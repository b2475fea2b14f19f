namespace Telremex.Data.MySql
{
    /// <summary>
    /// The MySQL provider's error messages, under the names its column collections and ON DUPLICATE KEY read them by.
    /// </summary>
    internal static class MySqlMessages
    {
        internal const string ColumnReadOnly = "The column {0} is read-only.";

        internal const string ColumnAlreadyExists = "The column {0} is already in the collection.";

        internal const string ColumnNotFound = "The column {0} is not a column of the table.";

        internal const string ColumnValueIncorrect = "The value of the column {0} is not valid here.";

        internal const string ArgumentIncorrect = "The argument is not valid here.";

        internal const string InvalidColumnType = "The component is not a column of this collection.";
    }
}
