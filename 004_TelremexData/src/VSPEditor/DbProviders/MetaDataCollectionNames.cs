/*
 * Names metadata collections as string constants equal to their member names. The first five match
 * the common collections that ADO.NET's DbConnection.GetSchema exposes for any provider; the rest
 * are collections whose availability depends on the provider.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>メタデータコレクション名。</para>
    /// </summary>
    internal static class MetaDataCollectionNames {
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
