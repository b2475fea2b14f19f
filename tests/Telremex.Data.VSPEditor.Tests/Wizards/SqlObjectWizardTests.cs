/*
 * Runs the SqlObjectWizard through IWizard as Visual Studio does for an item template, on an STA
 * thread, while a WizardScript timer clicks through its pages. ToConnectionPage is the shared
 * start, and Script and WrongConnection continue it to Finish or Cancel. Finish then reads the
 * written .sqlobj item and App.config back. Message boxes go to a VsServices recording shell whose
 * list is kept in the static shellMessages. The EnvDTE objects the wizard calls are RealProxy
 * fakes that answer by member name. Tests run against a MySQL database made for each test, except
 * the SQL Server parameter test, which needs none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Data.ConnectionUI;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using Telremex.Data.SqlObjWizard;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Xunit;

namespace Telremex.Data.VSPEditor.Tests.Wizards
{
	/// <summary>
	/// The item template's wizard as Visual Studio runs it (IWizard.RunStarted, modal): trial page,
	/// connection page (MySQL), objects page, Finish.
	/// </summary>
	[Collection("WinForms")]
	public class SqlObjectWizardTests
	{
		private static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches all descendants by control name and yields null while a page is not built
			// yet, which the wait conditions rely on.
			return parent.Controls.Find(name, true).OfType<T>().FirstOrDefault();
		}

		private static void Click(Form form, Button button)
		{
			// Posts the click to the form's message loop rather than running it at once, so the
			// script step returns before any modal dialog the click opens starts its own loop.
			form.BeginInvoke((MethodInvoker)delegate { button.PerformClick(); });
		}

		/// <summary>
		/// From the trial page to a tested connection on the connection page; yields false
		/// conditions until each step is shown.
		/// </summary>
		private static IEnumerable<Func<bool>> ToConnectionPage(Func<SqlObjectWizard> wizard, string connectionString, List<string> messages)
		{
			// Waits until the wizard is shown on its first page.
			yield return () => wizard() != null && wizard().Visible && wizard().lblHeader.Text == "Trial Edition Limitation";
			IVsUIShell shell = RecordingShell(messages);
			WizardServices.Session.UIShell = shell;
			// The trial is in force: each look counts, and Next stays enabled for ten.
			Assert.True(wizard().btnNext.Enabled);
			Click(wizard(), wizard().btnNext);
			// Waits until the connection page's data source list is filled.
			yield return () => Find<ComboBox>(wizard(), "cbDataSource") != null && Find<ComboBox>(wizard(), "cbDataSource").Items.Count > 0;

			ComboBox sources = Find<ComboBox>(wizard(), "cbDataSource");
			// Choosing the MySQL source must select its provider by itself. Typing a connection
			// string leaves Next disabled until the string is tested.
			sources.SelectedItem = sources.Items.Cast<DataSource>().Single(s => s.DisplayName == "MySQL Database");
			ComboBox providers = Find<ComboBox>(wizard(), "cbDataProvider");
			Assert.Equal(".NET Framework Data Provider for MySQL", ((DataProvider)providers.SelectedItem).DisplayName);
			Find<TextBox>(wizard(), "tbConnStr").Text = connectionString;
			Assert.False(wizard().btnNext.Enabled);

			// Create Connection shows the connection dialog with the string; OK with the same string
			// starts the test.
			Click(wizard(), Find<Button>(wizard(), "btnCreateConnStr"));
			// Waits for the connection dialog to open before reading it.
			yield return () => WizardScript.OpenForm<DataConnectionDialog>() != null;
			DataConnectionDialog dialog = WizardScript.OpenForm<DataConnectionDialog>();
			Assert.Equal(connectionString, dialog.ConnectionString);
			// Setting DialogResult on the modal dialog closes it as if OK were pressed.
			dialog.DialogResult = DialogResult.OK;
			// The test runs in the background; its outcome enables Next or is reported.
			yield return () => WizardScript.OpenForm<DataConnectionDialog>() == null && (wizard().btnNext.Enabled || shellMessages.Count > 0);
		}

		private static IVsUIShell RecordingShell(List<string> messages)
		{
			// Makes a new VsServices for each run. Its UI shell proxy is fetched as IUnknown and
			// turned back into the proxy object, and the pointer's reference is released.
			VsServices services = new VsServices();
			Guid service = typeof(SVsUIShell).GUID;
			Guid unknown = Microsoft.VisualStudio.VSConstants.IID_IUnknown;
			IntPtr pointer;
			services.QueryService(ref service, ref unknown, out pointer);
			IVsUIShell shell = (IVsUIShell)Marshal.GetObjectForIUnknown(pointer);
			Marshal.Release(pointer);
			// Clears the list and publishes it through shellMessages, which the static wait
			// conditions and later steps read.
			services.Messages.Clear();
			shellMessages = services.Messages;
			return shell;
		}

		/// <summary>
		/// Static, and reassigned by each RecordingShell call, so it holds the messages of the
		/// latest run.
		/// </summary>
		private static List<string> shellMessages;

		[Fact]
		public void FinishWritesTheCheckedRoutinesAndTheirDataClassesIntoTheNewItemAndSavesTheConnection()
		{
			// Four objects over one table: the procedures GetCustomers and DropCustomers, and the
			// function CustomerCount. The script leaves DropCustomers unchecked, so one procedure
			// and one function reach the model.
			using (TestDatabase database = new TestDatabase(
				"CREATE TABLE Customer (Id INT PRIMARY KEY, Name VARCHAR(100))",
				"CREATE PROCEDURE GetCustomers() SELECT Id, Name FROM Customer",
				"CREATE PROCEDURE DropCustomers() DELETE FROM Customer",
				"CREATE FUNCTION CustomerCount() RETURNS INT READS SQL DATA RETURN (SELECT COUNT(*) FROM Customer)"))
			{
				XDocument appConfig;
				TelremexData data = Finish(database, out appConfig);
				Database model = data.Databases.Single();
				Assert.Equal(database.Name, model.Name);
				// The database's Provider is the MySQL client's invariant name.
				Assert.Equal("MySql.Data.MySqlClient", model.Provider);
				Assert.Equal("GetCustomers", model.Procedures.Single().Name);
				Assert.Equal("CustomerCount", model.Functions.Single().Name);
				DataObjectGroup group = data.SqlDataObjects.Single();
				// The data class group takes its namespace from $rootnamespace$, and each data
				// class is named after its routine.
				Assert.Equal("Shop.Data", group.Namespace);
				Assert.Equal("GetCustomers", group.Procedures.Single().TypeName);
				Assert.Equal("CustomerCount", group.Functions.Single().TypeName);
				// Saving the connection writes an add element under connectionStrings, with the
				// name typed on the page.
				XElement connection = appConfig.Root.Element("connectionStrings").Element("add");
				Assert.Equal("ShopDb", connection.Attribute("name").Value);
				Assert.Equal(database.ConnectionString, connection.Attribute("connectionString").Value);
			}
		}

		[Fact]
		public void FinishImportsTheRoutinesWithTheirParametersAndTheFunctionsReturn()
		{
			using (TestDatabase database = new TestDatabase(
				"CREATE PROCEDURE ingredients_of(IN p_supplier INT, OUT p_name VARCHAR(40)) SET p_name = 'flour'",
				"CREATE FUNCTION stock_of(p_ingredient INT) RETURNS INT RETURN p_ingredient"))
			{
				XDocument appConfig;
				TelremexData data = Finish(database, out appConfig);
				Database model = data.Databases.Single();
				// Traced: IN p_supplier INT gives Int32 Input with size 0, and OUT p_name
				// VARCHAR(40) gives String Output with size 40.
				Assert.Equal(new[] { "p_supplier Int32 Input 0", "p_name String Output 40" },
					model.Procedures.Single().Parameters.Select(p => p.Name + " " + p.DbType + " " + p.Direction + " " + p.Size));
				Function function = model.Functions.Single();
				Assert.Equal("p_ingredient Int32 Input", function.Parameters.Select(p => p.Name + " " + p.DbType + " " + p.Direction).Single());
				// The function's RETURNS INT becomes a scalar Int32 return, and its data class
				// gets a scalar return object.
				Assert.Equal(System.Data.DbType.Int32, Assert.IsType<ReturnScalarFunction>(function.Return).DbType);
				DataObjectGroup group = data.SqlDataObjects.Single();
				// Data class parameters map to the routine parameters by name, in the same order.
				Assert.Equal(new[] { "p_supplier", "p_name" }, group.Procedures.Single().Parameters.Select(p => p.MapTo));
				Assert.Equal("p_ingredient", group.Functions.Single().Parameters.Single().MapTo);
				Assert.IsType<ReturnScalarFunctionObject>(group.Functions.Single().Return);
			}
		}

		[Fact]
		public void SqlServersDerivedReturnValueIsTheProceduresReturnAndItsTableReturnIsSkipped()
		{
			Procedure procedure = new Procedure(null, "dbo", "GetOrders");
			// Needs no database: SqlClient parameters, as derived for a procedure, are passed with
			// null for the other two arguments.
			WizardServices.CodeGenerator.ImportParameters(procedure, null, new[] {
				new System.Data.SqlClient.SqlParameter("@RETURN_VALUE", System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.ReturnValue },
				new System.Data.SqlClient.SqlParameter("@TABLE_RETURN_VALUE", System.Data.SqlDbType.Structured) { Direction = System.Data.ParameterDirection.ReturnValue },
				new System.Data.SqlClient.SqlParameter("@customer", System.Data.SqlDbType.NVarChar, 40) });
			// @RETURN_VALUE of type int becomes the procedure's Int32 return, and the Structured
			// @TABLE_RETURN_VALUE is dropped. @customer keeps its name without '@', as a String of
			// size 40 with direction Input.
			Assert.Equal(System.Data.DbType.Int32, procedure.Return.DbType);
			Assert.Equal("customer String 40 Input", procedure.Parameters.Select(p => p.Name + " " + p.DbType + " " + p.Size + " " + p.Direction).Single());
		}

		/// <summary>
		/// Adds the item to a new project through the wizard (its routines checked but DropCustomers,
		/// with data classes and the connection saved) and reads the item and App.config back.
		/// </summary>
		private static TelremexData Finish(TestDatabase database, out XDocument appConfig)
		{
			// Names the project folder after the test database, so runs do not collide; it is
			// removed after the files are read.
			string project = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), database.Name)).FullName;
			string item = Path.Combine(project, "DataObjects.sqlobj");
			List<string> messages = new List<string>();
			WizardScript.OnUiThread(delegate
			{
				SqlObjectWizard wizard = new SqlObjectWizard();
				using (WizardScript script = new WizardScript(Script(() => wizard, database.ConnectionString, messages)))
				{
					// Visual Studio's order for an item template: RunStarted (the wizard, modal), the
					// item written when allowed, ProjectItemFinishedGenerating, BeforeOpeningFile,
					// RunFinished.
					IWizard templateWizard = wizard;
					object projectFile = Path.Combine(project, "Shop.csproj");
					// The project fake answers only get_FullName, with a .csproj path in the
					// folder; every other member returns null.
					EnvDTE.Project dteProject = Automation.Of<EnvDTE.Project>(name => name == "get_FullName" ? projectFile : null);
					// Every member of the DTE fake returns an array holding the project.
					// RunStarted returns only when the modal wizard closes.
					templateWizard.RunStarted(Automation.Of<EnvDTE.DTE>(name => new object[] { dteProject }),
						new Dictionary<string, string> { { "$rootnamespace$", "Shop.Data" } }, WizardRunKind.AsNewItem, null);
					// Rethrows a script failure caught on a timer tick. Done shows that the script
					// ran to its end rather than the wizard closing early.
					script.Check();
					Assert.True(script.Done);
					// A finished wizard must allow the item to be written. The fake ProjectItem
					// answers every member with the item path.
					Assert.True(templateWizard.ShouldAddProjectItem(item));
					EnvDTE.ProjectItem projectItem = Automation.Of<EnvDTE.ProjectItem>(name => item);
					templateWizard.ProjectItemFinishedGenerating(projectItem);
					templateWizard.BeforeOpeningFile(projectItem);
					templateWizard.RunFinished();
				}
			});

			TelremexData data;
			// The written item must deserialize with a result of 0.
			Assert.Equal(0, EditorHelper.SqlObjectHelper.Deserialize(File.ReadAllText(item), out data));
			appConfig = XDocument.Load(Path.Combine(project, "App.config"));
			Directory.Delete(project, true);
			return data;
		}

		private static IEnumerable<Func<bool>> Script(Func<SqlObjectWizard> wizard, string connectionString, List<string> messages)
		{
			foreach (Func<bool> step in ToConnectionPage(wizard, connectionString, messages))
			{
				yield return step;
			}
			// A successful connection test shows no message box.
			Assert.Empty(shellMessages);
			// Makes this the default connection, named ShopDb and saved to App.config, which
			// Finish checks.
			Find<CheckBox>(wizard(), "ckSetDefaultConnection").Checked = true;
			Find<TextBox>(wizard(), "tbConnectionName").Text = "ShopDb";
			Find<CheckBox>(wizard(), "ckSaveAppConfig").Checked = true;

			Click(wizard(), wizard().btnNext);
			// Waits for the objects page's tree to hold its Procedures group.
			yield return () => Find<TreeView>(wizard(), "tvDbObjects") != null && Find<TreeView>(wizard(), "tvDbObjects").Nodes.ContainsKey("Procedures");
			TreeView tree = Find<TreeView>(wizard(), "tvDbObjects");
			foreach (TreeNode node in tree.Nodes["Procedures"].Nodes.Cast<TreeNode>().Concat(tree.Nodes["Functions"].Nodes.Cast<TreeNode>()))
			{
				// Checks every procedure and function except DropCustomers, matched by the end of
				// the node text.
				node.Checked = !node.Text.EndsWith("DropCustomers");
			}
			Find<CheckBox>(wizard(), "cbGenDalaClasses").Checked = true;
			Click(wizard(), wizard().btnFinish);
		}

		/// <summary>
		/// Test fake of Visual Studio's automation objects (EnvDTE): each member answers by its name.
		/// </summary>
		private sealed class Automation : RealProxy
		{
			private readonly Func<string, object> member;

			private Automation(Type type, Func<string, object> member) : base(type)
			{
				this.member = member;
			}

			internal static T Of<T>(Func<string, object> member)
			{
				// Casts the transparent proxy to the faked interface; every call on it goes to
				// Invoke.
				return (T)new Automation(typeof(T), member).GetTransparentProxy();
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				// Returns what member gives for the method name, with no out arguments. Property
				// getters arrive as get_Name.
				return new ReturnMessage(member(call.MethodName), null, 0, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void AWrongConnectionStringIsReportedAndNextStaysDisabled()
		{
			SqlObjectWizard wizard = null;
			List<string> messages = new List<string>();
			// A connection string whose test is expected to fail, so the page must report it and
			// keep Next disabled.
			string wrong = "Server=127.0.0.1;Port=3306;Uid=nobody;Pwd=wrong;Database=nothere;";
			WizardScript.OnUiThread(delegate
			{
				wizard = new SqlObjectWizard();
				using (WizardScript script = new WizardScript(WrongConnection(() => wizard, wrong, messages)))
				{
					((IWizard)wizard).RunStarted(null, new Dictionary<string, string>(), WizardRunKind.AsNewItem, null);
					script.Check();
					Assert.True(script.Done);
				}
			});
			// After Cancel, no database is chosen and no item is to be added.
			Assert.Null(wizard.Database);
			Assert.False(((IWizard)wizard).ShouldAddProjectItem("DataObjects.sqlobj"));
		}

		private static IEnumerable<Func<bool>> WrongConnection(Func<SqlObjectWizard> wizard, string connectionString, List<string> messages)
		{
			foreach (Func<bool> step in ToConnectionPage(wizard, connectionString, messages))
			{
				yield return step;
			}
			// Expects exactly one message, the connection-failure text. The assertion's message
			// lists all the recorded texts.
			Assert.True(shellMessages.SequenceEqual(new[] { WizardResources.ConnectionTestFailed }), string.Join("|", shellMessages));
			Assert.False(wizard().btnNext.Enabled);
			// Cancel closes the modal wizard, so RunStarted can return and the script can end.
			Click(wizard(), wizard().btnCancel);
		}
	}
}
