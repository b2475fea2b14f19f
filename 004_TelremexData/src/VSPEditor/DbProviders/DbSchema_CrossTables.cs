/*
 * Lists the column names of a schema table as string constants, each equal to its member name. It
 * shares most names with ColumnMetadataNames but adds IsRowID, IsByteSemantic, IsAliased,
 * IsExpression and UdtTypeName, and lacks BaseCatalogName, IsRowVersion and IsAutoIncrement. Code
 * that needs one of those names must take it from a class that defines it.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>スキーマテーブルのカラム名(IsByteSemantic・IsRowID を含む)。</para>
    /// </summary>
    internal static class DbSchema_CrossTables {
        internal const string ColumnName = "ColumnName";
        internal const string ColumnOrdinal = "ColumnOrdinal";
        internal const string ColumnSize = "ColumnSize";
        internal const string NumericPrecision = "NumericPrecision";
        internal const string NumericScale = "NumericScale";
        internal const string IsUnique = "IsUnique";
        internal const string IsKey = "IsKey";
        internal const string IsRowID = "IsRowID";
        internal const string BaseColumnName = "BaseColumnName";
        internal const string BaseSchemaName = "BaseSchemaName";
        internal const string BaseTableName = "BaseTableName";
        internal const string DataType = "DataType";
        internal const string ProviderType = "ProviderType";
        internal const string AllowDBNull = "AllowDBNull";
        internal const string IsAliased = "IsAliased";
        /// <summary>
        /// IsByteSemantic and IsRowID exist only in this class among the name classes here.
        /// </summary>
        internal const string IsByteSemantic = "IsByteSemantic";
        internal const string IsExpression = "IsExpression";
        internal const string IsHidden = "IsHidden";
        internal const string IsReadOnly = "IsReadOnly";
        internal const string IsLong = "IsLong";
        internal const string UdtTypeName = "UdtTypeName";
    }
}
