/*
 * Keeps the parameter names for a command's return value, with the "@" prefix written into each
 * string; ReturnValueNames holds RETURN_VALUE without it.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of return value parameter names.
    /// </summary>
    internal static class ReturnValueParameterNames
    {
        #region Constant Fields

        internal const string ReturnValue = "@RETURN_VALUE";
        internal const string TableReturnValue = "@TABLE_RETURN_VALUE";

        #endregion
    }
}
