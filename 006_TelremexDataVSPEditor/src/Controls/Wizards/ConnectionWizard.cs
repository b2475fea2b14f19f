/*
 * A wizard control tied to an editor pane, exposing its held database and data object group
 * read-only and looking up the database list and SQL data object groups from the pane's current
 * document. Each lookup walks from the pane to its editor control to that control's document, and
 * returns null if any link in that chain is missing. Outside design mode the constructor sets the
 * wizard's first step to Start. Disposal releases the components container before the base
 * control.
 */
namespace Telremex.Data.VSPEditor.Controls.Wizards {
    internal partial class ConnectionWizard : WizardControl {
        internal Telremex.Data.VSPEditor.TelremexDataVsEditorPane editorPane;
        private Telremex.Data.VSPEditor.SqlobjectXml.Database database;
        private Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup dataObjectGroup;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.Label headingLabel;
        private System.ComponentModel.IContainer components;
        public Telremex.Data.VSPEditor.SqlobjectXml.Database Database {
            get {
                return database;
            }
        }
        public Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup DataObjectGroup {
            get {
                return dataObjectGroup;
            }
        }
        internal Telremex.Data.VSPEditor.SqlobjectXml.DatabaseList Databases {
            get {
                // Casting to object makes each null test a reference comparison, so any overloaded
                // equality operator on these types is bypassed.
                if ((object)editorPane != null && (object)editorPane.EditorControl != null && (object)editorPane.EditorControl.Document != null) {
                    return editorPane.EditorControl.Document.Databases;
                }
                return null;
            }
        }
        internal Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroupList SqlDataObjects {
            get {
                if ((object)editorPane != null && (object)editorPane.EditorControl != null && (object)editorPane.EditorControl.Document != null) {
                    return editorPane.EditorControl.Document.SqlDataObjects;
                }
                return null;
            }
        }
        public ConnectionWizard(Telremex.Data.VSPEditor.TelremexDataVsEditorPane pane) {
            editorPane = pane;
            if (!base.DesignMode) {
                firstStep = ConnectionWizard.WizardSteps.Start;
            }
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
