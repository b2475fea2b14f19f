/*
 * Holds the uppercase column names OWNER, TABLE_NAME and TYPE of a table-owner listing.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>テーブルオーナー一覧のカラム名。</para>
    /// </summary>
    internal static class OwnerTableColumnNames {
        internal const string Owner = "OWNER";
        internal const string TableName = "TABLE_NAME";
        internal const string Type = "TYPE";
    }
}
