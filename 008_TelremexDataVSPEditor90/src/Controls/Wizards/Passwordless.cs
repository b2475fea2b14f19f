namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    using Telremex.Data.VSPEditor.Controls;

    internal partial class Ï6363h23Å27J646335Ýú4_BL6363öîÈ6441ý4œ4A63ùC63Šž93Ê63ñ63ý63G63ÔZD6363Ê123Š63ëéTóV6üOõEÚ : Telremex.Data.VSPEditor.Controls.ãGÍ9Þ60Oço63Õ633463ô43ô91126DÚï33539A6163Ð11í43Š3þç1663ÍÊC4241Š63c63Ú9sOÔ63ö6333ø563630263 {

        private partial class TreeNodePopulator : IWizardStep {

            #region Methods

                /// <summary>
                /// Gets the next step to show when the current step completes.
                /// </summary>
                /// <returns>The next step, if this step leads on; otherwise, null.</returns>
                internal IWizardStep PassWizard()
                {
                    // When this condition is false, null is returned and no next step is offered.
                    if (oÚÝhs2624hŠqÚ6345EJÄ4663836386163463v63MsSAà63ŽS1j632216æ636327ð63ø7i563íÀ276341WD632463fµ)
                    {
                        return x18ÿþ636363ÓedÁ63ÆÅBr19Y_193011Gršáñe63S63š926363636363ìd126lSœ63123636363GUN23636392c6314L10Ò24i36;
                    }
                    return null;
                }

                /// <summary>
                /// Starts the background work when the step is active and the worker is idle.
                /// </summary>
                /// <returns>Always false.</returns>
                internal bool RunStep()
                {
                    // The busy check matters because a BackgroundWorker throws
                    // InvalidOperationException if RunWorkerAsync is called while it is still
                    // running, so a repeated call during work is skipped.
                    if (x6363936363YµãÉš45ÎYº563cØÏ1212563ƒt63631025Ã6363x5963M12763r2ó13819636363439663ý146344A63ù63632363I0Ú && !BXÇë63øZG632ÖÝ_35N62òf6359ÿ63434126KÆ0fç106324ƒ284106342ŸZ9_2263A0äµËíà6363O6ç63x10št1230.IsBusy)
                    {
                        if (Ýp37631ñº5éi8ÛŒg92Â6ÿ636312í63v1827206360Ïd6310863Â63èï933ÑÐ63Í1718óè663pjìã96ÿ4p273816h63 != null)
                        {
                            // The control is disabled before the work starts so it cannot be used
                            // while the work runs; when the null check fails, the work still
                            // starts.
                            x376343wÛÛPâ41638Ø9263363úÉí63Dµ63Bn26313125uaÍY63Ü63Q96S27nk8j7èì31639w242p63Ý6392586362SLÀ.Enabled = false;
                        }
                        BXÇë63øZG632ÖÝ_35N62òf6359ÿ63434126KÆ0fç106324ƒ284106342ŸZ9_2263A0äµËíà6363O6ç63x10št1230.RunWorkerAsync(F6358xééâ6358ÏƒÜ_792ÇK38Ù63š2616347ow36ÆÔ2963cRC632463Bƒò8û61À43º25I63146322À40l6359jqBÙåU);
                    }
                    // Returning false in every case, even after starting the work, means this call
                    // never reports completion itself.
                    return false;
                }

                /// <summary>
                /// Performs actions that should occur before the wizard step is canceled.
                /// </summary>
                /// <returns>Always true.</returns>
                internal bool WillCancel()
                {
                    if (BXÇë63øZG632ÖÝ_35N62òf6359ÿ63434126KÆ0fç106324ƒ284106342ŸZ9_2263A0äµËíà6363O6ç63x10št1230.IsBusy)
                    {
                        // CancelAsync only requests cancellation, so the work may still be running
                        // when this method returns.
                        BXÇë63øZG632ÖÝ_35N62òf6359ÿ63434126KÆ0fç106324ƒ284106342ŸZ9_2263A0äµËíà6363O6ç63x10št1230.CancelAsync();
                    }
                    // Returning true in every case lets the cancel go ahead without waiting for
                    // the worker to stop.
                    return true;
                }

            #endregion // Methods

        }
    }
}
