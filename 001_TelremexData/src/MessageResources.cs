/*
 * Keeps the core's message texts as compile-time string constants grouped in several static
 * classes, some of them in this namespace and one in Telremex.Data.Properties. Templates with
 * numbered placeholders are filled by string.Format, and SR is the only class here with a helper
 * for that step. Some texts appear in more than one class with identical wording, so a change to
 * one copy leaves the others as they are.
 */
namespace Telremex.Data
{
    /// <summary>
    /// Message resources of the core (plain strings in place of the missing .resx files).
    /// </summary>
    internal static class Messages
    {
        internal const string ArgumentsOutOfRange = "The value is out of the allowed range.";
        internal const string ArgumentIsNull = "The target component is not in the container.";
        /// <summary>
        /// Arguments in order are the value's type, the target name and the destination type. For
        /// example, ("String", "Age", "Int32") gives "A value of type String cannot be converted
        /// for 'Age' to type Int32."
        /// </summary>
        internal const string CannotConvert = "A value of type {0} cannot be converted for '{1}' to type {2}.";
        /// <summary>
        /// This template takes the same three arguments in the same order as CannotConvert.
        /// </summary>
        internal const string InvalidCast = "A value of type {0} cannot be cast for '{1}' to type {2}.";
        internal const string SelectFromNull = "The SELECT statement '{0}' is null.";
        /// <summary>
        /// {0} is the statement and {1} is its type.
        /// </summary>
        internal const string InvalidSelectFrom = "The SELECT statement '{0}' of type {1} is not valid here.";
        internal const string UnsupportedField = "A field of type {0} is not supported.";
        internal const string UnsupportedFunction = "The function {0} is not supported.";
        internal const string NullComponent = "The component is null.";
        internal const string UnsupportedComponent = "A component of type {0} is not supported.";
        /// <summary>
        /// {0} is the type received and {1} is the type expected.
        /// </summary>
        internal const string TypeMismatch = "A value of type {0} was given where type {1} is expected.";
        internal const string ParameterNull = "The parameter '{0}' is null.";
        /// <summary>
        /// {0} is the parameter name and {1} is the type of the rejected value.
        /// </summary>
        internal const string InvalidParameterType = "The parameter '{0}' cannot take a value of type {1}.";
        internal const string ColumnValueNull = "The value of column '{0}' is null.";
        /// <summary>
        /// {0} is the column name and {1} is the type of the rejected value.
        /// </summary>
        internal const string InvalidColumnValue = "The column '{0}' cannot take a value of type {1}.";
    }

    /// <summary>
    /// Message resources of the core; GetString formats a message with its arguments.
    /// </summary>
    internal static class SR
    {
        /// <summary>
        /// The single placeholder is the value itself, formatted with its ToString().
        /// </summary>
        internal const string SqlFactory_InvalidValue = "The value '{0}' cannot be turned into an operator component.";
        internal const string NullStoredFunction = "The stored function is null.";
        internal const string UnsupportedStoredFunction = "The stored function {0} is not supported.";
        internal const string InvalidMember = "A member of {0} is not valid.";
        /// <summary>
        /// The placeholders appear as {1}, {0}, {2}, so callers must still pass the owner first,
        /// then the member name, then the value's type.
        /// </summary>
        internal const string MemberTypeMismatch = "The member '{1}' of {0} cannot take a value of type {2}.";
        /// <summary>
        /// {0} names the component and {1} is the rejected value.
        /// </summary>
        internal const string ComponentValueNotSupported = "The component {0} does not support the value '{1}'.";
        internal const string NameNotFound = "The name '{0}' is not found.";
        internal const string ParameterNameOrValueMissing = "The parameter name or value is missing.";
        /// <summary>
        /// {0} is the parameter name and {1} is the type of the value.
        /// </summary>
        internal const string ParameterTypeNotSupported = "The parameter '{0}' does not support values of type {1}.";
        internal const string ColumnNameOrValueMissing = "The column name or value is missing.";
        internal const string ColumnTypeNotSupported = "The column '{0}' does not support values of type {1}.";
        internal const string RelationArgumentsMissing = "The relation arguments are missing.";
        /// <summary>
        /// {0} is what the relation belongs to and {1} is where it was looked for.
        /// </summary>
        internal const string RelationNotFound = "No relation of {0} is found in {1}.";
        internal const string EmptyTableName = "The table name is empty.";
        internal const string TableNotFound = "The table '{0}' is not found.";
        internal const string TypeNotSupported = "The type {0} is not supported.";
        internal const string ContainerNotSupported = "The container {0} is not supported.";

        /// <summary>
        /// Uses string.Format without an explicit culture, so the current culture formats numbers
        /// and dates. A template with more placeholders than arguments throws a FormatException.
        /// For example, GetString(TableNotFound, "Orders") returns "The table 'Orders' is not
        /// found."
        /// </summary>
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
        internal const string TableOrMapperNull = "The table or the statement is null.";
        /// <summary>
        /// {0} is the table name and {1} is the statement.
        /// </summary>
        internal const string TableNotMapped = "The table '{0}' is not part of the statement {1}.";
        internal const string SelectNull = "The SELECT statement is null.";
        /// <summary>
        /// {0} is the statement and {1} is the revision.
        /// </summary>
        internal const string SelectNotSupported = "The SELECT statement {0} is not supported in revision {1}.";
        internal const string ProviderNotSupported = "The provider {0} is not supported by version {1}.";
        internal const string ValueNull = "The value is null.";
        internal const string TypeNotSupported = "The type {0} is not supported.";
        internal const string NullConversion = "Null cannot be converted to {0}.";
        internal const string ConversionNotSupported = "A value of type {0} cannot be converted to {1}.";
        /// <summary>
        /// {0} names the component and {1} is the rejected option.
        /// </summary>
        internal const string OptionNotSupported = "The {0} does not support the option {1}.";
        /// <summary>
        /// The wording matches ErrorText.InvalidComponentType, with {1} holding the list of
        /// accepted types.
        /// </summary>
        internal const string ComponentsNotSupported = "The {0} takes only components of these types: {1}.";
        internal const string TypeInstanceInvalid = "The instance of {0} is not valid.";
    }

