/*
 * Supplies the OLE DB form of the SQL object builder as one shared instance, which the static
 * constructor creates once and exposes through Instance. The builder leaves all construction work
 * to SqlObjectBuilder.DefaultBuilder and only swaps in a nested exception thrower, so every error
 * the base builder reports through that thrower surfaces as an OleDbSqlObjectException. The
 * thrower takes each message either from a fixed Strings entry or from a Format helper fed the
 * offending arguments, and then throws, so none of its methods return normally. Code that needs
 * the thrower's extra version error reaches it through the typed Thrower property.
 */
namespace Telremex.Data.OleDb
{
    using Telremex;
    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.OleDb.Common;
    using System;

    /// <summary>
    /// Holds no instance state of its own and serves only to host the shared builder and its nested
    /// types.
    /// </summary>
    internal sealed class OleDbSqlBuilder
    {
        /// <summary>
        /// Shared builder for the OleDb layer; it comes from the parameterless constructor, so it
        /// carries the OleDb thrower.
        /// </summary>
        internal static OleDbSqlBuilder.DefaultSqlBuilder Instance;

        /// <summary>
        /// Runs once, before the first access to Instance, so any reader of the field gets a built
        /// object and not null.
        /// </summary>
        static OleDbSqlBuilder()
        {
            Instance = new OleDbSqlBuilder.DefaultSqlBuilder();
        }

        /// <summary>
        /// Adds nothing to the base builder except the choice of thrower, so SQL building behaves
        /// as in the base and only the exception type differs.
        /// </summary>
        internal class DefaultSqlBuilder : SqlObjectBuilder.DefaultBuilder
        {
            /// <summary>
            /// Gives typed access to the inherited thrower field. The as cast yields null, not an
            /// exception, when the field holds anything other than an OleDbExceptionThrower, such
            /// as whatever the base left there after construction with A_0 false, so callers must
            /// check the result before using it.
            /// </summary>
            internal OleDbSqlBuilder.DefaultSqlBuilder.OleDbExceptionThrower Thrower
            {
                get
                {
                    return this.thrower as OleDbSqlBuilder.DefaultSqlBuilder.OleDbExceptionThrower;
                }
            }

            /// <summary>
            /// Chains to the flag constructor with true, which is how Instance ends up with the
            /// OleDb thrower.
            /// </summary>
            internal DefaultSqlBuilder() : this(true)
            {
            }

            /// <summary>
            /// A_0 goes to the base constructor unchanged and also decides whether the OleDb
            /// thrower is installed here.
            /// </summary>
            internal DefaultSqlBuilder(bool A_0) : base(A_0)
            {
                if (A_0)
                {
                    // This runs after the base constructor has finished, so it replaces any
                    // thrower the base assigned; with A_0 false the field keeps whatever the base
                    // set.
                    this.thrower = new OleDbSqlBuilder.DefaultSqlBuilder.OleDbExceptionThrower();
                }
            }

            /// <summary>
            /// Each override maps one error case of the base thrower onto OleDbSqlObjectException.
            /// The text comes from inherited Strings entries or Format helpers, so wording changes
            /// belong there, not in this class.
            /// </summary>
            internal sealed class OleDbExceptionThrower : SqlObjectBuilder.DefaultBuilder.ExceptionThrower
            {
                internal override void ThrowInvalidOperation()
                {
                    // Cases that need no arguments pass a fixed Strings entry; cases that carry
                    // arguments build their message through a Format helper.
                    throw new OleDbSqlObjectException(Strings.InvalidOperation);
                }

                internal override void ThrowInvalidValue(ISqlComponent component, object value)
                {
                    throw new OleDbSqlObjectException(FormatInvalidValue(component, value));
                }

                /// <summary>
                /// Because this is not an override, the base builder cannot call it; only code
                /// holding an OleDbExceptionThrower, for example through Thrower, can. It reuses
                /// FormatInvalidValue with the version boxed as the value, so the message reads
                /// like an invalid-value error for the component.
                /// </summary>
                internal void ThrowUnsupportedVersion(ISqlComponent component, DbProviderVersion version)
                {
                    throw new OleDbSqlObjectException(FormatInvalidValue(component, version));
                }

