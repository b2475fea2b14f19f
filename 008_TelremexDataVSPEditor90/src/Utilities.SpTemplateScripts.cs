/*
 * Holds four stored-procedure skeletons as constants, one each for SQL Server, Oracle, OLE DB and
 * ODBC. Each is a complete CREATE statement with one parameter named Parameter1 and a body that
 * does almost nothing. Every line ends in CRLF, including the last.
 */
namespace Telremex.Data.VSPEditor90
{
    internal static partial class Utilities
    {
        /// <summary>
        /// The text a new stored procedure starts from, in each provider's dialect.
        /// </summary>
        internal static class SpTemplateScripts
        {
            /// <summary>
            /// Uses the bracketed dbo schema and SET NOCOUNT ON. The body returns the parameter as
            /// a one-row result.
            /// </summary>
            internal const string SqlServerSpTemplateString =
                "CREATE PROCEDURE [dbo].[NewProcedure]\r\n" +
                "\t@Parameter1 int\r\n" +
                "AS\r\n" +
                "BEGIN\r\n" +
                "\tSET NOCOUNT ON;\r\n" +
                "\tSELECT @Parameter1\r\n" +
                "END\r\n";

            /// <summary>
            /// CREATE OR REPLACE lets the text be run again over an existing procedure. NULL; is
            /// there because a PL/SQL block needs at least one statement.
            /// </summary>
            internal const string OracleSpTemplateString =
                "CREATE OR REPLACE PROCEDURE NewProcedure\r\n" +
                "(\r\n" +
                "\tParameter1 IN NUMBER\r\n" +
                ")\r\n" +
                "AS\r\n" +
                "BEGIN\r\n" +
                "\tNULL;\r\n" +
                "END NewProcedure;\r\n";

            internal const string OleDbSpTemplateString =
                "CREATE PROCEDURE NewProcedure\r\n" +
                "\t@Parameter1 int\r\n" +
                "AS\r\n" +
                "\tSELECT @Parameter1\r\n";

            /// <summary>
            /// Unlike the OLE DB form, the parameter has no @ prefix and sits in parentheses.
            /// </summary>
            internal const string OdbcSpTemplateString =
                "CREATE PROCEDURE NewProcedure\r\n" +
                "\t(Parameter1 int)\r\n" +
                "AS\r\n" +
                "\tSELECT Parameter1\r\n";
        }
    }
}