    /// <summary>
    /// Message resources of the core.
    /// </summary>
    internal static class Strings
    {
        internal const string NoIsolationLevelsAllowed = "No isolation level is allowed.";
        /// <summary>
        /// {0} is the rejected level and {1} is the text listing the allowed levels.
        /// </summary>
        internal const string IsolationLevelNotAllowed = "The isolation level {0} is not allowed; allowed are {1}.";
        internal const string InvalidNameFormat = "The name '{0}' is not valid.";
        internal const string NullComponent = "The component is null.";
        internal const string UnsupportedComponentFormat = "A component of type {0} is not supported.";
        internal const string ArgumentNullFormat = "The argument '{0}' is null.";
        internal const string ArgumentTypeFormat = "The argument '{0}' cannot be of type {1}.";
        internal const string ArgumentInvalidFormat = "The argument '{0}' is not valid.";
        internal const string ArgumentInvalidValueFormat = "The argument '{0}' has a value of type {1} that is not valid.";
        internal const string ArgumentExpectedFormat = "The argument '{0}' must be {1}.";
        /// <summary>
        /// This template takes three arguments: the name, the actual type and the expected type.
        /// </summary>
        internal const string ArgumentExpectedButFormat = "The argument '{0}' is of type {1} but must be {2}.";
        internal const string NullReference = "The object is null.";
        internal const string NotSupported = "The operation is not supported.";
        internal const string InvalidArgument = "The argument is not valid.";
        internal const string EmptyArgument = "The argument is empty.";
        internal const string InvalidTypeFormat = "A value of type {0} is not valid here.";
        /// <summary>
        /// This has the same wording as Resource.ConversionNotSupported.
        /// </summary>
        internal const string InvalidConversionFormat = "A value of type {0} cannot be converted to {1}.";
    }

    /// <summary>
    /// Message resources of the core.
    /// </summary>
    internal static class ErrorResources
    {
        /// <summary>
        /// {0} is the argument name and {1} is the required type.
        /// </summary>
        internal const string ArgumentTypeExpected = "The argument '{0}' must be of type {1}.";
        internal const string ArgumentNull = "The argument '{0}' is null.";
        internal const string ArgumentTypeUnsupported = "The argument '{0}' cannot be of type {1}.";
        internal const string ArgumentInvalid = "The argument '{0}' is not valid.";
        internal const string ArgumentValueExpected = "The argument '{0}' must be {1}.";
        internal const string ComponentNull = "The component is null.";
        internal const string ComponentUnsupported = "A component of type {0} is not supported.";
        internal const string ComponentMissing = "The component is missing.";
        internal const string ComponentInvalid = "The component of type {0} is not valid here.";
        internal const string SelectNull = "The SELECT statement is null.";
        /// <summary>
        /// {1} receives the position at which the statement was given.
        /// </summary>
        internal const string SelectUnsupported = "The SELECT statement {0} is not supported at position {1}.";
        internal const string MapperNull = "The statement is null.";
        internal const string MapperUnsupported = "The statement {0} is not supported.";
        internal const string MapperMissing = "The statement is missing.";
        internal const string MapperInvalid = "The statement {0} is not valid here.";
        internal const string AnalyticFunctionNull = "The analytic function is null.";
        internal const string AnalyticFunctionUnsupported = "The analytic function {0} is not supported.";
    }
}

namespace Telremex.Data
{
    /// <summary>
    /// Message resources of the core.
    /// </summary>
    internal static class SqlErrorText
    {
        /// <summary>
        /// The texts in SqlErrorText have no placeholders and can be used as they are.
        /// </summary>
        internal const string MemberNotFound = "The member is not found.";
        internal const string InvalidState = "The statement is not in a valid state.";
        internal const string TableNotFound = "The table is not found.";
        internal const string NoConnection = "No connection is set.";
        internal const string NoTransaction = "No transaction is started.";
        internal const string NoPrimaryKey = "The table has no primary key.";
        internal const string ReadOnly = "The value is read-only.";
        internal const string EmptyQuery = "The query is empty.";
        internal const string ExecutionFailed = "The SQL statement failed.";
        internal const string LoadFailed = "The data could not be loaded.";
        internal const string NotSupported = "The operation is not supported.";
        internal const string NoParameters = "The statement has no parameters.";
        internal const string NoColumns = "The statement has no columns.";
        internal const string NoRows = "The statement returned no rows.";
        internal const string NoOwner = "The component has no owner.";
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
        /// <summary>
        /// {0} is the column name and {1} is the data schema.
        /// </summary>
        internal const string UndefinedColumnInDataSchema = "The column '{0}' is not defined in the data schema {1}.";
        internal const string InvalidType = "The type of the data is not valid.";
    }
}
