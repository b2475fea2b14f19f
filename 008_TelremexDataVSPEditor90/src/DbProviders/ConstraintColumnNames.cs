/*
 * Holds upper-case column names that describe a constraint. The first two give its schema and
 * name, and the rest give a foreign side and a unique side, each as catalog, schema, table and
 * column.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class ConstraintColumnNames
	{
		internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
		internal const string ConstraintName = "CONSTRAINT_NAME";
		internal const string ForeignTableCatalog = "FOREIGN_TABLE_CATALOG";
		internal const string ForeignTableSchema = "FOREIGN_TABLE_SCHEMA";
		internal const string ForeignTable = "FOREIGN_TABLE";
		internal const string ForeignColumn = "FOREIGN_COLUMN";
		internal const string UniqueTableCatalog = "UNIQUE_TABLE_CATALOG";
		internal const string UniqueTableSchema = "UNIQUE_TABLE_SCHEMA";
		internal const string UniqueTable = "UNIQUE_TABLE";
		internal const string UniqueColumn = "UNIQUE_COLUMN";
	}
}
