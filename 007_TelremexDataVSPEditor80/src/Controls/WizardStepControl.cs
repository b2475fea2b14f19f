using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
	/// <summary>
	/// A page of a running wizard (written from its callers in the 2005 add-in): the wizard shell
	/// that shows it is <see cref="Instance"/>, and a page built while it runs keeps the step the
	/// wizard was showing then.
	/// </summary>
	internal class WizardStepControl : UserControl
	{
		/// <summary>
		/// The running wizard; the wizard sets it before it builds its pages.
		/// </summary>
		internal static WizardBase Instance;

		/// <summary>
		/// The wizard's step when this page was built.
		/// </summary>
		protected IWizardStep currentStep;
	}
}
