namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    using System.Windows.Forms;

    internal partial class ConnectionWizard
    {
        /// <summary>
        /// Final step of the wizard.
        /// </summary>
        private partial class FinalizingStep : IWizardStep
        {
            private static ConnectionWizard.FinalizingStep instance;
            internal System.Windows.Forms.TextBox filePathTextBox;
            private bool isProcessing = false;
            private bool initializeOnShow = false;
            private bool isInitialized = false;
            private bool finishEnabled;
            private ConnectionWizard wizard;
            private System.Windows.Forms.Panel contentPanel;
            internal string statusText = string.Empty;
            internal string resultText = string.Empty;

            /// <summary>
            /// Initializes a new instance of the <see cref="FinalizingStep" /> class.
            /// </summary>
            private FinalizingStep()
            {
            }

            /// <summary>
            /// Gets the single instance of this step.
            /// </summary>
            internal static ConnectionWizard.FinalizingStep Instance
            {
                get
                {
                    // The instance is created lazily on first access without locking, so it is
                    // meant to be read from the UI thread only.
                    if (instance == null)
                    {
                        instance = new ConnectionWizard.FinalizingStep();
                    }
                    return instance;
                }
            }

            #region Public properties

            /// <summary>
            /// Gets the entered file path, or an empty string.
            /// </summary>
            internal string FilePath
            {
                get
                {
                    // A missing text box and an empty entry both give an empty string, so callers
                    // never receive null.
                    if (this.filePathTextBox != null && !string.IsNullOrEmpty(this.filePathTextBox.Text))
                    {
                        return this.filePathTextBox.Text;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether finishing the wizard is enabled.
            /// </summary>
            internal bool FinishEnabled
            {
                get
                {
                    return this.finishEnabled;
                }

                set
                {
                    // Only a real change is stored and pushed to the finish button, so setting the
                    // same value again leaves the button alone.
                    if (this.finishEnabled != value)
                    {
                        this.finishEnabled = value;

                        // Without a wizard the value is still stored, but no button is touched;
                        // CanFinish reads this stored value.
                        if (this.wizard != null)
                        {
                            this.wizard.finishButton.Enabled = value;
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the wizard this step belongs to.
            /// </summary>
            internal ConnectionWizard Wizard
            {
                get { return this.wizard; }
            }

            #endregion

            #region IWizardStep members

            /// <summary>
            /// Gets the content of this step.
            /// </summary>
            /// <value>The content.</value>
            internal System.Windows.Forms.Panel Content
            {
                get { return this.contentPanel; }
            }

            /// <summary>
            /// Gets a value indicating whether it is allowed to leave the current wizard step.
            /// </summary>
            internal bool CanLeave
            {
                // Leaving this step is always refused, whatever its state.
                get { return false; }
            }

            /// <summary>
            /// Gets a value indicating whether the wizard can be finished from this step.
            /// </summary>
            internal bool CanFinish
            {
                // Finishing needs both the enabled flag and no processing in progress; either one
                // alone blocks it.
                get { return !this.isProcessing && this.finishEnabled; }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is the last step of the wizard.
            /// </summary>
            /// <value><c>true</c> if this instance is last; otherwise, <c>false</c>.</value>
            internal bool IsLast
            {
                // This step never reports itself as last, even though it is the final step.
                get { return false; }
            }

            /// <summary>
            /// Gets a value indicating whether this step is completed.
            /// </summary>
            /// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
            internal bool IsCompleted
            {
                // This step always counts as completed, so completion never depends on its input.
                get { return true; }
            }

            /// <summary>
            /// Called when the page is initialized.
            /// </summary>
            internal void OnInitialize()
            {
                // Preparation runs only when initializeOnShow is set and at most once per
                // instance; because the instance is shared, a later wizard run reuses the same
                // flags and never prepares again.
                if (this.initializeOnShow && !this.isInitialized)
                {
                    // The flag is set only after Prepare returns, so if Prepare throws, the next
                    // call tries again.
                    this.Prepare();
                    this.isInitialized = true;
                }
            }

            #endregion
        }
    }
}
