/*
 * Holds the uppercase column names of a table listing: catalog, schema, name and type. TABLE_NAME
 * matches OwnerTableColumnNames.TableName exactly.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>テーブル一覧のカラム名。</para>
    /// </summary>
    internal static class TableColumnNames {
        internal const string TableCatalog = "TABLE_CATALOG";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string TableType = "TABLE_TYPE";
    }
}
