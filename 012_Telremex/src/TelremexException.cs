/*
 * Defines a base exception deriving from ApplicationException; each constructor passes its
 * message, inner exception or serialization data straight to the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Telremex
{
    /// <summary>
    /// Базовый класс для пользовательских исключений.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public class TelremexException : ApplicationException
    {
        public TelremexException()
            : base()
        { }

        public TelremexException(string message)
            : base(message)
        { }

        /// <summary>
        /// Used by the serializer to rebuild a deserialized instance from stored data.
        /// </summary>
        protected TelremexException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public TelremexException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
