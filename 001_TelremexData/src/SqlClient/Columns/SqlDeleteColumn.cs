/*
 * Represents a column of a SQL delete table, exposing its bracketed name and handing that name to
 * the owning SQL container when the column is built. The constructors pass their arguments
 * straight to the base component, and building registers SQL only while the column is marked
 * changed.
 */
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns
{
    public class SqlDeleteColumn : ColumnComponent
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlDeleteTable Table
        {
            get
            {
                // The as cast yields null when the stored table is not a SqlDeleteTable.
                return GetTable() as SqlDeleteTable;
            }
            internal set
            {
                SetTable(value);
            }
        }

        internal string NameExpression
        {
            get
            {
                // For a column named Id this yields [Id].
                return string.Format("[{0}]", Name);
            }
        }

        protected internal SqlDeleteColumn(
            SqlDeleteColumn column, ISqlContainer container) :
            base(column, container)
        {
        }

        protected internal SqlDeleteColumn(
            SqlDeleteColumn column, ISqlContainer container, bool notNull) :
            base(column, container, notNull)
        {
        }

        protected internal SqlDeleteColumn(
            Column column, SqlDeleteTable table, ISqlContainer container) :
            base(column, table, container)
        {
        }

        protected internal SqlDeleteColumn(
            Column column, SqlDeleteTable table, ISqlContainer container,
            bool notNull) :
            base(column, table, container, notNull)
        {
        }

        /// <summary>
        /// The result is always true: an unchanged column does nothing, and a changed one registers
        /// its name if a container exists and is then marked unchanged, so repeated builds register
        /// nothing until it changes again.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool success = false;

            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                if (container != null)
                {
                    container.RegisterSql(this, NameExpression);
                }

                success = true;
                Changed = false;
            }
            else
            {
                success = true;
            }

            return success;
        }
    }
}
