/*
 * Builds the table part of a MySql update statement, on top of TableComponent. When the component
 * is marked changed, it registers its backtick-quoted name with the SQL container and then clears
 * the flag. It also supplies the MySql data factory and an update-specific column schema.
 */
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql.Tables {
    /// <summary>
    /// Represents a table schema for a MySql database table used in a SQL update statement.
    /// </summary>
    public class MySqlUpdateTable : TableComponent {
        // Property Columns
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new MySqlUpdateColumnSchema Columns {
            get {
                // The as cast yields null if the base schema is not a MySqlUpdateColumnSchema.
                return GetColumnSchema () as MySqlUpdateColumnSchema;
            }
        }
        /// <summary>
        /// Gets the update table name expression.
        /// </summary>
        internal string UpdateTableNameExpression {
            get {
                return GetUpdateTableNameExpression ();
            }
        }

        protected internal MySqlUpdateTable (object owner, ISqlContainer container) :
            base (owner, container) {
        }

        protected override DataFactory GetDataFactory () {
            return MySqlDataFactory.Instance;
        }

        internal virtual string GetUpdateTableNameExpression () {
            // For example, a Name of orders gives `orders`.
            return string.Format ("`{0}`", Name);
        }

        protected override bool ComponentSqlBuilder () {
            bool success = false;
            // Clearing Changed after registering means a later build registers nothing until the
            // table changes again.
            if (Changed) {
                ISqlContainer sqlContainer = GetSqlContainer ();
                if (null != sqlContainer) {
                    sqlContainer.RegisterSql (this, UpdateTableNameExpression);
                }
                // Success is reported even when there is no container to register with.
                success = true;
                Changed = false;
            } else {
                success = true;
            }
            return success;
        }

        protected override ColumnSchema CreateColumnSchema (Column[] schema, TableComponent table) {
            // The as cast passes null if table is not a MySqlUpdateTable.
            return new MySqlUpdateColumnSchema (schema, table as MySqlUpdateTable);
        }
    }
}
