using System;
using System.Data;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Xunit;

namespace Telremex.Data.SqlServerCe.Tests
{
	public class ConditionTests
	{
		/// <summary>
		/// Each WHERE form puts its column, keyword and parameters in order, so the engine reads
		/// it: the row ids that come back show which rows matched.
		/// </summary>
		[Theory]
		[InlineData("Like", "1,3,4")]
		[InlineData("Between", "2,3")]
		[InlineData("In", "1,5")]
		[InlineData("Compare", "3,4,5")]
		public void Where_SelectsTheMatchingRows(string form, string expectedIds)
		{
			using (TestDatabase db = new TestDatabase())
			{
				Order order = new Order();
				SqlCeSelectFrom select = new SqlCeSelectFrom(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				select.Column(order.Id);
				if (form == "Like")
					select.Where.Like(order.Region, "No%");
				else if (form == "Between")
					select.Where.Between(order.Amount, 15, 35);
				else if (form == "In")
					select.Where.In(order.Amount, 10, 50);
				else
					select.Where.Compare(order.CustomerId, ComparisonOperator.GreaterOrEqual, 2);
				select.Order.By(order.Id, SortOrder.Ascending);

				DataView view = select.Execute();

				string[] ids = new string[view.Rows.Count];
				for (int i = 0; i < ids.Length; i++)
				{
					ids[i] = Convert.ToString(view.Rows[i][order.Id]);
				}
				Assert.Equal(expectedIds, string.Join(",", ids));
			}
		}

		/// <summary>
		/// A value wrapped in SqlValue, given before any parameter is built, is bound like a plain one.
		/// </summary>
		[Fact]
		public void Where_TakesAWrappedValue()
		{
			using (TestDatabase db = new TestDatabase())
			{
				Order order = new Order();
				SqlCeSelectFrom select = new SqlCeSelectFrom(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				select.Column(order.Id);
				select.Where.Compare(order.Id, ComparisonOperator.Equal, new SqlValue(4));

				DataView view = select.Execute();

				Assert.Equal(1, view.Rows.Count);
				Assert.Equal(4, Convert.ToInt32(view.Rows[0][order.Id]));
			}
		}

		/// <summary>
		/// An engine error comes back as the provider's SqlObjectException, except INSERT, which
		/// reports it as -1 rows.
		/// </summary>
		[Fact]
		public void Execute_OnAMissingTable_FailsThroughTheProvider()
		{
			using (TestDatabase db = new TestDatabase())
			{
				db.Run("DROP TABLE [Orders]");
				Order order = new Order();
				order.Id.Value = 9;
				order.CustomerId.Value = 1;
				order.Region.Value = "West";
				order.Amount.Value = 1;

				Assert.Throws<SqlObjectException>(() => new SqlCeSelectFrom(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString).Execute());
				SqlCeDeleteFrom delete = new SqlCeDeleteFrom(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				delete.Where.Compare(order.Id, ComparisonOperator.Equal, 1);
				Assert.Throws<SqlObjectException>(() => delete.Execute());
				Assert.Equal(-1, new SqlCeInsertInto(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString).Execute());
			}
		}
	}
}
