/*
 * Checks that an Oracle statement whose build fails keeps failing on each later build, and that no
 * SQL reaches the recorder. Statements are sited in a SqlRecorder, built, broken or left
 * incomplete, then built again.
 */
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Relations;
using Xunit;

namespace Telremex.Data.OracleClient.Tests
{
    /// <summary>
    /// A statement that cannot be built keeps failing on later builds instead of reporting success
    /// with SQL that was never built.
    /// </summary>
    public class OracleRebuildAfterFailureTests
    {
        /// <summary>
        /// Sites the statement only on its first call, so a repeated call rebuilds in the same site
        /// and recorder; it returns the builder's own success flag.
        /// </summary>
        private static bool Build(ISqlComponent statement, SqlRecorder recorder)
        {
            if (statement.Site == null)
            {
                statement.Site = OracleDataFactory.Instance.CreateSqlSite(statement, recorder, statement as ISqlMapper);
            }
            return statement.SqlBuilder();
        }

        [Fact]
        public void InsertWithoutColumnsFailsEveryTime()
        {
            Order o = new Order();
            OracleInsertInto insert = new OracleInsertInto(o, OracleVersion.Oracle10, "Data Source=orcl;User Id=scott;Password=tiger");
            for (int i = 0; i < 2; i++)
            {
                // A build failure has no inner exception; running the command would fail on the
                // missing Oracle server instead.
                SqlObjectException ex = Assert.Throws<SqlObjectException>(() => insert.Execute());
                Assert.Null(ex.InnerException);
            }

            Order n = new Order();
            // Made by the factory, this insert has no columns and no connection string, and it is
            // built directly instead of executed.
            OracleInsertInto nested = (OracleInsertInto)OracleDataFactory.Instance.CreateInsertInto(n);
            SqlRecorder r = new SqlRecorder();
            Assert.False(Build(nested, r));
            Assert.False(Build(nested, r));
            // RegisterSql was never reached, so the recorder still holds no SQL.
            Assert.Null(r.Sql);
        }

        [Fact]
        public void JoinWithoutOnConditionFailsEveryTime()
        {
            Order o = new Order();
            Customer c = new Customer();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            OracleOuterJoin outer = select.Tables.LeftOuterJoin(c);
            outer.On.Compare(o.CustomerId, ComparisonOperator.Equal, c.Id);
            select.Columns.Add(o.Id);
            // The first build succeeds with the ON condition in place, so the later failures come
            // from its removal, not from the join itself.
            SqlRecorder r = SqlRecorder.Build(select);
            // Removing the ON condition through the container interface leaves the outer join with
            // none.
            Assert.True(((ISqlContainer)outer).Remove(outer.On));
            Assert.False(Build(select, r));
            Assert.False(Build(select, r));

            // The same is checked for an inner join, with fresh entities and a fresh statement.
            Order o2 = new Order();
            Customer c2 = new Customer();
            select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o2);
            OracleInnerJoin inner = select.Tables.InnerJoin(c2);
            inner.On.Compare(o2.CustomerId, ComparisonOperator.Equal, c2.Id);
            select.Columns.Add(o2.Id);
            r = SqlRecorder.Build(select);
            Assert.True(((ISqlContainer)inner).Remove(inner.On));
            Assert.False(Build(select, r));
            Assert.False(Build(select, r));
        }
    }
}
