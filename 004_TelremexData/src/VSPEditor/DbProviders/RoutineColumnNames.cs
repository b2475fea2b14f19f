/*
 * Holds the column names of a routine-information listing as string constants in upper snake case,
 * e.g. RoutineDefinition maps to ROUTINE_DEFINITION. The names run from identity (name, catalog,
 * schema, type) through type detail, body and behaviour flags to timestamps and character-set
 * settings.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>ルーチン情報のカラム名。</para>
    /// </summary>
    internal static class RoutineColumnNames {
        /// <summary>
        /// This class has SPECIFIC_NAME but, unlike ProcedureColumnNames, no SPECIFIC_CATALOG or
        /// SPECIFIC_SCHEMA.
        /// </summary>
        internal const string SpecificName = "SPECIFIC_NAME";
        internal const string RoutineCatalog = "ROUTINE_CATALOG";
        internal const string RoutineSchema = "ROUTINE_SCHEMA";
        internal const string RoutineName = "ROUTINE_NAME";
        internal const string RoutineType = "ROUTINE_TYPE";
        /// <summary>
        /// DATA_TYPE and NUMERIC_PRECISION are in upper snake case, unlike the PascalCase DataType
        /// and NumericPrecision in the schema-table classes, so constants of the same meaning
        /// cannot be swapped between those classes.
        /// </summary>
        internal const string DataType = "DATA_TYPE";
        internal const string CharacterMaximumLength = "CHARACTER_MAXIMUM_LENGTH";
        internal const string CharacterOctetLength = "CHARACTER_OCTET_LENGTH";
        internal const string NumericPrecision = "NUMERIC_PRECISION";
        internal const string NumericScale = "NUMERIC_SCALE";
        internal const string DatetimePrecision = "DATETIME_PRECISION";
        internal const string CharacterSetName = "CHARACTER_SET_NAME";
        internal const string CollationName = "COLLATION_NAME";
        internal const string DtdIdentifier = "DTD_IDENTIFIER";
        internal const string RoutineBody = "ROUTINE_BODY";
        internal const string RoutineDefinition = "ROUTINE_DEFINITION";
        internal const string ExternalName = "EXTERNAL_NAME";
        internal const string ExternalLanguage = "EXTERNAL_LANGUAGE";
        internal const string ParameterStyle = "PARAMETER_STYLE";
        internal const string IsDeterministic = "IS_DETERMINISTIC";
        internal const string SqlDataAccess = "SQL_DATA_ACCESS";
        internal const string SqlPath = "SQL_PATH";
        internal const string SecurityType = "SECURITY_TYPE";
        /// <summary>
        /// CREATED and LAST_ALTERED share their spelling with ProcedureColumnNames, so the constant
        /// from either class names the same column.
        /// </summary>
        internal const string Created = "CREATED";
        internal const string LastAltered = "LAST_ALTERED";
        internal const string SqlMode = "SQL_MODE";
        internal const string RoutineComment = "ROUTINE_COMMENT";
        internal const string Definer = "DEFINER";
        internal const string CharacterSetClient = "CHARACTER_SET_CLIENT";
        internal const string CollationConnection = "COLLATION_CONNECTION";
        internal const string DatabaseCollation = "DATABASE_COLLATION";
    }
}
