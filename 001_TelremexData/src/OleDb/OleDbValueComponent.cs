/*
 * Turns one value into an OleDb parameter for a generated SQL statement. When built, it registers
 * either the keyword DEFAULT with a null parameter array, or placeholder text together with a
 * single OleDbParameter. A random string created in InitInstance yields both the parameter name
 * and the placeholder text, so the two always refer to the same parameter.
 */
namespace Telremex.Data.OleDb
{
    using System;
	using System.Data;
	using System.Data.OleDb;
	using Telremex.Data.Common;

	public class OleDbValueComponent : ValueComponent
    {
		private OleDbType dataType = OleDbType.Variant;
		private OleDbParameter oleParam = null;
		private string original = string.Empty;
		private string sqlText = string.Empty;
		private string parameterSql = string.Empty;

		public OleDbType OleDbType
		{
			get { return this.GetOleDbType(); }
		}

		public bool IsDefaultValue
		{
			// True only when Value is the string "DEFAULT" with that exact case; any other type or
			// spelling is bound as a parameter.
			get { return "DEFAULT".Equals(this.Value); }
		}

		internal string PrepareSqlText
		{
			get { return this.GetPrepareSqlText(); }
		}

		internal OleDbDataFactory DataFactory
		{
			get { return this.GetDataFactory() as OleDbDataFactory; }
		}

		public OleDbValueComponent(OleDbType oleDbType, object value, ISqlContainer container)
			: this(oleDbType, ParameterDirection.Input, value, container)
		{
		}

		public OleDbValueComponent(OleDbType oleDbType, ParameterDirection direction, object value, ISqlContainer container)
			: base(DbType.Object, direction, value, container)
		{
			this.SetOleDbType(oleDbType);
		}

		protected override bool ComponentSqlBuilder()
		{
			bool result = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				if (this.IsDefaultValue)
				{
					// A DEFAULT value is written into the SQL as the keyword, so no parameter
					// object is kept for it.
					this.oleParam = null;
					if (container != null)
					{
						container.RegisterSql(this, "DEFAULT");
						container.RegisterParameter(this, null);
					}
				}
				else
				{
					this.oleParam = new OleDbParameter(this.sqlText, null);
					this.oleParam.OleDbType = this.OleDbType;
					this.oleParam.Direction = this.Direction;
					// A null Value is bound as DBNull.Value.
					this.oleParam.Value = (this.Value != null) ? this.Value : DBNull.Value;
					if (container != null)
					{
						container.RegisterSql(this, this.parameterSql);
						container.RegisterParameter(this, new IDataParameter[] { this.oleParam });
					}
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
			return OleDbDataFactory.Instance;
		}

		protected virtual OleDbType GetOleDbType()
		{
			return this.dataType;
		}

		protected virtual OleDbParameter GetOleDbParameter()
		{
			return this.oleParam;
		}

		private string GetPrepareSqlText()
		{
			// DEFAULT has no parameter name, so empty text is returned for it.
			if (this.IsDefaultValue)
				return string.Empty;
			return this.sqlText;
		}

		protected virtual void SetOleDbParameter(OleDbParameter param)
		{
			if (this.oleParam != param)
			{
				this.oleParam = param;
				this.Changed = true;
			}
		}

		protected virtual void SetOleDbType(OleDbType oleDbType)
		{
			if (!this.dataType.Equals(oleDbType))
			{
				this.dataType = oleDbType;
				base.SetDbType(OleDbTypeMapper.Instance.GetDefaultDbType(oleDbType));
				this.Changed = true;
			}
		}

		protected override void InitInstance()
		{
			base.InitInstance();
			// Both derived names come from this one string, which keeps the parameter name and the
			// placeholder SQL consistent.
			this.original = DataFactories.CreateRandomString();
			this.sqlText = this.DataFactory.CreateParameterName(this.original);
			this.parameterSql = this.DataFactory.CreateParameterSql(this.original);
		}
	}
}
