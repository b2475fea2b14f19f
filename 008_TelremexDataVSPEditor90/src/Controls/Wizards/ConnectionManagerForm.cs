/*
 * A trial-edition wizard step, nested in ConnectionManagerForm, fills a panel with three labels
 * about the execution limit and enables or disables the owning form's Next button. Through
 * IWizardStep, InitializeComponent forwards to InitializeControls, which stores the panel and
 * form, builds the labels once and attaches them. LoadData forwards to GetUserRight, which sets
 * label text and positions from LicenseGuard. GetUserRight does nothing until InitializeControls
 * has finished at least once and set ConnectionCreated. The remaining interface members forward to
 * internal methods or to the Allow* properties.
 */
namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing.Design;

    using Telremex.Data.VSPEditor90;
    using Telremex.Data.VSPEditor.Controls;

    internal partial class ConnectionManagerForm
    {

        #region Step definitions

        private class ConnectionStep : IWizardStep
        {

            internal ConnectionStep()
            {
            }

            internal Panel ContentPanel
            {
                get { return this.contentPanel; }
            }

            /// <summary>
            /// The ConnectionCreated guard matters because the labels are still null before
            /// InitializeControls has run. Skipping the body then avoids dereferencing them.
            /// </summary>
            internal void GetUserRight()
            {
                if (this.ConnectionCreated)
                {
                    // CanContinue copies LicenseGuard.IsTrialExpired and drives both branches
                    // below and the Next button. When it is true, the user-right line and the
                    // counter from LicenseGuard.lastCounterValue are shown. When it is false, the
                    // user-right label is hidden and the counter label shows a limit message
                    // instead.
                    this.CanContinue = LicenseGuard.IsTrialExpired;
                    if (this.CanContinue)
                    {
                        // Positions are reapplied on every call: y 20 for the user-right label, 50
                        // for the counter and 100 for the info text, matching the layout set at
                        // creation.
                        this.lblUserRight.Location = new System.Drawing.Point(0, 20);
                        this.lblUserRight.Text = "You have right to use this software maximum ten (10) executions.";
                        this.lblUserRight.Visible = true;
                        this.lblExecutionNo.Location = new System.Drawing.Point(0, 50);
                        this.lblExecutionNo.Text = String.Format("Execution Number {0}", LicenseGuard.lastCounterValue);
                        this.lblInfo.Location = new System.Drawing.Point(0, 100);
                    }
                    else
                    {
                        this.lblUserRight.Text = String.Empty;
                        this.lblUserRight.Visible = false;
                        this.lblExecutionNo.Location = new System.Drawing.Point(0, 50);
                        this.lblExecutionNo.Text = "The executions has over the limit.";
                        this.lblInfo.Location = new System.Drawing.Point(0, 100);
                    }
                    // This keeps the form's Next button in step with CanContinue, so it is enabled
                    // only when CanContinue is true.
                    if (this.ownerForm != null)
                    {
                        this.ownerForm.btnNext.Enabled = this.CanContinue;
                    }
                }
            }

            /// <summary>
            /// If either argument is null, the method returns with nothing changed. This happens
            /// when IWizardStep.InitializeComponent receives a form that is not a
            /// ConnectionManagerForm. Otherwise it adopts the given form and panel, replacing any
            /// earlier ones.
            /// </summary>
            internal void InitializeControls(Panel container, ConnectionManagerForm form)
            {
                if (container == null || form == null)
                {
                    return;
                }
                if (this.ownerForm != form)
                {
                    this.ownerForm = form;
                }
                if (this.contentPanel != container)
                {
                    this.contentPanel = container;
                }
                // Clearing first means that running the method again does not leave duplicate
                // labels. The same label instances are added back further down.
                this.contentPanel.Controls.Clear();
                // Layout is suspended on both the panel and the form while the header and controls
                // change. PerformLayout applies everything once at the end.
                this.contentPanel.SuspendLayout();
                this.ownerForm.SuspendLayout();
                this.ownerForm.lblHeader.Text = "Trial Edition Limitation";
                // Labels are created only on the first run. Later runs reuse them and keep
                // whatever text GetUserRight last wrote.
                if (!this.ConnectionCreated)
                {
                    this.lblUserRight = new Label();
                    this.lblExecutionNo = new Label();
                    this.lblInfo = new Label();
                    this.lblUserRight.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.lblUserRight.AutoSize = true;
                    this.lblUserRight.AutoEllipsis = true;
                    this.lblUserRight.Location = new System.Drawing.Point(0, 20);
                    // Fonts use pixel units: 13 px bold for the user-right and info labels, 24 px
                    // bold for the counter label.
                    this.lblUserRight.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 13.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                    this.lblUserRight.Name = "lblUserRight";
                    this.lblUserRight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    this.lblUserRight.Text = String.Empty;
                    this.lblExecutionNo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.lblExecutionNo.AutoSize = true;
                    this.lblExecutionNo.AutoEllipsis = true;
                    this.lblExecutionNo.Location = new System.Drawing.Point(0, 50);
                    this.lblExecutionNo.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 24.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                    this.lblExecutionNo.Name = "lblExecutionNo";
                    this.lblExecutionNo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    this.lblExecutionNo.Text = String.Empty;
                    this.lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.lblInfo.AutoSize = true;
                    this.lblInfo.AutoEllipsis = true;
                    this.lblInfo.Location = new System.Drawing.Point(0, 100);
                    this.lblInfo.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 13.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                    this.lblInfo.Name = "lblInfo";
                    this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    this.lblInfo.Text = "Buy commercial edition for your convenience." +
                        Environment.NewLine +
                        "Please contact sales@vendor.example for more information.";
                }
                this.contentPanel.Controls.Add(this.lblUserRight);
                this.contentPanel.Controls.Add(this.lblExecutionNo);
                this.contentPanel.Controls.Add(this.lblInfo);
                this.contentPanel.ResumeLayout(false);
                this.contentPanel.PerformLayout();
                this.ownerForm.ResumeLayout(false);
                this.ownerForm.PerformLayout();
                // Setting this flag marks the labels as built, so later runs skip creating them
                // and GetUserRight is allowed to update them.
                this.ConnectionCreated = true;
            }

            /// <summary>
            /// Returns TreeNodePopulator.DefaultStep only when AllowNext is true, and null
            /// otherwise.
            /// </summary>
            internal IWizardStep GetNextStep()
            {
                if (this.AllowNext)
                {
                    return ConnectionManagerForm.TreeNodePopulator.DefaultStep;
                }
                return null;
            }

            internal bool ConfirmFinish()
            {
                return true;
            }

            internal bool ConfirmCancel()
            {
                return true;
            }

            #region IWizardStep Members

            /// <summary>
            /// ownerForm and contentPanel are assigned only in InitializeControls.
            /// ConnectionCreated and CanContinue are flags read by GetUserRight.
            /// </summary>
            private ConnectionManagerForm ownerForm;
            private Panel contentPanel;
            private bool ConnectionCreated;
            private bool CanContinue;

            /// <summary>
            /// These flags have private setters and are exposed to the wizard through the CanDo*
            /// members below.
            /// </summary>
            internal bool AllowPrevious { get; private set; }
            internal bool AllowNext { get; private set; }
            internal bool AllowFinish { get; private set; }
            internal bool AllowCancel { get; private set; }
            internal ConnectionManagerForm DialogForm { get; private set; }

            /// <summary>
            /// The labels stay null until the first InitializeControls run has created them.
            /// </summary>
            internal Label lblUserRight;
            internal Label lblExecutionNo;
            internal Label lblInfo;

            /// <summary>
            /// Always returns null, so navigation offers no step before this one.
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
                return this.ConfirmFinish();
            }

            bool IWizardStep.CancelStep()
            {
                return this.ConfirmCancel();
            }

            bool IWizardStep.CanDoPrevious
            {
                get { return this.AllowPrevious; }
            }

            bool IWizardStep.CanDoNext
            {
                get { return this.AllowNext; }
            }

            bool IWizardStep.CanDoFinish
            {
                get { return this.AllowFinish; }
            }

            bool IWizardStep.CanDoCancel
            {
                get { return this.AllowCancel; }
            }

            Form IWizardStep.Dialog
            {
                get { return this.DialogForm; }
            }

            Panel IWizardStep.Container
            {
                get { return this.ContentPanel; }
            }

            void IWizardStep.LoadData()
            {
                this.GetUserRight();
            }

            /// <summary>
            /// The "as" cast turns a form of any other type into null, and InitializeControls then
            /// returns early.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                this.InitializeControls(content, form as ConnectionManagerForm);
            }

            #endregion

        }

        #endregion

    }

}
