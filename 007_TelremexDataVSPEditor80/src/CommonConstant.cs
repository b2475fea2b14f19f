/*
 * Holds shared constants: a display caption, data source connection type GUIDs as strings and as
 * parsed Guid values, XML names for connection properties, a reflection name, schema section names
 * and an IP address regex pattern. The nested classes only group names, and the only code that
 * runs is the static initialization that parses the GUID strings.
 */
using System;

namespace Telremex.Data.VSPEditor80
{
	internal static class CommonConstant
	{
		#region Constants/Definitions -- Package
		internal const string TelremexDataFrameworkProfessionalTrialEditionCaption = "Telremex Data Framework Professional Trial Edition";

		#endregion

		#region Constants/Definitions -- Commom

		public static class ConnectionTypeGuid
		{
			public const string UnknownDataSource =										"{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}";
			public const string MicrosoftOdbcDataSource =								"{7651A701-06E5-11D1-8EBD-00A0C90F26EA}";	// Microsoft ODBC Data Source
			public const string MicrosoftAccessDataSource =								"{7651A700-06E5-11D1-8EBD-00A0C90F26EA}";	// Microsoft Access Data Source
			public const string MicrosoftOracleDataSource =								"{7651A702-06E5-11D1-8EBD-00A0C90F26EA}";	// Microsoft Oracle Data Source
			public const string MicrosoftSqlDataSource =								"{80A3471A-6B87-433E-A75A-9D461DE0645F}";	// Microsoft SQL Data Source
			public const string MicrosoftOleDbDataSource =								"{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";	// Microsoft OLE DB Data Source
			public const string MicrosoftDb2DataSource =								"{7651A704-06E5-11D1-8EBD-00A0C90F26EA}";	// Microsoft Db2 Data Source

			/// <summary>
			/// Each readonly Guid is parsed from its matching string constant when the class is
			/// first initialized, so the two forms agree, and a malformed string would surface as a
			/// TypeInitializationException on first use of these fields.
			/// </summary>
			public static readonly Guid UnknownDataSourceGuid =							new Guid(UnknownDataSource);
			public static readonly Guid MicrosoftOdbcDataSourceGuid =					new Guid(MicrosoftOdbcDataSource);
			public static readonly Guid MicrosoftAccessDataSourceGuid =					new Guid(MicrosoftAccessDataSource);
			public static readonly Guid MicrosoftOracleDataSourceGuid =					new Guid(MicrosoftOracleDataSource);
			/// <summary>
			/// Undefined is Guid.Empty, unlike the all-F Unknown value, so the two compare unequal
			/// and stay separate cases.
			/// </summary>
			public static readonly Guid UndefinedDataSourceGuid =						Guid.Empty;
			public static readonly Guid MicrosoftSqlDataSourceGuid =					new Guid(MicrosoftSqlDataSource);
			public static readonly Guid MicrosoftOleDbDataSourceGuid =					new Guid(MicrosoftOleDbDataSource);
			public static readonly Guid MicrosoftDb2DataSourceGuid =					new Guid(MicrosoftDb2DataSource);
		}

		internal sealed class ConnectionPropertiesNode
		{
			/// <summary>
			/// XML names are case-sensitive, so these strings must match the element and attribute
			/// names exactly.
			/// </summary>
			internal const string ConnectionPropertiesElement =							"connectionProperties";
			internal const string KeywordAttribute =									"keyword";
		}

		internal sealed class ReflectionName
		{
			internal const string OracleCommandBuilderDeriveParameters =				"OracleCommandBuilderDeriveParameters";
		}

		internal static class SchemaName
		{
			public const string Columns =												"Columns";
			public const string Parameters =											"Parameters";
			public const string Relations =												"Relations";
			public const string Return =												"Return";
			/// <summary>
			/// These names are hyphenated, unlike TableResult, so use the constants rather than
			/// retyping them.
			/// </summary>
			public const string ScalarReturn =											"Scalar-Return";
			public const string TableReturn =											"Table-Return";
			public const string Result =												"Result";
			public const string TableResult =											"TableResult";
			public const string RowCount =												"RowCount";
			public const string Scalar =												"Scalar";
			public const string Table =													"Table";
		}

		internal static class RegexPattern
		{
			internal const string IpAddress =											"\\b\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\b";
		}
		#endregion
	}
}
