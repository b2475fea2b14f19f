using System;
using System.Runtime.Serialization;

namespace Telremex.Data.OleDb.Common
{
	/// <summary>
	/// OleDbSqlObjectException
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class OleDbSqlObjectException : SqlObjectException
	{
		/// <summary>
		/// construct
		/// </summary>
		public OleDbSqlObjectException()
		{
		}

		/// <summary>
		/// construct
		/// </summary>
		/// <param name="message">Error message</param>
		public OleDbSqlObjectException(string message) : base(message)
		{
		}

		/// <summary>
		/// protected construnctor
		/// </summary>
		/// <param name="info">System.Runtime.Serialization.SerializationInfo</param>
		/// <param name="context">System.Runtime.Serialization.StreamingContext</param>
		protected OleDbSqlObjectException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
		{
		}

		/// <summary>
		/// construct
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="innerException">
		/// Exception of current Exception of neeced to nest.
		/// </param>
		public OleDbSqlObjectException(string message, Exception innerException) 
            : base(message, innerException)
		{
		}
	}
}
