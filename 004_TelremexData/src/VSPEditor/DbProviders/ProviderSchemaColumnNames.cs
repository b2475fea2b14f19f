/*
 * Holds the column names of a provider's schema table as string constants, each equal to its
 * member name. It is the largest of the three schema-table name classes here: besides every name
 * in ColumnMetadataNames, it adds BaseServerName, IsAliased, IsExpression, IsIdentity,
 * DataTypeName, ProviderSpecificDataType and the type-detail names at the end.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>プロバイダーのスキーマテーブルのカラム名。</para>
    /// </summary>
    internal static class ProviderSchemaColumnNames {
        internal const string ColumnName = "ColumnName";
        internal const string ColumnOrdinal = "ColumnOrdinal";
        internal const string ColumnSize = "ColumnSize";
        internal const string NumericPrecision = "NumericPrecision";
        internal const string NumericScale = "NumericScale";
        internal const string IsUnique = "IsUnique";
        internal const string IsKey = "IsKey";
        /// <summary>
        /// BaseServerName appears only in this class, alongside the four Base names it shares with
        /// ColumnMetadataNames.
        /// </summary>
        internal const string BaseServerName = "BaseServerName";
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
        /// <summary>
        /// ProviderSpecificDataType and DataTypeName are likewise unique to this class among the
        /// name classes here.
        /// </summary>
        internal const string ProviderSpecificDataType = "ProviderSpecificDataType";
        internal const string DataTypeName = "DataTypeName";
        /// <summary>
        /// The names from XmlSchemaCollectionDatabase through IsColumnSet have no counterpart in
        /// the other name classes; UdtAssemblyQualifiedName is a different name from the
        /// UdtTypeName in DbSchema_CrossTables.
        /// </summary>
        internal const string XmlSchemaCollectionDatabase = "XmlSchemaCollectionDatabase";
        internal const string XmlSchemaCollectionOwningSchema = "XmlSchemaCollectionOwningSchema";
        internal const string XmlSchemaCollectionName = "XmlSchemaCollectionName";
        internal const string UdtAssemblyQualifiedName = "UdtAssemblyQualifiedName";
        internal const string NonVersionedProviderType = "NonVersionedProviderType";
        internal const string IsColumnSet = "IsColumnSet";
    }
}
