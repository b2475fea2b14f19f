using System;

namespace Telremex.Data.VSPEditor90 {
    /// <summary>
    /// The static helper class for Visual Studio Extension.
    /// </summary>
    internal static partial class EditorHelper  {
        /// <summary>
        /// Helper class of SQL object data.
        /// </summary>
        internal static partial class SqlObjectHelper {
            /// <summary>
            /// Gets table objects which are mapped to the target table.
            /// </summary>
            /// <param name="group">The <see cref="Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup"/> instance.</param>
            /// <param name="databaseID">Database to what table maps.</param>
            /// <param name="schema">Schema to what table maps.</param>
            /// <param name="name">Table name to what table maps.</param>
            /// <returns>Table list.</returns>
            internal static System.Collections.Generic.List<Telremex.Data.VSPEditor.SqlobjectXml.TableObject> GetTablesByMapTo(
                Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group,
                string databaseID,
                string schema,
                string name) {

                    System.Collections.Generic.List<Telremex.Data.VSPEditor.SqlobjectXml.TableObject> b
                        = new System.Collections.Generic.List<Telremex.Data.VSPEditor.SqlobjectXml.TableObject>();

                    // A null group or a group without tables gives an empty list, never null.
                    if (group != null && group.Tables != null) {
                        foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject c in group.Tables) {
                            // Tables without a MapTo are skipped; all three parts must match,
                            // ignoring case, and a null argument only matches a null part.
                            if (c.MapTo != null
                            && string.Compare(c.MapTo.DatabaseID, databaseID, StringComparison.InvariantCultureIgnoreCase) == 0
                            && string.Compare(c.MapTo.Schema, schema, StringComparison.InvariantCultureIgnoreCase) == 0
                            && string.Compare(c.MapTo.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0) {

                                b.Add(c);
                            }
                        }
                    }

                    return b;
            }

            /// <summary>
            /// Gets the data object group contained an object of which database is <paramref name="database"/>.
            /// </summary>
            /// <param name="database">The <see cref="Telremex.Data.VSPEditor.SqlobjectXml.Database"/> instance.</param>
            /// <returns>The data object group instance, or <see langword="null"/>.</returns>
            internal static Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup GetDataObjectGroup(
                Telremex.Data.VSPEditor.SqlobjectXml.Database database) {

                    // A database without an owner belongs to no group.
                    if (database.Parent == null) {
                        return null;
                    }

                    if (database.Parent.SqlDataObjects != null) {
                        foreach (Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup b in database.Parent.SqlDataObjects) {
                            if (b.Tables != null) {
                                foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject c in b.Tables) {
                                    // Ignored tables do not tie a group to a database, but
                                    // functions and procedures have no such flag and always count.
                                    if (!c.IsNoMappingTable
                                    && c.MapTo != null
                                    && c.MapTo.DatabaseID == database.ID) {
                                            // The first group found, in SqlDataObjects order, wins
                                            // even if later groups also hold objects of this
                                            // database.
                                            return b;
                                    }
                                }
                            }

                            if (b.Functions != null) {
                                foreach (Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject d in b.Functions) {
                                    if (d.MapTo != null
                                    && d.MapTo.DatabaseID == database.ID) {
                                            return b;
                                    }
                                }
                            }

                            if (b.Procedures != null) {
                                foreach (Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject e in b.Procedures) {
                                    if (e.MapTo != null
                                    && e.MapTo.DatabaseID == database.ID) {
                                            return b;
                                    }
                                }
                            }
                        }
                    }

                    // No table, function or procedure in any group refers to this database.
                    return null;
            }

