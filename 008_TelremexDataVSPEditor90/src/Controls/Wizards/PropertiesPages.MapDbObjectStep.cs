/*
 * Holds one wizard step as a lazily created single instance, with its form controls, wizard state
 * flags and the wizard it belongs to. The navigation properties allow only finishing or
 * cancelling, and finishing depends on those flags. StartLoading clears the procedures tree and
 * hands the "Loading" argument to a background worker.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using Telremex;
using Telremex.Data;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.Controls;
using VSLangProj;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
	internal partial class WizardCreateDbObjectMap
	{
		private partial class TreeNodePopulator : IWizardStep
		{
			private const string StepName = "AddFunctions";
			private const string AddTables = "AddTables";
			private const string AddProcedures = "AddProcedures";
			private const string ModFunctions = "ModFunctions";
			private const string ModTables = "ModTables";
			private const string ModProcedures = "ModProcedures";
			private const string DelFunctions = "DelFunctions";
			private const string DelTables = "DelTables";
			private const string DelProcedures = "DelProcedures";
			private const string Functions = "Functions";
			private const string Tables = "Tables";
			private const string Procedures = "Procedures";
			private const string Function = "Function";
			private const string Table = "Table";
			private const string Procedure = "Procedure";
			/// <summary>
			/// Passed by StartLoading as the background worker's argument.
			/// </summary>
			private const string Loading = "Loading";
			private const string DataOnlyLoading = "DataOnlyLoading";
			private const string Finalizing = "Finalizing";
			/// <summary>
			/// Backing field for Instance, filled on its first read.
			/// </summary>
			private static TreeNodePopulator _Instance;
			internal System.Windows.Forms.TreeView ProceduresTreeView;
			internal System.Windows.Forms.CheckBox HandleErrorsCheckBox;
			internal System.Windows.Forms.CheckBox HandleOutputsCheckBox;
			internal System.Windows.Forms.CheckBox MultipleExecutionsCheckBox;
			internal System.Windows.Forms.CheckBox AutoCloseConnectionCheckBox;
			internal System.Windows.Forms.CheckBox AdditionalOptionCheckBox;
			internal System.Windows.Forms.Label XmlFileLabel;
			internal System.Windows.Forms.TextBox DalClassXmlFile;
			internal System.Windows.Forms.Label ResultsLabel;
			internal System.Windows.Forms.TabControl ResultsTabControl;
			internal System.Windows.Forms.TabPage ParamTabPage;
			internal System.Windows.Forms.TabPage DbTypeTabPage;
			internal System.Windows.Forms.TabPage CSharpDataTypeTabPage;
			internal System.Windows.Forms.Label NamespaceLabel;
			internal System.Windows.Forms.TreeView ResultsTreeView;
			internal System.Windows.Forms.CheckBox InputOnlyCheckBox;
			internal System.Windows.Forms.CheckBox OutputOnlyCheckBox;
			internal System.Windows.Forms.TreeView ResultTypesTreeView;
			internal Telremex.Data.VSPEditor.Controls.IWizardStep ResultStep;
			/// <summary>
			/// Read by CanFinalizeStep; _InvokingWizard and _WizardCompleted also gate
			/// StartLoading.
			/// </summary>
			private bool _WizardStarted;
			private bool _WizardStep;
			private bool _InvokingWizard;
			private bool _WizardCompleted;
			private WizardCreateDbObjectMap _Wizard;
			private System.Windows.Forms.Panel _MapDbObjectStepPanel;
			private System.ComponentModel.BackgroundWorker WizardBackgroundWorker;
			/// <summary>
			/// The constructor is private, so this is the only way to get an object; every read
			/// after the first returns the same one.
			/// </summary>
			internal static TreeNodePopulator Instance {
				get {
					if (_Instance == null) {
						_Instance = new TreeNodePopulator();
					}
					return _Instance;
				}
			}
			/// <summary>
			/// Back and next are always refused, so this step can only be finished or cancelled.
			/// </summary>
			internal bool CanPreviousStep {
				get { return false; }
			}
			internal bool CanNextStep {
				get { return false; }
			}
			internal bool CanFinalizeStep {
				// True only when the work is completed and neither the started nor the step flag
				// is set; for example, completed with started still true gives false.
				get { return _WizardCompleted && !_WizardStarted && !_WizardStep; }
			}
			internal bool CanCancelStep {
				get { return true; }
			}
			internal WizardCreateDbObjectMap Wizard {
				get { return _Wizard; }
			}
			internal Panel StepPanel {
				get { return _MapDbObjectStepPanel; }
			}
			internal Telremex.Data.VSPEditor.SqlobjectXml.Database SqlObjectModel {
				get {
					// Yields null when there is no wizard or when the wizard has no model.
					if (_Wizard != null && _Wizard.DatabaseModel != null) {
						return _Wizard.DatabaseModel;
					}
					return null;
				}
			}
			
			private TreeNodePopulator()
			{
			}
			
			internal void StartLoading()
			{
				// Does nothing unless the wizard is being invoked and has not yet completed.
				if (_InvokingWizard && !_WizardCompleted)
				{
					ProceduresTreeView.Nodes.Clear();
					// RunWorkerAsync throws if the worker is already running, so a call made while
					// busy only clears the tree.
					if (!WizardBackgroundWorker.IsBusy)
					{
						WizardBackgroundWorker.RunWorkerAsync(Loading);
					}
				}
			}
		}
	}
}
