/*
 * Builds the data-connection page of the wizard inside a host panel. PaintGUI binds the page to
 * its owner wizard and panel and clears the panel. On the first call, or after the owner changes,
 * it creates a background worker and the page controls and wires their events to handlers of this
 * class. Every call then adds the same control instances to the panel in a fixed order and resumes
 * layout on both the panel and the wizard. IsCompleted records that the controls exist, so later
 * calls only re-attach them and keep their current values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    internal partial class ConnectionWizard : WizardBase
    {
        private partial class DataMapSettingsPage : IWizardStep
        {
            internal void PaintGUI(Panel container, ConnectionWizard owner)
            {
                // A null container or owner returns at once, so the page fields and the panel stay
                // exactly as they were.
                if ((null == container) || (null == owner))
                {
                    return;
                }

                // A different owner clears isValid and IsCompleted, which forces the controls
                // below to be rebuilt for that owner; the same owner keeps the existing controls.
                if (!object.ReferenceEquals(ownerWizard, owner))
                {
                    ownerWizard = owner;
                    isValid = IsCompleted = false;
                }
                // The controls are added to whichever panel is stored here; WinForms removes a
                // control from its old parent when it is added to a new one.
                if (!object.ReferenceEquals(pagePanel, container))
                {
                    pagePanel = container;
                }
                // Clear removes any controls from another page before this page's controls are
                // added; it does not dispose them.
                pagePanel.Controls.Clear();
                // Layout of the panel and the wizard stays suspended through all the property
                // changes and adds, and resumes once at the end of the method.
                pagePanel.SuspendLayout();
                ((Control)ownerWizard).SuspendLayout();
                // The shared header label is set on every call, not only when building, because
                // other pages can change it.
                ownerWizard.descriptionLabel.Text = "Choose Your Data Connection";
                // This block runs only for a fresh page or a new owner; it creates every control
                // that is added after the block.
                if (!IsCompleted)
                {
                    // The worker is only created and wired here; nothing in this method starts it.
                    clientWorker = new BackgroundWorker();
                    clientWorker.DoWork += new DoWorkEventHandler(this.clientWorker_DoWork);
                    clientWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.clientWorker_RunWorkerCompleted);
                    clientWorker.ProgressChanged += new ProgressChangedEventHandler(this.clientWorker_ProgressChanged);
                    clientWorker.WorkerReportsProgress = true;
                    clientWorker.WorkerSupportsCancellation = true;

                    // addWidth and addHeight are how far the panel exceeds a 516 by 352 base, and
                    // can be negative. For a 600 by 400 panel they are 84 and 48, so cbDataSource
                    // is 598 wide, tbConnStr is 178 high and ckSetDefaultConnection sits at y 329.
                    int addWidth = pagePanel.Width - 516;
                    int addHeight = pagePanel.Height - 352;

                    // Data Connection
                    lblInfo = new Label();
                    lblDataSource = new Label();
                    cbDataSource = new ComboBox();
                    cbDataProvider = new ComboBox();
                    lblDataProvider = new Label();
                    lblConnStr = new Label();
                    tbConnStr = new TextBox();
                    btnCreateConnStr = new Button();
                    ckSetDefaultConnection = new CheckBox();
                    tbConnectionName = new TextBox();
                    ckSaveAppConfig = new CheckBox();
                    ttMessage = new ToolTip();

                    // lblInfo is hidden and empty, anchored on all sides, and sized from the same
                    // base plus offsets as tbConnStr.
                    lblInfo.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top
                        | AnchorStyles.Bottom;
                    lblInfo.AutoSize = true;
                    lblInfo.AutoEllipsis = true;
                    lblInfo.Location = new Point(0, 140);
                    lblInfo.BackColor = System.Drawing.Color.White;
                    lblInfo.BorderStyle = BorderStyle.FixedSingle;
                    lblInfo.Padding = new Padding(10, 5, 10, 5);
                    // GraphicsUnit.Pixel makes the size 11 pixels rather than 11 points.
                    lblInfo.Font = new Font("Verdana", 11f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                    lblInfo.Location = new Point(0, 0);
                    lblInfo.Name = "lblInfo";
                    lblInfo.Size = new Size(514 + addWidth, 130 + addHeight);
                    lblInfo.TextAlign = ContentAlignment.MiddleCenter;
                    lblInfo.Text = string.Empty;
                    lblInfo.Visible = false;

                    lblDataSource.AutoSize = true;
                    lblDataSource.Font = new Font("Verdana", 11f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                    lblDataSource.Location = new Point(0, 10);
                    lblDataSource.Name = "lblDataSource";
                    lblDataSource.Size = new Size(90, 13);
                    lblDataSource.Text = "DataSource :";

                    cbDataSource.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    // DropDownList allows a choice only from the listed items, with no free
                    // typing.
                    cbDataSource.DropDownStyle = ComboBoxStyle.DropDownList;
                    cbDataSource.FormattingEnabled = true;
                    cbDataSource.Location = new Point(0, 30);
                    cbDataSource.Name = "cbDataSource";
                    cbDataSource.Size = new Size(514 + addWidth, 21);
                    cbDataSource.TabIndex = 0;
                    cbDataSource.SelectedIndexChanged += new EventHandler(this.cbDataSource_SelectedIndexChanged);

                    // DataProvider
                    cbDataProvider.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    cbDataProvider.DropDownStyle = ComboBoxStyle.DropDownList;
                    cbDataProvider.FormattingEnabled = true;
                    cbDataProvider.Location = new Point(0, 85);
                    cbDataProvider.Name = "cbDataProvider";
                    // At base size the provider box ends at x 382, which leaves room for
                    // btnCreateConnStr from x 389 to 514.
                    cbDataProvider.Size = new Size(382 + addWidth, 21);
                    cbDataProvider.TabIndex = 1;
                    // OwnerDrawFixed leaves drawing each item to cbDataProvider_DrawItem, so the
                    // list shows only what that handler paints.
                    cbDataProvider.DrawMode = DrawMode.OwnerDrawFixed;
                    cbDataProvider.DrawItem += new DrawItemEventHandler(cbDataProvider_DrawItem);
                    cbDataProvider.DropDownClosed += new EventHandler(cbDataProvider_DropDownClosed);
                    cbDataProvider.SelectedIndexChanged += new EventHandler(this.cbDataProvider_SelectedIndexChanged);
                    
                    lblDataProvider.AutoSize = true;
                    lblDataProvider.Font = new Font("Verdana", 11f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                    lblDataProvider.Location = new Point(0, 65);
                    lblDataProvider.Name = "lblDataProvider";
                    lblDataProvider.Size = new Size(101, 13);
                    lblDataProvider.Text = "DataProvider :";

                    // connection string
                    btnCreateConnStr.Anchor = AnchorStyles.Right | AnchorStyles.Top;
                    btnCreateConnStr.Location = new Point(389, 84);
                    btnCreateConnStr.Name = "btnCreateConnStr";
                    btnCreateConnStr.Size = new Size(125, 23);
                    btnCreateConnStr.TabIndex = 2;
                    btnCreateConnStr.Text = "Create Connection";
                    btnCreateConnStr.UseVisualStyleBackColor = true;
                    btnCreateConnStr.Click += new EventHandler(this.btnCreateConnStr_Click);

                    lblConnStr.AutoSize = true;
                    lblConnStr.Font = new Font("Verdana", 11f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                    lblConnStr.Location = new Point(0, 120);
                    lblConnStr.Name = "lblConnStr";
                    lblConnStr.Size = new Size(193, 13);
                    lblConnStr.Text = "Database connection string :";

                    tbConnStr.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top
                        | AnchorStyles.Bottom;
                    tbConnStr.Location = new Point(0, 140);
                    tbConnStr.Multiline = true;
                    tbConnStr.Name = "tbConnStr";
                    // The connection string cannot be typed in here. TabStop false removes it from
                    // the tab order, and its text changes are routed to tbConnStr_TextChanged.
                    tbConnStr.ReadOnly = true;
                    tbConnStr.Size = new Size(514 + addWidth, 130 + addHeight);
                    tbConnStr.TabStop = false;
                    tbConnStr.TextChanged += new EventHandler(this.tbConnStr_TextChanged);

                    ckSetDefaultConnection.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
                    ckSetDefaultConnection.AutoSize = true;
                    // The text box ends at y 270 plus addHeight, so the bottom-anchored controls
                    // start just below it at 281, 305 and 330 plus addHeight.
                    ckSetDefaultConnection.Location = new Point(0, 281 + addHeight);
                    ckSetDefaultConnection.Name = "ckSetDefaultConnection";
                    ckSetDefaultConnection.Size = new Size(220, 17);
                    ckSetDefaultConnection.TabIndex = 3;
                    ckSetDefaultConnection.Text = "Use as default connection settings in generated data classes as :";
                    ckSetDefaultConnection.UseVisualStyleBackColor = true;
                    ckSetDefaultConnection.CheckedChanged += new EventHandler(this.ckSetDefaultConnection_CheckedChanged);
                    ttMessage.SetToolTip(ckSetDefaultConnection, "By using default connection, you do not need to fill connection string in mapper class.");

                    tbConnectionName.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
                    // The name box and ckSaveAppConfig start disabled and are indented by 19
                    // pixels under ckSetDefaultConnection; nothing in this method enables them.
                    tbConnectionName.Enabled = false;
                    tbConnectionName.Location = new Point(19, 305 + addHeight);
                    tbConnectionName.Name = "tbConnectionName";
                    tbConnectionName.Size = new Size(495 + addWidth, 160 + addHeight);
                    tbConnectionName.TabIndex = 4;

                    ckSaveAppConfig.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
                    ckSaveAppConfig.AutoSize = true;
                    ckSaveAppConfig.Enabled = false;
                    ckSaveAppConfig.Location = new Point(19, 330 + addHeight);
                    ckSaveAppConfig.Name = "ckSaveAppConfig";
                    ckSaveAppConfig.Size = new Size(220, 17);
                    ckSaveAppConfig.TabIndex = 5;
                    ckSaveAppConfig.Text = "Save connection settings in configuration file";
                    ckSaveAppConfig.UseVisualStyleBackColor = true;
                    ttMessage.SetToolTip(ckSaveAppConfig, "It is recommended to save connection string in configuration file rather in data class attribute.");
                }

                // lblInfo is added first, which puts it at the front of the z-order, above the
                // text box it overlaps when shown. The adds run on every call, so a revisit shows
                // the same instances with their earlier values.
                pagePanel.Controls.Add(lblInfo);

                pagePanel.Controls.Add(lblDataSource);
                pagePanel.Controls.Add(cbDataSource);

                pagePanel.Controls.Add(lblDataProvider);
                pagePanel.Controls.Add(cbDataProvider);

                pagePanel.Controls.Add(btnCreateConnStr);

                pagePanel.Controls.Add(lblConnStr);
                pagePanel.Controls.Add(tbConnStr);

                pagePanel.Controls.Add(ckSetDefaultConnection);
                pagePanel.Controls.Add(tbConnectionName);
                pagePanel.Controls.Add(ckSaveAppConfig);

                // ResumeLayout(false) followed by PerformLayout applies the pending layout once,
                // first for the panel and then for the wizard.
                pagePanel.ResumeLayout(false);
                pagePanel.PerformLayout();
                ((Control)ownerWizard).ResumeLayout(false);
                ((Control)ownerWizard).PerformLayout();

                // Setting IsCompleted makes later calls with the same owner skip the creation
                // block; isValid is left unchanged here.
                IsCompleted = true;
            }
        }
    }
}
