using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Xunit;

namespace Telremex.Data.VSPEditor90.Tests
{
	/// <summary>
	/// The 2008 build opens .sqlobj files through its own editor factory and saves them through
	/// its SqlObjectHelper.
	/// </summary>
	[Collection("WinForms")]
	public class EditorStartTests : IDisposable
	{
		private const string ShopModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"</Tables></Database></Databases></TelremexData>";

		private static readonly Guid EditorFactory2008 = new Guid("E6A5FC2B-5114-48D2-B04F-4DD0B9F301B2");

		private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sqlobj");

		public void Dispose()
		{
			File.Delete(path);
		}

		[Fact]
		public void PaneOpenedByThe2008FactoryLoadsAndSavesTheModel()
		{
			File.WriteAllText(path, ShopModel);
			Telremex.Data.VSPEditor90.TelremexDataEditorFactory factory = new Telremex.Data.VSPEditor90.TelremexDataEditorFactory();
			factory.SetSite(new ShellServices());
			IntPtr docView, docData;
			string caption;
			Guid commandUI;
			int flags;
			Assert.Equal(VSConstants.S_OK, factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, path, null, null, 0, IntPtr.Zero,
				out docView, out docData, out caption, out commandUI, out flags));
			TelremexDataVsEditorPane pane = (TelremexDataVsEditorPane)Marshal.GetObjectForIUnknown(docView);
			Marshal.Release(docView);
			Marshal.Release(docData);

			Guid editorType;
			((IVsPersistDocData)pane).GetGuidEditorType(out editorType);
			Assert.Equal(EditorFactory2008, editorType);
			Assert.Equal(EditorFactory2008, commandUI);
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).LoadDocData(path));

			string text;
			Assert.Equal(0, EditorHelper.SqlObjectHelper.Serialize(pane.EditorControl.Document, out text));
			Assert.StartsWith("<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\"", text);

			// What the 2008 build writes, the add-in reads back.
			TelremexData reread;
			Assert.Equal(0, Telremex.Data.VSPEditor.EditorHelper.SqlObjectHelper.Deserialize(text, out reread));
			Assert.Equal("Customer", reread.Databases[0].Tables[0].Name);
			Assert.Equal("Id", reread.Databases[0].Tables[0].Columns[0].Name);
		}

		[Fact]
		public void SerializingNoModelGivesAnEmptyText()
		{
			string text;
			Assert.Equal(1, EditorHelper.SqlObjectHelper.Serialize(null, out text));
			Assert.Equal(string.Empty, text);
		}

		/// <summary>
		/// The shell's message box takes the title before the text.
		/// </summary>
		[Fact]
		public void MessageBoxesShowTheCaptionAsTitle()
		{
			ShellServices services = new ShellServices();

			Utilities.VisualStudioUI.MessageDialog.ShowMessage(services, OLEMSGICON.OLEMSGICON_INFO, OLEMSGBUTTON.OLEMSGBUTTON_OK,
				OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST, "The model was saved.", "Telremex Data");

			Assert.Equal(new[] { "Telremex Data", "The model was saved." }, services.MessageBoxes[0]);
		}
	}
}
