using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// The editor pane of a .sqlobj file: shows the designer for the file's model and is the
	/// document data Visual Studio loads and saves.
	/// </summary>
	public sealed class TelremexDataVsEditorPane : WindowPane, IVsPersistDocData
	{
		private readonly Microsoft.VisualStudio.OLE.Interop.IServiceProvider site;
		private readonly Guid editorFactoryId;
		private readonly TelremexDataEditorControl editorControl;
		private string fileName;

		/// <param name="site">The services the editor factory was given.</param>
		/// <param name="editorFactoryId">The GUID of the editor factory creating the pane.</param>
		/// <param name="editorControl">The designer the pane shows.</param>
		public TelremexDataVsEditorPane(Microsoft.VisualStudio.OLE.Interop.IServiceProvider site, Guid editorFactoryId, TelremexDataEditorControl editorControl)
		{
			this.site = site;
			this.editorFactoryId = editorFactoryId;
			this.editorControl = editorControl;
			editorControl.SelectedControlManager.SelectedControlChanged += SelectedControlChanged;
		}

		/// <summary>
		/// The data item of the box or accordion node selected goes to the Properties window, as
		/// Visual Studio's panes hand their selection to it.
		/// </summary>
		private void SelectedControlChanged(object sender, SelectedControlChangedArgs e)
		{
			object dataItem = e.Control == null ? null : e.Control.DataItem;
			SelectionContainer selection = new SelectionContainer();
			selection.SelectableObjects = selection.SelectedObjects = dataItem == null ? new object[0] : new[] { dataItem };
			((ITrackSelection)GetService(typeof(STrackSelection))).OnSelectChange(selection);
		}

		/// <summary>
		/// The designer; its Document is the model of the open file.
		/// </summary>
		public TelremexDataEditorControl EditorControl
		{
			get { return editorControl; }
		}

		public override IWin32Window Window
		{
			get { return editorControl; }
		}

		/// <summary>
		/// Services come straight from the site the editor factory was given.
		/// </summary>
		protected override object GetService(Type serviceType)
		{
			if (site == null)
			{
				return null;
			}

			Guid serviceGuid = serviceType.GUID;
			Guid interfaceGuid = VSConstants.IID_IUnknown;
			IntPtr unknown;

			if (ErrorHandler.Failed(site.QueryService(ref serviceGuid, ref interfaceGuid, out unknown)) || unknown == IntPtr.Zero)
			{
				return null;
			}

			try
			{
				return Marshal.GetObjectForIUnknown(unknown);
			}
			finally
			{
				Marshal.Release(unknown);
			}
		}

		#region IVsPersistDocData

		int IVsPersistDocData.GetGuidEditorType(out Guid pClassID)
		{
			pClassID = editorFactoryId;
			return VSConstants.S_OK;
		}

		int IVsPersistDocData.IsDocDataDirty(out int pfDirty)
		{
			pfDirty = editorControl.Document != null && editorControl.Document.Modified ? 1 : 0;
			return VSConstants.S_OK;
		}

		int IVsPersistDocData.SetUntitledDocPath(string pszDocDataPath)
		{
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Reads the file into the model; a file that is not TelremexData XML is refused with an
		/// error message.
		/// </summary>
		int IVsPersistDocData.LoadDocData(string pszMkDocument)
		{
			TelremexData data;

			if (EditorHelper.SqlObjectHelper.Deserialize(File.ReadAllText(pszMkDocument), out data) != 0)
			{
				MessageHelper.Dialogs.ShowError((IVsUIShell)GetService(typeof(SVsUIShell)),
					string.Format(Resources.MSG_NOT_TELREMEX_DATA_FILE, pszMkDocument), Resources.TITLE_MESSAGE);
				return VSConstants.E_FAIL;
			}

			fileName = pszMkDocument;
			editorControl.Document = data;
			// Reading the file and showing it (the diagram shown becomes ActiveView) set the
			// model's properties; only changes after this count.
			data.ClearDirty();
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Writes the model back to its file. Save As is not offered.
		/// </summary>
		int IVsPersistDocData.SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
		{
			pbstrMkDocumentNew = fileName;
			pfSaveCanceled = 0;

			if (dwSave != VSSAVEFLAGS.VSSAVE_Save && dwSave != VSSAVEFLAGS.VSSAVE_SilentSave)
			{
				return VSConstants.E_NOTIMPL;
			}

			string text;

			if (EditorHelper.SqlObjectHelper.Serialize(editorControl.Document, out text) != 0)
			{
				return VSConstants.E_FAIL;
			}

			File.WriteAllText(fileName, text, Encoding.UTF8);
			editorControl.Document.ClearDirty();
			return VSConstants.S_OK;
		}

		int IVsPersistDocData.Close()
		{
			return VSConstants.S_OK;
		}

		int IVsPersistDocData.OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
		{
			return VSConstants.S_OK;
		}

		int IVsPersistDocData.RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
		{
			fileName = pszMkDocumentNew;
			return VSConstants.S_OK;
		}

		int IVsPersistDocData.IsDocDataReloadable(out int pfReloadable)
		{
			pfReloadable = 0;
			return VSConstants.S_OK;
		}

		int IVsPersistDocData.ReloadDocData(uint grfFlags)
		{
			return VSConstants.E_NOTIMPL;
		}

		#endregion
	}
}
