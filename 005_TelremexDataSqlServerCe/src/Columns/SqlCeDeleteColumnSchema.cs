/*
 * Adapts the generic column schema to SQL Server CE delete tables. The constructors hand an
 * existing schema or a column array, plus the owning table, to the base class.
 * CreateColumnComponent supplies SqlCeDeleteColumn objects, and the public members narrow the base
 * results to the delete-specific types.
 */
namespace Telremex.Data.SqlServerCe.Columns
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Telremex.Data.Common;
    using Telremex.Data.SqlServerCe.Tables;

    public class SqlCeDeleteColumnSchema : ColumnSchema
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeDeleteColumn this[Column column]
        {
            // The as cast returns null rather than throwing when the base finds no component or
            // returns one of another type.
            get { return GetColumnComponent(column) as SqlCeDeleteColumn; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlCeDeleteTable Table
        {
            get { return GetTable() as SqlCeDeleteTable; }
        }

        protected internal SqlCeDeleteColumnSchema(ColumnSchema source, SqlCeDeleteTable table)
            : base(source, table)
        {
        }

        protected internal SqlCeDeleteColumnSchema(Column[] columns, SqlCeDeleteTable table)
            : base(columns, table)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ContainsComponent(SqlCeDeleteColumn column)
        {
            return base.ContainsComponent(column);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void CopyTo(SqlCeDeleteColumn[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        protected override ColumnComponent CreateColumnComponent(Column schema,
            TableComponent table)
        {
            // The as cast passes null as the table when the given table is not a SqlCeDeleteTable.
            return new SqlCeDeleteColumn(schema, table as SqlCeDeleteTable, null);
        }
    }
}
