using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Telremex.Data.SqlObjWizard
{
	internal partial class SqlObjectWizard : Telremex.Data.VSPEditor.Controls.WizardForm {
		private partial class ModelSourceStep : Telremex.Data.VSPEditor.Controls.IWizardStep {
			internal const string AddFromDatabaseDescription = "Add the object from a database. Selected database objects are used as information base to generate data classes. The wizard also lets you specify the database connection, database objects and data classes.";
			internal const string EmptyModelDescription = "Create empty database model to add objects later. Data classess can be added later after adding database objects.";
			private static SqlObjectWizard.ModelSourceStep instance;
			internal Label headerLabel;
			internal Panel optionsPanel;
			internal RadioButton fromDatabaseRadioButton;
			internal RadioButton emptyModelRadioButton;
			internal Panel descriptionPanel;
			internal Label descriptionLabel;
			private SqlObjectWizard wizard;
			private Panel page;
			
			internal static SqlObjectWizard.ModelSourceStep Instance {
				get {
					if (instance == null) {
						instance = new SqlObjectWizard.ModelSourceStep();
					}
					return instance;
				}
			}
			
			internal bool CanFinish
				{
				get {
					return false;
				}
			}

internal bool AddFromDatabase{
get {
return fromDatabaseRadioButton != null && fromDatabaseRadioButton.Checked;}}
			
			internal bool CreateEmptyModel{
get {
return emptyModelRadioButton != null && emptyModelRadioButton.Checked;}}
			
			internal bool CanMoveNext {
				get {
					return true;
				}
			}
			
			internal SqlObjectWizard Wizard {
				get {
					return wizard;
				}
			}
			
			internal Panel Page {
				get {
					return page;
				}
			}
			
			private ModelSourceStep() {
			}
			
		}
		
	}
}
