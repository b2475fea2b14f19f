/*
 * Builds the ON clause of a SQL join as a chain of condition calls. The public overloads take a
 * Column, a DbType or a SqlDbType, narrow each to a SqlDbType and pass the call to the private
 * CompCondition. CompCondition creates a Between, Comparison, In or Like condition registered in
 * itself. Each condition resolves Column operands through the shared SqlSelectTableCollection into
 * JoinSelectColumn components, wraps other values in SqlValueComponent, and places them in fixed
 * slots of its component sequence. The table collection is shared all the way down: SqlJoinOn
 * forwards it to CompCondition, which listens to its CollectionChanged event and, on a Reset,
 * removes conditions whose Column operands come from the schemas of the departed tables.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;

using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Columns;
using Telremex.Collections;

namespace Telremex.Data.SqlClient.Conditions
{
    #region SqlJoinOn

    /// <summary>
    /// Every builder method returns this, so calls chain; for example on.Compare(a,
    /// ComparisonOperator.Equal, b).And().Like(c, "x%") adds two conditions joined by And to the
    /// same complex condition.
    /// </summary>
    public sealed class SqlJoinOn : Telremex.Data.Common.On
    {
        #region Fields

        /// <summary>
        /// Tables against which Column operands are resolved; the same instance is handed to
        /// CompCondition and, through it, to every condition it creates.
        /// </summary>
        private SqlSelectTableCollection tables;

        #endregion

        #region Properties

        internal SqlSelectTableCollection Tables
        {
            get
            {
                return this.tables;
            }
            set
            {
                // Reference comparison, so assigning the collection already held does nothing; a
                // different collection is forwarded to the complex condition, whose own setter
                // clears the conditions built against the old one.
                if(this.tables != value)
                {
                    this.tables = value;
                    // compCond is null when the base class holds no complex condition, or holds
                    // one that is not a CompCondition, so forwarding is skipped then.
                    if(compCond != null)
                    {
                        (compCond as CompCondition).Tables = value;
                    }
                }
            }
        }

        /// <summary>
        /// 复合条件
        /// </summary>
        private CompCondition compCond
        {
            get
            {
                return complexCondition as CompCondition;
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// The container argument goes to the base class; the tables are kept here and passed on to
        /// the complex condition.
        /// </summary>
        public SqlJoinOn(SqlSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            // Going through the property rather than the field also forwards the collection to a
            // complex condition that already exists at this point.
            this.Tables = tables;
        }

        #endregion

        #region Public Methods

        #region Override

        /// <summary>
        /// These hide the base bracket and logic methods only to return SqlJoinOn so chaining keeps
        /// this type; the as cast gives null if the base result is not a SqlJoinOn.
        /// </summary>
        public new SqlJoinOn OpenCurveBracket()
        {
            return base.OpenCurveBracket() as SqlJoinOn;
        }

        public new SqlJoinOn CloseCurveBracket()
        {
            return base.CloseCurveBracket() as SqlJoinOn;
        }

        public new SqlJoinOn And()
        {
            return base.And() as SqlJoinOn;
        }

        public new SqlJoinOn Or()
        {
            return base.Or() as SqlJoinOn;
        }

        #endregion

        #region Between

        /// <summary>
        /// The SqlDbType overloads are the ones every other overload funnels into; each needs
        /// complexCondition to be a CompCondition and returns this after the condition has been
        /// added there.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
        {
            (complexCondition as CompCondition).Between(sqlDbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// The out form hands back the created BetweenCondition so the caller can change its
        /// operands after it has been added.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            (complexCondition as CompCondition).Between(sqlDbType, leftValue, minValue, maxValue, out cond);
            return this;
        }

        #endregion

        #region Compare

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            (complexCondition as CompCondition).Compare(sqlDbType, leftValue, op, rightValue);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
        {
            (complexCondition as CompCondition).Compare(sqlDbType, leftValue, op, rightValue, out cond);
            return this;
        }

        #endregion

        #region In

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            (complexCondition as CompCondition).In(sqlDbType, leftValue, rightValues);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            (complexCondition as CompCondition).In(out cond, sqlDbType, leftValue, rightValues);
            return this;
        }

        #endregion

        #region Like

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Like(SqlDbType sqlDbType, object leftValue, object rightValue)
        {
            (complexCondition as CompCondition).Like(sqlDbType, leftValue, rightValue);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlJoinOn Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            (complexCondition as CompCondition).Like(sqlDbType, leftValue, rightValue, out cond);
            return this;
        }

        #endregion

        /// <summary>
        /// The column is used twice: its DbType picks the type and the column itself becomes the
        /// left operand. Between(col, 1, 10) runs through Between(col.DbType, col, 1, 10), then the
        /// SqlDbType overload, then CompCondition.Between.
        /// </summary>
        public SqlJoinOn Between(Column column, object minValue, object maxValue)
        {
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        public SqlJoinOn Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Hidden from editor listings; these bridge a DbType to SqlDbType through
        /// SqlDbTypeMapper.GetDefaultSqlDbType before calling the Advanced overload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            return this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // The inner overload's out parameter is the nested BetweenCondition while this one
            // exposes the base Common type; out arguments must match exactly, so the result goes
            // through a local and is widened on assignment.
            BetweenCondition tmpCond = null;
            SqlJoinOn result = this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out tmpCond);
            cond = tmpCond;
            return result;
        }

        /// <summary>
        /// Same chain as Between: Compare(col, op, value) becomes Compare(col.DbType, col, op,
        /// value) and then the SqlDbType overload.
        /// </summary>
        public SqlJoinOn Compare(Column column, ComparisonOperator op, object value)
        {
            return this.Compare(column.DbType, column, op, value);
        }

        public SqlJoinOn Compare(Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond)
        {
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            return this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // A local of the nested type is needed for the same out-type reason as in the DbType
            // Between overload above.
            ComparisonCondition tmpCond = null;
            SqlJoinOn result = this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out tmpCond);
            cond = tmpCond;
            return result;
        }

        /// <summary>
        /// rightValues is passed on as the params array itself; an empty call yields an In
        /// condition with no right operands.
        /// </summary>
        public SqlJoinOn In(Column column, params object[] rightValues)
        {
            return this.In(column.DbType, column, rightValues);
        }

        public SqlJoinOn In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            return this.In(out cond, column.DbType, column, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn In(DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn In(out Telremex.Data.Common.InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            // The local of the nested InCondition type bridges to the Common InCondition out
            // parameter.
            InCondition tmpCond = null;
            SqlJoinOn result = this.In(out tmpCond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
            cond = tmpCond;
            return result;
        }

        /// <summary>
        /// The column is the left operand and the pattern value is the right operand.
        /// </summary>
        public SqlJoinOn Like(Column column, object value)
        {
            return this.Like(column.DbType, column, value);
        }

        public SqlJoinOn Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
        {
            return this.Like(column.DbType, column, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn Like(DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlJoinOn Like(DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
        {
            // The local of the nested LikeCondition type bridges to the Common LikeCondition out
            // parameter.
            LikeCondition tmpCond = null;
            SqlJoinOn result = this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out tmpCond);
            cond = tmpCond;
            return result;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gives the base class the SQL Server data factory; each nested condition class overrides
        /// this the same way.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// The complex condition is built with the current table collection. The object is not
        /// stored here; complexCondition is read through the base class afterwards.
        /// </summary>
        protected override void CreateComplexCondition()
        {
            new CompCondition(tables, this);
        }

        #endregion

        #region Component Class

        /// <summary>
        /// Holds the ON clause's conditions and keeps them consistent with the table collection:
        /// each condition is built with the current _tables and this container, and tables leaving
        /// the collection remove the conditions that use their columns.
        /// </summary>
        private sealed class CompCondition : ComplexCondition
        {
            #region Fields

            /// <summary>
            /// Collection whose CollectionChanged event this instance is subscribed to while it is
            /// assigned.
            /// </summary>
            SqlSelectTableCollection _tables;

            #endregion

            #region Properties

            internal SqlSelectTableCollection Tables
            {
                get
                {
                    return _tables;
                }
                set
                {
                    // On a change, existing conditions are cleared and the handler is moved from
                    // the old collection to the new one, so events from a dropped collection no
                    // longer reach this instance. The first assignment from null clears nothing.
                    if(_tables != value)
                    {
                        if(_tables != null)
                        {
                            Clear();
                            _tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(Schema_Changed);
                        }
                        _tables = value;
                        _tables.CollectionChanged += new NotifyCollectionChangedEventHandler(Schema_Changed);
                        // Marks the condition Changed after any replacement, even when nothing was
                        // cleared.
                        this.Changed = true;
                    }
                }
            }

            #endregion

            #region 构造函数

            /// <summary>
            /// Assigning through Tables subscribes to the collection's CollectionChanged at
            /// construction time.
            /// </summary>
            public CompCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                Tables = tables;
            }

            #endregion

            #region Public Methods

            #region Between

            /// <summary>
            /// The overloads without out discard the created condition and return this for
            /// chaining.
            /// </summary>
            public CompCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
            {
                BetweenCondition cond;
                return Between(sqlDbType, leftValue, minValue, maxValue, out cond);
            }

            /// <summary>
            /// The condition gets the shared _tables so its Column operands resolve against the
            /// join's tables, and gets this as container. The type is set first and the operands
            /// after it, and each operand assignment can replace SqlDbType again (see
            /// CreateMCompComponent).
            /// </summary>
            public CompCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
            {
                cond = new BetweenCondition(_tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            #endregion

            #region Compare

            /// <summary>
            /// Delegates to the out overload and drops the condition it returns.
            /// </summary>
            public CompCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                ComparisonCondition cond;
                return Compare(sqlDbType, leftValue, op, rightValue, out cond);
            }

            public new CompCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
            {
                // The operator is fixed at construction; the left and right operands are set
                // afterwards in that order.
                cond = new ComparisonCondition(op, _tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            #endregion

            #region In

            public CompCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
            {
                InCondition cond;
                return In(out cond, sqlDbType, leftValue, rightValues);
            }

            /// <summary>
            /// cond comes first in this signature because params rightValues must be the last
            /// parameter.
            /// </summary>
            public CompCondition In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
            {
                cond = new InCondition(_tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                // Every right value is appended in the given order; for example In(out c, type,
                // col, 1, 2, 3) adds three right operands.
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            #endregion

            #region Like

            public CompCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue)
            {
                LikeCondition cond;
                return Like(sqlDbType, leftValue, rightValue, out cond);
            }

            /// <summary>
            /// Same pattern as Compare: the LikeCondition is created with _tables and this, then
            /// its type, left operand and right operand are set.
            /// </summary>
            public CompCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
            {
                cond = new LikeCondition(_tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            #endregion

            #endregion

            #region Protected Methods

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// These four overrides are the base class's DbType-based factory hooks; each maps the
            /// DbType to a default SqlDbType, reuses the matching out overload above and returns
            /// the condition it created.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                BetweenCondition cond = null;
                Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                ComparisonCondition cond = null;
                Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                InCondition cond = null;
                In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
                return cond;
            }

            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                LikeCondition cond = null;
                Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            #endregion

            #region 事件处理程序

            /// <summary>
            /// Only a Reset is handled; Add, Remove and the other actions leave the conditions as
            /// they are.
            /// </summary>
            private void Schema_Changed(object source, NotifyCollectionChangedEventArgs e)
            {
                if(NotifyCollectionChangedAction.Reset == e.Action)
                {
                    List<Column> columns = new List<Column>();
                    List<ISqlComponent> removeObjects = new List<ISqlComponent>();
                    // Gather every schema column of every departed table. A condition is matched
                    // against these columns, so any selected column built from one of them
                    // counts as a hit, whatever alias or select wrapper it carries.
                    foreach(KeyValuePair<object, SqlSelectTableCollection.TableDataSet> info in e.OldItems)
                    {
                        foreach(Column column in info.Value.tableComponent.Columns.Schema)
                        {
                            columns.Add(column);
                        }
                    }
                    if(columns.Count > 0)
                    {
                        ICondition cond = null;
                        Column column = null;
                        // Only ICondition components are checked; brackets and And/Or parts are
                        // left in place even when the conditions around them go.
                        foreach(ISqlComponent comp in components.Keys)
                        {
                            if(comp is ICondition)
                            {
                                cond = comp as ICondition;
                                // One Column operand from a departed table is enough; the break
                                // stops the operand scan so a condition is queued once. For
                                // example, with tables T(A, B) removed, a condition A = 5 is
                                // queued, while C = D with both columns from other tables stays.
                                // Operands that are not Column are not checked.
                                foreach(object operand in cond.Operands)
                                {
                                    if(operand is Column)
                                    {
                                        column = operand as Column;
                                        if(columns.Contains(column))
                                        {
                                            removeObjects.Add(comp);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Removal runs in a second pass because components is being enumerated
                        // above, and changing a collection during its own enumeration would throw.
                        foreach(ISqlComponent comp in removeObjects)
                        {
                            RemoveComponent(comp);
                        }
                        // Changed is raised only when something was removed, so a Reset that
                        // touches none of the conditions does not mark the clause changed.
                        if(removeObjects.Count > 0)
                        {
                            this.Changed = true;
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Nested public type so callers of the out overloads can hold it. Every operand, whether a
        /// column or a value, becomes a component resolved against the join's tables.
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            #region Fields

            /// <summary>
            /// Table collection used to resolve Column operands into select columns.
            /// </summary>
            private SqlSelectTableCollection tables;

            #endregion

            #region Properties

            /// <summary>
            /// Holds the type derived from whichever operand was created last, because each operand
            /// creation writes to it.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get;
                protected internal set;
            }

            #endregion

            #region 构造函数

            public BetweenCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            #endregion

            #region Protected Methods

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// Assigning the same reference does nothing. A null value throws before any state
            /// changes, and the old component is removed before its replacement is created, so the
            /// two are never held together.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if(leftOperand != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    leftOperand = value;
                    if(leftComponent != null)
                    {
                        RemoveComponent(leftComponent);
                    }
                    leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Same rules as SetLeftOperand, applied to the lower bound and its component.
            /// </summary>
            protected override void SetMinValue(object value)
            {
                if(minValue != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    minValue = value;
                    if(minComponent != null)
                    {
                        RemoveComponent(minComponent);
                    }
                    minComponent = CreateMinComponent(value);
                }
            }

            /// <summary>
            /// Same rules as SetLeftOperand, applied to the upper bound and its component.
            /// </summary>
            protected override void SetMaxValue(object value)
            {
                if(maxValue != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    maxValue = value;
                    if(maxComponent != null)
                    {
                        RemoveComponent(maxComponent);
                    }
                    maxComponent = CreateMaxComponent(value);
                }
            }

            /// <summary>
            /// Keeps the layout left, BETWEEN, min, AND, max: the left operand goes first, min goes
            /// after betweenComponent and max goes after andComponent.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if(component is SqlSelectColumn || component is SqlValueComponent)
                {
                    // A component already held in a slot is inserted only if it is not yet sited
                    // in this container; one already sited here falls through and the call does
                    // nothing.
                    if(component == leftComponent)
                    {
                        if(leftComponent.Site == null || leftComponent.Site.Container != this)
                        {
                            InsertFirst(leftComponent);
                            return;
                        }
                    }
                    else if(component == minComponent)
                    {
                        if(minComponent.Site == null || minComponent.Site.Container != this)
                        {
                            InsertAfter(betweenComponent, minComponent);
                            return;
                        }
                    }
                    else if(component == maxComponent)
                    {
                        if(maxComponent.Site == null || maxComponent.Site.Container != this)
                        {
                            InsertAfter(andComponent, maxComponent);
                            return;
                        }
                    }
                    else
                    {
                        // A component not held in any slot fills the first empty slot in the order
                        // left, min, max. With left set and min empty it becomes min; with all
                        // three slots set it throws ComponentExists.
                        if(leftComponent == null)
                        {
                            leftComponent = component;
                            InsertFirst(leftComponent);
                            return;
                        }
                        else if(minComponent == null)
                        {
                            minComponent = component;
                            InsertAfter(betweenComponent, minComponent);
                            return;
                        }
                        else if(maxComponent == null)
                        {
                            maxComponent = component;
                            InsertAfter(andComponent, maxComponent);
                            return;
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                            return;
                        }
                    }
                }
                else if(component is Telremex.Data.Common.SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return CreateMCompComponent(value);
            }

            protected override ISqlComponent CreateMinComponent(object value)
            {
                return CreateMCompComponent(value);
            }

            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return CreateMCompComponent(value);
            }

            /// <summary>
            /// Three cases. A Column is resolved through tables, first by its DataSchema and then
            /// by the column itself, and is wrapped in a JoinSelectColumn. Any other non-null value
            /// becomes a SqlValueComponent typed from its runtime type. Null becomes a Variant
            /// value. Each case overwrites SqlDbType, so the last operand created decides its
            /// value.
            /// </summary>
            private ISqlComponent CreateMCompComponent(object value)
            {
                ISqlComponent component = null;
                if(value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn col = null;
                    try
                    {
                        // An exception from either indexer, such as a schema that is not in the
                        // collection, and a null result both end in ThrowColumnNotFound with the
                        // column's name; the throw below routes the null result into the same
                        // catch.
                        col = tables[column.DataSchema]
                            .Columns[(Column)column];
                        if(col == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // The resolved select column is wrapped with this condition as container, so
                    // it renders through JoinSelectColumn's builder.
                    component = new JoinSelectColumn(col, this);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if(value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, this);
                }
                else
                {
                    // Variant is used because a null value carries no runtime type to map from.
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, this);
                }
                return component;
            }

            #endregion
        }

        /// <summary>
        /// Select column used inside join conditions; when built, it registers only its
        /// sqlColumnName text with its container.
        /// </summary>
        private sealed class JoinSelectColumn : SqlSelectColumn
        {
            internal JoinSelectColumn(SqlSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            internal JoinSelectColumn(Column column, SqlSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            /// <summary>
            /// Returns true on both paths. SQL is registered only while Changed is set, and the
            /// flag is cleared afterwards, so building an unchanged column again registers nothing.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool success = false;
                if(this.Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    // Without a reachable container nothing is registered, but the column is still
                    // marked unchanged.
                    if(container != null)
                    {
                        container.RegisterSql(this, this.sqlColumnName);
                    }
                    success = true;
                    this.Changed = false;
                }
                else
                    success = true;
                return success;
            }
        }

        /// <summary>
        /// Layout is left operand, operator, right operand; the right operand is inserted after
        /// operatorComponent.
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            #region Fields

            private SqlSelectTableCollection tables;

            #endregion

            #region Properties

            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get;
                protected internal set;
            }

            #endregion

            #region 构造函数

            /// <summary>
            /// Defaults the operator to Equal when none is given.
            /// </summary>
            public ComparisonCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                this.tables = tables;
            }

            public ComparisonCondition(ComparisonOperator op, SqlSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                this.tables = tables;
            }

            #endregion

            #region Protected Methods

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// Same rules as BetweenCondition.SetLeftOperand: same reference is a no-op, null
            /// throws, and the old component is removed before the new one is created.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if(leftOperand != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    leftOperand = value;
                    if(leftOperandComponent != null)
                    {
                        RemoveComponent(leftOperandComponent);
                    }
                    leftOperandComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Mirror of SetLeftOperand for the right operand and its component.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if(rightOperand != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    rightOperand = value;
                    if(rightOperandComponent != null)
                    {
                        RemoveComponent(rightOperandComponent);
                    }
                    rightOperandComponent = CreateRightComponent(value);
                }
            }

            /// <summary>
            /// A component held in a slot but not yet sited here is re-inserted at its position. A
            /// component in no slot fills left, then right, and a third one throws ComponentExists.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if(component is SqlSelectColumn || component is SqlValueComponent)
                {
                    if(component == leftOperandComponent)
                    {
                        if(leftOperandComponent.Site == null || leftOperandComponent.Site.Container != this)
                        {
                            InsertFirst(leftOperandComponent);
                            return;
                        }
                    }
                    else if(component == rightOperandComponent)
                    {
                        if(rightOperandComponent.Site == null || rightOperandComponent.Site.Container != this)
                        {
                            InsertAfter(operatorComponent, rightOperandComponent);
                            return;
                        }
                    }
                    else
                    {
                        if(leftOperandComponent == null)
                        {
                            leftOperandComponent = component;
                            InsertFirst(leftOperandComponent);
                            return;
                        }
                        else if(rightOperandComponent == null)
                        {
                            rightOperandComponent = component;
                            InsertAfter(operatorComponent, rightOperandComponent);
                            return;
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                            return;
                        }
                    }
                }
                else if(component is ComparisonOperatorComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.ComparisonOperatorComponent) });
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return CreateCompComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return CreateCompComponent(value);
            }

            /// <summary>
            /// Same three cases as BetweenCondition.CreateMCompComponent, with the same overwriting
            /// of SqlDbType by the last operand created.
            /// </summary>
            private ISqlComponent CreateCompComponent(object value)
            {
                ISqlComponent component = null;
                if(value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn col = null;
                    try
                    {
                        // A missing schema, a failing lookup or a null result all end in
                        // ThrowColumnNotFound.
                        col = tables[column.DataSchema]
                            .Columns[(Column)column];
                        if(col == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new JoinSelectColumn(col, this);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if(value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, this);
                }
                else
                {
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, this);
                }
                return component;
            }

            #endregion
        }

        /// <summary>
        /// Left operand in one slot, with its right values built as components of a container
        /// passed in by the base class.
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            #region Fields

            private SqlSelectTableCollection tables;

            #endregion

            #region Properties

            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get;
                protected internal set;
            }

            #endregion

            #region 构造函数

            public InCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            #endregion

            #region Protected Methods

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// Same setter rules as the other conditions, using the leftValue and leftComponent
            /// fields.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if(leftValue != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    leftValue = value;
                    if(leftComponent != null)
                    {
                        RemoveComponent(leftComponent);
                    }
                    leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Only the left operand is kept in a slot here. A second loose operand throws, because
            /// the right-hand values arrive through the SqlContainer, which the base class
            /// handles.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                // A second slotless operand throws ComponentExists, since only the left slot
                // exists here.
                if(component is SqlSelectColumn || component is SqlValueComponent)
                {
                    if(component == leftComponent)
                    {
                        if(leftComponent.Site == null || leftComponent.Site.Container != this)
                        {
                            InsertFirst(leftComponent);
                            return;
                        }
                    }
                    else
                    {
                        if(leftComponent == null)
                        {
                            leftComponent = component;
                            InsertFirst(leftComponent);
                            return;
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                            return;
                        }
                    }
                }
                else if(component is SqlComponent || component is SqlContainer)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent), typeof(SqlContainer) });
                }
            }

            /// <summary>
            /// The left operand belongs to this condition; right values belong to whatever
            /// container the base class supplies.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return CreateComponent(this, value);
            }

            /// <summary>
            /// Passing the container through means each right value's JoinSelectColumn or
            /// SqlValueComponent is sited in that container rather than in this condition.
            /// </summary>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateComponent(container, value);
            }

            /// <summary>
            /// Resolution matches the other conditions, but the given container is used for the
            /// created component in every case. SqlDbType is overwritten per operand, so after
            /// several right values it reflects the last one.
            /// </summary>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                ISqlComponent component = null;
                if(value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn col = null;
                    try
                    {
                        col = tables[column.DataSchema].Columns[(Column)column];
                        if(col == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new JoinSelectColumn(col, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if(value != null)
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

            #endregion
        }

        /// <summary>
        /// Layout is left, operator, right, matching ComparisonCondition with the pattern as the
        /// right operand.
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            #region Fields

            private SqlSelectTableCollection tables;

            #endregion

            #region Properties

            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get;
                protected internal set;
            }

            #endregion

            #region 构造函数

            public LikeCondition(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            #endregion

            #region Protected Methods

            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            /// <summary>
            /// Same setter rules as the other conditions, using leftValue and leftComponent.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if(leftValue != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    leftValue = value;
                    if(leftComponent != null)
                    {
                        RemoveComponent(leftComponent);
                    }
                    leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Mirror of SetLeftOperand for the pattern and its component.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if(rightValue != value)
                {
                    if(value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }

                    rightValue = value;
                    if(rightComponent != null)
                    {
                        RemoveComponent(rightComponent);
                    }
                    rightComponent = CreateRightComponent(value);
                }
            }

            /// <summary>
            /// Slot logic as in ComparisonCondition: a re-added component returns to its position;
            /// new ones fill left, then right, and a third throws ComponentExists.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if(component is SqlSelectColumn || component is SqlValueComponent)
                {
                    if(component == leftComponent)
                    {
                        if(leftComponent.Site == null || leftComponent.Site.Container != this)
                        {
                            InsertFirst(leftComponent);
                            return;
                        }
                    }
                    else if(component == rightComponent)
                    {
                        if(rightComponent.Site == null || rightComponent.Site.Container != this)
                        {
                            InsertAfter(operatorComponent, rightComponent);
                            return;
                        }
                    }
                    else
                    {
                        if(leftComponent == null)
                        {
                            leftComponent = component;
                            InsertFirst(leftComponent);
                            return;
                        }
                        else if(rightComponent == null)
                        {
                            rightComponent = component;
                            InsertAfter(operatorComponent, rightComponent);
                            return;
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                            return;
                        }
                    }
                }
                else if(component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return CreateCompComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return CreateCompComponent(value);
            }

            /// <summary>
            /// Same resolution as the other conditions: a Column becomes a JoinSelectColumn, other
            /// values become SqlValueComponent, and the last operand created sets SqlDbType.
            /// </summary>
            private ISqlComponent CreateCompComponent(object value)
            {
                ISqlComponent component = null;
                if(value is Column)
                {
                    Column column = value as Column;
                    SqlSelectColumn col = null;
                    try
                    {
                        // Failures and a null lookup result are both reported as
                        // ThrowColumnNotFound.
                        col = tables[column.DataSchema]
                            .Columns[(Column)column];
                        if(col == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new JoinSelectColumn(col, this);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if(value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, this);
                }
                else
                {
                    SqlDbType = SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, this);
                }
                return component;
            }

            #endregion
        }

        #endregion
    }

    #endregion
}
