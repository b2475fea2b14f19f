/*
 * Builds a three-table SQL Server model in which Order refers to Customer and Customer refers to
 * Region, adds the foreign keys in code, and maps the tables into a fresh data-object group. The
 * import and the synchronizer are then run, and each referenced class must carry a reverse
 * relation naming the class that refers to it, even though Order, the referring table, comes
 * first.
 */
using System.Linq;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor90.DbProviders;
using Xunit;

namespace Telremex.Data.VSPEditor90.Tests
{
	using Database = Telremex.Data.VSPEditor.SqlobjectXml.Database;

	/// <summary>
	/// Reverse (user) relations that the import and the synchronisation give a referenced table, whatever the
	/// order of the tables.
	/// </summary>
	public class RelationImportTests
	{
		// Order refers to Customer, which refers to Region; Order comes first.
		private const string ShopModel =
			"<TelremexData xmlns=\"http://www.vendor.example/2013/1/TelremexData\">" +
			"<Databases><Database ID=\"db1\" Name=\"Shop\" Provider=\"System.Data.SqlClient\" ConnectionString=\"Server=x\"><Tables>" +
			"<Table Schema=\"dbo\" Name=\"Order\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /><Column Name=\"CustomerId\" DbType=\"Int32\" /></Columns></Table>" +
			"<Table Schema=\"dbo\" Name=\"Customer\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /><Column Name=\"RegionId\" DbType=\"Int32\" /></Columns></Table>" +
			"<Table Schema=\"dbo\" Name=\"Region\"><Columns><Column Name=\"Id\" DbType=\"Int32\" /></Columns></Table>" +
			"</Tables></Database></Databases></TelremexData>";

		/// <summary>
		/// The model text has no relations. The keys go on Order (index 0) and Customer (index 1),
		/// and the new group is added to the model's group list empty, for the import to fill.
		/// </summary>
		private static DataObjectGroup LoadShop(out Database database)
		{
			TelremexData data;
			Assert.Equal(0, Telremex.Data.VSPEditor.EditorHelper.SqlObjectHelper.Deserialize(ShopModel, out data));
			database = data.Databases[0];
			AddForeignKey(database.Tables[0], "FK_Order_Customer", "Customer", "CustomerId");
			AddForeignKey(database.Tables[1], "FK_Customer_Region", "Region", "RegionId");
			data.SqlDataObjects = new DataObjectGroupList();
			DataObjectGroup group = new DataObjectGroup("Shop");
			data.SqlDataObjects.Add(group);
			return group;
		}

		private static void AddForeignKey(Table table, string name, string to, string column)
		{
			// Added to the table's list first; its target and its single pair of Id and the given
			// column are filled in after.
			Relation relation = new Relation(table, "dbo", name);
			table.Relations.Add(relation);
			relation.To = new TableReference(relation, "dbo", to);
			relation.ColumnPairs = new ColumnPairList(relation);
			relation.ColumnPairs.Add(new ColumnPair(relation, "Id", column));
		}

		private static string[] ReverseRelationsOf(DataObjectGroup group, string typeName)
		{
			TableObject table = group.Tables.Find(typeName);
			// A class with no relation list gives an empty array; otherwise the result is the
			// target type names of its user relations, in list order.
			return table.Relations == null ? new string[0] : table.Relations.OfType<UserRelationObject>().Select(r => r.TableObjectReference.TypeName).ToArray();
		}

		[Fact]
		public void ImportKeepsReverseRelationsOfATableProcessedLater()
		{
			Database database;
			DataObjectGroup group = LoadShop(out database);

			SchemaImport.SqlServer.LoadTables(ref group, database, true, true, false);

			Assert.Equal(new[] { "Order" }, ReverseRelationsOf(group, "Customer"));
			Assert.Equal(new[] { "Customer" }, ReverseRelationsOf(group, "Region"));
		}

		[Fact]
		public void SynchronizationKeepsReverseRelationsOfATableProcessedLater()
		{
			Database database;
			DataObjectGroup group = LoadShop(out database);
			SchemaImport.SqlServer.LoadTables(ref group, database, true, false, false);

			// Only Order and Customer are synchronised, yet Region must still keep the reverse
			// relation from Customer.
			Commands.Synchronizer.SynchronizeTable(database, new[] { new DbObject("db1", "dbo", "Order"), new DbObject("db1", "dbo", "Customer") }, true, true, false);

			Assert.Equal(new[] { "Order" }, ReverseRelationsOf(group, "Customer"));
			Assert.Equal(new[] { "Customer" }, ReverseRelationsOf(group, "Region"));
		}
	}
}
