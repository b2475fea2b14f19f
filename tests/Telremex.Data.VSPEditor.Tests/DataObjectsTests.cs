using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Xunit;

namespace Telremex.Data.VSPEditor.Tests
{
	/// <summary>
	/// The candidate tables the table reference dialog offers.
	/// </summary>
	public class DataObjectsTests
	{
		private static TableObject AddTable(DataObjectGroup group, string typeName, string mappedTable, params string[] mappedColumns)
		{
			TableObject table = new TableObject();
			table.TypeName = typeName;
			table.MapTo = new Entity("db1", "dbo", mappedTable);
			table.Columns = new ColumnObjectList();
			foreach (string column in mappedColumns)
			{
				ColumnObject columnObject = new ColumnObject();
				columnObject.PropertyName = column;
				columnObject.MapTo = column;
				table.Columns.Add(columnObject);
			}
			group.Tables.Add(table);
			return table;
		}

		private static Dictionary<string, string[]> Names(Dictionary<DataObjectGroup, List<TableObject>> grouped)
		{
			return grouped.ToDictionary(g => g.Key.Namespace, g => g.Value.Select(t => t.TypeName).ToArray());
		}

		[Fact]
		public void GroupsTheTablesMappedToATargetOrHoldingColumns()
		{
			DataObjectGroupList groups = new DataObjectGroupList();
			DataObjectGroup shop = new DataObjectGroup("Shop");
			shop.Tables = new TableObjectList();
			groups.Add(shop);
			DataObjectGroup admin = new DataObjectGroup("Admin");
			admin.Tables = new TableObjectList();
			groups.Add(admin);
			AddTable(shop, "Customer", "Customer", "Id", "Name");
			AddTable(shop, "CustomerView", "Customer", "Id");
			AddTable(shop, "Order", "Order", "Id", "CustomerId");
			AddTable(admin, "Customer", "Customer", "Id", "Name");

			Dictionary<string, string[]> mapped = Names(EditorHelper.DataObjects.GroupTables(groups, "Shop", "dbo", "Customer"));
			Assert.Equal(new[] { "Shop" }, mapped.Keys.ToArray());
			Assert.Equal(new[] { "Customer", "CustomerView" }, mapped["Shop"]);

			Dictionary<string, string[]> holding = Names(EditorHelper.DataObjects.GroupTables(groups,
				new[] { new SqlobjectXml.Column("Id", DbType.Int32), new SqlobjectXml.Column("Name", DbType.String) }));
			Assert.Equal(new[] { "Customer" }, holding["Shop"]);
			Assert.Equal(new[] { "Customer" }, holding["Admin"]);
		}
	}
}
