/*
 * Works out which primary-key tables a table's column points to, using the foreign-key rows of the
 * relation schema. IsReferenceColumn checks whether any row's FOREIGN_COLUMN matches the column's
 * ColumnName, ignoring case. SearchPKTableInProviders runs that check first. It then turns each
 * matching row's UNIQUE_TABLE_OWNER and UNIQUE_TABLE into a DbObject, leaving out tables already
 * in the caller's list or already collected.
 */
using System;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor90
{
    using DataRow = System.Data.DataRow;

    internal static partial class VSPackageHelper
    {
        internal static partial class SchemaReader
        {
            /// <summary>
            /// True when one of the table's foreign key rows (FOREIGN_TABLE_OWNER, FOREIGN_TABLE,
            /// FOREIGN_COLUMN, as the relation schema gives them) names the column.
            /// </summary>
            private static bool IsReferenceColumn(DbProviders.DbObject table, DataRow column, DataRow[] rows)
            {
                // Any missing input gives "no match" rather than an exception.
                if (table == null || column == null || rows == null)
                {
                    return false;
                }

                object value = column["ColumnName"];
                // A ColumnName that is not a string, such as DBNull, becomes an empty name. A
                // DBNull FOREIGN_COLUMN becomes null through "as", and null never equals the empty
                // string, so that pair never matches.
                string name = value is string ? value.ToString() : string.Empty;

                foreach (DataRow row in rows)
                {
                    value = row["FOREIGN_COLUMN"];

                    if (string.Equals(value as string, name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// The tables (UNIQUE_TABLE_OWNER, UNIQUE_TABLE) that the column refers to through the
            /// table's foreign key rows and that are not among the providers yet.
            /// </summary>
            private static List<DbProviders.DbObject> SearchPKTableInProviders(List<DbProviders.DbObject> providers, DbProviders.DbObject provider, DataRow column, DataRow[] rows)
            {
                List<DbProviders.DbObject> tables = new List<DbProviders.DbObject>();

                // If provider is null, IsReferenceColumn returns false, so the empty list comes
                // back before provider.DatabaseName is read.
                if (rows == null || !IsReferenceColumn(provider, column, rows))
                {
                    return tables;
                }

                object value = column["ColumnName"];
                string name = value is string ? value.ToString() : string.Empty;
                DbProviders.DbObject table;

                foreach (DataRow row in rows)
                {
                    if (string.Equals(row["FOREIGN_COLUMN"] as string, name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The referenced table takes the referencing table's database name; only
                        // the owner and table name come from the row.
                        table = new DbProviders.DbObject(provider.DatabaseName, row["UNIQUE_TABLE_OWNER"] as string, row["UNIQUE_TABLE"] as string);

                        // Contains uses DbObject.Equals, so a table that differs only in letter
                        // case counts as present. Two foreign-key rows on this column naming the
                        // same table give a single entry.
                        if (!providers.Contains(table) && !tables.Contains(table))
                        {
                            tables.Add(table);
                        }
                    }
                }

                return tables;
            }
        }
    }
}
