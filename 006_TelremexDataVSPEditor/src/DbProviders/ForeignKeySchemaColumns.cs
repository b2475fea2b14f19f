namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// Column names of the foreign-key schema rows. The foreign side refers to the referencing
    /// table, and the unique side refers to the referenced table and its key column.
    /// </summary>
    internal static class ForeignKeySchemaColumns
    {
        #region Sql Server 专用...

        /// <summary>
        /// 外键架构名．
        /// </summary>
        internal const string ConstraintSchema =
            "CONSTRAINT_SCHEMA";

        /// <summary>
        /// 外键名．
        /// </summary>
        internal const string ConstraintName =
            "CONSTRAINT_NAME";

        /// <summary>
        /// 外表目录名．
        /// </summary>
        internal const string ForeignTableCatalog
            = "FOREIGN_TABLE_CATALOG";

        /// <summary>
        /// 外表架构名．
        /// </summary>
        internal const string ForeignTableSchema
            = "FOREIGN_TABLE_SCHEMA";

        /// <summary>
        /// 外表名．
        /// </summary>
        internal const string ForeignTable =
            "FOREIGN_TABLE";

        /// <summary>
        /// 外键字段名．
        /// </summary>
        internal const string ForeignColumn =
            "FOREIGN_COLUMN";

        /// <summary>
        /// 外联表目录名．
        /// </summary>
        internal const string UniqueTableCatalog
            = "UNIQUE_TABLE_CATALOG";

        /// <summary>
        /// 外联表架构名．
        /// </summary>
        internal const string UniqueTableSchema =
            "UNIQUE_TABLE_SCHEMA";

        /// <summary>
        /// 外联表名．
        /// </summary>
        internal const string UniqueTable =
            "UNIQUE_TABLE";

        /// <summary>
        /// 外联字段名．
        /// </summary>
        internal const string UniqueColumn =
            "UNIQUE_COLUMN";

        #endregion
    }
}
