/*
 * Wizard step that keeps a target database and an editor pane, along with the controls for picking
 * objects, setting script options and showing output. The constructor rejects a missing database
 * or connection, stores both references, and, outside the designer, links NextStep to the wizard's
 * current step before building the controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
	internal partial class OutputStep : IWizardStep
	{
		internal TelremexDataVsEditorPane editor;
		private Database database;
		private PictureBox pictureBox;
		private Panel contentPanel;
		private Label titleLabel;
		private Label descriptionLabel;
		private TabControl tabControl;
		private TabPage generalTab;
		private TabPage optionsTab;
		private TabPage advancedTab;
		private Label statusLabel;
		private TreeView objectTree;
		private CheckBox includeTablesCheck;
		private CheckBox includeOthersCheck;
		private TreeView columnTree;
		internal TreeView tableTree;
		internal Label InfoLabel;
		internal CheckBox ScriptOptionCheck;
		internal CheckBox ScriptDataCheck;
		internal CheckBox ScriptIndexesCheck;
		internal CheckBox ScriptTriggersCheck;
		internal CheckBox ScriptExtraCheck;
		internal Label OutputLabel;
		internal TextBox OutputTextBox;
		private IContainer components;


		/// <summary>
		/// Read-only; it returns the database given to the constructor, which nothing shown
		/// reassigns.
		/// </summary>
		public Database TargetDatabase
		{
			get { return database; }
		}


        /// <summary>
        /// 构造
        /// </summary>
        public OutputStep(Database db, TelremexDataVsEditorPane editor)
		{
			// Both checks throw before any field is assigned.
			if (db == null) { throw new ArgumentNullException("db"); }
			if (db.Connection == null) { throw new ArgumentException(Resources.Resources.ArgumentNull, "db"); }

			this.database = db;
			this.editor = editor;

			if (!base.DesignMode)
			{
				// NextStep is captured once, at construction, from whatever step the wizard
				// currently holds.
				NextStep = (IWizardStep)OutputStep.Wizard.CurrentStep;
				InitializeComponent();
				// Returning here means InitializeComponent runs exactly once on either path.
				return;
			}

			// In design mode NextStep is left unset and only the controls are built.
			InitializeComponent();
        }
        
    }
}
