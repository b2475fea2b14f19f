// Stand-in for Visual Studio (no part of the add-in): it does what Visual Studio does to open a
// .sqlobj file in the add-in's editor and no more. It creates the package, gives it the services
// it asks for, asks the editor factory for an editor on the file, loads the file into the editor's
// document data, shows the pane in a window beside a property grid standing in for the Properties
// window (the pane's selection reaches it through STrackSelection) and saves the document on close
// when it is dirty.
// Start: MONO_IOMAP=all mono VSPEditorHost.exe [--vs2005|--vs2008] FILE.sqlobj (under a display or
// xvfb-run); --vs2005 and --vs2008 open the file in the Visual Studio 2005 or 2008 build of the
// add-in (Telremex.Data.VSPEditor80, Telremex.Data.VSPEditor90).
// Adding a new item from the add-in's item template to the project in PROJECTDIR:
// VSPEditorHost.exe --add-item NAMESPACE PROJECTDIR (see AddItem.cs).
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;

namespace VSPEditorHost
{
	internal static partial class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			if (args.Length == 3 && args[0] == "--add-item")
			{
				return AddItem(args[1], args[2]);
			}

			bool vs2005 = args.Length == 2 && args[0] == "--vs2005";
			bool vs2008 = args.Length == 2 && args[0] == "--vs2008";

			if (args.Length != 1 && !vs2005 && !vs2008)
			{
				Console.Error.WriteLine("usage: VSPEditorHost.exe [--vs2005|--vs2008] FILE.sqlobj | --add-item NAMESPACE PROJECTDIR");
				return 2;
			}

			string path = Path.GetFullPath(args[args.Length - 1]);
			HostServices services = new HostServices();
			IVsEditorFactory factory;

			// Visual Studio sites the package, whose Initialize registers the editor factory; the
			// services the package offers are asked of it.
			Package package = vs2008 ? new Telremex.Data.VSPEditor90.TelremexDataEditorVSPackage() : vs2005 ? new Telremex.Data.VSPEditor80.TelremexDataEditorVSPackage() : (Package)new TelremexDataEditorVSPackage();
			services.EditorService = ((System.IServiceProvider)package).GetService(typeof(IEditorService));

			try
			{
				((IVsPackage)package).SetSite(services);
				factory = services.EditorFactory;
			}
			catch (FileNotFoundException e)
			{
				// The Shell's Package base needs WPF (PresentationFramework) to be sited, which
				// Mono lacks: create the factory as the package's Initialize does.
				Console.Error.WriteLine("The package can't be sited outside Visual Studio (" + e.Message + "); creating its editor factory.");
				factory = vs2008 ? new Telremex.Data.VSPEditor90.TelremexDataEditorFactory() : vs2005 ? new Telremex.Data.VSPEditor80.TelremexDataEditorFactory() : new TelremexDataEditorFactory();
			}

			ErrorHandler.ThrowOnFailure(factory.SetSite(services));

