/*
 * Narrows a generic column schema to a MySQL delete table. Its typed indexer, table accessor,
 * containment check and copy simply call the base members and cast to or from the delete-specific
 * column and table types. The column-component factory override makes every component it creates a
 * MySqlDeleteColumn.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Columns
{
    public class MySqlDeleteColumnSchema : ColumnSchema
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MySqlDeleteColumn this[Column column] {
            get {
                // The as cast yields null, rather than throwing, when the stored component is not
                // a MySqlDeleteColumn.
                return GetColumnComponent(column) as MySqlDeleteColumn;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlDeleteTable Table {
            get {
                return GetTable() as MySqlDeleteTable;
            }
        }

        /// <summary>
        /// Builds the schema from an existing ColumnSchema; the other constructor builds it from a
        /// bare Column array.
        /// </summary>
        protected internal MySqlDeleteColumnSchema(ColumnSchema columnSchema, MySqlDeleteTable table) : base(columnSchema, table)
        {

        }

        protected internal MySqlDeleteColumnSchema(Column[] columnSchema, MySqlDeleteTable table) : base(columnSchema, table)
        {

        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ContainsComponent(MySqlDeleteColumn column)
        {
            return base.ContainsComponent(column);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void CopyTo(MySqlDeleteColumn[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // The cast on null picks the ISqlContainer constructor overload. A table that is not a
            // MySqlDeleteTable reaches the constructor as null.
            MySqlDeleteColumn component = new MySqlDeleteColumn(schema, table as MySqlDeleteTable, (ISqlContainer)null);
            return component;
        }
    }
}
