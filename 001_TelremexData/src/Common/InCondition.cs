/*
 * Builds an SQL IN predicate as an ordered run of components: the left operand, the "IN" operator,
 * then the value list as one bracketed, comma-joined container. The left operand is kept twice, as
 * the raw value and as the component built from it, while the values live in
 * RightOperandCollection, and every change to that collection rebuilds the bracketed container
 * from scratch. The AddComponent and RemoveComponent overrides hold the order: the operator sits
 * after the left component, other components go before it, and the value container stays last.
 * Subclasses decide how non-component values become components through CreateLeftComponent and
 * CreateRightComponent.
 */
namespace Telremex.Data.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// 表示一个IN条件。
    /// </summary>
    public abstract class InCondition : Condition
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
        /// 左操作数。
        /// </summary>
        internal object leftValue;

        /// <summary>
        /// 值列表组件，以逗号连接并加圆括号。
        /// </summary>
        internal SqlContainer rightContainer;

        /// <summary>
        /// 值列表。
        /// </summary>
        private RightOperandCollection rightOperands;

        /// <summary>
        /// 初始化InCondition类的新实例。
        /// </summary>
        /// <param name="container">InCondition实例的组件容器。</param>
        public InCondition(ISqlContainer container) : base("IN", container)
        {
            // The collection keeps a back-reference to this instance so that each of its changes
            // can call RebuildRightComponents.
            rightOperands = new RightOperandCollection(this);
        }

        /// <summary>
        /// 获取或设置左操作数。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public object LeftOperand
        {
            get
            {
                // Goes through the virtual getter, so a subclass that overrides GetLeftOperand
                // changes what this property returns.
                return GetLeftOperand();
            }
            set
            {
                SetLeftOperand(value);
            }
        }

        /// <summary>
        /// 获取值列表。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public RightOperandCollection RightOperands
        {
            get
            {
                return rightOperands;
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
        /// <returns>数组的第一个元素为左操作数，其后为值列表。</returns>
        protected override object[] GetOperands()
        {
            // Operands come back as raw values, not components, with the left operand first and
            // the values in insertion order. For example, left "Id" and values 1 and 2 give ["Id",
            // 1, 2], and the first element is null while no left operand has been set.
            List<object> operands = new List<object>();
            operands.Add(GetLeftOperand());
            operands.AddRange(rightOperands.values);
            return operands.ToArray();
        }

        /// <summary>
        /// 获取左操作数。
        /// </summary>
        protected virtual object GetLeftOperand()
        {
            return leftValue;
        }

        /// <summary>
        /// 设置左操作数。
        /// </summary>
        /// <param name="value">左操作数。</param>
        protected virtual void SetLeftOperand(object value)
        {
            // This compares references, so assigning the same instance again does nothing. A newly
            // boxed value type always counts as different, so its component is rebuilt.
            if (leftValue != value)
            {
                // Null is rejected only when it differs from the current value. Because leftValue
                // starts as null, assigning null to a fresh instance passes the check above and
                // returns silently.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                leftValue = value;
                if (leftComponent != null)
                {
                    // The RemoveComponent override also resets leftComponent to null when the
                    // removal succeeds.
                    RemoveComponent(leftComponent);
                }
                if (value is ISqlComponent)
                {
                    // The field is set before AddComponent runs, so the override's branch for
                    // non-operator components moves this component in front of the operator.
                    leftComponent = value as ISqlComponent;
                    AddComponent(leftComponent);
                }
                else
                {
                    leftComponent = CreateLeftComponent(value);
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
        /// 在值列表容器中创建一个值组件。
        /// </summary>
        /// <param name="container">值列表容器。</param>
        /// <param name="value">对象。</param>
        /// <returns>创建好的值组件。</returns>
        protected abstract ISqlComponent CreateRightComponent(ISqlContainer container, object value);

        /// <summary>
        /// 添加组件。操作符组件位于左操作数之后，值列表位于最后。
        /// </summary>
        /// <param name="component">要添加的组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only a SqlComponent whose text is exactly "IN" is treated as the operator. Every
            // other component takes the else branch.
            if (component is SqlComponent && ((SqlComponent)component).SqlText == "IN")
            {
                // Adding the same operator instance again is allowed and only repositions it. A
                // second, different "IN" component throws an ArgumentException.
                if (operatorComponent != null && operatorComponent != component)
                {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
                operatorComponent = component;
                // Skipping the add when the component is already held keeps a repeat call from
                // inserting a duplicate.
                if (!ContainsComponent(component))
                {
                    base.AddComponent(component);
                }
                // With no left operand the operator goes first. Once there is one, the operator
                // moves directly after it, so the order stays left, IN, values.
                if (leftComponent == null)
                {
                    MoveFirst(operatorComponent);
                }
                else
                {
                    MoveAfter(leftComponent, operatorComponent);
                }
            }
            else
            {
                base.AddComponent(component);
                // Any other component, such as a newly added left operand, is moved in front of
                // the operator. The value container is excluded so that it stays after the
                // operator.
                if (component != rightContainer && operatorComponent != null)
                {
                    MoveBefore(operatorComponent, component);
                }
            }
        }

        /// <summary>
        /// 移除组件。操作符组件不能移除。
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // The operator is a fixed part of the condition, and trying to remove it throws an
            // ArgumentException.
            if (component != null && component == operatorComponent)
            {
                ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
            }
            // The tracking fields are cleared only when the base container actually held and
            // removed the component.
            if (base.RemoveComponent(component))
            {
                if (component == leftComponent)
                {
                    leftComponent = null;
                }
                else if (component == rightContainer)
                {
                    rightContainer = null;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建操作符组件。
        /// </summary>
        protected override ISqlComponent CreateOperatorComponent(object op)
        {
            // The operator text is the operand's ToString() unchanged.
            return new SqlComponent(this, op.ToString());
        }

        /// <summary>
        /// 判断操作符是否有效。
        /// </summary>
        protected override bool IsValidOperator(object op)
        {
            // The check ignores case, so "in" and "In" pass as well.
            return op != null && op.ToString().ToUpper().Equals("IN");
        }

        /// <summary>
        /// 按值列表重建值列表组件。
        /// </summary>
        internal void RebuildRightComponents()
        {
            // The old container is dropped as a whole. Each change therefore rebuilds one
            // component per value, and after Add(1) then Add(2) the new container holds two value
            // components.
            if (rightContainer != null)
            {
                RemoveComponent(rightContainer);
            }
            // An empty list leaves no container at all, so no empty "()" is emitted.
            if (rightOperands.values.Count > 0)
            {
                rightContainer = new SqlContainer();
                // CurveBracket wraps the value list in parentheses, as the field comment above
                // describes.
                rightContainer.Settings.CurveBracket = true;
                // This calls the base method directly and bypasses this class's AddComponent
                // override, so the container is appended at the end after the operator.
                base.AddComponent(rightContainer);
                foreach (object value in rightOperands.values)
                {
                    // Values that are already components go into the container as they are. Any
                    // other value, null included, is handed to the subclass together with the
                    // container.
                    if (value is ISqlComponent)
                    {
                        ((ISqlContainer)rightContainer).Add((ISqlComponent)value);
                    }
                    else
                    {
                        CreateRightComponent(rightContainer, value);
                    }
                }
            }
            // The condition is marked changed even when the list is now empty.
            Changed = true;
        }

        /// <summary>
        /// IN 条件的值列表。
        /// </summary>
        public sealed class RightOperandCollection : IEnumerable<object>
        {
            private readonly InCondition owner;
            /// <summary>
            /// The list is internal so the owning condition can read it directly in GetOperands and
            /// RebuildRightComponents.
            /// </summary>
            internal readonly List<object> values = new List<object>();

            internal RightOperandCollection(InCondition owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// 获取值的个数。
            /// </summary>
            public int Count
            {
                get { return values.Count; }
            }

            /// <summary>
            /// 获取指定位置的值。
            /// </summary>
            public object this[int index]
            {
                get { return values[index]; }
            }

            /// <summary>
            /// 添加一个值。
            /// </summary>
            public void Add(object value)
            {
                // Duplicates and null are accepted as they are. The rebuild runs on every single
                // Add.
                values.Add(value);
                owner.RebuildRightComponents();
            }

            /// <summary>
            /// 添加一组值。
            /// </summary>
            public void AddRange(params object[] items)
            {
                // A null array adds nothing but still triggers a rebuild.
                if (items != null)
                {
                    values.AddRange(items);
                }
                owner.RebuildRightComponents();
            }

            /// <summary>
            /// 移除一个值。
            /// </summary>
            public bool Remove(object value)
            {
                // List.Remove drops only the first element that matches by Equals. No rebuild
                // happens when nothing was found.
                bool removed = values.Remove(value);
                if (removed)
                {
                    owner.RebuildRightComponents();
                }
                return removed;
            }

            /// <summary>
            /// 清除所有值。
            /// </summary>
            public void Clear()
            {
                // After Clear, the rebuild removes the bracketed container altogether.
                values.Clear();
                owner.RebuildRightComponents();
            }

            /// <summary>
            /// 返回循环访问值列表的枚举器。
            /// </summary>
            public IEnumerator<object> GetEnumerator()
            {
                // This is the list's own enumerator, so calling Add, Remove or Clear while
                // enumerating makes the next MoveNext throw an InvalidOperationException.
                return values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return values.GetEnumerator();
            }
        }
    }
}
