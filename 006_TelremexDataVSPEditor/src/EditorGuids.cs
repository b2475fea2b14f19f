/*
 * Holds fixed identifiers for the package, language service and editor factory, as constant
 * strings and, for the last two, also as parsed Guid values.
 */
using System;

namespace Telremex.Data.VSPEditor
{
	internal static class EditorGuids
	{
		public const string PackageIdString = "D03B9956-3B6F-4E9B-8B2A-252E01E6FD99";
		public const string LanguageServiceIdString = "FBA73B32-FB14-4665-9CD4-BBB629C52F9F";
		public const string EditorFactoryIdString = "EFB9FAB8-88EB-41A7-B8A8-40D27C87A881";
		/// <summary>
		/// Each Guid repeats a string above, so edit both together or they stop matching.
		/// </summary>
		public static readonly Guid LanguageServiceId = new Guid("FBA73B32-FB14-4665-9CD4-BBB629C52F9F");
		public static readonly Guid EditorFactoryId = new Guid("EFB9FAB8-88EB-41A7-B8A8-40D27C87A881");
	};
}
