/*
 * Decides whether a column appears among schema rows returned for a table, view or other database
 * object; the column is a DataRow whose "ColumnName" field holds its name. Each check walks the
 * rows, keeps those naming the same owner, and returns true at the first one whose column name
 * also matches. Names are compared through IsSame, which ignores case under the invariant culture.
 * Rows with TABLE_SCHEMA, TABLE_NAME and COLUMN_NAME are matched on schema and name, while rows
 * with TABLE and COLUMN are matched on name alone. A null argument or an empty row array gives
 * false.
 */
namespace Telremex.Data.VSPEditor80
{
	using System;
	using System.Data;
	using Telremex.Data.VSPEditor80.DbProviders;

	internal static partial class SchemaUtility
	{
		internal static partial class ColumnMatcher
		{
			private static string GetText(DataRow row, string columnName)
			{
				// The DataRow indexer throws if the row's table has no column by this name, so
				// every row passed in must carry the fields read here.
				object value = row[columnName];
				// Non-string values, such as DBNull, become an empty string, so GetText never
				// returns null.
				return value is string ? value.ToString() : string.Empty;
			}

			private static bool IsSame(string left, string right)
			{
				return Telremex.Data.VSPEditor.SqlobjectXml.Utility.StringUtility.IsEqual(left, right, StringComparison.InvariantCultureIgnoreCase);
			}

			private static bool ContainsColumn(DbTable table, DataRow column, DataRow[] rows)
			{
				// With nothing to match against, the method reports no match instead of throwing.
				if (table == null || column == null || rows == null)
				{
					return false;
				}

				foreach (DataRow row in rows)
				{
					string schemaName = GetText(row, "TABLE_SCHEMA");
					string tableName = GetText(row, "TABLE_NAME");
					// Both parts must match, so a row with the same table name under another
					// schema is skipped.
					if (IsSame(schemaName, table.SchemaName) && IsSame(tableName, table.Name))
					{
						string columnName = GetText(row, "COLUMN_NAME");
						if (IsSame(columnName, GetText(column, "ColumnName")))
						{
							return true;
						}
					}
				}

				return false;
			}

			private static bool ContainsObjectColumn(DbObject dbObject, DataRow column, DataRow[] rows)
			{
				if (dbObject == null || column == null || rows == null)
				{
					return false;
				}

				foreach (DataRow row in rows)
				{
					string tableName = GetText(row, "TABLE");
					// These rows have no schema field, so the object's name alone decides which
					// rows belong to it.
					if (IsSame(tableName, dbObject.Name))
					{
						string columnName = GetText(row, "COLUMN");
						if (IsSame(columnName, GetText(column, "ColumnName")))
						{
							return true;
						}
					}
				}

				return false;
			}

			private static bool IsKeyColumn(DbView view, DataRow column, DataRow[] rows)
			{
				if (view == null || column == null || rows == null)
				{
					return false;
				}

				foreach (DataRow row in rows)
				{
					string schemaName = GetText(row, "TABLE_SCHEMA");
					string tableName = GetText(row, "TABLE_NAME");
					// Same schema-and-name match as ContainsColumn, applied to the view.
					if (IsSame(schemaName, view.SchemaName) && IsSame(tableName, view.Name))
					{
						string columnName = GetText(row, "COLUMN_NAME");
						if (IsSame(columnName, GetText(column, "ColumnName")))
						{
							return true;
						}
					}
				}

				return false;
			}

			private static bool IsKeyColumn(DbObject dbObject, DataRow column, DataRow[] rows)
			{
				if (dbObject == null || column == null || rows == null)
				{
					return false;
				}

				foreach (DataRow row in rows)
				{
					string tableName = GetText(row, "TABLE");
					if (IsSame(tableName, dbObject.Name))
					{
						string columnName = GetText(row, "COLUMN");
						if (IsSame(columnName, GetText(column, "ColumnName")))
						{
							return true;
						}
					}
				}

				return false;
			}

			private static bool IsReferenceColumn(DbObject dbObject, DataRow column, DataRow[] rows)
			{
				if (dbObject == null || column == null || rows == null)
				{
					return false;
				}

				foreach (DataRow row in rows)
				{
					string tableName = GetText(row, "TABLE");
					if (IsSame(tableName, dbObject.Name))
					{
						string columnName = GetText(row, "COLUMN");
						if (IsSame(columnName, GetText(column, "ColumnName")))
						{
							return true;
						}
					}
				}

				return false;
			}

			private static bool IsUniqueColumn(DbObject dbObject, DataRow column, DataRow[] rows)
			{
				if (dbObject == null || column == null || rows == null)
				{
					return false;
				}

				foreach (DataRow row in rows)
				{
					string tableName = GetText(row, "TABLE");
					// The same name-only match as the other DbObject checks; the row array the
					// caller passes decides what kind of column is being found.
					if (IsSame(tableName, dbObject.Name))
					{
						string columnName = GetText(row, "COLUMN");
						if (IsSame(columnName, GetText(column, "ColumnName")))
						{
							return true;
						}
					}
				}

				return false;
			}
		}
	}
}
