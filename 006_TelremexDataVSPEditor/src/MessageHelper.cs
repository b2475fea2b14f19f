using System;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// Shows messages through the Visual Studio shell's message box (IVsUIShell.ShowMessageBox).
	/// </summary>
	internal static class MessageHelper
	{
		internal static class Dialogs
		{
			/// <summary>
			/// Shows an OK/Cancel warning through the shell of the sited package.
			/// </summary>
			internal static DialogResult ShowWarning(string body, string dialogCaption)
			{
				return Show((IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell)), body, dialogCaption,
					OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL, OLEMSGICON.OLEMSGICON_WARNING);
			}

			/// <summary>
			/// Shows an error through the given shell.
			/// </summary>
			internal static DialogResult ShowError(IVsUIShell vsUIShell, string body, string dialogCaption)
			{
				return Show(vsUIShell, body, dialogCaption, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGICON.OLEMSGICON_CRITICAL);
			}

			private static DialogResult Show(IVsUIShell vsUIShell, string body, string dialogCaption, OLEMSGBUTTON button, OLEMSGICON icon)
			{
				Guid tempGuid = Guid.Empty;
				int result;
				ErrorHandler.ThrowOnFailure(vsUIShell.ShowMessageBox(0u, ref tempGuid, dialogCaption, body, string.Empty, 0u,
					button, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST, icon, 0, out result));
				// The shell answers with the Win32 button id (IDOK = 1, IDCANCEL = 2, ...), which
				// DialogResult numbers alike.
				return (DialogResult)result;
			}
		}
	}
}
