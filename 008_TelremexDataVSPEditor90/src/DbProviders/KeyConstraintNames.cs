/*
 * Repeats the primary-key and unique strings of ConstraintTypeNames but leaves out the foreign-key
 * string.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class KeyConstraintNames
	{
		internal const string PrimaryKey = "PRIMARY KEY";
		internal const string Unique = "UNIQUE";
	}
}
