/*
 * Decides whether a column described by a schema DataRow appears in a set of key, index or
 * constraint rows that belong to a given table. Every check scans the rows in order and returns
 * true on the first row whose table and column names equal the target's, ignoring case under
 * invariant culture. Some checks compare schema, table and column names, read from TABLE_SCHEMA,
 * TABLE_NAME and COLUMN_NAME. Other checks pass straight to MatchesTableColumn, which reads TABLE
 * and COLUMN and compares no schema. A null argument, an empty row array or no matching row gives
 * false.
 */
using System;
using System.Data;
using Telremex.Data.VSPEditor90.DbProviders;

namespace Telremex.Data.VSPEditor90
{
    using DataRow = System.Data.DataRow;

    internal static partial class DbConnectionUiDialog
    {
        internal static partial class ColumnMatching
        {
            /// <summary>
            /// Matches on schema, table and column name together. Each row must carry TABLE_SCHEMA,
            /// TABLE_NAME and COLUMN_NAME, and the column row must carry ColumnName, or the DataRow
            /// indexer throws.
            /// </summary>
            private static bool IsKeyColumn(DbProviders.DbObject table, DataRow column, DataRow[] rows)
            {
                // A null argument means there is nothing to match, so the result is false and no
                // exception is raised.
                if (table == null || column == null || rows == null)
                {
                    return false;
                }

                object value = null;
                string schemaName, tableName, columnName, name;

                foreach (DataRow row in rows)
                {
                    value = row["TABLE_SCHEMA"];
                    // Any value that is not a string, such as DBNull, becomes an empty string.
                    // That empty string then equals only a table Schema that is also empty, not
                    // one that is null.
                    schemaName = value is string ? value.ToString() : string.Empty;
                    value = row["TABLE_NAME"];
                    tableName = value is string ? value.ToString() : string.Empty;

                    // For example, a row with dbo and Orders matches a table with Schema DBO and
                    // Name orders, because case is ignored.
                    if (string.Equals(schemaName, table.Schema, StringComparison.InvariantCultureIgnoreCase)
                        && string.Equals(tableName, table.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = row["COLUMN_NAME"];
                        columnName = value is string ? value.ToString() : string.Empty;
                        value = column["ColumnName"];
                        name = value is string ? value.ToString() : string.Empty;

                        if (string.Equals(columnName, name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Stops at the first hit, so any later rows are never read.
                            return true;
                        }
                    }
                }

                // Not a match
                return false;
            }

            /// <summary>
            /// Delegates to MatchesTableColumn, so only the table and column names count here and
            /// the schema does not.
            /// </summary>
            private static bool IsTableKeyColumn(DbProviders.DbObject table, DataRow column, DataRow[] rows)
            {
                return MatchesTableColumn(table, column, rows);
            }

            /// <summary>
            /// Uses the same three-part schema, table and column match as IsKeyColumn, but reads
            /// Schema and Name from a ColumnLinkIndex.
            /// </summary>
            private static bool IsIndexColumn(DbProviders.ColumnLinkIndex table, DataRow column, DataRow[] rows)
            {
                if (table == null || column == null || rows == null)
                {
                    return false;
                }

                object value = null;
                string schemaName, tableName, columnName, name;

                foreach (DataRow row in rows)
                {
                    value = row["TABLE_SCHEMA"];
                    schemaName = value is string ? value.ToString() : string.Empty;
                    value = row["TABLE_NAME"];
                    tableName = value is string ? value.ToString() : string.Empty;

                    if (string.Equals(schemaName, table.Schema, StringComparison.InvariantCultureIgnoreCase)
                        && string.Equals(tableName, table.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = row["COLUMN_NAME"];
                        columnName = value is string ? value.ToString() : string.Empty;
                        value = column["ColumnName"];
                        name = value is string ? value.ToString() : string.Empty;

                        if (string.Equals(columnName, name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                // Not a match
                return false;
            }

            /// <summary>
            /// This overload takes a DbObject and uses the name-only match from MatchesTableColumn,
            /// unlike the ColumnLinkIndex overload above.
            /// </summary>
            internal static bool IsIndexColumn(DbProviders.DbObject table, DataRow column, DataRow[] rows)
            {
                return MatchesTableColumn(table, column, rows);
            }

            private static bool IsForeignKeyColumn(DbProviders.DbObject table, DataRow column, DataRow[] rows)
            {
                return MatchesTableColumn(table, column, rows);
            }

            internal static bool IsConstraintColumn(DbProviders.DbObject table, DataRow column, DataRow[] rows)
            {
                return MatchesTableColumn(table, column, rows);
            }

            /// <summary>
            /// Shared matcher for the delegating checks. It reads the TABLE and COLUMN fields
            /// rather than the TABLE_NAME and COLUMN_NAME fields.
            /// </summary>
            private static bool MatchesTableColumn(DbProviders.DbObject table, DataRow column, DataRow[] rows)
            {
                if (table == null || column == null || rows == null)
                {
                    return false;
                }

                object value = null;
                string tableName, columnName, name;

                foreach (DataRow row in rows)
                {
                    value = row["TABLE"];
                    tableName = value is string ? value.ToString() : string.Empty;

                    // No schema is compared, so rows for a same-named table in any schema count as
                    // a match.
                    if (string.Equals(tableName, table.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = row["COLUMN"];
                        columnName = value is string ? value.ToString() : string.Empty;
                        value = column["ColumnName"];
                        name = value is string ? value.ToString() : string.Empty;

                        if (string.Equals(columnName, name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                // Not a match
                return false;
            }
        }
    }
}
