/*
 * Represents a SELECT `*` column and expands it into concrete columns. It registers `*` as its SQL
 * text with its container whenever it has changed. Right after the base constructor runs, it fills
 * the container's column collection with the schema columns of the relevant table or tables. It
 * reaches that collection through a field cached by `SetSqlContainer`.
 */
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Columns
{
    /// <summary>
    /// Ole DB 全选列组件。
    /// </summary>
    public sealed class OleDbSelectAll : OleDbSelectColumn
    {
        private OleDbSelectFromColumnCollection columns = null; // 全选列的集合。

        /// <summary>
        /// 获取 全选列的集合。
        /// </summary>
        protected OleDbSelectFromColumnCollection ColumnCollections
        {
            get { return this.columns; }
        }

        /// <summary>
        /// 初始化 TelreMex.Data.OleDb.Columns.OleDbSelectAll 类的新实例。
        /// </summary>
        /// <param name="table">与全选列关联的数据表对象。</param>
        /// <param name="container">列组件的所属容器。</param>
        internal OleDbSelectAll(OleDbSelectTable table, ISqlContainer container)
            : base(new Column(), table, container)
        {
            this.GetColumns();
        }

        /// <summary>
        /// 设置列组件的所属容器。
        /// </summary>
        /// <param name="container">SQL 组件的所属容器。</param>
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);

            // The cast yields null when the container is not a column collection, and `GetColumns`
            // then leaves everything untouched.
            this.columns = this.GetSqlContainer() as OleDbSelectFromColumnCollection;
        }

        /// <summary>
        /// 构造该 SQL 组件。
        /// </summary>
        /// <returns>构造成功返回 true，否则返回 false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool ret = false;

            // SQL is registered only after a change, and both branches return true. A missing
            // container therefore still counts as a successful build.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                if (container != null)
                {
                    container.RegisterSql(this, "*");
                }

                ret = true;

                this.Changed = false;
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 初始化一些数据成员的值。
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();

            this.SetName("*");
        }

        private void GetColumns()
        {
            if (this.ColumnCollections != null)
            {
                // With no table, the collection is rebuilt from every table it lists. For example,
                // two tables with 3 and 4 schema columns leave 7 entries after clearing.
                if (this.Table == null)
                {
                    this.ColumnCollections.Clear();

                    foreach (OleDbSelectTable table in this.ColumnCollections.Tables)
                    {
                        this.ColumnCollections.AddRange(table.Columns.Schema);
                    }
                }
                else
                {
                    // With a table, this column's own schema entry is swapped for that table's
                    // schema columns.
                    this.ColumnCollections.Remove(this.ColumnSchema);
                    this.ColumnCollections.AddRange(this.Table.Columns.Schema);
                }
            }
        }
    }
}
