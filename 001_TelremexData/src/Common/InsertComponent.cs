/*
 * Supplies the fixed INSERT keyword as one part of a statement that an ISqlContainer assembles.
 * While the component is marked Changed, its build step registers the text "INSERT" with its
 * container, passes null for its parameter array and then clears the flag. When unchanged it
 * registers nothing. Both branches report success, so this component never stops a container's
 * build.
 */
using System.Security.Permissions;

namespace Telremex.Data.Common
{
    /// <summary>
    /// 插入组件。
    /// </summary>
    public sealed class InsertComponent : SqlComponentBase
    {
        #region Constructors

        /// <summary>
        /// 新建一个插入组件对象，可设置容器属性。
        /// </summary>
        /// <param name="container">指定组件容器。</param>
        public InsertComponent(ISqlContainer container) { SetSqlContainer(container); }

        #endregion

        #region Methods

        /// <summary>
        /// SQL组件的SQL语句构造器。
        /// </summary>
        /// <returns>返回true表示构造成功，反之false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool state = false;
            if (base.Changed == true)
            {
                ISqlContainer container = GetSqlContainer();
                if (container != null)
                {
                    container.RegisterSql(this, "INSERT");
                    container.RegisterParameter(this, null);
                }
                state = true;
                base.Changed = false;
            }
            else
            {
                state = true;
            }
            return state;
        }
        #endregion
    }
}
