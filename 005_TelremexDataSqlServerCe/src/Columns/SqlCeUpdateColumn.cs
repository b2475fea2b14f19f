/*
 * Models one column of an update statement and turns it into an assignment clause for its
 * containing collection. Every constructor calls the virtual InitInstance after the base setup,
 * which gives each instance a text builder and a generated parameter name. While the column is
 * marked changed, ComponentSqlBuilder writes "[Name]". When an owning SqlCeUpdateColumnCollection
 * exists, it adds "=" and the SQL text that the collection returns for this column's generated
 * name. It registers the resulting text and parameters with the container and then clears the
 * changed flag.
 */
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Columns
{
    public class SqlCeUpdateColumn : ColumnComponent
    {
        #region Properties
        /// <summary>
        /// The clause buffer is reused; each rebuild clears it first, so text from an earlier build
        /// never carries over.
        /// </summary>
        private SqlTextBuilder columns;

        #region Table
        /// <summary>
        /// 影响的数据表。
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]	// EditorBrowsableState.Never 方法不会显示。
        public new SqlCeUpdateTable Table
        {
            // Yields null when the stored table is not an SqlCeUpdateTable.
            get { return GetTable() as SqlCeUpdateTable; }
            internal set
            {
                this.SetTable(value);
            }
        }
        #endregion Table

        /// <summary>
        /// 获取列的值。
        /// </summary>
        internal string BaseColumnName
        {
            get { return this.columnValue; }
        }

        /// <summary>
        /// 获取当前列的子句内容。
        /// </summary>
        internal string ColumnClause
        {
            // The name is wrapped in square brackets, so a column named Age yields "[Age]".
            get { return string.Format("[{0}]", this.Name); }
        }

        internal SqlCeUpdateColumnCollection ColumnCollection
        {
            get { return this.GetSqlContainer() as SqlCeUpdateColumnCollection; }
        }

        /// <summary>
        /// Starts empty, but InitInstance replaces it with a generated parameter name;
        /// BaseColumnName exposes this value.
        /// </summary>
        private string columnValue = string.Empty;
        #endregion Properties

        #region CTOR
        /// <summary>
        /// 初始化 Telremex.Data.SqlServerCe.Columns.SqlCeUpdateColumn 类的新实例。
        /// </summary>
        /// <param name="source">源列对象。</param>
        /// <param name="container">包含当前列对象的 Telremex.Data.SqlServerCe.SqlCeUpdateColumnCollection 对象。</param>
        protected internal SqlCeUpdateColumn(SqlCeUpdateColumn source, ISqlContainer container)
            : base(source, container)
        {
            // InitInstance is virtual, so a subclass override runs here, before the subclass
            // constructor body.
            this.InitInstance();
        }

        /// <summary>
        /// 初始化 Telremex.Data.SqlServerCe.Columns.SqlCeUpdateColumn 类的新实例。
        /// </summary>
        /// <param name="source">源列对象。</param>
        /// <param name="container">包含当前列对象的 Telremex.Data.SqlServerCe.SqlCeUpdateColumnCollection 对象。</param>
        /// <param name="isCustom">列是否为自定义列。</param>
        protected internal SqlCeUpdateColumn(SqlCeUpdateColumn source, ISqlContainer container, bool isCustom)
            : base(source, container, isCustom)
        {
            this.InitInstance();
        }

        /// <summary>
        /// 初始化 Telremex.Data.SqlServerCe.Columns.SqlCeUpdateColumn 类的新实例。
        /// </summary>
        /// <param name="column">指定的列对象。</param>
        /// <param name="table">包含列对象的 Telremex.Data.SqlServerCe.SqlCeUpdateTable 对象。</param>
        protected internal SqlCeUpdateColumn(Column column, SqlCeUpdateTable table, ISqlContainer container)
            : base(column, table, container)
        {
            this.InitInstance();
        }

        /// <summary>
        /// 初始化 Telremex.Data.SqlServerCe.Columns.SqlCeUpdateColumn 类的新实例。
        /// </summary>
        /// <param name="column">指定的列对象。</param>
        /// <param name="table">包含列对象的 Telremex.Data.SqlServerCe.SqlCeUpdateTable 对象。</param>
        /// <param name="isCustom">列是否为自定义列。</param>
        protected internal SqlCeUpdateColumn(Column column, SqlCeUpdateTable table, ISqlContainer container, bool isCustom)
            : base(column, table, container, isCustom)
        {
            this.InitInstance();
        }
        #endregion CTOR

        #region Methods
        #region ComponentSqlBuilder()
        /// <summary>
        /// 创建 SQL 语句。
        /// </summary>
        /// <returns>如果创建成功，返回 true；否则返回 false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool returnValue = false;

            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                CommandData value = null;

                this.columns.Clear();
                this.columns.Add(this.ColumnClause);
                if (this.ColumnCollection != null)
                {
                    // The collection supplies the SQL text and parameters tied to this column's
                    // generated name.
                    value = this.ColumnCollection.GetChildSqlData(this, this.columnValue);
                    this.columns.Add("=");
                    this.columns.Add(value.SqlText);
                }

                // Without a container the built text is not registered anywhere, yet the column
                // still counts as built and its changed flag is cleared.
                if (container != null)
                {
                    container.RegisterSql(this, this.columns.ToString());
                    if (value != null)
                    {
                        container.RegisterParameter(this, value.Parameters.ToArray());
                    }
                    else
                    {
                        // With no owning collection, no value was fetched, so null is registered
                        // as the parameter set.
                        container.RegisterParameter(this, null);
                    }
                }

                returnValue = true;
                // The flag is reset only after a rebuild, so a later call without a new change
                // skips straight to returning true.
                this.Changed = false;
            }
            else
            {
                // Both branches report success; this method never returns false.
                returnValue = true;
            }

            return returnValue;
        }
        #endregion ComponentSqlBuilder()

        /// <summary>
        /// 初始化类实例。
        /// </summary>
        protected virtual void InitInstance()
        {
            this.columns = new SqlTextBuilder();
            // Each call draws the next name from UniqueNames.Parameter, and this name is the key
            // later passed to GetChildSqlData.
            this.columnValue = UniqueNames.Parameter.Next();
        }
        #endregion Methods
    }
}
