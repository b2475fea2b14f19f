using System;
using System.Globalization;
using System.Text;

namespace Telremex.Data
{
    /// <summary>
    /// Throws the library's exceptions. Every method throws and never returns, so a call marks a
    /// point the caller cannot pass. One class serves every provider; paramName becomes the
    /// exception's ParamName.
    /// </summary>
    public static class ExceptionHelper
    {
        #region Arguments

        public static void ThrowArgumentNull(string paramName)
        {
            throw new ArgumentNullException(paramName);
        }

        /// <summary>
        /// A required text, such as a connection string, is null or empty.
        /// </summary>
        public static void ThrowArgumentNullOrEmpty(string paramName)
        {
            throw new ArgumentException(Format(ErrorText.ArgumentNullOrEmpty, paramName), paramName);
        }

        public static void ThrowArgumentOutOfRange(string paramName, object value)
        {
            throw new ArgumentOutOfRangeException(paramName, value, Format(ErrorText.ArgumentOutOfRange, paramName, value));
        }

        /// <summary>
        /// A value whose type or identity the callee cannot use.
        /// </summary>
        public static void ThrowTypeMismatch(string paramName, object value)
        {
            throw new ArgumentException(Format(ErrorText.TypeMismatch, paramName, TypeName(value)), paramName);
        }

        /// <summary>
        /// A property of the argument holds a value other than the expected one(s).
        /// </summary>
        public static void ThrowInvalidPropertyValue(string paramName, string propertyName, object value, object expected)
        {
            throw new ArgumentException(Format(ErrorText.InvalidPropertyValue, propertyName, TypeName(value), Describe(expected)), paramName);
        }

        #endregion

        #region Components

        /// <summary>
        /// The container already holds this component or one that plays the same part, or it holds
        /// no room for more.
        /// </summary>
        public static void ThrowComponentExists(string paramName, ISqlComponent component, ISqlContainer container)
        {
            throw new ArgumentException(Format(ErrorText.ComponentExists, TypeName(component), TypeName(container)), paramName);
        }

        public static void ThrowComponentNotRemovable(string paramName, ISqlComponent component, ISqlContainer container)
        {
            throw new ArgumentException(Format(ErrorText.ComponentNotRemovable, TypeName(component), TypeName(container)), paramName);
        }

        /// <summary>
        /// The component given as anchor is not in the container.
        /// </summary>
        public static void ThrowComponentNotFound(ISqlComponent component)
        {
            throw new ArgumentException(Format(ErrorText.ComponentNotFound, TypeName(component)));
        }

        /// <summary>
        /// The component is of a kind the callee does not take.
        /// </summary>
        public static void ThrowInvalidComponent(string paramName, object component)
        {
            throw new ArgumentException(Format(ErrorText.InvalidComponent, TypeName(component)), paramName);
        }

        /// <summary>
        /// The container takes only components of the listed types.
        /// </summary>
        public static void ThrowInvalidComponentType(string paramName, ISqlContainer container, params Type[] expectedTypes)
        {
            throw new ArgumentException(Format(ErrorText.InvalidComponentType, TypeName(container), Describe(expectedTypes)), paramName);
        }

        /// <summary>
        /// The component needs a newer server version than the one set on its statement.
        /// </summary>
        public static void ThrowVersionNotSupported(ISqlComponent component, object version)
        {
            throw new NotSupportedException(Format(ErrorText.VersionNotSupported, TypeName(component), version));
        }

        /// <summary>
        /// Brackets, conditions and logical operators of a complex condition do not alternate
        /// properly.
        /// </summary>
        public static void ThrowInvalidCondition()
        {
            throw new InvalidOperationException(ErrorText.InvalidCondition);
        }

        #endregion

        #region Columns and schema

        public static void ThrowColumnNotFound(string columnName)
        {
            throw new ArgumentException(Format(ErrorText.ColumnNotFound, columnName));
        }

        public static void ThrowColumnExists(string paramName)
        {
            throw new ArgumentException(ErrorText.ColumnExists, paramName);
        }

        /// <summary>
        /// The column cannot be used here (read-only, wrong table or wrong type).
        /// </summary>
        public static void ThrowInvalidColumn(string paramName, string columnName)
        {
            throw new ArgumentException(Format(ErrorText.InvalidColumn, columnName), paramName);
        }

        /// <summary>
        /// A data schema class lacks the field a mapped column names.
        /// </summary>
        public static void ThrowFieldNotFound(Type attributeType, string fieldName, object dataSchema)
        {
            throw new ArgumentException(Format(ErrorText.FieldNotFound, fieldName, TypeName(dataSchema), attributeType != null ? attributeType.Name : string.Empty));
        }

        /// <summary>
        /// A field or class carries an attribute that needs another attribute beside it.
        /// </summary>
        public static void ThrowAttributeNotApplied(Type attributeType, string memberName, Type requiredAttributeType)
        {
            throw new InvalidOperationException(Format(ErrorText.AttributeNotApplied, attributeType != null ? attributeType.Name : string.Empty, memberName, requiredAttributeType != null ? requiredAttributeType.Name : string.Empty));
        }

        /// <summary>
        /// The return value of a function is set twice, or not at all.
        /// </summary>
        public static void ThrowInvalidReturn()
        {
            throw new InvalidOperationException(ErrorText.InvalidReturn);
        }

        #endregion

        #region Commands

        public static void ThrowSqlBuildFailed()
        {
            throw new SqlObjectException(ErrorText.SqlBuildFailed);
        }

        public static void ThrowExecuteFailed(Exception innerException)
        {
            throw new SqlObjectException(Format(ErrorText.ExecuteFailed, innerException != null ? innerException.Message : string.Empty), innerException);
        }

        #endregion

        #region Formatting

        private static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        private static string TypeName(object value)
        {
            if (value == null)
            {
                return "null";
            }
            return value.GetType().Name;
        }

        private static string Describe(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is Type)
            {
                return ((Type)value).Name;
            }
            if (value is Array)
            {
                StringBuilder text = new StringBuilder();
                foreach (object item in (Array)value)
                {
                    if (text.Length > 0)
                    {
                        text.Append(", ");
                    }
                    text.Append(Describe(item));
                }
                return text.ToString();
            }
            return value.ToString();
        }

        #endregion
    }
}
