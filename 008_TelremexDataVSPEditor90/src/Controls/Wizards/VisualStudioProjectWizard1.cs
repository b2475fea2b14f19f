/*
 * Builds the "Choose Your Database Objects" wizard page inside a host panel, creating its controls
 * once and putting the same instances back on later visits. BuildPage binds the step to a wizard
 * and a panel. Binding to a different wizard clears the data-loaded and layout-created flags, so
 * the controls are built again. The first build also creates a background worker that reports
 * progress and supports cancellation, and wires it and the page's tree, checkbox, tab and text box
 * handlers. Layout is suspended on both the panel and the wizard while controls change, then
 * resumed at the end.
 */
#pragma warning disable 1591

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class VisualStudioProjectWizard1 : Telremex.Data.VSPEditor.Controls.VisualStudioProjectWizard
    {
        private partial class TreeNodePopulator : Telremex.Data.VSPEditor.Controls.IWizardStep
        {
            /// <summary>
            /// Sets up the page in the given panel for the given wizard. On the first call, or
            /// after the wizard changes, it builds every control; on later calls it re-adds the
            /// cached controls. It returns without doing anything when either argument is null.
            /// </summary>
            internal void BuildPage(Panel panel, VisualStudioProjectWizard1 wizard)
            {
                // The object cast makes this a plain reference check, so any == operator defined
                // on the wizard type is bypassed.
                if (panel == null || (object)wizard == null)
                {
                    return;
                }
                // A different wizard instance invalidates everything cached for the old one.
                // Clearing both flags forces the layout branch below to create new controls and
                // marks the data as not yet loaded.
                if (this.wizard != wizard)
                {
                    this.wizard = wizard;
                    this.dataLoaded = this.layoutCreated = false;
                }
                if (this.container != panel)
                {
                    this.container = panel;
                }
                // Clearing the host panel removes whatever the previous step left there.
                // Controls.Clear does not dispose the removed controls, so the cached page
                // controls stay usable when they are added again below.
                this.container.Controls.Clear();
                // Layout stays suspended on both the panel and the wizard until the end of the
                // method, so the many size and position changes do not each trigger a relayout.
                this.container.SuspendLayout();
                this.wizard.SuspendLayout();
                this.wizard.lblHeader.Text = "Choose Your Database Objects";
                int widthOffset, heightOffset;
                // The controls are built only once per wizard. Later calls skip this block and
                // reuse the existing instances, which keeps the worker and event handlers from
                // being subscribed a second time.
                if (!this.layoutCreated)
                {
                    // The offsets measure how far the panel is from a 516 by 352 base size, and
                    // every stretchable size and bottom-relative position below adds them. For
                    // example, a 600 by 400 panel gives offsets of 84 and 48, so the object tree
                    // becomes 590 by 198 and the first checkbox sits at y 207. They are computed
                    // only on this first build; after that the anchors handle resizing.
                    widthOffset = this.container.Width - 516;
                    heightOffset = this.container.Height - 352;
                    // The worker is created with the controls, so its DoWork, progress and
                    // completion handlers are attached exactly once for each wizard binding.
                    backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                    backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                    backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
                    backgroundWorker.WorkerReportsProgress = true;
                    backgroundWorker.WorkerSupportsCancellation = true;
                    lblTabPageInfo = new Label();
                    tabUpdateDbo = new TabControl();
                    tbpAdd = new TabPage();
                    tbpRefresh = new TabPage();
                    ckUpdateDataClass = new CheckBox();
                    tvUpdateDbo = new TreeView();
                    tbpDelete = new TabPage();
                    ckDeleteDataClass = new CheckBox();
                    tvDeleteDbo = new TreeView();
                    tvDbObjects = new TreeView();
                    cbGenDataClasses = new CheckBox();
                    cbGenForeignKeyColumns = new CheckBox();
                    cbIncDetailTableRef = new CheckBox();
                    cbIncMasterRef = new CheckBox();
                    cbTableRefModel = new CheckBox();
                    lblNamespace = new Label();
                    tbNamespace = new TextBox();
                    // The tab control and its three pages stay suspended while their children are
                    // added. The matching resume calls come after all pages are filled.
                    tabUpdateDbo.SuspendLayout();
                    tbpAdd.SuspendLayout();
                    tbpRefresh.SuspendLayout();
                    tbpDelete.SuspendLayout();
                    // A bordered label with centred bold text, anchored on all sides and hidden at
                    // first. It is added to the panel ahead of the tab control.
                    lblProcessInfo = new Label();
                    lblProcessInfo.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top);
                    lblProcessInfo.AutoEllipsis = true;
                    lblProcessInfo.AutoSize = true;
                    lblProcessInfo.BackColor = Color.White;
                    lblProcessInfo.BorderStyle = BorderStyle.FixedSingle;
                    lblProcessInfo.Location = new Point(0, 0);
                    lblProcessInfo.Padding = new Padding(10, 5, 10, 5);
                    lblProcessInfo.Font = new Font("Verdana", 11f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                    lblProcessInfo.Location = new Point(0, 0);
                    lblProcessInfo.Name = "lblProcessInfo";
                    lblProcessInfo.Size = new Size(514 + widthOffset, 200 + heightOffset);
                    lblProcessInfo.TextAlign = ContentAlignment.MiddleCenter;
                    lblProcessInfo.Text = string.Empty;
                    lblProcessInfo.Visible = false;
                    // The Add tab's checkable tree fills the top of the page. Its AfterCheck
                    // handler reacts to each node being ticked or cleared.
                    tvDbObjects.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top);
                    tvDbObjects.CheckBoxes = true;
                    tvDbObjects.Location = new Point(0, 0);
                    tvDbObjects.Name = "tvDbObjects";
                    tvDbObjects.Size = new Size(506 + widthOffset, 150 + heightOffset);
                    tvDbObjects.TabIndex = 0;
                    tvDbObjects.AfterCheck += new TreeViewEventHandler(tvDbObjects_AfterCheck);
                    // The options below are anchored to the bottom-left, so they keep their
                    // distance from the panel's bottom edge as it grows. They sit 20 pixels apart,
                    // starting at y 159 plus the height offset.
                    cbGenDataClasses.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
                    cbGenDataClasses.AutoSize = true;
                    cbGenDataClasses.Location = new Point(0, 159 + heightOffset);
                    cbGenDataClasses.Name = "cbGenDalaClasses";
                    cbGenDataClasses.Size = new Size(242, 17);
                    cbGenDataClasses.TabIndex = 1;
                    cbGenDataClasses.Text = "Generate data class for each database object";
                    cbGenDataClasses.UseVisualStyleBackColor = true;
                    cbGenDataClasses.CheckedChanged += new System.EventHandler(cbGenDataClasses_CheckedChanged);
                    // The options that depend on data class generation start disabled. Only the
                    // data class checkbox and the foreign key option have CheckedChanged handlers
                    // wired here.
                    cbGenForeignKeyColumns.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
                    cbGenForeignKeyColumns.AutoSize = true;
                    cbGenForeignKeyColumns.Enabled = false;
                    cbGenForeignKeyColumns.Location = new Point(0, 179 + heightOffset);
                    cbGenForeignKeyColumns.Name = "cbGenForeignKeyColumns";
                    cbGenForeignKeyColumns.Size = new Size(248, 17);
                    cbGenForeignKeyColumns.TabIndex = 2;
                    cbGenForeignKeyColumns.Text = "Include foreign key columns in data class";
                    cbGenForeignKeyColumns.UseVisualStyleBackColor = true;
                    cbGenForeignKeyColumns.CheckedChanged += new System.EventHandler(cbGenForeignKeyColumns_CheckedChanged);
                    cbIncDetailTableRef.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
                    cbIncDetailTableRef.AutoSize = true;
                    cbIncDetailTableRef.Enabled = false;
                    cbIncDetailTableRef.Location = new Point(0, 199 + heightOffset);
                    cbIncDetailTableRef.Name = "cbIncDetailTableRef";
                    cbIncDetailTableRef.Size = new Size(220, 17);
                    cbIncDetailTableRef.TabIndex = 3;
                    cbIncDetailTableRef.Text = "Include detail-table related in master-table class";
                    cbIncDetailTableRef.UseVisualStyleBackColor = true;
                    cbIncMasterRef.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
                    cbIncMasterRef.AutoSize = true;
                    cbIncMasterRef.Enabled = false;
                    // An x of 253 puts this option on the same row as the detail-table option, to
                    // its right.
                    cbIncMasterRef.Location = new Point(253, 199 + heightOffset);
                    cbIncMasterRef.Name = "cbIncMasterRef";
                    cbIncMasterRef.Size = new Size(248, 17);
                    cbIncMasterRef.TabIndex = 4;
                    cbIncMasterRef.Text = "Include master-table related in detail-table class";
                    cbIncMasterRef.UseVisualStyleBackColor = true;
                    cbTableRefModel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
                    cbTableRefModel.AutoSize = true;
                    cbTableRefModel.Enabled = false;
                    cbTableRefModel.Location = new Point(0, 219 + heightOffset);
                    cbTableRefModel.Name = "cbTableRefModel";
                    cbTableRefModel.Size = new Size(220, 17);
                    cbTableRefModel.TabIndex = 5;
                    cbTableRefModel.Text = "Use the table type reference than columns schema for return";
                    cbTableRefModel.UseVisualStyleBackColor = true;
                    lblNamespace.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
                    lblNamespace.AutoSize = true;
                    lblNamespace.Location = new Point(0, 247 + heightOffset);
                    lblNamespace.Name = "lblNamespace";
                    lblNamespace.Size = new Size(156, 13);
                    lblNamespace.Text = "Data classes namespace :";
                    tbNamespace.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom);
                    tbNamespace.Enabled = false;
                    // The text box starts at x 136 and is 370 plus the width offset wide, so its
                    // right edge lines up with the tree's right edge at 506 plus the offset. The
                    // LostFocus handler picks up the namespace once editing ends.
                    tbNamespace.Location = new Point(136, 244 + heightOffset);
                    tbNamespace.Name = "tbNamespace";
                    tbNamespace.Size = new Size(370 + widthOffset, 20);
                    tbNamespace.TabIndex = 6;
                    tbNamespace.LostFocus += new System.EventHandler(tbNamespace_LostFocus);
                    // The Refresh and Delete trees fill each page down to y 250 plus the height
                    // offset. The default-checked update and delete options sit just below them at
                    // y 254.
                    tvUpdateDbo.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top);
                    tvUpdateDbo.Location = new Point(0, 0);
                    tvUpdateDbo.Name = "tvUpdateDbo";
                    tvUpdateDbo.Size = new Size(506 + widthOffset, 250 + heightOffset);
                    tvUpdateDbo.TabIndex = 0;
                    ckUpdateDataClass.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
                    ckUpdateDataClass.AutoSize = true;
                    ckUpdateDataClass.Checked = true;
                    ckUpdateDataClass.CheckState = CheckState.Checked;
                    ckUpdateDataClass.Location = new Point(5, 254 + heightOffset);
                    ckUpdateDataClass.Name = "ckUpdateDataClass";
                    ckUpdateDataClass.Size = new Size(164, 17);
                    ckUpdateDataClass.TabIndex = 1;
                    ckUpdateDataClass.Text = "Update mapped data classes";
                    ckUpdateDataClass.UseVisualStyleBackColor = true;
                    tvDeleteDbo.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top);
                    tvDeleteDbo.Location = new Point(0, 0);
                    tvDeleteDbo.Name = "tvDeleteDbo";
                    tvDeleteDbo.Size = new Size(506 + widthOffset, 250 + heightOffset);
                    tvDeleteDbo.TabIndex = 2;
                    ckDeleteDataClass.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
                    ckDeleteDataClass.AutoSize = true;
                    ckDeleteDataClass.Checked = true;
                    ckDeleteDataClass.CheckState = CheckState.Checked;
                    ckDeleteDataClass.Location = new Point(5, 254 + heightOffset);
                    ckDeleteDataClass.Name = "ckDeleteDataClass";
                    ckDeleteDataClass.Size = new Size(160, 17);
                    ckDeleteDataClass.TabIndex = 3;
                    ckDeleteDataClass.Text = "Delete mapped data classes";
                    ckDeleteDataClass.UseVisualStyleBackColor = true;
                    // The Add page holds the tree, all the generation options and the namespace
                    // field. The Refresh and Delete pages each hold a tree and one checkbox.
                    tbpAdd.Controls.Add(tvDbObjects);
                    tbpAdd.Controls.Add(cbGenDataClasses);
                    tbpAdd.Controls.Add(cbGenForeignKeyColumns);
                    tbpAdd.Controls.Add(cbIncDetailTableRef);
                    tbpAdd.Controls.Add(cbIncMasterRef);
                    tbpAdd.Controls.Add(cbTableRefModel);
                    tbpAdd.Controls.Add(lblNamespace);
                    tbpAdd.Controls.Add(tbNamespace);
                    tbpAdd.Location = new Point(4, 22);
                    tbpAdd.Name = "tbpAdd";
                    tbpAdd.Padding = new Padding(3);
                    tbpAdd.Size = new Size(506 + widthOffset, 276 + heightOffset);
                    tbpAdd.TabIndex = 0;
                    tbpAdd.Text = "Add";
                    tbpAdd.ToolTipText = "Add database objects that does not exist in current data connection";
                    tbpAdd.UseVisualStyleBackColor = true;
                    tbpRefresh.Controls.Add(ckUpdateDataClass);
                    tbpRefresh.Controls.Add(tvUpdateDbo);
                    tbpRefresh.Location = new Point(4, 22);
                    tbpRefresh.Name = "tbpRefresh";
                    tbpRefresh.Padding = new Padding(3);
                    tbpRefresh.Size = new Size(506 + widthOffset, 276 + heightOffset);
                    tbpRefresh.TabIndex = 1;
                    tbpRefresh.Text = "Refresh";
                    tbpRefresh.ToolTipText = "Update database objects of data connection that exist in the database";
                    tbpRefresh.UseVisualStyleBackColor = true;
                    tbpDelete.Controls.Add(ckDeleteDataClass);
                    tbpDelete.Controls.Add(tvDeleteDbo);
                    tbpDelete.Location = new Point(4, 22);
                    tbpDelete.Name = "tbpDelete";
                    tbpDelete.Size = new Size(506 + widthOffset, 276 + heightOffset);
                    tbpDelete.TabIndex = 2;
                    tbpDelete.Text = "Delete";
                    tbpDelete.ToolTipText = "Remove database objects of data connection that do not exist in the database";
                    tbpDelete.UseVisualStyleBackColor = true;
                    // The tab control starts at y 10 and is 302 plus the height offset tall, so it
                    // ends 8 pixels above the info label. Its SelectedIndexChanged handler
                    // responds when the user switches between Add, Refresh and Delete.
                    tabUpdateDbo.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top);
                    tabUpdateDbo.Controls.Add(tbpAdd);
                    tabUpdateDbo.Controls.Add(tbpRefresh);
                    tabUpdateDbo.Controls.Add(tbpDelete);
                    tabUpdateDbo.Location = new Point(0, 10);
                    tabUpdateDbo.Name = "tabUpdateDbo";
                    tabUpdateDbo.SelectedIndex = 0;
                    tabUpdateDbo.Size = new Size(514 + widthOffset, 302 + heightOffset);
                    tabUpdateDbo.TabIndex = 0;
                    tabUpdateDbo.SelectedIndexChanged += new System.EventHandler(tabUpdateDbo_SelectedIndexChanged);
                    lblTabPageInfo.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);
                    lblTabPageInfo.AutoEllipsis = true;
                    // Placed at y 320 plus the height offset with a height of 32, the info label's
                    // bottom edge meets the panel's bottom edge at 352 plus the offset. Its first
                    // text describes the Add tab, which is selected by default.
                    lblTabPageInfo.Location = new Point(0, 320 + heightOffset);
                    lblTabPageInfo.Name = "lblTabPageInfo";
                    lblTabPageInfo.Text = "Select database objects to add to data connections.";
                    lblTabPageInfo.Size = new Size(514 + widthOffset, 32);
                    // This ends the suspensions started for the tab control and its pages. Each
                    // page also runs one layout pass now that its children are in place.
                    tabUpdateDbo.ResumeLayout(false);
                    tbpAdd.ResumeLayout(false);
                    tbpAdd.PerformLayout();
                    tbpRefresh.ResumeLayout(false);
                    tbpRefresh.PerformLayout();
                    tbpDelete.ResumeLayout(false);
                    tbpDelete.PerformLayout();
                }
                // These controls are added on every call, because Controls.Clear above removed
                // them. The process label goes in first, which puts it at the front of the
                // z-order, so it covers the tab control whenever it is made visible.
                this.container.Controls.Add(lblProcessInfo);
                this.container.Controls.Add(lblTabPageInfo);
                this.container.Controls.Add(tabUpdateDbo);
                // This resumes the panel first and then the wizard, matching the order in which
                // they were suspended. It forces one layout pass for each.
                this.container.ResumeLayout(false);
                this.container.PerformLayout();
                this.wizard.ResumeLayout(false);
                this.wizard.PerformLayout();
                // The flag is set only after the controls are attached, so the next call for the
                // same wizard skips construction and just re-adds the existing controls.
                this.layoutCreated = true;
            }
        }
    }
}
#pragma warning restore 1591
