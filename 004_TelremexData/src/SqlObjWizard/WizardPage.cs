/*
 * Two steps of the SQL object wizard are nested here as partial classes of SqlObjectWizard, and
 * both talk to the wizard through IWizardStep members that forward to their own internal
 * properties and methods. ModelSourcePage reacts to its two radio buttons: it shows the matching
 * description text, highlights the checked button and enables or disables the wizard's Previous,
 * Next, Finish and Cancel buttons. WizardPage is a single shared instance, created on first use of
 * Instance. Its loading and selection flags decide whether Next is allowed. ConfirmConnectivity
 * loads FinalizeStep's data once, after a selection has been visited.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Microsoft.Data.ConnectionUI;

namespace Telremex.Data.SqlObjWizard
{
    internal partial class SqlObjectWizard : WizardBase
    {
        /// <summary>
        /// The wizard step for choosing how the database model is created
        /// </summary>
        private partial class ModelSourcePage : IWizardStep
        {
            /// <summary>
            /// Shown in DescriptionLabel by ModelOption_CheckedChanged when the matching radio
            /// button raises the event.
            /// </summary>
            internal const string FromDatabaseDescription = "Add the object from a database. Selected database objects are used as information base to generate data classes. The wizard also lets you specify the database connection, database objects and data classes.";
            internal const string EmptyModelDescription = "Create empty database model to add objects later. Data classess can be added later after adding database objects.";

            internal RadioButton FromDatabaseButton;
            internal RadioButton EmptyModelButton;
            internal Label DescriptionLabel;
            /// <summary>
            /// May be null, so every button update below checks it first and otherwise changes only
            /// the label text.
            /// </summary>
            private SqlObjectWizard wizard;

            /// <summary>
            /// Determines whether a step can move to the previous step
            /// </summary>
            internal bool CanMovePrevious { get; }

            /// <summary>
            /// Determines whether a step can move to the next step
            /// </summary>
            internal bool CanMoveNext { get; }

            internal bool CanFinish { get; }

            internal bool CanCancel { get; }

            internal SqlObjectWizard Wizard { get; }

            internal Panel Container { get; }

            static ModelSourcePage()
            {
            }

            /// <summary>
            /// Updates the description and the wizard buttons for the selected option
            /// </summary>
            /// <param name="sender">The source of the event</param>
            /// <param name="e">Event data</param>
            private void ModelOption_CheckedChanged(object sender, EventArgs e)
            {
                // The branch is chosen by which button sent the event, not by its Checked state.
                if(sender == FromDatabaseButton)
                {
                    DescriptionLabel.Text = FromDatabaseDescription;
                    if(wizard != null)
                    {
                        // The chained assignment gives both buttons the same value: choosing a
                        // model from a database turns Previous and Finish off and Next and Cancel
                        // on.
                        wizard.btnPrevious.Enabled = wizard.btnFinish.Enabled = false;
                        wizard.btnNext.Enabled = wizard.btnCancel.Enabled = true;
                        return;
                    }
                }
                else if(sender == EmptyModelButton)
                {
                    DescriptionLabel.Text = EmptyModelDescription;
                    if(wizard != null)
                    {
                        // For an empty model the wizard can end here, so Finish and Cancel are on
                        // and Previous and Next are off.
                        wizard.btnPrevious.Enabled = wizard.btnNext.Enabled = false;
                        wizard.btnFinish.Enabled = wizard.btnCancel.Enabled = true;
                    }
                }
            }

            /// <summary>
            /// Highlights the checked option
            /// </summary>
            /// <param name="sender">The source of the event</param>
            /// <param name="e">Event data</param>
            private void RadioButton_CheckedChanged(object sender, EventArgs e)
            {
                // The as cast gives null for any sender that is not a RadioButton, and then
                // nothing changes.
                RadioButton button = sender as RadioButton;
                if(button != null)
                {
                    if(button.Checked)
                    {
                        // A checked button gets a black background with the selected-text color;
                        // an unchecked one goes back to the system window colors below.
                        button.BackColor = Color.Black;
                        button.ForeColor = WizardColors.Current.SelectedText;
                        return;
                    }
                    button.BackColor = SystemColors.Window;
                    button.ForeColor = SystemColors.WindowText;
                }
            }

            #region Implementation of IWizardStep
            /// <summary>
            /// These explicit members only forward to the internal properties and methods, so code
            /// holding an IWizardStep sees the same values as code holding the page.
            /// </summary>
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

            /// <summary>
            /// The wizard is handed out typed as a Form.
            /// </summary>
            Form IWizardStep.Dialog
            {
                get { return Wizard; }
            }

            Panel IWizardStep.Container
            {
                get { return Container; }
            }

            /// <summary>
            /// When the form is not a SqlObjectWizard, the as cast passes null on to
            /// InitializeComponent.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                InitializeComponent(content, form as SqlObjectWizard);
            }

            /// <summary>
            /// This always returns null, so the step has no step before it.
            /// </summary>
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
                return FinishWizard();
            }

            bool IWizardStep.CancelStep()
            {
                return ConfirmCancel();
            }
            #endregion
        }

        /// <summary>
        /// The wizard step for connecting the database
        /// </summary>
        private partial class WizardPage : IWizardStep
        {
            /// <summary>
            /// Name of ConnectionTest bound member
            /// </summary>
            private const string boundConnectionTest = "ConnectionTest";
            /// <summary>
            /// Name of ConnectionTestSucceeded event handler
            /// </summary>
            private const string boundTestSucceeded = "ConnectionTestSucceeded";
            /// <summary>
            /// Name of ConnectionTestFailed event handler
            /// </summary>
            private const string boundTestFailed = "ConnectionTestFailed";

            /// <summary>
            /// Backing field for Instance; because it is static, every caller shares one page and
            /// the flags it holds.
            /// </summary>
            private static WizardPage instance;

            internal Label DataSourceLabel;
            internal Label ProviderLabel;
            internal Label ConnectionStringLabel;
            internal Label NameLabel;
            internal IWizardStep NextPage;
            /// <summary>
            /// While true, CanMoveNext is false whatever the selection.
            /// </summary>
            private bool isLoading;
            /// <summary>
            /// Together with stepActivated, this controls whether ConfirmConnectivity loads the
            /// final step's data.
            /// </summary>
            private bool selectedVisited;
            private bool stepActivated;
            /// <summary>
            /// Backs both SelectConnection and CanMoveNext.
            /// </summary>
            private bool selectedExist;
            private SqlObjectWizard wizard;
            private Panel panel;
            /// <summary>
            /// List containing SQL Server Instances
            /// </summary>
            private List<DataSource> dataSourceList;
            /// <summary>
            /// data source providers array
            /// </summary>
            private DataProvider[] dataProviders;

            /// <summary>
            /// Instance of this step
            /// </summary>
            internal static WizardPage Instance
            {
                get
                {
                    // The page is created the first time Instance is read and reused after that.
                    if(WizardPage.instance == null)
                        WizardPage.instance = new WizardPage();
                    return WizardPage.instance;
                }
            }

            /// <summary>
            /// Determines whether a step can move to the previous step
            /// </summary>
            internal bool CanMovePrevious
            {
                // Always false: this step never allows going back.
                get { return false; }
            }

            /// <summary>
            /// Determines whether a step can move to the next step
            /// </summary>
            internal bool CanMoveNext
            {
                // Next is allowed only when nothing is loading and a connection is selected, for
                // example isLoading false and selectedExist true gives true, while any load in
                // progress gives false.
                get { return !isLoading && selectedExist; }
            }

            internal bool CanFinish
            {
                get { return false; }
            }

            internal bool CanCancel
            {
                get { return true; }
            }

            internal SqlObjectWizard Wizard
            {
                get { return wizard; }
            }

            internal Panel Container
            {
                get { return panel; }
            }

            /// <summary>
            /// Data connection string
            /// </summary>
            internal string CurrentDataConnection
            {
                get
                {
                    // A null box or empty text gives string.Empty, so callers never receive null
                    // from this property.
                    if(ConnectionStringBox != null &&
                        !string.IsNullOrEmpty(ConnectionStringBox.Text))
                        return ConnectionStringBox.Text;
                    return string.Empty;
                }
            }

            /// <summary>
            /// Enable/Disable options for opening exiting file
            /// </summary>
            internal bool SelectConnection
            {
                get { return selectedExist; }
                set
                {
                    // The Next button is touched only when the value really changes, so setting
                    // the same value twice leaves the button as it is.
                    if(selectedExist != value)
                    {
                        selectedExist = value;
                        // Setting the flag before this check means the page state is updated even
                        // when no wizard is attached yet.
                        if(wizard != null)
                            wizard.btnNext.Enabled = value;
                    }
                }
            }

            /// <summary>
            /// Both start as empty strings rather than null.
            /// </summary>
            internal string SelectedProvider = string.Empty;
            internal string selectedConnection = string.Empty;

            /// <summary>
            /// Private, so the page can only be obtained through Instance.
            /// </summary>
            private WizardPage()
            {
            }

            internal void ConfirmConnectivity()
            {
                // The load runs only after the selection has been visited and only while
                // stepActivated is still false; the flag is set right after, so repeated calls
                // skip the load.
                if(selectedVisited && !stepActivated)
                {
                    FinalizeStep.Instance.LoadStepData();
                    stepActivated = true;
                }
            }
        }
    }
}
