using System;

namespace Telremex.Data.VSPEditor.SqlobjectXml.Utility
{
	/// <summary>
	/// String helpers, written from their callers (007 SchemaUtility.ColumnMatcher, 004 Common.DbProviders).
	/// </summary>
	internal static class StringUtility
	{
		/// <summary>
		/// True when both strings are equal under the given comparison (two nulls are equal).
		/// </summary>
		internal static bool IsEqual(string left, string right, StringComparison comparison)
		{
			return string.Equals(left, right, comparison);
		}
	}
}
