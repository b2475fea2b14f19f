/*
 * Checks the SQL text and parameters that the Oracle statement builders produce for SELECT,
 * INSERT, UPDATE, DELETE, aggregates, analytic functions and user-defined functions. Each test
 * builds a statement from the Order, Customer, Bonus and BigOrders schemas through
 * OracleDataFactory.Instance, then passes it to SqlRecorder.Build, which sites it in a recorder
 * and runs its SqlBuilder. Most tests compare the recorder's Shape, where generated table aliases,
 * parameter names and alias numbers are normalised, so the expected text stays fixed from run to
 * run. AssertParameters then checks the bound values in the order their markers appear.
 */
using System.Data;
using System.Text.RegularExpressions;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Functions.Analytic;
using Xunit;

namespace Telremex.Data.OracleClient.Tests
{
    public class OracleStatementTests
    {
        [Fact]
        public void SelectWithWhereJoinGroupHavingOrderBy()
        {
            Order o = new Order();
            Customer c = new Customer();
            // The factory returns the general select type; the cast to OracleSelectFrom is what
            // makes the Oracle-only members used below reachable.
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Tables.InnerJoin(c).On.Compare(o.CustomerId, ComparisonOperator.Equal, c.Id);
            select.Columns.Add(c.Name);
            select.Where.Compare(o.Amount, ComparisonOperator.Greater, 100m);
            select.Group.By(c.Name);
            select.Group.Having.Compare(c.Name, CompareOperator.NotEqual, "X");
            select.Order.By(c.Name, SortOrder.Descending);

            SqlRecorder r = SqlRecorder.Build(select);
            // Shape maps every generated alias to "T", so the two joined tables read alike here;
            // an alias such as "T0_NAME_3" likewise becomes "T_NAME#".
            Assert.Equal("SELECT \"T\".\"NAME\" AS \"T_NAME#\" FROM \"ORDERS\" \"T\" INNER JOIN \"CUSTOMERS\" \"T\" "
                + "ON \"T\".\"CUSTOMERID\" = \"T\".\"ID\" WHERE \"T\".\"AMOUNT\" > :p GROUP BY \"T\".\"NAME\" "
                + "HAVING \"T\".\"NAME\" <> :p ORDER BY \"T\".\"NAME\" DESC", r.Shape);
            // Values go in as parameters, never as literals, and are listed in SQL order: the
            // WHERE value 100 comes before the HAVING value "X".
            r.AssertParameters(100m, "X");
        }

        [Fact]
        public void WhereTakesTheValueOfAValueComponent()
        {
            Order o = new Order();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Columns.Add(o.Id);
            // The value component carries the value 100 together with its Oracle type, and the
            // recorded parameter holds only the plain value.
            select.Where.Compare(o.Amount, ComparisonOperator.Greater, new OracleValueComponent(Oracle.DataAccess.Client.OracleDbType.Decimal, 100m, null));

            SqlRecorder r = SqlRecorder.Build(select);
            Assert.Equal("SELECT \"T\".\"ID\" AS \"T_ID#\" FROM \"ORDERS\" \"T\" WHERE \"T\".\"AMOUNT\" > :p", r.Shape);
            r.AssertParameters(100m);
        }

        [Fact]
        public void OrderByScalarFunctionNamesTheSelectListAlias()
        {
            Order o = new Order();
            Bonus bonus = new Bonus();
            // Setting the argument to a column, not a constant, makes the function call read the
            // column inside the SQL, so no parameter is bound for it.
            bonus.Amount.Value = o.Amount;
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Columns.Add(o.Id);
            select.Order.ByUserScalarFunction(bonus, SortOrder.Descending);
            string sql = SqlRecorder.Build(select).Sql;
            // The actual alias is taken from the raw SQL rather than from Shape, because Shape
            // would turn any number into "#" and could not show that ORDER BY uses the very same
            // alias.
            Match alias = Regex.Match(sql, "FN_BONUS \\( \"T\\d+\"\\.\"AMOUNT\" \\) AS (\"BONUS_\\d+\")");
            Assert.True(alias.Success, sql);
            Assert.EndsWith(" ORDER BY " + alias.Groups[1].Value + " DESC", sql);
        }

