/*
 * Handles the database-objects step of the extension wizard. A flag decides whether NextStep hands
 * on a stored step. RunCurrentStep may start an asynchronous worker, and CancelCurrentStep asks
 * that worker to stop.
 */
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

using Telremex.Data;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class ExtendWizard: Telremex.Data.VSPEditor.Controls.ExtendWizard
    {
        private partial class DbObjectsStep: IWizardStep
        {
            #region Public Properties

			public IWizardStep NextStep()
			{
				// If the flag is false, there is no following step and null is returned.
				if (ÇÀé18636h636328Â6363Ú6336rÝ60_òábÞS6337ç6340580Õ2363ìA63Bµh5ã634P6363îV63146312Oº29rV6363Ç6363)
				{
					return õö6386KÒzô0l6363Z5r63633763Ø716DV10636359453863Ç1796363c636363ªMÙ6394ä636363ZíþÏÿ1271612521Z1266363O;
				}
				else
				{
					return null;
				}
			}
			

            #endregion

            #region Public Functions

			public bool RunCurrentStep()
			{
				// Work starts only when three things hold: the flag is set, the stored next step
				// is a FinalizingPage, and the worker is idle. Because of the idle check, a
				// repeated call made while the worker runs does not start it again.
				if (x6313jÙwË63im139463æõQ63634063etÀn63Ìð63É636342Çƒü6363Ûž6363634õ396331â6346àÏkc126124ÖžÆW63ã63Y37 && õö6386KÒzô0l6363Z5r63633763Ø716DV10636359453863Ç1796363c636363ªMÙ6394ä636363ZíþÏÿ1271612521Z1266363O is FinalizingPage && !n63æ3520Nñ6330V18564636363S63tÜ466363R6313130x6363yÛN63374643Ü63à6362q63636329ò28B632šµ038ý32JÑš1763.IsBusy)
				{
					n63æ3520Nñ6330V18564636363S63tÜ466363R6313130x6363yÛN63374643Ü63à6362q63636329ò28B632šµ038ý32JÑš1763.RunWorkerAsync(êžRèÈLYZ63127Ì46É639696žùÍ63Íæxbœ1127ã963üQ6363T6363ýžS6363ÙŸ636263ÊPU63îqg208æeút3839œ);
				}
				// Returns false in every case, even when the worker was just started.
				return false;
			}

			public bool CancelCurrentStep()
			{
				// CancelAsync is called only while the worker reports busy. The method returns
				// true either way.
				if (n63æ3520Nñ6330V18564636363S63tÜ466363R6313130x6363yÛN63374643Ü63à6362q63636329ò28B632šµ038ý32JÑš1763.IsBusy)
				{
					n63æ3520Nñ6330V18564636363S63tÜ466363R6313130x6363yÛN63374643Ü63à6362q63636329ò28B632šµ038ý32JÑš1763.CancelAsync();
				}
				return true;
			}


            #endregion

        }

    }

}
