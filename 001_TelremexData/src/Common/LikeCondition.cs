/*
 * Models a SQL LIKE condition as an ordered list of components held by the condition itself: a
 * left operand, the LIKE operator and a right operand. Setting an operand stores the raw value and
 * drops the old component for that side. It then either adds the value directly, when it is
 * already an ISqlComponent, or asks the subclass to build a component, and finally moves that
 * component into place. AddComponent and ArrangeRightComponent keep the order left, operator,
 * right even when pieces arrive out of order. RemoveComponent clears the matching field so later
 * placement decisions see the current state.
 */
namespace Telremex.Data.Common
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// 表示一个LIKE条件。
    /// </summary>
    public abstract class LikeCondition : Condition
    {
        /// <summary>
        /// 操作符组件。
        /// </summary>
        internal ISqlComponent operatorComponent;

        /// <summary>
        /// 左操作数组件。
        /// </summary>
        internal ISqlComponent leftComponent;

        /// <summary>
        /// 右操作数组件。
        /// </summary>
        internal ISqlComponent rightComponent;

        /// <summary>
        /// 左操作数。
        /// </summary>
        internal object leftValue;

        /// <summary>
        /// 右操作数。
        /// </summary>
        internal object rightValue;

        /// <summary>
        /// 初始化LikeCondition类的新实例。
        /// </summary>
        /// <param name="container">LikeCondition实例的组件容器。</param>
        public LikeCondition(ISqlContainer container) : base("LIKE", container)
        {
        }

        /// <summary>
        /// 获取或设置左操作数。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public object LeftOperand
        {
            get
            {
                return GetLeftOperand();
            }
            set
            {
                SetLeftOperand(value);
            }
        }

        /// <summary>
        /// 获取或设置右操作数。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public object RightOperand
        {
            get
            {
                return GetRightOperand();
            }
            set
            {
                SetRightOperand(value);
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
                object op = GetOperator();
                // A missing operator reads as an empty string rather than null.
                return op != null ? op.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// 获取操作数数组。
        /// </summary>
        /// <returns>数组的第一个元素为左操作数、第二个元素为右操作数。</returns>
        protected override object[] GetOperands()
        {
            // The order is fixed, with index 0 the left operand and index 1 the right; either slot
            // is null if its operand was never set.
            object[] operands = new object[2];
            operands[0] = GetLeftOperand();
            operands[1] = GetRightOperand();
            return operands;
        }

        /// <summary>
        /// 获取左操作数。
        /// </summary>
        /// <returns>返回左操作数。</returns>
        protected virtual object GetLeftOperand()
        {
            return leftValue;
        }

        /// <summary>
        /// 获取右操作数。
        /// </summary>
        /// <returns>返回右操作数。</returns>
        protected virtual object GetRightOperand()
        {
            return rightValue;
        }

        /// <summary>
        /// 设置左操作数。
        /// </summary>
        /// <param name="value">左操作数。</param>
        protected virtual void SetLeftOperand(object value)
        {
            // This compares references, so assigning the same instance does nothing, but a
            // separately boxed equal value, such as a new boxed 5, counts as a change and rebuilds
            // the component. Null is rejected only after this check, so setting null while the
            // field is still null returns silently.
            if (leftValue != value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                leftValue = value;
                // The RemoveComponent override also nulls leftComponent, so the old piece leaves
                // both the container and the field.
                if (leftComponent != null)
                {
                    RemoveComponent(leftComponent);
                }
                // Ready-made components are added as they are; any other value is turned into a
                // component by the subclass through CreateLeftComponent.
                if (value is ISqlComponent)
                {
                    leftComponent = value as ISqlComponent;
                    AddComponent(leftComponent);
                }
                else
                {
                    leftComponent = CreateLeftComponent(value);
                }
                // The left operand always goes first, in front of the operator.
                if (leftComponent != null)
                {
                    MoveFirst(leftComponent);
                }
            }
        }

        /// <summary>
        /// 设置右操作数。
        /// </summary>
        /// <param name="value">右操作数。</param>
        protected virtual void SetRightOperand(object value)
        {
            // Uses the same reference check and late null check as SetLeftOperand.
            if (rightValue != value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                rightValue = value;
                if (rightComponent != null)
                {
                    RemoveComponent(rightComponent);
                }
                if (value is ISqlComponent)
                {
                    rightComponent = value as ISqlComponent;
                    AddComponent(rightComponent);
                }
                else
                {
                    rightComponent = CreateRightComponent(value);
                }
                // Only a non-null component is positioned; if CreateRightComponent returns null,
                // rightValue still holds the value but no component represents it.
                if (rightComponent != null)
                {
                    ArrangeRightComponent();
                }
            }
        }

        /// <summary>
        /// 创建左操作数组件。
        /// </summary>
        /// <param name="value">对象。</param>
        /// <returns>创建好的左操作数组件。</returns>
        protected abstract ISqlComponent CreateLeftComponent(object value);

        /// <summary>
        /// 创建右操作数组件。
        /// </summary>
        /// <param name="value">对象。</param>
        /// <returns>创建好的右操作数组件。</returns>
        protected abstract ISqlComponent CreateRightComponent(object value);

        /// <summary>
        /// 添加组件。
        /// </summary>
        /// <param name="component">要添加的组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only SqlComponent instances are treated as operator candidates and must carry the
            // exact text LIKE; any other ISqlComponent goes to the base container unchanged.
            if (component is SqlComponent)
            {
                SqlComponent likeComponent = component as SqlComponent;
                if (likeComponent.SqlText == "LIKE")
                {
                    // Re-adding the current operator reinserts it only when it is not already
                    // sited in this container, so it is not listed twice.
                    if (operatorComponent == component)
                    {
                        if (operatorComponent.Site == null || operatorComponent.Site.Container != this)
                        {
                            if (leftComponent == null)
                            {
                                InsertFirst(operatorComponent);
                            }
                            else
                            {
                                InsertAfter(leftComponent, operatorComponent);
                            }
                        }
                    }
                    else
                    {
                        // A second, different LIKE component is refused while one is already held.
                        if (operatorComponent != null)
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                        operatorComponent = component;
                        // The operator goes directly after the left operand when there is one,
                        // otherwise at the front, which keeps the left operand ahead of LIKE.
                        if (leftComponent == null)
                        {
                            InsertFirst(operatorComponent);
                        }
                        else
                        {
                            InsertAfter(leftComponent, operatorComponent);
                        }
                    }
                }
                else
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("component", "SqlText", component, "LIKE");
                }
            }
            else
            {
                base.AddComponent(component);
            }
        }

        /// <summary>
        /// 移除组件。
        /// </summary>
        /// <param name="component">要移除的组件。</param>
        /// <returns>返回一个值，指示要移除的组件是否已被移除。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // The operator component cannot be taken out of the condition; ExceptionHelper reports
            // the attempt.
            if (component is SqlComponent && component == operatorComponent)
            {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            }
            // Fields are cleared only when the base actually removed the component, which keeps
            // them in step with the container's contents.
            if (base.RemoveComponent(component))
            {
                if (component == leftComponent)
                {
                    leftComponent = null;
                }
                else if (component == rightComponent)
                {
                    rightComponent = null;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建操作符组件。
        /// </summary>
        /// <param name="op">操作符。</param>
        /// <returns>创建好的操作符组件。</returns>
        protected override ISqlComponent CreateOperatorComponent(object op)
        {
            // Wraps the operator's text in a new SqlComponent, created with this condition as its
            // first argument.
            return new SqlComponent(this, op.ToString());
        }

        /// <summary>
        /// 判断操作符是否有效。
        /// </summary>
        /// <param name="op">操作符。</param>
        /// <returns>返回一个值，指示操作符是否有效。</returns>
        protected override bool IsValidOperator(object op)
        {
            // The check ignores case, so "like" passes because "like".ToUpper() gives "LIKE"; a
            // null operator is invalid.
            return op != null && op.ToString().ToUpper().Equals("LIKE");
        }

        /// <summary>
        /// 调整右操作数组件的位置，使其位于操作符组件之后。
        /// </summary>
        internal void ArrangeRightComponent()
        {
            // There are three cases. With no operator yet, the right operand goes after the left
            // one, or first if there is no left one. Otherwise it goes directly after the
            // operator. For example, [left, LIKE] plus a new right operand gives [left, LIKE,
            // right]. With only [left] present it gives [left, right], and a LIKE added later
            // lands between them through InsertAfter(left).
            if (operatorComponent == null)
            {
                if (leftComponent == null)
                {
                    MoveFirst(rightComponent);
                }
                else
                {
                    MoveAfter(leftComponent, rightComponent);
                }
            }
            else
            {
                MoveAfter(operatorComponent, rightComponent);
            }
        }
    }
}
