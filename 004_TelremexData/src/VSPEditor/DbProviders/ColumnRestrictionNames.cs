namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of OLE DB column names for calling GetSchema("COLUMNS") with a 4-filter parameter set.
    /// </summary>
    internal static class ColumnRestrictionNames
    {
        #region Constant Fields

        /// <summary>
        /// The four filters follow catalog, schema, table, column order; restriction values are
        /// matched by position, so this order must hold.
        /// </summary>
        internal const string TableCatalog = "TABLE_CATALOG";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string ColumnName = "COLUMN_NAME";

        #endregion
    }
}
