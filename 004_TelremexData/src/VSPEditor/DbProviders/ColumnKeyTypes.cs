/*
 * Holds the two key-type codes, primary and unique, as string constants.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>カラムのキー種別。</para>
    /// </summary>
    internal static class ColumnKeyTypes {
        internal const string Pri = "PRI";
        internal const string Uni = "UNI";
    }
}
