/*
 * Gathers the column-name strings of a constraint result set in which the foreign side and the
 * unique side of a key are each named by catalog, schema, table and column.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of constraint schema column names, including catalog qualifiers.
    /// </summary>
    internal static class CatalogConstraintNames
    {
        #region Constant Fields

        internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        /// <summary>
        /// The two catalog entries are the only strings missing from SchemaConstraintNames, whose
        /// other eight values match these.
        /// </summary>
        internal const string ForeignTableCatalog = "FOREIGN_TABLE_CATALOG";
        internal const string ForeignTableSchema = "FOREIGN_TABLE_SCHEMA";
        internal const string ForeignTable = "FOREIGN_TABLE";
        internal const string ForeignColumn = "FOREIGN_COLUMN";
        internal const string UniqueTableCatalog = "UNIQUE_TABLE_CATALOG";
        internal const string UniqueTableSchema = "UNIQUE_TABLE_SCHEMA";
        internal const string UniqueTable = "UNIQUE_TABLE";
        internal const string UniqueColumn = "UNIQUE_COLUMN";

        #endregion
    }
}
