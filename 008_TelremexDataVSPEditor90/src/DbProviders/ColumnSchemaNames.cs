/*
 * Holds, as internal constants, the column names used to read a column-schema table, such as the
 * one DbDataReader.GetSchemaTable returns. Sharing these constants keeps every lookup spelled the
 * same way, and each value equals its member name.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class ColumnSchemaNames
	{
		internal const string ColumnName = "ColumnName";
		internal const string ColumnOrdinal = "ColumnOrdinal";
		internal const string ColumnSize = "ColumnSize";
		internal const string NumericPrecision = "NumericPrecision";
		internal const string NumericScale = "NumericScale";
		internal const string IsUnique = "IsUnique";
		internal const string IsKey = "IsKey";
		/// <summary>
		/// IsRowID, IsByteSemantic and UdtTypeName appear only in this set.
		/// ExtendedColumnSchemaNames and SqlColumnSchemaNames instead carry BaseCatalogName and the
		/// identity, auto-increment and row-version flags.
		/// </summary>
		internal const string IsRowID = "IsRowID";
		internal const string BaseColumnName = "BaseColumnName";
		internal const string BaseSchemaName = "BaseSchemaName";
		internal const string BaseTableName = "BaseTableName";
		internal const string DataType = "DataType";
		internal const string ProviderType = "ProviderType";
		internal const string AllowDBNull = "AllowDBNull";
		internal const string IsAliased = "IsAliased";
		internal const string IsByteSemantic = "IsByteSemantic";
		internal const string IsExpression = "IsExpression";
		internal const string IsHidden = "IsHidden";
		internal const string IsReadOnly = "IsReadOnly";
		internal const string IsLong = "IsLong";
		internal const string UdtTypeName = "UdtTypeName";
	}
}
