/*
 * Opens .sqlobj files the way the 2008 shell does: the 2008 editor factory is sited on the
 * ShellServices fake and asked for an editor instance on a temp file, and the resulting pane is
 * loaded with LoadDocData. The tests then read what the pane built: the serialized text and its
 * round trip through the shared helper, the diagram control's boxes and accordion nodes, and the
 * relation line between two table boxes, which is painted off-screen through a reflected OnPaint.
 * Two smaller tests check serializing no model and the order of the message box arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor90.Controls;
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
		/// <summary>
		/// One database with one table, dbo.Customer, holding a single Int32 column Id.
		/// </summary>
		private const string ShopModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"</Tables></Database></Databases></TelremexData>";

		// A class diagram (the active view) with the data class Client and a function object's
		// shape, and a table diagram with Customer.
		private const string DiagramModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"</Tables></Database></Databases>" +
			"<SqlDataObjects><DataObjectGroup Namespace=\"Shop\"><TableObject TypeName=\"Client\">" +
			"<MapTo DatabaseID=\"db1\" Schema=\"dbo\" Name=\"Customer\" /></TableObject>" +
			"<FunctionObject TypeName=\"Total\" /></DataObjectGroup></SqlDataObjects>" +
			"<Diagrams ActiveView=\"Classes\">" +
			"<ClassDiagram Name=\"Classes\"><ClassShape Namespace=\"Shop\" TypeName=\"Client\" Model=\"Table\" PointX=\"50\" PointY=\"60\" Width=\"140\" IsExpanded=\"true\" />" +
			"<ClassShape Namespace=\"Shop\" TypeName=\"Total\" Model=\"Function\" PointX=\"250\" PointY=\"60\" Width=\"140\" IsExpanded=\"true\" /></ClassDiagram>" +
			"<DataEntityDiagram Name=\"Tables\"><DataEntityShape DatabaseID=\"db1\" Schema=\"dbo\" Name=\"Customer\" Model=\"Table\" PointX=\"20\" PointY=\"30\" Width=\"150\" IsExpanded=\"true\" />" +
			"</DataEntityDiagram></Diagrams></TelremexData>";

		/// <summary>
		/// Expected both as the pane's editor type and as the command UI GUID.
		/// </summary>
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
			// CEF_OPENFILE with no hierarchy and no existing doc data, so the factory creates both
			// the view and the data.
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
			// 0 means the model was written; a null model gives 1, as
			// SerializingNoModelGivesAnEmptyText shows.
			Assert.Equal(0, EditorHelper.SqlObjectHelper.Serialize(pane.EditorControl.Document, out text));
			Assert.StartsWith("<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\"", text);

			// What the 2008 build writes, the add-in reads back.
			TelremexData reread;
			// Parsed by the add-in's own helper rather than the 2008 one, so both sides must read
			// and write the same format.
			Assert.Equal(0, Telremex.Data.VSPEditor.EditorHelper.SqlObjectHelper.Deserialize(text, out reread));
			Assert.Equal("Customer", reread.Databases[0].Tables[0].Name);
			Assert.Equal("Id", reread.Databases[0].Tables[0].Columns[0].Name);
		}

		private static System.Collections.Generic.IEnumerable<T> Find<T>(Control control) where T : Control
		{
			// Depth-first: the direct children of type T come first, then everything found below
			// each child in turn, so a box nested in panels is still reached. For a form holding
			// panel P that holds diagram D, the first part yields nothing and the recursion into P
			// yields D.
			return control.Controls.OfType<T>().Concat(control.Controls.Cast<Control>().SelectMany(Find<T>));
		}

		// The model written to the file and opened through the 2008 factory's pane, as Visual Studio opens it.
		private TelremexDataVsEditorPane OpenPane(string model)
		{
			File.WriteAllText(path, model);
			Telremex.Data.VSPEditor90.TelremexDataEditorFactory factory = new Telremex.Data.VSPEditor90.TelremexDataEditorFactory();
			factory.SetSite(new ShellServices());
			IntPtr docView, docData;
			string caption;
			Guid commandUI;
			int flags;
			factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, path, null, null, 0, IntPtr.Zero, out docView, out docData, out caption, out commandUI, out flags);
			TelremexDataVsEditorPane pane = (TelremexDataVsEditorPane)Marshal.GetObjectForIUnknown(docView);
			Marshal.Release(docView);
			Marshal.Release(docData);
			// Each caller gets a pane whose model is already loaded.
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).LoadDocData(path));
			return pane;
		}

		[Fact]
		public void PaneShowsTheClassDiagramsDataClassesAndTheTablesThroughThe2008Boxes()
		{
			TelremexDataVsEditorPane pane = OpenPane(DiagramModel);
			// Single: the pane holds exactly one diagram control, and the same control is reused
			// for whichever view is active.
			EntityDiagram diagram = Find<EntityDiagram>(pane.EditorControl).Single();
			TelremexData model = pane.EditorControl.Document;

			// The function object has no box on the class diagram; its accordion node is the 2008 build's.
			TableObjectPanel client = Assert.IsType<TableObjectPanel>(diagram.Entities.Single());
			// The box's data item is the model's own TableObject, not a copy.
			Assert.Same(model.SqlDataObjects[0].Tables[0], client.DataItem);
			// HeaderTitle and the box position come from the ClassShape's TypeName, PointX and
			// PointY: Client at 50,60.
			Assert.Equal("Client 50,60", client.HeaderTitle + " " + client.X + "," + client.Y);
			// Walks the top-level nodes of every accordion and their children; Single demands
			// exactly one node named Total.
			SmallAccordionTreeView.TreeNodeExt total = Find<SmallAccordion>(pane.EditorControl).SelectMany(a => a.TreeView.Nodes.Cast<TreeNode>()).SelectMany(n => n.Nodes.Cast<SmallAccordionTreeView.TreeNodeExt>()).Single(n => n.Text == "Total");
			Assert.IsType<FunctionTreeNode>(total);

			// Switching the view refills the same diagram control, so the class box gives way to
			// the Customer table box.
			pane.EditorControl.ActiveEditor = "Tables";
			TablePanel customer = Assert.IsType<TablePanel>(diagram.Entities.Single());
			Assert.Same(model.Databases[0].Tables[0], customer.DataItem);
			// A table box has one accordion, its column list.
			Assert.Equal("Columns", customer.Accordions.Single().Title);
		}

		// Plant's PlotId refers to Plot's PlotId; Plant's shape comes first, so Plot's box is added
		// after the relation is built.
		private const string GardenModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"g\" Name=\"Garden\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"garden\" Name=\"Plot\"><Columns><Column Name=\"PlotId\" DbType=\"Int32\" /><Column Name=\"Area\" DbType=\"Decimal\" /></Columns></Table>" +
			"<Table Schema=\"garden\" Name=\"Plant\"><Columns><Column Name=\"PlantId\" DbType=\"Int32\" /><Column Name=\"PlotId\" DbType=\"Int32\" /></Columns>" +
			"<Relations><Relation Name=\"fk_plant_plot\" Schema=\"garden\" TableStatus=\"ForeignTable\"><To Schema=\"garden\" Name=\"Plot\" />" +
			"<ColumnPair PrincipalColumn=\"PlotId\" DependantColumn=\"PlotId\" /></Relation></Relations></Table>" +
			"</Tables></Database></Databases><Diagrams ActiveView=\"Garden\"><DataEntityDiagram Name=\"Garden\">" +
			"<DataEntityShape DatabaseID=\"g\" Schema=\"garden\" Name=\"Plant\" Model=\"Table\" PointX=\"320\" PointY=\"140\" Width=\"170\" IsExpanded=\"true\" />" +
			"<DataEntityShape DatabaseID=\"g\" Schema=\"garden\" Name=\"Plot\" Model=\"Table\" PointX=\"20\" PointY=\"20\" Width=\"160\" IsExpanded=\"true\" />" +
			"</DataEntityDiagram></Diagrams></TelremexData>";

		[Fact]
		public void DiagramOfTwoRelatedTablesDrawsTheRelationToThePrincipalBox_AndItsEndFollowsThatBox()
		{
			TelremexDataVsEditorPane pane = OpenPane(GardenModel);
			EntityDiagram diagram = Find<EntityDiagram>(pane.EditorControl).Single();
			// Entities follow the shape order: Plant at index 0 and Plot at index 1.
			TablePanel plant = (TablePanel)diagram.Entities[0], plot = (TablePanel)diagram.Entities[1];
			// The list item for Plot's first column, PlotId, is found by the column object itself.
			EntityAccordion.ListBoxItem key = plot.Accordions[0].List.Items[plot.Table.Columns[0]];
			// The relation's line end is private, so it is read by reflection.
			System.Reflection.FieldInfo lineEnd = typeof(RelationBase).GetField("_lineEndingPoint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// Painted the way WM_PAINT does: the lines' visibility is brought up to date first.
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(800, 600))
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
			{
				// OnPaint is protected; calling it on an 800 by 600 bitmap runs the diagram's
				// paint pass without a window on screen.
				typeof(EntityDiagram).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(diagram, new object[] { new PaintEventArgs(g, new System.Drawing.Rectangle(0, 0, 800, 600)) });
			}

			RelationBase relation = plant.RelationListAssociated.Single();
			// The relation belongs to the dependant Plant box and points at the principal Plot
			// box.
			Assert.Same(plot, relation.EntityDescriptor);
			Assert.True(relation.Registered);
			Assert.True(relation.Visible);
			Assert.Equal(key.RightPlugInConnPoint, lineEnd.GetValue(relation));

			// Moving Plot, with no repaint afterwards, must move the line end along with the key
			// item.
			plot.X = 40;
			plot.Y = 300;

			Assert.Equal(key.RightPlugInConnPoint, lineEnd.GetValue(relation));
			// The box's top is now at 300, so an item inside it lies below that.
			Assert.True(key.RightPlugInConnPoint.Y > 300);
		}

		[Fact]
		public void SerializingNoModelGivesAnEmptyText()
		{
			string text;
			// No model gives return code 1 and an empty string rather than null.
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

			// The caption is the last argument here; the fake stores the third and fourth
			// ShowMessageBox arguments, title then text.
			Utilities.VisualStudioUI.MessageDialog.ShowMessage(services, OLEMSGICON.OLEMSGICON_INFO, OLEMSGBUTTON.OLEMSGBUTTON_OK,
				OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST, "The model was saved.", "Telremex Data");

			Assert.Equal(new[] { "Telremex Data", "The model was saved." }, services.MessageBoxes[0]);
		}
	}
}
