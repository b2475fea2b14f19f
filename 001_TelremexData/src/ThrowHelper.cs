/*
 * Builds ArgumentException instances for the SQL layer and throws them. The message text comes
 * from formatting methods inherited from ErrorMessages.Sql.Arguments, or from Strings, and the
 * caller's argument name is carried as ParamName. Each method is virtual and declared void but
 * ends only by throwing, so the compiler still treats code after a call as reachable; callers need
 * their own return or throw there.
 */
using System;
using System.Data;

namespace Telremex.Data
{
    internal sealed partial class ThrowHelper
    {
        #region Classes.

        internal partial class SqlExceptionThrower : Telremex.Diagnostics.MessageProvider
        {
            internal partial class ArgumentExceptionThrower : ErrorMessages.Sql.Arguments
            {
                #region Methods.

                internal virtual void ThrowInvalidType(string paramName, Type type) {
                    throw new ArgumentException(InvalidArgumentType(paramName, type), paramName);
                }

                internal virtual void ThrowInvalidValue(string paramName, object value, object expected) {
                    throw new ArgumentException(ArgumentOutOfRange(paramName, value, expected), paramName);
                }

                /// <summary>
                /// Same formatter as the overload above, with the Type taking the expected slot.
                /// The arguments are reordered so the value still comes before the type, matching
                /// the name, value, expected order.
                /// </summary>
                internal virtual void ThrowInvalidValue(string paramName, Type type, object value) {
                    throw new ArgumentException(ArgumentOutOfRange(paramName, value, type), paramName);
                }

                internal virtual void ThrowInvalidArgument(string paramName, object value) {
                    throw new ArgumentException(InvalidArgument(paramName, value), paramName);
                }

                /// <summary>
                /// Uses fixed text with no name or value embedded in it, so the argument name
                /// reaches the caller only through ParamName.
                /// </summary>
                internal virtual void ThrowEmptyArgument(string paramName) {
                    throw new ArgumentException(Strings.EmptyArgument, paramName);
                }

                internal virtual void ThrowInvalidArgument(string paramName) {
                    throw new ArgumentException(Strings.InvalidArgument, paramName);
                }

                /// <summary>
                /// supportedLevels is typed Enum[], so it can list values of any enum. Only
                /// isolationLevel and that list shape the message.
                /// </summary>
                internal virtual void ThrowUnsupportedIsolationLevel(string paramName, IsolationLevel isolationLevel, Enum[] supportedLevels) {
                    throw new ArgumentException(UnsupportedIsolationLevel(isolationLevel, supportedLevels), paramName);
                }

                internal virtual void ThrowInvalidName(string paramName, string name) {
                    throw new ArgumentException(InvalidName(name), paramName);
                }

                internal virtual void ThrowInvalidComponent(string paramName, ISqlComponent component) {
                    throw new ArgumentException(UnsupportedComponent(component), paramName);
                }

                internal virtual void ThrowInvalidComponent(string paramName, Type componentType) {
                    throw new ArgumentException(UnsupportedComponent(componentType), paramName);
                }

                /// <summary>
                /// The message names memberName, the part inside the argument, while ParamName
                /// points at the outer argument. For paramName "options" and memberName "Timeout",
                /// the text reports on Timeout but the exception is tagged options.
                /// </summary>
                internal virtual void ThrowInvalidMember(string paramName, string memberName, object value) {
                    throw new ArgumentException(InvalidArgumentType(memberName, value), paramName);
                }

                internal virtual void ThrowInvalidMember(string paramName, string memberName, Type type) {
                    throw new ArgumentException(InvalidArgumentType(memberName, type), paramName);
                }

                /// <summary>
                /// Only the member name goes into the message; no offending value is shown.
                /// </summary>
                internal virtual void ThrowUnknownMember(string paramName, string memberName) {
                    throw new ArgumentException(InvalidArgument(memberName), paramName);
                }

                internal virtual void ThrowUnknownMember(string paramName, string memberName, object value) {
                    throw new ArgumentException(InvalidArgument(memberName, value), paramName);
                }

                /// <summary>
                /// parameterName names the inner parameter whose value is out of range, separate
                /// from paramName, the method argument that carried it.
                /// </summary>
                internal virtual void ThrowInvalidParameterValue(string paramName, string parameterName, object value) {
                    throw new ArgumentException(ArgumentOutOfRange(parameterName, value), paramName);
                }

                internal virtual void ThrowInvalidParameterValue(string paramName, string parameterName, object expected, object value) {
                    throw new ArgumentException(ArgumentOutOfRange(parameterName, value, expected), paramName);
                }

                /// <summary>
                /// Passes the whole values array to the formatter, for when several values together
                /// are out of range.
                /// </summary>
                internal virtual void ThrowInvalidParameterValue(string paramName, string parameterName, object[] values) {
                    throw new ArgumentException(ArgumentOutOfRange(parameterName, values), paramName);
                }

                /// <summary>
                /// Here expected comes before the values, whereas the single-value overload passes
                /// the value before expected.
                /// </summary>
                internal virtual void ThrowInvalidParameterValue(string paramName, string parameterName, object expected, object[] values) {
                    throw new ArgumentException(ArgumentOutOfRange(parameterName, expected, values), paramName);
                }

                internal virtual void ThrowInvalidParameterValue(string paramName, string parameterName, Type type) {
                    throw new ArgumentException(ArgumentOutOfRange(parameterName, type), paramName);
                }

                /// <summary>
                /// Reports a mismatched Type against the expected value; the order is name,
                /// expected, type.
                /// </summary>
                internal virtual void ThrowInvalidParameterValue(string paramName, string parameterName, object expected, Type type) {
                    throw new ArgumentException(ArgumentOutOfRange(parameterName, expected, type), paramName);
                }

                #endregion Methods.
            }
        }

        #endregion Classes.
    }
}
