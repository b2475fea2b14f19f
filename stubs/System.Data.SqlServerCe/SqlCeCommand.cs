// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact is served by no registry):
// it runs its SQL text unchanged on the SQLite connection of its SqlCeConnection, with its
// parameters copied by name, value and DbType. CommandType.StoredProcedure and TableDirect are
// refused, as SQLite has no stored procedures or table cursors.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : DbCommand
	{
		private string commandText = string.Empty;
		private CommandType commandType = CommandType.Text;
		private SqlCeConnection connection;
		private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

		public SqlCeCommand()
		{
		}

		public SqlCeCommand(string commandText, SqlCeConnection connection)
		{
			CommandText = commandText;
			this.connection = connection;
		}

		public override string CommandText
		{
			get { return commandText; }
			set { commandText = value ?? string.Empty; }
		}

		public override int CommandTimeout { get; set; }

		public override CommandType CommandType
		{
			get { return commandType; }
			set { commandType = value; }
		}

		public new SqlCeConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { connection = (SqlCeConnection)value; }
		}

		public new SqlCeParameterCollection Parameters
		{
			get { return parameters; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return parameters; }
		}

		protected override DbTransaction DbTransaction { get; set; }

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		public override void Cancel()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return new SqlCeParameter();
		}

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand command = CreateSqliteCommand())
			{
				return command.ExecuteNonQuery();
			}
		}

		public override object ExecuteScalar()
		{
			using (SqliteCommand command = CreateSqliteCommand())
			{
				return command.ExecuteScalar();
			}
		}

		public new SqlCeDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
		{
			SqliteCommand command = CreateSqliteCommand();
			return new SqlCeDataReader(command, command.ExecuteReader(behavior));
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return ExecuteReader(behavior);
		}

		/// <summary>
		/// Does nothing here. SQL Server Compact's Prepare creates a compiled version of the
		/// command on the data source.
		/// </summary>
		public override void Prepare()
		{
		}

		private SqliteCommand CreateSqliteCommand()
		{
			if (commandType != CommandType.Text)
				throw new InvalidOperationException("CommandType " + commandType + " is not supported by the SQLite replacement of SQL Server Compact.");
			if (connection == null)
				throw new InvalidOperationException("Connection property has not been initialized.");

			SqliteCommand command = new SqliteCommand(commandText, connection.Inner);
			command.Transaction = DbTransaction as SqliteTransaction;
			if (CommandTimeout > 0)
				command.CommandTimeout = CommandTimeout;
			foreach (SqlCeParameter parameter in parameters)
			{
				SqliteParameter copy = new SqliteParameter(parameter.ParameterName, parameter.DbType);
				copy.Value = parameter.Value ?? DBNull.Value;
				command.Parameters.Add(copy);
			}
			return command;
		}
	}
}
