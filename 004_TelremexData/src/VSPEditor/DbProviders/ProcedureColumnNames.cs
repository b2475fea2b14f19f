/*
 * Holds the uppercase column names of a stored-procedure listing. Each name also appears, spelled
 * identically, in RoutineColumnNames, except SPECIFIC_CATALOG and SPECIFIC_SCHEMA, which exist
 * only here.
 */
namespace Telremex.Data.VSPEditor.DbProviders
{
    /// <summary>
    /// <para>ストアドプロシージャ一覧のカラム名。</para>
    /// </summary>
    internal static class ProcedureColumnNames {
        internal const string SpecificCatalog = "SPECIFIC_CATALOG";
        internal const string SpecificSchema = "SPECIFIC_SCHEMA";
        internal const string SpecificName = "SPECIFIC_NAME";
        internal const string RoutineCatalog = "ROUTINE_CATALOG";
        internal const string RoutineSchema = "ROUTINE_SCHEMA";
        internal const string RoutineName = "ROUTINE_NAME";
        internal const string RoutineType = "ROUTINE_TYPE";
        internal const string Created = "CREATED";
        internal const string LastAltered = "LAST_ALTERED";
    }
}
