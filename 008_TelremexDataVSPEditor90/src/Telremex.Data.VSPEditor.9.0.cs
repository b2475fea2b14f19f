/*
 * Imports table definitions from a SQL Server database into the editor's Database model.
 * ImportTables reads unique-index, read-only-index and foreign-key metadata once, drops requested
 * tables the model already holds, and then asks FindReferencedTables, round by round, for further
 * tables reached through foreign keys until a round finds none. Each table in the final list
 * becomes a Table with its columns and relations and is added to database.Tables. When requested,
 * the same list goes to CreateDataObjects to build data objects in the given group.
 */
namespace Telremex.Data.VSPEditor90
{
    internal static partial class DatabaseImporter
    {
        internal static partial class TableImporter
        {
            /// <summary>
            /// The three create flags after createDataObjects, and group, are only forwarded to
            /// CreateDataObjects; database is modified through its members, including its Tables
            /// list.
            /// </summary>
            internal static void ImportTables(
            ref Telremex.Data.VSPEditor.SqlobjectXml.Database database, System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> tableNames, Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, bool createDataObjects, bool createSelect, bool createSave, bool createDelete
            )
            {
                // A null or empty request returns before any schema query, so the model is
                // untouched and CreateDataObjects is not called.
                if (tableNames == null || tableNames.Count < 1)
                {
                    return;
                }

                // These three metadata tables cover the whole database and are fetched once; later
                // each table's rows are picked out with DataTable.Select, so the per-table cost is
                // one GetColumns call.
                System.Data.DataTable uniqueKeys = Telremex.Data.VSPEditor90.DbProviders.SqlServerProvider.SchemaReader.GetIndexes(database.ConnectionString, "U");
                System.Data.DataTable readOnlyKeys = Telremex.Data.VSPEditor90.DbProviders.SqlServerProvider.SchemaReader.GetIndexes(database.ConnectionString, "O");
                System.Data.DataTable foreignKeys = Telremex.Data.VSPEditor90.DbProviders.SqlServerProvider.SchemaReader.GetForeignKeys(database.ConnectionString);

                System.Data.DataTable columnSchema = null;
                System.Data.DataRow[] uniqueRows = null;
                System.Data.DataRow[] readOnlyRows = null;
                System.Data.DataRow[] foreignKeyRows = null;

                Telremex.Data.VSPEditor.SqlobjectXml.Table table = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Column column = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Relation relation = null;
                Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair columnPair = null;

                bool isPrimaryKey, isUnique, isReadOnly;
                bool isForeignKey = false;
                object value = null;
                string owner, name, uniqueColumn, foreignColumn;

                if (database.Tables == null)
                {
                    database.Tables = new Telremex.Data.VSPEditor.SqlobjectXml.TableList(database);
                }
                else
                {
                    System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> missingTables = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
                    foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject tableName in tableNames)
                    {
                        // A table the model already holds is left out so it is not added a second
                        // time.
                        if (database.Tables.Find(tableName.Schema, tableName.Name) == null)
                        {
                            missingTables.Add(tableName);
                        }
                    }
                    // From here tableNames is a new list; when Tables was null, tableNames still
                    // refers to the caller's list, so the AddRange further down appends discovered
                    // tables to it.
                    tableNames = missingTables;
                }

