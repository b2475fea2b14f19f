/*
 * Models an SQL "left BETWEEN min AND max" condition as an ordered list of components kept by the
 * base Condition. Setting LeftOperand, MinValue or MaxValue stores the raw value, removes the old
 * component, then either adopts a passed-in ISqlComponent or asks the subclass to build one, and
 * finally moves it into its slot. AddComponent places the BETWEEN and AND keyword components next
 * to whichever neighbours already exist, and the two Arrange methods do the same for the min and
 * max components. This keeps the sequence left, BETWEEN, min, AND, max in whatever order the parts
 * arrive. Once added, the two keyword components cannot be removed.
 */
using System;
using System.ComponentModel;

namespace Telremex.Data.Common
{
    /// <summary>
    /// 表示一个区间条件。
    /// </summary>
    public abstract class BetweenCondition : Condition
    {
        #region 字段

        /// <summary>
        /// These five fields track the slots of the sequence left, BETWEEN, min, AND, max. The
        /// positioning code reads them to find a neighbour to insert after, and a null field means
        /// that slot is currently empty.
        /// </summary>
        internal ISqlComponent leftComponent = null;
        internal ISqlComponent betweenComponent = null;
        internal ISqlComponent minComponent = null;
        internal ISqlComponent andComponent = null;
        internal ISqlComponent maxComponent = null;
        /// <summary>
        /// These hold the raw operand values as last set, kept apart from their components. The
        /// getters therefore return exactly what the caller passed, whether a plain value or an
        /// ISqlComponent.
        /// </summary>
        internal object leftOperand = null;
        internal object minValue = null;
        internal object maxValue = null;

        #endregion

        #region 方法

        /// <summary>
        /// 创建左测组件
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract ISqlComponent CreateLeftComponent(object value);

        /// <summary>
        /// 创建最小值组件。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract ISqlComponent CreateMinComponent(object value);

        /// <summary>
        /// 创建最大值组件。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract ISqlComponent CreateMaxComponent(object value);

        #endregion

        #region 属性

        /// <summary>
        /// 获取或设置左侧操作数。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public object LeftOperand
        {
            get
            {
                // Goes through the virtual getter, so a subclass that overrides GetLeftOperand
                // changes what this property reports.
                return GetLeftOperand();
            }
            set
            {
                // The virtual setter rejects null and rebuilds the left component; MinValue and
                // MaxValue follow the same pattern.
                SetLeftOperand(value);
            }
        }

        /// <summary>
        /// 获取或设置区间最小值。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public object MinValue
        {
            get
            {
                return GetMinValue();
            }
            set
            {
                SetMinValue(value);
            }
        }

        /// <summary>
        /// 获取或设置区间最大值。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public object MaxValue
        {
            get
            {
                return GetMaxValue();
            }
            set
            {
                SetMaxValue(value);
            }
        }

