/*
 * Adds tables, columns and foreign-key relations to a Database model from SQL schema queries for a
 * chosen set of tables, and can first follow foreign-key links to pull in more tables.
 * PopulateTables loads the user-table and relation schemas once and drops selections the model
 * already holds. When includeForeignTables is set, it walks relations level by level and appends
 * each discovered table to the selection. Each selected table then gets its columns and its
 * relations grouped by constraint, and views are populated last from the final selection when
 * requested. Filter values pass through EscapeFilterValue before going into DataTable.Select
 * expressions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.Common;
using Telremex.Data.VSPEditor90.DbProviders;

namespace Telremex.Data.VSPEditor90
{
	internal static partial class DataProviders
	{
		internal static partial class CustomProvider
		{
			internal static void PopulateTables(ref Database database, List<DbProviders.DbObject> selectedTables, DataObjectGroup group, bool includeViews, bool includeForeignTables, bool includeCalculatedColumns, bool includeHiddenColumns)
			{
				// A null or empty selection returns before any schema query, so the model is left
				// unchanged.
				if (selectedTables == null || selectedTables.Count < 1)
				{
					return;
				}
				// Both schemas are fetched once here and then filtered in memory for each table,
				// instead of being queried again per table.
				DataTable tableSchema = SqlProvider.GetTables(database.ConnectionString, "U");
				DataTable relationSchemaReferenced = SqlProvider.GetRelations(database.ConnectionString);

				DataTable columnSchema = null;
				DataRow[] columnRows = null, relationRows = null;
				Table table = null;
				Column column = null;
				Relation relation = null;
				ColumnPair columnPair = null;
				bool primaryKey, uniqueKey;
				bool foreignKey = false;
				object value = null;
				string owner, name, referencedColumn, uniqueColumn;

				if (database.Tables == null)
				{
					database.Tables = new TableList(database);
				}
				else
				{
					// Selections already in the model, matched by schema and name, are filtered
					// out so the same table is not added a second time.
					List<DbProviders.DbObject> list = new List<DbProviders.DbObject>();
					foreach (DbProviders.DbObject tableReference in selectedTables)
					{
						if (database.Tables.Find(tableReference.Schema, tableReference.Name) == null)
						{
							list.Add(tableReference);
						}
					}
					selectedTables = list;
				}
				List<DbProviders.DbObject> currentTables = new List<DbProviders.DbObject>(selectedTables);
				List<DbProviders.DbObject> childTables = new List<DbProviders.DbObject>();
				// Holds every table known so far, both those already in the model and the
				// selections, and is passed to AddRelationTables so it can see what is already
				// present.
				List<DbProviders.DbObject> tables = new List<DbProviders.DbObject>();
				List<DbProviders.DbObject> addedTables;
				DbProviders.DbObject currentTable;
				foreach (Table existingTable in database.Tables)
				{
					currentTable = new DbProviders.DbObject(existingTable.DatabaseName, existingTable.Schema, existingTable.Name);
					tables.Add(currentTable);
				}
				foreach (DbProviders.DbObject tableReference in selectedTables)
				{
					tables.Add(tableReference);
				}
				// Breadth-first walk: each pass reads the tables in currentTables, and the tables
				// returned by AddRelationTables become the next pass's input. For example, if A
				// references B and B references C, pass one over A adds B, pass two over B adds C,
				// and pass three over C adds nothing and ends the loop.
				while (includeForeignTables && currentTables != null && currentTables.Count > 0)
				{
					foreach (DbProviders.DbObject currentReference in currentTables)
					{
						columnSchema = SqlProvider.GetColumns(database.ConnectionString, currentReference.QualifiedName);
						// Picks the relation rows where the current table is the referencing,
						// foreign side.
						relationRows = relationSchemaReferenced.Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "FOREIGN_TABLE_OWNER", EscapeFilterValue(currentReference.Schema), "FOREIGN_TABLE", EscapeFilterValue(currentReference.Name)));
						foreach (DataRow row in columnSchema.Rows)
						{
							addedTables = AddRelationTables(tables, currentReference, row, relationRows);
							if (addedTables != null && addedTables.Count > 0)
							{
								tables.AddRange(addedTables);
								selectedTables.AddRange(addedTables);
								childTables.AddRange(addedTables);
							}
						}
					}
					if (childTables != null && childTables.Count > 0)
					{
						currentTables = childTables;
						childTables = new List<DbProviders.DbObject>();
					}
					else
					{
						currentTables = null;
						childTables = null;
					}
				}
				foreach (DbProviders.DbObject tableReference in selectedTables)
				{
					table = new Table(database, tableReference.Schema, tableReference.Name);
					database.Tables.Add(table);
					columnSchema = SqlProvider.GetColumns(database.ConnectionString, tableReference.QualifiedName);
					// These rows describe this table in the table schema and are what IsUniqueKey
					// checks against.
					columnRows = tableSchema.Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "TABLE_OWNER", EscapeFilterValue(tableReference.Schema), "TABLE", EscapeFilterValue(tableReference.Name)));
					relationRows = relationSchemaReferenced.Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "FOREIGN_TABLE_OWNER", EscapeFilterValue(tableReference.Schema), "FOREIGN_TABLE", EscapeFilterValue(tableReference.Name)));

					if (columnSchema != null && columnSchema.Rows.Count > 0)
					{
						table.Columns = new ColumnList(table);
						// When the column schema has an IsHidden field, hidden columns are
						// skipped; otherwise columns flagged IsRowVersion are skipped.
						bool isHiddenExist = columnSchema.Columns.Contains("IsHidden");
						foreach (DataRow row in columnSchema.Rows)
						{
							if (isHiddenExist)
							{
								value = row["IsHidden"];
								if (value is bool && (bool)value)
								{
									continue;
								}
							}
							else
							{
								value = row["IsRowVersion"];
								if (value is bool && (bool)value)
								{
									continue;
								}
							}
							value = row["IsKey"];
							// Any value that is not a bool, such as DBNull, is treated as false.
							primaryKey = value is bool ? (bool)value : false;
							uniqueKey = IsUniqueKey(tableReference, row, columnRows);
							foreignKey = IsForeignKey(tableReference, row, relationRows);
							column = new Column();
							value = row["ColumnName"];
							column.Name = value is string ? value.ToString() : string.Empty;
							column.PrimaryKey = primaryKey;
							column.UniqueKey = uniqueKey;
							column.ForeignKey = foreignKey;
							value = row["IsReadOnly"];
							column.ReadOnly = value is bool ? (bool)value : false;
							value = row["DataType"];
							// If DataType is not a Type, the column falls back to DbType.Object.
							column.DbType = value is Type ? (DbType)DbTypeMapper.Instance.GetDefaultDbType((Type)value) : DbType.Object;
							value = row["ColumnSize"];
							column.Size = value is int ? (int)value : 0;
							table.Columns.Add(column);
						}
					}
					// Rows are grouped by constraint owner and name. The first row of a constraint
					// creates the Relation and its target table, and every row adds one column
					// pair, so a two-column key yields one Relation with two pairs.
					if (relationRows != null && relationRows.Length > 0)
					{
						table.Relations = new RelationList(table);
						foreach (DataRow row in relationRows)
						{
							owner = row["CONSTRAINT_OWNER"] is string ? row["CONSTRAINT_OWNER"].ToString() : string.Empty;
							name = row["CONSTRAINT_NAME"] is string ? row["CONSTRAINT_NAME"].ToString() : string.Empty;
							relation = table.Relations.Find(owner, name);
							if (relation == null)
							{
								relation = new Relation(table, owner, name);
								table.Relations.Add(relation);
								owner = row["UNIQUE_TABLE_OWNER"] is string ? row["UNIQUE_TABLE_OWNER"].ToString() : string.Empty;
								name = row["UNIQUE_TABLE"] is string ? row["UNIQUE_TABLE"].ToString() : string.Empty;
								relation.To = new TableReference(relation, owner, name);
								relation.ColumnPairs = new ColumnPairList(relation);
							}
							referencedColumn = row["FOREIGN_COLUMN"] is string ? row["FOREIGN_COLUMN"].ToString() : string.Empty;
							uniqueColumn = row["UNIQUE_COLUMN"] is string ? row["UNIQUE_COLUMN"].ToString() : string.Empty;

							// The pair takes the unique-side column first, then the foreign-side
							// column.
							columnPair = new ColumnPair(relation, uniqueColumn, referencedColumn);
							relation.ColumnPairs.Add(columnPair);
						}
					}
				}
				if (includeViews)
				{
					// Views receive the expanded selection, including tables found through foreign
					// keys.
					PopulateViews(ref group, database, selectedTables, includeForeignTables, includeCalculatedColumns, includeHiddenColumns);
				}
			}

			/// <summary>
			/// Doubles single quotes so a name can sit inside a quoted DataTable.Select literal, so
			/// O'Brien becomes O''Brien; null becomes an empty string.
			/// </summary>
			private static string EscapeFilterValue(string value)
			{
				return value == null ? string.Empty : value.Replace("'", "''");
			}
		}
	}
}
