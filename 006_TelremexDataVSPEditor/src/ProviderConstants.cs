/*
 * Groups fixed string constants for the editor: a product edition label, setting keys, a method
 * name, a regular expression for dotted IPv4-style text, and section names. Since these are const
 * fields, their values are copied into the code that uses them when it is compiled.
 */
using System;

namespace Telremex.Data.VSPEditor
{
    internal static class ProviderConstants
    {
        internal const String ProductEditionLabel = "Telremex Data Framework Professional Trial Edition";

        internal sealed class SettingsNames
        {
            internal const String ConnectionProperties = "connectionProperties";
            internal const String Keyword = "keyword";
        }

        internal sealed class MethodNames
        {
            internal const String OracleDeriveParameters = "OracleCommandBuilderDeriveParameters";
        }

        internal static class Patterns
        {
            internal const String IpAddress = "\\b\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\b";
        }

        /// <summary>
        /// These members are declared public, but the enclosing classes are internal, so they can
        /// only be reached from within this assembly.
        /// </summary>
        internal static class SectionNames
        {
            public const String Columns = "Columns";
            public const String Parameters = "Parameters";
            public const String Relations = "Relations";
            public const String Return = "Return";
            public const String ScalarReturn = "Scalar-Return";
            public const String TableReturn = "Table-Return";
            public const String Result = "Result";
            public const String TableResult = "TableResult";
            public const String RowCount = "RowCount";
            public const String Scalar = "Scalar";
            public const String Table = "Table";
        }
    }
}
