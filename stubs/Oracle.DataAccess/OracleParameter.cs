// Stand-in for ODP.NET (Oracle.DataAccess.Client.OracleParameter), which no package registry serves.
// It holds a parameter's name, types, direction, size and value; no Oracle client library is behind it.
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
	/// <summary>A parameter of an <see cref="OracleCommand"/>: name, Oracle type, direction, size and value.</summary>
	public sealed class OracleParameter : DbParameter
	{
		OracleDbType m_OracleDbType = OracleDbType.Varchar2;
		DbType m_DbType = DbType.String;
		ParameterDirection m_Direction = ParameterDirection.Input;
		string m_ParameterName = string.Empty;
		string m_SourceColumn = string.Empty;

		public OracleParameter()
		{
		}

		public OracleParameter(string parameterName, object obj)
		{
			m_ParameterName = parameterName ?? string.Empty;
			Value = obj;
		}

		/// <summary>The Oracle type; setting it also sets <see cref="DbType"/> to its nearest generic type.</summary>
		public OracleDbType OracleDbType
		{
			get { return m_OracleDbType; }
			set
			{
				m_OracleDbType = value;
				m_DbType = ToDbType(value);
			}
		}

		public override DbType DbType
		{
			get { return m_DbType; }
			// Setting DbType here leaves OracleDbType unchanged. In ODP.NET the two are linked, so
			// setting either one changes the other.
			set { m_DbType = value; }
		}

		public override ParameterDirection Direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		public override bool IsNullable { get; set; }

		public override string ParameterName
		{
			get { return m_ParameterName; }
			set { m_ParameterName = value ?? string.Empty; }
		}

		public override int Size { get; set; }

		public override string SourceColumn
		{
			get { return m_SourceColumn; }
			set { m_SourceColumn = value ?? string.Empty; }
		}

		public override bool SourceColumnNullMapping { get; set; }

		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

		public override object Value { get; set; }

		public override void ResetDbType()
		{
			OracleDbType = OracleDbType.Varchar2;
		}

		public override string ToString()
		{
			return m_ParameterName;
		}

		static DbType ToDbType(OracleDbType type)
		{
			switch (type)
			{
				case OracleDbType.Byte: return DbType.Byte;
				case OracleDbType.Char: return DbType.AnsiStringFixedLength;
				case OracleDbType.NChar: return DbType.StringFixedLength;
				case OracleDbType.Varchar2:
				case OracleDbType.Long: return DbType.AnsiString;
				case OracleDbType.NVarchar2:
				case OracleDbType.Clob:
				case OracleDbType.NClob:
				case OracleDbType.XmlType: return DbType.String;
				case OracleDbType.Date: return DbType.Date;
				case OracleDbType.TimeStamp:
				case OracleDbType.TimeStampLTZ:
				case OracleDbType.TimeStampTZ: return DbType.DateTime;
				case OracleDbType.Decimal: return DbType.Decimal;
				case OracleDbType.Double:
				case OracleDbType.BinaryDouble: return DbType.Double;
				case OracleDbType.Single:
				case OracleDbType.BinaryFloat: return DbType.Single;
				case OracleDbType.Int16: return DbType.Int16;
				case OracleDbType.Int32: return DbType.Int32;
				case OracleDbType.Int64:
				case OracleDbType.IntervalYM: return DbType.Int64;
				case OracleDbType.Raw:
				case OracleDbType.LongRaw:
				case OracleDbType.Blob:
				case OracleDbType.BFile: return DbType.Binary;
				default: return DbType.Object;
			}
		}
	}
}
