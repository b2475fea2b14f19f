/*
 * Turns the wizard's choices into a generated database model and optional data classes, then adds
 * the assembly references the target project needs. GenerateOutput drives the run: it checks the
 * connection step, reads the checked tree nodes through CountCheckedObjects and
 * CollectCheckedObjects, and sends them to provider-specific CodeGenerator calls. The provider
 * flags chosen once at the start steer the same branch in each of the three later phases: object
 * collection, class generation and reference setup. CheckPlatformReference and AddReferenceFile
 * change the project's reference list, and the resulting Database and DataObjectGroup are handed
 * back to the wizard. Progress is reported at 0, 50 and 100 percent.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.DbProviders;
using Telremex.Data.VSPEditor.SqlobjectXml;

#endregion

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    partial class ConnectionWizard
    {
        private partial class FinalizingStep : IWizardStep
        {
            /// <summary>
            /// Returns true only when generation ran to the end; it returns false for an invalid
            /// connection step, a declined empty-selection prompt, or any exception, which is shown
            /// in a message box instead of being rethrown.
            /// </summary>
            private bool GenerateOutput()
            {
                ConnectionStep step = connectionStep as ConnectionStep;
                if (step.IsValid)
                {
                    // isGenerating stays true for the whole attempt, and the finally block clears
                    // it on every exit, including the early return after the user declines.
                    isGenerating = true;
                    try
                    {
                        // Sums the checked leaf nodes under the three category roots, for example
                        // 2 tables, 0 views and 1 procedure give 3. When nothing is checked the
                        // user is asked, and generation goes on with an empty model only on a Yes.
                        int selectedCount = CountCheckedObjects(TablesNodeKey) + CountCheckedObjects(ViewsNodeKey) + CountCheckedObjects(ProceduresNodeKey);
                        if (selectedCount < 1 && Common.UserInterface.Dialogs.Question(string.Empty, Strings.NoObjectsSelected) != DialogResult.Yes)
                        {
                            return false;
                        }

                        progressReporter.ReportProgress(0, "Generating database objects, please wait...");

                        Database database = new Database(step.connectionNameTextBox.Text, step.ConnectionString);
                        database.Name = step.DatabaseName;
                        database.Provider = Common.CodeGenerator.GetProviderName(step.SelectedProvider.TargetConnectionType);
                        database.UseDefaultConnection = step.useDefaultConnectionCheckBox.Checked;
                        database.ConnectionName = step.connectionNameTextBox.Text;
                        database.SaveConnectionToConfigFile = step.saveConnectionCheckBox.Checked;

                        // Oracle, SQL Server CE and MySQL are compared only when their custom
                        // provider instances exist, so a provider that is not registered yields
                        // false. The checks are applied in this order, and the first true flag
                        // picks the branch in each later phase.
                        bool isOracle = CustomProviders.Oracle != null && CustomProviders.Oracle.Equals(step.SelectedProvider);
                        bool isSqlServer = Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider.Equals(step.SelectedProvider);
                        bool isSqlServerCe = CustomProviders.SqlServerCe != null && CustomProviders.SqlServerCe.Equals(step.SelectedProvider);
                        bool isMySql = CustomProviders.MySql != null && CustomProviders.MySql.Equals(step.SelectedProvider);
                        // isSqlDataSource is tested on the selected data source, not the provider.
                        // It is only reached when none of the four provider flags is true, and it
                        // only changes how objects are collected.
                        bool isSqlDataSource = Microsoft.Data.ConnectionUI.DataSource.SqlDataSource.Equals(step.SelectedSource);

                        if (isOracle)
                        {
                            // One list is reused for all categories; CollectCheckedObjects clears
                            // it before each fill, so each Add call receives only that category's
                            // checked items. A category with nothing checked skips its Add call.
                            List<ColumnSource> sources = new List<ColumnSource>();
                            if (CollectCheckedObjects(TablesNodeKey, sources))
                                Common.CodeGenerator.AddOracleTables(ref database, sources);
                            if (CollectCheckedObjects(ViewsNodeKey, sources))
                                Common.CodeGenerator.AddOracleViews(ref database, sources);
                            if (CollectCheckedObjects(ProceduresNodeKey, sources))
                                Common.CodeGenerator.AddOracleProcedures(ref database, sources);
                        }
                        else if (isSqlServer)
                        {
                            List<QualifiedSource> sources = new List<QualifiedSource>();
                            if (CollectCheckedObjects(TablesNodeKey, sources))
                                Common.CodeGenerator.AddSqlServerTables(ref database, sources);
                            if (CollectCheckedObjects(ViewsNodeKey, sources))
                                Common.CodeGenerator.AddSqlServerViews(ref database, sources);
                            if (CollectCheckedObjects(ProceduresNodeKey, sources))
                                Common.CodeGenerator.AddSqlServerProcedures(ref database, sources);
                        }
                        else if (isSqlServerCe)
                        {
                            // For SQL Server CE only tables are collected, so checked views or
                            // procedures under this provider are not passed on.
                            List<SchemaSource> sources = new List<SchemaSource>();
                            if (CollectCheckedObjects(TablesNodeKey, sources))
                                Common.CodeGenerator.AddSqlServerCeTables(ref database, sources);
                        }
                        else if (isMySql)
                        {
                            List<CatalogSource> sources = new List<CatalogSource>();
                            if (CollectCheckedObjects(TablesNodeKey, sources))
                                Common.CodeGenerator.AddMySqlTables(ref database, sources);
                            if (CollectCheckedObjects(ViewsNodeKey, sources))
                                Common.CodeGenerator.AddMySqlViews(ref database, sources);
                            if (CollectCheckedObjects(ProceduresNodeKey, sources))
                                Common.CodeGenerator.AddMySqlProcedures(ref database, sources);
                        }
                        else if (isSqlDataSource)
                        {
                            List<QualifiedSource> sources = new List<QualifiedSource>();
                            if (CollectCheckedObjects(TablesNodeKey, sources))
                                Common.CodeGenerator.AddSqlDataSourceTables(ref database, sources);
                        }
                        else
                        {
                            // Any other provider takes only checked tables tagged as ColumnSource.
                            List<ColumnSource> sources = new List<ColumnSource>();
                            if (CollectCheckedObjects(TablesNodeKey, sources))
                                Common.CodeGenerator.AddTables(ref database, sources);
                        }

                        progressReporter.ReportProgress(50, "Generating data classes, please wait...");

                        DataObjectGroup dataObjectGroup = null;
                        // When class generation is off, dataObjectGroup stays null, and that null
                        // is what is later stored on the wizard.
                        if (generateClassesCheckBox.Checked && database != null)
                        {
                            // An empty group name falls back to the project's default namespace,
                            // so a blank text box still yields a named group.
                            dataObjectGroup = new DataObjectGroup(string.IsNullOrEmpty(groupNameTextBox.Text) ? wizard.ProjectInfo.DefaultNamespace : groupNameTextBox.Text);
                            if (isOracle)
                            {
                                // Tables get the insert, update and delete options; views and
                                // procedures get only the select option.
                                Common.CodeGenerator.GenerateOracleTableClasses(ref dataObjectGroup, database, insertCheckBox.Checked, updateCheckBox.Checked, deleteCheckBox.Checked);
                                Common.CodeGenerator.GenerateOracleViewClasses(ref dataObjectGroup, database, selectCheckBox.Checked);
                                Common.CodeGenerator.GenerateOracleProcedureClasses(ref dataObjectGroup, database, selectCheckBox.Checked);
                            }
                            else if (isSqlServer)
                            {
                                Common.CodeGenerator.GenerateSqlServerTableClasses(ref dataObjectGroup, database, insertCheckBox.Checked, updateCheckBox.Checked, deleteCheckBox.Checked);
                                Common.CodeGenerator.GenerateSqlServerViewClasses(ref dataObjectGroup, database, selectCheckBox.Checked);
                                Common.CodeGenerator.GenerateSqlServerProcedureClasses(ref dataObjectGroup, database, selectCheckBox.Checked);
                            }
                            else if (isSqlServerCe)
                            {
                                Common.CodeGenerator.GenerateSqlServerCeTableClasses(ref dataObjectGroup, database, insertCheckBox.Checked, updateCheckBox.Checked, deleteCheckBox.Checked);
                            }
                            else if (isMySql)
                            {
                                Common.CodeGenerator.GenerateMySqlTableClasses(ref dataObjectGroup, database, insertCheckBox.Checked, updateCheckBox.Checked, deleteCheckBox.Checked);
                                Common.CodeGenerator.GenerateMySqlViewClasses(ref dataObjectGroup, database, selectCheckBox.Checked);
                                Common.CodeGenerator.GenerateMySqlProcedureClasses(ref dataObjectGroup, database, selectCheckBox.Checked);
                            }
                            else
                            {
                                // The SqlDataSource case also ends up here, because class
                                // generation has no branch of its own for it.
                                Common.CodeGenerator.GenerateTableClasses(ref dataObjectGroup, database, insertCheckBox.Checked, updateCheckBox.Checked, deleteCheckBox.Checked);
                            }
                        }

                        // The two core libraries are added to every project that lacks them,
                        // whatever the provider. AddReferenceFile skips a path whose file does not
                        // exist, without a message.
                        if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "Telremex"))
                            AddReferenceFile(Common.AssemblyPaths.GetCoreLibraryPath());
                        if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "Telremex.Data"))
                            AddReferenceFile(Common.AssemblyPaths.GetDataLibraryPath());

                        if (isOracle)
                        {
                            EnvDTE.Project project = context.ProjectInfo.Project;
                            EnvDTE.Configuration configuration = project.ConfigurationManager.ActiveConfiguration;
                            VSLangProj.Reference oracleClient = Common.ProjectHelper.FindReference(context.ProjectInfo.References, "Telremex.Data.OracleClient");
                            VSLangProj.Reference dataAccess = Common.ProjectHelper.FindReference(context.ProjectInfo.References, "Oracle.DataAccess");
                            // The framework version is read once and captured by the lambdas
                            // below, which are invoked only if the Oracle.DataAccess reference is
                            // not already present.
                            int frameworkVersion = Common.ProjectHelper.GetFrameworkVersion(project);

                            // The project's target bitness picks whether the 64-bit or 32-bit
                            // client path and texts are used. The checks may add the reference or
                            // only warn; they never remove or replace an existing reference.
                            if (Common.ProjectHelper.Is64BitTarget(project))
                                CheckPlatformReference(oracleClient, () => Common.AssemblyPaths.GetOracleClient64Path(), configuration.PlatformName, "64 bit", "x64", Strings.ReferenceNotFoundX64, Strings.ReferencePlatformX64, "Telremex.Data.OracleClient.dll");
                            else
                                CheckPlatformReference(oracleClient, () => Common.AssemblyPaths.GetOracleClient32Path(), configuration.PlatformName, "32 bit", "x86", Strings.ReferencePlatformX86, Strings.ReferencePlatformX86, "Telremex.Data.OracleClient.dll");

                            if (Common.ProjectHelper.Is64BitTarget(project))
                                CheckPlatformReference(dataAccess, () => OracleProviderInfo.GetDataAccess64Path(frameworkVersion), configuration.PlatformName, "64 bit", "x64", Strings.ReferenceNotFoundX64, Strings.ReferencePlatformX64, "Oracle.DataAccess.dll");
                            else
                                CheckPlatformReference(dataAccess, () => OracleProviderInfo.GetDataAccess32Path(frameworkVersion), configuration.PlatformName, "32 bit", "x86", Strings.ReferencePlatformX86, Strings.ReferencePlatformX86, "Oracle.DataAccess.dll");
                        }
                        else if (isSqlServer)
                        {
                            // The System.Data path is resolved from the project's
                            // TargetFrameworkMoniker property, so the added assembly follows the
                            // project's target framework.
                            if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "System.Data"))
                                AddReferenceFile(SqlClientProviderInfo.GetSystemDataPath(context.ProjectInfo.Project.Properties.Item("TargetFrameworkMoniker")));
                        }
                        else if (isSqlServerCe)
                        {
                            // SQL Server CE needs both the Telremex wrapper library and the
                            // System.Data.SqlServerCe provider assembly.
                            if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "Telremex.Data.SqlServerCe"))
                                AddReferenceFile(Common.AssemblyPaths.GetSqlServerCeLibraryPath());
                            if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "System.Data.SqlServerCe"))
                                AddReferenceFile(SqlServerCeProviderInfo.GetSystemDataSqlServerCePath());
                        }
                        else if (isMySql)
                        {
                            if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "Telremex.Data.MySql"))
                                AddReferenceFile(Common.AssemblyPaths.GetMySqlLibraryPath());
                            if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "MySql.Data"))
                                AddReferenceFile(MySqlProviderInfo.GetMySqlDataPath());
                        }
                        else if (!Common.ProjectHelper.HasReference(context.ProjectInfo.References, "System.Data"))
                        {
                            AddReferenceFile(SqlClientProviderInfo.GetSystemDataPath(context.ProjectInfo.Project.Properties.Item("TargetFrameworkMoniker")));
                        }

                        if (wizard != null)
                        {
                            wizard.database = database;
                            wizard.dataObjectGroup = dataObjectGroup;
                            // The connection string is written to the config file only when both
                            // the default-connection and save options are checked. A failure there
                            // shows an error dialog but does not stop the method from reporting
                            // success.
                            if (database != null && database.UseDefaultConnection && database.SaveConnectionToConfigFile)
                            {
                                try
                                {
                                    Common.ConfigurationHelper.SaveConnectionString(wizard.ProjectInfo.Project, database.ConnectionName, database.ConnectionString, wizard.ProjectInfo.ConfigFileName);
                                }
                                catch
                                {
                                    Common.UserInterface.Dialogs.Error(string.Empty, string.Format(Strings.SaveConnectionFailed, database.ConnectionName, database.ConnectionString));
                                }
                            }
                        }

                        progressReporter.ReportProgress(100, completedMessage);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        isGenerating = false;
                    }
                }
                return false;
            }

            /// <summary>
            /// Counts a node only if it is checked and tagged with one of the four source types,
            /// regardless of the selected provider. A missing root key yields 0.
            /// </summary>
            private int CountCheckedObjects(string nodeKey)
            {
                int count = 0;
                if (objectsTreeView.Nodes.ContainsKey(nodeKey))
                {
                    foreach (TreeNode node in objectsTreeView.Nodes[nodeKey].Nodes)
                    {
                        if (node.Checked && (node.Tag is ColumnSource || node.Tag is QualifiedSource || node.Tag is SchemaSource || node.Tag is CatalogSource))
                            count++;
                    }
                }
                return count;
            }

            /// <summary>
            /// Fills items with the tags of checked child nodes whose tag is of type T, skipping
            /// nodes tagged with any other type. The list is cleared first, so earlier contents are
            /// lost, and the result tells the caller whether anything was found.
            /// </summary>
            private bool CollectCheckedObjects<T>(string nodeKey, List<T> items) where T : class
            {
                items.Clear();
                if (objectsTreeView.Nodes.ContainsKey(nodeKey))
                {
                    foreach (TreeNode node in objectsTreeView.Nodes[nodeKey].Nodes)
                    {
                        if (node.Checked && node.Tag is T)
                            items.Add(node.Tag as T);
                    }
                }
                return items.Count > 0;
            }

            /// <summary>
            /// Adds the path as a project reference only if the file exists. A missing file is
            /// ignored silently, unlike CheckPlatformReference, which can warn.
            /// </summary>
            private void AddReferenceFile(string path)
            {
                if (File.Exists(path))
                    context.ProjectInfo.References.Add(path);
            }

            private void ShowWarning(string message)
            {
                Common.UserInterface.Dialogs.Warning(string.Empty, message);
            }

            /// <summary>
            /// With no existing reference, getPath is invoked and the file is added if present. If
            /// the file is missing, a warning is shown only when the build platform is Any CPU or
            /// matches the expected platform. With an existing reference, the file's description is
            /// searched for the bits text, for example "64 bit", and a missing match produces a
            /// warning under the same platform conditions. Under a different platform name, such as
            /// x86 when x64 is expected, nothing is shown.
            /// </summary>
            private void CheckPlatformReference(VSLangProj.Reference reference, Func<string> getPath, string platformName, string bits, string platform, string missingFormat, string mismatchFormat, string fileName)
            {
                // The label joins file name and bitness, for example "Oracle.DataAccess.dll 64
                // bit", and is used in every warning text.
                string label = fileName + " " + bits;
                if (reference == null)
                {
                    string path = getPath();
                    if (File.Exists(path))
                        context.ProjectInfo.References.Add(path);
                    else if ("Any CPU" == platformName)
                        ShowWarning(string.Format(Strings.ReferenceNotFoundAnyCpu, bits, label));
                    else if (platform == platformName)
                        ShowWarning(string.Format(missingFormat, label));
                }
                else if (File.Exists(reference.Path))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(reference.Path);
                    if (versionInfo != null)
                    {
                        // Under Any CPU a fixed warning text is used that also receives the bits
                        // value; under a matching platform the caller's mismatch text is used.
                        if ("Any CPU" == platformName)
                        {
                            if (versionInfo.FileDescription.IndexOf(bits) < 0)
                                ShowWarning(string.Format(Strings.ReferencePlatformAnyCpu, bits, label));
                        }
                        else if (platform == platformName && versionInfo.FileDescription.IndexOf(bits) < 0)
                        {
                            ShowWarning(string.Format(mismatchFormat, label));
                        }
                    }
                }
            }
        }
    }
}
