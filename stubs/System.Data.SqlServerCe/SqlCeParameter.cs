// Stand-in for System.Data.SqlServerCe.SqlCeParameter (SQL Server Compact is served by no registry):
// a named value with its SqlDbType, handed to SQLite by SqlCeCommand.
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeParameter : DbParameter
	{
		private string parameterName = string.Empty;
		private string sourceColumn = string.Empty;
		private SqlDbType sqlDbType = SqlDbType.NVarChar;
		private DbType dbType = DbType.String;

		public SqlCeParameter()
		{
			Direction = ParameterDirection.Input;
			SourceVersion = DataRowVersion.Current;
		}

		public SqlCeParameter(string name, object value)
			: this()
		{
			ParameterName = name;
			Value = value;
		}

		public SqlDbType SqlDbType
		{
			get { return sqlDbType; }
			set
			{
				sqlDbType = value;
				dbType = ToDbType(value);
			}
		}

		public override DbType DbType
		{
			get { return dbType; }
			// Setting DbType here leaves SqlDbType as it was. In SQL Server Compact the two are
			// linked, so setting either one changes the other to a matching type.
			set { dbType = value; }
		}

		public override ParameterDirection Direction { get; set; }

		public override bool IsNullable { get; set; }

		public override string ParameterName
		{
			get { return parameterName; }
			set { parameterName = value ?? string.Empty; }
		}

		public override int Size { get; set; }

		public override string SourceColumn
		{
			get { return sourceColumn; }
			set { sourceColumn = value ?? string.Empty; }
		}

		public override bool SourceColumnNullMapping { get; set; }

		public override DataRowVersion SourceVersion { get; set; }

		public override object Value { get; set; }

		public override void ResetDbType()
		{
			SqlDbType = SqlDbType.NVarChar;
		}

		private static DbType ToDbType(SqlDbType type)
		{
			switch (type)
			{
				case SqlDbType.BigInt: return DbType.Int64;
				case SqlDbType.Binary:
				case SqlDbType.Image:
				case SqlDbType.VarBinary:
				case SqlDbType.Timestamp: return DbType.Binary;
				case SqlDbType.Bit: return DbType.Boolean;
				case SqlDbType.Char:
				case SqlDbType.NChar: return DbType.StringFixedLength;
				case SqlDbType.DateTime:
				case SqlDbType.SmallDateTime: return DbType.DateTime;
				case SqlDbType.Decimal: return DbType.Decimal;
				case SqlDbType.Money:
				case SqlDbType.SmallMoney: return DbType.Currency;
				case SqlDbType.Float: return DbType.Double;
				case SqlDbType.Int: return DbType.Int32;
				case SqlDbType.Real: return DbType.Single;
				case SqlDbType.SmallInt: return DbType.Int16;
				case SqlDbType.TinyInt: return DbType.Byte;
				case SqlDbType.UniqueIdentifier: return DbType.Guid;
				default: return DbType.String;
			}
		}
	}
}
