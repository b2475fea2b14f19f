/*
 * Builds one OLE DB statement per test from the mapped Order and OrderLine classes with the shared
 * factory, hangs it under a Recorder and compares the captured SQL and parameters. Sql normalizes
 * the digit runs in SELECT text. AssertParameters checks the parameter count, the parameter type
 * and the '?' placeholders. INSERT, UPDATE and DELETE text carries no counters and is compared
 * raw. The last tests check that the provider registry and the procedure and function factories
 * are wired to this provider, and that a column with no schema builds from its name alone.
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
    /// Statements made by OleDbDataFactory for mapped classes: the SQL text and the parameters
    /// each one registers. Table aliases and column ids are numbered per process, so digits are
    /// compared as '#'. (Mono's OleDbParameter cannot read back its name or value, so parameters
    /// are checked by count and type.)
    /// </summary>
    public class StatementTests
    {
        private static readonly OleDbDataFactory Factory = OleDbDataFactory.Instance;

        /// <summary>
        /// Every digit run is replaced, not just aliases, so a literal number in the SQL would also
        /// become '#'. The statements here put their values in parameters, so no literal appears.
        /// </summary>
        private static string Sql(Recorder r)
        {
            return Regex.Replace(r.Sql, @"\d+", "#");
        }

        private static void AssertParameters(Recorder r, int count)
        {
            // The count is checked three ways: the array length, each entry being an
            // OleDbParameter, and the '?' marks in the text. Splitting on '?' gives one more piece
            // than there are marks, so 'a ? b ? c' splits into three pieces for two parameters.
            Assert.Equal(count, r.Parameters.Length);
            Assert.All(r.Parameters, p => Assert.IsType<OleDbParameter>(p));
            // OLE DB binds by position: one bare "?" per parameter.
            Assert.Equal(count, r.Sql.Split('?').Length - 1);
        }

        [Fact]
        public void Select_WithWhere()
        {
            Order order = new Order();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            // Column takes several columns in one call, and they appear in the SELECT list in the
            // order given.
            select.Column(order.OrderId, order.Customer);
            select.Where.Compare(order.OrderId, ComparisonOperator.Equal, 5);

            Recorder r = Recorder.Build(select);

            // Each selected column gets an alias made from the table alias, the column name and
            // the id. The WHERE compares the qualified column with one '?' for the value 5.
            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_#,T#.Customer AS T#_Customer_# FROM Orders T# WHERE T#.OrderId = ?", Sql(r));
            AssertParameters(r, 1);
        }

        /// <summary>
        /// Inner and left outer joins are wrapped in parentheses together with their ON condition,
        /// while a cross join is a comma between the two tables.
        /// </summary>
        [Theory]
        [InlineData("inner", "FROM ( Orders T# INNER JOIN OrderLines T# ON T#.OrderId = T#.OrderId )")]
        [InlineData("left", "FROM ( Orders T# LEFT OUTER JOIN OrderLines T# ON T#.OrderId = T#.OrderId )")]
        [InlineData("cross", "FROM Orders T# , OrderLines T#")]
        public void Select_Join(string kind, string expectedFrom)
        {
            Order order = new Order();
            OrderLine line = new OrderLine();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            switch (kind)
            {
                // On.Compare between two columns writes column = column with no parameter, which
                // is why every case expects zero parameters.
                case "inner": select.Tables.InnerJoin(line).On.Compare(order.OrderId, ComparisonOperator.Equal, line.OrderId); break;
                case "left": select.Tables.LeftOuterJoin(line).On.Compare(order.OrderId, ComparisonOperator.Equal, line.OrderId); break;
                case "cross": select.Tables.CrossJoin(line); break;
            }
            // The columns are added after the join, once OrderLines is part of the statement, so
            // Qty is qualified by the joined table's alias.
            select.Column(order.Customer, line.Qty);

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT T#.Customer AS T#_Customer_#,T#.Qty AS T#_Qty_# " + expectedFrom, Sql(r));
            AssertParameters(r, 0);
        }

        [Fact]
        public void Select_GroupByHaving()
        {
            OrderLine line = new OrderLine();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(line);
            select.Column(line.OrderId);
            select.Columns.Sum(line.Qty);
            // Grouping on OrderId is what lets the plain OrderId sit beside SUM(Qty); RuleTests
            // shows the same select refused without it.
            select.Group.Columns.Add(line.OrderId);
            // The HAVING value 1 becomes the statement's only parameter.
            select.Group.Having.Compare(line.OrderId, ComparisonOperator.Greater, 1);

            Recorder r = Recorder.Build(select);

            // The aggregate alias is the function name, the column name and the id. The wide
            // spacing around AS is part of the expected text.
            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_#,SUM ( T#.Qty )   AS   SUM_Qty_# FROM OrderLines T# GROUP BY T#.OrderId HAVING T#.OrderId > ?", Sql(r));
            AssertParameters(r, 1);
        }

        [Fact]
        public void Select_OrderBy()
        {
            Order order = new Order();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            select.Column(order.OrderId);
            // A column added to Order without a direction comes out as ASC.
            select.Order.Columns.Add(order.Customer);

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_# FROM Orders T# ORDER BY T#.Customer ASC", Sql(r));
        }

        /// <summary>
        /// Every aggregate method follows one pattern, so the expected SQL is assembled from the
        /// function name. For example, COUNT must give 'SELECT COUNT ( T#.Qty )   AS   COUNT_Qty_#
        /// FROM OrderLines T#'.
        /// </summary>
        [Theory]
        [InlineData("AVG")]
        [InlineData("COUNT")]
        [InlineData("MAX")]
        [InlineData("MIN")]
        [InlineData("SUM")]
        public void Select_Aggregate(string function)
        {
            OrderLine line = new OrderLine();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(line);
            switch (function)
            {
                case "AVG": select.Columns.Avg(line.Qty); break;
                case "COUNT": select.Columns.Count(line.Qty); break;
                case "MAX": select.Columns.Max(line.Qty); break;
                case "MIN": select.Columns.Min(line.Qty); break;
                case "SUM": select.Columns.Sum(line.Qty); break;
            }

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT " + function + " ( T#.Qty )   AS   " + function + "_Qty_# FROM OrderLines T#", Sql(r));
        }

        [Fact]
        public void Insert()
        {
            Order order = new Order();
            order.OrderId.Value = 1;
            order.Customer.Value = "Ann";
            OleDbInsertInto insert = (OleDbInsertInto)Factory.CreateInsertInto(order);
            insert.Columns.Add(order.OrderId);
            insert.Columns.Add(order.Customer);

            Recorder r = Recorder.Build(insert);

            // INSERT uses bare table and column names with no alias, so the text holds no
            // counters. Both values become positional '?' parameters in column order.
            Assert.Equal("INSERT INTO Orders ( OrderId,Customer ) VALUES ( ?,? )", r.Sql);
            AssertParameters(r, 2);
        }

        [Fact]
        public void Update_WithWhere()
        {
            Order order = new Order();
            order.Customer.Value = "Ann";
            OleDbUpdate update = (OleDbUpdate)Factory.CreateUpdate(order);
            update.Columns.Add(order.Customer);
            update.Where.Compare(order.OrderId, ComparisonOperator.Equal, 3);

            Recorder r = Recorder.Build(update);

            // The SET value comes before the WHERE value, giving two parameters: "Ann", then 3.
            Assert.Equal("UPDATE Orders SET Customer = ? WHERE OrderId = ?", r.Sql);
            AssertParameters(r, 2);
        }

        [Fact]
        public void Delete_WithWhere()
        {
            Order order = new Order();
            OleDbDeleteFrom delete = (OleDbDeleteFrom)Factory.CreateDeleteFrom(order);
            delete.Where.Compare(order.OrderId, ComparisonOperator.Equal, 3);

            Recorder r = Recorder.Build(delete);

            // DELETE also writes the column unqualified, and the value 3 is its one parameter.
            Assert.Equal("DELETE FROM Orders WHERE OrderId = ?", r.Sql);
            AssertParameters(r, 1);
        }

        [Fact]
        public void DataFactories_FindsTheOleDbFactory()
        {
            // GetDataFactory hands back the very singleton for ProviderName.OleDb, not a new
            // factory.
            Assert.Same(OleDbDataFactory.Instance, DataFactories.GetDataFactory(ProviderName.OleDb));
        }

        [Fact]
        public void ProceduresAndFunctions_AreNotSupported()
        {
            // Both factories are exposed with their OLE DB types. Each IsSupported overload, by
            // type and by instance, returns false for a mapped table class.
            Assert.IsType<OleDbProcedureFactory>(Factory.ProcedureFactory);
            Assert.IsType<OleDbFunctionFactory>(Factory.FunctionFactory);
            Assert.False(Factory.ProcedureFactory.IsSupported(typeof(Order)));
            Assert.False(Factory.ProcedureFactory.IsSupported(new Order()));
            Assert.False(Factory.FunctionFactory.IsSupported(typeof(Order)));
            Assert.False(Factory.FunctionFactory.IsSupported(new Order()));
        }

        /// <summary>A select column made without a schema, given its name by hand.</summary>
        private sealed class UnlinkedColumn : Telremex.Data.OleDb.Columns.OleDbSelectColumn
        {
            /// <summary>
            /// Null for the column and the two other arguments leaves the column with no schema, so
            /// SetName supplies the only name it can build from.
            /// </summary>
            public UnlinkedColumn(string name) : base((Column)null, null, null)
            {
                SetName(name);
            }
        }

        [Fact]
        public void Column_WithoutSchemaBuildsWithoutUniqueId()
        {
            UnlinkedColumn column = new UnlinkedColumn("Total");

            Assert.True(((ISqlComponent)column).SqlBuilder());
            // With no schema there is no table alias or unique id, so the text is just the name
            // aliased to itself.
            Assert.Equal("Total AS Total", column.SqlBuilder.ToString());
        }
    }
}
