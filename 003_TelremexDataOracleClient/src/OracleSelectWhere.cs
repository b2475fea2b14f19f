using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OracleClient;
using Telremex.Collections;
using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Represents the WHERE clause of an Oracle select statement.
    /// </summary>
    public sealed class OracleSelectWhere : Where
    {
        private OracleSelectTableCollection tables;

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleSelectWhere"/> class.
        /// </summary>
        /// <param name="tables">Specify the <see cref="OracleSelectTableCollection"/> object containing the select tables.</param>
        /// <param name="container">Specify an <see cref="ISqlContainer"/> that contains the where clause.</param>
        public OracleSelectWhere(OracleSelectTableCollection tables, ISqlContainer container) : base(container)
        {
            // This goes through the setter so that the Changed subscription is made in one place.
            this.TableCollection = tables;
        }

        /// <summary>
        /// Appends an open curve bracket "(" in the where clause
        /// </summary>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere OpenCurveBracket()
        {
            base.OpenCurveBracket();
            return this;
        }

        /// <summary>
        /// Appends an close curve bracket ")" in the where clause.
        /// </summary>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere CloseCurveBracket()
        {
            base.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// Appends an operator "AND" in the where clause.
        /// </summary>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere And()
        {
            base.And();
            return this;
        }

        /// <summary>
        /// Appends an operator "OR" in the where clause.
        /// </summary>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Or()
        {
            base.Or();
            return this;
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value must be greater than
        /// one value and less than another value
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Between(OracleType oracleType, object leftValue, object minValue, object maxValue)
        {
            // Create between condition
            BetweenCondition cond = new BetweenCondition(this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value must be greater than
        /// one value and less than another value
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <param name="cond">Returns a Between predicate condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Between(OracleType oracleType, object leftValue, object minValue, object maxValue,
            out BetweenCondition cond)
        {
            // Create between condition
            cond = new BetweenCondition(this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value must be greater than
        /// one value and less than another value
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Between(Column column, Object minValue, Object maxValue)
        {
            // The column supplies both the type and the left operand. Its DbType is mapped to the
            // default Oracle type by the DbType overload.
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value must be greater than
        /// one value and less than another value
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <param name="cond">Returns a Between predicate condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Between(Column column, Object minValue, Object maxValue, out BetweenCondition cond)
        {
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value must be greater than
        /// one value and less than another value
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere Between(System.Data.DbType dbType, Object leftValue, Object minValue, Object maxValue)
        {
            // The DbType is mapped to its default OracleType through the shared OracleTypeMapper
            // instance before the condition is built.
            return this.Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value must be greater than
        /// one value and less than another value
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <param name="cond">Returns a Between predicate condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere Between(System.Data.DbType dbType, Object leftValue, Object minValue, Object maxValue,
            out BetweenCondition cond)
        {
            return this.Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, 
                minValue, maxValue, out cond);
        }

        /// <summary>
        /// Compares two values. The two values are represented by expressions or columns.
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Compare(OracleType oracleType, Object leftValue, CompareOperator op, Object rightValue)
        {
            // Create comparison condition
            ComparisonCondition cond = new ComparisonCondition(op, this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Compares two values. The two values are represented by expressions or columns.
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <param name="cond">Returns a Comparison condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Compare(OracleType oracleType, Object leftValue, CompareOperator op, Object rightValue, 
            out ComparisonCondition cond)
        {
            // Create comparison condition
            cond = new ComparisonCondition(op, this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Compares two values. Left value is represented by column. Right 
        /// value is represented by expressions.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="value">An expression represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Compare(Column column, CompareOperator op, Object value)
        {
            return this.Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Compares two values. Left value is represented by column. Right 
        /// value is represented by expressions.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="value">An expression represent the right side contained in this condition.</param>
        /// <param name="cond">Returns a Comparison condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Compare(Column column, CompareOperator op, Object value, out ComparisonCondition cond)
        {
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// Compares two values. The two values are represented by expressions or columns.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere Compare(System.Data.DbType dbType, Object leftValue, CompareOperator op, Object rightValue)
        {
            return this.Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// Compares two values. The two values are represented by expressions or columns.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <param name="cond">Returns a Comparison condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere Compare(System.Data.DbType dbType, Object leftValue, CompareOperator op, Object rightValue, 
            out ComparisonCondition cond)
        {
            return this.Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, op, rightValue, 
                out cond);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value matched any value of a set.
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValues">The expressions or columns represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere In(OracleType oracleType, Object leftValue, params object[] rightValues)
        {
            // Create in condition
            InCondition cond = new InCondition(this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            // Each right value goes through the condition's operand handling, so columns,
            // sub-selects, plain values and nulls are all accepted in the set.
            cond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value matched any value of a set.
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="cond">Returns a IN predicate condition that contained in the where clause.</param>
        /// <param name="rightValues">The expressions or columns represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere In(out InCondition cond, OracleType oracleType, Object leftValue, params object[] rightValues)
        {
            // Create in condition
            cond = new InCondition(this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value matched any value of a set.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="rightValues">An expressions or columns represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere In(Column column, params object[] rightValues)
        {
            return this.In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value matched any value of a set.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="cond">Returns a IN predicate condition that contained in the where clause.</param>
        /// <param name="rightValues">An expressions or columns represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere In(out InCondition cond, Column column, params object[] rightValues)
        {
            return this.In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value matched any value of a set.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValues">The expressions or columns represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere In(System.Data.DbType dbType, Object leftValue, params object[] rightValues)
        {
            return this.In(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a value matched any value of a set.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="cond">Returns a IN predicate condition that contained in the where clause.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValues">The expressions or columns represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere In(out InCondition cond, System.Data.DbType dbType, Object leftValue, params object[] rightValues)
        {
            return this.In(out cond, OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a character string matches a specified pattern.
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Like(OracleType oracleType, Object leftValue, Object rightValue)
        {
            // Create like condition
            LikeCondition cond = new LikeCondition(this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Indicates that the where condition specifies that a character string matches a specified pattern.
        /// </summary>
        /// <param name="oracleType">One of the OracleType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <param name="cond">Returns a Like predicate condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Like(OracleType oracleType, Object leftValue, Object rightValue,
            out LikeCondition cond)
        {
            // Create like condition
            cond = new LikeCondition(this.tables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Indicates that the where condition specifies that a character string matches a specified pattern.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="value">An expression represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Like(Column column, Object value)
        {
            return this.Like(column.DbType, column, value);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a character string matches a specified pattern.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="value">An expression represent the right side contained in this condition.</param>
        /// <param name="cond">Returns a Like predicate condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        public OracleSelectWhere Like(Column column, Object value, out LikeCondition cond)
        {
            return this.Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a character string matches a specified pattern.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere Like(System.Data.DbType dbType, Object leftValue, Object rightValue)
        {
            return this.Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Indicates that the where condition specifies that a character string matches a specified pattern.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValue">An expression or column represent the right side contained in this condition.</param>
        /// <param name="cond">Returns a Like predicate condition that contained in the where clause.</param>
        /// <returns>
        /// A reference to this instance after the append operation has complete.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleSelectWhere Like(System.Data.DbType dbType, Object leftValue, Object rightValue, out LikeCondition cond)
        {
            return this.Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValue, out cond);
        }

        /// <summary>
        /// Oracle-specific components for this clause come from the Oracle data factory.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Sets the <see cref="OracleSelectTableCollection"/> object containing the select tables.
        /// </summary>
        private OracleSelectTableCollection TableCollection
        {
            set
            {
                // Reassigning the same collection is a no-op, so the subscription is not doubled
                // and the existing conditions are kept.
                if (this.tables != value)
                {
                    if (this.tables != null)
                    {
                        // Conditions built against the old tables refer to their columns, so they
                        // are cleared before the collection is swapped. The old handler is
                        // detached so that removals from the old collection no longer prune this
                        // clause.
                        this.Clear();
                        this.tables.Changed -= new NotifyCollectionChangedEventHandler(Tables_Changed);
                    }

                    this.tables = value;
                    // Subscribing is what lets Tables_Changed drop conditions when a table leaves
                    // the query.
                    this.tables.Changed += new NotifyCollectionChangedEventHandler(Tables_Changed);
                    // This marks the clause for rebuilding, because its table set has changed.
                    this.Changed = true;
                }
            }
        }

        /// <summary>
        /// Creates between condition.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <returns>A Between condition object represent the Oracle between condition.</returns>
        protected override Common.BetweenCondition CreateBetween(Column column, Object minValue, Object maxValue)
        {
            // The column's DbType chooses the default Oracle type, and the column itself becomes
            // the left operand.
            return this.CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Creates between condition.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="minValue">The minimum value used in that condition.</param>
        /// <param name="maxValue">The maximum value used in that condition.</param>
        /// <returns>A Between condition object represent the Oracle between condition.</returns>
        protected override Common.BetweenCondition CreateBetween(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // The condition is created through the public Between overload with an out argument.
            // It gets this clause's tables and container, and is returned to the base class that
            // asked for it.
            BetweenCondition cond = null;
            this.Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, minValue, maxValue,
                out cond);

            return cond;
        }

        /// <summary>
        /// Creates comparison condition.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="value">The value represent the right side contained in this condition.</param>
        /// <returns>A Comparison condition object represent the Oracle comparison condition.</returns>
        protected override Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
        {
            return this.CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Creates comparison condition.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="op">It is one of the CompareOperator values represent the operator used with this condition.</param>
        /// <param name="rightValue">The value represent the right side contained in this condition.</param>
        /// <returns>A Comparison condition object represent the Oracle comparison condition.</returns>
        protected override Common.ComparisonCondition CreateCompare(System.Data.DbType dbType, object leftValue, 
            CompareOperator op, object rightValue)
        {
            // This is the same pattern as CreateBetween. The public Compare overload builds and
            // attaches the condition, and the out argument hands it back.
            ComparisonCondition cond = null;
            this.Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, op, rightValue, 
                out cond);

            return cond;
        }

        /// <summary>
        /// Creates in condition.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="rightValues">The values represent the right side contained in this condition.</param>
        /// <returns>A IN condition object represent the Oracle IN condition.</returns>
        protected override Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            return this.CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Creates in condition.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValues">Specify a new values collection contains the right operands.</param>
        /// <returns>A IN condition object represent the Oracle IN condition.</returns>
        protected override Common.InCondition CreateIn(System.Data.DbType dbType, object leftValue, 
            params object[] rightValues)
        {
            // This is the same pattern as CreateBetween, going through the public In overload.
            InCondition cond = null;
            this.In(out cond, OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValues);

            return cond;
        }

        /// <summary>
        /// Creates like condition.
        /// </summary>
        /// <param name="column">The column represent the left side contained in this condition.</param>
        /// <param name="value">The value represent the right side contained in this condition.</param>
        /// <returns>A Like condition object represent the Oracle like condition.</returns>
        protected override Common.LikeCondition CreateLike(Column column, object value)
        {
            return this.CreateLike(column.DbType, column, value);
        }

        /// <summary>
        /// Creates like condition.
        /// </summary>
        /// <param name="dbType">One of the System.Data.DbType values.</param>
        /// <param name="leftValue">An expression or column represent the left side contained in this condition.</param>
        /// <param name="rightValue">The value represent the right side contained in this condition.</param>
        /// <returns>A Like condition object represent the Oracle like condition.</returns>
        protected override Common.LikeCondition CreateLike(System.Data.DbType dbType, object leftValue, object rightValue)
        {
            // This is the same pattern as CreateBetween, going through the public Like overload.
            LikeCondition cond = null;
            this.Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValue, out cond);

            return cond;
        }

        /// <summary>
        /// Handles the changed event of TableCollection control.
        /// </summary>
        /// <param name="sender">Specify the TableCollection object raised the event.</param>
        /// <param name="e">Specify the event argument.</param>
        private void Tables_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals matter here. Added or replaced tables leave existing conditions valid,
            // because they could only name tables that were already present.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Table has been removed, need to update the where condition
                List<Column> removeColumns = new List<Column>();
                List<ISqlComponent> removeComponents = new List<ISqlComponent>();
                // OldItems holds the removed entries as key/table pairs. Every schema column of
                // each removed table is gathered, so any condition operand that is one of them can
                // be found.
                foreach (KeyValuePair<object, OracleSelectTableCollection.OracleSelectTableCollectionItem> item in e.OldItems)
                {
                    foreach (Column c in item.Value.Table.Columns.Schema)
                    {
                        removeColumns.Add(c);
                    }
                }

                if (removeColumns.Count > 0)
                {
                    // Some table columns has been removed, need to remove any conditions match the table columns
                    ICondition cond = null;
                    Column col = null;
                    // Matching components are collected first and removed afterwards, because
                    // removing while enumerating Keys would change the collection being iterated.
                    foreach (ISqlComponent component in this.Keys)
                    {
                        if (component is ICondition)
                        {
                            cond = component as ICondition;
                            // One operand that names a removed column is enough to drop the whole
                            // condition, since it could no longer be rendered against the query.
                            foreach (object op in cond.Operands)
                            {
                                if (op is Column)
                                {
                                    col = op as Column;
                                    // The comparison uses the operand's DataColumn against the
                                    // schema columns, so it matches by the underlying data column
                                    // rather than by the select-column wrapper.
                                    if (removeColumns.Contains(col.DataColumn))
                                    {
                                        // This column is removed
                                        removeComponents.Add(component);
                                    }
                                }
                            }
                        }
                    }

                    foreach (ISqlComponent component in removeComponents)
                    {
                        this.RemoveComponent(component);
                    }
                }
            }
        }

        /// <summary>
        /// Represents a "BETWEEN" search condition for a row
        /// </summary>
        public sealed class BetweenCondition : Common.BetweenCondition
        {
            private OracleSelectTableCollection tables;
            private OracleType oracleType;

            /// <summary>
            /// Gets or sets the data type of the value held by this component.
            /// </summary>
            public OracleType OracleType
            {
                get
                {
                    return this.oracleType;
                }

                set
                {
                    this.oracleType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="BetweenCondition"/> class.
            /// </summary>
            /// <param name="tables">Specify the <see cref="OracleSelectTableCollection"/> object containing the select tables.</param>
            /// <param name="container">Specify an <see cref="ISqlContainer"/> that contains the between component.</param>
            public BetweenCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Creates the left component in the between condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the left component.</param>
            /// <returns>
            /// An ISqlComponent object that contains left components.
            /// </returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Creates the minimum component in the between condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the minimum component.</param>
            /// <returns>
            /// An ISqlComponent object that contains minimum components.
            /// </returns>
            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Creates the maximum component in the between condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the maximum component.</param>
            /// <returns>
            /// An ISqlComponent object that contains maximum components.
            /// </returns>
            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    // This is a column value
                    Column col = value as Column;
                    OracleSelectColumn c = null;
                    try
                    {
                        c = this.tables[col.DataSchema].Columns[col];
                        if (c == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(ExceptionMessageStore.DataValueNotExist);
                    }
                    component = new ConditionColumn(c, container);
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    // This is a from component
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType,
                        value, container);
                }

                return component;
            }
        }

        /// <summary>
        /// Represents a search condition of a row
        /// </summary>
        public sealed class LikeCondition : Common.LikeCondition
        {
            private OracleSelectTableCollection tables;
            private OracleType oracleType;

            /// <summary>
            /// Gets or sets the data type of the value held by this component.
            /// </summary>
            public OracleType OracleType
            {
                get
                {
                    return this.oracleType;
                }

                set
                {
                    this.oracleType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LikeCondition"/> class.
            /// </summary>
            /// <param name="tables">Specify the <see cref="OracleSelectTableCollection"/> object containing the select tables.</param>
            /// <param name="container">Specify an <see cref="ISqlContainer"/> that contains the like component.</param>
            public LikeCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Creates the left component in the like condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the left component.</param>
            /// <returns>
            /// An ISqlComponent object that contains left components.
            /// </returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Creates the right component in the like condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the right component.</param>
            /// <returns>
            /// An ISqlComponent object that contains right components.
            /// </returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    // This is a column value
                    Column col = value as Column;
                    OracleSelectColumn c = null;
                    try
                    {
                        c = this.tables[col.DataSchema].Columns[col];
                        if (c == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(ExceptionMessageStore.DataValueNotExist);
                    }
                    component = new ConditionColumn(c, container);
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    // This is a from component
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType,
                        value, container);
                }

                return component;
            }
        }

        /// <summary>
        /// Represents a IN search condition of a row
        /// </summary>
        public sealed class InCondition : Common.InCondition
        {
            private OracleSelectTableCollection tables;
            private OracleType oracleType;

            /// <summary>
            /// Gets or sets the data type of the value held by this component.
            /// </summary>
            public OracleType OracleType
            {
                get
                {
                    return this.oracleType;
                }

                set
                {
                    this.oracleType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="InCondition"/> class.
            /// </summary>
            /// <param name="tables">Specify the <see cref="OracleSelectTableCollection"/> object containing the select tables.</param>
            /// <param name="container">Specify an <see cref="ISqlContainer"/> that contains the in component.</param>
            public InCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Creates the left component in the in condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the left component.</param>
            /// <returns>
            /// An ISqlComponent object that contains left components.
            /// </returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Creates the right component in the in condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the right component.</param>
            /// <returns>
            /// An ISqlComponent object that contains right components.
            /// </returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    // This is a column value
                    Column col = value as Column;
                    OracleSelectColumn c = null;
                    try
                    {
                        c = this.tables[col.DataSchema].Columns[col];
                        if (c == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(ExceptionMessageStore.DataValueNotExist);
                    }
                    component = new ConditionColumn(c, container);
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    // This is a from component
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType,
                        value, container);
                }

                return component;
            }
        }

        private sealed class ConditionColumn : OracleSelectColumn
        {
            protected internal ConditionColumn(OracleSelectColumn column, 
                ISqlContainer container) : base(column, container)
            { }

            protected internal ConditionColumn(Column dataColumn, 
                OracleSelectTable selectTable, ISqlContainer container) : base(dataColumn, selectTable, container)
            { }

            protected override bool ComponentSqlBuilder()
            {
                bool isBuilt = false;
                // SQL is registered only when the column has changed since the last build.
                // Otherwise the earlier registration stands, and the build still counts as
                // successful.
                if (this.Changed)
                {
                    ISqlContainer c = this.GetSqlContainer();
                    // Without a container nothing is registered, yet the column is still marked
                    // built and unchanged.
                    if (c != null)
                    {
                        c.RegisterSql(this, this.FullName);
                    }

                    isBuilt = true;
                    this.Changed = false;
                }
                else
                {
                    isBuilt = true;
                }

                return isBuilt;
            }
        }

        /// <summary>
        /// Represents a search condition of rows of a table and/or rows derived from the table based on a comparison between them
        /// </summary>
        public sealed class ComparisonCondition : Common.ComparisonCondition
        {
            private OracleSelectTableCollection tables;
            private OracleType oracleType;

            /// <summary>
            /// Gets or sets the data type of the value held by this component.
            /// </summary>
            public OracleType OracleType
            {
                get
                {
                    return this.oracleType;
                }

                set
                {
                    this.oracleType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ComparisonCondition"/> class.
            /// </summary>
            /// <param name="tables">Specify the <see cref="OracleSelectTableCollection"/> object containing the select tables.</param>
            /// <param name="container">Specify an <see cref="ISqlContainer"/> that contains the comparison component.</param>
            public ComparisonCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : this(CompareOperator.Equal, tables, container)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ComparisonCondition"/> class.
            /// </summary>
            /// <param name="tables">Specify the <see cref="OracleSelectTableCollection"/> object containing the select tables.</param>
            /// <param name="op">It is one of the ComparisonOperator values represent the operator used with this condition.</param>
            /// <param name="container">Specify an <see cref="ISqlContainer"/> that contains the comparison component.</param>
            public ComparisonCondition(CompareOperator op, OracleSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                this.tables = tables;
            }

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Creates the left component in the comparison condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the left component.</param>
            /// <returns>An ISqlComponent object that contains left components.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Creates the right component in the comparison condition.
            /// </summary>
            /// <param name="container">An ISqlContainer that contains this component.</param>
            /// <param name="value">An object contains the value used to create the right component.</param>
            /// <returns>An ISqlComponent object that contains right components.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Each operand is turned into a component in one of four ways. A Column becomes a
            /// ConditionColumn, a sub-select becomes an embedded component, a non-null value
            /// becomes a typed parameter value and null becomes a VarChar value. Every call
            /// overwrites OracleType, so the type passed by the caller is replaced by the type of
            /// whichever operand is created after it.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    // This is a column value
                    Column col = value as Column;
                    OracleSelectColumn c = null;
                    // Any failure in the lookup is reported as the same ArgumentException. That
                    // covers a schema not in the table collection, a column not selected from it,
                    // or a null result. So a condition can only name columns of tables that are
                    // already in the query.
                    try
                    {
                        c = this.tables[col.DataSchema].Columns[col];
                        if (c == null)
                        {
                            // This throw only routes a null lookup result into the catch below, so
                            // that null gives the same ArgumentException as a failed lookup.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(ExceptionMessageStore.DataValueNotExist);
                    }
                    // The condition wraps the select column rather than the raw Column, so its SQL
                    // is the column's full name as it appears in the query.
                    component = new ConditionColumn(c, container);
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    // This is a from component
                    component = value as OracleSelectFrom;
                    // The sub-select is added to this container so it is built along with the
                    // condition. Its OracleType falls back to VarChar because no single value type
                    // is known for it.
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    // The Oracle type is taken from the runtime type of the value. For example, an
                    // Int32 value is mapped by OracleTypeMapper, whatever the column type.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    // A null operand has no runtime type to map, so VarChar is used as the type of
                    // the null value.
                    this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType, value, 
                        container);
                }

                return component;
            }
        }
    }
}
