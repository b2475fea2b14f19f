// Stand-in for ODP.NET (Oracle.DataAccess.Client.OracleConnection), which no package registry serves.
// It keeps the connection string and state; no Oracle client library or server can be had here,
// so Open() fails plainly with a NotSupportedException.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
	/// <summary>A connection to an Oracle database (stand-in: opening it always fails).</summary>
	public sealed class OracleConnection : DbConnection
	{
		string m_ConnectionString;
		ConnectionState m_State = ConnectionState.Closed;

		public OracleConnection()
			: this(string.Empty)
		{
		}

		public OracleConnection(string connectionString)
		{
			m_ConnectionString = connectionString ?? string.Empty;
		}

		public override string ConnectionString
		{
			get { return m_ConnectionString; }
			set { m_ConnectionString = value ?? string.Empty; }
		}

		public override string Database { get { return string.Empty; } }

		public override string DataSource { get { return string.Empty; } }

		public override string ServerVersion { get { return string.Empty; } }

		public override ConnectionState State { get { return m_State; } }

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException("ODP.NET stand-in: no Oracle database can be reached.");
		}

		public override void Close()
		{
			m_State = ConnectionState.Closed;
		}

		public override void Open()
		{
			throw new NotSupportedException("ODP.NET stand-in: no Oracle client library or server is available, so the connection cannot be opened.");
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			throw new InvalidOperationException("ODP.NET stand-in: the connection is not open.");
		}

		protected override DbCommand CreateDbCommand()
		{
			return new OracleCommand(string.Empty, this);
		}
	}
}
