namespace Telremex.Data.SqlClient
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using Telremex.Data.Common;
    using Telremex.Data.Extender;
    using Telremex.Collections;

    #region SqlJoinOn

    /// <summary>
    /// This class is used to determine the search condition for a connecting operation.
    /// </summary>
    public sealed class SqlJoinOn : Telremex.Data.Common.On
    {
        /// <summary>
        /// Set once in the constructor through SetTablesValue. Every condition built here resolves
        /// its column operands against this same collection.
        /// </summary>
        private SqlSelectTableCollection _tables;

        /// <summary>
        /// Initializes a new instance of the SqlJoinOn class.
        /// </summary>
        /// <param name="tables">The SqlSelectTableCollection object that records all the tables and views involved in a SELECT statement.</param>
        /// <param name="container">The parent SQL container of this component.</param>
        public SqlJoinOn(SqlSelectTableCollection tables, ISqlContainer container) : base(container)
        {
            // This subscribes to the collection's CollectionChanged event, so conditions can be
            // dropped when their tables are removed.
            this.SetTablesValue(tables);
        }

        #region Condition Builder

        /// <summary>
        /// Adds an opening bracket to the join ON clause.
        /// </summary>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn OpenCurveBracket()
        {
            base.OpenCurveBracket();
            return this;
        }

        /// <summary>
        /// Adds a closing bracket to the join ON clause.
        /// </summary>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn CloseCurveBracket()
        {
            base.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// Values the logical operator AND to the join ON clause.
        /// </summary>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn And()
        {
            base.And();
            return this;
        }

        /// <summary>
        /// Values the logical operator OR to the join ON clause.
        /// </summary>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Or()
        {
            base.Or();
            return this;
        }

        /// <summary>
        /// Builds a BETWEEN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the left value, the maximum value and the minimum value of the specified BETWEEN condition.</param>
        /// <param name="leftValue">The left value of the specified BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the specified BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the specified BETWEEN condition.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
        {
            // The condition gets this clause as its container. That is the only link between them
            // here, since the method never adds the condition itself. The local is therefore
            // unused after the property assignments.
            BetweenCondition between = new BetweenCondition(_tables, this);

            // The type is set before the operands. The CreateOperandComponent of each condition
            // also assigns SqlDbType for every operand it converts, so the last operand converted
            // decides the stored type.
            between.SqlDbType = sqlDbType;
            between.LeftOperand = leftValue;
            between.MinValue = minValue;
            between.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// Builds a BETWEEN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the left value, the maximum value and the minimum value of the BETWEEN condition.</param>
        /// <param name="leftValue">The left value of the BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the BETWEEN condition.</param>
        /// <param name="cond">Returns the BETWEEN condition built.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            // This is the same as the overload without cond, except that the caller gets the
            // condition back.
            cond = new BetweenCondition(_tables, this);

            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// Builds a BETWEEN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="column">The column as the left value of the specified BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the specified BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the specified BETWEEN condition.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Between(Column column, object minValue, object maxValue)
        {
            // A Column supplies its DbType, so this call goes through the DbType overload. That
            // overload maps the DbType to a default SqlDbType.
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Builds a BETWEEN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="column">The column as the left value of the BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the BETWEEN condition.</param>
        /// <param name="cond">Returns the BETWEEN condition built.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
        {
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Builds a BETWEEN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the left value of the specified BETWEEN condition.</param>
        /// <param name="leftValue">The left value of the specified BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the specified BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the specified BETWEEN condition.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // GetDefaultSqlDbType picks one SqlDbType per DbType. Use the SqlDbType overload when
            // a different SQL Server type is wanted.
            return this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Builds a BETWEEN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the left value of the BETWEEN condition.</param>
        /// <param name="leftValue">The left value of the BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the BETWEEN condition.</param>
        /// <param name="cond">Returns the BETWEEN condition built.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            return this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Builds a comparison condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the right value of the specified comparison condition.</param>
        /// <param name="leftValue">The left value of the specified comparison condition.</param>
        /// <param name="op">The comparison operator of the specified comparison condition.</param>
        /// <param name="rightValue">The right value of the specified comparison condition.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue)
        {
            // The operator is fixed at construction. Only the type and the operands are assigned
            // afterwards.
            ComparisonCondition compare = new ComparisonCondition(op, _tables, this);

            compare.SqlDbType = sqlDbType;
            compare.LeftOperand = leftValue;
            compare.RightOperand = rightValue;
            
            return this;
        }

        /// <summary>
        /// Builds a comparison condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the right value of the comparison condition.</param>
        /// <param name="leftValue">The left value of the comparison condition.</param>
        /// <param name="op">The comparison operator of the comparison condition.</param>
        /// <param name="rightValue">The right value of the comparison condition.</param>
        /// <param name="cond">Returns the comparison condition built.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            cond = new ComparisonCondition(op, _tables, this);

            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            
            return this;
        }

        /// <summary>
        /// Builds a comparison condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="column">The column as the left value of the specified comparison condition.</param>
        /// <param name="op">The comparison operator of the specified comparison condition.</param>
        /// <param name="value">The right value of the specified comparison condition.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Compare(Column column, CompareOperator op, object value)
        {
            // The column is the left operand. Its DbType is used for the condition, even though
            // the parameter summary speaks of the type of the right value.
            return this.Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Builds a comparison condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="column">The column as the left value of the comparison condition.</param>
        /// <param name="op">The comparison operator of the comparison condition.</param>
        /// <param name="value">The right value of the comparison condition.</param>
        /// <param name="cond">Returns the comparison condition built.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Compare(Column column, CompareOperator op, object value, out ComparisonCondition cond)
        {
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// Builds a comparison condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the right value of the specified comparison condition.</param>
        /// <param name="leftValue">The left value of the specified comparison condition.</param>
        /// <param name="op">The comparison operator of the specified comparison condition.</param>
        /// <param name="rightValue">The right value of the specified comparison condition.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            return this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// Builds a comparison condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the right value of the comparison condition.</param>
        /// <param name="leftValue">The left value of the comparison condition.</param>
        /// <param name="op">The comparison operator of the comparison condition.</param>
        /// <param name="rightValue">The right value of the comparison condition.</param>
        /// <param name="cond">Returns the comparison condition built.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            // GetDefaultSqlDbType is applied first, so the DbType overloads always end in the
            // SqlDbType overloads.
            return this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
        }

        /// <summary>
        /// Builds an IN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the right values of the specified IN condition.</param>
        /// <param name="leftValue">The left value of the specified IN condition.</param>
        /// <param name="rightValues">Used to record all right values in the IN clause.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // When rightValues is empty, no right operand is added. The condition is still created
            // with only its left operand.
            InCondition inCond = new InCondition(_tables, this);

            inCond.SqlDbType = sqlDbType;
            inCond.LeftOperand = leftValue;
            // The values are appended in the order given. Each one passes through
            // CreateRightComponent, and that call may change SqlDbType.
            inCond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// Builds an IN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="cond">Returns the IN condition built.</param>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the right values of the IN condition.</param>
        /// <param name="leftValue">The left value of the IN condition.</param>
        /// <param name="rightValues">Used to record all right values in the IN clause.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // In the In overloads the out parameter comes first, because rightValues must be the
            // last parameter when it is declared with params.
            cond = new InCondition(_tables, this);

            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// Builds an IN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="column">The column as the left value of the specified IN condition.</param>
        /// <param name="rightValues">Used to record all right values in the IN clause.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn In(Column column, params object[] rightValues)
        {
            // The column is the left operand. The right values may be plain values, columns of the
            // query's tables, or SqlSelectFrom subqueries.
            return this.In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Builds an IN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="cond">Returns the IN condition built.</param>
        /// <param name="column">The column as the left value of the IN condition.</param>
        /// <param name="rightValues">Used to record all right values in the IN clause.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn In(out InCondition cond, Column column, params object[] rightValues)
        {
            return this.In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// Builds an IN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the right values of the specified IN condition.</param>
        /// <param name="leftValue">The left value of the specified IN condition.</param>
        /// <param name="rightValues">Used to record all right values in the IN clause.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn In(DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Builds an IN condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="cond">Returns the IN condition built.</param>
        /// <param name="dbType">The System.Data.DbType of the right values of the IN condition.</param>
        /// <param name="leftValue">The left value of the IN condition.</param>
        /// <param name="rightValues">Used to record all right values in the IN clause.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Builds a LIKE condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the left value and the right value of the specified LIKE condition.</param>
        /// <param name="leftValue">The left value of the specified LIKE condition.</param>
        /// <param name="rightValue">The right value of the specified LIKE condition.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Like(SqlDbType sqlDbType, object leftValue, object rightValue)
        {
            // The same SqlDbType is recorded for both operands. CreateOperandComponent then
            // overwrites it with the type of whichever operand it converts last.
            LikeCondition like = new LikeCondition(_tables, this);

            like.SqlDbType = sqlDbType;
            like.LeftOperand = leftValue;
            like.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Builds a LIKE condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="sqlDbType">The System.Data.SqlDbType of the left value and the right value of the LIKE condition.</param>
        /// <param name="leftValue">The left value of the LIKE condition.</param>
        /// <param name="rightValue">The right value of the LIKE condition.</param>
        /// <param name="cond">Returns the LIKE condition built.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            cond = new LikeCondition(_tables, this);

            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Builds a LIKE condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="column">The column as the left value of the specified LIKE condition.</param>
        /// <param name="value">The right value of the specified LIKE condition.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Like(Column column, object value)
        {
            // The column's DbType is used both for the column and for the pattern value.
            return this.Like(column.DbType, column, value);
        }

        /// <summary>
        /// Builds a LIKE condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="column">The column as the left value of the LIKE condition.</param>
        /// <param name="value">The right value of the LIKE condition.</param>
        /// <param name="cond">Returns the LIKE condition built.</param>
        /// <returns>The current join ON clause.</returns>
        public SqlJoinOn Like(Column column, object value, out LikeCondition cond)
        {
            return this.Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// Builds a LIKE condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the left value and the right value of the specified LIKE condition.</param>
        /// <param name="leftValue">The left value of the specified LIKE condition.</param>
        /// <param name="rightValue">The right value of the specified LIKE condition.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Like(DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Builds a LIKE condition and adds it to the join ON clause.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the left value and the right value of the LIKE condition.</param>
        /// <param name="leftValue">The left value of the LIKE condition.</param>
        /// <param name="rightValue">The right value of the LIKE condition.</param>
        /// <param name="cond">Returns the LIKE condition built.</param>
        /// <returns>The current join ON clause.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            return this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
        }

        #endregion

        #region Abstract Method Override

        /// <summary>
        /// Gets the DataFactory object to create SqlParameter object for dynamic SQL statment needed.
        /// </summary>
        /// <returns>The DataFactory object that creates database-specific object for database connection binded.</returns>
        protected override DataFactory GetDataFactory()
        {
            // Parameters for plain values are created through the SQL Server factory, so they are
            // built as SqlParameter objects.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// Sets the SqlSelectTableCollection object That records all the tables and views involved in a SELECT statement.
        /// </summary>
        /// <param name="tables">The SqlSelectTableCollection object that records all the tables and views involved in a SELECT statement.</param>
        private void SetTablesValue(SqlSelectTableCollection tables)
        {
            // The reference comparison makes passing the same collection a no-op. Clearing and
            // resubscribing happen only when the collection really changes.
            if (_tables != tables)
            {
                // There is no old collection on the first call from the constructor, so there is
                // nothing to clear or unsubscribe.
                if (_tables != null)
                {
                    // Existing conditions refer to columns of the old tables, so they are removed
                    // before switching collections.
                    this.Clear();
                    // The handler is detached so the old collection no longer reaches this clause,
                    // and so a later change to it cannot prune conditions here.
                    _tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(TablesChanged);
                }

                _tables = tables;
                // This is attached after the assignment, so TablesChanged always sees the current
                // collection.
                _tables.CollectionChanged += new NotifyCollectionChangedEventHandler(TablesChanged);

                // This marks the clause for rebuilding, because its text depends on the tables.
                this.Changed = true;
            }
        }

        /// <summary>
        /// Creates a BETWEEN condition with the specified column, minimum value and maximum value.
        /// </summary>
        /// <param name="column">The column as the left value of the BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the BETWEEN condition.</param>
        /// <returns>The BETWEEN condition created.</returns>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
        {
            // Calls from the base class are routed through the DbType overload, so column operands
            // get the same type mapping as the public builders.
            return this.CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Creates a BETWEEN condition with the specified System.Data.DbType of the left value of the BETWEEN condition. left value, minimum value and maximum value.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the left value of the BETWEEN condition.</param>
        /// <param name="leftValue">The left value of the BETWEEN condition.</param>
        /// <param name="minValue">The minimum value of the BETWEEN condition.</param>
        /// <param name="maxValue">The maximum value of the BETWEEN condition.</param>
        /// <returns>The BETWEEN condition created.</returns>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            BetweenCondition between = null;
            // The public builder with the out parameter is reused. The returned condition is
            // therefore also attached to this clause as its container.
            this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out between);

            return between;
        }

        /// <summary>
        /// Creates a comparison condition with the specified column, comparison operator and right value.
        /// </summary>
        /// <param name="column">The column as the left value of the comparison condition.</param>
        /// <param name="op">The comparison operator of the comparison condition.</param>
        /// <param name="value">The right value of the comparison condition.</param>
        /// <returns>The comparison condition created.</returns>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
        {
            return this.CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Creates a comparison condition with the specified System.Data.DbType of the right value, left value, comparison operator and right value.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the right value of the comparison condition.</param>
        /// <param name="leftValue">The left value of the comparison condition.</param>
        /// <param name="op">The comparison operator of the comparison condition.</param>
        /// <param name="rightValue">The right value of the comparison condition.</param>
        /// <returns>The comparison condition created.</returns>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            ComparisonCondition compare = null;
            // As with CreateBetween, the condition is built with this clause as its container
            // before it is returned to the base class.
            this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out compare);

            return compare;
        }

        /// <summary>
        /// Creates an IN condition with the specified column.
        /// </summary>
        /// <param name="column">The column as the left value of the IN condition.</param>
        /// <param name="rightValues">Used to record right values in the IN clause.</param>
        /// <returns>The IN condition created.</returns>
        protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            return this.CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Creates an IN condition with the specified left value and right values.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the right values of the IN condition.</param>
        /// <param name="leftValue">The left value of the IN condition.</param>
        /// <param name="rightValues">Used to record all right values in the IN clause.</param>
        /// <returns>The IN condition created.</returns>
        protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
        {
            InCondition inCond = null;
            // The out parameter comes first here because rightValues is declared with params.
            this.In(out inCond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);

            return inCond;
        }

        /// <summary>
        /// Creates a LIKE condition with the specified column and right value.
        /// </summary>
        /// <param name="column">The column as the left value of the LIKE condition.</param>
        /// <param name="value">The right value of the LIKE condition.</param>
        /// <returns>The LIKE condition created.</returns>
        protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
        {
            return this.CreateLike(column.DbType, column, value);
        }

        /// <summary>
        /// Creates a LIKE condition with the System.Data.DbType of the left value and the right value of the LIKE condition and the specified left value and right value of the LIKE condition.
        /// </summary>
        /// <param name="dbType">The System.Data.DbType of the left value and the right value of the LIKE condition.</param>
        /// <param name="leftValue">The left value of the LIKE condition.</param>
        /// <param name="rightValue">The right value of the LIKE condition.</param>
        /// <returns>The LIKE condition created.</returns>
        protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
        {
            LikeCondition like = null;
            // This reuses the public Like builder. Its result is returned as the base
            // LikeCondition type.
            this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out like);

            return like;
        }
        #endregion

        /// <summary>
        /// This prunes conditions whose column operands belong to tables that were removed from the
        /// query's table collection.
        /// </summary>
        private void TablesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no old items, so every condition is dropped. Remove and Replace
            // prune conditions of the old tables. Add and Move leave the conditions untouched.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.Clear();
            }
            else if ((e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace) && e.OldItems != null)
            {
                List<Column> columns = new List<Column>();
                List<ISqlComponent> removeList = new List<ISqlComponent>();
                // OldItems is read as pairs of a key and a SqlSelectTableCollection.TableInfo. The
                // columns of every removed table's schema are gathered.
                foreach (KeyValuePair<object, SqlSelectTableCollection.TableInfo> changedItem in e.OldItems)
                {
                    foreach (Column column in changedItem.Value.Schema.Columns)
                    {
                        columns.Add(column);
                    }
                }

                // When the removed tables have no columns, no condition can refer to them, so the
                // scan is skipped.
                if (columns.Count > 0)
                {
                    ICondition cond = null;
                    Column operand = null;
                    // Only ICondition components are checked. Brackets and AND/OR operators are
                    // never removed here.
                    foreach (ISqlComponent component in this.Keys)
                    {
                        if (component is ICondition)
                        {
                            cond = component as ICondition;
                            foreach (object obj in cond.Operands)
                            {
                                if (obj is Column)
                                {
                                    operand = obj as Column;
                                    // A single matching column operand is enough to mark the whole
                                    // condition for removal. Operands that are not columns are
                                    // ignored.
                                    if (columns.Contains(operand))
                                    {
                                        removeList.Add(component);
                                    }
                                }
                            }
                        }
                    }
                    // Removal is deferred until the scan of Keys is done. Removing during
                    // enumeration would change the collection being enumerated.
                    foreach (ISqlComponent removeComponent in removeList)
                    {
                        this.RemoveComponent(removeComponent);
                    }
                }
            }
        }

        #region sub component

        /// <summary>
        /// A column that appears in the ON clause. It is built from a column already held by the
        /// query's table collection.
        /// </summary>
        private sealed class SqlJoinOnColumn : SqlSelectColumn
        {
            #region Constructors

            protected internal SqlJoinOnColumn(SqlSelectColumn sourceColumn, ISqlContainer container)
                : base(sourceColumn, container)
            {
            }

            protected internal SqlJoinOnColumn(Column column, SqlSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }
            #endregion

            /// <summary>
            /// SQL is registered only when the column has changed since its last build. Otherwise
            /// the earlier registration stands. Both paths report success.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool success = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    // Without a container there is nowhere to register. The column is still marked
                    // as built.
                    if (container != null) 
                    { 
                        container.RegisterSql(this, this.ColumnFormatter); 
                    }
                    success = true;
                    // Clearing the flag keeps the next build from registering the same column
                    // again.
                    this.Changed = false;
                }
                else
                {
                    success = true;
                }

                return success;
            }
        }
        #endregion

        #region Sub Class

        /// <summary>
        /// This class represents a minimum comparison condition that includes two operands (a left operand and a right operand) and a comparison operator.
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            /// <summary>
            /// The same collection as the owning SqlJoinOn. Column operands must be found in it.
            /// </summary>
            private SqlSelectTableCollection _tables;
            private SqlDbType _sqlDbType;

            /// <summary>
            /// The System.Data.SqlDbType of the right operand of this comparison condition.
            /// </summary>
            public SqlDbType SqlDbType
            {
                // This holds the type assigned by the builder or, after an operand is converted,
                // the type derived from that operand.
                get
                {
                    return _sqlDbType;
                }
                set
                {
                    _sqlDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the ComparisonCondition class.
            /// </summary>
            /// <param name="tables">The SqlSelectTableCollection object that records all the tables and views involved in a SELECT statement.</param>
            /// <param name="container">The parent SQL container of this component.</param>
            public ComparisonCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : this(CompareOperator.Equal, tables, container)
            {
            }

            /// <summary>
            /// Initializes a new instance of the ComparisonCondition class.
            /// </summary>
            /// <param name="op">The comparison operator of this comparison condition.</param>
            /// <param name="tables">The SqlSelectTableCollection object that records all the tables and views involved in a SELECT statement.</param>
            /// <param name="container">The parent SQL container of this component.</param>
            public ComparisonCondition(CompareOperator op, SqlSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                // The collection is stored for resolving column operands. The operator and
                // container go to the base class.
                _tables = tables;
            }

            /// <summary>
            /// Gets the DataFactory object to create SqlParameter object for dynamic SQL statment needed.
            /// </summary>
            /// <returns>The DataFactory object that creates database-specific object for database connection binded.</returns>
            protected override DataFactory GetDataFactory()
            {
                // Value operands become SqlValueComponent objects. The factory supplies the SQL
                // Server parameter type for them.
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// Creates the left operand component used for the ComparisonCondition.
            /// </summary>
            /// <param name="container">The parent SQL container of the operand component.</param>
            /// <param name="value">The left value of the comparison condition.</param>
            /// <returns>The operand component used for the left value of the comparison condition.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateOperandComponent(value, container);
            }

            /// <summary>
            /// Creates the right operand component used for the ComparisonCondition.
            /// </summary>
            /// <param name="container">The parent SQL container of the operand component.</param>
            /// <param name="value">The right value of the comparison condition.</param>
            /// <returns>The operand component used for the right value of the comparison condition.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateOperandComponent(value, container);
            }

            /// <summary>
            /// This converts one operand into a component and records the type derived from it.
            /// There are four cases: a column of the query's tables, a SqlSelectFrom subquery, a
            /// plain value, or null.
            /// </summary>
            private ISqlComponent CreateOperandComponent(object operand, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (operand is Column)
                {
                    Column column = operand as Column;
                    SqlSelectColumn sourceColumn = null;
                    try
                    {
                        // A column is looked up first by its DataSchema and then by itself. Any
                        // failure of the lookup, including a null result, ends in the same
                        // ArgumentException below.
                        sourceColumn = _tables[column.DataSchema].Columns[column];
                        if (sourceColumn == null)
                        {
                            // This throw sends a missing column to the catch block, so it ends in
                            // the same error as a failed lookup.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Whatever exception the lookup threw is discarded. Only this
                        // ArgumentException reaches the caller.
                        throw new ArgumentException(SR.GetString("Common_FailedToGetSpecifiedColumn"));
                    }
                    // The column registered in the table collection is wrapped, not the Column
                    // passed in, so the output uses the table's form of the column.
                    component = new SqlJoinOnColumn(sourceColumn, container);

                    // For a column operand, the type comes from the column's own DbType and not
                    // from the value given to the builder.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (operand is SqlSelectFrom)
                {
                    component = operand as SqlSelectFrom;
                    // A subquery is added directly to the container, and that same object serves
                    // as the operand component.
                    container.Add(component);

                    // Variant is recorded because the subquery's result type is not known here.
                    this.SqlDbType = SqlDbType.Variant;
                }
                else if (operand != null)
                {
                    // The type comes from the runtime CLR type of the value. For example, an Int32
                    // value is mapped through the type mapper's default for System.Int32.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(operand.GetType());
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }
                else
                {
                    // Null has no runtime type, so Variant is used and a null value component is
                    // still created.
                    this.SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }

                return component;
            }
        }

        /// <summary>
        /// This class represents a list of comparison conditions of equality between two operands (a column object and a value object), and a logical operator OR mapped.
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            /// <summary>
            /// Like ComparisonCondition, this resolves column operands against the owning clause's
            /// table collection.
            /// </summary>
            private SqlSelectTableCollection _tables;
            private SqlDbType _sqlDbType;

            /// <summary>
            /// The System.Data.SqlDbType of all the right operands of this comparison condition.
            /// </summary>
            public SqlDbType SqlDbType
            {
                // There is one type for all right operands. Each operand that is converted
                // overwrites it.
                get
                {
                    return _sqlDbType;
                }
                set
                {
                    _sqlDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the InCondition class.
            /// </summary>
            /// <param name="tables">The SqlSelectTableCollection object that records all the tables and views involved in a SELECT statement.</param>
            /// <param name="container">The parent SQL container of this component.</param>
            public InCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Only the collection is kept here. The right operands are stored by the base
                // class through RightOperands.
                _tables = tables;
            }
            #region Abstract Method Override

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                // Left and right operands go through the same conversion, so either side may be a
                // column, a subquery or a value.
                return this.CreateOperandComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateOperandComponent(value, container); ;
            }

            /// <summary>
            /// The rules are the same as in ComparisonCondition.CreateOperandComponent. An unknown
            /// column throws ArgumentException, and null becomes a Variant value.
            /// </summary>
            private ISqlComponent CreateOperandComponent(object operand, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (operand is Column)
                {
                    Column column = operand as Column;
                    SqlSelectColumn sourceColumn = null;
                    try
                    {
                        // Failing to find the column in the query's tables raises an
                        // ArgumentException, whatever the cause.
                        sourceColumn = _tables[column.DataSchema].Columns[column];
                        if (sourceColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(SR.GetString("Common_FailedToGetSpecifiedColumn"));
                    }
                    component = new SqlJoinOnColumn(sourceColumn, container);

                    // The type of a column operand comes from its DbType.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (operand is SqlSelectFrom)
                {
                    component = operand as SqlSelectFrom;
                    // The subquery becomes part of the container as well as the operand.
                    container.Add(component);

                    this.SqlDbType = SqlDbType.Variant;
                }
                else if (operand != null)
                {
                    // The type is derived from the value's CLR type. Values of mixed types leave
                    // the type of the last one converted.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(operand.GetType());
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }
                else
                {
                    this.SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }

                return component;
            }
            #endregion
        }

        /// <summary>
        /// A LIKE condition whose operands are resolved against the query's tables and turned into
        /// typed components.
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            private SqlSelectTableCollection _tables;
            private SqlDbType _sqlDbType;

            /// <summary>
            /// This is overwritten each time an operand is converted, so after both sides are
            /// converted it holds the type of the last one.
            /// </summary>
            public SqlDbType SqlDbType
            {
                get
                {
                    return _sqlDbType;
                }
                set
                {
                    _sqlDbType = value;
                }
            }

            /// <summary>
            /// The table collection is needed to resolve column operands. The container is the
            /// owning clause.
            /// </summary>
            public LikeCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _tables = tables;
            }

            #region Abstract Method Override
            /// <summary>
            /// Pattern values become SQL Server parameters through this factory.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateOperandComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateOperandComponent(value, container);
            }

            /// <summary>
            /// The rules are the same as for the other conditions. A column must exist in the table
            /// collection, a subquery becomes Variant, and null becomes a Variant value.
            /// </summary>
            private ISqlComponent CreateOperandComponent(object operand, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (operand is Column)
                {
                    Column column = operand as Column;
                    SqlSelectColumn sourceColumn = null;
                    try
                    {
                        // An unknown DataSchema or an unknown column is reported below as an
                        // ArgumentException.
                        sourceColumn = _tables[column.DataSchema].Columns[column];
                        if (sourceColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(SR.GetString("Common_FailedToGetSpecifiedColumn"));
                    }
                    component = new SqlJoinOnColumn(sourceColumn, container);

                    // A column on either side of LIKE sets the type from its DbType.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (operand is SqlSelectFrom)
                {
                    component = operand as SqlSelectFrom;
                    container.Add(component);

                    this.SqlDbType = SqlDbType.Variant;
                }
                else if (operand != null)
                {
                    // A string pattern gets the type mapper's default for System.String.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(operand.GetType());
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }
                else
                {
                    this.SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }

                return component;
            }
            #endregion
        }

        /// <summary>
        /// A BETWEEN condition with three operands: left, minimum and maximum. All three go through
        /// the same conversion.
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            private SqlSelectTableCollection _tables;
            private SqlDbType _sqlDbType;

            /// <summary>
            /// This is written by each of the three operand conversions in turn, so the last one
            /// converted decides the final value.
            /// </summary>
            public SqlDbType SqlDbType
            {
                get
                {
                    return _sqlDbType;
                }
                set
                {
                    _sqlDbType = value;
                }
            }

            /// <summary>
            /// The table collection is stored for resolving any operand that is a column.
            /// </summary>
            public BetweenCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this._tables = tables;
            }

            #region Abstract Method Override

            /// <summary>
            /// Gets the DataFactory object that creates database-specific object for database connection.
            /// </summary>
            /// <returns>The DataFactory object that creates database-specific object for database connection.</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// Creates the operand component used for left value of the between clause.
            /// </summary>
            /// <param name="container">The parent SQL container of the operand component.</param>
            /// <param name="value">The left value used for the between clause.</param>
            /// <returns>The operand component used for the left value of the between clause.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateOperandComponent(value, container);
            }

            /// <summary>
            /// Creates the operand component used for the minimum value of the between clause.
            /// </summary>
            /// <param name="container">The parent SQL container of the operand component.</param>
            /// <param name="value">The minimum value used for the between clause.</param>
            /// <returns>The operand component used for the minimum value of the between clause.</returns>
            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
            {
                // The minimum may be a column, a subquery, a value or null, just like the left
                // operand.
                return this.CreateOperandComponent(value, container);
            }

            /// <summary>
            /// Creates the operand component used for the maximum value of the between clause.
            /// </summary>
            /// <param name="container">The parent SQL container of the operand component.</param>
            /// <param name="value">The maximum value used for the between clause.</param>
            /// <returns>The operand component used for the maximum value of the between clause.</returns>
            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
            {
                // The maximum follows the same conversion as the minimum.
                return this.CreateOperandComponent(value, container);
            }

            /// <summary>
            /// This converts a single BETWEEN operand. An unknown column throws ArgumentException,
            /// and null becomes a Variant value component.
            /// </summary>
            private ISqlComponent CreateOperandComponent(object operand, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (operand is Column)
                {
                    Column column = operand as Column;
                    SqlSelectColumn sourceColumn = null;
                    try
                    {
                        // A column is resolved by DataSchema and then by column. A failure at
                        // either step ends in the ArgumentException below.
                        sourceColumn = _tables[column.DataSchema].Columns[column];
                        if (sourceColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(SR.GetString("Common_FailedToGetSpecifiedColumn"));
                    }
                    component = new SqlJoinOnColumn(sourceColumn, container);

                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (operand is SqlSelectFrom)
                {
                    component = operand as SqlSelectFrom;
                    // A subquery operand is added to the container so it is built along with the
                    // condition.
                    container.Add(component);

                    this.SqlDbType = SqlDbType.Variant;
                }
                else if (operand != null)
                {
                    // For a plain value, the mapped CLR type of the value decides the parameter
                    // type.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(operand.GetType());
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }
                else
                {
                    // A null bound still produces a component, typed Variant with a null value.
                    this.SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(this.SqlDbType, operand, container);
                }

                return component;
            }
            #endregion
        }
        #endregion
    }
    #endregion
}
