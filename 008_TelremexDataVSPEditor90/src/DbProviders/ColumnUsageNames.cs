/*
 * Holds four upper-case column names that locate a column by its catalog, schema, table and column
 * name.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class ColumnUsageNames
	{
		internal const string TableCatalog = "TABLE_CATALOG";
		internal const string TableSchema = "TABLE_SCHEMA";
		internal const string TableName = "TABLE_NAME";
		internal const string ColumnName = "COLUMN_NAME";
	}
}
