/*
 * Describes the table that a table-valued function returns. Its SQL text is only its alias name,
 * which it registers with the owning function; the function then places that text after "AS" when
 * it builds its own SQL. InitColumnSchema fills the column schema from the single return-table
 * field of the data schema. It registers the table object with the function through AddReturnType,
 * and it initializes the table object's data schema once if a column field is still null. The data
 * schema validation step does nothing for this table.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Attributes;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Expressions;
using Telremex.Data.SqlClient.Relations;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.User
{
    public partial class SqlTableUserDefinedFunction
    {
        protected class SelectTable : SqlSelectTable
        {
            /// <summary>
            /// Gets the function that holds the table.
            /// </summary>
            internal SqlTableUserDefinedFunction SelfReference
            {
                get
                {
                    return GetSqlContainer() as SqlTableUserDefinedFunction;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SelectTable"/> class.
            /// </summary>
            /// <param name="dataSchema">The data schema data entity of the table.</param>
            /// <param name="container">The data container.</param>
            public SelectTable(object dataSchema, ISqlContainer container)
                : base(dataSchema, container)
            {
            }

            /// <summary>
            /// Builds the SQL text in the table.
            /// </summary>
            /// <returns>True in success otherwise,false.</returns>
            protected override bool ComponentSqlBuilder()
            {
                bool result = false;

                // When nothing has changed, the method reports success without rebuilding or
                // registering again, relying on the text registered by the last build.
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    // Clearing first keeps repeated builds from appending the alias a second time.
                    sqlBuilder.Clear();
                    sqlBuilder.Add(AliasName);

                    if (container != null)
                    {
                        // The owning function's RegisterSql stores this text as
                        // m_SelectData.SqlText, which ComponentSqlBuilder writes after "AS".
                        container.RegisterSql(this, sqlBuilder.ToString());
                    }
                    result = true;
                    // Changed is cleared only after the text has been registered.
                    Changed = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
            /// <summary>
            /// Performs the initialization for the field column schema collection.
            /// </summary>
            protected override void InitColumnSchema()
            {
                base.InitColumnSchema();
                SqlSelectColumnSchema columns = GetColumnSchema() as SqlSelectColumnSchema;
                Dictionary<string, ReturnTableFieldInfo> fields =
                    GetDataFactory().FunctionFactory.GetReturnTableFieldInfos(DataSchema);
                Dictionary<string, ColumnFieldInfo> columnFields = null;
                Column column = null;
                object tableObject = null;
                bool predicate = false;
                // Counts data schema re-initializations, and at most one is allowed before a null
                // column field is treated as invalid.
                int index = 0; // Invalid table referred column fields

                // Columns are taken from the return-table field only when the base initialization
                // left the schema empty. If the schema already has columns and return-table fields
                // also exist, the return is invalid.
                if (columns.Count <= 0)
                {
                    // Exactly one return-table field is required. Zero fields or two or more fail
                    // with ThrowInvalidReturn.
                    if (fields.Count == 1)
                    {
                        foreach (ReturnTableFieldInfo field in fields.Values)
                        {
                            tableObject = field.FieldInfo.GetValue(DataSchema);

                            if (SelfReference != null)
                            {
                                // Records the table object so that it can be aliased in the
                                // container's select tables under this data schema.
                                SelfReference.AddReturnType(DataSchema, tableObject);
                            }

                            // The field value must be a valid table type; otherwise an
                            // attribute-not-applied error is raised for the field.
                            if (GetDataFactory().TableFactory.IsValidType(tableObject))
                            {
                                do
                                {
                                    predicate = false;
                                    columnFields =
                                        GetDataFactory().TableFactory.GetColumnFieldInfos(tableObject);

                                    foreach (ColumnFieldInfo columnField in columnFields.Values)
                                    {
                                        column = columnField.FieldInfo.GetValue(tableObject) as Column;

                                        if (column != null)
                                        {
                                            columns.Add(column);
                                        }
                                        else
                                        {
                                            // Example: suppose the second column field reads as
                                            // null on the first pass. InitDataSchema runs, index
                                            // becomes 1, and the loop starts over with fresh field
                                            // infos. If a field is still null on that pass,
                                            // ThrowInvalidColumn is raised.
                                            if (index < 1)
                                            {
                                                GetDataFactory().TableFactory.InitDataSchema(tableObject);
                                                predicate = true;
                                                index++;
                                                // Drops the columns added before the null field, so
                                                // the retry pass does not add them twice.
                                                columns.Clear();
                                                break;
                                            }
                                            ExceptionHelper.ThrowInvalidColumn("field", field.FieldInfo.Name);
                                        }
                                    }
                                }
                                while (predicate);
                            }
                            else
                            {
                                ExceptionHelper.ThrowAttributeNotApplied(typeof(ReturnTableAttribute), field.Name, typeof(TableAttribute));
                            }
                        }
                    }
                    else
                    {
                        SqlTableUserDefinedFunction function =
                            GetSqlContainer() as SqlTableUserDefinedFunction;
                        ExceptionHelper.ThrowInvalidReturn();
                    }
                }
                else if (fields.Count > 0)
                {
                    SqlTableUserDefinedFunction function =
                        GetSqlContainer() as SqlTableUserDefinedFunction;
                    ExceptionHelper.ThrowInvalidReturn();
                }
            }
            /// <summary>
            /// Validations the data schema object.
            /// </summary>
            protected override void ValidationDataSchema()
            {
                // Replaces the base validation with an empty body, so no check of the data schema
                // runs for this table.
                return;
            }
        }
    }
}
