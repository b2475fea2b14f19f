/*
 * Builds a database's table model from live metadata. Requested objects that already exist as
 * tables are dropped. Each remaining object is then expanded through GetSchema, pass by pass,
 * until a pass finds nothing new. Every collected object becomes a Table: its columns come from
 * column metadata rows, and its relations come from foreign-key rows, with rows of the same
 * constraint merged into one Relation. Unique-constraint and foreign-key metadata are fetched once
 * and filtered per object, and system tables can be added last through IncludeSysTable using the
 * final object list.
 */
using System;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor90
{
    internal static partial class Global
    {
        internal static partial class Functions
        {
            internal static void SetSchema(ref Telremex.Data.VSPEditor.SqlobjectXml.Database database, List<DbProviders.DbObject> providers, Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, bool includeSystemTables, bool forVsDataSet, bool rollback, bool refresh)
            {
                // A null or empty request returns at once, before any metadata is read, so
                // database.Tables stays null if it was null.
                if (providers == null || providers.Count < 1)
                {
                    return;
                }

                #region Check tables

                // Both metadata tables are read once for the whole run and later narrowed per
                // object with DataTable.Select, instead of querying the database again for each
                // table.
                System.Data.DataTable uniqueConstraints = Telremex.Data.VSPEditor90.DbProviders.Common.Functions.GetConstraints(database.ConnectionString, "UNI");
                System.Data.DataTable foreignKeys = Telremex.Data.VSPEditor90.DbProviders.Common.Functions.GetForeignKeys(database.ConnectionString);
                System.Data.DataTable columns = null;
                System.Data.DataRow[] primaryKeys = null;
                System.Data.DataRow[] relations = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Table table = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Column column = null;
                Telremex.Data.VSPEditor.SqlobjectXml.Relation relation = null;
                Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair columnPair = null;
                bool isPrimaryKey;
                bool isUniqueKey;
                bool isReadOnly;
                object o;
                if (database.Tables == null)
                {
                    // On a first call there are no existing tables, so no requested object is
                    // filtered out.
                    database.Tables = 
 new Telremex.Data.VSPEditor.SqlobjectXml.TableList(
database);
                }
                else
                {
                    // Only objects not yet present by schema and name are kept, so repeating a
                    // call with the same objects adds no duplicate tables; if all exist, providers
                    // becomes empty and only the system-table step can still change anything.
                    List<DbProviders.DbObject> missing = new List<DbProviders.DbObject>();
                    foreach (DbProviders.DbObject p in
 providers)
                    {
                        if (database.Tables.Find(p.Schema, p.Name) == null)
                        {
                            missing.Add(p);
                        }
                    }
                    providers = missing;
                }

                #endregion

                #region Check schema

                {
                    // Iterating a copy lets providers grow inside the discovery loop without
                    // modifying the list being enumerated.
                    List<DbProviders.DbObject> schemaQuery = new List<DbProviders.DbObject>(providers);
                    {
                        // The known list is seeded with every existing table and every requested
                        // object, and it is handed to GetSchema on each call.
                        List<DbProviders.DbObject> knownProviders = new List<DbProviders.DbObject>();
                        {
                            List<DbProviders.DbObject> schemaReadNext = new List<DbProviders.DbObject>();
                            {
                                List<DbProviders.DbObject>
 schemaToReadNext = null;
                                {
                                    DbProviders.DbObject p = null;
                                    foreach (Telremex.Data.VSPEditor.SqlobjectXml.Table t in
 database.Tables)
                                    {
                                        p = new DbProviders.DbObject(t.DatabaseName, t.Schema, t.Name);
                                        knownProviders.Add(p);
                                    }
                                    foreach (DbProviders.DbObject p1 in
 providers)
                                    {
                                        knownProviders.Add(p1);
                                    }
                                    // Each pass reads the objects found by the previous pass; the
                                    // loop ends only when a whole pass gets no objects back from
                                    // GetSchema.
                                    while (schemaQuery != null && schemaQuery.Count > 0)
                                    {
                                        foreach (DbProviders.DbObject p2 in
 schemaQuery)
                                        {
                                            // Column metadata for the pending object is read
                                            // through its CommandText.
                                            columns =
 Telremex.Data.VSPEditor90.DbProviders.Common.Functions.GetColumn(database.ConnectionString, p2.CommandText);
                                            System.Data.DataTable pDataTable =
 foreignKeys;
                                            // With schema dbo and name Orders, the filter becomes
                                            // FOREIGN_TABLE_SCHEMA = 'dbo' AND FOREIGN_TABLE =
                                            // 'Orders', selecting that object's outgoing
                                            // foreign-key rows.
                                            string pss =
 "{0} = '{1}' AND {2} = '{3}'";
                                            object[] ppss = new object[4];
                                            ppss[0] = "FOREIGN_TABLE_SCHEMA";
                                            ppss[1] = p2.Schema;
                                            ppss[2] = "FOREIGN_TABLE";
                                            ppss[3] = p2.Name;
                                            relations = pDataTable.Select(string.Format(pss, ppss));
                                            foreach (System.Data.DataRow r in
 columns.Rows)
                                            {
                                                // GetSchema runs once per column row. Anything it
                                                // returns is added to the known list so later calls
                                                // see it, to providers so it becomes a table, and to
                                                // the next-pass list. When Tables was null,
                                                // providers is still the caller's list, so these
                                                // additions are visible to the caller.
                                                schemaToReadNext = 
                                                    GetSchema(knownProviders, p2,
 r, relations);
                                                if (schemaToReadNext != null && schemaToReadNext.Count > 0)
                                                {
                                                    knownProviders.AddRange(
 schemaToReadNext);
                                                    providers.AddRange(
 schemaToReadNext);
                                                    schemaReadNext.AddRange(
 schemaToReadNext);
                                                }
                                            }
                                        }
                                        // The next-pass list becomes the new query list and a
                                        // fresh list collects the following pass; an empty pass
                                        // ends the loop.
                                        if (schemaReadNext != null && schemaReadNext.Count > 0)
                                        {
                                            schemaQuery = schemaReadNext;
                                            schemaReadNext = new List<DbProviders.DbObject>();
                                        }
                                        else
                                        {
                                            schemaQuery = null;
                                            schemaReadNext = null;
                                        }
                                    }
                                    // providers now holds the requested objects followed by those
                                    // discovered in each pass, and tables are appended in that
                                    // order.
                                    foreach (DbProviders.DbObject p3 in
 providers)
                                    {
                                        // The table is added before its columns are read, so an
                                        // object with no column rows still yields a table.
                                        table = new Telremex.Data.VSPEditor.SqlobjectXml.Table(
database, p3.Schema, p3.Name);
                                        database.Tables.Add(table);
                                        columns = Telremex.Data.VSPEditor90.DbProviders.Common.Functions.GetColumn(database.ConnectionString, p3.CommandText);
                                        System.Data.DataTable pDataTable =
 uniqueConstraints;
                                        string pss =
 "{0} = '{1}' AND {2} = '{3}'";
                                        object[] ppss = new object[4];
                                        ppss[0] = "TABLE_SCHEMA";
                                        ppss[1] = p3.Schema;
                                        ppss[2] = "TABLE_NAME";
                                        ppss[3] = p3.Name;
                                        // Despite its name, this array holds rows from the
                                        // unique-constraint metadata fetched with UNI; primary-key
                                        // status comes from the IsKey column below.
                                        primaryKeys = pDataTable.Select(string.Format(pss, ppss));
                                        System.Data.DataTable pDataTable1 =
 foreignKeys;
                                        string pss1 =
 "{0} = '{1}' AND {2} = '{3}'";
                                        object[] ppss1 = new object[4];
                                        ppss1[0] = "FOREIGN_TABLE_SCHEMA";
                                        ppss1[1] = p3.Schema;
                                        ppss1[2] = "FOREIGN_TABLE";
                                        ppss1[3] = p3.Name;
                                        // The same foreign-key filter as in discovery is applied
                                        // again, this time to build the relations of this table.
                                        relations = pDataTable1.Select(string.Format(pss1, ppss1));
                                        // Columns stays unset when no column rows are returned.
                                        if (columns != null && columns.Rows.Count > 0)
                                        {
                                            table.Columns = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnList(table);
                                            foreach (System.Data.DataRow r in
 columns.Rows)
                                            {
                                                o = r["IsKey"];
                                                // Any non-bool value, such as DBNull, counts as
                                                // false here and in the other flag reads.
                                                isPrimaryKey = o is bool ? (bool)o : false;
                                                isUniqueKey =
                                                    IsUniqueKey(p3, r, primaryKeys);
                                                // The result of GetIsReadOnly is stored as
                                                // IsIdentity, while the ReadOnly property is taken
                                                // from the row's own IsReadOnly value.
                                                isReadOnly =
                                                    GetIsReadOnly(p3, r, relations);
                                                column =
 new Telremex.Data.VSPEditor.SqlobjectXml.Column();
                                                o = r["ColumnName"];
                                                column.Name = o is string ? o.ToString() : string.Empty;
                                                column.PrimaryKey = isPrimaryKey;
                                                column.UniqueKey = isUniqueKey;
                                                column.IsIdentity = isReadOnly;
                                                o = r["IsReadOnly"];
                                                column.ReadOnly = o is bool ? (bool)o : false;
                                                o = r["DataType"];
                                                // A Type in DataType is mapped through the default
                                                // DbTypeMapper; any other value falls back to
                                                // DbType.Object.
                                                column.DbType =
                                                    (System.Data.DbType)(o is System.Type ? (int)Telremex.Data.Common.DbTypeMapper.Instance.GetDefaultDbType(((Type)(o))) : (int)System.Data.DbType.Object);
                                                o = r["ColumnSize"];
                                                // A missing or non-int size becomes 0.
                                                column.Size = o is int ? (int)o : 0;
                                                table.Columns.Add(column);
                                            }
                                        }
                                        // Relations stays unset when the table has no outgoing
                                        // foreign-key rows.
                                        if (relations != null && relations.Length > 0)
                                        {
                                            table.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationList(table);
                                            foreach (System.Data.DataRow r in
 relations)
                                            {
                                                o = r["CONSTRAINT_SCHEMA"];
                                                string constraintSchema = o is string ? o.ToString() : string.Empty;
                                                o = r["CONSTRAINT_NAME"];
                                                string constraintName = o is string ? o.ToString() : string.Empty;
                                                // A two-column foreign key arrives as two rows
                                                // sharing the constraint schema and name: the first
                                                // row creates the relation with its target and pair
                                                // list, and the second only adds a pair, giving one
                                                // relation with two column pairs.
                                                relation = table.Relations.Find(constraintSchema, constraintName);
                                                if (relation == null)
                                                {
                                                    relation = new Telremex.Data.VSPEditor.SqlobjectXml.Relation(table, constraintSchema, constraintName);
                                                    table.Relations.Add(relation);
                                                    o = r["UNIQUE_TABLE_SCHEMA"];
                                                    constraintSchema = o is string ? o.ToString() : string.Empty;
                                                    o = r["UNIQUE_TABLE"];
                                                    constraintName = o is string ? o.ToString() : string.Empty;
                                                    // The target reference points at the UNIQUE_TABLE
                                                    // side, the table whose unique key is referenced.
                                                    relation.To = new Telremex.Data.VSPEditor.SqlobjectXml.TableReference(relation, constraintSchema, constraintName);
                                                    relation.ColumnPairs = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPairList(relation);
                                                }
                                                o = r["FOREIGN_COLUMN"];
                                                string toColumn = o is string ? o.ToString() : string.Empty;
                                                o = r["UNIQUE_COLUMN"];
                                                string fromColumn = o is string ? o.ToString() : string.Empty;
                                                // fromColumn holds the referenced unique column and
                                                // toColumn the referencing foreign column, in the
                                                // order the ColumnPair constructor receives them.
                                                columnPair = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair(relation, fromColumn, toColumn);
                                                relation.ColumnPairs.Add(columnPair);
                                            }
                                        }
                                    }

                                    #endregion

                                    #region IncludeSystemTables

                                    // This step runs even when no new tables were added, and it
                                    // receives the full list including discovered objects.
                                    if (includeSystemTables)
                                    {
                                        IncludeSysTable(ref group, database, providers, forVsDataSet, rollback, refresh);
                                    }

                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
