using System;
using System.ComponentModel;
namespace Telremex.Data.Common
{
	/// <summary>
	/// Specifies a comparison condition.
	/// </summary>
	public abstract class ComparisonCondition : Condition
	{
		#region Fields

		internal ISqlComponent operatorComponent;
		internal ISqlComponent leftOperandComponent;
		internal ISqlComponent rightOperandComponent;
		internal object leftOperand;
		internal object rightOperand;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ComparisonCondition class
		/// </summary>
		/// <param name="op">Specifies the comparison operator for the comparison condition.</param>
		/// <param name="container">Specifies the SQL statement that contains the comparison condition.</param>
		public ComparisonCondition(ComparisonOperator op, ISqlContainer container)
			:base(op, container)
		{
		}
		#endregion


		#region public Operator, LeftOperand and RightOperand Properties
		
		/// <summary>
		/// Gets or sets the comparison operator for the comparison condition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ComparisonOperator Operator
		{
			get
            {     
                return (ComparisonOperator)GetOperator();
            }

			set
            {
                SetOperator(value);
			}
		}


		/// <summary>
		/// Gets or sets a left operand of the comparison condition.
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
		/// Gets or sets a right operand of the comparison condition.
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
        #endregion

        #region protected Methods

        /// <summary>
        /// Gets an array that contains operands of the condition.
        /// </summary>
        /// <returns>An array that contains operands of the condition.</returns>
        protected override object[] GetOperands()
        {
            // Operands are returned in statement order, left first.
            return new object[]{LeftOperand, RightOperand};
        }

        /// <summary>
        /// Gets the left operand of the condition.
        /// </summary>
        /// <returns>The left operand of the condition.</returns>
		protected virtual object GetLeftOperand()
		{
            return this.leftOperand;
        }

        /// <summary>
        /// Gets the right operand of the condition.
        /// </summary>
        /// <returns>The right operand of the condition.</returns>
        protected virtual object GetRightOperand()
        {
            return this.rightOperand;
        }

        /// <summary>
        /// Sets the left operand of the condition.
        /// </summary>
        /// <param name="value">SQL component to set as a left operand.</param>
        protected virtual void SetLeftOperand(object value)
        {
            // This is a reference comparison, so assigning the same instance again is a no-op and
            // does not remove or re-add the component.
            if (this.leftOperand != value)
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                // The raw value is kept separately from its component, so the getter returns
                // exactly what was assigned, even when that value was wrapped.
                this.leftOperand = value;

                // The old component is detached first so the condition never holds two left
                // operand components.
                if (this.leftOperandComponent != null)
                {
                    RemoveComponent(this.leftOperandComponent);
                }

                // A value that is already an SQL component is used as is and added directly. Any
                // other value is wrapped by the subclass factory, and the result is stored without
                // calling AddComponent here.
                if (value is ISqlComponent)
                {
                    this.leftOperandComponent = value as ISqlComponent;
                    AddComponent(this.leftOperandComponent);
                }
                else
                {
                    this.leftOperandComponent = CreateLeftComponent(value);
                }
                // The left operand always goes first, in front of the operator created by the
                // constructor.
                if (this.leftOperandComponent != null)
                {
                    MoveFirst(this.leftOperandComponent);
                }
            }
        }

