/*
 * An ORDER BY column: it holds a column plus a sort direction and renders them as the column SQL
 * followed by ASC or DESC. Setting the direction or the copied column reference raises Changed
 * only when the value actually differs. ComponentSqlBuilder rebuilds the SQL only while Changed is
 * set, registers the result with the container when there is one, and then clears the flag. Copy
 * carries over a source column's CloneReference, which GetColumnSql then returns in place of the
 * base column SQL.
 */
namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// SqlClient查询条件排序字段类。
    /// </summary>
    public sealed class SqlOrderByColumn : SqlSelectColumn
    {
        /// <summary>
        /// 获取或设置字段排序方式。
        /// </summary>
        public SortOrder SortOrder
        {
            get { return this.SortType; }
            // Assigning the value the column already has leaves Changed untouched, so it causes no
            // rebuild.
            set { this.SetSortOrder(value); }
        }

        #region 构造函数

        /// <summary>
        /// 初始化 SqlOrderByColumn 类的新实例。_SYS_
        /// </summary>
        /// <param name="schema">一个架构字段。</param>
        /// <param name="table">数据表对象或数据表对象所在的集合。</param>
        /// <param name="container">一个SQL容器。</param>
        public SqlOrderByColumn(Column schema, SqlSelectTable table, ISqlContainer container)
            : this(schema, table, SortOrder.Ascending, container)
        {
        }

        /// <summary>
        /// 初始化 SqlOrderByColumn 类的新实例。_SYS_
        /// </summary>
        /// <param name="schema">一个架构字段。</param>
        /// <param name="table">数据表对象或数据表对象所在的集合。</param>
        /// <param name="order">一个排序方式。</param>
        /// <param name="container">一个SQL容器。</param>
        public SqlOrderByColumn(Column schema, SqlSelectTable table, SortOrder order, ISqlContainer container)
            : base(schema, table, container)
        {
            // Changed is raised here only when order differs from the field's default enum value.
            this.SetSortOrder(order);
        }

        /// <summary>
        /// 初始化 SqlOrderByColumn 类的新实例。_SYS_
        /// </summary>
        /// <param name="column">一个SELECT查询字段。</param>
        /// <param name="container">一个SQL容器。</param>
        public SqlOrderByColumn(SqlSelectColumn column, ISqlContainer container)
            : this(column, SortOrder.Ascending, container)
        {
        }

        /// <summary>
        /// 初始化 SqlOrderByColumn 类的新实例。_SYS_
        /// </summary>
        /// <param name="column">一个SELECT查询字段。</param>
        /// <param name="order">一个排序方式。</param>
        /// <param name="container">一个SQL容器。</param>
        public SqlOrderByColumn(SqlSelectColumn column, SortOrder order, ISqlContainer container)
            : base(column, container)
        {
            this.SetSortOrder(order);
        }
        #endregion

        /// <summary>
        /// _SYS_ 复制对象。
        /// </summary>
        /// <param name="obj">一个对象。</param>
        public override void Copy(object obj)
        {
            base.Copy(obj);

            // Any SqlSelectColumn source works, not only another SqlOrderByColumn; other objects
            // get only the base copy.
            if (obj is SqlSelectColumn)
            {
                // The source's CloneReference becomes the override column SQL used by
                // GetColumnSql.
                this.CloneObject(((SqlSelectColumn)obj).CloneReference);
            }
        }

        /// <summary>
        /// 构建SQL字符串。_SYS_
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool isValid = false;

            // When nothing has changed, the earlier SqlBuilder content is kept and the method
            // still returns true.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                this.SqlBuilder.Clear();
                // The column text comes first, then the direction keyword from SortOrderSql.
                this.SqlBuilder.Add(this.ColumnSql);
                this.SqlBuilder.Add(this.SortOrderSql);

                // Without a container the SQL is still built, but it is never registered.
                if (container != null)
                {
                    container.RegisterSql(this, this.SqlBuilder.ToString());
                }

                isValid = true;
                // The flag is cleared so later calls skip the rebuild until the order or the
                // reference changes again.
                this.Changed = false;
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// _SYS_ 获取字段SQL。
        /// </summary>
        internal override string GetColumnSql()
        {
            // The override starts as string.Empty, so until Copy supplies a non-empty reference
            // the base column SQL is used.
            if (string.IsNullOrEmpty(this.reColumnSql))
            {
                return base.GetColumnSql();
            }
            else
            {
                return this.reColumnSql;
            }
        }

        private string SortOrderSql
        {
            get
            {
                // Every value other than Ascending renders as DESC.
                if (this.SortType == SortOrder.Ascending)
                {
                    return "ASC";
                }
                else
                {
                    return "DESC";
                }
            }
        }

        /// <summary>
        /// _SYS_ 获取排序类型。
        /// </summary>
        SortOrder SortType
        {
            get { return this.sortOrder; }
        }
        SortOrder sortOrder;
        string reColumnSql = string.Empty;

        /// <summary>
        /// _SYS_ 设置排序类型。
        /// </summary>
        /// <param name="obj">一个对象。</param>
        void SetSortOrder(SortOrder obj)
        {
            // A repeated value is ignored, so the cached SQL stays valid.
            if (this.sortOrder != obj)
            {
                this.sortOrder = obj;
                this.Changed = true;
            }
        }

        /// <summary>
        /// _SYS_ 克隆一个引用（字段引用）。
        /// </summary>
        /// <param name="obj">一个对象。</param>
        void CloneObject(string obj)
        {
            // Copying the same reference again does not mark the column for rebuild.
            if (this.reColumnSql != obj)
            {
                this.reColumnSql = obj;
                this.Changed = true;
            }
        }
    }
}
