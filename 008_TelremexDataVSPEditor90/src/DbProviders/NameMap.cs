using System;

namespace Telremex.Data.VSPEditor90.DbProviders
{
    #region NameMap

    /// <summary>
    /// 欄位名稱 (對照資料庫架構者)。
    /// </summary>
    internal static class SchemaColumnNames
    {
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String ColumnName = "ColumnName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String ColumnOrdinal = "ColumnOrdinal";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String ColumnSize = "ColumnSize";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String NumericPrecision = "NumericPrecision";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String NumericScale = "NumericScale";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsUnique = "IsUnique";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsKey = "IsKey";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String BaseServerName = "BaseServerName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String BaseCatalogName = "BaseCatalogName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String BaseColumnName = "BaseColumnName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String BaseSchemaName = "BaseSchemaName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String BaseTableName = "BaseTableName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String DataType = "DataType";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String AllowDBNull = "AllowDBNull";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String ProviderType = "ProviderType";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsAliased = "IsAliased";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsExpression = "IsExpression";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsIdentity = "IsIdentity";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsAutoIncrement = "IsAutoIncrement";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsRowVersion = "IsRowVersion";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsHidden = "IsHidden";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsLong = "IsLong";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsReadOnly = "IsReadOnly";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String ProviderSpecificDataType = "ProviderSpecificDataType";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String DataTypeName = "DataTypeName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String XmlSchemaCollectionDatabase = "XmlSchemaCollectionDatabase";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String XmlSchemaCollectionOwningSchema = "XmlSchemaCollectionOwningSchema";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String XmlSchemaCollectionName = "XmlSchemaCollectionName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String UdtAssemblyQualifiedName = "UdtAssemblyQualifiedName";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String NonVersionedProviderType = "NonVersionedProviderType";
        /// <summary>
        /// 用於 GetSchema 之數據行的預設名稱。
        /// </summary>
        internal const String IsColumnSet = "IsColumnSet";
    }

    /// <summary>
    /// 參數標記。
    /// </summary>
    internal static class ParameterMarker
    {
        /// <summary>
        /// 用於傳回值參數。
        /// </summary>
        internal const String RETURN_VALUE = "RETURN_VALUE";
    }

    /// <summary>
    /// 索引資訊。
    /// </summary>
    internal static class Constraint
    {
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String CONSTRAINT_SCHEMA = "CONSTRAINT_SCHEMA";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String CONSTRAINT_NAME = "CONSTRAINT_NAME";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String FOREIGN_TABLE_CATALOG = "FOREIGN_TABLE_CATALOG";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String FOREIGN_TABLE_SCHEMA = "FOREIGN_TABLE_SCHEMA";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String FOREIGN_TABLE = "FOREIGN_TABLE";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String FOREIGN_COLUMN = "FOREIGN_COLUMN";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String UNIQUE_TABLE_CATALOG = "UNIQUE_TABLE_CATALOG";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String UNIQUE_TABLE_SCHEMA = "UNIQUE_TABLE_SCHEMA";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String UNIQUE_TABLE = "UNIQUE_TABLE";
        /// <summary>
        /// 索引資訊。
        /// </summary>
        internal const String UNIQUE_COLUMN = "UNIQUE_COLUMN";
    }

    /// <summary>
    /// 主鍵/外鍵/唯一鍵/索引鍵結構欄位名稱。
    /// </summary>
    internal static class Indexes
    {
        /// <summary>
        /// 主鍵/外鍵/唯一鍵/索引鍵結構欄位名稱。
        /// </summary>
        internal const String CONSTRAINT_SCHEMA = "CONSTRAINT_SCHEMA";

        /// <summary>
        /// 主鍵/外鍵/唯一鍵/索引鍵結構欄位名稱。
        /// </summary>
        internal const String CONSTRAINT_NAME = "CONSTRAINT_NAME";
        /// <summary>
        /// 主鍵/外鍵/唯一鍵/索引鍵結構欄位名稱。
        /// </summary>
        internal const String TABLE_SCHEMA = "TABLE_SCHEMA";

        /// <summary>
        /// 主鍵/外鍵/唯一鍵/索引鍵結構欄位名稱。
        /// </summary>
        internal const String TABLE_NAME = "TABLE_NAME";

        /// <summary>
        /// 主鍵/外鍵/唯一鍵/索引鍵結構欄位名稱。
        /// </summary>
        internal const String COLUMN_NAME = "COLUMN_NAME";
    }
    #endregion
}
