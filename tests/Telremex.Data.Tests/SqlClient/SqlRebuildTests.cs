/*
 * Builds SQL Server statements with the SqlClient factory, changes them after a first build and
 * rebuilds them through ISqlComponent.SqlBuilder. The changes are adding a column, removing a
 * partition expression, swapping a join's table and resetting an expression's operands. The
 * recorder from the first build stays attached, so its Sql field holds whatever text the rebuild
 * registered, and each test compares that through SqlStatementTests.Norm. The file also covers a
 * select that does not build, AllColmns covering tables joined after it, and Remove on items that
 * were never added.
 */
using System;
using Telremex.Data;
using Telremex.Data.SqlClient;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Expressions;
using Telremex.Data.SqlClient.Functions.Ranking;
using Telremex.Data.SqlClient.Relations;
using Xunit;

namespace Telremex.Data.Tests.SqlClient
{
    /// <summary>
    /// Statements that are changed after a build, or built again after a failed build, and the
    /// SQL text they register then.
    /// </summary>
    public class SqlRebuildTests
    {
        /// <summary>
        /// The cast gives access to the SQL Server members such as Top, Tables and the ranking
        /// functions.
        /// </summary>
        private static SqlSelectFrom Select(object dataSchema)
        {
            return (SqlSelectFrom)SqlDataFactory.Instance.CreateSelectFrom(dataSchema);
        }

        [Fact]
        public void FailedBuild_FailsAgainWhenRetried()
        {
            SqlCustomer c = new SqlCustomer();
            ISqlComponent select = Select(c);

            // This select has no column and no condition, and SqlBuilder reports false on the
            // first call and on the retry alike.
            Assert.False(select.SqlBuilder());
            Assert.False(select.SqlBuilder());
        }

        [Fact]
        public void SelectWithTop_BuildsAgainAfterAChange()
        {
            SqlCustomer c = new SqlCustomer();
            SqlSelectFrom select = Select(c);
            // Top and Column chain on the select, and TOP(5) is written before the column list.
            select.Top(5).Column(c.Id);
            Recorder r = Recorder.Build(select);

            // Name is added after the first build, and the rebuilt text must list it after Id.
            select.Column(c.Name);
            Assert.True(((ISqlComponent)select).SqlBuilder());

            Assert.Equal("SELECT TOP(5) [T#].[Id] AS [T#.Id.#],[T#].[Name] AS [T#.Name.#] FROM [Customers] AS [T#]", SqlStatementTests.Norm(r.Sql));
        }

        [Fact]
        public void RemovedPartitionExpression_LeavesTheOverClause()
        {
            SqlOrder o = new SqlOrder();
            SqlSelectFrom select = Select(o);
            select.Column(o.OrderId);
            SqlRankFunction rank = select.Columns.Rank();
            rank.Over.Partition.By(o.CustomerId);
            rank.Over.Order.By(o.Amount, SortOrder.Descending);
            Recorder r = Recorder.Build(select);

            // Removing the only partition expression leaves the OVER clause with just its ORDER
            // BY; the PARTITION BY keyword goes with it.
            Assert.True(rank.Over.Partition.Expressions.Remove(o.CustomerId));
            Assert.True(((ISqlComponent)select).SqlBuilder());

            Assert.Equal("SELECT [T#].[OrderId] AS [T#.OrderId.#],RANK() OVER ( ORDER BY [T#].[Amount] DESC ) AS [RANK.#]"
                + " FROM [Orders] AS [T#]", SqlStatementTests.Norm(r.Sql));
        }

