/*
 * Fakes the two Visual Studio services the code under test asks for. QueryService hands out either
 * a RealProxy-based IVsUIShell that records message texts, or this object as the track-selection
 * service, which copies the selected objects into a PropertyGrid. Tests read the shared Messages
 * list and Properties grid after driving the code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telremex.Data.VSPEditor.Tests
{
	/// <summary>
	/// Test fake of Visual Studio's service provider: its IVsUIShell records the message boxes
	/// asked for and answers OK; its track-selection service shows the selected objects in a
	/// property grid, as the Properties window does.
	/// </summary>
	internal sealed class VsServices : Microsoft.VisualStudio.OLE.Interop.IServiceProvider, ITrackSelection
	{
		internal readonly List<string> Messages = new List<string>();
		internal readonly PropertyGrid Properties = new PropertyGrid();

		private readonly object uiShell;

		internal VsServices()
		{
			uiShell = new RecordingUIShell(Messages).GetTransparentProxy();
		}

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;

			// Any other service gets E_NOINTERFACE and a null pointer. riid is not consulted, so
			// the caller receives the object's IUnknown.
			if (guidService != typeof(SVsUIShell).GUID && guidService != typeof(STrackSelection).GUID)
			{
				return VSConstants.E_NOINTERFACE;
			}

			ppvObject = Marshal.GetIUnknownForObject(guidService == typeof(SVsUIShell).GUID ? uiShell : this);
			return VSConstants.S_OK;
		}

		public int OnSelectChange(ISelectionContainer pSC)
		{
			uint count;
			// Asks the container for the count first, then fills an array of that size; an empty
			// selection leaves the grid with nothing selected.
			pSC.CountObjects((uint)Constants.GETOBJS_SELECTED, out count);
			object[] selected = new object[count];
			pSC.GetObjects((uint)Constants.GETOBJS_SELECTED, count, selected);
			Properties.SelectedObjects = selected;
			return VSConstants.S_OK;
		}

		private sealed class RecordingUIShell : RealProxy
		{
			private readonly List<string> messages;

			internal RecordingUIShell(List<string> messages) : base(typeof(IVsUIShell))
			{
				this.messages = messages;
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				object[] args = call.Args;

				// Every IVsUIShell member except ShowMessageBox returns E_NOTIMPL with its
				// arguments untouched.
				if (call.MethodName != "ShowMessageBox")
				{
					return new ReturnMessage(VSConstants.E_NOTIMPL, args, args.Length, call.LogicalCallContext, call);
				}

				// In ShowMessageBox, argument 3 is the message text and argument 10 the out
				// result. Setting 1, which is IDOK, answers every box with OK.
				messages.Add((string)args[3]);
				args[10] = 1;
				return new ReturnMessage(VSConstants.S_OK, args, args.Length, call.LogicalCallContext, call);
			}
		}
	}
}
