/*
 * Marks a class or struct, once per type and inherited by derived types, with a table name stored
 * in the base attribute's Name.
 */
namespace Telremex.Data
{
    using System;
    using System.Data.Common;
    using System.Data.Sql;

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct,
        AllowMultiple = false,
        Inherited = true)]
    public sealed class TableAttribute : DataEntityAttribute
    {
        public TableAttribute(string tableName)
        {
            this.Name = tableName;
        }
    }
}
