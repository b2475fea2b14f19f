using System;
using System.Collections.Generic;

namespace Telremex.Data.OracleClient
{
	/// <summary>
	/// Message resources of the Oracle provider (plain strings in place of the missing .resx files).
	/// GetString looks a message up by its resource name and formats it with the arguments.
	/// </summary>
	internal static class Resources
	{
		private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
		{
			{ "InvalidAllTableForm", "The table form is not part of the statement, so its columns cannot be selected." },
			{ "InvalidContainerChildType", "The component type cannot be added to this container." },
			{ "RepeatedSelectColumn", "The column is already selected." },
			{ "NullContainerChild", "The {0} of the component '{1}' is null." },
			{ "NotFromTableColumn", "The column does not belong to a table of the statement." },
			{ "InvalidSelectColumn", "The component is not a valid selected column." },
			{ SqlResource.ColumnAlreadyExists, "The column '{0}' has already been added." },
			{ SqlResource.Unexpected, "The component '{0}' is not expected here." },
			{ SqlResource.TableNotFound, "The table of the column '{0}' is not in the statement." },
		};

		internal static string GetString(string name, params object[] args)
		{
			string message;
			if (!strings.TryGetValue(name, out message))
			{
				message = name;
			}
			return args == null || args.Length == 0 ? message : string.Format(message, args);
		}

		/// <summary>
		/// Format strings of the component messages.
		/// </summary>
		internal static class Messages
		{
			internal const string ExSqlDuplicateComponent = "The {0} '{1}' already exists in '{2}'.";
			internal const string ExSqlIllegalComponent = "The {0} '{1}' cannot be added to '{2}'.";
			internal const string ExSqlFunctionCompulsoryComponent = "The {0} '{1}' is required by the function '{2}' and cannot be removed.";
			internal const string ExSqlUncreateComponent = "The component '{0}' could not be created.";
			internal const string ExSqlFunctionIllegalValue = "The {0} '{1}' has a value that is not valid.";
		}
	}

	/// <summary>
	/// Resource names for <see cref="Resources.GetString"/>.
	/// </summary>
	internal static class SqlResource
	{
		internal const string ColumnAlreadyExists = "ColumnAlreadyExists";
		internal const string Unexpected = "Unexpected";
		internal const string TableNotFound = "TableNotFound";
	}

	/// <summary>
	/// Message resources of the HAVING conditions.
	/// </summary>
	internal static class SR
	{
		internal const string InvalidColumn = "The column is not a grouping column of the statement.";
	}

	/// <summary>
	/// Message resources of the column collections.
	/// </summary>
	internal static class AppResource
	{
		internal static string Columns_ColumnNameReferenced(string paramName)
		{
			return string.Format("The column given in '{0}' is already referenced.", paramName);
		}

		internal static string Columns_NotBindObject(string paramName, string propertyName, object value)
		{
			return string.Format("The {1} '{2}' of '{0}' is not bound to a function.", paramName, propertyName, value);
		}

		internal static string CommandData_ArgumentNotExist(Type type, object value)
		{
			return string.Format("The component '{1}' has no {0}.", type, value);
		}
	}
}

namespace Telremex.Data.OracleClient.Properties
{
	/// <summary>
	/// Message resources of the Oracle data factory.
	/// </summary>
	internal static class Resources
	{
		internal static string InvalidArgumentError()
		{
			return "The data schema is neither a table nor a table-valued user-defined function.";
		}
	}
}
