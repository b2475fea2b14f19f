/*
 * Reaches the private static rules of a column matcher nested in the schema utility through
 * reflection and checks them against hand-built DataRows. Column gives a row shaped like a data
 * reader's schema-table entry, SchemaRows and ConstraintRows give metadata rows with and without a
 * schema, and Match picks an overload by its exact parameter types and invokes it. The cases cover
 * case-insensitive names, a DBNull schema, and empty or null row arrays.
 */
namespace Telremex.Data.VSPEditor80.Tests
{
	using System;
	using System.Data;
	using System.Reflection;
	using Telremex.Data.VSPEditor80.DbProviders;
	using Xunit;

	/// <summary>
	/// SchemaUtility.ColumnMatcher's rules; its methods are private and nothing in the part calls them
	/// yet, so they are reached by name.
	/// </summary>
	public class SchemaUtilityTests
	{
		private static bool Match(string method, object dbObject, DataRow column, DataRow[] rows)
		{
			// The '+' names the nested type; passing true makes a missing type throw
			// TypeLoadException rather than return null.
			Type matcher = typeof(DbObject).Assembly.GetType("Telremex.Data.VSPEditor80.SchemaUtility+ColumnMatcher", true);
			// Overloads are told apart by parameter types: a DbTable is looked up as DbObject for
			// every method except ContainsColumn, which takes DbTable itself, and any other
			// object, such as a DbView, is looked up by its own type.
			MethodInfo info = matcher.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic, null,
				new[] { dbObject.GetType() == typeof(DbTable) && method != "ContainsColumn" ? typeof(DbObject) : dbObject.GetType(), typeof(DataRow), typeof(DataRow[]) }, null);
			// A static method, so there is no target; a null rows argument reaches the method as
			// null.
			return (bool)info.Invoke(null, new[] { dbObject, column, rows });
		}

		/// <summary>
		/// The column as a data reader's schema table gives it (ColumnName).
		/// </summary>
		private static DataRow Column(string name)
		{
			DataTable table = new DataTable();
			table.Columns.Add("ColumnName", typeof(string));
			return table.Rows.Add(name);
		}

		/// <summary>
		/// Metadata rows of the schema collections, by schema, table and column.
		/// </summary>
		private static DataRow[] SchemaRows(params object[] schemaTableColumn)
		{
			DataTable table = new DataTable();
			table.Columns.Add("TABLE_SCHEMA", typeof(string));
			table.Columns.Add("TABLE_NAME", typeof(string));
			table.Columns.Add("COLUMN_NAME", typeof(string));
			// Arguments come in schema, table, column triples; a count not divisible by three runs
			// past the end of the array.
			for (int i = 0; i < schemaTableColumn.Length; i += 3)
			{
				table.Rows.Add(schemaTableColumn[i], schemaTableColumn[i + 1], schemaTableColumn[i + 2]);
			}
			// With no filter and no key, Select returns every row added.
			return table.Select();
		}

		/// <summary>
		/// Constraint rows, by table and column only.
		/// </summary>
		private static DataRow[] ConstraintRows(params string[] tableColumn)
		{
			DataTable table = new DataTable();
			table.Columns.Add("TABLE", typeof(string));
			table.Columns.Add("COLUMN", typeof(string));
			for (int i = 0; i < tableColumn.Length; i += 2)
			{
				table.Rows.Add(tableColumn[i], tableColumn[i + 1]);
			}
			return table.Select();
		}

		[Theory]
		[InlineData("sales", "Customer", "Id", false)]
		[InlineData(null, "Customer", "Id", false)]
		[InlineData("dbo", "Customer", "Id", true)]
		[InlineData("DBO", "customer", "ID", true)]
		[InlineData("dbo", "Customer", "Email", false)]
		public void TablesAndViewsMatchBySchemaAndName(string schema, string table, string column, bool expected)
		{
			// One known column, dbo.Customer.Id: the first case fails on schema, the second on a
			// null schema, and the fourth shows that schema, table and column compare without
			// case.
			DataRow[] rows = SchemaRows("dbo", "Customer", "Id");

			Assert.Equal(expected, Match("ContainsColumn", new DbTable(schema, table), Column(column), rows));
			Assert.Equal(expected, Match("IsKeyColumn", new DbView(schema, table), Column(column), rows));
		}

		[Fact]
		public void MissingSchemaMatchesOnlyAnEmptySchemaName()
		{
			DataRow[] rows = SchemaRows(DBNull.Value, "Customer", "Id");

			Assert.True(Match("ContainsColumn", new DbTable(string.Empty, "Customer"), Column("Id"), rows));
			Assert.False(Match("ContainsColumn", new DbTable(null, "Customer"), Column("Id"), rows));
		}

		[Theory]
		[InlineData("ContainsObjectColumn")]
		[InlineData("IsKeyColumn")]
		[InlineData("IsReferenceColumn")]
		[InlineData("IsUniqueColumn")]
		public void ConstraintRowsMatchByObjectNameInAnySchema(string method)
		{
			// These rows carry no schema, so "sales" still matches Customer.Id, while CustomerId
			// belongs to Order and not to Customer.
			DataRow[] rows = ConstraintRows("Customer", "Id", "Order", "CustomerId");

			Assert.True(Match(method, new DbTable("sales", "CUSTOMER"), Column("id"), rows));
			Assert.False(Match(method, new DbTable("dbo", "Customer"), Column("CustomerId"), rows));
			Assert.False(Match(method, new DbTable("dbo", "Customer"), Column("Id"), new DataRow[0]));
			Assert.False(Match(method, new DbTable("dbo", "Customer"), Column("Id"), null));
		}
	}
}
