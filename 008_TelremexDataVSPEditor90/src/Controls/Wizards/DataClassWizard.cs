/*
 * Builds and shows the data-connection page of a wizard inside a host panel. Show lays out labels,
 * two drop-down lists, a create-connection button, a read-only connection-string box, a text box
 * and two check boxes, sizing them from how far the panel differs from a 516 by 352 design size.
 * The controls and a background worker are built on the first call for a given owner wizard; later
 * calls for the same wizard re-add the existing controls. Layout is suspended on both the panel
 * and the wizard while controls are added, then resumed once at the end.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class DataClassWizard
    {
        private partial class DataConnectionStep : IWizardStep
        {
            /// <summary>
            /// When either argument is null the call does nothing at all, so no header text is set
            /// and no controls are added.
            /// </summary>
            internal void Show(Panel targetPanel, DataClassWizard ownerWizard)
            {
                if (targetPanel != null && ownerWizard != null)
                {
                    // A different owner wizard clears both flags, so the controls and worker are
                    // built again for it; the same wizard reuses what it already has.
                    if (wizard != ownerWizard)
                    {
                        wizard = ownerWizard;
                        dataLoaded = isInitialized = false;
                    }

                    // Replacing the panel does not reset isInitialized, so controls sized for an
                    // earlier panel are reused as they are.
                    if (panel != targetPanel)
                    {
                        panel = targetPanel;
                    }
                    // Clearing first removes whatever another step put in the panel, so after the
                    // Add calls below only this step's controls remain.
                    panel.Controls.Clear();
                    // Both layouts stay suspended through the many property changes and adds, so
                    // layout runs once at the end instead of after each change.
                    panel.SuspendLayout();
                    wizard.SuspendLayout();
                    // The header is set on every call, so it is restored when this step is shown
                    // again.
                    wizard.headerLabel.Text = "Choose Your Data Connection";
                    if (!isInitialized)
                    {
                        // The worker reports progress and can be cancelled; its DoWork, completion
                        // and progress handlers are methods of this class.
                        worker = new BackgroundWorker();
                        worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
                        worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
                        worker.WorkerReportsProgress = true;
                        worker.WorkerSupportsCancellation = true;
                        // Example: a 600 by 400 panel gives widthDelta 84 and heightDelta 48, so
                        // the info label and connection-string box become 598 by 178 and the
                        // default-connection check box moves down to y 329. A smaller panel gives
                        // negative deltas and shrinks them.
                        int widthDelta = panel.Width - 516;
                        int heightDelta = panel.Height - 352;
                        infoLabel = new Label();
                        dataSourceLabel = new Label();
                        dataSourceComboBox = new ComboBox();
                        dataProviderComboBox = new ComboBox();
                        dataProviderLabel = new Label();
                        connectionStringLabel = new Label();
                        connectionStringTextBox = new TextBox();
                        createConnectionButton = new Button();
                        setDefaultConnectionCheckBox = new CheckBox();
                        connectionNameTextBox = new TextBox();
                        saveAppConfigCheckBox = new CheckBox();
                        toolTip = new ToolTip();
                        infoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        infoLabel.AutoSize = true;
                        infoLabel.AutoEllipsis = true;
                        infoLabel.Location = new Point(0, 140);
                        infoLabel.BackColor = Color.White;
                        infoLabel.BorderStyle = BorderStyle.FixedSingle;
                        infoLabel.Padding = new Padding(10, 5, 10, 5);
                        infoLabel.Font = new Font("Verdana", 11F, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                        // This second Location is the one in effect, so the label sits at the
                        // top-left; anchored on all four sides it stretches with the panel, and it
                        // starts hidden with no text.
                        infoLabel.Location = new Point(0, 0);
                        infoLabel.Name = "lblInfo";
                        // The 514 base width leaves two pixels of the 516 design width free.
                        infoLabel.Size = new Size(514 + widthDelta, 130 + heightDelta);
                        infoLabel.TextAlign = ContentAlignment.MiddleCenter;
                        infoLabel.Text = string.Empty;
                        infoLabel.Visible = false;
                        dataSourceLabel.AutoSize = true;
                        dataSourceLabel.Font = new Font("Verdana", 11F, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                        dataSourceLabel.Location = new Point(0, 10);
                        dataSourceLabel.Name = "lblDataSource";
                        dataSourceLabel.Size = new Size(90, 13);
                        dataSourceLabel.Text = "DataSource :";
                        dataSourceComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        dataSourceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                        dataSourceComboBox.FormattingEnabled = true;
                        dataSourceComboBox.Location = new Point(0, 30);
                        dataSourceComboBox.Name = "cbDataSource";
                        dataSourceComboBox.Size = new Size(514 + widthDelta, 21);
                        dataSourceComboBox.TabIndex = 0;
                        dataSourceComboBox.SelectedIndexChanged += new EventHandler(DataSourceComboBox_SelectedIndexChanged);
                        dataProviderComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        dataProviderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                        dataProviderComboBox.FormattingEnabled = true;
                        dataProviderComboBox.Location = new Point(0, 85);
                        dataProviderComboBox.Name = "cbDataProvider";
                        // The 382 width stops short of the button at x 389, which is 125 wide and
                        // so ends at 514. Anchored Top and Right, the button moves with the right
                        // edge while the list stretches.
                        dataProviderComboBox.Size = new Size(382 + widthDelta, 21);
                        dataProviderComboBox.TabIndex = 1;
                        // With OwnerDrawFixed the list paints nothing itself; each item appears
                        // only through DataProviderComboBox_DrawItem.
                        dataProviderComboBox.DrawMode = DrawMode.OwnerDrawFixed;
                        dataProviderComboBox.DrawItem += new DrawItemEventHandler(DataProviderComboBox_DrawItem);
                        dataProviderComboBox.DropDownClosed += new EventHandler(DataProviderComboBox_DropDownClosed);
                        dataProviderComboBox.SelectedIndexChanged += new EventHandler(DataProviderComboBox_SelectedIndexChanged);
                        dataProviderLabel.AutoSize = true;
                        dataProviderLabel.Font = new Font("Verdana", 11F, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                        dataProviderLabel.Location = new Point(0, 65);
                        dataProviderLabel.Name = "lblDataProvider";
                        dataProviderLabel.Size = new Size(101, 13);
                        dataProviderLabel.Text = "DataProvider :";
                        createConnectionButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                        createConnectionButton.Location = new Point(389, 84);
                        createConnectionButton.Name = "btnCreateConnStr";
                        createConnectionButton.Size = new Size(125, 23);
                        createConnectionButton.TabIndex = 2;
                        createConnectionButton.Text = "Create Connection";
                        createConnectionButton.UseVisualStyleBackColor = true;
                        createConnectionButton.Click += new EventHandler(CreateConnectionButton_Click);
                        connectionStringLabel.AutoSize = true;
                        connectionStringLabel.Font = new Font("Verdana", 11F, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                        connectionStringLabel.Location = new Point(0, 120);
                        connectionStringLabel.Name = "lblConnStr";
                        connectionStringLabel.Size = new Size(193, 13);
                        connectionStringLabel.Text = "Database connection string :";
                        connectionStringTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        connectionStringTextBox.Location = new Point(0, 140);
                        connectionStringTextBox.Multiline = true;
                        connectionStringTextBox.Name = "tbConnStr";
                        // The box is read-only and skipped by Tab, so its text comes from code
                        // rather than typing, and changes to it reach
                        // ConnectionStringTextBox_TextChanged.
                        connectionStringTextBox.ReadOnly = true;
                        connectionStringTextBox.Size = new Size(514 + widthDelta, 130 + heightDelta);
                        connectionStringTextBox.TabStop = false;
                        connectionStringTextBox.TextChanged += new EventHandler(ConnectionStringTextBox_TextChanged);
                        // The bottom controls add heightDelta to their y so they stay below the
                        // connection-string box, which ends at 270 plus heightDelta; the check box
                        // starts 11 pixels lower, at 281 plus heightDelta.
                        setDefaultConnectionCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                        setDefaultConnectionCheckBox.AutoSize = true;
                        setDefaultConnectionCheckBox.Location = new Point(0, 281 + heightDelta);
                        setDefaultConnectionCheckBox.Name = "ckSetDefaultConnection";
                        setDefaultConnectionCheckBox.Size = new Size(220, 17);
                        setDefaultConnectionCheckBox.TabIndex = 3;
                        setDefaultConnectionCheckBox.Text = "Use as default connection settings in generated data classes as :";
                        setDefaultConnectionCheckBox.UseVisualStyleBackColor = true;
                        setDefaultConnectionCheckBox.CheckedChanged += new EventHandler(SetDefaultConnectionCheckBox_CheckedChanged);
                        toolTip.SetToolTip(setDefaultConnectionCheckBox, "By using default connection, you do not need to fill connection string in mapper class.");
                        connectionNameTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        // Both the name box and the save-config check box start disabled, and
                        // nothing in this method enables them; only the default-connection check
                        // box has a CheckedChanged handler attached here.
                        connectionNameTextBox.Enabled = false;
                        // The x of 19 indents this box and the check box below it under the
                        // default-connection check box.
                        connectionNameTextBox.Location = new Point(19, 305 + heightDelta);
                        connectionNameTextBox.Name = "tbConnectionName";
                        connectionNameTextBox.Size = new Size(495 + widthDelta, 160 + heightDelta);
                        connectionNameTextBox.TabIndex = 4;
                        saveAppConfigCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                        saveAppConfigCheckBox.AutoSize = true;
                        saveAppConfigCheckBox.Enabled = false;
                        saveAppConfigCheckBox.Location = new Point(19, 330 + heightDelta);
                        saveAppConfigCheckBox.Name = "ckSaveAppConfig";
                        saveAppConfigCheckBox.Size = new Size(220, 17);
                        saveAppConfigCheckBox.TabIndex = 5;
                        saveAppConfigCheckBox.Text = "Save connection settings in configuration file";
                        saveAppConfigCheckBox.UseVisualStyleBackColor = true;
                        toolTip.SetToolTip(saveAppConfigCheckBox, "It is recommended to save connection string in configuration file rather in data class attribute.");
                    }
                    // The adds run on every call, because the panel was just cleared. Controls
                    // added earlier sit in front in WinForms, so the info label, added first,
                    // covers the drop-down lists in the same top area when it is made visible.
                    panel.Controls.Add(infoLabel);
                    panel.Controls.Add(dataSourceLabel);
                    panel.Controls.Add(dataSourceComboBox);
                    panel.Controls.Add(dataProviderLabel);
                    panel.Controls.Add(dataProviderComboBox);
                    panel.Controls.Add(createConnectionButton);
                    panel.Controls.Add(connectionStringLabel);
                    panel.Controls.Add(connectionStringTextBox);
                    panel.Controls.Add(setDefaultConnectionCheckBox);
                    panel.Controls.Add(connectionNameTextBox);
                    panel.Controls.Add(saveAppConfigCheckBox);
                    // Resuming with false and then calling PerformLayout applies the anchors and
                    // sizes in a single pass, first for the panel and then for the wizard.
                    panel.ResumeLayout(false);
                    panel.PerformLayout();
                    wizard.ResumeLayout(false);
                    wizard.PerformLayout();
                    // The flag is set only after every control exists and has been added, so the
                    // next call for the same wizard skips the construction block.
                    isInitialized = true;
                }
            }
        }
    }
}
