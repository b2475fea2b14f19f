/*
 * Holds the text fragments used to build SQL, along with the enums that name database providers,
 * provider versions and SQL Server editions. The constants are plain string literals, grouped as
 * punctuation, operators, join and clause keywords, aggregate and ranking function names, and
 * statement words. None of the enums assigns explicit values, so each member's number comes from
 * its position in the list.
 */
namespace Telremex.Data
{
    /// <summary>
    /// Every member is a compile-time constant, so its text is inlined wherever it is used. This
    /// also lets it appear in switch cases and other constant expressions.
    /// </summary>
    internal static class SqlKeywords
    {
        internal const string AtSign = "@";
        internal const string QuestionMark = "?";
        internal const string Space = " ";
        internal const string Comma = ",";
        internal const string Period = ".";
        internal const string SingleQuote = "'";
        internal const string DoubleQuote = "\"";
        internal const string Asterisk = "*";
        internal const string Colon = ":";
        internal const string Semicolon = ";";
        internal const string OpenParenthesis = "(";
        internal const string CloseParenthesis = ")";
        internal const string OpenBracket = "[";
        internal const string CloseBracket = "]";
        /// <summary>
        /// Word keywords are stored in upper case, while comparison operators are symbols, such as
        /// the two-character &lt;&gt; for inequality.
        /// </summary>
        internal const string As = "AS";
        internal const string And = "AND";
        internal const string Between = "BETWEEN";
        internal const string In = "IN";
        internal const string Not = "NOT";
        internal const string Or = "OR";
        internal const string Equal = "=";
        internal const string NotEqual = "<>";
        internal const string LessThan = "<";
        internal const string LessThanOrEqual = "<=";
        internal const string Like = "LIKE";
        internal const string GreaterThan = ">";
        internal const string GreaterThanOrEqual = ">=";
        internal const string Add = "+";
        internal const string Subtract = "-";
        internal const string Multiply = "*";
        internal const string Divide = "/";
        internal const string Modulo = "%";
        /// <summary>
        /// UnaryPlus and UnaryMinus repeat the text of Add and Subtract, and Multiply repeats
        /// Asterisk. The separate names tell roles apart, but the emitted SQL is identical, so code
        /// comparing output text cannot tell which was used.
        /// </summary>
        internal const string UnaryPlus = "+";
        internal const string UnaryMinus = "-";
        /// <summary>
        /// Multi-word keywords keep exactly one space between words, so each can be written out as
        /// a single token.
        /// </summary>
        internal const string CrossApply = "CROSS APPLY";
        internal const string CrossJoin = "CROSS JOIN";
        internal const string InnerJoin = "INNER JOIN";
        internal const string LeftOuterJoin = "LEFT OUTER JOIN";
        internal const string RightOuterJoin = "RIGHT OUTER JOIN";
        internal const string FullOuterJoin = "FULL OUTER JOIN";
        internal const string OuterApply = "OUTER APPLY";
        internal const string DefaultValues = "DEFAULT VALUES";
        internal const string Delete = "DELETE";
        internal const string Distinct = "DISTINCT";
        internal const string Execute = "EXECUTE";
        internal const string From = "FROM";
        internal const string GroupBy = "GROUP BY";
        internal const string Having = "HAVING";
        internal const string Insert = "INSERT";
        internal const string Into = "INTO";
        internal const string On = "ON";
        internal const string OrderBy = "ORDER BY";
        internal const string Select = "SELECT";
        internal const string Set = "SET";
        internal const string Table = "TABLE";
        internal const string Update = "UPDATE";
        internal const string Values = "VALUES";
        internal const string Where = "WHERE";
        internal const string Over = "OVER";
        internal const string PartitionBy = "PARTITION BY";
        internal const string Percent = "PERCENT";
        internal const string Top = "TOP";
        internal const string WithTies = "WITH TIES";
        internal const string Asc = "ASC";
        internal const string Desc = "DESC";
        internal const string Avg = "AVG";
        internal const string Count = "COUNT";
        internal const string Max = "MAX";
        internal const string Min = "MIN";
        internal const string Sum = "SUM";
        internal const string DenseRank = "DENSE_RANK";
        internal const string NTile = "NTILE";
        internal const string Rank = "RANK";
        internal const string RowNumber = "ROW_NUMBER";
        internal const string WithRollup = "WITH ROLLUP";
        internal const string Begin = "BEGIN";
        internal const string Commit = "COMMIT";
        internal const string Default = "DEFAULT";
        internal const string Dual = "DUAL";
        internal const string End = "END";
        internal const string Input = "INPUT";
        internal const string Null = "NULL";
        internal const string Output = "OUTPUT";
        internal const string Out = "OUT";
        internal const string Return = "RETURN";
        internal const string Returns = "RETURNS";
        internal const string RowCount = "ROWCOUNT";
    }
}
namespace Telremex.Data.OleDb
{
    /// <summary>
    /// Members take the values 0 through 5 in declaration order. Adding a member anywhere but the
    /// end shifts the numbers of every later member, which matters wherever the number is stored or
    /// cast.
    /// </summary>
    public enum DbProviderID
    {
        /// <summary>
        /// Common is 0, so it is what an unset DbProviderID field holds by default.
        /// </summary>
        Common,
        MsAccess,
        SqlClient,
        SqlServerCe,
        Oracle,
        MySql
    }
    /// <summary>
    /// Values run from Common at 0 to MySql5_7 at 18. Within each provider group, releases are
    /// listed oldest first, so a larger number names a later release of the same provider.
    /// </summary>
    public enum DbProviderVersion
    {
        Common,
        MsAccess,
        Sql2000,
        Sql2005,
        Sql2008,
        Sql2012,
        SqlCe3_5,
        Oracle8,
        Oracle9,
        Oracle10,
        Oracle11,
        MySql3_23,
        MySql4_0,
        MySql4_1,
        MySql5_0,
        MySql5_1,
        MySql5_5,
        MySql5_6,
        MySql5_7
    }
}
namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Sql2000 is 0 and Sql2008 is 4. Each Express edition sits just before the full edition of its
    /// year, so Sql2005Express (1) orders below Sql2005 (2) in any numeric comparison.
    /// </summary>
    public enum SqlServerVersion
    {
        /// <summary>
        /// Being 0, Sql2000 is the default value of an unset SqlServerVersion.
        /// </summary>
        Sql2000,
        Sql2005Express,
        Sql2005,
        Sql2008Express,
        Sql2008
    }
}
