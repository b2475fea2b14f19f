/*
 * Holds two parameter names, and each value includes the leading @ sign.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class ReturnParameterNames
	{
		internal const string ReturnValue = "@RETURN_VALUE";
		internal const string TableReturnValue = "@TABLE_RETURN_VALUE";
	}
}
