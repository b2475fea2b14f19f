/*
 * Provides one shared error provider for the data layer, which creates an exception thrower, a
 * message set and a formatter when built with initialization on. Callers reach it through the
 * static Provider field and use its typed properties to get at those parts. The thrower turns a
 * parameter name and the offending values into an ArgumentException, with message text built by
 * helper methods. The provider also reports the attribute requirements it expects.
 */
namespace Telremex.Data {
    internal sealed partial class DataErrors {
        /// <summary>
        /// The static constructor sets this field once, before any static member of DataErrors is
        /// first used.
        /// </summary>
        internal static DataErrors.DataErrorProvider Provider;

        static DataErrors() {
            Provider = new DataErrors.DataErrorProvider();
        }

        public DataErrors() {
        }

        internal partial class DataErrorProvider : ErrorReporting.ErrorProviderBase {
            /// <summary>
            /// This is only assigned when the constructor gets initialize as true; otherwise it
            /// stays null.
            /// </summary>
            protected DataErrors.DataErrorProvider.MessageFormatter formatter;

            internal DataErrors.DataErrorProvider.DataExceptionThrower Thrower {
                get {
                    // The "as" cast returns null if the inherited field is null or holds some
                    // other thrower type, so callers get null rather than an exception.
                    return thrower as DataErrors.DataErrorProvider.DataExceptionThrower;
                }
            }

            internal DataErrors.DataErrorProvider.DataMessages Messages {
                get {
                    return messages as DataErrors.DataErrorProvider.DataMessages;
                }
            }

            internal DataErrors.DataErrorProvider.MessageFormatter Formatter {
                get {
                    return formatter;
                }
            }

            /// <summary>
            /// Passes true so the thrower, messages and formatter all exist on a provider built
            /// this way.
            /// </summary>
            internal DataErrorProvider() : this(true) {
            }

            /// <summary>
            /// With initialize false, this constructor creates none of the three parts, so Thrower,
            /// Messages and Formatter return null unless those fields are set elsewhere.
            /// </summary>
            internal DataErrorProvider(bool initialize) : base(initialize) {
                if (initialize) {
                    thrower = new DataErrors.DataErrorProvider.DataExceptionThrower();
                    messages = new DataErrors.DataErrorProvider.DataMessages();
                    formatter = new DataErrors.DataErrorProvider.MessageFormatter();
                }
            }

            /// <summary>
            /// Builds a new collection on every call, holding two requirements: TableAttribute with
            /// no arguments, then FunctionAttribute with one argument. It is virtual, so a derived
            /// provider can return a different set.
            /// </summary>
            internal virtual Telremex.Errors.AttributeRequirementCollection GetRequiredAttributes() {
                Telremex.Errors.AttributeRequirementCollection e = new Telremex.Errors.AttributeRequirementCollection();
                Telremex.Errors.AttributeRequirement f = new Telremex.Errors.AttributeRequirement(typeof(TableAttribute), new Telremex.Errors.AttributeArgument[0]);
                ((System.Collections.ObjectModel.Collection<Telremex.Errors.AttributeRequirement>)e).Add(f);
                System.Type h = typeof(FunctionAttribute);
                Telremex.Errors.AttributeArgument[] g = new Telremex.Errors.AttributeArgument[1];
                // Pairs the argument name "FunctionType" with the value FunctionType.Table, so the
                // second requirement applies only to table functions.
                g[0] = new Telremex.Errors.AttributeArgument("FunctionType", FunctionType.Table);
                f = new Telremex.Errors.AttributeRequirement(h, g);
                ((System.Collections.ObjectModel.Collection<Telremex.Errors.AttributeRequirement>)e).Add(f);
                return e;
            }

            internal partial class DataExceptionThrower : ErrorReporting.ErrorProviderBase.ExceptionThrower {
                /// <summary>
                /// Every Throw method in this class throws on each call and never returns normally;
                /// paramName becomes the exception's ParamName.
                /// </summary>
                internal virtual void ThrowComponentNotInContainer(string paramName, ISqlComponent component, ISqlContainer container) {
                    throw new System.ArgumentException(ComponentNotInContainerMessage(component, container), paramName);
                }

                internal virtual void ThrowComponentAlreadyInContainer(string paramName, ISqlComponent component, ISqlContainer container) {
                    throw new System.ArgumentException(ComponentAlreadyInContainerMessage(component, container), paramName);
                }

                internal virtual void ThrowValueRequired(string paramName) {
                    // Unlike the other methods, this one uses a fixed string from DataStrings
                    // rather than a message built from the arguments.
                    throw new System.ArgumentException(DataStrings.ValueRequired, paramName);
                }

                internal virtual void ThrowInvalidName(string paramName, string name) {
                    throw new System.ArgumentException(InvalidNameMessage(name), paramName);
                }

                internal virtual void ThrowDuplicateName(string paramName, string name) {
                    throw new System.ArgumentException(DuplicateNameMessage(name), paramName);
                }

                internal virtual void ThrowUnknownName(string paramName, string name) {
                    throw new System.ArgumentException(UnknownNameMessage(name), paramName);
                }

                internal virtual void ThrowComponentOwnedByOtherContainer(string paramName, ISqlComponent component, ISqlContainer container) {
                    throw new System.ArgumentException(ComponentOwnedByOtherContainerMessage(component, container), paramName);
                }

                internal virtual void ThrowTypeMismatch(string paramName, object expected, object actual) {
                    throw new System.ArgumentException(TypeMismatchMessage(expected, actual), paramName);
                }

                /// <summary>
                /// Same as the overload above, but the expected side is given as a Type instead of
                /// an object.
                /// </summary>
                internal virtual void ThrowTypeMismatch(string paramName, System.Type expectedType, object actual) {
                    throw new System.ArgumentException(TypeMismatchMessage(expectedType, actual), paramName);
                }

                internal virtual void ThrowNotInRelationTables(string paramName, object table, Telremex.Data.Common.RelationTableCollection relationTables) {
                    throw new System.ArgumentException(NotInRelationTablesMessage(table, relationTables), paramName);
                }

                /// <summary>
                /// Takes a table Type instead of a table object; otherwise it matches the overload
                /// above.
                /// </summary>
                internal virtual void ThrowNotInRelationTables(string paramName, System.Type tableType, Telremex.Data.Common.RelationTableCollection relationTables) {
                    throw new System.ArgumentException(NotInRelationTablesMessage(tableType, relationTables), paramName);
                }

                /// <summary>
                /// The rejected value is passed to the message builder as its only input.
                /// </summary>
                internal virtual void ThrowInvalidValue(string paramName, object value) {
                    throw new System.ArgumentException(InvalidValueMessage(value), paramName);
                }
            }
        }
    }
}
