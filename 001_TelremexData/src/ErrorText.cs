/*
 * Holds the message templates that ExceptionHelper fills in through string.Format with the current
 * culture. The numbered placeholders must match the order of the arguments it passes.
 */
namespace Telremex.Data
{
    /// <summary>
    /// Message texts of <see cref="ExceptionHelper"/>.
    /// </summary>
    internal static class ErrorText
    {
        internal const string ArgumentNullOrEmpty = "The value of '{0}' must not be null or empty.";
        /// <summary>
        /// {1} comes before {0} in the text, matching ThrowArgumentOutOfRange(paramName, value), so
        /// ("count", 5) gives "The value '5' of 'count' is out of the allowed range."
        /// </summary>
        internal const string ArgumentOutOfRange = "The value '{1}' of '{0}' is out of the allowed range.";
        internal const string TypeMismatch = "The argument '{0}' of type {1} is not of the expected type.";
        /// <summary>
        /// Filled with the property name, the type name of the value, and the expected value or
        /// values described by Describe.
        /// </summary>
        internal const string InvalidPropertyValue = "The {0} of the {1} must be {2}.";
        /// <summary>
        /// {0} is the component's type name and {1} is the container's, so the container is named
        /// first in the text.
        /// </summary>
        internal const string ComponentExists = "The {1} already holds a {0} in that place or cannot hold more.";
        internal const string ComponentNotRemovable = "The {0} cannot be removed from the {1}.";
        internal const string ComponentNotFound = "The {0} is not in the container.";
        internal const string InvalidComponent = "A component of type {0} is not supported here.";
        internal const string InvalidComponentType = "The {0} takes only components of these types: {1}.";
        internal const string VersionNotSupported = "The {0} requires version {1} or later.";
        internal const string InvalidCondition = "The condition is not well formed: brackets must match, and conditions must be joined by AND or OR.";
        internal const string ColumnNotFound = "The column '{0}' is not found.";
        internal const string ColumnExists = "The column has already been added.";
        internal const string InvalidColumn = "The column '{0}' cannot be used here.";
        /// <summary>
        /// Filled with the field name, the type name of the data schema object, and the attribute
        /// type's name, which is empty when no attribute type is given.
        /// </summary>
        internal const string FieldNotFound = "The field '{0}' is not found in {1} ({2}).";
        internal const string AttributeNotApplied = "The {0} on '{1}' needs a {2}.";
        internal const string InvalidReturn = "The return value of the function is not set correctly.";
        internal const string SqlBuildFailed = "The SQL statement could not be built.";
        /// <summary>
        /// {0} receives the inner exception's message, or an empty string when there is no inner
        /// exception.
        /// </summary>
        internal const string ExecuteFailed = "The SQL statement failed: {0}";
    }
}
