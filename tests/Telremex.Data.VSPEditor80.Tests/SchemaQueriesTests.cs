namespace Telremex.Data.VSPEditor80.Tests
{
	using System;
	using System.Data;
	using System.Linq;
	using MySql.Data.MySqlClient;
	using Telremex.Data.VSPEditor80.DbProviders;
	using Xunit;

	/// <summary>
	/// The stored procedures wizard of this part holds only its finalizing step, which reads no
	/// procedures; the procedure lists come from the schema collections SchemaQueries names. A
	/// MariaDB database made for the test is asked for them by those names.
	/// </summary>
	public class SchemaQueriesTests : IDisposable
	{
		private readonly string server;
		private readonly string database = "tx_" + Guid.NewGuid().ToString("N").Substring(0, 12);

		public SchemaQueriesTests()
		{
			server = Environment.GetEnvironmentVariable("TELREMEX_MYSQL");
			if (string.IsNullOrEmpty(server))
			{
				server = "Server=127.0.0.1;Port=3306;Uid=telremex;Pwd=telremex;";
			}
			Run(server, "CREATE DATABASE `" + database + "`");
		}

		public void Dispose()
		{
			Run(server, "DROP DATABASE IF EXISTS `" + database + "`");
		}

		private static void Run(string connectionString, string sql)
		{
			using (MySqlConnection connection = new MySqlConnection(connectionString))
			{
				connection.Open();
				new MySqlCommand(sql, connection).ExecuteNonQuery();
			}
		}

		[Fact]
		public void ProcedureCollectionsListTheProceduresOfADatabase()
		{
			string connectionString = server.TrimEnd(';') + ";Database=" + database + ";";
			Run(connectionString, "CREATE TABLE emp (id INT PRIMARY KEY, salary INT)");
			Run(connectionString, "CREATE PROCEDURE raise_salary(IN pid INT, IN amount INT) UPDATE emp SET salary = salary + amount WHERE id = pid");
			Run(connectionString, "CREATE PROCEDURE list_emp() SELECT id, salary FROM emp");

			using (MySqlConnection connection = new MySqlConnection(connectionString))
			{
				connection.Open();
				DataTable procedures = connection.GetSchema(SchemaCollectionNames.Procedures, new[] { null, database });
				Assert.Equal(new[] { "list_emp", "raise_salary" },
					procedures.Rows.Cast<DataRow>().Select(r => (string)r["ROUTINE_NAME"]).OrderBy(n => n).ToArray());

				DataTable parameters = connection.GetSchema(SchemaCollectionNames.ProcedureParameters, new[] { null, database, "raise_salary" });
				Assert.Equal(new[] { "pid", "amount" },
					parameters.Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["ORDINAL_POSITION"])).Select(r => (string)r["PARAMETER_NAME"]).ToArray());
			}
		}
	}
}
