using System;

namespace Telremex.Data
{
	/// <summary>
	/// Exception SqlObject
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SqlObjectException : System.ApplicationException
	{
		/// <summary>
		/// construct
		/// </summary>
		public SqlObjectException()
		{
		}

		/// <summary>
		/// construct
		/// </summary>
		/// <param name="message">Error message</param>
		public SqlObjectException(string message) : base(message)
		{
		}

		/// <summary>
		/// protected construnctor
		/// </summary>
		/// <param name="info">System.Runtime.Serialization.SerializationInfo</param>
		/// <param name="context">System.Runtime.Serialization.StreamingContext</param>
		protected SqlObjectException(
			System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// construct
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="innerException">
		/// Exception of current Exception of neeced to nest.
		/// </param>
		public SqlObjectException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