        /// <summary>
        /// Sets the right operand of the condition.
        /// </summary>
        /// <param name="value">SQL component to set as a right operand.</param>
        protected virtual void SetRightOperand(object value)
        {
            // Same rules as SetLeftOperand, applied to the right operand.
            if (this.rightOperand != value)
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                this.rightOperand = value;

                if (this.rightOperandComponent != null)
                {
                    RemoveComponent(this.rightOperandComponent);
                }

                if (value is ISqlComponent)
                {
                    this.rightOperandComponent = value as ISqlComponent;
                    AddComponent(this.rightOperandComponent);
                }
                else
                {
                    this.rightOperandComponent = CreateRightComponent(value);
                }
                if (this.rightOperandComponent != null)
                {
                    Initialize();
                }
            }
        }

		
		/// <summary>
		/// Adds the SQL component to the container of the SQL component.
		/// </summary>
		/// <param name="component">SQL component to add.</param>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is ComparisonOperatorComponent)
			{
				if (this.operatorComponent == component)
				{
					// Re-place the operator only when it is not yet sited in this condition, so a
					// repeated add does not insert it twice. Inserting it after the left operand
					// keeps the order left operand, operator, right operand.
					if((this.operatorComponent.Site == null) || (this.operatorComponent.Site.Container != this))
					{
						if(this.leftOperandComponent != null)
						{
							InsertAfter(this.leftOperandComponent, this.operatorComponent);
						}
						else
						{
							InsertFirst(this.operatorComponent);
						}
					}				
				}
				else
				{
					// A condition holds at most one operator component. Adding a different one
					// while an operator is already set throws instead of replacing it.
					if (this.operatorComponent != null)
					{
						throw new InvalidOperationException("component");
					}

					// Store the operator before inserting it so that later inserts, such as
					// Initialize, can position the right operand after it.
					this.operatorComponent = component;

					if(this.leftOperandComponent != null)
					{
						InsertAfter(this.leftOperandComponent, this.operatorComponent);
					}
					else
					{
						InsertFirst(this.operatorComponent);
					}
				}
			}
			else
			{
				base.AddComponent(component);
			}
		}


		/// <summary>
		/// Removes the SQL component from the container of the SQL component.
		/// </summary>
		/// <param name="component">SQL component to remove.</param>
		/// <returns>true, if the SQL component is successfully removed; false, otherwise.</returns>
        protected override bool RemoveComponent(ISqlComponent component)
		{
			if (component is ComparisonOperatorComponent)
			{
				// The current operator can never be removed. Any other operator component is not
				// part of this condition, so the call returns false and the base list is left
				// untouched.
				if(component == this.operatorComponent)
				{
					// The operatorComponent cannot be removed.
					throw new InvalidOperationException("component");
				}

				return false;
			}
			else
			{
				// left operand or right operand
				if (base.RemoveComponent(component))
				{
					// The operand fields are cleared only after the base removal succeeds. A
					// component that is not in the container leaves both fields as they were.
					if(component == this.leftOperandComponent)
					{
						this.leftOperandComponent = null;
					}
					else if(component == this.rightOperandComponent)
					{
						this.rightOperandComponent = null;
					}

					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Creates the operator component.
		/// </summary>
		/// <param name="op">Operator for the component.</param>
		/// <returns>Created component.</returns>
		protected override ISqlComponent CreateOperatorComponent(object op)
		{
			// The cast assumes op was already checked by IsValidOperator. A string operator would
			// fail this cast.
			return new ComparisonOperatorComponent((ComparisonOperator)op, this);
		}


		/// <summary>
		/// Validates the operator of a condition.
		/// </summary>
		/// <param name="op">Operator to validate.</param>
		/// <returns>true, if the operator is valid; false, otherwise.</returns>
		protected override bool IsValidOperator(object op)
		{
			bool isValid = false;

			// A string is accepted when Enum.Parse succeeds. That covers operator names and also
			// numeric text, since Enum.Parse accepts numbers. The match is case-sensitive.
			if (op is string)
			{
				try
				{
					Enum.Parse(typeof(ComparisonOperator), op.ToString());
					isValid = true;
				}
				catch
				{
					// isValid is false.
				}
			}
			else if (op is ComparisonOperator)
			{
				// Any other type, such as an int, is rejected even if its value matches an
				// operator.
				isValid = true;
			}

			return isValid;
		}
        #endregion

        /// <summary>
        /// Creates a left operand component.
        /// </summary>
        /// <param name="value">Value of the left operand component.</param>
        /// <returns>Created component.</returns>
        protected abstract ISqlComponent CreateLeftComponent(object value);

        /// <summary>
        /// Creates a right operand component.
        /// </summary>
        /// <param name="value">Value of the right operand component.</param>
        /// <returns>Created component.</returns>
        protected abstract ISqlComponent CreateRightComponent(object value);

		/// <summary>
		/// Moves the right operand last. If there is an operator it goes after the operator,
		/// otherwise after the left operand, otherwise first. This gives the order left operand,
		/// operator, right operand.
		/// </summary>
		internal void Initialize()
		{
			if (this.operatorComponent == null)
			{
				if (this.leftOperandComponent != null)
				{
					MoveAfter(this.leftOperandComponent, this.rightOperandComponent);
				}
				else
				{
					MoveFirst(this.rightOperandComponent);
				}
			}
			else
			{
				MoveAfter(this.operatorComponent, this.rightOperandComponent);
			}
		}
	}
}
