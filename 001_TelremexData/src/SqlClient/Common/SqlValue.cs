namespace Telremex.Data.SqlClient.Common
{
	/// <summary>
	/// A value handed to SqlValueComponent.Value that updates the built parameter in place,
	/// without a rebuild.
	/// </summary>
	internal sealed class SqlValue
	{
		internal object InnerValue;
	}
}
