using System;

namespace Telremex.Data.SqlServerCe.Common
{
	/// <summary>
	/// A value handed to a built SqlCeValueComponent that goes straight into its parameter, without
	/// rebuilding the SQL text.
	/// </summary>
	public sealed class SqlValue
	{
		public SqlValue(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}
}
