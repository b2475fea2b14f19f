/*
 * Declares two mapped tables and a throwaway database for the SQL Server Compact tests. Customer
 * and Order mark private Column fields with [Column] and call DataFactories.InitTableSchema in
 * their constructors. Nothing else in these classes assigns those fields, so the columns the tests
 * read come from that call. TestDatabase picks a unique .sdf path under the temp folder and runs
 * the schema and seed statements through Run. Scalar reads single values back, and Dispose deletes
 * the file. The two empty classes at the end carry only a [Procedure] or [Function] attribute.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using Telremex.Data;

namespace Telremex.Data.SqlServerCe.Tests
{
	[Table("Customers")]
	public class Customer
	{
		/// <summary>
		/// PrimaryKey = true makes Id the key column of the mapped table.
		/// </summary>
		[Column("Id", DbType.Int32, PrimaryKey = true)]
		private Column id;

		[Column("Name", DbType.String, Size = 50)]
		private Column name;

		public Customer()
		{
			// Without this call id and name stay null and every property returns null.
			DataFactories.InitTableSchema(this);
		}

		public Column Id { get { return id; } }

		public Column Name { get { return name; } }
	}

	[Table("Orders")]
	public class Order
	{
		[Column("Id", DbType.Int32, PrimaryKey = true)]
		private Column id;

		[Column("CustomerId", DbType.Int32)]
		private Column customerId;

		[Column("Region", DbType.String, Size = 20)]
		private Column region;

		[Column("Amount", DbType.Int32)]
		private Column amount;

		public Order()
		{
			DataFactories.InitTableSchema(this);
		}

		public Column Id { get { return id; } }

		public Column CustomerId { get { return customerId; } }

		public Column Region { get { return region; } }

		public Column Amount { get { return amount; } }
	}

	/// <summary>
	/// A database file made for one test: two customers and five orders.
	/// </summary>
	public sealed class TestDatabase : IDisposable
	{
		public TestDatabase()
		{
			// The "N" format writes the GUID as 32 hex digits without dashes, so each instance
			// gets its own file and tests never share rows.
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sqlce-" + Guid.NewGuid().ToString("N") + ".sdf");
			ConnectionString = "Data Source=" + Path + ";";
			// Seed rows the tests count on: Ann (1) owns orders 1 and 2 (10 and 20), and Bob (2)
			// owns orders 3 to 5 (30, 40 and 50). North holds orders 1, 3 and 4, and South holds
			// orders 2 and 5.
			Run("CREATE TABLE [Customers] ([Id] int PRIMARY KEY, [Name] nvarchar(50))",
				"CREATE TABLE [Orders] ([Id] int PRIMARY KEY, [CustomerId] int, [Region] nvarchar(20), [Amount] int)",
				"INSERT INTO [Customers] VALUES (1, 'Ann')",
				"INSERT INTO [Customers] VALUES (2, 'Bob')",
				"INSERT INTO [Orders] VALUES (1, 1, 'North', 10)",
				"INSERT INTO [Orders] VALUES (2, 1, 'South', 20)",
				"INSERT INTO [Orders] VALUES (3, 2, 'North', 30)",
				"INSERT INTO [Orders] VALUES (4, 2, 'North', 40)",
				"INSERT INTO [Orders] VALUES (5, 2, 'South', 50)");
		}

		public string Path { get; private set; }

		public string ConnectionString { get; private set; }

		public void Run(params string[] statements)
		{
			// Each call opens and closes its own connection, so Run and Scalar can be mixed in any
			// order.
			using (SqlCeConnection connection = new SqlCeConnection(ConnectionString))
			{
				connection.Open();
				foreach (string statement in statements)
				{
					// Statements run in array order, so tables must be created before rows are
					// inserted into them.
					new SqlCeCommand(statement, connection).ExecuteNonQuery();
				}
			}
		}

		public object Scalar(string sql)
		{
			using (SqlCeConnection connection = new SqlCeConnection(ConnectionString))
			{
				connection.Open();
				// ExecuteScalar returns the first column of the first row; the tests compare
				// COUNT(*) results with a long.
				return new SqlCeCommand(sql, connection).ExecuteScalar();
			}
		}

		public void Dispose()
		{
			// File.Delete does not throw when the file is already gone.
			File.Delete(Path);
		}
	}
}

namespace Telremex.Data.SqlServerCe.Tests
{
	/// <summary>
	/// Has no members; ProcedureTests uses it only to see whether the provider accepts the
	/// attribute.
	/// </summary>
	[Procedure("GetOrders")]
	public class GetOrdersProcedure
	{
	}

	[Function("OrderTotal", FunctionType.Table)]
	public class OrderTotalFunction
	{
	}
}
