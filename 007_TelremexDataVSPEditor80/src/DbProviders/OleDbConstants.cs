/*
 * Lists further sets of string constants for column metadata, table listings and procedure return
 * values, each held in its own static class. The metadata set repeats every field name in
 * ColumnSchemaNames and adds more, among them alias, expression, identity, server, XML schema
 * collection and user-defined type fields. As all members are const strings, a caller's lookup
 * finds a column only when its name matches the spelling held here.
 */
namespace Telremex.Data.VSPEditor80.DbProviders
{
    /// <summary>
    /// Extends the ColumnSchemaNames set; shared fields keep identical spellings, so a name taken
    /// from either class finds the same column.
    /// </summary>
    internal static class DataColumnSchemaNames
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
        internal const string IsUnique = "IsUnique";
        internal const string IsKey = "IsKey";
        /// <summary>
        /// These three flags mark a column that is renamed, computed, or filled by the database
        /// rather than by the caller.
        /// </summary>
        internal const string IsAliased = "IsAliased";
        internal const string IsExpression = "IsExpression";
        internal const string IsIdentity = "IsIdentity";
        internal const string IsAutoIncrement = "IsAutoIncrement";
        internal const string IsRowVersion = "IsRowVersion";
        internal const string IsHidden = "IsHidden";
        internal const string BaseServerName = "BaseServerName";
        internal const string BaseCatalogName = "BaseCatalogName";
        internal const string BaseColumnName = "BaseColumnName";
        internal const string BaseSchemaName = "BaseSchemaName";
        internal const string BaseTableName = "BaseTableName";
        /// <summary>
        /// From here on the names describe type details beyond the basic set: declared type name,
        /// unversioned provider type, XML schema collection, user-defined type and column set.
        /// </summary>
        internal const string DataTypeName = "DataTypeName";
        internal const string NonVersionedProviderType = "NonVersionedProviderType";
        internal const string XmlSchemaCollectionDatabase = "XmlSchemaCollectionDatabase";
        internal const string XmlSchemaCollectionOwningSchema = "XmlSchemaCollectionOwningSchema";
        internal const string XmlSchemaCollectionName = "XmlSchemaCollectionName";
        internal const string UdtAssemblyQualifiedName = "UdtAssemblyQualifiedName";
        internal const string ProviderSpecificDataType = "ProviderSpecificDataType";
        internal const string IsColumnSet = "IsColumnSet";
    }

    /// <summary>
    /// Column headings of a table listing row: catalog, schema, name and type, followed by
    /// identifier, description, property id and creation and modification times.
    /// </summary>
    internal static class TableListNames
    {
        internal const string TableCatalog = "TABLE_CATALOG";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string TableType = "TABLE_TYPE";
        internal const string TableGuid = "TABLE_GUID";
        internal const string Description = "DESCRIPTION";
        internal const string TablePropId = "TABLE_PROPID";
        internal const string DateCreated = "DATE_CREATED";
        internal const string DateModified = "DATE_MODIFIED";
    }

    /// <summary>
    /// Holds the same RETURN_VALUE text as ReturnValueNames, kept in a class of its own.
    /// </summary>
    internal static class ProcedureReturnNames
    {
        internal const string ReturnValue = "RETURN_VALUE";
    }
}
