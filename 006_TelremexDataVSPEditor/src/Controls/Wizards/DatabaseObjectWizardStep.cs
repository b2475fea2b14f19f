/*
 * Builds the schema-loading page of the database object wizard and places it in a host panel.
 * Initialize is called each time the page is shown. It checks its arguments, records which wizard
 * and panel it serves and clears the panel. On the first call for a given wizard it creates a
 * background worker, an overlay label, a three-tab control (Add, Refresh, Delete) and an info
 * label, all sized from the panel's current dimensions. Later calls with the same wizard skip
 * creation and re-add the existing controls. Layout of the panel and the wizard is suspended
 * during the rebuild and resumed at the end, and then the initialized flag is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    internal partial class DatabaseObjectWizardStep
    {
        private partial class SchemaLoadStep : IWizardStep
        {
            /// <summary>
            /// Can be called repeatedly. Each call that passes the null check leaves the panel with
            /// three direct children: the overlay label, the tab info label and the tab control.
            /// </summary>
            internal void Initialize(Panel dialogPanel, DatabaseObjectWizardStep wizard)
            {
                // A null argument makes the call a silent no-op. No state changes and the panel is
                // not cleared.
                if (dialogPanel == null || wizard == null) return;

                // Switching to a different wizard instance clears both flags. The build block
                // below then creates a fresh set of controls and a new worker, and the loaded
                // state starts over.
                if (this.wizard != wizard)
                {
                    this.wizard = wizard;
                    this.loaded = this.initialized = false;
                }

                // The panel reference is simply replaced. Controls built earlier are moved onto
                // the new panel by the Add calls at the end, but their sizes are not recomputed,
                // because the size offsets are taken only while building.
                if (this.hostPanel != dialogPanel)
                    this.hostPanel = dialogPanel;

                // Clearing first removes whatever the panel showed before, so this step's controls
                // are the only ones present after the Add calls below. Controls.Clear detaches
                // these controls but does not dispose them.
                this.hostPanel.Controls.Clear();
                // Layout stays suspended on both the panel and the wizard until the matching
                // ResumeLayout calls at the end, so the clear, the title change and the additions
                // are laid out once.
                this.hostPanel.SuspendLayout();
                this.wizard.SuspendLayout();
                // The shared wizard title is overwritten each time this step is shown.
                this.wizard.titleLabel.Text = "Choose Your Database Objects";

                int widthChange;
                int heightChange;
                // Controls are built only on the first call for a wizard. On later calls the same
                // instances are re-added untouched, keeping their check states, tree contents and
                // text.
                if (!initialized)
                {
                    // The coordinates below assume a 516 by 352 panel, and these offsets stretch
                    // them to the real one. For a 600 by 400 panel the offsets are 84 and 48. The
                    // object tree then becomes 590 by 198, and the first checkbox moves from y 159
                    // to 207, keeping the same 9-pixel gap under the tree.
                    widthChange = this.hostPanel.Width - 516;
                    heightChange = this.hostPanel.Height - 352;

                    // A new worker is created on each build, and its three handlers are attached
                    // here once. WorkerReportsProgress and WorkerSupportsCancellation must be
                    // true, or ReportProgress and CancelAsync on this worker throw
                    // InvalidOperationException.
                    dataWorker = new BackgroundWorker();
                    dataWorker.DoWork += new DoWorkEventHandler(DataWorker_DoWork);
                    dataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DataWorker_RunWorkerCompleted);
                    dataWorker.ProgressChanged += new ProgressChangedEventHandler(DataWorker_ProgressChanged);
                    dataWorker.WorkerReportsProgress = true;
                    dataWorker.WorkerSupportsCancellation = true;

                    this.tabInfoLabel            = new global::System.Windows.Forms.Label();
                    this.updateTabs              = new global::System.Windows.Forms.TabControl();
                    this.addTab                  = new global::System.Windows.Forms.TabPage();
                    this.refreshTab              = new global::System.Windows.Forms.TabPage();
                    this.updateClassCheckBox     = new System.Windows.Forms.CheckBox();
                    this.updateObjectsTree       = new System.Windows.Forms.TreeView();
                    this.deleteTab               = new global::System.Windows.Forms.TabPage();
                    this.deleteClassCheckBox     = new System.Windows.Forms.CheckBox();
                    this.deleteObjectsTree       = new System.Windows.Forms.TreeView();
                    this.dbObjectsTree           = new System.Windows.Forms.TreeView();
                    this.generateClassesCheckBox = new global::System.Windows.Forms.CheckBox();
                    this.foreignKeyCheckBox      = new global::System.Windows.Forms.CheckBox();
                    this.detailRefCheckBox       = new global::System.Windows.Forms.CheckBox();
                    this.masterRefCheckBox       = new global::System.Windows.Forms.CheckBox();
                    this.tableRefModelCheckBox   = new global::System.Windows.Forms.CheckBox();
                    this.namespaceLabel          = new global::System.Windows.Forms.Label();
                    this.namespaceTextBox        = new global::System.Windows.Forms.TextBox();
                    // Layout on the tab control and on each page stays suspended while children
                    // are configured and added. It is resumed after all of them are in place.
                    this.updateTabs.SuspendLayout();
                    this.addTab.SuspendLayout();
                    this.refreshTab.SuspendLayout();
                    this.deleteTab.SuspendLayout();

                    // The overlay label starts hidden and empty and spans the top of the panel,
                    // 514+widthChange wide and 200+heightChange tall. It is the first control
                    // added to the panel, so it sits in front of the tab control whenever it is
                    // made visible.
                    this.processInfoLabel                = new global::System.Windows.Forms.Label();
                    this.processInfoLabel.Anchor         = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.processInfoLabel.AutoSize       = true;
                    this.processInfoLabel.AutoEllipsis   = true;
                    this.processInfoLabel.BackColor      = System.Drawing.Color.White;
                    this.processInfoLabel.BorderStyle    = System.Windows.Forms.BorderStyle.FixedSingle;
                    this.processInfoLabel.Location       = new System.Drawing.Point(0, 0);
                    this.processInfoLabel.Padding        = new System.Windows.Forms.Padding(10, 5, 10, 5);
                    this.processInfoLabel.Font           = new System.Drawing.Font("Verdana", 11F, (System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Pixel, (byte)(0));
                    this.processInfoLabel.Location       = new System.Drawing.Point(0, 0);
                    this.processInfoLabel.Name           = "lblProcessInfo";
                    this.processInfoLabel.Size           = new System.Drawing.Size(514 + widthChange, 200 + heightChange);
                    this.processInfoLabel.TextAlign      = global::System.Drawing.ContentAlignment.MiddleCenter;
                    this.processInfoLabel.Text           = string.Empty;
                    this.processInfoLabel.Visible        = false;

                    // Only this tree shows checkboxes. Its AfterCheck handler runs after each
                    // node's check state changes.
                    this.dbObjectsTree.Anchor            = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.dbObjectsTree.CheckBoxes        = true;
                    this.dbObjectsTree.Location          = new System.Drawing.Point(0, 0);
                    this.dbObjectsTree.Name              = "tvDbObjects";
                    this.dbObjectsTree.Size              = new System.Drawing.Size(506 + widthChange, 150 + heightChange);
                    this.dbObjectsTree.TabIndex          = 0;
                    this.dbObjectsTree.AfterCheck       += new System.Windows.Forms.TreeViewEventHandler(DbObjectsTree_AfterCheck);

                    // The options below are anchored bottom-left. After the initial heightChange
                    // shift, they keep their distance from the bottom edge when the panel is
                    // resized later.
                    this.generateClassesCheckBox.Anchor  = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.generateClassesCheckBox.AutoSize = true;
                    this.generateClassesCheckBox.Location = new System.Drawing.Point(0, 159 + heightChange);
                    this.generateClassesCheckBox.Name    = "cbGenDalaClasses";
                    this.generateClassesCheckBox.Size    = new System.Drawing.Size(242, 17);
                    this.generateClassesCheckBox.TabIndex = 1;
                    this.generateClassesCheckBox.Text    = "Generate data class for each database object";
                    this.generateClassesCheckBox.UseVisualStyleBackColor = true;
                    this.generateClassesCheckBox.CheckedChanged += new System.EventHandler(GenerateClassesCheckBox_CheckedChanged);

                    // The dependent options and the namespace box start disabled, and this method
                    // never enables them. At first only the tree and the generate checkbox accept
                    // input.
                    this.foreignKeyCheckBox.Anchor       = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.foreignKeyCheckBox.AutoSize     = true;
                    this.foreignKeyCheckBox.Enabled      = false;
                    this.foreignKeyCheckBox.Location     = new System.Drawing.Point(0, 179 + heightChange);
                    this.foreignKeyCheckBox.Name         = "cbGenForeignKeyColumns";
                    this.foreignKeyCheckBox.Size         = new System.Drawing.Size(248, 17);
                    this.foreignKeyCheckBox.TabIndex     = 2;
                    this.foreignKeyCheckBox.Text         = "Include foreign key columns in data class";
                    this.foreignKeyCheckBox.UseVisualStyleBackColor = true;
                    this.foreignKeyCheckBox.CheckedChanged += new System.EventHandler(ForeignKeyCheckBox_CheckedChanged);

                    this.detailRefCheckBox.Anchor        = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.detailRefCheckBox.AutoSize      = true;
                    this.detailRefCheckBox.Enabled       = false;
                    this.detailRefCheckBox.Location      = new System.Drawing.Point(0, 199 + heightChange);
                    this.detailRefCheckBox.Name          = "cbIncDetailTableRef";
                    this.detailRefCheckBox.Size          = new System.Drawing.Size(220, 17);
                    this.detailRefCheckBox.TabIndex      = 3;
                    this.detailRefCheckBox.Text          = "Include detail-table related in master-table class";
                    this.detailRefCheckBox.UseVisualStyleBackColor = true;

                    this.masterRefCheckBox.Anchor        = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.masterRefCheckBox.AutoSize      = true;
                    this.masterRefCheckBox.Enabled       = false;
                    // Placed at x 253 so it shares the row at 199+heightChange with the
                    // detail-table option.
                    this.masterRefCheckBox.Location      = new System.Drawing.Point(253, 199 + heightChange);
                    this.masterRefCheckBox.Name          = "cbIncMasterRef";
                    this.masterRefCheckBox.Size          = new System.Drawing.Size(248, 17);
                    this.masterRefCheckBox.TabIndex      = 4;
                    this.masterRefCheckBox.Text          = "Include master-table related in detail-table class";
                    this.masterRefCheckBox.UseVisualStyleBackColor = true;

                    this.tableRefModelCheckBox.Anchor    = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.tableRefModelCheckBox.AutoSize  = true;
                    this.tableRefModelCheckBox.Enabled   = false;
                    this.tableRefModelCheckBox.Location  = new System.Drawing.Point(0, 219 + heightChange);
                    this.tableRefModelCheckBox.Name      = "cbTableRefModel";
                    this.tableRefModelCheckBox.Size      = new System.Drawing.Size(220, 17);
                    this.tableRefModelCheckBox.TabIndex  = 5;
                    this.tableRefModelCheckBox.Text      = "Use the table type reference than columns schema for return";
                    this.tableRefModelCheckBox.UseVisualStyleBackColor = true;

                    // lblNamespace
                    this.namespaceLabel.Anchor           = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.namespaceLabel.AutoSize         = true;
                    this.namespaceLabel.Location         = new System.Drawing.Point(0, 247 + heightChange);
                    this.namespaceLabel.Name             = "lblNamespace";
                    this.namespaceLabel.Size             = new System.Drawing.Size(156, 13);
                    this.namespaceLabel.Text             = "Data classes namespace :";

                    // This box is also anchored right, and its width grows with widthChange. It
                    // spans from x 136 to 506+widthChange, the same right edge as the object tree.
                    // Its LostFocus handler runs when the user leaves the box.
                    this.namespaceTextBox.Anchor         = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.namespaceTextBox.Enabled        = false;
                    this.namespaceTextBox.Location       = new System.Drawing.Point(136, 244 + heightChange);
                    this.namespaceTextBox.Name           = "tbNamespace";
                    this.namespaceTextBox.Size           = new System.Drawing.Size(370 + widthChange, 20);
                    this.namespaceTextBox.TabIndex       = 6;
                    this.namespaceTextBox.LostFocus     += new System.EventHandler(NamespaceTextBox_LostFocus);

                    // The Refresh and Delete trees fill their pages above the checkbox. They are
                    // 250+heightChange tall, and the checkbox sits just below at 254+heightChange.
                    this.updateObjectsTree.Anchor        = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.updateObjectsTree.Location      = new System.Drawing.Point(0, 0);
                    this.updateObjectsTree.Name          = "tvUpdateDbo";
                    this.updateObjectsTree.Size          = new System.Drawing.Size(506 + widthChange, 250 + heightChange);
                    this.updateObjectsTree.TabIndex      = 0;

                    // Both mapped-class options start checked. The Add page options keep the
                    // default unchecked state.
                    this.updateClassCheckBox.Anchor      = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.updateClassCheckBox.AutoSize    = true;
                    this.updateClassCheckBox.Checked     = true;
                    this.updateClassCheckBox.CheckState  = System.Windows.Forms.CheckState.Checked;
                    this.updateClassCheckBox.Location    = new System.Drawing.Point(5, 254 + heightChange);
                    this.updateClassCheckBox.Name        = "ckUpdateDataClass";
                    this.updateClassCheckBox.Size        = new System.Drawing.Size(164, 17);
                    this.updateClassCheckBox.TabIndex    = 1;
                    this.updateClassCheckBox.Text        = "Update mapped data classes";
                    this.updateClassCheckBox.UseVisualStyleBackColor = true;

                    this.deleteObjectsTree.Anchor        = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.deleteObjectsTree.Location      = new System.Drawing.Point(0, 0);
                    this.deleteObjectsTree.Name          = "tvDeleteDbo";
                    this.deleteObjectsTree.Size          = new System.Drawing.Size(506 + widthChange, 250 + heightChange);
                    this.deleteObjectsTree.TabIndex      = 2;

                    this.deleteClassCheckBox.Anchor      = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
                    this.deleteClassCheckBox.AutoSize    = true;
                    this.deleteClassCheckBox.Checked     = true;
                    this.deleteClassCheckBox.CheckState  = System.Windows.Forms.CheckState.Checked;
                    this.deleteClassCheckBox.Location    = new System.Drawing.Point(5, 254 + heightChange);
                    this.deleteClassCheckBox.Name        = "ckDeleteDataClass";
                    this.deleteClassCheckBox.Size        = new System.Drawing.Size(160, 17);
                    this.deleteClassCheckBox.TabIndex    = 3;
                    this.deleteClassCheckBox.Text        = "Delete mapped data classes";
                    this.deleteClassCheckBox.UseVisualStyleBackColor = true;

                    // The Add page holds the object tree and all class-generation options. Refresh
                    // and Delete each hold one tree and one checkbox.
                    this.addTab.Controls.Add(this.dbObjectsTree);
                    this.addTab.Controls.Add(this.generateClassesCheckBox);
                    this.addTab.Controls.Add(this.foreignKeyCheckBox);
                    this.addTab.Controls.Add(this.detailRefCheckBox);
                    this.addTab.Controls.Add(this.masterRefCheckBox);
                    this.addTab.Controls.Add(this.tableRefModelCheckBox);
                    this.addTab.Controls.Add(this.namespaceLabel);
                    this.addTab.Controls.Add(this.namespaceTextBox);
                    this.addTab.Location                 = new System.Drawing.Point(4, 22);
                    this.addTab.Name                     = "tbpAdd";
                    this.addTab.Padding                  = new System.Windows.Forms.Padding(3);
                    this.addTab.Size                     = new System.Drawing.Size(506 + widthChange, 276 + heightChange);
                    this.addTab.TabIndex                 = 0;
                    this.addTab.Text                     = "Add";
                    this.addTab.ToolTipText              = "Add database objects that does not exist in current data connection";
                    this.addTab.UseVisualStyleBackColor  = true;

                    this.refreshTab.Controls.Add(this.updateClassCheckBox);
                    this.refreshTab.Controls.Add(this.updateObjectsTree);
                    this.refreshTab.Location             = new System.Drawing.Point(4, 22);
                    this.refreshTab.Name                 = "tbpRefresh";
                    this.refreshTab.Padding              = new System.Windows.Forms.Padding(3);
                    this.refreshTab.Size                 = new System.Drawing.Size(506 + widthChange, 276 + heightChange);
                    this.refreshTab.TabIndex             = 1;
                    this.refreshTab.Text                 = "Refresh";
                    this.refreshTab.ToolTipText          = "Update database objects of data connection that exist in the database";
                    this.refreshTab.UseVisualStyleBackColor = true;

                    this.deleteTab.Controls.Add(this.deleteClassCheckBox);
                    this.deleteTab.Controls.Add(this.deleteObjectsTree);
                    this.deleteTab.Location              = new System.Drawing.Point(4, 22);
                    this.deleteTab.Name                  = "tbpDelete";
                    this.deleteTab.Size                  = new System.Drawing.Size(506 + widthChange, 276 + heightChange);
                    this.deleteTab.TabIndex              = 2;
                    this.deleteTab.Text                  = "Delete";
                    this.deleteTab.ToolTipText           = "Remove database objects of data connection that do not exist in the database";
                    this.deleteTab.UseVisualStyleBackColor = true;

                    // The tab control starts 10 pixels down and is 302+heightChange tall, so it
                    // ends at 312+heightChange. Page switches go to
                    // UpdateTabs_SelectedIndexChanged.
                    this.updateTabs.Anchor               = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.updateTabs.Controls.Add(this.addTab);
                    this.updateTabs.Controls.Add(this.refreshTab);
                    this.updateTabs.Controls.Add(this.deleteTab);
                    this.updateTabs.Location             = new System.Drawing.Point(0, 10);
                    this.updateTabs.Name                 = "tabUpdateDbo";
                    this.updateTabs.SelectedIndex        = 0;
                    this.updateTabs.Size                 = new System.Drawing.Size(514 + widthChange, 302 + heightChange);
                    this.updateTabs.TabIndex             = 0;
                    this.updateTabs.SelectedIndexChanged += new System.EventHandler(UpdateTabs_SelectedIndexChanged);

                    // The info label fills the strip under the tabs. Starting at y
                    // 320+heightChange and 32 pixels tall, it ends at 352+heightChange, which
                    // equals the panel height because heightChange was taken as Height minus 352.
                    // Its starting text describes the Add page, which is selected at index 0.
                    this.tabInfoLabel.Anchor             = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.tabInfoLabel.AutoEllipsis       = true;
                    this.tabInfoLabel.Location           = new System.Drawing.Point(0, 320 + heightChange);
                    this.tabInfoLabel.Name               = "lblTabPageInfo";
                    this.tabInfoLabel.Text               = "Select database objects to add to data connections.";
                    this.tabInfoLabel.Size               = new System.Drawing.Size(514 + widthChange, 32);

                    // Resuming with false skips an immediate layout pass. The pages run
                    // PerformLayout explicitly, and the tab control is laid out along with the
                    // panel at the end.
                    this.updateTabs.ResumeLayout(false);
                    this.addTab.ResumeLayout(false);
                    this.addTab.PerformLayout();
                    this.refreshTab.ResumeLayout(false);
                    this.refreshTab.PerformLayout();
                    this.deleteTab.ResumeLayout(false);
                    this.deleteTab.PerformLayout();
                }

                // These Adds run on every call because the panel was cleared above. Adding a
                // control that already has another parent moves it here.
                this.hostPanel.Controls.Add(this.processInfoLabel);
                this.hostPanel.Controls.Add(this.tabInfoLabel);
                this.hostPanel.Controls.Add(this.updateTabs);
                // The panel resumes first, then the wizard. Each resume is followed by
                // PerformLayout, so anchored bounds are applied to the current sizes.
                this.hostPanel.ResumeLayout(false);
                this.hostPanel.PerformLayout();
                this.wizard.ResumeLayout(false);
                this.wizard.PerformLayout();

                // Set at the end of every call that passes the null check. The next call with the
                // same wizard then skips the build block and reuses the controls.
                initialized = true;
            }
        }
    }
}
