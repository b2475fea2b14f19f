/*
 * Defines an exception type for SqlClient code that derives from SqlObjectException and passes
 * each constructor's arguments unchanged to the matching base constructor.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Common
{
    [Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SqlClientSqlObjectException : SqlObjectException
    {
        public SqlClientSqlObjectException()
        {

        }

		public SqlClientSqlObjectException(string message) : base(message)
        {

        }

		/// <summary>
		/// Rebuilds the exception during deserialization; this class adds no fields, so the base
		/// class restores all state.
		/// </summary>
		protected SqlClientSqlObjectException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
        {

        }

		public SqlClientSqlObjectException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
