#pragma warning disable 1591

namespace Telremex.Data.SqlClient.Columns
{
	using Telremex.Data;
	using Telremex.Data.Common;
	using Telremex.Data.SqlClient;
	using Telremex.Data.SqlClient.Tables;

	/// <summary>
	/// The "*" entry: rather than registering itself, it fills its column collection with every
	/// schema column.
	/// </summary>
	public sealed class SqlInsertAll : SqlInsertColumn
	{
		private SqlInsertColumnCollection columnCollections;
		
		/// <summary>
		/// 获取已构造 SQL 语句的列集合实例
		/// </summary>
		protected SqlInsertColumnCollection ColumnCollections
		{
			get
			{
				return columnCollections;
			}
		}

		/// <summary>
		/// 构造 <see cref="SqlInsertAll"/> 类型的新实例
		/// </summary>
		/// <param name="table">表</param>
		/// <param name="container">容器实例</param>
		internal SqlInsertAll(SqlInsertTable table, ISqlContainer container) : 
				base(new Column(), table, container)
		{
			// The name goes through SetName, so QuotedName would give "[*]", but this type never
			// registers it.
			SetAllName();
			LoadAllColumns();
		}
		
		/// <summary>
		/// 设置容器实例
		/// </summary>
		/// <param name="container">容器实例</param>
		protected override void SetSqlContainer(ISqlContainer container)
		{
			base.SetSqlContainer(container);
			
			// Null when the container is not a SqlInsertColumnCollection; LoadAllColumns then does
			// nothing.
			columnCollections = GetSqlContainer() as SqlInsertColumnCollection;
		}
		
		/// <summary>
		/// 构建 SQL 语句
		/// </summary>
		/// <returns>统一返回为 <c>true</c></returns>
		protected override bool ComponentSqlBuilder()
		{
			// 包含列集合的构造，不需要注册 SQL 语句
			return true;
		}
		
		private void SetAllName()
		{
			SetName("*");
		}
		
		private void LoadAllColumns()
		{
			if (ColumnCollections != null)
			{
				// Clearing first keeps a repeat load from adding schema columns twice.
				ColumnCollections.Clear();
				ColumnCollections.AddRange(Table.Columns.Schema);
			}
		}
	}
}
