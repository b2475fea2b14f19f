#pragma warning disable 1591

namespace Telremex.Data.SqlClient.Columns
{
	using System.ComponentModel;
	using Telremex.Data;
	using Telremex.Data.Common;
	using Telremex.Data.SqlClient;
	using Telremex.Data.SqlClient.Tables;

	/// <summary>
	/// Column of an INSERT statement; it adds its bracket-quoted name to the SQL container when
	/// rebuilt after a change.
	/// </summary>
	public class SqlInsertColumn: ColumnComponent
	{
		/// <summary>
		/// 获取已构造SQL语句的表实例
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlInsertTable Table
		{
			get
			{
				// Yields null when the stored table is not a SqlInsertTable.
				return GetTable() as SqlInsertTable;
			}
			internal set
			{
				SetTable(value);
			}
		}

		internal string UniqueKey
		{
			get
			{
				return uniqueKey;
			}
		}

		internal string QuotedName
		{
			get
			{
				// Name is wrapped in brackets with no escaping, e.g. Name "Order Id" gives "[Order
				// Id]".
				return string.Format("[{0}]", Name);
			}
		}

		private string uniqueKey = string.Empty;

		/// <summary>
		/// 构造 <see cref="SqlInsertColumn"/> 类型的新实例
		/// </summary>
		/// <param name="container">容器实例</param>
		protected internal SqlInsertColumn(SqlInsertColumn column, ISqlContainer container) : 
				base(column, container)
		{
			// Every constructor ends here, so each instance gets its own key.
			InitInstance();
		}

		/// <summary>
		/// 构造 <see cref="SqlInsertColumn"/> 类型的新实例
		/// </summary>
		/// <param name="container">容器实例</param>
		/// <param name="allowsProperties">是否为属性</param>
		protected internal SqlInsertColumn(SqlInsertColumn column, ISqlContainer container, bool allowsProperties) : 
				base(column, container, allowsProperties)
		{
			InitInstance();
		}

		/// <summary>
		/// 构造 <see cref="SqlInsertColumn"/> 类型的新实例
		/// </summary>
		/// <param name="column">列</param>
		/// <param name="table">表</param>
		/// <param name="container">容器实例</param>
		protected internal SqlInsertColumn(Column column, SqlInsertTable table, ISqlContainer container) : 
				base(column, table, container)
		{
			InitInstance();
		}

		/// <summary>
		/// 构造 <see cref="SqlInsertColumn"/> 类型的新实例
		/// </summary>
		/// <param name="column">列</param>
		/// <param name="table">表</param>
		/// <param name="container">容器实例</param>
		/// <param name="allowsProperties">是否为属性</param>
		protected internal SqlInsertColumn(Column column, SqlInsertTable table, ISqlContainer container, bool allowsProperties) : 
				base(column, table, container, allowsProperties)
		{
			InitInstance();
		}
		
		/// <summary>
		/// 构建 SQL 语句
		/// </summary>
		/// <returns>统一返回为 <c>true</c></returns>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;
			
			// Registration only happens after a change; clearing Changed afterwards means a repeat
			// build registers nothing again.
			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();
				
				if (container != null)
				{
					// With no container nothing is registered, yet the build still reports true.
					container.RegisterSql(this, QuotedName);
				}
				
				result = true;
				
				Changed = false;
			}
			else
			{
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// 初始化 <see cref="SqlInsertColumn"/> 类型的新实例
		/// </summary>
		protected virtual void InitInstance()
		{
			// Virtual, so a subclass override runs before the subclass constructor body has
			// executed.
			uniqueKey = UniqueNames.Parameter.Next();
		}
	}
}