            /// <summary>
            /// Serializes this instance into <see cref="string"/>.
            /// </summary>
            /// <param name="data">The <see cref="Telremex.Data.VSPEditor.SqlobjectXml.TelremexData"/> instance which is for serialization.</param>
            /// <param name="text">When this function returns, this parameter contains text serialized.</param>
            /// <returns>
            /// <table class="exceptions">
            /// <listheader><term>Code</term><description>Description</description></listheader>
            /// <item><term>0</term><description>Succeeded in serializing.</description></item>
            /// <item><term>1</term><description><paramref name="data"/> was <see langword="null"/>.</description></item>
            /// </table>
            /// </returns>
            internal static int Serialize(
                Telremex.Data.VSPEditor.SqlobjectXml.TelremexData data,
                out string text) {

                    // A null input still sets the out text to an empty string, so callers can use
                    // it without a check.
                    if (data == null) {
                        text = string.Empty;
                        return 1;
                    }

                    // The empty prefix maps the default namespace to the same URI as the root
                    // below, so elements are written without a prefix.
                    System.Xml.Serialization.XmlSerializerNamespaces b = new System.Xml.Serialization.XmlSerializerNamespaces(new System.Xml.XmlQualifiedName[] { new System.Xml.XmlQualifiedName(string.Empty, "http://www.vendor.example/2013/1/TelremexData") });
                    // The root name and namespace given here override whatever attributes the
                    // TelremexData type carries, so saved text always starts with a TelremexData
                    // element in this namespace.
                    System.Xml.Serialization.XmlSerializer c = new System.Xml.Serialization.XmlSerializer(typeof(Telremex.Data.VSPEditor.SqlobjectXml.TelremexData), new System.Xml.Serialization.XmlRootAttribute("TelremexData") { Namespace = "http://www.vendor.example/2013/1/TelremexData" });
                    // Writing to a StringWriter keeps the text as UTF-16 in memory; with the
                    // declaration omitted, the Encoding setting never appears in the output.
                    System.Xml.XmlWriterSettings d = new System.Xml.XmlWriterSettings() {
                        OmitXmlDeclaration = true,
                        Encoding = System.Text.Encoding.UTF8,
                        Indent = true
                    };
                    System.Text.StringBuilder e = new System.Text.StringBuilder();

                    using (System.IO.StringWriter f = new System.IO.StringWriter(e)) {
                        // The XmlWriter must be disposed before the builder is read, because
                        // disposal flushes its buffered output into the StringWriter.
                        using (System.Xml.XmlWriter g = System.Xml.XmlWriter.Create(f, d)) {
                            c.Serialize(g, data, b);
                        }
                    }

                    // Read only after both writers are closed, so the text is complete.
                    text = e.ToString();
                    return 0;
            }

            #region Foreign Key

            /// <summary>
            /// Gets an foreign key list
            /// </summary>
            /// <param name="existing">The links already known, or <see langword="null"/>.</param>
            /// <param name="table">The link of the table which refers to other tables.</param>
            /// <param name="column">The column collected by connected database.</param>
            /// <param name="foreignKeys">The foreign keys collected by connected database.</param>
            /// <returns>The list of <see cref="Telremex.Data.VSPEditor90.DbProviders.DbObject"/> instance.</returns>
            private static System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> GetForeignKeys(
                System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> existing,
                Telremex.Data.VSPEditor90.DbProviders.DbObject table,
                System.Data.DataRow column,
                System.Data.DataRow[] foreignKeys) {

                    // Any missing argument yields null rather than an empty list, so callers must
                    // check for null.
                    if (table == null
                    || column == null
                    || foreignKeys == null) {
                        return null;
                    }

                    System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject> b
                        = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();

                    object c = null;
                    Telremex.Data.VSPEditor90.DbProviders.DbObject d = null;

                    foreach (System.Data.DataRow row in foreignKeys) {
                        // Schema columns that hold DBNull or any non-string value become an empty
                        // string, so such a row only matches a table whose schema is also empty.
                        c = row["FOREIGN_TABLE_SCHEMA"];
                        string e = c is string ? c.ToString() : string.Empty;

                        c = row["FOREIGN_TABLE"];
                        string f = c is string ? c.ToString() : string.Empty;

                        // A row counts only when its referencing side is this table; the
                        // comparison ignores case, so "dbo.Orders" matches "DBO.ORDERS".
                        if (string.Compare(e, table.Schema, StringComparison.InvariantCultureIgnoreCase) == 0
                        && string.Compare(f, table.Name, StringComparison.InvariantCultureIgnoreCase) == 0) {
                            c = row["FOREIGN_COLUMN"];
                            string g = c is string ? c.ToString() : string.Empty;

                            c = column["ColumnName"];
                            string h = c is string ? c.ToString() : string.Empty;

                            // The row must also name this same column as the referencing column,
                            // so one call yields only the tables referenced from the given column.
                            if (string.Compare(g, h, StringComparison.InvariantCultureIgnoreCase) == 0) {
                                c = row["UNIQUE_TABLE_SCHEMA"];
                                string i = c is string ? c.ToString() : string.Empty;

                                c = row["UNIQUE_TABLE"];
                                string j = c is string ? c.ToString() : string.Empty;

                                // The referenced table is taken from the same database as the
                                // source table, because the schema rows carry only schema and
                                // table names.
                                d = new Telremex.Data.VSPEditor90.DbProviders.DbObject(table.DatabaseName, i, j);
                                // Entries already in the existing list are skipped, and the test
                                // relies on how DbObject defines equality; duplicates within
                                // foreignKeys itself are not removed.
                                if (existing == null
                                || existing.Contains(d) == false) {
                                    b.Add(d);
                                }
                            }
                        }
                    }

                    // An empty list means no foreign key of this column matched; null is returned
                    // only for a missing argument.
                    return b;
            }

