/*
 * Builds the wizard page where the user picks database objects and data-class generation options:
 * a checkable tree, a column of option checkboxes, a namespace text box, and a hidden message
 * panel holding a loading label. The controls and a BackgroundWorker are created once per wizard
 * instance and kept in fields. Each later call clears the host panel and re-adds those same
 * instances. Handing in a different wizard resets the initialized and loaded flags, so the next
 * call rebuilds everything. Layout is suspended on both the panel and the wizard while controls
 * change, then resumed and applied once at the end.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Data.ConnectionUI;
using Telremex.Data.VSPEditor.Db;
using Telremex.Data.VSPEditor.Controls.Component;


namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    internal partial class ConnectionWizard
    {
        private partial class FinalizingStep : IWizardStep
        {
            /// <summary>
            /// Lays the page out inside pnlStepLayout for objWizard; it can be called again each
            /// time the page is shown, and reuses controls after the first call.
            /// </summary>
            internal void InitPageLayoutEx(Panel pnlStepLayout, ConnectionWizard objWizard)
            {
                // A null panel or wizard makes the call a silent no-op: no field, flag or control
                // changes.
                if (pnlStepLayout == null || objWizard == null)
                {
                    return;
                }

                if (m_Wizard != objWizard)
                {
                    // Controls built for a previous wizard are not reused; both flags are cleared
                    // so this call creates fresh controls.
                    m_Wizard = objWizard;

                    m_IsDbObjectsLoaded = m_IsInitialized = false;
                }

                if (pnlLayout != pnlStepLayout)
                {
                    // Changing only the panel keeps m_IsInitialized, so existing controls move to
                    // the new panel with sizes computed from the old panel's dimensions.
                    pnlLayout = pnlStepLayout;
                }

                // ControlCollection.Clear removes the controls without disposing them, so the
                // cached instances can be added again further down.
                pnlLayout.Controls.Clear();
                // Both the panel and the wizard are suspended so the batch of additions below
                // causes a single layout pass.
                pnlLayout.SuspendLayout();
                m_Wizard.SuspendLayout();
                m_Wizard.descriptionLabel.Text = "Choose Your Database Objects";

                // Only assigned and used inside the first-time branch, because sizes and positions
                // are fixed when the controls are created.
                int widthOfLayout, heightOfLayout;

                //Init custom controls
                if (!this.m_IsInitialized)
                {
                    // Offsets from a 516 by 352 base size; e.g. a 600 by 400 panel gives 84 and
                    // 48, so the tree becomes 598 by 248. A smaller panel gives negative offsets
                    // and shrinks the controls.
                    widthOfLayout = pnlLayout.Width - 516;
                    heightOfLayout = pnlLayout.Height - 352;

                    // A new worker per initialization; it reports progress and accepts
                    // cancellation, and its three events go to handlers on this class.
                    bgWorkerDbOpt = new BackgroundWorker();
                    bgWorkerDbOpt.DoWork += new DoWorkEventHandler(bgWorkerDbOpt_DoWork);
                    bgWorkerDbOpt.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerDbOpt_RunWorkerCompleted);
                    bgWorkerDbOpt.ProgressChanged += new ProgressChangedEventHandler(bgWorkerDbOpt_ProgressChanged);
                    bgWorkerDbOpt.WorkerReportsProgress = true;
                    bgWorkerDbOpt.WorkerSupportsCancellation = true;

                    lblLoadingInfo = new System.Windows.Forms.Label();
                    tvDbObjects = new System.Windows.Forms.TreeView();
                    lblDbObjectsQuery = new System.Windows.Forms.Label();
                    cbGenDalaClasses = new System.Windows.Forms.CheckBox();
                    cbGenForeignKeyColumns = new System.Windows.Forms.CheckBox();
                    cbIncDetailTableRef = new System.Windows.Forms.CheckBox();
                    cbIncMasterRef = new System.Windows.Forms.CheckBox();
                    cbTableRefModel = new System.Windows.Forms.CheckBox();
                    lblNamespace = new System.Windows.Forms.Label();
                    tbNamespace = new System.Windows.Forms.TextBox();
                    pnlMessage = new System.Windows.Forms.Panel();
                    
                    // 
                    // lblLoadingInfo
                    // 
                    lblLoadingInfo.Anchor =
                        ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
                    // AutoSize is off so the label can fill its parent; with centered text, a
                    // message appears in the middle of the message panel.
                    lblLoadingInfo.AutoSize = false;
                    lblLoadingInfo.Location = new System.Drawing.Point(0, 0);
                    lblLoadingInfo.Font = new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
                    lblLoadingInfo.Location = new System.Drawing.Point(0, 0);
                    lblLoadingInfo.Name = "lblLoadingInfo";
                    // Same size as the tree and the message panel, so the loading text covers the
                    // whole tree area.
                    lblLoadingInfo.Size = new System.Drawing.Size(514 + widthOfLayout, 200 + heightOfLayout);
                    lblLoadingInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    lblLoadingInfo.Text = String.Empty;
                    
                    // 
                    // tvDbObjects
                    // 
                    tvDbObjects.Anchor =
                        ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
                    // Check boxes on the nodes let the user pick objects; each check change raises
                    // AfterCheck, handled by tvDbObjects_AfterCheck.
                    tvDbObjects.CheckBoxes = true;
                    tvDbObjects.Location = new System.Drawing.Point(0, 30);
                    tvDbObjects.Name = "tvDbObjects";
                    // The tree sits at (0, 30) under the question label and is anchored on all
                    // sides, so it grows with the panel.
                    tvDbObjects.Size = new System.Drawing.Size(514 + widthOfLayout, 200 + heightOfLayout);
                    tvDbObjects.TabIndex = 0;
                    tvDbObjects.AfterCheck += new TreeViewEventHandler(tvDbObjects_AfterCheck);

                    // 
                    // cbGenDalaClasses
                    // 
                    cbGenDalaClasses.Anchor =
                        ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    cbGenDalaClasses.AutoSize = true;
                    // The option checkboxes sit in 20-pixel rows at 235, 255, 275 and 295 plus
                    // heightOfLayout. They are bottom-anchored, so they stay below the tree when
                    // the panel resizes.
                    cbGenDalaClasses.Location = new System.Drawing.Point(0, 235 + heightOfLayout);
                    cbGenDalaClasses.Name = "cbGenDalaClasses";
                    cbGenDalaClasses.Size = new System.Drawing.Size(242, 17);
                    cbGenDalaClasses.TabIndex = 1;
                    cbGenDalaClasses.Text = "Generate data class for each database object";
                    cbGenDalaClasses.UseVisualStyleBackColor = true;
                    // Of the five option checkboxes, only this one is enabled at creation; its
                    // CheckedChanged handler is wired here.
                    cbGenDalaClasses.CheckedChanged += new System.EventHandler(cbGenDalaClasses_CheckedChanged);

                    // 
                    // cbGenForeignKeyColumns
                    // 
                    cbGenForeignKeyColumns.Anchor =
                        ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    cbGenForeignKeyColumns.AutoSize = true;
                    // This checkbox starts disabled, as do the detail, master and table-type
                    // options and the namespace box.
                    cbGenForeignKeyColumns.Enabled = false;
                    cbGenForeignKeyColumns.Location = new System.Drawing.Point(0, 255 + heightOfLayout);
                    cbGenForeignKeyColumns.Name = "cbGenForeignKeyColumns";
                    cbGenForeignKeyColumns.Size = new System.Drawing.Size(248, 17);
                    cbGenForeignKeyColumns.TabIndex = 2;
                    cbGenForeignKeyColumns.Text = "Include foreign key columns in data class";
                    cbGenForeignKeyColumns.UseVisualStyleBackColor = true;
                    cbGenForeignKeyColumns.CheckedChanged += new System.EventHandler(cbGenForeignKeyColumns_CheckedChanged);
                    // 
                    // cbIncDetailTableRef
                    // 
                    cbIncDetailTableRef.Anchor =
                        ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    cbIncDetailTableRef.AutoSize = true;
                    cbIncDetailTableRef.Enabled = false;
                    cbIncDetailTableRef.Location = new System.Drawing.Point(0, 275 + heightOfLayout);
                    cbIncDetailTableRef.Name = "cbIncDetailTableRef";
                    cbIncDetailTableRef.Size = new System.Drawing.Size(220, 17);
                    cbIncDetailTableRef.TabIndex = 3;
                    cbIncDetailTableRef.Text = "Include detail-table related in master-table class";
                    cbIncDetailTableRef.UseVisualStyleBackColor = true;
                    // 
                    // cbIncMasterRef
                    // 
                    cbIncMasterRef.Anchor =
                        ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    cbIncMasterRef.AutoSize = true;
                    cbIncMasterRef.Enabled = false;
                    // Shares the 275 row with cbIncDetailTableRef and is offset 257 pixels to the
                    // right.
                    cbIncMasterRef.Location = new System.Drawing.Point(257, 275 + heightOfLayout);
                    cbIncMasterRef.Name = "cbIncMasterRef";
                    cbIncMasterRef.Size = new System.Drawing.Size(248, 17);
                    cbIncMasterRef.TabIndex = 4;
                    cbIncMasterRef.Text = "Include master-table related in detail-table class";
                    cbIncMasterRef.UseVisualStyleBackColor = true;
                    // 
                    // cbTableRefModel
                    // 
                    cbTableRefModel.Anchor =
                        ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    cbTableRefModel.AutoSize = true;
                    cbTableRefModel.Enabled = false;
                    cbTableRefModel.Location = new System.Drawing.Point(0, 295 + heightOfLayout);
                    cbTableRefModel.Name = "cbTableRefModel";
                    cbTableRefModel.Size = new System.Drawing.Size(220, 17);
                    cbTableRefModel.TabIndex = 5;
                    cbTableRefModel.Text = "Use the table type reference than columns schema for return";
                    cbTableRefModel.UseVisualStyleBackColor = true;
                    // 
                    // lblNamespace
                    // 
                    lblNamespace.Anchor =
                        ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    lblNamespace.AutoSize = true;
                    // The label is at y 323 and the text box at y 320, which lines up the label's
                    // text with the box.
                    lblNamespace.Location = new System.Drawing.Point(0, 323 + heightOfLayout);
                    lblNamespace.Name = "lblNamespace";
                    lblNamespace.Size = new System.Drawing.Size(156, 13);
                    lblNamespace.Text = "Data classes namespace :";
                    // 
                    // lblDbObjectsQuery
                    // 
                    lblDbObjectsQuery.AutoSize = true;
                    // Not anchored, so it keeps the default top-left position as a fixed heading
                    // above the tree.
                    lblDbObjectsQuery.Font = new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
                    lblDbObjectsQuery.Location = new System.Drawing.Point(0, 10);
                    lblDbObjectsQuery.Name = "lblDbObjectsQuery";
                    lblDbObjectsQuery.Size = new System.Drawing.Size(324, 13);
                    lblDbObjectsQuery.Text = "Which database objects do you want to include ?";
                    // 
                    // tbNamespace
                    // 
                    tbNamespace.Anchor =
                        ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
                    tbNamespace.Enabled = false;
                    // Starts at x 136 with width 380 + widthOfLayout, so its right edge lands at
                    // 516 + widthOfLayout, which equals the panel width; for a 600-wide panel that
                    // is 136 + 464 = 600.
                    tbNamespace.Location = new System.Drawing.Point(136, 320 + heightOfLayout);
                    tbNamespace.Name = "tbNamespace";
                    tbNamespace.Size = new System.Drawing.Size(380 + widthOfLayout, 20);
                    tbNamespace.TabIndex = 6;
                    // The namespace value is handled when the box loses focus rather than on every
                    // keystroke.
                    tbNamespace.LostFocus += new System.EventHandler(tbNamespace_LostFocus);

                    // 
                    // pnlMessage
                    // 
                    pnlMessage.Anchor =
                        ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
                    pnlMessage.AutoScroll = false;
                    pnlMessage.BackColor = System.Drawing.SystemColors.Window;
                    // Same location and size as tvDbObjects, so when shown the panel covers the
                    // tree exactly.
                    pnlMessage.Location = new System.Drawing.Point(0, 30);
                    pnlMessage.Size = new System.Drawing.Size(514 + widthOfLayout, 200 + heightOfLayout);
                    pnlMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                    pnlMessage.Name = "pnlMessage";
                    // The loading label is the panel's only child.
                    pnlMessage.Controls.Add(this.lblLoadingInfo);
                    // Hidden at creation; the page starts with the tree visible.
                    pnlMessage.Visible = false;
                }

                // pnlMessage is added first, which puts it at the front of the z-order, so when
                // made visible it draws over the tree added after it.
                pnlLayout.Controls.Add(this.pnlMessage);
                pnlLayout.Controls.Add(this.lblDbObjectsQuery);
                pnlLayout.Controls.Add(this.tvDbObjects);
                pnlLayout.Controls.Add(this.cbGenDalaClasses);
                pnlLayout.Controls.Add(this.cbGenForeignKeyColumns);
                pnlLayout.Controls.Add(this.cbIncDetailTableRef);
                pnlLayout.Controls.Add(this.cbIncMasterRef);
                pnlLayout.Controls.Add(this.cbTableRefModel);
                pnlLayout.Controls.Add(this.lblNamespace);
                pnlLayout.Controls.Add(this.tbNamespace);
                // ResumeLayout(false) skips the immediate pass; the explicit PerformLayout calls
                // then apply the layout once for the panel and once for the wizard.
                pnlLayout.ResumeLayout(false);
                pnlLayout.PerformLayout();
                m_Wizard.ResumeLayout(false);
                m_Wizard.PerformLayout();

                // Set only after every control exists and has been added, so later calls skip
                // creation and just re-add the cached controls.
                m_IsInitialized = true;
            }
        }
    }
}
