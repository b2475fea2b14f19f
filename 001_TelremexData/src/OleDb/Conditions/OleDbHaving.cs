/*
 * Builds the HAVING part of an OleDb query as a fluent chain of conditions (between, comparison,
 * in, like), joined with And/Or and grouped with brackets. Each public overload converts its
 * arguments down to an OleDbType-level call on a root ComplexCondition, which creates a typed
 * condition object with itself as container. Column operands are not emitted directly: each
 * condition looks the column up in the shared GROUP BY column collection and wraps the found
 * select column in a ParameterColumn, while other operands become OleDbValueComponent values. The
 * root condition subscribes to that collection's TablesChanged event and drops any condition whose
 * column operand refers to a removed source column.
 */
namespace Telremex.Data.OleDb.Conditions
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Windows.Forms;
    using Telremex.Collections;
    using Telremex.Data.Common;
    using Telremex.Data.OleDb;
    using Telremex.Data.OleDb.Columns;
    using Telremex.Data.OleDb.Common;
    using Telremex.Data.OleDb.Groups;
    using Telremex.Data.OleDb.Tables;

    /// <summary>
    /// Fluent HAVING builder whose methods return this same instance so calls can be chained, for
    /// example having.Compare(sumColumn, op, 100).And().Like(nameColumn, "A%"). Most condition
    /// methods come in three layers: Column, then DbType, then OleDbType. The outer layers only
    /// convert their arguments and delegate inward.
    /// </summary>
    public sealed class OleDbHaving : Having
    {
        /// <summary>
        /// GROUP BY column collection that column operands are resolved against; the Columns setter
        /// keeps it in step with the root condition.
        /// </summary>
        private OleDbGroupBy.ColumnCollection _columns;

        /// <summary>
        /// The base receives the container first; assigning through the Columns property, not the
        /// field, also passes the collection to the root condition if one already exists.
        /// </summary>
        public OleDbHaving(OleDbGroupBy.ColumnCollection columns, ISqlContainer container)
            : base(container)
        {
            this.Columns = columns;
        }

        /// <summary>
        /// The base returns its own type, so the as cast narrows it to keep the chain typed as
        /// OleDbHaving; the result is null if the base returns any other type.
        /// </summary>
        public OleDbHaving And()
        {
            return (base.And() as OleDbHaving);
        }

        /// <summary>
        /// Innermost Between layer: every other Between overload ends here, adding a between
        /// condition to the root and returning this.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
        {
            this.Condition.Between(oleDbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// Same as the overload above, but also hands back the created condition so the caller can
        /// change its operands later.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            this.Condition.Between(oleDbType, leftValue, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// Uses the column's own DbType and passes the column itself as the left operand, so
        /// Between(c, 10, 20) becomes Between(c.DbType, c, 10, 20). That call maps the DbType to an
        /// OleDbType and reaches the root condition, where the column is resolved against the GROUP
        /// BY columns.
        /// </summary>
        public OleDbHaving Between(Column column, object minValue, object maxValue)
        {
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// The out parameter is the common BetweenCondition type, so this overload resolves to the
        /// DbType overload below, which performs the type bridging.
        /// </summary>
        public OleDbHaving Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Maps the DbType to its default OleDbType through the shared OleDbTypeMapper before
        /// delegating.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            return this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving Between(DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // Inside this class the name BetweenCondition refers to the nested OleDb type, and an
            // out argument must match the parameter type exactly. A local of the nested type is
            // therefore filled first and then assigned to the wider common-type out parameter.
            BetweenCondition cond2 = null;
            OleDbHaving having = this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond2);
            cond = cond2;
            return having;
        }

        public OleDbHaving CloseCurveBracket()
        {
            return (base.CloseCurveBracket() as OleDbHaving);
        }

        /// <summary>
        /// Innermost Compare layer; the operator is passed through unchanged to the created
        /// comparison condition.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            this.Condition.Compare(oleDbType, leftValue, op, rightValue);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
        {
            this.Condition.Compare(oleDbType, leftValue, op, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// The column is both the type source and the left operand, and value becomes the right
        /// operand.
        /// </summary>
        public OleDbHaving Compare(Column column, ComparisonOperator op, object value)
        {
            return this.Compare(column.DbType, column, op, value);
        }

        public OleDbHaving Compare(Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond)
        {
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            return this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // Same out-type bridging as in Between: the nested ComparisonCondition local is
            // filled, then widened into the common-type out parameter.
            ComparisonCondition cond2 = null;
            OleDbHaving having = this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond2);
            cond = cond2;
            return having;
        }

        /// <summary>
        /// Supplies the OleDb data factory to the base class; the nested condition classes override
        /// this in the same way.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Innermost In layer; rightValues is passed as the array, so no values or a single value
        /// also work.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving In(OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            this.Condition.In(oleDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// The out parameter comes first because a params array must be the last parameter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving In(out InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            this.Condition.In(out cond, oleDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// Forwards the column as the left operand; the right values keep their runtime types for
        /// later per-value type mapping.
        /// </summary>
        public OleDbHaving In(Column column, params object[] rightValues)
        {
            return this.In(column.DbType, column, rightValues);
        }

        public OleDbHaving In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            return this.In(out cond, column.DbType, column, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving In(DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving In(out Telremex.Data.Common.InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            // Bridges the nested InCondition out value into the common InCondition type, as in the
            // Between and Compare overloads.
            InCondition cond2 = null;
            OleDbHaving having = this.In(out cond2, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
            cond = cond2;
            return having;
        }

        /// <summary>
        /// Innermost Like layer: adds a like condition with the given pattern as right operand and
        /// returns this.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving Like(OleDbType oleDbType, object leftValue, object rightValue)
        {
            this.Condition.Like(oleDbType, leftValue, rightValue);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving Like(OleDbType oleDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            this.Condition.Like(oleDbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// For example, Like(nameColumn, "A%") passes nameColumn.DbType, nameColumn and "A%"
        /// inward.
        /// </summary>
        public OleDbHaving Like(Column column, object value)
        {
            return this.Like(column.DbType, column, value);
        }

        public OleDbHaving Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
        {
            return this.Like(column.DbType, column, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving Like(DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbHaving Like(DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
        {
            // Same out-type bridging as the other DbType overloads, here for LikeCondition.
            LikeCondition cond2 = null;
            OleDbHaving having = this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond2);
            cond = cond2;
            return having;
        }

        /// <summary>
        /// Narrows the base result with the same as cast as And.
        /// </summary>
        public OleDbHaving Or()
        {
            return (base.Or() as OleDbHaving);
        }

        /// <summary>
        /// Narrows the base result with an as cast; the matching CloseCurveBracket is expected
        /// later in the chain.
        /// </summary>
        public OleDbHaving OpenCurveBracket()
        {
            return (base.OpenCurveBracket() as OleDbHaving);
        }

        /// <summary>
        /// The created object is not stored in a field. Condition only finds a root by reading
        /// base._conditionRoot, and returns null if that field does not hold a ComplexCondition.
        /// </summary>
        protected override void CreateComplexCondition()
        {
            new ComplexCondition(this._columns, this);
        }

        /// <summary>
        /// Setting the same collection again does nothing. A different collection is stored here
        /// and, if the root exists, passed to it, where the old collection's conditions are
        /// cleared.
        /// </summary>
        internal OleDbGroupBy.ColumnCollection Columns
        {
            get
            {
                return this._columns;
            }
            set
            {
                if (this._columns != value)
                {
                    this._columns = value;
                    // The root may not exist yet; without this check, a setter call made before
                    // its creation would throw.
                    if (this.Condition != null)
                    {
                        this.Condition.Columns = value;
                    }
                }
            }
        }

        /// <summary>
        /// Typed view of the base root; all OleDbType-level overloads go through it.
        /// </summary>
        private ComplexCondition Condition
        {
            get
            {
                return (base._conditionRoot as ComplexCondition);
            }
        }

        /// <summary>
        /// Between condition whose operands may be GROUP BY columns or plain values. Each operand
        /// is turned into a component by CreateComponent, which also updates OleDbType.
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            private OleDbGroupBy.ColumnCollection _columns;
            private OleDbType _oleDbType;

            public BetweenCondition(OleDbGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this._columns = columns;
            }

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            protected override void SetLeftOperand(object value)
            {
                // The != on object compares references, so assigning the same instance again
                // leaves the components untouched.
                if (base.leftOperand != value)
                {
                    // Null is rejected here, so the Variant branch of CreateComponent is not
                    // reached through this setter.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    base.leftOperand = value;
                    // The old component is removed before the new one is built; otherwise the
                    // condition would hold two left operands.
                    if (this.leftComponent != null)
                    {
                        base.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                    // Moves the left operand to the front so it comes before the BETWEEN keyword
                    // and the bounds.
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// Same replace pattern as SetLeftOperand. ArrangeMaxComponent then positions the upper
            /// bound instead of moving it first.
            /// </summary>
            protected override void SetMaxValue(object value)
            {
                if (base.maxValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    base.maxValue = value;
                    if (this.maxComponent != null)
                    {
                        base.RemoveComponent(this.maxComponent);
                    }
                    this.maxComponent = this.CreateMaxComponent(value);
                    this.ArrangeMaxComponent();
                }
            }

            /// <summary>
            /// Same replace pattern for the lower bound, positioned by ArrangeMinComponent.
            /// </summary>
            protected override void SetMinValue(object value)
            {
                if (base.minValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    base.minValue = value;
                    if (this.minComponent != null)
                    {
                        base.RemoveComponent(this.minComponent);
                    }
                    this.minComponent = this.CreateMinComponent(value);
                    this.ArrangeMinComponent();
                }
            }

            /// <summary>
            /// Both accepting branches call the base. The split only decides which types reach the
            /// throw: select columns, value components and any SqlComponent pass, and everything
            /// else is refused.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if ((component is OleDbSelectColumn) || (component is OleDbValueComponent))
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // The message includes the runtime type name of this condition to identify the
                    // rejecting class.
                    throw new InvalidOperationException("component 类型不能添加到类 " + base.GetType().Name + " 中，不支持的类型。");
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateMinComponent(object value)
            {
                return this.CreateComponent(value);
            }

            /// <summary>
            /// All three operand slots share this conversion. A Column must exist in the GROUP BY
            /// collection, and its DbType sets OleDbType. Any other value is wrapped with a type
            /// mapped from its runtime type, so for example 5 maps through typeof(int).
            /// </summary>
            private ISqlComponent CreateComponent(object component)
            {
                ISqlComponent component2 = null;
                if (component is Column)
                {
                    Column column = component as Column;
                    OleDbSelectColumn aSelectColumn = null;
                    try
                    {
                        // Any exception from the indexer, as well as a null result, is replaced by
                        // the InvalidOperationException below, which names the column.
                        aSelectColumn = this._columns[column];
                        if (aSelectColumn == null)
                        {
                            // This empty exception only routes the null case into the same catch
                            // block as indexer failures.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new InvalidOperationException("不能识别 value 参数" + Environment.NewLine + " \"" + component + "\"(" + column.Name + ") 为有效的值。");
                    }
                    // Wraps the found select column so that it renders through ParameterColumn and
                    // not as a normal select-list entry.
                    component2 = new ParameterColumn(aSelectColumn, this);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (component != null)
                {
                    // OleDbType is reassigned for every operand built, so after LeftOperand,
                    // MinValue and MaxValue are set, it holds the type of the last operand
                    // converted.
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(component.GetType());
                    component2 = new OleDbValueComponent(this.OleDbType, component, this);
                }
                else
                {
                    // A null value gets Variant, because there is no runtime type to map.
                    this.OleDbType = OleDbType.Variant;
                    component2 = new OleDbValueComponent(this.OleDbType, component, this);
                }
                return component2;
            }

            /// <summary>
            /// Setter is protected internal so the root condition can preset it. CreateComponent
            /// overwrites it on each operand conversion.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get
                {
                    return this._oleDbType;
                }
                protected internal set
                {
                    this._oleDbType = value;
                }
            }
        }

        /// <summary>
        /// Root of the HAVING conditions. It creates the OleDb condition objects with itself as
        /// container, and removes conditions whose column operands' source columns are reported as
        /// removed by the GROUP BY collection.
        /// </summary>
        private sealed class ComplexCondition : Telremex.Data.Common.ComplexCondition
        {
            private OleDbGroupBy.ColumnCollection _columns;

            /// <summary>
            /// Goes through the Columns setter so that the event subscription is made at
            /// construction.
            /// </summary>
            public ComplexCondition(OleDbGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this.Columns = columns;
            }

            internal OleDbGroupBy.ColumnCollection Columns
            {
                get
                {
                    return this._columns;
                }
                set
                {
                    // Reassigning the same collection is a no-op, which avoids subscribing the
                    // handler twice.
                    if (this._columns != value)
                    {
                        if (this._columns != null)
                        {
                            // Existing conditions were resolved against the old collection, so
                            // they are cleared and the handler is detached before the swap.
                            this.Clear();
                            this._columns.TablesChanged -= new NotifyCollectionChangedEventHandler(this.Columns_CollectionChanged);
                        }
                        this._columns = value;
                        // Subscribes to the new collection so later removals can prune conditions
                        // built against it.
                        this._columns.TablesChanged += new NotifyCollectionChangedEventHandler(this.Columns_CollectionChanged);
                    }
                }
            }

            /// <summary>
            /// The condition is not kept in a local field. It joins this root through the container
            /// argument, and the method returns this to allow chaining.
            /// </summary>
            public ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
            {
                OleDbHaving.BetweenCondition condition = new OleDbHaving.BetweenCondition(this._columns, this);
                // Setting order matters: each operand setter runs CreateComponent, which
                // overwrites OleDbType. For Between(Integer, col, 1, 10), the property ends up
                // mapped from the runtime type of 10, not the Integer argument.
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.MinValue = minValue;
                condition.MaxValue = maxValue;
                return this;
            }

            public ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out OleDbHaving.BetweenCondition cond)
            {
                // Same construction as above; the out parameter exposes the condition to the
                // caller.
                cond = new OleDbHaving.BetweenCondition(this._columns, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            public ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // The operator is fixed at construction. The left and right setters then build and
                // place their components.
                OleDbHaving.ComparisonCondition condition = new OleDbHaving.ComparisonCondition(op, this._columns, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;
                return this;
            }

            public ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue, out OleDbHaving.ComparisonCondition cond)
            {
                cond = new OleDbHaving.ComparisonCondition(op, this._columns, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            public ComplexCondition In(OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                // Right values are added through RightOperands. Each one is converted by
                // InCondition.CreateRightComponent with the container passed in.
                OleDbHaving.InCondition condition = new OleDbHaving.InCondition(this._columns, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperands.AddRange(rightValues);
                return this;
            }

            public ComplexCondition In(out OleDbHaving.InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                cond = new OleDbHaving.InCondition(this._columns, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            public ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue)
            {
                // Like condition built the same way; the right operand holds the pattern value.
                OleDbHaving.LikeCondition condition = new OleDbHaving.LikeCondition(this._columns, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;
                return this;
            }

            public ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue, out OleDbHaving.LikeCondition cond)
            {
                cond = new OleDbHaving.LikeCondition(this._columns, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Override used by the common base: it maps the DbType and reuses the out overload, so
            /// both paths build the same OleDb condition type.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                OleDbHaving.BetweenCondition cond = null;
                this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // Same bridge for comparisons; the nested type is returned as the common
                // ComparisonCondition.
                OleDbHaving.ComparisonCondition cond = null;
                this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                // Same bridge for In; rightValues keeps its params array shape.
                OleDbHaving.InCondition cond = null;
                this.In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
                return cond;
            }

            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                // Same bridge for Like.
                OleDbHaving.LikeCondition cond = null;
                this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// Prunes conditions tied to columns that have left the GROUP BY collection. Only Add
            /// and Remove actions are handled, and only when OldItems has entries, so a pure
            /// addition with no old items changes nothing.
            /// </summary>
            private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if ((e.Action == NotifyCollectionChangedAction.Add) || (e.Action == NotifyCollectionChangedAction.Remove))
                {
                    List<ISqlComponent> list = new List<ISqlComponent>();
                    if ((e.OldItems != null) && (e.OldItems.Count > 0))
                    {
                        ICondition condition = null;
                        Column column = null;
                        // Matches are collected first and removed afterwards, because removing
                        // from base.components while enumerating its Keys would invalidate the
                        // enumerator.
                        foreach (ISqlComponent component in base.components.Keys)
                        {
                            if (component is ICondition)
                            {
                                condition = component as ICondition;
                                // Only condition components are inspected; any Column operand
                                // counts, whether it sits left, right or in a range bound.
                                foreach (object operand in condition.Operands)
                                {
                                    if (operand is Column)
                                    {
                                        column = operand as Column;
                                        // The comparison uses the operand's SourceColumn, not the
                                        // Column itself. A condition on column c is dropped when
                                        // OldItems contains c.SourceColumn.
                                        if (e.OldItems.Contains(column.SourceColumn))
                                        {
                                            list.Add(component);
                                            // One matching operand is enough; the break stops the
                                            // same condition from being listed twice.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        foreach (ISqlComponent component2 in list)
                        {
                            base.RemoveComponent(component2);
                        }
                        // The root is marked changed only when something was actually removed, so
                        // unrelated collection events leave it untouched.
                        if (list.Count > 0)
                        {
                            this.Changed = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binary comparison whose operands resolve through the GROUP BY columns like the other
        /// conditions; its own AddComponent also accepts the operator component.
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            private OleDbGroupBy.ColumnCollection _columns;
            private OleDbType _oleDbType;

            /// <summary>
            /// Without an explicit operator, the comparison defaults to Equal.
            /// </summary>
            public ComparisonCondition(OleDbGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                this._columns = columns;
            }

            public ComparisonCondition(ComparisonOperator op, OleDbGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(op, container)
            {
                this._columns = columns;
            }

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Replace pattern: same-reference assignments are skipped, null is rejected, the old
            /// component is removed, and the new one is built and moved to the front.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.leftOperand = value;
                    if (this.leftOperandComponent != null)
                    {
                        base.RemoveComponent(this.leftOperandComponent);
                    }
                    this.leftOperandComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftOperandComponent);
                }
            }

            /// <summary>
            /// After swapping the right operand, Initialize is called in place of an arrange step,
            /// leaving final placement to the base.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (this.rightOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.rightOperand = value;
                    if (this.rightOperandComponent != null)
                    {
                        base.RemoveComponent(this.rightOperandComponent);
                    }
                    this.rightOperandComponent = this.CreateRightComponent(value);
                    this.Initialize();
                }
            }

            /// <summary>
            /// Select columns, value components and the operator component are accepted. Unlike the
            /// other conditions, a general SqlComponent is rejected here.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if ((component is OleDbSelectColumn) || (component is OleDbValueComponent))
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is ComparisonOperatorComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    throw new InvalidOperationException("component 类型不能添加到类 " + base.GetType().Name + " 中，不支持的类型。");
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponent(value);
            }

            /// <summary>
            /// Same conversion as BetweenCondition.CreateComponent: a Column is resolved in the
            /// GROUP BY collection and wrapped, other values get a type mapped from their runtime
            /// type, and null gets Variant. Each call overwrites OleDbType.
            /// </summary>
            private ISqlComponent CreateComponent(object obj)
            {
                ISqlComponent component = null;
                if (obj is Column)
                {
                    Column column = obj as Column;
                    OleDbSelectColumn aSelectColumn = null;
                    try
                    {
                        aSelectColumn = this._columns[column];
                        if (aSelectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Replaces the indexer failure or null lookup with an error naming the
                        // value and the column.
                        throw new InvalidOperationException("不能识别 value 参数" + Environment.NewLine + " \"" + obj + "\"(" + column.Name + ") 为有效的值。");
                    }
                    component = new ParameterColumn(aSelectColumn, this);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (obj != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(obj.GetType());
                    component = new OleDbValueComponent(this.OleDbType, obj, this);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    component = new OleDbValueComponent(this.OleDbType, obj, this);
                }
                return component;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get
                {
                    return this._oleDbType;
                }
                protected internal set
                {
                    this._oleDbType = value;
                }
            }
        }

        /// <summary>
        /// IN condition with a single left operand and a list of right values; right-hand
        /// components can be placed in a container chosen by the base.
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            private OleDbGroupBy.ColumnCollection _columns;
            private OleDbType _oleDbType;

            public InCondition(OleDbGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this._columns = columns;
            }

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Same replace pattern as the other left setters, working on the base leftValue field.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (base.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    base.leftValue = value;
                    if (this.leftComponent != null)
                    {
                        base.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// Also accepts SqlContainer components, in addition to the types the Between and Like
            /// conditions allow.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if ((component is OleDbSelectColumn) || (component is OleDbValueComponent))
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if ((component is SqlComponent) || (component is Telremex.Data.Common.SqlContainer))
                {
                    base.AddComponent(component);
                }
                else
                {
                    throw new InvalidOperationException("component 类型不能添加到类 " + base.GetType().Name + " 中，不支持的类型。");
                }
            }

            /// <summary>
            /// The left operand always belongs to this condition, so this is passed as its
            /// container.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(this, value);
            }

            /// <summary>
            /// The base chooses the container for right values, and it is passed through so each
            /// value attaches there.
            /// </summary>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(container, value);
            }

            /// <summary>
            /// Same operand conversion as the other conditions, but the new component is attached
            /// to the given container. OleDbType ends up with the type of the last value converted;
            /// for In(col, 1, "x"), that is the mapping of typeof(string).
            /// </summary>
            private ISqlComponent CreateComponent(ISqlContainer container, object component)
            {
                ISqlComponent component2 = null;
                if (component is Column)
                {
                    Column column = component as Column;
                    OleDbSelectColumn aSelectColumn = null;
                    try
                    {
                        aSelectColumn = this._columns[column];
                        if (aSelectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new InvalidOperationException("不能识别 value 参数" + Environment.NewLine + " \"" + component + "\"(" + column.Name + ") 为有效的值。");
                    }
                    // The ParameterColumn is attached to the supplied container, which may differ
                    // from this condition.
                    component2 = new ParameterColumn(aSelectColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (component != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(component.GetType());
                    component2 = new OleDbValueComponent(this.OleDbType, component, container);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    // Null right values reach this branch, because RightOperands items do not go
                    // through the null-rejecting setter.
                    component2 = new OleDbValueComponent(this.OleDbType, component, container);
                }
                return component2;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get
                {
                    return this._oleDbType;
                }
                protected internal set
                {
                    this._oleDbType = value;
                }
            }
        }

        /// <summary>
        /// LIKE condition with a left operand and a pattern, resolved through the GROUP BY columns
        /// like the others.
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            private OleDbGroupBy.ColumnCollection _columns;
            private OleDbType _oleDbType;

            public LikeCondition(OleDbGroupBy.ColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this._columns = columns;
            }

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            protected override void SetLeftOperand(object value)
            {
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.leftValue = value;
                    if (this.leftComponent != null)
                    {
                        base.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// Replace pattern for the pattern operand; ArrangeRightComponent places the new
            /// component after the operator.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (base.rightValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    base.rightValue = value;
                    if (this.rightComponent != null)
                    {
                        base.RemoveComponent(this.rightComponent);
                    }
                    this.rightComponent = this.CreateRightComponent(value);
                    this.ArrangeRightComponent();
                }
            }

            /// <summary>
            /// Same acceptance rules as BetweenCondition: select columns, value components and any
            /// SqlComponent.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if ((component is OleDbSelectColumn) || (component is OleDbValueComponent))
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    throw new InvalidOperationException("component 类型不能添加到类 " + base.GetType().Name + " 中，不支持的类型。");
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponent(value);
            }

            /// <summary>
            /// Same conversion as the other conditions; each call overwrites OleDbType.
            /// </summary>
            private ISqlComponent CreateComponent(object value)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn aSelectColumn = null;
                    try
                    {
                        aSelectColumn = this._columns[column];
                        if (aSelectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new InvalidOperationException("不能识别 value 参数" + Environment.NewLine + " \"" + value + "\"(" + column.Name + ") 为有效的值。");
                    }
                    component = new ParameterColumn(aSelectColumn, this);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                return component;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get
                {
                    return this._oleDbType;
                }
                protected internal set
                {
                    this._oleDbType = value;
                }
            }
        }

        /// <summary>
        /// Select column used as a condition operand. Its SQL builder registers only with its own
        /// container, under the base SqlPath.
        /// </summary>
        private sealed class ParameterColumn : OleDbSelectColumn
        {
            internal ParameterColumn(OleDbSelectColumn aSelectColumn, ISqlContainer container)
                : base(aSelectColumn, container)
            {
            }

            /// <summary>
            /// Both branches return true. The branches differ only in whether registration happens
            /// and Changed is reset.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool flag = false;
                if (base.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    // With no container, nothing is registered, yet Changed is still cleared
                    // below, so the column is not retried on the next build.
                    if (container != null)
                    {
                        container.RegisterSql(this, base.SqlPath);
                    }
                    flag = true;
                    // Clearing Changed means a later build with no changes skips registration and
                    // returns true directly.
                    base.Changed = false;
                    return flag;
                }
                flag = true;
                return flag;
            }
        }
    }
}
