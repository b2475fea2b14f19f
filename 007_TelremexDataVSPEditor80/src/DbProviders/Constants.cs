/*
 * Groups the string and integer constants used for lookups in foreign-key, constraint and
 * column-schema data, one static class per kind of record. Every member is a const, so its value
 * is copied into each place that reads it, and any change needs that code rebuilt. Several classes
 * hold the same text under different names, such as CONSTRAINT_NAME, so editing one leaves the
 * others unchanged.
 */
namespace Telremex.Data.VSPEditor80.DbProviders
{
    /// <summary>
    /// Column headings for a foreign-key row, pairing the owner, table and column on the foreign
    /// side with those on the unique side.
    /// </summary>
    internal static class ForeignKeyColumnNames
    {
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

    /// <summary>
    /// Two integer type codes kept as named constants so callers compare against a name rather than
    /// a bare number.
    /// </summary>
    internal static class TypeCodes
    {
        internal const int MetaTypeCode = 25138;
        internal const int ExtendedTypeCode = 28609;
    }

    /// <summary>
    /// Holds the name used for a procedure's return value, the same text as
    /// ProcedureReturnNames.ReturnValue.
    /// </summary>
    internal static class ReturnValueNames
    {
        internal const string ReturnValue = "RETURN_VALUE";
    }

    /// <summary>
    /// Column headings that place a constraint by schema and name and tie it to one table column.
    /// </summary>
    internal static class ConstraintColumnNames
    {
        internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string ColumnName = "COLUMN_NAME";
    }

    /// <summary>
    /// Names of per-column metadata fields, from size, precision and scale to key, nullability and
    /// base table details; a lookup by one of these names only finds a field whose name has exactly
    /// this spelling.
    /// </summary>
    internal static class ColumnSchemaNames
    {
        internal const string ColumnName = "ColumnName";
        internal const string ColumnOrdinal = "ColumnOrdinal";
        internal const string ColumnSize = "ColumnSize";
        internal const string NumericPrecision = "NumericPrecision";
        internal const string NumericScale = "NumericScale";
        internal const string DataType = "DataType";
        internal const string ProviderType = "ProviderType";
        internal const string IsLong = "IsLong";
        internal const string AllowDBNull = "AllowDBNull";
        internal const string IsReadOnly = "IsReadOnly";
        internal const string IsRowVersion = "IsRowVersion";
        internal const string IsUnique = "IsUnique";
        internal const string IsKey = "IsKey";
        internal const string IsAutoIncrement = "IsAutoIncrement";
        internal const string IsHidden = "IsHidden";
        internal const string BaseSchemaName = "BaseSchemaName";
        internal const string BaseCatalogName = "BaseCatalogName";
        internal const string BaseTableName = "BaseTableName";
        internal const string BaseColumnName = "BaseColumnName";
    }

    /// <summary>
    /// Column headings for a constraint row keyed by owner rather than schema, with the constraint
    /// type stored beside the table and column it covers.
    /// </summary>
    internal static class ConstraintOwnerColumnNames
    {
        internal const string ConstraintOwner = "CONSTRAINT_OWNER";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        internal const string ConstraintType = "CONSTRAINT_TYPE";
        internal const string TableOwner = "TABLE_OWNER";
        internal const string Table = "TABLE";
        internal const string Column = "COLUMN";
    }

    /// <summary>
    /// One-letter constraint type codes; each value is a distinct letter, so any one of them can be
    /// matched by a single character comparison.
    /// </summary>
    internal static class ConstraintTypeCodes
    {
        internal const string Check = "C";
        internal const string Other = "O";
        internal const string Referential = "R";
        internal const string PrimaryKey = "P";
        internal const string Unique = "U";
    }
}
