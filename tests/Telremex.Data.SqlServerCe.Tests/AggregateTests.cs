/*
 * Runs grouping and aggregate queries through the SQL Server Compact provider against a
 * TestDatabase and checks the single row each one returns.
 */
using System;
using System.Data;
using Telremex.Data;
using Xunit;

namespace Telremex.Data.SqlServerCe.Tests
{
	public class AggregateTests
	{
		[Fact]
		public void GroupByHaving_KeepsOnlyGroupsThatPass()
		{
			using (TestDatabase db = new TestDatabase())
			{
				Order order = new Order();
				SqlCeSelectFrom select = new SqlCeSelectFrom(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				select.Column(order.Region);
				select.Columns.Sum(order.Amount);
				select.Group.By(order.Region);
				// HAVING drops the South group, and the assertions below expect only North to
				// remain, with its amounts summing to 80.
				select.Group.Having.Compare(order.Region, ComparisonOperator.NotEqual, "South");
				select.Order.By(order.Region, SortOrder.Ascending);

				DataView view = select.Execute();

				Assert.Single(view.Rows);
				Assert.Equal("North", view.Rows[0][0]);
				Assert.Equal(80, Convert.ToInt32(view.Rows[0][1]));
			}
		}

		[Fact]
		public void Aggregates_AvgCountMaxMinSum()
		{
			using (TestDatabase db = new TestDatabase())
			{
				Order order = new Order();
				SqlCeSelectFrom select = new SqlCeSelectFrom(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				select.Columns.Avg(order.Amount);
				select.Columns.Count(order.Id);
				select.Columns.Max(order.Amount);
				select.Columns.Min(order.Amount);
				// Five orders averaging 30 means the amounts total 150; the maximum and minimum
				// are 50 and 10, and the customer ids sum to 8.
				select.Columns.Sum(order.CustomerId);

				DataView view = select.Execute();

				Assert.Single(view.Rows);
				Assert.Equal(30, Convert.ToInt32(view.Rows[0][0]));
				Assert.Equal(5, Convert.ToInt32(view.Rows[0][1]));
				Assert.Equal(50, Convert.ToInt32(view.Rows[0][2]));
				Assert.Equal(10, Convert.ToInt32(view.Rows[0][3]));
				Assert.Equal(8, Convert.ToInt32(view.Rows[0][4]));
			}
		}
	}
}
