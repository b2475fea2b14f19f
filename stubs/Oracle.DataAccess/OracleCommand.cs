// Stand-in for ODP.NET (Oracle.DataAccess.Client.OracleCommand), which no package registry serves.
// It holds the command text, type, connection and parameters; executing needs an open
// OracleConnection, which the stand-in never has, so every Execute call fails plainly.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
	/// <summary>An SQL statement or stored procedure to run against an Oracle database.</summary>
	public sealed class OracleCommand : DbCommand
	{
		readonly OracleParameterCollection m_Parameters = new OracleParameterCollection();
		OracleConnection m_Connection;
		string m_CommandText;

		public OracleCommand()
			: this(string.Empty, null)
		{
		}

		public OracleCommand(string cmdText, OracleConnection conn)
		{
			m_CommandText = cmdText ?? string.Empty;
			m_Connection = conn;
			CommandType = CommandType.Text;
			UpdatedRowSource = UpdateRowSource.None;
		}

		public override string CommandText
		{
			get { return m_CommandText; }
			set { m_CommandText = value ?? string.Empty; }
		}

		public override int CommandTimeout { get; set; }

		public override CommandType CommandType { get; set; }

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		public new OracleConnection Connection
		{
			get { return m_Connection; }
			set { m_Connection = value; }
		}

		public new OracleParameterCollection Parameters { get { return m_Parameters; } }

		protected override DbConnection DbConnection
		{
			get { return m_Connection; }
			set { m_Connection = (OracleConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection { get { return m_Parameters; } }

		protected override DbTransaction DbTransaction { get; set; }

		public override void Cancel()
		{
		}

		public override int ExecuteNonQuery()
		{
			throw NotOpen();
		}

		public override object ExecuteScalar()
		{
			throw NotOpen();
		}

		public override void Prepare()
		{
			throw NotOpen();
		}

		protected override DbParameter CreateDbParameter()
		{
			return new OracleParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			throw NotOpen();
		}

		static Exception NotOpen()
		{
			return new InvalidOperationException("ODP.NET stand-in: the command needs an open connection, and no Oracle server can be reached.");
		}
	}
}
