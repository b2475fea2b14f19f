/*
 * Builds and shows the connection-choice step of the SQL object wizard inside a host panel.
 * ShowStep creates this step's controls and a BackgroundWorker once per wizard instance, attaches
 * their event handlers, and then re-adds the cached controls to the panel on every call. Control
 * sizes and positions grow by the amount the panel exceeds a 516 by 352 base size, so the layout
 * stretches with the panel. Layout of both the panel and the wizard is suspended while controls
 * are added and resumed once at the end.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.SqlObjWizard {
    internal partial class SqlObjectWizard {
        private partial class WizardPage : IWizardStep {

            /// <summary>
            /// Can be called repeatedly for the same step; the controlsCreated flag decides whether
            /// controls are built or only re-attached. If either argument is null, it returns
            /// without touching the panel or header.
            /// </summary>
            internal void ShowStep(Panel pPanel, SqlObjectWizard pWizard) {

                if (pPanel == null || pWizard == null) {
                    return;
                }

                // Switching to a different wizard clears IsLoaded and controlsCreated, so the
                // controls and worker are rebuilt for the new wizard; calling again with the same
                // wizard reuses them.
                if (wizard != pWizard) {
                    wizard = pWizard;
                    IsLoaded = controlsCreated = false;
                }

                // A new panel only changes where the controls go; they are not rebuilt, because
                // they are re-added below on every call.
                if (panel != pPanel) {
                    panel = pPanel;
                }

                // Clearing first removes whatever the previous step placed in the panel, so only
                // this step's controls remain after the adds below.
                panel.Controls.Clear();
                // Suspending layout on both containers avoids a layout pass per added control; it
                // is paired with the ResumeLayout and PerformLayout calls at the end.
                panel.SuspendLayout();
                wizard.SuspendLayout();
                wizard.lblHeader.Text = "Choose Your Data Connection";
                // Both values are assigned and used only inside the creation branch below.
                Int32 lWidth, lHeight;

                if (!controlsCreated) {
                    // The worker reports progress and can be cancelled; its work, completion and
                    // progress events go to TestConnection, TestConnectionCompleted and
                    // ProgressChanged.
                    LoadWorker = new BackgroundWorker();
                    LoadWorker.DoWork += new DoWorkEventHandler(TestConnection);
                    LoadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TestConnectionCompleted);
                    LoadWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
                    LoadWorker.WorkerReportsProgress = true;
                    LoadWorker.WorkerSupportsCancellation = true;
                    // Extra space beyond the base size. For a 600 by 400 panel, lWidth is 84 and
                    // lHeight is 48, so the data source box becomes 598 wide and the connection
                    // string box 598 by 178. Both values go negative on a smaller panel.
                    lWidth = panel.Width - 516;
                    lHeight = panel.Height - 352;
                    dtaLblInfo = new Label();
                    DataSourceLabel = new Label();
                    DataSourceBox = new ComboBox();
                    ProviderBox = new ComboBox();
                    ProviderLabel = new Label();
                    ConnectionStringLabel = new Label();
                    ConnectionStringBox = new TextBox();
                    BrowseButton = new Button();
                    UseDefaultNameCheckBox = new CheckBox();
                    NameTextBox = new TextBox();
                    NameOptionCheckBox = new CheckBox();
                    ProviderToolTip = new ToolTip();
                    // The info label is hidden and empty at first and anchored on all sides. It is
                    // added to the panel first, which puts it on top of the z-order, so when shown
                    // it covers the controls in its area.
                    dtaLblInfo.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
                    dtaLblInfo.AutoSize = true;
                    dtaLblInfo.AutoEllipsis = true;
                    dtaLblInfo.Location = new System.Drawing.Point(0, 140);
                    dtaLblInfo.BackColor = System.Drawing.Color.White;
                    dtaLblInfo.BorderStyle = BorderStyle.FixedSingle;
                    dtaLblInfo.Padding = new Padding(10, 5, 10, 5);
                    dtaLblInfo.Font = new System.Drawing.Font("Verdana", 11, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
                    dtaLblInfo.Location = new System.Drawing.Point(0, 0);
                    dtaLblInfo.Name = "lblInfo";
                    dtaLblInfo.Size = new System.Drawing.Size(514 + lWidth, 130 + lHeight);
                    dtaLblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    dtaLblInfo.Text = String.Empty;
                    dtaLblInfo.TextAlign = ContentAlignment.MiddleCenter;
                    dtaLblInfo.Visible = false;
                    DataSourceLabel.AutoSize = true;
                    DataSourceLabel.Font = new System.Drawing.Font("Verdana", 11, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
                    DataSourceLabel.Location = new System.Drawing.Point(0, 10);
                    DataSourceLabel.Name = "DataSourceLabel";
                    DataSourceLabel.Size = new System.Drawing.Size(90, 13);
                    DataSourceLabel.Text = "DataSource :";
                    DataSourceBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left
                                | AnchorStyles.Right)));
                    // DropDownList lets the user pick only listed items; selection changes go to
                    // OnDataSourceChanged.
                    DataSourceBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    DataSourceBox.FormattingEnabled = true;
                    DataSourceBox.Location = new System.Drawing.Point(0, 30);
                    DataSourceBox.Name = "cbDataSource";
                    DataSourceBox.Size = new System.Drawing.Size(514 + lWidth, 21);
                    DataSourceBox.TabIndex = 0;
                    DataSourceBox.SelectedIndexChanged += new EventHandler(OnDataSourceChanged);
                    ProviderBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left
                                | AnchorStyles.Right)));
                    ProviderBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    ProviderBox.FormattingEnabled = true;
                    ProviderBox.Location = new System.Drawing.Point(0, 85);
                    ProviderBox.Name = "cbDataProvider";
                    // Width 382 plus 7 pixels of gap leaves room for the 125-wide browse button at
                    // x 389, which together reach the 514 base width.
                    ProviderBox.Size = new System.Drawing.Size(382 + lWidth, 21);
                    ProviderBox.TabIndex = 1;
                    // With OwnerDrawFixed, the provider items are painted by ProviderBox_DrawItem
                    // rather than by the combo box itself.
                    ProviderBox.DrawMode = DrawMode.OwnerDrawFixed;
                    ProviderBox.DrawItem += new DrawItemEventHandler(ProviderBox_DrawItem);
                    ProviderBox.DropDownClosed += new EventHandler(ProviderBox_DropDownClosed);
                    ProviderBox.SelectedIndexChanged += new EventHandler(ProviderBox_SelectedIndexChanged);
                    ProviderLabel.AutoSize = true;
                    ProviderLabel.Font = new System.Drawing.Font("Verdana", 11, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
                    ProviderLabel.Location = new System.Drawing.Point(0, 65);
                    ProviderLabel.Name = "ProviderLabel";
                    ProviderLabel.Size = new System.Drawing.Size(101, 13);
                    ProviderLabel.Text = "DataProvider :";
                    // Anchored top and right so later panel resizes keep the button against the
                    // right edge.
                    BrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                    BrowseButton.Location = new System.Drawing.Point(389, 84);
                    BrowseButton.Name = "btnCreateConnStr";
                    BrowseButton.Size = new System.Drawing.Size(125, 23);
                    BrowseButton.TabIndex = 2;
                    BrowseButton.Text = "Create Connection";
                    BrowseButton.UseVisualStyleBackColor = true;
                    BrowseButton.Click += new EventHandler(OnBrowseButtonClick);
                    ConnectionStringLabel.AutoSize = true;
                    ConnectionStringLabel.Font = new System.Drawing.Font("Verdana", 11, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
                    ConnectionStringLabel.Location = new System.Drawing.Point(0, 120);
                    ConnectionStringLabel.Name = "ConnectionStringLabel";
                    ConnectionStringLabel.Size = new System.Drawing.Size(193, 13);
                    ConnectionStringLabel.Text = "Database connection string :";
                    ConnectionStringBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                                | AnchorStyles.Left)
                                | AnchorStyles.Right)));
                    // Read-only, multiline and skipped by Tab, so its text is set by code; changes
                    // are routed to ConnectionStringBox_TextChanged.
                    ConnectionStringBox.Location = new System.Drawing.Point(0, 140);
                    ConnectionStringBox.Multiline = true;
                    ConnectionStringBox.Name = "tbConnStr";
                    ConnectionStringBox.ReadOnly = true;
                    ConnectionStringBox.Size = new System.Drawing.Size(514 + lWidth, 130 + lHeight);
                    ConnectionStringBox.TabStop = false;
                    ConnectionStringBox.TextChanged += new EventHandler(ConnectionStringBox_TextChanged);
                    //
                    //ckSetDefaultConnection
                    //
                    UseDefaultNameCheckBox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    UseDefaultNameCheckBox.AutoSize = true;
                    // The connection string box ends at 270 plus lHeight, so this checkbox sits 11
                    // pixels below it and moves down with the extra height.
                    UseDefaultNameCheckBox.Location = new System.Drawing.Point(0, 281 + lHeight);
                    UseDefaultNameCheckBox.Name = "ckSetDefaultConnection";
                    UseDefaultNameCheckBox.Size = new System.Drawing.Size(220, 17);
                    UseDefaultNameCheckBox.TabIndex = 3;
                    UseDefaultNameCheckBox.Text = "Use as default connection settings in generated data classes as :";
                    UseDefaultNameCheckBox.UseVisualStyleBackColor = true;
                    // The only event handler attached among the three default-connection controls
                    // is this CheckedChanged.
                    UseDefaultNameCheckBox.CheckedChanged += new EventHandler(UseDefaultNameCheckBox_CheckedChanged);
                    ProviderToolTip.SetToolTip(UseDefaultNameCheckBox, "By using default connection, you do not need to fill connection string in mapper class.");
                    //
                    //tbConnectionName
                    //
                    NameTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                               | AnchorStyles.Right)));
                    // Starts disabled, as does the save-option checkbox below.
                    NameTextBox.Enabled = false;
                    // Indented 19 pixels beneath the default-connection checkbox.
                    NameTextBox.Location = new System.Drawing.Point(19, 305 + lHeight);
                    NameTextBox.Name = "tbConnectionName";
                    NameTextBox.Size = new System.Drawing.Size(495 + lWidth, 160 + lHeight);
                    NameTextBox.TabIndex = 4;
                    //
                    //ckSave
                    //
                    NameOptionCheckBox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    NameOptionCheckBox.AutoSize = true;
                    NameOptionCheckBox.Enabled = false;
                    NameOptionCheckBox.Location = new System.Drawing.Point(19, 330 + lHeight);
                    NameOptionCheckBox.Name = "ckSaveAppConfig";
                    NameOptionCheckBox.Size = new System.Drawing.Size(220, 17);
                    NameOptionCheckBox.TabIndex = 5;
                    NameOptionCheckBox.Text = "Save connection settings in configuration file";
                    NameOptionCheckBox.UseVisualStyleBackColor = true;
                    // The same ToolTip instance serves both checkboxes.
                    ProviderToolTip.SetToolTip(NameOptionCheckBox, "It is recommended to save connection string in configuration file rather in data class attribute.");
                }

                // These adds run on every call, in the same order, so the z-order stays the same
                // each time; Tab order follows the TabIndex values set above.
                panel.Controls.Add(dtaLblInfo);
                panel.Controls.Add(DataSourceLabel);
                panel.Controls.Add(DataSourceBox);
                panel.Controls.Add(ProviderLabel);
                panel.Controls.Add(ProviderBox);
                panel.Controls.Add(BrowseButton);
                panel.Controls.Add(ConnectionStringLabel);
                panel.Controls.Add(ConnectionStringBox);
                panel.Controls.Add(UseDefaultNameCheckBox);
                panel.Controls.Add(NameTextBox);
                panel.Controls.Add(NameOptionCheckBox);
                // ResumeLayout(false) skips the pending layout, and PerformLayout then runs a
                // single pass for the panel and then for the wizard.
                panel.ResumeLayout(false);
                panel.PerformLayout();
                wizard.ResumeLayout(false);
                wizard.PerformLayout();
                // Set only after all controls exist and are added, so the next call with the same
                // wizard skips creation and only re-adds them.
                controlsCreated = true;
            }
        }
    }
}
