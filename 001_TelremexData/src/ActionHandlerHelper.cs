using System;

using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data
{
    /// <summary>
    /// Various actions' helper
    /// </summary>
    internal sealed partial class ActionHandlerHelper
    {
        #region Internal class
        /// <summary>
        /// Internal error actions handler
        /// </summary>
        internal partial class ErrorActionHandler : Telremex.Diagnostics.MessageProvider
        {
            /// <summary>
            /// Builds the messages of argument and component errors
            /// </summary>
            internal partial class ErrorMessageProvider
            {
                #region Virtual method
                /// <summary>
                /// Gets the message of an argument that requires another type
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <param name="type">Expected type</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetArgumentTypeMessage(string argument, System.Type type)
                {
                    // Unlike GetExpectedArgumentMessage(string, Type), this uses the
                    // ArgumentTypeExpected text, which states that a type was required.
                    return string.Format(ErrorResources.ArgumentTypeExpected, argument,
                        Telremex.Diagnostics.MessageProvider.FormatValue(type));
                }

                /// <summary>
                /// Gets the message of unsupported argument error
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <param name="value">Argument value</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedArgumentMessage(string argument, object value)
                {
                    // A null value has no runtime type to report, so it gets the null message
                    // instead of the type message, and GetType is never called on null.
                    if (value == null)
                    {
                        return string.Format(ErrorResources.ArgumentNull, argument);
                    }
                    // The runtime type of the value is reported here, not the declared type of the
                    // argument.
                    return string.Format(ErrorResources.ArgumentTypeUnsupported, argument,
                        Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()));
                }

                /// <summary>
                /// Gets the message of unsupported argument error
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <param name="type">Argument type</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedArgumentMessage(string argument, System.Type type)
                {
                    // This reports a type directly, without a value, so there is no null branch
                    // and the type is passed to GetTypeName as given.
                    return string.Format(ErrorResources.ArgumentTypeUnsupported, argument,
                        Telremex.Diagnostics.MessageProvider.FormatValue(type));
                }

                /// <summary>
                /// Gets the message of invalid argument error
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetInvalidArgumentMessage(string argument)
                {
                    return string.Format(ErrorResources.ArgumentInvalid, argument);
                }

                /// <summary>
                /// Gets the message of an argument that expects a value
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <param name="value">Expected value</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetExpectedArgumentMessage(string argument, object value)
                {
                    // Unlike the Type and Enum[] overloads, the single expected value goes through
                    // FormatValue, so it is rendered as a value rather than as a type name.
                    return string.Format(ErrorResources.ArgumentValueExpected, argument,
                        Telremex.Diagnostics.MessageProvider.FormatValue(value));
                }

                /// <summary>
                /// Gets the message of an argument that expects one of several values
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <param name="values">Expected values</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetExpectedArgumentMessage(string argument, object[] values)
                {
                    // An object[] argument binds to this overload, not to the single-value one, so
                    // the values are joined with "or" into one alternative list inside the same
                    // ArgumentValueExpected text.
                    return string.Format(ErrorResources.ArgumentValueExpected, argument,
                        Telremex.Diagnostics.MessageProvider.FormatValues(values, "or"));
                }

                /// <summary>
                /// Gets the message of an argument that expects a type
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <param name="type">Expected type</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetExpectedArgumentMessage(string argument, System.Type type)
                {
                    return string.Format(ErrorResources.ArgumentValueExpected, argument,
                        Telremex.Diagnostics.MessageProvider.FormatValue(type));
                }

                /// <summary>
                /// Gets the message of an argument that expects one of several enumeration values
                /// </summary>
                /// <param name="argument">Argument name</param>
                /// <param name="values">Expected enumeration values</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetExpectedArgumentMessage(string argument, System.Enum[] values)
                {
                    // Enumeration values get their own joiner, JoinEnums, which keeps them apart
                    // from plain objects; they share the "or" wording and the
                    // ArgumentValueExpected text with the other overloads.
                    return string.Format(ErrorResources.ArgumentValueExpected, argument,
                        Telremex.Diagnostics.MessageProvider.FormatValues(values, "or"));
                }

                /// <summary>
                /// Gets the message of unsupported component error
                /// </summary>
                /// <param name="component">SQL component</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedComponentMessage(ISqlComponent component)
                {
                    // A null component has no type to name, so it gets the fixed ComponentNull
                    // text and is never passed to GetType.
                    if (component == null)
                    {
                        return ErrorResources.ComponentNull;
                    }
                    // Only a non-null component reaches here, so its runtime type is passed on.
                    // Because this call is virtual, an override of the Type overload also changes
                    // the text produced for component instances.
                    return GetUnsupportedComponentMessage(component.GetType());
                }

                /// <summary>
                /// Gets the message of unsupported component error
                /// </summary>
                /// <param name="type">Component type</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedComponentMessage(System.Type type)
                {
                    return string.Format(ErrorResources.ComponentUnsupported,
                        Telremex.Diagnostics.MessageProvider.FormatValue(type));
                }

                /// <summary>
                /// Gets the message of invalid component error
                /// </summary>
                /// <param name="component">SQL component</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetInvalidComponentMessage(ISqlComponent component)
                {
                    // For an invalid component, null is reported as missing (ComponentMissing),
                    // which differs from the unsupported path that reports it as null.
                    if (component == null)
                    {
                        return ErrorResources.ComponentMissing;
                    }
                    // Only a non-null component reaches here, and its runtime type is named in the
                    // ComponentInvalid text.
                    return string.Format(ErrorResources.ComponentInvalid,
                        Telremex.Diagnostics.MessageProvider.FormatValue(component.GetType()));
                }

                /// <summary>
                /// Gets the message of unsupported select item error
                /// </summary>
                /// <param name="select">Select item</param>
                /// <param name="index">Item index</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedSelectMessage(ISelect select, int index)
                {
                    // A null select item gets the fixed SelectNull text, and the index is dropped
                    // from the message in that case.
                    if (select == null)
                    {
                        return ErrorResources.SelectNull;
                    }
                    // The index is the second format argument, after the type name, so the
                    // SelectUnsupported text is expected to use both placeholders.
                    return string.Format(ErrorResources.SelectUnsupported,
                        Telremex.Diagnostics.MessageProvider.FormatValue(select.GetType()), index);
                }

                /// <summary>
                /// Gets the message of unsupported mapper error
                /// </summary>
                /// <param name="mapper">SQL mapper</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedMapperMessage(ISqlMapper mapper)
                {
                    // A null mapper gets the fixed MapperNull text, because GetType cannot be
                    // called on it.
                    if (mapper == null)
                    {
                        return ErrorResources.MapperNull;
                    }
                    // This repeats the Type overload's formatting inline instead of calling it, so
                    // an override of the Type overload does not change this message.
                    return string.Format(ErrorResources.MapperUnsupported,
                        Telremex.Diagnostics.MessageProvider.FormatValue(mapper.GetType()));
                }

                /// <summary>
                /// Gets the message of unsupported mapper error
                /// </summary>
                /// <param name="type">Mapper type</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedMapperMessage(System.Type type)
                {
                    return string.Format(ErrorResources.MapperUnsupported,
                        Telremex.Diagnostics.MessageProvider.FormatValue(type));
                }

                /// <summary>
                /// Gets the message of invalid mapper error
                /// </summary>
                /// <param name="mapper">SQL mapper</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetInvalidMapperMessage(ISqlMapper mapper)
                {
                    // For an invalid mapper, null is reported as missing (MapperMissing), matching
                    // the component pattern above.
                    if (mapper == null)
                    {
                        return ErrorResources.MapperMissing;
                    }
                    return string.Format(ErrorResources.MapperInvalid,
                        Telremex.Diagnostics.MessageProvider.FormatValue(mapper.GetType()));
                }

                /// <summary>
                /// Gets the message of unsupported analytic function error
                /// </summary>
                /// <param name="function">Analytic function</param>
                /// <returns>Formatted message</returns>
                protected virtual string GetUnsupportedAnalyticFunctionMessage(Telremex.Data.Common.AnalyticFunction function)
                {
                    // A null analytic function gets the fixed AnalyticFunctionNull text; otherwise
                    // its runtime type, which may be a subclass, is named.
                    if (function == null)
                    {
                        return ErrorResources.AnalyticFunctionNull;
                    }
                    return string.Format(ErrorResources.AnalyticFunctionUnsupported,
                        Telremex.Diagnostics.MessageProvider.FormatValue(function.GetType()));
                }
                #endregion
            }
        }
        #endregion
    }
}
