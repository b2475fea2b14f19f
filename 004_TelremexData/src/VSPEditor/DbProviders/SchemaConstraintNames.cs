namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of constraint schema column names.
    /// </summary>
    internal static class SchemaConstraintNames
    {
        #region Constant Fields

        /// <summary>
        /// Same strings as the catalog-qualified list minus the catalog fields, for metadata that
        /// qualifies names by schema only.
        /// </summary>
        internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        internal const string ForeignTableSchema = "FOREIGN_TABLE_SCHEMA";
        internal const string ForeignTable = "FOREIGN_TABLE";
        internal const string ForeignColumn = "FOREIGN_COLUMN";
        internal const string UniqueTableSchema = "UNIQUE_TABLE_SCHEMA";
        internal const string UniqueTable = "UNIQUE_TABLE";
        internal const string UniqueColumn = "UNIQUE_COLUMN";

        #endregion
    }
}
