/*
 * Builds the WHERE clause of a MySQL UPDATE statement so that conditions resolve their column
 * operands against the columns of the table being updated. MySqlUpdateWhere holds the target table
 * and passes it to its private root container, InternalSql. The Between, Compare, In and Like
 * methods of InternalSql create table-aware condition subclasses and hand each one that table.
 * Each condition turns a Column operand into a backtick-quoted column component found in the
 * table, and any other value into a typed value component, while its AddComponent override fills
 * fixed operand slots in order. Changing the table on the clause is forwarded to the root
 * container, which then clears the conditions built against the previous table.
 */
using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace Telremex.Data.MySql.Conditions
{
    /// <summary>
    /// Represents the where clause of update sql.
    /// </summary>
    public sealed class MySqlUpdateWhere : MySqlWhere
    {
        #region Private Members

        /// <summary>
        /// The table whose columns the conditions of this clause must come from;
        /// CreateComplexCondition hands it to the root container when that container is created.
        /// </summary>
        private MySqlUpdateTable mUpdateTable;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize an update where clause.
        /// </summary>
        /// <param name="table">The table to be updated.</param>
        /// <param name="container">Its container.</param>
        public MySqlUpdateWhere(MySqlUpdateTable table, ISqlContainer container)
            : base(container)
        {
            // Goes through the property setter, so a root container that already exists at this
            // point receives the table too; otherwise only the field is set, and
            // CreateComplexCondition passes the table along later.
            this.UpdateTable = table;
        }

        #endregion

        #region Version Public Properties Methods

        /// <summary>
        /// The table to be updated.
        /// </summary>
        internal MySqlUpdateTable UpdateTable
        {
            get
            {
                return mUpdateTable;
            }
            set
            {
                // Assigning the same table again does nothing, so the root container is neither
                // cleared nor marked changed without need.
                if (mUpdateTable != value)
                {
                    mUpdateTable = value;

                    // RootSql is null until a root container exists; in that case only this field
                    // changes, and CreateComplexCondition later reads it when it builds the
                    // container.
                    if (this.RootSql != null)
                    {
                        // Forwarding keeps the clause and its root container on the same table;
                        // the container's setter then clears its existing conditions if it already
                        // had a table.
                        this.RootSql.UpdateTable = value;
                    }
                }
            }
        }

        /// <summary>
        /// Root sql container.
        /// </summary>
        private new InternalSql RootSql
        {
            get
            {
                // Hides the base member with a typed view of complexCondition; the as cast yields
                // null when that field is empty or holds something other than an InternalSql.
                return this.complexCondition as InternalSql;
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Create the sql container.
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The new container gets the table held at this moment and this clause as its
            // container; no reference is kept here, and RootSql reads the root container back only
            // through the complexCondition field.
            new InternalSql(mUpdateTable, this);
        }

        #endregion

        /// <summary>
        /// Sql container.
        /// </summary>
        private sealed class InternalSql : MySqlWhere.ComplexCondition
        {
            #region Constructors

            /// <summary>
            /// Initialize an update sql container.
            /// </summary>
            /// <param name="table">The table to be updated.</param>
            /// <param name="container">Its update where clause.</param>
            public InternalSql(MySqlUpdateTable table, ISqlContainer container)
                : base(container)
            {
                // Sets the field directly instead of through UpdateTable, so construction neither
                // clears conditions nor sets Changed.
                mUpdateTable = table;
            }

            #endregion

            #region Private Members

            /// <summary>
            /// Table handed to every condition this container creates, so that their Column
            /// operands are looked up among its columns.
            /// </summary>
            private MySqlUpdateTable mUpdateTable;

            /// <summary>
            /// The table to be updated.
            /// </summary>
            internal MySqlUpdateTable UpdateTable
            {
                get
                {
                    return mUpdateTable;
                }
                set
                {
                    if (mUpdateTable != value)
                    {
                        // Conditions already added were resolved against the old table's columns,
                        // so they are cleared; the first assignment, from null, skips the
                        // clearing.
                        if (mUpdateTable != null)
                        {
                            this.Clear();
                        }
                        mUpdateTable = value;
                        // Marks the container so that its SQL text is produced again for the new
                        // table.
                        base.Changed = true;
                    }
                }
            }

            /// <summary>
            /// Its update where clause.
            /// </summary>
            internal MySqlUpdateWhere UpdateWhere
            {
                get
                {
                    // Null when the container above this one is not a MySqlUpdateWhere.
                    return this.GetSqlContainer() as MySqlUpdateWhere;
                }
            }

            #endregion

            #region Overridden Methods

            /// <summary>
            /// Builds a between condition from a MySQL type, a left operand and both bounds. The
            /// condition is constructed with this container and the update table, and the method
            /// returns this container rather than the condition so that calls can be chained. Use
            /// the out overload to get the condition itself.
            /// </summary>
            public override MySqlWhere.ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue)
            {
                MySqlUpdateWhere.BetweenCondition cond = new MySqlUpdateWhere.BetweenCondition(mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// Same steps as the overload above, but the new condition is also handed back through
            /// cond so the caller can change it later; CreateBetween relies on this.
            /// </summary>
            public override MySqlWhere.ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue, out MySqlWhere.BetweenCondition cond)
            {
                cond = new MySqlUpdateWhere.BetweenCondition(mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// Creates a comparison condition for op with this container and the update table, sets
            /// its type and then both operands, and returns this container for chaining.
            /// </summary>
            public override MySqlWhere.ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                MySqlUpdateWhere.ComparisonCondition cond = new MySqlUpdateWhere.ComparisonCondition(op, mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Out variant of Compare used by CreateCompare; the condition is built in the same
            /// order as in the overload above, type first and then the operands.
            /// </summary>
            public override MySqlWhere.ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue, out MySqlWhere.ComparisonCondition cond)
            {
                cond = new MySqlUpdateWhere.ComparisonCondition(op, mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Copies every element of rightValues into RightOperands with AddRange; a call with no
            /// extra values gets an empty params array, so nothing is added.
            /// </summary>
            public override MySqlWhere.ComplexCondition In(MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
            {
                MySqlUpdateWhere.InCondition cond = new MySqlUpdateWhere.InCondition(mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// The out parameter comes first here because a params parameter must be the last one,
            /// unlike the other out overloads, where cond is last.
            /// </summary>
            public override MySqlWhere.ComplexCondition In(out MySqlWhere.InCondition cond, MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
            {
                cond = new MySqlUpdateWhere.InCondition(mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// Creates a like condition with a left operand and a pattern operand and returns this
            /// container for chaining.
            /// </summary>
            public override MySqlWhere.ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue)
            {
                MySqlUpdateWhere.LikeCondition cond = new MySqlUpdateWhere.LikeCondition(mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Out variant of Like used by CreateLike.
            /// </summary>
            public override MySqlWhere.ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue, out MySqlWhere.LikeCondition cond)
            {
                cond = new MySqlUpdateWhere.LikeCondition(mUpdateTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Create a between condition.
            /// </summary>
            /// <param name="dbType">Column data type.</param>
            /// <param name="leftValue">The left operand.</param>
            /// <param name="minValue">The minimum value.</param>
            /// <param name="maxValue">The maximum value.</param>
            /// <returns>A between condition.</returns>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                MySqlWhere.BetweenCondition cond = null;
                // Maps the generic DbType to its default MySQL type through MySqlDbTypeMapper,
                // then delegates to the out overload so the created
                // MySqlUpdateWhere.BetweenCondition can be returned as the common base type.
                this.Between(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            /// <summary>
            /// Create a comparison condition.
            /// </summary>
            /// <param name="dbType">Column data type.</param>
            /// <param name="leftValue">The left operand.</param>
            /// <param name="op">Comparison operator.</param>
            /// <param name="rightValue">The right operand.</param>
            /// <returns>A comparison condition.</returns>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                MySqlWhere.ComparisonCondition cond = null;
                // Same route as CreateBetween: the type is mapped first, then the out overload of
                // Compare supplies the condition that is returned.
                this.Compare(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// Create a in condition.
            /// </summary>
            /// <param name="dbType">Column data type.</param>
            /// <param name="leftValue">The left operand.</param>
            /// <param name="rightValues">The element of the right operand.</param>
            /// <returns>A in condition.</returns>
            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                MySqlWhere.InCondition cond = null;
                // rightValues is passed on as an array to the params parameter, so its elements
                // become the right operands rather than the array becoming a single operand.
                this.In(out cond, MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValues);
                return cond;
            }

            /// <summary>
            /// Create a like condition.
            /// </summary>
            /// <param name="dbType">Column data type.</param>
            /// <param name="leftValue">The left operand.</param>
            /// <param name="rightValue">The right operand.</param>
            /// <returns>A like condition.</returns>
            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                MySqlWhere.LikeCondition cond = null;
                // Maps the type, then delegates to the out overload of Like and returns the
                // condition it produced.
                this.Like(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            #endregion
        }

        #region Condition

        /// <summary>
        /// Represents a between condition.
        /// </summary>
        public sealed class BetweenCondition : MySqlWhere.BetweenCondition
        {
            #region Constructors

            /// <summary>
            /// Initialize a between condition.
            /// </summary>
            /// <param name="table">The table to be updated.</param>
            /// <param name="container">Its container.</param>
            public BetweenCondition(MySqlUpdateTable table, ISqlContainer container)
                : base(container)
            {
                // Kept so that CreateExpressionComponent can resolve Column operands against the
                // updated table.
                mUpdateTable = table;
            }

            #endregion Constructors

            #region Private Members

            /// <summary>
            /// Table used to resolve Column operands. If it is null, the lookup throws, the bare
            /// catch catches that exception, and any Column operand ends in ThrowColumnNotFound.
            /// </summary>
            private MySqlUpdateTable mUpdateTable;

            #endregion

            #region Overridden Methods

            /// <summary>
            /// Add an sql component.
            /// </summary>
            /// <param name="component">The sql component to be added.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Only column and value components fill operand slots. They are matched by
                // reference against the left, min and max slots before any new slot is used.
                if (component is GColumnComponent || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        // A component already in a slot is registered with the base class again
                        // only when it has no site or its site belongs to another container, so
                        // re-adding a component already attached here does nothing.
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else if (component == this.minComponent)
                    {
                        if (this.minComponent.Site == null || this.minComponent.Site.Container != this)
                        {
                            base.AddMinValueComponent();
                        }
                    }
                    else if (component == this.maxComponent)
                    {
                        if (this.maxComponent.Site == null || this.maxComponent.Site.Container != this)
                        {
                            base.AddMaxValueComponent();
                        }
                    }
                    else
                    {
                        // A new operand fills the first empty slot in the order left, min, max.
                        // For example, adding a column, then 1, then 10 gives left = column, min =
                        // 1 and max = 10; a fourth operand reaches ThrowComponentExists.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else if (this.minComponent == null)
                        {
                            this.minComponent = component;
                            base.AddMinValueComponent();
                        }
                        else if (this.maxComponent == null)
                        {
                            this.maxComponent = component;
                            base.AddMaxValueComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Any other SqlComponent is handed to the base class unchanged.
                    base.AddComponent(component);
                }
                else
                {
                    // Everything else is rejected, and the error lists the three accepted types.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component"
                        , this
                        , new Type[]
                        {
                            typeof(GColumnComponent)
                            , typeof(MySqlValueComponent)
                            , typeof(SqlComponent)
                        });
                }
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="value">The left or right operand.</param>
            /// <returns>An expression component.</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Chooses the component by the kind of operand: a Column, another non-null value,
                // or null. Each branch also assigns the condition's MySqlDbType, replacing
                // whatever type it held before, so the type follows the most recently created
                // operand.
                ISqlComponent sqlComponent = null;

                // A Column operand must belong to the update table. A null result from the Columns
                // indexer is turned into an exception, so a missing column and any exception from
                // the lookup both end in ThrowColumnNotFound with the column's name.
                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlUpdateColumn mySqlColumn = null;
                    try
                    {
                        mySqlColumn = mUpdateTable.Columns[column];
                        if (mySqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
                    }

                    // The column component is owned by this condition, so its backtick-quoted name
                    // is registered with this condition when SQL is built. Its type comes from the
                    // column's DbType, not from any value.
                    sqlComponent = new GColumnComponent(mySqlColumn, this);

                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)column).DbType);
                }
                else if (value != null)
                {
                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    // Sql component for value.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, this);
                }
                else
                {
                    // Set data type.
                    MySqlDbType = MySqlDbType.Blob;

                    // Sql component for null.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, this);
                }

                // sqlComponent is assigned in every branch, so the result is not null when no
                // exception is thrown. A null operand does not raise an error; it becomes a
                // Blob-typed value component holding null.
                return sqlComponent;
            }

            #endregion
        }

        /// <summary>
        /// Represents a comparison condition.
        /// </summary>
        public sealed class ComparisonCondition : MySqlWhere.ComparisonCondition
        {
            #region Constructors

            /// <summary>
            /// Initialize a comparison condition.
            /// </summary>
            /// <param name="table">The table to be updated.</param>
            /// <param name="container">Its container.</param>
            public ComparisonCondition(MySqlUpdateTable table, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                // Defaults the operator to Equal when none is given.
                mUpdateTable = table;
            }

            /// <summary>
            /// Initialize a comparison condition.
            /// </summary>
            /// <param name="op">Comparison operator.</param>
            /// <param name="table">The table to be updated.</param>
            /// <param name="container">Its container.</param>
            public ComparisonCondition(ComparisonOperator op, MySqlUpdateTable table, ISqlContainer container)
                : base(op, container)
            {
                // Used by both Compare overloads of InternalSql, which pass the operator
                // explicitly.
                mUpdateTable = table;
            }

            #endregion Constructors

            #region Private Members

            /// <summary>
            /// Table used to resolve Column operands of this comparison; the lookup rules are the
            /// same as in BetweenCondition.
            /// </summary>
            private MySqlUpdateTable mUpdateTable;

            #endregion Private Members

            #region Overridden Methods

            /// <summary>
            /// Add an sql component.
            /// </summary>
            /// <param name="component">The sql component to be added.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Column and value components fill the two operand slots. They are matched by
                // reference first, so an operand that is already held does not take a second slot.
                if (component is GColumnComponent || component is MySqlValueComponent)
                {
                    if (component == this.leftOperandComponent)
                    {
                        // Re-registers the left operand only when it is detached or attached
                        // elsewhere, which keeps it from being registered here twice.
                        if (this.leftOperandComponent.Site == null || this.leftOperandComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftOperandComponent);
                        }
                    }
                    else if (component == this.rightOperandComponent)
                    {
                        if (this.rightOperandComponent.Site == null || this.rightOperandComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        // New operands fill the left slot first, then the right one. For example,
                        // a Price column followed by 5 gives left = Price and right = 5; a third
                        // operand reaches ThrowComponentExists.
                        if (this.leftOperandComponent == null)
                        {
                            this.leftOperandComponent = component;
                            base.AddLeftOperandComponent(this.leftOperandComponent);
                        }
                        else if (this.rightOperandComponent == null)
                        {
                            this.rightOperandComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    // The operator component goes to the base class. Unlike the other conditions,
                    // a general SqlComponent is not accepted here; it falls through to the error
                    // below.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component"
                        , this
                        , new Type[]
                        {
                            typeof(GColumnComponent)
                            , typeof(MySqlValueComponent)
                            , typeof(ComparisonOperatorComponent)
                        });
                }
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="value">The left or right operand.</param>
            /// <returns>An expression component.</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent sqlComponent = null;

                // Resolves operands as BetweenCondition does. A Column must be found in the update
                // table or the call ends in ThrowColumnNotFound; other values are typed from their
                // CLR type, and null becomes a Blob value.
                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlUpdateColumn mySqlColumn = null;
                    try
                    {
                        mySqlColumn = mUpdateTable.Columns[column];
                        if (mySqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
                    }

                    // The MySqlDbType assignment that follows replaces the earlier type, so the
                    // comparison's type matches whichever operand was created last, for example
                    // the column's DbType if the column is created after the value.
                    sqlComponent = new GColumnComponent(mySqlColumn, this);

                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)column).DbType);
                }
                else if (value != null)
                {
                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    // Sql component for value.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, this);
                }
                else
                {
                    // Set data type.
                    MySqlDbType = MySqlDbType.Blob;

                    // Sql component for null.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return sqlComponent;
            }

            #endregion
        }

        /// <summary>
        /// Represents a in condition.
        /// </summary>
        public sealed class InCondition : MySqlWhere.InCondition
        {
            #region Constructors

            /// <summary>
            /// Initialize a in condition.
            /// </summary>
            /// <param name="table">The table to be updated.</param>
            /// <param name="container">Its container.</param>
            public InCondition(MySqlUpdateTable table, ISqlContainer container)
                : base(container)
            {
                // Kept so that the left operand and each right-hand value that is a Column can be
                // resolved against the updated table.
                mUpdateTable = table;
            }

            #endregion Constructors

            #region Private Members

            /// <summary>
            /// Table used by CreateExpressionComponent for Column operands; the lookup rules match
            /// those of the other conditions.
            /// </summary>
            private MySqlUpdateTable mUpdateTable;

            #endregion

            #region Overridden Methods

            /// <summary>
            /// Add an sql component.
            /// </summary>
            /// <param name="component">The sql component to be added.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // This override keeps only the left slot. Once that slot is filled, any other
                // column or value component passed here reaches ThrowComponentExists.
                if (component is GColumnComponent || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        // Re-registers the held left operand only when it has no site or its site
                        // belongs to another container.
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else
                    {
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent 
                    || component is Telremex.Data.Common.SqlContainer)
                {
                    // Besides plain SqlComponent instances, whole SqlContainer instances are
                    // passed to the base class; this is the only condition here that accepts a
                    // container as a component.
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists the four accepted types, including SqlContainer.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component"
                        , this
                        , new Type[]
                        {
                            typeof(GColumnComponent)
                            , typeof(MySqlValueComponent)
                            , typeof(SqlComponent)
                            , typeof(Telremex.Data.Common.SqlContainer)
                        });
                }
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="container"> The sql container.</param>
            /// <param name="value">The left or right operand.</param>
            /// <returns>An expression component.</returns>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                ISqlComponent sqlComponent = null;

                // Column resolution and typing match the other conditions. The difference is that
                // the new component is attached to the container argument rather than to this
                // condition, so the caller decides where each operand lives.
                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlUpdateColumn mySqlColumn = null;
                    try
                    {
                        mySqlColumn = mUpdateTable.Columns[column];
                        if (mySqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
                    }

                    // Passing container instead of this lets a right-hand operand belong to a
                    // container other than the condition itself.
                    sqlComponent = new GColumnComponent(mySqlColumn, container);

                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)column).DbType);
                }
                else if (value != null)
                {
                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    // Sql component for value.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, container);
                }
                else
                {
                    // Set data type.
                    MySqlDbType = MySqlDbType.Blob;

                    // Sql component for null.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, container);
                }

                // As in the other conditions, each branch assigns a new component, and MySqlDbType
                // ends up set from the last operand created.
                return sqlComponent;
            }

            #endregion
        }

        /// <summary>
        /// Represents a like condition.
        /// </summary>
        public sealed class LikeCondition : MySqlWhere.LikeCondition
        {
            #region Constructors

            /// <summary>
            /// Initialize a like condition.
            /// </summary>
            /// <param name="table">The table to be updated.</param>
            /// <param name="container">Its container.</param>
            public LikeCondition(MySqlUpdateTable table, ISqlContainer container)
                : base(container)
            {
                // Kept so that Column operands on either side of the pattern are resolved against
                // the updated table.
                mUpdateTable = table;
            }

            #endregion Constructors

            #region Private Members

            /// <summary>
            /// Table used to resolve Column operands of this like condition.
            /// </summary>
            private MySqlUpdateTable mUpdateTable;

            #endregion Private Members

            #region Overridden Methods

            /// <summary>
            /// Add an sql component.
            /// </summary>
            /// <param name="component">The sql component to be added.</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Column and value components fill the left and right slots and are matched by
                // reference, so re-adding a held operand never takes a new slot.
                if (component is GColumnComponent || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        // Re-registers the left operand only when it has no site or its site
                        // belongs to another container.
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else if (component == this.rightComponent)
                    {
                        if (this.rightComponent.Site == null || this.rightComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        // New operands fill the left slot, then the right one. For example, a Name
                        // column followed by the pattern 'A%' gives left = Name and right = 'A%';
                        // a third operand reaches ThrowComponentExists.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else if (this.rightComponent == null)
                        {
                            this.rightComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Other SqlComponent instances go to the base class; any other kind is
                    // rejected below.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component"
                        , this
                        , new Type[]
                        {
                            typeof(GColumnComponent)
                            , typeof(MySqlValueComponent)
                            , typeof(SqlComponent)
                        });
                }
            }

            /// <summary>
            /// Create an expression component.
            /// </summary>
            /// <param name="value">The left or right operand.</param>
            /// <returns>An expression component.</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent sqlComponent = null;

                // A Column must exist in the update table, or the call ends in
                // ThrowColumnNotFound. Non-null values take the mapper's default type for their
                // CLR type, and null becomes a Blob value.
                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlUpdateColumn mySqlColumn = null;
                    try
                    {
                        mySqlColumn = mUpdateTable.Columns[column];
                        if (mySqlColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
                    }

                    // The MySqlDbType assignment that follows replaces any earlier type, so the
                    // condition's type follows the operand created last.
                    sqlComponent = new GColumnComponent(mySqlColumn, this);

                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)column).DbType);
                }
                else if (value != null)
                {
                    // Set data type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());

                    // Sql component for value.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, this);
                }
                else
                {
                    // Set data type.
                    MySqlDbType = MySqlDbType.Blob;

                    // Sql component for null.
                    sqlComponent = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return sqlComponent;
            }

            #endregion
        }

        #endregion

        #region Component

        /// <summary>
        /// Represents a column.
        /// </summary>
        private sealed class GColumnComponent : ColumnComponent
        {
            #region Constructors

            /// <summary>
            /// Initialize a column name component.
            /// </summary>
            /// <param name="column">The column to be used.</param>
            /// <param name="container">Its container.</param>
            internal GColumnComponent(ColumnComponent column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Initialize a column name component.
            /// </summary>
            /// <param name="column">The column to be used.</param>
            /// <param name="table">The table to be used.</param>
            /// <param name="container">Its container.</param>
            internal GColumnComponent(Column column, MySqlUpdateTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            #endregion

            #region Overridden Methods

            /// <summary>
            /// Registers the column's quoted name with its container only while Changed is set,
            /// then clears Changed, so an unchanged component adds nothing on later builds. It
            /// reports success in every case, including when no container is found.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool bSuccess = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // The registered text is the backtick-quoted form from ColumnName, not the
                        // raw name.
                        container.RegisterSql(this, ColumnName);
                    }

                    bSuccess = true; // Build success.
                    // Changed is cleared even when there was no container, so the name is not
                    // registered on a later build unless Changed is set again.
                    this.Changed = false; // Cancel build.
                }
                else
                {
                    bSuccess = true; // Build success.
                }
                return bSuccess;
            }

            #endregion

            #region Internal Members

            /// <summary>
            /// Get the sql of the column name.
            /// </summary>
            internal string ColumnName
            {
                get
                {
                    // Wraps the base name in MySQL identifier backticks; for example, Price
                    // becomes `Price`.
                    return string.Format("`{0}`", base.Name);
                }
            }

            #endregion
        }

        #endregion
    }
}
