/*
 * Six private helpers answer one question: does a column, given as a row whose "ColumnName" field
 * holds its name, appear in an array of rows that each describe a column of some table? Each
 * helper scans the array and keeps only rows whose table (and, in the SQL Server and catalog-based
 * OLE DB forms, schema) matches the table held by the session or catalog. It then compares the
 * row's column name with the column's name, ignoring case under the invariant culture. The helpers
 * differ only in the field names they read: "TABLE_SCHEMA", "TABLE_NAME" and "COLUMN_NAME" in two
 * of them, "TABLE" and "COLUMN" in the other four.
 */
using System;
using System.Data;
using System.Data.OleDb;

using Telremex.Data;
using Telremex.Data.VSPEditor.DbProviders;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.Utility;

namespace Telremex.Data.SqlObjWizard
{
    static partial class Common
    {
        static internal partial class DbProviders
        {
            /// <summary>
            /// Reads the schema, table and column fields from each row of inColumns. Returns true
            /// at the first row whose schema, table and column all match, so duplicate rows change
            /// nothing.
            /// </summary>
            static private bool ExistsColumnListSqlServer(DbProviderSchemaSession session, System.Data.DataRow column, System.Data.DataRow[] inColumns)
            {
                // A null argument gives false instead of an exception, so callers cannot tell "not
                // found" apart from "nothing to search".
                if ((session == null) || (column == null) || (inColumns == null))
                {
                    return false;
                }

                // val is reused for every field read, and each value is narrowed to a string right
                // after it is read.
                object val = null;
                string schema, name, inColumnName, columnName;

                // An empty inColumns array skips the loop and ends with false.
                foreach (System.Data.DataRow inColumn in inColumns)
                {
                    val = inColumn["TABLE_SCHEMA"];
                    // Any non-string value, including DBNull for a missing schema, becomes
                    // String.Empty, so a row without a schema matches only when session.SchemaName
                    // compares equal to an empty string under StringUtility.IsEqual.
                    schema = (val is string ? val.ToString() : String.Empty);

                    // Each inColumn row must have these fields, or the DataRow indexer throws.
                    // Missing values, such as DBNull, become String.Empty instead of throwing.
                    val = inColumn["TABLE_NAME"];
                    name = (val is string ? val.ToString() : String.Empty);

                    // Example: for a row with "dbo" and "Orders", a session with SchemaName "DBO"
                    // and TableName "orders" passes this test, because both comparisons ignore
                    // case.
                    if (StringUtility.IsEqual(schema, session.SchemaName, StringComparison.InvariantCultureIgnoreCase) &&
                        StringUtility.IsEqual(name, session.TableName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The column name is read only for rows of the session's table, so rows of
                        // other tables never need a usable COLUMN_NAME value.
                        val = inColumn["COLUMN_NAME"];
                        inColumnName = (val is string ? val.ToString() : String.Empty);

                        // column["ColumnName"] does not change between rows, but it is read again
                        // for each row that passes the table test.
                        val = column["ColumnName"];
                        columnName = (val is string ? val.ToString() : String.Empty);

                        // Continuing the example, a COLUMN_NAME of "OrderId" and a ColumnName of
                        // "ORDERID" match here, so the method returns true.
                        if (StringUtility.IsEqual(inColumnName, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Matches on table and column only. The rows carry no schema field, so two tables with
            /// the same name in different schemas cannot be told apart.
            /// </summary>
            static private bool ExistsColumnListSqlServerCe(DbProviderSession session, System.Data.DataRow column, System.Data.DataRow[] inColumns)
            {
                if ((session == null) || (column == null) || (inColumns == null))
                {
                    return false;
                }

                object val = null;
                string name, inColumnName, columnName;

                foreach (System.Data.DataRow inColumn in inColumns)
                {
                    // This variant reads "TABLE" and "COLUMN" in place of TABLE_NAME and
                    // COLUMN_NAME. Rows laid out the other way make the indexer throw.
                    val = inColumn["TABLE"];
                    name = (val is string ? val.ToString() : String.Empty);

                    if (StringUtility.IsEqual(name, session.TableName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        val = inColumn["COLUMN"];
                        inColumnName = (val is string ? val.ToString() : String.Empty);

                        // A ColumnName that is null or not a string becomes String.Empty and can
                        // then match only a row whose COLUMN value also ends up as an empty
                        // string.
                        val = column["ColumnName"];
                        columnName = (val is string ? val.ToString() : String.Empty);

                        if (StringUtility.IsEqual(inColumnName, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Same logic as the SQL Server variant, but the schema and table to match come from a
            /// DbProviderCatalog instead of a session.
            /// </summary>
            static private bool ExistsColumnListOleDb(DbProviderCatalog catalog, System.Data.DataRow column, System.Data.DataRow[] inColumns)
            {
                if ((catalog == null) || (column == null) || (inColumns == null))
                {
                    return false;
                }

                object val = null;
                string schema, name, inColumnName, columnName;

                foreach (System.Data.DataRow inColumn in inColumns)
                {
                    val = inColumn["TABLE_SCHEMA"];
                    schema = (val is string ? val.ToString() : String.Empty);

                    val = inColumn["TABLE_NAME"];
                    name = (val is string ? val.ToString() : String.Empty);

                    // Both the schema and the table must match, and each comparison ignores case
                    // under the invariant culture.
                    if (StringUtility.IsEqual(schema, catalog.SchemaName, StringComparison.InvariantCultureIgnoreCase) &&
                        StringUtility.IsEqual(name, catalog.TableName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        val = inColumn["COLUMN_NAME"];
                        inColumnName = (val is string ? val.ToString() : String.Empty);

                        val = column["ColumnName"];
                        columnName = (val is string ? val.ToString() : String.Empty);

                        if (StringUtility.IsEqual(inColumnName, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// This overload takes a session instead of a catalog. It reads the "TABLE" and
            /// "COLUMN" fields and checks no schema, like the SQL Server CE variant.
            /// </summary>
            static private bool ExistsColumnListOleDb(DbProviderSession session, System.Data.DataRow column, System.Data.DataRow[] inColumns)
            {
                if ((session == null) || (column == null) || (inColumns == null))
                {
                    return false;
                }

                object val = null;
                string name, inColumnName, columnName;

                foreach (System.Data.DataRow inColumn in inColumns)
                {
                    // Because of this field layout, rows built for the catalog overload, which use
                    // TABLE_NAME, do not fit here: the indexer throws before any comparison is
                    // made.
                    val = inColumn["TABLE"];
                    name = (val is string ? val.ToString() : String.Empty);

                    if (StringUtility.IsEqual(name, session.TableName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        val = inColumn["COLUMN"];
                        inColumnName = (val is string ? val.ToString() : String.Empty);

                        val = column["ColumnName"];
                        columnName = (val is string ? val.ToString() : String.Empty);

                        if (StringUtility.IsEqual(inColumnName, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// The body matches the SQL Server CE variant line for line, so a change to the
            /// matching rule has to be made in each copy.
            /// </summary>
            static private bool ExistsColumnListOdbc(DbProviderSession session, System.Data.DataRow column, System.Data.DataRow[] inColumns)
            {
                if ((session == null) || (column == null) || (inColumns == null))
                {
                    return false;
                }

                object val = null;
                string name, inColumnName, columnName;

                foreach (System.Data.DataRow inColumn in inColumns)
                {
                    // Only the table name narrows the search. Any schema information in the row is
                    // ignored.
                    val = inColumn["TABLE"];
                    name = (val is string ? val.ToString() : String.Empty);

                    if (StringUtility.IsEqual(name, session.TableName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        val = inColumn["COLUMN"];
                        inColumnName = (val is string ? val.ToString() : String.Empty);

                        val = column["ColumnName"];
                        columnName = (val is string ? val.ToString() : String.Empty);

                        if (StringUtility.IsEqual(inColumnName, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// This is the fallback layout. Rows that have no "TABLE" or "COLUMN" field make the
            /// System.Data.DataRow indexer throw instead of returning false.
            /// </summary>
            static private bool ExistsColumnListDefault(DbProviderSession session, System.Data.DataRow column, System.Data.DataRow[] inColumns)
            {
                // Null checks come first, so a null session never reaches session.TableName.
                if ((session == null) || (column == null) || (inColumns == null))
                {
                    return false;
                }

                object val = null;
                string name, inColumnName, columnName;

                // The same first-match scan as the other session-based variants.
                foreach (System.Data.DataRow inColumn in inColumns)
                {
                    val = inColumn["TABLE"];
                    name = (val is string ? val.ToString() : String.Empty);

                    if (StringUtility.IsEqual(name, session.TableName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        val = inColumn["COLUMN"];
                        inColumnName = (val is string ? val.ToString() : String.Empty);

                        val = column["ColumnName"];
                        columnName = (val is string ? val.ToString() : String.Empty);

                        // The first match returns at once. Later rows, including malformed ones,
                        // are never read.
                        if (StringUtility.IsEqual(inColumnName, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                // Reached when no row matched both the table and the column, or when inColumns was
                // empty.
                return false;
            }
        }
    }
}
