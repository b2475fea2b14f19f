/*
 * Imports SQL Server schema metadata into the editor's object model, changing the passed database
 * and group objects in place. LoadProcedures rebuilds the database's procedure list, asking the
 * SqlSchema.Procedures helpers over the connection string for each procedure's parameters and
 * result-set columns. LoadTables wraps each schema table in a TableObject, then fills columns and,
 * when asked, forward relations plus reverse user relations on the related tables. Its column and
 * relation passes depend on the first pass having added every wrapper, because relation targets
 * are found by searching the group.
 */
namespace Telremex.Data.VSPEditor90 {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using Telremex.Data.Common;
    using Telremex.Data.VSPEditor.SqlobjectXml;
    using Telremex.Data.VSPEditor90.DbProviders;
    
    
    internal static partial class SchemaImport {
        
        internal static partial class SqlServer {
            
            internal static void LoadProcedures(ref Telremex.Data.VSPEditor.SqlobjectXml.Database db, System.Collections.Generic.List<DbProviders.DbObject> links) {
                System.Collections.Generic.Dictionary<string, DbProviders.DbObject> found;
                // With no links given, every procedure returned by GetProcedures is imported, in
                // the order of the dictionary's values.
                if (((links == null) 
                            || (links.Count < 1))) {
                    found = Telremex.Data.VSPEditor90.DbProviders.SqlSchema.Procedures.GetProcedures(db.ConnectionString, false);
                    links = new System.Collections.Generic.List<DbProviders.DbObject>(found.Values);
                }
                SqlParameter[] parameters = null;
                System.Collections.Generic.List<DataTable> reader = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Procedure procedure = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Column column = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Parameter p = null;
                Telremex.Data.VSPEditor.SqlobjectXml.TableProcedure table = null;
                object e = null;
                // The procedure list is recreated, so procedures loaded by an earlier call are
                // dropped rather than merged.
                db.Procedures = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureList(db);
                foreach (DbProviders.DbObject x in links) {
                    procedure = new Telremex.Data.VSPEditor.SqlobjectXml.Procedure(db, x.Schema, x.Name);
                    // The procedure is added before its metadata is read, so it stays in the list
                    // even when it has no parameters or result sets.
                    db.Procedures.Add(procedure);
                    parameters = Telremex.Data.VSPEditor90.DbProviders.SqlSchema.Procedures.GetParameters(db.ConnectionString, x.QualifiedName);
                    if ((parameters != null)) {
                        if ((parameters.Length > 0)) {
                            // A parameter list is created only when at least one parameter came
                            // back; otherwise Parameters keeps whatever the constructor set.
                            procedure.Parameters = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureParameterList(procedure);
                            foreach (SqlParameter sqlParameter in parameters) {
                                // The return value only supplies the DbType of procedure.Return
                                // and is not added as a parameter; the table return value is
                                // skipped entirely.
                                if (("@RETURN_VALUE" == sqlParameter.ParameterName)) {
                                    procedure.Return = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureReturn() { DbType = sqlParameter.DbType };
                                }
                                else {
                                    if (("@TABLE_RETURN_VALUE" != sqlParameter.ParameterName)) {
                                        p = new Telremex.Data.VSPEditor.SqlobjectXml.Parameter();
                                        // Every "@" is removed, so "@Id" is stored as "Id".
                                        p.Name = sqlParameter.ParameterName.Replace("@", "");
                                        p.DbType = sqlParameter.DbType;
                                        p.Size = sqlParameter.Size;
                                        p.Direction = sqlParameter.Direction;
                                        procedure.Parameters.Add(p);
                                    }
                                }
                            }
                        }
                    }
                    // The same parameter array, possibly null, is passed on so result sets can be
                    // described; each DataTable describes one result set, with one row per column.
                    reader = Telremex.Data.VSPEditor90.DbProviders.SqlSchema.Procedures.GetResultTables(db.ConnectionString, x.QualifiedName, parameters);
                    if ((reader != null)) {
                        if ((reader.Count > 0)) {
                            procedure.Results = new Telremex.Data.VSPEditor.SqlobjectXml.ProcedureResults(procedure);
                            procedure.Results.Tables = new System.Collections.Generic.List<Telremex.Data.VSPEditor.SqlobjectXml.TableProcedure>();
                            foreach (DataTable resultTable in reader) {
                                table = new Telremex.Data.VSPEditor.SqlobjectXml.TableProcedure();
                                table.Columns = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnList();
                                procedure.Results.Tables.Add(table);
                                foreach (DataRow row in resultTable.Rows) {
                                    // A column is skipped only when IsHidden holds boolean true;
                                    // DBNull or any non-bool value keeps it.
                                    e = row["IsHidden"];
                                    if (((!(e is bool)) 
                                                || ((bool)(e) == false))) {
                                        column = new Telremex.Data.VSPEditor.SqlobjectXml.Column();
                                        e = row["ColumnName"];
                                        // Missing or mistyped values fall back to defaults: an
                                        // empty name, DbType.Object when DataType is not a Type,
                                        // and size 0 when ColumnSize is not an int.
                                        column.Name = ((e is string) ? e.ToString() : string.Empty);
                                        e = row["DataType"];
                                        column.DbType = ((e is System.Type) ? DbTypeMapper.Instance.GetDefaultDbType(((System.Type)(e))) : DbType.Object);
                                        e = row["ColumnSize"];
                                        column.Size = ((e is int) ? ((int)(e)) : 0);
                                        table.Columns.Add(column);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            /// <summary>
            /// Throws when the group is null, then returns without changes when there is no
            /// database, it has no tables, or its provider is not SqlClient.
            /// </summary>
            internal static void LoadTables(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup dataObject, Telremex.Data.VSPEditor.SqlobjectXml.Database db, bool load, bool userRelations, bool relations) {
                if ((dataObject == null)) {
                    throw new System.ArgumentNullException("g");
                }
                if ((((db == null) 
                            || (db.Tables == null)) 
                            || (db.Tables.Count < 1))) {
                    return;
                }
                if ((Utilities.GetProviderName(db.Provider) != ProviderName.SqlClient)) {
                    return;
                }
                Telremex.Data.VSPEditor.SqlobjectXml.Table schemaTable = null;
                Telremex.Data.VSPEditor.SqlobjectXml.TableObject table = null;
                Telremex.Data.VSPEditor.SqlobjectXml.ColumnObject columnModel = null;
                Telremex.Data.VSPEditor.SqlobjectXml.RelationObject r = null;
                Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject ur = null;
                Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair col = null;
                System.Collections.Generic.List<Telremex.Data.VSPEditor.SqlobjectXml.TableObject> r4Alter = null;
                // Existing wrappers in the group are kept; new wrappers are appended after them.
                if ((dataObject.Tables == null)) {
                    dataObject.Tables = new Telremex.Data.VSPEditor.SqlobjectXml.TableObjectList(dataObject);
                }
                foreach (Telremex.Data.VSPEditor.SqlobjectXml.Table sourceTable in db.Tables) {
                    table = new Telremex.Data.VSPEditor.SqlobjectXml.TableObject(sourceTable, false);
                    // When the group already holds a table matching this name, the type name is
                    // built from FullName instead, so two same-named tables in different schemas
                    // get distinct type names.
                    if ((dataObject.Tables.Find(sourceTable.Name) == null)) {
                        table.TypeName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(sourceTable.Name);
                    }
                    else {
                        table.TypeName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(sourceTable.FullName);
                    }
                    dataObject.Tables.Add(table);
                }
                // Relation lists are recreated before any table is processed, so reverse relations
                // added to a table while processing an earlier table are kept.
                if ((load 
                            && (relations || userRelations))) {
                    // This pass covers every wrapper in the group, including ones present before
                    // the call, and leaves Relations untouched on tables whose source has no
                    // relations.
                    foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject tableObject in dataObject.Tables) {
                        if (((tableObject.SourceTable.Relations != null) 
                                    && (tableObject.SourceTable.Relations.Count > 0))) {
                            tableObject.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationObjectList(tableObject);
                        }
                    }
                }
                // Columns are rebuilt for every wrapper in the group, not only the ones added by
                // this call.
                foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject tableObject in dataObject.Tables) {
                    schemaTable = tableObject.SourceTable;
                    tableObject.Columns = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnObjectList(tableObject);
                    foreach (Telremex.Data.VSPEditor.SqlobjectXml.Column sourceColumn in schemaTable.Columns) {
                        // With load set, all columns are kept; otherwise only foreign-key columns
                        // that are neither primary nor unique keys are left out.
                        if ((((load 
                                    || sourceColumn.PrimaryKey) 
                                    || sourceColumn.UniqueKey) 
                                    || (sourceColumn.ForeignKey == false))) {
                            columnModel = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnObject(sourceColumn);
                            columnModel.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(sourceColumn.Name);
                            tableObject.Columns.Add(columnModel);
                        }
                    }
                    // Relations are imported only when load is set and the source table declares
                    // at least one.
                    if (((load 
                                && (schemaTable.Relations != null)) 
                                && (schemaTable.Relations.Count > 0))) {
                        if ((relations || userRelations)) {
                            foreach (Telremex.Data.VSPEditor.SqlobjectXml.Relation relation in schemaTable.Relations) {
                                // Targets are found among the group's wrappers, which is why all
                                // tables are added first; a missing target throws and leaves the
                                // group partly updated.
                                r4Alter = EditorHelper.SqlObjectHelper.GetTablesByMapTo(dataObject, db.ID, relation.To.Schema, relation.To.Name);
                                if (((r4Alter == null) 
                                            || (r4Alter.Count < 1))) {
                                    throw new System.InvalidOperationException("Related table type not exist.");
                                }
                                if (relations) {
                                    r = new Telremex.Data.VSPEditor.SqlobjectXml.RelationObject(relation);
                                    // The forward relation points only at the first matching
                                    // wrapper, even when several map to the same target table.
                                    table = r4Alter[0];
                                    r.TableObjectReference = new Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference(r, table.Namespace, table.TypeName);
                                    r.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(relation.Name);
                                    tableObject.Relations.Add(r);
                                }
                                if (userRelations) {
                                    // A reverse user relation is added to every wrapper mapped to
                                    // the target, each pointing back at the table being processed.
                                    foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject relatedTable in r4Alter) {
                                        ur = new Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject();
                                        ur.TableStatus = TableStatus.PrimaryOrUniqueTable;
                                        ur.ColumnPairs = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnObjectPairList(ur);
                                        foreach (Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair pair in relation.ColumnPairs) {
                                            // Column pairs are copied with principal and dependant
                                            // order unchanged, but owned by the new user relation.
                                            col = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair(ur, pair.PrincipalColumn, pair.DependantColumn);
                                            ur.ColumnPairs.Add(col);
                                        }
                                        ur.TableObjectReference = new Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference(ur, tableObject.Namespace, tableObject.TypeName);
                                        // For a self-reference the related table generates a
                                        // unique name; otherwise the names are joined, so related
                                        // "Customer" and current "Order" give "CustomerOrder".
                                        ur.PropertyName = (relatedTable.TypeName.Equals(tableObject.TypeName, EditorOptions.StringComparisonMode) ? relatedTable.GetUniqueName(tableObject.TypeName) : (relatedTable.TypeName + tableObject.TypeName));
                                        // A related table with no relations of its own got no list
                                        // in the earlier pass, so one is created here before
                                        // adding.
                                        if ((relatedTable.Relations == null)) {
                                            relatedTable.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationObjectList(relatedTable);
                                        }
                                        relatedTable.Relations.Add(ur);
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
