/*
 * Builds a database object model from live provider metadata. Starting from the given tables, or
 * every table when none are given, it follows foreign keys breadth-first to pull in referenced
 * tables. It then creates a Table for each one, with its columns and relations. Unique-constraint
 * and foreign-key metadata are fetched once and filtered per table with DataTable.Select
 * expressions, whose literal values go through EscapeFilterValue. The discovery loop must finish
 * before the build loop, because the build walks the enlarged table list.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Telremex.Data.VSPEditor90
{
    internal static partial class DataModelImport
    {
        internal static partial class DatabaseMetadataReader
        {
            /// <summary>
            /// Replaces database.Tables with a freshly built list. When the caller passes a
            /// non-empty providerTables, that same list object is extended in place with every
            /// table discovered through foreign keys. A null or empty argument is replaced locally,
            /// so the caller's list is left untouched.
            /// </summary>
            internal static void CreateObjectModel(ref Telremex.Data.VSPEditor.SqlobjectXml.Database database, System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> providerTables)
            {
                System.Collections.Generic.Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.DbObject> providers;
                // With no starting tables, the scan begins from every table the provider reports
                // for the connection string.
                if (providerTables == null || providerTables.Count < 1) {
                    providers = Telremex.Data.VSPEditor90.DbProviders.DbProviderFactory.Instance.GetTables(database.ConnectionString, false);
                    providerTables = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>(providers.Values);
                }
                // Both metadata tables are loaded once for the whole database and filtered in
                // memory per table, rather than queried per table.
                System.Data.DataTable table = Telremex.Data.VSPEditor90.DbProviders.DbProviderFactory.Instance.GetConstraints(database.ConnectionString, "UNIQUE");
                System.Data.DataTable table1 = Telremex.Data.VSPEditor90.DbProviders.DbProviderFactory.Instance.GetForeignKeys(database.ConnectionString);
                System.Data.DataTable tables = null;
                System.Data.DataRow[] rows = null;
                System.Data.DataRow[] rows1 = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Table table2 = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Column column = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Relation relation = null;
                Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair columnPair = null;
                bool isKey, unique;
                bool isForeignKey = false;
                object value = null;
                string relationSchema, constraintName, fromColumn, toColumn;
                // This must be a copy. The first pass enumerates it while AddRange grows
                // providerTables, and enumerating the list being changed would throw an
                // InvalidOperationException.
                System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> tablesToScan = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>(providerTables);
                System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> nextTables = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
                System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> relatedTables = null;
                // Each pass scans one breadth-first level. Tables found while scanning level N are
                // collected in nextTables and become level N+1. The loop stops only after a pass
                // that adds nothing.
                while (tablesToScan != null && tablesToScan.Count > 0) {
                    foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject scanTable in tablesToScan) {
                        tables = Telremex.Data.VSPEditor90.DbProviders.DbProviderFactory.Instance.GetColumns(database.ConnectionString, scanTable.FullName);
                        // A missing schema must be matched with "is NULL", because an equality
                        // test against an empty literal would not match a null column value. For a
                        // table with schema "dbo" and name "Order", the filter is
                        // FOREIGN_TABLE_SCHEMA = 'dbo' AND FOREIGN_TABLE = 'Order'.
                        if (string.IsNullOrEmpty(scanTable.Schema)) {
                            rows1 = table1.Select(string.Format("{0} is NULL AND {1} = '{2}'", (object)"FOREIGN_TABLE_SCHEMA", (object)"FOREIGN_TABLE", (object)EscapeFilterValue(scanTable.Name)));
                        } else {
                            System.Data.DataTable rows2 = table1;
                            string format = "{0} = '{1}' AND {2} = '{3}'";
                            object[] objArray = new object[4];
                            objArray[0] = "FOREIGN_TABLE_SCHEMA";
                            objArray[1] = EscapeFilterValue(scanTable.Schema);
                            objArray[2] = "FOREIGN_TABLE";
                            objArray[3] = EscapeFilterValue(scanTable.Name);
                            rows1 = rows2.Select(string.Format(format, objArray));
                        }
                        foreach (System.Data.DataRow currentRow in tables.Rows) {
                            // Each column row is checked against this table's outgoing foreign-key
                            // rows. providerTables is passed along so the helper can see the
                            // tables already collected.
                            relatedTables = GetReferencedTables(providerTables, scanTable, currentRow, rows1);
                            if (relatedTables != null && relatedTables.Count > 0) {
                                // New tables go both into the final list, to be built later, and
                                // into the next level, to have their own foreign keys followed.
                                providerTables.AddRange(relatedTables);
                                nextTables.AddRange(relatedTables);
                            }
                        }
                    }
                    // A fresh list is created for the following level instead of clearing this
                    // one, because tablesToScan now refers to it.
                    if (nextTables != null && nextTables.Count > 0) {
                        tablesToScan = nextTables;
                        nextTables = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
                    } else {
                        tablesToScan = null;
                        nextTables = null;
                    }
                }
                // Any tables previously held by the database are discarded, not merged.
                database.Tables = new Telremex.Data.VSPEditor.SqlobjectXml.TableList(database);
                foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject providerTable in providerTables) {
                    table2 = new Telremex.Data.VSPEditor.SqlobjectXml.Table(database, providerTable.Schema, providerTable.Name);
                    database.Tables.Add(table2);
                    tables = Telremex.Data.VSPEditor90.DbProviders.DbProviderFactory.Instance.GetColumns(database.ConnectionString, providerTable.FullName);
                    if (string.IsNullOrEmpty(providerTable.Schema)) {
                        // rows holds this table's unique-constraint rows and rows1 its outgoing
                        // foreign-key rows. Both are reassigned on each iteration, so no rows
                        // carry over from the previous table.
                        rows = table.Select(string.Format("{0} is NULL AND {1} = '{2}'", (object)"TABLE_SCHEMA", (object)"TABLE_NAME", (object)EscapeFilterValue(providerTable.Name)));
                        rows1 = table1.Select(string.Format("{0} is NULL AND {1} = '{2}'", (object)"FOREIGN_TABLE_SCHEMA", (object)"FOREIGN_TABLE", (object)EscapeFilterValue(providerTable.Name)));
                    } else {
                        System.Data.DataTable rows3 = table;
                        string format = "{0} = '{1}' AND {2} = '{3}'";
                        object[] objArray = new object[4];
                        objArray[0] = "TABLE_SCHEMA";
                        objArray[1] = EscapeFilterValue(providerTable.Schema);
                        objArray[2] = "TABLE_NAME";
                        objArray[3] = EscapeFilterValue(providerTable.Name);
                        rows = rows3.Select(string.Format(format, objArray));
                        System.Data.DataTable rows4 = table1;
                        string str = "{0} = '{1}' AND {2} = '{3}'";
                        object[] objArray1 = new object[4];
                        objArray1[0] = "FOREIGN_TABLE_SCHEMA";
                        objArray1[1] = EscapeFilterValue(providerTable.Schema);
                        objArray1[2] = "FOREIGN_TABLE";
                        objArray1[3] = EscapeFilterValue(providerTable.Name);
                        rows1 = rows4.Select(string.Format(str, objArray1));
                    }
                    // When the provider returns no column rows, Columns is left unassigned on the
                    // table rather than set to an empty list.
                    if (tables != null && tables.Rows.Count > 0) {
                        table2.Columns = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnList(table2);
                        foreach (System.Data.DataRow currentRow in tables.Rows) {
                            value = currentRow["IsKey"];
                            // Schema values that are DBNull or of an unexpected type fall back to
                            // defaults: false, an empty name, DbType.Object or a size of 0.
                            isKey = value is bool ? (bool)value : false;
                            unique = IsUniqueKey(providerTable, currentRow, rows);
                            isForeignKey = IsForeignKey(providerTable, currentRow, rows1);
                            column = new Telremex.Data.VSPEditor.SqlobjectXml.Column();
                            value = currentRow["ColumnName"];
                            column.Name = value is string ? value.ToString() : string.Empty;
                            column.PrimaryKey = isKey;
                            column.UniqueKey = unique;
                            column.ForeignKey = isForeignKey;
                            value = currentRow["IsReadOnly"];
                            column.ReadOnly = value is bool ? (bool)value : false;
                            value = currentRow["DataType"];
                            // The CLR type in DataType is mapped to a DbType; a missing type
                            // becomes DbType.Object.
                            column.DbType = value is System.Type ? Telremex.Data.Common.DbTypeMapper.Instance.GetDefaultDbType((System.Type)value) : System.Data.DbType.Object;
                            value = currentRow["ColumnSize"];
                            column.Size = value is int ? (int)value : 0;
                            table2.Columns.Add(column);
                        }
                    }
                    // Relations is created only when the table has outgoing foreign keys.
                    if (rows1 != null && rows1.Length > 0) {
                        table2.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationList(table2);
                        foreach (System.Data.DataRow row in rows1) {
                            value = row["CONSTRAINT_SCHEMA"];
                            relationSchema = value is string ? value.ToString() : string.Empty;
                            value = row["CONSTRAINT_NAME"];
                            constraintName = value is string ? value.ToString() : string.Empty;
                            // A composite foreign key appears as one row per column pair. Find
                            // groups those rows under one Relation keyed by constraint schema and
                            // name, so a two-column key gives one relation with two column pairs.
                            relation = table2.Relations.Find(relationSchema, constraintName);
                            if ((object)relation == null) {
                                relation = new Telremex.Data.VSPEditor.SqlobjectXml.Relation(table2, relationSchema, constraintName);
                                table2.Relations.Add(relation);
                                // Only the first row of a constraint sets the target.
                                // relationSchema and constraintName are reused here to hold the
                                // referenced table's schema and name, not the constraint's.
                                value = row["UNIQUE_TABLE_SCHEMA"];
                                relationSchema = value is string ? value.ToString() : string.Empty;
                                value = row["UNIQUE_TABLE"];
                                constraintName = value is string ? value.ToString() : string.Empty;
                                relation.To = new Telremex.Data.VSPEditor.SqlobjectXml.TableReference(relation, relationSchema, constraintName);
                                relation.ColumnPairs = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPairList(relation);
                            }
                            value = row["FOREIGN_COLUMN"];
                            fromColumn = value is string ? value.ToString() : string.Empty;
                            value = row["UNIQUE_COLUMN"];
                            toColumn = value is string ? value.ToString() : string.Empty;
                            // The referenced (unique) column is passed before the referencing
                            // (foreign) column.
                            columnPair = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair(relation, toColumn, fromColumn);
                            relation.ColumnPairs.Add(columnPair);
                        }
                    }
                }
            }

            /// <summary>
            /// Doubles single quotes so a name can sit inside a quoted Select literal; O'Brien
            /// becomes O''Brien. A null input returns null, which string.Format renders as an empty
            /// string.
            /// </summary>
            private static string EscapeFilterValue(string value)
            {
                return value == null ? null : value.Replace("'", "''");
            }
        }
    }
}
