namespace Telremex.Data
{
    /// <summary>
    /// Message resources of the core (plain strings in place of the missing .resx files).
    /// </summary>
    internal static class Messages
    {
        internal const string ArgumentsOutOfRange = "The value is out of the allowed range.";
        internal const string ArgumentIsNull = "The target component is not in the container.";
    }

    /// <summary>
    /// Message resources of the core; GetString formats a message with its arguments.
    /// </summary>
    internal static class SR
    {
        internal const string SqlFactory_InvalidValue = "The value '{0}' cannot be turned into an operator component.";

        internal static string GetString(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }

    /// <summary>
    /// Message resources of the core.
    /// </summary>
    internal static class Resource
    {
        internal const string UnrecoginizedValue = "The value '{0}' is not recognized.";
    }
}

namespace Telremex.Data.Properties
{
    /// <summary>
    /// Message resources of the core.
    /// </summary>
    internal static class Resources
    {
        internal const string InvalidOpSelectOnForeignTable = "Rows cannot be selected on a foreign table.";
        internal const string UndefinedDataSchemaObjs = "The data schema object is not defined.";
        internal const string UndefinedColumnInDataSchema = "The column '{0}' is not defined in the data schema {1}.";
        internal const string InvalidType = "The type of the data is not valid.";
    }
}
