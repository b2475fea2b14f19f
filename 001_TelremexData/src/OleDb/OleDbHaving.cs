/*
 * Builds conditions for a HAVING clause in OLE DB queries, where column operands must exist in a
 * supplied column collection. The Between, Compare, In and Like factories each come in three
 * overloads that funnel from Column to DbType to OleDbType, and the protected Create overrides
 * send the base class's requests down the same path. Each nested condition turns its operands into
 * SQL components with a private CreateReferencedComponent. A Column becomes a HavingColumn looked
 * up in the collection, a subquery joins the container, and other values become typed value
 * components. The clause watches the collection and drops conditions whose columns are removed
 * from it.
 */
namespace Telremex.Data.OleDb
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.ComponentModel;
    using Telremex.Collections;
    using Telremex.Data.Common;

    public sealed class OleDbHaving : Having
    {
        /// <summary>
        /// The collection that column operands are looked up in. It is shared by reference with
        /// every condition this clause creates and is watched for removals through
        /// columns_CollectionChanged.
        /// </summary>
        private OleDbGroupByColumnCollection columns;

        /// <summary>
        /// A null collection equals the still-null field, so SetColumnCollection does nothing: no
        /// handler is attached. Later Column operands then fail their lookup with an
        /// ArgumentException.
        /// </summary>
        public OleDbHaving(OleDbGroupByColumnCollection columns, ISqlContainer container)
            : base(container)
        {
            // The handler is subscribed only through SetColumnCollection, which keeps attach and
            // detach in one place.
            SetColumnCollection(columns);
        }

        #region Public Method

        /// <summary>
        /// Creates the condition with the shared collection and this clause as its container, then
        /// fills its fields. The OleDbType given here is only a starting value, because the nested
        /// CreateReferencedComponent overwrites OleDbType with the type of each operand it builds.
        /// The condition is returned without being added to this clause here.
        /// </summary>
        public OleDbHaving.BetweenCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
        {
            OleDbHaving.BetweenCondition between = new OleDbHaving.BetweenCondition(columns, this);
            between.OleDbType = oleDbType;
            between.LeftOperand = leftValue;
            between.MinValue = minValue;
            between.MaxValue = maxValue;
            return between;
        }

        /// <summary>
        /// The Column is both the type source and the left operand, so the left side is resolved
        /// against the collection; the DbType overload does the mapping.
        /// </summary>
        public OleDbHaving.BetweenCondition Between(Column column, object minValue, object maxValue)
        {
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Maps the DbType to OleDbTypeMapper's default OleDbType and defers to the OleDbType
        /// overload, which is the only overload that constructs the condition.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving.BetweenCondition Between(DbType dbType, object leftValue, 
            object minValue, object maxValue)
        {
            return Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), 
                leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Built the same way as Between, except that the operator goes to the condition's
        /// constructor instead of being set afterwards.
        /// </summary>
        public OleDbHaving.ComparisonCondition Compare(OleDbType oleDbType, object leftValue, 
            CompareOperator op, object rightValue)
        {
            OleDbHaving.ComparisonCondition cmpr = 
                new OleDbHaving.ComparisonCondition(op, columns, this);
            cmpr.OleDbType = oleDbType;
            cmpr.LeftOperand = leftValue;
            cmpr.RightOperand = rightValue;
            return cmpr;
        }

        public OleDbHaving.ComparisonCondition Compare(Column column, CompareOperator op, object value)
        {
            return Compare(column.DbType, column, op, value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving.ComparisonCondition Compare(DbType dbType, object leftValue, 
            CompareOperator op, object rightValue)
        {
            return Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), 
                leftValue, op, rightValue);
        }

        /// <summary>
        /// Values are appended to RightOperands in the order given. When no values are passed,
        /// params supplies an empty array, so AddRange receives nothing to add.
        /// </summary>
        public OleDbHaving.InCondition In(OleDbType oleDbType, object leftValue, 
            params object[] rightValues)
        {
            OleDbHaving.InCondition inCond = new OleDbHaving.InCondition(columns, this);
            inCond.OleDbType = oleDbType;
            inCond.LeftOperand = leftValue;
            inCond.RightOperands.AddRange(rightValues);
            return inCond;
        }

        /// <summary>
        /// rightValues is forwarded as the array itself, so its elements stay separate items rather
        /// than becoming one nested array element.
        /// </summary>
        public OleDbHaving.InCondition In(Column column, params object[] rightValues)
        {
            return In(column.DbType, column, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving.InCondition In(DbType dbType, object leftValue, 
            params object[] rightValues)
        {
            return In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), 
                leftValue, rightValues);
        }

        public OleDbHaving.LikeCondition Like(OleDbType oleDbType, object leftValue, object rightValue)
        {
            OleDbHaving.LikeCondition like = new OleDbHaving.LikeCondition(columns, this);
            like.OleDbType = oleDbType;
            like.LeftOperand = leftValue;
            like.RightOperand = rightValue;
            return like;
        }

        public OleDbHaving.LikeCondition Like(Column column, object value)
        {
            return Like(column.DbType, column, value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbHaving.LikeCondition Like(DbType dbType, object leftValue, object rightValue)
        {
            return Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue);
        }

        #endregion

        /// <summary>
        /// Hands the base class the OLE DB factory; every nested condition returns the same
        /// instance.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Acts only when a different collection is supplied. If one was attached before, the
        /// clause's components are cleared and the old handler is detached first. This way
        /// conditions built on the old columns are gone, and removals in the old collection no
        /// longer reach this clause.
        /// </summary>
        private void SetColumnCollection(OleDbGroupByColumnCollection columns)
        {
            if ((this.columns != columns))
            {
                if ((this.columns != null))
                {
                    this.Clear();
                    this.columns.CollectionChanged -= this.columns_CollectionChanged;
                }
                this.columns = columns;
                this.columns.CollectionChanged += this.columns_CollectionChanged;
            }
        }

        #region Overrides base

        /// <summary>
        /// Base-class hooks: each Column overload forwards with the column's DbType, and each
        /// DbType overload maps it to an OleDbType and calls the public factory. The base therefore
        /// receives the OLE DB nested subclasses.
        /// </summary>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, 
            object minValue, object maxValue)
        {
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }

        protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, 
            object minValue, object maxValue)
        {
            return Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), 
                leftValue, minValue, maxValue);
        }

        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, 
            object value)
        {
            return CreateCompare(column.DbType, column, op, value);
        }

        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, 
            CompareOperator op, object rightValue)
        {
            return Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), 
                leftValue, op, rightValue);
        }

        /// <summary>
        /// The caller's array is forwarded unchanged through both hops, as in In(Column, ...).
        /// </summary>
        protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            return CreateIn(column.DbType, column, rightValues);
        }

        protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, 
            params object[] rightValues)
        {
            return In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), 
                leftValue, rightValues);
        }

        protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
        {
            return CreateLike(column.DbType, column, value);
        }

        protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
        {
            return Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), 
                leftValue, rightValue);
        }

        #endregion

        /// <summary>
        /// Every action other than Remove is ignored, so conditions stay in place for any other
        /// kind of change to the collection.
        /// </summary>
        private void columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ((e.Action == NotifyCollectionChangedAction.Remove))
            {
                // Matches are collected first and removed after the scan, so Components.Keys is
                // not modified while it is being enumerated.
                List<ISqlComponent> removedComponents = new List<ISqlComponent>();
                // Nothing is removed when OldItems is null or empty.
                if (((e.OldItems != null) && (e.OldItems.Count > 0)))
                {
                    ICondition condition = null;
                    Column column = null;
                    // A component is marked when any of its operands is a Column whose Expression
                    // is among the removed items. Matching is by the Expression value, not the
                    // Column object. A condition with two matching Column operands is listed
                    // twice, so RemoveComponent is called twice for it.
                    foreach (ISqlComponent cmpr in this.Components.Keys)
                    {
                        if ((cmpr is ICondition))
                        {
                            condition = cmpr as ICondition;
                            foreach (object op in condition.Operands)
                            {
                                if ((op is Column))
                                {
                                    column = op as Column;
                                    if (e.OldItems.Contains(column.Expression))
                                    {
                                        removedComponents.Add(cmpr);
                                    }
                                }
                            }
                        }
                    }
                    foreach (ISqlComponent removedComponent in removedComponents)
                    {
                        this.RemoveComponent(removedComponent);
                    }
                }
            }
        }

        /// <summary>
        /// Between condition whose left, min and max operands are each resolved by
        /// CreateReferencedComponent. OleDbType is a plain settable field that that method also
        /// overwrites.
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            /// <summary>
            /// The same collection the parent clause holds; it is used only to look up column
            /// operands.
            /// </summary>
            private OleDbGroupByColumnCollection columns;
            private OleDbType oleDbType;

            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            public BetweenCondition(OleDbGroupByColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            #region Overrides base

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Left, min and max share one resolution, so any of them may be a column, a subquery
            /// or a literal.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            #endregion

            /// <summary>
            /// Turns one operand into an SQL component and sets OleDbType from it. Since every call
            /// overwrites OleDbType, the condition keeps the type of the operand resolved last. For
            /// example, a String column followed by the value 5 leaves the type mapped from
            /// typeof(int).
            /// </summary>
            private ISqlComponent CreateReferencedComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if ((value is Column))
                {
                    Column column = value as Column;
                    OleDbSelectColumn rslCol = null;
                    // A throwing indexer and a null result both end up as the same
                    // ArgumentException. The bare Exception only serves to reach the catch, and
                    // the first exception is not kept as the inner one.
                    try
                    {
                        rslCol = columns[column];
                        if ((rslCol == null))
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Data.Properties.OleDbResources.SelectColumnNotFound);
                    }

                    // The found select column is wrapped in a HavingColumn, which registers its
                    // Expression as SQL. The type comes from the Column passed in, not from the
                    // found select column.
                    component = new OleDbHaving.HavingColumn(rslCol, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if ((value is OleDbSelectFrom))
                {
                    // A subquery is used as the component itself and attached to the container
                    // here, whereas the other branches hand the container to a newly built
                    // component. Its result type is not known at this point, so Variant is used.
                    component = value as OleDbSelectFrom;
                    container.Add(component);
                    this.OleDbType = OleDbType.Variant;
                }
                else
                {
                    // Literals are typed by their runtime type; for example, a decimal goes
                    // through GetDefaultOleDbType(typeof(decimal)). Null has no type, so Variant
                    // is used and the value component holds null.
                    if ((value != null))
                    {
                        this.OleDbType = 
                            OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                    else
                    {
                        this.OleDbType = OleDbType.Variant;
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                }
                return component;
            }
        }

        /// <summary>
        /// Like condition with the same operand rules as BetweenCondition, applied to a left
        /// operand and a pattern.
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            private OleDbGroupByColumnCollection columns;
            private OleDbType oleDbType;

            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            public LikeCondition(OleDbGroupByColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            #region Overrides base

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            /// <summary>
            /// The pattern goes through the same resolution as the left side, so it may be a column
            /// or a subquery as well as a value.
            /// </summary>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            #endregion

            /// <summary>
            /// Matches BetweenCondition.CreateReferencedComponent line for line; a change to the
            /// lookup or typing rules has to be made in all four nested classes.
            /// </summary>
            private ISqlComponent CreateReferencedComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if ((value is Column))
                {
                    Column column = value as Column;
                    OleDbSelectColumn rslCol = null;
                    try
                    {
                        // A column operand not present in the collection is rejected with
                        // SelectColumnNotFound.
                        rslCol = columns[column];
                        if ((rslCol == null))
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Data.Properties.OleDbResources.SelectColumnNotFound);
                    }

                    component = new OleDbHaving.HavingColumn(rslCol, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if ((value is OleDbSelectFrom))
                {
                    component = value as OleDbSelectFrom;
                    container.Add(component);
                    this.OleDbType = OleDbType.Variant;
                }
                else
                {
                    if ((value != null))
                    {
                        this.OleDbType = 
                            OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                    else
                    {
                        this.OleDbType = OleDbType.Variant;
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                }
                return component;
            }
        }

        /// <summary>
        /// Select column used inside conditions: its build step emits only its Expression as SQL.
        /// </summary>
        private sealed class HavingColumn : OleDbSelectColumn
        {
            protected internal HavingColumn(OleDbSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Builds from a column and a select table instead of copying an existing select
            /// column.
            /// </summary>
            protected internal HavingColumn(Column column, OleDbSelectTable selectTable, ISqlContainer container)
                : base(column, selectTable, container)
            {
            }

            /// <summary>
            /// SQL is registered only while Changed is set, and the flag is then cleared so the
            /// next build skips the work. With no container, nothing is registered but the flag is
            /// still cleared. The method returns true in every branch.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool hasBuilt = false;
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, Expression);
                    }
                    hasBuilt = true;
                    Changed = false;
                }
                else
                {
                    hasBuilt = true;
                }
                return hasBuilt;
            }
        }

        /// <summary>
        /// IN condition whose right-side hook uses the same resolution as its left side, so list
        /// entries may be columns, subqueries or literals.
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            private OleDbGroupByColumnCollection columns;
            private OleDbType oleDbType;

            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            public InCondition(OleDbGroupByColumnCollection columns, ISqlContainer container)
                : base(container)
            {
                this.columns = columns;
            }

            #region Overrides base

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            #endregion

            /// <summary>
            /// Each resolved value overwrites OleDbType. With mixed values such as 1 and "a", the
            /// field holds the mapping of whichever was resolved last.
            /// </summary>
            private ISqlComponent CreateReferencedComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if ((value is Column))
                {
                    Column column = value as Column;
                    OleDbSelectColumn rslCol = null;
                    try
                    {
                        rslCol = columns[column];
                        if ((rslCol == null))
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Data.Properties.OleDbResources.SelectColumnNotFound);
                    }

                    component = new OleDbHaving.HavingColumn(rslCol, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);

                }
                else if ((value is OleDbSelectFrom))
                {
                    component = value as OleDbSelectFrom;
                    container.Add(component);
                    this.OleDbType = OleDbType.Variant;
                    
                }
                else
                {
                    if ((value != null))
                    {
                        this.OleDbType = 
                            OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                    else
                    {
                        this.OleDbType = OleDbType.Variant;
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                }
                return component;
            }
        }

        /// <summary>
        /// Two-operand comparison whose operator is fixed at construction; both sides resolve like
        /// the other nested conditions.
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            private OleDbGroupByColumnCollection columns;
            private OleDbType oleDbType;

            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                set { this.oleDbType = value; }
            }

            /// <summary>
            /// The operator defaults to Equal.
            /// </summary>
            public ComparisonCondition(OleDbGroupByColumnCollection columns, ISqlContainer container)
                : this(CompareOperator.Equal, columns, container)
            {
            }

            public ComparisonCondition(CompareOperator op, OleDbGroupByColumnCollection columns, ISqlContainer container)
                : base(op, container)
            {
                this.columns = columns;
            }

            #region Overrides base

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateReferencedComponent(value, container);
            }

            #endregion

            /// <summary>
            /// Comparing with null gets no special handling here: it yields a Variant-typed value
            /// component holding null, the same as in the other nested classes.
            /// </summary>
            private ISqlComponent CreateReferencedComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if ((value is Column))
                {
                    Column column = value as Column;
                    OleDbSelectColumn rslCol = null;
                    try
                    {
                        rslCol = columns[column];
                        if ((rslCol == null))
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Data.Properties.OleDbResources.SelectColumnNotFound);
                    }

                    component = new OleDbHaving.HavingColumn(rslCol, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);

                }
                else if ((value is OleDbSelectFrom))
                {
                    component = value as OleDbSelectFrom;
                    container.Add(component);
                    this.OleDbType = OleDbType.Variant;
                    
                }
                else
                {
                    if ((value != null))
                    {
                        this.OleDbType = 
                            OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                    else
                    {
                        this.OleDbType = OleDbType.Variant;
                        component = new OleDbValueComponent(this.OleDbType, value, container);
                    }
                }
                return component;
            }
        }
    }
}
