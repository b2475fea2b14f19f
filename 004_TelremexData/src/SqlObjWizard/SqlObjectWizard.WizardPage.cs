/*
 * Part of the wizard page where the user picks a data source, a data provider and a connection
 * string. TestConnection creates the provider's connection type and opens it with the entered
 * string. On success it stores the server and database names in fields, and a flag field is true
 * only while the test runs. GetDisplayText turns the entered text into a description through
 * GenericProvider, and the ShowMessage and HideMessage methods share one label laid over the
 * connection string box. The IWizardStep members return the page's fields or pass on to its other
 * methods, and DataSourceEntity holds the three choices together.
 */
#pragma warning disable 1587

using System;
using EnvDTE;
using VSLangProj;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.DbProviders;
using System.ComponentModel;
using Microsoft.VisualStudio.Shell;
using Microsoft.Data.ConnectionUI;

namespace Telremex.Data.SqlObjWizard
{
    internal partial class SqlObjectWizard {
        /// <summary>
        /// Wizard step used to select the data source, the data provider and the connection string.
        /// </summary>
        private partial class WizardPage : IWizardStep {
            #region Class Private Methods

            /// <summary>
            /// Opens a connection with the given provider and connection string and
            /// remembers the server and database names on success.
            /// </summary>
            private bool TestConnection(DataSource dataSource, DataProvider dataProvider, string connectionString) {
                bool succeeded = false;
                // This flag is set before any other work, and the finally block clears it on every
                // exit, early returns and swallowed exceptions included.
                ç6363632329116323UéíQtÖ639I12363e45Ì63æ8ßWÈ62Ï634533826636312362îR6363Š63ÙÚ6393ù28Ìq63Ó63017Ç233763ž = true;
                try {
                    // Progress is reported before the arguments are checked, so the message
                    // appears even when the method returns false at once.
                    LoadWorker.ReportProgress(0, "Re-test connection string, please wait...");
                    // A null provider or an empty connection string returns false without creating
                    // any connection object.
                    if (dataProvider == null || string.IsNullOrEmpty(connectionString)) {
                        return succeeded;
                    }

                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // target type. If the created object is not a DbConnection, the as cast yields
                    // null and the method returns false.
                    DbConnection connection = Activator.CreateInstance(dataProvider.TargetConnectionType) as DbConnection;
                    if (connection == null) {
                        return succeeded;
                    }

                    // The using block disposes the connection on every path, so the open
                    // connection is never kept; only the names read from it outlive the test.
                    using (connection) {
                        try {
                            connection.ConnectionString = connectionString;
                            if (connection.State == ConnectionState.Closed) {
                                // A newly created connection is normally closed, so this check
                                // opens it. Open is where a bad connection string or an
                                // unreachable server throws.
                                connection.Open();
                            }

                            // The server name is stored before the database name is resolved. If
                            // the database lookup then throws, this field keeps the new value even
                            // though the test reports failure.
                            ô30ã58cwt96áýÃö63714p63ÿwQ63Su18Ô6394Ò46ñ3863Y363óÆnö60µ63ùÞ6363ü63ì72Ö8ñ12246300l30Ç6343 = connection.DataSource;

                            // For the OLE DB provider, or for the Access source paired with the
                            // Access provider, the database name is parsed from the connection
                            // string by OleDbConnectionHelper instead of read from
                            // connection.Database.
                            bool useOleDbName = dataProvider == DataProvider.OleDBDataProvider
                                || (dataSource == AdditionalDataSources.AccessDataSource && dataProvider == ExtendedDataProviders.AccessDataProvider);
                            x6320TL6363S1663æ394ø6363ø63Ì4563ÞLI63Ð8Å5636363æ636363Éã6318ÑGŠ63_21NN3047Žÿ63663ëÝÇ6328ŠËÒ563 = useOleDbName
                                ? OleDbConnectionHelper.GetDatabaseName(connectionString)
                                : connection.Database;

                            // Success is recorded only after the connection opened and both names
                            // were read.
                            succeeded = true;
                        } catch {
                            // Any exception from setting the string, opening the connection or
                            // reading the names is swallowed here and reported only as false.
                            succeeded = false;
                        }
                    }
                } finally {
                    ç6363632329116323UéíQtÖ639I12363e45Ì63æ8ßWÈ62Ï634533826636312362îR6363Š63ÙÚ6393ù28Ìq63Ó63017Ç233763ž = false;
                }
                return succeeded;
            }

