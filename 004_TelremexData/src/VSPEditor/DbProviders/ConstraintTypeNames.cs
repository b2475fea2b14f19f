/*
 * Holds three constraint type values as SQL's INFORMATION_SCHEMA writes them: uppercase, with a
 * single space inside each of the two key names.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of constraint type column values.
    /// </summary>
    internal static class ConstraintTypeNames
    {
        #region Constant Fields

        internal const string PrimaryKeyType = "PRIMARY KEY";
        internal const string ForeignKeyType = "FOREIGN KEY";
        internal const string UniqueType = "UNIQUE";

        #endregion
    }
}
