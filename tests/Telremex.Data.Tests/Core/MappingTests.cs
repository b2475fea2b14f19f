/*
 * Checks that InitTableSchema copies the name, type, alias, size and owning schema from each
 * [Column] attribute, and that the table factory reports only the key columns.
 */
using System.Data;
using System.Linq;
using Telremex.Data;
using Telremex.Data.Common;
using Xunit;

namespace Telremex.Data.Tests.Core
{
    public class MappingTests
    {
        [Fact]
        public void InitTableSchema_FillsColumnsKeysAndAliases()
        {
            Customer customer = new Customer();

            Assert.Equal("Id", customer.Id.Name);
            Assert.Equal(DbType.Int32, customer.Id.DbType);
            Assert.Same(customer, customer.Id.DataSchema);
            Assert.Equal("Name", customer.Name.Name);
            Assert.Equal("CustomerName", customer.Name.AliasName);
            Assert.Equal(50, customer.Name.Size);

            TableFactory factory = DataFactory.Instance.TableFactory;
            // Only Id is marked PrimaryKey, so Name is left out of the result.
            ColumnFieldInfo[] keys = factory.GetTableColumns(factory.GetColumnFieldInfos(customer));
            Assert.Equal(new[] { "Id" }, keys.Select(k => k.Name).ToArray());
        }
    }
}