            /// <summary>
            /// Gets the display text of the entered connection string for the selected provider.
            /// </summary>
            private string GetDisplayText() {
                string text = ConnectionStringBox.Text;
                // An empty box returns an empty string before the provider or data source
                // selections are consulted.
                if (string.IsNullOrEmpty(text)) {
                    return string.Empty;
                }

                // Each branch below passes the box text and the NotSpecified resource to
                // GenericProvider.DescribeConnection.
                object selectedProvider = ProviderBox.SelectedItem;
                if (DataProvider.SqlDataProvider.Equals(selectedProvider)) {
                    return GenericProvider.DescribeConnection(text, WizardResources.NotSpecified);
                }
                // Equals is called on the provider instance, so these null checks keep a null
                // provider member from throwing a NullReferenceException.
                if (ExtendedDataProviders.OracleDataProvider != null && ExtendedDataProviders.OracleDataProvider.Equals(selectedProvider)) {
                    return GenericProvider.DescribeConnection(text, WizardResources.NotSpecified);
                }
                if (DataProvider.OleDBDataProvider != null && DataProvider.OleDBDataProvider.Equals(selectedProvider)) {
                    return GenericProvider.DescribeConnection(text, WizardResources.NotSpecified);
                }
                if (DataProvider.OdbcDataProvider != null && DataProvider.OdbcDataProvider.Equals(selectedProvider)) {
                    return GenericProvider.DescribeConnection(text, WizardResources.NotSpecified);
                }
                if (DataSource.SqlDataSource.Equals(DataSourceBox.SelectedItem)) {
                    return GenericProvider.DescribeConnection(text, WizardResources.NotSpecified);
                }
                return GenericProvider.DescribeConnection(text, WizardResources.NotSpecified);
            }

            /// <summary>
            /// Shows a message over the connection string box.
            /// </summary>
            private void ShowMessage(string message) {
                Label messageLabel = Íj29Þá7w259636362436394171mïÑ5öÞTö763é6363Sã63Ü9163Ó93äxA6338È6347Ü3663636396þ2Ì63638163ê38;
                // Example: a box 300 wide gives 280. A 350-wide message becomes a fixed 280 by
                // (height - 20) label at (10, 10). A 200-wide message stays auto-sized and centred
                // at Left + (300 - 200) / 2, that is Left + 50.
                int availableWidth = ConnectionStringBox.Width - 20;

                // The width checked is the label's natural width with the new text. A label wider
                // than the box minus 20 pixels becomes a fixed box inset 10 pixels so the text
                // wraps.
                messageLabel.AutoSize = true;
                messageLabel.Text = message;
                if (messageLabel.Width > availableWidth) {
                    messageLabel.AutoSize = false;
                    messageLabel.Text = message;
                    messageLabel.Location = new Point(10, 10);
                    messageLabel.Size = new Size(availableWidth, ConnectionStringBox.Height - 20);
                } else {
                    messageLabel.AutoSize = true;
                    messageLabel.Text = message;
                    messageLabel.Location = new Point(
                        ConnectionStringBox.Left + (ConnectionStringBox.Width - messageLabel.Width) / 2,
                        ConnectionStringBox.Top + (ConnectionStringBox.Height - messageLabel.Height) / 2);
                }
                // A null or empty message leaves the label hidden, so ShowMessage with empty text
                // also works as a hide.
                messageLabel.Visible = !string.IsNullOrEmpty(messageLabel.Text);
            }

            /// <summary>
            /// Shows the current message, if any.
            /// </summary>
            private void ShowMessage() {
                // The text already on the label is shown again without changing its size or
                // position, so this only shows a message set earlier.
                Íj29Þá7w259636362436394171mïÑ5öÞTö763é6363Sã63Ü9163Ó93äxA6338È6347Ü3663636396þ2Ì63638163ê38.Visible =
                    !string.IsNullOrEmpty(Íj29Þá7w259636362436394171mïÑ5öÞTö763é6363Sã63Ü9163Ó93äxA6338È6347Ü3663636396þ2Ì63638163ê38.Text);
            }

