/*
 * Builds the wizard step where the user picks database objects and code-generation options, laying
 * its controls into a host panel supplied by the wizard. On the first call for a given wizard it
 * creates a background worker and every control. Each control is sized and placed from the panel's
 * size at that moment. Later calls reuse those same controls and only clear and re-add them to the
 * panel, so tree contents, check states and the namespace text carry over. The Initialized flag
 * separates building from reuse, and switching to another wizard instance clears it, which forces
 * a full rebuild.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.SqlObjWizard
{
	internal partial class SqlObjectWizard
	{
		private partial class FinalizeStep : IWizardStep
		{
			#region Methods
			/// <summary>
			/// Puts this step's controls into the panel and makes the panel the current host; a
			/// null panel or wizard leaves everything unchanged.
			/// </summary>
			internal void DataWizard_LoadDatabaseInfo(Panel panel, SqlObjectWizard wizard)
			{
				if ((panel == null) || (wizard == null))
					return;

				// A different wizard instance invalidates the cached controls and the
				// user-changed-connection flag, so the block below builds everything again for the
				// new owner.
				if (this._wizard != wizard)
				{
					this._wizard = wizard;
					_connectionChangedByUser = Initialized = false;
				}

				if (this._panel != panel)
					this._panel = panel;

				// Clear only detaches the children; it does not dispose them. That is why controls
				// kept from an earlier call can be added again below.
				panel.Controls.Clear();
				panel.SuspendLayout();
				this._wizard.SuspendLayout();

				this._wizard.lblHeader.Text = "Choose Your Database Objects";

				// These are the panel's extra size beyond a 516 by 352 base layout. For a 600 by
				// 400 panel, lwidth is 84 and lheight is 48, so the tree becomes 598 by 248 and
				// the first checkbox sits at y 283.
				int lheight,
					lwidth;

				// re-initialize
				if (!Initialized)
				{
					lwidth = panel.Width - 516;
					lheight = panel.Height - 352;

					#region (backgroundWorker)
					// A new worker is created only when the step is rebuilt. It reports progress
					// and can be cancelled, but nothing in this method starts it.
					backgroundWorker = new BackgroundWorker();
					backgroundWorker.DoWork += new DoWorkEventHandler(DatabaseBrowser_DoWork);
					backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DatabaseBrowser_RunWorkerCompleted);
					backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(DatabaseBrowser_ProgressChanged);
					backgroundWorker.WorkerReportsProgress = true;
					backgroundWorker.WorkerSupportsCancellation = true;
					#endregion
					#region Form Components
					lblLoadingInfo = new System.Windows.Forms.Label();
					tvDbObjects = new System.Windows.Forms.TreeView();
					lblDbObjectsQuery = new System.Windows.Forms.Label();
					this.cbGenDalaClasses = new System.Windows.Forms.CheckBox();
					this.cbGenForeignKeyColumns = new System.Windows.Forms.CheckBox();
					this.cbIncDetailTableRef = new System.Windows.Forms.CheckBox();
					this.cbIncMasterRef = new System.Windows.Forms.CheckBox();
					this.cbTableRefModel = new System.Windows.Forms.CheckBox();
					this.lblNamespace = new System.Windows.Forms.Label();
					this.tbNamespace = new System.Windows.Forms.TextBox();
					pnlMessage = new System.Windows.Forms.Panel();
					#endregion
					#region (lblLoadingInfo)
					// The label fills pnlMessage and centres its text, so a status message shows
					// in the middle of the area the tree would occupy.
					lblLoadingInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lblLoadingInfo.AutoSize = false;
					lblLoadingInfo.Location = new System.Drawing.Point(0, 0);
					lblLoadingInfo.Font = new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));

					lblLoadingInfo.Location = new System.Drawing.Point(0, 0);
					lblLoadingInfo.Name = "lblLoadingInfo";
					lblLoadingInfo.Size = new System.Drawing.Size(514 + lwidth, 200 + lheight);
					lblLoadingInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
					lblLoadingInfo.Text = string.Empty;
					#endregion
					#region (pnlMessage)
					// The panel has the same location and size as tvDbObjects and starts hidden.
					// Showing it covers the tree with the loading label.
					pnlMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					pnlMessage.AutoScroll = false;
					pnlMessage.BackColor = System.Drawing.SystemColors.Window;
					pnlMessage.Location = new System.Drawing.Point(0, 30);
					pnlMessage.Size = new System.Drawing.Size(514 + lwidth, 200 + lheight);

					pnlMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
					pnlMessage.Name = "pnlMessage";
					pnlMessage.Controls.Add(lblLoadingInfo);
					pnlMessage.Visible = false;
					#endregion
					#region (lblDbObjectsQuery)
					lblDbObjectsQuery.AutoSize = true;
					lblDbObjectsQuery.Font = new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));

					lblDbObjectsQuery.Location = new System.Drawing.Point(0, 10);
					lblDbObjectsQuery.Name = "lblDbObjectsQuery";
					lblDbObjectsQuery.Size = new System.Drawing.Size(324, 13);
					lblDbObjectsQuery.Text = "Which database objects do you want to include ?";
					#endregion
					#region (tvDbObjects)
					tvDbObjects.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
					// Check boxes are on, and AfterCheck is routed to TreeView_AfterCheck, so
					// checking a node is the way an object gets selected.
					tvDbObjects.CheckBoxes = true;
					tvDbObjects.Location = new System.Drawing.Point(0, 30);
					tvDbObjects.Name = "tvDbObjects";
					tvDbObjects.Size = new System.Drawing.Size(514 + lwidth, 200 + lheight);
					tvDbObjects.TabIndex = 0;
					tvDbObjects.AfterCheck += new TreeViewEventHandler(TreeView_AfterCheck);
					#endregion

					#region (cbGenDalaClasses)
					// The option checkboxes are anchored to the bottom and left. After their
					// initial placement from lheight, they move with the panel's lower edge when
					// it resizes. The rows run at 20-pixel steps: 235, 255, 275 and 295.
					this.cbGenDalaClasses.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
					this.cbGenDalaClasses.AutoSize = true;
					this.cbGenDalaClasses.Location = new System.Drawing.Point(0, 235 + lheight);
					this.cbGenDalaClasses.Name = "cbGenDalaClasses";
					this.cbGenDalaClasses.Size = new System.Drawing.Size(242, 17);
					this.cbGenDalaClasses.TabIndex = 1;
					this.cbGenDalaClasses.Text = "Generate data class for each database object";
					this.cbGenDalaClasses.UseVisualStyleBackColor = true;
					this.cbGenDalaClasses.CheckedChanged += new EventHandler(this.cbGenDalaClasses_CheckedChanged);
					#endregion
					#region (cbGenForeignKeyColumns)
					this.cbGenForeignKeyColumns.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
					this.cbGenForeignKeyColumns.AutoSize = true;
					// This option and the ones below it start disabled. Only the tree and
					// cbGenDalaClasses accept input when the controls are first built.
					this.cbGenForeignKeyColumns.Enabled = false;
					this.cbGenForeignKeyColumns.Location = new System.Drawing.Point(0, 255 + lheight);
					this.cbGenForeignKeyColumns.Name = "cbGenForeignKeyColumns";
					this.cbGenForeignKeyColumns.Size = new System.Drawing.Size(248, 17);
					this.cbGenForeignKeyColumns.TabIndex = 2;
					this.cbGenForeignKeyColumns.Text = "Include foreign key columns in data class";
					this.cbGenForeignKeyColumns.UseVisualStyleBackColor = true;
					this.cbGenForeignKeyColumns.CheckedChanged += new EventHandler(this.cbGenForeignKeyColumns_CheckedChanged);
					#endregion
					#region (cbIncDetailTableRef)
					this.cbIncDetailTableRef.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
					this.cbIncDetailTableRef.AutoSize = true;
					this.cbIncDetailTableRef.Enabled = false;
					this.cbIncDetailTableRef.Location = new System.Drawing.Point(0, 275 + lheight);
					this.cbIncDetailTableRef.Name = "cbIncDetailTableRef";
					this.cbIncDetailTableRef.Size = new System.Drawing.Size(220, 17);
					this.cbIncDetailTableRef.TabIndex = 3;
					this.cbIncDetailTableRef.Text = "Include detail-table related in master-table class";
					this.cbIncDetailTableRef.UseVisualStyleBackColor = true;
					#endregion
					#region (cbIncMasterRef)
					this.cbIncMasterRef.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
					this.cbIncMasterRef.AutoSize = true;
					this.cbIncMasterRef.Enabled = false;
					// This checkbox shares the 275 row with cbIncDetailTableRef, offset to x 257
					// so the two sit side by side.
					this.cbIncMasterRef.Location = new System.Drawing.Point(257, 275 + lheight);
					this.cbIncMasterRef.Name = "cbIncMasterRef";
					this.cbIncMasterRef.Size = new System.Drawing.Size(248, 17);
					this.cbIncMasterRef.TabIndex = 4;
					this.cbIncMasterRef.Text = "Include master-table related in detail-table class";
					this.cbIncMasterRef.UseVisualStyleBackColor = true;
					#endregion
					#region (cbTableRefModel)
					this.cbTableRefModel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
					this.cbTableRefModel.AutoSize = true;
					this.cbTableRefModel.Enabled = false;
					this.cbTableRefModel.Location = new System.Drawing.Point(0, 295 + lheight);
					this.cbTableRefModel.Name = "cbTableRefModel";
					this.cbTableRefModel.Size = new System.Drawing.Size(220, 17);
					this.cbTableRefModel.TabIndex = 5;
					this.cbTableRefModel.Text = "Use the table type reference than columns schema for return";
					this.cbTableRefModel.UseVisualStyleBackColor = true;
					#endregion
					#region (lblNamespace)
					this.lblNamespace.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
					this.lblNamespace.AutoSize = true;
					this.lblNamespace.Location = new System.Drawing.Point(0, 323 + lheight);
					this.lblNamespace.Name = "lblNamespace";
					this.lblNamespace.Size = new System.Drawing.Size(156, 13);
					this.lblNamespace.Text = "Data classes namespace :";
					#endregion
					#region (tbNamespace)
					this.tbNamespace.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
					this.tbNamespace.Enabled = false;
					// The text box is 3 pixels higher than its label at 323 so their text lines
					// up. Its width grows by lwidth, and it is anchored right as well as left, so
					// it stretches with the panel.
					this.tbNamespace.Location = new System.Drawing.Point(136, 320 + lheight);
					this.tbNamespace.Name = "tbNamespace";
					this.tbNamespace.Size = new System.Drawing.Size(380 + lwidth, 20);
					this.tbNamespace.TabIndex = 6;
					// The namespace is read when focus leaves the box, not on every keystroke.
					this.tbNamespace.LostFocus += new EventHandler(this.tbNamespace_LostFocus);
					#endregion
				}

				// fill panel control(s)
				panel.Controls.Add(this.pnlMessage);
				// pnlMessage was added first, so it sits at the front of the z-order. That keeps
				// it above the tree when both are visible.
				panel.Controls.Add(this.lblDbObjectsQuery);
				panel.Controls.Add(this.tvDbObjects);
				panel.Controls.Add(this.cbGenDalaClasses);
				panel.Controls.Add(this.cbGenForeignKeyColumns);
				panel.Controls.Add(this.cbIncDetailTableRef);
				panel.Controls.Add(this.cbIncMasterRef);
				panel.Controls.Add(this.cbTableRefModel);
				panel.Controls.Add(this.lblNamespace);
				panel.Controls.Add(this.tbNamespace);

				// resume layout into panel
				panel.ResumeLayout(false);
				// Layout was suspended while controls were added. PerformLayout then applies the
				// anchors once to the panel, and the same is done for the wizard.
				panel.PerformLayout();
				this._wizard.ResumeLayout(false);
				this._wizard.PerformLayout();

				// Set only after every control exists and is in the panel. The next call with the
				// same wizard skips the build block and reuses these instances.
				Initialized = true;
			}
			#endregion
		}
	}
}
