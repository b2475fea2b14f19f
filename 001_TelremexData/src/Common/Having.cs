using System;
using System.ComponentModel;
using System.Data;

namespace Telremex.Data.Common
{
    /// <summary>
    /// The content of HAVING clause of the specified SqlBuilder.
    /// </summary>
    public abstract class Having: SqlComponentContainerBase, IHaving, IComplexCondition
    {
        internal ParameterCollection _parameterCollection;
        internal SqlTextBuilder _tempSql;
        internal ComplexCondition _conditionRoot;
        private HavingComponent _having;
        private CommandData _command;
        private CommandData _beClearCommand;

        /// <summary>
        /// Gets number of child components.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Count => _conditionRoot.Count;

        /// <summary>
        /// When overridden in the derived class, it creates root condition collection.
        /// </summary>
        protected abstract void CreateComplexCondition();

        /// <summary>
        /// Gets whether the SQL HAVING clause is active.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsActive => _conditionRoot.IsActive;

        /// <summary>
        /// Initialization.
        /// </summary>
        /// <param name="container">
        /// The ISqlContainer instance which contains the current instance.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// container is null. 
        /// </exception>
        public Having(ISqlContainer container)
        {
            // The collections and command holders must exist before the child components are
            // created, because child registration and SQL generation write into them.
            InitialModuleLevelData();
            InitialLocalData();
            // The container is attached last, after both children exist, so anything it triggers
            // sees a complete HAVING component.
            SetSqlContainer(container);
        }

        /// <summary>
        /// Initial module level variables.
        /// </summary>
        private void InitialModuleLevelData()
        {
            _parameterCollection = new ParameterCollection();
            _tempSql = new SqlTextBuilder();
            _command = new CommandData();
            _beClearCommand = new CommandData();
        }

        /// <summary>
        /// Creates the child components.
        /// </summary>
        private void InitialLocalData()
        {
            new HavingComponent(this);
            CreateComplexCondition();
        }

        /// <summary>
        /// Clears the data of current object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Clear() => _conditionRoot.Clear();

        /// <summary>
        /// Begins a group in which you want to add to more conditions.
        /// </summary>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having OpenCurveBracket()
        {
            // Opening and closing brackets must pair up inside the root collection; this class
            // only forwards the calls.
            _conditionRoot.OpenCurveBracket();
            return this;
        }

