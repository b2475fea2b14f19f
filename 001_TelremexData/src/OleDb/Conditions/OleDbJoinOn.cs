namespace Telremex.Data.OleDb.Conditions
{
    using Telremex.Data.Common;
    using Telremex.Data.OleDb.Common;
    using Telremex.Data.OleDb.Columns;
    using Telremex.Data.OleDb.Tables;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Globalization;

    /// <summary>Represents a join on condition.</summary>
    public sealed class OleDbJoinOn : Telremex.Data.Common.On
    {
        private OleDbSelectTableCollection tables;
        internal new OleDbSelectTableCollection Tables
        {
            get
            {
                return this.tables;
            }
            // Passes the collection down to the logical expression only when it already exists. On
            // the first assignment from the constructor it may not exist yet;
            // CreateComplexCondition later builds it from this.Tables.
            set
            {
                if (this.tables != value)
                {
                    this.tables = value;
                    if (this.LeftOperand != null)
                    {
                        this.LeftOperand.Tables = value;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the base operand with its OLE DB logical expression type. The as cast returns null
        /// when the base operand is some other type, so the forwarding methods below would then
        /// throw NullReferenceException.
        /// </summary>
        private new OleDbJoinOn.LogicalExpression LeftOperand
        {
            get { return base.complexCondition as OleDbJoinOn.LogicalExpression; }
        }

        /// <summary>Initializes a new instance of the <see cref="OleDbJoinOn" /> class.</summary>
        /// <param name="tables">The table collection associated with this criterion.</param>
        /// <param name="container">The Sql container which contains this criterion.</param>
        public OleDbJoinOn(OleDbSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            // Goes through the property setter rather than the field, so an existing logical
            // expression also receives the collection.
            this.Tables = tables;
        }

        /// <summary>Appends '(' to current condition.</summary>
        public OleDbJoinOn OpenCurveBracket()
        {
            return base.OpenCurveBracket() as OleDbJoinOn;
        }
        /// <summary>Ends the open '(' in current condition.</summary>
        public OleDbJoinOn CloseCurveBracket()
        {
            return base.CloseCurveBracket() as OleDbJoinOn;
        }
        /// <summary>Appends an and operator to current condition.</summary>
        public OleDbJoinOn And()
        {
            return base.And() as OleDbJoinOn;
        }
        /// <summary>Appends an or operator to current condition.</summary>
        public OleDbJoinOn Or()
        {
            return base.Or() as OleDbJoinOn;
        }

        /// <summary>Appends a between criterion to current condition.</summary>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="minValue">The minimum value of between criterion.</param>
        /// <param name="maxValue">The maximum value of between criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
        {
            this.LeftOperand.Between(oleDbType, leftValue, minValue, maxValue);
            return this;
        }
        /// <summary>Appends a between criterion to current condition.</summary>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="minValue">The minimum value of between criterion.</param>
        /// <param name="maxValue">The maximum value of between criterion.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue,
            out BetweenCondition cond)
        {
            this.LeftOperand.Between(oleDbType, leftValue, minValue, maxValue, out cond);
            return this;
        }
        /// <summary>Appends a comparison criterion to current condition.</summary>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="op">A <see cref="ComparisonOperator" /> value indicates how the comparision is constructed.</param>
        /// <param name="rightValue">An object which will be compared with <paramref name="leftValue" />.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            this.LeftOperand.Compare(oleDbType, leftValue, op, rightValue);
            return this;
        }
        /// <summary>Appends a comparison criterion to current condition.</summary>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="op">A <see cref="ComparisonOperator" /> value indicates how the comparision is constructed.</param>
        /// <param name="rightValue">An object which will be compared with <paramref name="leftValue" />.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op,
            object rightValue, out ComparisonCondition cond)
        {
            this.LeftOperand.Compare(oleDbType, leftValue, op, rightValue, out cond);
            return this;
        }
        /// <summary>Appends an in criterion to current condition.</summary>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="rightValues">A list of values.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn In(OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            this.LeftOperand.In(oleDbType, leftValue, rightValues);
            return this;
        }
        /// <summary>Appends an in criterion to current condition.</summary>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="rightValues">A list of values.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn In(out InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            this.LeftOperand.In(out cond, oleDbType, leftValue, rightValues);
            return this;
        }
        /// <summary>Appends a like criterion to current condition.</summary>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or constant value.</param>
        /// <param name="rightValue">A string.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn Like(OleDbType oleDbType, object leftValue, object rightValue)
        {
            this.LeftOperand.Like(oleDbType, leftValue, rightValue);
            return this;
        }
        /// <summary>Appends a like criterion to current condition.</summary>
        /// <param name="oleDbType">An <see cref="System.Data.OleDb.OleDbType" /> indicates the type of all parameters below.</param>
        /// <param name="leftValue">A column or constant value.</param>
        /// <param name="rightValue">A string.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public new OleDbJoinOn Like(OleDbType oleDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            this.LeftOperand.Like(oleDbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>Appends a between criterion to current condition.</summary>
        /// <param name="column">The column which will be compared.</param>
        /// <param name="minValue">The minimum value of between criterion.</param>
        /// <param name="maxValue">The maximum value of between criterion.</param>
        public OleDbJoinOn Between(Column column, object minValue, object maxValue)
        {
            // The column's own DbType is taken as the type of every operand, including minValue
            // and maxValue. The column must not be null, since its DbType is read before any
            // check.
            return this.Between(column.DbType, column, minValue, maxValue);
        }
        /// <summary>Appends a between criterion to current condition.</summary>
        /// <param name="column">The column which will be compared.</param>
        /// <param name="minValue">The minimum value of between criterion.</param>
        /// <param name="maxValue">The maximum value of between criterion.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        public OleDbJoinOn Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }
        /// <summary>Appends a between criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" />, <paramref name="minValue" /> and <paramref name="maxValue" />.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="minValue">The minimum value of between criterion.</param>
        /// <param name="maxValue">The maximum value of between criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            return this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, minValue, maxValue);
        }
        /// <summary>Appends a between criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" />, <paramref name="minValue" /> and <paramref name="maxValue" />.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="minValue">The minimum value of between criterion.</param>
        /// <param name="maxValue">The maximum value of between criterion.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue,
            out Telremex.Data.Common.BetweenCondition cond)
        {
            // The out value is received through the OLE DB subclass and then assigned to the
            // common base type, because an out argument must match the parameter type exactly and
            // cannot rely on an implicit conversion.
            Telremex.Data.OleDb.Conditions.OleDbJoinOn.BetweenCondition __cond;
            OleDbJoinOn retValue = this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, minValue, maxValue, out __cond);
            cond = __cond;
            return retValue;
        }
        /// <summary>Appends a comparison criterion to current condition.</summary>
        /// <param name="column">The column which will be compared.</param>
        /// <param name="op">A <see cref="ComparisonOperator" /> value indicates how the comparision is constructed.</param>
        /// <param name="value">An object which will be compared with <paramref name="column" />.</param>
        public OleDbJoinOn Compare(Column column, ComparisonOperator op, object value)
        {
            return this.Compare(column.DbType, column, op, value);
        }
        /// <summary>Appends a comparison criterion to current condition.</summary>
        /// <param name="column">The column which will be compared.</param>
        /// <param name="op">A <see cref="ComparisonOperator" /> value indicates how the comparision is constructed.</param>
        /// <param name="value">An object which will be compared with <paramref name="column" />.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        public OleDbJoinOn Compare(Column column, ComparisonOperator op, object value,
            out Telremex.Data.Common.ComparisonCondition cond)
        {
            return this.Compare(column.DbType, column, op, value, out cond);
        }
        /// <summary>Appends a comparison criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" /> and <paramref name="rightValue" />.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="op">A <see cref="ComparisonOperator" /> value indicates how the comparision is constructed.</param>
        /// <param name="rightValue">An object which will be compared with <paramref name="leftValue" />.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            return this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, op, rightValue);
        }
        /// <summary>Appends a comparison criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" /> and <paramref name="rightValue" />.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="op">A <see cref="ComparisonOperator" /> value indicates how the comparision is constructed.</param>
        /// <param name="rightValue">An object which will be compared with <paramref name="leftValue" />.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn Compare(DbType dbType, object leftValue, ComparisonOperator op,
            object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
        {
            Telremex.Data.OleDb.Conditions.OleDbJoinOn.ComparisonCondition __cond;
            OleDbJoinOn retValue = this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, op, rightValue, out __cond);
            cond = __cond;
            return retValue;
        }
        /// <summary>Appends an in criterion to current condition.</summary>
        /// <param name="column">The column which will be compared.</param>
        /// <param name="rightValues">A list of values.</param>
        public OleDbJoinOn In(Column column, params object[] rightValues)
        {
            return this.In(column.DbType, column, rightValues);
        }
        /// <summary>Appends an in criterion to current condition.</summary>
        /// <param name="column">The column which will be compared.</param>
        /// <param name="rightValues">A list of values.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        public OleDbJoinOn In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            return this.In(out cond, column.DbType, column, rightValues);
        }
        /// <summary>Appends an in criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" /> and <paramref name="rightValues" />.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="rightValues">A list of values.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn In(DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, rightValues);
        }
        /// <summary>Appends an in criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" /> and <paramref name="rightValues" />.</param>
        /// <param name="leftValue">A column or a constant value.</param>
        /// <param name="rightValues">A list of values.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn In(out Telremex.Data.Common.InCondition cond, DbType dbType, object leftValue,
            params object[] rightValues)
        {
            InCondition __cond;
            OleDbJoinOn retValue = this.In(out __cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, rightValues);
            cond = __cond;
            return retValue;
        }
        /// <summary>Appends a like criterion to current condition.</summary>
        /// <param name="column">The column which will be compared.</param>
        /// <param name="value">A string.</param>
        public OleDbJoinOn Like(Column column, object value)
        {
            return this.Like(column.DbType, column, value);
        }
        /// <summary>Appends a like criterion to current condition.</summary>
        /// <param name="column">A column or constant value.</param>
        /// <param name="value">A string.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        public OleDbJoinOn Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
        {
            return this.Like(column.DbType, column, value, out cond);
        }
        /// <summary>Appends a like criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" />.</param>
        /// <param name="leftValue">A column or constant value.</param>
        /// <param name="rightValue">A string.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn Like(DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, rightValue);
        }
        /// <summary>Appends a like criterion to current condition.</summary>
        /// <param name="dbType">A <see cref="DbType" /> indicates the type of <paramref name="leftValue" />.</param>
        /// <param name="leftValue">A column or constant value.</param>
        /// <param name="rightValue">A string.</param>
        /// <param name="cond">Output parameter. Returns the generated criterion.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbJoinOn Like(DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
        {
            Telremex.Data.OleDb.Conditions.OleDbJoinOn.LikeCondition __cond;
            OleDbJoinOn retValue = this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType),
                leftValue, rightValue, out __cond);
            cond = __cond;
            return retValue;
        }

        /// <summary>Gets an instance of OleDbDataFactory.</summary>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }
        /// <summary>Creates a criterion object.</summary>
        protected override void CreateComplexCondition()
        {
            // The new expression is not stored here; passing this as its container is what
            // attaches it, and LeftOperand then reads it back from the base class.
            new OleDbJoinOn.LogicalExpression(this.Tables, this);
        }

        private sealed class LogicalExpression : ComplexCondition
        {
            private OleDbSelectTableCollection tables;
            internal new OleDbSelectTableCollection Tables
            {
                get
                {
                    return this.tables;
                }
                // Swapping the collection first clears every test built against the old tables and
                // unsubscribes from the old collection, so no test and no handler outlives the
                // tables it referred to. Assigning the same instance again does nothing.
                set
                {
                    if (this.tables != value)
                    {
                        if (this.tables != null)
                        {
                            this.Clear();
                            this.tables.CollectionChanged -= new Telremex.Collections.NotifyCollectionChangedEventHandler(this.OnTableCollectionChanged);
                        }
                        this.tables = value;
                        // A null value is not checked for; subscribing to a null collection throws
                        // NullReferenceException after the field has already been set.
                        this.tables.CollectionChanged += new Telremex.Collections.NotifyCollectionChangedEventHandler(this.OnTableCollectionChanged);
                        // Marks the expression as changed so that the next build picks up the new
                        // table set.
                        this.Changed = true;
                    }
                }
            }

            public LogicalExpression(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.Tables = tables;
            }
            /// <summary>
            /// Convenience overload that throws away the created condition. The condition attaches
            /// itself through its container argument, so it is kept even though the caller does not
            /// receive it.
            /// </summary>
            public OleDbJoinOn.LogicalExpression Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
            {
                BetweenCondition cond;
                return this.Between(oleDbType, leftValue, minValue, maxValue, out cond);
            }
            public OleDbJoinOn.LogicalExpression Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
            {
                // The type is set before the operands are assigned. Creating each operand
                // component sets OleDbType again, so the value that remains is the one derived
                // from the last operand assigned, not the oleDbType argument.
                cond = new OleDbJoinOn.BetweenCondition(this.Tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }
            public OleDbJoinOn.LogicalExpression Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                ComparisonCondition cond;
                return this.Compare(oleDbType, leftValue, op, rightValue, out cond);
            }
            public OleDbJoinOn.LogicalExpression Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op,
                object rightValue, out ComparisonCondition cond)
            {
                cond = new OleDbJoinOn.ComparisonCondition(op, this.Tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }
            public OleDbJoinOn.LogicalExpression In(OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                InCondition cond;
                return this.In(out cond, oleDbType, leftValue, rightValues);
            }
            public OleDbJoinOn.LogicalExpression In(out InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                cond = new OleDbJoinOn.InCondition(this.Tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                // AddRange is given the params array directly; when no values are passed, the
                // right operand list stays empty.
                cond.RightOperands.AddRange(rightValues);
                return this;
            }
            public OleDbJoinOn.LogicalExpression Like(OleDbType oleDbType, object leftValue, object rightValue)
            {
                LikeCondition cond;
                return this.Like(oleDbType, leftValue, rightValue, out cond);
            }
            public OleDbJoinOn.LogicalExpression Like(OleDbType oleDbType, object leftValue, object rightValue, out LikeCondition cond)
            {
                cond = new OleDbJoinOn.LikeCondition(this.Tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }
            /// <summary>
            /// Factory hook used by the common base class. It maps the DbType to the default
            /// OleDbType and reuses the OLE DB builder, so conditions created by the base are of
            /// the same OLE DB subclasses.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                BetweenCondition cond = null;
                this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                ComparisonCondition cond = null;
                this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }
            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                InCondition cond = null;
                this.In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
                return cond;
            }
            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                LikeCondition cond = null;
                this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// Handles the table collection's change notification. Only Replace and Remove are
            /// acted on, since only those can take away a table that a test still refers to; an
            /// added table cannot make an existing test invalid.
            /// </summary>
            private void OnTableCollectionChanged(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Replace
                    || e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove)
                {
                    // Gathers every schema column of every table that left the collection. A test
                    // is dropped when any one of its column operands has one of these columns as
                    // its source column.
                    List<Column> columns = new List<Column>();
                    List<ISqlComponent> components = new List<ISqlComponent>();
                    foreach (KeyValuePair<object, OleDbSelectTableCollection.TableBuilderData> item in e.OldItems)
                    {
                        foreach (Column column in item.Value.Table.Columns.Schema)
                        {
                            columns.Add(column);
                        }
                    }
                    // With no columns from the departed tables, no test can refer to them, so the
                    // scan of the components is skipped.
                    if (columns.Count > 0)
                    {
                        ICondition container = null;
                        Column column2 = null;
                        // Matching components are gathered into a separate list and removed only
                        // after this loop ends, because removing from Components while enumerating
                        // its Keys would invalidate the enumerator.
                        foreach (ISqlComponent component in this.components.Keys)
                        {
                            if (component is ICondition)
                            {
                                container = component as ICondition;
                                // One matching column operand is enough to mark the whole test for
                                // removal; the break stops the same component from being added to
                                // the list a second time.
                                foreach (object op in container.Operands)
                                {
                                    if (op is Column)
                                    {
                                        column2 = op as Column;
                                        // Operands are compared by SourceColumn, not by the
                                        // operand itself, because the operand is the select column
                                        // wrapper while the removed table exposes its schema
                                        // columns.
                                        if (columns.Contains(column2.SourceColumn))
                                        {
                                            components.Add(component);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        foreach (ISqlComponent component in components)
                        {
                            this.RemoveComponent(component);
                        }
                        // Listeners are notified only when at least one test was dropped, so
                        // removing a table that no test used does not mark the expression as
                        // changed.
                        if (components.Count > 0)
                        {
                            this.Changed = true;
                        }
                    }
                }
            }
        }

        /// <summary>Represents a between in a OleDb statement.</summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            private OleDbSelectTableCollection tables;

            /// <summary>Gets or sets the OleDbType of this criterion.</summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType { get; protected internal set; }

            /// <summary>Initializes a new instance of the <see cref="BetweenCondition" /> class.</summary>
            /// <param name="tables">The table collection associated with this criterion.</param>
            /// <param name="container">The Sql container which contains this criterion.</param>
            public BetweenCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            /// <summary>Gets an instance of OleDbDataFactory.</summary>
            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }
            /// <summary>
            /// A null operand is rejected, but only after the equality test. Assigning null when
            /// the operand is already null is accepted silently as "no change".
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
                    // The old component is detached before the new one is created, so a condition
                    // never holds two left children at the same time.
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }
            protected override void SetMinValue(object value)
            {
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
                    this.ArrangeMinComponent();
                }
            }
            protected override void SetMaxValue(object value)
            {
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
                    this.ArrangeMaxComponent();
                }
            }
            /// <summary>
            /// Only select columns and value components go into the operand slots. Each slot is
            /// re-attached only when its component is not already sited in this condition, so
            /// adding the same component twice is harmless.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is Telremex.Data.OleDb.Columns.OleDbSelectColumn
                    || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else
                {
                    // Components of other kinds, such as keywords, go to the base class; anything
                    // that is not a SqlComponent is rejected with an ArgumentException that lists
                    // the accepted types.
                    if (component is Telremex.Data.Common.SqlComponent)
                    {
                        base.AddComponent(component);
                    }
                    else
                    {
                        ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.OleDb.Columns.OleDbSelectColumn), typeof(OleDbValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
                    }
                }
            }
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
            /// Turns an operand into a child component and sets OleDbType as it goes. A Column must
            /// resolve to a select column of a table in this query; a plain value gets the default
            /// OleDbType for its runtime type; null gets Variant.
            /// </summary>
            private ISqlComponent CreateComponent(object value)
            {
                ISqlComponent retValue = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    // Both a missing table (where the indexer throws) and a missing column (where
                    // the indexer returns null) end up in the catch. Either way the caller gets a
                    // single ArgumentException that names the column.
                    try
                    {
                        selectColumn = this.tables[column.DataSchema].Columns[column];
                        if (selectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            "The value of LeftOperand is a Telremex.Data.OleDb.Columns.OleDbSelectColumn instance, which does not belong to this SqlStatement object: {0}",
                            new object[] { column.Name }), "value");
                    }
                    // The column is wrapped in a select column owned by this condition, so the
                    // schema column held by the query's table collection is not itself given this
                    // condition as its parent.
                    retValue = new LogicalExpressionOleDbSelectColumn(selectColumn, this);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    retValue = new OleDbValueComponent(this.OleDbType, value, this);
                }
                else
                {
                    // This branch cannot be reached through SetLeftOperand, SetMinValue or
                    // SetMaxValue, because they reject null first; it serves only direct calls of
                    // the Create methods.
                    this.OleDbType = OleDbType.Variant;
                    retValue = new OleDbValueComponent(this.OleDbType, value, this);
                }
                return retValue;
            }
        }

        private sealed class LogicalExpressionOleDbSelectColumn : Telremex.Data.OleDb.Columns.OleDbSelectColumn
        {
            internal LogicalExpressionOleDbSelectColumn(OleDbSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }
            internal LogicalExpressionOleDbSelectColumn(Column column, OleDbSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            /// <summary>
            /// Builds the column's SQL for its condition. It registers the text with its container
            /// only when the column has changed, and it reports success whether or not it was
            /// changed, so an unchanged column never stops the build.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool retValue = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, this.SqlPath);
                    }
                    retValue = true;
                    this.Changed = false;
                }
                else
                {
                    retValue = true;
                }
                return retValue;
            }
        }

        /// <summary>Represents a comparison in a OleDb statement.</summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            private OleDbSelectTableCollection tables;

            /// <summary>Gets or sets the OleDbType of this criterion.</summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType { get; protected internal set; }

            /// <summary>Initializes a new instance of the <see cref="ComparisonCondition" /> class.</summary>
            /// <param name="tables">The table collection associated with this criterion.</param>
            /// <param name="container">The Sql container which contains this criterion.</param>
            public ComparisonCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                this.tables = tables;
            }
            /// <summary>Initializes a new instance of the <see cref="ComparisonCondition" /> class.</summary>
            /// <param name="op">A <see cref="ComparisonOperator" /> value indicates how the comparision is constructed.</param>
            /// <param name="tables">The table collection associated with this criterion.</param>
            /// <param name="container">The Sql container which contains this criterion.</param>
            public ComparisonCondition(ComparisonOperator op, OleDbSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                this.tables = tables;
            }

            /// <summary>Gets an instance of OleDbDataFactory.</summary>
            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }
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
                        this.RemoveComponent(this.leftOperandComponent);
                    }
                    this.leftOperandComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftOperandComponent);
                }
            }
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
                        this.RemoveComponent(this.rightOperandComponent);
                    }
                    this.rightOperandComponent = this.CreateRightComponent(value);
                    this.Initialize();
                }
            }
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is Telremex.Data.OleDb.Columns.OleDbSelectColumn
                    || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else
                {
                    if (component is ComparisonOperatorComponent)
                    {
                        base.AddComponent(component);
                    }
                    else
                    {
                        ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.OleDb.Columns.OleDbSelectColumn), typeof(OleDbValueComponent), typeof(ComparisonOperatorComponent) });
                    }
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
            private ISqlComponent CreateComponent(object value)
            {
                ISqlComponent retValue = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    try
                    {
                        selectColumn = this.tables[column.DataSchema].Columns[column];
                        if (selectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            "The value of LeftOperand is a Telremex.Data.OleDb.Columns.OleDbSelectColumn instance, which does not belong to this SqlStatement object: {0}",
                            new object[] { column.Name }), "value");
                    }
                    retValue = new LogicalExpressionOleDbSelectColumn(selectColumn, this);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    retValue = new OleDbValueComponent(this.OleDbType, value, this);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    retValue = new OleDbValueComponent(this.OleDbType, value, this);
                }
                return retValue;
            }
        }
        /// <summary>Represents an in in a OleDb statement.</summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            private OleDbSelectTableCollection tables;

            /// <summary>Gets or sets the OleDbType of this criterion.</summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType { get; protected internal set; }

            /// <summary>Initializes a new instance of the <see cref="InCondition" /> class.</summary>
            /// <param name="tables">The table collection associated with this criterion.</param>
            /// <param name="container">The Sql container which contains this criterion.</param>
            public InCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            /// <summary>Gets an instance of OleDbDataFactory.</summary>
            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }
            protected override void SetLeftOperand(object value)
            {
                if (this.LeftOperand != value)
                {
                    // Captures the Changed state from before the base assignment. The event is
                    // broadcast only when the condition was already changed before and is still
                    // changed afterwards.
                    bool changed = this.Changed;
                    SqlComponentChangedEventArgs e = new SqlComponentChangedEventArgs(this);
                    e.OldValue = this.LeftOperand;
                    e.OldChildComponent = this.leftComponent;
                    base.SetLeftOperand(value);
                    // The container is cast to IBroadcastSqlContainerChanged without a check; a
                    // container that does not implement that interface causes an
                    // InvalidCastException here.
                    if (changed && this.Changed)
                    {
                        e.NewValue = value;
                        e.NewChildComponent = this.leftComponent;
                        ((IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, e);
                    }
                }
            }

            protected override void AddComponent(ISqlComponent component)
            {
                if (component is Telremex.Data.OleDb.Columns.OleDbSelectColumn
                    || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else
                {
                    // Besides plain SQL components, the right operand collection itself is
                    // accepted as a child, so that the list of values can be attached.
                    if (component is Telremex.Data.Common.SqlComponent
                        || component is Telremex.Data.Common.SqlContainer)
                    {
                        base.AddComponent(component);
                    }
                    else
                    {
                        ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.OleDb.Columns.OleDbSelectColumn), typeof(OleDbValueComponent), typeof(Telremex.Data.Common.SqlComponent), typeof(Telremex.Data.Common.SqlContainer) });
                    }
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(this, value);
            }
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(container, value);
            }
            /// <summary>
            /// Takes its container as a parameter, unlike the other conditions. Right values are
            /// created under the operand collection, while the left operand is created under this
            /// condition.
            /// </summary>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                ISqlComponent retValue = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    try
                    {
                        selectColumn = this.tables[column.DataSchema].Columns[column];
                        if (selectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            "The value of LeftOperand is a Telremex.Data.OleDb.Columns.OleDbSelectColumn instance, which does not belong to this SqlStatement object: {0}",
                            new object[] { column.Name }), "value");
                    }
                    // OleDbType is set again for every value, so after a list of mixed types it
                    // holds the type of whichever value was created last.
                    retValue = new LogicalExpressionOleDbSelectColumn(selectColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    retValue = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    retValue = new OleDbValueComponent(this.OleDbType, value, container);
                }
                return retValue;
            }
        }
        /// <summary>Represents a like in a OleDb statement.</summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            private OleDbSelectTableCollection tables;

            /// <summary>Gets or sets the OleDbType of this criterion.</summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType { get; protected internal set; }

            /// <summary>Initializes a new instance of the <see cref="LikeCondition" /> class.</summary>
            /// <param name="tables">The table collection associated with this criterion.</param>
            /// <param name="container">The Sql container which contains this criterion.</param>
            public LikeCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.tables = tables;
            }

            /// <summary>Gets an instance of OleDbDataFactory.</summary>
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
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }
            protected override void SetRightOperand(object value)
            {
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
                    this.ArrangeRightComponent();
                }
            }
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is Telremex.Data.OleDb.Columns.OleDbSelectColumn
                    || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else
                {
                    if (component is Telremex.Data.Common.SqlComponent)
                    {
                        base.AddComponent(component);
                    }
                    else
                    {
                        ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.OleDb.Columns.OleDbSelectColumn), typeof(OleDbValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
                    }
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
            private ISqlComponent CreateComponent(object value)
            {
                ISqlComponent retValue = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    try
                    {
                        selectColumn = this.tables[column.DataSchema].Columns[column];
                        if (selectColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            "The value of LeftOperand is a Telremex.Data.OleDb.Columns.OleDbSelectColumn instance, which does not belong to this SqlStatement object: {0}",
                            new object[] { column.Name }), "value");
                    }
                    retValue = new LogicalExpressionOleDbSelectColumn(selectColumn, this);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    retValue = new OleDbValueComponent(this.OleDbType, value, this);
                }
                else
                {
                    this.OleDbType = OleDbType.Variant;
                    retValue = new OleDbValueComponent(this.OleDbType, value, this);
                }
                return retValue;
            }
        }
    }
}
