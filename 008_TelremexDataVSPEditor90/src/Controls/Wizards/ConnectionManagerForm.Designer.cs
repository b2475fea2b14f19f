namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Telremex.Data.VSPEditor.Controls;

    /// <summary>
    /// The connection manager wizard: a header above the page of the current step and the four
    /// wizard buttons of <see cref="WizardBase"/>. It opens on the trial page.
    /// </summary>
    internal partial class ConnectionManagerForm : WizardBase
    {
        internal Label lblHeader;

        public ConnectionManagerForm()
        {
            this.Step = new ConnectionStep();
        }

        internal Button btnNext
        {
            get { return this.m_btnNext; }
        }

        /// <summary>
        /// The steps that follow the trial page; none is registered until a later page is added.
        /// </summary>
        private static class TreeNodePopulator
        {
            internal static IWizardStep DefaultStep;
        }

        protected override void InitializeComponent()
        {
            this.lblHeader = new Label();
            this.m_ContentPanel = new Panel();
            this.m_btnPrevious = new Button();
            this.m_btnNext = new Button();
            this.m_btnFinish = new Button();
            this.m_btnCancel = new Button();
            this.SuspendLayout();

            this.lblHeader.Font = new Font(FontFamily.GenericSansSerif, 13f, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lblHeader.Location = new Point(12, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new Size(460, 23);

            this.m_ContentPanel.Location = new Point(12, 40);
            this.m_ContentPanel.Name = "m_ContentPanel";
            this.m_ContentPanel.Size = new Size(460, 220);

            this.m_btnPrevious.Location = new Point(73, 272);
            this.m_btnPrevious.Name = "m_btnPrevious";
            this.m_btnPrevious.Size = new Size(95, 23);
            this.m_btnPrevious.Text = "< Previous";
            this.m_btnPrevious.Click += new EventHandler(this.m_btnPrevious_Click);

            this.m_btnNext.Location = new Point(174, 272);
            this.m_btnNext.Name = "m_btnNext";
            this.m_btnNext.Size = new Size(95, 23);
            this.m_btnNext.Text = "Next >";
            this.m_btnNext.Click += new EventHandler(this.m_btnNext_Click);

            this.m_btnFinish.Location = new Point(275, 272);
            this.m_btnFinish.Name = "m_btnFinish";
            this.m_btnFinish.Size = new Size(95, 23);
            this.m_btnFinish.Text = "Finish";
            this.m_btnFinish.Click += new EventHandler(this.m_btnFinish_Click);

            this.m_btnCancel.Location = new Point(376, 272);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new Size(95, 23);
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.Click += new EventHandler(this.m_btnCancel_Click);

            this.ClientSize = new Size(484, 307);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.m_ContentPanel);
            this.Controls.Add(this.m_btnPrevious);
            this.Controls.Add(this.m_btnNext);
            this.Controls.Add(this.m_btnFinish);
            this.Controls.Add(this.m_btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionManagerForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Connection Manager";
            this.ResumeLayout(false);
        }
    }
}
