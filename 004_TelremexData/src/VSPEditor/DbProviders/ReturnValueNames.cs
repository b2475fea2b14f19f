namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;

    /// <summary>
    /// List of return value column names.
    /// </summary>
    internal static class ReturnValueNames
    {
        #region Constant Fields

        /// <summary>
        /// Column name for a returned value, written without a parameter prefix.
        /// </summary>
        internal const string ReturnValue = "RETURN_VALUE";

        #endregion
    }
}
