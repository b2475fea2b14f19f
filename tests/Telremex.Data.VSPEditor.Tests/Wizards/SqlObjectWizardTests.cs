using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Data.ConnectionUI;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using Telremex.Data.SqlObjWizard;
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
			return parent.Controls.Find(name, true).OfType<T>().FirstOrDefault();
		}

		private static void Click(Form form, Button button)
		{
			form.BeginInvoke((MethodInvoker)delegate { button.PerformClick(); });
		}

		/// <summary>
		/// From the trial page to a tested connection on the connection page; yields false
		/// conditions until each step is shown.
		/// </summary>
		private static IEnumerable<Func<bool>> ToConnectionPage(Func<SqlObjectWizard> wizard, string connectionString, List<string> messages)
		{
			yield return () => wizard() != null && wizard().Visible && wizard().lblHeader.Text == "Trial Edition Limitation";
			IVsUIShell shell = RecordingShell(messages);
			WizardServices.Session.UIShell = shell;
			// The trial is in force: each look counts, and Next stays enabled for ten.
			Assert.True(wizard().btnNext.Enabled);
			Click(wizard(), wizard().btnNext);
			yield return () => Find<ComboBox>(wizard(), "cbDataSource") != null && Find<ComboBox>(wizard(), "cbDataSource").Items.Count > 0;

			ComboBox sources = Find<ComboBox>(wizard(), "cbDataSource");
			sources.SelectedItem = sources.Items.Cast<DataSource>().Single(s => s.DisplayName == "MySQL Database");
			ComboBox providers = Find<ComboBox>(wizard(), "cbDataProvider");
			Assert.Equal(".NET Framework Data Provider for MySQL", ((DataProvider)providers.SelectedItem).DisplayName);
			Find<TextBox>(wizard(), "tbConnStr").Text = connectionString;
			Assert.False(wizard().btnNext.Enabled);

			// Create Connection shows the connection dialog with the string; OK with the same string
			// starts the test.
			Click(wizard(), Find<Button>(wizard(), "btnCreateConnStr"));
			yield return () => WizardScript.OpenForm<DataConnectionDialog>() != null;
			DataConnectionDialog dialog = WizardScript.OpenForm<DataConnectionDialog>();
			Assert.Equal(connectionString, dialog.ConnectionString);
			dialog.DialogResult = DialogResult.OK;
			// The test runs in the background; its outcome enables Next or is reported.
			yield return () => WizardScript.OpenForm<DataConnectionDialog>() == null && (wizard().btnNext.Enabled || shellMessages.Count > 0);
		}

		private static IVsUIShell RecordingShell(List<string> messages)
		{
			VsServices services = new VsServices();
			Guid service = typeof(SVsUIShell).GUID;
			Guid unknown = Microsoft.VisualStudio.VSConstants.IID_IUnknown;
			IntPtr pointer;
			services.QueryService(ref service, ref unknown, out pointer);
			IVsUIShell shell = (IVsUIShell)Marshal.GetObjectForIUnknown(pointer);
			Marshal.Release(pointer);
			services.Messages.Clear();
			shellMessages = services.Messages;
			return shell;
		}

		private static List<string> shellMessages;

		[Fact]
		public void FinishBuildsTheDatabaseAndDataClassesOfTheCheckedRoutines()
		{
			using (TestDatabase database = new TestDatabase(
				"CREATE TABLE Customer (Id INT PRIMARY KEY, Name VARCHAR(100))",
				"CREATE PROCEDURE GetCustomers() SELECT Id, Name FROM Customer",
				"CREATE PROCEDURE AddCustomer(IN id INT, IN name VARCHAR(100)) INSERT INTO Customer VALUES (id, name)",
				"CREATE PROCEDURE DropCustomers() DELETE FROM Customer"))
			{
				SqlObjectWizard wizard = null;
				List<string> messages = new List<string>();
				WizardScript.OnUiThread(delegate
				{
					wizard = new SqlObjectWizard();
					using (WizardScript script = new WizardScript(Script(() => wizard, database.ConnectionString, messages)))
					{
						((IWizard)wizard).RunStarted(null, new Dictionary<string, string> { { "$rootnamespace$", "Shop.Data" } }, WizardRunKind.AsNewItem, null);
						script.Check();
						Assert.True(script.Done);
					}
				});

				Assert.Equal(DialogResult.OK, wizard.DialogResult);
				Assert.Equal(database.Name, wizard.Database.Name);
				Assert.Equal("MySql.Data.MySqlClient", wizard.Database.Provider);
				Assert.Equal(new[] { "AddCustomer", "GetCustomers" }, wizard.Database.Procedures.Select(p => p.Name).OrderBy(n => n).ToArray());
				Assert.Equal("Shop.Data", wizard.DataObjectGroup.Namespace);
				Assert.Equal(2, wizard.DataObjectGroup.Procedures.Count);
			}
		}

		private static IEnumerable<Func<bool>> Script(Func<SqlObjectWizard> wizard, string connectionString, List<string> messages)
		{
			foreach (Func<bool> step in ToConnectionPage(wizard, connectionString, messages))
			{
				yield return step;
			}
			Assert.Empty(shellMessages);

			Click(wizard(), wizard().btnNext);
			yield return () => Find<TreeView>(wizard(), "tvDbObjects") != null && Find<TreeView>(wizard(), "tvDbObjects").Nodes.ContainsKey("Procedures");
			TreeView tree = Find<TreeView>(wizard(), "tvDbObjects");
			TreeNode procedures = tree.Nodes["Procedures"];
			Assert.Equal(3, procedures.Nodes.Count);
			foreach (TreeNode node in procedures.Nodes)
			{
				node.Checked = node.Text.EndsWith("GetCustomers") || node.Text.EndsWith("AddCustomer");
			}
			Find<CheckBox>(wizard(), "cbGenDalaClasses").Checked = true;
			Click(wizard(), wizard().btnFinish);
		}

		[Fact]
		public void AWrongConnectionStringIsReportedAndNextStaysDisabled()
		{
			SqlObjectWizard wizard = null;
			List<string> messages = new List<string>();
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
			Assert.Null(wizard.Database);
		}

		private static IEnumerable<Func<bool>> WrongConnection(Func<SqlObjectWizard> wizard, string connectionString, List<string> messages)
		{
			foreach (Func<bool> step in ToConnectionPage(wizard, connectionString, messages))
			{
				yield return step;
			}
			Assert.True(shellMessages.SequenceEqual(new[] { WizardResources.ConnectionTestFailed }), string.Join("|", shellMessages));
			Assert.False(wizard().btnNext.Enabled);
			Click(wizard(), wizard().btnCancel);
		}
	}
}
