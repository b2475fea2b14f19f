/*
 * Defines two more sets of column-heading constants: one for foreign-key rows that name each side
 * by catalog, schema, table and column, and one for rows that describe a table's storage and
 * state. They differ from the owner-based foreign-key set in Constants.cs by naming catalog and
 * schema in place of owner. Each member is a const string, so its value is fixed into whatever
 * code reads it.
 */
using System;

namespace Telremex.Data.VSPEditor80.DbProviders
{
    /// <summary>
    /// Both the foreign and the unique side are named by three parts, catalog, schema and table,
    /// plus a column, so one row ties a single column pair.
    /// </summary>
    internal static class SqlClientForeignKeyColumnNames
    {
        internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal const string ConstraintName = "CONSTRAINT_NAME";
        internal const string ForeignTableCatalog = "FOREIGN_TABLE_CATALOG";
        internal const string ForeignTableSchema = "FOREIGN_TABLE_SCHEMA";
        internal const string ForeignTable = "FOREIGN_TABLE";
        internal const string ForeignColumn = "FOREIGN_COLUMN";
        internal const string UniqueTableCatalog = "UNIQUE_TABLE_CATALOG";
        internal const string UniqueTableSchema = "UNIQUE_TABLE_SCHEMA";
        internal const string UniqueTable = "UNIQUE_TABLE";
        internal const string UniqueColumn = "UNIQUE_COLUMN";
    }

    /// <summary>
    /// Table details in upper-case headings: identity and type first, then engine, row format, row
    /// count and average length, data and index sizes, the auto-increment value, creation, update
    /// and check times, collation, checksum, create options and comment.
    /// </summary>
    internal static class TableOptionNames
    {
        internal const string TableCatalog = "TABLE_CATALOG";
        internal const string TableSchema = "TABLE_SCHEMA";
        internal const string TableName = "TABLE_NAME";
        internal const string TableType = "TABLE_TYPE";
        internal const string Engine = "ENGINE";
        internal const string Version = "VERSION";
        internal const string RowFormat = "ROW_FORMAT";
        internal const string TableRows = "TABLE_ROWS";
        internal const string AvgRowLength = "AVG_ROW_LENGTH";
        internal const string DataLength = "DATA_LENGTH";
        internal const string MaxDataLength = "MAX_DATA_LENGTH";
        internal const string IndexLength = "INDEX_LENGTH";
        internal const string DataFree = "DATA_FREE";
        /// <summary>
        /// Holds the heading for the table's auto-increment value, separate from the per-column
        /// IsAutoIncrement flag in the schema name sets.
        /// </summary>
        internal const string AutoIncrement = "AUTO_INCREMENT";
        internal const string CreateTime = "CREATE_TIME";
        internal const string UpdateTime = "UPDATE_TIME";
        internal const string CheckTime = "CHECK_TIME";
        internal const string TableCollation = "TABLE_COLLATION";
        internal const string Checksum = "CHECKSUM";
        internal const string CreateOptions = "CREATE_OPTIONS";
        internal const string TableComment = "TABLE_COMMENT";
    }
}
