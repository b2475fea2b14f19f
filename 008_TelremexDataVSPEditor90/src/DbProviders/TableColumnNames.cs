/*
 * Holds four upper-case column names for a table listing, and each member is named exactly as its
 * value.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class TableColumnNames
	{
		internal const string TABLE_CATALOG = "TABLE_CATALOG";
		internal const string TABLE_SCHEMA = "TABLE_SCHEMA";
		internal const string TABLE_NAME = "TABLE_NAME";
		internal const string TABLE_TYPE = "TABLE_TYPE";
	}
}
