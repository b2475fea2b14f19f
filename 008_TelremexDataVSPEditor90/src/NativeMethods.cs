/*
 * Converts the functions of a source database description into function objects on a target
 * DataObjectGroup, but only when the source provider is SqlClient. Each function gets a cleaned
 * type name, a parameter list and a return object chosen by its kind. A table-valued function's
 * columns either become a generated table added to target.Tables and referenced from the return
 * (package sources), or stay as an inline column list on the return. Target lists that are null
 * are created before the first item is added.
 */
using System;

namespace Telremex.Data.VSPEditor90
{
    #region Using Directives

    using Telremex.Data.VSPEditor.SqlobjectXml;
    using Column = Telremex.Data.VSPEditor.SqlobjectXml.Column;
    using FunctionType = Telremex.Data.VSPEditor.SqlobjectXml.FunctionType;
    using Parameter = Telremex.Data.VSPEditor.SqlobjectXml.Parameter;

    #endregion Using Directives

    internal static partial class NativeMethods
    {
        internal static partial class FunctionImport
        {
            #region Public Methods

            /// <summary>
            /// Throws when target is null; a null source, a source without functions, or a
            /// non-SqlClient provider returns without changing target.
            /// </summary>
            internal static void ApplyTableFuncResults(ref DataObjectGroup target, Database source, bool isPackageSource)
            {
                if (target == null)
                {
                    throw new ArgumentNullException("target");
                }
                if ((source == null) || (source.Functions == null) || (source.Functions.Count < 1))
                {
                    return;
                }
                if (Utilities.GetProviderName(source.Provider) != ProviderName.SqlClient)
                {
                    return;
                }
                // Working variables shared by all loop iterations; each is reassigned before it is
                // read.
                TableObject tempTable = null;
                FunctionObject funcObj = null;
                ParameterObject paramObj = null;
                ColumnObject columnObj = null;
                ReturnTableFunction tableFunc = null;
                TableFunctionColumns tableFuncColumn = null;
                TableFunctionReference tableFuncRef = null;
                if (target.Functions == null)
                {
                    target.Functions = new FunctionObjectList(target);
                }
                foreach (Function functionItem in source.Functions)
                {
                    funcObj = new FunctionObject(functionItem, false);
                    // Checked before the Add below, so a function never matches itself; a name
                    // already present, whether added earlier in this loop or before the call,
                    // switches to the full name, e.g. a second "GetOrders" is named from its
                    // FullName instead.
                    if (target.Functions.Find(functionItem.Name) == null)
                    {
                        funcObj.TypeName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(functionItem.Name);
                    }
                    else
                    {
                        funcObj.TypeName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(functionItem.FullName);
                    }
                    // Added before its parameters and return are set; the later assignments change
                    // the object already held by the list.
                    target.Functions.Add(funcObj);
                    // When the source has no parameter list, funcObj.Parameters keeps whatever the
                    // FunctionObject constructor gave it.
                    if (functionItem.Parameters != null)
                    {
                        funcObj.Parameters = new FuncParameterObjectList(funcObj);
                        foreach (Parameter paramItem in functionItem.Parameters)
                        {
                            paramObj = new ParameterObject(paramItem);
                            paramObj.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(paramItem.Name);
                            funcObj.Parameters.Add(paramObj);
                        }
                    }
                    // Any type other than Scalar falls through to the table-valued handling below.
                    if (functionItem.Type == FunctionType.Scalar)
                    {
                        funcObj.Return = new ReturnScalarFunctionObject(functionItem.Return as ReturnScalarFunction);
                        continue;
                    }
                    tableFunc = functionItem.Return as ReturnTableFunction;
                    // Package sources turn the returned columns into a separate table object
                    // instead of an inline column list.
                    if (isPackageSource)
                    {
                        tableFuncRef = new TableFunctionReference(tableFunc);
                        tempTable = new TableObject();
                        // For example, a function with TypeName "GetOrders" produces a table named
                        // "GetOrdersReturn".
                        tempTable.TypeName = string.Format("{0}Return", funcObj.TypeName);
                        tempTable.Columns = new ColumnObjectList(tempTable);
                        foreach (Column columnItem in tableFunc.Columns)
                        {
                            // Only the name, DbType and size are copied here, unlike the other
                            // branch, which builds each ColumnObject from the Column itself.
                            columnObj = new ColumnObject();
                            columnObj.Name = columnItem.Name;
                            columnObj.DbType = columnItem.DbType;
                            columnObj.Size = columnItem.Size;
                            columnObj.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(columnItem.Name);
                            tempTable.Columns.Add(columnObj);
                        }
                        if (target.Tables == null)
                        {
                            target.Tables = new TableObjectList(target);
                        }
                        target.Tables.Add(tempTable);
                        // The reference is owned by tableFuncRef and points at the table just
                        // added to target.Tables.
                        tableFuncRef.TableObjectReference = new TableObjectReference(tableFuncRef);
                        tableFuncRef.TableObjectReference.Table = tempTable;
                        // The property name comes from funcObj.GetUniqueName applied to the
                        // generated table's type name.
                        tableFuncRef.PropertyName = funcObj.GetUniqueName(tempTable.TypeName);
                        funcObj.Return = tableFuncRef;
                        continue;
                    }
                    // Non-package sources keep the columns on the return object and add no table
                    // to target.
                    tableFuncColumn = new TableFunctionColumns(tableFunc, false);
                    tableFuncColumn.Columns = new TableFunctionColumnObjectList(tableFuncColumn);
                    foreach (Column columnItem in tableFunc.Columns)
                    {
                        columnObj = new ColumnObject(columnItem);
                        columnObj.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(columnItem.Name);
                        tableFuncColumn.Columns.Add(columnObj);
                    }
                    funcObj.Return = tableFuncColumn;
                }
            }

            #endregion Public Methods
        }
    }
}
