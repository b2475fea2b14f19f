namespace Telremex.Data.OracleClient.Sql
{
	/// <summary>
	/// SQL keywords and symbols the Oracle statements write.
	/// </summary>
	internal static class SqlKeyword
	{
		internal const string AS = "AS";

		internal const string COMMA = ",";

		internal const string DEFAULT = "DEFAULT";

		internal const string OPEN_PARENTHESIS = "(";

		internal const string CLOSE_PARENTHESIS = ")";
	}
}
