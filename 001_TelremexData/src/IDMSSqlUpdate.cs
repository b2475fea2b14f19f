/*
 * Every method here is a virtual hook on Element (an inner class of PreUpdate) that fails at once
 * by throwing an ArgumentException. The exception's message comes from a message helper given the
 * method's non-id arguments, and the id string becomes the exception's ParamName. None of the
 * methods returns normally, keeps state or needs a call order. A derived Element can override any
 * of them to handle the case instead of throwing.
 */
using System;
using System.Data;
using System.Resources;
using System.Configuration.Provider;
using System.Management;
using System.Windows.Forms;
using System.Xml.Serialization;
using Telremex.Errors;
namespace Telremex.Data
{
    internal sealed partial class IDMSSqlUpdate
    {
        #region Instance class: PreUpdate

        internal partial class PreUpdate : Telremex.Diagnostics.MessageProvider
        {
            internal partial class Element : Metadatas.DataMessages.DataTypeMessages
            {
                #region Generated Instance method: GetTable

                /// <summary>
                /// Throws unconditionally, so a caller that reaches this hook never gets past it
                /// unless a subclass overrides it.
                /// </summary>
                internal virtual void GetTable(string tableID, ITableComponent tableComponent, ISqlMapper mapper)
                {
                    // The message is built before the exception exists, so if TableNotMapped
                    // itself throws, that exception propagates instead of this ArgumentException;
                    // tableID is readable later as ParamName.
                    throw new System.ArgumentException(TableNotMapped(tableComponent, mapper), tableID);
                }

                #endregion // Generated Instance method: GetTable

                #region Generated Instance method: GetColumn

                internal virtual void GetColumn(string columnID, ISelect select, int index)
                {
                    // Both the select and the index feed SelectNotSupported, so the message can
                    // point at one entry of the select while columnID names the argument.
                    throw new System.ArgumentException(SelectNotSupported(select, index), columnID);
                }

                #endregion // Generated Instance method: GetColumn

                #region Generated Instance method: GetParameter

                internal virtual void GetParameter(string parameterID, ProviderName providerName)
                {
                    // Only the provider name shapes the message; parameterID is carried solely as
                    // ParamName.
                    throw new System.ArgumentException(ProviderNotSupported(providerName), parameterID);
                }

                #endregion // Generated Instance method: GetParameter

                #region Generated Instance method: GetParameterValue

                internal virtual void GetParameterValue(string parameterValueID, object value)
                {
                    // This overload binds when the argument's compile-time type is object, so a
                    // Type held in an object variable lands here rather than in the Type overload
                    // below.
                    throw new System.ArgumentException(TypeNotSupported(value), parameterValueID);
                }

                #endregion // Generated Instance method: GetParameterValue

                #region Generated Instance method: GetParameterValue

                /// <summary>
                /// Chosen when the compiler sees a System.Type argument; the message then describes
                /// the type itself instead of a value.
                /// </summary>
                internal virtual void GetParameterValue(string parameterValueID, System.Type type)
                {
                    throw new System.ArgumentException(TypeNotSupported(type), parameterValueID);
                }

                #endregion // Generated Instance method: GetParameterValue

                #region Generated Instance method: GetProcedureParameter

                internal virtual void GetProcedureParameter(string parameterValueID, object value, System.Type type)
                {
                    // Passes both the value and the target type to ConversionNotSupported, so the
                    // message can name the source and the destination of the attempted conversion.
                    throw new System.ArgumentException(ConversionNotSupported(value, type), parameterValueID);
                }

                #endregion // Generated Instance method: GetProcedureParameter

                #region Generated Instance method: GetProcedureParameter

                internal virtual void GetProcedureParameter(string parameterValueID, object value, System.Type[] types)
                {
                    // Same as the single-type overload, but the message receives every candidate
                    // type; an empty array still throws.
                    throw new System.ArgumentException(ConversionNotSupported(value, types), parameterValueID);
                }

