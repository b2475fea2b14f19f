/*
 * Checks that reassigning a join's DataSchema after a first build moves the join to the new table,
 * both in the statement's table list and in the rebuilt SQL.
 */
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Relations;
using Xunit;

namespace Telremex.Data.OracleClient.Tests
{
    public class OracleJoinTableChangeTests
    {
        [Fact]
        public void JoinMovedToAnotherTableStaysInTheQuery()
        {
            Order o = new Order();
            Customer first = new Customer();
            Customer second = new Customer();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            OracleInnerJoin join = select.Tables.InnerJoin(first);
            join.On.Compare(o.CustomerId, ComparisonOperator.Equal, first.Id);
            select.Columns.Add(o.Id);
            SqlRecorder.Build(select);

            // The first build runs before the swap, so this covers SQL that has already been
            // produced once.
            join.DataSchema = second;
            join.On.Compare(o.CustomerId, ComparisonOperator.Equal, second.Id);
            SqlRecorder r = SqlRecorder.Build(select);
            Assert.Equal("SELECT \"T\".\"ID\" AS \"T_ID#\" FROM \"ORDERS\" \"T\" INNER JOIN \"CUSTOMERS\" \"T\" "
                + "ON \"T\".\"CUSTOMERID\" = \"T\".\"ID\"", r.Shape);
            Assert.Contains("INNER JOIN \"CUSTOMERS\" \"" + select.Tables[second].AliasName + "\" ", r.Sql);
            Assert.True(select.Tables.Contains(second));
            Assert.False(select.Tables.Contains(first));
        }
    }
}
