using System;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Groups;

namespace Telremex.Data.SqlServerCe.Conditions
{
	/// <summary>
	/// The HAVING clause of a SQL Server Compact GROUP BY. Its conditions take their column
	/// operands from the source tables of the group, in the same way as the SELECT's WHERE.
	/// </summary>
	public sealed class SqlCeHaving : Having
	{
		private SqlCeGroupBy.ColumnCollection columns;

		public SqlCeHaving(SqlCeGroupBy.ColumnCollection columns, ISqlContainer container)
			: base(container)
		{
			this.columns = columns;
			this.SqlComplexCondition.Tables = columns.Tables;
		}

		private SqlCeSelectWhere.SelectComplexCondition SqlComplexCondition
		{
			get { return this._conditionRoot as SqlCeSelectWhere.SelectComplexCondition; }
		}

		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		/// <summary>
		/// The condition root attaches itself to this HAVING through its constructor. It runs from
		/// the base constructor, before the group columns are known; they are handed to it then.
		/// </summary>
		protected override void CreateComplexCondition()
		{
			new SqlCeSelectWhere.SelectComplexCondition(this.columns != null ? this.columns.Tables : null, this);
		}
	}
}
