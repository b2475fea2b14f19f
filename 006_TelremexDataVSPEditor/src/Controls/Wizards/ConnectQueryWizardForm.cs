/*
 * Runs the wizard's final connection step on a background worker. Continue starts the worker only
 * when a condition holds and the worker is idle. Continue never reports that the step is complete.
 * Cancel asks a running worker to stop, and GetNextStep hands on a stored step only when a flag is
 * set.
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Management;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls.Wizards {
    partial class ConnectQueryWizardForm {
        // ====================================
        // 連線精靈內嵌表單使用的的步驟類別
        // ====================================

        /// <summary>
        /// 設定最後連線步驟。
        /// </summary>
        private partial class FinalizeStep : IWizardStep {
            internal IWizardStep GetNextStep() {
                // When the flag is false the result is null, so no step follows this one.
                if (x123H62tòÂÐƒs3263ð4Î12563í466363ì63öp63126238207e936321suïpGÐòÔç36ÓAÊõ636346Ú4517M28zƒ63ø366459) { return N5r406363x63921õÚhëø9159É_ž63z12763wÈÄ94X63Œ6363áM34nÐ4638ÀðfU4261p287ïN42zVUÕ63þó63636359Í; }
                return null;
            }

            internal bool Continue() {
                // The IsBusy check stops a second run from starting while the first is still
                // working.
                if ((x1ðË66336Ô63a96Yµ5636463È63ðÂ2130Ÿ6363ñŽ6ÊÙ24636321ì13Þ1946634123646Û64Ž1712439a127Ï63Ëå636347Ý326363Ù) && (!x63F46î1463aš631863127v63290àsw3162âš63Œªå63ð934279ùž12Pã16ÊZrBi632063Ê123Û63DV63123ïC6363ÕÃ9663ç.IsBusy)) {
                    if (x15026127636337ùvŽý63I6363RaÐsï6363Z6341weô631463k34Åâ63636331ñ63ï6Ò817ž563127ÔT12663Ì426363G124ÛüÊÇ != null) {
                        // This control is disabled only if it exists, which guards against a null
                        // field.
                        x6363B11ûi124636363e127ãn63j3021É6363T093266363ªÙéêCSÍ63631246336Ð6342ãGüýz7Â63TÎh62273Éµc63óµðù.Enabled = false;
                    }
                    x63F46î1463aš631863127v63290àsw3162âš63Œªå63ð934279ùž12Pã16ÊZrBi632063Ê123Û63DV63123ïC6363ÕÃ9663ç.RunWorkerAsync(x63G31E10h63426326634Û637æ9418261J2763X156363l123Ž123ÏCRŽµ43z91b63gÐ6363ÔÐbH631841þþz92634163Û6463Œê);
                }
                // This always returns false, so the wizard does not advance from this call, even
                // after starting the worker.
                return false;
            }

            internal bool Cancel() {
                // This only requests cancellation and returns true at once, whether or not the
                // worker has actually stopped yet.
                if (x63F46î1463aš631863127v63290àsw3162âš63Œªå63ð934279ùž12Pã16ÊZrBi632063Ê123Û63DV63123ïC6363ÕÃ9663ç.IsBusy) { x63F46î1463aš631863127v63290àsw3162âš63Œªå63ð934279ùž12Pã16ÊZrBi632063Ê123Û63DV63123ïC6363ÕÃ9663ç.CancelAsync(); }
                return true;
            }
        }
    }
}
