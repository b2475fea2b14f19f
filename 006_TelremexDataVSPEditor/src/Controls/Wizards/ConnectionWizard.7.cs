using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls.Wizards;
using Microsoft.Data.ConnectionUI;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using EnvDTE;
using EnvDTE80;

using WizOC = Telremex.Data.VSPEditor.Controls.Wizards;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
    /// <summary>
    /// User interface structure
    /// </summary>
    internal partial class ConnectionWizard
    {
        /// <summary>
        /// Finalizing a proccess forms
        /// </summary>
        private partial class FinalizingStep : IWizardStep
        {
            #region Borwser methods

            /// <summary>
            /// Browsers previous step
            /// </summary>
            /// <returns>Return a previous step/returns>
            internal IWizardStep GetBackStep()
            {
                // Returns null when going back is not allowed.
                if (CanNavigateBack)
                {
                    return m_preStep;
                }
                return null;
            }

            /// <summary>
            /// Browsers next step (first step 
            /// action is here < prepared execution >)
            /// </summary>
            /// <returns>Returns step browser</returns>
            internal bool GetNextStep()
            {
                // Work only starts when the previous step is the connection step; reaching this
                // step from anywhere else moves nothing forward.
                if (CanNavigateNext && m_preStep is ConnectionWizard.ConnectionStep)
                {
                    // RunWorkerAsync throws if the worker is already running, so a repeated Next
                    // while finalizing is ignored.
                    if (!m_finalizeWorker.IsBusy)
                        m_finalizeWorker.RunWorkerAsync(m_prepareMessage);
                }
                // Always false, even after starting the worker, so the wizard never advances from
                // here itself.
                return false;
            }

            /// <summary>
            /// Stops the finalizing when the wizard is finished
            /// </summary>
            /// <returns>Always true</returns>
            internal bool Finish()
            {
                // CancelAsync only sets a cancellation request; the worker may still be running
                // when this returns true.
                if (m_finalizeWorker.IsBusy)
                    m_finalizeWorker.CancelAsync();
                return true;
            }

            #endregion
        }
    }
}
