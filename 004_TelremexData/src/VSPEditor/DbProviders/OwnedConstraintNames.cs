/*
 * Gathers constraint column names in which each object is qualified by an owner instead of a
 * schema or catalog. Unlike the catalog and schema lists, it also names a constraint type column.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;

    /// <summary>
    /// List of constraint schema column names qualified by owner.
    /// </summary>
    internal static class OwnedConstraintNames
    {
        #region Constant Fields

        internal const string ConstraintOwner = "CONSTRAINT_OWNER";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        internal const string ConstraintType = "CONSTRAINT_TYPE";
        /// <summary>
        /// The foreign and unique sides each use three parts (owner, table and column), where
        /// CatalogConstraintNames uses four.
        /// </summary>
        internal const string ForeignTableOwner = "FOREIGN_TABLE_OWNER";
        internal const string ForeignTable = "FOREIGN_TABLE";
        internal const string ForeignColumn = "FOREIGN_COLUMN";
        internal const string UniqueTableOwner = "UNIQUE_TABLE_OWNER";
        internal const string UniqueTable = "UNIQUE_TABLE";
        internal const string UniqueColumn = "UNIQUE_COLUMN";

        #endregion
    }
}
