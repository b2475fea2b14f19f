/*
 * Checks that the table add-in wizard page, built while a wizard is already running, adopts that
 * wizard's current step and takes its lists from the document of the pane it is given. HostWizard
 * and FirstStep give the page a running wizard through the static WizardStepControl.Instance,
 * which each test sets before building the page and Dispose clears. OpenPane writes a one-table
 * model to a temp file and opens it through the editor factory, loading it only when asked.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor80.Controls.Wizards;
using Xunit;

namespace Telremex.Data.VSPEditor80.Tests
{
	/// <summary>
	/// A wizard shell with its panel and buttons, standing in for the wizard that shows the page.
	/// </summary>
	internal sealed class HostWizard : WizardBase
	{
		/// <summary>
		/// Fills the base's panel and button fields; only the panel is placed in Controls.
		/// </summary>
		protected override void InitializeComponent()
		{
			m_ContentPanel = new Panel();
			m_btnPrevious = new Button();
			m_btnNext = new Button();
			m_btnFinish = new Button();
			m_btnCancel = new Button();
			Controls.Add(m_ContentPanel);
		}
	}

	/// <summary>
	/// The step the wizard shows before the page is built.
	/// </summary>
	internal sealed class FirstStep : IWizardStep
	{
		public bool CanDoPrevious { get { return false; } }
		public bool CanDoNext { get { return true; } }
		public bool CanDoFinish { get { return false; } }
		public bool CanDoCancel { get { return true; } }
		public Form Dialog { get; private set; }
		public Panel Container { get; private set; }
		public void LoadData() { }
		/// <summary>
		/// Keeps the panel and form it is handed, which Container and Dialog then report.
		/// </summary>
		public void InitializeComponent(Panel content, Form form) { Container = content; Dialog = form; }
		public IWizardStep PreviousStep() { return null; }
		public IWizardStep NextStep() { return null; }
		public bool FinishStep() { return false; }
		public bool CancelStep() { return true; }
	}

	public class WizardTableAddinStrSefTests : IDisposable
	{
		private const string ShopModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\" />" +
			"</Tables></Database></Databases></TelremexData>";

		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own file name.
		/// </summary>
		private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sqlobj");

		public void Dispose()
		{
			// Instance is static; left set, it would hand this wizard to pages built in later
			// tests.
			WizardStepControl.Instance = null;
			File.Delete(path);
		}

		/// <summary>
		/// Opens the file as Visual Studio 2005 does: through the 2005 editor factory, then LoadDocData.
		/// </summary>
		private TelremexDataVsEditorPane OpenPane(bool load)
		{
			File.WriteAllText(path, ShopModel);
			IntPtr docView, docData;
			string caption;
			Guid commandUI;
			int flags;
			// No hierarchy, item id 0 and IntPtr.Zero for existing doc data, so the factory makes
			// its own doc data.
			Assert.Equal(VSConstants.S_OK, new TelremexDataEditorFactory().CreateEditorInstance(VSConstants.CEF_OPENFILE, path, null, null, 0, IntPtr.Zero,
				out docView, out docData, out caption, out commandUI, out flags));
			TelremexDataVsEditorPane pane = (TelremexDataVsEditorPane)Marshal.GetObjectForIUnknown(docView);
			// Releases the references the factory returned through both pointers; the pane stays
			// reachable through the managed local.
			Marshal.Release(docView);
			Marshal.Release(docData);

			Guid editorType;
			Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).GetGuidEditorType(out editorType));
			Assert.Equal(new Guid("e5411820-cbd3-47f8-954f-b6487c13fbe4"), editorType);
			// The same GUID must come back as the editor type and as the command UI.
			Assert.Equal(editorType, commandUI);
			if (load)
			{
				Assert.Equal(VSConstants.S_OK, ((IVsPersistDocData)pane).LoadDocData(path));
			}
			return pane;
		}

		private static IWizardStep CurrentStep(WizardTableAddinStrSef page)
		{
			// Read from WizardStepControl's type, since a private base-class field is not found
			// through the derived type.
			return (IWizardStep)typeof(WizardStepControl).GetField("currentStep", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
		}

		[Fact]
		public void PageBuiltInARunningWizardReadsTheOpenDocument()
		{
			TelremexDataVsEditorPane pane = OpenPane(true);
			FirstStep first = new FirstStep();
			using (HostWizard wizard = new HostWizard())
			{
				WizardStepControl.Instance = wizard;
				wizard.Step = first;

				WizardTableAddinStrSef page = new WizardTableAddinStrSef(pane);

				// Same object: the page continues from the wizard's current step rather than
				// making its own.
				Assert.Same(first, CurrentStep(page));
				Assert.Same(pane.EditorControl.Document.Databases, page.Databases);
				Assert.Equal("Shop", page.Databases[0].Name);
				Assert.Same(pane.EditorControl.Document.SqlDataObjects, page.DataObjectGroup);
			}
		}

		[Fact]
		public void PageGivesNoListsBeforeADocumentIsLoaded()
		{
			using (HostWizard wizard = new HostWizard())
			{
				WizardStepControl.Instance = wizard;
				wizard.Step = new FirstStep();

				// Opened without LoadDocData, so the pane's document has no lists to give.
				WizardTableAddinStrSef page = new WizardTableAddinStrSef(OpenPane(false));

				Assert.Null(page.Databases);
				Assert.Null(page.DataObjectGroup);
			}
		}
	}
}
