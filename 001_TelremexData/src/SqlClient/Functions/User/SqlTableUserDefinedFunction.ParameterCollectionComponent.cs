/*
 * Holds the input parameters of a table-valued function and turns each one into an expression
 * component for the function's call SQL. A parameter whose value is a Column is resolved through
 * the select tables of the container that holds the owning function (reached via SelfReference),
 * and becomes a column expression bound to the matching select expression or table. A value that
 * is already a SqlColumnExpressionComponent is added to the container as it stands. Null
 * parameters and every other value are built by the base collection.
 */
using System.Data;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Expressions;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions.User
{
    public partial class SqlTableUserDefinedFunction
    {
        protected class ParameterCollectionComponent : SqlParameterCollectionComponent
        {
            /// <summary>
            /// Gets the function that holds the collection.
            /// </summary>
            internal SqlTableUserDefinedFunction SelfReference
            {
                get
                {
                    // Yields null when the container is not a SqlTableUserDefinedFunction, and
                    // CreateExpressionComponent then returns no expression for Column values.
                    return GetSqlContainer() as SqlTableUserDefinedFunction;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ParameterCollectionComponent"/> class.
            /// </summary>
            /// <param name="container">The data container.</param>
            public ParameterCollectionComponent(ISqlContainer container)
                : base(true, container)
            {
            }

            /// <summary>
            /// Adds a command parameter to the collection.
            /// </summary>
            /// <param name="item">The given command parameter.</param>
            public override void Add(Parameter item)
            {
                // Output, InputOutput and ReturnValue parameters are rejected before base.Add, so
                // the collection holds only input parameters.
                if (item.ParameterDirection != ParameterDirection.Input)
                {
                    ExceptionHelper.ThrowArgumentOutOfRange("item", ParameterDirection.Input);
                }
                base.Add(item);
            }

            /// <summary>
            /// Constructs an expression component in container
            /// from the command parameter that is given.
            /// </summary>
            /// <param name="container">The data container.</param>
            /// <param name="param">The given command parameter.</param>
            /// <returns>The expression component.</returns>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
            {
                if (param != null)
                {
                    if (param.Value is Column)
                    {
                        SqlTableUserDefinedFunction udf = SelfReference;

                        // Returns null rather than falling back to the base, so a Column value
                        // with no resolvable select tables produces no expression component.
                        if (udf == null || udf.SelectTables == null)
                        {
                            return null;
                        }
                        Column column = param.Value as Column;

                        if (udf.IsLatestSqlClient)
                        {
                            ExceptionHelper.ThrowInvalidColumn("column", column.Name);
                        }
                        else
                        {
                            // The column's DataSchema is the key into the container's select
                            // tables, and the entry found picks the constructor overload used for
                            // the column expression.
                            ISqlComponent source = udf.SelectTables[column.DataSchema];
                            if (source is SelectExpression)
                            {
                                return new SqlColumnExpressionComponent(source as SelectExpression,
                                    column, this);
                            }
                            else if (source is TableComponent)
                            {
                                return new SqlColumnExpressionComponent(source as TableComponent,
                                    column, this);
                            }
                            // Reached only when the entry is neither a SelectExpression nor a
                            // TableComponent.
                            ExceptionHelper.ThrowColumnNotFound(column.Name);
                        }
                    }
                    else if (param.Value is SqlColumnExpressionComponent)
                    {
                        // The existing expression is attached to the container and returned
                        // itself, not wrapped in a new component.
                        container.Add(param.Value as ISqlComponent);
                        return param.Value as ISqlComponent;
                    }
                }
                return base.CreateExpressionComponent(container, param);
            }
        }
    }
}
