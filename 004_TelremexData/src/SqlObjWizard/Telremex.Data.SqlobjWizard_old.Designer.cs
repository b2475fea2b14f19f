using System;
using System.Drawing;
using System.Windows.Forms;

using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.SqlObjWizard
{
    internal partial class SqlObjectWizard
    {
        private partial class ContentSelectionStep : IWizardStep
        {
            internal void InitializeUI(Panel parent, SqlObjectWizard wizard)
            {
                if (parent == null || wizard == null)
                    return;
                this.wizard = wizard;
                pnlInfo = parent;

                this.pnlInfo.Controls.Clear();

                int widthOffset = this.pnlInfo.Width - 516;
                int heightOffset = this.pnlInfo.Height - 352;

                this.lblContentQuery = new System.Windows.Forms.Label();
                this.pnlContent = new System.Windows.Forms.Panel();
                this.rbDbObjectsContent = new System.Windows.Forms.RadioButton();
                this.rbEmptyContent = new System.Windows.Forms.RadioButton();
                this.pnlDesc = new System.Windows.Forms.Panel();
                this.lblDesc = new System.Windows.Forms.Label();
                this.pnlContent.SuspendLayout();
                this.pnlDesc.SuspendLayout();
                this.pnlInfo.SuspendLayout();
                this.wizard.SuspendLayout();
                this.wizard.lblHeader.Text = "Choose Contents";
                // 
                // rbDbObjectsContent
                // 
                this.rbDbObjectsContent.Appearance = System.Windows.Forms.Appearance.Button;
                this.rbDbObjectsContent.BackColor = System.Drawing.Color.White;
                this.rbDbObjectsContent.FlatAppearance.BorderSize = 0;
                this.rbDbObjectsContent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.rbDbObjectsContent.Image = global::Telremex.Data.SqlObjWizard.Properties.Resources.DatabaseObjects;
                this.rbDbObjectsContent.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
                this.rbDbObjectsContent.Location = new System.Drawing.Point(15, 8);
                this.rbDbObjectsContent.Name = "rbDbObjectsContent";
                this.rbDbObjectsContent.Size = new System.Drawing.Size(90, 80);
                this.rbDbObjectsContent.TabIndex = 0;
                this.rbDbObjectsContent.TabStop = true;
                this.rbDbObjectsContent.Text = "\nAdd Database Objects";
                this.rbDbObjectsContent.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
                this.rbDbObjectsContent.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
                this.rbDbObjectsContent.UseVisualStyleBackColor = true;
                this.rbDbObjectsContent.Click += new System.EventHandler(ContentTypeSelect);
                this.rbDbObjectsContent.CheckedChanged += new System.EventHandler(IsCompletedChanged);
                // 
                // rbEmptyContent
                // 
                this.rbEmptyContent.Appearance = System.Windows.Forms.Appearance.Button;
                this.rbEmptyContent.BackColor = System.Drawing.Color.White;
                this.rbEmptyContent.FlatAppearance.BorderSize = 0;
                this.rbEmptyContent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.rbEmptyContent.Image = global::Telremex.Data.SqlObjWizard.Properties.Resources.EmptyContent;
                this.rbEmptyContent.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
                this.rbEmptyContent.Location = new System.Drawing.Point(115, 8);
                this.rbEmptyContent.Name = "rbEmptyContent";
                this.rbEmptyContent.Size = new System.Drawing.Size(90, 80);
                this.rbEmptyContent.TabIndex = 1;
                this.rbEmptyContent.TabStop = true;
                this.rbEmptyContent.Text = "\nEmpty Content";
                this.rbEmptyContent.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
                this.rbEmptyContent.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
                this.rbEmptyContent.UseVisualStyleBackColor = true;
                this.rbEmptyContent.Click += new System.EventHandler(ContentTypeSelect);
                this.rbEmptyContent.CheckedChanged += new System.EventHandler(IsCompletedChanged);
                // 
                // pnlDesc
                // 
                this.pnlDesc.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Bottom |
                    System.Windows.Forms.AnchorStyles.Left  | System.Windows.Forms.AnchorStyles.Right;
                this.pnlDesc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                this.pnlDesc.Controls.Add(this.lblDesc);
                this.pnlDesc.Location = new System.Drawing.Point(0, 136);
                this.pnlDesc.Name = "pnlDesc";
                this.pnlDesc.Size = new System.Drawing.Size(514 + widthOffset, 120 + heightOffset);
                this.pnlDesc.TabStop = false;
                // 
                // lblDesc
                // 
                this.lblDesc.AutoEllipsis = true;
                this.lblDesc.Dock = System.Windows.Forms.DockStyle.Fill;
                this.lblDesc.Location = new System.Drawing.Point(0, 0);
                this.lblDesc.Margin = new System.Windows.Forms.Padding(5);
                this.lblDesc.Name = "lblDesc";
                this.lblDesc.Size = new System.Drawing.Size(510 + widthOffset, 116 + heightOffset);
                // 
                // lblContentQuery
                // 
                this.lblContentQuery.AutoSize = true;
                this.lblContentQuery.Font = new System.Drawing.Font("Verdana", 11, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, (byte)0);
                this.lblContentQuery.Location = new System.Drawing.Point(0, 10);
                this.lblContentQuery.Name = "lblContentQuery";
                this.lblContentQuery.Size = new System.Drawing.Size(291, 13);
                this.lblContentQuery.TabIndex = 2;
                this.lblContentQuery.Text = "What should the database objects contain ?";

                this.pnlContent.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
                this.pnlContent.BackColor = System.Drawing.Color.White;
                this.pnlContent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                this.pnlContent.Controls.Add(this.rbDbObjectsContent);
                this.pnlContent.Controls.Add(this.rbEmptyContent);
                this.pnlContent.Location = new System.Drawing.Point(0, 29);
                this.pnlContent.Name = "pnlContentSelection";
                this.pnlContent.Size = new System.Drawing.Size(514 + widthOffset, 100);
                this.pnlContent.TabIndex = 3;

                this.pnlInfo.Controls.Add(this.lblContentQuery);
                this.pnlInfo.Controls.Add(this.pnlContent);
                this.pnlInfo.Controls.Add(this.pnlDesc);

                this.pnlContent.ResumeLayout(false);
                this.pnlDesc.ResumeLayout(false);
                this.pnlInfo.ResumeLayout(false);
                this.pnlInfo.PerformLayout();
                this.wizard.ResumeLayout(false);
                this.wizard.PerformLayout();
            }

            IWizardStep IWizardStep.Next()
            {
                if (DoNext)
                {
                    WizardPage.ObjectTypeSelection.PreviousStep = this;
                    return WizardPage.ObjectTypeSelection;
                }

                return null;
            }

            bool IWizardStep.IsCompleted()
            {
                return true;
            }

            bool IWizardStep.IsLastStep()
            {
                if (DoFinish)
                {
                    if (wizard != null)
                    {
                        wizard.database = null;
                        wizard.dataObjectGroup = null;
                    }
                    return true;
                }
                return false;
            }
        }
    }
}
