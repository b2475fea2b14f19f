/*
 * Checks how the Oracle provider fails before any SQL reaches a server: a missing connection
 * string, a command that cannot run, a condition on a table outside the statement, and a table
 * form made from a scalar function. Statements come either from the factory singleton, which
 * supplies no connection string, or from constructors given a version and a connection string.
 */
using System;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Xunit;

namespace Telremex.Data.OracleClient.Tests
{
    public class OracleErrorPathTests
    {
        [Fact]
        public void SelectNeedsAConnectionString()
        {
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(new Order());
            // The factory builds the statement without a connection string, so Execute rejects it
            // with ParamName naming that property.
            ArgumentException ex = Assert.Throws<ArgumentException>(() => select.Execute());
            Assert.Equal("ConnectionString", ex.ParamName);
        }

        [Fact]
        public void ExecuteFailsPlainlyWithoutAnOracleServer()
        {
            Order o = new Order();
            OracleSelectFrom select = new OracleSelectFrom(o, OracleVersion.Oracle10, "Data Source=orcl;User Id=scott;Password=tiger");
            select.Columns.Add(o.Id);
            SqlObjectException selectError = Assert.Throws<SqlObjectException>(() => select.Execute());
            // The inner exception is NotSupportedException, not a driver or network error, for
            // both the SELECT here and the DELETE below.
            Assert.IsType<NotSupportedException>(selectError.InnerException);

            Order d = new Order();
            OracleDeleteFrom delete = new OracleDeleteFrom(d, OracleVersion.Oracle10, "Data Source=orcl;User Id=scott;Password=tiger");
            delete.Where.Compare(d.Id, ComparisonOperator.Equal, 1);
            SqlObjectException deleteError = Assert.Throws<SqlObjectException>(() => delete.Execute());
            Assert.IsType<NotSupportedException>(deleteError.InnerException);
        }

        [Fact]
        public void WhereRejectsAColumnOfATableNotInTheStatement()
        {
            OracleSelectFrom select = (OracleSelectFrom)OracleDataFactory.Instance.CreateSelectFrom(new Order());
            Customer stranger = new Customer();
            // Customer is not among the statement's tables, so Compare refuses its column at once
            // instead of at build time.
            Assert.Throws<ArgumentException>(() => select.Where.Compare(stranger.Name, ComparisonOperator.Equal, "X"));
        }

        [Fact]
        public void TableFormAcceptsOnlyTablesAndTableFunctions()
        {
            Assert.IsType<Telremex.Data.OracleClient.Tables.OracleSelectTable>(OracleDataFactory.Instance.CreateTableForm(new Order(), null));
            Assert.IsType<Telremex.Data.OracleClient.Functions.User.OracleTableUserDefinedFunction>(OracleDataFactory.Instance.CreateTableForm(new BigOrders(), null));
            // Bonus is a scalar function and cannot serve as a table form; Order and the table
            // function BigOrders can.
            Assert.Throws<ArgumentException>(() => OracleDataFactory.Instance.CreateTableForm(new Bonus(), null));
        }
    }
}