                // pending is a copy, so the first round covers every requested table that is not
                // yet in the model.
                System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> pending =
                    new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>(tableNames);
                {
                    System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> knownTables = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
                    {
                        System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> nextPending = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
                        {
                            System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> referenced = null;
                            {
                                // knownTables starts with every table already in the model plus
                                // every requested one; it is passed to each FindReferencedTables
                                // call and grows with every table that call returns.
                                foreach (Telremex.Data.VSPEditor.SqlobjectXml.Table existingTable in database.Tables)
                                {
                                    Telremex.Data.VSPEditor90.DbProviders.DbObject known = new Telremex.Data.VSPEditor90.DbProviders.DbObject(existingTable.DatabaseName, existingTable.Schema, existingTable.Name);
                                    knownTables.Add(known);
                                }

                                foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject requested in tableNames)
                                {
                                    knownTables.Add(requested);
                                }

                                // Each pass is one round: every table in pending is scanned,
                                // tables returned during the round are collected in nextPending,
                                // and that list becomes the next round's pending. Example: a
                                // request for Orders returns Customers in round one; round two
                                // scans Customers, finds nothing, and tableNames ends as [Orders,
                                // Customers].
                                while (pending != null &&
                                    pending.Count > 0)
                                {
                                    foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject current in pending)
                                    {
                                        columnSchema = Telremex.Data.VSPEditor90.DbProviders.SqlServerProvider.SchemaReader.GetColumns(database.ConnectionString, current.QualifiedName);
                                        // Picks the foreign-key rows where this table is the
                                        // referencing side, e.g. the filter FOREIGN_TABLE_OWNER =
                                        // 'dbo' AND FOREIGN_TABLE = 'Orders'.
                                        foreignKeyRows = foreignKeys.Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "FOREIGN_TABLE_OWNER", current.Schema, "FOREIGN_TABLE", current.Name));

                                        foreach (System.Data.DataRow columnRow in columnSchema.Rows)
                                        {
                                            referenced = FindReferencedTables(knownTables, current, columnRow, foreignKeyRows);
                                            if (referenced != null &&
                                                referenced.Count > 0)
                                            {
                                                knownTables.AddRange(referenced);

                                                // Adding the found tables to tableNames makes both
                                                // the build loop below and CreateDataObjects include
                                                // them.
                                                tableNames.AddRange(referenced);
                                                nextPending.AddRange(referenced);
                                            }
                                        }
                                    }

                                    if (nextPending != null &&
                                        nextPending.Count > 0)
                                    {
                                        pending = nextPending;
                                        nextPending = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
                                    }
                                    else
                                    {
                                        // A round that found nothing clears pending, which ends
                                        // the while loop.
                                        pending = null;
                                        nextPending = null;
                                    }
                                }