        /// <summary>
        /// 获取操作符。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Operator
        {
            get
            {
                // GetOperator comes from the base class; a null result is reported as an empty
                // string rather than null.
                object op = GetOperator();
                if (op != null)
                {
                    return op.ToString();
                }
                return string.Empty;
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化类的新实例。
        /// </summary>
        /// <param name="container"></param>
        public BetweenCondition(ISqlContainer container)
            : base("BETWEEN", container)
        {
            // The AND keyword is created during construction, so it exists before any min or max
            // is set, while the base constructor receives "BETWEEN" as the operator.
            CreateAndComponent();
        }

        #endregion

        #region 方法

        #region 公共方法

        #region 操作符与操作数处理方法

        /// <summary>
        /// 获取操作数集合。
        /// </summary>
        /// <returns></returns>
        protected override object[] GetOperands()
        {
            // The order matches the SQL text: left operand, then minimum, then maximum.
            return new object[] { GetLeftOperand(), GetMinValue(), GetMaxValue() };
        }

        #region 左侧操作数处理方法

        /// <summary>
        /// 获取左侧操作数。
        /// </summary>
        /// <returns></returns>
        protected virtual object GetLeftOperand()
        {
            return leftOperand;
        }

        #endregion

        #region 区间最小值处理方法

        /// <summary>
        /// 获取区间最小值。
        /// </summary>
        /// <returns></returns>
        protected virtual object GetMinValue()
        {
            return minValue;
        }

        #endregion

        #region 区间最大值处理方法

        /// <summary>
        /// 获取区间最大值。
        /// </summary>
        /// <returns></returns>
        protected virtual object GetMaxValue()
        {
            return maxValue;
        }

        #endregion

        #endregion

        #region 组件引用处理方法

        #region 左侧操作数处理方法

        /// <summary>
        /// 在区间条件中设置左侧操作数。
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetLeftOperand(object value)
        {
            // Both sides are object, so this is reference equality. Passing the same instance
            // again does nothing, but two separately boxed 5s count as different and rebuild the
            // component.
            if (leftOperand != value)
            {
                if (value == null)
                {
                    ExceptionHelper.ThrowArgumentNull("value");
                }

                // The value is stored before the old component is touched, so GetLeftOperand
                // already reports the new value while the component is being replaced.
                leftOperand = value;

                // Removal goes through the override, which clears leftComponent once the base list
                // has dropped it.
                if (leftComponent != null)
                {
                    RemoveComponent(leftComponent);
                }

                // An ISqlComponent passed directly becomes the component itself. A SqlComponent
                // here is judged by AddComponent, which accepts only the texts BETWEEN or AND.
                if (value is ISqlComponent)
                {
                    leftComponent = (ISqlComponent)value;
                    AddComponent(leftComponent);
                }
                else
                {
                    // The result is not passed to AddComponent here; how it joins the container is
                    // up to the subclass's factory.
                    leftComponent = CreateLeftComponent(value);
                }
                // The left operand always goes first, in front of BETWEEN.
                if (leftComponent != null)
                {
                    MoveFirst(leftComponent);
                }
            }
        }

        #endregion

        #region 区间最小值处理方法

        /// <summary>
        /// 在区间条件中设置区间最小值。
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetMinValue(object value)
        {
            if (minValue != value)
            {
                if (value == null)
                {
                    ExceptionHelper.ThrowArgumentNull("value");
                }

                // Same sequence as the left operand: store the value, drop the old component, then
                // adopt or create the new one.
                minValue = value;

                if (minComponent != null)
                {
                    RemoveComponent(minComponent);
                }

                if (value is ISqlComponent)
                {
                    minComponent = (ISqlComponent)value;
                    AddComponent(minComponent);
                }
                else
                {
                    // Creating a plain value component is left to the subclass;
                    // ArrangeMinComponent below places the result after BETWEEN.
                    minComponent = CreateMinComponent(value);
                }
                // A null from CreateMinComponent leaves the slot empty and skips arranging.
                if (minComponent != null)
                {
                    ArrangeMinComponent();
                }
            }
        }

        #endregion

        #region 区间最大值处理方法

        /// <summary>
        /// 在区间条件中设置区间最大值。
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetMaxValue(object value)
        {
            if (maxValue != value)
            {
                if (value == null)
                {
                    ExceptionHelper.ThrowArgumentNull("value");
                }

                // Mirrors SetMinValue, except that the component is anchored after AND.
                maxValue = value;

                if (maxComponent != null)
                {
                    RemoveComponent(maxComponent);
                }

                if (value is ISqlComponent)
                {
                    maxComponent = (ISqlComponent)value;
                    AddComponent(maxComponent);
                }
                else
                {
                    // As with the minimum, ArrangeMaxComponent below places the created component
                    // after AND.
                    maxComponent = CreateMaxComponent(value);
                }
                if (maxComponent != null)
                {
                    ArrangeMaxComponent();
                }
            }
        }

        #endregion

        #region 添加与删除组件

        /// <summary>
        /// 添加组件。
        /// </summary>
        /// <param name="component"></param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only SqlComponent instances are treated as keyword components; any other
            // ISqlComponent goes to the base list unchanged.
            if (component is SqlComponent)
            {
                SqlComponent sqlComponent = component as SqlComponent;

                if (sqlComponent.SqlText == "BETWEEN")
                {
                    // When the same BETWEEN component comes back, it is re-inserted only if it has
                    // no site or is sited in another container. If it already sits in this one,
                    // nothing moves.
                    if (betweenComponent == component)
                    {
                        if (betweenComponent.Site == null ||
                            betweenComponent.Site.Container != this)
                        {
                            if (leftComponent == null)
                            {
                                InsertFirst(betweenComponent);
                                return;
                            }

                            InsertAfter(leftComponent, betweenComponent);
                            return;
                        }
                    }
                    else
                    {
                        // A second, different BETWEEN component is refused.
                        if (betweenComponent != null)
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }

                        betweenComponent = component;

                        // BETWEEN goes right after the left operand, or first if there is none
                        // yet. For example, with only the left operand present the list becomes
                        // left, BETWEEN.
                        if (leftComponent == null)
                        {
                            InsertFirst(betweenComponent);
                            return;
                        }

                        InsertAfter(leftComponent, betweenComponent);
                    }

                    return;
                }
                else if (sqlComponent.SqlText == "AND")
                {
                    if (andComponent == component)
                    {
                        if (andComponent.Site == null ||
                            andComponent.Site.Container != this)
                        {
                            // AND goes after min, else after BETWEEN, else after left, else first.
                            // With left and BETWEEN but no min, the list becomes left, BETWEEN,
                            // AND; a min set later is moved after BETWEEN and so lands before AND.
                            if (minComponent == null)
                            {
                                if (betweenComponent == null)
                                {
                                    if (leftComponent == null)
                                    {
                                        InsertFirst(andComponent);
                                        return;
                                    }

                                    InsertAfter(leftComponent, andComponent);
                                    return;
                                }

                                InsertAfter(betweenComponent, andComponent);
                                return;
                            }

                            InsertAfter(minComponent, andComponent);
                            return;
                        }
                    }
                    else
                    {
                        if (andComponent != null)
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }

                        // The field is set before insertion, so the Arrange methods see the AND
                        // slot as filled from this point on.
                        andComponent = component;

                        if (minComponent == null)
                        {
                            if (betweenComponent == null)
                            {
                                if (leftComponent == null)
                                {
                                    InsertFirst(andComponent);
                                    return;
                                }

                                InsertAfter(leftComponent, andComponent);
                                return;
                            }

                            InsertAfter(betweenComponent, andComponent);
                            return;
                        }

                        InsertAfter(minComponent, andComponent);
                    }

                    return;
                }
                else
                {
                    // Any other SqlText is reported as an invalid value, with the two accepted
                    // texts listed.
                    ExceptionHelper.ThrowInvalidPropertyValue("component", "SqlText", component, new object[] { "BETWEEN", "AND" });
                    return;
                }
            }
            else
            {
                // Non-keyword components are appended by the base without being positioned here;
                // the setters move them into place afterwards.
                base.AddComponent(component);
            }
        }

