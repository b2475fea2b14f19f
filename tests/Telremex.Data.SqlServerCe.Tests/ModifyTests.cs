/*
 * Runs an insert, an update and a delete against a fresh TestDatabase. Each statement's Execute
 * must return its affected row count, and a direct query confirms each change.
 */
using System;
using Telremex.Data;
using Xunit;

namespace Telremex.Data.SqlServerCe.Tests
{
	public class ModifyTests
	{
		[Fact]
		public void InsertUpdateDelete_ReportTheRowsTheyChange()
		{
			using (TestDatabase db = new TestDatabase())
			{
				Order order = new Order();
				order.Id.Value = 6;
				order.CustomerId.Value = 1;
				order.Region.Value = "East";
				order.Amount.Value = 60;
				// The values set on the Order's Column objects form the inserted row.
				SqlCeInsertInto insert = new SqlCeInsertInto(order, SqlServerCeVersion.SSCE3_5, db.ConnectionString);

				Assert.Equal(1, insert.Execute());
				Assert.Equal("East", db.Scalar("SELECT [Region] FROM [Orders] WHERE [Id] = 6"));

				Order changed = new Order();
				changed.Amount.Value = 99;
				SqlCeUpdate update = new SqlCeUpdate(changed, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				update.Column(changed.Amount);
				update.Where.Compare(changed.Region, ComparisonOperator.Equal, "North");

				// The three North orders (1, 3 and 4) match, and the new order 6 is East, so 3
				// rows change.
				Assert.Equal(3, update.Execute());
				Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM [Orders] WHERE [Amount] = 99"));

				Order removed = new Order();
				SqlCeDeleteFrom delete = new SqlCeDeleteFrom(removed, SqlServerCeVersion.SSCE3_5, db.ConnectionString);
				delete.Where.Compare(removed.CustomerId, ComparisonOperator.Equal, 2);

				// Customer 2 owns orders 3, 4 and 5, so 3 rows go, and 3 of the 6 remain.
				Assert.Equal(3, delete.Execute());
				Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM [Orders]"));
			}
		}
	}
}
