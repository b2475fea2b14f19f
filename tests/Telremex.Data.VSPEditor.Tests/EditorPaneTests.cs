/*
 * Drives the Telremex data editor the way Visual Studio opens a document. CreatePane asks the
 * editor factory for a pane, and then Open or the test calls LoadDocData. The tests read the
 * result back through the pane's WinForms control tree and its IVsPersistDocData dirty flag. Each
 * test writes its model text to its own temporary .sqlobj file. The shared VsServices fake records
 * message boxes and the Properties-window selection, so a test can check that a load failed with a
 * message or that a click selected a model object.
 */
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
		/// <summary>
		/// Minimal model: one database with the tables Customer (one Int32 column) and Order, and
		/// no diagrams. Loading it still fills one entity diagram with both tables, in file order.
		/// </summary>
		private const string ShopModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"<Table Schema=\"dbo\" Name=\"Order\" />" +
			"</Tables></Database></Databases></TelremexData>";

		// Two diagrams; ActiveView names the second. The class diagram shows the data class Client
		// (mapped on Customer).
		private const string DiagramModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"<Table Schema=\"dbo\" Name=\"Order\" />" +
			"</Tables></Database></Databases>" +
			"<SqlDataObjects><DataObjectGroup Namespace=\"Shop\"><TableObject TypeName=\"Client\">" +
			"<MapTo DatabaseID=\"db1\" Schema=\"dbo\" Name=\"Customer\" /></TableObject></DataObjectGroup></SqlDataObjects>" +
			"<Diagrams ActiveView=\"Tables\">" +
			"<ClassDiagram Name=\"Classes\"><ClassShape Namespace=\"Shop\" TypeName=\"Client\" Model=\"Table\" PointX=\"50\" PointY=\"60\" Width=\"140\" IsExpanded=\"true\" /></ClassDiagram>" +
			"<DataEntityDiagram Name=\"Tables\">" +
			"<DataEntityShape DatabaseID=\"db1\" Schema=\"dbo\" Name=\"Order\" Model=\"Table\" PointX=\"300\" PointY=\"120\" Width=\"180\" IsExpanded=\"true\" />" +
			"<DataEntityShape DatabaseID=\"db1\" Schema=\"dbo\" Name=\"Customer\" Model=\"Table\" PointX=\"20\" PointY=\"30\" Width=\"150\" IsExpanded=\"true\" />" +
			"</DataEntityDiagram></Diagrams></TelremexData>";

		/// <summary>
		/// Gives each test instance its own file name, so tests do not share a file. xUnit makes a
		/// new instance for each test, and Dispose removes the file.
		/// </summary>
		private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sqlobj");
		/// <summary>
		/// All panes a test creates are sited on this one provider, so Messages collects the
		/// message boxes of every one of them.
		/// </summary>
		private readonly VsServices services = new VsServices();

		public void Dispose()
		{
			// File.Delete does not throw when the file is missing. That is the case in
			// FactoryRefusesADocumentAnotherEditorHolds, which never writes it.
			File.Delete(path);
		}

		/// <summary>
		/// Creates an unloaded pane through the factory with CEF_OPENFILE and no existing document
		/// data. It checks that one object serves as both document view and document data, and that
		/// its editor and command-UI ids are the factory's.
		/// </summary>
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
			// GetObjectForIUnknown on a managed object's pointer gives back the object itself, so
			// the cast yields the pane.
			TelremexDataVsEditorPane pane = (TelremexDataVsEditorPane)Marshal.GetObjectForIUnknown(docView);
			Assert.Same(pane, Marshal.GetObjectForIUnknown(docData));
			Guid editorType;
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).GetGuidEditorType(out editorType));
			Assert.Equal(EditorGuids.EditorFactoryId, editorType);
			Assert.Equal(EditorGuids.EditorFactoryId, commandUI);
			// Each out pointer carries a reference taken for the caller; releasing both leaves the
			// pane held by the managed reference returned.
			Marshal.Release(docView);
			Marshal.Release(docData);
			return pane;
		}

		/// <summary>
		/// Lazy, depth-first and pre-order: a control comes before its own descendants and before
		/// its later siblings, so First and ElementAt pick by that order.
		/// </summary>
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
			// Single makes the test fail unless the editor holds exactly one EntityDiagram.
			return Find<EntityDiagram>(pane.EditorControl).Single().Entities.Select(e => e.Name).ToArray();
		}

		private static EntityDescriptor[] Boxes(TelremexDataVsEditorPane pane)
		{
			return Find<EntityDiagram>(pane.EditorControl).Single().Entities.ToArray();
		}

		private static string[] BoxPlaces(TelremexDataVsEditorPane pane)
		{
			// Formats each box as name, position and width. For example, the Order shape at PointX
			// 300, PointY 120, Width 180 becomes "Order 300,120 180".
			return Boxes(pane).Select(e => e.Name + " " + e.X + "," + e.Y + " " + e.Width).ToArray();
		}

		private TelremexDataVsEditorPane Open(string text)
		{
			File.WriteAllText(path, text);
			TelremexDataVsEditorPane pane = CreatePane();
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).LoadDocData(path));
			return pane;
		}

		private static string[] AccordionTableNames(TelremexDataVsEditorPane pane)
		{
			// Expects the first accordion's tree to have exactly one root node, the database,
			// whose children are its tables.
			TreeNode database = Find<SmallAccordion>(pane.EditorControl).First().TreeView.Nodes.Cast<TreeNode>().Single();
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

			// Renaming the model's first table directly, with no call on the pane, must be enough
			// to mark the document dirty.
			pane.EditorControl.Document.Databases[0].Tables[0].Name = "Client";
			Assert.True(IsDirty(document));

			string savedAs;
			int canceled;
			// A plain save keeps the file name, so savedAs is the opened path and the dirty flag
			// clears.
			Assert.Equal(VSConstants.S_OK, document.SaveDocData(VSSAVEFLAGS.VSSAVE_Save, out savedAs, out canceled));
			Assert.Equal(path, savedAs);
			Assert.False(IsDirty(document));
			Assert.Contains("Name=\"Client\"", File.ReadAllText(path));

			// A second pane on the same services reads the saved file from disk, which shows the
			// rename reached the file.
			TelremexDataVsEditorPane reopened = CreatePane();
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)reopened).LoadDocData(path));
			Assert.Equal(new[] { "Client", "Order" }, DiagramNames(reopened));
			Assert.Equal(new[] { "Client", "Order" }, AccordionTableNames(reopened));
			// No message box was shown at any point in the round trip.
			Assert.Empty(services.Messages);
		}

		[Fact]
		public void NewEmptyFileOpensAsEmptyModel()
		{
			// A zero-length file must load as a model with no databases, no data objects and an
			// empty diagram, and stay clean.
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
			// The existing document data is a plain object, not a pane of this editor. The factory
			// must refuse to open over it and hand back no view.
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

		/// <summary>
		/// Three ways a file fails to be Telremex data: the wrong root element in the right
		/// namespace, the right root in another namespace, and text that is not XML.
		/// </summary>
		[Theory]
		[InlineData("<Other xmlns=\"http://www.vendor.example/2013/1/TelremexData\" />")]
		[InlineData("<TelremexData xmlns=\"http://schemas.example/other\" />")]
		[InlineData("not XML at all")]
		public void FileThatIsNotTelremexDataIsRefusedWithAMessage(string text)
		{
			File.WriteAllText(path, text);
			TelremexDataVsEditorPane pane = CreatePane();

			// Refusal is E_FAIL with no model loaded and exactly one message box whose text names
			// the file.
			Assert.Equal(VSConstants.E_FAIL, ((IVsPersistDocData)pane).LoadDocData(path));
			Assert.Null(pane.EditorControl.Document);
			Assert.Contains(path, services.Messages.Single());
		}

		[Fact]
		public void OpensOnTheActiveDiagramAndShowsTheOneChosen()
		{
			TelremexDataVsEditorPane pane = Open(DiagramModel);
			ComboBox diagrams = Find<ComboBox>(pane.EditorControl).Single();

			// The combo lists the diagrams in file order and starts on the one ActiveView names.
			// That diagram's shapes appear in file order with their saved places.
			Assert.Equal(new[] { "Classes", "Tables" }, diagrams.Items.Cast<string>());
			Assert.Equal("Tables", diagrams.SelectedItem);
			Assert.Equal(new[] { "Order 300,120 180", "Customer 20,30 150" }, BoxPlaces(pane));
			Assert.False(IsDirty(pane));

			// Choosing a diagram swaps the shown boxes and writes the choice back to ActiveView.
			diagrams.SelectedItem = "Classes";

			Assert.Equal(new[] { "Client 50,60 140" }, BoxPlaces(pane));
			Assert.Equal("Classes", pane.EditorControl.Document.Diagrams.ActiveView);
		}

		[Fact]
		public void MovingABoxIsSavedAndReopensThere()
		{
			TelremexDataVsEditorPane pane = Open(DiagramModel);
			// Boxes(pane)[0] is Order, the first shape of the Tables diagram.
			EntityDescriptor order = Boxes(pane)[0];
			MovingMarker marker = new MovingMarker(order);
			order.EntityDiagram.MovingMarker = marker;

			// The drag starts 10,10 inside Order's corner (310,130 against 300,120) and moves by
			// 100,100. The box ends at 400,220 with its width of 180 unchanged, and Customer stays
			// where it was.
			marker.MouseDown(new MouseEventArgs(MouseButtons.Left, 1, 310, 130, 0));
			marker.MouseMove(new MouseEventArgs(MouseButtons.Left, 1, 410, 230, 0));
			marker.MouseUp(new MouseEventArgs(MouseButtons.Left, 1, 410, 230, 0));

			Assert.True(IsDirty(pane));
			string savedAs;
			int canceled;
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).SaveDocData(VSSAVEFLAGS.VSSAVE_Save, out savedAs, out canceled));
			// The new place is checked after a save and reopen, so it must have reached the file.
			TelremexDataVsEditorPane reopened = CreatePane();
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)reopened).LoadDocData(path));
			Assert.Equal(new[] { "Order 400,220 180", "Customer 20,30 150" }, BoxPlaces(reopened));
		}

		[Fact]
		public void SelectionGoesToThePropertiesWindowWhereAChangeDirtiesTheDocument()
		{
			TelremexDataVsEditorPane pane = Open(DiagramModel);
			EntityDescriptor customer = Boxes(pane)[1];

			// The title strip of a box takes the click that selects it.
			customer.MouseDown(new MouseEventArgs(MouseButtons.Left, 1, customer.X + 50, customer.Y + 5, 0));

			// The click selects the model table itself, Databases[0].Tables[0], and the
			// track-selection service hands it to the property grid.
			Assert.Same(pane.EditorControl.Document.Databases[0].Tables[0], services.Properties.SelectedObject);

			// ElementAt(1) is the second accordion in Find's order, whose tree holds the data
			// classes; its first group's first node is Client.
			SmallAccordionTreeView types = Find<SmallAccordion>(pane.EditorControl).ElementAt(1).TreeView;
			types.SelectedNode = types.Nodes[0].Nodes[0];
			// The test edits TypeName through its property descriptor among the selected item's
			// sibling grid items, as the Properties window would.
			GridItem typeName = services.Properties.SelectedGridItem.Parent.GridItems.Cast<GridItem>().Single(i => i.PropertyDescriptor.Name == "TypeName");
			typeName.PropertyDescriptor.SetValue(services.Properties.SelectedObject, "Buyer");

			// The edit goes straight to the model's data class and dirties the document.
			Assert.Equal("Buyer", pane.EditorControl.Document.SqlDataObjects[0].Tables[0].TypeName);
			Assert.True(IsDirty(pane));
		}
	}
}
