using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Conditions;

namespace Telremex.Data.MySql.Groups
{
    /// <summary>
    /// HAVING 语句组件：条件引用 GROUP BY 所用数据表中的列，条件的构造与 WHERE 相同。
    /// </summary>
    public sealed class MySqlHaving : Having
    {
        private MySqlGroupBy.ColumnCollection columns;

        /// <summary>
        /// 初始化 MySqlHaving 类的新实例。
        /// </summary>
        /// <param name="columns">GROUP BY 的列组件集合</param>
        /// <param name="container">语句组件的容器</param>
        public MySqlHaving(MySqlGroupBy.ColumnCollection columns, ISqlContainer container)
            : base(container)
        {
            // The base constructor creates the condition root before the tables are known, so
            // the root receives them here.
            this.columns = columns;
            MySqlSelectWhere.ComplexCondition condition = this._conditionRoot as MySqlSelectWhere.ComplexCondition;
            if (condition != null && columns != null)
            {
                condition.Tables = columns.Tables;
            }
        }

        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        protected override void CreateComplexCondition()
        {
            // The new condition registers itself through AddComponent as the condition root.
            new MySqlSelectWhere.ComplexCondition(null, this);
        }
    }
}
