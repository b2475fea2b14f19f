namespace Telremex.Data.OracleClient.Columns
{
	using System.Collections.Generic;
	using Telremex.Data.Common;
	using Telremex.Data.OracleClient.Tables;

	/// <summary>
	/// 针对查询语句的 SELECT 语法块的字段列对象。
	/// <para>
	/// <remarks>
	/// 当指定父表对象时其对应的语句块为：UserTable1.*
	/// 未指定父表对象时其对应的语句块为：*
	/// </remarks>
	/// </para>
	/// </summary>
	public sealed class OracleSelectAll : OracleSelectColumn
	{
		#region Clumn
		/// <summary>
		/// 字段对象集合。用于 VS 编辑。
		/// </summary>
		/// <summary>
		/// 字段语法块：所有字段。
		/// </summary>
		private const string CLAUSE_PLACEHOLDER = "*";
		private OracleSelectFromColumnCollection mColumnCollections = null;
		/// <summary>
		/// 字段对象集合。用于 VS 编辑。
		/// 注意，字集合不能使用计算值进行构造。
		/// </summary>
		protected OracleSelectFromColumnCollection ColumnCollections
		{
			get
			{
				return this.mColumnCollections;
			}
		}
		#endregion
		#region Instance
		/// <summary>
		/// 构造指定父表对象的OracleSelectAll对象的实例。注意，当指定父对象时字段语法块格式为：UserTable1.*。
		/// </summary>
		/// <param name="table">当前字段的父表对象。</param>
		/// <param name="container">SQL容器。</param>
		internal OracleSelectAll(OracleSelectTable table, ISqlContainer container)
			: base(new Column("*", System.Data.DbType.Object), table, container)
		{
			this.RebuildColumnCollections();
		}

		/// <summary>
		/// 设置字段对象的SQL容器。
		/// <para>
		/// <remarks>
		/// 兼容VS2008设计面板。
		/// </remarks>
		/// </para>
		/// </summary>
		/// <param name="container">SQL容器。</param>
		protected override void SetSqlContainer(ISqlContainer container)
		{
			// The base call runs first so that GetSqlContainer returns the new container before it
			// is cast below.
			base.SetSqlContainer(container);

			// 兼容VS2008设计面板。
			this.mColumnCollections = this.GetSqlContainer() as OracleSelectFromColumnCollection;
		}
		/// <summary>
		/// 拆分为SQL块。
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			// Returns true whether or not anything changed; the placeholder is registered only
			// when the column has changed since the last build, and only when a container is set.
			if (base.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				if (container != null)
				{
					container.RegisterSql(this, CLAUSE_PLACEHOLDER);
				}

				result = true;
				// Clearing the flag stops the placeholder from being registered again on the next
				// build while nothing has changed.
				base.Changed = false;
			}
			else
			{
				result = true;
			}

			return result;
		}
		/// <summary>
		/// 初始化当前实例的相关信息。
		/// <para>
		/// <remarks>
		/// 设置字段名称为 *。
		/// </remarks>
		/// </para>
		/// </summary>
		protected override void InitInstance()
		{
			base.InitInstance();

			// The name is set to "*" after the base initialization so the base cannot overwrite
			// it.
			this.SetName("*");
		}
		#endregion
		#region Private Method
		/// <summary>
		/// 为字段对象的集合赋值。
		/// </summary>
		private void RebuildColumnCollections()
		{
			if (this.ColumnCollections != null)
			{
				// Without a parent table the list is rebuilt from every table's schema. With a
				// parent table only that table's columns are added, after this column's own schema
				// is removed.
				if (this.Table == null)
				{
					this.ColumnCollections.Clear();

					foreach (OracleSelectTable table in this.ColumnCollections.Tables)
					{
						this.ColumnCollections.AddRange(table.Columns.Schema);
					}
				}
				else
				{
					this.ColumnCollections.Remove(this.ColumnSchema);
					this.ColumnCollections.AddRange(this.Table.Columns.Schema);
				}
			}
		}
		#endregion
	}
}
