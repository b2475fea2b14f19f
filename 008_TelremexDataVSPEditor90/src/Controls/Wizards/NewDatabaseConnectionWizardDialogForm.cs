/*
 * Holds the state and wizard-step properties for the connection step of the
 * new-database-connection dialog, nested inside that form. One lazily created instance is reached
 * through Instance, and its panel and input controls are exposed to the owner form. Finishing is
 * allowed only when the entered connection has been tested and no test is running. Setting
 * InputConnectionTested also switches the owner's finish button. Data sources and providers are
 * loaded at most once, and only after the step is marked initialized.
 */
using Telremex.Data.VSPEditor.Controls;
using Microsoft.Data.ConnectionUI;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class NewDatabaseConnectionWizardDialogForm
	{
        private partial class ConnectionStep : IWizardStep
		{
            /// <summary>
            /// The name of the test connection object.
            /// </summary>
            private const string TEST_CONNECTION = "ConnectionTest";
            /// <summary>
            /// The key of the message shown when the connection test succeeds.
            /// </summary>
            private const string TEST_CONNECTION_SUCCEEDED = "ConnectionTestSucceeded";
            /// <summary>
            /// The key of the message shown when the connection test fails.
            /// </summary>
            private const string TEST_CONNECTION_FAILED = "ConnectionTestFailed";

            /// <summary>
            /// Backing store for Instance: it is created on the first access and reused for every
            /// later one.
            /// </summary>
            private static ConnectionStep instance;

            internal System.Windows.Forms.Label lblDataSourcePrompt;
            internal System.Windows.Forms.ComboBox cboDataSource;
            internal System.Windows.Forms.ComboBox cboDataProvider;
            internal System.Windows.Forms.Label lblDataProviderPrompt;
            internal System.Windows.Forms.Label lblServerPrompt;
            internal System.Windows.Forms.TextBox txtServer;
            internal System.Windows.Forms.Button btnBrowse;
            internal System.Windows.Forms.CheckBox chkUseWindowsAuthentication;
            internal System.Windows.Forms.TextBox txtUserName;
            internal System.Windows.Forms.CheckBox chkSavePassword;
            internal System.Windows.Forms.Label lblWarning;
            internal DataSource selectedDataSource;
            internal DataProvider selectedDataProvider;
            /// <summary>
            /// True while a connection test is running; CanFinish reports false for that whole
            /// time.
            /// </summary>
            private bool isTesting;
            /// <summary>
            /// Gates loading in EnsureSourcesAndProvidersLoaded, which does nothing until this flag
            /// is true.
            /// </summary>
            private bool isInitialized;
            /// <summary>
            /// Set after the first successful load so that later calls skip loading again.
            /// </summary>
            private bool sourcesLoaded;
            /// <summary>
            /// Backing field for InputConnectionTested, which CanFinish also reads directly.
            /// </summary>
            private bool inputConnectionTested;
            /// <summary>
            /// Form whose finish button the InputConnectionTested setter updates; while this is
            /// null, the setter only stores the value.
            /// </summary>
            private NewDatabaseConnectionWizardDialogForm owner;
            /// <summary>
            /// The controls which collect the information of the new database connection will be displayed in this panel.
            /// </summary>
            private System.Windows.Forms.Panel pnlConnection;
            private System.Windows.Forms.ToolTip TTipConnection;
            private System.ComponentModel.BackgroundWorker bgwConnection;
            private List<DataSource> dataSources = null;
            private DataProvider[] dataProviders = null;

            internal static ConnectionStep Instance
            {
                get
                {
                    // Example: the first call finds null and builds the step, and a second call
                    // returns that same object.
                    if (instance == null)
                    {
                        instance = new ConnectionStep();
                    }
                    return instance;
                }
            }

            internal bool IsNextEnabled
            {
                get
                {
                    // Moving forward is never offered from this step, and IsPreviousEnabled
                    // likewise never allows going back.
                    return false;
                }
            }

            internal bool CanFinish
            {
                get
                {
                    // Example: with the input tested but a test still running, this gives true &&
                    // false, which is false.
                    return !isTesting && inputConnectionTested;
                }
            }

            internal bool IsPreviousEnabled
            {
                get
                {
                    return false;
                }
            }

            internal bool CanSwitchStep
            {
                get
                {
                    return true;
                }
            }

            internal NewDatabaseConnectionWizardDialogForm Owner
            {
                get
                {
                    return owner;
                }
            }

            internal Panel Control
            {
                get
                {
                    return pnlConnection;
                }
            }

            internal string PreviewMessage
            {
                get
                {
                    // The null check covers a text box that has not been created yet. Empty text
                    // also falls through to an empty string.
                    if (txtServer != null && !string.IsNullOrEmpty(txtServer.Text))
                    {
                        return txtServer.Text;
                    }
                    return string.Empty;
                }
            }

            internal bool InputConnectionTested
            {
                get
                {
                    return inputConnectionTested;
                }
                set
                {
                    // Only an actual change touches the finish button, so assigning the same value
                    // twice leaves the button as it is.
                    if (inputConnectionTested != value)
                    {
                        inputConnectionTested = value;
                        if (owner != null)
                        {
                            // The button follows the flag: true enables finishing and false
                            // disables it.
                            owner.finishButton.Enabled = value;
                        }
                    }
                }
            }

            internal string InputServer = string.Empty;
            internal string InputUserID = string.Empty;

            /// <summary>
            /// Private, so instances can only be obtained through Instance.
            /// </summary>
            private ConnectionStep()
            {
            }

            internal void EnsureSourcesAndProvidersLoaded()
            {
                // Example: if isInitialized is still false, nothing loads and sourcesLoaded stays
                // false, so a later call after initialization can still load.
                if (isInitialized && !sourcesLoaded)
                {
                    LoadSourcesAndProviders();
                    // The flag is set only after loading returns, so if LoadSourcesAndProviders
                    // throws, the next call tries again.
                    sourcesLoaded = true;
                }
            }
        }
    }
}
