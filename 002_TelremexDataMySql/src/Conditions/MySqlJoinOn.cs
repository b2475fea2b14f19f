using System;
using System.ComponentModel;
using Telremex.Data.Common;
using MySql.Data.MySqlClient;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql.Conditions
{
    /// <summary>
    /// Represents an ON condition which uses MySQL dialect.
    /// </summary>
    public abstract class MySqlJoinOn: On
    {
        /// <summary>
        /// Gets the <see cref="ComplexCondition"/> object that provides basic behaviors on internal conditions.
        /// </summary>
        protected virtual MySqlJoinOn.ComplexCondition ComplexConditionComponent
        {
            get
            {
                // The as cast yields null when complexCondition is not a
                // MySqlJoinOn.ComplexCondition, for example one from another dialect. Every fluent
                // condition method in this class then fails with a NullReferenceException instead
                // of adding a condition. A derived class must therefore set complexCondition to a
                // MySQL ComplexCondition before any condition is added.
                return complexCondition as MySqlJoinOn.ComplexCondition;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MySqlJoinOn"/> class.
        /// </summary>
        /// <param name="container">The SQL container that contains this component.</param>
        public MySqlJoinOn(ISqlContainer container): base(container)
        {
        }

        /// <summary>
        /// Opens a curve bracket which covers a filter condition.
        /// </summary>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public new MySqlJoinOn OpenCurveBracket()
        {
            // The as cast yields null if the base call returns something other than a MySqlJoinOn,
            // and a chained call on the result would then throw.
            return base.OpenCurveBracket() as MySqlJoinOn;
        }

        /// <summary>
        /// Closes a curve bracket which covers a filter condition.
        /// </summary>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public new MySqlJoinOn CloseCurveBracket()
        {
            // Same cast rule as OpenCurveBracket.
            return base.CloseCurveBracket() as MySqlJoinOn;
        }

        /// <summary>
        /// Adds an AND operator between filter conditions.
        /// </summary>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public new MySqlJoinOn And()
        {
            // Same cast rule as OpenCurveBracket.
            return base.And() as MySqlJoinOn;
        }

        /// <summary>
        /// Adds an OR operator between filter conditions.
        /// </summary>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public new MySqlJoinOn Or()
        {
            // Same cast rule as OpenCurveBracket.
            return base.Or() as MySqlJoinOn;
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the BETWEEN operator.</param>
        /// <param name="minValue">The minimum-value operand.</param>
        /// <param name="maxValue">The maximum-value operand.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue)
        {
            // All MySqlDbType overloads delegate to ComplexConditionComponent and return this, so
            // any chain continues on the same instance.
            ComplexConditionComponent.Between(mySqlDbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// Adds a new <see cref="BetweenCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="BetweenCondition"/> object, 
        /// and returns the added <see cref="BetweenCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the BETWEEN operator.</param>
        /// <param name="minValue">The minimum-value operand.</param>
        /// <param name="maxValue">The maximum-value operand.</param>
        /// <param name="cond">The <see cref="BetweenCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue, out MySqlJoinOn.BetweenCondition cond)
        {
            // The out condition is filled by the ComplexCondition implementation; this method adds
            // nothing to it.
            ComplexConditionComponent.Between(mySqlDbType, leftValue, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="op">The type of the comparison.</param>
        /// <param name="rightValue">The value that is placed on the right of the <see cref="ComparisonOperator"/>.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            // Delegates to ComplexConditionComponent and returns this for chaining.
            ComplexConditionComponent.Compare(mySqlDbType, leftValue, op, rightValue);
            return this;
        }

        /// <summary>
        /// Adds a new <see cref="ComparisonCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="ComparisonCondition"/> object, 
        /// and returns the added <see cref="ComparisonCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="op">The type of the comparison.</param>
        /// <param name="rightValue">The value that is placed on the right of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="cond">The <see cref="ComparisonCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue, out MySqlJoinOn.ComparisonCondition cond)
        {
            // The ComplexCondition implementation fills the out condition.
            ComplexConditionComponent.Compare(mySqlDbType, leftValue, op, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// Adds an <see cref="InCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the IN operator.</param>
        /// <param name="rightValues">The value list that is placed on the right of the IN operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn In(MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
        {
            // Delegates to ComplexConditionComponent and returns this for chaining.
            ComplexConditionComponent.In(mySqlDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// Adds a new <see cref="InCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="InCondition"/> object, 
        /// and returns the added <see cref="InCondition"/> through an out parameter.
        /// </summary>
        /// <param name="cond">The <see cref="InCondition"/> object.</param>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the IN operator.</param>
        /// <param name="rightValues">The value list that is placed on the right of the IN operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn In(out MySqlJoinOn.InCondition cond, MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
        {
            // The ComplexCondition implementation fills the out condition.
            ComplexConditionComponent.In(out cond, mySqlDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the LIKE operator.</param>
        /// <param name="rightValue">The value that is placed on the right of the LIKE operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn Like(MySqlDbType mySqlDbType, object leftValue, object rightValue)
        {
            // Delegates to ComplexConditionComponent and returns this for chaining.
            ComplexConditionComponent.Like(mySqlDbType, leftValue, rightValue);
            return this;
        }

        /// <summary>
        /// Adds a new <see cref="LikeCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="LikeCondition"/> object, 
        /// and returns the added <see cref="LikeCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="mySqlDbType">The MySQL DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the LIKE operator.</param>
        /// <param name="rightValue">The value that is placed on the right of the LIKE operator.</param>
        /// <param name="cond">The <see cref="LikeCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlJoinOn Like(MySqlDbType mySqlDbType, object leftValue, object rightValue, out MySqlJoinOn.LikeCondition cond)
        {
            // The ComplexCondition implementation fills the out condition.
            ComplexConditionComponent.Like(mySqlDbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="column">The column that is placed on the left of the BETWEEN operator.</param>
        /// <param name="minValue">The minimum-value operand.</param>
        /// <param name="maxValue">The maximum-value operand.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn Between(Column column, object minValue, object maxValue)
        {
            // The column is passed both as the DbType source and as the left value. This routes
            // through the System.Data.DbType overload, so the column's generic type is mapped to
            // its default MySQL type.
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Adds a new <see cref="BetweenCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="BetweenCondition"/> object, 
        /// and returns the added <see cref="BetweenCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="column">The column that is placed on the left of the BETWEEN operator.</param>
        /// <param name="minValue">The minimum-value operand.</param>
        /// <param name="maxValue">The maximum-value operand.</param>
        /// <param name="cond">The <see cref="BetweenCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // The generic BetweenCondition out parameter is forwarded to the DbType overload,
            // which does the MySQL-to-common conversion.
            return Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the BETWEEN operator.</param>
        /// <param name="minValue">The minimum-value operand.</param>
        /// <param name="maxValue">The maximum-value operand.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn Between(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // A generic DbType is turned into the mapper's default MySqlDbType. Callers who need a
            // different MySQL type must use the MySqlDbType overload directly.
            return Between(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Adds a new <see cref="BetweenCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="BetweenCondition"/> object, 
        /// and returns the added <see cref="BetweenCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the BETWEEN operator.</param>
        /// <param name="minValue">The minimum-value operand.</param>
        /// <param name="maxValue">The maximum-value operand.</param>
        /// <param name="cond">The <see cref="BetweenCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn Between(System.Data.DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            MySqlJoinOn.BetweenCondition myCond = null;
            // An out argument must have exactly the parameter's type, so the MySQL-typed local
            // receives the condition first. It is then widened to the common BetweenCondition type
            // of this overload's out parameter.
            MySqlJoinOn result = Between(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, minValue, maxValue, out myCond);
            // The assignment is an implicit upcast and needs no check.
            // MySqlJoinOn.BetweenCondition derives from Telremex.Data.Common.BetweenCondition.
            cond = myCond;
            return result;
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="column">The column that is placed on the left of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="op">The type of the comparison.</param>
        /// <param name="value">The value that is placed on the right of the <see cref="ComparisonOperator"/>.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn Compare(Column column, ComparisonOperator op, object value)
        {
            // The column supplies both its DbType and itself as the left operand.
            return Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Adds a new <see cref="ComparisonCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="ComparisonCondition"/> object, 
        /// and returns the added <see cref="ComparisonCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="column">The column that is placed on the left of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="op">The type of the comparison.</param>
        /// <param name="value">The value that is placed on the right of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="cond">The <see cref="ComparisonCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn Compare(Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // The out condition comes back through the DbType overload, which widens the MySQL
            // condition type.
            return Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="op">The type of the comparison.</param>
        /// <param name="rightValue">The value that is placed on the right of the <see cref="ComparisonOperator"/>.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn Compare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            // The generic DbType is mapped to the default MySQL type before the virtual overload
            // runs. An override of that overload therefore also affects this path.
            return Compare(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// Adds a new <see cref="ComparisonCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="ComparisonCondition"/> object, 
        /// and returns the added <see cref="ComparisonCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="op">The type of the comparison.</param>
        /// <param name="rightValue">The value that is placed on the right of the <see cref="ComparisonOperator"/>.</param>
        /// <param name="cond">The <see cref="ComparisonCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn Compare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // A local of the exact MySQL type is needed because out arguments cannot be widened
            // implicitly.
            MySqlJoinOn.ComparisonCondition myCond = null;
            MySqlJoinOn result = Compare(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, op, rightValue, out myCond);
            cond = myCond;
            return result;
        }

        /// <summary>
        /// Adds an <see cref="InCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="column">The column that is placed on the left of the IN operator.</param>
        /// <param name="rightValues">The value list that is placed on the right of the IN operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn In(Column column, params object[] rightValues)
        {
            // The params array is passed through as is. An empty rightValues array reaches the
            // ComplexCondition unchanged, and no check is made here.
            return In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Adds a new <see cref="InCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="InCondition"/> object, 
        /// and returns the added <see cref="InCondition"/> through an out parameter.
        /// </summary>
        /// <param name="cond">The <see cref="InCondition"/> object.</param>
        /// <param name="column">The column that is placed on the left of the IN operator.</param>
        /// <param name="rightValues">The value list that is placed on the right of the IN operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            // The out parameter comes first because a params array must be the last parameter.
            return In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// Adds an <see cref="InCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the IN operator.</param>
        /// <param name="rightValues">The value list that is placed on the right of the IN operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn In(System.Data.DbType dbType, object leftValue, params object[] rightValues)
        {
            // The default MySQL type comes from the mapper, as in Between.
            return In(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Adds a new <see cref="InCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="InCondition"/> object, 
        /// and returns the added <see cref="InCondition"/> through an out parameter.
        /// </summary>
        /// <param name="cond">The <see cref="InCondition"/> object.</param>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the IN operator.</param>
        /// <param name="rightValues">The value list that is placed on the right of the IN operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn In(out Telremex.Data.Common.InCondition cond, System.Data.DbType dbType, object leftValue, params object[] rightValues)
        {
            // A local of the exact MySQL type is needed for the out argument and is widened
            // afterwards.
            MySqlJoinOn.InCondition myCond = null;
            MySqlJoinOn result = In(out myCond, MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValues);
            cond = myCond;
            return result;
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="column">The column that is placed on the left of the LIKE operator.</param>
        /// <param name="value">The value that is placed on the right of the LIKE operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn Like(Column column, object value)
        {
            // The column supplies both its DbType and itself as the left operand.
            return Like(column.DbType, column, value);
        }

        /// <summary>
        /// Adds a new <see cref="LikeCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="LikeCondition"/> object, 
        /// and returns the added <see cref="LikeCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="column">The column that is placed on the left of the LIKE operator.</param>
        /// <param name="value">The value that is placed on the right of the LIKE operator.</param>
        /// <param name="cond">The <see cref="LikeCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        public MySqlJoinOn Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
        {
            // The out condition comes back through the DbType overload.
            return Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object.
        /// </summary>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the LIKE operator.</param>
        /// <param name="rightValue">The value that is placed on the right of the LIKE operator.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn Like(System.Data.DbType dbType, object leftValue, object rightValue)
        {
            // The default MySQL type comes from the mapper, as in Between.
            return Like(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Adds a new <see cref="LikeCondition"/> object to the component list. 
        /// The method returns the <see cref="MySqlJoinOn"/> object which has been added the <see cref="LikeCondition"/> object, 
        /// and returns the added <see cref="LikeCondition"/> object through an out parameter.
        /// </summary>
        /// <param name="dbType">The DB type of the value that is involved with the condition.</param>
        /// <param name="leftValue">The value that is placed on the left of the LIKE operator.</param>
        /// <param name="rightValue">The value that is placed on the right of the LIKE operator.</param>
        /// <param name="cond">The <see cref="LikeCondition"/> object.</param>
        /// <returns>The <see cref="MySqlJoinOn"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlJoinOn Like(System.Data.DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
        {
            // A local of the exact MySQL type is needed for the out argument and is widened
            // afterwards.
            MySqlJoinOn.LikeCondition myCond = null;
            MySqlJoinOn result = Like(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValue, out myCond);
            cond = myCond;
            return result;
        }

        /// <summary>
        /// Gets the <see cref="MySqlDataFactory"/> object.
        /// </summary>
        /// <returns>The <see cref="MySqlDataFactory"/> object.</returns>
        protected override DataFactory GetDataFactory()
        {
            // Every class here returns the same MySqlDataFactory instance, so all parts of the
            // join use the MySQL dialect.
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Represents a SQL expression of a BETWEEN condition which uses MySQL dialect. 
        /// Specifies the syntax of a BETWEEN condition as <code>F &lt;left operand&gt; BETWEEN F &lt;min operand&gt; AND F &lt;max operand&gt;</code>.
        /// </summary>
        public abstract class BetweenCondition: Telremex.Data.Common.BetweenCondition
        {
            /// <summary>
            /// Places the left operand first; the minimum and maximum are placed after BETWEEN and
            /// AND.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            protected void AddMinValueComponent()
            {
                this.InsertLast(this.minComponent);
                this.ArrangeMinComponent();
            }

            protected void AddMaxValueComponent()
            {
                this.InsertLast(this.maxComponent);
                this.ArrangeMaxComponent();
            }

            private MySqlDbType mySqlDbType;

            /// <summary>
            /// Gets the MySQL DB type of the object that represents by this object.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType
            {
                get
                {
                    // The MySQL type is stored beside the condition. Its setter is protected
                    // internal, so only this assembly or derived classes can assign it.
                    return mySqlDbType;
                }
                protected internal set
                {
                    mySqlDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="BetweenCondition"/> class.
            /// </summary>
            /// <param name="container">The SQL container that contains this component.</param>
            protected BetweenCondition(ISqlContainer container): base(container)
            {
            }

            /// <summary>
            /// Gets the <see cref="MySqlDataFactory"/> object.
            /// </summary>
            /// <returns>The <see cref="MySqlDataFactory"/> object.</returns>
            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Sets the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetLeftOperand(object value)
            {
                // The != test on object compares references, not values. Two separately boxed
                // equal values, such as two boxed 5s, count as different, so the old component is
                // removed and rebuilt. Passing the same instance again changes nothing.
                if (this.leftOperand != value)
                {
                    // The null check comes after the inequality test. When the current operand is
                    // already null, passing null skips the whole block and does not throw. Any
                    // other null throws before the state is touched.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // The operand is stored before the old component is removed and the new one
                    // created. If CreateLeftComponent throws, LeftOperand already holds the new
                    // value while leftComponent has been removed.
                    this.leftOperand = value;
                    if (leftComponent != null)
                    {
                        // The old component is detached from this container before its replacement
                        // is created. Without this step, repeated changes would leave stale
                        // expressions in the component list.
                        RemoveComponent(leftComponent);
                    }
                    leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Sets the minimum-value operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetMinValue(object value)
            {
                // Same reference-inequality rule as the left operand. Resetting to the same
                // instance keeps the existing min component.
                if (this.minValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // As with the left operand, the value is stored before the component is
                    // replaced.
                    this.minValue = value;
                    if (minComponent != null)
                    {
                        RemoveComponent(minComponent);
                    }
                    minComponent = CreateMinComponent(value);
                }
            }

            /// <summary>
            /// Sets the maximum-value operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetMaxValue(object value)
            {
                // Same reference-inequality rule as the left operand. Resetting to the same
                // instance keeps the existing max component.
                if (this.maxValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // As with the left operand, the value is stored before the component is
                    // replaced.
                    this.maxValue = value;
                    if (maxComponent != null)
                    {
                        RemoveComponent(maxComponent);
                    }
                    maxComponent = CreateMaxComponent(value);
                }
            }

            /// <summary>
            /// When overridden in a derived class, creates a sql expression component with the specified value of an operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            /// <summary>
            /// Creates a sql expression component with the specified value of the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // The left, min and max operands all go through the same factory method, so a
                // derived class renders all three in one way.
                return CreateExpressionComponent(value);
            }

            /// <summary>
            /// Creates a sql expression component with the specified value of the minimum-value operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateMinComponent(object value)
            {
                return CreateExpressionComponent(value);
            }

            /// <summary>
            /// Creates a sql expression component with the specified value of the maximum-value operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return CreateExpressionComponent(value);
            }
        }

        /// <summary>
        /// Represents a SQL expression of a comparison which uses MySQL dialect. 
        /// Specifies the syntax of a comparison as <code>F &lt;left operand&gt; &lt;comparison operator&gt; F &lt;right operand&gt;</code>.
        /// </summary>
        public abstract class ComparisonCondition: Telremex.Data.Common.ComparisonCondition
        {
            /// <summary>
            /// Places the left operand first and the right operand last, after the operator.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            protected void AddRightOperandComponent()
            {
                this.InsertLast(this.rightOperandComponent);
            }

            private MySqlDbType mySqlDbType;

            /// <summary>
            /// Gets the MySQL DB type of the object that represents by this object.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType
            {
                get
                {
                    // Same storage rule as BetweenCondition.MySqlDbType.
                    return mySqlDbType;
                }
                protected internal set
                {
                    mySqlDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ComparisonCondition"/> class.
            /// </summary>
            /// <param name="container">The SQL container that contains this component.</param>
            protected ComparisonCondition(ISqlContainer container) : this(ComparisonOperator.Equal, container)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ComparisonCondition"/> class with the specified comparison operator.
            /// </summary>
            /// <param name="op">The type of the comparison.</param>
            /// <param name="container">The SQL container that contains this component.</param>
            protected ComparisonCondition(ComparisonOperator op, ISqlContainer container) : base(op, container)
            {
            }

            /// <summary>
            /// Gets the <see cref="MySqlDataFactory"/> object.
            /// </summary>
            /// <returns>The <see cref="MySqlDataFactory"/> object.</returns>
            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Sets the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetLeftOperand(object value)
            {
                // Reference comparison, as in BetweenCondition. An equal but separately boxed
                // value still replaces the component.
                if (this.leftOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // The operand is stored before the old component is removed.
                    this.leftOperand = value;
                    if (leftOperandComponent != null)
                    {
                        RemoveComponent(leftOperandComponent);
                    }
                    leftOperandComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Sets the right operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetRightOperand(object value)
            {
                // Reference comparison. Null is rejected only when it differs from the current
                // right operand.
                if (this.rightOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // The operand is stored before the old component is removed.
                    this.rightOperand = value;
                    if (rightOperandComponent != null)
                    {
                        RemoveComponent(rightOperandComponent);
                    }
                    rightOperandComponent = CreateRightComponent(value);
                }
            }

            /// <summary>
            /// When overridden in a derived class, creates a sql expression component with the specified value of an operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            /// <summary>
            /// Creates a sql expression component with the specified value of the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // Both sides of the comparison use one factory method, so left and right render
                // the same way.
                return CreateExpressionComponent(value);
            }

            /// <summary>
            /// Creates a sql expression component with the specified value of the right operand.
            /// </summary>
            /// <param name="value">The condition argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return CreateExpressionComponent(value);
            }
        }

        /// <summary>
        /// Provides basic behaviors on internal conditions which uses MySQL dialect.
        /// </summary>
        protected internal abstract class ComplexCondition: Telremex.Data.Common.ComplexCondition
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ComplexCondition"/> class.
            /// </summary>
            /// <param name="container">The SQL container that contains this component.</param>
            protected ComplexCondition(ISqlContainer container): base(container)
            {
            }

            /// <summary>
            /// Gets the <see cref="MySqlDataFactory"/> object.
            /// </summary>
            /// <returns>The <see cref="MySqlDataFactory"/> object.</returns>
            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Each abstract method returns the ComplexCondition, while MySqlJoinOn discards that
            /// result and returns itself.
            /// </summary>
            public abstract ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue);
            public abstract ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue, out MySqlJoinOn.BetweenCondition cond);
            public abstract ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue);
            public abstract ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue, out MySqlJoinOn.ComparisonCondition cond);
            public abstract ComplexCondition In(MySqlDbType mySqlDbType, object leftValue, params object[] rightValues);
            public abstract ComplexCondition In(out MySqlJoinOn.InCondition cond, MySqlDbType mySqlDbType, object leftValue, params object[] rightValues);
            public abstract ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue);
            public abstract ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue, out MySqlJoinOn.LikeCondition cond);
        }

        /// <summary>
        /// Represents a SQL expression of an IN condition which uses MySQL dialect. 
        /// Specifies the syntax of an IN condition as <code>F &lt;left operand&gt; IN F &lt;column name&gt;[, F &lt;column name&gt;[, ...n]]</code>.
        /// </summary>
        public abstract class InCondition: Telremex.Data.Common.InCondition
        {
            /// <summary>
            /// Places the left operand first, before IN and the value list.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            private MySqlDbType mySqlDbType;

            /// <summary>
            /// Gets the MySQL DB type of the object that represents by this object.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType
            {
                get
                {
                    // Same storage rule as BetweenCondition.MySqlDbType.
                    return mySqlDbType;
                }
                protected internal set
                {
                    mySqlDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="InCondition"/> class.
            /// </summary>
            /// <param name="container">The SQL container that contains this component.</param>
            protected InCondition(ISqlContainer container): base(container)
            {
            }

            /// <summary>
            /// Gets the <see cref="MySqlDataFactory"/> object.
            /// </summary>
            /// <returns>The <see cref="MySqlDataFactory"/> object.</returns>
            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Sets the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetLeftOperand(object value)
            {
                // Reference comparison, as in the other condition classes. Only the left operand
                // of IN is guarded here; the right-hand values go through CreateRightComponent
                // with a caller-supplied container.
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // The operand is stored before the old component is removed.
                    this.leftValue = value;
                    if (leftComponent != null)
                    {
                        RemoveComponent(leftComponent);
                    }
                    leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// When overridden in a derived class, creates a sql expression component with the specified value of an operand.
            /// </summary>
            /// <param name="container">The SQL container that contains the sql expression component.</param>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected abstract ISqlComponent CreateExpressionComponent(ISqlContainer container, object value);

            /// <summary>
            /// Creates a sql expression component with the specified value of the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // The left component is created with this condition as its container. The
                // right-hand items are created with whatever container the base class passes,
                // which may differ.
                return CreateExpressionComponent(this, value);
            }

            /// <summary>
            /// Creates a sql expression component with the specified value of the right operand.
            /// </summary>
            /// <param name="container">The SQL container that contains the sql expression component.</param>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                // The container is passed through unchanged, so each right-hand item belongs to
                // the container chosen by the caller.
                return CreateExpressionComponent(container, value);
            }
        }

        /// <summary>
        /// Represents a SQL expression of a LIKE condition which uses MySQL dialect. 
        /// Specifies the syntax of a LIKE condition as <code> F &lt;left operand&gt; LIKE F &lt;right operand&gt;</code>.
        /// </summary>
        public abstract class LikeCondition: Telremex.Data.Common.LikeCondition
        {
            /// <summary>
            /// Places the left operand first and the pattern after LIKE.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            protected void AddRightOperandComponent()
            {
                this.InsertLast(this.rightComponent);
                this.ArrangeRightComponent();
            }

            private MySqlDbType mySqlDbType;

            /// <summary>
            /// Gets the MySQL DB type of the object that represents by this object.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType
            {
                get
                {
                    // Same storage rule as BetweenCondition.MySqlDbType.
                    return mySqlDbType;
                }
                protected internal set
                {
                    mySqlDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LikeCondition"/> class.
            /// </summary>
            /// <param name="container">The SQL container that contains this component.</param>
            protected LikeCondition(ISqlContainer container): base(container)
            {
            }

            /// <summary>
            /// Gets the <see cref="MySqlDataFactory"/> object.
            /// </summary>
            /// <returns>The <see cref="MySqlDataFactory"/> object.</returns>
            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Sets the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetLeftOperand(object value)
            {
                // Reference comparison, as in the other condition classes.
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // The operand is stored before the old component is removed.
                    this.leftValue = value;
                    if (leftComponent != null)
                    {
                        RemoveComponent(leftComponent);
                    }
                    leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Sets the right operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
            protected override void SetRightOperand(object value)
            {
                // Reference comparison. Null is rejected only when it differs from the current
                // right operand.
                if (this.rightValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // The operand is stored before the old component is removed.
                    this.rightValue = value;
                    if (rightComponent != null)
                    {
                        RemoveComponent(rightComponent);
                    }
                    rightComponent = CreateRightComponent(value);
                }
            }

            /// <summary>
            /// When overridden in a derived class, creates a sql expression component with the specified value of an operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            /// <summary>
            /// Creates a sql expression component with the specified value of the left operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // The LIKE left operand and pattern share one factory method.
                return CreateExpressionComponent(value);
            }

            /// <summary>
            /// Creates a sql expression component with the specified value of the right operand.
            /// </summary>
            /// <param name="value">The DB argument.</param>
            /// <returns>The sql expression component.</returns>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return CreateExpressionComponent(value);
            }
        }         
    }
}
