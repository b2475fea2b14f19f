/*
 * Represents one table in a generated query as a bracketed name, then AS, then a bracketed alias.
 * During InitInstance, each instance takes its alias from SqlAliasProvider.Default and creates its
 * own SqlTextBuilder. ComponentSqlBuilder assembles the text with that builder and registers it
 * with the container. It registers no parameters. Column schemas it creates are
 * SqlSelectColumnSchema instances bound to this table.
 */
using Telremex.Data.Common;
using Telremex.Data.MetaData;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// Open SQL资源对象。
    /// </summary>
    public class SqlSelectTable : TableComponent
    {
        /// <summary>
        /// SQL命令文本生成器。
        /// </summary>
        internal SqlTextBuilder _sqlTextBuilder;

        /// <summary>
        /// 表资源名。
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// 初始化类<see cref="SqlSelectTable"/>的新实例。
        /// </summary>
        /// <param name="dataSchema">数据架构。</param>
        /// <param name="container">SQL语言容器。</param>
        protected internal SqlSelectTable(object dataSchema, ISqlContainer container)
            : base(dataSchema, container)
        {
        }

        /// <summary>
        /// 获取表资源名称。
        /// </summary>
        internal string TableName
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        /// <summary>
        /// 获取带方括号的数据名称。
        /// </summary>
        internal string QuotedName
        {
            get
            {
                // Name comes from the base class and is wrapped in square brackets; for example,
                // Users gives [Users].
                return string.Format("[{0}]", this.Name);
            }
        }

        /// <summary>
        /// 获取带方括号的表资源名称。
        /// </summary>
        internal string QuotedTableName
        {
            get
            {
                // Wraps the generated alias held in TableName; a TableName of T1 would yield [T1].
                return string.Format("[{0}]", this.TableName);
            }
        }

        /// <summary>
        /// 获取列架构。
        /// </summary>
        public SqlSelectColumnSchema Columns
        {
            get
            {
                // Returns null when the base holds a column schema of another type.
                return this.GetColumnSchema() as SqlSelectColumnSchema;
            }
        }

        /// <summary>
        /// 构建SQL语句。
        /// </summary>
        /// <returns>返回判断SQL语句是否构建成功。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool blResult = false;
            // Text is rebuilt only when Changed is set; otherwise the earlier registration stands
            // and success is reported.
            if (this.Changed)
            {
                #region 构建表的SQL语句

                ISqlContainer sqlContainer = this.GetSqlContainer();
                SqlTextBuilder sqlTextBuilder = this._sqlTextBuilder;
                
                // Cleared first because the builder is kept between builds and would otherwise
                // accumulate old pieces.
                sqlTextBuilder.Clear();
                //获取SQL命令文本
                sqlTextBuilder.Add(this.QuotedName);
                // With Name Users and alias T1, the pieces added are [Users], AS and [T1], in that
                // order.
                sqlTextBuilder.Add("AS");
                sqlTextBuilder.Add(this.QuotedTableName);
                //注册SQL命令文本和参数。
                if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, sqlTextBuilder.ToString());
                }

                #endregion

                // Nothing in this build can report failure, so Changed is cleared whenever a
                // rebuild runs.
                blResult = true;
                this.Changed = false;
            }
            else
            {
                blResult = true;
            }
            return blResult;
        }

        /// <summary>
        /// 获取数据工厂类。
        /// </summary>
        /// <returns>返回数据工厂类。</returns>
        protected SqlDataFactory GetDataFactory()
        {
            // Returns the same singleton that SqlCrossJoin uses, typed here as SqlDataFactory.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 为数据添加一个唯一标识的列架构。
        /// </summary>
        /// <param name="schema">列数组。</param>
        /// <param name="table">该列所属的表。</param>
        /// <returns>返回该列架构。</returns>
        protected override ColumnSchema CreateColumnSchema(Column[] schema, TableComponent table)
        {
            // The as-cast passes null when table is not a SqlSelectTable.
            return new SqlSelectColumnSchema(schema, table as SqlSelectTable);
        }

        /// <summary>
        /// 初始化SQL组件实例成员。
        /// </summary>
        protected override void InitInstance()
        {
            // Base initialisation runs first; then each call takes the next name from the shared
            // SqlAliasProvider.Default, before the text builder is created.
            base.InitInstance();
            //生成表资源名。
            this._name = SqlAliasProvider.Default.NextTableName();
            //创建SQL命令文本生成器。
            this._sqlTextBuilder = new SqlTextBuilder();
        }
    }
}
