/*
 * Shows the item template's wizard as a fixed-size dialog, with a header, a content panel for the
 * current step and four navigation buttons. Visual Studio drives it through IWizard. RunStarted
 * starts the session, selects the first step and blocks in ShowDialog. ShouldAddProjectItem keeps
 * the item only when the dialog ended with OK, and ProjectItemFinishedGenerating then overwrites
 * the new file with a serialized model holding what the steps produced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.VisualStudio.TemplateWizard;

using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.SqlObjWizard
{
    /// <summary>
    /// The item template's wizard (written from its steps' calls): a header above the page of the
    /// current step and the four buttons of <see cref="WizardBase"/>. Visual Studio starts it
    /// through <see cref="IWizard"/>; it opens on the trial page.
    /// </summary>
    internal partial class SqlObjectWizard : WizardBase, IWizard
    {
        internal Label lblHeader;

        /// <summary>
        /// Set by the last step when it has built the database and its data classes.
        /// </summary>
        internal Telremex.Data.VSPEditor.SqlobjectXml.Database database;
        /// <summary>
        /// This stays null unless data classes were built; only then is it written to the file.
        /// </summary>
        internal Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup dataObjectGroup;

        public SqlObjectWizard()
        {
        }

        public Telremex.Data.VSPEditor.SqlobjectXml.Database Database
        {
            get { return database; }
        }

        public Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup DataObjectGroup
        {
            get { return dataObjectGroup; }
        }

        internal Button btnPrevious
        {
            get { return this.m_btnPrevious; }
        }

        internal Button btnNext
        {
            get { return this.m_btnNext; }
        }

        internal Button btnFinish
        {
            get { return this.m_btnFinish; }
        }

        internal Button btnCancel
        {
            get { return this.m_btnCancel; }
        }

        /// <summary>
        /// The four buttons are 95 pixels wide and sit 6 pixels apart on one row at y 404. For
        /// example, Previous at 129 plus 95 plus 6 puts Next at 230. All buttons sit under the
        /// 516×352 content panel.
        /// </summary>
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
            this.lblHeader.Size = new Size(516, 23);

            this.m_ContentPanel.Location = new Point(12, 40);
            this.m_ContentPanel.Name = "m_ContentPanel";
            this.m_ContentPanel.Size = new Size(516, 352);

            this.m_btnPrevious.Location = new Point(129, 404);
            this.m_btnPrevious.Name = "m_btnPrevious";
            this.m_btnPrevious.Size = new Size(95, 23);
            this.m_btnPrevious.Text = "< Previous";
            this.m_btnPrevious.Click += new EventHandler(this.m_btnPrevious_Click);

            this.m_btnNext.Location = new Point(230, 404);
            this.m_btnNext.Name = "m_btnNext";
            this.m_btnNext.Size = new Size(95, 23);
            this.m_btnNext.Text = "Next >";
            this.m_btnNext.Click += new EventHandler(this.m_btnNext_Click);

            this.m_btnFinish.Location = new Point(331, 404);
            this.m_btnFinish.Name = "m_btnFinish";
            this.m_btnFinish.Size = new Size(95, 23);
            this.m_btnFinish.Text = "Finish";
            this.m_btnFinish.Click += new EventHandler(this.m_btnFinish_Click);

            this.m_btnCancel.Location = new Point(432, 404);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new Size(95, 23);
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.Click += new EventHandler(this.m_btnCancel_Click);

            this.ClientSize = new Size(540, 439);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.m_ContentPanel);
            this.Controls.Add(this.m_btnPrevious);
            this.Controls.Add(this.m_btnNext);
            this.Controls.Add(this.m_btnFinish);
            this.Controls.Add(this.m_btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlObjectWizard";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Telremex Data Object Wizard";
            this.ResumeLayout(false);
        }

        #region IWizard

        /// <summary>
        /// Visual Studio calls this before it adds the item: the wizard opens on the trial page.
        /// </summary>
        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            WizardServices.Session.Start(automationObject, replacementsDictionary);
            this.Step = UserRightStep.Instance;
            // This call returns only after the dialog closes. Its DialogResult later decides
            // ShouldAddProjectItem.
            this.ShowDialog();
        }

        public void ProjectFinishedGenerating(object project)
        {
        }

        /// <summary>
        /// The new item's file (the template's empty model) gets the database and data classes
        /// the wizard built.
        /// </summary>
        public void ProjectItemFinishedGenerating(object projectItem)
        {
            Telremex.Data.VSPEditor.SqlobjectXml.TelremexData data = new Telremex.Data.VSPEditor.SqlobjectXml.TelremexData();
            // The collections are initialized before anything is added to them, so the serialized
            // model has all three sections.
            data.InitializeDatabases();
            data.InitializeSqlDataObjects();
            data.InitializeDiagrams();
            data.Databases.Add(database);
            if (dataObjectGroup != null)
                data.SqlDataObjects.Add(dataObjectGroup);
            string text;
            Telremex.Data.VSPEditor.EditorHelper.SqlObjectHelper.Serialize(data, out text);
            // EnvDTE file name indexes start at 1, so this writes the item's first file, replacing
            // its template content.
            System.IO.File.WriteAllText(((EnvDTE.ProjectItem)projectItem).get_FileNames(1), text);
        }

        /// <summary>
        /// A cancelled wizard adds no item.
        /// </summary>
        public bool ShouldAddProjectItem(string filePath)
        {
            return this.DialogResult == DialogResult.OK;
        }

        public void BeforeOpeningFile(object projectItem)
        {
        }

        public void RunFinished()
        {
        }

        #endregion
    }
}
