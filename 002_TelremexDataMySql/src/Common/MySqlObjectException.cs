/*
 * Derives from SqlObjectException without adding members, so callers can catch it separately; each
 * constructor passes its arguments unchanged to the base.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Telremex.Data.MySql.Common
{
	[Serializable()]
	[ComVisible(true)]
	public class MySqlObjectException : SqlObjectException
	{
		#region Constructors.
		
		public MySqlObjectException() : base()
		{
		}
		
		public MySqlObjectException(string message) : base(message)
		{
		}
		
		/// <summary>
		/// Deserialization constructor, used when a serialized instance is rebuilt; the base
		/// restores the message and inner exception.
		/// </summary>
		protected MySqlObjectException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		public MySqlObjectException(string message, Exception innerException) : base(message, innerException)
		{
		}
		
		#endregion
	}
}
