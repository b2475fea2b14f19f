/*
 * Extends the shared binary expression with a SqlDbType that stays in step with the base DbType
 * through SqlDbTypeMapper. A component built without a type works from DbType, and each DbType
 * change also updates the SqlDbType. A component built with a SqlDbType passes DbType.Object to
 * the base, then applies the chosen SqlDbType, which sets the DbType to that type's default.
 */
using System;
using System.Data;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Expressions
{
	public class SqlCeBinaryExpressionComponent: BinaryExpressionComponent
	{
		/// <summary>
		/// Starts as Variant. Because of this, passing Variant to the typed constructors changes
		/// nothing, and the DbType is left as DbType.Object.
		/// </summary>
		private SqlDbType sqlDbType = SqlDbType.Variant;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public SqlDbType SqlDbType
		{
			get {
				return GetSqlDbType();
			}
		}

		public SqlCeBinaryExpressionComponent(object firstValue, ArithmeticOperator op, object secondValue, ISqlContainer container)
			: base(firstValue, op, secondValue, container)
		{
		}

		public SqlCeBinaryExpressionComponent(SqlDbType sqlDbType, object firstValue, ArithmeticOperator op, object secondValue, ISqlContainer container)
			: base(DbType.Object, firstValue, op, secondValue, container)
		{
			SetSqlDbType(sqlDbType);
		}

		public SqlCeBinaryExpressionComponent(object firstValue, ComparisonOperator op, object secondValue, ISqlContainer container)
			: base(firstValue, op, secondValue, container)
		{
		}

		public SqlCeBinaryExpressionComponent(SqlDbType sqlDbType, object firstValue, ComparisonOperator op, object secondValue, ISqlContainer container)
			: base(DbType.Object, firstValue, op, secondValue, container)
		{
			SetSqlDbType(sqlDbType);
		}

		public SqlCeBinaryExpressionComponent(object firstValue, LogicalOperator op, object secondValue, ISqlContainer container)
			: base(firstValue, op, secondValue, container)
		{
		}

		public SqlCeBinaryExpressionComponent(SqlDbType sqlDbType, object firstValue, LogicalOperator op, object secondValue, ISqlContainer container)
			: base(DbType.Object, firstValue, op, secondValue, container)
		{
			SetSqlDbType(sqlDbType);
		}

		protected override Telremex.Data.Common.DataFactory GetDataFactory()
		{
			return Telremex.Data.SqlServerCe.Common.SqlCeDataFactory.Instance;
		}

		/// <summary>
		/// Keeps sqlDbType in step with every DbType change by asking the mapper for the default
		/// SqlDbType. Unmapped DbTypes yield Variant.
		/// </summary>
		protected override void SetDbType(DbType dbType)
		{
			base.SetDbType(dbType);

			this.sqlDbType = Telremex.Data.SqlServerCe.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
		}

		protected virtual SqlDbType GetSqlDbType()
		{
			return this.sqlDbType;
		}

		/// <summary>
		/// Calls base.SetDbType rather than the override. Going through the override would map the
		/// DbType back again and could replace the requested SqlDbType: Image, for example, could
		/// be replaced by the default for its DbType.
		/// </summary>
		protected virtual void SetSqlDbType(SqlDbType sqlDbType)
		{
			if (!this.sqlDbType.Equals(sqlDbType))
			{
				this.sqlDbType = sqlDbType;
				base.SetDbType(Telremex.Data.SqlServerCe.Common.SqlDbTypeMapper.Instance.GetDefaultDbType(sqlDbType));
			}
		}
	}
}
