/*
 * Each method here reports one kind of failure in the SQL object layer by building a
 * SqlObjectException and throwing it. Overloads with no arguments use fixed text from
 * SqlErrorText. The others pass their arguments to message builders such as GetNameMessage or
 * TypeMismatch, which produce the text. No state is shared and the methods can be called in any
 * order. All of them are virtual, so a derived class can change the text or the exception thrown.
 */
using System;
using Telremex.Data.Common;

namespace Telremex.Data
{
	internal sealed partial class SqlErrors
	{
		internal partial class SqlObjectErrors : Telremex.Diagnostics.MessageProvider
		{
			internal partial class ErrorRaiser : DataProviderFactory.SqlProvider.ErrorMessages
			{
				/// <summary>
				/// The member name and type both go to GetColumnMessage, so the text can name the
				/// member and the type it has.
				/// </summary>
				internal virtual void ThrowInvalidMemberType(string memberName, Type type)
				{
					throw new SqlObjectException(GetColumnMessage(memberName, type));
				}
				/// <summary>
				/// This overload takes no details and uses fixed text. Because the return type is
				/// void, the compiler does not know it never returns, so a caller that must return
				/// a value still needs its own return or throw after the call.
				/// </summary>
				internal virtual void ThrowMemberNotFound()
				{
					throw new SqlObjectException(SqlErrorText.MemberNotFound);
				}
				internal virtual void ThrowMemberNotFound(string memberName, object source)
				{
					throw new SqlObjectException(GetNameMessage(memberName));
				}
				internal virtual void ThrowMemberNotFound(string memberName, Type type)
				{
					throw new SqlObjectException(GetNameMessage(memberName));
				}
				internal virtual void ThrowInvalidState()
				{
					throw new SqlObjectException(SqlErrorText.InvalidState);
				}
				/// <summary>
				/// The object and the relation collection that was searched both go to
				/// GetRelationMessage to build the text.
				/// </summary>
				internal virtual void ThrowRelationNotFound(object source, Telremex.Data.Common.RelationTableCollection relations)
				{
					throw new SqlObjectException(GetRelationMessage(source, relations));
				}
				/// <summary>
				/// Works like the overload above, but starts from a type rather than an instance.
				/// </summary>
				internal virtual void ThrowRelationNotFound(Type type, Telremex.Data.Common.RelationTableCollection relations)
				{
					throw new SqlObjectException(GetRelationMessage(type, relations));
				}
				internal virtual void ThrowTableNotFound()
				{
					throw new SqlObjectException(SqlErrorText.TableNotFound);
				}
				internal virtual void ThrowTableNotFound(string tableName)
				{
					throw new SqlObjectException(GetTableMessage(tableName));
				}
				internal virtual void ThrowTypeNotMapped(Type type)
				{
					throw new SqlObjectException(GetTypeMessage(type));
				}
				internal virtual void ThrowNoConnection()
				{
					throw new SqlObjectException(SqlErrorText.NoConnection);
				}
				internal virtual void ThrowNoTransaction()
				{
					throw new SqlObjectException(SqlErrorText.NoTransaction);
				}
				internal virtual void ThrowInvalidContainer(ISqlContainer container)
				{
					throw new SqlObjectException(GetContainerMessage(container));
				}
				internal virtual void ThrowNoPrimaryKey()
				{
					throw new SqlObjectException(SqlErrorText.NoPrimaryKey);
				}
				internal virtual void ThrowReadOnly()
				{
					throw new SqlObjectException(SqlErrorText.ReadOnly);
				}
				/// <summary>
				/// This and ThrowInvalidConversion take the same three arguments but use different
				/// builders: InvalidCast here, CannotConvert there.
				/// </summary>
				internal virtual void ThrowInvalidMapping(Type sourceType, string memberName, Type targetType)
				{
					throw new SqlObjectException(InvalidCast(sourceType, memberName, targetType));
				}
				internal virtual void ThrowInvalidConversion(Type sourceType, string memberName, Type targetType)
				{
					throw new SqlObjectException(CannotConvert(sourceType, memberName, targetType));
				}
				/// <summary>
				/// Builds its text with InvalidSelectFrom from the name and the select source; the
				/// next overload passes a type in place of the select.
				/// </summary>
				internal virtual void ThrowInvalidSelect(string name, ISelectFrom select)
				{
					throw new SqlObjectException(InvalidSelectFrom(name, select));
				}
				internal virtual void ThrowInvalidSelect(string name, Type type)
				{
					throw new SqlObjectException(InvalidSelectFrom(name, type));
				}
				internal virtual void ThrowEmptyQuery()
				{
					throw new SqlObjectException(SqlErrorText.EmptyQuery);
				}
				internal virtual void ThrowInvalidField(FieldBase field)
				{
					throw new SqlObjectException(UnsupportedField(field));
				}
				internal virtual void ThrowInvalidField(Type type)
				{
					throw new SqlObjectException(UnsupportedField(type));
				}
				/// <summary>
				/// The caught exception is kept as the inner exception, so its stack trace stays
				/// reachable beneath the fixed ExecutionFailed text.
				/// </summary>
				internal virtual void ThrowExecutionFailed(Exception innerException)
				{
					throw new SqlObjectException(SqlErrorText.ExecutionFailed, innerException);
				}
				/// <summary>
				/// Keeps the cause as the inner exception, the same way ThrowExecutionFailed does.
				/// </summary>
				internal virtual void ThrowLoadFailed(Exception innerException)
				{
					throw new SqlObjectException(SqlErrorText.LoadFailed, innerException);
				}
				internal virtual void ThrowNotSupported()
				{
					throw new SqlObjectException(SqlErrorText.NotSupported);
				}
				internal virtual void ThrowNoParameters()
				{
					throw new SqlObjectException(SqlErrorText.NoParameters);
				}
				internal virtual void ThrowNoColumns()
				{
					throw new SqlObjectException(SqlErrorText.NoColumns);
				}
				internal virtual void ThrowNoRows()
				{
					throw new SqlObjectException(SqlErrorText.NoRows);
				}
				/// <summary>
				/// The function object goes to UnsupportedFunction, which builds the text.
				/// </summary>
				internal virtual void ThrowInvalidFunction(TableUserDefinedFunction function)
				{
					throw new SqlObjectException(UnsupportedFunction(function));
				}
				internal virtual void ThrowInvalidComponent(ISqlComponent component)
				{
					throw new SqlObjectException(UnsupportedComponent(component));
				}
				internal virtual void ThrowInvalidComponent(Type type)
				{
					throw new SqlObjectException(UnsupportedComponent(type));
				}
				internal virtual void ThrowNoOwner()
				{
					throw new SqlObjectException(SqlErrorText.NoOwner);
				}
				/// <summary>
				/// This overload passes the value itself to TypeMismatch. The next one passes a
				/// Type for callers that have only the type.
				/// </summary>
				internal virtual void ThrowIncompatibleType(object value, Type expectedType)
				{
					throw new SqlObjectException(TypeMismatch(value, expectedType));
				}
				internal virtual void ThrowIncompatibleType(Type actualType, Type expectedType)
				{
					throw new SqlObjectException(TypeMismatch(actualType, expectedType));
				}
			}
		}
	}
}