            /// <summary>
            /// Gets an foreign key list
            /// </summary>
            /// <param name="existing">The links already known, or <see langword="null"/>.</param>
            /// <param name="index">The link of the table which refers to other tables.</param>
            /// <param name="column">The column collected by connected database.</param>
            /// <param name="foreignKeys">The foreign keys collected by connected database.</param>
            /// <returns>The list of <see cref="Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex"/> instance.</returns>
            private static System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex> GetForeignKeys(
                System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex> existing,
                Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex index,
                System.Data.DataRow column,
                System.Data.DataRow[] foreignKeys) {

                    // Any missing argument yields null rather than an empty list, so callers must
                    // check for null.
                    if (index == null
                    || column == null
                    || foreignKeys == null) {
                        return null;
                    }

                    System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex> b
                        = new System.Collections.Generic.List<Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex>();

                    object c = null;
                    Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex d = null;

                    foreach (System.Data.DataRow row in foreignKeys) {
                        c = row["FOREIGN_TABLE_SCHEMA"];
                        string e = c is string ? c.ToString() : string.Empty;

                        c = row["FOREIGN_TABLE"];
                        string f = c is string ? c.ToString() : string.Empty;

                        // Same matching as the table overload: schema and table of the referencing
                        // side, ignoring case; missing or non-string values compare as empty
                        // strings.
                        if (string.Compare(e, index.Schema, StringComparison.InvariantCultureIgnoreCase) == 0
                        && string.Compare(f, index.Name, StringComparison.InvariantCultureIgnoreCase) == 0) {
                            c = row["FOREIGN_COLUMN"];
                            string g = c is string ? c.ToString() : string.Empty;

                            c = column["ColumnName"];
                            string h = c is string ? c.ToString() : string.Empty;

                            if (string.Compare(g, h, StringComparison.InvariantCultureIgnoreCase) == 0) {
                                c = row["UNIQUE_TABLE_SCHEMA"];
                                string i = c is string ? c.ToString() : string.Empty;

                                c = row["UNIQUE_TABLE"];
                                string j = c is string ? c.ToString() : string.Empty;

                                // The new link reuses the database name of the given index and
                                // takes schema and table from the referenced side of the row.
                                d = new Telremex.Data.VSPEditor90.DbProviders.ColumnLinkIndex(index.DatabaseName, i, j);
                                // Skipping depends on how ColumnLinkIndex defines equality; with a
                                // null existing list every match is added.
                                if (existing == null
                                || existing.Contains(d) == false) {
                                    b.Add(d);
                                }
                            }
                        }
                    }

                    return b;
            }

            #endregion
        }
    }
}