                internal override void ThrowInvalidName(string name)
                {
                    throw new OleDbSqlObjectException(FormatInvalidName(name));
                }

                internal override void ThrowNotConnected()
                {
                    throw new OleDbSqlObjectException(Strings.NotConnected);
                }

                internal override void ThrowInvalidRelation(object source, RelationTableCollection relations)
                {
                    throw new OleDbSqlObjectException(FormatInvalidRelation(source, relations));
                }

                /// <summary>
                /// Overload for when only the type is known and not an instance; the pairs for
                /// components, mappers, conversions, sources and children follow the same split.
                /// </summary>
                internal override void ThrowInvalidRelation(Type type, RelationTableCollection relations)
                {
                    throw new OleDbSqlObjectException(FormatInvalidRelation(type, relations));
                }

                internal override void ThrowInvalidCommand()
                {
                    throw new OleDbSqlObjectException(Strings.InvalidCommand);
                }

                internal override void ThrowInvalidCommand(string command)
                {
                    throw new OleDbSqlObjectException(FormatInvalidCommand(command));
                }

                internal override void ThrowInvalidType(Type type)
                {
                    throw new OleDbSqlObjectException(FormatInvalidType(type));
                }

                internal override void ThrowNoTransaction()
                {
                    throw new OleDbSqlObjectException(Strings.NoTransaction);
                }

                internal override void ThrowTransactionActive()
                {
                    throw new OleDbSqlObjectException(Strings.TransactionActive);
                }

                internal override void ThrowInvalidContainer(ISqlContainer container)
                {
                    throw new OleDbSqlObjectException(FormatInvalidContainer(container));
                }

                internal override void ThrowInvalidSource(string name, ISelectFrom source)
                {
                    throw new OleDbSqlObjectException(FormatInvalidSource(name, source));
                }

                internal override void ThrowInvalidSource(string name, Type type)
                {
                    throw new OleDbSqlObjectException(FormatInvalidSource(name, type));
                }

                internal override void ThrowEmptySelect()
                {
                    throw new OleDbSqlObjectException(Strings.EmptySelect);
                }

                internal override void ThrowEmptyUpdate()
                {
                    throw new OleDbSqlObjectException(Strings.EmptyUpdate);
                }

                internal override void ThrowEmptyInsert()
                {
                    throw new OleDbSqlObjectException(Strings.EmptyInsert);
                }

                /// <summary>
                /// Hands the failing exception to the new exception's constructor along with the
                /// fixed message, unlike the message-only cases, so the cause goes with the thrown
                /// error.
                /// </summary>
                internal override void ThrowExecuteFailed(Exception exception)
                {
                    throw new OleDbSqlObjectException(Strings.ExecuteFailed, exception);
                }

                /// <summary>
                /// Same pattern as execution failure: the fixed message and the exception raised
                /// while connecting go to the constructor together.
                /// </summary>
                internal override void ThrowConnectFailed(Exception exception)
                {
                    throw new OleDbSqlObjectException(Strings.ConnectFailed, exception);
                }

                internal override void ThrowEmptyDelete()
                {
                    throw new OleDbSqlObjectException(Strings.EmptyDelete);
                }

                internal override void ThrowNoPrimaryKey()
                {
                    throw new OleDbSqlObjectException(Strings.NoPrimaryKey);
                }

                internal override void ThrowNoColumns()
                {
                    throw new OleDbSqlObjectException(Strings.NoColumns);
                }

                internal override void ThrowUnsupportedComponent(ISqlComponent component)
                {
                    throw new OleDbSqlObjectException(FormatUnsupportedComponent(component));
                }

                internal override void ThrowUnsupportedComponent(Type type)
                {
                    throw new OleDbSqlObjectException(FormatUnsupportedComponent(type));
                }

