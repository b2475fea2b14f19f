/*
 * A typed view over a column schema belonging to an SqlCeInsertTable. The indexer, Table,
 * ContainsComponent and CopyTo narrow the base-class members to SqlCeInsertColumn and
 * SqlCeInsertTable, and CreateColumnComponent makes each new component an SqlCeInsertColumn.
 */
namespace Telremex.Data.SqlServerCe.Columns
{
    using System.ComponentModel;

    using Telremex.Data.Common;


    public class SqlCeInsertColumnSchema : ColumnSchema
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeInsertColumn this[Column column]
        {
            get
            {
                // The as cast yields null when the stored component is not an SqlCeInsertColumn.
                return GetColumnComponent(column) as SqlCeInsertColumn;
            }
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlCeInsertTable Table
        {
            get
            {
                // Null if the parent table is not an SqlCeInsertTable.
                return GetTable() as SqlCeInsertTable;
            }
        }


        protected internal SqlCeInsertColumnSchema(ColumnSchema columns,
            SqlCeInsertTable parent) : base(columns, parent)
        {
        }


        protected internal SqlCeInsertColumnSchema(Column[] columns,
            SqlCeInsertTable parent) : base(columns, parent)
        {
        }


        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ContainsComponent(SqlCeInsertColumn column)
        {
            return base.ContainsComponent(column);
        }


        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void CopyTo(SqlCeInsertColumn[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }


        protected override ColumnComponent CreateColumnComponent(Column schema,
            TableComponent table)
        {
            // A table of another type reaches the constructor as null. The cast gives the null
            // container the ISqlContainer type for overload resolution.
            SqlCeInsertColumn component = new SqlCeInsertColumn(schema, table as SqlCeInsertTable, (ISqlContainer)null);

            return component;
        }
    }
}
