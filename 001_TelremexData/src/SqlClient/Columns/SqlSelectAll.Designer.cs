using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Columns
{
    public sealed class SqlSelectAll : SqlSelectColumn
    {
        /// <summary>
        /// 栏目集合
        /// </summary>
        private SqlSelectFromColumnCollection columnCollections;

        /// <summary>
        /// 栏目集合
        /// </summary>
        protected SqlSelectFromColumnCollection ColumnCollections
        {
            get
            {
                return columnCollections;
            }
        }

        /// <summary>
        /// 构造SQL Server数据库的Select语句全选栏目对象
        /// </summary>
        /// <param name="table">Select语句的表对象</param>
        /// <param name="container">SQL容器</param>
        internal SqlSelectAll(Tables.SqlSelectTable table, ISqlContainer container)
            : base(new Column(), table, container)
        {
            InitializeSqlDesigner2();
        }

        /// <summary>
        /// 设置SQL容器
        /// </summary>
        /// <param name="container">SQL容器</param>
        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);
            this.columnCollections = GetSqlContainer() as SqlSelectFromColumnCollection;
        }

        /// <summary>
        /// 组件级SQL模板构造。
        /// </summary>
        /// <returns>成功与否</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            if (Changed)
            {
                Telremex.Data.ISqlContainer container = GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this, Name);
                }
                result = true;
                Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 初始化实例
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            SetName("*");
        }

        /// <summary>
        /// 初始化SqlDesigner2。
        /// </summary>
        private void InitializeSqlDesigner2()
        {
            if (ColumnCollections != null)
            {
                if (this.Table == null)
                {
                    ColumnCollections.Clear();
                    foreach (Telremex.Data.SqlClient.Tables.SqlSelectTable anyTable in ColumnCollections.Tables)
                    {
                        ColumnCollections.AddRange(anyTable.Columns.Schema);
                    }
                }
                else
                {
                    ColumnCollections.Remove(this.ColumnSchema);
                    ColumnCollections.AddRange(this.Table.Columns.Schema);
                }
            }
        }
    }
}
