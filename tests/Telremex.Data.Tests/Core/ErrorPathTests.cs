/*
 * Checks the error paths of the core: unresolved connection names, a column the row does not hold,
 * and an unknown provider.
 */
using System;
using System.Data;
using Telremex.Data;
using Xunit;

namespace Telremex.Data.Tests.Core
{
    public class ErrorPathTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("NoSuchConnection")]
        public void MissingConnectionString_ResolvesToEmpty(string name)
        {
            // A null, empty or unknown name gives an empty string, not null, and no settings
            // object.
            Assert.Equal(string.Empty, DataFactories.GetConnectionString(name));
            Assert.Null(DataFactories.GetConnectionSettings(name));
        }

        [Fact]
        public void UnknownColumn_IsRejectedByTheRow()
        {
            Customer customer = new Customer();
            DataView view = new DataView(ProviderName.SqlClient, new[] { customer.Id });
            DataRow row = view.NewRow();
            // Created for customer but absent from the view's column list, so both reading and
            // writing throw.
            Column unknown = new Column("Email", DbType.String, customer);

            Assert.Throws<ArgumentOutOfRangeException>(() => row[unknown]);
            Assert.Throws<ArgumentOutOfRangeException>(() => row[unknown] = "x");
        }

        [Fact]
        public void UnknownProvider_IsRejected()
        {
            // Unknown throws, while a known provider that is not deployed returns null, as
            // ProviderAndPagingTests shows.
            Assert.Throws<ArgumentOutOfRangeException>(() => DataFactories.GetDataFactory(ProviderName.Unknown));
        }
    }
}
