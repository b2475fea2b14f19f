/*
 * Declares the two mapped tables the OLE DB statement tests select from: Orders keyed by OrderId,
 * and OrderLines keyed by LineId that points back to an order through OrderId. As with every
 * mapped table here, the constructor's InitTableSchema call fills the private Column fields.
 */
using System.Data;
using Telremex.Data;

namespace Telremex.Data.Tests.OleDb
{
    /// <summary>
    /// Mapped tables for the OLE DB statements: an order and its lines.
    /// </summary>
    [Table("Orders")]
    public class Order
    {
        [Column("OrderId", DbType.Int32, PrimaryKey = true)]
        private Column orderId;

        [Column("Customer", DbType.String, Size = 50)]
        private Column customer;

        public Order()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column OrderId { get { return orderId; } }

        public Column Customer { get { return customer; } }
    }

    [Table("OrderLines")]
    public class OrderLine
    {
        [Column("LineId", DbType.Int32, PrimaryKey = true)]
        private Column lineId;

        /// <summary>
        /// Not a key; JoinTreeTests joins it to Order.OrderId.
        /// </summary>
        [Column("OrderId", DbType.Int32)]
        private Column orderId;

        [Column("Qty", DbType.Int32)]
        private Column qty;

        public OrderLine()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column LineId { get { return lineId; } }

        public Column OrderId { get { return orderId; } }

        public Column Qty { get { return qty; } }
    }
}
