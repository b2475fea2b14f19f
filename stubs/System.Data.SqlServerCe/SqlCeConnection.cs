// Stand-in for System.Data.SqlServerCe.SqlCeConnection (SQL Server Compact is served by no registry).
// It opens the database file named by "Data Source" in the connection string with SQLite
// (Mono.Data.Sqlite from Debian's mono-complete, over libsqlite3-0). The provider's SQL text runs
// unchanged: [bracket] names, @name parameters, INNER/LEFT/RIGHT/FULL OUTER and CROSS JOIN,
// WHERE with =, <>, LIKE, BETWEEN, IN, GROUP BY/HAVING, ORDER BY, AVG/COUNT/MAX/MIN/SUM,
// INSERT/UPDATE/DELETE. What SQLite lacks beside SQL Server Compact:
//  - SELECT TOP(n) (SqlCeSelectFrom.Top): SQLite has no TOP, so such a SELECT fails to prepare;
//  - OUT parameters ("@name OUT", SqlCeParameterComponent with ParameterDirection.Output) and stored
//    procedures: SQLite has neither (the provider refuses procedures and functions itself);
//  - the connection keys Password, Encrypt, Max Database Size, Mode etc. are dropped (no encryption);
//  - a missing file is created on Open (SQL Server Compact needs SqlCeEngine.CreateDatabase first);
//  - column types are SQLite affinities: sizes are not enforced and values come back as SQLite
//    stores them (an aggregate of integers comes back as Int64, AVG as Double).
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : DbConnection
	{
		private string connectionString = string.Empty;
		private SqliteConnection inner = new SqliteConnection();

		public SqlCeConnection()
		{
		}

		public SqlCeConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		internal SqliteConnection Inner
		{
			get { return inner; }
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? string.Empty;
				inner.ConnectionString = "Data Source=" + DataSourceOf(connectionString);
			}
		}

		public override string Database
		{
			get { return string.Empty; }
		}

		public override string DataSource
		{
			get { return DataSourceOf(connectionString); }
		}

		public override string ServerVersion
		{
			get { return inner.ServerVersion; }
		}

		public override ConnectionState State
		{
			get { return inner.State; }
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		public override void Open()
		{
			inner.Open();
		}

		public override void Close()
		{
			inner.Close();
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqlCeCommand(null, this);
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return inner.BeginTransaction(isolationLevel);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				inner.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The file path of "Data Source" (or "DataSource"); the other keys have no SQLite counterpart.
		/// </summary>
		private static string DataSourceOf(string value)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = value;
			object path;
			if (builder.TryGetValue("Data Source", out path) || builder.TryGetValue("DataSource", out path))
				return Convert.ToString(path);
			return string.Empty;
		}
	}
}
