/*
 * Holds nine upper-case table column names. The first four share their values with
 * TableColumnNames and the first three with ColumnUsageNames. The remaining five cover TABLE_GUID,
 * DESCRIPTION, TABLE_PROPID and the two date columns.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class TableInfoNames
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
}
