/*
 * Gives the Oracle client a SQL builder that refuses to build anything: each statement-building
 * call throws OracleSqlObjectException and never writes SQL. One shared Builder is made when the
 * type is first used and stored in Instance. That Builder's statement builder is an
 * UnsupportedStatementBuilder, which the Statement property exposes under its concrete type. Calls
 * that carry no data throw with a fixed message from SqlErrorMessages or OracleErrorMessages.
 * Calls that carry data throw with a message built from their arguments by a helper. The two error
 * callbacks throw too, keeping the caught exception as the inner exception.
 */
namespace Telremex.Data.OracleClient
{
    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.Common.Dml;
    using Telremex.Data.Common.Dml.Conditions;
    using Telremex.Data.OracleClient.Common;
    using Telremex.Data.OracleClient.Functions;
    using Telremex.Data.OracleClient.Functions.Analytic;
    using Oracle.DataAccess.Client;
    using System;
    using System.Data;

    /// <summary>
    /// Holds no instance state: its only member besides the empty constructor is the static
    /// Instance, so creating an OracleUnsupportedSqlBuilder gives access to nothing that Instance
    /// does not already offer.
    /// </summary>
    internal sealed class OracleUnsupportedSqlBuilder
    {
        /// <summary>
        /// Not readonly, so any code in the assembly can replace the shared Builder, and every
        /// later reader of Instance sees the replacement.
        /// </summary>
        internal static OracleUnsupportedSqlBuilder.Builder Instance;

        /// <summary>
        /// Runs once, before the first access to Instance, so readers never see null unless the
        /// field is reassigned later.
        /// </summary>
        static OracleUnsupportedSqlBuilder()
        {
            Instance = new OracleUnsupportedSqlBuilder.Builder();
        }

        public OracleUnsupportedSqlBuilder()
        {
        }

        /// <summary>
        /// Unlike the other builders, its statement builder rejects every construct, so any query
        /// path driven through this Builder fails at its first append.
        /// </summary>
        internal class Builder : SqlBuilders.OracleSqlBuilderBase
        {
            /// <summary>
            /// The as cast yields null, not an exception, when statementBuilder holds some other
            /// type, for example after construction with false if the base assigned something else.
            /// </summary>
            internal OracleUnsupportedSqlBuilder.Builder.UnsupportedStatementBuilder Statement
            {
                get
                {
                    return (object) statementBuilder as OracleUnsupportedSqlBuilder.Builder.UnsupportedStatementBuilder;
                }
            }

            internal Builder() : this(true)
            {
            }

            /// <summary>
            /// The flag goes to the base first; only when it is true does this constructor put an
            /// UnsupportedStatementBuilder in statementBuilder.
            /// </summary>
            internal Builder(bool createStatementBuilder) : base(createStatementBuilder)
            {
                // With false this constructor leaves statementBuilder to whatever the base
                // constructor set, so Statement may then be null.
                if (createStatementBuilder)
                {
                    statementBuilder = new OracleUnsupportedSqlBuilder.Builder.UnsupportedStatementBuilder();
                }
            }

            /// <summary>
            /// Each override below throws before appending, so a caller cannot get a partial SQL
            /// text out of it; the only members that return normally are the constructor and the
            /// private message helper.
            /// </summary>
            internal sealed class UnsupportedStatementBuilder : SqlBuilders.OracleSqlBuilderBase.StatementBuilderBase
            {
                internal override void AppendAnalyticFunction(AnalyticFunction function)
                {
                    // The message is built by an inherited helper from the function itself, so it
                    // can name which function was rejected.
                    throw new OracleSqlObjectException(GetAnalyticFunctionMessage(function));
                }

                internal override void AppendStoredFunction(IStoredFunction function)
                {
                    throw new OracleSqlObjectException(GetStoredFunctionMessage(function));
                }

                internal override void AppendDistinct()
                {
                    // Argument-free clause markers such as DISTINCT use a constant message, since
                    // there is nothing to describe.
                    throw new OracleSqlObjectException(SqlErrorMessages.DistinctNotSupported);
                }

                internal override void AppendComponent(ISqlComponent component, object value)
                {
                    throw new OracleSqlObjectException(GetComponentMessage(component, value));
                }

                /// <summary>
                /// Not an override, so it is reached only through a reference typed as
                /// UnsupportedStatementBuilder, such as the Statement property; the version is
                /// boxed to object so the same message helper as AppendComponent can be used.
                /// </summary>
                internal void AppendVersionedComponent(ISqlComponent component, OracleVersion version)
                {
                    throw new OracleSqlObjectException(GetComponentMessage(component, (object) version));
                }

                internal override void AppendText(string text)
                {
                    throw new OracleSqlObjectException(GetTextMessage(text));
                }

                internal override void AppendGroupBy()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.GroupByNotSupported);
                }