        [Fact]
        public void RankStandsInTheSelectListWithItsAlias()
        {
            Order o = new Order();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Columns.Add(o.Id);
            // Passing the column collection puts the rank into the select list, so it appears
            // after the plain column without being added explicitly.
            OracleRankFunction rank = new OracleRankFunction(select.Tables, select.Columns);
            rank.Over.Order.By(o.Amount, SortOrder.Descending);
            Assert.Equal("SELECT \"T\".\"ID\" AS \"T_ID#\",RANK() OVER ( ORDER BY \"T\".\"AMOUNT\" DESC ) AS \"RANK.RANK#\" "
                + "FROM \"ORDERS\" \"T\"", SqlRecorder.Build(select).Shape);
        }

        [Fact]
        public void SelectFromDual()
        {
            // The dual schema has no columns, so with none added the statement selects "*".
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(OracleDualDataSchema.Instance);
            SqlRecorder r = SqlRecorder.Build(select);
            Assert.Equal("SELECT * FROM \"DUAL\" \"T\"", r.Shape);
            // Called with no values, this asserts that no parameters were registered.
            r.AssertParameters();
        }

        [Fact]
        public void AllColumns()
        {
            Order o = new Order();
            Customer c = new Customer();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Tables.CrossJoin(c);
            select.Columns.All();
            Assert.Equal("SELECT \"T\".\"ID\" AS \"T_ID#\",\"T\".\"CUSTOMERID\" AS \"T_CUSTOMERID#\",\"T\".\"AMOUNT\" AS \"T_AMOUNT#\","
                + "\"T\".\"ID\" AS \"T_ID#\",\"T\".\"NAME\" AS \"T_NAME#\" FROM \"ORDERS\" \"T\" CROSS JOIN \"CUSTOMERS\" \"T\"",
                SqlRecorder.Build(select).Shape);

            // Tables added one after another, after All(), each bring all their columns.
            Order m = new Order();
            Customer first = new Customer();
            Customer second = new Customer();
            select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(m);
            select.Columns.All();
            select.Tables.CrossJoin(first);
            select.Tables.CrossJoin(second);
            Assert.Equal("SELECT \"T\".\"ID\" AS \"T_ID#\",\"T\".\"CUSTOMERID\" AS \"T_CUSTOMERID#\",\"T\".\"AMOUNT\" AS \"T_AMOUNT#\","
                + "\"T\".\"ID\" AS \"T_ID#\",\"T\".\"NAME\" AS \"T_NAME#\",\"T\".\"ID\" AS \"T_ID#\",\"T\".\"NAME\" AS \"T_NAME#\" "
                + "FROM \"ORDERS\" \"T\" CROSS JOIN \"CUSTOMERS\" \"T\" CROSS JOIN \"CUSTOMERS\" \"T\"",
                SqlRecorder.Build(select).Shape);
        }

        [Fact]
        public void InsertUpdateDeleteWithWhere()
        {
            Order o = new Order();
            // Values set on the columns become the INSERT parameters, listed in the order of the
            // column list.
            o.Id.Value = 7; o.CustomerId.Value = 3; o.Amount.Value = 12.5m;
            OracleInsertInto insert = (OracleInsertInto)OracleDataFactory.Instance.CreateInsertInto(o);
            insert.Columns.AddRange(new Column[] { o.Id, o.CustomerId, o.Amount });
            SqlRecorder r = SqlRecorder.Build(insert);
            Assert.Equal("INSERT INTO \"ORDERS\" ( \"ID\",\"CUSTOMERID\",\"AMOUNT\" ) VALUES ( :p,:p,:p )", r.Shape);
            r.AssertParameters(7, 3, 12.5m);

            Order u = new Order();
            u.Amount.Value = 20m;
            OracleUpdate update = (OracleUpdate)OracleDataFactory.Instance.CreateUpdate(u);
            update.Columns.Add(u.Amount);
            update.Where.Compare(u.Id, ComparisonOperator.Equal, 7);
            r = SqlRecorder.Build(update);
            // UPDATE and DELETE name columns without a table alias, unlike the qualified names in
            // SELECT.
            Assert.Equal("UPDATE \"ORDERS\" SET \"AMOUNT\" = :p WHERE \"ID\" = :p", r.Shape);
            r.AssertParameters(20m, 7);

            Order d = new Order();
            OracleDeleteFrom delete = (OracleDeleteFrom)OracleDataFactory.Instance.CreateDeleteFrom(d);
            delete.Where.Compare(d.Id, ComparisonOperator.Equal, 7);
            r = SqlRecorder.Build(delete);
            Assert.Equal("DELETE FROM \"ORDERS\" WHERE \"ID\" = :p", r.Shape);
            r.AssertParameters(7);
        }

