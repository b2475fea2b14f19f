using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// Editor factory for .sqlobj files (registered under Editors with this GUID): each editor it
	/// creates is one <see cref="TelremexDataVsEditorPane"/>, both the view and the document data.
	/// The add-in builds for older Visual Studio versions derive from it under their own GUID.
	/// </summary>
	[Guid(EditorGuids.EditorFactoryIdString)]
	public class TelremexDataEditorFactory : IVsEditorFactory
	{
		private Microsoft.VisualStudio.OLE.Interop.IServiceProvider site;

		public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
		{
			site = psp;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Only the primary view exists.
		/// </summary>
		public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
		{
			pbstrPhysicalView = null;
			return rguidLogicalView == VSConstants.LOGVIEWID_Primary ? VSConstants.S_OK : VSConstants.E_NOTIMPL;
		}

		public int Close()
		{
			return VSConstants.S_OK;
		}

		public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting,
			out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
		{
			ppunkDocView = IntPtr.Zero;
			ppunkDocData = IntPtr.Zero;
			pbstrEditorCaption = string.Empty;
			pguidCmdUI = GetType().GUID;
			pgrfCDW = 0;

			// The pane is its own document data, so a document another editor already holds open
			// can't be shared with it.
			if (punkDocDataExisting != IntPtr.Zero)
			{
				return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
			}

			TelremexDataVsEditorPane pane = new TelremexDataVsEditorPane(site, pguidCmdUI, CreateEditorControl());
			ppunkDocView = Marshal.GetIUnknownForObject(pane);
			ppunkDocData = Marshal.GetIUnknownForObject(pane);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The designer each pane shows; the builds for older Visual Studio versions show their own.
		/// </summary>
		protected virtual TelremexDataEditorControl CreateEditorControl()
		{
			return new TelremexDataEditorControl();
		}
	}
}
