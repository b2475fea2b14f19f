/*
 * Holds two three-letter upper-case key codes as exact string constants.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class IndexKeyCodes
	{
		internal const string Pri = "PRI";
		internal const string Uni = "UNI";
	}
}
