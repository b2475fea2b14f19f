/*
 * Reads SQL Server schema metadata into the editor's Database model. LoadTables fills
 * database.Tables with columns and foreign-key relations, and LoadFunctions fills
 * database.Functions with parameters and return shapes. Both load every object the schema provider
 * lists when they are given a null or empty list. LoadTables first widens its list by following
 * foreign keys until a pass finds no new tables. It then builds each Table from index and
 * foreign-key rows it fetched once at the start. Each loader replaces its collection on the
 * database instead of merging into it.
 */
using System;
using Telremex.Data.Common;
using System.Data;
using System.Data.Common;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor90.DbProviders;
using System.Collections.Generic;



namespace Telremex.Data.VSPEditor90
{

	internal static partial class SqlServerProvider
	{

		internal static partial class ObjectLoader
		{

internal static void LoadTables(ref Database database, List<Telremex.Data.VSPEditor90.DbProviders.DbObject> tables)
{
	Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.DbObject> allTables;
	// A null or empty request means all tables, taken from the provider's dictionary values.
	if (tables == null || tables.Count < 1)
	{
		allTables = SqlSchemaProvider.TableSchema.GetTables(database.ConnectionString, false);
		tables = new List<Telremex.Data.VSPEditor90.DbProviders.DbObject> (allTables.Values);
	}
	// Index and foreign-key data are read once for the whole database and filtered per table with
	// DataTable.Select below, so each table costs no extra query for them.
	DataTable uniqueIndexes = SqlSchemaProvider.TableSchema.GetIndexes(database.ConnectionString, "U");
	DataTable otherIndexes = SqlSchemaProvider.TableSchema.GetIndexes(database.ConnectionString, "O");
	DataTable foreignKeys = SqlSchemaProvider.TableSchema.GetForeignKeys(database.ConnectionString);
	DataTable columnSchema = null;
	DataRow[] uniqueRows = null;
	DataRow[] otherRows = null;
	DataRow[] foreignKeyRows = null;
	Table table = null;
	Telremex.Data.VSPEditor.SqlobjectXml.Column column = null;
	Relation relation = null;
	ColumnPair columnPair = null;
	bool isKey;
	bool isUnique;
	bool isReadOnly;
	bool isForeignKey = false;
	object value = null;
	string owner;
	string name;
	string uniqueColumn;
	string foreignColumn;
	// Pending is a copy, so the AddRange calls on tables below never change a list that a foreach
	// is walking.
	List<Telremex.Data.VSPEditor90.DbProviders.DbObject> pending = new List<Telremex.Data.VSPEditor90.DbProviders.DbObject> (tables);
	List<Telremex.Data.VSPEditor90.DbProviders.DbObject> discovered = new List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
	List<Telremex.Data.VSPEditor90.DbProviders.DbObject> referenced = null;
	// Breadth-first walk: each pass checks the tables found by the previous pass, so tables
	// reached only through a chain of foreign keys are also loaded.
	while (pending != null && pending.Count > 0)
	{
		foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject item in pending)
		{
			columnSchema = SqlSchemaProvider.TableSchema.GetColumnSchema(database.ConnectionString, item.FullName);
			DataTable fkTable = foreignKeys;
			string fkFilter = "{0} = '{1}' AND {2} = '{3}'";
			object[] fkArgs = new object[4] {"FOREIGN_TABLE_OWNER", item.Owner, "FOREIGN_TABLE", item.Name};
			// Selects the rows where this table is the referencing (foreign) side of a constraint.
			foreignKeyRows = fkTable.Select(string.Format(fkFilter, fkArgs));
			foreach (DataRow row in columnSchema.Rows)
			{
				// Referenced tables go into tables so they get built below, and into discovered so
				// their own foreign keys are followed on the next pass.
				referenced = GetReferencedTables(tables, item, row, foreignKeyRows);
				if (referenced != null && referenced.Count > 0)
				{
					tables.AddRange(referenced);
					discovered.AddRange(referenced);
				}
			}
		}
		// The walk ends on the first pass that adds nothing; discovered becomes the next pending
		// list, and a fresh list collects the pass after it.
		if (discovered != null && discovered.Count > 0)
		{
			pending = discovered;
			discovered = new List<Telremex.Data.VSPEditor90.DbProviders.DbObject>();
		}
		else
		{
			pending = null;
			discovered = null;
		}
	}
	database.Tables = new TableList(database);
	foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject tableInfo in tables)
	{
		table = new Table(database, tableInfo.Owner, tableInfo.Name);
		database.Tables.Add(table);
		
			// The column schema is read again here, because the walk above kept no copy of it.
			columnSchema = SqlSchemaProvider.TableSchema.GetColumnSchema(database.ConnectionString, tableInfo.FullName);
		DataTable uniqueTable = uniqueIndexes;
		string uniqueFilter = "{0} = '{1}' AND {2} = '{3}'";
		object[] uniqueArgs = new object[4] {"TABLE_OWNER", tableInfo.Owner, "TABLE", tableInfo.Name};
		uniqueRows = uniqueTable.Select(string.Format(uniqueFilter, uniqueArgs));
		DataTable otherTable = otherIndexes;
		string otherFilter = "{0} = '{1}' AND {2} = '{3}'";
		object[] otherArgs = new object[4] {"TABLE_OWNER", tableInfo.Owner, "TABLE", tableInfo.Name};
		otherRows = otherTable.Select(string.Format(otherFilter, otherArgs));
		DataTable foreignTable = foreignKeys;
		string foreignFilter = "{0} = '{1}' AND {2} = '{3}'";
		object[] foreignArgs = new object[4] {"FOREIGN_TABLE_OWNER", tableInfo.Owner, "FOREIGN_TABLE", tableInfo.Name};
		foreignKeyRows = foreignTable.Select(string.Format(foreignFilter, foreignArgs));
		if (columnSchema != null && columnSchema.Rows.Count > 0)
		{
			table.Columns = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnList(table);
			foreach (DataRow columnRow in columnSchema.Rows)
			{
				
					// Each cell is checked by type, so DBNull or an unexpected type gives false,
					// an empty name or a size of 0 and never a cast exception.
					value = columnRow["IsKey"];
					isKey = value is bool ? (bool)value : false;
					isUnique = IsUniqueColumn(tableInfo, columnRow, uniqueRows);
					isReadOnly = IsReadOnlyColumn(tableInfo, columnRow, otherRows);
					isForeignKey = IsForeignKeyColumn(tableInfo, columnRow, foreignKeyRows);
					column = new Telremex.Data.VSPEditor.SqlobjectXml.Column();
					value = columnRow["ColumnName"];
					column.Name = value is string ? value.ToString() : string.Empty;
					column.PrimaryKey = isKey;
					column.UniqueKey = isUnique;
					column.ReadOnly = isReadOnly;
					column.ForeignKey = isForeignKey;
					value = columnRow["DataType"];
					// The CLR type is mapped to its default DbType; a cell without a Type gives
					// DbType.Object.
					column.DbType = value is Type ? (DbType)(DbTypeMapper.Instance.GetDefaultDbType((Type)value)) : DbType.Object;
					value = columnRow["ColumnSize"];
					column.Size = value is int ? (int)value : 0;
					table.Columns.Add(column);
				
			}
		}
		if (foreignKeyRows != null && foreignKeyRows.Length > 0)
		{
			table.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationList(table);
			// Rows are grouped by constraint owner and name. For example, a two-column foreign key
			// returns two rows: the first creates the Relation and its target, and both rows add a
			// ColumnPair to it.
			foreach (DataRow relationRow in foreignKeyRows)
			{
				
					value = relationRow["CONSTRAINT_OWNER"];
					owner = value is string ? value.ToString() : string.Empty;
					value = relationRow["CONSTRAINT_NAME"];
					name = value is string ? value.ToString() : string.Empty;
					relation = table.Relations.Find(owner, name);
					if (relation == null)
					{
						relation = new Telremex.Data.VSPEditor.SqlobjectXml.Relation(table, owner, name);
						table.Relations.Add(relation);
						value = relationRow["UNIQUE_TABLE_OWNER"];
						owner = value is string ? value.ToString() : string.Empty;
						value = relationRow["UNIQUE_TABLE"];
						name = value is string ? value.ToString() : string.Empty;
						relation.To = new TableReference(relation, owner, name);
						relation.ColumnPairs = new ColumnPairList(relation);
					}
					value = relationRow["FOREIGN_COLUMN"];
					foreignColumn = value is string ? value.ToString() : string.Empty;
					value = relationRow["UNIQUE_COLUMN"];
					uniqueColumn = value is string ? value.ToString() : string.Empty;
					columnPair = new ColumnPair(relation, uniqueColumn, foreignColumn);
					relation.ColumnPairs.Add(columnPair);
				
			}
		}
	}
}
/// <summary>
/// Builds a Function for each requested function, or for all the provider lists when the list is
/// null or empty, and derives scalar or table return details from its parameters.
/// </summary>
internal static void LoadFunctions(ref Database database, List<Telremex.Data.VSPEditor90.DbProviders.DbObject> functions)
{
	Dictionary<string, Telremex.Data.VSPEditor90.DbProviders.DbObject> allFunctions;
	if (functions == null || functions.Count < 1)
	{
		allFunctions = SqlSchemaProvider.FunctionSchema.GetFunctions(database.ConnectionString, false);
		functions = new List<Telremex.Data.VSPEditor90.DbProviders.DbObject> (allFunctions.Values);
	}
	DbParameter[] parameters = null;
	Function function = null;
	Telremex.Data.VSPEditor.SqlobjectXml.Column column = null;
	Parameter parameter = null;
	ReturnScalarFunction scalarReturn = null;
	ReturnTableFunction tableReturn = null;
	DataTable resultSchema = null;
	bool returnsTable = false;
	object value = null;
	database.Functions = new FunctionList(database);
	
	foreach (Telremex.Data.VSPEditor90.DbProviders.DbObject functionInfo in functions)
	{
		// Reset for each function so that a return detected for one function does not carry over
		// to the next.
		returnsTable = false;
		scalarReturn = null;
		function = new Function(database, functionInfo.Owner, functionInfo.Name);
		database.Functions.Add(function);
		
			parameters = SqlSchemaProvider.FunctionSchema.GetParameters(database.ConnectionString, functionInfo.FullName);
		if (parameters != null && parameters.Length > 0)
		{
			// The parameter list is created only when the provider returns parameters; the return
			// value entry also arrives here, so a function usually has at least one.
			function.Parameters = new Telremex.Data.VSPEditor.SqlobjectXml.FunctionParameterList(function);
			foreach (DbParameter dbParameter in parameters)
			{
				// The RETURN_VALUE entry is not a real parameter. Object type with size 0 marks a
				// table-valued function; any other type or size is kept as the scalar return.
				if ("RETURN_VALUE".Equals(dbParameter.ParameterName))
				{
					if (dbParameter.DbType == DbType.Object && dbParameter.Size == 0)
					{
						returnsTable = true;
					}
					else
					{
						scalarReturn = new ReturnScalarFunction(function);
						scalarReturn.DbType = dbParameter.DbType;
						scalarReturn.Size = dbParameter.Size;
					}
				}
				else
				{
					parameter = new Parameter();
					parameter.Name = dbParameter.ParameterName;
					parameter.DbType = dbParameter.DbType;
					parameter.Size = dbParameter.Size;
					parameter.Direction = dbParameter.Direction;
					function.Parameters.Add(parameter);
				}
			}
		}
		if (returnsTable)
		{
			function.Type = FunctionType.Table;
			
				// The parameter array is passed so that the provider can obtain the result columns
				// of the table-valued function.
				resultSchema = SqlSchemaProvider.FunctionSchema.GetResultSchema(database.ConnectionString, functionInfo.FullName, parameters);
				// When no result columns come back, Type is still Table but no Return is assigned.
				if (resultSchema != null && resultSchema.Rows.Count > 0)
				{
					tableReturn = new ReturnTableFunction(function);
					tableReturn.Columns = new TableFuncColumnList(tableReturn);
					foreach (DataRow row in resultSchema.Rows)
					{
						
							column = new Telremex.Data.VSPEditor.SqlobjectXml.Column();
							value = row["ColumnName"];
							column.Name = value is string ? value.ToString() : string.Empty;
							value = row["DataType"];
							column.DbType = value is Type ? (DbType)(DbTypeMapper.Instance.GetDefaultDbType((Type)value)) : DbType.Object;
							value = row["ColumnSize"];
							column.Size = value is int ? (int)value : 0;
							tableReturn.Columns.Add(column);
						
					}
					function.Return = tableReturn;
				}
		}
		else
		{
			// If no RETURN_VALUE entry was found, scalarReturn is still null here and Return is
			// set to null.
			function.Type = FunctionType.Scalar;
			function.Return = scalarReturn;
		}
	}
}
		}
	}
}
