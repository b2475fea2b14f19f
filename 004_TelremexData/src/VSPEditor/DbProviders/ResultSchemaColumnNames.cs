/*
 * Lists the column names of the DataTable that DbDataReader.GetSchemaTable returns. That table has
 * one row per result column, so code can read a field's size, precision, key flags, base-table
 * origin and type by name.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List of GetSchemaTable result set column names.
    /// </summary>
    internal static class ResultSchemaColumnNames
    {
        #region Constant Fields

        /// <summary>
        /// ColumnOrdinal is the zero-based position of the column in the result set, the same index
        /// the reader's typed getters take.
        /// </summary>
        internal const string ColumnName = "ColumnName";
        internal const string ColumnOrdinal = "ColumnOrdinal";
        internal const string ColumnSize = "ColumnSize";
        internal const string NumericPrecision = "NumericPrecision";
        internal const string NumericScale = "NumericScale";
        internal const string IsUnique = "IsUnique";
        internal const string IsKey = "IsKey";
        internal const string BaseCatalogName = "BaseCatalogName";
        internal const string BaseColumnName = "BaseColumnName";
        internal const string BaseSchemaName = "BaseSchemaName";
        internal const string BaseTableName = "BaseTableName";
        /// <summary>
        /// DataType holds a System.Type, while ProviderType holds the provider's own type code as
        /// an integer, so the two cells are read differently.
        /// </summary>
        internal const string DataType = "DataType";
        internal const string AllowDBNull = "AllowDBNull";
        internal const string ProviderType = "ProviderType";
        internal const string IsAliased = "IsAliased";
        internal const string IsExpression = "IsExpression";
        internal const string IsIdentity = "IsIdentity";
        internal const string IsAutoIncrement = "IsAutoIncrement";
        internal const string IsRowVersion = "IsRowVersion";
        internal const string IsHidden = "IsHidden";
        internal const string IsLong = "IsLong";
        internal const string IsReadOnly = "IsReadOnly";

        #endregion
    }
}
