using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Expressions
{
    /// <summary>
    /// A column of a select table (or select expression) used as an expression, e.g. the argument
    /// of an aggregate function: its SQL is the column path "table.column". Written from its
    /// callers (OleDbAggregateFunction, OleDbSelectFromColumnCollection).
    /// </summary>
    public class OleDbColumnExpressionComponent : ColumnExpressionComponent
    {
        public OleDbColumnExpressionComponent(object tableSource, Column column, ISqlContainer container)
            : base(tableSource, column, container)
        {
            // The path is the only part of the expression.
            new SqlComponent(this, GetSqlPath());
        }

        /// <summary>
        /// The column the expression stands for.
        /// </summary>
        public object DataSchema
        {
            get { return GetColumn(); }
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        private string GetSqlPath()
        {
            Column column = GetColumn() as Column;
            OleDbSelectTable table = GetTableSource() as OleDbSelectTable;
            if (table != null)
            {
                return string.Format("{0}.{1}", table.TableName, column.Name);
            }
            return column.Name;
        }
    }
}
