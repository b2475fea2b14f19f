using System;
using System.Data;
using System.Data.Common;
using ComponentModel = System.ComponentModel;
using Core = Telremex.Data.Common;

namespace Telremex.Data.Common
{
    /// <summary>
    /// 表示 SQL 的 WHERE 组件。
    /// </summary>
    public abstract partial class Where : SqlComponentContainerBase, IWhere, IComplexCondition
    {
        #region 私有变量

        /// <summary>
        /// Never assigned directly here; the WhereComponent constructor receives this instance and
        /// is expected to attach itself through AddComponent, which stores it in this field.
        /// </summary>
        private WhereComponent whereComponent;

        /// <summary>
        /// Replaced through AddComponent or set to null by RemoveComponent; most members here
        /// dereference it without a null check, so they fail once it is removed.
        /// </summary>
        internal ComplexCondition complexCondition;

        internal SqlTextBuilder sqlText = new SqlTextBuilder();

        internal ParameterCollection parameters = new ParameterCollection();

        /// <summary>
        /// Holds the last SQL text and parameters registered by the WHERE component; they are kept
        /// apart from the complex condition's so each can be refreshed on its own.
        /// </summary>
        private CommandData whereSqlParam = new CommandData();

        private CommandData complexCondSqlParam = new CommandData();

        #endregion

        #region 虚方法

        /// <summary>
        /// 创建 SQL 的复合条件。
        /// </summary>
        protected abstract void CreateComplexCondition();

        #endregion

        #region 构造方法

        /// <summary>
        /// 使用指定的 SQL 上下文容器初始化 Where 的新实例。
        /// </summary>
        /// <param name="container">这个容器包含这个组件对象。</param>
        public Where(ISqlContainer container)
        {
            //-- 创建 WHERE 组件
            new WhereComponent(this);
            //-- 创建 SQL 复杂条件
            CreateComplexCondition();

            //-- 设置 SQL 上下文容器
            SetSqlContainer(container);
        }

        #endregion

        #region 重写方法
      
      
        /// <summary>
        /// 获取 SQL 的组件集合。
        /// </summary>
        /// <returns>SQL 的组件集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Order matters: the WHERE component comes before the complex condition, matching the
            // order in which their SQL is joined.
            return new SqlComponentCollection(new ISqlComponent[] { whereComponent, complexCondition });
        }

        /// <summary>
        /// 向 SQL 添加组件。
        /// </summary>
        /// <param name="component">要添加到 SQL 的组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // The type checks run from the most specific case down; a ComplexCondition or
            // WhereComponent that also implements ICondition must be caught before the general
            // ICondition branch, or it would be nested as a plain condition.
            if (component is WhereComponent)
            {
                //-- 添加 WHERE 组件
                if (whereComponent != component)
                {
                    // The old component's Site is cleared first so that it stops registering SQL
                    // with this clause after it is replaced.
                    if (whereComponent != null)
                    {
                        ((ISqlComponent)whereComponent).Site = null;
                    }
                    // Adding the instance already held is a no-op, so Changed is not set and no
                    // rebuild is forced.
                    whereComponent = component as WhereComponent;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else if (component is ComplexCondition)
            {
                //-- 添加 SQL 的复杂条件
                if (complexCondition != component)
                {
                    if (complexCondition != null)
                    {
                        ((ISqlComponent)complexCondition).Site = null;
                    }
                    // Replacing the complex condition discards every condition the old one held.
                    complexCondition = component as ComplexCondition;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
            else if (component is ICondition)
            {
                //-- 添加条件
                ((IComplexCondition)complexCondition).Add(component as ICondition);
            }
            else
            {
                //-- 不支持指定的 SQL 组件
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(WhereComponent), typeof(ComplexCondition) });
            }
        }

        /// <summary>
        /// 测试组件是否包含在指定的 SQL 中。
        /// </summary>
        /// <param name="component">要测试的组件。</param>
        /// <returns>如果在 SQL 中包含指定的组件，则为 true；否则为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            //-- 如果指定组件与 WHERE 组件的实例相同或指定组件与复杂条件的实例相同，则返回 true
            return component == whereComponent || component == complexCondition;
        }

        /// <summary>
        /// 从 SQL 中删除组件。
        /// </summary>
        /// <param name="component">要从 SQL 中删除的组件。</param>
        /// <returns>如果从 SQL 中成功地删除指定的组件，则为 true；否则为 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                if (component == whereComponent)
                {
                    // The WHERE component cannot be removed; the call throws instead of returning
                    // false.
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
                else if (component == complexCondition)
                {
                    //-- 从 SQL 中删除复杂条件
                    ((ISqlComponent)complexCondition).Site = null;
                    // After this, Count, IsActive, Clear, the condition builders and the SQL
                    // builder all dereference a null field until a new ComplexCondition is added.
                    complexCondition = null;
                    Changed = true;
                    result = true;
                }
                else if (component is ICondition)
                {
                    //-- 从 SQL 中删除条件
                    result = ((IComplexCondition)complexCondition).Remove(component as ICondition);
                }
            }