        /// <summary>
        /// 删除组件。
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            if (component is SqlComponent)
            {
                if (component == betweenComponent ||
                    component == andComponent)
                {
                    // The keywords are fixed parts of the condition: only the operand components
                    // can be swapped out.
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
            }

            // The slot fields are cleared only after the base actually removes the component. A
            // component not in the container leaves them unchanged and yields false.
            if (base.RemoveComponent(component))
            {
                if (component == leftComponent)
                {
                    leftComponent = null;
                }
                else if (component == minComponent)
                {
                    minComponent = null;
                }
                else if (component == maxComponent)
                {
                    maxComponent = null;
                }

                return true;
            }

            return false;
        }

        #endregion

        #region 操作符处理方法

        /// <summary>
        /// 创建操作符组件。
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        protected override ISqlComponent CreateOperatorComponent(object op)
        {
            // The operator's ToString() becomes the SQL text of the keyword component.
            return new SqlComponent(this, op.ToString());
        }

        /// <summary>
        /// 检查指定的操作符是否为本类型所支持。
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        protected override bool IsValidOperator(object op)
        {
            // Matching is case-insensitive through ToUpper: "between" passes, while "IN" and null
            // fail.
            return op != null && op.ToString().ToUpper().Equals("BETWEEN");
        }

        #endregion

        #endregion

        #endregion

        #region 保护方法

        /// <summary>
        /// 创建逻辑操作组件。
        /// </summary>
        protected virtual void CreateAndComponent()
        {
            // The new instance is not stored here. The andComponent field is assigned only when
            // AddComponent receives a SqlComponent with text AND.
            new SqlComponent(this, "AND");
        }

        #endregion

        #region 私有方法

        #region 组件位置调整方法

        /// <summary>
        /// 调整区间最小值组件的位置。
        /// </summary>
        internal void ArrangeMinComponent()
        {
            // The minimum belongs right after BETWEEN. Without BETWEEN it falls back to after the
            // left operand, then to first. For example, with only left present the list becomes
            // left, min.
            if (betweenComponent == null)
            {
                if (leftComponent == null)
                {
                    MoveFirst(minComponent);
                    return;
                }

                MoveAfter(leftComponent, minComponent);
                return;
            }

            MoveAfter(betweenComponent, minComponent);
        }

        /// <summary>
        /// 调整区间最大值组件的位置。
        /// </summary>
        internal void ArrangeMaxComponent()
        {
            // The maximum goes after the nearest slot that exists, tried in the order AND, min,
            // BETWEEN, left, and otherwise first. For example, if AND is missing but min is
            // present, the list ends with min, max.
            if (andComponent == null)
            {
                if (minComponent == null)
                {
                    if (betweenComponent == null)
                    {
                        if (leftComponent == null)
                        {
                            MoveFirst(maxComponent);
                            return;
                        }

                        MoveAfter(leftComponent, maxComponent);
                        return;
                    }

                    MoveAfter(betweenComponent, maxComponent);
                    return;
                }

                MoveAfter(minComponent, maxComponent);
                return;
            }

            MoveAfter(andComponent, maxComponent);
        }

        #endregion

        #endregion

        #endregion
    }
}
