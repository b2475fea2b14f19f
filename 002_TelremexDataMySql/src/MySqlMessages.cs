namespace Telremex.Data.MySql
{
    /// <summary>
    /// The MySQL provider's error messages, under the names MySqlExceptions reads them by.
    /// </summary>
    internal static class MySqlMessages
    {
        internal const string UnsupportedNullValue = "A null value is not supported by the MySQL provider.";

        internal const string UnsupportedValueType = "A value of type {0} is not supported by the MySQL provider.";

        internal const string StoredProcedureNotSupported = "The stored procedure {0} is not supported by the MySQL provider.";

        internal const string LimitNull = "The limit is null; a {0} is expected.";

        internal const string LimitTypeMismatch = "The limit is a {0}; a {1} is expected.";

        internal const string UnsupportedNullOption = "A null option is not supported by the MySQL provider.";

        internal const string UnsupportedOptionType = "An option of type {0} is not supported by the MySQL provider.";

        internal const string ColumnReadOnly = "The column {0} is read-only.";

        internal const string ColumnAlreadyExists = "The column {0} is already in the collection.";

        internal const string ColumnNotFound = "The column {0} is not a column of the table.";

        internal const string ColumnValueIncorrect = "The value of the column {0} is not valid here.";

        internal const string ArgumentIncorrect = "The argument is not valid here.";

        internal const string InvalidColumnType = "The component is not a column of this collection.";
    }
}
