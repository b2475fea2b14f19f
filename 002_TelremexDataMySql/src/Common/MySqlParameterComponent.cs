/*
 * Wraps one Parameter as a MySqlParameter and registers it with an ISqlContainer. The constructor
 * first records whether the caller's name is kept, then derives the names once. After that,
 * ComponentSqlBuilder rebuilds the provider parameter only while Changed is set. It registers the
 * SQL marker text and the parameter under this component.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;


namespace Telremex.Data.MySql.Common
{
	using Telremex.Data.Common;

	public class MySqlParameterComponent : ParameterComponent
	{
		/// <summary>
		/// When true, Parameter.Name is used as the base name; otherwise a generated unique name
		/// replaces it.
		/// </summary>
		private bool fixedName = false;
		private MySqlParameter par = null;
		private string paramName = string.Empty;
		/// <summary>
		/// Marker text put into the SQL, from GetParameterMarker; myParamName, from
		/// GetParameterName, names the MySqlParameter itself. Both derive from paramName.
		/// </summary>
		private string paraNameTest = string.Empty;
		private string myParamName = string.Empty;
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MySqlDbType MySqlDbType
		{
			get { return this.GetMySqlDbType(); }
		}

		internal string OutName
		{
			get
			{
				return this.myParamName;
			}
		}

		internal MySqlDataFactory MyDataFactory
		{
			get { return this.GetDataFactory() as MySqlDataFactory; }
		}

		public MySqlParameterComponent(Parameter param, ISqlContainer container) :
			this(param, false, container)
		{
		}

		public MySqlParameterComponent(Parameter param, bool fixedName, ISqlContainer container) :
			base(param, container)
		{
			// SetFixedName must run before InitMySqlParameter, which reads fixedName to pick the
			// base name.
			this.SetFixedName(fixedName);

			this.InitMySqlParameter();
		}

		protected override DataFactory GetDataFactory()
		{
			return Common.MySqlDataFactory.Instance;
		}

		protected virtual bool GetFixedName()
		{
			return this.fixedName;
		}

		protected virtual MySqlDbType GetMySqlDbType()
		{
			return Common.MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(this.Parameter.DbType);
		}

		protected virtual MySqlParameter GetMySqlParameter()
		{
			return this.par;
		}

		protected virtual void SetFixedName(bool value)
		{
			// Changed is raised only on a real change, so setting the current value triggers no
			// rebuild.
			if (this.fixedName != value)
			{
				this.fixedName = value;

				this.Changed = true;
			}
		}

		protected virtual void SetMySqlParameter(MySqlParameter param)
		{
			this.par = param;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool ret = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// Each rebuild creates a fresh MySqlParameter, replacing the one held in par.
				par = new MySqlParameter(this.myParamName, null);
				par.Direction = Parameter.ParameterDirection;
				par.MySqlDbType = this.GetMySqlDbType();
				par.Size = Parameter.Size;
				// A null Value is sent as DBNull.Value, which ADO.NET providers treat as SQL NULL.
				par.Value = Parameter.Value == null ? DBNull.Value : Parameter.Value;
				if (container != null)
				{
					container.RegisterSql(this, this.paraNameTest);
					container.RegisterParameter(this, new IDataParameter[] { par });
				}
				ret = true;

				this.Changed = false;
			}
			else
			{
				// Nothing changed, so the earlier registration stands and the build still counts
				// as successful.
				ret = true;
			}

			return ret;
		}

		protected virtual void InitMySqlParameter()
		{
			// Names are computed only here, from the constructor; a later SetFixedName marks
			// Changed but does not recompute them.
			if (this.fixedName)
			{
				this.paramName = Parameter.Name;
			}
			else
			{
				this.paramName = UniqueNames.Parameter.Next();
			}
			this.myParamName = this.MyDataFactory.GetParameterName(this.paramName);
			this.paraNameTest = GetDataFactory().GetParameterMarker(this.paramName);
		}
	}
}
