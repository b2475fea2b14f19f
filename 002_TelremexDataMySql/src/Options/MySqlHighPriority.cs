/*
 * Supplies the HIGH_PRIORITY keyword to an SQL container: the constructor stores the container,
 * and the builder override registers the keyword only while Changed is set.
 */
namespace Telremex.Data.MySql.Options
{
    /// <summary>
    /// MySql语句选项类（注册配置HIGH_PRIORITY）
    /// </summary>
    public sealed class MySqlHighPriority : Telremex.Data.Common.SqlComponentBase
    {
        /// <summary>
        /// 初始化SQL子句控件
        /// </summary>
        /// <param name="container">SQL语句容器</param>
        public MySqlHighPriority(ISqlContainer container)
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
                    container.RegisterSql(this, "HIGH_PRIORITY");
                    container.RegisterParameter(this, null);
                }

                action = true;
                // Resetting Changed here makes repeated builds skip re-registration, and this
                // happens even if the container was null.
                Changed = false;
            }
            else
            {
                // An unchanged component still reports success, so the builder returns true on
                // both paths.
                action = true;
            }

            return action;
        }
    }
}
