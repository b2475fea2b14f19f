/*
 * Typed column schema for SQL CE select tables: it wraps the base ColumnSchema, narrows its
 * indexer, membership check, copy and Table results to select-specific types, and supplies
 * SqlCeSelectColumn instances through the CreateColumnComponent override.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Columns
{
    #region SqlCeSelectColumnSchema Class

    public class SqlCeSelectColumnSchema : ColumnSchema
    {
        #region Constructors

        protected internal SqlCeSelectColumnSchema(ColumnSchema schema, SqlCeSelectTable table)
            : base(schema, table)
        {
        }

        protected internal SqlCeSelectColumnSchema(Column[] columns, SqlCeSelectTable table)
            : base(columns, table)
        {
        }

        #endregion
        #region Methods


        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeSelectColumn this[Column column]
        {
            // The as cast yields null, rather than throwing, when the component found for the
            // column is not a SqlCeSelectColumn.
            get { return GetColumnComponent(column) as SqlCeSelectColumn; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ContainsComponent(SqlCeSelectColumn column)
        {
            return base.ContainsComponent(column);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void CopyTo(SqlCeSelectColumn[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // A table that is not a SqlCeSelectTable reaches the constructor as null; the explicit
            // cast selects the overload taking an ISqlContainer and passes no container.
            return new SqlCeSelectColumn(schema, table as SqlCeSelectTable, (ISqlContainer)null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeSelectTable Table
        {
            // Hides the base Table with the select-specific type; yields null when the base table
            // is another type.
            get { return GetTable() as SqlCeSelectTable; }
        }

        #endregion
    }

    #endregion
}
