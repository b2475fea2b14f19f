/*
 * Runs a select with an inner join, a WHERE filter and a descending sort against a fresh
 * TestDatabase, and reads the result by Column through the returned DataView.
 */
using System;
using System.Data;
using Telremex.Data;
using Xunit;

namespace Telremex.Data.SqlServerCe.Tests
{
	public class SelectTests
	{
		[Fact]
		public void Select_WhereJoinOrderBy_ReadsRowsThroughDataView()
		{
			using (TestDatabase db = new TestDatabase())
			{
				Order order = new Order();
				Customer customer = new Customer();
				SqlCeSelectFrom select = new SqlCeSelectFrom(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				select.Tables.InnerJoin(customer).On.Compare(order.CustomerId, ComparisonOperator.Equal, customer.Id);
				select.Column(order.Id, customer.Name);
				// Amount > 15 keeps orders 2 to 5, four rows. Sorting by Id descending puts order
				// 5 (Bob) first and order 2 (Ann) last.
				select.Where.Compare(order.Amount, ComparisonOperator.Greater, 15);
				select.Order.By(order.Id, SortOrder.Descending);

				DataView view = select.Execute();

				Assert.Equal(4, view.Rows.Count);
				Assert.Equal(5, Convert.ToInt32(view.Rows[0][order.Id]));
				Assert.Equal("Bob", view.Rows[0][customer.Name]);
				Assert.Equal(2, Convert.ToInt32(view.Rows[3][order.Id]));
				Assert.Equal("Ann", view.Rows[3][customer.Name]);
			}
		}
	}
}
