using System.Data;
using Oracle.DataAccess.Client;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Xunit;
using Xunit.Abstractions;

namespace Telremex.Data.OracleClient.Tests
{
    public class OracleStatementTests
    {
        private readonly ITestOutputHelper output;

        public OracleStatementTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        [Fact]
        public void SelectWithWhereJoinGroupHavingOrderBy()
        {
            Order o = new Order();
            Customer c = new Customer();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Tables.InnerJoin(c).On.Compare(o.CustomerId, ComparisonOperator.Equal, c.Id);
            select.Columns.Add(c.Name);
            select.Where.Compare(o.Amount, ComparisonOperator.Greater, 100m);
            select.Group.By(c.Name);
            select.Order.By(c.Name, SortOrder.Descending);
            SqlRecorder r = SqlRecorder.Build(select);
            output.WriteLine(r.Sql);
            foreach (IDataParameter p in r.Parameters) output.WriteLine(p.ParameterName + "=" + p.Value);
            Assert.NotNull(r.Sql);
        }
    }
}
