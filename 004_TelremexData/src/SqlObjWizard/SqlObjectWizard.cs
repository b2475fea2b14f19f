using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.SqlObjWizard {
    internal partial class SqlObjectWizard {
        private partial class WizardPage : IWizardStep {

            /// <summary>
            /// Lays out the connection page in the given panel. Controls are built once per wizard
            /// and then only re-added, so later calls keep their current selection and text.
            /// </summary>
            internal void ShowStep(Panel pPanel, SqlObjectWizard pWizard) {

                // With a null panel or wizard the call does nothing, not even clearing the panel.
                if (pPanel == null || pWizard == null) {
                    return;
                }

                // A different wizard resets both flags, so the controls are built again for it.
                if (wizard != pWizard) {
                    wizard = pWizard;
                    isLoaded = controlsCreated = false;
                }

                if (hostPanel != pPanel) {
                    hostPanel = pPanel;
                }

                // Clear only detaches the previous controls without disposing them. This page's
                // cached controls are added back below.
                hostPanel.Controls.Clear();
                // Layout stays suspended while the controls are added and is resumed once at the
                // end.
                hostPanel.SuspendLayout();
                wizard.SuspendLayout();
                wizard.HeaderLabel.Text = "Choose Your Data Connection";
                Int32 lWidth, lHeight;

                if (!controlsCreated) {
                    LoadWorker = new BackgroundWorker();
                    LoadWorker.DoWork += new DoWorkEventHandler(LoadWorker_DoWork);
                    LoadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadWorker_RunWorkerCompleted);
                    LoadWorker.ProgressChanged += new ProgressChangedEventHandler(LoadWorker_ProgressChanged);
                    LoadWorker.WorkerReportsProgress = true;
                    LoadWorker.WorkerSupportsCancellation = true;
                    // lWidth and lHeight are the extra space beyond a 516 x 352 base layout. For
                    // example, a 600 x 400 panel gives 84 and 48, so the data source box is 514 +
                    // 84 = 598 wide. They are read only at creation; later resizing relies on the
                    // anchors.
                    lWidth = hostPanel.Width - 516;
                    lHeight = hostPanel.Height - 352;
                    dtaLblInfo = new Label();
                    lblDataSource = new Label();
                    DataSourceBox = new ComboBox();
                    ProviderBox = new ComboBox();
                    lblDataProvider = new Label();
                    lblConnStr = new Label();
                    ConnectionStringBox = new TextBox();
                    BrowseButton = new Button();
                    UseDefaultNameCheckBox = new CheckBox();
                    tbConnName = new TextBox();
                    chkSave = new CheckBox();
                    ProviderToolTip = new ToolTip();
                    // Starts hidden and empty, sized like the connection string box.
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
                    lblDataSource.AutoSize = true;
                    lblDataSource.Font = new System.Drawing.Font("Verdana", 11, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
                    lblDataSource.Location = new System.Drawing.Point(0, 10);
                    lblDataSource.Name = "lblDataSource";
                    lblDataSource.Size = new System.Drawing.Size(90, 13);
                    lblDataSource.Text = "DataSource :";
                    DataSourceBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left
                                | AnchorStyles.Right)));
                    // DropDownList allows only listed items, with no free text.
                    DataSourceBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    DataSourceBox.FormattingEnabled = true;
                    DataSourceBox.Location = new System.Drawing.Point(0, 30);
                    DataSourceBox.Name = "cbDataSource";
                    DataSourceBox.Size = new System.Drawing.Size(514 + lWidth, 21);
                    DataSourceBox.TabIndex = 0;
                    DataSourceBox.SelectedIndexChanged += new EventHandler(DataSourceBox_SelectedIndexChanged);
                    ProviderBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left
                                | AnchorStyles.Right)));
                    ProviderBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    ProviderBox.FormattingEnabled = true;
                    ProviderBox.Location = new System.Drawing.Point(0, 85);
                    ProviderBox.Name = "cbDataProvider";
                    // At lWidth 0 the box leaves a 7 px gap before the button at 389. The button
                    // then ends at 389 + 125 = 514, the same right edge as the full-width boxes.
                    ProviderBox.Size = new System.Drawing.Size(382 + lWidth, 21);
                    ProviderBox.TabIndex = 1;
                    // With OwnerDrawFixed, ProviderBox_DrawItem has to paint every item.
                    ProviderBox.DrawMode = DrawMode.OwnerDrawFixed;
                    ProviderBox.DrawItem += new DrawItemEventHandler(ProviderBox_DrawItem);
                    ProviderBox.DropDownClosed += new EventHandler(ProviderBox_DropDownClosed);
                    ProviderBox.SelectedIndexChanged += new EventHandler(ProviderSelectionChanged);
                    lblDataProvider.AutoSize = true;
                    lblDataProvider.Font = new System.Drawing.Font("Verdana", 11, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
                    lblDataProvider.Location = new System.Drawing.Point(0, 65);
                    lblDataProvider.Name = "lblDataProvider";
                    lblDataProvider.Size = new System.Drawing.Size(101, 13);
                    lblDataProvider.Text = "DataProvider :";
                    BrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
                    BrowseButton.Location = new System.Drawing.Point(389, 84);
                    BrowseButton.Name = "btnCreateConnStr";
                    BrowseButton.Size = new System.Drawing.Size(125, 23);
                    BrowseButton.TabIndex = 2;
                    BrowseButton.Text = "Create Connection";
                    BrowseButton.UseVisualStyleBackColor = true;
                    BrowseButton.Click += new EventHandler(BrowseButton_Click);
                    lblConnStr.AutoSize = true;
                    lblConnStr.Font = new System.Drawing.Font("Verdana", 11, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
                    lblConnStr.Location = new System.Drawing.Point(0, 120);
                    lblConnStr.Name = "lblConnStr";
                    lblConnStr.Size = new System.Drawing.Size(193, 13);
                    lblConnStr.Text = "Database connection string :";
                    ConnectionStringBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                                | AnchorStyles.Left)
                                | AnchorStyles.Right)));
                    ConnectionStringBox.Location = new System.Drawing.Point(0, 140);
                    ConnectionStringBox.Multiline = true;
                    ConnectionStringBox.Name = "tbConnStr";
                    // The connection string is set by code, not typed, and is skipped by Tab.
                    ConnectionStringBox.ReadOnly = true;
                    ConnectionStringBox.Size = new System.Drawing.Size(514 + lWidth, 130 + lHeight);
                    ConnectionStringBox.TabStop = false;
                    ConnectionStringBox.TextChanged += new EventHandler(ConnectionStringBox_TextChanged);
                    //
                    //ckSetDefaultConnection
                    //
                    UseDefaultNameCheckBox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    UseDefaultNameCheckBox.AutoSize = true;
                    // The bottom controls follow lHeight so they stay below the connection string
                    // box. That box ends at 140 + 130 + lHeight, so this check box sits 11 px
                    // under it.
                    UseDefaultNameCheckBox.Location = new System.Drawing.Point(0, 281 + lHeight);
                    UseDefaultNameCheckBox.Name = "ckSetDefaultConnection";
                    UseDefaultNameCheckBox.Size = new System.Drawing.Size(220, 17);
                    UseDefaultNameCheckBox.TabIndex = 3;
                    UseDefaultNameCheckBox.Text = "Use as default connection settings in generated data classes as :";
                    UseDefaultNameCheckBox.UseVisualStyleBackColor = true;
                    UseDefaultNameCheckBox.CheckedChanged += new EventHandler(UseDefaultNameCheckBox_CheckedChanged);
                    ProviderToolTip.SetToolTip(UseDefaultNameCheckBox, "By using default connection, you do not need to fill connection string in mapper class.");
                    //
                    //tbConnectionName
                    //
                    tbConnName.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                               | AnchorStyles.Right)));
                    // The connection name box and the save option start disabled.
                    tbConnName.Enabled = false;
                    tbConnName.Location = new System.Drawing.Point(19, 305 + lHeight);
                    tbConnName.Name = "tbConnectionName";
                    tbConnName.Size = new System.Drawing.Size(495 + lWidth, 160 + lHeight);
                    tbConnName.TabIndex = 4;
                    //
                    //ckSave
                    //
                    chkSave.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
                    chkSave.AutoSize = true;
                    chkSave.Enabled = false;
                    chkSave.Location = new System.Drawing.Point(19, 330 + lHeight);
                    chkSave.Name = "ckSaveAppConfig";
                    chkSave.Size = new System.Drawing.Size(220, 17);
                    chkSave.TabIndex = 5;
                    chkSave.Text = "Save connection settings in configuration file";
                    chkSave.UseVisualStyleBackColor = true;
                    ProviderToolTip.SetToolTip(chkSave, "It is recommended to save connection string in configuration file rather in data class attribute.");
                }

                // These are re-added on every call because the panel was cleared above. Add order
                // sets z-order: dtaLblInfo, added first, is drawn above the rest.
                hostPanel.Controls.Add(dtaLblInfo);
                hostPanel.Controls.Add(lblDataSource);
                hostPanel.Controls.Add(DataSourceBox);
                hostPanel.Controls.Add(lblDataProvider);
                hostPanel.Controls.Add(ProviderBox);
                hostPanel.Controls.Add(BrowseButton);
                hostPanel.Controls.Add(lblConnStr);
                hostPanel.Controls.Add(ConnectionStringBox);
                hostPanel.Controls.Add(UseDefaultNameCheckBox);
                hostPanel.Controls.Add(tbConnName);
                hostPanel.Controls.Add(chkSave);
                // Passing false skips an immediate layout. PerformLayout then applies it once for
                // all added controls.
                hostPanel.ResumeLayout(false);
                hostPanel.PerformLayout();
                wizard.ResumeLayout(false);
                wizard.PerformLayout();
                // Set only after everything is in place, so the next call for this wizard skips
                // creation.
                controlsCreated = true;
            }
        }
    }
}
