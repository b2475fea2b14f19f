/*
 * Lists collection names to pass to DbConnection.GetSchema. The first five are the common ADO.NET
 * metadata collections, and the rest are provider-specific. GetSchema rejects a name that is not
 * in the connected provider's MetaDataCollections.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    /// <summary>
    /// List unique well-known schema collection name strings.
    /// </summary>
    internal static class SchemaCollectionNames
    {
        #region Fields

        /// <summary>
        /// MetaDataCollections returns one row per collection the connected provider supports, so
        /// querying it first shows which of the names below can be used.
        /// </summary>
        internal const string MetaDataCollections = "MetaDataCollections";
        internal const string DataSourceInformation = "DataSourceInformation";
        internal const string DataTypes = "DataTypes";
        internal const string Restrictions = "Restrictions";
        internal const string ReservedWords = "ReservedWords";
        internal const string Users = "Users";
        internal const string Tables = "Tables";
        internal const string Columns = "Columns";
        internal const string Views = "Views";
        internal const string Synonyms = "Synonyms";
        internal const string Sequences = "Sequences";
        internal const string Functions = "Functions";
        internal const string Procedures = "Procedures";
        internal const string Packages = "Packages";
        internal const string PackageBodies = "PackageBodies";
        internal const string IndexColumns = "IndexColumns";
        internal const string Indexes = "Indexes";
        internal const string ProcedureParameters = "ProcedureParameters";
        internal const string Arguments = "Arguments";
        internal const string UniqueKeys = "UniqueKeys";
        internal const string PrimaryKeys = "PrimaryKeys";
        internal const string ForeignKeys = "ForeignKeys";
        internal const string ForeignKeyColumns = "ForeignKeyColumns";
        internal const string JavaClasses = "JavaClasses";
        /// <summary>
        /// The string value is uppercase "XMLSchemas" even though the field is named XmlSchemas;
        /// the value, not the field name, is what gets passed.
        /// </summary>
        internal const string XmlSchemas = "XMLSchemas";

        #endregion
    }
}
