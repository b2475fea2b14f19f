using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Data.ConnectionUI;

using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.SqlObjWizard
{
    // The members the steps call that no file of the wizard holds, written from their calls (the
    // connection page's own IWizardStep part, SqlObjectWizard.WizardPage.cs, names hidden fields
    // and stays out of the build).
    internal partial class SqlObjectWizard
    {
        private partial class WizardPage : IWizardStep
        {
            /// <summary>
            /// The label over the connection string box that shows the test's progress.
            /// </summary>
            internal Label dtaLblInfo;

            private bool controlsCreated;

            /// <summary>
            /// Opens a connection of the provider with the connection string; any failure is a
            /// failed test.
            /// </summary>
            /// <summary>
            /// The database of the last connection that tested well.
            /// </summary>
            internal string DatabaseName = string.Empty;

            private bool CanConnect(DataSource dataSource, DataProvider dataProvider, string connectionString)
            {
                LoadWorker.ReportProgress(0, "Re-test connection string, please wait...");
                if (dataProvider == null || dataProvider.TargetConnectionType == null || string.IsNullOrEmpty(connectionString))
                {
                    return false;
                }

                try
                {
                    using (DbConnection connection = (DbConnection)Activator.CreateInstance(dataProvider.TargetConnectionType))
                    {
                        connection.ConnectionString = connectionString;
                        connection.Open();
                        DatabaseName = connection.Database;
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            private void LogInformation(string message)
            {
                dtaLblInfo.Text = message;
                dtaLblInfo.Visible = !string.IsNullOrEmpty(message);
            }

            private void EndConnectionTest()
            {
                dtaLblInfo.Visible = false;
            }

            /// <summary>
            /// A changed connection string is not tested yet.
            /// </summary>
            private void ConnectionStringBox_TextChanged(object sender, EventArgs e)
            {
                SelectConnection = false;
            }

            /// <summary>
            /// The database of the connection string names the default connection.
            /// </summary>
            private string GetDefaultName()
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = ConnectionStringBox.Text;
                object database;
                if (builder.TryGetValue("Database", out database) || builder.TryGetValue("Initial Catalog", out database))
                {
                    return database + "Connection";
                }
                return "DefaultConnection";
            }

            #region IWizardStep Members

            bool IWizardStep.CanDoPrevious
            {
                get { return CanMovePrevious; }
            }

            bool IWizardStep.CanDoNext
            {
                get { return CanMoveNext; }
            }

            bool IWizardStep.CanDoFinish
            {
                get { return CanFinish; }
            }

            bool IWizardStep.CanDoCancel
            {
                get { return CanCancel; }
            }

            Form IWizardStep.Dialog
            {
                get { return Wizard; }
            }

            Panel IWizardStep.Container
            {
                get { return Container; }
            }

            void IWizardStep.LoadData()
            {
                LoadDataSourceTypes();
            }

            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                ShowStep(content, form as SqlObjectWizard);
            }

            IWizardStep IWizardStep.PreviousStep()
            {
                return null;
            }

            IWizardStep IWizardStep.NextStep()
            {
                return GetNextStep();
            }

            bool IWizardStep.FinishStep()
            {
                return CanFinish;
            }

            bool IWizardStep.CancelStep()
            {
                return BeforeMoveToNextStep();
            }

            #endregion IWizardStep Members
        }
        private partial class ModelSourcePage : IWizardStep
        {
            void IWizardStep.LoadData()
            {
            }

            /// <summary>
            /// The two options and the description of the checked one.
            /// </summary>
            private void InitializeComponent(Panel content, SqlObjectWizard form)
            {
                if (content == null || form == null)
                {
                    return;
                }
                wizard = form;
                content.Controls.Clear();
                wizard.lblHeader.Text = "Choose Model Contents";
                if (FromDatabaseButton == null)
                {
                    FromDatabaseButton = new RadioButton();
                    EmptyModelButton = new RadioButton();
                    DescriptionLabel = new Label();
                    FromDatabaseButton.Text = "Generate from database";
                    FromDatabaseButton.Location = new Point(0, 10);
                    FromDatabaseButton.Size = new Size(250, 24);
                    EmptyModelButton.Text = "Empty model";
                    EmptyModelButton.Location = new Point(0, 40);
                    EmptyModelButton.Size = new Size(250, 24);
                    DescriptionLabel.Location = new Point(0, 80);
                    DescriptionLabel.Size = new Size(content.Width, 60);
                    FromDatabaseButton.CheckedChanged += new EventHandler(ModelOption_CheckedChanged);
                    FromDatabaseButton.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
                    EmptyModelButton.CheckedChanged += new EventHandler(ModelOption_CheckedChanged);
                    EmptyModelButton.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
                }
                content.Controls.Add(FromDatabaseButton);
                content.Controls.Add(EmptyModelButton);
                content.Controls.Add(DescriptionLabel);
                FromDatabaseButton.Checked = true;
            }

            private IWizardStep GetNextStep()
            {
                if (FromDatabaseButton != null && FromDatabaseButton.Checked)
                {
                    return WizardPage.Instance;
                }
                return null;
            }

            private bool FinishWizard()
            {
                return EmptyModelButton != null && EmptyModelButton.Checked;
            }

            private bool ConfirmCancel()
            {
                return true;
            }
        }
    }

    internal partial class SqlObjectWizard
    {
        /// <summary>
        /// The connection a background worker tests or reads.
        /// </summary>
        private sealed class ConnectionTestArguments
        {
            internal readonly DataSource DataSource;
            internal readonly DataProvider DataProvider;
            internal readonly string ConnectionString;

            internal ConnectionTestArguments(DataSource dataSource, DataProvider dataProvider, string connectionString)
            {
                DataSource = dataSource;
                DataProvider = dataProvider;
                ConnectionString = connectionString;
            }
        }

        private partial class FinalizeStep : IWizardStep
        {
            internal const string ProcedureNodeKey = "Procedures";
            internal const string FunctionNodeKey = "Functions";
            internal const string PackageNodeKey = "Packages";
            internal const string CompletedMessage = "Completed.";

            private static FinalizeStep instance;

            /// <summary>
            /// The connection page this step came from.
            /// </summary>
            internal IWizardStep m_parent;

            internal System.Windows.Forms.Label lblLoadingInfo;
            internal System.Windows.Forms.TreeView tvDbObjects;
            internal System.Windows.Forms.Label lblDbObjectsQuery;
            internal System.Windows.Forms.CheckBox cbGenDalaClasses;
            internal System.Windows.Forms.CheckBox cbGenForeignKeyColumns;
            internal System.Windows.Forms.CheckBox cbIncDetailTableRef;
            internal System.Windows.Forms.CheckBox cbIncMasterRef;
            internal System.Windows.Forms.CheckBox cbTableRefModel;
            internal System.Windows.Forms.Label lblNamespace;
            internal System.Windows.Forms.TextBox tbNamespace;
            internal System.Windows.Forms.Panel pnlMessage;

            /// <summary>
            /// The data class options the page does not show; they stay off.
            /// </summary>
            internal readonly System.Windows.Forms.CheckBox chkDataObjConnection = new System.Windows.Forms.CheckBox();
            internal readonly System.Windows.Forms.CheckBox chkDataObjSPOverloading = new System.Windows.Forms.CheckBox();
            internal readonly System.Windows.Forms.CheckBox chkDataObjSPParameter = new System.Windows.Forms.CheckBox();
            internal readonly System.Windows.Forms.CheckBox chkDataObjResult = new System.Windows.Forms.CheckBox();

            private BackgroundWorker backgroundWorker;
            private SqlObjectWizard _wizard;
            private Panel _panel;
            private bool _connectionChangedByUser;
            private bool Initialized;
            private bool IsGenerating;

            internal static FinalizeStep Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new FinalizeStep();
                    }
                    return instance;
                }
            }

            private FinalizeStep()
            {
            }

            /// <summary>
            /// Lists the objects of the page's connection in the tree.
            /// </summary>
            internal void LoadStepData()
            {
                WizardPage page = m_parent as WizardPage;
                if (page != null && !backgroundWorker.IsBusy)
                {
                    tvDbObjects.Nodes.Clear();
                    lblLoadingInfo.Text = "Loading database objects, please wait...";
                    pnlMessage.Visible = true;
                    backgroundWorker.RunWorkerAsync(new ConnectionTestArguments(page.CurrentDataSource, page.CurrentDataProvider, page.ConnectionStringBox.Text));
                }
            }

            private IWizardStep PrevForm()
            {
                return m_parent;
            }

            private bool CompleteWizard()
            {
                return GenerateDataObjects();
            }

            private bool CancelWizard()
            {
                if (backgroundWorker.IsBusy)
                {
                    backgroundWorker.CancelAsync();
                }
                return true;
            }

            /// <summary>
            /// Reads the routines of the connection, one descriptor per provider family.
            /// </summary>
            private void DatabaseBrowser_DoWork(object sender, DoWorkEventArgs e)
            {
                ConnectionTestArguments arguments = (ConnectionTestArguments)e.Argument;
                using (DbConnection connection = (DbConnection)Activator.CreateInstance(arguments.DataProvider.TargetConnectionType))
                {
                    connection.ConnectionString = arguments.ConnectionString;
                    connection.Open();

                    if (ExtendedDataProviders.OracleDataProvider != null && ExtendedDataProviders.OracleDataProvider.Equals(arguments.DataProvider))
                        e.Result = Telremex.Data.VSPEditor.DbProviders.DbProviderSession.Load(connection).ToArray();
                    else if (DataProvider.SqlDataProvider.Equals(arguments.DataProvider))
                        e.Result = Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog.Load(connection).ToArray();
                    else if (ExtendedDataProviders.SqlServerCeDataProvider != null && ExtendedDataProviders.SqlServerCeDataProvider.Equals(arguments.DataProvider))
                        e.Result = Telremex.Data.VSPEditor.DbProviders.ViewItem.Load(connection).ToArray();
                    else if (ExtendedDataProviders.MySqlDataProvider != null && ExtendedDataProviders.MySqlDataProvider.Equals(arguments.DataProvider))
                        e.Result = Telremex.Data.VSPEditor.DbProviders.MySqlObjectItem.Load(connection).ToArray();
                    else if (DataSource.SqlDataSource.Equals(arguments.DataSource))
                        e.Result = Telremex.Data.VSPEditor.DbProviders.DbProviderCatalog.Load(connection).ToArray();
                    else
                        e.Result = Telremex.Data.VSPEditor.DbProviders.DbProviderSession.Load(connection).ToArray();
                }
            }

            private void DatabaseBrowser_ProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                if (e.UserState is string)
                {
                    lblLoadingInfo.Text = (string)e.UserState;
                }
            }

            /// <summary>
            /// Puts each routine under the node of its kind; a failed load is shown in place of the
            /// tree.
            /// </summary>
            private void DatabaseBrowser_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    lblLoadingInfo.Text = e.Error.Message;
                    return;
                }
                if (e.Cancelled)
                {
                    return;
                }
                pnlMessage.Visible = false;
                tvDbObjects.Nodes.Add(ProcedureNodeKey, "Stored Procedures");
                tvDbObjects.Nodes.Add(FunctionNodeKey, "Functions");
                tvDbObjects.Nodes.Add(PackageNodeKey, "Packages");
                foreach (Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem item in (Array)e.Result)
                {
                    string key = item.ObjectType == Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.FunctionType ? FunctionNodeKey
                        : item.ObjectType == Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.PackageType ? PackageNodeKey
                        : item.ObjectType == Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType ? ProcedureNodeKey : null;
                    if (key != null)
                    {
                        TreeNode node = tvDbObjects.Nodes[key].Nodes.Add(item.ToString());
                        node.Tag = item;
                    }
                }
                tvDbObjects.ExpandAll();
            }

            private void TreeView_AfterCheck(object sender, TreeViewEventArgs e)
            {
                HandleAfterCheck(e);
            }

            /// <summary>
            /// The options below follow "Generate data class for each database object".
            /// </summary>
            private void cbGenDalaClasses_CheckedChanged(object sender, EventArgs e)
            {
                cbGenForeignKeyColumns.Enabled = cbTableRefModel.Enabled = tbNamespace.Enabled = cbGenDalaClasses.Checked;
                if (string.IsNullOrEmpty(tbNamespace.Text))
                {
                    tbNamespace.Text = WizardServices.Session.ProjectInfo.DefaultNamespace;
                }
            }

            private void cbGenForeignKeyColumns_CheckedChanged(object sender, EventArgs e)
            {
                cbIncDetailTableRef.Enabled = cbIncMasterRef.Enabled = cbGenForeignKeyColumns.Checked;
            }

            private void tbNamespace_LostFocus(object sender, EventArgs e)
            {
                tbNamespace.Text = tbNamespace.Text.Trim();
            }
        }
    }

    /// <summary>
    /// The colours the wizard's options are drawn in.
    /// </summary>
    internal sealed class WizardColors
    {
        internal static readonly WizardColors Current = new WizardColors();

        internal Color SelectedText
        {
            get { return SystemColors.HighlightText; }
        }
    }
}
