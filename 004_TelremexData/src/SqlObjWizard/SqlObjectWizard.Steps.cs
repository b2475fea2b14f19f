/*
 * Supplies the step logic of the wizard. ModelSourcePage chooses between generating from a
 * database, which leads on to the connection page, and an empty model, which can finish at once.
 * WizardPage, the connection page, derives a default connection name from its connection string,
 * and a helper reads the database name of an OLE DB string. FinalizeStep is one shared instance
 * that reuses a single BackgroundWorker for two jobs. Its argument tells them apart: a data-source
 * entity lists the routines of the connection, while CompletedMessage runs generation. The
 * completion handler sorts the outcomes by result type, an array for the tree or a bool for
 * closing the dialog.
 */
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
    // The members the steps call that no file of the wizard holds, written from their calls; the
    // hidden fields SqlObjectWizard.WizardPage.cs and SqlObjectWizard.FinalizeStep.cs use are
    // declared here under their own names, joined to the members that hold the same values.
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
            /// Set while a connection test runs; the server and database of the last connection
            /// that tested well.
            /// </summary>
            private bool ç6363632329116323UéíQtÖ639I12363e45Ì63æ8ßWÈ62Ï634533826636312362îR6363Š63ÙÚ6393ù28Ìq63Ó63017Ç233763ž;
            private string ô30ã58cwt96áýÃö63714p63ÿwQ63Su18Ô6394Ò46ñ3863Y363óÆnö60µ63ùÞ6363ü63ì72Ö8ñ12246300l30Ç6343 = string.Empty;
            internal string x6320TL6363S1663æ394ø6363ø63Ì4563ÞLI63Ð8Å5636363æ636363Éã6318ÑGŠ63_21NN3047Žÿ63663ëÝÇ6328ŠËÒ563 = string.Empty;

            /// <summary>
            /// This returns the field above, which starts empty and stays empty until something
            /// assigns it.
            /// </summary>
            internal string DatabaseName
            {
                get { return x6320TL6363S1663æ394ø6363ø63Ì4563ÞLI63Ð8Å5636363æ636363Éã6318ÑGŠ63_21NN3047Žÿ63663ëÝÇ6328ŠËÒ563; }
            }

            /// <summary>
            /// Each of these private properties returns one page member unchanged: the info label,
            /// the four move flags, the wizard form and the content panel.
            /// </summary>
            private Label Íj29Þá7w259636362436394171mïÑ5öÞTö763é6363Sã63Ü9163Ó93äxA6338È6347Ü3663636396þ2Ì63638163ê38
            {
                get { return dtaLblInfo; }
            }

            private bool x63636312äÖ6328jeZô6363íù926363Vç64Å63ÖQþ29è63Ÿ63636363Ì12563åsƒ6336Šr32563ÖO56363Á415863Ä92Ø641512563
            {
                get { return CanMovePrevious; }
            }

            private bool x444ð636393å91dÍ45bÐf9104TŽL636326eÊ63ÿ63å61634063ÀÜa3046ø42k91CsÄ63gq6363xÐrµßÑì2447965892924
            {
                get { return CanMoveNext; }
            }

            private bool wá63n41íÄAe4180ø63ud9363ÄÕtûe0J63ªg41Žt124Ä63žûÛsYj266363ê6363wéa6363œ406363ûË356343dQ063
            {
                get { return CanFinish; }
            }

            private bool x27p207636426ÔØ23ÇYà6340ú9è6363916344HY56363N63Ð12724æ2å638ïÀ636363ªî94î163ð63ÛmwGFäV63t63Y3363
            {
                get { return CanCancel; }
            }

            private Form ëë63f2663mUÜ33763ï63F63Ôð6363ËÞÍ63ÛSyG4163Ù63z63Œš63è63D63125Œ4763Ù63123Ý26Z93ëúÅÝ18wÌŒ_606331
            {
                get { return Wizard; }
            }

            private Panel Ë6347ÆÖF63C931636363418Qãs044ô4661236363Ð46ÿ16636363127ú663uþA96îK6345Î1Dƒ663à35ä7Xº61Ÿðx9263126
            {
                get { return Container; }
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
                // Assigning a malformed string to the builder throws ArgumentException. The
                // builder's keys are case-insensitive.
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = ConnectionStringBox.Text;
                object database;
                // "Database" is tried before "Initial Catalog". For example,
                // Server=s;Database=Sales gives SalesConnection, and a string naming neither key
                // gives DefaultConnection.
                if (builder.TryGetValue("Database", out database) || builder.TryGetValue("Initial Catalog", out database))
                {
                    return database + "Connection";
                }
                return "DefaultConnection";
            }
        }
        private partial class ModelSourcePage : IWizardStep
        {
            /// <summary>
            /// Nothing is loaded here; the page builds its whole state in InitializeComponent.
            /// </summary>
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
                    // An empty model has no next step, so null is returned; FinishWizard allows
                    // finishing in that case.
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
                // Cancelling never asks the user to confirm.
                return true;
            }
        }
    }

    internal partial class SqlObjectWizard
    {
        /// <summary>
        /// The database an OLE DB connection string names: its catalog, else its data file.
        /// </summary>
        private static class OleDbConnectionHelper
        {
            internal static string GetDatabaseName(string connectionString)
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                object database;
                // Initial Catalog takes priority. Otherwise the file name of Data Source is used
                // without its folder or extension, e.g. Data Source=Shop.mdb gives Shop. A string
                // with neither key gives an empty string.
                if (builder.TryGetValue("Initial Catalog", out database))
                {
                    return database.ToString();
                }
                return builder.TryGetValue("Data Source", out database) ? System.IO.Path.GetFileNameWithoutExtension(database.ToString()) : string.Empty;
            }
        }

        private partial class FinalizeStep : IWizardStep
        {
            internal const string ProcedureNodeKey = "Procedures";
            internal const string FunctionNodeKey = "Functions";
            internal const string PackageNodeKey = "Packages";
            /// <summary>
            /// This text is also the worker argument that marks the generation job, and
            /// DatabaseBrowser_DoWork compares the argument against it.
            /// </summary>
            internal const string CompletedMessage = "Completed.";

            private static FinalizeStep instance;

            /// <summary>
            /// The connection page this step came from.
            /// </summary>
            internal IWizardStep m_parent;

            private IWizardStep OwnerWizard
            {
                get { return m_parent; }
            }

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

            /// <summary>
            /// One worker serves both jobs; every start checks IsBusy, so the two jobs never
            /// overlap.
            /// </summary>
            private BackgroundWorker backgroundWorker;
            private SqlObjectWizard _wizard;
            private Panel _panel;
            private bool _connectionChangedByUser;
            private bool Initialized;
            private bool IsGenerating;
            private bool x44Ùvû6394M18ó47e63ÛÆL63u6363436359Ý6363ôÝ26636331032žÜ26363Íï63cû636358422Ñ212663ÎrF63pQ6363A563;
            private object Ý15Í633463ôç5863256358ª127æ92ØF11636341dxÄ634èuØ7Íµ636311Ÿm36393S527úVåH63ã28ùÎy21Æ6342J63h9363;

            private BackgroundWorker W445Ý63636342saÅPrŒß20Äöoz63s25ô2663602163Ÿ1k63ÿƒÒåÙ63a63H741f5ñ636363Š63ô637Ä4Kýíç63Ð47
            {
                get { return backgroundWorker; }
            }

            /// <summary>
            /// The instance is created on first read and then reused, so m_parent, the tree and the
            /// options keep their values when the step is revisited.
            /// </summary>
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
                // Nothing happens unless the parent is the connection page and the worker is idle;
                // in that case the tree keeps its current nodes.
                WizardPage page = m_parent as WizardPage;
                if (page != null && !backgroundWorker.IsBusy)
                {
                    tvDbObjects.Nodes.Clear();
                    lblLoadingInfo.Text = "Loading database objects, please wait...";
                    pnlMessage.Visible = true;
                    // The data source, provider and connection string text are read here on the UI
                    // thread, so DoWork does not touch the page's controls.
                    backgroundWorker.RunWorkerAsync(new WizardPage.DataSourceEntity(page.CurrentDataSource, page.CurrentDataProvider, page.ConnectionStringBox.Text));
                }
            }

            private IWizardStep PrevForm()
            {
                return m_parent;
            }

            /// <summary>
            /// Generation runs on the step's worker (it reports its progress there); the wizard
            /// closes when it has built the database.
            /// </summary>
            private bool CompleteWizard()
            {
                // A click while the worker is busy is ignored.
                if (!backgroundWorker.IsBusy)
                {
                    backgroundWorker.RunWorkerAsync(CompletedMessage);
                }
                // The method returns false, so the wizard stays open. It closes in
                // DatabaseBrowser_RunWorkerCompleted once generation returns true.
                return false;
            }

            /// <summary>
            /// Reads the routines of the connection, one descriptor per provider family.
            /// </summary>
            private void DatabaseBrowser_DoWork(object sender, DoWorkEventArgs e)
            {
                if (CompletedMessage.Equals(e.Argument))
                {
                    // The generation job's bool result is what the completion handler uses to tell
                    // it apart from a load.
                    e.Result = GenerateDataObjects();
                    return;
                }
                WizardPage.DataSourceEntity arguments = (WizardPage.DataSourceEntity)e.Argument;
                // The connection is created from the provider's connection type and disposed by
                // the using block. A failure to open reaches RunWorkerCompleted as e.Error.
                using (DbConnection connection = (DbConnection)Activator.CreateInstance(arguments.DataProvider.TargetConnectionType))
                {
                    connection.ConnectionString = arguments.ConnectionString;
                    connection.Open();

                    // The order of these tests matters. The extended providers are null-checked
                    // because they can be unset. The SQL data source test runs only after the
                    // provider tests, and any other source falls back to the session loader.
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
                // Only string progress states reach the label.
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
                    // The message panel stays visible, so the error text shows where the tree
                    // would be.
                    lblLoadingInfo.Text = e.Error.Message;
                    return;
                }
                if (e.Cancelled)
                {
                    return;
                }
                // A bool result comes from generation. Setting DialogResult on the modal form
                // closes it, and false leaves the wizard open.
                if (e.Result is bool)
                {
                    if ((bool)e.Result)
                    {
                        _wizard.DialogResult = DialogResult.OK;
                    }
                    return;
                }
                pnlMessage.Visible = false;
                // These keys become the node names, so the Nodes[key] lookup below finds each
                // group node.
                tvDbObjects.Nodes.Add(ProcedureNodeKey, "Stored Procedures");
                tvDbObjects.Nodes.Add(FunctionNodeKey, "Functions");
                tvDbObjects.Nodes.Add(PackageNodeKey, "Packages");
                foreach (Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem item in (Array)e.Result)
                {
                    // Items of any other object type get no node and are skipped.
                    string key = item.ObjectType == Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.FunctionType ? FunctionNodeKey
                        : item.ObjectType == Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.PackageType ? PackageNodeKey
                        : item.ObjectType == Telremex.Data.VSPEditor.DbProviders.SchemaObjectItem.ProcedureType ? ProcedureNodeKey : null;
                    if (key != null)
                    {
                        TreeNode node = tvDbObjects.Nodes[key].Nodes.Add(item.ToString());
                        // The tree node keeps the item itself, not only its display text.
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
                // These three controls follow the main option. The namespace is filled from the
                // project's default namespace only when it is empty, so text the user typed is
                // kept.
                cbGenForeignKeyColumns.Enabled = cbTableRefModel.Enabled = tbNamespace.Enabled = cbGenDalaClasses.Checked;
                if (string.IsNullOrEmpty(tbNamespace.Text))
                {
                    tbNamespace.Text = WizardServices.Session.ProjectInfo.DefaultNamespace;
                }
            }

            private void cbGenForeignKeyColumns_CheckedChanged(object sender, EventArgs e)
            {
                // The two reference options depend on foreign-key column generation, not directly
                // on the main option.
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
        /// <summary>
        /// This single shared instance is the only one in use. SelectedText reads the system
        /// highlight-text colour on each access, so it follows the current Windows colours.
        /// </summary>
        internal static readonly WizardColors Current = new WizardColors();

        internal Color SelectedText
        {
            get { return SystemColors.HighlightText; }
        }
    }
}
