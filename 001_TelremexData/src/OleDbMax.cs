/*
 * Builds a SQL MAX aggregate for OLE DB queries by passing the name "MAX" and its argument to the
 * OleDbAggregateFunction base.
 */
namespace Telremex.Data
{
	namespace OleDb
	{
		/// <summary>
		/// Either constructor works: one takes a Column with its select tables, the other takes a
		/// plain object argument.
		/// </summary>
		public sealed class OleDbMax : OleDbAggregateFunction
		{
			/// <summary> 
			/// 构造函数
			/// </summary>
			public OleDbMax(Column param,OleDbSelectTableCollection tables, ISqlContainer container) : 
				base("MAX",param,tables,container) {}
			/// <summary> 
			/// 构造函数
			/// </summary>
			public OleDbMax(object param,ISqlContainer container) : 
				base("MAX",param,container) {}
		}
	}
}