                internal override void ThrowNoTable()
                {
                    throw new OleDbSqlObjectException(Strings.NoTable);
                }

                internal override void ThrowInvalidConversion(object value, Type type)
                {
                    throw new OleDbSqlObjectException(FormatInvalidConversion(value, type));
                }

                internal override void ThrowInvalidConversion(Type sourceType, Type type)
                {
                    throw new OleDbSqlObjectException(FormatInvalidConversion(sourceType, type));
                }

                internal override void ThrowUnknownParameter(string name)
                {
                    throw new OleDbSqlObjectException(FormatUnknownParameter(name));
                }

                /// <summary>
                /// Three overloads report a bad parameter as a single value, an array of values or
                /// an expected type, and each is formatted by the matching FormatInvalidParameter
                /// overload.
                /// </summary>
                internal override void ThrowInvalidParameter(string name, object value)
                {
                    throw new OleDbSqlObjectException(FormatInvalidParameter(name, value));
                }

                internal override void ThrowInvalidParameter(string name, object[] values)
                {
                    throw new OleDbSqlObjectException(FormatInvalidParameter(name, values));
                }

                internal override void ThrowInvalidParameter(string name, Type type)
                {
                    throw new OleDbSqlObjectException(FormatInvalidParameter(name, type));
                }

                internal override void ThrowDuplicateComponent(ISqlComponent component)
                {
                    throw new OleDbSqlObjectException(FormatDuplicateComponent(component));
                }

                internal override void ThrowDuplicateComponent(Type type)
                {
                    throw new OleDbSqlObjectException(FormatDuplicateComponent(type));
                }

                /// <summary>
                /// The select and count go straight to the message helper; this method does no
                /// range check of its own and throws for whatever count it is given.
                /// </summary>
                internal override void ThrowInvalidLimit(ISelect select, int count)
                {
                    throw new OleDbSqlObjectException(FormatInvalidLimit(select, count));
                }

                internal override void ThrowNoMapper()
                {
                    throw new OleDbSqlObjectException(Strings.NoMapper);
                }

                internal override void ThrowInvalidMapper(ISqlMapper mapper)
                {
                    throw new OleDbSqlObjectException(FormatInvalidMapper(mapper));
                }

                internal override void ThrowInvalidMapper(Type type)
                {
                    throw new OleDbSqlObjectException(FormatInvalidMapper(type));
                }

                internal override void ThrowMapperNotSupported(ISqlMapper mapper)
                {
                    throw new OleDbSqlObjectException(FormatMapperNotSupported(mapper));
                }

                internal override void ThrowNoProvider()
                {
                    throw new OleDbSqlObjectException(Strings.NoProvider);
                }

                /// <summary>
                /// The three provider cases share the ProviderName argument but use separate Format
                /// helpers, so not supported, not installed and invalid each produce a different
                /// message.
                /// </summary>
                internal override void ThrowProviderNotSupported(ProviderName provider)
                {
                    throw new OleDbSqlObjectException(FormatProviderNotSupported(provider));
                }

                internal override void ThrowProviderNotInstalled(ProviderName provider)
                {
                    throw new OleDbSqlObjectException(FormatProviderNotInstalled(provider));
                }

                internal override void ThrowInvalidProvider(ProviderName provider)
                {
                    throw new OleDbSqlObjectException(FormatInvalidProvider(provider));
                }

                /// <summary>
                /// Children can be reported as component instances or only as their types,
                /// depending on what the caller has at the point of failure.
                /// </summary>
                internal override void ThrowInvalidChildren(ISqlContainer container, ISqlComponent[] children)
                {
                    throw new OleDbSqlObjectException(FormatInvalidChildren(container, children));
                }

                internal override void ThrowInvalidChildren(ISqlContainer container, Type[] childTypes)
                {
                    throw new OleDbSqlObjectException(FormatInvalidChildren(container, childTypes));
                }
            }
        }
    }
}
