/*
 * Builds and tests the connection for this wizard step and reports the result. GetConnectionString
 * makes a connection string from the server text box and the selected provider or data source.
 * TestConnection opens a throwaway connection with that string and records the server and database
 * names in shared fields. The _IsTesting flag is raised while a test runs. ShowMessage places
 * status text over the server text box, and the explicit IWizardStep members expose navigation
 * flags and hand Next, Finish and Cancel to the Select_ methods.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Data.ConnectionUI;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.DbProviders;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    internal partial class ConnectionWizard
    {
        private partial class WizardStep : IWizardStep
        {
            /// <summary>
            /// Returns true only when a connection of the provider's type opens with the given
            /// string. It returns false when the provider is null, the string is empty, the type is
            /// not a DbConnection, or opening or reading the connection fails.
            /// </summary>
            private bool TestConnection(DataSource dataSource, DataProvider dataProvider, string connectionString)
            {
                bool success = false;
                // The outer finally clears _IsTesting even if ReportProgress or Activator throws,
                // because those calls sit outside the inner catch.
                this._IsTesting = true;
                try
                {
                    this._BackgroundWorker.ReportProgress(0, "Re-test connection string, please wait...");
                    if (dataProvider != null && !string.IsNullOrEmpty(connectionString))
                    {
                        // The as cast yields null when the provider's type does not derive from
                        // DbConnection, so the test returns false without trying to connect.
                        DbConnection connection = Activator.CreateInstance(dataProvider.TargetConnectionType) as DbConnection;
                        if (connection != null)
                        {
                            try
                            {
                                connection.ConnectionString = connectionString;
                                // A newly created connection is Closed, so this normally opens it;
                                // the check avoids calling Open twice.
                                if (connection.State == ConnectionState.Closed)
                                {
                                    connection.Open();
                                }
                                this._ServerName = connection.DataSource;
                                // The providers are compared by reference. FileProvider always
                                // reads the database name from the connection string.
                                // FileSourceProvider does so only when paired with FileDataSource;
                                // every other case uses connection.Database.
                                if ((object)dataProvider == (object)KnownDataProviders.FileProvider
                                    || ((object)dataSource == (object)KnownDataSources.FileDataSource && (object)dataProvider == (object)KnownDataProviders.FileSourceProvider))
                                {
                                    this._DatabaseName = FileConnection.GetDatabaseName(connectionString);
                                }
                                else
                                {
                                    this._DatabaseName = connection.Database;
                                }
                                success = true;
                            }
                            catch
                            {
                                // Every exception from setting, opening or reading the connection
                                // becomes a plain false, and its message is discarded.
                                success = false;
                            }
                            finally
                            {
                                // The connection only probes the string and is disposed whether or
                                // not the test succeeded.
                                connection.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    this._IsTesting = false;
                }
                return success;
            }

            /// <summary>
            /// An empty server name yields an empty string, which TestConnection treats as a failed
            /// test. Providers are checked in order: SQL, client, file, network. Providers that are
            /// not set are skipped so that Equals is never called on null.
            /// </summary>
            private string GetConnectionString()
            {
                if (string.IsNullOrEmpty(this.txtServerName.Text))
                {
                    return string.Empty;
                }

                object selectedProvider = this.cmbDataProvider.SelectedItem;
                if (DataProvider.SqlDataProvider.Equals(selectedProvider))
                {
                    return SqlServerConnection.BuildConnectionString(this.txtServerName.Text, this._CreateStationForm.Databases);
                }
                if (KnownDataProviders.ClientProvider != null && KnownDataProviders.ClientProvider.Equals(selectedProvider))
                {
                    return ClientConnection.BuildConnectionString(this.txtServerName.Text, this._CreateStationForm.Databases);
                }
                if (KnownDataProviders.FileProvider != null && KnownDataProviders.FileProvider.Equals(selectedProvider))
                {
                    return FileConnection.BuildConnectionString(this.txtServerName.Text, this._CreateStationForm.Databases);
                }
                if (KnownDataProviders.NetworkProvider != null && KnownDataProviders.NetworkProvider.Equals(selectedProvider))
                {
                    return NetworkConnection.BuildConnectionString(this.txtServerName.Text, this._CreateStationForm.Databases);
                }
                // When no provider matches, the data source decides: the SQL source uses the SQL
                // Server builder, and anything else falls through to the file builder.
                if (DataSource.SqlDataSource.Equals(this.cmbDataSource.SelectedItem))
                {
                    return SqlServerConnection.BuildConnectionString(this.txtServerName.Text, this._CreateStationForm.Databases);
                }
                return FileConnection.BuildConnectionString(this.txtServerName.Text, this._CreateStationForm.Databases);
            }

            /// <summary>
            /// When the text is wider than the server box minus 20, the label is fixed at (10,10),
            /// sized to the box minus 20 each way. For example, a 300x100 box gets a 280x80 label.
            /// Otherwise the label keeps its auto size and is centred over the box.
            /// </summary>
            private void ShowMessage(string message)
            {
                // AutoSize is switched on before setting Text so that Width reflects the message's
                // natural width for the comparison.
                this.lblMessage.AutoSize = true;
                this.lblMessage.Text = message;
                if (this.lblMessage.Width > this.txtServerName.Width - 20)
                {
                    int left = 10;
                    int top = 10;
                    int width = this.txtServerName.Width - 20;
                    int height = this.txtServerName.Height - 20;
                    this.lblMessage.AutoSize = false;
                    this.lblMessage.Text = message;
                    this.lblMessage.Location = new Point(left, top);
                    this.lblMessage.Size = new Size(width, height);
                }
                else
                {
                    this.lblMessage.AutoSize = true;
                    this.lblMessage.Text = message;
                    // For a box at left 50, top 40, size 300x100 and a 200x15 label, integer
                    // division gives left 100 and top 82.
                    int left = this.txtServerName.Left + (this.txtServerName.Width - this.lblMessage.Width) / 2;
                    int top = this.txtServerName.Top + (this.txtServerName.Height - this.lblMessage.Height) / 2;
                    this.lblMessage.Location = new Point(left, top);
                }
                this.lblMessage.Visible = !string.IsNullOrEmpty(this.lblMessage.Text);
            }

            /// <summary>
            /// Shows the previous message again without recomputing its layout, and stays hidden if
            /// there is no text.
            /// </summary>
            private void ShowMessage()
            {
                this.lblMessage.Visible = !string.IsNullOrEmpty(this.lblMessage.Text);
            }

            private void HideMessage()
            {
                this.lblMessage.Visible = false;
            }

            /// <summary>
            /// The CanDo flags are plain backing fields that the wizard reads to enable its
            /// buttons.
            /// </summary>
            bool IWizardStep.CanDoPrevious
            {
                get
                {
                    return this._CanDoPrevious;

                }
            }

            bool IWizardStep.CanDoNext
            {
                get
                {
                    return this._CanDoNext;
                }
            }

            bool IWizardStep.CanDoFinish
            {
                get
                {
                    return this._CanDoFinish;
                }
            }

            bool IWizardStep.CanDoCancel
            {
                get
                {
                    return this._CanDoCancel;
                }
            }

            Form IWizardStep.Dialog
            {
                get
                {
                    return this._CreateStationForm;
                }
            }

            Panel IWizardStep.Container
            {
                get
                {
                    return this.panel1;
                }
            }

            void IWizardStep.LoadData()
            {
                this.GetServerType();
            }

            /// <summary>
            /// The as cast passes null when the form is not a ConnectionWizard.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                this.InitializeComponent(content, form as ConnectionWizard);
            }

            /// <summary>
            /// Returns null, so this step never offers a way back.
            /// </summary>
            IWizardStep IWizardStep.PreviousStep()
            {
                return null;
            }

            IWizardStep IWizardStep.NextStep()
            {
                return this.Select_Next();
            }

            bool IWizardStep.FinishStep()
            {
                return this.Select_Finish();
            }

            bool IWizardStep.CancelStep()
            {
                return this.Select_Cancel();
            }

            #region Data binding

            /// <summary>
            /// Groups a data source, a provider and a message. The parameterless constructor leaves
            /// _SystemMessage empty, while the other constructor stores whatever it is given, null
            /// included.
            /// </summary>
            private class CreateData
            {
                public DataSource _DataSource;
                public DataProvider _DataProvider;
                public string _SystemMessage = string.Empty;

                public CreateData()
                {
                }

                public CreateData(DataSource dataSource, DataProvider dataProvider, string systemMessage)
                {
                    this._DataSource = dataSource;
                    this._DataProvider = dataProvider;
                    this._SystemMessage = systemMessage;
                }
            }

            #endregion
        }
    }
}
