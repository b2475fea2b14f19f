/*
 * Final wizard step: Finish starts an asynchronous run with a stored argument, Cancel asks a
 * running one to stop, and going back yields a stored earlier step only when a flag allows it.
 */
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor80.Controls.Wizards {
    internal partial class TemplateWizard : WizardControl {
        private partial class FinalizingStep : IWizardStep {
            internal IWizardStep GetPreviousStep() {
                // When this flag is not set, null is returned, so there is no step to go back to.
                if (x263oå63µä63Â6363ƒ10þÅ7éÝ63ó6362c623721œ63Y632463G3930ŒË63bRißDB630342äÀ6363žù631261258ê63o038å) {
                    return žOt763GÇüó50oékâOžØ8Üu2763111241763Â63ËðÆ10hâÍßÙÔ63è636431764634563þ631ƒÜ8øT63ã457i63;
                }
                return null;
            }
            internal bool Finish() {
                // The run starts only if the flag holds, the stored previous step is a SummaryStep
                // and no run is in progress, so a second Finish during a run does nothing.
                if (L469630qX5963Ú1µc63ÜtúÓ816ÕkäÐBXüóß63ç63A5Çª6ÇO636363H61152476352Ûñ1163µ33436363xÉ636363N && žOt763GÇüó50oékâOžØ8Üu2763111241763Â63ËðÆ10hâÍßÙÔ63è636431764634563þ631ƒÜ8øT63ã457i63 is SummaryStep && !this.R638586363õœÜº13ÛPÓ33oRL610636342ê326363jžgÂÚkW4N3763rÞ10ó6363ÏÐ11_10631šåÀ124s7127635896S6363.IsBusy) {
                    this.R638586363õœÜº13ÛPÓ33oRL610636342ê326363jžgÂÚkW4N3763rÞ10ó6363ÏÐ11_10631šåÀ124s7127635896S6363.RunWorkerAsync(x123C18má63š6363ý63411261T636363q63Œ386362Í42kYãÄ3463á2à96Õy4692l63pöL23ÔêÂsD31àW4363Øu63463só);
                }
                // Finish always returns false, even after starting the run.
                return false;
            }
            internal bool Cancel() {
                if (this.R638586363õœÜº13ÛPÓ33oRL610636342ê326363jžgÂÚkW4N3763rÞ10ó6363ÏÐ11_10631šåÀ124s7127635896S6363.IsBusy) {
                    this.R638586363õœÜº13ÛPÓ33oRL610636342ê326363jžgÂÚkW4N3763rÞ10ó6363ÏÐ11_10631šåÀ124s7127635896S6363.CancelAsync();
                }
                // Cancel always returns true, whether or not a run was in progress.
                return true;
            }
        }
    }
}
