/*
 * Builds a WHERE-style SQL predicate from an ordered list of components: conditions, AND/OR
 * operators and round brackets. Every component enters through AddComponent. It checks the new
 * component against the last one in the list and updates three counters: bracket depth, conditions
 * and operators. ComponentSqlBuilder runs Validation against those counters, asks each child to
 * build, and joins the SQL text and parameters that children stored through RegisterSql and
 * RegisterParameter. It then hands the result to the container. Parse walks the list again to drop
 * redundant operators and empty bracket pairs, and recomputes the counters from what remains.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections.Generic;

namespace Telremex.Data.Common
{
    /// <summary>
    /// 表示复合条件的基类。
    /// </summary>
    /// <remarks>
    /// <para>此类是复合条件相关类的基类。<see cref="IComplexCondition"/> 和
    /// <see cref="IComplexConditionEx"/> 可依靠规定的方法构建成多种形式的蕴涵复合逻辑的
    /// SQL 表达式。</para>
    /// </remarks>
    /// <seealso cref="IComplexCondition"/>
    /// <seealso cref="IComplexConditionEx"/>
    /// <seealso cref="IExpressionComponent"/>
    public abstract class ComplexCondition :
        ExpressionComponent, IComplexCondition
    {
        /// <summary>
        /// Net bracket depth: each open bracket adds one and each close bracket subtracts one.
        /// AddComponent does not compare it with zero before accepting a close bracket, so the
        /// value can go negative; Validation rejects any value other than 0.
        /// </summary>
        private int leftBracketCount;
        /// <summary>
        /// Number of ICondition components in the list; Validation needs at least one.
        /// </summary>
        private int conditionCount;
        /// <summary>
        /// Number of AND/OR components; a well-formed list has exactly one fewer operator than
        /// conditions.
        /// </summary>
        private int logicalOperatorCount;

        /// <summary>
        /// 获取已包含的表达式组件总个数。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Count
        {
            // Counts every entry in components, including brackets and operators, so "(A AND B)"
            // gives 5, not 2.
            get { return components.Count; }
        }

        /// <summary>
        /// 获取复合条件的激活状态。
        /// </summary>
        /// <remarks>
        /// <para>若复合条件所含表达式不少于一个，则激活，否则不激活。</para>
        /// <para>复合条件被激活时所构成的 SQL 语句有效，并可用于检索或管理。</para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsActive
        {
            // Delegates to the virtual GetActiveStatus so that a subclass can redefine when the
            // condition counts as usable.
            get { return GetActiveStatus(); }
        }

        /// <summary>
        /// 初始化 <see cref="ComplexCondition"/> 类的新实例。
        /// </summary>
        /// <param name="container">复合条件的 SQL 容器对象。</param>
        public ComplexCondition(ISqlContainer container)
            : base(container)
        {
            // InitInstance runs before the container is stored, so any setup it does is in place
            // before SetSqlContainer is called.
            InitInstance();
            SetSqlContainer(container);
        }

        #region public method

        /// <summary>
        /// 清除条件对象中包含的所有组件。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override void Clear()
        {
            // The base clears the component list, and the counters are then reset to match;
            // otherwise Validation would judge the next build against stale totals.
            base.Clear();
            leftBracketCount =
                conditionCount = logicalOperatorCount = 0;
        }

        /// <summary>
        /// 向条件对象中添加左圆括号对象。
        /// </summary>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition OpenCurveBracket()
        {
            // The only step is constructing the bracket with this condition as its owner; the
            // method then returns this so that calls can be chained.
            CurveBracketComponent component =
                new CurveBracketComponent(CurveBracket.Open, this);

            // Returning the same instance lets callers write
            // OpenCurveBracket().Compare(...).And()...
            return this;
        }

        /// <summary>
        /// 向条件对象中添加右圆括号对象。
        /// </summary>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition CloseCurveBracket()
        {
            // Same as OpenCurveBracket but with CurveBracket.Close; AddComponent rejects a close
            // bracket that is first, follows an open bracket or follows an operator.
            CurveBracketComponent component =
                new CurveBracketComponent(CurveBracket.Close, this);

            return this;
        }

        /// <summary>
        /// 向条件对象中添加逻辑运算符“AND”。
        /// </summary>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition And()
        {
            // The operator is built with this condition as owner; AddComponent refuses it as the
            // first entry, right after an open bracket, or right after another operator.
            LogicalOperatorComponent component =
                new LogicalOperatorComponent(LogicalOperator.And, this);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加逻辑运算符“OR”。
        /// </summary>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Or()
        {
            // Same as And but with LogicalOperator.Or; the same ordering rules apply.
            LogicalOperatorComponent component =
                new LogicalOperatorComponent(LogicalOperator.Or, this);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 BETWEEN 区间条件对象。
        /// </summary>
        /// <param name="dbType">查询值的数据类型。</param>
        /// <param name="leftValue">查询值。</param>
        /// <param name="minValue">区间下限。</param>
        /// <param name="maxValue">区间上限。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Between(DbType dbType,
            object leftValue, object minValue, object maxValue)
        {
            // The created condition is discarded here; use the out overload to keep a reference to
            // it.
            CreateBetween(dbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 BETWEEN 区间条件对象。
        /// </summary>
        /// <param name="dbType">查询值的数据类型。</param>
        /// <param name="leftValue">查询值。</param>
        /// <param name="minValue">区间下限。</param>
        /// <param name="maxValue">区间上限。</param>
        /// <param name="cond">添加的 BETWEEN 区间条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Between(DbType dbType,
            object leftValue, object minValue, object maxValue,
            out BetweenCondition cond)
        {
            // The out parameter receives the same BetweenCondition the subclass created, so the
            // caller can reach it later, for example to pass it to IComplexCondition.Remove.
            cond = CreateBetween(dbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 BETWEEN 区间条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="minValue">区间下限。</param>
        /// <param name="maxValue">区间上限。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Between(Column column,
            object minValue, object maxValue)
        {
            // Goes through the virtual column overload, which passes the column as the left value
            // together with its DbType.
            CreateBetween(column, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 BETWEEN 区间条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="minValue">区间下限。</param>
        /// <param name="maxValue">区间上限。</param>
        /// <param name="cond">添加的 BETWEEN 区间条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Between(Column column,
            object minValue, object maxValue, out BetweenCondition cond)
        {
            // Column form that also returns the created condition through cond.
            cond = CreateBetween(column, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加比较条件对象。
        /// </summary>
        /// <param name="dbType">比较操作值的数据类型。</param>
        /// <param name="leftValue">左操作值。</param>
        /// <param name="op">运算符枚举值。</param>
        /// <param name="rightValue">右操作值。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Compare(DbType dbType, object leftValue,
            ComparisonOperator op, object rightValue)
        {
            // Literal-operand form; the subclass decides how leftValue, op and rightValue become
            // SQL.
            CreateCompare(dbType, leftValue, op, rightValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加比较条件对象。
        /// </summary>
        /// <param name="dbType">比较操作值的数据类型。</param>
        /// <param name="leftValue">左操作值。</param>
        /// <param name="op">运算符枚举值。</param>
        /// <param name="rightValue">右操作值。</param>
        /// <param name="cond">添加的比较条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Compare(DbType dbType, object leftValue,
            ComparisonOperator op, object rightValue,
            out ComparisonCondition cond)
        {
            // Same as the plain Compare, but also hands back the created ComparisonCondition.
            cond = CreateCompare(dbType, leftValue, op, rightValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加比较条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="op">运算符枚举值。</param>
        /// <param name="value">查询值。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Compare(Column column,
            ComparisonOperator op, object value)
        {
            // The column supplies both the left operand and the DbType used for the comparison.
            CreateCompare(column, op, value);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加比较条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="op">运算符枚举值。</param>
        /// <param name="value">查询值。</param>
        /// <param name="cond">添加的比较条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Compare(Column column,
            ComparisonOperator op, object value, out ComparisonCondition cond)
        {
            // Column form of Compare that exposes the created condition through cond.
            cond = CreateCompare(column, op, value);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 IN 条件对象。
        /// </summary>
        /// <param name="dbType">测试值的数据类型。</param>
        /// <param name="leftValue">测试值。</param>
        /// <param name="rightValues">值列表。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition In(DbType dbType,
            object leftValue, params object[] rightValues)
        {
            // rightValues is a params array, so callers may list values inline; an empty list is
            // passed on unchanged to CreateIn.
            CreateIn(dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 IN 条件对象。
        /// </summary>
        /// <param name="dbType">测试值的数据类型。</param>
        /// <param name="leftValue">测试值。</param>
        /// <param name="rightValues">值列表。</param>
        /// <param name="cond">添加的 IN 条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition In(out InCondition cond,
            DbType dbType, object leftValue, params object[] rightValues)
        {
            // The out parameter comes first in this overload because a params array must be the
            // last parameter.
            cond = CreateIn(dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 IN 条件对象。
        /// </summary>
        /// <param name="column">测试列。</param>
        /// <param name="rightValues">值列表。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition In(Column column, params object[] rightValues)
        {
            // Column form: the column's DbType types both the column and the listed values.
            CreateIn(column, rightValues);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 IN 条件对象。
        /// </summary>
        /// <param name="column">测试列。</param>
        /// <param name="rightValues">值列表。</param>
        /// <param name="cond">添加的 IN 条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition In(out InCondition cond,
            Column column, params object[] rightValues)
        {
            // Column form of In that also returns the created InCondition; cond again comes first
            // because of params.
            cond = CreateIn(column, rightValues);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 LIKE 条件对象。
        /// </summary>
        /// <param name="dbType">查询值的数据类型。</param>
        /// <param name="leftValue">查询值。</param>
        /// <param name="rightValue">匹配值。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Like(DbType dbType,
            object leftValue, object rightValue)
        {
            // Adds a LIKE test between two values of the given DbType.
            CreateLike(dbType, leftValue, rightValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 LIKE 条件对象。
        /// </summary>
        /// <param name="dbType">查询值的数据类型。</param>
        /// <param name="leftValue">查询值。</param>
        /// <param name="rightValue">匹配值。</param>
        /// <param name="cond">添加的 LIKE 条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Like(DbType dbType, object leftValue,
            object rightValue, out LikeCondition cond)
        {
            // Also returns the created LikeCondition through cond.
            cond = CreateLike(dbType, leftValue, rightValue);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 LIKE 条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="value">匹配值。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Like(Column column, object value)
        {
            // Column form: the column is the left operand and value is the pattern.
            CreateLike(column, value);
            return this;
        }

        /// <summary>
        /// 向条件对象中添加 LIKE 条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="value">匹配值。</param>
        /// <param name="cond">添加的 LIKE 条件对象。</param>
        /// <returns>复合条件对象。</returns>
        public ComplexCondition Like(Column column, object value,
            out LikeCondition cond)
        {
            // Column form of Like that also returns the created condition.
            cond = CreateLike(column, value);
            return this;
        }

        #endregion

        #region protected method

        #region virtual method

        /// <summary>
        /// 获取复合条件的激活状态。
        /// </summary>
        /// <remarks>
        /// <para>若复合条件所含表达式不少于一个，则激活，否则不激活。</para>
        /// <para>复合条件被激活时所构成的 SQL 语句有效，并可用于检索或管理。</para>
        /// </remarks>
        /// <returns>复合条件的激活状态。</returns>
        protected virtual bool GetActiveStatus()
        {
            // Any component counts, so a list holding only "(" is active; Validation then rejects
            // it when SQL is built.
            return Count > 0;
        }

        #endregion

        #region abstract method

        /// <summary>
        /// 创建 BETWEEN 条件对象。
        /// </summary>
        /// <param name="dbType">查询值的数据类型。</param>
        /// <param name="leftValue">查询值。</param>
        /// <param name="minValue">区间下限。</param>
        /// <param name="maxValue">区间上限。</param>
        /// <returns>创建的 BETWEEN 条件对象。</returns>
        protected abstract BetweenCondition CreateBetween(DbType dbType,
            object leftValue, object minValue, object maxValue);

        /// <summary>
        /// 创建 BETWEEN 条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="minValue">区间下限。</param>
        /// <param name="maxValue">区间上限。</param>
        /// <returns>创建的 BETWEEN 条件对象。</returns>
        protected virtual BetweenCondition CreateBetween(Column column,
            object minValue, object maxValue)
        {
            // Maps the column form onto the abstract value form: the Column object itself becomes
            // leftValue, and column.DbType becomes its type.
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 创建比较条件对象。
        /// </summary>
        /// <param name="dbType">比较操作值的数据类型。</param>
        /// <param name="leftValue">左操作值。</param>
        /// <param name="op">运算符枚举值。</param>
        /// <param name="rightValue">右操作值。</param>
        /// <returns>创建的比较条件对象。</returns>
        protected abstract ComparisonCondition CreateCompare(DbType dbType,
            object leftValue, ComparisonOperator op, object rightValue);

        /// <summary>
        /// 创建比较条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="op">运算符枚举值。</param>
        /// <param name="value">查询值。</param>
        /// <returns>创建的比较条件对象。</returns>
        protected virtual ComparisonCondition CreateCompare(Column column,
            ComparisonOperator op, object value)
        {
            // Maps the column form onto the abstract value form, using the Column as the left
            // operand and its DbType.
            return CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 创建 IN 条件对象。
        /// </summary>
        /// <param name="dbType">测试值的数据类型。</param>
        /// <param name="leftValue">测试值。</param>
        /// <param name="rightValues">值列表。</param>
        /// <returns>创建的 IN 条件对象。</returns>
        protected abstract InCondition CreateIn(DbType dbType,
            object leftValue, params object[] rightValues);

        /// <summary>
        /// 创建 IN 条件对象。
        /// </summary>
        /// <param name="column">测试列。</param>
        /// <param name="rightValues">值列表。</param>
        /// <returns>创建的 IN 条件对象。</returns>
        protected virtual InCondition CreateIn(Column column,
            params object[] rightValues)
        {
            // Maps the column form onto the abstract value form, using the Column as the test
            // value and its DbType.
            return CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 创建 LIKE 条件对象。
        /// </summary>
        /// <param name="dbType">查询值的数据类型。</param>
        /// <param name="leftValue">查询值。</param>
        /// <param name="rightValue">匹配值。</param>
        /// <returns>创建的 LIKE 条件对象。</returns>
        protected abstract LikeCondition CreateLike(DbType dbType,
            object leftValue, object rightValue);

        /// <summary>
        /// 创建 LIKE 条件对象。
        /// </summary>
        /// <param name="column">查询列。</param>
        /// <param name="value">匹配值。</param>
        /// <returns>创建的 LIKE 条件对象。</returns>
        protected virtual LikeCondition CreateLike(Column column, object value)
        {
            // Maps the column form onto the abstract value form, using the Column as the matched
            // value and its DbType.
            return CreateLike(column.DbType, column, value);
        }

        #endregion

        /// <summary>
        /// 引发复合条件的有效化时可能发生的异常。
        /// </summary>
        /// <remarks>
        /// <para>此方法可由子类重写，用于进行复合条件语法检测。</para>
        /// </remarks>
        protected virtual void Validation()
        {
            // No condition at all, for example a list that is only "( )", cannot produce a
            // predicate.
            if (conditionCount < 1)
            {
                ExceptionHelper.ThrowInvalidCondition();
            }

            // Unbalanced brackets: "((A)" leaves a depth of 1, and a stray close bracket leaves a
            // negative depth.
            if (leftBracketCount != 0)
            {
                ExceptionHelper.ThrowInvalidCondition();
            }

            // Conditions must be joined by exactly one fewer operator than their count. For "A AND
            // B OR C", 3 - 2 = 1 passes; for a trailing "A AND", 1 - 1 = 0 fails.
            if (conditionCount - logicalOperatorCount != 1)
            {
                ExceptionHelper.ThrowInvalidCondition();
            }
        }

        #region event reponse method

        /// <summary>
        /// 在成功添加表达式组件可能导致的操作。
        /// </summary>
        /// <param name="component">新添加的表达式对象。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Each accepted component type is checked only against the current last entry in the
            // list; an invalid sequence throws before the component is stored or counted.
            if (component is CurveBracketComponent)
            {
                CurveBracketComponent curveBracket =
                    component as CurveBracketComponent;
                // A null Last means the list is empty, so the new component would be the first
                // one.
                KeyedLinkedListNode<ISqlComponent, CommandData> node =
                    components.Last;

                // An open bracket may start the list, or follow an operator or another open
                // bracket.
                if (curveBracket.Bracket == CurveBracket.Open)
                {
                    if (node != null)
                    {
                        // Rejects ") (" and "A (", which would need an operator between them.
                        if (node.Key is CurveBracketComponent &&
                            ((CurveBracketComponent)node.Key).Bracket ==
                            CurveBracket.Close ||
                            node.Key is ICondition)
                        {
                            ExceptionHelper.ThrowInvalidCondition();
                        }
                    }
                    // Depth rises only after the ordering check passes, so a rejected bracket
                    // leaves the counter untouched.
                    leftBracketCount++;
                }
                else
                {
                    // A close bracket cannot be first, and cannot end an empty group "()" or close
                    // right after a dangling operator such as "A AND )".
                    if (node == null ||
                        node != null && (node.Key is CurveBracketComponent &&
                        ((CurveBracketComponent)node.Key).Bracket ==
                        CurveBracket.Open ||
                        node.Key is LogicalOperatorComponent))
                    {
                        ExceptionHelper.ThrowInvalidCondition();
                    }
                    // Depth may drop below zero here, because the current depth is not checked;
                    // Validation catches the imbalance at build time.
                    leftBracketCount--;
                }
                // Each component gets its own CommandData entry, where RegisterSql and
                // RegisterParameter later store its SQL text and parameters.
                components.Add(component, new CommandData());
                // The site is assigned after the entry exists, so the component is already in
                // components when it comes to register its SQL.
                component.Site = CreateSqlSite(component);
            }
            else if (component is ICondition)
            {
                KeyedLinkedListNode<ISqlComponent, CommandData> node =
                    components.Last;

                // A condition is allowed first, after an open bracket, or after an operator.
                if (node != null)
                {
                    // Rejects two conditions in a row ("A B") and a condition straight after a
                    // close bracket ("(A) B").
                    if (node.Key is CurveBracketComponent &&
                        ((CurveBracketComponent)node.Key).Bracket ==
                        CurveBracket.Close ||
                        node.Key is ICondition)
                    {
                        ExceptionHelper.ThrowInvalidCondition();
                    }
                }
                // Counted before the entry is stored, using the same order as the bracket branch.
                conditionCount++;
                components.Add(component, new CommandData());
                component.Site = CreateSqlSite(component);
            }
            else if (component is LogicalOperatorComponent)
            {
                KeyedLinkedListNode<ISqlComponent, CommandData> node =
                    components.Last;

                // An operator needs a left operand: it may not be first, follow "(", or follow
                // another operator. "A AND" and "(A) OR" are accepted.
                if (node == null || node != null && (node.Key is
                    CurveBracketComponent && ((CurveBracketComponent)
                    node.Key).Bracket == CurveBracket.Open ||
                    node.Key is LogicalOperatorComponent))
                {
                    ExceptionHelper.ThrowInvalidCondition();
                }
                // The operator count feeds the conditions-minus-operators equals 1 rule in
                // Validation and Parse.
                logicalOperatorCount++;
                components.Add(component, new CommandData());
                component.Site = CreateSqlSite(component);
            }
            else
            {
                // Any other component type is refused, and the exception lists the three accepted
                // types.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(CurveBracketComponent),
                    typeof(ICondition), typeof(LogicalOperatorComponent) });
            }
            // Marks the cached SQL as out of date so that the next ComponentSqlBuilder call
            // rebuilds it.
            Changed = true;
        }

        /// <summary>
        /// 判断是否已包含指定的表达式组件。
        /// </summary>
        /// <param name="component">要检测的表达式对象。</param>
        /// <returns>若已包含该表达式对象则为 true，否则为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Membership is decided by the key of the component list, so the component object
            // itself is what is looked up.
            return components.ContainsKey(component);
        }

        /// <summary>
        /// 成功移除表达式组件可能导致的操作。
        /// </summary>
        /// <param name="component">要移除的表达式对象。</param>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;
            // Looks the node up first, so removing a component that is not present leaves the
            // counters and Changed untouched and returns false.
            KeyedLinkedListNode<ISqlComponent, CommandData> node =
                components.FindKey(component);

            if (node != null)
            {
                removed = components.Remove(component);

                if (removed)
                {
                    // Each counter is reversed according to the removed component's type; the
                    // neighbours left behind are not re-checked, so a removal can leave a sequence
                    // such as "A AND AND B".
                    if (component is CurveBracketComponent)
                    {
                            CurveBracketComponent componentEx =
                                component as CurveBracketComponent;

                            // Removing an open bracket lowers the depth, and removing a close
                            // bracket raises it, undoing the change AddComponent made.
                            if (componentEx.Bracket == CurveBracket.Open)
                            {
                                leftBracketCount--;
                            }
                            else
                            {
                                leftBracketCount++;
                            }
                    }
                    else if (component is ICondition)
                    {
                        conditionCount--;
                    }
                    else if (component is LogicalOperatorComponent)
                    {
                        logicalOperatorCount--;
                    }

                    // Clearing the site detaches the removed component from this condition.
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    // Set only when something was actually removed.
                    Changed = true;
                }
            }

            return removed;
        }

        /// <summary>
        /// 在注册 SQL 语句时可能导致的操作。
        /// </summary>
        /// <param name="component">要注册 SQL 语句的表达式对象。</param>
        /// <param name="sql">对象要注册的 SQL 语句。</param>
        /// <returns>若对象成功注册 SQL 语句则为 true，否则为 false 。</returns>
        protected override bool RegisterSql(ISqlComponent component,
            string sql)
        {
            bool registered = false;

            // The assignment inside the condition records whether the component belongs to this
            // condition; unknown components get false and nothing is stored.
            if (registered = components.ContainsKey(component))
            {
                // Overwrites any text stored earlier for this component, so only the latest build
                // is kept.
                components[component].SqlText = sql;
            }

            return registered;
        }

        /// <summary>
        /// 在注册参数集合时可能导致的操作。
        /// </summary>
        /// <param name="component">要注册参数集合的表达式对象。</param>
        /// <param name="parameters">对象要注册的参数集合。</param>
        /// <returns>若对象成功注册参数集合则为 true，否则为 false 。</returns>
        protected override bool RegisterParameter(
            ISqlComponent component, IDataParameter[] parameters)
        {
            bool registered = false;

            // Same membership test as RegisterSql; a component that is not in the list is ignored.
            if (registered = components.ContainsKey(component))
            {
                // Clearing before AddRange replaces the earlier parameter set instead of adding to
                // it.
                components[component].Parameters.Clear();
                components[component].Parameters.AddRange(parameters);
            }

            return registered;
        }

        /// <summary>
        /// 在组合 SQL 语句时可能导致的操作。
        /// </summary>
        /// <returns>是否成功生成 SQL 语句。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool built = false;

            // When nothing changed since the last successful build, the cached text and parameters
            // are kept and the method reports success.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();

                // The joined text and the parameter list are rebuilt from scratch on every real
                // build.
                sqlText.Clear();
                parameters.Clear();

                // An empty list skips Validation and the child builds entirely.
                if (IsActive)
                {
                    // Validation throws on a malformed sequence before any child is asked to
                    // build, and Changed stays true.
                    Validation();

                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> item
                        in components)
                    {
                        // Each child builds in list order; the text it produces is read back below
                        // from its CommandData entry, which RegisterSql fills.
                        built = item.Key.SqlBuilder();
                        // The first failure stops the loop, so built stays false and nothing is
                        // registered with the container.
                        if (!built) break;
                    }

                    if (built)
                    {
                        // Joins the entries in list order, skipping null or empty text, so
                        // brackets, operators and conditions appear in the order they were added.
                        foreach (KeyedLinkedListNode<ISqlComponent, CommandData> item
                            in components)
                        {
                            if (!String.IsNullOrEmpty(item.Value.SqlText))
                            {
                                sqlText.Add(item.Value.SqlText);
                            }

                            // Parameters are gathered in the same order as the SQL pieces.
                            if (item.Value.Parameters != null)
                            {
                                parameters.AddRange(
                                    item.Value.Parameters);
                            }
                        }

                        // Wraps the whole predicate, for example "A OR B" becomes "(A OR B)", so
                        // it can be nested safely inside an outer expression.
                        if (UseCurveBracket)
                        {
                            sqlText.Insert(0, "(");
                            sqlText.Add(")");
                        }

                        // Without a container the result stays only in sqlText and parameters.
                        if (container != null)
                        {
                            container.RegisterSql(this,
                                sqlText.ToString());
                            container.RegisterParameter(this,
                                parameters.ToArray());
                        }
                    }
                }
                else
                {
                    // An inactive condition still registers the cleared text and empty parameter
                    // array with the container, and counts as built.
                    if (container != null)
                    {
                        container.RegisterSql(this,
                                sqlText.ToString());
                        container.RegisterParameter(this,
                            parameters.ToArray());
                    }
                    built = true;
                }
                // Changed is reset only when every child built, so a failed build is tried again
                // on the next call.
                if (built)
                {
                    Changed = false;
                }
            }
            else
            {
                // Nothing to rebuild, so the call succeeds with the existing result.
                built = true;
            }

            return built;
        }

        #endregion

        #endregion

        #region private method

        /// <summary>
        /// Cleans the sequence, recounts it from scratch into locals, then stores the locals in the
        /// fields. The result uses the same three rules as Validation, but returns false instead of
        /// throwing.
        /// </summary>
        internal virtual bool Parse()
        {
            // Locals are used because RemoveComponent changes the fields during the walk; the
            // fields are overwritten with these values at the end.
            int leftBracketCount = 0;
            int conditionCount = 0;
            int logicalOperatorCount = 0;

            // An empty list is never valid, so the method returns false without touching the
            // counters.
            if (components.Count > 0)
            {
                KeyedLinkedListNode<ISqlComponent, CommandData> node =
                    components.First;
                KeyedLinkedListNode<ISqlComponent, CommandData> nodeEx =
                    null;
                ISqlComponent componentEx = null;

                while (node != null)
                {
                    // nodeEx is the node before the current one; the rules below depend on the
                    // pair formed by the previous and current components.
                    nodeEx = node.Previous;

                    if (node.Key is CurveBracketComponent)
                    {
                        if (((CurveBracketComponent)node.Key).Bracket ==
                            CurveBracket.Open)
                        {
                            // Open brackets are always kept and counted.
                            leftBracketCount++;
                            node = node.Next;
                        }
                        else
                        {
                            // The close bracket is counted before deciding whether it survives.
                            leftBracketCount--;

                            // A close bracket with nothing before it is left in place; its -1
                            // depth makes the final check fail.
                            if (nodeEx == null)
                            {
                                node = node.Next;
                            }
                            else if (nodeEx.Key is CurveBracketComponent)
                            {
                                // "()" is an empty group: both brackets are removed, and their +1
                                // and -1 depth changes cancel out.
                                if (((CurveBracketComponent)nodeEx.Key).Bracket ==
                                    CurveBracket.Open)
                                {
                                    RemoveComponent(nodeEx.Key);
                                    // Advance past the close bracket before removing it, so the
                                    // walk does not continue from a removed node.
                                    componentEx = node.Key;
                                    node = node.Next;
                                    RemoveComponent(componentEx);
                                }
                                else
                                {
                                    node = node.Next;
                                }
                            }
                            else if (nodeEx.Key is LogicalOperatorComponent)
                            {
                                // "AND )" has a dangling operator: it is removed, and the local
                                // count it added when it was visited is taken back.
                                RemoveComponent(nodeEx.Key);
                                logicalOperatorCount--;
                                node = node.Next;
                            }
                            else
                            {
                                node = node.Next;
                            }
                        }
                    }
                    else if (node.Key is ICondition)
                    {
                        // Conditions are never removed during this walk; they are only counted.
                        conditionCount++;
                        node = node.Next;
                    }
                    else if (node.Key is LogicalOperatorComponent)
                    {
                        // An operator at the very start has no left operand, so it is removed
                        // without being counted.
                        if (nodeEx == null)
                        {
                            // Keep the operator, advance to the next node, then remove the kept
                            // operator.
                            componentEx = node.Key;
                            node = node.Next;
                            RemoveComponent(componentEx);
                        }
                        else if (nodeEx.Key is CurveBracketComponent)
                        {
                            // "( AND" also has no left operand, so the operator is dropped.
                            if (((CurveBracketComponent)nodeEx.Key).Bracket ==
                                CurveBracket.Open)
                            {
                                componentEx = node.Key;
                                node = node.Next;
                                RemoveComponent(componentEx);
                            }
                            else
                            {
                                // ") AND" is a valid join after a group, so it is kept and
                                // counted.
                                logicalOperatorCount++;
                                node = node.Next;
                            }
                        }
                        else if (nodeEx.Key is LogicalOperatorComponent)
                        {
                            // For "AND OR", the earlier operator is removed and the current one
                            // kept. The decrement and increment leave the local count unchanged:
                            // the removed operator was counted, and this one replaces it.
                            RemoveComponent(nodeEx.Key);
                            logicalOperatorCount--;
                            logicalOperatorCount++;
                            node = node.Next;
                        }
                        else
                        {
                            // An operator after a condition is the normal case; it is kept and
                            // counted.
                            logicalOperatorCount++;
                            node = node.Next;
                        }
                    }

                    // The walk also stops when the advanced node is the list's current first node.
                    if (node == components.First) break;
                }
                // The recounted values replace whatever RemoveComponent left in the fields during
                // the walk.
                this.conditionCount = conditionCount;
                this.leftBracketCount = leftBracketCount;
                this.logicalOperatorCount = logicalOperatorCount;

                // For example, "AND (A OR B) OR" cleans to "(A OR B)": conditions 2, operators 1,
                // depth 0, so the result is true.
                return (this.conditionCount > 0 && this.leftBracketCount == 0 &&
                    this.conditionCount - this.logicalOperatorCount == 1);
            }

            // Reached only when the list is empty.
            return false;
        }

        /// <summary>
        /// 开左圆括号。
        /// </summary>
        void IComplexCondition.OpenCurveBracket()
        {
            // Explicit interface members forward to the public fluent methods and discard the
            // returned instance.
            OpenCurveBracket();
        }

        /// <summary>
        /// 闭右圆括号。
        /// </summary>
        void IComplexCondition.CloseCurveBracket()
        {
            CloseCurveBracket();
        }

        /// <summary>
        /// 添加逻辑运算符“AND”。
        /// </summary>
        void IComplexCondition.And()
        {
            And();
        }

        /// <summary>
        /// 添加逻辑运算符“OR”。
        /// </summary>
        void IComplexCondition.Or()
        {
            Or();
        }

        /// <summary>
        /// 添加单一条件对象。
        /// </summary>
        /// <param name="condition">要添加的单一条件对象。</param>
        void IComplexCondition.Add(ICondition condition)
        {
            // The condition goes straight to AddComponent, so the same ordering rules and counters
            // apply as for the fluent methods.
            AddComponent(condition);
        }

        /// <summary>
        /// 移除单一条件对象。
        /// </summary>
        /// <param name="condition">要移除的单一条件对象。</param>
        /// <returns>被成功移除，则为 true，否则为 false。</returns>
        bool IComplexCondition.Remove(ICondition condition)
        {
            // Returns false when the condition is not in this list.
            return RemoveComponent(condition);
        }

        /// <summary>
        /// 清除条件对象中包含的所有组件。
        /// </summary>
        void IComplexCondition.Clear()
        {
            // Uses the class's own Clear, which also resets the three counters.
            Clear();
        }

        #endregion
    }
}
