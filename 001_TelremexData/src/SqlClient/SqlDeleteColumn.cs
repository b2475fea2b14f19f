/*
 * Represents a column in a delete statement and emits its bracketed name as SQL. When the column
 * is marked changed, the build step registers that name with the shared SQL container and then
 * clears the flag. As a result, repeated builds register the column only once until it changes
 * again.
 */
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    public class SqlDeleteColumn : ColumnComponent
    {
        public SqlDeleteTable Table
        {
            get
            {
                // The `as` cast yields null when the stored table is not a SqlDeleteTable.
                return GetTable() as SqlDeleteTable;
            }

            internal set
            {
                SetTable(value);
            }
        }

        internal string FullName
        {
            get
            {
                // For example, Name "Id" yields "[Id]".
                return string.Format("[{0}]", Name);
            }
        }

        protected internal SqlDeleteColumn(SqlDeleteColumn column, ISqlContainer dataContext)
            : base(column, dataContext)
        { }

        protected internal SqlDeleteColumn(SqlDeleteColumn column, ISqlContainer dataContext, bool changed)
            : base(column, dataContext, changed)
        { }

        protected internal SqlDeleteColumn(Column column, SqlDeleteTable table, ISqlContainer dataContext)
            : base(column, table, dataContext)
        { }

        protected internal SqlDeleteColumn(Column column, SqlDeleteTable table, ISqlContainer dataContext, bool changed)
            : base(column, table, dataContext, changed)
        { }

        protected override bool ComponentSqlBuilder()
        {
            bool success = false;
            if (Changed)
            {
                ISqlContainer dataContext = GetSqlContainer();
                // When there is no container, nothing is registered, yet the build still reports
                // success and clears Changed.
                if (dataContext != null)
                    dataContext.RegisterSql(this, FullName);
                success = true;
                Changed = false;
            }
            else
                success = true;
            return success;
        }
    }
}
