using System;
using System.Collections.Generic;
using System.Data;
using Oracle.DataAccess.Client;
using OracleType = Oracle.DataAccess.Client.OracleDbType;
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Collections;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Groups;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// Oracle的HAVING条件。
    /// </summary>
    public sealed class OracleHaving : Having
    {
        #region 字段

        private OracleGroupBy.ColumnCollection columns;

        #endregion

        #region 构造

        /// <summary>
        /// 使用分组列构参数构造Oracle的HAVING条件实例。
        /// </summary>
        /// <param name="columns">
        /// 分组列的集合。
        /// </param>
        /// <param name="container">
        /// 与HAVING关联的<see cref="ISqlContainer"/>接口实例。
        /// </param>
        public OracleHaving(OracleGroupBy.ColumnCollection columns, ISqlContainer container) : base(container)
        {
            // All column checks and the removal watch depend on this collection, so it is set and
            // watched before any condition can be created.
            this.SetColumns(columns);
        }

        #endregion

        #region 条件

        #region Between

        /// <summary>
        /// 创建Oracle的<see cref="BetweenCondition"/>类的实例。
        /// </summary>
        /// <param name="oleDbType">
        /// 左操作数的Oracle类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="minValue">
        /// 右操作数的最小值。
        /// </param>
        /// <param name="maxValue">
        /// 右操作数的最大值。
        /// </param>
        /// <returns>
        /// <see cref="BetweenCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue Between minValue And maxValue
        /// </example>
        /// </remarks>
        public BetweenCondition Between(OracleType oleDbType, object leftValue, object minValue, object maxValue)
        {
            BetweenCondition condition = new BetweenCondition(this.columns, this);
            // This type is kept only until an operand is built; building any operand replaces it
            // with a type derived from that operand.
            condition.OracleType = oleDbType;
            condition.LeftOperand = leftValue;
            condition.MinValue = minValue;
            condition.MaxValue = maxValue;

            return condition;
        }

        /// <summary>
        /// 创建Oracle的<see cref="BetweenCondition"/>类的实例。
        /// </summary>
        /// <param name="column">
        /// 列。
        /// </param>
        /// <param name="minValue">
        /// 右操作数的最小值。
        /// </param>
        /// <param name="maxValue">
        /// 右操作数的最大值。
        /// </param>
        /// <returns>
        /// <see cref="BetweenCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue Between minValue And maxValue
        /// </example>
        /// </remarks>
        public BetweenCondition Between(Column column, object minValue, object maxValue)
        {
            // The column is passed as the left operand too, so it is resolved against the grouping
            // columns when the condition is built.
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 创建Oracle的<see cref="BetweenCondition"/>类的实例。
        /// </summary>
        /// <param name="dbType">
        /// 左操作数，<see cref="System.Data.DbType"/>的数据类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="minValue">
        /// 右操作数的最小值。
        /// </param>
        /// <param name="maxValue">
        /// 右操作数的最大值。
        /// </param>
        /// <returns>
        /// <see cref="BetweenCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue Between minValue And maxValue
        /// </example>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public BetweenCondition Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // DbType values are mapped through the shared OracleTypeMapper so that every overload
            // ends at the OracleType version.
            return this.Between(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, minValue, maxValue);
        }

        #endregion

        #region Compare

        /// <summary>
        /// 创建Oracle的<see cref="ComparisonCondition"/>类的实例。
        /// </summary>
        /// <param name="oleDbType">
        /// 左操作数的Oracle类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="op">
        /// 比较操作符。
        /// </param>
        /// <param name="rightValue">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="ComparisonCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue op rightValue
        /// </example>
        /// </remarks>
        public ComparisonCondition Compare(OracleType oleDbType, object leftValue, CompareOperator op, object rightValue)
        {
            ComparisonCondition condition = new ComparisonCondition(op, this.columns, this);
            condition.OracleType = oleDbType;
            condition.LeftOperand = leftValue;
            condition.RightOperand = rightValue;
            return condition;
        }

        /// <summary>
        /// 创建Oracle的<see cref="ComparisonCondition"/>类的实例。
        /// </summary>
        /// <param name="column">
        /// 列。
        /// </param>
        /// <param name="op">
        /// 比较操作符。
        /// </param>
        /// <param name="value">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="ComparisonCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue op rightValue
        /// </example>
        /// </remarks>
        public ComparisonCondition Compare(Column column, CompareOperator op, object value)
        {
            // The column becomes the left operand; its DbType is mapped to an Oracle type in the
            // DbType overload.
            return this.Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 创建Oracle的<see cref="ComparisonCondition"/>类的实例。
        /// </summary>
        /// <param name="dbType">
        /// 左操作数，<see cref="System.Data.DbType"/>的数据类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="op">
        /// 比较操作符。
        /// </param>
        /// <param name="rightValue">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="ComparisonCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue op rightValue
        /// </example>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ComparisonCondition Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            return this.Compare(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, op, rightValue);
        }

        #endregion

        #region In

        /// <summary>
        /// 创建Oracle的<see cref="InCondition"/>类的实例。
        /// </summary>
        /// <param name="oleDbType">
        /// 左操作数的Oracle类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="rightValues">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="InCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// SQL:
        ///     leftValue In (rightValue1, rightValue2, ...)
        /// </example>
        /// </remarks>
        public InCondition In(OracleType oleDbType, object leftValue, params object[] rightValues)
        {
            InCondition condition = new InCondition(this.columns, this);
            condition.OracleType = oleDbType;
            condition.LeftOperand = leftValue;
            // An empty params call adds no right operands; the resulting SQL for an empty list is
            // decided by the base InCondition.
            condition.RightOperands.AddRange(rightValues);

            return condition;
        }

        /// <summary>
        /// 创建Oracle的<see cref="InCondition"/>类的实例。
        /// </summary>
        /// <param name="column">
        /// 列。
        /// </param>
        /// <param name="rightValues">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="InCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// SQL:
        ///     leftValue In (rightValue1, rightValue2, ...)
        /// </example>
        /// </remarks>
        public InCondition In(Column column, params object[] rightValues)
        {
            // The array is passed on as is, so the caller's elements become the right operands.
            return this.In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 创建Oracle的<see cref="InCondition"/>类的实例。
        /// </summary>
        /// <param name="dbType">
        /// 左操作数，<see cref="System.Data.DbType"/>的数据类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="rightValues">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="InCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// SQL:
        ///     leftValue In (rightValue1, rightValue2, ...)
        /// </example>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public InCondition In(DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValues);
        }

        #endregion

        #region Like

        /// <summary>
        /// 创建Oracle的<see cref="LikeCondition"/>类的实例。
        /// </summary>
        /// <param name="oleDbType">
        /// 左操作数的Oracle类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="rightValue">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="LikeCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue Like rightValue
        /// </example>
        /// </remarks>
        public LikeCondition Like(OracleType oleDbType, object leftValue, object rightValue)
        {
            LikeCondition condition = new LikeCondition(this.columns, this);
            condition.OracleType = oleDbType;
            condition.LeftOperand = leftValue;
            condition.RightOperand = rightValue;
            return condition;
        }

        /// <summary>
        /// 创建Oracle的<see cref="LikeCondition"/>类的实例。
        /// </summary>
        /// <param name="column">
        /// 列。
        /// </param>
        /// <param name="value">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="LikeCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue Like rightValue
        /// </example>
        /// </remarks>
        public LikeCondition Like(Column column, object value)
        {
            // The column is the left operand and value is the pattern.
            return this.Like(column.DbType, column, value);
        }

        /// <summary>
        /// 创建Oracle的<see cref="LikeCondition"/>类的实例。
        /// </summary>
        /// <param name="dbType">
        /// 左操作数，<see cref="System.Data.DbType"/>的数据类型。
        /// </param>
        /// <param name="leftValue">
        /// 左操作数。
        /// </param>
        /// <param name="rightValue">
        /// 右操作数。
        /// </param>
        /// <returns>
        /// <see cref="LikeCondition"/>类的实例。
        /// </returns>
        /// <remarks>
        /// 当各条件按照And连接时，相当于
        /// <example>
        /// leftValue Like rightValue
        /// </example>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public LikeCondition Like(DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValue);
        }

        #endregion

        #endregion

        #region 内部

        /// <summary>
        /// 获取Oracle的<see cref="DataFactory"/>类的实例。
        /// </summary>
        /// <returns>
        /// Oracle的<see cref="DataFactory"/>类的实例。
        /// </returns>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// 设置分组列的集合，并监视其组成的变化。
        /// </summary>
        /// <param name="value">
        /// 分组列的集合。
        /// </param>
        private void SetColumns(OracleGroupBy.ColumnCollection value)
        {
            // Assigning the same collection again does nothing, which keeps the handler from being
            // subscribed twice and firing twice per change.
            if (this.columns != value)
            {
                if (this.columns != null)
                {
                    // Switching to a different collection clears every existing condition first,
                    // because those conditions still hold the old collection and would resolve
                    // columns against it.
                    base.Clear();
                    // The handler is detached from the old collection so that later changes to it
                    // no longer remove conditions from this HAVING.
                    this.columns.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OleDbGroupByColumnsChangedHandler);
                }

                this.columns = value;
                // Passing null here throws NullReferenceException at the subscription, after the
                // field has already been set to null.
                this.columns.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OleDbGroupByColumnsChangedHandler);
            }
        }

        #region Create

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.BetweenCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
        {
            // The Create overrides go through the same public factories, so conditions made by the
            // base class get the same Oracle handling.
            return this.CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.BetweenCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // The DbType is mapped before the call so it reaches the OracleType overload, which
            // returns the nested BetweenCondition.
            return this.Between(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.ComparisonCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
        {
            return this.CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.ComparisonCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            return this.Compare(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.InCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            return this.CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.InCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.LikeCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
        {
            return this.CreateLike(column.DbType, column, value);
        }

        /// <summary>
        /// 创建<see cref="Telremex.Data.Common.LikeCondition"/>类的实例。
        /// </summary>
        protected Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValue);
        }

        #endregion

        #region InnerClass

        /// <summary>
        /// 由基类创建的条件根；基类的条件方法经由它调用上面的 Create 方法。
        /// </summary>
        protected override void CreateComplexCondition()
        {
            new ComplexCondition(this);
        }

        /// <summary>
        /// HAVING 的复合条件：条件由所属的<see cref="OracleHaving"/>创建。
        /// </summary>
        private sealed class ComplexCondition : Telremex.Data.Common.ComplexCondition
        {
            private OracleHaving owner;

            public ComplexCondition(OracleHaving owner) : base(owner)
            {
                this.owner = owner;
            }

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                return this.owner.CreateBetween(dbType, leftValue, minValue, maxValue);
            }

            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                return this.owner.CreateCompare(dbType, leftValue, (CompareOperator)op, rightValue);
            }

            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                return this.owner.CreateIn(dbType, leftValue, rightValues);
            }

            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                return this.owner.CreateLike(dbType, leftValue, rightValue);
            }
        }

        /// <summary>
        /// 表示用于分组的列。
        /// </summary>
        private sealed class HavingSelectColumn : OracleSelectColumn
        {
            #region 构造

            /// <summary>
            /// 构造用于HAVING的列的实例。
            /// </summary>
            /// <remarks>
            /// 不会注册自身。
            /// </remarks>
            protected internal HavingSelectColumn(OracleSelectColumn origin, ISqlContainer container)
                : base(origin, container) { }

            /// <summary>
            /// 构造用于HAVING的列的实例。
            /// </summary>
            /// <param name="origin">
            /// 列的来自。
            /// </param>
            /// <remarks>
            /// 不会注册自身。
            /// </remarks>
            protected internal HavingSelectColumn(Column column, OracleSelectTable origin, ISqlContainer container)
                : base(column, origin, container) { }

            #endregion

            #region 内部

            /// <summary>
            /// 构造SQL语句信息块。
            /// </summary>
            /// <returns>
            /// 成功构造并注册语句信息块时为<c>true</c>，否则为<c>false</c>。
            /// </returns>
            protected override bool ComponentSqlBuilder()
            {
                bool isSuccess = false;
                // The statement is registered only after a change; an unchanged column still
                // reports success, so repeated builds do not register it again.
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    // Without a container nothing is registered, but the column is still marked
                    // unchanged and success is returned.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.QualifiedName);
                    }

                    isSuccess = true;
                    // Changed is cleared after registering so the next build skips registration
                    // until the column changes again.
                    this.Changed = false;
                }
                else
                {
                    isSuccess = true;
                }

                return isSuccess;
            }

            #endregion
        }

        /// <summary>
        /// 比较条件。
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            #region 字段

            private OracleGroupBy.ColumnCollection columns;
            private OracleType oleDbType;

            #endregion

            #region 构造

            /// <summary>
            /// 构造比较条件的一个实例。
            /// </summary>
            /// <remarks>
            /// 该构造将自动创建内部操作符实例，默认为Equal，该构造主用作程序集内部交换信息。
            /// </remarks>
            public ComparisonCondition(OracleGroupBy.ColumnCollection columns, ISqlContainer container)
                : this(CompareOperator.Equal, columns, container) { }

            /// <summary>
            /// 构造比较条件的一个实例。
            /// </summary>
            /// <param name="op">
            /// 比较操作符。
            /// </param>
            /// <param name="container">
            /// 与条件关联的<see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <remarks>
            /// 该构造主用作程序集内部交换信息。
            /// </remarks>
            public ComparisonCondition(CompareOperator op, OracleGroupBy.ColumnCollection columns, ISqlContainer container)
                : base((ComparisonOperator)op, container)
            {
                this.columns = columns;
            }

            #endregion

            #region 属性

            /// <summary>
            /// 左操作数的Oracle类型。
            /// </summary>
            public OracleType OracleType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            #endregion

            #region 内部

            /// <summary>
            /// 获取Oracle的<see cref="DataFactory"/>类的实例。
            /// </summary>
            /// <returns>
            /// Oracle的<see cref="DataFactory"/>类的实例。
            /// </returns>
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// 创建左操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 左操作数的语句块。
            /// </returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 创建右操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 右操作数的语句块。
            /// </returns>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 构造基本操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 基本操作数的语句块。
            /// </returns>
            private ISqlComponent CreateComponentBasic(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn origin = null;
                    try
                    {
                        // The indexer may either throw or return null for a column that is not
                        // grouped; both cases become the same ArgumentException, so a HAVING
                        // column must already be in the grouping.
                        origin = this.columns[column];
                        if (origin == null)
                        {
                            // This throw exists only to reach the catch below, so that a null
                            // lookup and a failed lookup report the same error.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(SR.InvalidColumn);
                    }

                    // A fresh HavingSelectColumn wraps the grouping entry for every use; per its
                    // constructor remarks it does not register itself when created.
                    component = new HavingSelectColumn(origin, container);
                    // The left operand type is overwritten from the last operand processed, so
                    // with a column on either side it ends up as the column's mapped type.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    // A subquery operand is used as is and added to the container, so the same
                    // subquery object passed twice is added twice.
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    // A subquery operand always sets the type to VarChar, whatever the subquery
                    // returns.
                    this.OracleType = OracleType.Varchar2;
                }
                else if (value != null)
                {
                    // A literal's type comes from its runtime CLR type, replacing any type passed
                    // to the factory method.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    // A null operand is bound as a VarChar value, since a null has no runtime type
                    // to map.
                    this.OracleType = OracleType.Varchar2;
                    component = new OracleValueComponent(this.OracleType, value, container);
                }

                return component;
            }

            #endregion
        }

        /// <summary>
        /// 相似比较条件。
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            #region 字段

            private OracleGroupBy.ColumnCollection columns;
            private OracleType oleDbType;

            #endregion

            #region 构造

            /// <summary>
            /// 构造相似比较条件的一个实例。
            /// </summary>
            /// <param name="container">
            /// 与条件关联的<see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <remarks>
            /// 该构造主用作程序集内部交换信息。
            /// </remarks>
            public LikeCondition(OracleGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            #endregion

            #region 属性

            /// <summary>
            /// 左操作数的Oracle类型。
            /// </summary>
            public OracleType OracleType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            #endregion

            #region 内部

            /// <summary>
            /// 获取Oracle的<see cref="DataFactory"/>类的实例。
            /// </summary>
            /// <returns>
            /// Oracle的<see cref="DataFactory"/>类的实例。
            /// </returns>
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// 创建左操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 左操作数的语句块。
            /// </returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 创建右操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 右操作数的语句块。
            /// </returns>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 构造基本操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 基本操作数的语句块。
            /// </returns>
            private ISqlComponent CreateComponentBasic(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn origin = null;
                    try
                    {
                        // Same lookup rule as for comparisons: only columns present in the
                        // grouping can be used in a LIKE.
                        origin = this.columns[column];
                        if (origin == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(SR.InvalidColumn);
                    }

                    component = new HavingSelectColumn(origin, container);
                    // The type is set from the column's DbType here, replacing the type given when
                    // the condition was made.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    component = value as OracleSelectFrom;
                    // The subquery is added to the container so it is built along with the
                    // condition.
                    container.Add(component);
                    this.OracleType = OracleType.Varchar2;
                }
                else if (value != null)
                {
                    // The runtime type of the pattern value decides the parameter type.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    // A null pattern is bound as VarChar.
                    this.OracleType = OracleType.Varchar2;
                    component = new OracleValueComponent(this.OracleType, value, container);
                }

                return component;
            }

            #endregion
        }

        /// <summary>
        /// 包含条件。
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            #region 字段

            private OracleGroupBy.ColumnCollection columns;
            private OracleType oleDbType;

            #endregion

            #region 构造

            /// <summary>
            /// 构造包含条件的一个实例。
            /// </summary>
            /// <param name="container">
            /// 与条件关联的<see cref="ISqlContainer"/>接口实例。
            /// </param>
            public BetweenCondition(OracleGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            #endregion

            #region 属性

            /// <summary>
            /// 左操作数的类型。
            /// </summary>
            public OracleType OracleType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            #endregion

            #region 内部

            /// <summary>
            /// 获取Oracle的<see cref="DataFactory"/>类的实例。
            /// </summary>
            /// <returns>
            /// Oracle的<see cref="DataFactory"/>类的实例。
            /// </returns>
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// 创建左操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 左操作数的语句块。
            /// </returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 创建右操作数（最小值）的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 右操作数（最小值）的语句块。
            /// </returns>
            protected override ISqlComponent CreateMinComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 创建右操作数（最大值）的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 右操作数（最大值）的语句块。
            /// </returns>
            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 构造基本操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 基本操作数的语句块。
            /// </returns>
            private ISqlComponent CreateComponentBasic(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn origin = null;
                    try
                    {
                        // Same lookup rule: a BETWEEN column must be part of the grouping.
                        origin = this.columns[column];
                        if (origin == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(SR.InvalidColumn);
                    }

                    component = new HavingSelectColumn(origin, container);
                    // This shared method handles the left, minimum and maximum operands, so
                    // whichever of them is processed last decides OracleType.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.Varchar2;
                }
                else if (value != null)
                {
                    // For Between(column, 1, 10) the bounds are ints, so the type ends up mapped
                    // from Int32 if the bounds are processed after the column.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    // A null bound is bound as VarChar.
                    this.OracleType = OracleType.Varchar2;
                    component = new OracleValueComponent(this.OracleType, value, container);
                }

                return component;
            }

            #endregion
        }

        /// <summary>
        /// 包含条件。
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            #region 字段

            private OracleGroupBy.ColumnCollection columns;
            private OracleType oleDbType;

            #endregion

            #region 构造

            /// <summary>
            /// 构造包含条件的一个实例。
            /// </summary>
            /// <param name="container">
            /// 与条件关联的<see cref="ISqlContainer"/>接口实例。
            /// </param>
            public InCondition(OracleGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            #endregion

            #region 属性

            /// <summary>
            /// 左操作数的Oracle类型。
            /// </summary>
            public OracleType OracleType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            #endregion

            #region 内部

            /// <summary>
            /// 获取Oracle的<see cref="DataFactory"/>类的实例。
            /// </summary>
            /// <returns>
            /// Oracle的<see cref="DataFactory"/>类的实例。
            /// </returns>
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// 创建左操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 左操作数的语句块。
            /// </returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponentBasic(value, this);
            }

            /// <summary>
            /// 创建右操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 右操作数的语句块。
            /// </returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponentBasic(value, container);
            }

            /// <summary>
            /// 构造基本操作数的语句块。
            /// </summary>
            /// <param name="container">
            /// <see cref="ISqlContainer"/>接口实例。
            /// </param>
            /// <param name="value">
            /// 操作数。
            /// </param>
            /// <returns>
            /// 基本操作数的语句块。
            /// </returns>
            private ISqlComponent CreateComponentBasic(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn origin = null;
                    try
                    {
                        // Same lookup rule: a column in an IN list or on its left must be part of
                        // the grouping.
                        origin = this.columns[column];
                        if (origin == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(SR.InvalidColumn);
                    }

                    component = new HavingSelectColumn(origin, container);
                    // Every list element runs through this method, so the final OracleType comes
                    // from the last element processed.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.Varchar2;
                }
                else if (value != null)
                {
                    // In a mixed list such as (1, "a") each element sets OracleType in turn; each
                    // value component gets the type current at its creation.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleType, value, container);
                }
                else
                {
                    // A null list element is bound as VarChar.
                    this.OracleType = OracleType.Varchar2;
                    component = new OracleValueComponent(this.OracleType, value, container);
                }

                return component;
            }

            #endregion
        }

        #endregion

        #region <WATCH>

        /// <summary>
        /// 处理构造参数<see cref="OracleGroupBy.ColumnCollection"/>集合组成变化的事件处理方法。
        /// </summary>
        /// <param name="sender">
        /// 触发该事件的对象。
        /// </param>
        /// <param name="e">
        /// 包含与此事件相关的事件数据。
        /// </param>
        private void OleDbGroupByColumnsChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals are handled; adds, replaces and resets leave existing conditions
            // untouched, so a condition is dropped only when a grouping column it refers to is
            // removed from the collection.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Matches are gathered first and removed after the loop, because removing from
                // Components while enumerating its Keys would invalidate the enumerator.
                List<ISqlComponent> removes = new List<ISqlComponent>();
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    ICondition condition = null;
                    Column column = null;
                    foreach (ISqlComponent key in this._conditionRoot.components.Keys)
                    {
                        if (key is ICondition)
                        {
                            condition = key as ICondition;
                            // Operands is cast to an object array; if a condition type exposes its
                            // operands as any other kind of value, this cast throws inside the
                            // event handler.
                            foreach (object operand in (object[])condition.Operands)
                            {
                                if (operand is Column)
                                {
                                    column = operand as Column;
                                    // The comparison is against column.SourceColumn, not the column
                                    // itself, so a condition is dropped when the grouping entry it
                                    // was built from leaves the collection.
                                    if (e.OldItems.Contains(column.SourceColumn))
                                    {
                                        // A condition that uses two removed columns, for example
                                        // both sides of a Compare, is added to removes twice and
                                        // so RemoveComponent is called twice for it.
                                        removes.Add(key);
                                    }
                                }
                            }
                        }
                    }
                    foreach (ISqlComponent component in removes)
                    {
                        this.RemoveComponent(component);
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