        [Fact]
        public void JoinThatChangesItsTable_StaysInTheFrom()
        {
            SqlCustomer c = new SqlCustomer();
            SqlOrder o = new SqlOrder();
            SqlSelectFrom select = Select(c);
            select.Column(c.Id);
            SqlInnerJoin join = select.Tables.InnerJoin(o);
            join.On.Compare(o.CustomerId, ComparisonOperator.Equal, c.Id);
            Recorder r = Recorder.Build(select);

            // The join is pointed at a new Customers instance. The rebuild keeps its place in the
            // FROM and its ON condition as given, and only the joined table name changes to
            // Customers.
            join.DataSchema = new SqlCustomer();
            Assert.True(((ISqlComponent)select).SqlBuilder());

            Assert.Equal("SELECT [T#].[Id] AS [T#.Id.#] FROM [Customers] AS [T#] INNER JOIN [Customers] AS [T#]"
                + " ON [T#].[CustomerId] = [T#].[Id]", SqlStatementTests.Norm(r.Sql));
        }

        [Fact]
        public void AllColumns_AlsoFillsTablesJoinedLater()
        {
            SqlCustomer c = new SqlCustomer();
            SqlOrder o = new SqlOrder();
            SqlOrder other = new SqlOrder();
            SqlSelectFrom select = Select(c);
            // AllColmns is called before any join, yet the build lists the columns of all three
            // tables in join order. The two Orders tables each add their three columns.
            select.AllColmns();
            select.Tables.InnerJoin(o).On.Compare(o.CustomerId, ComparisonOperator.Equal, c.Id);
            select.Tables.CrossJoin(other);

            Recorder r = Recorder.Build(select);

            Assert.Equal("SELECT [T#].[Id] AS [T#.Id.#],[T#].[Name] AS [T#.Name.#],"
                + "[T#].[OrderId] AS [T#.OrderId.#],[T#].[CustomerId] AS [T#.CustomerId.#],[T#].[Amount] AS [T#.Amount.#],"
                + "[T#].[OrderId] AS [T#.OrderId.#],[T#].[CustomerId] AS [T#.CustomerId.#],[T#].[Amount] AS [T#.Amount.#]"
                + " FROM [Customers] AS [T#] INNER JOIN [Orders] AS [T#] ON [T#].[CustomerId] = [T#].[Id] CROSS JOIN [Orders] AS [T#]",
                SqlStatementTests.Norm(r.Sql));
        }

        [Fact]
        public void BinaryExpression_KeepsTheValuesAndOperatorItIsChangedTo()
        {
            // The expression is first built as 1 + 2.
            SqlBinaryExpressionComponent e = new SqlBinaryExpressionComponent(1, ArithmeticOperator.Add, 2, null);
            Recorder r = Recorder.Build(e);

            // Both values and the operator are changed after the first build. The rebuilt text is
            // a product of two parameters, and the properties read back 5, Multiply and 7.
            e.FirstValue = 5;
            e.Operator = ArithmeticOperator.Multiply;
            e.SecondValue = 7;
            Assert.True(((ISqlComponent)e).SqlBuilder());

            Assert.Equal("@P# * @P#", SqlStatementTests.Norm(r.Sql));
            Assert.Equal(5, e.FirstValue);
            Assert.Equal(ArithmeticOperator.Multiply, e.Operator);
            Assert.Equal(7, e.SecondValue);
            // Operator refuses null with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => e.Operator = null);
        }

        [Fact]
        public void Remove_OfAnAbsentItemReturnsFalse()
        {
            SqlCustomer c = new SqlCustomer();
            SqlSelectFrom select = Select(c);
            select.Column(c.Id);
            select.Order.By(c.Id, SortOrder.Ascending);
            SqlInsertInto insert = (SqlInsertInto)SqlDataFactory.Instance.CreateInsertInto(c);
            insert.Column(c.Id);

            // Each Remove gets something never added: a table that was not joined, and Name, which
            // is absent from the select list, the ORDER BY and the insert columns. All four return
            // false without throwing.
            Assert.False(select.Tables.Remove(new SqlOrder()));
            Assert.False(select.Columns.Remove(c.Name));
            Assert.False(select.Order.Columns.Remove(c.Name));
            Assert.False(insert.Columns.Remove(c.Name));
        }
    }
}
