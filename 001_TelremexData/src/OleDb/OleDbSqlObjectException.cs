using System;
using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    /// <summary>
    /// The exception that is thrown when the Sql components violate sql object model rules
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OleDbSqlObjectException : SqlObjectException
    {
        #region Constructors

        public OleDbSqlObjectException()
            : base() { }

        public OleDbSqlObjectException(string message)
            : base(message) { }

        /// <summary>
        /// This constructor is needed so the serializable exception can be rebuilt on
        /// deserialization.
        /// </summary>
        protected OleDbSqlObjectException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public OleDbSqlObjectException(string message, System.Exception innerException)
            : base(message, innerException) { }

        #endregion
    }
}