                                // Requested tables are built first, then discovered ones in the
                                // order the rounds found them; if the filtering above left the
                                // list empty, nothing is built.
                                foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject tableName in tableNames)
                                {
                                    // The table joins the model before its columns and relations
                                    // are filled in.
                                    table = new Telremex.Data.VSPEditor.SqlobjectXml.Table(database, tableName.Schema, tableName.Name);
                                    database.Tables.Add(table);

                                    columnSchema = Telremex.Data.VSPEditor90.DbProviders.SqlServerProvider.SchemaReader.GetColumns(database.ConnectionString, tableName.QualifiedName);
                                    // Unique and read-only rows are matched on TABLE_OWNER and
                                    // TABLE, while the foreign-key rows use the FOREIGN_ columns
                                    // and so belong to this table only as the referencing side.
                                    uniqueRows = uniqueKeys.Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "TABLE_OWNER", tableName.Schema, "TABLE", tableName.Name));
                                    readOnlyRows = readOnlyKeys.Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "TABLE_OWNER", tableName.Schema, "TABLE", tableName.Name));
                                    foreignKeyRows = foreignKeys.Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "FOREIGN_TABLE_OWNER", tableName.Schema, "FOREIGN_TABLE", tableName.Name));

                                    // When GetColumns returns no rows, table.Columns is not
                                    // assigned here.
                                    if (columnSchema != null &&
                                        columnSchema.Rows.Count > 0)
                                    {
                                        table.Columns = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnList(table);
                                        foreach (System.Data.DataRow columnRow in columnSchema.Rows)
                                        {
                                            value = columnRow["IsKey"];
                                            // A value that is not a bool, such as DBNull, counts
                                            // as not part of the key; the fields below follow the
                                            // same pattern, with an empty string, DbType.Object or
                                            // 0 as the fallback.
                                            isPrimaryKey = value is bool ? (bool)value : false;

                                            isUnique = IsUniqueColumn(tableName, columnRow, uniqueRows);
                                            isReadOnly = IsReadOnlyColumn(tableName, columnRow, readOnlyRows);
                                            isForeignKey = IsForeignKeyColumn(tableName, columnRow, foreignKeyRows);

                                            column = new Telremex.Data.VSPEditor.SqlobjectXml.Column();
                                            value = columnRow["ColumnName"];
                                            column.Name = value is string ? value.ToString() : string.Empty;
                                            column.PrimaryKey = isPrimaryKey;
                                            column.UniqueKey = isUnique;
                                            column.ReadOnly = isReadOnly;
                                            column.ForeignKey = isForeignKey;
                                            value = columnRow["DataType"];
                                            // A System.Type in DataType is mapped to its default
                                            // DbType through DbTypeMapper; any other value yields
                                            // DbType.Object.
                                            column.DbType = (System.Data.DbType)(value is System.Type ? (int)(Telremex.Data.Common.DbTypeMapper.Instance.GetDefaultDbType((System.Type)value)) : (int)System.Data.DbType.Object);
                                            value = columnRow["ColumnSize"];
                                            column.Size = value is int ? (int)value : 0;

                                            table.Columns.Add(column);
                                        }
                                    }

                                    // Relations is created only for tables that reference others;
                                    // a table with no foreign-key rows keeps whatever the Table
                                    // constructor gave it.
                                    if (foreignKeyRows != null && foreignKeyRows.Length > 0)
                                    {
                                        table.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationList(table);
                                        foreach (System.Data.DataRow foreignKeyRow in foreignKeyRows)
                                        {
                                            value = foreignKeyRow["CONSTRAINT_OWNER"];
                                            owner = value is string ? value.ToString() : string.Empty;
                                            value = foreignKeyRow["CONSTRAINT_NAME"];
                                            name = value is string ? value.ToString() : string.Empty;
                                            // One row arrives per column of a constraint, so rows
                                            // are grouped by constraint owner and name: a
                                            // two-column key FK_X gives two rows, the first
                                            // creates the Relation and each row adds one
                                            // ColumnPair.
                                            relation = table.Relations.Find(owner, name);

                                            if (relation == null)
                                            {
                                                relation = new Telremex.Data.VSPEditor.SqlobjectXml.Relation(table, owner, name);
                                                table.Relations.Add(relation);

                                                // owner and name are reused here for the referenced
                                                // table, which becomes the relation's target.
                                                value = foreignKeyRow["UNIQUE_TABLE_OWNER"];
                                                owner = value is string ? value.ToString() : string.Empty;
                                                value = foreignKeyRow["UNIQUE_TABLE"];
                                                name = value is string ? value.ToString() : string.Empty;
                                                relation.To = new Telremex.Data.VSPEditor.SqlobjectXml.TableReference(relation, owner, name);

                                                relation.ColumnPairs = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPairList(relation);
                                            }

                                            value = foreignKeyRow["FOREIGN_COLUMN"];
                                            foreignColumn = value is string ? value.ToString() : string.Empty;
                                            value = foreignKeyRow["UNIQUE_COLUMN"];
                                            uniqueColumn = value is string ? value.ToString() : string.Empty;
                                            // The referenced-side column is passed first and the
                                            // referencing column second.
                                            columnPair = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair(relation, uniqueColumn, foreignColumn);
                                            relation.ColumnPairs.Add(columnPair);
                                        }
                                    }
                                }

                                // CreateDataObjects receives the full list, discovered tables
                                // included, and is still called when that list is empty.
                                if (createDataObjects)
                                {
                                    CreateDataObjects(ref group, database, tableNames, createSelect, createSave, createDelete);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
