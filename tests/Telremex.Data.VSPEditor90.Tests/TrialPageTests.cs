using System.Windows.Forms;
using Telremex.Data.VSPEditor90;
using Telremex.Data.VSPEditor90.Controls.Wizards;
using Xunit;

namespace Telremex.Data.VSPEditor90.Tests
{
	/// <summary>
	/// The connection manager opens on the trial page; each look at the trial counts one
	/// execution, and Next stays enabled only while the count is within the ten allowed.
	/// </summary>
	[Collection("WinForms")]
	public class TrialPageTests
	{
		[Fact]
		public void NextIsEnabledWhileTheTrialCountAllowsIt()
		{
			using (ConnectionManagerForm form = new ConnectionManagerForm())
			{
				form.Show();
				Application.DoEvents();

				Assert.Equal("Trial Edition Limitation", form.lblHeader.Text);
				Assert.True(form.btnNext.Enabled);
				Assert.True(LicenseGuard.lastCounterValue is int && (int)LicenseGuard.lastCounterValue <= 10);
				form.Close();
			}

			// Use up the rest of the ten executions; the next opening finds the trial over.
			while (LicenseGuard.IsTrialExpired)
			{
			}

			using (ConnectionManagerForm form = new ConnectionManagerForm())
			{
				form.Show();
				Application.DoEvents();

				Assert.False(form.btnNext.Enabled);
				form.Close();
			}
		}
	}
}