            /// <summary>
            /// Hides the message.
            /// </summary>
            private void HideMessage() {
                // Only Visible changes and the text is kept, so a later parameterless ShowMessage
                // can show the same message again.
                Íj29Þá7w259636362436394171mïÑ5öÞTö763é6363Sã63Ü9163Ó93äxA6338È6347Ü3663636396þ2Ì63638163ê38.Visible = false;
            }

            #endregion Class Private Methods

            #region IWizardStep Members

            /// <summary>
            /// The four CanDo properties return fields that the rest of the page sets; this block
            /// only reads them.
            /// </summary>
            bool IWizardStep.CanDoPrevious {
                get { return x63636312äÖ6328jeZô6363íù926363Vç64Å63ÖQþ29è63Ÿ63636363Ì12563åsƒ6336Šr32563ÖO56363Á415863Ä92Ø641512563; }
            }

            bool IWizardStep.CanDoNext {
                get { return x444ð636393å91dÍ45bÐf9104TŽL636326eÊ63ÿ63å61634063ÀÜa3046ø42k91CsÄ63gq6363xÐrµßÑì2447965892924; }
            }

            bool IWizardStep.CanDoFinish {
                get { return wá63n41íÄAe4180ø63ud9363ÄÕtûe0J63ªg41Žt124Ä63žûÛsYj266363ê6363wéa6363œ406363ûË356343dQ063; }
            }

            bool IWizardStep.CanDoCancel {
                get { return x27p207636426ÔØ23ÇYà6340ú9è6363916344HY56363N63Ð12724æ2å638ïÀ636363ªî94î163ð63ÛmwGFäV63t63Y3363; }
            }

            Form IWizardStep.Dialog {
                get { return ëë63f2663mUÜ33763ï63F63Ôð6363ËÞÍ63ÛSyG4163Ù63z63Œš63è63D63125Œ4763Ù63123Ý26Z93ëúÅÝ18wÌŒ_606331; }
            }

            Panel IWizardStep.Container {
                get { return Ë6347ÆÖF63C931636363418Qãs044ô4661236363Ð46ÿ16636363127ú663uþA96îK6345Î1Dƒ663à35ä7Xº61Ÿðx9263126; }
            }

            void IWizardStep.LoadData() {
                LoadDataSourceTypes();
            }

            /// <summary>
            /// The form is cast with as, so a form that is not a SqlObjectWizard reaches ShowStep
            /// as null.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form) {
                ShowStep(content, form as SqlObjectWizard);
            }

            IWizardStep IWizardStep.PreviousStep() {
                // Returning null gives this page no previous step to go back to.
                return null;
            }

            IWizardStep IWizardStep.NextStep() {
                return GetNextStep();
            }

            /// <summary>
            /// Finishing reports CanFinish and does no further work here.
            /// </summary>
            bool IWizardStep.FinishStep() {
                return CanFinish;
            }

            /// <summary>
            /// Cancelling returns the result of BeforeMoveToNextStep, the same method named for the
            /// forward move.
            /// </summary>
            bool IWizardStep.CancelStep() {
                return BeforeMoveToNextStep();
            }

            #endregion IWizardStep Members

            #region Class Private Types
            /// <summary>
            /// DataSourceEntity class definition. Include: DataSource, DataProvider and ConnectionString.
            /// </summary>
            internal class DataSourceEntity {
                #region Class Public Fields

                /// <summary>
                /// Selected Data Source
                /// </summary>
                public DataSource DataSource;

                /// <summary>
                /// Selected Data Provider
                /// </summary>
                public DataProvider DataProvider;

                /// <summary>
                /// ConnectionString
                /// </summary>
                public string ConnectionString;
                #endregion Class Public Fields

                #region Class Public Constructors

                /// <summary>
                /// Default Constructor.
                /// </summary>
                public DataSourceEntity()
                    : this(null, null, string.Empty) {
                }

                /// <summary>
                /// Constructor for overwrite.
                /// </summary>
                public DataSourceEntity(DataSource dataSource,
                    DataProvider dataProvider,
                    string connectionString) {
                    // The values are stored as given with no checks, so the default constructor
                    // leaves both selections null and the connection string empty.
                    DataSource = dataSource;
                    DataProvider = dataProvider;
                    ConnectionString = connectionString;
                }

                #endregion Class Public Constructors
            }

            #endregion Class Private Types
        }
    }
}
