/*
 * Wraps the common column schema for a delete statement's table and gives typed access to its
 * OracleDeleteColumn components. The indexer and Table cast base results with as, so they yield
 * null rather than throwing when the stored object is of another type. The typed ContainsComponent
 * and CopyTo overloads forward to the base, while the ColumnComponent-typed overrides are hidden
 * from editor browsing. CreateColumnComponent is the factory hook that builds each column as an
 * OracleDeleteColumn with no container.
 */
using System;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    public class OracleDeleteColumnSchema : ColumnSchema
    {
        public OracleDeleteColumn this[Column column]
        {
            get
            {
                return GetColumnComponent(column) as OracleDeleteColumn;
            }
        }

        public OracleDeleteTable Table
        {
            get
            {
                return GetTable() as OracleDeleteTable;
            }
        }

        #region Constructors

        protected internal OracleDeleteColumnSchema(ColumnSchema columnSchema, OracleDeleteTable tableComponent)
            : base(columnSchema, tableComponent)
        {
        }

        protected internal OracleDeleteColumnSchema(Column[] columns, OracleDeleteTable tableComponent)
            : base(columns, tableComponent)
        {
        }

        #endregion

        #region Contains Component

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override bool ContainsComponent(ColumnComponent column)
        {
            return base.ContainsComponent(column);
        }

        public bool ContainsComponent(OracleDeleteColumn column)
        {
            return base.ContainsComponent(column);
        }

        #endregion

        #region Copy To

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void CopyTo(ColumnComponent[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        public void CopyTo(OracleDeleteColumn[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        #endregion

        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table)
        {
            // The table is cast with as, so a table of another type reaches the column as null.
            return new OracleDeleteColumn(schema, table as OracleDeleteTable, null);
        }
    }
}