        [Fact]
        public void AggregateAndAnalyticFunctions()
        {
            Order o = new Order();
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(o);
            select.Columns.Add(o.CustomerId);
            select.Columns.Sum(o.Amount);
            select.Columns.Count(o.Id);
            select.Group.By(o.CustomerId);
            Assert.Equal("SELECT \"T\".\"CUSTOMERID\" AS \"T_CUSTOMERID#\",SUM(\"T\".\"AMOUNT\") AS \"SUM_AMOUNT#\","
                + "COUNT(\"T\".\"ID\") AS \"COUNT_ID#\" FROM \"ORDERS\" \"T\" GROUP BY \"T\".\"CUSTOMERID\"", SqlRecorder.Build(select).Shape);

            // A fresh Order gives a fresh alias, so this select shares nothing with the one built
            // above.
            Order m = new Order();
            select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(m);
            select.Columns.Avg(m.Amount);
            select.Columns.Max(m.Id);
            select.Columns.Min(m.CustomerId);
            Assert.Equal("SELECT AVG(\"T\".\"AMOUNT\") AS \"AVG_AMOUNT#\",MAX(\"T\".\"ID\") AS \"MAX_ID#\","
                + "MIN(\"T\".\"CUSTOMERID\") AS \"MIN_CUSTOMERID#\" FROM \"ORDERS\" \"T\"", SqlRecorder.Build(select).Shape);

            // With a null column collection the function is built on its own, and Build is given
            // the function itself, so its text is only the expression and alias.
            OracleRowNumberFunction rowNumber = new OracleRowNumberFunction(select.Tables, null);
            rowNumber.Over.Partition.By(m.CustomerId);
            rowNumber.Over.Order.By(m.Amount, SortOrder.Descending);
            Assert.Equal("ROW_NUMBER() OVER ( PARTITION BY \"T\".\"CUSTOMERID\" ORDER BY \"T\".\"AMOUNT\" DESC ) AS \"ROW_NUMBER.ROW_NUMBER#\"",
                SqlRecorder.Build(rowNumber).Shape);

            OracleNTileFunction ntile = new OracleNTileFunction(4, select.Tables, null);
            ntile.Over.Order.By(m.Amount, SortOrder.Ascending);
            SqlRecorder r = SqlRecorder.Build(ntile);
            Assert.Equal("NTILE(:p) OVER ( ORDER BY \"T\".\"AMOUNT\" ASC ) AS \"NTILE.NTILE#\"", r.Shape);
            // 4u because the recorded value is compared as an object: an int 4 would not equal the
            // unsigned value that NTILE binds.
            r.AssertParameters(4u);

            OracleRankFunction rank = new OracleRankFunction(select.Tables, null);
            rank.Over.Order.By(m.Amount, SortOrder.Descending);
            Assert.Equal("RANK() OVER ( ORDER BY \"T\".\"AMOUNT\" DESC ) AS \"RANK.RANK#\"", SqlRecorder.Build(rank).Shape);

            OracleDenseRankFunction denseRank = new OracleDenseRankFunction(select.Tables, null);
            denseRank.Over.Partition.By(m.CustomerId);
            denseRank.Over.Order.By(m.Amount, SortOrder.Ascending);
            Assert.Equal("DENSE_RANK() OVER ( PARTITION BY \"T\".\"CUSTOMERID\" ORDER BY \"T\".\"AMOUNT\" ASC ) AS \"DENSE_RANK.DENSE_RANK#\"",
                SqlRecorder.Build(denseRank).Shape);
            // Switching to the WITHIN GROUP form drops the OVER form.
            denseRank = new OracleDenseRankFunction(select.Tables, null, 500m);
            // The OVER ordering is set first on purpose; once WITHIN GROUP is ordered, only the
            // WITHIN GROUP form is written.
            denseRank.Over.Order.By(m.Amount, SortOrder.Ascending);
            denseRank.WithinGroup.Order.By(m.Amount, SortOrder.Ascending);
            // The hypothetical value 500 becomes a parameter inside double parentheses, as the
            // expected text shows.
            Assert.Equal("DENSE_RANK((:p)) WITHIN GROUP ( ORDER BY \"T\".\"AMOUNT\" ASC ) AS \"DENSE_RANK.DENSE_RANK#\"",
                SqlRecorder.Build(denseRank).Shape);

            // Hypothetical rank of the value 500 among the amounts: RANK(500) WITHIN GROUP (ORDER BY amount).
            OracleRankFunction hypothetical = new OracleRankFunction(select.Tables, null, 500m);
            hypothetical.WithinGroup.Order.By(m.Amount, SortOrder.Ascending);
            r = SqlRecorder.Build(hypothetical);
            Assert.Equal("RANK((:p)) WITHIN GROUP ( ORDER BY \"T\".\"AMOUNT\" ASC ) AS \"RANK.RANK#\"", r.Shape);
            r.AssertParameters(500m);

            // Built in the OVER form first, then switched to WITHIN GROUP: the OVER text goes.
            denseRank = new OracleDenseRankFunction(select.Tables, null, 500m);
            denseRank.Over.Order.By(m.Amount, SortOrder.Ascending);
            // The recorder is built while the function is still in its OVER form, before the
            // switch to WITHIN GROUP.
            r = SqlRecorder.Build(denseRank);
            denseRank.WithinGroup.Order.By(m.Amount, SortOrder.Ascending);
            // Building again re-registers into the same site, and RegisterSql overwrites the
            // recorded text, so the check below sees the rebuilt SQL.
            Assert.True(((ISqlComponent)denseRank).SqlBuilder());
            Assert.Equal("DENSE_RANK((:p)) WITHIN GROUP ( ORDER BY \"T\".\"AMOUNT\" ASC ) AS \"DENSE_RANK.DENSE_RANK#\"", r.Shape);
            hypothetical = new OracleRankFunction(select.Tables, null, 500m);
            hypothetical.Over.Order.By(m.Amount, SortOrder.Ascending);
            r = SqlRecorder.Build(hypothetical);
            hypothetical.WithinGroup.Order.By(m.Amount, SortOrder.Ascending);
            Assert.True(((ISqlComponent)hypothetical).SqlBuilder());
            Assert.Equal("RANK((:p)) WITHIN GROUP ( ORDER BY \"T\".\"AMOUNT\" ASC ) AS \"RANK.RANK#\"", r.Shape);
            r.AssertParameters(500m);
        }

        [Fact]
        public void ScalarAndTableUserDefinedFunctions()
        {
            Bonus bonus = new Bonus();
            bonus.Amount.Value = 10m;
            OracleSelectFrom dual = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(OracleDualDataSchema.Instance);
            dual.DualColumns.AddUserScalarFunction(bonus);
            SqlRecorder r = SqlRecorder.Build(dual);
            // A scalar function on dual takes its constant argument 10 as a parameter, and its
            // alias is the function schema's name.
            Assert.Equal("SELECT FN_BONUS ( :p ) AS \"BONUS#\" FROM \"DUAL\" \"T\"", r.Shape);
            r.AssertParameters(10m);

            BigOrders big = new BigOrders();
            big.MinAmount.Value = 50m;
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(big);
            // The columns of a table function's result are reached through its Rows schema.
            select.Columns.Add(big.Rows.Id);
            r = SqlRecorder.Build(select);
            // A table-valued function in FROM is wrapped as TABLE ( ... ) and given a table alias
            // like any table.
            Assert.Equal("SELECT \"T\".\"ID\" AS \"T_ID#\" FROM TABLE ( FN_BIG_ORDERS ( :p ) ) \"T\"", r.Shape);
            r.AssertParameters(50m);
        }
    }
}
