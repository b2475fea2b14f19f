/*
 * Generates data-object definitions and entity code from the database objects picked in the
 * wizard's tree views, then adds the assembly references that code needs to the target project.
 * UpdateDataObjects collects node tags through GetTaggedItems and picks a set of ObjectGenerator
 * calls by provider. Each call extends wizard.GeneratedItems by reference, and definition calls
 * also get the group from GetTargetGroup. After generation it adds the core, data and provider
 * references, using CheckPlatformAssembly to compare Oracle assemblies' bitness with the active
 * build platform. It can also save the connection string, reports progress at 0 and 100, and keeps
 * isUpdating true while it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using VSLangProj;
using Telremex.Data;
using Telremex.Data.VSPEditor.DbProviders;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    internal partial class DataObjectWizard : WizardFormBase
    {
        private partial class UpdateObjectsStep : IWizardStep
        {
            /// <summary>
            /// Returns true only after generation, reference handling and the optional connection
            /// save have all run. It returns false when there is no connection, or when an
            /// exception escapes, after showing that exception's message. A failed connection save
            /// is handled on its own and does not turn the result into false.
            /// </summary>
            private bool UpdateDataObjects()
            {
                // Returning here happens before isUpdating is set, so the flag is left unchanged
                // when there is no connection.
                if (connectionInfo == null) {
                    return false;
                }

                // The finally block resets this flag on every path past this point, including
                // success, a caught exception and the early return inside the try.
                isUpdating = true;
                try {
                    backgroundWorker.ReportProgress(0, "Updating database objects, please wait...");
                    // The provider enum chooses both the generation branch and the reference
                    // branch below. A provider outside the five handled values generates nothing,
                    // but still gets the core and data references.
                    ProviderName provider = VSPackageHelper.ObjectGenerator.GetProviderName(connectionInfo.Provider);

                    // Mark the objects that already exist in the document.
                    connectionInfo.Document.Settings.ReplaceExisting = chkReplaceExisting.Checked;
                    // The checkbox value applies only while the existing objects are registered.
                    // Every tagged child is taken here whether or not it is checked, because
                    // checkedOnly is false.
                    foreach (ExistingObjectInfo info in GetTaggedItems<ExistingObjectInfo>(tvwExistingObjects, TablesNodeKey, false)) {
                        connectionInfo.Tables.AddExistingTable(info.Schema, info.Name);
                    }
                    foreach (ExistingObjectInfo info in GetTaggedItems<ExistingObjectInfo>(tvwExistingObjects, ProceduresNodeKey, false)) {
                        connectionInfo.Procedures.AddExistingProcedure(info.Schema, info.Name);
                    }
                    foreach (ExistingObjectInfo info in GetTaggedItems<ExistingObjectInfo>(tvwExistingObjects, FunctionsNodeKey, false)) {
                        connectionInfo.Functions.AddExistingFunction(info.Schema, info.Name);
                    }
                    // Forcing the setting back to true means the generation calls below always run
                    // with ReplaceExisting on, whatever the checkbox said.
                    connectionInfo.Document.Settings.ReplaceExisting = true;

                    // Each generator is called only when its list is non-empty. Each definition
                    // call asks GetTargetGroup again, and only the first call can create the
                    // group; later calls find it. Definition lists take checked nodes only. Entity
                    // lists for tables and procedures take every tagged node, while the function
                    // entity list takes checked nodes only.
                    if (provider == ProviderName.Oracle) {
                        List<ColumnSource> items = GetTaggedItems<ColumnSource>(tvwObjects, TablesNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateOracleTables(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkTableInsert.Checked, chkTableUpdate.Checked, chkTableDelete.Checked);
                        }
                        items = GetTaggedItems<ColumnSource>(tvwObjects, ProceduresNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateOracleProcedures(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkRoutineOption.Checked);
                        }
                        items = GetTaggedItems<ColumnSource>(tvwObjects, FunctionsNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateOracleFunctions(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkRoutineOption.Checked);
                        }
                        // Entities come from the second tree and use chkEntityOverwrite instead of
                        // chkOverwrite. They take no group and none of the table or routine
                        // options.
                        items = GetTaggedItems<ColumnSource>(tvwEntityObjects, TablesNodeKey, false);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateOracleTableEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                        items = GetTaggedItems<ColumnSource>(tvwEntityObjects, ProceduresNodeKey, false);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateOracleProcedureEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                        items = GetTaggedItems<ColumnSource>(tvwEntityObjects, FunctionsNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateOracleFunctionEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                    } else if (provider == ProviderName.SqlServer) {
                        // SQL Server follows the same six-step pattern as Oracle, with nodes
                        // tagged QualifiedSource instead of ColumnSource.
                        List<QualifiedSource> items = GetTaggedItems<QualifiedSource>(tvwObjects, TablesNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerTables(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkTableInsert.Checked, chkTableUpdate.Checked, chkTableDelete.Checked);
                        }
                        items = GetTaggedItems<QualifiedSource>(tvwObjects, ProceduresNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerProcedures(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkRoutineOption.Checked);
                        }
                        items = GetTaggedItems<QualifiedSource>(tvwObjects, FunctionsNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerFunctions(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkRoutineOption.Checked);
                        }
                        items = GetTaggedItems<QualifiedSource>(tvwEntityObjects, TablesNodeKey, false);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerTableEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                        items = GetTaggedItems<QualifiedSource>(tvwEntityObjects, ProceduresNodeKey, false);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerProcedureEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                        items = GetTaggedItems<QualifiedSource>(tvwEntityObjects, FunctionsNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerFunctionEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                    } else if (provider == ProviderName.SqlServerCe) {
                        // SQL Server CE handles tables only, as definitions and as entities. Nodes
                        // tagged SchemaSource under the procedure or function roots are ignored.
                        List<SchemaSource> items = GetTaggedItems<SchemaSource>(tvwObjects, TablesNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerCeTables(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkTableInsert.Checked, chkTableUpdate.Checked, chkTableDelete.Checked);
                        }
                        items = GetTaggedItems<SchemaSource>(tvwEntityObjects, TablesNodeKey, false);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateSqlServerCeTableEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                    } else if (provider == ProviderName.MySql) {
                        // MySQL follows the same six-step pattern, with nodes tagged
                        // DatabaseSource.
                        List<DatabaseSource> items = GetTaggedItems<DatabaseSource>(tvwObjects, TablesNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateMySqlTables(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkTableInsert.Checked, chkTableUpdate.Checked, chkTableDelete.Checked);
                        }
                        items = GetTaggedItems<DatabaseSource>(tvwObjects, ProceduresNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateMySqlProcedures(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkRoutineOption.Checked);
                        }
                        items = GetTaggedItems<DatabaseSource>(tvwObjects, FunctionsNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateMySqlFunctions(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkRoutineOption.Checked);
                        }
                        items = GetTaggedItems<DatabaseSource>(tvwEntityObjects, TablesNodeKey, false);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateMySqlTableEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                        items = GetTaggedItems<DatabaseSource>(tvwEntityObjects, ProceduresNodeKey, false);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateMySqlProcedureEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                        items = GetTaggedItems<DatabaseSource>(tvwEntityObjects, FunctionsNodeKey, true);
                        if (items.Count > 0) {
                            VSPackageHelper.ObjectGenerator.GenerateMySqlFunctionEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                        }
                    } else if (provider == ProviderName.OleDb) {
                        // For OLE DB the real back end is read from the connection string. A null
                        // or empty provider generates nothing, and so does any provider matching
                        // neither test below.
                        string oleDbProvider = OleDbHelper.GetProvider(connectionInfo.ConnectionString);
                        if (!string.IsNullOrEmpty(oleDbProvider)) {
                            // The matches are case-insensitive substring tests. For example, a
                            // value such as "SQLNCLI11" contains "SQLNCLI" and takes the SQL
                            // Server branch. Only tables are generated over OLE DB.
                            if (oleDbProvider.IndexOf("OraOLEDB.Oracle", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                                List<ColumnSource> items = GetTaggedItems<ColumnSource>(tvwObjects, TablesNodeKey, true);
                                if (items.Count > 0) {
                                    VSPackageHelper.ObjectGenerator.GenerateOleDbOracleTables(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkTableInsert.Checked, chkTableUpdate.Checked, chkTableDelete.Checked);
                                }
                                items = GetTaggedItems<ColumnSource>(tvwEntityObjects, TablesNodeKey, false);
                                if (items.Count > 0) {
                                    VSPackageHelper.ObjectGenerator.GenerateOleDbOracleTableEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                                }
                            } else if (oleDbProvider.IndexOf("SQLOLEDB", StringComparison.InvariantCultureIgnoreCase) >= 0 || oleDbProvider.IndexOf("SQLNCLI", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                                List<QualifiedSource> items = GetTaggedItems<QualifiedSource>(tvwObjects, TablesNodeKey, true);
                                if (items.Count > 0) {
                                    VSPackageHelper.ObjectGenerator.GenerateOleDbSqlServerTables(ref wizard.GeneratedItems, items, GetTargetGroup(), chkOverwrite.Checked, chkTableInsert.Checked, chkTableUpdate.Checked, chkTableDelete.Checked);
                                }
                                items = GetTaggedItems<QualifiedSource>(tvwEntityObjects, TablesNodeKey, false);
                                if (items.Count > 0) {
                                    VSPackageHelper.ObjectGenerator.GenerateOleDbSqlServerTableEntities(ref wizard.GeneratedItems, items, chkEntityOverwrite.Checked);
                                }
                            }
                        }
                    }

                    // Add the references the generated code needs.
                    References references = PackageHost.Target.References;
                    // Each reference below is added only when the project lacks it by name and the
                    // located file exists. A missing file is skipped without any message.
                    Project project = PackageHost.Target.Project;
                    string path;

                    // The core and data assemblies are needed for every provider, so they are
                    // checked before the provider-specific ones.
                    if (!VSPackageHelper.ProjectHelper.HasReference(references, "Telremex")) {
                        path = VSPackageHelper.AssemblyLocator.GetCoreAssemblyPath();
                        if (File.Exists(path)) {
                            references.Add(path);
                        }
                    }
                    if (!VSPackageHelper.ProjectHelper.HasReference(references, "Telremex.Data")) {
                        path = VSPackageHelper.AssemblyLocator.GetDataAssemblyPath();
                        if (File.Exists(path)) {
                            references.Add(path);
                        }
                    }

                    // Oracle needs assemblies built for a specific platform. The project's target
                    // framework version and 64-bit setting decide which paths to look up, and the
                    // active configuration decides which warnings apply.
                    if (provider == ProviderName.Oracle) {
                        Configuration configuration = project.ConfigurationManager.ActiveConfiguration;
                        VSLangProj.Reference oracleClientReference = VSPackageHelper.ProjectHelper.FindReference(references, "Telremex.Data.OracleClient");
                        VSLangProj.Reference dataAccessReference = VSPackageHelper.ProjectHelper.FindReference(references, "Oracle.DataAccess");
                        int frameworkVersion = VSPackageHelper.ProjectHelper.GetTargetFrameworkVersion(project);
                        bool is64Bit = VSPackageHelper.ProjectHelper.Targets64Bit(project);

                        // The explicit Func<string> on one side gives the conditional operator a
                        // type, so the method group on the other side can convert to it. The
                        // chosen delegate is only called when the reference is missing.
                        CheckPlatformAssembly(references, oracleClientReference, configuration, is64Bit,
                            is64Bit ? new Func<string>(VSPackageHelper.AssemblyLocator.GetOracleClient64Path) : VSPackageHelper.AssemblyLocator.GetOracleClient32Path,
                            "Telremex.Data.OracleClient");
                        // The lambdas capture frameworkVersion, so the Oracle path is looked up
                        // for the project's own framework version only when CheckPlatformAssembly
                        // calls the delegate.
                        CheckPlatformAssembly(references, dataAccessReference, configuration, is64Bit,
                            is64Bit ? new Func<string>(() => OracleProvider.GetDataAccess64Path(frameworkVersion)) : () => OracleProvider.GetDataAccess32Path(frameworkVersion),
                            "Oracle.DataAccess");
                    } else if (provider == ProviderName.SqlServer) {
                        if (!VSPackageHelper.ProjectHelper.HasReference(references, "System.Data")) {
                            // The System.Data path is located from the project's
                            // TargetFrameworkMoniker property, so it matches the framework the
                            // project builds against.
                            path = SqlServerProvider.GetSystemDataPath(project.Properties.Item("TargetFrameworkMoniker"));
                            if (File.Exists(path)) {
                                references.Add(path);
                            }
                        }
                    } else if (provider == ProviderName.SqlServerCe) {
                        // SQL Server CE needs two references, the Telremex client and the
                        // System.Data.SqlServerCe assembly itself. Each is checked and added on
                        // its own.
                        if (!VSPackageHelper.ProjectHelper.HasReference(references, "Telremex.Data.SqlServerCe")) {
                            path = VSPackageHelper.AssemblyLocator.GetSqlServerCeClientPath();
                            if (File.Exists(path)) {
                                references.Add(path);
                            }
                        }
                        if (!VSPackageHelper.ProjectHelper.HasReference(references, "System.Data.SqlServerCe")) {
                            path = SqlServerCeProvider.GetAssemblyPath();
                            if (File.Exists(path)) {
                                references.Add(path);
                            }
                        }
                    } else if (provider == ProviderName.MySql) {
                        // MySQL likewise needs the Telremex client and the MySql.Data assembly,
                        // each checked and added only if absent.
                        if (!VSPackageHelper.ProjectHelper.HasReference(references, "Telremex.Data.MySql")) {
                            path = VSPackageHelper.AssemblyLocator.GetMySqlClientPath();
                            if (File.Exists(path)) {
                                references.Add(path);
                            }
                        }
                        if (!VSPackageHelper.ProjectHelper.HasReference(references, "MySql.Data")) {
                            path = MySqlProvider.GetAssemblyPath();
                            if (File.Exists(path)) {
                                references.Add(path);
                            }
                        }
                    } else if (provider == ProviderName.OleDb && !VSPackageHelper.ProjectHelper.HasReference(references, "System.Data")) {
                        // For OLE DB, the check for an existing System.Data reference is part of
                        // the else-if condition, so this branch only runs when that reference is
                        // missing.
                        path = SqlServerProvider.GetSystemDataPath(project.Properties.Item("TargetFrameworkMoniker"));
                        if (File.Exists(path)) {
                            references.Add(path);
                        }
                    }

                    // The connection is saved only when a default connection is in use and saving
                    // was requested. The wizard null check guards the wizard.Target access that
                    // follows.
                    if (wizard != null && connectionInfo.UseDefaultConnection && connectionInfo.SaveConnectionToConfigFile) {
                        // This inner try keeps a failed save from reaching the outer catch. The
                        // error is shown to the user, and the method still reports completion and
                        // returns true.
                        try {
                            VSPackageHelper.ConfigHelper.SaveConnectionString(wizard.Target.Project, connectionInfo.ConnectionName, connectionInfo.ConnectionString, wizard.Target.ConfigFileName);
                        } catch {
                            VSPackageHelper.Shell.Messages.ShowError(string.Empty, string.Format(Resources.SaveConnectionFailed, connectionInfo.ConnectionName, connectionInfo.ConnectionString));
                        }
                    }

                    // Progress 100 is reported only on success. The error path shows a message box
                    // instead.
                    backgroundWorker.ReportProgress(100, CompletedMessage);
                    return true;
                } catch (Exception ex) {
                    // Any exception from generation or reference handling ends up here, and
                    // control then falls through to return false.
                    MessageBox.Show(ex.Message);
                } finally {
                    isUpdating = false;
                }
                return false;
            }

            /// <summary>
            /// Looks only at the direct children of the root node whose key matches, not at deeper
            /// levels. A missing root gives an empty list. Children whose Tag is null or not a T
            /// are skipped. For example, a root with three children, two of them checked and one of
            /// those tagged with another type, yields one item when checkedOnly is true.
            /// </summary>
            private static List<T> GetTaggedItems<T>(TreeView tree, string key, bool checkedOnly) where T : class
            {
                List<T> items = new List<T>();
                if (tree.Nodes.ContainsKey(key)) {
                    foreach (TreeNode node in tree.Nodes[key].Nodes) {
                        if ((!checkedOnly || node.Checked) && node.Tag is T) {
                            items.Add(node.Tag as T);
                        }
                    }
                }
                return items;
            }

            private DataObjectGroup GetTargetGroup()
            {
                // Empty group text falls back to the target's default group name.
                string groupName = string.IsNullOrEmpty(txtGroupName.Text) ? wizard.Target.DefaultGroupName : txtGroupName.Text;
                // Looks up the group by name and creates it only if it is missing. Repeated calls
                // with the same name therefore return the same group instead of adding duplicates.
                DataObjectGroup group = connectionInfo.Document.SqlDataObjects.Find(groupName);
                if (group == null) {
                    group = new DataObjectGroup(groupName);
                    connectionInfo.Document.SqlDataObjects.Add(group);
                }
                return group;
            }

            /// <summary>
            /// Adds or checks one platform-specific assembly. If the project has no reference, it
            /// adds the located file when that file exists, and otherwise warns in a way that
            /// depends on the active platform. If a reference exists and its file is present, it
            /// checks that the file's description names the expected bitness. A reference whose
            /// file is missing is left alone without any message.
            /// </summary>
            private static void CheckPlatformAssembly(References references, VSLangProj.Reference reference, Configuration configuration, bool is64Bit, Func<string> getPath, string assemblyName)
            {
                // The bitness text serves two purposes: it appears in the warnings, and it is the
                // text searched for in the assembly's FileDescription.
                string bitness = is64Bit ? "64 bit" : "32 bit";
                // These names are compared exactly with configuration.PlatformName. Any other
                // platform name produces no warning at all.
                string platform = is64Bit ? "x64" : "x86";
                // For example, assemblyName "Oracle.DataAccess" with is64Bit true gives
                // "Oracle.DataAccess.dll 64 bit".
                string description = assemblyName + ".dll " + bitness;

                if (reference == null) {
                    string path = getPath();
                    if (File.Exists(path)) {
                        references.Add(path);
                    } else if ("Any CPU" == configuration.PlatformName) {
                        VSPackageHelper.Shell.Messages.ShowWarning(string.Empty, string.Format(Resources.AssemblyNotFoundForPlatform, bitness, description));
                    } else if (platform == configuration.PlatformName) {
                        VSPackageHelper.Shell.Messages.ShowWarning(string.Empty, string.Format(is64Bit ? Resources.X64AssemblyNotFound : Resources.X86AssemblyRequired, description));
                    }
                } else if (File.Exists(reference.Path)) {
                    // The bitness check relies only on the text of the file's version resource,
                    // not on the binary's headers.
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(reference.Path);
                    if (versionInfo != null) {
                        if ("Any CPU" == configuration.PlatformName) {
                            // IndexOf(string) is a case-sensitive, culture-sensitive search, so
                            // the description must contain "64 bit" or "32 bit" exactly as written
                            // in the bitness text.
                            if (versionInfo.FileDescription.IndexOf(bitness) < 0) {
                                VSPackageHelper.Shell.Messages.ShowWarning(string.Empty, string.Format(Resources.AssemblyPlatformMismatch, bitness, description));
                            }
                        } else if (platform == configuration.PlatformName && versionInfo.FileDescription.IndexOf(bitness) < 0) {
                            VSPackageHelper.Shell.Messages.ShowWarning(string.Empty, string.Format(is64Bit ? Resources.X64AssemblyMismatch : Resources.X86AssemblyRequired, description));
                        }
                    }
                }
            }
        }
    }
}
