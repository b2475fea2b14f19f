/*
 * Converts the SQL Server functions of a parsed database into function objects on a data object
 * group. Each function gets an identifier type name, converted parameters and a return
 * description. Scalar functions keep their scalar return. Table-valued functions either get a
 * generated table object added to the group and linked by reference, or keep their return columns
 * inline, depending on createReturnTables.
 */
namespace Telremex.Data.VSPEditor90
{
	using System;

	using Telremex.Data.VSPEditor;
	using OldXml = Telremex.Data.VSPEditor.SqlobjectXml;

	internal static partial class VspUtility
	{
		internal static partial class FunctionImport
		{
			internal static void AddFunctions(ref OldXml.DataObjectGroup group, OldXml.Database database, bool createReturnTables)
			{
				if ((object)group == null) {
					throw new ArgumentNullException("g");
				}
				// A null database or an empty function list returns without touching the group.
				if ((object)database == null || (object)database.Functions == null || database.Functions.Count < 1) {
					return;
				}
				// Databases from any other provider are skipped, leaving the group unchanged.
				if (GetProviderName(database.Provider) != ProviderName.SqlServer) {
					return;
				}

				OldXml.TableObject table = null;
				OldXml.FunctionObject functionObject = null;
				OldXml.ParameterObject parameterObject = null;
				OldXml.ColumnObject columnObject = null;
				OldXml.ReturnTableFunction returnTable = null;
				OldXml.TableFunctionColumns tableColumns = null;
				OldXml.TableFunctionReference tableReference = null;

				// The list is created on first use so that the Find and Add calls below have a
				// list to work on.
				if ((object)group.Functions == null) {
					group.Functions = new OldXml.FunctionObjectList(group);
				}

				foreach (OldXml.Function function in database.Functions) {
					functionObject = new OldXml.FunctionObject(function, false);
					// The function is looked up before being added, so the first function with a
					// given plain name keeps it and later ones fall back to the qualified name.
					if ((object)group.Functions.Find(function.Name) == null) {
						functionObject.TypeName = VspUtility.CodeNames.Builder.ToIdentifier(function.Name);
					} else {
						functionObject.TypeName = VspUtility.CodeNames.Builder.ToIdentifier(function.QualifiedName);
					}
					group.Functions.Add(functionObject);

					// When the source has no parameters, the function object's Parameters is left
					// as the constructor set it.
					if ((object)function.Parameters != null) {
						functionObject.Parameters = new OldXml.FuncParameterObjectList(functionObject);
						foreach (OldXml.Parameter parameter in function.Parameters) {
							parameterObject = new OldXml.ParameterObject(parameter);
							parameterObject.PropertyName = VspUtility.CodeNames.Builder.ToIdentifier(parameter.Name);
							functionObject.Parameters.Add(parameterObject);
						}
					}

					if (function.Type == FunctionType.Scalar) {
						functionObject.Return = new OldXml.ReturnScalarFunctionObject(function.Return as OldXml.ReturnScalarFunction);
					} else {
						returnTable = function.Return as OldXml.ReturnTableFunction;
						// This branch builds a separate table object so the return rows get their
						// own type.
						if (createReturnTables) {
							tableReference = new OldXml.TableFunctionReference(returnTable);
							table = new OldXml.TableObject();
							// For a type name of "GetOrders", the table is named
							// "GetOrdersReturn".
							table.TypeName = string.Format("{0}Return", functionObject.TypeName);
							table.Columns = new OldXml.ColumnObjectList(table);
							foreach (OldXml.Column column in returnTable.Columns) {
								columnObject = new OldXml.ColumnObject();
								columnObject.Name = column.Name;
								columnObject.DbType = column.DbType;
								columnObject.Size = column.Size;
								columnObject.PropertyName = VspUtility.CodeNames.Builder.ToIdentifier(column.Name);
								table.Columns.Add(columnObject);
							}
							if ((object)group.Tables == null) {
								group.Tables = new OldXml.TableObjectList(group);
							}
							group.Tables.Add(table);
							// The reference is pointed at the new table, and the property name is
							// derived from the table's type name.
							tableReference.TableObjectReference = new OldXml.TableObjectReference(tableReference);
							tableReference.TableObjectReference.Target = table;
							tableReference.PropertyName = functionObject.ToPropertyName(table.TypeName);
							functionObject.Return = tableReference;
						} else {
							// Without generated tables, the return columns stay attached to the
							// function itself.
							tableColumns = new OldXml.TableFunctionColumns(returnTable, false);
							tableColumns.Columns = new OldXml.TableFunctionColumnObjectList(tableColumns);
							foreach (OldXml.Column column in returnTable.Columns) {
								columnObject = new OldXml.ColumnObject(column);
								columnObject.PropertyName = VspUtility.CodeNames.Builder.ToIdentifier(column.Name);
								tableColumns.Columns.Add(columnObject);
							}
							functionObject.Return = tableColumns;
						}
					}
				}
			}
		}
	}
}
