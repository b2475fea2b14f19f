/*
 * Builds OLE DB statements from the mapped Order and OrderLine classes through the shared factory,
 * hangs each under a Recorder, and checks the SQL text and parameter count the recorder captured.
 * The condition tests replace every digit run with '#' because table aliases and column ids are
 * counters. The refusal tests check which call throws: some refuse while a column is being added,
 * others only when the statement is built. The held-value test builds two value components,
 * rebuilds them with a new value, and compares the parameters captured each time.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using Telremex.Data;
using Telremex.Data.OleDb;
using Telremex.Data.OleDb.Common;
using Xunit;

namespace Telremex.Data.Tests.OleDb
{
    /// <summary>
    /// Rules the statements rest on: operand order in each condition kind, DEFAULT values, and
    /// the checks that refuse a malformed statement.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// One shared singleton serves every test, but each test makes its own mapped instances and
        /// statement, so no statement is reused across tests.
        /// </summary>
        private static readonly OleDbDataFactory Factory = OleDbDataFactory.Instance;

        /// <summary>
        /// Each case names one condition form, the WHERE text it must yield and its parameter
        /// count. Every literal value becomes one '?' parameter: BETWEEN gives 2, a three-value IN
        /// gives 3, LIKE gives 1, and the AND/OR group gives 3 (the 0 and both strings).
        /// </summary>
        [Theory]
        [InlineData("between", "WHERE T#.OrderId BETWEEN ? AND ?", 2)]
        [InlineData("in", "WHERE T#.OrderId IN ( ? , ? , ? )", 3)]
        [InlineData("like", "WHERE T#.Customer LIKE ?", 1)]
        [InlineData("and", "WHERE T#.OrderId <> ? AND ( T#.Customer = ? OR T#.Customer = ? )", 3)]
        public void Where_PlacesOperandsAroundTheOperator(string kind, string expectedWhere, int parameters)
        {
            Order order = new Order();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            select.Column(order.OrderId);
            // Only the chosen form is added to Where, so the expected text holds exactly one
            // condition chain.
            switch (kind)
            {
                case "between": select.Where.Between(order.OrderId, 1, 9); break;
                case "in": select.Where.In(order.OrderId, 1, 2, 3); break;
                case "like": select.Where.Like(order.Customer, "A%"); break;
                case "and":
                    // The chain builds OrderId <> 0 AND ( Customer = 'a' OR Customer = 'b' ).
                    // OpenCurveBracket and CloseCurveBracket come out as literal parentheses
                    // around the OR, and the three values become three parameters.
                    select.Where.Compare(order.OrderId, ComparisonOperator.NotEqual, 0).And().OpenCurveBracket()
                        .Compare(order.Customer, ComparisonOperator.Equal, "a").Or()
                        .Compare(order.Customer, ComparisonOperator.Equal, "b").CloseCurveBracket();
                    break;
            }

            Recorder r = Recorder.Build(select);

            // Digits are replaced only after the build, so both the table alias and the column id
            // inside an alias such as T0_OrderId_12 compare as '#'.
            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_# FROM Orders T# " + expectedWhere, Regex.Replace(r.Sql, @"\d+", "#"));
            Assert.Equal(parameters, r.Parameters.Length);
        }

        [Fact]
        public void Insert_DefaultValueIsWrittenAsKeyword()
        {
            Order order = new Order();
            order.OrderId.Value = 1;
            // Column.DEFAULT is a marker, not data. The insert writes the DEFAULT keyword in its
            // place and creates no parameter for it, which is why two columns give only one
            // parameter.
            order.Customer.Value = Column.DEFAULT;
            OleDbInsertInto insert = (OleDbInsertInto)Factory.CreateInsertInto(order);
            insert.Columns.Add(order.OrderId);
            insert.Columns.Add(order.Customer);

            Recorder r = Recorder.Build(insert);

            Assert.Equal("INSERT INTO Orders ( OrderId,Customer ) VALUES ( ?,DEFAULT )", r.Sql);
            Assert.Single(r.Parameters);
        }

        [Fact]
        public void HeldValue_AfterADefaultOrNullBuild_IsBuiltAsATypedParameter()
        {
            OleDbValueComponent byDefault = new OleDbValueComponent(OleDbType.Integer, Column.DEFAULT, null);
            OleDbValueComponent byNull = new OleDbValueComponent(OleDbType.Integer, null, null);
            Recorder d = Recorder.Build(byDefault);
            Recorder n = Recorder.Build(byNull);
            // The null build has already registered one parameter. Keeping a reference to it lets
            // the last assert check that the rebuild registers a different object.
            IDataParameter untyped = n.Parameters[0];

            // Both components now hold a plain 5 and are rebuilt. Their recorders are still
            // attached, and RegisterSql and RegisterParameter overwrite what each recorder
            // captured.
            byDefault.Value = new ValueHolder(5);
            byNull.Value = new ValueHolder(5);
            Assert.True(((ISqlComponent)byDefault).SqlBuilder());
            Assert.True(((ISqlComponent)byNull).SqlBuilder());

            // Mono's OleDbParameter can't read back its type: the null-built one must be made anew.
            Assert.Equal("?", d.Sql);
            Assert.Single(d.Parameters);
            Assert.NotSame(untyped, Assert.Single(n.Parameters));
        }

        [Fact]
        public void Aggregate_WithUngroupedColumn_IsRefused()
        {
            OrderLine line = new OrderLine();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(line);
            select.Column(line.OrderId);
            select.Columns.Sum(line.Qty);

            // Selecting OrderId beside SUM(Qty) with no GROUP BY is accepted while the columns are
            // added. The ArgumentException comes from the build, which is why Recorder.Build sits
            // inside the lambda.
            Assert.Throws<ArgumentException>(() => Recorder.Build(select));
        }

        [Fact]
        public void Aggregate_OfColumnFromAnotherTable_IsRefusedWithTheProvidersMessage()
        {
            Order order = new Order();
            OrderLine line = new OrderLine();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);

            // This refusal comes earlier, at Sum itself: Qty belongs to OrderLine while the
            // statement only holds Order. The message begins with the column name.
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => select.Columns.Sum(line.Qty));
            Assert.StartsWith("Column Qty is not available in table", e.Message);
        }

        [Fact]
        public void SameColumnTwice_IsRefused()
        {
            Order order = new Order();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            select.Columns.Add(order.OrderId);

            // A second Add of the same Column object throws at once, not at build.
            Assert.Throws<ArgumentException>(() => select.Columns.Add(order.OrderId));
        }
    }
}
