/*
 * Holds the model's user-facing messages as const strings spread over seven static classes. The
 * texts carrying {0} or {1} are composite format strings: {0} is the offending name, and {1} is
 * the type or namespace that already holds it. The same wording is repeated under several names in
 * different classes, so changing a message means editing every copy. ErrorMessages and
 * ExceptionMessages here are separate types from the classes of the same names in
 * Telremex.Collections.Generic, because the two pairs sit in different namespaces.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    // The model's messages, under the holder names the files use.

    internal static class ResourceSqlobjectXml
    {
        /// <summary>
        /// {0} is the type name.
        /// </summary>
        internal const string VSPEDITOR0013XML = "The type name '{0}' is already used by a property of this type.";
        /// <summary>
        /// {0} is the type name and {1} the namespace that already holds it.
        /// </summary>
        internal const string VSPEDITOR0026XML = "The type name '{0}' already exists in namespace '{1}'.";
        internal const string VSPEDITOR0041XML = "The type name must not be empty.";
    }

    internal static class MyResources
    {
        internal const string PropertyNameNotEmpty = "The property name must not be empty.";
        /// <summary>
        /// {0} is the property name that clashes with its type's name.
        /// </summary>
        internal const string PropertyNameIsSameAsTypeName = "The property name '{0}' is the same as the type name.";
        /// <summary>
        /// {0} is the property name and {1} the type that already has it.
        /// </summary>
        internal const string PropertyNameIsExists = "The property name '{0}' already exists in type '{1}'.";
    }

    internal static class SR
    {
        internal const string UndefinedPropertyNameExceptionMessage = "The property name is not defined.";
        /// <summary>
        /// Same text and placeholders as PropertyNameIsExists above.
        /// </summary>
        internal const string DuplicatePropertyNameExceptionMessage = "The property name '{0}' already exists in type '{1}'.";
        internal const string ColumnNameNullOrEmpty = "The column's property name must not be empty.";
        internal const string NameUsedByOtherType = "The property name '{0}' already exists in type '{1}'.";
        /// <summary>
        /// A plain message with no placeholders.
        /// </summary>
        internal const string ResultsNotSingleTable = "The procedure does not return exactly one result table.";
    }

    internal static class Resources
    {
        internal const string PropertyNameRequired = "The property name must not be empty.";
        internal const string PropertyNameEqualsTypeName = "The property name '{0}' is the same as the type name.";
        internal const string PropertyNameAlreadyExists = "The property name '{0}' already exists in type '{1}'.";
        /// <summary>
        /// Has no placeholders, unlike its neighbours.
        /// </summary>
        internal const string PropertyNameRefIsNull = "The property name of the result table is not defined.";
        internal const string PropertiesByNameDuplicateErrorText = "The property name '{0}' already exists in type '{1}'.";
        /// <summary>
        /// Has no placeholders.
        /// </summary>
        internal const string TableRefNotFound = "The procedure does not return several result tables.";
    }

    internal static class Resources2
    {
        internal const string ParameterObjectCollectionIndexerException = "The parameter's property name is not defined.";
        /// <summary>
        /// {0} is the property name and {1} the type.
        /// </summary>
        internal const string ParameterObjectCollectionPropertyNameConflict = "The property name '{0}' already exists in type '{1}'.";
    }

    internal static class ErrorMessages
    {
        internal const string PropertyNameRequired = "The property name must not be empty.";
        internal const string PropertyNameMatchesTypeName = "The property name '{0}' is the same as the type name.";
        internal const string PropertyNameInUse = "The property name '{0}' already exists in type '{1}'.";
    }

    internal static class ExceptionMessages
    {
        internal const string PropertyNameCannotBeNull = "The property name must not be empty.";
        internal const string TypeCannotBeKey = "The property name '{0}' is the same as the type name.";
        internal const string SubResultPropertyConflictWithTypeObject = "The property name '{0}' already exists in type '{1}'.";
        internal const string ResultTablesMustBeOnlyOne = "The procedure does not return exactly one result table.";
        /// <summary>
        /// A plain message with no placeholders.
        /// </summary>
        internal const string TableObjectNotMatchProcedure = "The table's columns do not match the procedure's result.";
    }
}
