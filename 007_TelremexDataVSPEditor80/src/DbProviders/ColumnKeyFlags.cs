/*
 * Holds the primary and unique key flag strings as compile-time constants.
 */
namespace Telremex.Data.VSPEditor80.DbProviders
{
    internal static class ColumnKeyFlags
    {
        internal const string PrimaryFlag = "PRI";
        internal const string UniqueFlag = "UNI";
    }
}