        /// <summary>
        /// Ends the current group.
        /// </summary>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having CloseCurveBracket()
        {
            _conditionRoot.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// The next condition will be concatenated with logical AND operator.
        /// </summary>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having And()
        {
            _conditionRoot.And();
            return this;
        }

        /// <summary>
        /// Begins a group in which you want to add to more conditions.
        /// </summary>
        void IComplexCondition.OpenCurveBracket() => OpenCurveBracket();

        /// <summary>
        /// Ends the current group.
        /// </summary>
        void IComplexCondition.CloseCurveBracket() => CloseCurveBracket();

        /// <summary>
        /// The next condition will be concatenated with logical AND operator.
        /// </summary>
        void IComplexCondition.And() => And();

        /// <summary>
        /// The next condition will be concatenated with logical OR operator.
        /// </summary>
        void IComplexCondition.Or() => Or();

        /// <summary>
        /// Adds an instance of specified ICondition implementation into current condition collection.
        /// </summary>
        /// <param name="condition">
        /// A condition object.
        /// </param>
        void IComplexCondition.Add(ICondition condition) => AddComponent(condition);

        /// <summary>
        /// Removes an instance of the specified ICondition implementation from current condition collection.
        /// </summary>
        /// <param name="condition">
        /// A condition.
        /// </param>
        /// <returns>
        /// If true, indicates that the specified ICondition implementation has been successfully removed; otherwise, false.
        /// </returns>
        bool IComplexCondition.Remove(ICondition condition) => RemoveComponent(condition);

        /// <summary>
        /// Clears current condition collection.
        /// </summary>
        void IComplexCondition.Clear() => Clear();

        /// <summary>
        /// The next condition will be concatenated with logical OR operator.
        /// </summary>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Or()
        {
            _conditionRoot.Or();
            return this;
        }

        /// <summary>
        /// Specifies to use BETWEEN operator to build a condition.
        /// </summary>
        /// <param name="dbType">
        /// The data type of the value.
        /// </param>
        /// <param name="leftValue">
        /// The value when using BETWEEN operator with other operators.
        /// </param>
        /// <param name="minValue">
        /// The minimum value.
        /// </param>
        /// <param name="maxValue">
        /// The maximum value.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // Each builder forwards to the root collection and returns this instance, so calls can
            // be chained in the order the SQL should read.
            _conditionRoot.Between(dbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// Specifies to use BETWEEN operator to build a condition.
        /// </summary>
        /// <param name="dbType">
        /// The data type of the value.
        /// </param>
        /// <param name="leftValue">
        /// The value when using BETWEEN operator with other operators.
        /// </param>
        /// <param name="minValue">
        /// The minimum value.
        /// </param>
        /// <param name="maxValue">
        /// The maximum value.
        /// </param>
        /// <param name="cond">
        /// The output object of the condition.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            // The out overloads hand back the condition that was created, so the caller can change
            // or remove it later through Remove.
            _conditionRoot.Between(dbType, leftValue, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// Specifies to use BETWEEN operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="minValue">
        /// The minimum value.
        /// </param>
        /// <param name="maxValue">
        /// The maximum value.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Between(Column column, object minValue, object maxValue)
        {
            _conditionRoot.Between(column, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// Specifies to use BETWEEN operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="minValue">
        /// The minimum value.
        /// </param>
        /// <param name="maxValue">
        /// The maximum value.
        /// </param>
        /// <param name="cond">
        /// The output object of the condition.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
        {
            _conditionRoot.Between(column, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// Specifies to use a comparison operator to build a condition.
        /// </summary>
        /// <param name="dbType">
        /// The data type of the values.
        /// </param>
        /// <param name="leftValue">
        /// The left operand.
        /// </param>
        /// <param name="op">
        /// Comparison operator.
        /// </param>
        /// <param name="rightValue">
        /// The right operand.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            _conditionRoot.Compare(dbType, leftValue, op, rightValue);
            return this;
        }

        /// <summary>
        /// Specifies to use a comparison operator to build a condition.
        /// </summary>
        /// <param name="dbType">
        /// The data type of the values.
        /// </param>
        /// <param name="leftValue">
        /// The left operand.
        /// </param>
        /// <param name="op">
        /// Comparison operator.
        /// </param>
        /// <param name="rightValue">
        /// The right operand.
        /// </param>
        /// <param name="cond">
        /// The output object of the condition.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
        {
            _conditionRoot.Compare(dbType, leftValue, op, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// Specifies to use a comparison operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="op">
        /// The comparison operator.
        /// </param>
        /// <param name="value">
        /// The other operand.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Compare(Column column, ComparisonOperator op, object value)
        {
            _conditionRoot.Compare(column, op, value);
            return this;
        }

        /// <summary>
        /// Specifies to use a comparison operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="op">
        /// The comparison operator.
        /// </param>
        /// <param name="value">
        /// The other operand.
        /// </param>
        /// <param name="cond">
        /// The output object of the condition.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Compare(Column column, ComparisonOperator op, object value, out ComparisonCondition cond)
        {
            _conditionRoot.Compare(column, op, value, out cond);
            return this;
        }

        /// <summary>
        /// Specifies to use IN operator to build a condition.
        /// </summary>
        /// <param name="dbType">
        /// The data type of the values.
        /// </param>
        /// <param name="leftValue">
        /// The value when using IN operator with other operators.
        /// </param>
        /// <param name="rightValues">
        /// One or more values used in the IN list.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having In(DbType dbType, object leftValue, params object[] rightValues)
        {
            // The params array is passed on as given; an empty list is handled by the root
            // collection, not here.
            _conditionRoot.In(dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// Specifies to use IN operator to build a condition.
        /// </summary>
        /// <param name="cond">
        /// The output object of the IN condition.
        /// </param>
        /// <param name="dbType">
        /// The data type of the values.
        /// </param>
        /// <param name="leftValue">
        /// The value when using IN operator with other operators.
        /// </param>
        /// <param name="rightValues">
        /// One or more values used in the IN list.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            _conditionRoot.In(out cond, dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// Specifies to use IN operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="rightValues">
        /// One or more values used in the IN list.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having In(Column column, params object[] rightValues)
        {
            _conditionRoot.In(column, rightValues);
            return this;
        }

        /// <summary>
        /// Specifies to use IN operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="rightValues">
        /// One or more values used in the IN list.
        /// </param>
        /// <param name="cond">
        /// The output object of the IN condition.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having In(out InCondition cond, Column column, params object[] rightValues)
        {
            _conditionRoot.In(out cond, column, rightValues);
            return this;
        }

        /// <summary>
        /// Specifies to use LIKE operator to build a condition.
        /// </summary>
        /// <param name="dbType">
        /// The data type of the operand.
        /// </param>
        /// <param name="leftValue">
        /// The value when using LIKE operator with other operators.
        /// </param>
        /// <param name="rightValue">
        /// The pattern string.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// value is not of type(s) supported by specified dbType.
        /// -or-
        /// dbType is not StringFixedLength, String, StringVariableLength, AnsiStringFixedLength, AnsiString, AnsiStringVariableLength.
        /// </exception>
        public Having Like(DbType dbType, object leftValue, object rightValue)
        {
            _conditionRoot.Like(dbType, leftValue, rightValue);
            return this;
        }

        /// <summary>
        /// Specifies to use LIKE operator to build a condition.
        /// </summary>
        /// <param name="dbType">
        /// The data type of the operand.
        /// </param>
        /// <param name="leftValue">
        /// The value when using LIKE operator with other operators.
        /// </param>
        /// <param name="rightValue">
        /// The pattern string.
        /// </param>
        /// <param name="cond">
        /// The output object of the LIKE condition.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// value is not of type(s) supported by specified dbType.
        /// -or-
        /// dbType is not StringFixedLength, String, StringVariableLength, AnsiStringFixedLength, AnsiString, AnsiStringVariableLength. 
        /// </exception>
        public Having Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            _conditionRoot.Like(dbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// Specifies to use LIKE operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="value">
        /// The pattern string.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Like(Column column, object value)
        {
            _conditionRoot.Like(column, value);
            return this;
        }

        /// <summary>
        /// Specifies to use LIKE operator to build a condition.
        /// </summary>
        /// <param name="column">
        /// A column object.
        /// </param>
        /// <param name="value">
        /// The pattern string.
        /// </param>
        /// <param name="cond">
        /// The output object of the LIKE condition.
        /// </param>
        /// <returns>
        /// The Having instance.
        /// </returns>
        public Having Like(Column column, object value, out LikeCondition cond)
        {
            _conditionRoot.Like(column, value, out cond);
            return this;
        }

        /// <summary>
        /// Gets the SqlComponent collection associated with this component.
        /// </summary>
        /// <returns>
        /// The collection of child components.
        /// </returns>
        protected override SqlComponentCollection GetSqlComponentCollection() => new SqlComponentCollection(new ISqlComponent[] { _having, _conditionRoot });

        /// <summary>
        /// Adds the specified child component to this component.
        /// </summary>
        /// <param name="component">
        /// The child component to add to this component.
        /// </param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Components are sorted by kind: a HavingComponent or ComplexCondition replaces the
            // matching slot, a plain ICondition is added to the root, and anything else is
            // reported as an error.
            var having = component as HavingComponent;
            if (having != null)
            {
                // Adding the component that already fills the slot does nothing, so Changed is not
                // raised and no rebuild is forced.
                if (_having != component)
                {
                    // The old child's Site is cleared before it is replaced so that the replaced
                    // component stays detached from this container.
                    if (_having != null)
                    {
                        ((ISqlComponent)_having).Site = null;
                    }
                    _having = component as HavingComponent;
                    component.Site = CreateSqlSite(component);
                    // Replacing a child invalidates the generated SQL, so the next
                    // ComponentSqlBuilder call rebuilds it.
                    Changed = true;
                }
            }
            else
            {
                var condition = component as ComplexCondition;
                if (condition != null)
                {
                    if (_conditionRoot != component)
                    {
                        if (_conditionRoot != null)
                        {
                            ((ISqlComponent)_conditionRoot).Site = null;
                        }
                        _conditionRoot = condition;
                        component.Site = CreateSqlSite(component);
                        Changed = true;
                    }
                }
                else if (component is ICondition)
                {
                    ((IComplexCondition)_conditionRoot).Add(component as ICondition);
                }
                else
                {
                    // The cast gives the error report the container view of this component,
                    // together with the two child types it accepts.
                    var sqlContainer = (ISqlContainer)this;
                    ExceptionHelper.ThrowInvalidComponentType("component", sqlContainer, new Type[] { typeof(HavingComponent), typeof(ComplexCondition) });
                }
            }
        }

        /// <summary>
        /// Determines whether the specified child compenent is contained by this component.
        /// </summary>
        /// <param name="component">
        /// The child component to locate in this component.
        /// </param>
        /// <returns>
        /// true if the child component is found in this component; otherwise, false.
        /// </returns>
        protected override bool ContainsComponent(ISqlComponent component) => (component == _having || component == _conditionRoot);

        /// <summary>
        /// delete the specified child component in this component.
        /// </summary>
        /// <param name="component">
        /// The child component to delete from this component.
        /// </param>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            if (component != null)
            {
                // The heading component cannot be removed; the error reporter is called instead
                // and the method falls through to return false.
                if (component == _having)
                {
                    ExceptionHelper.ThrowComponentNotRemovable(nameof(component), component, this);
                }
                else if (component == _conditionRoot)
                {
                    ((ISqlComponent)_conditionRoot).Site = null;
                    // After the root is removed, members that read _conditionRoot, such as Count,
                    // IsActive, Clear and the condition builders, have no collection to work on
                    // until a new ComplexCondition is added.
                    _conditionRoot = null;
                    Changed = true;
                    return true;
                }
                else
                {
                    // Any other ICondition is looked up inside the root collection, and the result
                    // of that removal is returned unchanged.
                    var condition = component as ICondition;
                    if (condition != null)
                    {
                        return ((IComplexCondition)_conditionRoot).Remove(condition);
                    }
                }
            }
            // A null argument, or a component that is neither a child nor a condition, is not
            // treated as an error; it just returns false.
            return false;
        }

        /// <summary>
        /// Registers SQL statement to the CommandData object associated the specified SqlComponent instance.
        /// </summary>
        /// <param name="component">
        /// The SqlComponent instance.
        /// </param>
        /// <param name="sql">
        /// The SQL statement.
        /// </param>
        /// <returns>
        /// If true, indicates that this method has been successfully processed; otherwise, false.
        /// </returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            var result = false;
            // The assignment inside the condition is intended: result records which child matched,
            // and it stays false for any other component so the caller can tell the registration
            // was not handled. _having must not be null here, because Equals is called on it.
            if (result = _having.Equals(component))
            {
                _command.SqlText = sql;
            }
            else if (result = _conditionRoot.Equals(component))
            {
                // Condition text goes into _beClearCommand, kept apart from the heading text in
                // _command, so each can be re-registered without touching the other.
                _beClearCommand.SqlText = sql;
            }
            return result;
        }

        /// <summary>
        /// Registers parameters to the CommandData object associated the specified SqlComponent instance.
        /// </summary>
        /// <param name="component">
        /// The SqlComponent instance.
        /// </param>
        /// <param name="parameters">
        /// The parameters in an array.
        /// </param>
        /// <returns>
        /// If true, indicates that this method has been successfully processed; otherwise, false.
        /// </returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            var result = false;
            if (result = _having.Equals(component))
            {
                // Clearing before AddRange makes each registration replace the previous parameters
                // instead of accumulating them across rebuilds.
                _command.Parameters.Clear();
                _command.Parameters.AddRange(parameters);
            }
            else if (result = _conditionRoot.Equals(component))
            {
                _beClearCommand.Parameters.Clear();
                _beClearCommand.Parameters.AddRange(parameters);
            }
            return result;
        }

        /// <summary>
        /// Generates SQL automatically.
        /// </summary>
        /// <returns>
        /// If true, indicates that this method has been successfully processed; otherwise, false.
        /// </returns>
        protected override bool ComponentSqlBuilder()
        {
            var result = false;
            // Generation runs only when something changed; otherwise the earlier text and
            // parameters already registered with the container stay valid and the call reports
            // success.
            if (Changed)
            {
                var sqlContainer = GetSqlContainer();         
                // The buffers are emptied on every rebuild so that text and parameters from an
                // earlier build are never appended twice.
                _tempSql.Clear();
                _parameterCollection.Clear();
                // An inactive clause takes the else branch, which registers the empty buffers with
                // the container so any earlier HAVING text and parameters are replaced by nothing.
                if (IsActive)
                {
                    // The heading component is built first and the condition root only if that
                    // succeeded, which keeps the text order as heading then conditions.
                    result = ((ISqlComponent)_having).SqlBuilder();
                    if (result)
                    {
                        result = ((ISqlComponent)_conditionRoot).SqlBuilder();
                    }
                    if (result)
                    {
                        // Each child's SqlBuilder reports back through RegisterSql, which fills
                        // _command and _beClearCommand; the text is read here only after both
                        // builds returned true.
                        _tempSql.Add(_command.SqlText);
                        _tempSql.Add(_beClearCommand.SqlText);
                        // Only the condition root's parameters are passed upward; the parameters
                        // registered for the heading component in _command are not included.
                        _parameterCollection.AddRange(_beClearCommand.Parameters);
                        // Without a container the text is still built into the buffers but is not
                        // handed on, and the result stays true.
                        if (sqlContainer != null)
                        {
                            sqlContainer.RegisterSql(this, _tempSql.ToString());
                            sqlContainer.RegisterParameter(this, _parameterCollection.ToArray());
                        }
                    }
                }
                else if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, _tempSql.ToString());
                    sqlContainer.RegisterParameter(this, _parameterCollection.ToArray());
                    result = true;
                }
                // Changed is reset only when the build succeeded, so a failed build is tried again
                // on the next call.
                if (result)
                {
                    Changed = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }
    }
}
