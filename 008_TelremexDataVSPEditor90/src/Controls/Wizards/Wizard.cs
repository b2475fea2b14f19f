/*
 * A wizard step that shows a trial-edition notice in the wizard's content panel, inside a private
 * nested class of the partial Wizard dialog. The wizard is expected to call
 * IWizardStep.InitializeComponent first, which builds three labels once, stores the panel and
 * form, and sets a "created" flag. Then IWizardStep.LoadData, which returns early unless that flag
 * is set, fills the labels from LicenseGuard and enables or disables the form's Next button.
 * IWizardStep.NextStep either sends the wizard back to the registry's start step or returns null.
 * Cancel and finish are always accepted.
 */
namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Telremex.Data.VSPEditor.Controls;

    internal partial class Wizard : WizardDialog
    {
        private partial class StepActivationData : IWizardStep
        {
            #region Methods

            /// <summary>
            /// Refreshes label text and layout from LicenseGuard. It does nothing until
            /// CreateActivationItems has built the labels, because it writes to their properties
            /// without null checks.
            /// </summary>
            internal void SetConfiguration()
            {
                if (this.Šx63u63632363çv6411ÝÇŸ763Ábr63ŽBæA63k6321Œaäâq6363Š63F17û1Z8632363Ü63nØ63Q6363bÚT91A123ªË)
                {
                    // The value read from LicenseGuard.IsTrialExpired is kept in a field, so the
                    // label branch below and the Next button state both come from the same read.
                    this.x12410637aJ2822ºrÂ2JÏ63Þc63ãk63v3613µSÿ63uxÖk63xr76311ËÎk20Rå632763W63ZhÍ10NRž1ì6316ÿ12492å = LicenseGuard.IsTrialExpired;

                    if (this.x12410637aJ2822ºrÂ2JÏ63Þc63ãk63v3613µSÿ63uxÖk63xr76311ËÎk20Rå632763W63ZhÍ10NRž1ì6316ÿ12492å)
                    {
                        // True branch: the top label at y=20 is shown with the execution
                        // allowance, and the large label at y=50 shows the counter. For example, a
                        // lastCounterValue of 3 gives "Execution Number 3".
                        this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Location = new Point(0, 20);
                        this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Text = "You have right to use this software maximum ten (10) executions.";
                        this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Visible = true;

                        this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Location = new Point(0, 50);
                        this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Text = string.Format("Execution Number {0}", LicenseGuard.lastCounterValue);
                        // The info label is moved back to y=100 in both branches, so the three
                        // labels always keep the same vertical order of 20, 50 and 100.
                        this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.Location = new Point(0, 100);
                    }
                    else
                    {
                        // False branch: the top label is emptied and hidden. Only the large label
                        // at y=50 and the info label stay visible.
                        this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Text = string.Empty;
                        this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Visible = false;

                        this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Location = new Point(0, 50);
                        this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Text = "The executions has over the limit.";
                        this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.Location = new Point(0, 100);
                    }

                    // The form is stored only by CreateActivationItems, so this check skips the
                    // button update if that method never received a Wizard.
                    if (this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý != null)
                    {
                        // The Next button follows the stored IsTrialExpired value: it is enabled
                        // when that value is true and disabled when it is false.
                        this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý.NextButton.Enabled = this.x12410637aJ2822ºrÂ2JÏ63Þc63ãk63v3613µSÿ63uxÖk63xr76311ËÎk20Rå632763W63ZhÍ10NRž1ì6316ÿ12492å;
                    }
                }
            }

            /// <summary>
            /// Attaches this step to a panel and a wizard form, creating the labels on the first
            /// call and re-adding the same instances on later calls. If the caller passed a form
            /// that is not a Wizard, the form argument is null and the method returns before
            /// touching anything.
            /// </summary>
            internal void CreateActivationItems(Panel panelContent, Wizard form)
            {
                if (panelContent == null || form == null)
                {
                    return;
                }

                // The form and panel references are replaced only when they differ. They are kept
                // so SetConfiguration and the Dialog and Container properties can reach them
                // later.
                if (this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý != form)
                {
                    this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý = form;
                }

                if (this.x63Pu58Û15Ü13XãÑÝdk123Aª94Tá3710õlfgr6363ª63Ô37ò25636341T63êššµ123FÊ63125127HuM5Ig63643163j64q63 != panelContent)
                {
                    this.x63Pu58Û15Ü13XãÑÝdk123Aª94Tá3710õlfgr6363ª63Ô37ò25636341T63êššµ123FÊ63125127HuM5Ig63643163j64q63 = panelContent;
                }

                // Any controls left by a previous step are removed from the panel before this
                // step's labels go in.
                panelContent.Controls.Clear();
                // Layout is suspended on both the panel and the form while controls are added, so
                // they are laid out once at the end rather than after each change.
                panelContent.SuspendLayout();
                this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý.SuspendLayout();

                this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý.TitleLabel.Text = "Trial Edition Limitation";

                // The flag set at the end of this method guards creation, so repeated calls reuse
                // the existing label objects and their settings.
                if (!this.Šx63u63632363çv6411ÝÇŸ763Ábr63ŽBæA63k6321Œaäâq6363Š63F17û1Z8632363Ü63nØ63Q6363bÚT91A123ªË)
                {
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34 = new Label();
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ = new Label();
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå = new Label();

                    // Each label is anchored top-left, auto-sized, and given pixel-unit fonts, so
                    // its size follows its text rather than any value fixed here.
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.AutoEllipsis = true;
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.AutoSize = true;
                    // The outer labels use a 13-pixel bold font. The middle label below uses 24
                    // pixels so the execution line stands out.
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Font = new Font(FontFamily.GenericSansSerif, 13f, FontStyle.Bold, GraphicsUnit.Pixel);
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Location = new Point(0, 20);
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Name = "lblUserRight";
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.Text = string.Empty;
                    this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34.TextAlign = ContentAlignment.MiddleLeft;

                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.AutoEllipsis = true;
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.AutoSize = true;
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Font = new Font(FontFamily.GenericSansSerif, 24f, FontStyle.Bold, GraphicsUnit.Pixel);
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Location = new Point(0, 50);
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Name = "lblExecutionNo";
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.Text = string.Empty;
                    this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ.TextAlign = ContentAlignment.MiddleLeft;

                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.AutoEllipsis = true;
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.AutoSize = true;
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.Font = new Font(FontFamily.GenericSansSerif, 13f, FontStyle.Bold, GraphicsUnit.Pixel);
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.Location = new Point(0, 100);
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.Name = "lblInfo";
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.Text = "Buy commercial edition for your convenience." + Environment.NewLine + "Please contact sales@product-vendor.example for more information.";
                    this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå.TextAlign = ContentAlignment.MiddleLeft;
                }

                // Labels are added in top-to-bottom order. Their positions come from Location, not
                // from the order in which they are added.
                panelContent.Controls.Add(this.fÐ635963348zÜ13ì9363I6à22d63Îô6327ænTï1253963µ41V6333Ü25Ä126Õßd6363HŸ92éÛ2994úæ1763Â63Tÿ1063mñ34);
                panelContent.Controls.Add(this.µÇ4163631363NÉ631Ó6363À126ÒqjiL63C126Õ63296396E63bÀ6345B63ÎsÐ63Å966317QÎ6319yJ6356363ß28ì4218M4019Œ);
                panelContent.Controls.Add(this.x2G631246163Wï636363ìÖ63X63î6334Jª636363Þ4020U7Õ633V63qRöáÒ2063óIÚ6363öÕÛ6363Ö63à17åwø1763µ63ºå);

                // ResumeLayout(false) skips the pending layout, and the explicit PerformLayout
                // calls then run it once for the panel and once for the form.
                panelContent.ResumeLayout(false);
                panelContent.PerformLayout();
                this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý.ResumeLayout(false);
                this.x863µ63vxÍB63Ý62Hå6363U6326R35Qªr636363zI6363ç963v10uÙÑ1233639238124cÛ6430125ª472_ï2343U5fª634263ý.PerformLayout();

                // Setting this flag makes later SetConfiguration calls active and stops later
                // calls here from creating the labels again.
                this.Šx63u63632363çv6411ÝÇŸ763Ábr63ŽBæA63k6321Œaäâq6363Š63F17û1Z8632363Ü63nØ63Q6363bÚT91A123ªË = true;
            }

            /// <summary>
            /// Gives the step that follows this one. When the flag read by CanDoNext is set, the
            /// wizard is sent back to the registry's start step.
            /// </summary>
            internal IWizardStep CreateNextStep()
            {
                if (this.x6312S6363á19Ç632êï6063e63E371063žb1239XÉ337Ýýp63gïã5P6363127Ô1257Põ63âÂ631276363631344Q12631863w6338r)
                {
                    return Wizard.StepRegistry.StartStep;
                }

                // With the flag clear, null is returned and no following step is offered.
                return null;
            }

            /// <summary>
            /// Finishing is accepted unconditionally, with no check or cleanup.
            /// </summary>
            internal bool OnFinish()
            {
                return true;
            }

            /// <summary>
            /// Cancelling is likewise accepted unconditionally.
            /// </summary>
            internal bool OnCancel()
            {
                return true;
            }

            /// <summary>
            /// The four CanDo properties each return a stored flag. None of those flags is assigned
            /// by the code in this class.
            /// </summary>
            bool IWizardStep.CanDoPrevious
            {
                get
                {
                    return this.x6º63ÂoK663Z2463ÑÝ16È63ó2963ª63ù7_30Z40Z027ÎØ636321uÖ41ž63þ62216ñ63ïžR163eª0RšD15ª631237Û64;
                }
            }

            bool IWizardStep.CanDoNext
            {
                get
                {
                    return this.x6312S6363á19Ç632êï6063e63E371063žb1239XÉ337Ýýp63gïã5P6363127Ô1257Põ63âÂ631276363631344Q12631863w6338r;
                }
            }

            bool IWizardStep.CanDoFinish
            {
                get
                {
                    return this.x63022Æ63à6363ýE47FNíe63395í73ÿâ63Ÿ227š634427E6325Ò4663663Œ29óº63Äd63úÞ24PvÖ121363S36363Õ8LS;
                }
            }

            bool IWizardStep.CanDoCancel
            {
                get
                {
                    return this.x7ó94Ï326l7636334ï1266310ÊÔÃÙ2412n724òŒ643Œÿr63633242X63636363è92xñ6363ï6363íÆÑ863â6363631756463p;
                }
            }

            /// <summary>
            /// Dialog and Container return stored fields, not the form and panel that
            /// CreateActivationItems records.
            /// </summary>
            Form IWizardStep.Dialog
            {
                get
                {
                    return this.Bÿ41ÓEÌ4ª63634563Ô63431541F2563Å20Nø63G63à636312427R29g63292ÆÆ34ÛMÛcõ10638631563Ì63ÿŒecŸ638ª4;
                }
            }

            Panel IWizardStep.Container
            {
                get
                {
                    return this.xæ63d12463Š63Ö94E45îç636358ÄH27631ûÍ6393ÛN966347ÐŒ34969124X63315å6363Kg633Ç631ÀŸò21187331m0jü;
                }
            }

            /// <summary>
            /// LoadData only refreshes content. It relies on InitializeComponent having run first,
            /// otherwise SetConfiguration returns at its guard.
            /// </summary>
            void IWizardStep.LoadData()
            {
                this.SetConfiguration();
            }

            /// <summary>
            /// The "as" cast turns any form that is not a Wizard into null, which makes
            /// CreateActivationItems return early and leaves the panel untouched.
            /// </summary>
            void IWizardStep.InitializeComponent(Panel content, Form form)
            {
                this.CreateActivationItems(content, form as Wizard);
            }

            /// <summary>
            /// There is no previous step, so null is always returned here.
            /// </summary>
            IWizardStep IWizardStep.PreviousStep()
            {
                return null;
            }

            /// <summary>
            /// The step-navigation and completion members all forward to the internal methods
            /// above, so their behaviour lives in one place.
            /// </summary>
            IWizardStep IWizardStep.NextStep()
            {
                return this.CreateNextStep();
            }

            bool IWizardStep.FinishStep()
            {
                return this.OnFinish();
            }

            bool IWizardStep.CancelStep()
            {
                return this.OnCancel();
            }

            #endregion Methods
        }
    }
}
