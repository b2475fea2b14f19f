/*
 * Holds string constants that name columns in metadata tables, so code reading such tables can
 * look up values by a shared name instead of a repeated literal. Four static classes group the
 * names by the table they fit: a data reader's schema table, the routines view of the information
 * schema, a single return-value column, and a constraint-usage listing. The classes keep no state
 * and need no call order, and every member is a compile-time constant.
 */
namespace Telremex.Data.VSPEditor90.DbProviders {
    /// <summary>
    /// Values match, letter for letter, the column names of the DataTable that ADO.NET's
    /// DbDataReader.GetSchemaTable returns, so editing one makes a lookup by that name read a
    /// different column or none at all.
    /// </summary>
    internal static class SchemaTableColumns {
        
        /// <summary>
        /// Holds the name the reader reports for each result column, which may be an alias rather
        /// than the BaseColumnName further down.
        /// </summary>
        internal const string ColumnName = "ColumnName";
        
        /// <summary>
        /// Zero-based position of the column within the result row.
        /// </summary>
        internal const string ColumnOrdinal = "ColumnOrdinal";
        
        internal const string ColumnSize = "ColumnSize";
        
        internal const string NumericPrecision = "NumericPrecision";
        
        internal const string NumericScale = "NumericScale";
        
        internal const string DataType = "DataType";
        
        internal const string ProviderType = "ProviderType";
        
        /// <summary>
        /// Marks long binary or text columns, where ColumnSize alone does not describe how much
        /// data a value can hold.
        /// </summary>
        internal const string IsLong = "IsLong";
        
        internal const string AllowDBNull = "AllowDBNull";
        
        internal const string IsReadOnly = "IsReadOnly";
        
        internal const string IsRowVersion = "IsRowVersion";
        
        internal const string IsUnique = "IsUnique";
        
        internal const string IsKey = "IsKey";
        
        internal const string IsAutoIncrement = "IsAutoIncrement";
        
        internal const string IsHidden = "IsHidden";
        
        /// <summary>
        /// The four Base names identify the source catalog, schema, table and column behind a
        /// result column; providers may leave them null, for example for computed expressions.
        /// </summary>
        internal const string BaseSchemaName = "BaseSchemaName";
        
        internal const string BaseCatalogName = "BaseCatalogName";
        
        internal const string BaseTableName = "BaseTableName";
        
        internal const string BaseColumnName = "BaseColumnName";
    }
    
    /// <summary>
    /// Upper-case values follow the column names of the standard INFORMATION_SCHEMA.ROUTINES view,
    /// unlike the mixed-case reader schema names above.
    /// </summary>
    internal static class RoutineSchemaColumns {
        
        /// <summary>
        /// Holds the routine's specific name, which stays distinct even when overloads share one
        /// RoutineName.
        /// </summary>
        internal const string SpecificName = "SPECIFIC_NAME";
        
        internal const string RoutineCatalog = "ROUTINE_CATALOG";
        
        internal const string RoutineSchema = "ROUTINE_SCHEMA";
        
        internal const string RoutineName = "ROUTINE_NAME";
        
        /// <summary>
        /// Tells procedures from functions, with values such as PROCEDURE and FUNCTION in the
        /// standard view.
        /// </summary>
        internal const string RoutineType = "ROUTINE_TYPE";
        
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
        
        internal const string Created = "CREATED";
        
        internal const string LastAltered = "LAST_ALTERED";
        
        internal const string SqlMode = "SQL_MODE";
        
        internal const string RoutineComment = "ROUTINE_COMMENT";
        
        internal const string Definer = "DEFINER";
        
        internal const string CharacterSetClient = "CHARACTER_SET_CLIENT";
        
        internal const string CollationConnection = "COLLATION_CONNECTION";
        
        internal const string DatabaseCollation = "DATABASE_COLLATION";
    }
    
    /// <summary>
    /// Only one name here, the column for a routine's return value, spelled in the same upper-case
    /// style as the routine schema names.
    /// </summary>
    internal static class ReturnValueColumns {
        
        internal const string ReturnValue = "RETURN_VALUE";
    }
    
    /// <summary>
    /// Names follow an owner, table and column pattern for both sides of a constraint: the Foreign
    /// names give the referencing table and column, the Unique names the referenced key's table and
    /// column.
    /// </summary>
    internal static class CONSTRAINT_TABLE_USAGESchemaHelper {
        
        internal const string ConstraintOwner = "CONSTRAINT_OWNER";
        
        internal const string ConstraintName = "CONSTRAINT_NAME";
        
        internal const string ConstraintType = "CONSTRAINT_TYPE";
        
        internal const string ForeignTableOwner = "FOREIGN_TABLE_OWNER";
        
        internal const string ForeignTable = "FOREIGN_TABLE";
        
        internal const string ForeignColumn = "FOREIGN_COLUMN";
        
        internal const string UniqueTableOwner = "UNIQUE_TABLE_OWNER";
        
        internal const string UniqueTable = "UNIQUE_TABLE";
        
        internal const string UniqueColumn = "UNIQUE_COLUMN";
    }
}
