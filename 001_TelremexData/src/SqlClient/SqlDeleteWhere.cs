/*
 * Builds the WHERE clause of a SQL Server delete statement as a fluent chain. Each Between,
 * Compare, In or Like call creates a nested condition object, bound to the delete table and to
 * this clause as its container, fills its operands and returns this clause for further chaining.
 * The four nested condition types share one operand rule: a Column is resolved against the delete
 * table and wrapped as a ConditionColumn, a SqlSelectFrom subquery is added to the container as it
 * is, and any other value becomes a typed SqlValueComponent. Column and DbType overloads funnel
 * into the SqlDbType overloads through SqlDbTypeMapper. The protected Create* overrides reuse the
 * out overloads so they can return the condition they built.
 */
namespace Telremex.Data.SqlClient {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlTypes;

    using Telremex.Data.Common;

    /// <summary>
    /// 表示SQL数据库的删除条件。
    /// </summary>
    public sealed class SqlDeleteWhere : Where {
        /// <summary>
        /// 表示条件中的Like运算符。
        /// </summary>
        public sealed class LikeCondition : Common.LikeCondition {
            /// <summary>
            /// Delete table whose Columns collection resolves Column operands in CreateComponent.
            /// It is set once by the constructor and not reassigned in this class.
            /// </summary>
            private SqlDeleteTable table;

            /// <summary>
            /// Backing field for SqlDbType. Every branch of CreateComponent overwrites it, so after
            /// several operands have been converted it holds the type derived from the last one.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置Like条件的数据类型。
            /// </summary>
            public SqlDbType SqlDbType {
                get { return sqlDbType; }
                set { sqlDbType = value; }
            }

            /// <summary>
            /// 初始化<see cref="LikeCondition"/>类的新实例。
            /// </summary>
            /// <param name="table">包含该条件的表。</param>
            /// <param name="container">包含该条件的条件容器。</param>
            public LikeCondition(SqlDeleteTable table, ISqlContainer container)
                : base(container) {
                // Kept only for CreateComponent. If it is null, table.Columns throws inside the
                // try block, so every Column operand surfaces as the same ArgumentException as an
                // unknown column.
                this.table = table;
            }

            /// <summary>
            /// 获取Like条件的数据构造器。
            /// </summary>
            /// <returns>Like条件的数据构造器。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory() {
                // Returns the shared SqlDataFactory singleton, the same instance every class in
                // this file returns from GetDataFactory.
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// 创建左参考数的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的左参考数。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                // Left and right operands go through one conversion, so a column, a subquery or a
                // literal is accepted on either side of LIKE.
                return CreateComponent(value, container);
            }

            /// <summary>
            /// 创建右参考数的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的右参考数。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Turns one operand into an SQL component by testing its runtime type in a fixed
            /// order: Column first, then SqlSelectFrom, then any other non-null value, then null.
            /// Each branch also assigns SqlDbType, so the property always reflects the operand
            /// converted most recently.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent component = null;
                if (value is Column) {
                    Column convertedValue = value as Column;
                    SqlDeleteColumn column = null;
                    // The lookup and the null check share one try block. The explicit throw on a
                    // null result sends a missing column into the same catch as any exception
                    // thrown by the indexer, so both cases produce one kind of error.
                    try {
                        column = table.Columns[convertedValue];
                        if (column == null) {
                            throw new Exception();
                        }
                    } catch {
                        // The caught exception is dropped rather than kept as an inner exception.
                        // The caller sees only the resource message under the
                        // DataComponentNotContain key and the parameter name "value", whichever
                        // operand slot held the column.
                        throw new ArgumentException(
                            ResourceManager.GetString("DataComponentNotContain"),
                            "value");
                    }

                    // A fresh ConditionColumn is built from the table's column and the given
                    // container on every use, so one column used twice yields two components.
                    component = new ConditionColumn(column, container);
                    // The type is mapped from the caller's Column.DbType, not from the resolved
                    // SqlDeleteColumn, through the mapper's default SqlDbType for that DbType.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(convertedValue.DbType);
                } else if (value is SqlSelectFrom) {
                    // The subquery object becomes the component itself and is not wrapped. It is
                    // not built with this container here, so it is added to the container
                    // explicitly, and its type is set to Variant.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                } else if (value != null) {
                    // For a literal the type comes from its runtime type. For example, the operand
                    // 5 is looked up as System.Int32 and the value component is built with the
                    // resulting SqlDbType.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                } else {
                    // A null operand has no runtime type to map, so Variant is assigned and the
                    // value component carries null.
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }

                return component;
            }
        }

        /// <summary>
        /// 表示条件中引用的删除列。
        /// </summary>
        private sealed class ConditionColumn : SqlDeleteColumn {
            /// <summary>
            /// 初始化<see cref="ConditionColumn"/>类的新实例。
            /// </summary>
            /// <param name="column">引用的删除列。</param>
            /// <param name="container">包含该列的容器。</param>
            protected internal ConditionColumn(SqlDeleteColumn column, ISqlContainer container)
                : base(column, container) {
            }

            /// <summary>
            /// 初始化<see cref="ConditionColumn"/>类的新实例。
            /// </summary>
            /// <param name="column">数据对象产生的列。</param>
            /// <param name="table">包含该列的表。</param>
            /// <param name="container">包含该列的容器。</param>
            protected internal ConditionColumn(Column column, SqlDeleteTable table, ISqlContainer container)
                : base(column, table, container) {
            }
        }

        /// <summary>
        /// 表示条件中的二元运算符。
        /// </summary>
        public sealed class ComparisonCondition : Common.ComparisonCondition {
            /// <summary>
            /// Delete table used to resolve Column operands, in the same role as the field in
            /// LikeCondition.
            /// </summary>
            private SqlDeleteTable table;

            /// <summary>
            /// Backing field for SqlDbType. Each CreateComponent call reassigns it.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置比较条件的数据类型。
            /// </summary>
            public SqlDbType SqlDbType {
                get { return sqlDbType; }
                set { sqlDbType = value; }
            }

            /// <summary>
            /// 初始化<see cref="ComparisonCondition"/>类的新实例。
            /// </summary>
            /// <param name="table">包含该条件的表。</param>
            /// <param name="container">包含该条件的条件容器。</param>
            public ComparisonCondition(SqlDeleteTable table, ISqlContainer container)
                : base(CompareOperator.Equal, container) {
                // This constructor takes no operator. The base call supplies
                // CompareOperator.Equal, so a condition built this way compares for equality until
                // the operator is changed.
                this.table = table;
            }

            /// <summary>
            /// 初始化<see cref="ComparisonCondition"/>类的新实例。
            /// </summary>
            /// <param name="op">比较运算符。</param>
            /// <param name="table">包含该条件的表。</param>
            /// <param name="container">包含该条件的条件容器。</param>
            public ComparisonCondition(CompareOperator op, SqlDeleteTable table, ISqlContainer container)
                : base(op, container) {
                // Stores the table exactly as the Equal-defaulting constructor does. Only the
                // operator passed to the base differs.
                this.table = table;
            }

            /// <summary>
            /// 创建左参考数的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的左参考数。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                // Shares the conversion with the right operand, so either side may be a column, a
                // subquery or a literal.
                return CreateComponent(value, container);
            }

            /// <summary>
            /// 创建右参考数的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的右参考数。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Same four-way conversion as LikeCondition.CreateComponent, kept as a separate copy.
            /// A change to the rule has to be made in all four condition types to keep them
            /// consistent.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent component = null;
                if (value is Column) {
                    Column convertedValue = value as Column;
                    SqlDeleteColumn column = null;
                    // A column that is not in the delete table, or a failing lookup, becomes an
                    // ArgumentException naming "value".
                    try {
                        column = table.Columns[convertedValue];
                        if (column == null) {
                            throw new Exception();
                        }
                    } catch {
                        throw new ArgumentException(
                            ResourceManager.GetString("DataComponentNotContain"),
                            "value");
                    }

                    // The component is bound to the container passed in, not to the table, and
                    // SqlDbType follows the column's mapped DbType.
                    component = new ConditionColumn(column, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(convertedValue.DbType);
                } else if (value is SqlSelectFrom) {
                    // The subquery is used directly and registered with the container by hand. Its
                    // type is set to Variant.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                } else if (value != null) {
                    // Non-null literals are typed from their runtime type. A string operand, for
                    // example, is mapped through System.String.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                } else {
                    // A null operand gets Variant and a value component holding null.
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }

                return component;
            }

            /// <summary>
            /// 获取比较条件的数据构造器。
            /// </summary>
            /// <returns>比较条件的数据构造器。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory() {
                // Same SqlDataFactory singleton as the enclosing clause.
                return SqlDataFactory.Instance;
            }
        }

        /// <summary>
        /// 表示条件中的集合运算符。
        /// </summary>
        public sealed class InCondition : Common.InCondition {
            /// <summary>
            /// Delete table against which Column operands of this IN condition are resolved.
            /// </summary>
            private SqlDeleteTable table;

            /// <summary>
            /// Backing field for SqlDbType, overwritten by each CreateComponent call.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置In条件的数据类型。
            /// </summary>
            public SqlDbType SqlDbType {
                get { return sqlDbType; }
                set { sqlDbType = value; }
            }

            /// <summary>
            /// 初始化<see cref="InCondition"/>类的新实例。
            /// </summary>
            /// <param name="table">包含该条件的表。</param>
            /// <param name="container">包含该条件的条件容器。</param>
            public InCondition(SqlDeleteTable table, ISqlContainer container)
                : base(container) {
                // Only the container goes to the base constructor. Column lookups rely on this
                // stored table.
                this.table = table;
            }

            /// <summary>
            /// 获取In条件的数据构造器。
            /// </summary>
            /// <returns>In条件的数据构造器。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory() {
                // Returns the shared SqlDataFactory instance.
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// 创建左参考数的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的左参考数。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                // Left operand conversion, identical to the right-hand one.
                return CreateComponent(value, container);
            }

            /// <summary>
            /// 创建右参考数的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的右参考数。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) {
                // Right operands use the same conversion as the left, so an element may be a
                // column, a subquery or a literal.
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Same conversion rule as the other condition types. SqlDbType ends up holding the
            /// type of whichever operand was converted last.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent component = null;
                if (value is Column) {
                    Column convertedValue = value as Column;
                    SqlDeleteColumn column = null;
                    try {
                        // Resolves the column against the delete table. A null result or any
                        // exception is reported as ArgumentException.
                        column = table.Columns[convertedValue];
                        if (column == null) {
                            throw new Exception();
                        }
                    } catch {
                        throw new ArgumentException(
                            ResourceManager.GetString("DataComponentNotContain"),
                            "value");
                    }

                    // Each column operand gets its own ConditionColumn bound to the given
                    // container.
                    component = new ConditionColumn(column, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(convertedValue.DbType);
                } else if (value is SqlSelectFrom) {
                    // A subquery operand is reused as the component, added to the container and
                    // typed Variant.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                } else if (value != null) {
                    // A literal element such as 5 is typed through System.Int32 by the mapper.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                } else {
                    // Null elements are carried as Variant value components holding null.
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }

                return component;
            }
        }

        /// <summary>
        /// 表示条件中的区间运算符。
        /// </summary>
        public sealed class BetweenCondition : Common.BetweenCondition {
            /// <summary>
            /// Delete table used to resolve column operands and bounds of the range.
            /// </summary>
            private SqlDeleteTable table;

            /// <summary>
            /// Backing field for SqlDbType. It is shared by the left, min and max conversions, so
            /// the last one converted sets its final value.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置Between条件的数据类型。
            /// </summary>
            public SqlDbType SqlDbType {
                get { return sqlDbType; }
                set { sqlDbType = value; }
            }

            /// <summary>
            /// 初始化<see cref="BetweenCondition"/>类的新实例。
            /// </summary>
            /// <param name="table">包含该条件的表。</param>
            /// <param name="container">包含该条件的条件容器。</param>
            public BetweenCondition(SqlDeleteTable table, ISqlContainer container)
                : base(container) {
                // Stores the table. The base constructor receives only the container.
                this.table = table;
            }

            /// <summary>
            /// 创建左参考数的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的左参考数。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                // The tested value uses the same conversion as the two bounds.
                return CreateComponent(value, container);
            }

            /// <summary>
            /// 创建最小值的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的最小值。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value) {
                // The lower bound accepts a column, a subquery or a literal, through the same
                // conversion as the left operand.
                return CreateComponent(value, container);
            }

            /// <summary>
            /// 创建最大值的SQL组件。
            /// </summary>
            /// <param name="container">包含该组件的容器。</param>
            /// <param name="value">指定的最大值。</param>
            /// <returns>生成的SQL组件。</returns>
            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value) {
                // The upper bound is converted exactly like the lower bound, so mixed bounds such
                // as a column and a literal are both accepted.
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Same four-way conversion as the other condition types. With three operands,
            /// SqlDbType keeps the type of whichever was converted last.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent component = null;
                if (value is Column) {
                    Column convertedValue = value as Column;
                    SqlDeleteColumn column = null;
                    try {
                        // A column outside the delete table, or a failed lookup, is turned into
                        // ArgumentException.
                        column = table.Columns[convertedValue];
                        if (column == null) {
                            throw new Exception();
                        }
                    } catch {
                        throw new ArgumentException(
                            ResourceManager.GetString("DataComponentNotContain"),
                            "value");
                    }

                    // A new ConditionColumn is created per use and bound to the given container.
                    component = new ConditionColumn(column, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(convertedValue.DbType);
                } else if (value is SqlSelectFrom) {
                    // A subquery bound is added to the container directly and typed Variant.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = SqlDbType.Variant;
                } else if (value != null) {
                    // Literal bounds are typed from their runtime type. A DateTime bound, for
                    // example, is looked up as System.DateTime.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                } else {
                    // A null bound gets Variant and a null value component.
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }

                return component;
            }

            /// <summary>
            /// 获取Between条件的数据构造器。
            /// </summary>
            /// <returns>Between条件的数据构造器。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory() {
                // Returns the shared SqlDataFactory instance.
                return SqlDataFactory.Instance;
            }
        }

        /// <summary>
        /// Delete table handed to every condition this clause creates, so all Column operands in
        /// the clause are resolved against the same table.
        /// </summary>
        private SqlDeleteTable table;

        /// <summary>
        /// 初始化<see cref="SqlDeleteWhere"/>类的新实例。
        /// </summary>
        /// <param name="table">包含该条件的表。</param>
        /// <param name="container">包含该条件的条件容器。</param>
        public SqlDeleteWhere(SqlDeleteTable table, ISqlContainer container)
            : base(container) {
            // The container goes to the base. The table is kept for the conditions built by the
            // operator methods.
            this.table = table;
        }

        /// <summary>
        /// 将左圆括号附加到条件组件中。
        /// </summary>
        /// <returns>对条件组件本身的引用。</returns>
        /// <remarks>圆括号用于改变默认的运算顺序，通常要和右圆括号成对使用。</remarks>
        public SqlDeleteWhere OpenCurveBracket() {
            // Returning this as SqlDeleteWhere keeps the fluent chain on this type, so the
            // SQL-specific overloads stay available after a bracket.
            base.OpenCurveBracket();
            return this;
        }

        /// <summary>
        /// 将右圆括号附加到条件组件中。
        /// </summary>
        /// <returns>对条件组件本身的引用。</returns>
        /// <remarks>圆括号用于改变默认的运算顺序，通常要和左圆括号成对使用。</remarks>
        public SqlDeleteWhere CloseCurveBracket() {
            // Same chaining pattern as OpenCurveBracket. The base call appends the bracket and
            // this clause is returned.
            base.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// 将AND操作符附加到条件组件中。
        /// </summary>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere And() {
            // Appends AND through the base and returns this clause, so a condition call can follow
            // directly.
            base.And();
            return this;
        }

        /// <summary>
        /// 将OR操作符附加到条件组件中。
        /// </summary>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Or() {
            // Appends OR through the base and returns this clause for chaining.
            base.Or();
            return this;
        }

        /// <summary>
        /// 将Between操作符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue) {
            // The only link between the new condition and this clause is the container argument.
            // The local reference is then dropped, so callers who need the condition use the out
            // overload.
            BetweenCondition newCond = new BetweenCondition(table, this);
            // CreateComponent assigns SqlDbType on every branch, so any operand conversion that
            // runs after this line replaces the type given here.
            newCond.SqlDbType = sqlDbType;
            // The left operand, minimum and maximum are assigned in that order, one property each.
            newCond.LeftOperand = leftValue;
            newCond.MinValue = minValue;
            newCond.MaxValue = maxValue;
            return this;
        }

        /// <summary>
        /// 将Between操作符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <param name="cond">返回添加的BetweenCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue,
            out BetweenCondition cond) {
            // Same steps as the overload above, except that the created condition is handed back
            // through cond.
            cond = new BetweenCondition(table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;
            return this;
        }

        /// <summary>
        /// 将Between操作符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Between(Column column, object minValue, object maxValue) {
            // The column is both the source of the type and the left operand. A null column throws
            // NullReferenceException here, before any condition is created.
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 将Between操作符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <param name="cond">返回添加的BetweenCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Between(Column column, object minValue, object maxValue, out BetweenCondition cond) {
            // Column form of the out overload. It forwards column.DbType and the column itself.
            return Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// 将Between操作符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere Between(DbType dbType, object leftValue, object minValue, object maxValue) {
            // Maps the general DbType to its default SqlDbType and delegates to the SqlDbType
            // overload.
            return Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, minValue, maxValue);
        }

        /// <summary>
        /// 将Between操作符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <param name="cond">返回添加的BetweenCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere Between(DbType dbType, object leftValue, object minValue, object maxValue,
            out BetweenCondition cond) {
            // Same mapping as the overload above, with the created condition returned through
            // cond.
            return Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, minValue, maxValue, out cond);
        }

        /// <summary>
        /// 将二元比较运算符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="op">指定的比较运算符。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue) {
            // The operator comes from the caller. The Equal-defaulting constructor of
            // ComparisonCondition is not used here.
            ComparisonCondition newCond = new ComparisonCondition(op, table, this);
            newCond.SqlDbType = sqlDbType;
            // The left operand is assigned before the right one. SqlDbType is reassigned by each
            // conversion CreateComponent performs.
            newCond.LeftOperand = leftValue;
            newCond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 将二元比较运算符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="op">指定的比较运算符。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <param name="cond">返回添加的ComparisonCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue,
            out ComparisonCondition cond) {
            // Same construction as the overload above. The condition is exposed through cond so
            // the caller can adjust it later.
            cond = new ComparisonCondition(op, table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 将二元比较运算符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="op">指定的比较运算符。</param>
        /// <param name="value">指定的右参考数。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Compare(Column column, CompareOperator op, object value) {
            // The column is used both for its DbType and as the left operand. The value becomes
            // the right operand.
            return Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 将二元比较运算符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="op">指定的比较运算符。</param>
        /// <param name="value">指定的右参考数。</param>
        /// <param name="cond">返回添加的ComparisonCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Compare(Column column, CompareOperator op, object value, out ComparisonCondition cond) {
            // Column form with cond returned. A null column fails on column.DbType before anything
            // is built.
            return Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// 将二元比较运算符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="op">指定的比较运算符。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue) {
            // Converts the DbType with SqlDbTypeMapper's default mapping, then delegates.
            return Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, op, rightValue);
        }

        /// <summary>
        /// 将二元比较运算符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="op">指定的比较运算符。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <param name="cond">返回添加的ComparisonCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue,
            out ComparisonCondition cond) {
            // Mapped DbType form of the out overload.
            return Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, op, rightValue, out cond);
        }

        /// <summary>
        /// 将In操作符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere In(SqlDbType sqlDbType, object leftValue, params object[] rightValues) {
            // Builds an IN condition bound to this clause. The reference is not returned; use the
            // out overload to keep it.
            InCondition newCond = new InCondition(table, this);
            newCond.SqlDbType = sqlDbType;
            newCond.LeftOperand = leftValue;
            // rightValues arrives as an array. When no extra arguments are given it is empty and
            // no right operands are added.
            newCond.RightOperands.AddRange(rightValues);
            return this;
        }

        /// <summary>
        /// 将In操作符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="cond">返回添加的InCondition实例。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere In(out InCondition cond, SqlDbType sqlDbType,
            object leftValue, params object[] rightValues) {
            // The out parameter comes first because a params array must be the last parameter.
            cond = new InCondition(table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);
            return this;
        }

        /// <summary>
        /// 将In操作符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public new SqlDeleteWhere In(Column column, params object[] rightValues) {
            // The new modifier hides an inherited In with this shape so that this type is
            // returned. rightValues is passed on as the array itself, not as a single element.
            return In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 将In操作符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="cond">返回添加的InCondition实例。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public new SqlDeleteWhere In(out InCondition cond, Column column, params object[] rightValues) {
            // Forwards the column's DbType and the column as the left operand, with cond filled by
            // the target overload.
            return In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// 将In操作符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere In(DbType dbType, object leftValue, params object[] rightValues) {
            // Maps DbType to its default SqlDbType, then forwards the same array of right values.
            return In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, rightValues);
        }

        /// <summary>
        /// 将In操作符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="cond">返回添加的InCondition实例。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues) {
            // Mapped DbType form of the out overload. Cond is filled by the SqlDbType overload.
            return In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, rightValues);
        }

        /// <summary>
        /// 将Like操作符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue) {
            // The condition is bound to this clause only through the container argument. Its
            // reference is discarded after the operands are set.
            LikeCondition newCond = new LikeCondition(table, this);
            newCond.SqlDbType = sqlDbType;
            newCond.LeftOperand = leftValue;
            newCond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 将Like操作符附加到条件组件中。
        /// </summary>
        /// <param name="sqlDbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <param name="cond">返回添加的LikeCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public SqlDeleteWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond) {
            // Same construction as the overload above, with the condition returned through cond.
            cond = new LikeCondition(table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// 将Like操作符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="value">指定的右参考数。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public new SqlDeleteWhere Like(Column column, object value) {
            // new hides the inherited Like with this shape. The column is the left operand and
            // supplies the DbType.
            return Like(column.DbType, column, value);
        }

        /// <summary>
        /// 将Like操作符附加到条件组件中。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="value">指定的右参考数。</param>
        /// <param name="cond">返回添加的LikeCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        public new SqlDeleteWhere Like(Column column, object value, out LikeCondition cond) {
            // Column form returning cond. A null column throws on column.DbType before any
            // condition is created.
            return Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// 将Like操作符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere Like(DbType dbType, object leftValue, object rightValue) {
            // Maps the DbType to its default SqlDbType and delegates.
            return Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, rightValue);
        }

        /// <summary>
        /// 将Like操作符附加到条件组件中。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <param name="cond">返回添加的LikeCondition实例。</param>
        /// <returns>对条件组件本身的引用。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlDeleteWhere Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond) {
            // Mapped DbType form of the out overload.
            return Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, rightValue, out cond);
        }

        /// <summary>
        /// 获取条件的数据构造器。
        /// </summary>
        /// <returns>条件的数据构造器。</returns>
        protected override Telremex.Data.Common.DataFactory GetDataFactory() {
            // The clause reports the same SqlDataFactory singleton as its nested conditions.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 创建区间运算符。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <returns>区间运算符。</returns>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue,
            object maxValue) {
            // Overrides the base factory method by forwarding the column's DbType and the column
            // to the DbType form.
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 创建区间运算符。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="minValue">指定的最小值。</param>
        /// <param name="maxValue">指定的最大值。</param>
        /// <returns>区间运算符。</returns>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue,
            object minValue, object maxValue) {
            // Builds the condition through the public out overload, so it is constructed with this
            // clause as container exactly as Between does. It is then returned as the common
            // BetweenCondition type.
            BetweenCondition cond = null;
            Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, minValue, maxValue, out cond);
            return cond;
        }

        /// <summary>
        /// 创建比较运算符。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="value">指定的右参考数。</param>
        /// <returns>比较运算符。</returns>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op,
            object value) {
            // Forwards the column's DbType and the column itself to the DbType form.
            return CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// 创建比较运算符。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="op">比较运算符。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <returns>比较运算符。</returns>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue,
            CompareOperator op, object rightValue) {
            // Reuses the out overload of Compare, so the returned condition is the one bound to
            // this clause.
            ComparisonCondition cond = null;
            Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, op, rightValue, out cond);
            return cond;
        }

        /// <summary>
        /// 创建In运算符。
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>In运算符。</returns>
        protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues) {
            // Forwards the column and its DbType. The right values are passed on as the same
            // array.
            return CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 创建In运算符。
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValues">指定的右参考数集合。</param>
        /// <returns>In运算符。</returns>
        protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue,
            params object[] rightValues) {
            // Reuses the out overload of In and returns the condition it created, typed as the
            // common InCondition.
            InCondition cond = null;
            In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
                leftValue, rightValues);
            return cond;
        }

        /// <summary>
        /// 创建Like运算符
        /// </summary>
        /// <param name="column">指定数据对象产生的列。</param>
        /// <param name="value">指定的右参考数。</param>
        /// <returns>Like运算符。</returns>
        protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value) {
            // Forwards the column's DbType and the column to the DbType form.
            return CreateLike(column.DbType, column, value);
        }

        /// <summary>
        /// 创建Like运算符
        /// </summary>
        /// <param name="dbType">指定的数据库类型。</param>
        /// <param name="leftValue">指定的左参考数。</param>
        /// <param name="rightValue">指定的右参考数。</param>
        /// <returns>Like运算符。</returns>
        protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue,
            object rightValue) {
            // Reuses the out overload of Like, so the condition is built and bound the same way as
            // by the public method.
            LikeCondition cond = null;
            Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
            return cond;
        }
    }
}