            return result;
        }

        /// <summary>
        /// 将 WHERE 组件的最终 SQL 文本注册到 WHERE 子句的 SQL 文本中。
        /// </summary>
        /// <param name="component">调用这个方法的组件。</param>
        /// <param name="sql">组件生成的 SQL 文本。</param>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;

            // The assignment inside the condition records which component matched; a component
            // that is neither child leaves result false and nothing is stored.
            if (result = whereComponent.Equals(component))
            {
                //-- 获取组件生成的 SQL 文本，并赋值给 WHERE 参数命令数据的 SQL 文本
                whereSqlParam.SqlText = sql;
            }
            else if (result = complexCondition.Equals(component))
            {
                //-- 获取组件生成的 SQL 文本，并赋值给复杂条件参数命令数据的 SQL 文本
                complexCondSqlParam.SqlText = sql;
            }

            return result;
        }

        /// <summary>
        /// 将 WHERE 组件生成的参数注册到 WHERE 子句的参数集合中。
        /// </summary>
        /// <param name="component">调用这个方法的组件。</param>
        /// <param name="parameters">组件生成的参数。</param>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;

            // Clearing before AddRange makes each registration replace, not accumulate, the
            // component's earlier parameters.
            if (result = whereComponent.Equals(component))
            {
                //-- 清除 WHERE 参数命令数据的参数
                whereSqlParam.Parameters.Clear();
                //-- 将组件生成的参数赋值给 WHERE 参数命令数据的参数
                whereSqlParam.Parameters.AddRange(parameters);
            }
            else if (result = complexCondition.Equals(component))
            {
                //-- 清除复杂条件参数命令数据的参数
                complexCondSqlParam.Parameters.Clear();
                //-- 将组件生成的参数赋值给复杂条件参数命令数据的参数
                complexCondSqlParam.Parameters.AddRange(parameters);
            }

            return result;
        }

        /// <summary>
        /// SQL 的建造程序。
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            // Returns false if either child builder fails; nothing is then registered with the
            // container.
            bool result = false;

            //-- 如果 SQL 组件状态为修改过
            if (Changed)
            {
                // The container is read before the buffers are cleared; with no container the text
                // and parameters are still built but only kept locally.
                ISqlContainer container = GetSqlContainer();

                //-- 清除 SQL 文本
                sqlText.Clear();
                //-- 清除参数
                parameters.Clear();

                //-- 如果组件可用
                if (IsActive)
                {
                    //-- 运行 WHERE 组件的 SQL 建造程序
                    result = ((ISqlComponent)whereComponent).SqlBuilder();

                    // The complex condition is built only after the WHERE component succeeds, so
                    // its registered text is never paired with stale WHERE text.
                    if (result)
                    {
                        //-- 运行复杂条件的 SQL 建造程序
                        result = ((ISqlComponent)complexCondition).SqlBuilder();
                    }

                    //-- 如果 WHERE 组件和复杂条件的 SQL 建造程序运行正确
                    if (result)
                    {
                        //-- 将 WHERE 组件生成的 SQL 文本添加到 SQL 文本
                        sqlText.Add(whereSqlParam.SqlText);
                        //-- 将复杂条件生成的 SQL 文本添加到 SQL 文本
                        sqlText.Add(complexCondSqlParam.SqlText);

                        //-- 将组件生成的参数添加到参数集合
                        parameters.AddRange(complexCondSqlParam.Parameters);

                        //-- 如果 SQL 上下文容器存在
                        if (container != null)
                        {
                            //-- 将组件生成的 SQL 文本和参数注册到 SQL 上下文容器
                            container.RegisterSql(this, sqlText.ToString());
                            // Both the text and the parameters are registered, so the container
                            // receives them as a matching pair.
                            container.RegisterParameter(this, parameters.ToArray());
                        }
                    }
                }
                else
                {
                    //-- 如果 SQL 上下文容器存在
                    if (container != null)
                    {
                        //-- 将空串注册到 SQL 上下文容器
                        container.RegisterSql(this, sqlText.ToString());
                        //-- 将空串（没有参数）注册到 SQL 上下文容器
                        container.RegisterParameter(this, parameters.ToArray());
                        result = true;
                    }
                }

                //-- 将组件状态标记为未修改
                if (result)
                {
                    Changed = false;
                }
            }
            else
            {
                //-- 说明组件生成的 SQL 和参数都没有任何改变
                result = true;
            }

            return result;
        }

        #endregion
    }
}
