/*
 * Builds the editor's in-memory model of stored procedures and functions for a Database from lists
 * of database objects. For each object it queries schema helpers through the database connection
 * string for parameters and, for procedures only, result-set columns. Both loaders create the
 * Database's collection if absent and add one model object per input entry, in input order.
 * Parameter lists are attached only when the schema call returns parameters. Each loader can then
 * pass the same input list to a grouping helper, which runs only after every object has been
 * added.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;

using Telremex.Data.Common;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90
{
    internal static partial class SqlObjectBuilder
    {
        internal static partial class DbObjectLoader
        {
            /// <summary>
            /// 生成数据库存储过程对象代码
            /// </summary>
            /// <param name="Database">数据库对象</param>
            /// <param name="ProcedureList">存储过程列表</param>
            /// <param name="fName">数据访问分组</param>
            /// <param name="addToGroup">是否将存储过程加入数据访问分组</param>
            /// <param name="fg">加入分组时使用的标记</param>
            internal static void LoadProcedures(
                ref Database Database,
                List<DbProviders.DbObject> ProcedureList,
                DataObjectGroup fName,
                bool addToGroup,
                bool fg)
            {
                // A null or empty list returns at once, leaving Database unchanged and skipping
                // grouping even when addToGroup is true.
                if (ProcedureList == null || ProcedureList.Count < 1)
                    return;

                // These working variables are reused across iterations, and each is reassigned
                // before it is read inside the loop.
                DbParameter[] dbParameters = null;
                List<DataTable> dataTables = null;

                Procedure oProc = null;
                Column oCol = null;
                VSPEditor.SqlobjectXml.Parameter oParam = null;
                TableProcedure oTable = null;

                object o = null;
                // The collection is created only when absent, so a second call on the same
                // Database appends to the existing collection rather than replacing it.
                if (Database.Procedures == null)
                    Database.Procedures = new ProcedureList(Database);
                foreach (DbProviders.DbObject pi in ProcedureList)
                {
                    // 构造Procedure对象
                    oProc = new Procedure(Database, pi.Name, pi.Owner);
                    Database.Procedures.Add(oProc);

                    // The lookup uses the qualified name, while the Procedure model is built from
                    // Name and Owner separately.
                    dbParameters = DbProviders.SchemaHelper.ProcedureSchema.GetParameters(Database.ConnectionString, pi.QualifiedName);
                    if (dbParameters != null && dbParameters.Length > 0)
                    {
                        // 构造Parameters
                        oProc.Parameters = new ProcedureParameterList(oProc);
                        // This list is created only when at least one parameter comes back, so a
                        // parameterless procedure keeps Parameters unset.
                        foreach (DbParameter dp in dbParameters)
                        {
                            oParam = new VSPEditor.SqlobjectXml.Parameter();
                            // Replace strips every '@' in the name, not only a leading one: "@id"
                            // becomes "id".
                            oParam.Name = dp.ParameterName.Replace("@", "");
                            oParam.DbType = dp.DbType;
                            oParam.Size = dp.Size;
                            oParam.Direction = dp.Direction;
                            oProc.Parameters.Add(oParam);
                        }  
                    }

                    // dbParameters here is the current procedure's result from the parameter
                    // lookup, possibly null, and is handed to the result-table lookup.
                    dataTables = DbProviders.SchemaHelper.ProcedureSchema.GetResultTables(Database.ConnectionString, pi.QualifiedName, dbParameters);
                    if (dataTables != null && dataTables.Count > 0)
                    {
                        // 构造Results
                        oProc.Results = new ProcedureResults(oProc);
                        oProc.Results.Tables = new TableProcedureList(oProc.Results);
                        foreach (DataTable dt in dataTables)
                        {
                            // One TableProcedure is added per returned DataTable, in the order
                            // returned, even if every row is later skipped and its column list
                            // stays empty.
                            oTable = new TableProcedure();
                            oTable.Columns = new TableProcColumnList(oTable);
                            oProc.Results.Tables.Add(oTable);

                            // Each row describes one result column through its IsHidden,
                            // ColumnName, DataType and ColumnSize fields.
                            foreach (DataRow dr in dt.Rows)
                            {
                                o = dr["IsHidden"];
                                // Only a boolean true skips the column; DBNull or any non-bool
                                // value counts as visible.
                                if (o is bool && (bool)o)
                                    continue;

                                oCol = new Column();
                                o = dr["ColumnName"];
                                // A non-string value such as DBNull gives an empty column name.
                                oCol.Name = o is string ? o.ToString() : string.Empty;
                                o = dr["DataType"];
                                // A CLR type is mapped through the mapper; for example, a row
                                // whose DataType is DBNull yields DbType.Object.
                                oCol.DbType = o is Type ? DbTypeMapper.Instance.GetDefaultDbType((Type)o) : DbType.Object;
                                o = dr["ColumnSize"];
                                // A non-int size such as DBNull becomes 0.
                                oCol.Size = o is int ? (int)o : 0;
                                oTable.Columns.Add(oCol);
                            }
                        }
                    } // end if (dataTables != null && dataTables.Count > 0)
                } // end foreach

                // Grouping runs after the loop, using the full input list and the fg flag.
                if (addToGroup)
                    AddProceduresToGroup(ref fName, Database, ProcedureList, fg);
            }

            /// <summary>
            /// 生成数据库函数对象代码
            /// </summary>
            /// <param name="Database">数据库对象</param>
            /// <param name="FunctionList">函数列表</param>
            /// <param name="fName">数据访问分组</param>
            /// <param name="addToGroup">是否将函数加入数据访问分组</param>
            /// <param name="fg">加入分组时使用的标记</param>
            internal static void LoadFunctions(
                ref Database Database,
                List<DbProviders.DbObject> FunctionList, 
                DataObjectGroup fName,
                bool addToGroup,
                bool fg)
            {
                // Same early return as for procedures, so grouping is skipped on empty input.
                if (FunctionList == null || FunctionList.Count < 1)
                    return;

                DbParameter[] dbParameters = null;

                Function oFunc = null;
                VSPEditor.SqlobjectXml.Parameter oParam = null;
                ReturnScalarFunction rsFunc = null;

                if (Database.Functions == null)
                    Database.Functions = new FunctionList(Database);
                foreach (DbProviders.DbObject fi in FunctionList)
                {
                    // The reset ensures a function without a return-value parameter gets a null
                    // Return, not the previous function's.
                    rsFunc = null;

                    // 构造Function对象
                    oFunc = new Function(Database, fi.Name, fi.Owner);
                    Database.Functions.Add(oFunc);
                    
                    dbParameters = DbProviders.SchemaHelper.FunctionSchema.GetParameters(Database.ConnectionString, fi.QualifiedName);
                    if (dbParameters != null && dbParameters.Length > 0)
                    {
                        // 构造Parameters
                        oFunc.Parameters = new FunctionParameterList(oFunc);
                        // Parameters is created whenever the schema returns anything, so a
                        // function whose only entry is the return value ends with an empty list.
                        foreach (DbParameter dp in dbParameters)
                        {
                            // The return value is recognised by an exact, case-sensitive match on
                            // "RETURN_VALUE" or "@RETURN_VALUE" and becomes the scalar return
                            // description instead of a parameter; if several match, the last one
                            // wins.
                            if ("RETURN_VALUE".Equals(dp.ParameterName) ||
                                String.Format("@{0}", "RETURN_VALUE").Equals(dp.ParameterName))
                            {
                                rsFunc = new ReturnScalarFunction(oFunc);
                                rsFunc.DbType = dp.DbType;
                                rsFunc.Size = dp.Size;
                            }
                            else
                            {
                                oParam = new VSPEditor.SqlobjectXml.Parameter();
                                oParam.Name = dp.ParameterName.Replace("@", "");
                                oParam.DbType = dp.DbType;
                                oParam.Size = dp.Size;
                                oParam.Direction = dp.Direction;
                                oFunc.Parameters.Add(oParam);
                            }
                        }
                    }
                    
                    // Every loaded function is marked Scalar, whether or not a return value was
                    // found.
                    oFunc.Type = FunctionType.Scalar;
                    oFunc.Return = rsFunc;
                }

                // As with procedures, grouping happens once after all functions are added.
                if (addToGroup)
                    AddFunctionsToGroup(ref fName, Database, FunctionList, fg);
            }
        }
    }
}
