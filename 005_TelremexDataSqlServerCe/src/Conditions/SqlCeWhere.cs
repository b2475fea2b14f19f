using System;
using System.ComponentModel;
using System.Data;

using Telremex;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;

namespace Telremex.Data.SqlServerCe.Conditions
{
    /// <summary>
    /// Represents SQL Where statement for SQL Server Compact Edition.
    /// </summary>
    public abstract class SqlCeWhere : Where
    {
        /// <summary>
        /// Get the component of complex condition.
        /// </summary>
        protected SqlCeWhere.ComplexCondition ComplexConditionComponent
        {
            // The "as" cast gives null when the root component is not a
            // SqlCeWhere.ComplexCondition. Every Between, Compare, In and Like overload here goes
            // through this property. In that case each of them fails with a NullReferenceException
            // at the call, not at construction.
            get { return this.complexCondition as SqlCeWhere.ComplexCondition; }
        }

        /// <summary>
        /// Initializes a new instance of the SqlCeWhere class.
        /// </summary>
        /// <param name="container">The SQL container.</param>
        public SqlCeWhere(ISqlContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// Appends an open curve round bracket.
        /// </summary>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere OpenCurveBracket()
        {
            // The "as" cast gives null if the base returns something other than a SqlCeWhere, and
            // the next call in a fluent chain would then fail. The same applies to
            // CloseCurveBracket, And and Or below.
            return base.OpenCurveBracket() as SqlCeWhere;
        }

        /// <summary>
        /// Appends an close curve round bracket.
        /// </summary>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere CloseCurveBracket()
        {
            return base.CloseCurveBracket() as SqlCeWhere;
        }

        /// <summary>
        /// Appends "AND" logical operator.
        /// </summary>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere And()
        {
            return base.And() as SqlCeWhere;
        }

        /// <summary>
        /// Appends "OR" logical operator.
        /// </summary>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere Or()
        {
            return base.Or() as SqlCeWhere;
        }

        /// <summary>
        /// Appends "BETWEEN" conditional expression. Left operand and minimum value are explicitly require for SQL data type.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="minValue">The minimum value of the right operand.</param>
        /// <param name="maxValue">The maximum value of the right operand.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
        {
            // This is the end point that the Column and DbType overloads for BETWEEN all reach.
            // The work is handed to the complex condition component, and this Where is returned so
            // calls can be chained.
            this.ComplexConditionComponent.Between(sqlDbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// Appends "BETWEEN" conditional expression.
        /// Left operand and minimum value are explicitly require for SQL data type.
        /// Second return value for BetweenCondition.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="minValue">The minimum value of the right operand.</param>
        /// <param name="maxValue">The maximum value of the right operand.</param>
        /// <param name="cond">Return the created BetweenCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlCeWhere.BetweenCondition cond)
        {
            // The created condition comes back through cond as the engine-specific
            // BetweenCondition, so the caller can read or change its SqlDbType afterwards.
            this.ComplexConditionComponent.Between(sqlDbType, leftValue, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// Appends a comparison conditional expression.
        /// Left operand and right operand are explicitly require for SQL data type.
        /// The comparative operator is required.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="op">The comparative operator.</param>
        /// <param name="rightValue">The right operand value.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            // This is the end point that the Column and DbType overloads for comparisons reach.
            // The operator is passed through unchanged.
            this.ComplexConditionComponent.Compare(sqlDbType, leftValue, op, rightValue);
            return this;
        }

        /// <summary>
        /// Appends a comparison conditional expression.
        /// Left operand and right operand are explicitly require for SQL data type.
        /// The comparative operator is required.
        /// Second return value for ComparisonCondition.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="op">The comparative operator.</param>
        /// <param name="rightValue">The right operand value.</param>
        /// <param name="cond">Return the created ComparisonCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out SqlCeWhere.ComparisonCondition cond)
        {
            this.ComplexConditionComponent.Compare(sqlDbType, leftValue, op, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// Appends a conditional expression in side range for the value of the left operand.
        /// Left operand and right operands are explicitly require for SQL data type.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left value.</param>
        /// <param name="rightValues">The right values.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // The rightValues array is passed on as given. An empty params list or a null array
            // reaches the complex condition unchanged, and nothing is checked here.
            this.ComplexConditionComponent.In(sqlDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// Appends a conditional expression in side range for the value of the left operand.
        /// Left operand and right operands are explicitly require for SQL data type.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left value.</param>
        /// <param name="cond">Return the created InCondition instance.</param>
        /// <param name="rightValues">The right values.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere In(out SqlCeWhere.InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // The out parameter comes first because a params array must be the last parameter.
            // This is why the In overloads order their arguments differently from Between, Compare
            // and Like.
            this.ComplexConditionComponent.In(out cond, sqlDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// Appends a "LIKE" conditional expression.
        /// Left operand and pattern are explicitly require for SQL data type.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="rightValue">The right operand (i.e., the pattern) value.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue)
        {
            // This is the end point that the Column and DbType overloads for LIKE reach. The
            // pattern value is passed on without any escaping here.
            this.ComplexConditionComponent.Like(sqlDbType, leftValue, rightValue);
            return this;
        }

        /// <summary>
        /// Appends a "LIKE" conditional expression.
        /// Left operand and pattern are explicitly require for SQL data type.
        /// Second return value for LikeCondition.
        /// </summary>
        /// <param name="sqlDbType">The SQL data type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="rightValue">The right operand (i.e., the pattern) value.</param>
        /// <param name="cond">Return the created LikeCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new virtual SqlCeWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue, out SqlCeWhere.LikeCondition cond)
        {
            this.ComplexConditionComponent.Like(sqlDbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// Appends "BETWEEN" conditional expression.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="minValue">The minimum value of the right operand.</param>
        /// <param name="maxValue">The maximum value of the right operand.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere Between(Column column, object minValue, object maxValue)
        {
            // The column must be a FieldBase, or the cast throws InvalidCastException. The column
            // object itself becomes the left operand. Its DbType is turned into a SqlDbType
            // through the default mapping in the DbType overload, so any more specific engine type
            // is not used.
            return this.Between(((FieldBase)column).DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Appends "BETWEEN" conditional expression.
        /// Second return value for BetweenCondition.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="minValue">The minimum value of the right operand.</param>
        /// <param name="maxValue">The maximum value of the right operand.</param>
        /// <param name="cond">Return the created BetweenCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // This goes through the DbType overload that takes an out parameter, so the condition
            // returned is the engine-specific one, typed as the common base.
            return this.Between(((FieldBase)column).DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Appends "BETWEEN" conditional expression.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="minValue">The minimum value of the right operand.</param>
        /// <param name="maxValue">The maximum value of the right operand.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // The general DbType is mapped to the engine's default SqlDbType. When one DbType maps
            // to several engine types, only the default one is ever chosen here.
            return this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Appends "BETWEEN" conditional expression.
        /// Second return value for BetweenCondition.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="minValue">The minimum value of the right operand.</param>
        /// <param name="maxValue">The maximum value of the right operand.</param>
        /// <param name="cond">Return the created BetweenCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere Between(DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // C# requires an out argument to match the parameter type exactly. So the
            // engine-specific condition is received into a local of its own type and only then
            // assigned to the base-typed out parameter.
            SqlCeWhere.BetweenCondition _cond = null;
            SqlCeWhere where = this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out _cond);
            // The assignment widens the engine-specific BetweenCondition to the common
            // BetweenCondition type, so no cast is needed.
            cond = _cond;
            return where;
        }

        /// <summary>
        /// Appends a comparison conditional expression.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="op">The comparative operator.</param>
        /// <param name="value">The right operand value.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere Compare(Column column, ComparisonOperator op, object value)
        {
            // As with Between, a column that is not a FieldBase makes this cast throw. The column
            // is passed as the left operand, and its type goes through the default DbType mapping.
            return this.Compare(((FieldBase)column).DbType, column, op, value);
        }

        /// <summary>
        /// Appends a comparison conditional expression.
        /// Second return value for ComparisonCondition.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="op">The comparative operator.</param>
        /// <param name="value">The right operand value.</param>
        /// <param name="cond">Return the created ComparisonCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere Compare(Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // This routes through the DbType overload so that the out parameter can be widened
            // from the engine-specific ComparisonCondition.
            return this.Compare(((FieldBase)column).DbType, column, op, value, out cond);
        }

        /// <summary>
        /// Appends a comparison conditional expression.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="op">The comparative operator.</param>
        /// <param name="rightValue">The right operand value.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere Compare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            // use the default SQL data type
            return this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// Appends a comparison conditional expression.
        /// Second return value for ComparisonCondition.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="op">The comparative operator.</param>
        /// <param name="rightValue">The right operand value.</param>
        /// <param name="cond">Return the created ComparisonCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere Compare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // Out arguments are invariant, so a local of the exact engine-specific type is needed
            // to receive the condition before it is widened.
            SqlCeWhere.ComparisonCondition _cond = null;
            SqlCeWhere where = this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out _cond);
            cond = _cond;
            return where;
        }

        /// <summary>
        /// Appends a conditional expression in side range for the value of the left operand.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="rightValues">The right values.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere In(Column column, params object[] rightValues)
        {
            // The column must be a FieldBase. Its DbType selects the default engine type for the
            // left operand and for every value in rightValues.
            return this.In(((FieldBase)column).DbType, column, rightValues);
        }

        /// <summary>
        /// Appends a conditional expression in side range for the value of the left operand.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="cond">Return the created InCondition instance.</param>
        /// <param name="rightValues">The right values.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            // This keeps the out-first order that the params array forces, and goes through the
            // DbType overload that widens the condition.
            return this.In(out cond, ((FieldBase)column).DbType, column, rightValues);
        }

        /// <summary>
        /// Appends a conditional expression in side range for the value of the left operand.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="rightValues">The right values.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere In(System.Data.DbType dbType, object leftValue, params object[] rightValues)
        {
            // use the default SQL data type
            return this.In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Appends a conditional expression in side range for the value of the left operand.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="cond">Return the created InCondition instance.</param>
        /// <param name="rightValues">The right values.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere In(out Telremex.Data.Common.InCondition cond, System.Data.DbType dbType, object leftValue, params object[] rightValues)
        {
            // The same exact-type local is used as in Between and Compare, because an out argument
            // cannot be passed through a base-typed variable.
            SqlCeWhere.InCondition _cond = null;
            SqlCeWhere where = this.In(out _cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
            cond = _cond;
            return where;
        }

        /// <summary>
        /// Appends a "LIKE" conditional expression.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="value">The right operand (i.e., the pattern) value.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere Like(Column column, object value)
        {
            // The column must be a FieldBase. Its DbType is mapped to the default engine type for
            // both the column and the pattern.
            return this.Like(((FieldBase)column).DbType, column, value);
        }

        /// <summary>
        /// Appends a "LIKE" conditional expression.
        /// Second return value for LikeCondition.
        /// </summary>
        /// <param name="column">The left operand column.</param>
        /// <param name="value">The right operand (i.e., the pattern) value.</param>
        /// <param name="cond">Return the created LikeCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        public new SqlCeWhere Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
        {
            // This routes through the DbType overload that widens the engine-specific
            // LikeCondition to the common LikeCondition.
            return this.Like(((FieldBase)column).DbType, column, value, out cond);
        }

        /// <summary>
        /// Appends a "LIKE" conditional expression.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="rightValue">The right operand (i.e., the pattern) value.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere Like(System.Data.DbType dbType, object leftValue, object rightValue)
        {
            // use the default SQL data type
            return this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Appends a "LIKE" conditional expression.
        /// Second return value for LikeCondition.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand value.</param>
        /// <param name="rightValue">The right operand (i.e., the pattern) value.</param>
        /// <param name="cond">Return the created LikeCondition instance.</param>
        /// <returns>Return the current Where instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeWhere Like(System.Data.DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
        {
            // Out arguments are invariant, so a local of the exact engine-specific type receives
            // the condition before it is assigned to the base-typed parameter.
            SqlCeWhere.LikeCondition _cond = null;
            SqlCeWhere where = this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out _cond);
            cond = _cond;
            return where;
        }

        #region Helpers

        /// <summary>
        /// Get the data factory.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            // The factory is the shared SqlCeDataFactory instance. Each nested condition class
            // below returns the same instance, so every part of one Where uses the same factory.
            return SqlCeDataFactory.Instance;
        }

        #endregion

        #region Conditions

        /// <summary>
        /// Represents "BETWEEN" conditional expression for SQL Server Compact Edition.
        /// </summary>
        public abstract class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            /// <summary>
            /// Initializes a new instance of the BetweenCondition class.
            /// </summary>
            /// <param name="container">The SQL container.</param>
            protected BetweenCondition(ISqlContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="value">The value of the component.</param>
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            #region Properties

            /// <summary>
            /// The field starts at the SqlDbType default until it is set. Only derived classes or
            /// code in the same assembly can set it, through the protected internal setter.
            /// </summary>
            private SqlDbType _sqlDbType;
            /// <summary>
            /// Get the SQL data type in the conditional expression.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get { return _sqlDbType; }
                protected internal set { _sqlDbType = value; }
            }

            #endregion

            #region Operator Methods

            /// <summary>
            /// Get the data factory.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                // This returns the same shared factory as the enclosing Where, so the components
                // built for this condition match those of the rest of the clause.
                return SqlCeDataFactory.Instance;
            }

            #region Operands

            /// <summary>
            /// Set the value of the left operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetLeftOperand(object value)
            {
                // The test uses reference comparison on object. Passing the same instance does
                // nothing. A different boxed copy of an equal value counts as a change, and the
                // component is rebuilt.
                if (this.leftOperand != value)
                {
                    // Null is rejected only after the inequality test. So when LeftValue is still
                    // null, passing null skips the whole block and throws nothing.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    // The value is stored before the old component is removed. If the exception
                    // above is thrown, the value and the component are both left as they were.
                    this.leftOperand = value;

                    if (this.leftComponent != null)
                    {
                        // The old component is handed to RemoveComponent before the new one
                        // replaces it. This way the condition is not left holding both the old and
                        // the new component for one operand.
                        this.RemoveComponent(this.leftComponent);
                    }

                    // The new component is built from the value just stored, through
                    // CreateLeftComponent, which a derived class may override.
                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// Set the symbol value of the left minimum operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetMinValue(object value)
            {
                // This is a reference comparison, as for the left operand. Only a different
                // instance, not a different value, starts the rebuild.
                if (this.minValue != value)
                {
                    // Null throws only when the current MinValue is a different reference. If
                    // MinValue is still null, passing null does nothing.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.minValue = value;

                    if (this.minComponent != null)
                    {
                        // The previous minimum component is removed before the new one is created,
                        // so only the latest minimum is kept in the condition.
                        this.RemoveComponent(this.minComponent);
                    }

                    this.minComponent = this.CreateMinComponent(value);
                    this.ArrangeMinComponent();
                }
            }

            /// <summary>
            /// Set the symbol value of the left maximum operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetMaxValue(object value)
            {
                // This is a reference comparison, so the same instance is a no-op. The rules are
                // the same as for the left and minimum operands.
                if (this.maxValue != value)
                {
                    // As with the other operands, null is rejected only when it differs from the
                    // current MaxValue reference.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.maxValue = value;

                    if (this.maxComponent != null)
                    {
                        // The previous maximum component is removed before the new one is created,
                        // so only the latest maximum is kept in the condition.
                        this.RemoveComponent(this.maxComponent);
                    }

                    this.maxComponent = this.CreateMaxComponent(value);
                    this.ArrangeMaxComponent();
                }
            }

            /// <summary>
            /// Create the component of the type above symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // The left operand, minimum and maximum are all built by the single abstract
                // CreateExpressionComponent. A derived class therefore decides how all three
                // render, and the rules for each operand stay alike.
                return this.CreateExpressionComponent(value);
            }

            /// <summary>
            /// Create the component of the left minimum symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateMinComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            /// <summary>
            /// Create the component of the left maximum symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Represents Comparison conditional expression for SQL Server Compact Edition.
        /// </summary>
        public abstract class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            /// <summary>
            /// Initializes a new instance of the ComparisonCondition class.
            /// </summary>
            /// <param name="container">The SQL container.</param>
            protected ComparisonCondition(ISqlContainer container)
                : this(ComparisonOperator.Equal, container)
            {
            }

            /// <summary>
            /// Initializes a new instance of the ComparisonCondition class.
            /// </summary>
            /// <param name="op">The comparative operator.</param>
            /// <param name="container">The SQL container.</param>
            protected ComparisonCondition(ComparisonOperator op, ISqlContainer container)
                : base(op, container)
            {
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="value">The value of the component.</param>
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            #region Properties

            /// <summary>
            /// This starts at the SqlDbType default until it is set through the protected internal
            /// setter.
            /// </summary>
            private SqlDbType _sqlDbType;
            /// <summary>
            /// Get the SQL data type in the conditional expression.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get { return _sqlDbType; }
                protected internal set { _sqlDbType = value; }
            }

            #endregion

            #region Operator Methods

            /// <summary>
            /// Get the data factory.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            #region Operands

            /// <summary>
            /// Set the value of the left operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetLeftOperand(object value)
            {
                // This is a reference comparison. A new boxed value equal to the old one still
                // counts as a change and replaces the component.
                if (this.leftOperand != value)
                {
                    // Null is checked only inside the change test, so it passes without error
                    // while LeftValue is also null.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftOperand = value;

                    if (this.leftOperandComponent != null)
                    {
                        // The old left component is removed before the new one is stored in
                        // LeftComponent.
                        this.RemoveComponent(this.leftOperandComponent);
                    }

                    this.leftOperandComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftOperandComponent);
                }
            }

            /// <summary>
            /// Set the value of the right operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetRightOperand(object value)
            {
                // The right operand follows the same rules as the left: a reference test first,
                // then a null check, then the value is stored and the component replaced.
                if (this.rightOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.rightOperand = value;

                    if (this.rightOperandComponent != null)
                    {
                        // The old right component is removed before it is replaced, so the
                        // comparison keeps one component per side.
                        this.RemoveComponent(this.rightOperandComponent);
                    }

                    this.rightOperandComponent = this.CreateRightComponent(value);
                    this.Initialize();
                }
            }

            /// <summary>
            /// Create the component of the left operand symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // Both sides use the same abstract factory method, so the derived class controls
                // how both operands render.
                return this.CreateExpressionComponent(value);
            }

            /// <summary>
            /// Create the component of the right operand symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Represents ComplexCondition helper class for SQL Server Compact Edition.
        /// </summary>
        protected internal abstract class ComplexCondition : Telremex.Data.Common.ComplexCondition
        {
            /// <summary>
            /// Initializes a new instance of the ComplexCondition class.
            /// </summary>
            /// <param name="container">The SQL container.</param>
            protected ComplexCondition(ISqlContainer container)
                : base(container)
            {
            }

            #region Helpers

            /// <summary>
            /// Get the data factory.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                // This returns the shared SqlCeDataFactory instance, the same one used by the
                // Where that owns this complex condition.
                return SqlCeDataFactory.Instance;
            }

            #endregion

            #region Operator Methods

            /// <summary>
            /// Appends "BETWEEN" conditional expression. Left operand and minimum value are explicitly require for SQL data type.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left operand value.</param>
            /// <param name="minValue">The minimum value of the right operand.</param>
            /// <param name="maxValue">The maximum value of the right operand.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue);

            /// <summary>
            /// Appends "BETWEEN" conditional expression. Left operand and minimum value are explicitly require for SQL data type.
            /// Second return value for BetweenCondition.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left operand value.</param>
            /// <param name="minValue">The minimum value of the right operand.</param>
            /// <param name="maxValue">The maximum value of the right operand.</param>
            /// <param name="cond">Return the created BetweenCondition instance.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlCeWhere.BetweenCondition cond);

            /// <summary>
            /// Appends a comparison expression. Left operand and right operand are explicitly require for SQL data type.
            /// The comparative operator is required.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left operand value.</param>
            /// <param name="op">The comparative operator.</param>
            /// <param name="rightValue">The right operand value.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue);

            /// <summary>
            /// Appends a comparison expression. Left operand and right operand are explicitly require for SQL data type.
            /// The comparative operator is required. Second return value for ComparisonCondition.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left operand value.</param>
            /// <param name="op">The comparative operator.</param>
            /// <param name="rightValue">The right operand value.</param>
            /// <param name="cond">Return the created ComparisonCondition instance.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out SqlCeWhere.ComparisonCondition cond);

            /// <summary>
            /// Appends a conditional expression in side range for the value of the left operand.
            /// Left operand and right operands are explicitly require for SQL data type.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left value.</param>
            /// <param name="rightValues">The right values.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues);

            /// <summary>
            /// Appends a conditional expression in side range for the value of the left operand.
            /// Left operand and right operands are explicitly require for SQL data type.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left value.</param>
            /// <param name="cond">Return the created InCondition instance.</param>
            /// <param name="rightValues">The right values.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition In(out SqlCeWhere.InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues);

            /// <summary>
            /// Appends "LIKE" conditional expression. Left operand and pattern are explicitly require for SQL data type.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left operand value.</param>
            /// <param name="rightValue">The right operand (i.e., the pattern) value.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue);

            /// <summary>
            /// Appends "LIKE" conditional expression. Left operand and pattern are explicitly require for SQL data type.
            /// Second return value for LikeCondition.
            /// </summary>
            /// <param name="sqlDbType">The SQL data type.</param>
            /// <param name="leftValue">The left operand value.</param>
            /// <param name="rightValue">The right operand (i.e., the pattern) value.</param>
            /// <param name="cond">Return the created LikeCondition instance.</param>
            /// <returns>Return the current ComplexCondition instance.</returns>
            public abstract SqlCeWhere.ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue, out SqlCeWhere.LikeCondition cond);

            #endregion
        }

        /// <summary>
        /// Represents "IN" conditional expression for SQL Server Compact Edition.
        /// </summary>
        public abstract class InCondition : Telremex.Data.Common.InCondition
        {
            /// <summary>
            /// Initializes a new instance of the InCondition class.
            /// </summary>
            /// <param name="container">The SQL container.</param>
            protected InCondition(ISqlContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="container">The SQL container.</param>
            /// <param name="value">The value of the component.</param>
            protected abstract ISqlComponent CreateExpressionComponent(ISqlContainer container, object value);

            #region Properties

            /// <summary>
            /// This starts at the SqlDbType default until it is set through the protected internal
            /// setter.
            /// </summary>
            private SqlDbType _sqlDbType;
            /// <summary>
            /// Get the SQL data type in the conditional expression.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get { return _sqlDbType; }
                protected internal set { _sqlDbType = value; }
            }

            #endregion

            #region Helpers

            /// <summary>
            /// Get the data factory.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            #endregion

            #region Operator Methods

            #region Operands

            /// <summary>
            /// Set the value of the left operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetLeftOperand(object value)
            {
                // This is a reference comparison. Only a different instance rebuilds the left
                // component.
                if (this.leftValue != value)
                {
                    // Null is rejected only when it differs from the current LeftValue. While
                    // LeftValue is null, passing null does nothing.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftValue = value;

                    if (this.leftComponent != null)
                    {
                        // The old left component is removed before the new one is stored.
                        this.RemoveComponent(this.leftComponent);
                    }

                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Create the component of the left operand symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // The left operand is created with this condition as its container. Right operands
                // instead get whatever container the caller passes, so each value in the list can
                // belong to a different container.
                return this.CreateExpressionComponent(this, value);
            }

            /// <summary>
            /// Create the component of the right operand symbol value.
            /// </summary>
            /// <param name="container">The SQL container.</param>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                // The container comes from the caller and is not this condition. Unlike in the
                // other condition classes, the abstract factory here takes the container as an
                // argument.
                return this.CreateExpressionComponent(container, value);
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Represents "LIKE" conditional expression for SQL Server Compact Edition.
        /// </summary>
        public abstract class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            /// <summary>
            /// Initializes a new instance of the LikeCondition class.
            /// </summary>
            /// <param name="container">The SQL container.</param>
            protected LikeCondition(ISqlContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="value">The value of the component.</param>
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            #region Properties

            /// <summary>
            /// This starts at the SqlDbType default until it is set through the protected internal
            /// setter.
            /// </summary>
            private SqlDbType _sqlDbType;
            /// <summary>
            /// Get the SQL data type in the conditional expression.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get { return _sqlDbType; }
                protected internal set { _sqlDbType = value; }
            }

            #endregion

            #region Operator Methods

            /// <summary>
            /// Get the data factory.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            #region Operands

            /// <summary>
            /// Set the value of the left operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetLeftOperand(object value)
            {
                // This is a reference comparison. The same instance does nothing, while an equal
                // value in a new box replaces the component.
                if (this.leftValue != value)
                {
                    // Null throws only when it differs from the current LeftValue reference.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftValue = value;

                    if (this.leftComponent != null)
                    {
                        // The old left component is removed before the new one is stored.
                        this.RemoveComponent(this.leftComponent);
                    }

                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// Set the value of the right operand.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override void SetRightOperand(object value)
            {
                // The pattern follows the same reference test, null check and component swap as
                // the left operand.
                if (this.rightValue != value)
                {
                    // A null pattern is rejected only when RightValue is not already null.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.rightValue = value;

                    if (this.rightComponent != null)
                    {
                        // The old pattern component is removed before it is replaced, so only the
                        // latest pattern is kept.
                        this.RemoveComponent(this.rightComponent);
                    }

                    this.rightComponent = this.CreateRightComponent(value);
                    this.ArrangeRightComponent();
                }
            }

            /// <summary>
            /// Create the component of the left operand symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // Both the column side and the pattern go through the same abstract factory, so
                // one derived class decides how both are rendered.
                return this.CreateExpressionComponent(value);
            }

            /// <summary>
            /// Create the component of the right operand symbol value.
            /// </summary>
            /// <param name="value">The symbol value.</param>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            #endregion

            #endregion
        }

        #endregion
    }
}
