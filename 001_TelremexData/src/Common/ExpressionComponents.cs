namespace Telremex.Data.Common
{
    /// <summary>
    /// Represents an expression that is an SQL select statement.
    /// </summary>
    public abstract class SelectExpression : ExpressionComponent
    {
        /// <summary>
        /// The nested select, which is kept as a child of this container while set.
        /// </summary>
        ISelect select;

        /// <summary>
        /// Initializes a new instance of the SelectExpression class.
        /// </summary>
        /// <param name="container">The ISqlContainer.</param>
        public SelectExpression(ISqlContainer container)
			: base(true, container)
		{
        }

        /// <summary>
        /// Initializes a new instance of the SelectExpression class.
        /// </summary>
        /// <param name="select">The ISelect.</param>
        /// <param name="container">The ISqlContainer.</param>
        public SelectExpression(ISelect select, ISqlContainer container)
			: base(true, container)
        {
            SetSelectComponent(select);
        }

        /// <summary>
        /// Returns the ISelect.
        /// </summary>
        /// <returns>The ISelect.</returns>
        protected virtual ISelect GetSelectComponent()
        {
            return select;
        }

        /// <summary>
        /// Sets the ISelect.
        /// </summary>
        /// <param name="value">The ISelect.</param>
        protected virtual void SetSelectComponent(ISelect value)
        {
            // Setting the same select again does nothing; otherwise the old one is detached before
            // the new one is attached.
            if (select != value)
            {
                if (select != null)
                    RemoveComponent(select);
                select = value;
                // At this point select already equals value, so AddComponent only attaches it if
                // it is not yet sited in this container.
                AddComponent(select);
            }
        }

        /// <summary>
        /// Adds an ISqlComponent to the ISqlContainer.
        /// </summary>
        /// <param name="component">The ISqlComponent.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // A select expression holds only a nested select; any other component throws.
            if (component is ISelect)
            {
                // Check whether the ISelect was changed.
                if (select == component)
                {
                    // Check whether the ISelect is already added.
                    if (select.Site == null || select.Site.Container != this)
                        base.AddComponent(select);
                }
                else
                {
                    // Remove and re-add the ISelect in order to register sql scripts.
                    if (select != null)
                        RemoveComponent(select);
                    select = component as ISelect;
                    base.AddComponent(select);
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// Removes an ISqlComponent.
        /// </summary>
        /// <param name="component">The ISqlComponent.</param>
        /// <returns>A value indicating whether the ISqlComponent is removed.</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            if (base.RemoveComponent(component))
            {
                // The field is cleared only when the removed component is the current select, so
                // removing some other child leaves it in place.
                if (component == select)
                    select = null;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Represents an SQL unary operator component provided by the Telremex Library.
    /// </summary>
    public class UnaryOperatorComponent : SqlComponentBase
    {
        UnaryOperator op;

        /// <summary>
        /// Gets or sets the value of the UnaryOperator.
        /// </summary>
        public UnaryOperator Operator
        {
            get { return GetUnaryOperator(); }
            set { SetUnaryOperator(value); }
        }
        /// <summary>
        /// Cached SQL text for the operator; it is emptied whenever the operator changes, so a
        /// rebuild has to fill it again.
        /// </summary>
        string testSql = string.Empty;

        /// <summary>
        /// Initializes a new instance of the UnaryOperatorComponent class.
        /// </summary>
        /// <param name="value">The UnaryOperator.</param>
        /// <param name="container">The ISqlContainer.</param>
        public UnaryOperatorComponent(UnaryOperator value, ISqlContainer container)
        {
            SetSqlContainer(container);
            SetUnaryOperator(value);
        }

        /// <summary>
        /// Returns the value of the UnaryOperator.
        /// </summary>
        /// <returns>The UnaryOperator.</returns>
        protected virtual UnaryOperator GetUnaryOperator()
        {
            return op;
        }

        /// <summary>
        /// Sets the value of the UnaryOperator.
        /// </summary>
        /// <param name="value">The UnaryOperator.</param>
        protected virtual void SetUnaryOperator(UnaryOperator value)
        {
            // Only a real change clears the cached text and marks the component for rebuilding;
            // setting the same operator again does nothing.
            if (!op.Equals(value))
            {
                op = value;
                testSql = string.Empty;
                Changed = true;
            }
        }

        /// <summary>
        /// Builds the SQL script.
        /// </summary>
        /// <returns>A value indicating whether the SQL script is changed.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // The text is rebuilt only when something changed; otherwise the text registered last
            // time is left as it is.
            if (Changed)
            {
                ISqlContainer container = GetSqlContainer();
                switch (op)
                {
                    case UnaryOperator.Positive:
                        testSql = "+";
                        break;
                    case UnaryOperator.Negative:
                        testSql = "-";
                        break;
                    default:
                        // Only Positive and Negative have a text form; any other enum value throws
                        // when the SQL is built, not when it is assigned.
                        throw new TelremexException("Operator");
                }
                // Without a container the text is still built and Changed is reset, but it is
                // registered nowhere.
                if (container != null)
                {
                    container.RegisterSql(this, testSql);
                }
                Changed = false;
                result = true;
            }
            else
            {
                // An unchanged operator still reports success, so callers cannot tell a rebuild
                // from a no-op by the return value.
                result = true;
            }

		    return result;
        }
    }

    /// <summary>
    /// Represents a simple SQL expression component.
    /// </summary>
    public abstract class SimpleExpressionComponent : ExpressionComponent
    {
        /// <summary>
        /// Holds either a plain value, which is wrapped in a value component, or an ISqlComponent,
        /// which is added as the child itself.
        /// </summary>
        internal object value;
        private System.Data.DbType dbType = System.Data.DbType.Object;

        /// <summary>
        /// Gets or sets the value of the SQL value component.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public object Value
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the DbType of the SQL value component.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public System.Data.DbType DbType
        {
            get { return GetDbType(); }
            set { SetDbType(value); }
        }

        /// <summary>
        /// Initializes a new instance of the SimpleExpressionComponent class.
        /// </summary>
        /// <param name="value">The value of the ValueExpressionComponent.</param>
        /// <param name="container">The ISqlContainer.</param>
		public SimpleExpressionComponent(object value, ISqlContainer container)
            : base(container)
        {
            // The DbType is set before the value so that the value component created in SetValue
            // already gets the right type; a null value falls back to DbType.Object because it has
            // no runtime type to map.
            SetDbType(value == null ? System.Data.DbType.Object : DbTypeMapper.Instance.GetDefaultDbType(value.GetType()));
            SetValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the SimpleExpressionComponent class.
        /// </summary>
        /// <param name="dbType">The DbType of the ValueExpressionComponent.</param>
        /// <param name="value">The value of the ValueExpressionComponent.</param>
        /// <param name="container">The ISqlContainer.</param>
		public SimpleExpressionComponent(System.Data.DbType dbType, object value, ISqlContainer container)
            : base(container)
        {
            SetDbType(dbType);
            SetValue(value);
        }

        /// <summary>
        /// Returns the DbType of the SQL value component.
        /// </summary>
        /// <returns>The type of the System.Object.</returns>
        protected virtual System.Data.DbType GetDbType()
        {
            return dbType;
        }

        /// <summary>
        /// Returns the value of the SQL value component.
        /// </summary>
        /// <returns>The type of the System.Object.</returns>
        protected virtual object GetValue()
        {
            return value;
        }

        /// <summary>
        /// Sets the DbType of the SQL value component.
        /// </summary>
        /// <param name="dbType">The System.DbType.</param>
        protected virtual void SetDbType(System.Data.DbType dbType)
        {
            if (this.dbType != dbType)
            {
                this.dbType = dbType;
                // The new type is pushed down to the child value or nested expression so that the
                // whole chain writes its value with the same DbType.
                foreach (ISqlComponent component in components.Keys)
                {
                    if (component is ValueComponent)
                    {
                        ((ValueComponent)component).DbType = dbType;
                    }
                    else if (component is SimpleExpressionComponent)
                    {
                        ((SimpleExpressionComponent)component).DbType = dbType;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the value of the SQL value component.
        /// </summary>
        /// <param name="value">The value of the ValueExpressionComponent.</param>
        protected virtual void SetValue(object value)
        {
            // Runs even when the value is unchanged if no child component exists, so assigning the
            // same value again rebuilds the missing value component.
            if (this.value != value || components.Count == 0)
            {
                this.value = value;
                if (value is ISqlComponent)
                    AddComponent(value as ISqlComponent);
                else
                    CreateValueComponent(value);
            }
        }

        /// <summary>
        /// Adds an ISqlComponent to the ISqlContainer.
        /// </summary>
        /// <param name="component">The ISqlComponent.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // A unary expression checks its own children and keeps its operator beside the operand.
            if (this is UnaryExpressionComponent)
            {
                base.AddComponent(component);
                return;
            }

            // Clearing first keeps at most one child, so a new value or nested expression replaces
            // the old one rather than sitting beside it.
            Clear();

            // Only allows to add ValueComponent or SimpleExpressionComponent.
            if (component is ValueComponent || component is SimpleExpressionComponent)
            {
                base.AddComponent(component);
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, new System.Type[] { typeof(ValueComponent), typeof(SimpleExpressionComponent) });
            }
        }

        /// <summary>
        /// Creates a ValueComponent.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The ValueComponent.</returns>
        protected virtual ISqlComponent CreateValueComponent(object value)
        {
            // This component is passed as the container of the new value component, and the data
            // factory decides how it is built for the given DbType.
            return GetDataFactory().CreateValueComponent(dbType, value, this);
        }
    }

    /// <summary>
    /// Represents an unary operator expression component provided by the Telremex Library.
    /// </summary>
    public abstract class UnaryExpressionComponent : SimpleExpressionComponent
    {
        /// <summary>
        /// The operator and operand are tracked apart because, unlike the base class, this class
        /// keeps both as children at once.
        /// </summary>
        ISqlComponent operatorComponent;
        ISqlComponent sqlComponent;
        /// <summary>
        /// Holds either a UnaryOperator or an ISqlComponent, as set through SetOperator.
        /// </summary>
        object op;

        /// <summary>
        /// Gets or sets the unary operator.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public object Operator
        {
            get { return GetOperator(); }
            set { SetOperator(value); }
        }

        /// <summary>
        /// Initializes a new instance of the UnaryExpressionComponent class.
        /// </summary>
        /// <param name="op">The unary operator.</param>
        /// <param name="value">The value of the ValueExpressionComponent.</param>
        /// <param name="container">The ISqlContainer.</param>
        public UnaryExpressionComponent(UnaryOperator op, object value, ISqlContainer container)
            : this((object)op, value, container)
        {
        }

        /// <summary>
        /// Initializes a new instance of the UnaryExpressionComponent class.
        /// </summary>
        /// <param name="op">The SQL operator component or UnaryOperator.</param>
        /// <param name="value">The value of the ValueExpressionComponent.</param>
        /// <param name="container">The ISqlContainer.</param>
        protected UnaryExpressionComponent(object op, object value, ISqlContainer container)
            : base(value, container)
		{
			// The base constructor has already run the overridden SetValue, so the operand is in
			// place before the operator is set.
			SetOperator(op);
		}

        /// <summary>
        /// Returns the unary operator.
        /// </summary>
        /// <returns>The type of the System.Object.</returns>
        protected virtual object GetOperator()
        {
            return op;
        }

        /// <summary>
        /// Sets the value of the SQL value component.
        /// </summary>
        /// <param name="value">The value of the ValueExpressionComponent.</param>
        protected override void SetValue(object value)
        {
            // The comparison is by reference, so an equal but separately boxed value still counts
            // as a change and replaces the operand.
            if (this.value != value)
            {
                // Unlike the base class, a unary expression needs an operand, so null is rejected.
                if (value == null)
                    throw new TelremexException("value");
                // The old operand is removed first, which also clears value; it is set again just
                // below, so removal must not run after the assignment.
                if (sqlComponent != null)
                    RemoveComponent(sqlComponent);
                this.value = value;
                if (value is ISqlComponent)
                {
                    sqlComponent = value as ISqlComponent;
                    AddComponent(sqlComponent);
                }
                else
                {
                    sqlComponent = CreateValueComponent(value);
                }
            }
        }

        /// <summary>
        /// Sets the unary operator.
        /// </summary>
        /// <param name="value">The SQL operator component or UnaryOperator.</param>
        protected virtual void SetOperator(object value)
        {
            // The comparison is by reference, so a freshly boxed UnaryOperator always counts as a
            // change and rebuilds the operator component.
            if (op != value)
            {
                // Only a UnaryOperator or an ISqlComponent is accepted here; any other non-null
                // object reaches CreateOperatorComponent and throws there.
                if (value == null)
                    throw new TelremexException("value");
                if (operatorComponent != null)
                    RemoveComponent(operatorComponent);
                op = value;
                if (value is ISqlComponent)
                {
                    operatorComponent = value as ISqlComponent;
                    AddComponent(operatorComponent);
                }
                else
                {
                    // The new UnaryOperatorComponent gets this as its container.
                    operatorComponent = CreateOperatorComponent(value);
                }
            }
        }

        /// <summary>
        /// Adds an ISqlComponent to the ISqlContainer.
        /// </summary>
        /// <param name="component">The ISqlComponent.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only allows to add UnaryOperatorComponent, ValueComponent, or SimpleExpressionComponent.
            if (component is UnaryOperatorComponent)
            {
                // Check whether the UnaryOperatorComponent was changed.
                if (operatorComponent == component)
                {
                    // Check whether the UnaryOperatorComponent is already added.
                    if (operatorComponent.Site == null || operatorComponent.Site.Container != this)
                        base.AddComponent(operatorComponent);
                }
                else
                {
                    // Remove and re-add the UnaryOperatorComponent in order to register sql scripts.
                    if (operatorComponent != null)
                        RemoveComponent(operatorComponent);
                    // Any earlier operator component has been removed just above, so at most one
                    // operator is ever a child.
                    operatorComponent = component;
                    base.AddComponent(operatorComponent);
                }
            }
            else if (component is ValueComponent || component is SimpleExpressionComponent)
            {
                // Check whether the ValueComponent or the SimpleExpressionComponent was changed.
                if (sqlComponent == component)
                {
                    // Check whether the ValueComponent or the SimpleExpressionComponent is already added.
                    if (sqlComponent.Site == null || sqlComponent.Site.Container != this)
                        base.AddComponent(sqlComponent);
                }
                else
                {
                    // Remove and re-add the ValueComponent or the SimpleExpressionComponent in order to register sql scripts.
                    if (sqlComponent != null)
                        RemoveComponent(sqlComponent);
                    // Any earlier operand has been removed just above, so at most one operand is
                    // ever a child alongside the operator.
                    sqlComponent = component;
                    base.AddComponent(sqlComponent);
                }
            }
            else
            {
                // Any other component type throws, naming the three types this expression accepts.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new System.Type[] { typeof(UnaryOperatorComponent), typeof(ValueComponent), typeof(SimpleExpressionComponent) });
            }
        }

        /// <summary>
        /// Removes an ISqlComponent.
        /// </summary>
        /// <param name="component">The ISqlComponent.</param>
        /// <returns>A value indicating whether the ISqlComponent is removed.</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // The operator and operand fields are reset only after the base class has actually
            // removed the component; a component that was not a child leaves them untouched.
            if (base.RemoveComponent(component))
            {
                if (component == sqlComponent)
                {
                    sqlComponent = null;
                    // Resetting value and op makes the next SetValue or SetOperator with the same
                    // object count as a change.
                    value = null;
                }
                else if (component == operatorComponent)
                {
                    operatorComponent = null;
                    op = null;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a UnaryOperatorComponent.
        /// </summary>
        /// <param name="value">The unary operator.</param>
        /// <returns>The UnaryOperatorComponent.</returns>
        protected virtual ISqlComponent CreateOperatorComponent(object value)
        {
            // Only the UnaryOperator enum is turned into a component; any other type throws.
            if (value is UnaryOperator)
            {
                return new UnaryOperatorComponent((UnaryOperator)value, this);
            }
            throw new System.ArgumentOutOfRangeException("value", value, null);
        }
    }
}
