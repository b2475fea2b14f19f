/*
 * Turns MySQL-side error conditions into thrown exceptions through one shared factory object. The
 * static Factory is built once in the static constructor with default sub-objects. Callers reach
 * argument errors through ArgumentErrors, and query, mapping, connection and transaction errors
 * through ObjectErrors. Argument errors become System.ArgumentException and object errors become
 * MySqlObjectException, with the caught exception attached as the inner exception for execution
 * and connection failures. Most message text comes from helpers reached through the base types,
 * while the nested classes add a few MySQL-only helpers that choose between a null message and a
 * message naming the value's runtime type.
 */
using System;
using Telremex.Data;
using Telremex.Data.Common;
using MySql.Data;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql
{
    /// <summary>
    /// Holds only the shared factory; instances carry no state of their own, because the
    /// constructor body is empty and the one field is static.
    /// </summary>
    internal sealed class MySqlExceptions
    {
        /// <summary>
        /// Static and not readonly, so assigning a new factory here changes which one every later
        /// caller reads.
        /// </summary>
        internal static MySqlExceptions.MySqlExceptionFactory Factory;

        /// <summary>
        /// Runs once before Factory is first read, so the field always holds a factory built with
        /// default MySQL sub-objects before any use.
        /// </summary>
        static MySqlExceptions()
        {
            Factory =
                new MySqlExceptions.MySqlExceptionFactory();
        }

        /// <summary>
        /// Parameterless and empty; creating an instance has no effect on Factory.
        /// </summary>
        public MySqlExceptions
            ()
        {
        }

        /// <summary>
        /// Specializes the base factory so that its argument and object sub-objects are the MySQL
        /// subclasses, which adds the MySQL-only throw methods alongside the base overrides.
        /// </summary>
        internal class MySqlExceptionFactory : ExceptionFactories.ExceptionFactory
        {
            /// <summary>
            /// Reads the inherited argumentExceptions field through an as cast, so the result is
            /// null rather than an exception when the field is null or holds an ArgumentExceptions
            /// instance that is not MySqlArgumentExceptions.
            /// </summary>
            internal MySqlExceptionFactory.MySqlArgumentExceptions ArgumentErrors
            {
                get
                {
                    return argumentExceptions as MySqlExceptionFactory.MySqlArgumentExceptions;
                }
            }

            /// <summary>
            /// Uses the same as-cast pattern on objectExceptions; when the result is null, the
            /// MySQL-only members such as ThrowInvalidLimit cannot be reached through this
            /// property.
            /// </summary>
            internal MySqlExceptionFactory.MySqlObjectExceptions ObjectErrors
            {
                get
                {
                    return objectExceptions as MySqlExceptionFactory.MySqlObjectExceptions;
                }
            }

            /// <summary>
            /// This is the path the static Factory uses; it always requests the MySQL defaults.
            /// </summary>
            internal MySqlExceptionFactory() : this(true)
            {
            }

            /// <summary>
            /// The base constructor runs before this body, so with createDefaults true any
            /// sub-objects it assigned are replaced here by the MySQL versions; with false this
            /// body assigns nothing.
            /// </summary>
            internal MySqlExceptionFactory(bool createDefaults) : base(createDefaults)
            {
                if (createDefaults)
                {
                    // Both fields are assigned together, so after default construction both typed
                    // properties return non-null.
                    argumentExceptions = new MySqlExceptionFactory.MySqlArgumentExceptions();
                    objectExceptions = new MySqlExceptionFactory.MySqlObjectExceptions();
                }
            }

            /// <summary>
            /// Argument errors here throw the standard ArgumentException rather than a MySQL
            /// exception type, so handlers catching ArgumentException receive them.
            /// </summary>
            internal sealed class MySqlArgumentExceptions
                : ExceptionFactories.ExceptionFactory.ArgumentExceptions
            {
                /// <summary>
                /// Never returns normally. paramName becomes ArgumentException.ParamName, and the
                /// message depends only on whether value is null and on its runtime type, not on
                /// its contents. Example: for 3.5 the runtime type is Double, so the message is
                /// UnsupportedValueType filled with the formatted name of System.Double.
                /// </summary>
                internal void ThrowInvalidValue(string paramName,
                    object value)
                {
                    throw new System.ArgumentException(GetInvalidValueMessage(value), paramName);
                }

                private string GetInvalidValueMessage(object value)
                {
                    // Null has no runtime type to report, so a fixed message is returned instead
                    // of a formatted one.
                    if (value == null)
                    {
                        return
                            MySqlMessages.UnsupportedNullValue;
                    }
                    return
                        string.Format(MySqlMessages.UnsupportedValueType,
                            Telremex.Reflection.TypeNameFormatter.Format(
                                value.GetType()));
                }

                /// <summary>
                /// Parameterless so that MySqlExceptionFactory can create it with new when defaults
                /// are requested.
                /// </summary>
                public MySqlArgumentExceptions
                    ()
                {
                }
            }

            /// <summary>
            /// Every throwing member here raises MySqlObjectException, so failures from this
            /// provider arrive as one exception type. Members without override are MySQL-only and
            /// are callable only through a reference typed as this subclass, such as the one
            /// ObjectErrors returns.
            /// </summary>
            internal sealed class MySqlObjectExceptions
                : ExceptionFactories.ExceptionFactory.ObjectExceptions
            {
                internal override void ThrowAnalyticFunctionNotSupported(Telremex.Data.Common.AnalyticFunction function)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetAnalyticFunctionNotSupportedMessage(function));
                }

                internal override void ThrowFullJoinNotSupported()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.FullJoinNotSupported);
                }

                /// <summary>
                /// Takes the version as object so it can override the base signature; passing a
                /// MySqlVersion-typed argument on a reference of this subclass type binds to the
                /// more specific overload below instead.
                /// </summary>
                internal override void ThrowComponentNotSupported(ISqlComponent component, object version)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetComponentNotSupportedMessage(component, version));
                }

                /// <summary>
                /// Not an override, so a call made through a base-typed reference binds to the
                /// object overload above even when a MySqlVersion is passed.
                /// </summary>
                internal void ThrowComponentNotSupported(ISqlComponent component, MySqlVersion version)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetComponentNotSupportedMessage(component, version));
                }

                internal override void ThrowInvalidIdentifier(string name)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidIdentifierMessage(name));
                }

                internal override void ThrowMissingTable()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingTable);
                }

                /// <summary>
                /// This pair, like several below, accepts either an instance or only its Type, so a
                /// failing source can be reported without an instance; each overload forwards to
                /// the matching message-helper overload.
                /// </summary>
                internal override void ThrowRelationNotFound(object source, Telremex.Data.Common.RelationTableCollection relations)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetRelationNotFoundMessage(source, relations));
                }

                internal override void ThrowRelationNotFound(System.Type sourceType, Telremex.Data.Common.RelationTableCollection relations)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetRelationNotFoundMessage(sourceType, relations));
                }

                internal override void ThrowMissingColumn()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingColumn);
                }

                internal override void ThrowMissingColumn(string name)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetMissingColumnMessage(name));
                }

                internal override void ThrowTypeNotMapped(System.Type type)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetTypeNotMappedMessage(type));
                }

                /// <summary>
                /// The parameterless Empty and Missing methods use fixed ErrorMessages text, so
                /// their messages carry no detail about the statement involved.
                /// </summary>
                internal override void ThrowEmptySelect()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.EmptySelect);
                }

                internal override void ThrowEmptyUpdate()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.EmptyUpdate);
                }

                internal override void ThrowInvalidContainer(ISqlContainer container)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidContainerMessage(container));
                }

                internal override void ThrowEmptyInsert()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.EmptyInsert);
                }

                internal override void ThrowEmptyDelete()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.EmptyDelete);
                }

                internal override void ThrowPropertyTypeMismatch(System.Type type, string propertyName, System.Type expectedType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetPropertyTypeMismatchMessage(type, propertyName, expectedType));
                }

                internal override void ThrowAliasNotFound(string alias, ISelectFrom from)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetAliasNotFoundMessage(alias, from));
                }

                internal override void ThrowAliasNotFound(string alias, System.Type type)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetAliasNotFoundMessage(alias, type));
                }

                internal override void ThrowMissingPrimaryKey()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingPrimaryKey);
                }

                internal override void ThrowInvalidField(FieldBase field)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidFieldMessage(field));
                }

                internal override void ThrowInvalidField(System.Type type)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidFieldMessage(type));
                }

                /// <summary>
                /// Wraps the caught exception as InnerException, so the original error and its
                /// stack trace remain available; the message is always the fixed ExecutionFailed
                /// text.
                /// </summary>
                internal override void ThrowExecutionFailed(System.Exception exception)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.ExecutionFailed, exception);
                }

                /// <summary>
                /// Uses the same wrapping as ThrowExecutionFailed, with the fixed ConnectionFailed
                /// text.
                /// </summary>
                internal override void ThrowConnectionFailed(System.Exception exception)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.ConnectionFailed, exception);
                }

                internal override void ThrowTransactionNotStarted()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.TransactionNotStarted);
                }

                internal override void ThrowTransactionAlreadyStarted()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.TransactionAlreadyStarted);
                }

                internal override void ThrowConnectionClosed()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.ConnectionClosed);
                }

                internal override void ThrowTableFunctionNotSupported(Telremex.Data.Common.TableUserDefinedFunction function)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetTableFunctionNotSupportedMessage(function));
                }

                /// <summary>
                /// MySQL-only; the message identifies the procedure by its runtime type alone,
                /// through GetStoredProcedureNotSupportedMessage below.
                /// </summary>
                internal void ThrowStoredProcedureNotSupported(Telremex.Data.MySql.Procedures.MySqlUserDefinedStoredProcedure procedure)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetStoredProcedureNotSupportedMessage(procedure));
                }

                internal override void ThrowUnsupportedComponent(ISqlComponent component)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetUnsupportedComponentMessage(component));
                }

                internal override void ThrowUnsupportedComponent(System.Type type)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetUnsupportedComponentMessage(type));
                }

                internal override void ThrowMissingWhereClause()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingWhereClause);
                }

                internal override void ThrowInvalidConversion(object value, System.Type targetType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidConversionMessage(value, targetType));
                }

                internal override void ThrowInvalidConversion(System.Type sourceType, System.Type targetType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidConversionMessage(sourceType, targetType));
                }

                internal override void ThrowParameterNotFound(string name, object source)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetParameterNotFoundMessage(name, source));
                }

                internal override void ThrowParameterNotFound(string name, System.Type sourceType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetParameterNotFoundMessage(name, sourceType));
                }

                internal override void ThrowDuplicateParameter(string name, object source)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetDuplicateParameterMessage(name, source));
                }

                internal override void ThrowDuplicateParameter(string name, System.Type sourceType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetDuplicateParameterMessage(name, sourceType));
                }

                internal override void ThrowPropertyNotFound(string name, object source)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetPropertyNotFoundMessage(name, source));
                }

                internal override void ThrowPropertyNotFound(string name, System.Type sourceType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetPropertyNotFoundMessage(name, sourceType));
                }

                internal override void ThrowInvalidSqlText(string sql)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidSqlTextMessage(sql));
                }

                internal override void ThrowMethodNotFound(string name, object source)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetMethodNotFoundMessage(name, source));
                }

                internal override void ThrowMethodNotFound(string name, object[] arguments)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetMethodNotFoundMessage(name, arguments));
                }

                internal override void ThrowMethodNotFound(string name, System.Type sourceType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetMethodNotFoundMessage(name, sourceType));
                }

                internal override void ThrowInvalidExpression(ISqlComponent component)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidExpressionMessage(component));
                }

                internal override void ThrowInvalidExpression(System.Type type)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidExpressionMessage(type));
                }

                /// <summary>
                /// MySQL-only; limit is the value received where a MySqlLimit was expected, and the
                /// message separates a null limit from a limit of the wrong type.
                /// </summary>
                internal void ThrowInvalidLimit(object limit)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidLimitMessage(limit));
                }

                internal override void ThrowMissingOrderBy()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingOrderBy);
                }

                /// <summary>
                /// Splits null from runtime type in the same way as ThrowInvalidValue on the
                /// argument path, but throws MySqlObjectException with no parameter name instead of
                /// ArgumentException.
                /// </summary>
                internal void ThrowUnsupportedValue(object value)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetUnsupportedValueMessage(value));
                }

                /// <summary>
                /// Mirrors ThrowUnsupportedValue, using the option-specific null and type messages.
                /// </summary>
                internal void ThrowUnsupportedOption(object option)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetUnsupportedOptionMessage(option));
                }

                internal override void ThrowInvalidColumnIndex(ISelect select, int index)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidColumnIndexMessage(select, index));
                }

                internal override void ThrowInvalidMapper(ISqlMapper mapper)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidMapperMessage(mapper));
                }

                internal override void ThrowInvalidMapper(System.Type mapperType)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidMapperMessage(mapperType));
                }

                internal override void ThrowMapperNotInitialized(ISqlMapper mapper)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetMapperNotInitializedMessage(mapper));
                }

                internal override void ThrowInvalidAnalyticFunction(Telremex.Data.Common.AnalyticFunction function)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidAnalyticFunctionMessage(function));
                }

                internal override void ThrowMissingGroupBy()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingGroupBy);
                }

                internal override void ThrowProviderNotSupported(ProviderName provider)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetProviderNotSupportedMessage(provider));
                }

                internal override void ThrowProviderNotRegistered(ProviderName provider)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetProviderNotRegisteredMessage(provider));
                }

                internal override void ThrowProviderMismatch(ProviderName provider)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetProviderMismatchMessage(provider));
                }

                internal override void ThrowMissingConnectionString()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingConnectionString);
                }

                internal override void ThrowMissingProvider()
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(ErrorMessages.MissingProvider);
                }

                internal override void ThrowInvalidParameterDirection(object parameter, System.Data.ParameterDirection direction)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidParameterDirectionMessage(parameter, direction));
                }

                /// <summary>
                /// The array holds System.Enum elements, so values of any enum type can be passed,
                /// not only ParameterDirection.
                /// </summary>
                internal override void ThrowInvalidParameterDirection(object parameter, System.Enum[] directions)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidParameterDirectionMessage(parameter, directions));
                }

                /// <summary>
                /// Like the overload pairs above, accepts either the child components themselves or
                /// only their types.
                /// </summary>
                internal override void ThrowInvalidChildren(ISqlContainer container, ISqlComponent[] children)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidChildrenMessage(container, children));
                }

                internal override void ThrowInvalidChildren(ISqlContainer container, System.Type[] childTypes)
                {
                    throw new Telremex.Data.MySql.Common.MySqlObjectException(GetInvalidChildrenMessage(container, childTypes));
                }

                /// <summary>
                /// Formats the runtime type of the instance rather than the declared parameter
                /// type, so a subclass of MySqlUserDefinedStoredProcedure is reported under its own
                /// name.
                /// </summary>
                private string GetStoredProcedureNotSupportedMessage(Telremex.Data.MySql.Procedures.
                    MySqlUserDefinedStoredProcedure procedure)
                {
                    return
                        string.Format(MySqlMessages.StoredProcedureNotSupported,
                            Telremex.Reflection.TypeNameFormatter.Format(procedure
                            .GetType()));
                }

                /// <summary>
                /// Both branches name MySqlLimit as the expected type. Example: an int 10 gives
                /// LimitTypeMismatch, with the formatted Int32 name first and the MySqlLimit name
                /// second; null gives LimitNull with only the MySqlLimit name.
                /// </summary>
                private string GetInvalidLimitMessage(object limit)
                {
                    // A null limit has no type to compare against, so only the expected type goes
                    // into the message.
                    if (limit == null)
                    {
                        return
                            string.Format(MySqlMessages.LimitNull,
                                Telremex.Reflection.TypeNameFormatter.Format(
                                    typeof(Telremex.Data.MySql.Options.MySqlLimit)));
                    }
                    return
                        string.Format(MySqlMessages.LimitTypeMismatch,
                                Telremex.Reflection.TypeNameFormatter.Format(
                                limit
                                    .GetType()),
                            Telremex.Reflection.TypeNameFormatter.Format(
                                typeof(Telremex.Data.MySql.Options.MySqlLimit)));
                }

                /// <summary>
                /// Builds the message for ThrowUnsupportedValue. Private members of the sibling
                /// MySqlArgumentExceptions are not accessible here, so this class keeps its own
                /// copy of the same null-versus-type logic as GetInvalidValueMessage.
                /// </summary>
                private string GetUnsupportedValueMessage(object value)
                {
                    if (value == null)
                    {
                        return
                            MySqlMessages.UnsupportedNullValue;
                    }
                    return
                        string.Format(MySqlMessages.UnsupportedValueType,
                            Telremex.Reflection.TypeNameFormatter.Format(
                                value
                                    .GetType()));
                }

                /// <summary>
                /// Has the same shape as GetUnsupportedValueMessage: null maps to
                /// UnsupportedNullOption, and any other option maps to UnsupportedOptionType filled
                /// with its formatted runtime type.
                /// </summary>
                private string GetUnsupportedOptionMessage(object option)
                {
                    if (option == null)
                    {
                        return
                            MySqlMessages.UnsupportedNullOption;
                    }
                    return
                        string.Format(MySqlMessages.UnsupportedOptionType,
                            Telremex.Reflection.TypeNameFormatter.Format(
                                option.GetType()));
                }

                /// <summary>
                /// Parameterless so that MySqlExceptionFactory can create it with new when defaults
                /// are requested.
                /// </summary>
                public MySqlObjectExceptions
                    ()
                {
                }
            }
        }
    }
}
