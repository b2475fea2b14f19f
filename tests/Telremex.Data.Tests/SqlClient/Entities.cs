/*
 * Declares the SqlClient test schemas: two mapped tables, a stored procedure and three
 * user-defined functions. Each class marks private fields with attributes and calls the matching
 * DataFactories.Init*Schema method in its constructor to fill them: InitTableSchema for tables,
 * InitProcedureSchema for the procedure, and InitFunctionSchema for the functions. The procedure
 * and function attributes take a schema name and an object name separately. Parameters are
 * Parameter fields, scalar results are Return fields, and table results are fields typed as a
 * mapped table class.
 */
using System.Data;
using Telremex.Data;

namespace Telremex.Data.Tests.SqlClient
{
    [Table("Customers")]
    public class SqlCustomer
    {
        [Column("Id", DbType.Int32, PrimaryKey = true)]
        private Column id;

        [Column("Name", DbType.String, Size = 50)]
        private Column name;

        public SqlCustomer()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column Id { get { return id; } }

        public Column Name { get { return name; } }
    }

    [Table("Orders")]
    public class SqlOrder
    {
        [Column("OrderId", DbType.Int32, PrimaryKey = true)]
        private Column orderId;

        [Column("CustomerId", DbType.Int32)]
        private Column customerId;

        /// <summary>
        /// Decimal, matching the Decimal scalars the functions return.
        /// </summary>
        [Column("Amount", DbType.Decimal)]
        private Column amount;

        public SqlOrder()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column OrderId { get { return orderId; } }

        public Column CustomerId { get { return customerId; } }

        public Column Amount { get { return amount; } }
    }
}

namespace Telremex.Data.Tests.SqlClient
{
    [Telremex.Data.SqlClient.Attributes.SqlUserDefinedProcedure("dbo", "GetOrders")]
    public class GetOrdersProcedure
    {
        [Parameter("CustomerId", System.Data.DbType.Int32)]
        private Parameter customerId;

        /// <summary>
        /// The result set is named Orders and its rows are mapped by SqlOrder. The field has no
        /// getter here.
        /// </summary>
        [ReturnTable("Orders", typeof(SqlOrder))]
        private SqlOrder orders;

        public GetOrdersProcedure()
        {
            // Procedures use InitProcedureSchema, not InitTableSchema.
            DataFactories.InitProcedureSchema(this);
        }

        public Parameter CustomerId { get { return customerId; } }
    }

    [Telremex.Data.SqlClient.Attributes.SqlScalarUserDefinedFunction("dbo", "OrderTotal")]
    public class OrderTotalFunction
    {
        [Parameter("CustomerId", System.Data.DbType.Int32)]
        private Parameter customerId;

        /// <summary>
        /// A single Decimal result named Total.
        /// </summary>
        [ReturnScalar("Total", System.Data.DbType.Decimal)]
        private Return total;

        public OrderTotalFunction()
        {
            DataFactories.InitFunctionSchema(this);
        }

        public Parameter CustomerId { get { return customerId; } }

        public Return Total { get { return total; } }
    }

    /// <summary>
    /// The one function under a schema other than dbo; its Fee result has no getter.
    /// </summary>
    [Telremex.Data.SqlClient.Attributes.SqlScalarUserDefinedFunction("lib", "fn_LateFee")]
    public class LateFeeFunction
    {
        [Parameter("OrderId", System.Data.DbType.Int32)]
        private Parameter orderId;

        [ReturnScalar("Fee", System.Data.DbType.Decimal)]
        private Return fee;

        public LateFeeFunction()
        {
            DataFactories.InitFunctionSchema(this);
        }

        public Parameter OrderId { get { return orderId; } }
    }

    /// <summary>
    /// A table-valued function whose rows are typed as SqlOrder and, unlike the procedure's result,
    /// exposed through Orders.
    /// </summary>
    [Telremex.Data.SqlClient.Attributes.SqlTableUserDefinedFunction("dbo", "OrdersOf")]
    public class OrdersOfFunction
    {
        [Parameter("CustomerId", System.Data.DbType.Int32)]
        private Parameter customerId;

        [ReturnTable("Orders", typeof(SqlOrder))]
        private SqlOrder orders;

        public OrdersOfFunction()
        {
            DataFactories.InitFunctionSchema(this);
        }

        public Parameter CustomerId { get { return customerId; } }

        public SqlOrder Orders { get { return orders; } }
    }
}
