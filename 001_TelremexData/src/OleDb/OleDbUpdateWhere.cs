/*
 * Builds the WHERE clause of an OLE DB update statement as a chain of typed conditions. Each
 * fluent method creates a Between, Compare, In or Like condition object, with this Where as its
 * container, and returns the same Where so calls can be chained. Overloads that take a DbType or a
 * Column convert to an OleDbType through OleDbTypeMapper and then call the OleDbType overload. The
 * nested condition classes hold the update table so they can turn Column operands into column
 * components of that table, and a nested ColumnComponent writes the bare column name into the
 * container.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data.OleDb;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    /// <summary>
    /// Where builder bound to one OleDbUpdateTable. The fluent methods return OleDbUpdateWhere
    /// rather than the base type, so chaining keeps access to the OLE DB overloads.
    /// </summary>
    public sealed class OleDbUpdateWhere : Where
    {
        /// <summary>
        /// Update table handed to every condition built here, so that Column operands can be looked
        /// up in its column collection.
        /// </summary>
        OleDbUpdateTable table;

        /// <summary>
        /// The container is passed to the base Where; the table is kept only for the conditions
        /// this builder creates.
        /// </summary>
        public OleDbUpdateWhere(OleDbUpdateTable table, ISqlContainer container)
            : base(container)
        {
            this.table = table;
        }

        #region · Where 继承自基类的方法 ·

        /// <summary>
        /// Re-exposes the base bracket call with an OleDbUpdateWhere return type, so it can sit in
        /// the middle of a chain, as in
        /// Where.OpenCurveBracket().Compare(...).Or().Compare(...).CloseCurveBracket().
        /// </summary>
        public OleDbUpdateWhere OpenCurveBracket()
        {
            base.OpenCurveBracket();
            return this;
        }

        public OleDbUpdateWhere CloseCurveBracket()
        {
            base.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// Same wrapping as the bracket methods; the base call adds the connector and this returns
        /// the builder for the next condition.
        /// </summary>
        public OleDbUpdateWhere And()
        {
            base.And();
            return this;
        }

        public OleDbUpdateWhere Or()
        {
            base.Or();
            return this;
        }

        #endregion

        #region · Where 条件表达式 ·

        /// <summary>
        /// Core Between overload. OleDbType is assigned first and the operands after it. The
        /// condition's CreateComponent resets OleDbType each time it runs, so the value passed here
        /// can be replaced once operands are turned into components.
        /// </summary>
        public OleDbUpdateWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
        {
            // The condition gets this Where as its container and is not kept here. Callers who
            // need to change it later should use the out overload.
            OleDbUpdateWhere.BetweenCondition cond = new OleDbUpdateWhere.BetweenCondition(table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// Same as the overload above, but also hands the new condition back through cond so the
        /// caller can keep adjusting it.
        /// </summary>
        public OleDbUpdateWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out OleDbUpdateWhere.BetweenCondition cond)
        {
            cond = new OleDbUpdateWhere.BetweenCondition(table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// The Column is both the source of the type and the left operand. It goes through the
        /// DbType overload, so its DbType is mapped to a default OleDbType before the core overload
        /// runs.
        /// </summary>
        public OleDbUpdateWhere Between(Column column, object minValue, object maxValue)
        {
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        public OleDbUpdateWhere Between(Column column, object minValue, object maxValue, out OleDbUpdateWhere.BetweenCondition cond)
        {
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Hidden from normal IntelliSense. It maps a System.Data.DbType to the mapper's default
        /// OleDbType and then defers to the OleDbType overload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere Between(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
        {
            return this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere Between(System.Data.DbType dbType, object leftValue, object minValue, object maxValue, out OleDbUpdateWhere.BetweenCondition cond)
        {
            return this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Core Compare overload. The operator is given to the condition constructor, and the type
        /// and both operands are assigned afterwards.
        /// </summary>
        public OleDbUpdateWhere Compare(OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue)
        {
            OleDbUpdateWhere.ComparisonCondition cond = new OleDbUpdateWhere.ComparisonCondition(op, table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Out variant of Compare. The protected CreateCompare uses it to get back the condition
        /// object it builds.
        /// </summary>
        public OleDbUpdateWhere Compare(OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue, out OleDbUpdateWhere.ComparisonCondition cond)
        {
            cond = new OleDbUpdateWhere.ComparisonCondition(op, table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Column on the left, value on the right. For example, Compare(col, op, 5) uses col's
        /// DbType, mapped to an OleDbType, as the starting type of the condition.
        /// </summary>
        public OleDbUpdateWhere Compare(Column column, CompareOperator op, object value)
        {
            return this.Compare(column.DbType, column, op, value);
        }

        public OleDbUpdateWhere Compare(Column column, CompareOperator op, object value, out OleDbUpdateWhere.ComparisonCondition cond)
        {
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// DbType entry point. It converts through OleDbTypeMapper.Instance.GetDefaultOleDbType and
        /// then calls the OleDbType Compare.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere Compare(System.Data.DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            return this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere Compare(System.Data.DbType dbType, object leftValue, CompareOperator op, object rightValue, out OleDbUpdateWhere.ComparisonCondition cond)
        {
            return this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
        }

        /// <summary>
        /// Core In overload. Every params value is appended to RightOperands in order. Calling it
        /// with no values appends nothing.
        /// </summary>
        public OleDbUpdateWhere In(OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            OleDbUpdateWhere.InCondition cond = new OleDbUpdateWhere.InCondition(table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// Here the out parameter comes first, unlike in the other out overloads, because a params
        /// array has to be the last parameter.
        /// </summary>
        public OleDbUpdateWhere In(out OleDbUpdateWhere.InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            cond = new OleDbUpdateWhere.InCondition(table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// The column is both the left operand and the source of the type. rightValues is passed on
        /// as one array, not wrapped again.
        /// </summary>
        public OleDbUpdateWhere In(Column column, params object[] rightValues)
        {
            return this.In(column.DbType, column, rightValues);
        }

        public OleDbUpdateWhere In(out OleDbUpdateWhere.InCondition cond, Column column, params object[] rightValues)
        {
            return this.In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// Maps the DbType to an OleDbType and forwards the params array unchanged to the core In.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere In(System.Data.DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere In(out OleDbUpdateWhere.InCondition cond, System.Data.DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Core Like overload. It assigns the type and then the left and right operands, which are
        /// typically a column and a pattern value.
        /// </summary>
        public OleDbUpdateWhere Like(OleDbType oleDbType, object leftValue, object rightValue)
        {
            OleDbUpdateWhere.LikeCondition cond = new OleDbUpdateWhere.LikeCondition(table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Out variant of Like, used by CreateLike to return the condition it builds.
        /// </summary>
        public OleDbUpdateWhere Like(OleDbType oleDbType, object leftValue, object rightValue, out OleDbUpdateWhere.LikeCondition cond)
        {
            cond = new OleDbUpdateWhere.LikeCondition(table, this);
            cond.OleDbType = oleDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Column plus pattern. The column's DbType is mapped to an OleDbType through the DbType
        /// overload.
        /// </summary>
        public OleDbUpdateWhere Like(Column column, object value)
        {
            return this.Like(column.DbType, column, value);
        }

        public OleDbUpdateWhere Like(Column column, object value, out OleDbUpdateWhere.LikeCondition cond)
        {
            return this.Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// Hidden DbType entry point. It maps to the default OleDbType and then calls the OleDbType
        /// Like.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere Like(System.Data.DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbUpdateWhere Like(System.Data.DbType dbType, object leftValue, object rightValue, out OleDbUpdateWhere.LikeCondition cond)
        {
            return this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
        }

        #endregion

        /// <summary>
        /// Provides the OLE DB data factory singleton for this Where. Each nested condition returns
        /// the same instance.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Base-class factory hook. It treats the column as the left operand with its own DbType
        /// and reuses the DbType overload below.
        /// </summary>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
        {
            return this.CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Maps the DbType and builds the condition through the public Between with out. So a
        /// condition created through the base API is also constructed with this Where as container,
        /// in the same way as a fluent call.
        /// </summary>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
        {
            OleDbUpdateWhere.BetweenCondition cond = null;
            Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
            return cond;
        }

        /// <summary>
        /// Column form of the base hook. It forwards the column's DbType and the column itself as
        /// the left operand.
        /// </summary>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
        {
            return this.CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Builds the comparison through the public out overload and returns it typed as the common
        /// ComparisonCondition.
        /// </summary>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            OleDbUpdateWhere.ComparisonCondition cond = null;
            Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
            return cond;
        }

        /// <summary>
        /// Column form of the In hook. The params values are forwarded as they are.
        /// </summary>
        protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            return this.CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Builds the In condition through the out-first overload and returns it typed as the
        /// common InCondition.
        /// </summary>
        protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType, object leftValue, params object[] rightValues)
        {
            OleDbUpdateWhere.InCondition cond = null;
            In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
            return cond;
        }

        /// <summary>
        /// Column form of the Like hook. It uses the column's DbType and the column as the left
        /// operand.
        /// </summary>
        protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
        {
            return this.CreateLike(column.DbType, column, value);
        }

        /// <summary>
        /// Builds the Like condition through the public out overload and returns it typed as the
        /// common LikeCondition.
        /// </summary>
        protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType, object leftValue, object rightValue)
        {
            OleDbUpdateWhere.LikeCondition cond = null;
            Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
            return cond;
        }

        #region · 条件表达式 ·

        #region · LikeCondition 条件表达式 ·

        /// <summary>
        /// OLE DB LIKE condition. Its operands can be a table Column, an OleDbSelectFrom subquery,
        /// a plain value or null, and each one is turned into a component by CreateComponent.
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            /// <summary>
            /// Table used to turn Column operands into OleDbUpdateColumn entries.
            /// </summary>
            OleDbUpdateTable table;

            /// <summary>
            /// Last type chosen for the condition. It is set by the fluent caller and then
            /// overwritten by each CreateComponent call.
            /// </summary>
            public System.Data.OleDb.OleDbType OleDbType
            {
                get;
                set;
            }

            public LikeCondition(OleDbUpdateTable table, ISqlContainer container) : base(container)
            {
                this.table = table;
            }

            #region · 抽象方法的实现 ·

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Left and right operands go through the same CreateComponent, so a column, subquery
            /// or value is accepted on either side.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Picks a component by the operand's runtime type and sets OleDbType to match. A
            /// Column takes the mapped type of its DbType, a subquery or null takes Variant, and
            /// another value takes the mapper's type for its CLR type. Because every call resets
            /// OleDbType, the operand built last decides the final type. For example, a column on
            /// the left followed by a string on the right leaves the type the mapper gives for
            /// System.String.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                ISqlComponent sqlComponent = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbUpdateColumn oleDbColumn = null;
                    // A column the table does not contain comes back as null and is turned into a
                    // thrown exception. That exception, and any exception from the indexer itself,
                    // leaves this method as an ArgumentException.
                    try
                    {
                        oleDbColumn = this.table.Columns[column];
                        if (oleDbColumn == null)
                        {
                            throw new Exception("");
                        }
                    }
                    catch
                    {
                        throw new ArgumentException("");
                    }
                    // The OleDbUpdateColumn found is wrapped in this Where's ColumnComponent,
                    // which writes only the column name.
                    sqlComponent = new OleDbUpdateWhere.ColumnComponent(oleDbColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value is OleDbSelectFrom)
                {
                    // The subquery object is used as the component itself and is added to the
                    // container so it becomes part of the generated SQL.
                    sqlComponent = value as OleDbSelectFrom;
                    container.Add(sqlComponent);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (value != null)
                {
                    // The type is mapped from the value's runtime type before the value component
                    // is built, and the component is created with that same type.
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    sqlComponent = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else
                {
                    // Null has no runtime type to map from, so Variant is used and the value
                    // component holds null.
                    this.OleDbType = OleDbType.Variant;
                    sqlComponent = new OleDbValueComponent(this.OleDbType, value, container);
                }
                return sqlComponent;
            }

            #endregion
        }

        #endregion

        #region · ColumnComponent 列引用 ·

        /// <summary>
        /// Column reference inside the WHERE clause of an update. Its SQL text is the column name
        /// with no table qualifier.
        /// </summary>
        sealed class ColumnComponent : Telremex.Data.Common.ColumnComponent
        {
            /// <summary>
            /// Table read from the base class and cast with 'as', so it is null when the stored
            /// table is not an OleDbUpdateTable.
            /// </summary>
            public OleDbUpdateTable Table
            {
                get
                {
                    return this.GetTable() as OleDbUpdateTable;
                }
                internal set
                {
                    this.SetTable(value);
                }
            }

            /// <summary>
            /// Text registered with the container when the component is rebuilt.
            /// </summary>
            internal string SelectFieldString
            {
                get { return this.GetSelectFieldConvertedToString(); }
            }

            /// <summary>
            /// Builds the component from a column and its owning update table.
            /// </summary>
            protected internal ColumnComponent(Column column, OleDbUpdateTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            /// <summary>
            /// Copy-style constructor used by the conditions. It takes an existing column
            /// component, such as an OleDbUpdateColumn, together with a container.
            /// </summary>
            protected internal ColumnComponent(Telremex.Data.Common.ColumnComponent column, ISqlContainer container) 
                : base(column, container)
            {
            }

            /// <summary>
            /// Rebuilds the SQL only when the base Changed flag is set. It registers the field text
            /// under this component and then clears the flag, so an unchanged component is not
            /// registered again.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool changed = false;
                if (base.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // Registration is skipped when there is no container, but the flag is
                        // still cleared below.
                        container.RegisterSql(this, this.SelectFieldString);
                    }
                    changed = true;
                    base.Changed = false;
                }
                else
                {
                    changed = true;
                }
                return changed;
            }

            /// <summary>
            /// Gives the bare column name when an OleDbUpdateTable is attached, and no text
            /// otherwise.
            /// </summary>
            internal string GetSelectFieldConvertedToString()
            {
                if (Table != null)
                {
                    return this.Name;
                }

                return string.Empty;
            }
        }

        #endregion

        #region · InCondition 条件表达式 ·

        /// <summary>
        /// OLE DB IN condition. Its left operand and every right operand are built by the same
        /// CreateComponent rules as in LikeCondition.
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            /// <summary>
            /// Update table searched when an operand is a Column.
            /// </summary>
            OleDbUpdateTable table;

            /// <summary>
            /// Type of the condition. Each operand component that is built resets it, so after an
            /// IN list it reflects the last item built.
            /// </summary>
            public System.Data.OleDb.OleDbType OleDbType
            {
                get;
                set;
            }

            public InCondition(OleDbUpdateTable table, ISqlContainer container)
                : base(container)
            {
                this.table = table;
            }

            #region · 抽象方法 ·

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Left operand and each list item share the same conversion, so a list may mix values,
            /// columns and subqueries.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Same rules as LikeCondition.CreateComponent. With In(col, 1, 2, null), the null item
            /// comes last and leaves OleDbType as Variant.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                ISqlComponent sqlComponent = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbUpdateColumn oleDbColumn = null;
                    try
                    {
                        // A lookup failure, whether a missing column or an exception from the
                        // indexer, is reported as an ArgumentException.
                        oleDbColumn = this.table.Columns[column];
                        if (oleDbColumn == null)
                        {
                            throw new Exception("");
                        }
                    }
                    catch
                    {
                        throw new ArgumentException("");
                    }
                    sqlComponent = new OleDbUpdateWhere.ColumnComponent(oleDbColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value is OleDbSelectFrom)
                {
                    // A subquery operand, as in col IN (SELECT ...), is added directly to the
                    // container.
                    sqlComponent = value as OleDbSelectFrom;
                    container.Add(sqlComponent);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (value != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    sqlComponent = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    sqlComponent = new OleDbValueComponent(this.OleDbType, value, container);
                }
                return sqlComponent;
            }

            #endregion
        }

        #endregion

        #region · ComparisonCondition 条件表达式 ·

        /// <summary>
        /// 比较条件表达式。
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            /// <summary>
            /// Update table that resolves Column operands on either side of the comparison.
            /// </summary>
            OleDbUpdateTable table;

            /// <summary>
            /// 获取或设置发送命令时使用的 OleDbType 运算数。
            /// </summary>
            public System.Data.OleDb.OleDbType OleDbType
            {
                get;
                set;
            }

            /// <summary>
            /// 实例化 ComparisonCondition 类的新实例。
            /// </summary>
            public ComparisonCondition(OleDbUpdateTable table, ISqlContainer container)
                : this(CompareOperator.Equal, table, container)
            {
            }

            /// <summary>
            /// 实例化 ComparisonCondition 类的新实例。
            /// </summary>
            /// <param name="op">应用于此实例中左右运算数的比较运算符。</param>
            public ComparisonCondition(CompareOperator op, OleDbUpdateTable table, ISqlContainer container)
                : base(op, container)
            {
                // The operator is kept by the base class. The parameterless-operator constructor
                // above defaults it to Equal.
                this.table = table;
            }

            #region · 抽象方法的实现 ·

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Both sides use one conversion routine, so column-to-column comparisons inside the
            /// same table are possible.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Same dispatch as the other conditions. In Compare(col, op, 5), the right-hand 5 is
            /// processed after the column and replaces the column's mapped type with the mapper's
            /// type for System.Int32.
            /// </summary>
            private ISqlComponent CreateComponent(object obj, ISqlContainer container)
            {
                ISqlComponent sqlComponent = null;
                if (obj is Column)
                {
                    Column column = obj as Column;
                    OleDbUpdateColumn oleDbColumn = null;
                    try
                    {
                        // Only columns found in the update table are accepted. Any other column
                        // ends as an ArgumentException.
                        oleDbColumn = this.table.Columns[column];
                        if (oleDbColumn == null)
                        {
                            throw new Exception("");
                        }
                    }
                    catch
                    {
                        throw new ArgumentException("");
                    }
                    sqlComponent = new OleDbUpdateWhere.ColumnComponent(oleDbColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (obj is OleDbSelectFrom)
                {
                    sqlComponent = obj as OleDbSelectFrom;
                    container.Add(sqlComponent);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (obj != null)
                {
                    // The type comes from the runtime type of the value, not from the DbType given
                    // to the fluent Compare call.
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(obj.GetType());
                    sqlComponent = new OleDbValueComponent(this.OleDbType, obj, container);
                }
                else
                {
                    // A null operand is sent as a Variant value component.
                    this.OleDbType = OleDbType.Variant;
                    sqlComponent = new OleDbValueComponent(this.OleDbType, obj, container);
                }
                return sqlComponent;
            }

            #endregion
        }

        #endregion

        #region · BetweenCondition 条件表达式 ·

        /// <summary>
        /// OLE DB BETWEEN condition with a left operand and a minimum and maximum bound, each built
        /// by CreateComponent.
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            /// <summary>
            /// Update table used to resolve Column operands.
            /// </summary>
            OleDbUpdateTable table;

            /// <summary>
            /// 获取或设置发送命令时使用的 OleDbType 运算数。
            /// </summary>
            public System.Data.OleDb.OleDbType OleDbType
            {
                get;
                set;
            }

            /// <summary>
            /// Stores the table. The container goes to the base condition.
            /// </summary>
            public BetweenCondition(OleDbUpdateTable table, ISqlContainer container)
                : base(container)
            {
                this.table = table;
            }

            #region · 抽象方法的实现 ·

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Left operand, minimum and maximum all use the same conversion, so a bound may itself
            /// be a column or a subquery.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(value, container);
            }

            /// <summary>
            /// Same dispatch as the other conditions. Between(col, 1, null) ends with the null
            /// maximum setting OleDbType to Variant, provided the bounds are built in the order
            /// they are assigned.
            /// </summary>
            private ISqlComponent CreateComponent(object obj, ISqlContainer container)
            {
                ISqlComponent sqlComponent = null;
                if (obj is Column)
                {
                    Column column = obj as Column;
                    OleDbUpdateColumn oleDbColumn = null;
                    try
                    {
                        // A missing column or an indexer exception is turned into an
                        // ArgumentException, so the caller sees only that exception type.
                        oleDbColumn = this.table.Columns[column];
                        if (oleDbColumn == null)
                        {
                            throw new Exception("");
                        }
                    }
                    catch
                    {
                        throw new ArgumentException("");
                    }
                    sqlComponent = new OleDbUpdateWhere.ColumnComponent(oleDbColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (obj is OleDbSelectFrom)
                {
                    // A subquery used as an operand is added to the container and used directly as
                    // its own component.
                    sqlComponent = obj as OleDbSelectFrom;
                    container.Add(sqlComponent);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (obj != null)
                {
                    // A non-null value gets the mapper's default OleDbType for its CLR type, and
                    // that type is shared with its value component.
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(obj.GetType());
                    sqlComponent = new OleDbValueComponent(this.OleDbType, obj, container);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    sqlComponent = new OleDbValueComponent(this.OleDbType, obj, container);
                }
                return sqlComponent;
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
