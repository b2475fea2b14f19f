/*
 * Exception type for SQL object errors in the Oracle client. Each constructor only forwards to the
 * matching SqlObjectException constructor.
 */
using System;
using System.Runtime.InteropServices;

using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    [Serializable]
    [ComVisible(true)]
    public class OracleSqlObjectException : SqlObjectException
    {
        public OracleSqlObjectException()
        {
        }

        public OracleSqlObjectException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Deserialization constructor, required by the Serializable attribute; it restores only
        /// the base state.
        /// </summary>
        protected OracleSqlObjectException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public OracleSqlObjectException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
