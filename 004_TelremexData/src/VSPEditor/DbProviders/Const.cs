/*
 * Holds the fixed string names used to look up database metadata: schema collection names,
 * restriction keys, and the column names of metadata result tables, grouped into static classes by
 * kind of lookup. Every member is an internal const string, so the compiler copies each value into
 * the code that reads it. A rename of a member is therefore safe, but a change of value changes
 * what every caller matches against. Several classes repeat the same value under the same member
 * name, for example TABLE_CATALOG and CONSTRAINT_NAME, so a change in one class does not carry
 * over to the others.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// Collection names to pass when asking a provider for schema information. The first five
    /// values match the common metadata collection names that ADO.NET's DbMetaDataCollectionNames
    /// defines, and the rest name provider-specific collections.
    /// </summary>
    internal static class SchemaCollectionNames
    {
        
        internal const string MetaDataCollections = "MetaDataCollections";
        
        internal const string DataSourceInformationCollection = "DataSourceInformation";
        
        internal const string DataTypeCollection = "DataTypes";
        
        internal const string DatabaseCollection = "Databases";
        
        internal const string TableCollection = "Tables";
        
        internal const string UserCollection = "Users";
        
        internal const string RestrictionCollection = "Restrictions";
        
        internal const string ReservedWordCollection = "ReservedWords";
        
        internal const string TableColumnCollection = "Columns";
        
        /// <summary>
        /// The value has a space in it, unlike most names here, so any lookup must match "Foreign
        /// Keys" exactly, including the space.
        /// </summary>
        internal const string ForeignKeyCollection = "Foreign Keys";
        
        internal const string IndexColumnCollection = "IndexColumns";
        
        internal const string IndexCollection = "Indexes";
        
        /// <summary>
        /// Like ForeignKeyCollection, this value keeps its spaces, and no underscore stands in for
        /// them.
        /// </summary>
        internal const string ForeignKeyColumnCollection = "Foreign Key Columns";
        
        internal const string ViewCollection = "Views";
        
        internal const string ViewColumnCollection = "ViewColumns";
        
        /// <summary>
        /// The member name does not match the value: the collection is looked up as "Procedure
        /// Parameters", with a space.
        /// </summary>
        internal const string ParameterCollection = "Procedure Parameters";
        
        internal const string ProcedureCollection = "Procedures";
        
        internal const string TriggerCollection = "Triggers";
        
        internal const string UDFCollection = "UDF";
    }
    
    /// <summary>
    /// Column names of MySQL's information_schema TABLES view, from the catalog and type through
    /// the storage engine, size, time and comment fields. The first four repeat the values in
    /// TableRestrictionNames.
    /// </summary>
    internal static class MySqlRestrictionCollection
    {
        
        internal const string TABLE_CATALOG = "TABLE_CATALOG";
        
        internal const string TABLE_SCHEMA = "TABLE_SCHEMA";
        
        internal const string TABLE_NAME = "TABLE_NAME";
        
        internal const string TABLE_TYPE = "TABLE_TYPE";
        
        internal const string ENGINE = "ENGINE";
        
        internal const string VERSION = "VERSION";
        
        internal const string ROW_FORMAT = "ROW_FORMAT";
        
        internal const string TABLE_ROWS = "TABLE_ROWS";
        
        internal const string AVG_ROW_LENGTH = "AVG_ROW_LENGTH";
        
        internal const string DATA_LENGTH = "DATA_LENGTH";
        
        internal const string MAX_DATA_LENGTH = "MAX_DATA_LENGTH";
        
        internal const string INDEX_LENGTH = "INDEX_LENGTH";
        
        internal const string DATA_FREE = "DATA_FREE";
        
        internal const string AUTO_INCREMENT = "AUTO_INCREMENT";
        
        internal const string CREATE_TIME = "CREATE_TIME";
        
        internal const string UPDATE_TIME = "UPDATE_TIME";
        
        internal const string CHECK_TIME = "CHECK_TIME";
        
        internal const string TABLE_COLLATION = "TABLE_COLLATION";
        
        internal const string CHECKSUM = "CHECKSUM";
        
        internal const string CREATE_OPTIONS = "CREATE_OPTIONS";
        
        internal const string TABLE_COMMENT = "TABLE_COMMENT";
    }
    
    /// <summary>
    /// Column names for rows that describe a constraint: its owner, name and type, and the table
    /// and column it applies to.
    /// </summary>
    internal static class ConstraintInfoColumns
    {
        
        internal const string CONSTRAINT_OWNER = "CONSTRAINT_OWNER";
        
        internal const string CONSTRAINT_NAME = "CONSTRAINT_NAME";
        
        internal const string CONSTRAINT_TYPE = "CONSTRAINT_TYPE";
        
        internal const string TABLE_OWNER = "TABLE_OWNER";
        
        internal const string TABLE = "TABLE";
        
        internal const string COLUMN = "COLUMN";
    }
    
    /// <summary>
    /// Column names for a foreign key row. The FOREIGN_ fields give the referencing side, and the
    /// UNIQUE_ fields give the referenced side that holds the unique key.
    /// </summary>
    internal static class ForeignKeyInfoColumns
    {
        
        internal const string CONSTRAINT_SCHEMA = "CONSTRAINT_SCHEMA";
        
        internal const string CONSTRAINT_NAME = "CONSTRAINT_NAME";
        
        internal const string FOREIGN_TABLE_CATALOG = "FOREIGN_TABLE_CATALOG";
        
        internal const string FOREIGN_TABLE_SCHEMA = "FOREIGN_TABLE_SCHEMA";
        
        internal const string FOREIGN_TABLE = "FOREIGN_TABLE";
        
        internal const string FOREIGN_COLUMN = "FOREIGN_COLUMN";
        
        internal const string UNIQUE_TABLE_CATALOG = "UNIQUE_TABLE_CATALOG";
        
        internal const string UNIQUE_TABLE_SCHEMA = "UNIQUE_TABLE_SCHEMA";
        
        internal const string UNIQUE_TABLE = "UNIQUE_TABLE";
        
        internal const string UNIQUE_COLUMN = "UNIQUE_COLUMN";
    }
    
    /// <summary>
    /// Column names for a table description row. Its first four values are the same as those of
    /// TableRestrictionNames, and the extra fields carry a GUID, a description, a property id and
    /// dates.
    /// </summary>
    internal static class TableDescriptionColumns
    {
        
        internal const string TABLE_CATALOG = "TABLE_CATALOG";
        
        internal const string TABLE_SCHEMA = "TABLE_SCHEMA";
        
        internal const string TABLE_NAME = "TABLE_NAME";
        
        internal const string TABLE_TYPE = "TABLE_TYPE";
        
        internal const string TABLE_GUID = "TABLE_GUID";
        
        internal const string DESCRIPTION = "DESCRIPTION";
        
        internal const string TABLE_PROPID = "TABLE_PROPID";
        
        internal const string DATE_CREATED = "DATE_CREATED";
        
        internal const string DATE_MODIFIED = "DATE_MODIFIED";
    }
    
    /// <summary>
    /// Values that can appear in a constraint type field, compared as text.
    /// </summary>
    internal static class ConstraintTypeNames
    {
        
        /// <summary>
        /// This value holds a space and no underscore, so it differs from the member name's
        /// spelling.
        /// </summary>
        internal const string PRIMARY_KEY = "PRIMARY KEY";
        
        internal const string UNIQUE = "UNIQUE";
    }
    
    /// <summary>
    /// The parameter name that marks a procedure's return value, as opposed to its ordinary
    /// parameters.
    /// </summary>
    internal static class ProcedureParameterNames
    {
        
        internal const string RETURN_VALUE = "RETURN_VALUE";
    }
    
    /// <summary>
    /// The four restriction keys that can narrow a table lookup, by catalog, schema, name and type.
    /// </summary>
    internal static class TableRestrictionNames
    {
        
        internal const string TABLE_CATALOG = "TABLE_CATALOG";
        
        internal const string TABLE_SCHEMA = "TABLE_SCHEMA";
        
        internal const string TABLE_NAME = "TABLE_NAME";
        
        internal const string TABLE_TYPE = "TABLE_TYPE";
    }
    
    /// <summary>
    /// Column names of an object catalog row. Several member names differ from their values, so a
    /// lookup must use the value and not the member name.
    /// </summary>
    internal static class ObjectInfoColumns
    {
        
        internal const string OWNER = "OWNER";
        
        internal const string OBJECT_NAME = "OBJECT_NAME";
        
        /// <summary>
        /// The member is SUBOBJECT, but the column it names is SUBOBJECT_NAME.
        /// </summary>
        internal const string SUBOBJECT = "SUBOBJECT_NAME";
        
        internal const string OBJECT_ID = "OBJECT_ID";
        
        internal const string DATA_OBJECT_ID = "DATA_OBJECT_ID";
        
        internal const string CREATED = "CREATED";
        
        internal const string LAST_DDL_TIME = "LAST_DDL_TIME";
        
        internal const string TIMESTAMP = "TIMESTAMP";
        
        internal const string STATUS = "STATUS";
        
        /// <summary>
        /// This member and the two after it end in _TYPE, but their values drop that suffix and are
        /// the bare words TEMPORARY, GENERATED and SECONDARY.
        /// </summary>
        internal const string TEMPORARY_TYPE = "TEMPORARY";
        
        internal const string GENERATED_TYPE = "GENERATED";
        
        internal const string SECONDARY_TYPE = "SECONDARY";
    }
}
