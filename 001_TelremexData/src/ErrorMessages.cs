/*
 * Builds the error text for SQL statement failures, one protected virtual method per kind of
 * failure, so a subclass can override any single message. Each method picks a resource string from
 * SR and fills it with string.Format, passing types through MessageProvider.FormatValue. Overloads
 * that take an object name that object's runtime type, while the Type overloads format the given
 * type directly. Several methods first check for missing input and return a fixed message with no
 * placeholders.
 */
using System;
using Telremex.Data.Common;

namespace Telremex.Data
{
	internal sealed partial class ErrorMessages
	{
		internal partial class SqlMessages : Telremex.Diagnostics.MessageProvider
		{
			internal partial class Statements : ActionHandlerHelper.ErrorActionHandler.ErrorMessageProvider
			{
				#region Stored Functions

				protected virtual string GetStoredFunctionMessage(IStoredFunction function)
				{
					// A null function returns fixed text; otherwise the message names the runtime
					// class of the function, not the interface it was passed as.
					if (function == null)
					{
						return SR.NullStoredFunction;
					}
					return string.Format(SR.UnsupportedStoredFunction, Telremex.Diagnostics.MessageProvider.FormatValue(function.GetType()));
				}

				#endregion

				#region Members

				protected virtual string GetMemberMessage(Type type, string name, object value)
				{
					// A missing name or a null value falls back to a message naming only the
					// owning type. So name "Id" with value null gives the invalid-member text,
					// while "Id" with value 5 gives the mismatch text naming the runtime type of
					// 5.
					if (string.IsNullOrEmpty(name) || value == null)
					{
						return string.Format(SR.InvalidMember, Telremex.Diagnostics.MessageProvider.FormatValue(type));
					}
					return string.Format(SR.MemberTypeMismatch, Telremex.Diagnostics.MessageProvider.FormatValue(type), name, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()));
				}

				protected virtual string GetMemberMessage(Type type, string name, Type valueType)
				{
					// This overload has no fallback: the name is formatted exactly as given.
					return string.Format(SR.MemberTypeMismatch, Telremex.Diagnostics.MessageProvider.FormatValue(type), name, Telremex.Diagnostics.MessageProvider.FormatValue(valueType));
				}

				#endregion

				#region Components

				protected virtual string GetComponentMessage(ISqlComponent component, object value)
				{
					// Component and value go into the format unconverted, so their own string
					// conversion decides how they read.
					return string.Format(SR.ComponentValueNotSupported, component, value);
				}

				protected virtual string GetNameMessage(string name)
				{
					return string.Format(SR.NameNotFound, name);
				}

				#endregion

				#region Parameters

				protected virtual string GetParameterMessage(string name, object value)
				{
					// The same missing-name-or-value fallback as for members, but with a fixed
					// message that names nothing.
					if (string.IsNullOrEmpty(name) || value == null)
					{
						return SR.ParameterNameOrValueMissing;
					}
					return string.Format(SR.ParameterTypeNotSupported, name, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()));
				}

				protected virtual string GetParameterMessage(string name, Type valueType)
				{
					return string.Format(SR.ParameterTypeNotSupported, name, Telremex.Diagnostics.MessageProvider.FormatValue(valueType));
				}

				#endregion

				#region Columns

				protected virtual string GetColumnMessage(string name, object value)
				{
					// A missing column name or a null value returns fixed text instead of
					// formatting a blank name.
					if (string.IsNullOrEmpty(name) || value == null)
					{
						return SR.ColumnNameOrValueMissing;
					}
					return string.Format(SR.ColumnTypeNotSupported, name, Telremex.Diagnostics.MessageProvider.FormatValue(value.GetType()));
				}

				protected virtual string GetColumnMessage(string name, Type valueType)
				{
					return string.Format(SR.ColumnTypeNotSupported, name, Telremex.Diagnostics.MessageProvider.FormatValue(valueType));
				}

				#endregion

				#region Relations

				protected virtual string GetRelationMessage(object entity, RelationTableCollection relations)
				{
					if (entity == null || relations == null)
					{
						// A null in either argument returns fixed text; otherwise the entity's
						// runtime type is passed on to the Type overload.
						return SR.RelationArgumentsMissing;
					}
					return GetRelationMessage(entity.GetType(), relations);
				}

				protected virtual string GetRelationMessage(Type entityType, RelationTableCollection relations)
				{
					return string.Format(SR.RelationNotFound, Telremex.Diagnostics.MessageProvider.FormatValue(entityType), relations);
				}

				#endregion

				#region Tables and Types

				protected virtual string GetTableMessage(string tableName)
				{
					if (string.IsNullOrEmpty(tableName))
					{
						// A null or empty table name gets its own message, so the not-found text
						// is only produced for a real name.
						return SR.EmptyTableName;
					}
					return string.Format(SR.TableNotFound, tableName);
				}

				protected virtual string GetTypeMessage(Type type)
				{
					return string.Format(SR.TypeNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(type));
				}

				protected virtual string GetContainerMessage(ISqlContainer container)
				{
					// The message names the runtime class of the container.
					return string.Format(SR.ContainerNotSupported, Telremex.Diagnostics.MessageProvider.FormatValue(container.GetType()));
				}

				#endregion
			}
		}
	}
}
