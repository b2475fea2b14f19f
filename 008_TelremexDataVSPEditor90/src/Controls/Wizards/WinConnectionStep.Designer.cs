#pragma warning disable 1591

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    partial class WinConnectionStep : Telremex.Data.VSPEditor.Controls.WizardStepBase
    {
        internal TelremexDataVsEditorPane editorPane;

        private Telremex.Data.VSPEditor.SqlobjectXml.Database database;

        private Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup selectedDataObjectGroup;

        private System.Windows.Forms.PictureBox iconPictureBox;

        private System.Windows.Forms.Panel contentPanel;

        private System.Windows.Forms.Label headerLabel;

        private System.Windows.Forms.Label descriptionLabel;

        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Telremex.Data.VSPEditor.SqlobjectXml.Database SelectedDatabase
        {
            get
            {
                return database;
            }
        }

        public Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup DataObjectGroup
        {
            get
            {
                return selectedDataObjectGroup;
            }
        }

        internal Telremex.Data.VSPEditor.SqlobjectXml.DatabaseList Databases
        {
            get
            {
                if ((editorPane != null)
                    && (editorPane.XmlDocument != null)
                    && (editorPane.XmlDocument.DesignerProperty != null)) {
                    return editorPane.XmlDocument.DesignerProperty.Databases;
                }
                return null;
            }
        }

        internal Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroupList DataObjectGroups
        {
            get
            {
                if ((editorPane != null)
                    && (editorPane.XmlDocument != null)
                    && (editorPane.XmlDocument.DesignerProperty != null)) {
                    return editorPane.XmlDocument.DesignerProperty.SqlDataObjects;
                }
                return null;
            }
        }

        public WinConnectionStep(TelremexDataVsEditorPane iVsEditorPane)
        {
            this.editorPane = iVsEditorPane;
            if (!DesignMode) {
                WizardController = (Telremex.Data.VSPEditor.Controls.IWizardStep)WinConnectionStep.Shared.WizardController;
            }
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

#pragma warning restore 1591
