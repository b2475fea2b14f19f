/*
 * Builds the WHERE part of a SQL Server SELECT as a chain of condition objects tied to a shared
 * collection of selected tables. Each Between, Compare, In and Like overload narrows to one core
 * method per condition kind that takes a SqlDbType. Column overloads pass the column's DbType and
 * the column itself, DbType overloads map to a default SqlDbType through SqlDbTypeMapper, and the
 * core constructs a nested condition with Tables and this clause as container, then returns this
 * for chaining. The nested BetweenCondition, InCondition, LikeCondition and ComparisonCondition
 * turn operands into components through the same private rules, resolving Column operands against
 * the tables and rewriting their own SqlDbType as they go. The clause listens to the table
 * collection's Changed event, so removing a table also removes conditions whose column operands
 * come from that table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

using Telremex.Data.Common;
using Telremex.Utilities;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// SQL SELECT 语句条件。
    /// </summary>
    public sealed class SqlSelectWhere : Telremex.Data.Common.Where
    {
        #region 公有属性或方法

        #region 构造方法

        /// <summary>
        /// 根据表对象创建 SQ SELECT WHERE 部分。
        /// </summary>
        /// <param name="tables"></param>
        /// <param name="container"></param>
        public SqlSelectWhere(SqlSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            // Assigning through the Tables property rather than the field makes the setter
            // subscribe Tables_Changed to the collection and set Changed. The field is still null
            // at this point, so the setter skips its Clear and unsubscribe branch on this first
            // assignment.
            Tables = tables;
        }

        #endregion 构造方法

        #region OpenCurveBracket

        /// <summary>
        /// 添加括号（左）。
        /// </summary>
        /// <returns></returns>
        public new SqlSelectWhere OpenCurveBracket()
        {
            // The new modifier hides the base method only for callers holding a SqlSelectWhere
            // reference; a call made through a Where-typed reference reaches the base version
            // instead. Returning this keeps the chain typed as SqlSelectWhere, so Between,
            // Compare, In and Like stay available after the bracket.
            base.OpenCurveBracket();
            return this;
        }

        #endregion OpenCurveBracket

        #region CloseCurveBracket

        /// <summary>
        /// 添加括号（右）。
        /// </summary>
        /// <returns></returns>
        public new SqlSelectWhere CloseCurveBracket()
        {
            // Same pattern as OpenCurveBracket: the base method handles the bracket, and this is
            // returned so the chain continues with SqlSelectWhere members.
            base.CloseCurveBracket();
            return this;
        }

        #endregion CloseCurveBracket

        #region And

        /// <summary>
        /// 添加 AND 逻辑运算符。
        /// </summary>
        /// <returns></returns>
        public new SqlSelectWhere And()
        {
            // Forwards to the base And and returns this. A chain such as Compare(a,
            // ...).And().Compare(b, ...) therefore joins two conditions without leaving the
            // SqlSelectWhere type.
            base.And();
            return this;
        }

        #endregion And

        #region Or

        /// <summary>
        /// 添加 OR 逻辑运算符。
        /// </summary>
        /// <returns></returns>
        public new SqlSelectWhere Or()
        {
            // Forwards to the base Or and returns this; like And, it sits between two condition
            // calls in a chain.
            base.Or();
            return this;
        }

        #endregion Or

        #region Between

        /// <summary>
        /// 添加 Between min AND max 值类型的操作。
        /// </summary>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">管理的值</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <returns></returns>
        public SqlSelectWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
        {
            // Core of the Between family: every other Between overload ends here or in the out
            // variant below. The condition receives Tables so its Column operands can be resolved,
            // and this clause as its container. SqlDbType is set before the operands, and the
            // condition's CreateComponent overwrites it whenever it converts an operand. The local
            // reference is dropped and this is returned for chaining.
            BetweenCondition cond = new BetweenCondition(Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;
            return this;
        }

        /// <summary>
        /// 添加 Between min AND max 值类型的操作。
        /// </summary>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">管理的值</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <param name="cond">Between 对象。允许对 Between 中某个值进行修改，不再需要重新创建。</param>
        /// <returns></returns>
        public SqlSelectWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlSelectWhere.BetweenCondition cond)
        {
            // Same steps as the overload above, but the new condition is handed back through cond.
            // The caller can then change LeftOperand, MinValue or MaxValue on that object without
            // building another condition.
            cond = new BetweenCondition(Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;
            return this;
        }

        /// <summary>
        /// 添加 Between min AND max 值类型的操作。
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <returns></returns>
        public SqlSelectWhere Between(Column column, object minValue, object maxValue)
        {
            // The column serves twice: its DbType picks the type, and the column object itself
            // becomes the left operand. Because column.DbType is a DbType, overload resolution
            // selects the DbType overload, which maps it to a SqlDbType before reaching the core
            // method. A null column throws as soon as DbType is read.
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 添加 Between min AND max 值类型的操作。
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <param name="cond">Between 对象。允许对 Between 中某个值进行修改，不再需要重新创建。</param>
        /// <returns></returns>
        public SqlSelectWhere Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
        {
            // Out variant of the Column overload; cond ends up as the BetweenCondition created by
            // the core out overload.
            return Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// 添加 Between min AND max 值类型的操作。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">管理的值</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // SqlDbTypeMapper.Instance turns the general DbType into its default SqlDbType, and
            // the SqlDbType core overload does the rest. The Column overloads take this path after
            // reading column.DbType.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return Between(sqlDbType, leftValue, minValue, maxValue);
        }

        /// <summary>
        /// 添加 Between min AND max 值类型的操作。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">管理的值</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <param name="cond">Between 对象。允许对 Between 中某个值进行修改，不再需要重新创建。</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            // Same mapping as the overload above, then the out core overload creates the condition
            // and fills cond.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return Between(sqlDbType, leftValue, minValue, maxValue, out cond);
        }

        #endregion Between

        #region Compare

        /// <summary>
        /// 添加比较条件
        /// </summary>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">左侧数据</param>
        /// <param name="op">运算符</param>
        /// <param name="rightValue">右侧数据</param>
        /// <returns></returns>
        public SqlSelectWhere Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue)
        {
            // Core of the Compare family. The operator is fixed when the condition is constructed,
            // while SqlDbType and both operands are set afterwards through properties. As with
            // Between, the condition is linked to this clause only through the container argument,
            // and the local reference is dropped once the operands are set.
            ComparisonCondition cond = new ComparisonCondition(op, Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 添加比较条件
        /// </summary>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">左侧数据</param>
        /// <param name="op">运算符</param>
        /// <param name="rightValue">右侧数据</param>
        /// <param name="cond">Compare 对象。允许对 Compare 中某个值进行修改，不再需要重新创建。</param>
        /// <returns></returns>
        public SqlSelectWhere Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            // Out variant: cond is the same ComparisonCondition that was configured, so the caller
            // can later replace RightOperand to change the compared value.
            cond = new ComparisonCondition(op, Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 添加比较条件
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="op">比较符号</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public SqlSelectWhere Compare(Column column, CompareOperator op, object value)
        {
            // The column supplies its DbType and is also the left operand, and value becomes the
            // right operand. Compare(col, op, 5) therefore reaches Compare(col.DbType, col, op, 5)
            // and then the SqlDbType core after mapping.
            return Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 添加比较条件
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="op">比较符号</param>
        /// <param name="value">值</param>
        /// <param name="cond">Compare 对象。允许对 Compare 中某个值进行修改，不再需要重新创建。</param>
        /// <returns></returns>
        public SqlSelectWhere Compare(Column column, CompareOperator op, object value, out ComparisonCondition cond)
        {
            // Same routing as above, with cond returned through the out DbType overload.
            return Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// 添加比较条件
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧数据</param>
        /// <param name="op">运算符</param>
        /// <param name="rightValue">右侧数据</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            // Maps dbType with SqlDbTypeMapper.Instance to its default SqlDbType and delegates;
            // this is the shared path taken by both Column overloads.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return Compare(sqlDbType, leftValue, op, rightValue);
        }

        /// <summary>
        /// 添加比较条件
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧数据</param>
        /// <param name="op">运算符</param>
        /// <param name="rightValue">右侧数据</param>
        /// <param name="cond">Compare 对象。允许对 Compare 中某个值进行修改，不再需要重新创建。</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            // Out variant of the mapping overload; cond comes from the out core overload.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return Compare(sqlDbType, leftValue, op, rightValue, out cond);
        }

        #endregion Compare

        #region In

        /// <summary>
        /// 添加一组 IN 条件。
        /// </summary>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValues">右侧操作数（如值）</param>
        /// <returns></returns>
        public SqlSelectWhere In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // Core of the In family. RightOperands.AddRange appends the values in the order given,
            // so In(t, col, 1, 2, 3) yields three right operands. With no values after leftValue,
            // params passes an empty array and the condition gets no right operands.
            InCondition cond = new InCondition(Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);
            return this;
        }

        /// <summary>
        /// 添加一组 IN 条件。
        /// </summary>
        /// <param name="cond">IN 表达式</param>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValues">右侧操作数（如值）</param>
        /// <returns></returns>
        public SqlSelectWhere In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // cond comes first in this signature because a params array must be the last
            // parameter. Otherwise the steps match the overload above, and the configured
            // condition is returned through cond.
            cond = new InCondition(Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);
            return this;
        }

        /// <summary>
        /// 添加一组 IN 条件。
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="rightValues">右侧操作数（如值）</param>
        /// <returns></returns>
        public SqlSelectWhere In(Column column, params object[] rightValues)
        {
            // column.DbType selects the DbType overload. rightValues is already an object[], so it
            // is passed on as the array itself rather than wrapped as a single element.
            return In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 添加一组 IN 条件。
        /// </summary>
        /// <param name="cond">IN 表达式</param>
        /// <param name="column">列对象</param>
        /// <param name="rightValues">右侧操作数（如值）</param>
        /// <returns></returns>
        public SqlSelectWhere In(out InCondition cond, Column column, params object[] rightValues)
        {
            // Out variant; cond stays in first position here too, and rightValues is passed
            // through unchanged.
            return In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// 添加一组 IN 条件。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValues">右侧操作数（如值）</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere In(DbType dbType, object leftValue, params object[] rightValues)
        {
            // Maps dbType to its default SqlDbType and forwards the same rightValues array to the
            // core In.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return In(sqlDbType, leftValue, rightValues);
        }

        /// <summary>
        /// 添加一组 IN 条件。
        /// </summary>
        /// <param name="cond">IN 表达式</param>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValues">右侧操作数（如值）</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            // Mapping plus out routing; cond is the InCondition created by the out core overload.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return In(out cond, sqlDbType, leftValue, rightValues);
        }

        #endregion In

        #region Like

        /// <summary>
        /// 添加一组 Like 条件。
        /// </summary>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValue">右侧操作数（如字符串）</param>
        /// <returns></returns>
        public SqlSelectWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue)
        {
            // Core of the Like family. rightValue is typed object, so nothing here requires it to
            // be a string. LikeCondition's CreateComponent handles it by the same rules as any
            // other operand, including the Column case.
            LikeCondition cond = new LikeCondition(Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 添加一组 Like 条件。
        /// </summary>
        /// <param name="sqlDbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValue">右侧操作数（如字符串）</param>
        /// <param name="cond">Like 表达式</param>
        /// <returns></returns>
        public SqlSelectWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            // Same steps, with the LikeCondition returned through cond so its operands can be
            // changed later.
            cond = new LikeCondition(Tables, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 添加一组 Like 条件。
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="value">字符串</param>
        /// <returns></returns>
        public SqlSelectWhere Like(Column column, object value)
        {
            // The column supplies its DbType and is also the left operand; value becomes the right
            // operand of the LIKE.
            return Like(column.DbType, column, value);
        }

        /// <summary>
        /// 添加一组 Like 条件。
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="value">字符串</param>
        /// <param name="cond">Like 表达式</param>
        /// <returns></returns>
        public SqlSelectWhere Like(Column column, object value, out LikeCondition cond)
        {
            // Out variant of the Column overload, routed through the DbType out overload.
            return Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// 添加一组 Like 条件。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValue">右侧操作数（如字符串）</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere Like(DbType dbType, object leftValue, object rightValue)
        {
            // Maps dbType to its default SqlDbType and delegates to the core Like.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return Like(sqlDbType, leftValue, rightValue);
        }

        /// <summary>
        /// 添加一组 Like 条件。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数（如列）</param>
        /// <param name="rightValue">右侧操作数（如字符串）</param>
        /// <param name="cond">Like 表达式</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlSelectWhere Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            // Mapping plus out routing to the core out overload.
            SqlDbType sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType);
            return Like(sqlDbType, leftValue, rightValue, out cond);
        }

        #endregion Like

        #endregion 公有方法或属性

        #region 私有或保护属性或方法

        #region SqlSelectTable

        /// <summary>
        /// 当前表组合。
        /// </summary>
        private SqlSelectTableCollection tables;
        /// <summary>
        /// 获取或设置当前表组合。
        /// </summary>
        private SqlSelectTableCollection Tables
        {
            get
            {
                return tables;
            }
            set
            {
                // The setter only acts when a different collection is assigned. Assigning the
                // current collection again neither calls Clear nor subscribes the handler a second
                // time.
                if (tables != value)
                {
                    if (tables != null)
                    {
                        // Clear runs only when a previous collection existed, before that
                        // collection is replaced. The handler is then detached, so later changes
                        // to the old collection no longer reach Tables_Changed.
                        Clear();
                        tables.Changed -= new Telremex.Collections.NotifyCollectionChangedEventHandler(Tables_Changed);
                    }
                    tables = value;
                    // value must not be null: the handler is attached to it without a check, so a
                    // null collection fails here after the field has already been replaced.
                    tables.Changed += new Telremex.Collections.NotifyCollectionChangedEventHandler(Tables_Changed);
                    // Changed is set to true on every accepted assignment, including the first one
                    // made by the constructor.
                    Changed = true;
                }
            }
        }

        #endregion SqlSelectTable

        #region create condition

        /// <summary>
        /// 根据字段对象创建一个 Between （MIN～MAX）表达式。
        /// </summary>
        /// <param name="column">列对象</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <returns></returns>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
        {
            // Override of the base factory method: forwards the column's DbType, and the column
            // itself as left operand, to the DbType overload below.
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 根据数据类型、条件左侧操作数、最小值和最大值创建一个 Between （MIN～MAX）表达式。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        /// <returns></returns>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // Reuses the public out-returning Between, so creation follows the same path as the
            // chain API and gets the same Tables and container. The nested BetweenCondition is
            // returned as its Common base type, and the initial null is always replaced by the out
            // argument.
            BetweenCondition cond =null;
            Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
            return cond;
        }

        /// <summary>
        /// 根据字段对象创建一个比较（LeftOperand left,CompareOperator operator,RightOperand right）表达式。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="op"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
        {
            // Forwards the column's DbType, and the column as left operand, to the DbType overload
            // below.
            return CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 根据数据类型、操作符号和运算符两侧操作数创建一个比较（LeftOperand left,CompareOperator operator,RightOperand right）表达式。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数</param>
        /// <param name="op">操作符号</param>
        /// <param name="rightValue">右侧操作数</param>
        /// <returns></returns>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op,object rightValue)
        {
            // Maps dbType and calls the public out Compare, so conditions made here are built the
            // same way as chained ones. cond is returned as the Common base type.
            ComparisonCondition cond =null;
            Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
            return cond;
        }

        /// <summary>
        /// 根据字段对象创建 IN 表达式。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="rightValues">右侧操作数。</param>
        /// <returns></returns>
        protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            // Forwards the column's DbType, the column as left operand and the rightValues array
            // unchanged.
            return CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 根据数据类型和操作数创建 IN 表达式。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数</param>
        /// <param name="rightValues">右侧操作数。</param>
        /// <returns></returns>
        protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
        {
            // Uses the out-first In overload, since the params parameter must come last, and
            // returns the InCondition it produced.
            InCondition cond = null;
            In(out cond,SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
            return cond;
        }

        /// <summary>
        /// 根据字段对象创建 LIKE 语句。
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value">字符串。</param>
        /// <returns></returns>
        protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
        {
            // Forwards the column's DbType and the column as left operand, with value as the
            // pattern operand.
            return CreateLike(column.DbType, column, value);
        }

        /// <summary>
        /// 根据数据类型和操作数值创建 LIKE 语句。
        /// </summary>
        /// <param name="dbType">数据类型</param>
        /// <param name="leftValue">左侧操作数</param>
        /// <param name="rightValue">右侧操作数</param>
        /// <returns></returns>
        protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
        {
            // Maps dbType and calls the public out Like, returning the LikeCondition it created.
            LikeCondition cond = null;
            Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue,out cond);
            return cond;
        }

        #endregion create condition

        #endregion 私有或保护属性或方法

        #region 接口的实现

        #region IXmlBuilder

        /// <summary>
        /// 获取当前组件的工厂。
        /// </summary>
        /// <returns></returns>
        protected override DataFactory GetDataFactory()
        {
            // The clause and each nested condition return the same SqlDataFactory.Instance, so
            // every part of this WHERE works with one factory.
            return SqlDataFactory.Instance;
        }

        #endregion IXmlBuilder

        #endregion 接口的实现

        #region 事件处理过程

        #region Tables_Changed

        /// <summary>
        /// 表集合变化后，更新条件集合。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tables_Changed(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
        {
            // Only Remove notifications are handled; other actions leave the conditions as they
            // are.
            if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove)
            {
                // removeColumns gathers the schema columns of every removed table.
                // removeComponents gathers the conditions to drop: it is filled in a first pass,
                // and the conditions are removed in a second.
                List< Column> removeColumns = new List<Column>();
                List<ISqlComponent> removeComponents = new List<ISqlComponent>();
                

                #region 确定将移除的列

                // Each old item is a key/value pair whose value wraps a removed table, and every
                // column of that table's schema is collected. For example, removing a table whose
                // schema has columns Id and Name adds those two Column objects.
                foreach(KeyValuePair<object, SqlSelectTableCollection.TableItem> item in e.OldItems)
                {
                    foreach (Column column in item.Value.Table.Columns.Schema)
                    {
                        removeColumns.Add(column);
                    }
                }
                #endregion

                #region 确定将移除的条件集合
                // If the removed tables contributed no schema columns, no condition can match, so
                // the scan is skipped.
                if (removeColumns.Count > 0)
                {
                    ICondition cond = null;
                    Column column2 = null;
                    // Scans every component of this clause. Only components implementing
                    // ICondition have operands to test; any other component is passed over.
                    foreach (ISqlComponent comp in Components.Keys)
                    {
                        if (comp is ICondition)
                        {
                            cond = comp as ICondition;
                            foreach (object obj in cond.Operands)
                            {
                                if (obj is Column)
                                {
                                    column2 = obj as Column;
                                    // An operand is matched through its SourceColumn rather than
                                    // the operand object itself, so a condition on a column of a
                                    // removed table is collected. A condition with two matching
                                    // Column operands, such as a BETWEEN whose bounds are also
                                    // columns, is added once per match.
                                    if (removeColumns.Contains(column2.SourceColumn))
                                    {
                                        removeComponents.Add(comp);
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region 移除条件集合
                    // Removal happens in a separate pass after the enumeration of Components.Keys
                    // has ended, so the collection being enumerated is not changed inside the
                    // loop.
                    foreach (ISqlComponent removeComponent in removeComponents)
                    {
                        RemoveComponent(removeComponent);
                    }
                    #endregion
                }
            }
        }

        #endregion Tables_Changed

        #endregion 事件处理过程

        #region 表达式对象

        #region BetweenCondition

        /// <summary>
        /// 表示 SQL 语句中 Between min AND max 操作。
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            #region 公有属性或方法

            #region 构造方法

            /// <summary>
            /// 创建一个 Between （MIN～MAX）表达式。
            /// </summary>
            /// <param name="tables">当前表组合。</param>
            /// <param name="container">指定所属容器。</param>
            public BetweenCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // The owning clause passes its Tables here. CreateComponent uses this reference to
                // resolve Column operands to the SqlSelectColumn of a selected table.
                this.tables = tables;
            }

            #endregion 构造方法

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            public SqlDbType SqlDbType
            {
                get
                {
                    return sqlDbType;
                }
                set
                {
                    // A plain stored value. CreateComponent overwrites it each time it converts an
                    // operand, so a value set by SqlSelectWhere.Between only holds until then.
                    sqlDbType = value;
                }
            }

            #endregion SqlDbType

            #endregion 公有属性或方法

            #region 私有或保护属性或方法

            #region SqlSelectTable

            /// <summary>
            /// 当前表组合。
            /// </summary>
            private SqlSelectTableCollection tables;

            #endregion SqlSelectTable

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            private SqlDbType sqlDbType;

            #endregion SqlDbType

            #region get DataFactory

            /// <summary>
            /// 获取当前组件的工厂。
            /// </summary>
            /// <returns></returns>
            protected override DataFactory GetDataFactory()
            {
                // Returns the same singleton factory as the owning clause.
                return SqlDataFactory.Instance;
            }

            #endregion get DataFactory

            #region create ISqlComponent

            /// <summary>
            /// 创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                // Left, minimum and maximum operands all go through one CreateComponent, so each
                // kind of operand is handled the same way in every position. Whichever operand is
                // converted last leaves its type in SqlDbType.
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 创建最小值操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
            {
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 创建最大值操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
            {
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 根据字段对象和容器创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                // Turns an operand into a component, checking four cases in order: a Column, a
                // SqlSelectFrom, any other non-null value, and null. Each case also sets
                // SqlDbType: from the column's DbType, to Variant for a SqlSelectFrom or null, or
                // from the runtime type of the value. For example, an int 5 becomes a
                // SqlValueComponent carrying the SqlDbType the mapper returns for typeof(int).
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn condColumn = null;
                    try
                    {
                        // The column is looked up first by its DataSchema in tables and then in
                        // that table's Columns, so it must belong to a table already added to the
                        // collection.
                        condColumn = tables[column.DataSchema].Columns[column];
                        if (condColumn == null)
                        {
                            // A null lookup result is thrown here so that the catch below reports
                            // it the same way as a failed lookup.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // The bare catch replaces any failure of the lookup, including the null
                        // case above, with an ArgumentException carrying the WhereWithoutSource
                        // resource text. The original exception is not kept.
                        throw new ArgumentException(Resource.Text.WhereWithoutSource);
                    }

                    // The resolved SqlSelectColumn is wrapped in a SqlSelectFieldComponent owned
                    // by the given container, and the condition's type follows the column's DbType
                    // through the mapper.
                    component = new SqlSelectFieldComponent(condColumn, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    // A SqlSelectFrom is used as the component itself rather than being wrapped,
                    // and it is added to the container here; its type is set to Variant.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null)
                {
                    // SqlDbType is assigned before the SqlValueComponent is built, so the
                    // component receives the type just mapped from value.GetType().
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    // A null operand has no runtime type to map, so Variant is used and the null
                    // itself is stored in the SqlValueComponent.
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion create

            #endregion 私有或保护属性或方法
        }

        #endregion BetweenCondition

        #region InCondition

        /// <summary>
        /// 表示 SQL 语句中的 IN 语句。
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            #region 公有属性或方法

            #region 构造方法

            /// <summary>
            /// 创建 IN 表达式对象。
            /// </summary>
            /// <param name="tables">当前表组合。</param>
            /// <param name="container">指定所属容器。</param>
            public InCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Keeps the owning clause's table collection so CreateComponent can resolve Column
                // operands.
                this.tables = tables;
            }

            #endregion 构造方法

            #region RightOperands

            /// <summary>
            /// 创建右侧操作数组件。
            /// </summary>
            /// <param name="container">组件所属容器。</param>
            /// <param name="value">操作数值。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                // Each right-hand value goes through the same CreateComponent as the left operand,
                // so a Column in the IN list must also belong to a selected table.
                return CreateComponent(container, value);
            }

            #endregion RightOperands

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            public SqlDbType SqlDbType
            {
                get
                {
                    return sqlDbType;
                }
                set
                {
                    // Plain storage. CreateComponent rewrites it for every operand it converts, so
                    // after a list of values the one converted last decides the type.
                    sqlDbType = value;
                }
            }

            #endregion SqlDbType

            #endregion 公有属性或方法

            #region 私有或保护属性或方法

            #region SqlSelectTable

            /// <summary>
            /// 当前表组合。
            /// </summary>
            private SqlSelectTableCollection tables;

            #endregion SqlSelectTable

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            private SqlDbType sqlDbType;

            #endregion SqlDbType

            #region get DataFactory

            /// <summary>
            /// 获取当前组件的工厂。
            /// </summary>
            /// <returns></returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            #endregion get DataFactory

            #region CreateComponent

            /// <summary>
            /// 创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 根据字段对象和容器创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                // Uses the same four-case conversion as BetweenCondition.CreateComponent: a Column
                // is resolved through tables, a SqlSelectFrom is added directly, other values are
                // mapped from their runtime type, and null becomes Variant. The rules are repeated
                // in each nested condition class, so each copy has to be changed separately.
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn condColumn = null;
                    try
                    {
                        // Lookup by DataSchema, then by column; a missing table or column ends in
                        // the ArgumentException below.
                        condColumn = tables[column.DataSchema].Columns[column];
                        if (condColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Any lookup failure, including a null result, becomes an
                        // ArgumentException with the WhereWithoutSource text.
                        throw new ArgumentException(Resource.Text.WhereWithoutSource);
                    }

                    component = new SqlSelectFieldComponent(condColumn, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    // A SqlSelectFrom operand is added to the container as it is, with Variant
                    // type.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null)
                {
                    // The type is mapped from the runtime type before the value component is
                    // created with it.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion CreateComponent

            #endregion 私有或保护属性或方法
        }

        #endregion InCondition

        #region LikeCondition

        /// <summary>
        /// 表示 SQL 语句中的 LIKE 语句。
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            #region 公有属性或方法

            #region 构造方法

            /// <summary>
            /// 创建一个 LIKE 表达式对象。
            /// </summary>
            /// <param name="tables">当前表组合。</param>
            /// <param name="container">指定所属容器。</param>
            public LikeCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Keeps the owning clause's tables for resolving Column operands on either side of
                // the LIKE.
                this.tables = tables;
            }

            #endregion 构造方法

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            public SqlDbType SqlDbType
            {
                get
                {
                    return sqlDbType;
                }
                set
                {
                    sqlDbType = value;
                }
            }

            #endregion SqlDbType

            #endregion 公有属性或方法

            #region 私有或保护属性或方法

            #region SqlSelectTable

            /// <summary>
            /// 当前表组合。
            /// </summary>
            private SqlSelectTableCollection tables;

            #endregion SqlSelectTable

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            private SqlDbType sqlDbType;

            #endregion SqlDbType

            #region get DataFactory

            /// <summary>
            /// 获取当前组件的工厂。
            /// </summary>
            /// <returns></returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            #endregion get DataFactory

            #region CreateComponent

            /// <summary>
            /// 创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                // Both sides of the LIKE share CreateComponent, so a Column is accepted as the
                // right operand as well and is resolved against tables.
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 创建右侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 根据字段对象和容器创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                // Same conversion rules as the other nested conditions; SqlDbType ends at the type
                // of the operand converted last.
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn condColumn = null;
                    try
                    {
                        // The table is found by DataSchema and then the column within it; any
                        // failure or a null result surfaces as the ArgumentException below.
                        condColumn = tables[column.DataSchema].Columns[column];
                        if (condColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Resource.Text.WhereWithoutSource);
                    }

                    component = new SqlSelectFieldComponent(condColumn, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion CreateComponent

            #endregion 私有或保护属性或方法
        }

        #endregion LikeCondition

        #region ComparisonCondition

        /// <summary>
        /// 表示 SQL 语句中的比较表达式（LeftOperand left,CompareOperator operator,RightOperand right）。
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            #region 公有属性或方法

            #region 构造方法

            /// <summary>
            /// 创建一个比较表达式（LeftOperand left,CompareOperator operator,RightOperand right）。
            /// </summary>
            /// <param name="tables">当前表组合。</param>
            /// <param name="container">指定所属容器。</param>
            public ComparisonCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : this(CompareOperator.Equal, tables, container)
            { }

            /// <summary>
            /// 根据运算符创建一个比较表达式（LeftOperand left,CompareOperator operator,RightOperand right）。
            /// </summary>
            /// <param name="op">运算符。</param>
            /// <param name="tables">当前表组合。</param>
            /// <param name="container">指定所属容器。</param>
            public ComparisonCondition(CompareOperator op, SqlSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                // The op given here is passed to the base, while the shorter constructor above
                // supplies CompareOperator.Equal. tables is kept for resolving Column operands on
                // either side.
                this.tables = tables;
            }

            #endregion 构造方法

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            public SqlDbType SqlDbType
            {
                get
                {
                    return sqlDbType;
                }
                set
                {
                    sqlDbType = value;
                }
            }

            #endregion SqlDbType

            #endregion 公有属性或方法

            #region 私有或保护属性或方法

            #region SqlSelectTable

            /// <summary>
            /// 当前表组合。
            /// </summary>
            private SqlSelectTableCollection tables;

            #endregion SqlSelectTable

            #region SqlDbType

            /// <summary>
            /// 数据类型。
            /// </summary>
            private SqlDbType sqlDbType;

            #endregion SqlDbType

            #region get DataFactory

            /// <summary>
            /// 获取当前组件的工厂。
            /// </summary>
            /// <returns></returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            #endregion get DataFactory

            #region create

            /// <summary>
            /// 创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                // Left and right operands share CreateComponent, so a comparison between two
                // columns resolves both against tables.
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 创建右侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateComponent(container, value);
            }

            /// <summary>
            /// 根据字段对象和容器创建左侧操作数组件。
            /// </summary>
            /// <param name="container">所属容器。</param>
            /// <param name="value">操作数。</param>
            /// <returns></returns>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                // Same conversion rules as the other nested conditions; a comparison of a column
                // with a value ends with the SqlDbType of whichever operand was converted last.
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn condColumn = null;
                    try
                    {
                        // Same two-step lookup, by DataSchema and then by column, as in the other
                        // nested conditions.
                        condColumn = tables[column.DataSchema].Columns[column];
                        if (condColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Resource.Text.WhereWithoutSource);
                    }

                    component = new SqlSelectFieldComponent(condColumn, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion create

            #endregion 私有或保护属性或方法
        }

        #endregion ComparisonCondition
        #region SqlSelectFieldComponent

        /// <summary>
        /// SQL 查询中使用的字段组件。
        /// </summary>
        private sealed class SqlSelectFieldComponent : SqlSelectColumn
        {
            #region 私有或保护属性或方法

            /// <summary>
            /// Wraps an already resolved SqlSelectColumn as a condition operand inside the given
            /// container. The nested conditions' CreateComponent uses this constructor.
            /// </summary>
            protected internal SqlSelectFieldComponent(SqlSelectColumn column, ISqlContainer container)
                : base(column, container)
            { }

            /// <summary>
            /// Builds the component from a column and a table directly, rather than from an
            /// existing SqlSelectColumn.
            /// </summary>
            protected internal SqlSelectFieldComponent(Column column, SqlSelectTable table, ISqlContainer container)
                : base(column, table, container)
            { }

            /// <summary>
            /// Registers this component with its container once per change. When Changed is set, it
            /// registers with the literal text shown and clears Changed; otherwise nothing is
            /// registered. The method returns true in both branches.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool retValue = false;
                if (Changed)
                {
                    // GetSqlContainer may yield null; in that case nothing is registered, but
                    // Changed is still cleared below.
                    ISqlContainer container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, "");
                    }
                    retValue = true;
                    // Clearing Changed stops the next build from registering again until something
                    // marks the component changed.
                    Changed = false;
                }
                else
                {
                    retValue = true;
                }
                return retValue;
            }

            #endregion 私有或保护属性或方法
        }

        #endregion SqlSelectFieldComponent
        #endregion 表达式对象
    }
}
