/*
 * Holds the three constraint type strings, written in upper case and with a space inside PRIMARY
 * KEY and FOREIGN KEY.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class ConstraintTypeNames
	{
		internal const string PrimaryKey = "PRIMARY KEY";
		internal const string ForeignKey = "FOREIGN KEY";
		internal const string Unique = "UNIQUE";
	}
}