			IntPtr docView, docData;
			string caption;
			Guid commandUI;
			int flags;
			ErrorHandler.ThrowOnFailure(factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, path, null, null, 0, IntPtr.Zero,
				out docView, out docData, out caption, out commandUI, out flags));
			WindowPane pane = (WindowPane)Marshal.GetObjectForIUnknown(docView);
			IVsPersistDocData document = (IVsPersistDocData)Marshal.GetObjectForIUnknown(docData);
			Marshal.Release(docView);
			Marshal.Release(docData);

			// A file the editor refuses has been reported through the message box service.
			if (ErrorHandler.Failed(document.LoadDocData(path)))
			{
				return 1;
			}

			Form window = new Form();
			window.Text = Path.GetFileName(path) + caption;
			window.Size = new System.Drawing.Size(1000, 700);
			Control view = (Control)pane.Window;
			view.Dock = DockStyle.Fill;
			window.Controls.Add(view);
			services.PropertiesWindow.Dock = DockStyle.Right;
			services.PropertiesWindow.Width = 280;
			window.Controls.Add(services.PropertiesWindow);
			window.FormClosing += delegate
			{
				int dirty;
				ErrorHandler.ThrowOnFailure(document.IsDocDataDirty(out dirty));

				if (dirty != 0)
				{
					string savedAs;
					int canceled;
					ErrorHandler.ThrowOnFailure(document.SaveDocData(VSSAVEFLAGS.VSSAVE_Save, out savedAs, out canceled));
				}
			};

			Application.Run(window);
			document.Close();
			return 0;
		}
	}

	/// <summary>
	/// The host's service provider: the message box service (IVsUIShell) and the editor
	/// registration service (IVsRegisterEditors) the package uses, and the track-selection service
	/// (STrackSelection) the pane hands its selection to. The selected objects go to the Properties
	/// window stand-in, a property grid whose site this is: it answers the model's IEditorService,
	/// which the type editors ask for.
	/// </summary>
	internal sealed class HostServices : Microsoft.VisualStudio.OLE.Interop.IServiceProvider, IVsRegisterEditors, ITrackSelection, ISite
	{
		private readonly object uiShell = new UIShell().GetTransparentProxy();

		internal IVsEditorFactory EditorFactory;
		internal object EditorService;
		internal readonly PropertyGrid PropertiesWindow = new PropertyGrid();

		internal HostServices()
		{
			PropertiesWindow.Site = this;
		}

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;

			if (guidService == typeof(SVsUIShell).GUID)
			{
				ppvObject = Marshal.GetIUnknownForObject(uiShell);
			}
			else if (guidService == typeof(SVsRegisterEditors).GUID || guidService == typeof(STrackSelection).GUID)
			{
				ppvObject = Marshal.GetIUnknownForObject(this);
			}
			else
			{
				return VSConstants.E_NOINTERFACE;
			}

			return VSConstants.S_OK;
		}

		public int RegisterEditor(ref Guid rguidEditor, IVsEditorFactory pVsPF, out uint pdwCookie)
		{
			EditorFactory = pVsPF;
			pdwCookie = 1;
			return VSConstants.S_OK;
		}

		public int UnregisterEditor(uint dwCookie)
		{
			EditorFactory = null;
			return VSConstants.S_OK;
		}

		public int OnSelectChange(ISelectionContainer pSC)
		{
			uint count;
			pSC.CountObjects((uint)Constants.GETOBJS_SELECTED, out count);
			object[] selected = new object[count];
			pSC.GetObjects((uint)Constants.GETOBJS_SELECTED, count, selected);
			PropertiesWindow.SelectedObjects = selected;
			return VSConstants.S_OK;
		}

		public object GetService(Type serviceType)
		{
			return serviceType == typeof(IEditorService) ? EditorService : null;
		}

		public IComponent Component { get { return null; } }

		public IContainer Container { get { return null; } }

		public bool DesignMode { get { return false; } }

		public string Name { get; set; }
	}

	/// <summary>
	/// IVsUIShell as far as the add-in calls it: ShowMessageBox, shown as a WinForms MessageBox.
	/// Any other IVsUIShell call is no part of the stand-in and fails with E_NOTIMPL.
	/// </summary>
	internal sealed class UIShell : RealProxy
	{
		internal UIShell() : base(typeof(IVsUIShell))
		{
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;

			if (call.MethodName != "ShowMessageBox")
			{
				return new ReturnMessage(VSConstants.E_NOTIMPL, args, args.Length, call.LogicalCallContext, call);
			}

			// (dwCompRole, rclsidComp, pszTitle, pszText, pszHelpFile, dwHelpContextID, msgbtn,
			//  msgdefbtn, msgicon, fSysAlert, out pnResult)
			args[10] = (int)MessageBox.Show((string)args[3], (string)args[2], ToButtons((OLEMSGBUTTON)args[6]), ToIcon((OLEMSGICON)args[8]));
			return new ReturnMessage(VSConstants.S_OK, args, args.Length, call.LogicalCallContext, call);
		}

		private static MessageBoxButtons ToButtons(OLEMSGBUTTON button)
		{
			switch (button)
			{
				case OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL: return MessageBoxButtons.OKCancel;
				case OLEMSGBUTTON.OLEMSGBUTTON_ABORTRETRYIGNORE: return MessageBoxButtons.AbortRetryIgnore;
				case OLEMSGBUTTON.OLEMSGBUTTON_YESNOCANCEL: return MessageBoxButtons.YesNoCancel;
				case OLEMSGBUTTON.OLEMSGBUTTON_YESNO: return MessageBoxButtons.YesNo;
				case OLEMSGBUTTON.OLEMSGBUTTON_RETRYCANCEL: return MessageBoxButtons.RetryCancel;
				default: return MessageBoxButtons.OK;
			}
		}

		private static MessageBoxIcon ToIcon(OLEMSGICON icon)
		{
			switch (icon)
			{
				case OLEMSGICON.OLEMSGICON_CRITICAL: return MessageBoxIcon.Error;
				case OLEMSGICON.OLEMSGICON_QUERY: return MessageBoxIcon.Question;
				case OLEMSGICON.OLEMSGICON_WARNING: return MessageBoxIcon.Warning;
				case OLEMSGICON.OLEMSGICON_INFO: return MessageBoxIcon.Information;
				default: return MessageBoxIcon.None;
			}
		}
	}
}
