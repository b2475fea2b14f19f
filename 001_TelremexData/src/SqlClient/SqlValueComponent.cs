/*
 * Turns one value into a SqlClient parameter for a generated SQL statement. Each build, run only
 * when Changed is set, creates a new SqlParameter that carries the component's type, direction and
 * value. It then registers placeholder text and that one parameter with the container. The name
 * and placeholder both come from a random string created in InitInstance.
 */
namespace Telremex.Data.SqlClient
{
    using System;
	using System.Data;
	using System.Data.SqlClient;
	using Telremex.Data.Common;

	public class SqlValueComponent : ValueComponent
    {
		private SqlDbType dataType = SqlDbType.Variant;
		private SqlParameter sqlParam = null;
		private string original = string.Empty;
		private string sqlText = string.Empty;
		private string parameterSql = string.Empty;

		public SqlDbType SqlDbType
		{
			get { return this.GetSqlDbType(); }
		}

		internal string PrepareSqlText
		{
			// Unlike the OleDb version, there is no DEFAULT case, so this is always the parameter
			// name.
			get { return this.sqlText; }
		}

		internal SqlDataFactory DataFactory
		{
			get { return this.GetDataFactory() as SqlDataFactory; }
		}

		public SqlValueComponent(SqlDbType sqlDbType, object value, ISqlContainer container)
			: this(sqlDbType, ParameterDirection.Input, value, container)
		{
		}

		public SqlValueComponent(SqlDbType sqlDbType, ParameterDirection direction, object value, ISqlContainer container)
			: base(DbType.Object, direction, value, container)
		{
			this.SetSqlDbType(sqlDbType);
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// A fresh parameter is created on each build, replacing any object set through
				// SetSqlParameter.
				this.sqlParam = new SqlParameter(this.sqlText, null);
				this.sqlParam.SqlDbType = this.SqlDbType;
				this.sqlParam.Direction = this.Direction;
				// A null Value is bound as DBNull.Value.
				this.sqlParam.Value = (this.Value != null) ? this.Value : DBNull.Value;
				if (container != null)
                {
                    this.GetSqlContainer().RegisterSql(this, this.parameterSql);
					container.RegisterParameter(this, new IDataParameter[] { this.sqlParam });
                }
                result = true;
				this.Changed = false;
			}
			else
				result = true;

			return result;
        }

		protected override DataFactory GetDataFactory()
		{
			return SqlDataFactory.Instance;
		}

		protected virtual SqlDbType GetSqlDbType()
		{
			return this.dataType;
		}

		protected virtual SqlParameter GetSqlParameter()
		{
			return this.sqlParam;
		}

		protected virtual void SetSqlParameter(SqlParameter param)
		{
			if (this.sqlParam != param)
			{
				this.sqlParam = param;
				// Replacing the parameter marks the component changed, so the next build recreates
				// it from the current type, direction and value.
				this.Changed = true;
			}
		}

		protected virtual void SetSqlDbType(SqlDbType sqlDbType)
		{
			if (!this.dataType.Equals(sqlDbType))
			{
				this.dataType = sqlDbType;
				base.SetDbType(SqlDbTypeMapper.Instance.GetDefaultDbType(sqlDbType));
				this.Changed = true;
			}
		}

		protected override void InitInstance()
		{
			base.InitInstance();
			// One random string feeds both the parameter name and the placeholder SQL, so the two
			// stay consistent.
			this.original = DataFactories.CreateRandomString();
			this.sqlText = this.DataFactory.CreateParameterName(this.original);
			this.parameterSql = this.DataFactory.CreateParameterSql(this.original);
		}
	}
}
