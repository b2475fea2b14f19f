using Telremex.Data;

namespace Telremex.Data.OleDb
{
	/// <summary>
	/// Represent a MIN aggenerate function of OLE DB.
	/// </summary>	
	public sealed class OleDbMin : OleDbAggregateFunction
	{
		#region Constructor
		/// <summary>
		/// Both constructors pass "MIN" as the function name; this one takes a column together with
		/// the source tables.
		/// </summary>
		public OleDbMin( Column param , OleDbSelectTableCollection tables ,
			ISqlContainer container )
			: base ( "MIN" , param , tables , container )
		{
		}

		public OleDbMin( object param , ISqlContainer container )
			: base ( "MIN" , param , container )
		{
		}
		#endregion
	}
}
