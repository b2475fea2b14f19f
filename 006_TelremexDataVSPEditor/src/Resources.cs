namespace Telremex.Data.VSPEditor
{
	/// <summary>
	/// The add-in's message texts, under the names the code uses (the .resx they came from is not
	/// part of the source).
	/// </summary>
	internal static class Resources
	{
		internal const string TITLE_MESSAGE = "Message";

		internal const string MSG_SELECT_TABLE_REFERENCE = "Select a table reference.";

		/// <summary>
		/// {0}: the file name.
		/// </summary>
		internal const string MSG_NOT_TELREMEX_DATA_FILE = "The file '{0}' is not a TelremexData file and can't be opened.";
	}
}
