/*
 * Holds collection names for schema queries. The first five equal the values of the
 * DbMetaDataCollectionNames fields, and the remaining six name catalogs, columns, indexes,
 * procedures, procedure parameters and tables.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class SchemaNames
	{
		internal const string MetaDataCollections = "MetaDataCollections";
		internal const string DataSourceInformation = "DataSourceInformation";
		internal const string DataTypes = "DataTypes";
		internal const string Restrictions = "Restrictions";
		internal const string ReservedWords = "ReservedWords";
		internal const string Catalogs = "Catalogs";
		internal const string Columns = "Columns";
		internal const string Indexes = "Indexes";
		internal const string Procedures = "Procedures";
		internal const string ProcedureParameters = "ProcedureParameters";
		internal const string Tables = "Tables";
	}
}
