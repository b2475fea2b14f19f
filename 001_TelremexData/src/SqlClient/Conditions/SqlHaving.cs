/*
 * Builds the HAVING clause of a SQL Server query as a tree of condition components, where any
 * column operand must belong to the GROUP BY column collection. SqlHaving exposes fluent methods.
 * The Column overloads read the column's DbType, the DbType overloads map it to a SqlDbType
 * through SqlDbTypeMapper, and the SqlDbType overloads forward to the private ComplexCondition
 * root. The root creates Between, Comparison, In and Like conditions. One
 * SqlGroupBy.ColumnCollection is handed from SqlHaving to the root and from the root to every
 * condition it creates. The root listens to that collection and drops conditions that reference a
 * removed column. Each condition turns its operands into SqlColumn or SqlValueComponent pieces and
 * slots them into fixed positions around its keyword components.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Groups;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient.Conditions
{
    /// <summary>
    /// 表示 HAVING 子句。
    /// </summary>
    public sealed class SqlHaving : Having
    {
        /// <summary>
        /// GROUP BY column collection for this clause. The setter below pushes it to the root,
        /// which passes it to every condition it creates, so there is one shared collection for
        /// lookups and removal tracking.
        /// </summary>
        private SqlGroupBy.ColumnCollection columns;

        /// <summary>
        /// The setter acts only when a different reference arrives, so reassigning the same
        /// collection changes nothing. A new collection is pushed to the root condition, whose own
        /// setter clears any conditions already built.
        /// </summary>
        internal SqlGroupBy.ColumnCollection Columns
        {
            get
            {
                return this.columns;
            }
            set
            {
                if (this.columns != value)
                {
                    this.columns = value;

                    // Before a root of the nested ComplexCondition type exists, only the field is
                    // stored. CreateComplexCondition later reads this field when it builds the
                    // root.
                    if (this.SqlComplexCondition != null)
                    {
                        this.SqlComplexCondition.Columns = value;
                    }
                }
            }
        }

        /// <summary>
        /// The as cast yields null while _conditionRoot is unset or holds another type. Every
        /// fluent method in this class dereferences the result directly.
        /// </summary>
        private ComplexCondition SqlComplexCondition
        {
            get
            {
                return this._conditionRoot as ComplexCondition;
            }
        }

        /// <summary>
        /// 初始化 SqlHaving 类的新实例。
        /// </summary>
        /// <param name="columns">SqlGroupBy语句包含的列集合。</param>
        /// <param name="container">包容当前组件的SQL容器。</param>
        public SqlHaving(SqlGroupBy.ColumnCollection columns,
            ISqlContainer container) : base(container)
        {
            // Goes through the property rather than the field, so a root that already exists also
            // receives the collection and subscribes to its changes.
            this.Columns = columns;
        }

        /// <summary>
        /// 在当前条件组件后面添加左圆括号。
        /// </summary>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public new SqlHaving OpenCurveBracket()
        {
            // Hides the base method so a chain keeps the SqlHaving type and its column-aware
            // overloads. The as cast returns null if the base result is not this SqlHaving.
            return base.OpenCurveBracket() as SqlHaving;
        }

        /// <summary>
        /// 在当前条件组件后面添加右圆括号。
        /// </summary>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public new SqlHaving CloseCurveBracket()
        {
            // Same pattern as OpenCurveBracket: the base appends the bracket, and the result is
            // cast back to SqlHaving for chaining.
            return base.CloseCurveBracket() as SqlHaving;
        }

        /// <summary>
        /// 在当前条件组件后面添加AND操作组件。
        /// </summary>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public new SqlHaving And()
        {
            // Returning SqlHaving is what makes a chain such as Compare(a, op, 5).And().Like(b,
            // pattern) compile, because Like(Column, object) is declared only on this type.
            return base.And() as SqlHaving;
        }

        /// <summary>
        /// 在当前条件组件后面添加OR操作组件。
        /// </summary>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public new SqlHaving Or()
        {
            // Like And, this appends the connector through the base method and keeps the chain on
            // SqlHaving.
            return base.Or() as SqlHaving;
        }

        /// <summary>
        /// 在当前条件组件后面添加表示数值范围比较的操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行数值区间的比较的比较源对象。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving Between(SqlDbType sqlDbType, object leftValue,
            object minValue, object maxValue)
        {
            // The root creates a BetweenCondition bound to the shared column collection and sets
            // its operands. This method returns this instead of the root, so the caller stays on
            // the SqlHaving surface.
            this.SqlComplexCondition.Between(sqlDbType, leftValue, minValue, maxValue);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加表示数值范围比较的操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行数值区间的比较的比较源对象。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <param name="cond">新增加的用于数值区间的比较的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving Between(SqlDbType sqlDbType, object leftValue,
            object minValue, object maxValue, out SqlHaving.BetweenCondition cond)
        {
            // The out overload hands back the created condition, so the caller can later replace
            // its operands. Each setter rebuilds the matching component.
            this.SqlComplexCondition.Between(sqlDbType, leftValue, minValue, maxValue, out cond);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加比较操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">比较源对象。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="rightValue">要与比较源对象比较的对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving Compare(SqlDbType sqlDbType, object leftValue,
            ComparisonOperator op, object rightValue)
        {
            // Forwards to the root, which builds a ComparisonCondition carrying op. The root's
            // return value is discarded.
            this.SqlComplexCondition.Compare(sqlDbType, leftValue, op, rightValue);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加比较操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">比较源对象。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="rightValue">要与比较源对象比较的对象。</param>
        /// <param name="cond">新增加的用于比较的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving Compare(SqlDbType sqlDbType, object leftValue,
            ComparisonOperator op, object rightValue,
            out SqlHaving.ComparisonCondition cond)
        {
            // Gives the caller the new ComparisonCondition so it can change operands after
            // building.
            this.SqlComplexCondition.Compare(sqlDbType, leftValue, op,
                rightValue, out cond);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加相等集检测操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行相等集检测的检测源对象。</param>
        /// <param name="rightValues">构成集合的对象列表。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving In(SqlDbType sqlDbType, object leftValue,
            params object[] rightValues)
        {
            // rightValues is copied into the condition's RightOperands by AddRange. An empty array
            // adds no right-hand values.
            this.SqlComplexCondition.In(sqlDbType, leftValue, rightValues);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加相等集检测操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行相等集检测的检测源对象。</param>
        /// <param name="rightValues">构成集合的对象列表。</param>
        /// <param name="cond">新增加的用于相等集检测的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving In(out SqlHaving.InCondition cond,
            SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // The out parameter comes first here because a params array must be the last
            // parameter.
            this.SqlComplexCondition.In(out cond, sqlDbType, leftValue, rightValues);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加相匹配的操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行匹配的源对象。</param>
        /// <param name="rightValue">描述搜寻的匹配样式。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving Like(SqlDbType sqlDbType, object leftValue, object rightValue)
        {
            // Forwards to the root's Like. rightValue is the pattern, and like any other operand
            // it becomes a SqlValueComponent unless it is a Column.
            this.SqlComplexCondition.Like(sqlDbType, leftValue, rightValue);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加相匹配的操作组件。
        /// </summary>
        /// <param name="sqlDbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行匹配的源对象。</param>
        /// <param name="rightValue">描述搜寻的匹配样式。</param>
        /// <param name="cond">新增加的用于相匹配的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving Like(SqlDbType sqlDbType, object leftValue, object rightValue,
            out SqlHaving.LikeCondition cond)
        {
            // The out overload exposes the new LikeCondition for later changes to its left or
            // right operand.
            this.SqlComplexCondition.Like(sqlDbType, leftValue, rightValue, out cond);

            return this;
        }

        /// <summary>
        /// 在当前条件组件后面添加表示数值范围比较的操作组件。
        /// </summary>
        /// <param name="column">要进行数值区间的比较的列。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving Between(Column column, object minValue, object maxValue)
        {
            // The column serves twice: its DbType picks the parameter type, and the column itself
            // becomes the left operand. CreateComponent then requires it to be in the GROUP BY
            // collection.
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 在当前条件组件后面添加表示数值范围比较的操作组件。
        /// </summary>
        /// <param name="column">要进行数值区间的比较的列。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <param name="cond">新增加的用于数值区间的比较的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving Between(Column column, object minValue, object maxValue,
            out Telremex.Data.Common.BetweenCondition cond)
        {
            // cond is typed as the common BetweenCondition, so this call resolves to the DbType
            // overload below, which performs the type conversion.
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// 在当前条件组件后面添加表示数值范围比较的操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行数值区间的比较的比较源对象。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving Between(DbType dbType, object leftValue,
            object minValue, object maxValue)
        {
            // Turns the provider-neutral DbType into the default SqlDbType before forwarding to
            // the SQL Server specific overload.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);

            return this.Between(sqlDbType, leftValue, minValue, maxValue);
        }

        /// <summary>
        /// 在当前条件组件后面添加表示数值范围比较的操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行数值区间的比较的比较源对象。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <param name="cond">新增加的用于数值区间的比较的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving Between(DbType dbType, object leftValue,
            object minValue, object maxValue,
            out Telremex.Data.Common.BetweenCondition cond)
        {
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            // out arguments must match the parameter type exactly. A local of the derived
            // SqlHaving.BetweenCondition receives the result and is then assigned to the
            // base-typed cond.
            SqlHaving.BetweenCondition tempCond = null;
            SqlHaving sqlHaving = this.Between(sqlDbType, leftValue,
                minValue, maxValue, out tempCond);
            cond = tempCond;

            return sqlHaving;
        }

        /// <summary>
        /// 在当前条件组件后面添加比较操作组件。
        /// </summary>
        /// <param name="column">比较源列。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="value">要与比较源列比较的对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving Compare(Column column, ComparisonOperator op, object value)
        {
            // Same route as Between: column.DbType goes to the DbType overload, which maps it and
            // forwards to the root.
            return this.Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 在当前条件组件后面添加比较操作组件。
        /// </summary>
        /// <param name="column">比较源列。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="value">要与比较源列比较的对象。</param>
        /// <param name="cond">新增加的用于比较的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving Compare(Column column, ComparisonOperator op, object value,
            out Telremex.Data.Common.ComparisonCondition cond)
        {
            // Resolves to the DbType overload with a common ComparisonCondition out parameter.
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// 在当前条件组件后面添加比较操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">比较源对象。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="rightValue">要与比较源对象比较的对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving Compare(DbType dbType, object leftValue,
            ComparisonOperator op, object rightValue)
        {
            // Maps DbType to its default SqlDbType, then forwards to the SqlDbType overload.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);

            return this.Compare(sqlDbType, leftValue, op, rightValue);
        }

        /// <summary>
        /// 在当前条件组件后面添加比较操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">比较源对象。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="rightValue">要与比较源对象比较的对象。</param>
        /// <param name="cond">新增加的用于比较的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving Compare(DbType dbType, object leftValue,
            ComparisonOperator op, object rightValue,
            out Telremex.Data.Common.ComparisonCondition cond)
        {
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            // Inside SqlHaving, ComparisonCondition names the nested type, which is the exact type
            // the SqlDbType overload's out parameter requires.
            ComparisonCondition tempCond = null;
            SqlHaving sqlHaving = this.Compare(sqlDbType, leftValue, op,
                rightValue, out tempCond);
            cond = tempCond;

            return sqlHaving;
        }

        /// <summary>
        /// 在当前条件组件后面添加相等集检测操作组件。
        /// </summary>
        /// <param name="column">要进行相等集检测的检测源列。</param>
        /// <param name="rightValues">构成集合的对象列表。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving In(Column column, params object[] rightValues)
        {
            // column.DbType selects the parameter type, and the column becomes the left operand
            // tested against rightValues.
            return this.In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 在当前条件组件后面添加相等集检测操作组件。
        /// </summary>
        /// <param name="column">要进行相等集检测的检测源列。</param>
        /// <param name="rightValues">构成集合的对象列表。</param>
        /// <param name="cond">新增加的用于相等集检测的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving In(out Telremex.Data.Common.InCondition cond,
            Column column, params object[] rightValues)
        {
            // Resolves to the DbType In overload whose out parameter is the common InCondition.
            return this.In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// 在当前条件组件后面添加相等集检测操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行相等集检测的检测源对象。</param>
        /// <param name="rightValues">构成集合的对象列表。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving In(DbType dbType, object leftValue,
            params object[] rightValues)
        {
            // Converts DbType to SqlDbType and forwards, keeping the params array intact.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);

            return this.In(sqlDbType, leftValue, rightValues);
        }

        /// <summary>
        /// 在当前条件组件后面添加相等集检测操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行相等集检测的检测源对象。</param>
        /// <param name="rightValues">构成集合的对象列表。</param>
        /// <param name="cond">新增加的用于相等集检测的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving In(out Telremex.Data.Common.InCondition cond, DbType dbType,
            object leftValue, params object[] rightValues)
        {
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            // Derived-type local bridges the out parameter, as in the Between and Compare
            // variants.
            SqlHaving.InCondition tempCond = null;
            SqlHaving sqlHaving = this.In(out tempCond, sqlDbType,
                leftValue, rightValues);
            cond = tempCond;

            return sqlHaving;
        }

        /// <summary>
        /// 在当前条件组件后面添加相匹配的操作组件。
        /// </summary>
        /// <param name="column">要进行匹配的列。</param>
        /// <param name="value">描述搜寻的匹配样式。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving Like(Column column, object value)
        {
            // column.DbType sets the parameter type, and value is the pattern compared against the
            // column.
            return this.Like(column.DbType, column, value);
        }

        /// <summary>
        /// 在当前条件组件后面添加相匹配的操作组件。
        /// </summary>
        /// <param name="column">要进行匹配的列。</param>
        /// <param name="value">描述搜寻的匹配样式。</param>
        /// <param name="cond">新增加的用于相匹配的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        public SqlHaving Like(Column column, object value,
            out Telremex.Data.Common.LikeCondition cond)
        {
            // Resolves to the DbType Like overload with a common LikeCondition out parameter.
            return this.Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// 在当前条件组件后面添加相匹配的操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行匹配的源对象。</param>
        /// <param name="rightValue">描述搜寻的匹配样式。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving Like(DbType dbType, object leftValue, object rightValue)
        {
            // Maps DbType to SqlDbType, then forwards to the SqlDbType Like overload.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);

            return this.Like(sqlDbType, leftValue, rightValue);
        }

        /// <summary>
        /// 在当前条件组件后面添加相匹配的操作组件。
        /// </summary>
        /// <param name="dbType">SqlParameter的类型。</param>
        /// <param name="leftValue">要进行匹配的源对象。</param>
        /// <param name="rightValue">描述搜寻的匹配样式。</param>
        /// <param name="cond">新增加的用于相匹配的条件对象。</param>
        /// <returns>返回当前SqlHaving对象的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlHaving Like(DbType dbType, object leftValue, object rightValue,
            out Telremex.Data.Common.LikeCondition cond)
        {
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            // Uses a derived-type local so the result can be widened to the common LikeCondition
            // out parameter.
            SqlHaving.LikeCondition tempCond = null;
            SqlHaving sqlHaving = this.Like(sqlDbType, leftValue,
                rightValue, out tempCond);
            cond = tempCond;

            return sqlHaving;
        }

        #region Create

        /// <summary>
        /// 获取用于创建兼容于当前数据库的组件的工厂。
        /// </summary>
        /// <returns>返回用于创建兼容于当前数据库的组件的工厂。</returns>
        protected override DataFactory GetDataFactory()
        {
            // Gives the base classes the SQL Server factory for any parts they build.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 创建用于当前条件组件的复合条件对象。
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The new root gets this SqlHaving as its container and is not stored here.
            // SqlComplexCondition later reads the root from _conditionRoot. this.columns may still
            // be null here, and the SqlHaving.Columns setter supplies it later.
            new ComplexCondition(this.columns, this);
        }

        #endregion

        /// <summary>
        /// 表示Having子句中的复合条件。
        /// </summary>
        private sealed class ComplexCondition : Telremex.Data.Common.ComplexCondition
        {
            /// <summary>
            /// Shared group-by collection, handed to each condition this root creates and watched
            /// for removals.
            /// </summary>
            private SqlGroupBy.ColumnCollection columns;

            /// <summary>
            /// Swapping collections clears existing conditions and moves the CollectionChanged
            /// subscription. Assigning the same reference, or null while none was set, does
            /// nothing.
            /// </summary>
            internal SqlGroupBy.ColumnCollection Columns
            {
                get
                {
                    return this.columns;
                }
                set
                {
                    if (this.columns != value)
                    {
                        // The handler is detached from the old collection before the field
                        // changes, so removals there no longer prune conditions here.
                        if (this.columns != null)
                        {
                            // Conditions built against the old collection are dropped, since their
                            // column operands came from it.
                            this.Clear();

                            this.columns.CollectionChanged -=
                                this.Columns_CollectionChanged;
                        }

                        this.columns = value;

                        // From here on, removals from this collection run
                        // Columns_CollectionChanged.
                        this.columns.CollectionChanged +=
                            this.Columns_CollectionChanged;
                    }
                }
            }

            public ComplexCondition(SqlGroupBy.ColumnCollection columns,
                ISqlContainer container)
                : base(container)
            {
                // Uses the property so the change subscription is made. A null collection leaves
                // the handler unsubscribed.
                this.Columns = columns;
            }

            /// <summary>
            /// 获取用于创建兼容于当前数据库的组件的工厂。
            /// </summary>
            /// <returns>返回用于创建兼容于当前数据库的组件的工厂。</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            #region Method

            /// <summary>
            /// 添加对数值范围进行比较的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">包含要进行大小比较的表达式。</param>
            /// <param name="minValue">最小值。</param>
            /// <param name="maxValue">最大值。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition Between(SqlDbType sqlDbType,
                object leftValue, object minValue, object maxValue)
            {
                // The condition receives this root as its container and the shared columns. The
                // local is not kept after this method returns.
                SqlHaving.BetweenCondition cond =
                    new SqlHaving.BetweenCondition(this.columns, this);
                // SqlDbType is assigned first, but each operand setter can rebuild a component
                // through CreateComponent, which writes SqlDbType again. The stored type ends up
                // coming from the last operand converted.
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;

                // Returns the root, which SqlHaving ignores in favour of returning itself.
                return this;
            }

            /// <summary>
            /// 添加对数值范围进行比较的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">包含要进行大小比较的表达式。</param>
            /// <param name="minValue">最小值。</param>
            /// <param name="maxValue">最大值。</param>
            /// <param name="cond">添加的对数值范围进行比较的条件对象。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition Between(SqlDbType sqlDbType, object leftValue,
                object minValue, object maxValue, out SqlHaving.BetweenCondition cond)
            {
                // Same steps as the overload above, but the created condition is returned through
                // cond.
                cond = new SqlHaving.BetweenCondition(this.columns, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;

                return this;
            }

            /// <summary>
            /// 添加对对象进行比较的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">比较源对象。</param>
            /// <param name="op">比较运算符。</param>
            /// <param name="rightValue">要与比较源表达式比较对象。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition Compare(SqlDbType sqlDbType,
                object leftValue, ComparisonOperator op, object rightValue)
            {
                // op is passed to the constructor, and the operands are set afterwards. Each
                // operand assignment rebuilds its component.
                SqlHaving.ComparisonCondition cond =
                    new SqlHaving.ComparisonCondition(op, this.columns, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this;
            }

            /// <summary>
            /// 添加对对象进行比较的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">比较源对象。</param>
            /// <param name="op">比较运算符。</param>
            /// <param name="rightValue">要与比较源表达式比较对象。</param>
            /// <param name="cond">添加的对包含在当前复合条件中进行比较的条件对象。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition Compare(SqlDbType sqlDbType, object leftValue,
                ComparisonOperator op, object rightValue,
                out SqlHaving.ComparisonCondition cond)
            {
                // Same as the Compare above, with the new condition exposed through cond.
                cond = new SqlHaving.ComparisonCondition(op, this.columns, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this;
            }

            /// <summary>
            /// 添加对两个操作数是否存在集合中进行比较的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">进行比较的源对象。</param>
            /// <param name="rightValues">集合包含的值。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition In(SqlDbType sqlDbType, object leftValue,
                params object[] rightValues)
            {
                // Only the left operand goes through SetLeftOperand here. Right-hand values are
                // appended to RightOperands as a list.
                SqlHaving.InCondition cond =
                    new SqlHaving.InCondition(this.columns, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                // Order is kept as given, and duplicates in rightValues are added as they are.
                cond.RightOperands.AddRange(rightValues);

                return this;
            }

            /// <summary>
            /// 添加对两个操作数是否存在集合中进行比较的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">进行比较的源对象。</param>
            /// <param name="rightValues">集合包含的值。</param>
            /// <param name="cond">添加的对包含在当前复合条件中进行比较的条件对象。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition In(out SqlHaving.InCondition cond, SqlDbType sqlDbType,
                object leftValue, params object[] rightValues)
            {
                // out variant of In, identical apart from exposing the condition.
                cond = new SqlHaving.InCondition(this.columns, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);

                return this;
            }

            /// <summary>
            /// 添加对字符串模糊查询的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">比较源对象。</param>
            /// <param name="rightValue">描述搜寻的匹配样式。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition Like(SqlDbType sqlDbType,
                object leftValue, object rightValue)
            {
                // The pattern in rightValue is set after the left operand.
                SqlHaving.LikeCondition cond =
                    new SqlHaving.LikeCondition(this.columns, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this;
            }

            /// <summary>
            /// 添加对字符串模糊查询的条件组件。
            /// </summary>
            /// <param name="sqlDbType">SqlParameter的类型。</param>
            /// <param name="leftValue">比较源对象。</param>
            /// <param name="rightValue">描述搜寻的匹配样式。</param>
            /// <param name="cond">添加的对字符串模糊查询的条件对象。</param>
            /// <returns>返回当前复合条件对象的引用。</returns>
            public SqlHaving.ComplexCondition Like(SqlDbType sqlDbType, object leftValue,
                object rightValue, out SqlHaving.LikeCondition cond)
            {
                // out variant of Like, identical apart from exposing the condition.
                cond = new SqlHaving.LikeCondition(this.columns, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this;
            }

            #endregion

            #region Common.ComplexCondition

            /// <summary>
            /// Adapts the base class's DbType-based factory hooks to the SqlDbType methods above.
            /// The derived condition is returned as its common base type.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType,
                object leftValue, object minValue, object maxValue)
            {
                SqlHaving.BetweenCondition cond = null;

                // Maps the type first, then reuses the out overload, so creation through the base
                // class follows the same path as the fluent API.
                this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                    leftValue, minValue, maxValue, out cond);

                return cond;
            }

            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType,
                object leftValue, ComparisonOperator op, object rightValue)
            {
                SqlHaving.ComparisonCondition cond = null;

                // Same bridge for comparisons, with op passed through unchanged.
                this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                    leftValue, op, rightValue, out cond);

                return cond;
            }

            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType,
                object leftValue, params object[] rightValues)
            {
                SqlHaving.InCondition cond = null;

                // Same bridge for In, with the right-hand values forwarded as the params array.
                this.In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                    leftValue, rightValues);

                return cond;
            }

            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType,
                object leftValue, object rightValue)
            {
                SqlHaving.LikeCondition cond = null;

                // Same bridge for Like.
                this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                    leftValue, rightValue, out cond);

                return cond;
            }

            #region Columns集合事件处理

            /// <summary>
            /// Removes every condition that still refers to a column just removed from the GROUP BY
            /// collection, so the clause does not reference ungrouped columns. Example: with
            /// grouped columns A and B and a condition comparing B with 5, removing B puts B's name
            /// in OldItems and the comparison is removed.
            /// </summary>
            private void Columns_CollectionChanged(object sender,
                Telremex.Collections.NotifyCollectionChangedEventArgs e)
            {
                // Add, replace and other actions are ignored, so only removals prune conditions.
                if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove)
                {
                    // 依次查找所有引用了被移除列的条件组件
                    List<ISqlComponent> comps = new List<ISqlComponent>();
                    // A removal with a null or empty OldItems has nothing to match and changes
                    // nothing.
                    if (e.OldItems != null && e.OldItems.Count > 0)
                    {
                        ICondition cond = null;
                        Column col = null;
                        // Only components that implement ICondition are inspected. Their Operands
                        // hold the original operand objects, such as the Column passed in.
                        foreach (ISqlComponent comp in this.components.Keys)
                        {
                            if (comp is ICondition)
                            {
                                cond = comp as ICondition;
                                foreach (object o in cond.Operands)
                                {
                                    if (o is Column)
                                    {
                                        col = o as Column;
                                        // Matching uses Column.Name against the removed
                                        // items, so OldItems is expected to hold column names
                                        // rather than Column objects.
                                        if (e.OldItems.Contains(col.Name))
                                        {
                                            comps.Add(comp);

                                            // One matching operand is enough. Breaking out here
                                            // means each component is listed at most once even if
                                            // both operands use removed columns.
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // 删除上述查找到的所有条件组件
                        foreach (ISqlComponent comp in comps)
                        {
                            // Removal happens after the scan because removing while enumerating
                            // this.components.Keys would change the collection being iterated.
                            RemoveComponent(comp);
                        }

                        // 如果删除了任何组件则移除代码段的所有权
                        if (comps.Count > 0)
                        {
                            // Changed is set only when a condition was actually removed.
                            this.Changed = true;
                        }
                    }
                }
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// 表示Having子句使用的SQL BETWEEN条件进行范围比较。
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            /// <summary>
            /// Group-by columns that Column operands are resolved against in CreateComponent.
            /// </summary>
            private SqlGroupBy.ColumnCollection columns;

            /// <summary>
            /// 获取或设置包含在范围比较中操作数的类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType { get; protected internal set; }

            /// <summary>
            /// Stores the shared collection. The base constructor receives the container, which
            /// here is the HAVING root.
            /// </summary>
            public BetweenCondition(SqlGroupBy.ColumnCollection columns,
                ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            /// <summary>
            /// 获取用于创建兼容于当前数据库的组件的工厂。
            /// </summary>
            /// <returns>返回用于创建兼容于当前数据库的组件的工厂。</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// 设置将要进行范围比较的对象。
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                // object != compares references, so setting an equal but separately boxed value,
                // such as a second boxed 5, still rebuilds the component. Setting null while the
                // operand is already null returns without throwing.
                if (this.leftOperand != value)
                {
                    // A null operand is rejected once it differs from the current one, so the
                    // Variant branch of CreateComponent is not reached from here.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftOperand = value;

                    // The previous component is removed before the new one is created, so the old
                    // piece is not left in the component list.
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    // The field is assigned only after CreateLeftComponent returns, and
                    // CreateComponent builds the new piece with this condition as its container.
                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// 设置范围比较的最小值。
            /// </summary>
            protected override void SetMinValue(object value)
            {
                // Same reference check, null rejection and remove-then-create sequence as
                // SetLeftOperand, applied to the lower bound.
                if (this.minValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.minValue = value;

                    if (this.minComponent != null)
                    {
                        this.RemoveComponent(this.minComponent);
                    }
                    this.minComponent = this.CreateMinComponent(value);
                }
            }

            /// <summary>
            /// 设置范围比较的最大值。
            /// </summary>
            protected override void SetMaxValue(object value)
            {
                // Same sequence for the upper bound, whose component is placed after andComponent
                // by AddComponent.
                if (this.maxValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.maxValue = value;

                    if (this.maxComponent != null)
                    {
                        this.RemoveComponent(this.maxComponent);
                    }
                    this.maxComponent = this.CreateMaxComponent(value);
                }
            }

            /// <summary>
            /// Places operand pieces at fixed positions so the output reads left, BETWEEN, min,
            /// AND, max. Other SqlComponent parts go to the base, and anything else is rejected.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is SqlSelectColumn || component is SqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.leftComponent.Site == null ||
                            this.leftComponent.Site.Container != this)
                        {
                            // The left operand always goes to the front of the component list.
                            this.InsertFirst(this.leftComponent);
                        }
                    }
                    else if (component == this.minComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.minComponent.Site == null ||
                            this.minComponent.Site.Container != this)
                        {
                            // The lower bound goes directly after the BETWEEN keyword component.
                            this.InsertAfter(this.betweenComponent, this.minComponent);
                        }
                    }
                    else if (component == this.maxComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.maxComponent.Site == null ||
                            this.maxComponent.Site.Container != this)
                        {
                            // The upper bound goes directly after the AND keyword component.
                            this.InsertAfter(this.andComponent, this.maxComponent);
                        }
                    }
                    else
                    {
                        // A column or value that matches none of the three fields takes the first
                        // empty slot, in order left, min, max. For example, with left already set
                        // and min and max null, it becomes the minimum.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;

                            this.InsertFirst(this.leftComponent);
                        }
                        else if (this.minComponent == null)
                        {
                            this.minComponent = component;

                            this.InsertAfter(this.betweenComponent, this.minComponent);
                        }
                        else if (this.maxComponent == null)
                        {
                            this.maxComponent = component;

                            this.InsertAfter(this.andComponent, this.maxComponent);
                        }
                        else
                        {
                            // All three slots are taken, so a fourth operand piece is an error.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Keyword pieces such as BETWEEN and AND are handled by the base class.
                    base.AddComponent(component);
                }
                else
                {
                    // Only select columns, values and SqlComponent parts may be added.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(SqlComponent) });
                }
            }

            #region Create

            /// <summary>
            /// All three operand positions share one conversion, so a Column or a plain value is
            /// accepted in any of them.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateMinComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return this.CreateComponent(value);
            }

            /// <summary>
            /// Each call overwrites SqlDbType, so the last operand converted decides it. For
            /// example, a Column left, then 1 as min and 10 as max, ends with the type mapped from
            /// Int32.
            /// </summary>
            private ISqlComponent CreateComponent(object value)
            {
                // 如果参数 value 派生自 Column,
                // 返回一个新的 SqlSelectColumn 对象，
                // 否则返回 SqlValueComponent 对象。
                ISqlComponent comp = null;

                if (value is Column)
                {
                    Column v = value as Column;

                    SqlSelectColumn col = null;
                    try
                    {
                        // A HAVING operand must be a grouped column. The lookup finds the matching
                        // select column in the shared GROUP BY collection.
                        col = this.columns[v];
                        if (col == null)
                        {
                            // Throwing inside the try routes a null lookup result into the same
                            // catch as an exception from the indexer, so both cases report
                            // ColumnNotFound.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Reports the missing column by the Name of the Column that was passed in.
                        ExceptionHelper.ThrowColumnNotFound(v.Name);
                    }

                    // Wraps the grouped column in SqlColumn, which renders only the column's name
                    // inside this condition.
                    comp = new SqlColumn(col, this);

                    // The type comes from the Column that was passed in, not from the select
                    // column found in the collection.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(v.DbType);
                }
                else if (value != null)
                {
                    // For plain values, the type is inferred from the runtime type, so 5 maps from
                    // Int32 and "x" maps from String.
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());

                    comp = new SqlValueComponent(this.SqlDbType, value, this);
                }
                else
                {
                    // Null has no runtime type, so Variant is used. The setters above throw on
                    // null first, so this branch is not reached through them.
                    this.SqlDbType = SqlDbType.Variant;

                    comp = new SqlValueComponent(this.SqlDbType, value, this);
                }

                return comp;
            }

            #endregion
        }

        /// <summary>
        /// Column piece used inside HAVING conditions. It registers only the column name as its SQL
        /// text.
        /// </summary>
        private sealed class SqlColumn : SqlSelectColumn
        {
            internal SqlColumn(SqlSelectColumn column, ISqlContainer parentContainer)
                : base(column, parentContainer)
            {
            }

            internal SqlColumn(Column column, SqlSelectTable table, ISqlContainer parentContainer)
                : base(column, table, parentContainer)
            {
            }

            /// <summary>
            /// When Changed is set, it registers sqlColumnName with the nearest container and
            /// clears the flag. Otherwise it keeps what was built earlier. It returns true in both
            /// cases.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool res = false;

                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    // Without a container the text is not registered, but the flag is still
                    // cleared and true is returned.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.sqlColumnName);
                    }

                    res = true;

                    // Clearing Changed stops later builds from registering the same text again
                    // until the column changes.
                    this.Changed = false;
                }
                else
                {
                    res = true;
                }

                return res;
            }
        }

        /// <summary>
        /// 表示Having子句使用的比较运算符来测试两个表达式是否相同。
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            /// <summary>
            /// Group-by columns used to resolve Column operands in CreateComponent.
            /// </summary>
            private SqlGroupBy.ColumnCollection columns;

            /// <summary>
            /// 获取或设置包含在比较运算中操作数的类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType { get; protected internal set; }

            /// <summary>
            /// Without an operator argument, the comparison defaults to Equal.
            /// </summary>
            public ComparisonCondition(SqlGroupBy.ColumnCollection columns,
                ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                this.columns = columns;
            }

            /// <summary>
            /// The given op goes to the base, which holds the operator component that the right
            /// operand is placed after.
            /// </summary>
            public ComparisonCondition(ComparisonOperator op,
                SqlGroupBy.ColumnCollection columns,
                ISqlContainer container)
                : base(op, container)
            {
                this.columns = columns;
            }

            /// <summary>
            /// 获取用于创建兼容于当前数据库的组件的工厂。
            /// </summary>
            /// <returns>返回用于创建兼容于当前数据库的组件的工厂。</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// 设置包含在比较运算中左侧的操作数。
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                // Reference comparison and null rejection work as in BetweenCondition. The old
                // left piece is removed before the new one is built.
                if (this.leftOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftOperand = value;

                    if (this.leftOperandComponent != null)
                    {
                        this.RemoveComponent(this.leftOperandComponent);
                    }
                    this.leftOperandComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// 设置包含在比较运算中右侧的操作数。
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                // Same sequence for the right operand, which AddComponent places after
                // operatorComponent.
                if (this.rightOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.rightOperand = value;

                    if (this.rightOperandComponent != null)
                    {
                        this.RemoveComponent(this.rightOperandComponent);
                    }
                    this.rightOperandComponent = this.CreateRightComponent(value);
                }
            }

            /// <summary>
            /// Keeps the order left, operator, right. Unlike the other conditions, only
            /// ComparisonOperatorComponent goes to the base, and other SqlComponent parts are
            /// rejected.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is SqlSelectColumn || component is SqlValueComponent)
                {
                    if (component == this.leftOperandComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.leftOperandComponent.Site == null ||
                            this.leftOperandComponent.Site.Container != this)
                        {
                            this.InsertFirst(this.leftOperandComponent);
                        }
                    }
                    else if (component == this.rightOperandComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.rightOperandComponent.Site == null ||
                            this.rightOperandComponent.Site.Container != this)
                        {
                            // The right operand goes directly after the operator component, so
                            // left op right renders in order.
                            this.InsertAfter(this.operatorComponent, this.rightOperandComponent);
                        }
                    }
                    else
                    {
                        // An unclaimed column or value fills left first, then right. A third such
                        // piece is rejected.
                        if (this.leftOperandComponent == null)
                        {
                            this.leftOperandComponent = component;

                            this.InsertFirst(this.leftOperandComponent);
                        }
                        else if (this.rightOperandComponent == null)
                        {
                            this.rightOperandComponent = component;

                            this.InsertAfter(this.operatorComponent, this.rightOperandComponent);
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // The allowed types listed here are select columns, values and the operator
                    // component.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(ComparisonOperatorComponent) });
                }
            }

            #region Create

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponent(value);
            }

            /// <summary>
            /// Same conversion as BetweenCondition.CreateComponent: grouped columns become
            /// SqlColumn, and values become SqlValueComponent with their inferred type.
            /// </summary>
            private ISqlComponent CreateComponent(object value)
            {
                // 如果参数 value 派生自 Column,
                // 返回一个新的 SqlSelectColumn 对象，
                // 否则返回 SqlValueComponent 对象。
                ISqlComponent comp = null;

                if (value is Column)
                {
                    Column v = value as Column;

                    SqlSelectColumn col = null;
                    try
                    {
                        // A Column missing from the GROUP BY collection fails here, with both a
                        // null result and an indexer exception reported as ColumnNotFound.
                        col = this.columns[v];
                        if (col == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(v.Name);
                    }

                    comp = new SqlColumn(col, this);

                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(v.DbType);
                }
                else if (value != null)
                {
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());

                    comp = new SqlValueComponent(this.SqlDbType, value, this);
                }
                else
                {
                    this.SqlDbType = SqlDbType.Variant;

                    comp = new SqlValueComponent(this.SqlDbType, value, this);
                }

                return comp;
            }

            #endregion
        }

        /// <summary>
        /// 表示Having子句使用的IN操作符测试一个表达式，检验它是否包含在一个表达式集合中。
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            /// <summary>
            /// Group-by columns used to resolve Column operands on either side of IN.
            /// </summary>
            private SqlGroupBy.ColumnCollection columns;

            /// <summary>
            /// 获取或设置包含在相等集检测中操作数的类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType { get; protected internal set; }

            /// <summary>
            /// Stores the shared collection. Right-hand values are added later through
            /// RightOperands.
            /// </summary>
            public InCondition(SqlGroupBy.ColumnCollection columns,
                ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            /// <summary>
            /// 获取用于创建兼容于当前数据库的组件的工厂。
            /// </summary>
            /// <returns>返回用于创建兼容于当前数据库的组件的工厂。</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// 设置包含在相等集检测中左侧的操作数。
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                // Only the left side has a setter here. The same reference check and null
                // rejection apply before the old component is replaced.
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftValue = value;

                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }

                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Only the left operand slot is managed here. A second unclaimed column or value is
            /// rejected, while SqlComponent and SqlContainer parts go to the base.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is SqlSelectColumn || component is SqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.leftComponent.Site == null ||
                            this.leftComponent.Site.Container != this)
                        {
                            this.InsertFirst(this.leftComponent);
                        }
                    }
                    else
                    {
                        // The first unclaimed column or value becomes the left operand and goes to
                        // the front.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;

                            this.InsertFirst(this.leftComponent);
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent ||
                    component is SqlContainer)
                {
                    // SqlContainer is also accepted, unlike in the other conditions, and is handed
                    // to the base.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(SqlComponent), typeof(SqlContainer) });
                }
            }

            #region Create

            /// <summary>
            /// The left piece is owned by this condition itself.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(this, value);
            }

            /// <summary>
            /// Right-hand pieces are created in the container supplied by the caller, not
            /// necessarily this condition.
            /// </summary>
            protected override ISqlComponent CreateRightComponent(
                ISqlContainer container, object value)
            {
                return this.CreateComponent(container, value);
            }

            /// <summary>
            /// Takes the container as a parameter so left and right pieces can belong to different
            /// owners. It overwrites SqlDbType like the other CreateComponent methods.
            /// </summary>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                // 如果参数 value 派生自 Column,
                // 返回一个新的 SqlSelectColumn 对象，
                // 否则返回 SqlValueComponent 对象。
                ISqlComponent comp = null;

                if (value is Column)
                {
                    Column v = value as Column;

                    SqlSelectColumn col = null;
                    try
                    {
                        col = this.columns[v];
                        if (col == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(v.Name);
                    }

                    // The SqlColumn is attached to the supplied container, which for left operands
                    // is this condition.
                    comp = new SqlColumn(col, container);

                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(v.DbType);
                }
                else if (value != null)
                {
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());

                    comp = new SqlValueComponent(this.SqlDbType, value, container);
                }
                else
                {
                    this.SqlDbType = SqlDbType.Variant;

                    comp = new SqlValueComponent(this.SqlDbType, value, container);
                }

                return comp;
            }

            #endregion
        }

        /// <summary>
        /// 表示Having子句使用的LIKE条件进行模式匹配。
        /// 该条件将搜寻值与指定模式的字符序列作比较。
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            /// <summary>
            /// Group-by columns used to resolve Column operands on either side of LIKE.
            /// </summary>
            private SqlGroupBy.ColumnCollection columns;

            /// <summary>
            /// 获取或设置包含在模糊查询操作中操作数的类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType { get; protected internal set; }

            /// <summary>
            /// Stores the shared collection. The operator component comes from the base.
            /// </summary>
            public LikeCondition(SqlGroupBy.ColumnCollection columns,
                ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            /// <summary>
            /// 获取用于创建兼容于当前数据库的组件的工厂。
            /// </summary>
            /// <returns>返回用于创建兼容于当前数据库的组件的工厂。</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// 设置包含在模式查找中左侧的操作数。
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                // The same reference check, null rejection and remove-then-create sequence applies
                // to the value being matched.
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftValue = value;

                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// 设置包含在模式查找中右侧的操作数。
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                // Same sequence for the pattern, which AddComponent places after
                // operatorComponent.
                if (this.rightValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.rightValue = value;

                    if (this.rightComponent != null)
                    {
                        this.RemoveComponent(this.rightComponent);
                    }
                    this.rightComponent = this.CreateRightComponent(value);
                }
            }

            /// <summary>
            /// Keeps the order value, LIKE, pattern. Other SqlComponent parts go to the base.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is SqlSelectColumn || component is SqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.leftComponent.Site == null ||
                            this.leftComponent.Site.Container != this)
                        {
                            this.InsertFirst(this.leftComponent);
                        }
                    }
                    else if (component == this.rightComponent)
                    {
                        // 只有尚未包含在本容器内的SQL组件才添加
                        if (this.rightComponent.Site == null ||
                            this.rightComponent.Site.Container != this)
                        {
                            // The pattern goes directly after the LIKE operator component.
                            this.InsertAfter(this.operatorComponent, this.rightComponent);
                        }
                    }
                    else
                    {
                        // An unclaimed column or value fills left first, then right. A third such
                        // piece is rejected.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;

                            this.InsertFirst(this.leftComponent);
                        }
                        else if (this.rightComponent == null)
                        {
                            this.rightComponent = component;

                            this.InsertAfter(this.operatorComponent, this.rightComponent);
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Non-operand SqlComponent parts, such as the operator, are handled by the
                    // base.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(SqlComponent) });
                }
            }

            #region Create

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponent(value);
            }

            /// <summary>
            /// Same conversion as the other conditions. A pattern given as a string gets the
            /// SqlDbType mapped from String.
            /// </summary>
            private ISqlComponent CreateComponent(object value)
            {
                // 如果参数 value 派生自 Column,
                // 返回一个新的 SqlSelectColumn 对象，
                // 否则返回 SqlValueComponent 对象。
                ISqlComponent comp = null;

                if (value is Column)
                {
                    Column v = value as Column;

                    SqlSelectColumn col = null;
                    try
                    {
                        // Either side of LIKE may be a Column, but it must be in the GROUP BY
                        // collection, or ColumnNotFound is reported.
                        col = this.columns[v];
                        if (col == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(v.Name);
                    }

                    comp = new SqlColumn(col, this);

                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(v.DbType);
                }
                else if (value != null)
                {
                    this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());

                    comp = new SqlValueComponent(this.SqlDbType, value, this);
                }
                else
                {
                    this.SqlDbType = SqlDbType.Variant;

                    comp = new SqlValueComponent(this.SqlDbType, value, this);
                }

                return comp;
            }

            #endregion
        }
    }
}
