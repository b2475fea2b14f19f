/*
 * Runs the wizard's closing work on a background worker when finishing is allowed, and lets a
 * cancel ask that work to stop.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor80.Controls.Wizards {
  internal partial class StoredProceduresWizard : IStoredProceduresWizard {
    private partial class FinalizingStep : IWizardStep {
      private const string FinalizingArgument = "Finalizing";

      internal bool HasNextStep {
        get;
      }

      internal bool CanFinish {
        get;
      }

      internal IWizardStep GetNextStep() {
        if(HasNextStep) {
          return nextStep;
        }
        return null;
      }

      internal TabControl tabControl;

      internal IWizardStep nextStep;

      private StoredProceduresWizard wizard;

      private BackgroundWorker backgroundWorker;

      /// <summary>
      /// Always returns false, so the wizard never moves on from here; the busy check stops a
      /// second run from starting, and the tabs are locked only when a wizard is attached.
      /// </summary>
      internal bool MoveNext() {
        if(CanFinish && !backgroundWorker.IsBusy) {
          if((object)wizard != null) {
            tabControl.Enabled = false;
          }
          backgroundWorker.RunWorkerAsync((object)FinalizingArgument);
        }
        return false;
      }

      /// <summary>
      /// Always returns true, even though a running worker is only asked to stop and may still be
      /// working.
      /// </summary>
      internal bool Cancel() {
        if(backgroundWorker.IsBusy) {
          backgroundWorker.CancelAsync();
        }
        return true;
      }
    }
  }
}
