/*
 * Builds the "Choose Your Database Objects" page of a wizard inside a content panel that the owner
 * control supplies. ResetControl creates the page's controls and a BackgroundWorker only the first
 * time it runs for a given owner. It sizes them from how far the panel exceeds a 516 by 352 base.
 * Every call then clears the panel and adds the same control instances back. The fields
 * ownerControl, pnlContent, isDirty and backworker_HasBeenLoaded persist between calls and decide
 * whether the controls are rebuilt or reused.
 */
#region Namespace Reference

using System;
using System.Windows.Forms;
using System.ComponentModel;

using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;

#endregion
namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
	/// <summary>
	/// Represents a wizard step that allow to generate data classes depending of specified settings.
	/// </summary>
	internal partial class 
		ReverseEngineeringWidthNameSpaceStepCtrl
	{
		#region Classes

		#region DbObjectsStep Class

		private partial class DbObjectsStep : IWizardStep
		{
			#region Methods

			#region State Control

			#region ResetControl

			/// <summary>
			/// Puts the page into panContent for ownerControl. If either argument is null it
			/// returns before touching any state. Layout is suspended on both the panel and the
			/// owner while controls are added, and resumed at the end.
			/// </summary>
			internal void ResetControl(Panel panContent, ReverseEngineeringWidthNameSpaceStepCtrl ownerControl)
			{
				if ((panContent == null) || (ownerControl == null))
				{
					return;
				}
				// A different owner means the cached controls belong to another wizard instance.
				// Clearing backworker_HasBeenLoaded forces the creation block below to run again
				// for the new owner.
				if (this.ownerControl != ownerControl)
				{
					this.ownerControl = ownerControl;
					// The chained assignment sets both flags to false, so switching owners also
					// discards any pending dirty state.
					this.isDirty = this.backworker_HasBeenLoaded = false;
				}
				// Clear the target panel
				if (this.pnlContent != panContent)
				{
					// The panel is remembered so later calls with the same panel reuse it.
					this.pnlContent = panContent;
				}
				// Clearing removes the controls from the panel without disposing them. The
				// instances kept in fields are added back further down, so nothing is created
				// twice on repeat calls.
				this.pnlContent.Controls.Clear();
				// Suspending layout on both containers avoids a layout pass for each of the ten
				// controls added below.
				this.pnlContent.SuspendLayout();
				this.ownerControl.SuspendLayout();

				// The title is set on every call, including calls that reuse the existing
				// controls.
				this.ownerControl.lblTitle.Text = "Choose Your Database Objects";

				// Everything up to the closing brace, creation and property setup alike, runs once
				// per owner. Sizes are therefore computed from the panel's size at that moment,
				// and later resizing relies on each control's Anchor.
				if (!this.backworker_HasBeenLoaded)
				{
					// Specifies the loadingInfoLabel width and height relative to content panel size
					int lblLoadingInfoWidthOffset = ((this.pnlContent.Width - 516));
					// The offsets are measured against a 516 by 352 base. For a 600 by 400 panel
					// they are 84 and 48, so the tree becomes 598 by 248. A 516 by 352 panel gives
					// 0 and 0 and a 514 by 200 tree. A panel smaller than the base gives negative
					// offsets.
					int lblLoadingInfoHeightOffset = ((this.pnlContent.Height - 352));
					// Specifies multithreading operations
					this.backgroundWorker = new BackgroundWorker();
					// A new worker is created and its handlers are attached on each rebuild. This
					// method does not start it.
					this.backgroundWorker.DoWork += 
						new DoWorkEventHandler(BackgroundWorker_DoWork);
					this.backgroundWorker.RunWorkerCompleted += 
						new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
					this.backgroundWorker.ProgressChanged +=
						new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
					// Progress reporting and cancellation must be enabled here, or ReportProgress
					// and CancelAsync on this worker would throw.
					this.backgroundWorker.WorkerReportsProgress = true;
					this.backgroundWorker.WorkerSupportsCancellation = true;

					// Creates the loadingInfoLabel Label
					this.loadingInfoLabel = new Label();

					// Creates the tvDbObjects TreeView
					this.tvDbObjects = new TreeView();

					// Creates the lblDbObjectsQuery Label
					this.lblDbObjectsQuery = new Label();

					// Creates the generateDataClassesCheckBox CheckBox
					this.generateDataClassesCheckBox = new CheckBox();

					// Creates the cbGenForeignKeyColumns CheckBox
					this.cbGenForeignKeyColumns = new CheckBox();

					// Creates the cbIncDetailTableRef CheckBox
					this.cbIncDetailTableRef = new CheckBox();

					// Creates the cbIncMasterRef CheckBox
					this.cbIncMasterRef = new CheckBox();

					// Creates the tableRefModelCheckBox CheckBox
					this.tableRefModelCheckBox = new CheckBox();

					// Creates the lblNamespace Label
					this.lblNamespace = new Label();

					// Creates the namespaceTextBox TextBox
					this.namespaceTextBox = new TextBox();

					// Creates the messagePanel Panel
					this.messagePanel = new Panel();

				// Sets the properties of loadingInfoLabel Label
				this.loadingInfoLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
							| (AnchorStyles.Left | AnchorStyles.Right))));
				// With AutoSize off, the label keeps the fixed size set below. MiddleCenter then
				// places its text in the middle of the message area.
				this.loadingInfoLabel.AutoSize = false;
				this.loadingInfoLabel.Location = new System.Drawing.Point(0, 0);
				this.loadingInfoLabel.Font = new System.Drawing.Font("Verdana", 11F,
					System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
				this.loadingInfoLabel.Location = new System.Drawing.Point(0, 0);
				this.loadingInfoLabel.Name = "lblLoadingInfo";
				// The label uses the same size as the message panel that holds it, so it fills
				// that panel from its origin.
				this.loadingInfoLabel.Size = new System.Drawing.Size((514 + lblLoadingInfoWidthOffset), (200 + lblLoadingInfoHeightOffset));
				this.loadingInfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
				this.loadingInfoLabel.Text = string.Empty;

				// Sets the properties of messagePanel Panel
				this.messagePanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
							| (AnchorStyles.Left | AnchorStyles.Right))));
				this.messagePanel.AutoScroll = false;
				this.messagePanel.BackColor = System.Drawing.SystemColors.Window;
				// The message panel takes the same location and size as the tree, so it covers the
				// tree exactly when shown. It starts hidden, which leaves the tree visible.
				this.messagePanel.Location = new System.Drawing.Point(0, 30);
				this.messagePanel.Size = new System.Drawing.Size((514 + lblLoadingInfoWidthOffset), (200 + lblLoadingInfoHeightOffset));
				this.messagePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
				this.messagePanel.Name = "pnlMessage";
				// The loading label is added to the message panel rather than to the content
				// panel, so it appears only when the message panel is visible.
				this.messagePanel.Controls.Add(this.loadingInfoLabel);
				this.messagePanel.Visible = false;


				// Sets the properties of lblDbObjectsQuery Label
				this.lblDbObjectsQuery.AutoSize = true;
				this.lblDbObjectsQuery.Font = new System.Drawing.Font("Verdana",
					11F, System.Drawing.FontStyle.Bold,
					System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
				this.lblDbObjectsQuery.Location = new System.Drawing.Point(0, 10);
				this.lblDbObjectsQuery.Name = "lblDbObjectsQuery";
				this.lblDbObjectsQuery.Size = new System.Drawing.Size(324, 13);
				this.lblDbObjectsQuery.Text =
					"Which database objects do you want to include ?";

				// Sets the properties of tvDbObjects TreeView
				this.tvDbObjects.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
				this.tvDbObjects.CheckBoxes = true;
				this.tvDbObjects.Location = new System.Drawing.Point(0, 30);
				this.tvDbObjects.Name = "tvDbObjects";
				this.tvDbObjects.Size = new System.Drawing.Size((514 + lblLoadingInfoWidthOffset), (200 + lblLoadingInfoHeightOffset));
				this.tvDbObjects.TabIndex = 0;
				// Checking or unchecking any node raises TvDbObjects_AfterCheck.
				this.tvDbObjects.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(TvDbObjects_AfterCheck);

				// Sets the properties of generateDataClassesCheckBox CheckBox
				this.generateDataClassesCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.generateDataClassesCheckBox.AutoSize = true;
				// The options run down in 20-pixel steps from 235 plus the height offset. The
				// tree's bottom edge is 30 + 200 + offset, so the first checkbox always sits 5
				// pixels below the tree whatever the panel height.
				this.generateDataClassesCheckBox.Location = new System.Drawing.Point(0, (235 + lblLoadingInfoHeightOffset));
				this.generateDataClassesCheckBox.Name = "cbGenDalaClasses";
				this.generateDataClassesCheckBox.Size = new System.Drawing.Size(242, 17);
				this.generateDataClassesCheckBox.TabIndex = 1;
				this.generateDataClassesCheckBox.Text =
					"Generate data class for each database object";
				this.generateDataClassesCheckBox.UseVisualStyleBackColor = true;
				// This checkbox is the only option not disabled at creation. Its CheckedChanged
				// handler is attached here.
				this.generateDataClassesCheckBox.CheckedChanged +=
					new System.EventHandler(GenerateDataClassesCheckBox_CheckedChanged);

				// Sets the properties of cbGenForeignKeyColumns CheckBox
				this.cbGenForeignKeyColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.cbGenForeignKeyColumns.AutoSize = true;
				// The foreign key, detail, master and table-reference checkboxes and the namespace
				// box all start disabled.
				this.cbGenForeignKeyColumns.Enabled = false;
				this.cbGenForeignKeyColumns.Location = new System.Drawing.Point(0, (255 + lblLoadingInfoHeightOffset));
				this.cbGenForeignKeyColumns.Name = "cbGenForeignKeyColumns";
				this.cbGenForeignKeyColumns.Size = new System.Drawing.Size(248, 17);
				this.cbGenForeignKeyColumns.TabIndex = 2;
				this.cbGenForeignKeyColumns.Text =
					"Include foreign key columns in data class";
				this.cbGenForeignKeyColumns.UseVisualStyleBackColor = true;
				// Toggling the foreign key option raises CbGenForeignKeyColumns_CheckedChanged.
				this.cbGenForeignKeyColumns.CheckedChanged +=
					new System.EventHandler(CbGenForeignKeyColumns_CheckedChanged);

				// Sets the properties of cbIncDetailTableRef CheckBox
				this.cbIncDetailTableRef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.cbIncDetailTableRef.AutoSize = true;
				this.cbIncDetailTableRef.Enabled = false;
				this.cbIncDetailTableRef.Location = new System.Drawing.Point(0, (275 + lblLoadingInfoHeightOffset));
				this.cbIncDetailTableRef.Name = "cbIncDetailTableRef";
				this.cbIncDetailTableRef.Size = new System.Drawing.Size(220, 17);
				this.cbIncDetailTableRef.TabIndex = 3;
				this.cbIncDetailTableRef.Text =
					"Include detail-table related in master-table class";
				this.cbIncDetailTableRef.UseVisualStyleBackColor = true;

              // Sets the properties of cbIncMasterRef CheckBox
				this.cbIncMasterRef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.cbIncMasterRef.AutoSize = true;
				this.cbIncMasterRef.Enabled = false;
				// An x of 257 places this option on the same 275 row as cbIncDetailTableRef, to
				// its right.
				this.cbIncMasterRef.Location = new System.Drawing.Point(257, (275 + lblLoadingInfoHeightOffset));
				this.cbIncMasterRef.Name = "cbIncMasterRef";
				this.cbIncMasterRef.Size = new System.Drawing.Size(248, 17);
				this.cbIncMasterRef.TabIndex = 4;
				this.cbIncMasterRef.Text =
					"Include master-table related in detail-table class";
				this.cbIncMasterRef.UseVisualStyleBackColor = true;

              // Sets the properties of tableRefModelCheckBox CheckBox
				this.tableRefModelCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.tableRefModelCheckBox.AutoSize = true;
				this.tableRefModelCheckBox.Enabled = false;
				// At y 295 plus offset this is the last checkbox row, 20 pixels below the detail
				// and master pair.
				this.tableRefModelCheckBox.Location = new System.Drawing.Point(0, (295 + lblLoadingInfoHeightOffset));
				this.tableRefModelCheckBox.Name = "cbTableRefModel";
				this.tableRefModelCheckBox.Size = new System.Drawing.Size(220, 17);
				this.tableRefModelCheckBox.TabIndex = 5;
				this.tableRefModelCheckBox.Text =
					"Use the table type reference than columns schema for return";
				this.tableRefModelCheckBox.UseVisualStyleBackColor = true;

               // Sets the properties of lblNamespace Label
				this.lblNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.lblNamespace.AutoSize = true;
				// The label sits 3 pixels lower than the text box at 320 plus offset.
				this.lblNamespace.Location = new System.Drawing.Point(0, (323 + lblLoadingInfoHeightOffset));
				this.lblNamespace.Name = "lblNamespace";
				this.lblNamespace.Size = new System.Drawing.Size(156, 13);
				this.lblNamespace.Text = "Data classes namespace :";

				// Sets the properties of namespaceTextBox TextBox
				this.namespaceTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right));
				this.namespaceTextBox.Enabled = false;
				// The box starts at x 136 and is 380 + offset wide, so its right edge is 516 +
				// offset, the panel's own width. For a 600-wide panel it is 464 wide and ends at
				// 600. The Right anchor keeps that edge aligned as the panel resizes.
				this.namespaceTextBox.Location = new System.Drawing.Point(136, (320 + lblLoadingInfoHeightOffset));
				this.namespaceTextBox.Name = "tbNamespace";
				this.namespaceTextBox.Size = new System.Drawing.Size((380 + lblLoadingInfoWidthOffset), 20);
				this.namespaceTextBox.TabIndex = 6;
				// The namespace entry is handled when the box loses focus, not on each keystroke.
				this.namespaceTextBox.LostFocus +=
					new System.EventHandler(NamespaceTextBox_LostFocus);
				}

				// Adds controls to the content panel
				this.pnlContent.Controls.Add(this.messagePanel);
				this.pnlContent.Controls.Add(this.lblDbObjectsQuery);
				this.pnlContent.Controls.Add(this.tvDbObjects);
				this.pnlContent.Controls.Add(this.generateDataClassesCheckBox);
				this.pnlContent.Controls.Add(this.cbGenForeignKeyColumns);
				this.pnlContent.Controls.Add(this.cbIncDetailTableRef);
				this.pnlContent.Controls.Add(this.cbIncMasterRef);
				this.pnlContent.Controls.Add(this.tableRefModelCheckBox);
				this.pnlContent.Controls.Add(this.lblNamespace);
				this.pnlContent.Controls.Add(this.namespaceTextBox);
				// ResumeLayout(false) skips an immediate layout, and PerformLayout then runs a
				// single pass. The owner gets the same treatment once its panel is done.
				this.pnlContent.ResumeLayout(false);
				this.pnlContent.PerformLayout();
				this.ownerControl.ResumeLayout(false);
				this.ownerControl.PerformLayout();

				// Setting the flag only after everything is added means the next call with the
				// same owner skips creation and just re-adds these controls.
				this.backworker_HasBeenLoaded = true;
			}

			#endregion

			#endregion

			#endregion
		}

		#endregion
		#endregion
	}
}
