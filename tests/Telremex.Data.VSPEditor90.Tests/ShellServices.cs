/*
 * Fakes the shell's service providers, both the COM one and the managed one, answering only
 * SVsUIShell; every other request gets null or E_NOINTERFACE. The shell object is a RealProxy over
 * IVsUIShell: ShowMessageBox adds its title and text to the shared MessageBoxes list and reports
 * success, and every other method returns E_NOTIMPL.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telremex.Data.VSPEditor90.Tests
{
	/// <summary>
	/// Test fake of Visual Studio's services: its IVsUIShell records the message boxes asked for
	/// (title and text) and answers OK.
	/// </summary>
	internal sealed class ShellServices : Microsoft.VisualStudio.OLE.Interop.IServiceProvider, IServiceProvider
	{
		internal readonly List<string[]> MessageBoxes = new List<string[]>();

		private readonly object uiShell;

		internal ShellServices()
		{
			// The proxy shares this list, so the calls it records show up in MessageBoxes.
			uiShell = new RecordingUIShell(MessageBoxes).GetTransparentProxy();
		}

		public object GetService(Type serviceType)
		{
			return serviceType == typeof(SVsUIShell) ? uiShell : null;
		}

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;

			if (guidService != typeof(SVsUIShell).GUID)
			{
				return VSConstants.E_NOINTERFACE;
			}

			ppvObject = Marshal.GetIUnknownForObject(uiShell);
			return VSConstants.S_OK;
		}

		private sealed class RecordingUIShell : RealProxy
		{
			private readonly List<string[]> messageBoxes;

			internal RecordingUIShell(List<string[]> messageBoxes) : base(typeof(IVsUIShell))
			{
				this.messageBoxes = messageBoxes;
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				object[] args = call.Args;

				if (call.MethodName != "ShowMessageBox")
				{
					return new ReturnMessage(VSConstants.E_NOTIMPL, args, args.Length, call.LogicalCallContext, call);
				}

				messageBoxes.Add(new[] { (string)args[2], (string)args[3] });
				// The eleventh argument is the out result; the ReturnMessage carries the 1 written
				// there back to the caller.
				args[10] = 1;
				return new ReturnMessage(VSConstants.S_OK, args, args.Length, call.LogicalCallContext, call);
			}
		}
	}
}
