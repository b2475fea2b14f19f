using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor80.Controls.Wizards {
  internal partial class StoredProceduresWizard {
    /// <summary>
    /// The wizard shell (WizardBase) drives a step through IWizardStep; these members join it to
    /// the step's own: Next goes to GetNextStep, Finish to MoveNext, Cancel to Cancel. There is no
    /// previous step and nothing to load.
    /// </summary>
    private partial class FinalizingStep {
      private Panel container;

      private Form dialog;

      bool IWizardStep.CanDoPrevious {
        get { return false; }
      }

      bool IWizardStep.CanDoNext {
        get { return HasNextStep; }
      }

      bool IWizardStep.CanDoFinish {
        get { return CanFinish; }
      }

      bool IWizardStep.CanDoCancel {
        get { return true; }
      }

      Form IWizardStep.Dialog {
        get { return dialog; }
      }

      Panel IWizardStep.Container {
        get { return container; }
      }

      void IWizardStep.LoadData() {
      }

      void IWizardStep.InitializeComponent(Panel content, Form form) {
        container = content;
        dialog = form;
      }

      IWizardStep IWizardStep.PreviousStep() {
        return null;
      }

      IWizardStep IWizardStep.NextStep() {
        return GetNextStep();
      }

      bool IWizardStep.FinishStep() {
        return MoveNext();
      }

      bool IWizardStep.CancelStep() {
        return Cancel();
      }
    }
  }
}
