/*
 * Checks that Remove on tables, select and group columns, insert columns and update columns
 * returns false for an item never added, and true for one that was.
 */
using Telremex.Data;
using Telremex.Data.OracleClient.Common;
using Xunit;

namespace Telremex.Data.OracleClient.Tests
{
    public class OracleRemoveAbsentTests
    {
        [Fact]
        public void RemovingWhatIsNotThereReturnsFalse()
        {
            Order o = new Order();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Columns.Add(o.Id);
            select.Group.By(o.Id);
            // The Customer was never joined, so the table list does not hold it.
            Assert.False(select.Tables.Remove(new Customer()));
            Assert.False(select.Columns.Remove(o.Amount));
            Assert.False(select.Group.Columns.Remove(o.Amount));
            // Id was added, so this removal succeeds, unlike the ones above.
            Assert.True(select.Columns.Remove(o.Id));

            Order i = new Order();
            OracleInsertInto insert = (OracleInsertInto)OracleDataFactory.Instance.CreateInsertInto(i);
            insert.Columns.Add(i.Id);
            Assert.False(insert.Columns.Remove(i.Amount));

            Order u = new Order();
            OracleUpdate update = (OracleUpdate)OracleDataFactory.Instance.CreateUpdate(u);
            update.Columns.Add(u.Amount);
            Assert.False(update.Columns.Remove(u.Id));
        }
    }
}
