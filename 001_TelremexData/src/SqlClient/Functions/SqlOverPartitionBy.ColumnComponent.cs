/*
 * Renders one column of a PARTITION BY list. When it is marked changed, it rebuilds its SQL from
 * the column name alone, pushes that text to its container and clears the flag.
 */
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Functions
{
    public sealed partial class SqlOverPartitionBy : PartitionBy
    {
        public sealed class ColumnComponent : SqlSelectColumn
        {
            internal ColumnComponent(Column c, SqlSelectTable t, ISqlContainer container)
                : base(c, t, container)
            {
            }

            internal ColumnComponent(SqlSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Returns true in both branches, so a partition column never fails the build. An
            /// unchanged column registers nothing new and keeps its last text.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool retVal = false;
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    _Sql.Clear();
                    _Sql.Add(sqlColumnName);
                    if (container != null)
                        container.RegisterSql(this, _Sql.ToString());
                    retVal = true;
                    Changed = false;
                }
                else
                {
                    retVal = true;
                }
                return retVal;
            }
        }
    }
}
