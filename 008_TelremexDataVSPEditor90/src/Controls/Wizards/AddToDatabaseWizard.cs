/*
 * UpdateDatabase turns the wizard's tree-view selections into changes to the wizard's document,
 * the generated code text and the project's reference list, and reports progress through the
 * background worker. It first records every object shown in the database tree into wizardData. It
 * then picks a branch by provider and, for each object category, gathers the tagged nodes,
 * resolves one named DataObjectGroup and hands the nodes to a Generator method that rewrites
 * codeFile.Content in place. Next it adds any missing core and provider assemblies to
 * projectInfo.Context.ReferenceFiles, or writes a message to the output pane when a required
 * assembly cannot be found or looks built for the wrong platform. Finally it may save the
 * connection string to the config file. The isBusy flag is raised for the whole run and cleared in
 * a finally block.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.IO;
using System.Diagnostics;

using EnvDTE;
using VSLangProj;

using Telremex.Data;
using Telremex.Data.VSPEditor90.DbProviders;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class AddToDatabaseWizard
    {
        private partial class TreeNodePopulator : IWizardStep
        {
            /// <summary>
            /// Returns true only when wizardData is non-null and the whole sequence reaches its end
            /// without an exception escaping. Work runs in a fixed order: record database objects,
            /// generate code and scripts for the chosen provider, fix up project references, then
            /// save the connection. Later steps read what earlier ones left in codeFile.Content and
            /// ReferenceFiles. A failure partway stops the remaining steps, but nothing already
            /// written is undone.
            /// </summary>
            private bool UpdateDatabase()
            {
                TreeNode tn = null;
                // The provider kind decides both which generation branch runs and which provider
                // references are checked later. Neither branch runs for a value not tested below.
                ProviderName dp;
                // One list per provider family, because each family tags its tree nodes with a
                // different node type. Only the list for the chosen provider is ever allocated.
                List<OracleObjectNode> loracle;
                List<ColumnLinkIndex> lsql;
                List<SqlCeObjectNode> lsqlce;
                List<MySqlObjectNode> lmysql;
                DataObjectNode root;
                DataObjectGroup group;
                String sel, sprovider, svalue;
                Configuration config;
                // ra holds the existing Telremex.Data.OracleClient reference and rs the existing
                // Oracle.DataAccess reference. Either is null when the project does not have it
                // yet.
                Reference ra, rs;
                // Target framework number of the project. It is passed to OracleDataAccessPaths so
                // the Oracle.DataAccess path found matches that framework.
                int version;
                // Version info of the two Oracle assemblies, read on the 64-bit path (fi, fs) or
                // the 32-bit path (fo, fu). Each is used only to look at its FileDescription text.
                FileVersionInfo fi, fo, fs, fu;
                // Stays false unless the try block runs to its last statement, so the caller sees
                // false on a null wizardData and on any escaped exception.
                bool oResult = false;

                // With no wizardData nothing is recorded, generated or referenced, and isBusy is
                // left as it was. The method just returns false.
                if (null != wizardData)
                {
                    tn = null;
                    // Raised before the try so the finally below is the single place that lowers
                    // it, whether the run succeeds or throws.
                    isBusy = true;

                    try
                    {
                        // Percentage 0 with a waiting message. The matching 100 report is sent
                        // only after every step has finished.
                        backgroundWorker.ReportProgress(0, "Updating database objects, please wait...");

                        // The generator maps the stored provider to a ProviderName. Every provider
                        // test that follows compares against this single value.
                        dp = wizard.Generator.GetProviderName(wizardData.Provider);

                        // All per-provider locals are reset before branching, so a branch that is
                        // skipped leaves its list null.
                        loracle = null;
                        lsql = null;
                        lsqlce = null;
                        lmysql = null;
                        root = null;
                        group = null;
                        sel = string.Empty;

                        // The refresh choice goes into the document settings before any objects
                        // are recorded.
                        wizardData.Document.Settings.AutoRefresh = chkRefresh.Checked;

                        // The database tree is read without looking at check boxes. Every child
                        // under the Tables node whose Tag is a DataObjectNode is recorded. A null
                        // Tag or a Tag of another type fails the is test and is skipped.
                        if (tvDatabaseObjects.Nodes.ContainsKey(TablesNodeKey))
                        {
                            tn = tvDatabaseObjects.Nodes[TablesNodeKey];

                            foreach (TreeNode _tn in tn.Nodes)
                            {
                                if (_tn.Tag is DataObjectNode)
                                {
                                    root = _tn.Tag as DataObjectNode;
                                    // Name and schema are passed separately. A table with the same
                                    // name in two schemas, such as dbo.Orders and sales.Orders,
                                    // therefore reaches AddTable as two calls.
                                    wizardData.Tables.AddTable(root.Name, root.Schema);
                                }
                            }
                        }

                        // Same recording pass for procedures, with AddProcedure taking name and
                        // schema. It runs only when the tree has a Procedures node.
                        if (tvDatabaseObjects.Nodes.ContainsKey(ProceduresNodeKey))
                        {
                            tn = tvDatabaseObjects.Nodes[ProceduresNodeKey];

                            foreach (TreeNode _tn in tn.Nodes)
                            {
                                if (_tn.Tag is DataObjectNode)
                                {
                                    root = _tn.Tag as DataObjectNode;
                                    wizardData.Procedures.AddProcedure(root.Name, root.Schema);
                                }
                            }
                        }

                        // Same recording pass for functions. A tree without a Functions node
                        // records no functions and raises no error.
                        if (tvDatabaseObjects.Nodes.ContainsKey(FunctionsNodeKey))
                        {
                            tn = tvDatabaseObjects.Nodes[FunctionsNodeKey];

                            foreach (TreeNode _tn in tn.Nodes)
                            {
                                if (_tn.Tag is DataObjectNode)
                                {
                                    root = _tn.Tag as DataObjectNode;
                                    wizardData.Functions.AddFunction(root.Name, root.Schema);
                                }
                            }
                        }

                        // This line runs after the three recording loops and applies the
                        // chkRefresh choice again, so AutoRefresh keeps what the box showed.
                        wizardData.Document.Settings.AutoRefresh = chkRefresh.Checked;

                        if (dp == ProviderName.OracleClient)
                        {
                            // A single list serves all six Oracle passes. It is cleared between
                            // them so that each Generator call receives only its own category.
                            loracle = new List<OracleObjectNode>();

                            // The data tree gives the objects to generate code for. Unlike the
                            // database tree, only checked nodes are taken here.
                            if (tvDataObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvDataObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // Both conditions must hold. A checked node with no
                                    // OracleObjectNode tag, such as a placeholder child, is
                                    // ignored.
                                    if (_tn.Checked && _tn.Tag is OracleObjectNode)
                                    {
                                        loracle.Add(_tn.Tag as OracleObjectNode);
                                    }
                                }

                                // With nothing checked, no group is looked up or created and the
                                // Generator is not called, so an empty category leaves the
                                // document unchanged.
                                if (loracle.Count > 0)
                                {
                                    // An empty combo text falls back to the context's default
                                    // group name. If the combo shows "Orders", then "Orders" is
                                    // the name used. The name is worked out again for every
                                    // category from the same combo text, so all categories in one
                                    // run land in the same group.
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    // Find looks up an existing group by name and gives null when
                                    // none matches, which triggers the creation below.
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        // A new group is added to the document before the
                                        // Generator call. A later category in the same run then
                                        // finds it through Find instead of creating a second group
                                        // with that name.
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    // codeFile.Content is passed by ref, so the Generator can
                                    // replace the text. Each following call starts from the text
                                    // left by this one. The last three flags choose whether
                                    // insert, update and delete code is produced for these tables.
                                    wizard.Generator.AddOracleTables(ref codeFile.Content, loracle, group, chkGenerateCode.Checked, chkInsert.Checked, chkUpdate.Checked, chkDelete.Checked);
                                }
                            }

                            // Without this Clear the tables gathered above would be passed again
                            // to AddOracleProcedures along with the procedures.
                            loracle.Clear();
                            if (tvDataObjects.Nodes.ContainsKey(ProceduresNodeKey))
                            {
                                tn = tvDataObjects.Nodes[ProceduresNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is OracleObjectNode)
                                    {
                                        loracle.Add(_tn.Tag as OracleObjectNode);
                                    }
                                }

                                if (loracle.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    // Procedures take the chkExecute flag in place of the insert,
                                    // update and delete flags used for tables.
                                    wizard.Generator.AddOracleProcedures(ref codeFile.Content, loracle, group, chkGenerateCode.Checked, chkExecute.Checked);
                                }
                            }

                            loracle.Clear();
                            if (tvDataObjects.Nodes.ContainsKey(FunctionsNodeKey))
                            {
                                tn = tvDataObjects.Nodes[FunctionsNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is OracleObjectNode)
                                    {
                                        loracle.Add(_tn.Tag as OracleObjectNode);
                                    }
                                }

                                if (loracle.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    // Functions go through the same group resolution. With combo
                                    // text "Orders", they join the group the tables or procedures
                                    // may already have created.
                                    wizard.Generator.AddOracleFunctions(ref codeFile.Content, loracle, group, chkGenerateCode.Checked, chkExecute.Checked);
                                }
                            }

                            loracle.Clear();
                            // The script tree feeds script generation. No group is resolved here
                            // and only chkScripts is passed.
                            if (tvScriptObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // The table script pass tests only the Tag type, so every
                                    // OracleObjectNode under Tables is scripted whether its box is
                                    // checked or not.
                                    if (_tn.Tag is OracleObjectNode)
                                    {
                                        loracle.Add(_tn.Tag as OracleObjectNode);
                                    }
                                }

                                if (loracle.Count > 0)
                                {
                                    wizard.Generator.AddOracleTableScripts(ref codeFile.Content, loracle, chkScripts.Checked);
                                }
                            }

                            loracle.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(ProceduresNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[ProceduresNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // The procedure script pass likewise takes every
                                    // OracleObjectNode, checked or not.
                                    if (_tn.Tag is OracleObjectNode)
                                    {
                                        loracle.Add(_tn.Tag as OracleObjectNode);
                                    }
                                }

                                if (loracle.Count > 0)
                                {
                                    wizard.Generator.AddOracleProcedureScripts(ref codeFile.Content, loracle, chkScripts.Checked);
                                }
                            }

                            loracle.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(FunctionsNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[FunctionsNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // The function script pass differs from the two above: here
                                    // only checked nodes are taken.
                                    if (_tn.Checked && _tn.Tag is OracleObjectNode)
                                    {
                                        loracle.Add(_tn.Tag as OracleObjectNode);
                                    }
                                }

                                if (loracle.Count > 0)
                                {
                                    wizard.Generator.AddOracleFunctionScripts(ref codeFile.Content, loracle, chkScripts.Checked);
                                }
                            }
                        }
                        else if (dp == ProviderName.SqlClient)
                        {
                            // SQL Server objects are tagged with ColumnLinkIndex instead of an
                            // object-node type. Otherwise the six passes follow the Oracle
                            // pattern, including which script passes test Checked.
                            lsql = new List<ColumnLinkIndex>();

                            if (tvDataObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvDataObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is ColumnLinkIndex)
                                    {
                                        lsql.Add(_tn.Tag as ColumnLinkIndex);
                                    }
                                }

                                if (lsql.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    // Tables for SQL Server use the insert, update and delete
                                    // flags, like the Oracle branch. The tags are handed over as
                                    // ColumnLinkIndex values.
                                    wizard.Generator.AddSqlTables(ref codeFile.Content, lsql, group, chkGenerateCode.Checked, chkInsert.Checked, chkUpdate.Checked, chkDelete.Checked);
                                }
                            }

                            lsql.Clear();
                            if (tvDataObjects.Nodes.ContainsKey(ProceduresNodeKey))
                            {
                                tn = tvDataObjects.Nodes[ProceduresNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is ColumnLinkIndex)
                                    {
                                        lsql.Add(_tn.Tag as ColumnLinkIndex);
                                    }
                                }

                                if (lsql.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    // Procedures pass chkExecute. The group name is resolved again
                                    // from cmbGroup.Text, so it matches the one used for tables.
                                    wizard.Generator.AddSqlProcedures(ref codeFile.Content, lsql, group, chkGenerateCode.Checked, chkExecute.Checked);
                                }
                            }

                            lsql.Clear();
                            if (tvDataObjects.Nodes.ContainsKey(FunctionsNodeKey))
                            {
                                tn = tvDataObjects.Nodes[FunctionsNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is ColumnLinkIndex)
                                    {
                                        lsql.Add(_tn.Tag as ColumnLinkIndex);
                                    }
                                }

                                if (lsql.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    wizard.Generator.AddSqlFunctions(ref codeFile.Content, lsql, group, chkGenerateCode.Checked, chkExecute.Checked);
                                }
                            }

                            lsql.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // Tables in the script tree are taken regardless of their
                                    // check state, as in the Oracle branch.
                                    if (_tn.Tag is ColumnLinkIndex)
                                    {
                                        lsql.Add(_tn.Tag as ColumnLinkIndex);
                                    }
                                }

                                if (lsql.Count > 0)
                                {
                                    wizard.Generator.AddSqlTableScripts(ref codeFile.Content, lsql, chkScripts.Checked);
                                }
                            }

                            lsql.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(ProceduresNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[ProceduresNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Tag is ColumnLinkIndex)
                                    {
                                        lsql.Add(_tn.Tag as ColumnLinkIndex);
                                    }
                                }

                                if (lsql.Count > 0)
                                {
                                    wizard.Generator.AddSqlProcedureScripts(ref codeFile.Content, lsql, chkScripts.Checked);
                                }
                            }

                            lsql.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(FunctionsNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[FunctionsNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // Function scripts again require a checked node.
                                    if (_tn.Checked && _tn.Tag is ColumnLinkIndex)
                                    {
                                        lsql.Add(_tn.Tag as ColumnLinkIndex);
                                    }
                                }

                                if (lsql.Count > 0)
                                {
                                    wizard.Generator.AddSqlFunctionScripts(ref codeFile.Content, lsql, chkScripts.Checked);
                                }
                            }
                        }
                        else if (dp == ProviderName.SqlServerCe)
                        {
                            // SQL Server CE has two passes only, data tables and script tables.
                            // Procedure and function nodes, if any exist in the trees, are not
                            // read for this provider.
                            lsqlce = new List<SqlCeObjectNode>();

                            if (tvDataObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvDataObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // Only checked data tables are gathered. The group is resolved
                                    // and AddSqlCeTables called only when at least one is found.
                                    if (_tn.Checked && _tn.Tag is SqlCeObjectNode)
                                    {
                                        lsqlce.Add(_tn.Tag as SqlCeObjectNode);
                                    }
                                }

                                if (lsqlce.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    wizard.Generator.AddSqlCeTables(ref codeFile.Content, lsqlce, group, chkGenerateCode.Checked, chkInsert.Checked, chkUpdate.Checked, chkDelete.Checked);
                                }
                            }

                            lsqlce.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // The script pass takes every SqlCeObjectNode under Tables,
                                    // checked or not.
                                    if (_tn.Tag is SqlCeObjectNode)
                                    {
                                        lsqlce.Add(_tn.Tag as SqlCeObjectNode);
                                    }
                                }

                                if (lsqlce.Count > 0)
                                {
                                    wizard.Generator.AddSqlCeTableScripts(ref codeFile.Content, lsqlce, chkScripts.Checked);
                                }
                            }
                        }
                        else if (dp == ProviderName.MySqlClient)
                        {
                            // MySQL has the full six passes with MySqlObjectNode tags. The Checked
                            // tests and group handling match the Oracle branch.
                            lmysql = new List<MySqlObjectNode>();

                            if (tvDataObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvDataObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is MySqlObjectNode)
                                    {
                                        lmysql.Add(_tn.Tag as MySqlObjectNode);
                                    }
                                }

                                if (lmysql.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    wizard.Generator.AddMySqlTables(ref codeFile.Content, lmysql, group, chkGenerateCode.Checked, chkInsert.Checked, chkUpdate.Checked, chkDelete.Checked);
                                }
                            }

                            lmysql.Clear();
                            if (tvDataObjects.Nodes.ContainsKey(ProceduresNodeKey))
                            {
                                tn = tvDataObjects.Nodes[ProceduresNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is MySqlObjectNode)
                                    {
                                        lmysql.Add(_tn.Tag as MySqlObjectNode);
                                    }
                                }

                                if (lmysql.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    // Procedures pass chkExecute and share the group resolved from
                                    // the same combo text.
                                    wizard.Generator.AddMySqlProcedures(ref codeFile.Content, lmysql, group, chkGenerateCode.Checked, chkExecute.Checked);
                                }
                            }

                            lmysql.Clear();
                            if (tvDataObjects.Nodes.ContainsKey(FunctionsNodeKey))
                            {
                                tn = tvDataObjects.Nodes[FunctionsNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Checked && _tn.Tag is MySqlObjectNode)
                                    {
                                        lmysql.Add(_tn.Tag as MySqlObjectNode);
                                    }
                                }

                                if (lmysql.Count > 0)
                                {
                                    sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                    group = wizardData.Document.SqlDataObjects.Find(sel);

                                    if (null == group)
                                    {
                                        group = new DataObjectGroup(sel);
                                        wizardData.Document.SqlDataObjects.Add(group);
                                    }

                                    wizard.Generator.AddMySqlFunctions(ref codeFile.Content, lmysql, group, chkGenerateCode.Checked, chkExecute.Checked);
                                }
                            }

                            lmysql.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(TablesNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[TablesNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // Table scripts are gathered without a Checked test.
                                    if (_tn.Tag is MySqlObjectNode)
                                    {
                                        lmysql.Add(_tn.Tag as MySqlObjectNode);
                                    }
                                }

                                if (lmysql.Count > 0)
                                {
                                    wizard.Generator.AddMySqlTableScripts(ref codeFile.Content, lmysql, chkScripts.Checked);
                                }
                            }

                            lmysql.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(ProceduresNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[ProceduresNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    if (_tn.Tag is MySqlObjectNode)
                                    {
                                        lmysql.Add(_tn.Tag as MySqlObjectNode);
                                    }
                                }

                                if (lmysql.Count > 0)
                                {
                                    wizard.Generator.AddMySqlProcedureScripts(ref codeFile.Content, lmysql, chkScripts.Checked);
                                }
                            }

                            lmysql.Clear();
                            if (tvScriptObjects.Nodes.ContainsKey(FunctionsNodeKey))
                            {
                                tn = tvScriptObjects.Nodes[FunctionsNodeKey];

                                foreach (TreeNode _tn in tn.Nodes)
                                {
                                    // Function scripts are gathered only from checked nodes.
                                    if (_tn.Checked && _tn.Tag is MySqlObjectNode)
                                    {
                                        lmysql.Add(_tn.Tag as MySqlObjectNode);
                                    }
                                }

                                if (lmysql.Count > 0)
                                {
                                    wizard.Generator.AddMySqlFunctionScripts(ref codeFile.Content, lmysql, chkScripts.Checked);
                                }
                            }
                        }
                        else if (dp == ProviderName.OleDb)
                        {
                            // For OLE DB the real database is taken from the Provider keyword of
                            // the connection string, and only tables are handled. A provider name
                            // that is null or empty skips generation entirely.
                            sprovider = ConnectionStringHelper.GetOleDbProvider(wizardData.ConnectionString);

                            if (!string.IsNullOrEmpty(sprovider))
                            {
                                // Case-insensitive substring test. A provider value like
                                // "OraOLEDB.Oracle.1" contains "OraOLEDB.Oracle" and takes this
                                // branch.
                                if (sprovider.IndexOf("OraOLEDB.Oracle", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    // Oracle reached through OLE DB still reads OracleObjectNode
                                    // tags but calls the OleDb-specific generator methods for
                                    // tables and table scripts.
                                    loracle = new List<OracleObjectNode>();

                                    if (tvDataObjects.Nodes.ContainsKey(TablesNodeKey))
                                    {
                                        tn = tvDataObjects.Nodes[TablesNodeKey];

                                        foreach (TreeNode _tn in tn.Nodes)
                                        {
                                            if (_tn.Checked && _tn.Tag is OracleObjectNode)
                                            {
                                                loracle.Add(_tn.Tag as OracleObjectNode);
                                            }
                                        }

                                        if (loracle.Count > 0)
                                        {
                                            sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                            group = wizardData.Document.SqlDataObjects.Find(sel);

                                            if (null == group)
                                            {
                                                group = new DataObjectGroup(sel);
                                                wizardData.Document.SqlDataObjects.Add(group);
                                            }

                                            // The group is resolved exactly as in the
                                            // direct-provider branches, so OLE DB tables join the
                                            // same named group.
                                            wizard.Generator.AddOleDbOracleTables(ref codeFile.Content, loracle, group, chkGenerateCode.Checked, chkInsert.Checked, chkUpdate.Checked, chkDelete.Checked);
                                        }
                                    }

                                    loracle.Clear();
                                    if (tvScriptObjects.Nodes.ContainsKey(TablesNodeKey))
                                    {
                                        tn = tvScriptObjects.Nodes[TablesNodeKey];

                                        foreach (TreeNode _tn in tn.Nodes)
                                        {
                                            // Table scripts are taken whether checked or not.
                                            if (_tn.Tag is OracleObjectNode)
                                            {
                                                loracle.Add(_tn.Tag as OracleObjectNode);
                                            }
                                        }

                                        if (loracle.Count > 0)
                                        {
                                            wizard.Generator.AddOleDbOracleTableScripts(ref codeFile.Content, loracle, chkScripts.Checked);
                                        }
                                    }
                                }
                                else if (sprovider.IndexOf("SQLOLEDB", StringComparison.InvariantCultureIgnoreCase) >= 0 || sprovider.IndexOf("SQLNCLI", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    // Reached for SQLOLEDB or SQLNCLI names, for example
                                    // "SQLNCLI10". Because the Oracle test comes first, a string
                                    // matching both would take the Oracle branch. Any other OLE DB
                                    // provider matches neither test and nothing is generated from
                                    // the trees.
                                    lsql = new List<ColumnLinkIndex>();

                                    if (tvDataObjects.Nodes.ContainsKey(TablesNodeKey))
                                    {
                                        tn = tvDataObjects.Nodes[TablesNodeKey];

                                        foreach (TreeNode _tn in tn.Nodes)
                                        {
                                            if (_tn.Checked && _tn.Tag is ColumnLinkIndex)
                                            {
                                                lsql.Add(_tn.Tag as ColumnLinkIndex);
                                            }
                                        }

                                        if (lsql.Count > 0)
                                        {
                                            sel = string.IsNullOrEmpty(cmbGroup.Text) ? codeFile.Context.DefaultGroupName : cmbGroup.Text;
                                            group = wizardData.Document.SqlDataObjects.Find(sel);

                                            if (null == group)
                                            {
                                                group = new DataObjectGroup(sel);
                                                wizardData.Document.SqlDataObjects.Add(group);
                                            }

                                            // ColumnLinkIndex tags go to the OleDb SQL table
                                            // generator with the usual insert, update and delete
                                            // flags.
                                            wizard.Generator.AddOleDbSqlTables(ref codeFile.Content, lsql, group, chkGenerateCode.Checked, chkInsert.Checked, chkUpdate.Checked, chkDelete.Checked);
                                        }
                                    }

                                    lsql.Clear();
                                    if (tvScriptObjects.Nodes.ContainsKey(TablesNodeKey))
                                    {
                                        tn = tvScriptObjects.Nodes[TablesNodeKey];

                                        foreach (TreeNode _tn in tn.Nodes)
                                        {
                                            // The script pass takes every ColumnLinkIndex under
                                            // Tables without a Checked test.
                                            if (_tn.Tag is ColumnLinkIndex)
                                            {
                                                lsql.Add(_tn.Tag as ColumnLinkIndex);
                                            }
                                        }

                                        if (lsql.Count > 0)
                                        {
                                            wizard.Generator.AddOleDbSqlTableScripts(ref codeFile.Content, lsql, chkScripts.Checked);
                                        }
                                    }
                                }
                            }
                        }

                        // The core assembly is added by name check only when absent. If the file
                        // is not on disk, it is silently left out, with no output-pane message.
                        if (!wizard.References.Contains(projectInfo.Context.ReferenceFiles, "Telremex"))
                        {
                            svalue = wizard.Paths.GetCorePath();

                            if (File.Exists(svalue))
                            {
                                projectInfo.Context.ReferenceFiles.Add(svalue);
                            }
                        }

                        // Same check-and-add for the data assembly, done for every provider,
                        // including ones that matched no generation branch.
                        if (!wizard.References.Contains(projectInfo.Context.ReferenceFiles, "Telremex.Data"))
                        {
                            svalue = wizard.Paths.GetDataPath();

                            if (File.Exists(svalue))
                            {
                                projectInfo.Context.ReferenceFiles.Add(svalue);
                            }
                        }

                        // The Oracle client needs two assemblies, the Telremex Oracle wrapper (ra)
                        // and Oracle.DataAccess (rs). Each goes through the same decision: if
                        // missing, add the file when it exists or report it; if present, check
                        // that its description names the expected bitness.
                        if (dp == ProviderName.OracleClient)
                        {
                            // The active configuration's PlatformName is compared below with
                            // exact, case-sensitive strings: "Any CPU", "x64" and "x86".
                            config = projectInfo.Context.Project.ConfigurationManager.ActiveConfiguration;
                            ra = wizard.References.Find(projectInfo.Context.ReferenceFiles, "Telremex.Data.OracleClient");
                            rs = wizard.References.Find(projectInfo.Context.ReferenceFiles, "Oracle.DataAccess");
                            // Read once here and used only for the Oracle.DataAccess path lookups
                            // further down.
                            version = wizard.References.GetTargetFramework(projectInfo.Context.Project);

                            // Bitness comes from the project, not the platform name. On the 64-bit
                            // path an "x86" platform name produces no message in either the
                            // missing or the mismatch case.
                            if (wizard.References.Is64Bit(projectInfo.Context.Project))
                            {
                                if (null == ra)
                                {
                                    // The 64-bit wrapper is added when the file exists. Otherwise
                                    // a missing-reference message is written, worded for Any CPU
                                    // or for x64.
                                    svalue = wizard.Paths.GetOracleClient64Path();

                                    if (File.Exists(svalue))
                                    {
                                        projectInfo.Context.ReferenceFiles.Add(svalue);
                                    }
                                    else if ("Any CPU" == config.PlatformName)
                                    {
                                        wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMissingAnyCpu, "64 bit", "Telremex.Data.OracleClient.dll 64 bit"));
                                    }
                                    else if ("x64" == config.PlatformName)
                                    {
                                        wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMissingX64, "Telremex.Data.OracleClient.dll 64 bit"));
                                    }
                                }
                                else if (File.Exists(ra.Path))
                                {
                                    // Reached only when the reference exists and its file is on
                                    // disk. An existing reference whose file is gone gets no check
                                    // and no message.
                                    fi = FileVersionInfo.GetVersionInfo(ra.Path);

                                    if (null != fi)
                                    {
                                        if ("Any CPU" == config.PlatformName)
                                        {
                                            // IndexOf below zero means the text is absent. A
                                            // description such as "Oracle client 32 bit" gives -1
                                            // for "64 bit", so 0 > -1 holds and the mismatch
                                            // message is written. The test is case-sensitive, so
                                            // "64 Bit" would not count as a match.
                                            if (0 > fi.FileDescription.IndexOf("64 bit"))
                                            {
                                                wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMismatchAnyCpu, "64 bit", "Telremex.Data.OracleClient.dll 64 bit"));
                                            }
                                        }
                                        else if ("x64" == config.PlatformName && 0 > fi.FileDescription.IndexOf("64 bit"))
                                        {
                                            wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMismatchX64, "Telremex.Data.OracleClient.dll 64 bit"));
                                        }
                                    }
                                }
                            }
                            else if (null == ra)
                            {
                                // On the 32-bit path a missing wrapper is added from the 32-bit
                                // location if present. Otherwise Any CPU gets the missing message,
                                // and x86 gets the message text named ReferenceInvalidX86.
                                svalue = wizard.Paths.GetOracleClient32Path();

                                if (File.Exists(svalue))
                                {
                                    projectInfo.Context.ReferenceFiles.Add(svalue);
                                }
                                else if ("Any CPU" == config.PlatformName)
                                {
                                    wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMissingAnyCpu, "32 bit", "Telremex.Data.OracleClient.dll 32 bit"));
                                }
                                else if ("x86" == config.PlatformName)
                                {
                                    wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceInvalidX86, "Telremex.Data.OracleClient.dll 32 bit"));
                                }
                            }
                            else if (File.Exists(ra.Path))
                            {
                                // The existing 32-bit wrapper's description must contain "32 bit".
                                // For Any CPU the mismatch message is used, and for x86 the
                                // ReferenceInvalidX86 message.
                                fo = FileVersionInfo.GetVersionInfo(ra.Path);

                                if (null != fo)
                                {
                                    if ("Any CPU" == config.PlatformName)
                                    {
                                        if (0 > fo.FileDescription.IndexOf("32 bit"))
                                        {
                                            wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMismatchAnyCpu, "32 bit", "Telremex.Data.OracleClient.dll 32 bit"));
                                        }
                                    }
                                    else if ("x86" == config.PlatformName && 0 > fo.FileDescription.IndexOf("32 bit"))
                                    {
                                        wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceInvalidX86, "Telremex.Data.OracleClient.dll 32 bit"));
                                    }
                                }
                            }

                            // Is64Bit is asked again for the second assembly, so both Oracle
                            // references follow the same bitness decision.
                            if (wizard.References.Is64Bit(projectInfo.Context.Project))
                            {
                                if (null == rs)
                                {
                                    // The Oracle.DataAccess path depends on the target framework
                                    // value read earlier, so projects on different frameworks can
                                    // resolve different files.
                                    svalue = OracleDataAccessPaths.Get64BitPath(version);

                                    if (File.Exists(svalue))
                                    {
                                        projectInfo.Context.ReferenceFiles.Add(svalue);
                                    }
                                    else if ("Any CPU" == config.PlatformName)
                                    {
                                        wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMissingAnyCpu, "64 bit", "Oracle.DataAccess.dll 64 bit"));
                                    }
                                    else if ("x64" == config.PlatformName)
                                    {
                                        wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMissingX64, "Oracle.DataAccess.dll 64 bit"));
                                    }
                                }
                                else if (File.Exists(rs.Path))
                                {
                                    // Description check for an existing 64-bit Oracle.DataAccess
                                    // reference. It follows the same rules as the wrapper check
                                    // above.
                                    fs = FileVersionInfo.GetVersionInfo(rs.Path);

                                    if (null != fs)
                                    {
                                        if ("Any CPU" == config.PlatformName)
                                        {
                                            if (0 > fs.FileDescription.IndexOf("64 bit"))
                                            {
                                                wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMismatchAnyCpu, "64 bit", "Oracle.DataAccess.dll 64 bit"));
                                            }
                                        }
                                        else if ("x64" == config.PlatformName && 0 > fs.FileDescription.IndexOf("64 bit"))
                                        {
                                            wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMismatchX64, "Oracle.DataAccess.dll 64 bit"));
                                        }
                                    }
                                }
                            }
                            else if (null == rs)
                            {
                                // On the 32-bit path the framework-specific 32-bit path is tried
                                // first. Messages follow only when that file is absent.
                                svalue = OracleDataAccessPaths.Get32BitPath(version);

                                if (File.Exists(svalue))
                                {
                                    projectInfo.Context.ReferenceFiles.Add(svalue);
                                }
                                else if ("Any CPU" == config.PlatformName)
                                {
                                    wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMissingAnyCpu, "32 bit", "Oracle.DataAccess.dll 32 bit"));
                                }
                                else if ("x86" == config.PlatformName)
                                {
                                    wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceInvalidX86, "Oracle.DataAccess.dll 32 bit"));
                                }
                            }
                            else if (File.Exists(rs.Path))
                            {
                                // Checks an existing 32-bit Oracle.DataAccess reference for "32
                                // bit" in its description.
                                fu = FileVersionInfo.GetVersionInfo(rs.Path);

                                if (null != fu)
                                {
                                    if ("Any CPU" == config.PlatformName)
                                    {
                                        if (0 > fu.FileDescription.IndexOf("32 bit"))
                                        {
                                            wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceMismatchAnyCpu, "32 bit", "Oracle.DataAccess.dll 32 bit"));
                                        }
                                    }
                                    else if ("x86" == config.PlatformName && 0 > fu.FileDescription.IndexOf("32 bit"))
                                    {
                                        wizard.Output.Pane.Write(string.Empty, string.Format(WizardMessages.ReferenceInvalidX86, "Oracle.DataAccess.dll 32 bit"));
                                    }
                                }
                            }
                        }
                        else if (dp == ProviderName.SqlClient)
                        {
                            // SqlClient needs only System.Data. Its path comes from the project's
                            // TargetFrameworkMoniker property, so the assembly version follows the
                            // project's framework.
                            if (!wizard.References.Contains(projectInfo.Context.ReferenceFiles, "System.Data"))
                            {
                                svalue = SystemDataPaths.GetAssemblyPath(projectInfo.Context.Project.Properties.Item("TargetFrameworkMoniker"));

                                if (File.Exists(svalue))
                                {
                                    projectInfo.Context.ReferenceFiles.Add(svalue);
                                }
                            }
                        }
                        else if (dp == ProviderName.SqlServerCe)
                        {
                            // SQL Server CE needs the Telremex wrapper and
                            // System.Data.SqlServerCe. Each is added separately when absent, and
                            // silently skipped if its file does not exist.
                            if (!wizard.References.Contains(projectInfo.Context.ReferenceFiles, "Telremex.Data.SqlServerCe"))
                            {
                                svalue = wizard.Paths.GetSqlServerCePath();

                                if (File.Exists(svalue))
                                {
                                    projectInfo.Context.ReferenceFiles.Add(svalue);
                                }
                            }

                            if (!wizard.References.Contains(projectInfo.Context.ReferenceFiles, "System.Data.SqlServerCe"))
                            {
                                svalue = SqlServerCePaths.GetAssemblyPath();

                                if (File.Exists(svalue))
                                {
                                    projectInfo.Context.ReferenceFiles.Add(svalue);
                                }
                            }
                        }
                        else if (dp == ProviderName.MySqlClient)
                        {
                            // MySQL needs the Telremex wrapper and MySql.Data, checked and added
                            // independently in the same way.
                            if (!wizard.References.Contains(projectInfo.Context.ReferenceFiles, "Telremex.Data.MySql"))
                            {
                                svalue = wizard.Paths.GetMySqlPath();

                                if (File.Exists(svalue))
                                {
                                    projectInfo.Context.ReferenceFiles.Add(svalue);
                                }
                            }

                            if (!wizard.References.Contains(projectInfo.Context.ReferenceFiles, "MySql.Data"))
                            {
                                svalue = MySqlDataPaths.GetAssemblyPath();

                                if (File.Exists(svalue))
                                {
                                    projectInfo.Context.ReferenceFiles.Add(svalue);
                                }
                            }
                        }
                        else if (dp == ProviderName.OleDb && !wizard.References.Contains(projectInfo.Context.ReferenceFiles, "System.Data"))
                        {
                            // The reference check is part of the else-if condition. An OLE DB
                            // project that already has System.Data falls through with nothing to
                            // do.
                            svalue = SystemDataPaths.GetAssemblyPath(projectInfo.Context.Project.Properties.Item("TargetFrameworkMoniker"));

                            if (File.Exists(svalue))
                            {
                                projectInfo.Context.ReferenceFiles.Add(svalue);
                            }
                        }

                        // The connection string is written to the config file only when the
                        // default connection is used and saving was requested. codeFile must also
                        // be non-null.
                        if (null != codeFile && wizardData.UseDefaultConnection && wizardData.SaveConnectionToConfigFile)
                        {
                            try
                            {
                                // Uses the code file's project and config file name, together with
                                // the connection name and string from wizardData.
                                wizard.ConfigWriter.SaveConnectionString(codeFile.Context.Project, wizardData.ConnectionName, wizardData.ConnectionString, codeFile.Context.ConfigFileName);
                            }
                            catch
                            {
                                // Any failure while saving is only logged to the output pane, with
                                // the connection name and string. The outer flow continues, and
                                // the method can still return true.
                                wizard.Output.Pane.WriteError(string.Empty, string.Format(WizardMessages.SaveConnectionFailed, wizardData.ConnectionName, wizardData.ConnectionString));
                            }
                        }

                        // The final report carries 100 and completedMessage. It is sent only after
                        // references and the config save have been handled.
                        backgroundWorker.ReportProgress(100, completedMessage);
                        // The only place the result becomes true.
                        oResult = true;
                    }
                    catch (Exception e)
                    {
                        // Any exception thrown above, such as from a Generator call or a
                        // FileDescription lookup, ends the run here. Its message is shown in a
                        // message box and the result stays false, while groups, code text and
                        // references already changed stay as they are.
                        MessageBox.Show(e.Message);
                    }
                    finally
                    {
                        // Always lowers the busy flag, so the wizard is not left marked busy after
                        // an exception.
                        isBusy = false;
                    }
                }

                // False when wizardData was null or an exception was caught, true otherwise.
                return oResult;
            }
        }
    }
}
