/*
 * Declares the Oracle test entities: the Orders and Customers tables, mapped through attributes on
 * private Column fields, plus a scalar and a table function mapped the same way. Each constructor
 * calls the matching DataFactories Init method, and nothing else here assigns those fields, so the
 * properties depend on that call.
 */
using System.Data;
using Telremex.Data;

namespace Telremex.Data.OracleClient.Tests
{
    [Table("Orders")]
    public class Order
    {
        [Column("Id", DbType.Int32, PrimaryKey = true)]
        private Column id;

        [Column("CustomerId", DbType.Int32)]
        private Column customerId;

        [Column("Amount", DbType.Decimal)]
        private Column amount;

        public Order()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column Id { get { return id; } }
        public Column CustomerId { get { return customerId; } }
        public Column Amount { get { return amount; } }
    }

    [Table("Customers")]
    public class Customer
    {
        [Column("Id", DbType.Int32, PrimaryKey = true)]
        private Column id;

        /// <summary>
        /// Size bounds the Name string at 40.
        /// </summary>
        [Column("Name", DbType.String, Size = 40)]
        private Column name;

        public Customer()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column Id { get { return id; } }
        public Column Name { get { return name; } }
    }
}

namespace Telremex.Data.OracleClient.Tests
{
    [Function("FN_BONUS", FunctionType.Scalar)]
    public class Bonus
    {
        [Parameter("AMOUNT", DbType.Decimal)] internal Parameter Amount;
        [ReturnScalar("BONUS", DbType.Decimal)] internal Return Result;

        public Bonus() { DataFactories.InitFunctionSchema(this); }
    }

    [Function("FN_BIG_ORDERS", FunctionType.Table)]
    public class BigOrders
    {
        [Parameter("MINAMOUNT", DbType.Decimal)] internal Parameter MinAmount;
        /// <summary>
        /// The table function returns Order rows, which is why the factory accepts it as a table
        /// form while rejecting the scalar Bonus.
        /// </summary>
        [ReturnTable("ROWS", typeof(Order))] internal Order Rows;

        public BigOrders() { DataFactories.InitFunctionSchema(this); }
    }
}