                #endregion // Generated Instance method: GetProcedureParameter

                #region Generated Instance method: GetResult

                internal virtual void GetResult(string id, object value, System.Data.ParameterDirection direction)
                {
                    // The parameter direction (Input, Output, InputOutput or ReturnValue) is
                    // passed with the value to OptionNotSupported.
                    throw new System.ArgumentException(OptionNotSupported(value, direction), id);
                }

                #endregion // Generated Instance method: GetResult

                #region Generated Instance method: GetResult

                internal virtual void GetResult(string id, object value, System.Enum[] values)
                {
                    // Passes an array of enum values instead of one ParameterDirection, so the
                    // message can cover several options at once.
                    throw new System.ArgumentException(OptionNotSupported(value, values), id);
                }

                #endregion // Generated Instance method: GetResult

                #region Generated Instance method: GetValueType

                internal virtual void GetValueType(string id, System.Type type)
                {
                    // The only GetValueType overload that uses TypeInstanceInvalid; all the others
                    // build their message with GetMessage.
                    throw new System.ArgumentException(TypeInstanceInvalid(type), id);
                }

                internal virtual void GetValueType(string id, System.Type[] types)
                {
                    // The overloads from here on differ only in argument shape (one Type, Type
                    // array or TypeReference, with or without expected types), and the compiler
                    // picks one from the static argument types.
                    throw new System.ArgumentException(GetMessage(types), id);
                }

                internal virtual void GetValueType(string id, Telremex.Errors.TypeReference errorType)
                {
                    throw new System.ArgumentException(GetMessage(errorType), id);
                }

                internal virtual void GetValueType(string id, System.Type type, System.Type expectedType)
                {
                    // Example: GetValueType("x", typeof(string), typeof(int)) binds here and
                    // passes both types to GetMessage before throwing with ParamName "x".
                    throw new System.ArgumentException(GetMessage(type, expectedType), id);
                }

                internal virtual void GetValueType(string id, System.Type type, System.Type[] expectedTypes)
                {
                    throw new System.ArgumentException(GetMessage(type, expectedTypes), id);
                }

                internal virtual void GetValueType(string id, System.Type[] types, System.Type expectedType)
                {
                    throw new System.ArgumentException(GetMessage(types, expectedType), id);
                }

                internal virtual void GetValueType(string id, System.Type[] types, System.Type[] expectedTypes)
                {
                    throw new System.ArgumentException(GetMessage(types, expectedTypes), id);
                }

                internal virtual void GetValueType(string id, Telremex.Errors.TypeReference errorType, System.Type expectedType)
                {
                    // The TypeReference overloads take a Telremex.Errors.TypeReference in place of
                    // a System.Type for the actual type.
                    throw new System.ArgumentException(GetMessage(errorType, expectedType), id);
                }

                internal virtual void GetValueType(string id, Telremex.Errors.TypeReference errorType, System.Type[] expectedTypes)
                {
                    throw new System.ArgumentException(GetMessage(errorType, expectedTypes), id);
                }

                #endregion // Generated Instance method: GetValueType

                #region Generated Instance method: GetListOfValues

                internal virtual void GetListOfValues(string id, ISqlContainer container, ISqlComponent[] elements)
                {
                    // Passes the container and its component instances to ComponentsNotSupported,
                    // so the message can name the parts that caused the failure.
                    throw new System.ArgumentException(ComponentsNotSupported(container, elements), id);
                }

                #endregion // Generated Instance method: GetListOfValues

                #region Generated Instance method: GetListOfValues

                internal virtual void GetListOfValues(string id, ISqlContainer container, System.Type[] elementTypes)
                {
                    // Same as above but works from element types, which is useful when no
                    // component instances exist yet.
                    throw new System.ArgumentException(ComponentsNotSupported(container, elementTypes), id);
                }

                #endregion // Generated Instance method: GetListOfValues
            }
        }

        #endregion // Instance class: PreUpdate
    }
}
