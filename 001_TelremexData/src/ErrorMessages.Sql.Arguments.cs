/*
 * Builds error-message text for SQL argument checks by filling format strings from Strings with
 * values rendered through MessageProvider.FormatValue or FormatValues. The overloads differ in
 * what they report: the argument name alone, the runtime type of the offending value, and an
 * expected value, list or type. Some overloads test for null or empty input first and return a
 * separate fixed or null-specific message. Each method is protected virtual, so a subclass can
 * replace one message without touching the rest.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Management;
using System.Resources;
using System.Security;
using System.Windows.Forms;

namespace Telremex.Data {
    internal sealed partial class ErrorMessages {
        internal partial class Sql : Telremex.Diagnostics.MessageProvider {
            internal partial class Arguments {
                /// <summary>
                /// A null or zero-length supportedLevels returns the fixed NoIsolationLevelsAllowed
                /// text rather than formatting an empty list. Otherwise the level and the supported
                /// list both go into IsolationLevelNotAllowed. Unlike the array overloads of
                /// ArgumentOutOfRange, FormatValues is called here without the "or" argument.
                /// </summary>
                protected virtual string UnsupportedIsolationLevel(System.Data.IsolationLevel level, System.Enum[] supportedLevels) {
                    if (supportedLevels == null || supportedLevels.Length < 1) {
                        return Strings.NoIsolationLevelsAllowed;
                    }
                    return string.Format(Strings.IsolationLevelNotAllowed, Telremex.Diagnostics.MessageProvider.FormatValue(level), Telremex.Diagnostics.MessageProvider.FormatValues(supportedLevels));
                }
                protected virtual string InvalidName(string name) {
                    return string.Format(Strings.InvalidNameFormat, name);
                }
                /// <summary>
                /// A null component gets NullComponent. Otherwise the call goes to the Type
                /// overload with the component's runtime type, so overriding that overload also
                /// changes this message.
                /// </summary>
                protected virtual string UnsupportedComponent(ISqlComponent component) {
                    if (component == null) {
                        return Strings.NullComponent;
                    }
                    return UnsupportedComponent(component.GetType());
                }
                protected virtual string UnsupportedComponent(System.Type componentType) {
                    return string.Format(Strings.UnsupportedComponentFormat, Telremex.Diagnostics.MessageProvider.FormatValue(componentType));
                }
                /// <summary>
                /// The null case is handled separately because GetType cannot be called on null; it
                /// yields ArgumentNullFormat with only the name.
                /// </summary>
                protected virtual string InvalidArgumentType(string argumentName, object value) {
                    if (value == null) {
                        return string.Format(Strings.ArgumentNullFormat, argumentName);
                    }
                    return string.Format(Strings.ArgumentTypeFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()));
                }
                protected virtual string InvalidArgumentType(string argumentName, System.Type argumentType) {
                    return string.Format(Strings.ArgumentTypeFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(argumentType));
                }
                protected virtual string InvalidArgument(string argumentName) {
                    return string.Format(Strings.ArgumentInvalidFormat, argumentName);
                }
                /// <summary>
                /// This reports the runtime type of value, not the value itself. GetType is called
                /// without a null check, so value must be non-null.
                /// </summary>
                protected virtual string InvalidArgument(string argumentName, object value) {
                    return string.Format(Strings.ArgumentInvalidValueFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()));
                }
                protected virtual string ArgumentOutOfRange(string argumentName, object expected) {
                    return string.Format(Strings.ArgumentExpectedFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(expected));
                }
                /// <summary>
                /// ArgumentExpectedButFormat takes three arguments in this order: the name, the
                /// actual value's runtime type, then the expected value. value must be non-null.
                /// </summary>
                protected virtual string ArgumentOutOfRange(string argumentName, object value, object expected) {
                    return string.Format(Strings.ArgumentExpectedButFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()), Telremex.Diagnostics.MessageProvider.FormatValue(expected));
                }
                /// <summary>
                /// Array overloads pass "or" to FormatValues when rendering the expected items, for
                /// example the three values 1, 2 and 3.
                /// </summary>
                protected virtual string ArgumentOutOfRange(string argumentName, object[] expected) {
                    return string.Format(Strings.ArgumentExpectedFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValues(expected, "or"));
                }
                protected virtual string ArgumentOutOfRange(string argumentName, object value, object[] expected) {
                    return string.Format(Strings.ArgumentExpectedButFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()), Telremex.Diagnostics.MessageProvider.FormatValues(expected, "or"));
                }
                protected virtual string ArgumentOutOfRange(string argumentName, System.Type expectedType) {
                    return string.Format(Strings.ArgumentExpectedFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(expectedType));
                }
                /// <summary>
                /// Same order as the other "but" overloads: the name, value's runtime type, then
                /// the expected type.
                /// </summary>
                protected virtual string ArgumentOutOfRange(string argumentName, object value, System.Type expectedType) {
                    return string.Format(Strings.ArgumentExpectedButFormat, argumentName, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()), Telremex.Diagnostics.MessageProvider.FormatValue(expectedType));
                }
            }
        }
    }
}
