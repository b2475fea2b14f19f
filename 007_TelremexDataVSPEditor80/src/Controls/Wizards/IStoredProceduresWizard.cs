namespace Telremex.Data.VSPEditor80.Controls.Wizards
{
	/// <summary>
	/// The stored procedures wizard as its steps see it (written from StoredProceduresWizard; its
	/// steps call no member of it).
	/// </summary>
	internal interface IStoredProceduresWizard
	{
	}
}
