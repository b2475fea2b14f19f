/*
 * Keeps five constraint type codes, each a one-letter uppercase string rather than a char, so
 * matching uses string comparison, where a lowercase "p" would differ from PrimaryKeyCode under an
 * ordinal check.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of single-letter constraint type codes.
    /// </summary>
    internal static class ConstraintTypeCodes
    {
        #region Constant Fields

        internal const string CheckCode = "C";
        internal const string OwnerCode = "O";
        internal const string ReferenceCode = "R";
        internal const string PrimaryKeyCode = "P";
        internal const string UniqueCode = "U";

        #endregion
    }
}
