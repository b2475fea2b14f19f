using System.ComponentModel;
using System.Windows.Forms;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor80.Controls.Wizards
{
    internal partial class WizardTableAddinStrSef : WizardStepControl
    {
        // Fields
        internal TelremexDataVsEditorPane EditorPane;
        private Database targetDatabase;
        private DataObjectGroup dataObjectGroup;
        private PictureBox picProvider;
        private Panel contentPanel;
        private Label label12;
        private Label label17;
        private IContainer components = null;

        // Methods
        public WizardTableAddinStrSef(TelremexDataVsEditorPane vspEditorGlobalSettings)
        {
            this.EditorPane = vspEditorGlobalSettings;
            if (!base.DesignMode)
            {
                // Skipped in the designer, where the static wizard Instance and its current step
                // do not exist at design time.
                currentStep = WizardTableAddinStrSef.Instance.Step;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Components is only set when the designer adds components, so it may stay null.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Properties
        public Database SourceDatabase
        {
            get
            {
                return this.targetDatabase;
            }
        }

        public DataObjectGroup TargetDataObjectGroup
        {
            get
            {
                return this.dataObjectGroup;
            }
        }

        internal DatabaseList Databases
        {
            get
            {
                // Each link in the chain may be missing, for example before a document is
                // loaded, so callers get null instead of an exception and must check for it.
                if ((EditorPane != null) && (EditorPane.EditorControl.Document != null))
                {
                    return EditorPane.EditorControl.Document.Databases;
                }
                return null;
            }
        }

        internal DataObjectGroupList DataObjectGroup
        {
            get
            {
                // Same null chain as Databases; the object groups come from the open
                // document's SqlDataObjects.
                if ((EditorPane != null) && (EditorPane.EditorControl.Document != null))
                {
                    return EditorPane.EditorControl.Document.SqlDataObjects;
                }
                return null;
            }
        }
    }
}
