using System.Data;
using System.Linq;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor90.DbProviders;
using Xunit;

namespace Telremex.Data.VSPEditor90.Tests
{
	using Column = Telremex.Data.VSPEditor.SqlobjectXml.Column;
	using Database = Telremex.Data.VSPEditor.SqlobjectXml.Database;

	/// <summary>
	/// Synchronising a mapped class with its database table after the table changed.
	/// </summary>
	public class SynchronizerTests
	{
		private const string ShopModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" Provider=\"System.Data.SqlClient\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"</Tables></Database></Databases></TelremexData>";

		/// <summary>
		/// Imports the model's tables into a new data-object group, as the schema import does after reading the database.
		/// </summary>
		private static TableObject MapCustomer(out Database database)
		{
			TelremexData data;
			Assert.Equal(0, Telremex.Data.VSPEditor.EditorHelper.SqlObjectHelper.Deserialize(ShopModel, out data));
			database = data.Databases[0];
			data.SqlDataObjects = new DataObjectGroupList();
			DataObjectGroup group = new DataObjectGroup("Shop");
			data.SqlDataObjects.Add(group);
			SchemaImport.SqlServer.LoadTables(ref group, database, true, false, false);
			TableObject customer = Assert.Single(group.Tables);
			Assert.Equal("Customer", customer.TypeName);
			return customer;
		}

		[Fact]
		public void ColumnAddedToTheImportedTableAppearsInTheMappedClass()
		{
			Database database;
			TableObject customer = MapCustomer(out database);
			database.Tables[0].Columns.Add(new Column("Email", DbType.String, 100));

			Commands.Synchronizer.SynchronizeTable(database, new[] { new DbObject("db1", "dbo", "Customer") }, true, false, false);

			Assert.Equal(new[] { "Id", "Email" }, customer.Columns.Select(c => c.PropertyName).ToArray());
		}

		/// <summary>
		/// Only SQL Server models are synchronised; others keep their classes as they are.
		/// </summary>
		[Fact]
		public void OtherProvidersAreLeftAlone()
		{
			Database database;
			TableObject customer = MapCustomer(out database);
			int before = customer.Columns == null ? 0 : customer.Columns.Count;
			database.Provider = "MySql.Data.MySqlClient";
			database.Tables[0].Columns.Add(new Column("Email", DbType.String, 100));

			Commands.Synchronizer.SynchronizeTable(database, new[] { new DbObject("db1", "dbo", "Customer") }, true, false, false);

			Assert.Equal(before, customer.Columns == null ? 0 : customer.Columns.Count);
		}

		/// <summary>
		/// The procedure import reads the SQL Server schema before it touches the model: a server that can't be
		/// reached leaves the model's procedures as they were.
		/// </summary>
		[Fact]
		public void ProcedureImportReadsTheServerBeforeReplacingTheModel()
		{
			Database database;
			MapCustomer(out database);
			database.ConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=Shop;User ID=sa;Password=x;Connect Timeout=2";
			ProcedureList before = database.Procedures;

			Assert.ThrowsAny<System.Data.Common.DbException>(() => SchemaImport.SqlServer.LoadProcedures(ref database, null));

			Assert.Same(before, database.Procedures);
		}
	}
}
