/*
 * Represents one value as a SQL Server parameter that is registered with its container. The
 * constructors record the requested SqlDbType and keep the base DbType in step through the mapper.
 * Setting the type, the value or the parameter marks the component as changed. ComponentSqlBuilder
 * then builds a fresh SqlParameter and registers both its marker and the parameter with the
 * container. InitInstance must run before building, because it gives the component the unique
 * names used for the parameter and its marker.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Common
{
	public class SqlValueComponent : ValueComponent
	{
		private SqlParameter sqlParameter;
		private string idPrefix = string.Empty;
		private string variableName = string.Empty;
		private string sqlName = string.Empty;
		private SqlDbType sqlDbType = SqlDbType.Variant;
		/// <summary>
		/// When true, the builder sets the type and size even for a null value. Only the internal
		/// constructor sets it.
		/// </summary>
		private bool useSqlParameter = false;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public SqlDbType SqlDbType
		{
			get { return GetSqlDbType(); }
		}

		internal string ParameterName
		{
			get { return idPrefix; }
		}

		internal SqlDataFactory SqlFactory
		{
			get { return GetDataFactory() as SqlDataFactory; }
		}

		public SqlValueComponent(SqlDbType sqlDbType, object value, ISqlContainer container)
			: this(sqlDbType, ParameterDirection.Input, value, container)
		{ }

		/// <summary>
		/// The base receives DbType.Object first, and SetSqlDbType then replaces it with the DbType
		/// mapped from the SQL type.
		/// </summary>
		public SqlValueComponent(SqlDbType sqlDbType, System.Data.ParameterDirection direction, object value, ISqlContainer container)
			: base(DbType.Object, direction, value, container) 
		{
			SetSqlDbType(sqlDbType);
		}

		public SqlValueComponent(SqlDbType sqlDbType, int size, System.Data.ParameterDirection direction, object value, ISqlContainer container)
			: base(DbType.Object, size, direction, value, container) 
		{
			SetSqlDbType(sqlDbType);
		}

		internal SqlValueComponent(SqlDbType sqlDbType, int size, System.Data.ParameterDirection direction, bool useSqlParameter, object value, ISqlContainer container)
			: base(DbType.Object, size, direction, value, container)
		{
			SetSqlDbType(sqlDbType);
			this.useSqlParameter = useSqlParameter;
		}

		protected override DataFactory GetDataFactory()
		{
			return SqlDataFactory.Instance;
		}

		protected virtual SqlDbType GetSqlDbType()
		{
			return sqlDbType;
		}

		protected virtual SqlParameter GetSqlParameter()
		{
			return sqlParameter;
		}

		/// <summary>
		/// The override keeps sqlDbType matched to the new DbType, using the mapper's default SQL
		/// type for it.
		/// </summary>
		protected override void SetDbType(DbType dbType)
		{
			base.SetDbType(dbType);
			sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
		}

		protected override void SetValue(object value)
		{
			SqlValue sqlValue = value as SqlValue;

			// A SqlValue is unwrapped and its inner value is written straight into the parameter
			// already built, without setting Changed, so no rebuild follows. Any other value is
			// compared by reference, so two separately boxed equal numbers still count as a
			// change.
			if (sqlValue != null)
			{
				this._value = sqlValue.InnerValue;
				sqlParameter.Value = Value == null ? DBNull.Value : Value;
			}
			else if (this._value != value)
			{
				this._value = value;
				Changed = true;
			}
		}

		protected virtual void SetSqlParameter(SqlParameter param)
		{
			if (sqlParameter != param)
			{
				sqlParameter = param;
				Changed = true;
			}
		}

		protected virtual void SetSqlDbType(SqlDbType sqlDbType)
		{
			// The field starts as Variant, so passing Variant leaves the base DbType as Object and
			// Changed unset.
			if (!this.sqlDbType.Equals(sqlDbType))
			{
				this.sqlDbType = sqlDbType;
				base.SetDbType(SqlDbTypeMapper.Instance.GetDefaultDbType(sqlDbType));
				Changed = true;
			}
		}

		protected override bool ComponentSqlBuilder()
		{
			bool returnValue = false;

			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();

				// Each rebuild replaces the previous parameter object rather than updating it.
				sqlParameter = new SqlParameter(idPrefix, null);
				sqlParameter.Direction = Direction;

				if (useSqlParameter)
				{
					sqlParameter.SqlDbType = SqlDbType;
					sqlParameter.Size = Size;
					sqlParameter.Value = Value == null ? DBNull.Value : Value;
				}
				else
				{
					// A null value sends DBNull without setting a type or size on the parameter.
					if (Value == null)
						sqlParameter.Value = DBNull.Value;
					else
					{
						sqlParameter.SqlDbType = SqlDbType;
						sqlParameter.Size = Size;
						sqlParameter.Value = Value;
					}
				}

				// Output parameters need a size; a value type without auto layout gets its marshalled
				// byte size, e.g. 4 when the mapped type is Int32, and a string gets int.MaxValue.
				if (sqlParameter.Direction == ParameterDirection.Output && sqlParameter.Size < 1)
				{
					Type type = SqlDbTypeMapper.Instance.GetDefaultType(sqlParameter.SqlDbType);
					
					if (type.IsValueType && !type.IsAutoLayout)
						sqlParameter.Size = System.Runtime.InteropServices.Marshal.SizeOf(type);
					else if (type == typeof(string))
						sqlParameter.Size = int.MaxValue;
				}

				// The marker is registered for the SQL text, and the parameter for the command.
				// Without a container, the parameter is built but goes nowhere.
				if (container != null)
				{
					container.RegisterSql(this, sqlName);
					container.RegisterParameter(this, new IDataParameter[] { sqlParameter });
				}

				returnValue = true;
				Changed = false;
			}
			else
				returnValue = true;

			// The method returns true both when it rebuilds and when nothing has changed.
			return returnValue;
		}

		protected override void InitInstance()
		{
			base.InitInstance();

			// The unique variable name is the source of both the parameter name returned by
			// ParameterName and the marker written into the SQL.
			variableName = UniqueNames.Parameter.Next();
			idPrefix = SqlFactory.GetParameterName(variableName);
			sqlName = SqlFactory.GetParameterMarker(variableName);
		}
	}
}
