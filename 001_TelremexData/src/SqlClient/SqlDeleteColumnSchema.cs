/*
 * Presents a column schema for a DELETE statement whose members are typed as SqlDeleteColumn and
 * SqlDeleteTable. Each typed member forwards to the base ColumnSchema and narrows its result,
 * while the base creates its components through CreateColumnComponent.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient {
    public class SqlDeleteColumnSchema : ColumnSchema {
        /// <summary>
        /// Returns null when the component found for the column is not a SqlDeleteColumn, because
        /// the cast uses as.
        /// </summary>
        public new SqlDeleteColumn this[Column column] {
            get {
                return base.GetColumnComponent(column) as SqlDeleteColumn;
            }
        }

        public new SqlDeleteTable Table {
            get { return base.GetTable() as SqlDeleteTable; }
        }

        protected internal SqlDeleteColumnSchema(Column[] columns, SqlDeleteTable table) : base(columns, table) { }

        protected internal SqlDeleteColumnSchema(ColumnSchema columns, SqlDeleteTable table) :
            base(columns, table) { }

        /// <summary>
        /// Hidden from editor completion so callers see the SqlDeleteColumn overload instead; the
        /// behaviour is the same.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ContainsComponent(ColumnComponent column) {
            return base.ContainsComponent(column);
        }

        public bool ContainsComponent(SqlDeleteColumn column) {
            return base.ContainsComponent(column);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void CopyTo(ColumnComponent[] array, int arrayIndex) {
            base.CopyTo(array, arrayIndex);
        }
        public void CopyTo(SqlDeleteColumn[] array, int arrayIndex) {
            base.CopyTo(array, arrayIndex);
        }

        protected override ColumnComponent CreateColumnComponent(Column schema, TableComponent table) {
            // Each column component is created with no container.
            return new SqlDeleteColumn(schema, table as SqlDeleteTable, (ISqlContainer)null);
        }
    }
}
