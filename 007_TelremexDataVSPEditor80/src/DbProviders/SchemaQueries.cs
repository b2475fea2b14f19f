/*
 * String constants that name ADO.NET schema metadata: the columns of a data reader's schema table,
 * the collection names passed to DbConnection.GetSchema, the result columns and restriction names
 * of several of those collections, and two special parameter names. Nothing here runs or holds
 * state. Each value is compared as text against names a provider supplies, so its exact spelling,
 * case and spaces matter, and a changed value makes a lookup stop matching without raising an
 * error.
 */
namespace Telremex.Data.VSPEditor80.DbProviders
{
    /// <summary>
    /// Column names of a schema table returned by a data reader.
    /// </summary>
    internal static class SchemaTableColumns
    {
        /// <summary>
        /// These values match the column headers of the DataTable returned by
        /// DbDataReader.GetSchemaTable, where each row of that table describes one result column.
        /// </summary>
        internal const string ColumnName = "ColumnName";
        internal const string ColumnOrdinal = "ColumnOrdinal";
        internal const string ColumnSize = "ColumnSize";
        internal const string NumericPrecision = "NumericPrecision";
        internal const string NumericScale = "NumericScale";
        internal const string IsUnique = "IsUnique";
        internal const string IsKey = "IsKey";
        /// <summary>
        /// The Base* entries describe the source catalog, schema, table and column a result column
        /// comes from, which can differ from ColumnName when IsAliased or IsExpression is true.
        /// </summary>
        internal const string BaseCatalogName = "BaseCatalogName";
        internal const string BaseColumnName = "BaseColumnName";
        internal const string BaseSchemaName = "BaseSchemaName";
        internal const string BaseTableName = "BaseTableName";
        internal const string DataType = "DataType";
        internal const string AllowDBNull = "AllowDBNull";
        internal const string ProviderType = "ProviderType";
        internal const string IsAliased = "IsAliased";
        internal const string IsExpression = "IsExpression";
        internal const string IsIdentity = "IsIdentity";
        internal const string IsAutoIncrement = "IsAutoIncrement";
        internal const string IsRowVersion = "IsRowVersion";
        internal const string IsHidden = "IsHidden";
        internal const string IsLong = "IsLong";
        internal const string IsReadOnly = "IsReadOnly";
    }

    /// <summary>
    /// Column names of the table metadata collection.
    /// </summary>
    internal static class TableColumns
    {
        /// <summary>
        /// Unlike the mixed-case schema table names above, these upper-case names are the headers
        /// of the rows returned for the Tables collection.
        /// </summary>
        internal const string TableCatalog = "TABLE_CATALOG";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string TableType = "TABLE_TYPE";
    }

    /// <summary>
    /// Restriction names for the table metadata collection.
    /// </summary>
    internal static class TableInfoRestrictionNames
    {
        /// <summary>
        /// These strings are the same as those in TableColumns but have a different role: they
        /// identify restrictions that narrow a GetSchema query. GetSchema itself takes restriction
        /// values as a positional string array, so the order of the values passed is what it reads.
        /// </summary>
        internal const string TableCatalog = "TABLE_CATALOG";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string TableType = "TABLE_TYPE";
    }

    /// <summary>
    /// Names of special parameters.
    /// </summary>
    internal static class ParameterNames
    {
        /// <summary>
        /// Both names carry the @ prefix, so they match only parameter names that also include it.
        /// </summary>
        internal const string ReturnValue = "@RETURN_VALUE";
        internal const string TableReturnValue = "@TABLE_RETURN_VALUE";
    }

    /// <summary>
    /// Restriction names for the column metadata collection.
    /// </summary>
    internal static class ColumnRestrictionNames
    {
        /// <summary>
        /// A null value in a restriction position leaves that part unfiltered, so leaving
        /// COLUMN_NAME null returns every column of the matched table.
        /// </summary>
        internal const string TableCatalog = "TABLE_CATALOG";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string ColumnName = "COLUMN_NAME";
    }

    /// <summary>
    /// Names of the metadata collections.
    /// </summary>
    internal static class SchemaCollectionNames
    {
        /// <summary>
        /// The first five names are the common collections every ADO.NET provider exposes. Support
        /// for the rest depends on the provider behind the connection.
        /// </summary>
        internal const string MetaDataCollections = "MetaDataCollections";
        internal const string DataSourceInformation = "DataSourceInformation";
        internal const string DataTypes = "DataTypes";
        internal const string Restrictions = "Restrictions";
        internal const string ReservedWords = "ReservedWords";
        internal const string Databases = "Databases";
        internal const string Tables = "Tables";
        internal const string Columns = "Columns";
        internal const string Users = "Users";
        /// <summary>
        /// Several collection names contain spaces, such as "Foreign Keys", "Foreign Key Columns"
        /// and "Procedure Parameters", and they must be passed with those spaces intact.
        /// </summary>
        internal const string ForeignKeys = "Foreign Keys";
        internal const string IndexColumns = "IndexColumns";
        internal const string Indexes = "Indexes";
        internal const string ForeignKeyColumns = "Foreign Key Columns";
        internal const string UDF = "UDF";
        internal const string Views = "Views";
        internal const string ViewColumns = "ViewColumns";
        internal const string ProcedureParameters = "Procedure Parameters";
        internal const string Procedures = "Procedures";
        internal const string Triggers = "Triggers";
    }

    /// <summary>
    /// Column names of the synonym metadata collection.
    /// </summary>
    internal static class SynonymColumns
    {
        internal const string Owner = "OWNER";
        /// <summary>
        /// The constant is named SynonymTableName, but its value is the plain TABLE_NAME header,
        /// the same text as TableColumns.TableName.
        /// </summary>
        internal const string SynonymTableName = "TABLE_NAME";
        internal const string SynonymType = "TYPE";
    }

    /// <summary>
    /// Restriction names for the index column metadata collection.
    /// </summary>
    internal static class IndexColumnRestrictionNames
    {
        /// <summary>
        /// A constraint's schema and name are paired here with the table schema, table and column
        /// it covers.
        /// </summary>
        internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string ColumnName = "COLUMN_NAME";
    }

    /// <summary>
    /// Restriction names for the foreign key metadata collections.
    /// </summary>
    internal static class ForeignKeyRestrictionNames
    {
        internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        /// <summary>
        /// Two parallel triples follow, FOREIGN_* and UNIQUE_*, each giving a schema, a table and a
        /// column alongside the constraint schema and name above.
        /// </summary>
        internal const string ForeignTableSchema = "FOREIGN_TABLE_SCHEMA";
        internal const string ForeignTable = "FOREIGN_TABLE";
        internal const string ForeignColumn = "FOREIGN_COLUMN";
        internal const string UniqueTableSchema = "UNIQUE_TABLE_SCHEMA";
        internal const string UniqueTable = "UNIQUE_TABLE";
        internal const string UniqueColumn = "UNIQUE_COLUMN";
    }
}
