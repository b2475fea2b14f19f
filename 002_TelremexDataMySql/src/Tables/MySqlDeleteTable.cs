/*
 * Builds the MySQL table part of a statement: when the table has changed, it registers its
 * backtick-quoted name with the SQL container, and it supplies the MySQL data factory and a delete
 * column schema to the shared table base.
 */
namespace Telremex.Data.MySql.Tables
{
	using System.ComponentModel;

	using Telremex.Data;
	using Telremex.Data.MySql.Columns;

	using MySqlDataFactory = Telremex.Data.MySql.Common.MySqlDataFactory;

	public class MySqlDeleteTable : Telremex.Data.Common.TableComponent
	{
		/// <summary>
		/// The cast gives null when the base schema is not a MySqlDeleteColumnSchema.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MySqlDeleteColumnSchema Columns
		{ get { return GetColumnSchema() as MySqlDeleteColumnSchema; } }

		/// <summary>
		/// 为表名添加符号后输出。
		/// </summary>
		internal string SqlName
		{ get { return string.Format("`{0}`", Name); } }

		protected internal MySqlDeleteTable(object alias, ISqlContainer container)
			: base(alias, container)
		{
		}

		/// <summary>
		/// 获取数据工厂实例。
		/// </summary>
		/// <returns>返回的实例应设置为已初始化过的。</returns>
		protected override Telremex.Data.Common.DataFactory GetDataFactory()
		{
			return MySqlDataFactory.Instance;
		}

		/// <summary>
		/// 组合 SQL 语句。
		/// </summary>
		/// <returns>如果成功组合则返回 True，否则返回 False。</returns>
		protected override bool ComponentSqlBuilder()
		{
			bool hasChanges = false;
			if (Changed) {
				ISqlContainer container = GetSqlContainer();
				if (container != null) {
					// A Name of orders is registered as `orders`; with no container, nothing is
					// registered but the change is still consumed.
					container.RegisterSql(this, SqlName);
				}
				hasChanges = true;
				// Clearing the flag keeps later builds from registering the same name again.
				Changed = false;
			}
			else {
				hasChanges = true;
			}
			return hasChanges;
		}

		protected override Telremex.Data.Common.ColumnSchema CreateColumnSchema(Column[] schema, Telremex.Data.Common.TableComponent table)
		{
			// A table of another type reaches the schema as null through this cast.
			return new MySqlDeleteColumnSchema(schema, table as MySqlDeleteTable);
		}
	}
}
