using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Common {
	/// <summary>
	/// The exception that is thrown when SQL error occurs in an SQL-object (table, field, view or trigger).
	/// </summary>
	[Serializable, ComVisible(true)]
	public class SqlCeSqlObjectException : SqlObjectException {
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlCeSqlObjectException"/> class.
		/// </summary>
		public SqlCeSqlObjectException() : base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlCeSqlObjectException"/> class with a specified error message.
		/// </summary>
		public SqlCeSqlObjectException(String message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlCeSqlObjectException"/> class with serialized data.
		/// </summary>
		protected SqlCeSqlObjectException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlCeSqlObjectException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		public SqlCeSqlObjectException(String message, Exception innerException) : base(message, innerException) { }
	}
}
