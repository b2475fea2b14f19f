/*
 * Lists the Oracle server versions from 8 through 12 and keeps three Oracle SQL tokens as shared
 * internal constants: the ALL keyword, the := assignment and WITHIN GROUP.
 */
using System.Data.Common;
using Oracle.DataAccess.Client;

namespace Telremex.Data.OracleClient
{
    #region Public Enumerate
    public enum OracleVersion
    {
        Oracle8,
        Oracle9,
        Oracle10,
        Oracle11,
        Oracle12
    }
    #endregion

    #region Internal Static Class
    internal static class OracleStrings
    {
        #region Internal Constant Field
        internal const string AllKeyword = "ALL";

        internal const string AssignmentSymbol = ":=";

        internal const string WithinGroupKeyword = "WITHIN GROUP";
        #endregion
    }
    #endregion
}
