using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telremex.Data.VSPEditor.Controls;
using Xunit;

namespace Telremex.Data.VSPEditor.Tests
{
	/// <summary>
	/// Opens .sqlobj files as Visual Studio does: through the editor factory, then LoadDocData.
	/// </summary>
	public class EditorPaneTests : IDisposable
	{
		private const string ShopModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"<Table Schema=\"dbo\" Name=\"Order\" />" +
			"</Tables></Database></Databases></TelremexData>";

		private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sqlobj");
		private readonly VsServices services = new VsServices();

		public void Dispose()
		{
			File.Delete(path);
		}

		private TelremexDataVsEditorPane CreatePane()
		{
			TelremexDataEditorFactory factory = new TelremexDataEditorFactory();
			factory.SetSite(services);
			IntPtr docView, docData;
			string caption;
			Guid commandUI;
			int flags;
			Assert.Equal(VSConstants.S_OK, factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, path, null, null, 0, IntPtr.Zero,
				out docView, out docData, out caption, out commandUI, out flags));
			TelremexDataVsEditorPane pane = (TelremexDataVsEditorPane)Marshal.GetObjectForIUnknown(docView);
			Assert.Same(pane, Marshal.GetObjectForIUnknown(docData));
			Guid editorType;
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).GetGuidEditorType(out editorType));
			Assert.Equal(EditorGuids.EditorFactoryId, editorType);
			Assert.Equal(EditorGuids.EditorFactoryId, commandUI);
			Marshal.Release(docView);
			Marshal.Release(docData);
			return pane;
		}

		private static IEnumerable<T> Find<T>(Control control) where T : Control
		{
			foreach (Control child in control.Controls)
			{
				if (child is T)
				{
					yield return (T)child;
				}

				foreach (T found in Find<T>(child))
				{
					yield return found;
				}
			}
		}

		private static string[] DiagramNames(TelremexDataVsEditorPane pane)
		{
			return Find<EntityDiagram>(pane.EditorControl).Single().Entities.Select(e => e.Name).ToArray();
		}

		private static string[] AccordionTableNames(TelremexDataVsEditorPane pane)
		{
			TreeNode database = Find<SmallAccordion>(pane.EditorControl).Single().TreeView.Nodes.Cast<TreeNode>().Single();
			return database.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
		}

		private static bool IsDirty(IVsPersistDocData document)
		{
			int dirty;
			Assert.Equal(VSConstants.S_OK, document.IsDocDataDirty(out dirty));
			return dirty != 0;
		}

		[Fact]
		public void OpensEditsSavesAndReopensAModelFile()
		{
			File.WriteAllText(path, ShopModel);
			TelremexDataVsEditorPane pane = CreatePane();
			IVsPersistDocData document = pane;

			Assert.Equal(VSConstants.S_OK, document.LoadDocData(path));
			Assert.Equal(new[] { "Customer", "Order" }, DiagramNames(pane));
			Assert.Equal(new[] { "Customer", "Order" }, AccordionTableNames(pane));
			Assert.False(IsDirty(document));

			pane.EditorControl.Document.Databases[0].Tables[0].Name = "Client";
			Assert.True(IsDirty(document));

			string savedAs;
			int canceled;
			Assert.Equal(VSConstants.S_OK, document.SaveDocData(VSSAVEFLAGS.VSSAVE_Save, out savedAs, out canceled));
			Assert.Equal(path, savedAs);
			Assert.False(IsDirty(document));
			Assert.Contains("Name=\"Client\"", File.ReadAllText(path));

			TelremexDataVsEditorPane reopened = CreatePane();
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)reopened).LoadDocData(path));
			Assert.Equal(new[] { "Client", "Order" }, DiagramNames(reopened));
			Assert.Equal(new[] { "Client", "Order" }, AccordionTableNames(reopened));
			Assert.Empty(services.Messages);
		}

		[Fact]
		public void NewEmptyFileOpensAsEmptyModel()
		{
			File.WriteAllText(path, string.Empty);
			TelremexDataVsEditorPane pane = CreatePane();

			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).LoadDocData(path));
			Assert.Empty(pane.EditorControl.Document.Databases);
			Assert.Empty(pane.EditorControl.Document.SqlDataObjects);
			Assert.Empty(DiagramNames(pane));
			Assert.False(IsDirty(pane));
		}

		[Fact]
		public void FactoryRefusesADocumentAnotherEditorHolds()
		{
			TelremexDataEditorFactory factory = new TelremexDataEditorFactory();
			factory.SetSite(services);
			IntPtr existing = Marshal.GetIUnknownForObject(new object());
			IntPtr docView, docData;
			string caption;
			Guid commandUI;
			int flags;

			Assert.Equal(VSConstants.VS_E_INCOMPATIBLEDOCDATA, factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, path, null, null, 0, existing,
				out docView, out docData, out caption, out commandUI, out flags));
			Assert.Equal(IntPtr.Zero, docView);
			Marshal.Release(existing);
		}

		[Theory]
		[InlineData("<Other xmlns=\"http://www.vendor.example/2013/1/TelremexData\" />")]
		[InlineData("<TelremexData xmlns=\"http://schemas.example/other\" />")]
		[InlineData("not XML at all")]
		public void FileThatIsNotTelremexDataIsRefusedWithAMessage(string text)
		{
			File.WriteAllText(path, text);
			TelremexDataVsEditorPane pane = CreatePane();

			Assert.Equal(VSConstants.E_FAIL, ((IVsPersistDocData)pane).LoadDocData(path));
			Assert.Null(pane.EditorControl.Document);
			Assert.Contains(path, services.Messages.Single());
		}
	}
}
