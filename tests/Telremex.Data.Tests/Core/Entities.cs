using System.Data;
using Telremex.Data;

namespace Telremex.Data.Tests.Core
{
    /// <summary>
    /// A mapped table as a user declares it: [Table] on the class, [Column] on private Column
    /// fields, and the constructor calling DataFactories.InitTableSchema.
    /// </summary>
    [Table("Customers")]
    public class Customer
    {
        [Column("Id", DbType.Int32, PrimaryKey = true)]
        private Column id;

        [Column("Name", DbType.String, AliasName = "CustomerName", Size = 50)]
        private Column name;

        public Customer()
        {
            DataFactories.InitTableSchema(this);
        }

        public Column Id { get { return id; } }

        public Column Name { get { return name; } }
    }
}
