/*
 * Supplies the DELAYED keyword to an SQL container: the constructor binds the container, and the
 * builder override registers the keyword, with null parameters, whenever the Changed flag is set.
 */
namespace Telremex.Data.MySql.Options
{
    /// <summary>
    /// MySql语句选项类（注册配置DELAYED）
    /// </summary>
    public sealed class MySqlDelayed : Telremex.Data.Common.SqlComponentBase
    {
        /// <summary>
        /// 初始化SQL子句控件
        /// </summary>
        /// <param name="container">SQL语句容器</param>
        public MySqlDelayed(ISqlContainer container)
        {
            SetSqlContainer(container);
        }

        /// <summary>
        /// 构造SQL子句
        /// </summary>
        /// <returns>处理结果</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool action = false;

            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                if (container != null)
                {
                    container.RegisterSql(this, "DELAYED");
                    container.RegisterParameter(this, null);
                }

                action = true;
                // Changed is cleared even when no container is attached, so a later build
                // registers nothing until Changed is set again.
                Changed = false;
            }
            else
            {
                action = true;
            }

            return action;
        }
    }
}
