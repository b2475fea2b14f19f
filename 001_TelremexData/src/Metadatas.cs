/*
 * Builds error-message text and throws exceptions for data-layer failures. DataTypeMessages turns
 * one or many source and target types into text with the MessageProvider FormatValue and
 * FormatValues helpers, then fills one of two format strings: one for a bad type and one for a bad
 * conversion. DataNullMessages and SqlErrors never return normally, because every one of their
 * methods throws. The SqlErrors methods always throw a SqlObjectException whose text comes from a
 * message helper or a fixed string. Every method is virtual, so derived classes can override the
 * wording or the throwing behavior.
 */
using System;

namespace Telremex.Data
{
    internal sealed partial class Metadatas
    {
        internal partial class DataMessages : Telremex.Diagnostics.MessageProvider
        {
            internal partial class DataTypeMessages : ExceptionMessages.SqlMessages.ArgumentMessages
            {
                /// <summary>
                /// The one-argument overloads fill InvalidTypeFormat. An array goes through
                /// FormatValues, so the whole list fills a single placeholder instead of spreading
                /// over several.
                /// </summary>
                protected virtual string GetMessage(Type[] sourceTypes)
                {
                    // The cast to object picks the single-argument string.Format overload, so the
                    // formatted text is exactly one format argument.
                    return string.Format(Strings.InvalidTypeFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValues(sourceTypes));
                }

                protected virtual string GetMessage(Telremex.Errors.TypeReference type)
                {
                    return string.Format(Strings.InvalidTypeFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValue(type));
                }

                /// <summary>
                /// Each two-argument overload fills InvalidConversionFormat with the source in the
                /// first placeholder and the target in the second. The six overloads cover every
                /// pairing of a Type, a Type array or a TypeReference as source with a Type or a
                /// Type array as target.
                /// </summary>
                protected virtual string GetMessage(Type type, Type targetType)
                {
                    return string.Format(Strings.InvalidConversionFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValue(type), (object)Telremex.Diagnostics.MessageProvider.FormatValue(targetType));
                }

                protected virtual string GetMessage(Type type, Type[] targetTypes)
                {
                    return string.Format(Strings.InvalidConversionFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValue(type), (object)Telremex.Diagnostics.MessageProvider.FormatValues(targetTypes));
                }

                protected virtual string GetMessage(Type[] sourceTypes, Type targetType)
                {
                    return string.Format(Strings.InvalidConversionFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValues(sourceTypes), (object)Telremex.Diagnostics.MessageProvider.FormatValue(targetType));
                }

                protected virtual string GetMessage(Type[] sourceTypes, Type[] targetTypes)
                {
                    return string.Format(Strings.InvalidConversionFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValues(sourceTypes), (object)Telremex.Diagnostics.MessageProvider.FormatValues(targetTypes));
                }

                protected virtual string GetMessage(Telremex.Errors.TypeReference type, Type targetType)
                {
                    return string.Format(Strings.InvalidConversionFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValue(type), (object)Telremex.Diagnostics.MessageProvider.FormatValue(targetType));
                }

                protected virtual string GetMessage(Telremex.Errors.TypeReference type, Type[] targetTypes)
                {
                    return string.Format(Strings.InvalidConversionFormat, (object)Telremex.Diagnostics.MessageProvider.FormatValue(type), (object)Telremex.Diagnostics.MessageProvider.FormatValues(targetTypes));
                }
            }

            internal class DataNullMessages
            {
                /// <summary>
                /// Throws instead of returning text. Because the method is void, the compiler still
                /// treats the code after a call as reachable, even though it never runs.
                /// </summary>
                internal virtual void ThrowNullReference()
                {
                    // Uses the library's own NullReference text rather than formatting any caller
                    // details into it.
                    throw new NullReferenceException(Strings.NullReference);
                }
            }

            internal partial class SqlErrors : ErrorMessages.SqlMessages.Statements
            {
                /// <summary>
                /// Like every SqlErrors method, this one ends by throwing SqlObjectException, so a
                /// caller's next statement never runs.
                /// </summary>
                internal virtual void AnalyticFunctionNotSupported(Telremex.Data.Common.AnalyticFunction function)
                {
                    throw new SqlObjectException(GetUnsupportedAnalyticFunctionMessage(function));
                }

                internal virtual void StoredFunctionNotSupported(IStoredFunction function)
                {
                    throw new SqlObjectException(GetStoredFunctionMessage(function));
                }

                /// <summary>
                /// This overload reports the offending value; the next overload reports the
                /// member's type instead.
                /// </summary>
                internal virtual void InvalidMember(Type type, string memberName, object value)
                {
                    throw new SqlObjectException(GetMemberMessage(type, memberName, value));
                }

                internal virtual void InvalidMember(Type type, string memberName, Type memberType)
                {
                    throw new SqlObjectException(GetMemberMessage(type, memberName, memberType));
                }

                /// <summary>
                /// The parameterless methods here and at InvalidArgument() use fixed strings, so
                /// their messages carry no details about the failing input.
                /// </summary>
                internal virtual void NotSupported()
                {
                    throw new SqlObjectException(Strings.NotSupported);
                }

                internal virtual void InvalidComponentValue(ISqlComponent component, object value)
                {
                    throw new SqlObjectException(GetComponentMessage(component, value));
                }

                internal virtual void InvalidName(string name)
                {
                    throw new SqlObjectException(GetNameMessage(name));
                }

                internal virtual void InvalidArgument()
                {
                    throw new SqlObjectException(Strings.InvalidArgument);
                }

                /// <summary>
                /// Unlike the parameterless InvalidArgument, this overload puts the argument name
                /// and its value into the message.
                /// </summary>
                internal virtual void InvalidArgument(string argumentName, object value)
                {
                    throw new SqlObjectException(GetUnsupportedArgumentMessage(argumentName, value));
                }
            }
        }
    }
}
