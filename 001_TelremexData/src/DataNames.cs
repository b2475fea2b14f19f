/*
 * Holds string constants in two nested sealed classes, XmlNames with camelCase values and
 * PropertyNames with PascalCase values. Since they are const, their values are copied into any
 * referencing code at compile time, so an edited literal only takes effect where callers are
 * recompiled.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Telremex.Data
{
	internal sealed class DataNames
	{
		/// <summary>
		/// Each value is its constant's name with the first letter lower-cased, for example
		/// RowNumber becomes "rowNumber", and singular and plural pairs such as Column and Columns
		/// differ by one letter.
		/// </summary>
		internal sealed class XmlNames
		{
			internal const string Column = "column";
			internal const string ColumnName = "columnName";
			internal const string Columns = "columns";
			internal const string Command = "command";
			internal const string Component = "component";
			internal const string Connection = "connection";
			internal const string Data = "data";
			internal const string DataSchema = "dataSchema";
			internal const string DataSchemas = "dataSchemas";
			internal const string Factory = "factory";
			internal const string Index = "index";
			/// <summary>
			/// JoinType and DataSchema also exist in PropertyNames with a capitalised value, so
			/// references must name the nested class to get the intended casing.
			/// </summary>
			internal const string JoinType = "joinType";
			internal const string Param = "param";
			internal const string PartitionName = "partitionName";
			internal const string PartitionNames = "partitionNames";
			internal const string Provider = "provider";
			internal const string RowNumber = "rowNumber";
			internal const string ScalarForms = "scalarForms";
			internal const string ScalarFunction = "scalarFunction";
			internal const string TableForm = "tableForm";
			internal const string Transaction = "transaction";
			internal const string Values = "values";
		}

		/// <summary>
		/// Each value here is spelled exactly like its constant name, for example SqlText is
		/// "SqlText".
		/// </summary>
		internal sealed class PropertyNames
		{
			internal const string AliasName = "AliasName";
			internal const string Bracket = "Bracket";
			internal const string ColumnSchema = "ColumnSchema";
			internal const string ConnectionString = "ConnectionString";
			internal const string DataSchema = "DataSchema";
			internal const string DbType = "DbType";
			internal const string FirstDataSchema = "FirstDataSchema";
			internal const string Function = "Function";
			internal const string FunctionType = "FunctionType";
			internal const string Name = "Name";
			internal const string JoinType = "JoinType";
			internal const string Operator = "Operator";
			internal const string Procedure = "Procedure";
			internal const string ProviderName = "ProviderName";
			internal const string ReadOnly = "ReadOnly";
			internal const string Return = "Return";
			internal const string SelectColumns = "SelectColumns";
			internal const string SchemaName = "SchemaName";
			internal const string Select = "Select";
			internal const string Size = "Size";
			internal const string SqlText = "SqlText";
			internal const string TableStatus = "TableStatus";
			internal const string Value = "Value";
			internal const string Values = "Values";
		}
	}
}
