/*
 * Defines an exception subclass that adds no state or behaviour of its own and hands each
 * constructor's arguments straight to its SqlObjectException base.
 */
namespace Telremex.Data.OracleClient.Common
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable, ComVisible(true)]
    public class OracleSqlObjectException : SqlObjectException
    {
        /// <summary>
        /// The serialization constructor restores an instance from stored data; it only forwards
        /// info and context, so a subclass that adds fields must restore them itself.
        /// </summary>
        protected OracleSqlObjectException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public OracleSqlObjectException()
        {
        }

        public OracleSqlObjectException(string message) : base(message)
        {
        }

        /// <summary>
        /// innerException keeps the underlying failure attached to this exception.
        /// </summary>
        public OracleSqlObjectException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
