/*
 * Holds the same 22 column-schema names as ExtendedColumnSchemaNames, in the same order and with
 * the same values. Each value equals its member name, and the set includes BaseCatalogName and the
 * identity, auto-increment and row-version flags that ColumnSchemaNames lacks.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class SqlColumnSchemaNames
	{
		internal const string ColumnName = "ColumnName";
		internal const string ColumnOrdinal = "ColumnOrdinal";
		internal const string ColumnSize = "ColumnSize";
		internal const string NumericPrecision = "NumericPrecision";
		internal const string NumericScale = "NumericScale";
		internal const string IsUnique = "IsUnique";
		internal const string IsKey = "IsKey";
		internal const string BaseCatalogName = "BaseCatalogName";
		internal const string BaseColumnName = "BaseColumnName";
		internal const string BaseSchemaName = "BaseSchemaName";
		internal const string BaseTableName = "BaseTableName";
		internal const string DataType = "DataType";
		internal const string AllowDBNull = "AllowDBNull";
		internal const string ProviderType = "ProviderType";
		internal const string IsAliased = "IsAliased";
		internal const string IsExpression = "IsExpression";
		/// <summary>
		/// IsIdentity and IsAutoIncrement are separate names, so a lookup by one name does not find
		/// a column stored under the other.
		/// </summary>
		internal const string IsIdentity = "IsIdentity";
		internal const string IsAutoIncrement = "IsAutoIncrement";
		internal const string IsRowVersion = "IsRowVersion";
		internal const string IsHidden = "IsHidden";
		internal const string IsLong = "IsLong";
		internal const string IsReadOnly = "IsReadOnly";
	}
}
