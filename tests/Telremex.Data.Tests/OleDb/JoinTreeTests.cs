/*
 * Builds OLE DB selects from the provider factory, changes their joins and tables after adding
 * them, and compares the rendered SQL. Recorder.Build sites each statement under a recorder and
 * builds it, and Sql replaces every run of digits with # so generated alias numbers do not matter.
 * The expected texts show each join wrapping everything before it in parentheses, in the order the
 * joins are held.
 */
using System.Data;
using System.Text.RegularExpressions;
using Telremex.Data;
using Telremex.Data.OleDb;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Relations;
using Xunit;

namespace Telremex.Data.Tests.OleDb
{
    /// <summary>
    /// A third table that can join to Order through its OrderId.
    /// </summary>
    [Table("Shippers")]
    public class Shipper
    {
        [Column("ShipperId", DbType.Int32, PrimaryKey = true)]
        private Column shipperId;

        [Column("OrderId", DbType.Int32)]
        private Column orderId;

        public Shipper()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column OrderId { get { return orderId; } }
    }

    /// <summary>
    /// The FROM list of an OLE DB select as its joins and tables change after they were added.
    /// </summary>
    public class JoinTreeTests
    {
        private static readonly OleDbDataFactory Factory = OleDbDataFactory.Instance;

        private static string Sql(ISqlComponent statement)
        {
            // Any digit run, such as those in T-aliases and column aliases, becomes #.
            return Regex.Replace(Recorder.Build(statement).Sql, @"\d+", "#");
        }

        [Fact]
        public void Joins_KeepTheOrderInWhichTheyWereAdded()
        {
            Order order = new Order();
            OrderLine line = new OrderLine();
            Shipper shipper = new Shipper();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            select.Column(order.OrderId);
            select.Tables.InnerJoin(line).On.Compare(order.OrderId, ComparisonOperator.Equal, line.OrderId);
            select.Tables.InnerJoin(shipper).On.Compare(order.OrderId, ComparisonOperator.Equal, shipper.OrderId);

            // The line join is taken out and added again, so it now comes after the shipper join.
            Assert.True(select.Tables.Remove(line));
            // The re-added join goes to the end, so Shippers is nested first and OrderLines wraps
            // it.
            select.Tables.InnerJoin(line).On.Compare(order.OrderId, ComparisonOperator.Equal, line.OrderId);

            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_# FROM ( ( Orders T# INNER JOIN Shippers T# ON T#.OrderId = T#.OrderId ) INNER JOIN OrderLines T# ON T#.OrderId = T#.OrderId )", Sql(select));
        }

        [Fact]
        public void Join_StaysInTheFromListWhenItsTableChanges()
        {
            Order order = new Order();
            OrderLine line = new OrderLine();
            Shipper shipper = new Shipper();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            select.Column(order.OrderId);
            // InnerJoin returns the join object, which is kept so its table can be swapped later.
            OleDbInnerJoin join = select.Tables.InnerJoin(line);
            join.On.Compare(order.OrderId, ComparisonOperator.Equal, line.OrderId);
            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_# FROM ( Orders T# INNER JOIN OrderLines T# ON T#.OrderId = T#.OrderId )", Sql(select));

            // The join's condition on the old table is dropped with it; a new one is given.
            join.DataSchema = shipper;
            // The new condition refers to shipper's column, matching the join's new table.
            join.On.Compare(order.OrderId, ComparisonOperator.Equal, shipper.OrderId);

            // The join keeps its place in the FROM list; only its table and ON condition change.
            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_# FROM ( Orders T# INNER JOIN Shippers T# ON T#.OrderId = T#.OrderId )", Sql(select));
        }

        [Fact]
        public void AllColumns_TakesTheColumnsOfTablesAddedLater()
        {
            Order order = new Order();
            OrderLine line = new OrderLine();
            Shipper shipper = new Shipper();
            OleDbSelectFrom select = (OleDbSelectFrom)Factory.CreateSelectFrom(order);
            // Called before any join, yet the output still lists the columns of both tables added
            // later: 2 from Orders, 3 from OrderLines and 2 from Shippers, seven in all.
            select.Columns.All();
            // Cross joins render as comma-separated tables with no ON condition.
            select.Tables.CrossJoin(line);
            select.Tables.CrossJoin(shipper);

            Assert.Equal("SELECT T#.OrderId AS T#_OrderId_#,T#.Customer AS T#_Customer_#,"
                + "T#.LineId AS T#_LineId_#,T#.OrderId AS T#_OrderId_#,T#.Qty AS T#_Qty_#,"
                + "T#.ShipperId AS T#_ShipperId_#,T#.OrderId AS T#_OrderId_# FROM Orders T# , OrderLines T# , Shippers T#", Sql(select));
        }
    }
}
