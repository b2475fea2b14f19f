/*
 * Exposes the Win32 SendMessage function from user32.dll so code in this namespace can send window
 * messages directly.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Telremex.Data.VSPEditor.Controls
{
	[SuppressUnmanagedCodeSecurity()]
	internal static class NativeMethods
	{
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(System.Runtime.InteropServices.HandleRef hWnd, int nMsg, int wParam, int lParam);
	}
}
