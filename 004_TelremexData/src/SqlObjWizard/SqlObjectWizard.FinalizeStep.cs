/*
 * Runs the wizard's final step. When a boolean flag field is set, showing the step starts a
 * background worker and the owner wizard becomes the next step. Pressing Next cancels that same
 * worker if it is still running. OnShow and OnNext share the worker field.
 */
using EnvDTE;
using EnvDTE80;
using Telremex.Data.VSPEditor.Controls;
using Microsoft.VisualStudio.TemplateWizard;
using System.Windows.Forms;


namespace Telremex.Data.SqlObjWizard
{
    partial class SqlObjectWizard
    {
        /// <summary>
        /// Finalizing 画面
        /// </summary>
        private partial class FinalizeStep : IWizardStep
        {
            /// <summary>
            /// 次のステップ設定用プロパティの値返却
            /// </summary>
            /// <returns>
            /// 次のステップ
            /// </returns>
            internal IWizardStep GetNextStep()
            {
                // The same flag also gates OnShow. When it is false, this step returns no next
                // step.
                if (this.x44Ùvû6394M18ó47e63ÛÆL63u6363436359Ý6363ôÝ26636331032žÜ26363Íï63cû636358422Ñ212663ÎrF63pQ6363A563)
                {
                    return this.OwnerWizard;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// 画面表示処理
            /// </summary>
            /// <returns>
            /// 初期処理成功
            /// </returns>
            internal bool OnShow()
            {
                // The worker starts only when the owner is a WizardPage and the flag is set.
                if (this.x44Ùvû6394M18ó47e63ÛÆL63u6363436359Ý6363ôÝ26636331032žÜ26363Íï63cû636358422Ñ212663ÎrF63pQ6363A563 && this.OwnerWizard is WizardPage)
                {
                    // The IsBusy check prevents RunWorkerAsync from being called on a busy worker,
                    // which throws InvalidOperationException. A repeat show while the worker is
                    // busy is ignored.
                    if (!this.W445Ý63636342saÅPrŒß20Äöoz63s25ô2663602163Ÿ1k63ÿƒÒåÙ63a63H741f5ñ636363Š63ô637Ä4Kýíç63Ð47.IsBusy)
                    {
                        this.W445Ý63636342saÅPrŒß20Äöoz63s25ô2663602163Ÿ1k63ÿƒÒåÙ63a63H741f5ñ636363Š63ô637Ä4Kýíç63Ð47.RunWorkerAsync(Ý15Í633463ôç5863256358ª127æ92ØF11636341dxÄ634èuØ7Íµ636311Ÿm36393S527úVåH63ã28ùÎy21Æ6342J63h9363);
                    }
                }

                // False is returned even after the worker starts.
                return false;
            }

            /// <summary>
            /// 次ボタン処理
            /// </summary>
            /// <returns>
            /// true：先に進む、false：処理終了
            /// </returns>
            internal bool OnNext()
            {
                // CancelAsync only requests cancellation, so the worker may still be running when
                // true is returned.
                if (this.W445Ý63636342saÅPrŒß20Äöoz63s25ô2663602163Ÿ1k63ÿƒÒåÙ63a63H741f5ñ636363Š63ô637Ä4Kýíç63Ð47.IsBusy)
                {
                    // BackgroundWorkerが動いている場合、動作取消処理.
                    this.W445Ý63636342saÅPrŒß20Äöoz63s25ô2663602163Ÿ1k63ÿƒÒåÙ63a63H741f5ñ636363Š63ô637Ä4Kýíç63Ð47.CancelAsync();
                }

                // 先に進む
                return true;
            }
        }
    }
}
