/*
 * Fills a Database model with tables, columns and foreign-key relations read through the Oracle
 * provider host. SearchRelations starts from the given tables, or from every table the provider
 * returns. It then keeps widening that set, pass by pass, with the tables SearchPKTableInProviders
 * reports. After that it builds one Table per collected object, with its columns and relations.
 * The index, constraint and foreign-key metadata are each fetched once as DataTables and filtered
 * per table with DataTable.Select, and EscapeFilterValue keeps the quoted filter literals intact.
 */
using System;
using System.Collections.Generic;

namespace Telremex.Data.VSPEditor90
{
    using Telremex.Data.VSPEditor90.DbProviders;

    using Telremex.Data.VSPEditor.SqlobjectXml;

    using System.Data;

    using Telremex.Data.Common;

    internal static partial class VSPackageHelper
    {
        internal static partial class SchemaReader
        {
            /// <summary>
            /// Any tables found while widening the set are appended to the providers list the
            /// caller passed in, unless that list was null or empty and got replaced here.
            /// schema.Tables is always replaced with a new list.
            /// </summary>
            internal static void SearchRelations(ref Database schema, List<DbProviders.DbObject> providers)
            {
                Dictionary<string, DbProviders.DbObject> dict;

                // With no starting tables, every table from GetTables becomes the starting set, so
                // the whole schema is read.
                if (providers == null || providers.Count < 1)
                {
                    dict = DbProviderHost.OracleProvider.GetTables(schema.ConnectionString, false, schema);

                    providers = new List<DbProviders.DbObject>(dict.Values);
                }

                // retrieve the parent -> child relations of selected tables
                DataTable dtTable = DbProviderHost.OracleProvider.GetIndexColumns(schema.ConnectionString, "U");
                // These three metadata tables are loaded once and reused for every table below,
                // instead of querying per table.
                DataTable dtView = DbProviderHost.OracleProvider.GetIndexColumns(schema.ConnectionString, "O");

                // Each row describes one column of a foreign key: the foreign table and column,
                // the referenced unique table and column, and the constraint owner and name.
                DataTable dtRelation = DbProviderHost.OracleProvider.GetForeignKeyColumns(schema.ConnectionString);

                DataTable dtColumn = null;

                DataRow[] drsColumn = null;
                DataRow[] drsParent = null;
                DataRow[] drsChild = null;

                Table table = null;
                Column column = null;
                Relation relation = null;
                ColumnPair cp = null;

                bool isPrimaryKey;
                bool isUniqueKey;
                bool isReadOnly;

                bool execflag = false;
                bool hasHiddenColumn;

                object objValue = null;

                string relOwner;
                string relName;
                string colForeign;
                string colUnique;

                // The first pass works on a copy, because providers is appended to inside the
                // loop. Appending to the list being enumerated would make the foreach throw
                // InvalidOperationException.
                List<DbProviders.DbObject> lstProviders = new List<DbProviders.DbObject>(providers);
                List<DbProviders.DbObject> lstTarProviders = new List<DbProviders.DbObject>();
                List<DbProviders.DbObject> lstPT = null;

                // Breadth-first widening: each pass examines only the tables added by the previous
                // pass, and stops after a pass that adds nothing.
                while (lstProviders != null && lstProviders.Count > 0)
                {
                    foreach (DbProviders.DbObject provider in lstProviders)
                    {
                        dtColumn = DbProviderHost.OracleProvider.GetColumns(schema.ConnectionString, provider.QualifiedName);

                        // These are the foreign-key rows whose foreign side is this table, which
                        // are its references to other tables.
                        drsChild = dtRelation.Select(string.Format(@"{0} = '{1}' AND {2} = '{3}'",
                            "FOREIGN_TABLE_OWNER", EscapeFilterValue(provider.Schema), "FOREIGN_TABLE", EscapeFilterValue(provider.Name)));

                        foreach (DataRow drC in dtColumn.Rows)
                        {
                            // Every column of the table is checked against its foreign-key rows.
                            // The tables returned are both kept in the result and queued for the
                            // next pass.
                            lstPT = SearchPKTableInProviders(providers, provider, drC, drsChild);

                            if (lstPT != null && lstPT.Count > 0)
                            {
                                providers.AddRange(lstPT);
                                lstTarProviders.AddRange(lstPT);
                            }
                        }
                    }

                    // After a pass, the newly found tables become the next work list, and a fresh
                    // list collects the following pass.
                    if (lstTarProviders != null && lstTarProviders.Count > 0)
                    {
                        lstProviders = lstTarProviders;
                        lstTarProviders = new List<DbProviders.DbObject>();
                    }
                    else
                    {
                        // Nulling the work list ends the while loop.
                        lstProviders = null;
                        lstTarProviders = null;
                    }
                }

                schema.Tables = new TableList(schema);

                // This covers the starting tables plus every table added during widening, in the
                // order they were added.
                foreach (DbProviders.DbObject provider in providers)
                {
                    table = new Table(schema, provider.Schema, provider.Name);

                    schema.Tables.Add(table);

                    dtColumn = DbProviderHost.OracleProvider.GetColumns(schema.ConnectionString, provider.QualifiedName);

                    // drsColumn and drsParent hold this table's rows from the two index-column
                    // sets ("U" and "O"). They feed the unique-key and read-only checks below.
                    drsColumn = dtTable.Select(string.Format(@"{0} = '{1}' AND {2} = '{3}'",
                        "TABLE_OWNER", EscapeFilterValue(provider.Schema), "TABLE", EscapeFilterValue(provider.Name)));

                    drsParent = dtView.Select(string.Format(@"{0} = '{1}' AND {2} = '{3}'",
                        "TABLE_OWNER", EscapeFilterValue(provider.Schema), "TABLE", EscapeFilterValue(provider.Name)));

                    drsChild = dtRelation.Select(string.Format(@"{0} = '{1}' AND {2} = '{3}'",
                        "FOREIGN_TABLE_OWNER", EscapeFilterValue(provider.Schema), "FOREIGN_TABLE", EscapeFilterValue(provider.Name)));

                    // The column list is created only when the provider returned at least one
                    // column.
                    if (dtColumn != null && dtColumn.Rows.Count > 0)
                    {
                        // retrieve the columns of selected tables
                        table.Columns = new ColumnList(table);

                        // If the schema has an IsHidden column, hidden columns are skipped;
                        // otherwise row-version columns are skipped. A DBNull or missing flag does
                        // not skip the column.
                        hasHiddenColumn = dtColumn.Columns.Contains("IsHidden");

                        foreach (DataRow drC in dtColumn.Rows)
                        {
                            if (hasHiddenColumn)
                            {
                                objValue = drC["IsHidden"];

                                if (objValue is bool && (bool)objValue == true)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                objValue = drC["IsRowVersion"];

                                if (objValue is bool && (bool)objValue == true)
                                {
                                    continue;
                                }
                            }

                            objValue = drC["IsKey"];

                            // The is-bool checks treat DBNull or any non-bool value as false
                            // rather than throwing on the cast.
                            isPrimaryKey = objValue is bool ? (bool)objValue : false;

                            // retrieve the column schema mark as 'IsUnique' of selected tables
                            isUniqueKey = DbConnectionUiDialog.ColumnMatching.IsIndexColumn(provider, drC, drsColumn);

                            // retrieve the column schema mark as 'IsReadOnly' of selected tables
                            isReadOnly = DbConnectionUiDialog.ColumnMatching.IsConstraintColumn(provider, drC, drsParent);

                            // retrieve the column schema mark as 'IsReference' of selected tables
                            execflag = IsReferenceColumn(provider, drC, drsChild);


                            column = new Column();

                            objValue = drC["ColumnName"];
                            // A non-string value, such as DBNull, gives an empty column name.
                            column.Name = objValue is string ? objValue.ToString() : string.Empty;
                            column.PrimaryKey = isPrimaryKey;
                            column.UniqueKey = isUniqueKey;
                            column.ReadOnly = isReadOnly;


                            column.ForeignKey = execflag;

                            objValue = drC["DataType"];
                            // The CLR type in DataType is mapped to a DbType; without a Type value
                            // the column falls back to DbType.Object.
                            column.DbType = objValue is Type ? DbTypeMapper.Instance.GetDefaultDbType((Type)objValue) : DbType.Object;

                            objValue = drC["ColumnSize"];
                            // Only a boxed int counts as the size. A DBNull or a long value leaves
                            // the size at 0.
                            column.Size = objValue is int ? (int)objValue : 0;

                            table.Columns.Add(column);
                        }
                    }

                    // The relation list is created only when the table has at least one
                    // foreign-key row.
                    if (drsChild != null && drsChild.Length > 0)
                    {
                        // retrieve the parent relation schema of selected tables
                        table.Relations = new RelationList(table);

                        foreach (DataRow drR in drsChild)
                        {
                            objValue = drR["CONSTRAINT_OWNER"];
                            relOwner = objValue is string ? objValue.ToString() : string.Empty;

                            objValue = drR["CONSTRAINT_NAME"];
                            relName = objValue is string ? objValue.ToString() : string.Empty;


                            // A multi-column foreign key arrives as several rows with the same
                            // constraint owner and name. Find merges them, so two rows of
                            // constraint FK_A give one Relation with two ColumnPairs.
                            relation = table.Relations.Find(relOwner, relName);

                            // Only the first row of a constraint creates the Relation, its target
                            // table and its empty pair list. relOwner and relName are reused for
                            // the target only after the lookup has finished.
                            if (relation == null)
                            {
                                relation = new Relation(table, relOwner, relName);

                                table.Relations.Add(relation);

                                objValue = drR["UNIQUE_TABLE_OWNER"];
                                relOwner = objValue is string ? objValue.ToString() : string.Empty;

                                objValue = drR["UNIQUE_TABLE"];
                                relName = objValue is string ? objValue.ToString() : string.Empty;

                                // retrieve the parent -> child reference mapping columns of selected tables
                                relation.To = new TableReference(relation, relOwner, relName);

                                // retrieve the parent -> child mapping column schema of selected tables
                                relation.ColumnPairs = new ColumnPairList(relation);
                            }

                            objValue = drR["FOREIGN_COLUMN"];
                            colForeign = objValue is string ? objValue.ToString() : string.Empty;

                            objValue = drR["UNIQUE_COLUMN"];
                            colUnique = objValue is string ? objValue.ToString() : string.Empty;


                            // Each pair links the referenced unique column to the local foreign
                            // column, one pair per metadata row.
                            cp = new ColumnPair(relation, colUnique, colForeign);

                            relation.ColumnPairs.Add(cp);
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a quoted literal for a DataTable.Select filter by doubling single quotes, so
            /// O'NEIL becomes O''NEIL. A null value becomes an empty string.
            /// </summary>
            private static string EscapeFilterValue(string value)
            {
                return value == null ? string.Empty : value.Replace("'", "''");
            }
        }
    }
}
