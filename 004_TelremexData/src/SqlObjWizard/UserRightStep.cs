/*
 * Shows a wizard step that reports a trial-limit check and lets the user go forward only if it
 * passes. Instance creates one shared object. InitializeComponent builds three labels the first
 * time and re-adds them to whatever panel the wizard passes in. LoadData then calls
 * TrialLimit.CheckTrial, fills the labels and sets the form's Next button to match. CanDoNext and
 * GetNextStep read the same mValid flag, and InitializeComponent must run before LoadData.
 */
namespace Telremex.Data.SqlObjWizard
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using Telremex.Data.VSPEditor.Controls;
    using Telremex.Data.VSPEditor;

    partial class SqlObjectWizard
    {
        private class UserRightStep : IWizardStep
        {
            /// <summary>
            /// Created on first access to Instance, so the labels and flags persist each time the
            /// wizard returns to this step.
            /// </summary>
            private static UserRightStep mInstance;
            internal Label lblUserRight;
            internal Label lblExecutionNo;
            internal Label lblInfo;
            private SqlObjectWizard _form;
            private Panel Form_Container;
            /// <summary>
            /// Set only at the end of InitializeComponent; it stops the labels being rebuilt and
            /// keeps LoadData from touching null labels.
            /// </summary>
            private Boolean mIsLoad;
            /// <summary>
            /// Stays false until LoadData runs, so before that CanDoNext is false and GetNextStep
            /// returns null.
            /// </summary>
            private Boolean mValid;

            internal static UserRightStep Instance
            {
                get
                {
                    if (mInstance == null)
                        mInstance = new UserRightStep();
                    return mInstance;
                }
            }

            private UserRightStep()
            {
            }

            internal void LoadData()
            {
                if (this.mIsLoad)
                {
                    // The result is stored because CanDoNext, GetNextStep and the Next button all
                    // depend on it.
                    this.mValid = TrialLimit.CheckTrial(false);
                    if (this.mValid)
                    {
                        lblUserRight.Location = new Point(0, 20);
                        lblUserRight.Text = "You have right to use this software maximum ten (10) executions.";
                        lblUserRight.Visible = true;
                        lblExecutionNo.Location = new Point(0, 50);
                        lblExecutionNo.Text = String.Format("Execution Number {0}", TrialLimit.UsageCount);
                        lblInfo.Location = new Point(0, 100);
                    }
                    else
                    {
                        // Hidden on failure so that only the limit message in lblExecutionNo
                        // shows.
                        lblUserRight.Text = String.Empty;
                        lblUserRight.Visible = false;
                        lblExecutionNo.Location = new Point(0, 50);
                        lblExecutionNo.Text = "The executions has over the limit.";
                        lblInfo.Location = new Point(0, 100);
                    }
                    if (this._form != null)
                    {
                        // btnNext follows the same validity flag as CanDoNext.
                        this._form.btnNext.Enabled = this.mValid;
                    }
                }
            }

            /// <summary>
            /// Returns without changes if either argument is null. It clears the panel before
            /// re-adding the same three label objects, so repeated calls do not stack duplicates.
            /// </summary>
            internal void InitializeComponent(Panel content, SqlObjectWizard frm)
            {
                if (content == null || frm == null)
                    return;
                if (this._form != frm)
                {
                    this._form = frm;
                }
                if (this.Form_Container != content)
                {
                    this.Form_Container = content;
                }
                this.Form_Container.Controls.Clear();
                this.Form_Container.SuspendLayout();
                this._form.SuspendLayout();
                this._form.lblHeader.Text = "Trial Edition Limitation";
                if (!this.mIsLoad)
                {
                    lblUserRight = new Label();
                    lblExecutionNo = new Label();
                    lblInfo = new Label();
                    lblUserRight.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left));
                    lblUserRight.AutoSize = true;
                    lblUserRight.AutoEllipsis = true;
                    lblUserRight.Location = new Point(0, 20);
                    lblUserRight.Font = new Font(FontFamily.GenericSansSerif, 13.0f, FontStyle.Bold, GraphicsUnit.Pixel);
                    lblUserRight.Name = "lblUserRight";
                    lblUserRight.TextAlign = ContentAlignment.MiddleLeft;
                    lblUserRight.Text = String.Empty;
                    lblExecutionNo.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left));
                    lblExecutionNo.AutoSize = true;
                    lblExecutionNo.AutoEllipsis = true;
                    lblExecutionNo.Location = new Point(0, 50);
                    lblExecutionNo.Font = new Font(FontFamily.GenericSansSerif, 24.0f, FontStyle.Bold, GraphicsUnit.Pixel);
                    lblExecutionNo.Name = "lblExecutionNo";
                    lblExecutionNo.TextAlign = ContentAlignment.MiddleLeft;
                    lblExecutionNo.Text = String.Empty;
                    lblInfo.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left));
                    lblInfo.AutoSize = true;
                    lblInfo.AutoEllipsis = true;
                    lblInfo.Location = new Point(0, 100);
                    lblInfo.Font = new Font(FontFamily.GenericSansSerif, 13.0f, FontStyle.Bold, GraphicsUnit.Pixel);
                    lblInfo.Name = "lblInfo";
                    lblInfo.TextAlign = ContentAlignment.MiddleLeft;
                    lblInfo.Text = "Buy commercial edition for your convenience." + Environment.NewLine +
                        "Please contact sales@softwarevendor.example for more information.";
                }

                this.Form_Container.Controls.Add(lblUserRight);
                this.Form_Container.Controls.Add(lblExecutionNo);
                this.Form_Container.Controls.Add(lblInfo);
                this.Form_Container.ResumeLayout(false);
                this.Form_Container.PerformLayout();
                this._form.ResumeLayout(false);
                this._form.PerformLayout();

                this.mIsLoad = true;
            }

            /// <summary>
            /// On success the wizard moves to the WizardPage singleton; null means there is no next
            /// step.
            /// </summary>
            internal IWizardStep GetNextStep()
            {
                if (this.mValid)
                    return WizardPage.Instance;
                return null;
            }

            internal Boolean FinishForm()
            {
                return true;
            }

            internal Boolean CancelForm()
            {
                return true;
            }

            /// <summary>
            /// This step offers no way back, and PreviousStep returns null to match.
            /// </summary>
            bool IWizardStep.CanDoPrevious
            {
                get
                {
                    return false;
                }
            }

            bool IWizardStep.CanDoNext
            {
                get
                {
                    return (this.mValid);
                }
            }

            bool IWizardStep.CanDoFinish
            {
                get
                {
                    return true;
                }
            }

            bool IWizardStep.CanDoCancel
            {
                get
                {
                    return true;
                }
            }

            Form IWizardStep.Dialog
            {
                get
                {
                    return _form;
                }
            }

            Panel IWizardStep.Container
            {
                get
                {
                    return this.Form_Container;
                }
            }

            void IWizardStep.LoadData()
            {
                this.LoadData();
            }

            /// <summary>
            /// The as cast gives null for any form that is not a SqlObjectWizard, so
            /// InitializeComponent returns early.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                this.InitializeComponent(content, (form as SqlObjectWizard));
            }

            IWizardStep IWizardStep.PreviousStep()
            {
                return null;
            }

            IWizardStep IWizardStep.NextStep()
            {
                return this.GetNextStep();
            }

            Boolean IWizardStep.FinishStep()
            {
                return this.FinishForm();
            }

            Boolean IWizardStep.CancelStep()
            {
                return this.CancelForm();
            }
        }
    }
}
