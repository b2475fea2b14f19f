/*
 * Names nineteen kinds of schema collection, from metadata and data types to tables, views,
 * procedures, keys, indexes, triggers and functions, each pinned to a fixed integer from 0 to 18.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    internal enum SchemaCollectionKind
    {
        MetaDataCollections = 0,

        DataSourceInformation = 1,

        DataTypes = 2,

        Restrictions = 3,

        ReservedWords = 4,

        Users = 5,

        Databases = 6,

        Tables = 7,

        Columns = 8,

        Views = 9,

        ViewColumns = 10,

        ProcedureParameters = 11,

        Procedures = 12,

        ForeignKeys = 13,

        IndexColumns = 14,

        Indexes = 15,

        UserDefinedTypes = 16,

        Triggers = 17,

        Functions = 18,
    }
}
