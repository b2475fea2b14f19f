/*
 * Holds 22 column-schema names whose values equal their member names. The set is identical, in
 * content and order, to SqlColumnSchemaNames. Compared with ColumnSchemaNames, it adds
 * BaseCatalogName, IsIdentity, IsAutoIncrement and IsRowVersion and drops IsRowID, IsByteSemantic
 * and UdtTypeName.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class ExtendedColumnSchemaNames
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
		/// SqlColumnSchemaNames holds these same strings, so changing a value here alone would make
		/// the two sets differ.
		/// </summary>
		internal const string IsIdentity = "IsIdentity";
		internal const string IsAutoIncrement = "IsAutoIncrement";
		internal const string IsRowVersion = "IsRowVersion";
		internal const string IsHidden = "IsHidden";
		internal const string IsLong = "IsLong";
		internal const string IsReadOnly = "IsReadOnly";
	}
}
