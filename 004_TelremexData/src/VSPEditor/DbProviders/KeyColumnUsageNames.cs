/*
 * Names five columns that join a constraint, by schema and name, to a table column by schema,
 * table and column name; ConstraintColumnLookup carries the same five strings.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of constraint column schema column names.
    /// </summary>
    internal static class KeyColumnUsageNames
    {
        #region Constant Fields

        internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string ColumnName = "COLUMN_NAME";

        #endregion
    }
}
