using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Telremex.Data.Common
{
    /// <summary>
    /// 用于在指定 ON 关键字进行设置的组件。
    /// </summary>
    public abstract class On : SqlComponentContainerBase, IOn, IComplexCondition
    {
        /// <summary>
        /// Holds the text assembled from the ON keyword and the condition. It is cleared and
        /// rebuilt on each rebuild while Changed is set.
        /// </summary>
        internal SqlTextBuilder sqlData_sql;
        /// <summary>
        /// Holds the parameters passed to the container. Only the condition's parameters are
        /// collected here, never the ON keyword's.
        /// </summary>
        internal ParameterCollection parameters_parameter;
        private OnComponent onComponent;
        internal ComplexCondition complexCondition;
        private CommandData onCommandData;
        private CommandData conditionCommandData;

        /// <summary>
        /// 创建 ON 关键字的复合条件。
        /// </summary>
        protected abstract void CreateComplexCondition();

        #region SqlData properties

        /// <summary>
        /// 获取 ON 关键字的条件的子组件个数。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Count
        {
            get { return complexCondition.Count; }
        }

        /// <summary>
        /// 获取一个值，该值指示产生的 ON 的 SQL 语句是否会在 SQL 语句中使用。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsActive
        {
            get { return complexCondition.IsActive; }
        }

        #endregion

        /// <summary>
        /// 类型初始化。
        /// </summary>
        /// <param name="container"></param>
        public On(ISqlContainer container)
        {
            // Initialize
            parameters_parameter = new ParameterCollection();
            sqlData_sql = new SqlTextBuilder();
            onCommandData = new CommandData();
            conditionCommandData = new CommandData();

            // The new OnComponent is not kept here. The field onComponent is only assigned in
            // AddComponent, so RegisterSql, RegisterParameter and ComponentSqlBuilder rely on this
            // call ending up there. It must run before any build.
            new OnComponent(this);
            // This must leave complexCondition set, because Count, IsActive and every chaining
            // method use it without a null check. It runs before SetSqlContainer, so both parts
            // already exist when the container is attached.
            CreateComplexCondition();
            SetSqlContainer(container);
        }

        #region Public Methods

        /// <summary>
        /// 删除条件的所有子组件。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Clear()
        {
            complexCondition.Clear();
        }

        /// <summary>
        /// 创建一个以左圆括弧开始的复合条件。
        /// </summary>
        /// <returns></returns>
        public On OpenCurveBracket()
        {
            complexCondition.OpenCurveBracket();
            return this;
        }

        /// <summary>
        /// 创建一个以右圆括弧结束的复合条件。
        /// </summary>
        /// <returns></returns>
        public On CloseCurveBracket()
        {
            complexCondition.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// 在两个条件之间创建一个 AND。
        /// </summary>
        /// <returns></returns>
        public On And()
        {
            complexCondition.And();
            return this;
        }

        /// <summary>
        /// 在两个条件之间创建一个 OR。
        /// </summary>
        /// <returns></returns>
        public On Or()
        {
            complexCondition.Or();
            return this;
        }

        /// <summary>
        /// 创建一个表示范围的条件。表达式一与表达式二之间的 AND 无效。
        /// </summary>
        /// <param name="dbType">该值可以是常值，系统变量，运算符和函数，列，或者子查询。</param>
        /// <param name="leftValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public On Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            complexCondition.Between(dbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// 创建一个表示范围的条件。表达式一与表达式二之间的 AND 无效。
        /// </summary>
        /// <param name="dbType">该值可以是常值，系统变量，运算符和函数，列，或者子查询。</param>
        /// <param name="leftValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="cond"></param>
        /// <returns></returns>
        public On Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            complexCondition.Between(dbType, leftValue, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// 创建一个表示范围的条件。表达式一与表达式二之间的 AND 无效。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="minValue">表达式。如果该列的数据类型为字符型，就必须用单引号引起来。</param>
        /// <param name="maxValue">表达式。如果该列的数据类型为字符型，就必须用单引号引起来。</param>
        /// <returns></returns>
        public On Between(Column column, object minValue, object maxValue)
        {
            complexCondition.Between(column, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// 创建一个表示范围的条件。表达式一与表达式二之间的 AND 无效。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="minValue">表达式。如果该列的数据类型为字符型，就必须用单引号引起来。</param>
        /// <param name="maxValue">表达式。如果该列的数据类型为字符型，就必须用单引号引起来。</param>
        /// <param name="cond"></param>
        /// <returns></returns>
        public On Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
        {
            complexCondition.Between(column, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// 创建一个比较的条件。
        /// </summary>
        /// <param name="dbType">一个 DbType 枚举常量，表示 SQL 支持的值类型。</param>
        /// <param name="leftValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="op"></param>
        /// <param name="rightValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <returns></returns>
        public On Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            complexCondition.Compare(dbType, leftValue, op, rightValue);
            return this;
        }

        /// <summary>
        /// 创建一个比较的条件。
        /// </summary>
        /// <param name="dbType">一个 DbType 枚举常量，表示 SQL 支持的值类型。</param>
        /// <param name="leftValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="op"></param>
        /// <param name="rightValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="cond"></param>
        /// <returns></returns>
        public On Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
        {
            complexCondition.Compare(dbType, leftValue, op, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// 创建一个比较的条件。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="op"></param>
        /// <param name="value">表达式。如果该列的数据类型为字符型，就必须用单引号引起来。</param>
        /// <returns></returns>
        public On Compare(Column column, ComparisonOperator op, object value)
        {
            complexCondition.Compare(column, op, value);
            return this;
        }

        /// <summary>
        /// 创建一个比较的条件。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="op"></param>
        /// <param name="value">表达式。如果该列的数据类型为字符型，就必须用单引号引起来。</param>
        /// <param name="cond"></param>
        /// <returns></returns>
        public On Compare(Column column, ComparisonOperator op, object value, out ComparisonCondition cond)
        {
            complexCondition.Compare(column, op, value, out cond);
            return this;
        }

        /// <summary>
        /// 创建一个表示集合的条件。
        /// </summary>
        /// <param name="dbType">一个 DbType 枚举常量，表示 SQL 支持的值类型。</param>
        /// <param name="leftValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="rightValues">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <returns></returns>
        public On In(DbType dbType, object leftValue, params object[] rightValues)
        {
            complexCondition.In(dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 创建一个表示集合的条件。
        /// </summary>
        /// <param name="cond"></param>
        /// <param name="dbType">一个 DbType 枚举常量，表示 SQL 支持的值类型。</param>
        /// <param name="leftValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="rightValues">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <returns></returns>
        public On In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            complexCondition.In(out cond, dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 创建一个表示集合的条件。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="rightValues">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <returns></returns>
        public On In(Column column, params object[] rightValues)
        {
            complexCondition.In(column, rightValues);
            return this;
        }

        /// <summary>
        /// 创建一个表示集合的条件。
        /// </summary>
        /// <param name="cond"></param>
        /// <param name="column"></param>
        /// <param name="rightValues">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <returns></returns>
        public On In(out InCondition cond, Column column, params object[] rightValues)
        {
            complexCondition.In(out cond, column, rightValues);
            return this;
        }

        /// <summary>
        /// 创建一个表示字符匹配的条件。
        /// </summary>
        /// <param name="dbType">一个 DbType 枚举常量，表示 SQL 支持的值类型。</param>
        /// <param name="leftValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="rightValue">rightValue 必须是字符型。该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <returns></returns>
        public On Like(DbType dbType, object leftValue, object rightValue)
        {
            complexCondition.Like(dbType, leftValue, rightValue);
            return this;
        }

        /// <summary>
        /// 创建一个表示字符匹配的条件。
        /// </summary>
        /// <param name="dbType">一个 DbType 枚举常量，表示 SQL 支持的值类型。</param>
        /// <param name="leftValue">该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="rightValue">rightValue 必须是字符型。该值可以是常值，系统变量 (USER、PID、UID等)，运算符和函数，列，或者子查询。</param>
        /// <param name="cond"></param>
        /// <returns></returns>

        public On Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            complexCondition.Like(dbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// 创建一个表示字符匹配的条件。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value">value 必须是字符型。</param>
        /// <returns></returns>
        public On Like(Column column, object value)
        {
            complexCondition.Like(column, value);
            return this;
        }

        /// <summary>
        /// 创建一个表示字符匹配的条件。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value">value 必须是字符型。</param>
        /// <param name="cond"></param>
        /// <returns></returns>
        public On Like(Column column, object value, out LikeCondition cond)
        {
            complexCondition.Like(column, value, out cond);
            return this;
        }

        #endregion

        /// <summary>
        /// 获取该类型的基类所管理的组件。
        /// </summary>
        /// <returns></returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The order here puts the ON keyword first and the condition second, matching the
            // order in which their text is joined in ComponentSqlBuilder.
            return new SqlComponentCollection(new ISqlComponent[] { onComponent, complexCondition });
        }

        /// <summary>
        /// 添加组件。
        /// </summary>
        /// <param name="component"></param>
        protected override void AddComponent(ISqlComponent component)
        {
            // OnComponent and ComplexCondition are tested before the general ICondition case, so
            // these two parts take their own slots instead of being added as child conditions.
            if (component is OnComponent)
            {
                // Adding the instance already held does nothing and leaves Changed as it is.
                if (onComponent != component)
                {
                    // The old part's site is cleared before it is replaced, so only one part of
                    // each kind stays attached to this container.
                    if (onComponent != null)
                    {
                        ((ISqlComponent)onComponent).Site = null;
                    }

                    onComponent = component as OnComponent;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
                return;
            }

            if (component is ComplexCondition)
            {
                if (complexCondition != component)
                {
                    if (complexCondition != null)
                    {
                        ((ISqlComponent)complexCondition).Site = null;
                    }

                    complexCondition = component as ComplexCondition;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
                return;
            }

            // A single condition is passed on to the current complex condition, so it becomes one
            // of its children and not a part of this object. If complexCondition has been removed,
            // this fails on null.
            if (component is ICondition)
            {
                ((IComplexCondition)complexCondition).Add(component as ICondition);
                return;
            }

            // Any other component type is rejected. Only OnComponent and ComplexCondition are
            // named as supported, although single conditions are also accepted above.
            ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OnComponent), typeof(ComplexCondition) });
        }

        /// <summary>
        /// 检测是否包含组件。
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Only the two direct parts count here. Child conditions held inside complexCondition
            // are not reported as contained.
            return component == onComponent || component == complexCondition;
        }

        /// <summary>
        /// 移除组件。
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool bRet = false;

            if (component != null)
            {
                if (component == onComponent)
                {
                    // The ON keyword part can never be removed, since the generated text would
                    // have no keyword without it.
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
                else if (component == complexCondition)
                {
                    ((ISqlComponent)complexCondition).Site = null;
                    // After this, Count, IsActive and all chaining methods need a new
                    // ComplexCondition to be added first, because they use the field without a
                    // null check.
                    complexCondition = null;
                    Changed = true;
                    bRet = true;
                }
                else
                {
                    // Any other condition is looked up among the complex condition's children. A
                    // component of another type, or a null one, returns false.
                    if (component is ICondition)
                    {
                        bRet = ((IComplexCondition)complexCondition).Remove(component as ICondition);
                    }
                }

            }

            return bRet;
        }

        /// <summary>
        /// 登记该类型的基类管理的组件的 SQL 语句。
        /// </summary>
        /// <param name="component"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool bRet = false;

            // onComponent
            if (bRet = onComponent.Equals(component))
            {
                onCommandData.SqlText = sql;
            }

            // complexCondition
            else if (bRet = complexCondition.Equals(component))
            {
                conditionCommandData.SqlText = sql;
            }

            return bRet;
        }

        /// <summary>
        /// 登记该类型的基类管理的组件的参数。
        /// </summary>
        /// <param name="component"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool bRet = false;

            // onComponent
            if (bRet = onComponent.Equals(component))
            {
                // The list is cleared before the new parameters are added, so registering the same
                // part again replaces its parameters instead of adding duplicates.
                onCommandData.Parameters.Clear();
                onCommandData.Parameters.AddRange(parameters);
                bRet = true;
            }

            // complexCondition
            else if (bRet = complexCondition.Equals(component))
            {
                conditionCommandData.Parameters.Clear();
                conditionCommandData.Parameters.AddRange(parameters);
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// 生成产生该类型参数的 SQL 语句及相关参数。
        /// </summary>
        /// <returns></returns>
        protected override bool ComponentSqlBuilder()
        {
            bool bRet = false;

            // When nothing has changed, the earlier registered text still holds and the method
            // reports success without rebuilding.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                // Both buffers are cleared first, so an inactive ON registers empty text and no
                // parameters. This replaces whatever the container held before.
                sqlData_sql.Clear();
                parameters_parameter.Clear();

                if (IsActive)
                {
                    // onComponent
                    bRet = ((ISqlComponent)onComponent).SqlBuilder();

                    // complexCondition
                    if (bRet)
                    {
                        bRet = ((ISqlComponent)complexCondition).SqlBuilder();
                    }

                    // Text is passed to the container only when both parts were built. If either
                    // one fails, the container keeps its previous registration and the method
                    // returns false.
                    if (bRet)
                    {
                        // The keyword text is added first and the condition text second. Only the
                        // condition's parameters are forwarded to the container.
                        sqlData_sql.Add(onCommandData.SqlText);
                        sqlData_sql.Add(conditionCommandData.SqlText);
                        parameters_parameter.AddRange(conditionCommandData.Parameters);

                        // Without a container the text is still built into sqlData_sql, and the
                        // method still returns true.
                        if (container != null)
                        {
                            container.RegisterSql(this, sqlData_sql.ToString());
                            container.RegisterParameter(this, parameters_parameter.ToArray());
                        }
                    }

                }
                else
                {
                    // In the inactive case, a missing container makes the method return false.
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlData_sql.ToString());
                        container.RegisterParameter(this, parameters_parameter.ToArray());
                        bRet = true;
                    }
                }
                // Changed is reset only when the build succeeded, so a failed build is tried again
                // on the next call.
                if (bRet)
                {
                    Changed = false;
                }
            }
            else
            {
                bRet = true;
            }

            return bRet;
        }

        #region IComplexCondition Members

        /// <summary>
        /// The explicit IComplexCondition members forward to the public chaining methods, so using
        /// the interface has the same effect as calling On directly.
        /// </summary>
        void IComplexCondition.OpenCurveBracket()
        {
            OpenCurveBracket();
        }

        void IComplexCondition.CloseCurveBracket()
        {
            CloseCurveBracket();
        }

        void IComplexCondition.And()
        {
            And();
        }

        void IComplexCondition.Or()
        {
            Or();
        }

        void IComplexCondition.Add(ICondition condition)
        {
            // This goes through AddComponent, so a single condition ends up in complexCondition,
            // and an OnComponent or ComplexCondition replaces the current part.
            AddComponent(condition);
        }

        bool IComplexCondition.Remove(ICondition condition)
        {
            // This goes through RemoveComponent, so passing the OnComponent here throws instead of
            // returning false.
            return RemoveComponent(condition);
        }

        void IComplexCondition.Clear()
        {
            Clear();
        }

        #endregion
    }
}
