/*
 * Turns the database objects the user checked in the wizard's tree into a generated database
 * model, optional data-access classes and the project references they need. GenerateDataObjects
 * does nothing unless the page has a connection selected. It first counts the checked children
 * under the procedure, function and package group nodes and asks for confirmation when there are
 * none. It then builds a Database from the page settings and fills it through provider-specific
 * CodeGenerator calls. When enabled, it also builds a DataObjectGroup of classes and adds any
 * missing assemblies to the project. Finally it stores both results on _wizard, optionally saves
 * the connection string, and reports progress at 0, 50 and 100 while IsGenerating is held true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;

using Microsoft;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.Data.ConnectionUI;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TemplateWizard;

using VSLangProj;

namespace Telremex.Data.SqlObjWizard
{
    internal partial class SqlObjectWizard
    {
        private partial class FinalizeStep : Telremex.Data.VSPEditor.Controls.IWizardStep
        {
            /// <summary>
            /// Returns true only after the final progress report. It returns false when no
            /// connection is selected, when the user declines to continue without code objects, or
            /// when an exception is caught. The generated model and classes are handed over through
            /// _wizard fields, not through the return value.
            /// </summary>
            private bool GenerateDataObjects()
            {
                // Precondition: m_parent must be a WizardPage. The cast uses `as` and the next
                // line dereferences the result outside the try block, so any other parent fails
                // there without reaching the catch below or touching IsGenerating.
                WizardPage page = m_parent as WizardPage;

                // Without a selected connection nothing is generated. The method falls through to
                // the final return false, and IsGenerating is never set in that case.
                if (page.SelectConnection)
                {
                    // IsGenerating stays true for the whole run and is cleared in the finally
                    // block. That covers normal completion, the early return when the user
                    // declines, and a caught exception.
                    IsGenerating = true;

                    try
                    {
                        // mainNode is reused as a cursor for whichever top-level group is being
                        // read. codeObjCount is a running total of checked children across all
                        // three groups.
                        TreeNode mainNode = null;
                        int codeObjCount = 0;

                        // A group missing from the tree is skipped through ContainsKey, so its
                        // indexer is never read. Any of the four tag types counts regardless of
                        // the current provider, so a checked node of a type the later provider
                        // branch ignores still counts here. Example: two checked procedures and
                        // one checked function with no package group give codeObjCount 3.
                        if (tvDbObjects.Nodes.ContainsKey(ProcedureNodeKey))
                        {
                            mainNode = tvDbObjects.Nodes[ProcedureNodeKey];

                            foreach (TreeNode node in mainNode.Nodes)
                            {
                                if (node.Checked)
                                {
                                    // The `is` tests are false for a null Tag, so unchecked nodes,
                                    // untagged nodes and nodes with other tag types add nothing.
                                    if ((node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderSession)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.ViewItem)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem))
                                        codeObjCount++;
                                }
                            }
                        }

                        // Function children add to the same total as the procedures; the test is
                        // identical.
                        if (tvDbObjects.Nodes.ContainsKey(FunctionNodeKey))
                        {
                            mainNode = tvDbObjects.Nodes[FunctionNodeKey];

                            foreach (TreeNode node in mainNode.Nodes)
                            {
                                if (node.Checked)
                                {
                                    if ((node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderSession)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.ViewItem)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem))
                                        codeObjCount++;
                                }
                            }
                        }

                        // Package children complete the total. Every later use of mainNode
                        // reassigns it before reading, so the value left here does not matter.
                        if (tvDbObjects.Nodes.ContainsKey(PackageNodeKey))
                        {
                            mainNode = tvDbObjects.Nodes[PackageNodeKey];

                            foreach (TreeNode node in mainNode.Nodes)
                            {
                                if (node.Checked)
                                {
                                    if ((node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderSession)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.ViewItem)
                                        || (node.Tag is Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem))
                                        codeObjCount++;
                                }
                            }
                        }

                        // Short-circuit evaluation means the question is only asked when the count
                        // is zero. Any answer other than Yes aborts with false, and the finally
                        // block still clears IsGenerating. If the user says Yes, the run continues
                        // with no code objects: the database model, classes, references and wizard
                        // fields are all still produced.
                        if ((codeObjCount < 1) && (
                            WizardServices.Session.Dialogs.AskQuestion(
                                string.Empty,
                                WizardResources.NoCodeObjectsQuestion) != DialogResult.Yes))
                            return false;

                        // First of three progress reports. The value 50 follows once the database
                        // model is built, and 100 only on success.
                        backgroundWorker.ReportProgress(0, "Generating database objects, please wait...");

                        // The Database is built from the name and connection string text boxes.
                        // Name is then set from page.DatabaseName, and ConnectionName from the
                        // same name text box passed to the constructor.
                        Telremex.Data.VSPEditor.SqlobjectXml.Database sqlDb = new Telremex.Data.VSPEditor.SqlobjectXml.Database(page.NameTextBox.Text, page.ConnectionStringBox.Text);

                        sqlDb.Name = page.DatabaseName;
                        // Provider holds a name the code generator derives from the target
                        // connection type of the selected data provider.
                        sqlDb.Provider = WizardServices.CodeGenerator.GetProviderName(page.CurrentDataProvider.TargetConnectionType);
                        // UseDefaultConnection and SaveConnectionToConfigFile must both be true
                        // before the connection string is written to the project's config near the
                        // end of this method.
                        sqlDb.UseDefaultConnection = page.UseDefaultNameCheckBox.Checked;
                        sqlDb.ConnectionName = page.NameTextBox.Text;
                        sqlDb.SaveConnectionToConfigFile = page.NameOptionCheckBox.Checked;

                        // At most one of these four lists is created, by the provider branch that
                        // matches; the others stay null. The final fallback branch reuses
                        // oraProcList.
                        List<Telremex.Data.VSPEditor.DbProviders.DbProviderSession> oraProcList = null;
                        List<Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog> msSqlProcList = null;
                        List<Telremex.Data.VSPEditor.DbProviders.ViewItem> sqlCeProcList = null;
                        List<Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem> mySqlProcList = null;

                        // The provider checks run in order and the first match wins. The Oracle,
                        // SQL Server CE and MySQL providers are tested for null before Equals. The
                        // SQL data provider is compared directly. The SqlDataSource branch tests
                        // the current data source rather than the provider. Anything else falls to
                        // the last else.
                        if ((ExtendedDataProviders.OracleDataProvider != null) && ExtendedDataProviders.OracleDataProvider.Equals(page.CurrentDataProvider))
                        {
                            // For Oracle, the procedure, function and package groups are each
                            // collected into this one list and passed to a separate generator
                            // call. Only DbProviderSession tags are taken.
                            oraProcList = new List<Telremex.Data.VSPEditor.DbProviders.DbProviderSession>();

                            if (tvDbObjects.Nodes.ContainsKey(ProcedureNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[ProcedureNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderSession))
                                        oraProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderSession);
                                }

                                // Each generator is called only when the group yielded at least
                                // one object, so an empty or absent group leaves sqlDb as it is.
                                // sqlDb is passed by ref, so the call may replace the instance
                                // used by later steps.
                                if (oraProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateOracleProcedures(ref sqlDb, oraProcList);
                            }

                            // Clearing between groups keeps procedures from being passed on to the
                            // function generator. This also runs when the procedure group was
                            // absent, in which case the list is already empty.
                            oraProcList.Clear();

                            if (tvDbObjects.Nodes.ContainsKey(FunctionNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[FunctionNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderSession))
                                        oraProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderSession);
                                }

                                if (oraProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateOracleFunctions(ref sqlDb, oraProcList);
                            }

                            // Cleared again so the package generator receives only checked package
                            // children.
                            oraProcList.Clear();

                            if (tvDbObjects.Nodes.ContainsKey(PackageNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[PackageNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderSession))
                                        oraProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderSession);
                                }

                                if (oraProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateOraclePackages(ref sqlDb, oraProcList);
                            }
                        }
                        else if (Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider.Equals(page.CurrentDataProvider))
                        {
                            // SQL Server follows the same three-group pattern as Oracle. It
                            // collects DbProviderCatalog tags and calls the SQL Server generators.
                            msSqlProcList = new List<Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog>();

                            if (tvDbObjects.Nodes.ContainsKey(ProcedureNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[ProcedureNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog))
                                        msSqlProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog);
                                }

                                if (msSqlProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateSqlServerProcedures(ref sqlDb, msSqlProcList);
                            }

                            // Reset so functions are generated without the procedures just passed.
                            msSqlProcList.Clear();

                            if (tvDbObjects.Nodes.ContainsKey(FunctionNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[FunctionNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog))
                                        msSqlProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog);
                                }

                                if (msSqlProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateSqlServerFunctions(ref sqlDb, msSqlProcList);
                            }

                            // Reset before collecting package children.
                            msSqlProcList.Clear();

                            if (tvDbObjects.Nodes.ContainsKey(PackageNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[PackageNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog))
                                        msSqlProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog);
                                }

                                if (msSqlProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateSqlServerPackages(ref sqlDb, msSqlProcList);
                            }
                        }
                        else if ((ExtendedDataProviders.SqlServerCeDataProvider != null) && ExtendedDataProviders.SqlServerCeDataProvider.Equals(page.CurrentDataProvider))
                        {
                            // SQL Server CE scans only the procedure group. Checked function or
                            // package children counted earlier are not generated in this branch.
                            sqlCeProcList = new List<Telremex.Data.VSPEditor.DbProviders.ViewItem>();

                            if (tvDbObjects.Nodes.ContainsKey(ProcedureNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[ProcedureNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.ViewItem))
                                        sqlCeProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.ViewItem);
                                }

                                if (sqlCeProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateSqlServerCeProcedures(ref sqlDb, sqlCeProcList);
                            }
                        }
                        else if ((ExtendedDataProviders.MySqlDataProvider != null) && ExtendedDataProviders.MySqlDataProvider.Equals(page.CurrentDataProvider))
                        {
                            // MySQL repeats the three-group pattern with MySqlObjectItem tags and
                            // its own procedure, function and package generators.
                            mySqlProcList = new List<Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem>();

                            if (tvDbObjects.Nodes.ContainsKey(ProcedureNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[ProcedureNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem))
                                        mySqlProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem);
                                }

                                if (mySqlProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateMySqlProcedures(ref sqlDb, mySqlProcList);
                            }

                            // Reset so procedures are not passed again with the functions.
                            mySqlProcList.Clear();

                            if (tvDbObjects.Nodes.ContainsKey(FunctionNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[FunctionNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem))
                                        mySqlProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem);
                                }

                                if (mySqlProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateMySqlFunctions(ref sqlDb, mySqlProcList);
                            }

                            // Reset before the package group.
                            mySqlProcList.Clear();

                            if (tvDbObjects.Nodes.ContainsKey(PackageNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[PackageNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem))
                                        mySqlProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem);
                                }

                                if (mySqlProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateMySqlPackages(ref sqlDb, mySqlProcList);
                            }
                        }
                        else if (Microsoft.Data.ConnectionUI.DataSource.SqlDataSource.Equals(page.CurrentDataSource))
                        {
                            // The SqlDataSource branch is reached only when none of the provider
                            // checks above matched. It collects DbProviderCatalog tags from the
                            // procedure group only and uses a separate generator call.
                            msSqlProcList = new List<Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog>();

                            if (tvDbObjects.Nodes.ContainsKey(ProcedureNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[ProcedureNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog))
                                        msSqlProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog);
                                }

                                if (msSqlProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateSqlDataSourceProcedures(ref sqlDb, msSqlProcList);
                            }
                        }
                        else
                        {
                            // Any other provider falls back to DbProviderSession tags from the
                            // procedure group and the default procedure generator; functions and
                            // packages are not generated.
                            oraProcList = new List<Telremex.Data.VSPEditor.DbProviders.DbProviderSession>();

                            if (tvDbObjects.Nodes.ContainsKey(ProcedureNodeKey))
                            {
                                mainNode = tvDbObjects.Nodes[ProcedureNodeKey];

                                foreach (TreeNode node in mainNode.Nodes)
                                {
                                    if (node.Checked && (node.Tag is Telremex.Data.VSPEditor.DbProviders.DbProviderSession))
                                        oraProcList.Add(node.Tag as Telremex.Data.VSPEditor.DbProviders.DbProviderSession);
                                }

                                if (oraProcList.Count > 0)
                                    WizardServices.CodeGenerator.CreateDefaultProcedures(ref sqlDb, oraProcList);
                            }
                        }

                        // The value 50 marks the move from filling the database model to building
                        // data classes.
                        backgroundWorker.ReportProgress(50, "Generating data classes, please wait...");

                        // This stays null when class generation is off, and that null is what ends
                        // up in _wizard.dataObjectGroup.
                        Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup dataObjGroup = null;

                        // sqlDb was assigned with new and can only change through the ref
                        // generator calls above, so this null check matters only if one of those
                        // calls set it to null.
                        if (cbGenDalaClasses.Checked && (sqlDb != null))
                        {
                            // An empty namespace box falls back to the project's default
                            // namespace. Example: an empty box uses ProjectInfo.DefaultNamespace,
                            // while "My.Data" is used as typed.
                            dataObjGroup = new Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup(
                                string.IsNullOrEmpty(tbNamespace.Text) ? WizardServices.Session.ProjectInfo.DefaultNamespace : tbNamespace.Text);

                            // This repeats the provider order of the model branches, so each
                            // provider gets the data-access generator that matches its model.
                            // Oracle, SQL Server and MySQL also add result and parameter classes
                            // after the data-access classes, in that order, into the same group
                            // passed by ref.
                            if ((ExtendedDataProviders.OracleDataProvider != null) && ExtendedDataProviders.OracleDataProvider.Equals(page.CurrentDataProvider))
                            {
                                WizardServices.CodeGenerator.CreateOracleDataAccess(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjConnection.Checked,
                                    chkDataObjSPOverloading.Checked,
                                    chkDataObjSPParameter.Checked);

                                // Result classes are generated from the filled sqlDb and receive
                                // the state of the result checkbox.
                                WizardServices.CodeGenerator.CreateOracleResultClasses(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjResult.Checked);

                                WizardServices.CodeGenerator.CreateOracleParameterClasses(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjResult.Checked);
                            }
                            else if (Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider.Equals(page.CurrentDataProvider))
                            {
                                // SQL Server passes the same three checkbox options as Oracle:
                                // connection, overloading and parameter.
                                WizardServices.CodeGenerator.CreateSqlServerDataAccess(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjConnection.Checked,
                                    chkDataObjSPOverloading.Checked,
                                    chkDataObjSPParameter.Checked);

                                WizardServices.CodeGenerator.CreateSqlServerResultClasses(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjResult.Checked);

                                WizardServices.CodeGenerator.CreateSqlServerParameterClasses(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjResult.Checked);
                            }
                            else if ((ExtendedDataProviders.SqlServerCeDataProvider != null) && ExtendedDataProviders.SqlServerCeDataProvider.Equals(page.CurrentDataProvider))
                            {
                                // SQL Server CE gets data-access classes only, with no result or
                                // parameter classes.
                                WizardServices.CodeGenerator.CreateSqlServerCeDataAccess(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjConnection.Checked,
                                    chkDataObjSPOverloading.Checked,
                                    chkDataObjSPParameter.Checked);
                            }
                            else if ((ExtendedDataProviders.MySqlDataProvider != null) && ExtendedDataProviders.MySqlDataProvider.Equals(page.CurrentDataProvider))
                            {
                                // MySQL data access, followed by its result and parameter classes
                                // into the same group.
                                WizardServices.CodeGenerator.CreateMySqlDataAccess(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjConnection.Checked,
                                    chkDataObjSPOverloading.Checked,
                                    chkDataObjSPParameter.Checked);

                                WizardServices.CodeGenerator.CreateMySqlResultClasses(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjResult.Checked);

                                WizardServices.CodeGenerator.CreateMySqlParameterClasses(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjResult.Checked);
                            }
                            else if (Microsoft.Data.ConnectionUI.DataSource.SqlDataSource.Equals(page.CurrentDataSource))
                            {
                                // The SqlDataSource branch and the final else call the same
                                // default generator with the same options, so here they behave
                                // alike.
                                WizardServices.CodeGenerator.CreateDefaultDataAccess(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjConnection.Checked,
                                    chkDataObjSPOverloading.Checked,
                                    chkDataObjSPParameter.Checked);
                            }
                            else
                            {
                                WizardServices.CodeGenerator.CreateDefaultDataAccess(
                                    ref dataObjGroup,
                                    sqlDb,
                                    chkDataObjConnection.Checked,
                                    chkDataObjSPOverloading.Checked,
                                    chkDataObjSPParameter.Checked);
                            }
                        }

                        // assemblyPath is reused for every reference lookup that follows.
                        string assemblyPath;

                        // References are touched only when both a project and its reference
                        // collection are available. Otherwise the model and classes are still
                        // handed to _wizard.
                        if ((WizardServices.Session.ProjectInfo.Project != null) && (WizardServices.Session.ProjectInfo.References != null))
                        {
                            // The core and data assemblies are ensured for every provider. Each is
                            // added only when HasReference finds no reference by that name and the
                            // file exists; a missing file is skipped without any message.
                            if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "Telremex"))
                            {
                                assemblyPath = WizardServices.AssemblyPaths.GetCorePath();

                                if (File.Exists(assemblyPath))
                                    WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                            }

                            if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "Telremex.Data"))
                            {
                                assemblyPath = WizardServices.AssemblyPaths.GetDataPath();

                                if (File.Exists(assemblyPath))
                                    WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                            }

                            // For Oracle, two assemblies are handled: the Telremex OracleClient
                            // wrapper and Oracle.DataAccess, each against the project's bitness.
                            // The warning and description branches read activeConfig.PlatformName,
                            // so they rely on the configuration manager having supplied an active
                            // configuration.
                            if ((ExtendedDataProviders.OracleDataProvider != null) && ExtendedDataProviders.OracleDataProvider.Equals(page.CurrentDataProvider))
                            {
                                EnvDTE.Configuration activeConfig = null;

                                if (WizardServices.Session.ProjectInfo.Project.ConfigurationManager != null)
                                    activeConfig = WizardServices.Session.ProjectInfo.Project.ConfigurationManager.ActiveConfiguration;

                                // Both references are looked up by name; null means the project
                                // does not reference that assembly yet.
                                VSLangProj.Reference oracleClientRef = WizardServices.ReferenceHelper.FindReference(WizardServices.Session.ProjectInfo.References, "Telremex.Data.OracleClient");
                                VSLangProj.Reference oracleDataAccessRef = WizardServices.ReferenceHelper.FindReference(WizardServices.Session.ProjectInfo.References, "Oracle.DataAccess");
                                // frameworkVersion picks which Oracle.DataAccess file GetPath64 or
                                // GetPath32 returns further down.
                                int frameworkVersion = WizardServices.ReferenceHelper.GetFrameworkVersion(WizardServices.Session.ProjectInfo.Project);

                                // For a 64-bit project with no client reference, the 64-bit file
                                // is added if it exists. If it does not exist, a warning is shown
                                // only for the Any CPU or x64 platform names; any other name gets
                                // no message.
                                if (WizardServices.ReferenceHelper.Is64BitPlatform(WizardServices.Session.ProjectInfo.Project))
                                {
                                    if (oracleClientRef == null)
                                    {
                                        assemblyPath = WizardServices.AssemblyPaths.GetOracleClient64Path();

                                        if (File.Exists(assemblyPath))
                                            WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                        else if ("Any CPU" == activeConfig.PlatformName)
                                            WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.MissingAssemblyForAnyCpu, "64 bit", "Telremex.Data.OracleClient.dll 64 bit"));
                                        else if ("x64" == activeConfig.PlatformName)
                                            WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.MissingAssemblyForX64, "Telremex.Data.OracleClient.dll 64 bit"));
                                    }
                                    else if (File.Exists(oracleClientRef.Path))
                                    {
                                        // An existing reference is judged by whether its file
                                        // description contains "64 bit". Example: a description
                                        // containing only "32 bit" under x64 gives IndexOf -1 and
                                        // the WrongAssemblyForX64 warning. If the referenced file
                                        // does not exist, no check is made.
                                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(oracleClientRef.Path);

                                        if (versionInfo != null)
                                        {
                                            if ("Any CPU" == activeConfig.PlatformName)
                                            {
                                                if (versionInfo.FileDescription.IndexOf("64 bit") < 0)
                                                    WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.WrongAssemblyForAnyCpu, "64 bit", "Telremex.Data.OracleClient.dll 64 bit"));
                                            }
                                            else if (("x64" == activeConfig.PlatformName) && (versionInfo.FileDescription.IndexOf("64 bit") < 0))
                                                WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.WrongAssemblyForX64, "Telremex.Data.OracleClient.dll 64 bit"));
                                        }
                                    }
                                }
                                else if (oracleClientRef == null)
                                {
                                    // For a 32-bit project the logic mirrors the 64-bit case using
                                    // the 32-bit path and the x86 platform name. Under x86,
                                    // AssemblyRequiredForX86 takes the place of the x64 message.
                                    assemblyPath = WizardServices.AssemblyPaths.GetOracleClient32Path();

                                    if (File.Exists(assemblyPath))
                                        WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                    else if ("Any CPU" == activeConfig.PlatformName)
                                        WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.MissingAssemblyForAnyCpu, "32 bit", "Telremex.Data.OracleClient.dll 32 bit"));
                                    else if ("x86" == activeConfig.PlatformName)
                                        WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.AssemblyRequiredForX86, "Telremex.Data.OracleClient.dll 32 bit"));
                                }
                                else if (File.Exists(oracleClientRef.Path))
                                {
                                    // Here the description must contain "32 bit". Under x86 a
                                    // mismatch reuses AssemblyRequiredForX86 rather than a
                                    // separate wrong-assembly message.
                                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(oracleClientRef.Path);

                                    if (versionInfo != null)
                                    {
                                        if ("Any CPU" == activeConfig.PlatformName)
                                        {
                                            if (versionInfo.FileDescription.IndexOf("32 bit") < 0)
                                                WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.WrongAssemblyForAnyCpu, "32 bit", "Telremex.Data.OracleClient.dll 32 bit"));
                                        }
                                        else if (("x86" == activeConfig.PlatformName) && (versionInfo.FileDescription.IndexOf("32 bit") < 0))
                                            WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.AssemblyRequiredForX86, "Telremex.Data.OracleClient.dll 32 bit"));
                                    }
                                }

                                // Bitness is queried again for Oracle.DataAccess. The same
                                // add-or-warn pattern as the client assembly applies,
                                // independently of what happened to the client reference above.
                                if (WizardServices.ReferenceHelper.Is64BitPlatform(WizardServices.Session.ProjectInfo.Project))
                                {
                                    if (oracleDataAccessRef == null)
                                    {
                                        // Here the 64-bit Oracle.DataAccess location depends on
                                        // the framework version read earlier.
                                        assemblyPath = Telremex.Data.VSPEditor.DbProviders.OracleDataAccessInfo.GetPath64(frameworkVersion);

                                        if (File.Exists(assemblyPath))
                                            WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                        else if ("Any CPU" == activeConfig.PlatformName)
                                            WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.MissingAssemblyForAnyCpu, "64 bit", "Oracle.DataAccess.dll 64 bit"));
                                        else if ("x64" == activeConfig.PlatformName)
                                            WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.MissingAssemblyForX64, "Oracle.DataAccess.dll 64 bit"));
                                    }
                                    else if (File.Exists(oracleDataAccessRef.Path))
                                    {
                                        // An existing Oracle.DataAccess reference passes only if
                                        // its description contains "64 bit"; otherwise Any CPU and
                                        // x64 each get their own wrong-assembly warning.
                                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(oracleDataAccessRef.Path);

                                        if (versionInfo != null)
                                        {
                                            if ("Any CPU" == activeConfig.PlatformName)
                                            {
                                                if (versionInfo.FileDescription.IndexOf("64 bit") < 0)
                                                    WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.WrongAssemblyForAnyCpu, "64 bit", "Oracle.DataAccess.dll 64 bit"));
                                            }
                                            else if (("x64" == activeConfig.PlatformName) && (versionInfo.FileDescription.IndexOf("64 bit") < 0))
                                                WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.WrongAssemblyForX64, "Oracle.DataAccess.dll 64 bit"));
                                        }
                                    }
                                }
                                else if (oracleDataAccessRef == null)
                                {
                                    // For a 32-bit project the Oracle.DataAccess path is also
                                    // chosen by framework version.
                                    assemblyPath = Telremex.Data.VSPEditor.DbProviders.OracleDataAccessInfo.GetPath32(frameworkVersion);

                                    if (File.Exists(assemblyPath))
                                        WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                    else if ("Any CPU" == activeConfig.PlatformName)
                                        WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.MissingAssemblyForAnyCpu, "32 bit", "Oracle.DataAccess.dll 32 bit"));
                                    else if ("x86" == activeConfig.PlatformName)
                                        WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.AssemblyRequiredForX86, "Oracle.DataAccess.dll 32 bit"));
                                }
                                else if (File.Exists(oracleDataAccessRef.Path))
                                {
                                    // An existing Oracle.DataAccess reference must contain "32
                                    // bit" in its description. An x86 mismatch again uses
                                    // AssemblyRequiredForX86.
                                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(oracleDataAccessRef.Path);

                                    if (versionInfo != null)
                                    {
                                        if ("Any CPU" == activeConfig.PlatformName)
                                        {
                                            if (versionInfo.FileDescription.IndexOf("32 bit") < 0)
                                                WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.WrongAssemblyForAnyCpu, "32 bit", "Oracle.DataAccess.dll 32 bit"));
                                        }
                                        else if (("x86" == activeConfig.PlatformName) && (versionInfo.FileDescription.IndexOf("32 bit") < 0))
                                            WizardServices.Session.Dialogs.ShowWarning(string.Empty, string.Format(WizardResources.AssemblyRequiredForX86, "Oracle.DataAccess.dll 32 bit"));
                                    }
                                }
                            }
                            else if (Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider.Equals(page.CurrentDataProvider))
                            {
                                // SQL Server needs only System.Data. Its path is looked up from
                                // the project's TargetFrameworkMoniker property and added only if
                                // that file exists.
                                if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "System.Data"))
                                {
                                    assemblyPath = Telremex.Data.VSPEditor.DbProviders.SystemDataInfo.GetAssemblyPath(WizardServices.Session.ProjectInfo.Project.Properties.Item("TargetFrameworkMoniker"));

                                    if (File.Exists(assemblyPath))
                                        WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                }
                            }
                            else if ((ExtendedDataProviders.SqlServerCeDataProvider != null) && ExtendedDataProviders.SqlServerCeDataProvider.Equals(page.CurrentDataProvider))
                            {
                                // SQL Server CE needs both the Telremex wrapper and
                                // System.Data.SqlServerCe, and each is checked and added on its
                                // own.
                                if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "Telremex.Data.SqlServerCe"))
                                {
                                    // The wrapper path comes from AssemblyPaths, while the
                                    // System.Data.SqlServerCe path below comes from
                                    // SqlServerCeInfo; each is added only if its file exists.
                                    assemblyPath = WizardServices.AssemblyPaths.GetSqlServerCePath();

                                    if (File.Exists(assemblyPath))
                                        WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                }

                                if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "System.Data.SqlServerCe"))
                                {
                                    // Added independently of the wrapper, so either assembly can
                                    // be added alone when the other is already referenced.
                                    assemblyPath = Telremex.Data.VSPEditor.DbProviders.SqlServerCeInfo.GetAssemblyPath();

                                    if (File.Exists(assemblyPath))
                                        WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                }
                            }
                            else if ((ExtendedDataProviders.MySqlDataProvider != null) && ExtendedDataProviders.MySqlDataProvider.Equals(page.CurrentDataProvider))
                            {
                                // MySQL needs both the Telremex wrapper and MySql.Data, and each
                                // is checked and added on its own.
                                if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "Telremex.Data.MySql"))
                                {
                                    // MySQL's wrapper path comes from AssemblyPaths and
                                    // MySql.Data's from MySqlDataInfo; a missing file is skipped
                                    // silently.
                                    assemblyPath = WizardServices.AssemblyPaths.GetMySqlPath();

                                    if (File.Exists(assemblyPath))
                                        WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                }

                                if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "MySql.Data"))
                                {
                                    // Added independently of the wrapper check above.
                                    assemblyPath = Telremex.Data.VSPEditor.DbProviders.MySqlDataInfo.GetAssemblyPath();

                                    if (File.Exists(assemblyPath))
                                        WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                                }
                            }
                            else if (!WizardServices.ReferenceHelper.HasReference(WizardServices.Session.ProjectInfo.References, "System.Data"))
                            {
                                // The SqlDataSource case and every other provider end here,
                                // needing only System.Data, located the same way as for SQL
                                // Server.
                                assemblyPath = Telremex.Data.VSPEditor.DbProviders.SystemDataInfo.GetAssemblyPath(WizardServices.Session.ProjectInfo.Project.Properties.Item("TargetFrameworkMoniker"));

                                if (File.Exists(assemblyPath))
                                    WizardServices.Session.ProjectInfo.References.Add(assemblyPath);
                            }
                        }

                        // Results reach the wizard only through these two fields. When _wizard is
                        // null, the generated model and classes are not stored, yet the method
                        // still returns true.
                        if (_wizard != null)
                        {
                            _wizard.database = sqlDb;
                            _wizard.dataObjectGroup = dataObjGroup;

                            // The config file is written only when both the default-connection and
                            // save-to-config checkboxes were on.
                            if ((sqlDb != null) && sqlDb.UseDefaultConnection && sqlDb.SaveConnectionToConfigFile)
                            {
                                // A failure to save is reported but swallowed, so the run still
                                // counts as successful and reaches the 100 report.
                                try
                                {
                                    WizardServices.ConfigHelper.SaveConnectionString(
                                        WizardServices.Session.ProjectInfo.Project,
                                        sqlDb.ConnectionName,
                                        sqlDb.ConnectionString,
                                        WizardServices.Session.ServiceProvider);
                                }
                                catch
                                {
                                    // The error message shows both the connection name and the
                                    // full connection string.
                                    WizardServices.Session.Dialogs.ShowError(string.Empty, string.Format(WizardResources.SaveConnectionFailed, sqlDb.ConnectionName, sqlDb.ConnectionString));
                                }
                            }
                        }

                        // This is the only path that returns true, after the completion message is
                        // reported at 100.
                        backgroundWorker.ReportProgress(100, CompletedMessage);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Any exception from generation or reference handling is shown with its
                        // stack trace. After the finally block, control reaches the return false
                        // below.
                        MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early return and the
                        // success return.
                        IsGenerating = false;
                    }
                }

                // Reached when no connection is selected or after a caught exception.
                return false;
            }
        }
    }
}
