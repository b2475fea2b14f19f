/*
 * Shows a trial-limit page inside the download wizard. It builds three labels in the wizard's
 * content panel, fills them from the trial usage check, and enables the dialog's Next button only
 * when that check passes. InitializeComponent must run before LoadData, because LoadData does
 * nothing until the labels exist and the initialized flag is set. The explicit IWizardStep members
 * just forward to the internal members of the same purpose.
 */
using System;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    partial class DownloadWizardDialog
    {
        private class ExecutionCountCheck : IWizardStep
        {
            internal System.Windows.Forms.Label userRightLabel;
            internal System.Windows.Forms.Label executionNoLabel;
            internal System.Windows.Forms.Label infoLabel;
            private DownloadWizardDialog dialog;
            private Panel container;
            /// <summary>
            /// Set at the end of the first complete InitializeComponent call. It gates both label
            /// creation there and all work in LoadData.
            /// </summary>
            private bool initialized;
            /// <summary>
            /// Result of the last trial check in LoadData. It is mirrored onto the dialog's Next
            /// button.
            /// </summary>
            private bool canExecute;

            private ExecutionCountCheck()
            {
            }

            internal bool CanDoPrevious
            {
                get { return false; }
            }

            internal bool CanDoNext
            {
                get { return false; }
            }

            internal bool CanDoFinish
            {
                get { return false; }
            }

            internal bool CanDoCancel
            {
                get { return false; }
            }

            internal DownloadWizardDialog Dialog { get; }

            internal Panel Container { get; }

            /// <summary>
            /// Before InitializeComponent has run, the labels are still null, so the whole body is
            /// skipped and the Next button is left as it was.
            /// </summary>
            internal void LoadData()
            {
                if (initialized)
                {
                    // Each call re-runs the check, so the page reflects the current usage count
                    // every time the step is shown.
                    canExecute = Telremex.Data.VSPEditor.TrialLimit.CheckTrial(false);
                    if (canExecute)
                    {
                        userRightLabel.Location = new System.Drawing.Point(0, 20);
                        userRightLabel.Text = "You have right to use this software maximum ten (10) executions.";
                        userRightLabel.Visible = true;
                        executionNoLabel.Location = new System.Drawing.Point(0, 50);
                        executionNoLabel.Text = "Execution Number " + Telremex.Data.VSPEditor.TrialLimit.UsageCount;
                        infoLabel.Location = new System.Drawing.Point(0, 100);
                    }
                    else
                    {
                        // When the check fails, the rights line is hidden and the count label
                        // carries the over-limit message instead.
                        userRightLabel.Text = string.Empty;
                        userRightLabel.Visible = false;
                        executionNoLabel.Location = new System.Drawing.Point(0, 50);
                        executionNoLabel.Text = "The executions has over the limit.";
                        infoLabel.Location = new System.Drawing.Point(0, 100);
                    }
                    // dialog is null only if InitializeComponent never stored a form.
                    if (dialog != null)
                    {
                        dialog.nextButton.Enabled = canExecute;
                    }
                }
            }

            /// <summary>
            /// Does nothing if either argument is null. The labels are created on the first call
            /// only; later calls re-add the same instances after clearing the panel. Layout is
            /// suspended on both panel and dialog while controls change, then resumed and
            /// performed.
            /// </summary>
            internal void InitializeComponent(Panel content, DownloadWizardDialog form)
            {
                if (content == null ||
                    form == null)
                {
                    return;
                }
                if (dialog != form)
                {
                    dialog = form;
                }
                if (container != content)
                {
                    container = content;
                }

                container.Controls.Clear();
                container.SuspendLayout();
                dialog.SuspendLayout();
                dialog.titleLabel.Text = "Trial Edition Limitation";
                if (!initialized)
                {
                    this.userRightLabel = new System.Windows.Forms.Label();
                    this.executionNoLabel = new System.Windows.Forms.Label();
                    this.infoLabel = new System.Windows.Forms.Label();

                    // 
                    // lblUserRight
                    // 
                    this.userRightLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
                    this.userRightLabel.AutoSize = true;
                    this.userRightLabel.AutoEllipsis = true;
                    this.userRightLabel.Location = new System.Drawing.Point(0, 20);
                    this.userRightLabel.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 13.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                    this.userRightLabel.Name = "lblUserRight";
                    this.userRightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    this.userRightLabel.Text = string.Empty;
                    // 
                    // lblExecutionNo
                    // 
                    this.executionNoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
                    this.executionNoLabel.AutoSize = true;
                    this.executionNoLabel.AutoEllipsis = true;
                    this.executionNoLabel.Location = new System.Drawing.Point(0, 50);
                    this.executionNoLabel.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 24.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                    this.executionNoLabel.Name = "lblExecutionNo";
                    this.executionNoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    this.executionNoLabel.Text = string.Empty;
                    // 
                    // lblInfo
                    // 
                    this.infoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
                    this.infoLabel.AutoSize = true;
                    this.infoLabel.AutoEllipsis = true;
                    this.infoLabel.Location = new System.Drawing.Point(0, 100);
                    this.infoLabel.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 13.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                    this.infoLabel.Name = "lblInfo";
                    this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    this.infoLabel.Text = "Buy commercial edition for your convenience." + Environment.NewLine +
                      "Please contact sales@vendor.example for more information.";
                }
                container.Controls.Add(this.userRightLabel);
                container.Controls.Add(this.executionNoLabel);
                container.Controls.Add(this.infoLabel);
                container.ResumeLayout(false);
                container.PerformLayout();

                dialog.ResumeLayout(false);
                dialog.PerformLayout();
                initialized = true;
            }

            internal IWizardStep GetNextStep()
            {
                if (CanDoNext)
                    return DownloadWizardDialog.WizardSteps.RegistrationStep;

                return null;
            }

            /// <summary>
            /// Always reports success, so finishing this step never blocks the wizard.
            /// </summary>
            internal bool FinishStep()
            {
                return true;
            }

            internal bool CancelStep()
            {
                return true;
            }

            bool IWizardStep.CanDoPrevious
            {
                get { return this.CanDoPrevious; }
            }

            bool IWizardStep.CanDoNext
            {
                get { return this.CanDoNext; }
            }

            bool IWizardStep.CanDoFinish
            {
                get { return this.CanDoFinish; }
            }

            bool IWizardStep.CanDoCancel
            {
                get { return this.CanDoCancel; }
            }

            Form IWizardStep.Dialog
            {
                get { return this.Dialog; }
            }

            Panel IWizardStep.Container
            {
                get { return this.Container; }
            }

            void IWizardStep.LoadData()
            {
                this.LoadData();
            }

            /// <summary>
            /// The `as` cast turns any form that is not a DownloadWizardDialog into null, which
            /// makes the internal call return without doing anything.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                this.InitializeComponent(content, form as DownloadWizardDialog);
            }

            /// <summary>
            /// Returns null, so there is no step before this one.
            /// </summary>
            IWizardStep IWizardStep.PreviousStep()
            {
                return null;
            }

            IWizardStep IWizardStep.NextStep()
            {
                return this.GetNextStep();
            }

            bool IWizardStep.FinishStep()
            {
                return this.FinishStep();
            }

            bool IWizardStep.CancelStep()
            {
                return this.CancelStep();
            }
        }
    }
}
