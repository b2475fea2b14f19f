/*
 * Names the columns of a column-metadata table as string constants, each equal to its member name,
 * so every lookup shares one spelling. Because each value is an internal const, it is copied into
 * every use inside this assembly, so changing one takes effect only when that assembly is rebuilt.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>カラムメタデータのカラム名。</para>
    /// </summary>
    internal static class ColumnMetadataNames {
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
        /// <summary>
        /// BaseSchemaName through BaseColumnName identify where a result column comes from;
        /// BaseCatalogName has no counterpart in DbSchema_CrossTables.
        /// </summary>
        internal const string BaseSchemaName = "BaseSchemaName";
        internal const string BaseCatalogName = "BaseCatalogName";
        internal const string BaseTableName = "BaseTableName";
        internal const string BaseColumnName = "BaseColumnName";
    }
}
