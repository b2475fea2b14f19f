/*
 * Builds a DataObjectGroup's table, column and relation model from a SQL Server database schema.
 * FillFromDatabase first adds a TableObject for each database table, then rebuilds the columns of
 * every group table, then, on a full import, attaches forward relations to the owning table and
 * reverse relations to each related table. Reverse relations are written into other tables' lists
 * during that same loop, which is why those lists are reset beforehand rather than table by table.
 * Missing input or a non-SQL Server provider returns without touching the group.
 */
using System;
using System.Collections.Generic;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90 {
    internal static partial class InternalHelpers {
        internal static partial class DataObjectGroupBuilder {
            internal static void FillFromDatabase(ref DataObjectGroup group, Database database, bool fullImport, bool addReverseRelations, bool addRelations) {
                if (group == null) {
                    throw new ArgumentNullException("g");
                }
    
                // An absent or empty table list returns quietly instead of throwing, as does the
                // non-SQL Server check below.
                if (database == null || database.Tables == null || database.Tables.Count < 1) {
                    return;
                }

                if (GetProviderName(database.Provider) != ProviderName.SqlServer) {
                    return;
                }

                Table t = null;
                TableObject to = null;
                ColumnObject co = null;
                RelationObject ro = null;
                UserRelationObject uro = null;
                ColumnPair cp = null;
                List<TableObject> lto = null;

                if (group.Tables == null) {
                    group.Tables = new TableObjectList(group);
                }
                // Find runs before Add, so the first table with a given name gets the bare name
                // and any later table it matches gets its qualified name; for example, two Orders
                // tables in different schemas end up with distinct type names.
                foreach (Table matchedTable in database.Tables) {
                    to = new TableObject(matchedTable, false);
                    if (group.Tables.Find(matchedTable.Name) == null) {
                        to.TypeName = InternalHelpers.Naming.Identifier.Create(matchedTable.Name);
                    } else {
                        to.TypeName = InternalHelpers.Naming.Identifier.Create(matchedTable.QualifiedName);
                    }
                    group.Tables.Add(to);
                }
                // Relation lists are recreated up front so that reverse relations added to a table
                // while processing other tables are kept.
                if (fullImport && (addRelations || addReverseRelations)) {
                    foreach (TableObject existingTable in group.Tables) {
                        if (existingTable.SourceTable.Relations != null && existingTable.SourceTable.Relations.Count > 0) {
                            existingTable.Relations = new RelationObjectList(existingTable);
                        }
                    }
                }
                // Every table in the group is processed, including any that were present before
                // this call, and its column list is replaced rather than merged.
                foreach (TableObject matchedTable in group.Tables) {
                    t = matchedTable.SourceTable;
                    matchedTable.Columns = new ColumnObjectList(matchedTable);
                    foreach (Column matchedColumn in t.Columns) {
                        // A partial import keeps only primary key, unique key and non-nullable
                        // columns, while a full import keeps all of them.
                        if (fullImport || matchedColumn.PrimaryKey || matchedColumn.UniqueKey || !matchedColumn.IsNullable) {
                            co = new ColumnObject(matchedColumn);
                            co.PropertyName = InternalHelpers.Naming.Identifier.Create(matchedColumn.Name);
                            matchedTable.Columns.Add(co);
                        }
                    }

                    // Relations are imported only on a full import, and only when at least one of
                    // the two relation flags is set.
                    if (fullImport && t.Relations != null && t.Relations.Count > 0) {
                        if (addRelations || addReverseRelations) {
                            if (matchedTable.Relations == null) {
                                matchedTable.Relations = new RelationObjectList(matchedTable);
                            }
    
                            foreach (Relation r in t.Relations) {
                                lto = FindTableObjects(group, r.TargetDatabase, r.To.Schema, r.To.Name);
                                // A relation whose target has no table object aborts the import
                                // with an exception, and the tables and columns added so far stay
                                // in the group.
                                if (lto == null || lto.Count < 1) {
                                    throw new InvalidOperationException("Related table type not exist.");
                                }

                                if (addRelations) {
                                    ro = new RelationObject(r);
                                    // The forward relation points at the first matching table
                                    // object only, even when several match.
                                    to = lto[0];
                                    ro.TableObjectReference = new TableObjectReference(ro, to.Namespace, to.TypeName);
                                    ro.PropertyName = InternalHelpers.Naming.Identifier.Create(r.Name);
                                    matchedTable.Relations.Add(ro);
                                }

                                if (addReverseRelations) {
                                    // Each matching target table gets its own reverse relation
                                    // back to the current table. It is marked OnlyForeignKey and
                                    // carries new column pairs with the same principal and
                                    // dependant columns as the relation.
                                    foreach (TableObject tnfto in lto) {
                                        uro = new UserRelationObject();
                                        uro.TableStatus = TableStatus.OnlyForeignKey;
                                        uro.ColumnPairs = new ColumnObjectPairList(uro);
                                        foreach (ColumnPair rncp in r.ColumnPairs) {
                                            cp = new ColumnPair(uro, rncp.PrincipalColumn, rncp.DependantColumn);
                                            uro.ColumnPairs.Add(cp);
                                        }
                                        uro.TableObjectReference = new TableObjectReference(uro, matchedTable.Namespace, matchedTable.TypeName);
                                        // For a self relation the target supplies a dedicated
                                        // name; otherwise the target and source type names are
                                        // joined, so with Customer as target and Order as source
                                        // the name is CustomerOrder.
                                        uro.PropertyName = tnfto.TypeName.Equals(matchedTable.TypeName, TypeNameSettings.Comparison) ? tnfto.GetSelfRelationName(matchedTable.TypeName) : tnfto.TypeName + matchedTable.TypeName;
                                        // A target whose own source table has no relations was not
                                        // reset earlier and may have no list, so one is created on
                                        // demand.
                                        if (tnfto.Relations == null) {
                                            tnfto.Relations = new RelationObjectList(tnfto);
                                        }
    
                                        tnfto.Relations.Add(uro);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