                /// <summary>
                /// This overload and the next come as a pair, one for an entity instance and one
                /// for an entity Type; each passes its own argument to an overload of the message
                /// helper.
                /// </summary>
                internal override void AppendFrom(object entity, RelationTableCollection relations)
                {
                    throw new OracleSqlObjectException(GetFromMessage(entity, relations));
                }

                internal override void AppendFrom(System.Type entityType, RelationTableCollection relations)
                {
                    throw new OracleSqlObjectException(GetFromMessage(entityType, relations));
                }

                internal override void AppendOrderBy()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.OrderByNotSupported);
                }

                internal override void AppendOrderBy(string column)
                {
                    throw new OracleSqlObjectException(GetOrderByMessage(column));
                }

                internal override void AppendTable(System.Type tableType)
                {
                    throw new OracleSqlObjectException(GetTableMessage(tableType));
                }

                internal override void AppendMember(System.Type declaringType, string memberName, System.Type memberType)
                {
                    throw new OracleSqlObjectException(GetMemberMessage(declaringType, memberName, memberType));
                }

                internal override void AppendHaving()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.HavingNotSupported);
                }

                internal override void AppendWhere()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.WhereNotSupported);
                }

                internal override void AppendContainer(ISqlContainer container)
                {
                    throw new OracleSqlObjectException(GetContainerMessage(container));
                }

                internal override void AppendAnd()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.AndNotSupported);
                }

                internal override void AppendOr()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.OrNotSupported);
                }

                /// <summary>
                /// Not an override, and unlike the generic clauses it takes its message from
                /// OracleErrorMessages, because CONNECT BY is specific to Oracle.
                /// </summary>
                internal void AppendConnectBy()
                {
                    throw new OracleSqlObjectException(OracleErrorMessages.ConnectByNotSupported);
                }

                internal override void AppendJoin(string alias, ISelectFrom source)
                {
                    throw new OracleSqlObjectException(GetJoinMessage(alias, source));
                }

                internal override void AppendJoin(string alias, System.Type sourceType)
                {
                    throw new OracleSqlObjectException(GetJoinMessage(alias, sourceType));
                }

                internal override void AppendUnion()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.UnionNotSupported);
                }

                internal override void AppendField(FieldBase field)
                {
                    throw new OracleSqlObjectException(GetFieldMessage(field));
                }

                internal override void AppendField(System.Type fieldType)
                {
                    throw new OracleSqlObjectException(GetFieldMessage(fieldType));
                }

                /// <summary>
                /// Unlike the append methods, this keeps the original exception as the inner
                /// exception, so the cause of the command failure is not lost when the error is
                /// rethrown.
                /// </summary>
                internal override void OnCommandError(System.Exception exception)
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.CommandFailed, exception);
                }

                /// <summary>
                /// Same pattern as OnCommandError, but with the reader-failure message, so the two
                /// failure sources can be told apart.
                /// </summary>
                internal override void OnReaderError(System.Exception exception)
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.ReaderFailed, exception);
                }

                /// <summary>
                /// Not an override; it uses the local helper below rather than an inherited one, so
                /// its message follows the null and empty-name rules shown there.
                /// </summary>
                internal void AppendOracleAnalyticFunction(OracleAnalyticFunction function)
                {
                    throw new OracleSqlObjectException(GetOracleAnalyticFunctionMessage(function));
                }

                internal override void AppendAscending()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.AscendingNotSupported);
                }

                internal override void AppendDescending()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.DescendingNotSupported);
                }

                internal override void AppendSelect()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.SelectNotSupported);
                }

                internal override void AppendTableFunction(TableUserDefinedFunction function)
                {
                    throw new OracleSqlObjectException(GetTableFunctionMessage(function));
                }

                internal override void AppendSelectItem(ISqlComponent component)
                {
                    throw new OracleSqlObjectException(GetSelectItemMessage(component));
                }

                internal override void AppendSelectItem(System.Type itemType)
                {
                    throw new OracleSqlObjectException(GetSelectItemMessage(itemType));
                }

                internal override void AppendInsert()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.InsertNotSupported);
                }

                internal override void AppendCast(object value, System.Type targetType)
                {
                    throw new OracleSqlObjectException(GetCastMessage(value, targetType));
                }

                internal override void AppendCast(System.Type sourceType, System.Type targetType)
                {
                    throw new OracleSqlObjectException(GetCastMessage(sourceType, targetType));
                }

                internal override void AppendAssignment(string name, object value)
                {
                    throw new OracleSqlObjectException(GetAssignmentMessage(name, value));
                }

                internal override void AppendAssignment(string name, System.Type valueType)
                {
                    throw new OracleSqlObjectException(GetAssignmentMessage(name, valueType));
                }

                internal override void AppendCondition(string name, object value)
                {
                    throw new OracleSqlObjectException(GetConditionMessage(name, value));
                }

                internal override void AppendCondition(string name, System.Type valueType)
                {
                    throw new OracleSqlObjectException(GetConditionMessage(name, valueType));
                }

                internal override void AppendComparison(string name, object value)
                {
                    throw new OracleSqlObjectException(GetComparisonMessage(name, value));
                }

                internal override void AppendComparison(string name, System.Type valueType)
                {
                    throw new OracleSqlObjectException(GetComparisonMessage(name, valueType));
                }

                internal override void AppendColumn(string name)
                {
                    throw new OracleSqlObjectException(GetColumnMessage(name));
                }

                internal override void AppendFunctionCall(string name, object argument)
                {
                    throw new OracleSqlObjectException(GetFunctionCallMessage(name, argument));
                }

                internal override void AppendFunctionCall(string name, object[] arguments)
                {
                    throw new OracleSqlObjectException(GetFunctionCallMessage(name, arguments));
                }

                internal override void AppendFunctionCall(string name, System.Type argumentType)
                {
                    throw new OracleSqlObjectException(GetFunctionCallMessage(name, argumentType));
                }

                internal override void AppendSubquery(ISqlComponent component)
                {
                    throw new OracleSqlObjectException(GetSubqueryMessage(component));
                }

                internal override void AppendSubquery(System.Type subqueryType)
                {
                    throw new OracleSqlObjectException(GetSubqueryMessage(subqueryType));
                }

                internal override void AppendUpdate()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.UpdateNotSupported);
                }

                internal override void AppendTop(ISelect select, int rowCount)
                {
                    // Both the select and the row count go into the message, so the error can say
                    // what limit was asked for.
                    throw new OracleSqlObjectException(GetTopMessage(select, rowCount));
                }

                internal override void AppendMapper(ISqlMapper mapper)
                {
                    throw new OracleSqlObjectException(GetMapperMessage(mapper));
                }

                internal override void AppendMapper(System.Type mapperType)
                {
                    throw new OracleSqlObjectException(GetMapperMessage(mapperType));
                }

                internal override void AppendMapperColumns(ISqlMapper mapper)
                {
                    throw new OracleSqlObjectException(GetMapperColumnsMessage(mapper));
                }

                internal override void AppendAnalyticWindow(AnalyticFunction function)
                {
                    throw new OracleSqlObjectException(GetAnalyticWindowMessage(function));
                }

                internal override void AppendDelete()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.DeleteNotSupported);
                }

                internal override void AppendValues()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.ValuesNotSupported);
                }

                internal override void AppendSet()
                {
                    throw new OracleSqlObjectException(SqlErrorMessages.SetNotSupported);
                }

                internal override void AppendParameter(object value, System.Data.ParameterDirection direction)
                {
                    // One overload takes a ParameterDirection and the next an array of enum
                    // options; each passes its pair to a matching message helper.
                    throw new OracleSqlObjectException(GetParameterMessage(value, direction));
                }

                internal override void AppendParameter(object value, System.Enum[] options)
                {
                    throw new OracleSqlObjectException(GetParameterMessage(value, options));
                }

                internal override void AppendContainerItems(ISqlContainer container, ISqlComponent[] components)
                {
                    // The container and its items are both handed to the helper, whether the items
                    // come as components or as types.
                    throw new OracleSqlObjectException(GetContainerItemsMessage(container, components));
                }

                internal override void AppendContainerItems(ISqlContainer container, System.Type[] itemTypes)
                {
                    throw new OracleSqlObjectException(GetContainerItemsMessage(container, itemTypes));
                }

                /// <summary>
                /// Picks the most specific text available: a fixed message for null, else the
                /// function's name, else its type name.
                /// </summary>
                private string GetOracleAnalyticFunctionMessage(OracleAnalyticFunction function)
                {
                    // The cast to object makes this a reference comparison, so an overloaded == on
                    // the function type cannot change the null check.
                    if ((object) function == null)
                    {
                        return OracleErrorMessages.AnalyticFunctionIsNull;
                    }
                    // A null or empty Name would give a blank in the message, so the runtime type
                    // name, formatted by TypeHelper, stands in its place.
                    if (string.IsNullOrEmpty(function.Name))
                    {
                        return string.Format(OracleErrorMessages.AnalyticFunctionNotSupported, Telremex.Utilities.TypeHelper.GetTypeName(((object) function).GetType()));
                    }
                    // Example: a function whose Name is "RANK" yields AnalyticFunctionNotSupported
                    // formatted with "RANK" as its argument.
                    return string.Format(OracleErrorMessages.AnalyticFunctionNotSupported, function.Name);
                }

                /// <summary>
                /// Holds no state, so instances differ only in identity; a Builder constructed with
                /// true creates its own one of these.
                /// </summary>
                public UnsupportedStatementBuilder()
                {
                }
            }
        }
    }
}
