using System.Data;
using Telremex.Data;
using Xunit;

namespace Telremex.Data.Tests.Core
{
    /// <summary>
    /// A child table whose rows are keyed by two columns, related to Customer by CustomerId.
    /// </summary>
    [Table("CustomerAddresses")]
    public class CustomerAddress
    {
        [Column("CustomerId", DbType.Int32, PrimaryKey = true)]
        private Column customerId;

        [Column("Kind", DbType.Int32, PrimaryKey = true)]
        private Column kind;

        [Column("Street", DbType.String, Size = 50)]
        private Column street;

        public CustomerAddress()
        {
            DataFactories.InitTableSchema(this);
        }
    }

    /// <summary>
    /// Table.Update and Table.Delete find a row by all its key columns, joined by AND in the
    /// statement's WHERE clause.
    /// </summary>
    public class TableKeyConditionTests
    {
        [Fact]
        public void UpdateAndDelete_AcceptATwoColumnKey()
        {
            Table<CustomerAddress> addresses = new Table<CustomerAddress>(
                new Customer(), new CustomerAddress(), new[] { "Id" }, new[] { "CustomerId" });
            addresses.ProviderName = ProviderName.OleDb;
            addresses.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=shop.mdb";

            // No row is pending, so nothing reaches the database; the statements and their key
            // conditions are still prepared.
            Assert.Equal(0, addresses.Update());
            Assert.Equal(0, addresses.Delete());
        }
    }
}
