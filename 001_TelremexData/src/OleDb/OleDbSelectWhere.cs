using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using Telremex.Collections;
using Telremex.Data.Common;

namespace Telremex.Data.OleDb {
    /// <summary>
    /// Provides support to build the OLE DB WHERE clause in <see cref="OleDbSelectSqlStatement"/>.
    /// </summary>
    public sealed class OleDbSelectWhere : Where {
        /// <summary>
        /// This is the table collection that column operands must belong to. Its removals prune the
        /// conditions that use those tables' columns.
        /// </summary>
        private OleDbSelectTableCollection m_Tables;
        
        /// <summary>
        /// Initializes a new instance of the OleDbSelectWhere class.
        /// </summary>
        /// <param name="tables">The collection of <see cref="OleDbSelectTable"/>.</param>
        /// <param name="container">The SQL container that want to contain this object.</param>
        public OleDbSelectWhere(OleDbSelectTableCollection tables, ISqlContainer container) : base(container) {
            // Attaching the collection also subscribes to its changes and marks the clause as
            // changed.
            SetTables(tables);
        }

        /// <summary>
        /// Open a curve bracket to surround next SQL components.
        /// </summary>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere OpenCurveBracket() {
            base.OpenCurveBracket();
            return this;
        }

        /// <summary>
        /// Close a curve bracket to surround previous SQL components.
        /// </summary>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere CloseCurveBracket() {
            base.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// Adds an AND SQL component into the container.
        /// </summary>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere And() {
            base.And();
            return this;
        }

        /// <summary>
        /// Adds an OR SQL component into the container.
        /// </summary>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Or() {
            base.Or();
            return this;
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue) {
            // The condition is created with this clause as its container, and no separate add
            // follows here. OleDbType is set before the operands so that the conversion of each
            // operand, which replaces the type, runs afterwards.
            BetweenCondition cond = new BetweenCondition(m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <param name="cond">The created <see cref="BetweenCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond) {
            // Same steps as the overload above. The condition is also handed back through cond so
            // the caller can adjust it later.
            cond = new BetweenCondition(m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;

            return this;
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Between(Column column, object minValue, object maxValue) {
            // The column serves both as the source of the type and as the left operand. It must
            // belong to a table in the collection, or operand conversion throws ArgumentException.
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <param name="cond">The created <see cref="BetweenCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Between(Column column, object minValue, object maxValue, out BetweenCondition cond) {
            return Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere Between(DbType dbType, object leftValue, object minValue, object maxValue) {
            // The DbType is mapped to its default OleDbType before the condition is built.
            return Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Adds a <see cref="BetweenCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <param name="cond">The created <see cref="BetweenCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond) {
            return Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Compare(OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue) {
            // The operator is fixed at construction. The type is set before both operands are
            // converted.
            ComparisonCondition cond = new ComparisonCondition(op, m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <param name="cond">The created <see cref="ComparisonCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Compare(OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond) {
            // Same as the overload above, with the created condition returned through cond.
            cond = new ComparisonCondition(op, m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="value">The right operand of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Compare(Column column, CompareOperator op, object value) {
            // The column's DbType determines the initial type, and the column becomes the left
            // operand.
            return Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="value">The right operand of the condition.</param>
        /// <param name="cond">The created <see cref="ComparisonCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Compare(Column column, CompareOperator op, object value, out ComparisonCondition cond) {
            return Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue) {
            // The DbType is mapped to its default OleDbType first.
            return Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// Adds a <see cref="ComparisonCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <param name="cond">The created <see cref="ComparisonCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond) {
            return Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
        }

        /// <summary>
        /// Adds a <see cref="InCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere In(OleDbType oleDbType, object leftValue, params object[] rightValues) {
            // The right values are added in the order given. An empty params array adds no right
            // operands.
            InCondition cond = new InCondition(m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            // Each right value may be a column, a sub-query, a literal or null. Each one goes
            // through operand conversion and replaces the condition's type.
            cond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// Adds a <see cref="InCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <param name="cond">The created <see cref="InCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere In(out InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues) {
            // Same as the overload above, with cond returned. The out parameter comes first here
            // because params must be the last parameter.
            cond = new InCondition(m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);

            return this;
        }

        /// <summary>
        /// Adds a <see cref="InCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere In(Column column, params object[] rightValues) {
            // The column is passed as the left operand, with its DbType as the initial type.
            return In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Adds a <see cref="InCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <param name="cond">The created <see cref="InCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere In(out InCondition cond, Column column, params object[] rightValues) {
            return In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// Adds a <see cref="InCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere In(DbType dbType, object leftValue, params object[] rightValues) {
            // The DbType is mapped to its default OleDbType before delegating.
            return In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Adds a <see cref="InCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <param name="cond">The created <see cref="InCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues) {
            return In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Like(OleDbType oleDbType, object leftValue, object rightValue) {
            // The pattern is kept as the right operand. It may be a literal, a column, a sub-query
            // or null.
            LikeCondition cond = new LikeCondition(m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> into the container.
        /// </summary>
        /// <param name="oleDbType">The <see cref="OleDbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <param name="cond">The created <see cref="LikeCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Like(OleDbType oleDbType, object leftValue, object rightValue, out LikeCondition cond) {
            // Same as the overload above, with the created condition returned through cond.
            cond = new LikeCondition(m_Tables, this);

            cond.OleDbType = oleDbType;

            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;

            return this;
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="value">The right operand of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Like(Column column, object value) {
            // The column's DbType determines the initial type, and the column is the left operand.
            return Like(column.DbType, column, value);
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> into the container.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="value">The right operand of the condition.</param>
        /// <param name="cond">The created <see cref="LikeCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        public OleDbSelectWhere Like(Column column, object value, out LikeCondition cond) {
            return Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere Like(DbType dbType, object leftValue, object rightValue) {
            // The DbType is mapped to its default OleDbType before delegating.
            return Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Adds a <see cref="LikeCondition"/> into the container.
        /// </summary>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <param name="cond">The created <see cref="LikeCondition"/>.</param>
        /// <returns>The <see cref="OleDbSelectWhere"/> object after this function is executed.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OleDbSelectWhere Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond) {
            return Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
        }

        /// <summary>
        /// Gets the <see cref="OleDbDataFactory"/>.
        /// </summary>
        /// <returns>The <see cref="OleDbDataFactory"/> instance.</returns>
        protected override DataFactory GetDataFactory() {
            // Every part of this clause builds through the OLE DB factory.
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// Set the collection of <see cref="OleDbSelectTable"/>.
        /// </summary>
        /// <param name="tables">The collection wanted to be setted.</param>
        private void SetTables(OleDbSelectTableCollection tables) {
            // Passing the same collection again does nothing, so the handler is never attached
            // twice.
            if (m_Tables != tables) {
                if (m_Tables != null) {
                    // Clear runs only when an earlier collection was attached. On first use
                    // m_Tables is still null, so the constructor never clears anything. Clearing
                    // before the swap drops conditions whose columns were resolved against the old
                    // tables.
                    Clear();
                    // The handler is detached from the old collection so that removals there no
                    // longer prune this clause.
                    m_Tables.Changed -= new NotifyCollectionChangedEventHandler(Tables_Changed);
                }
                m_Tables = tables;
                // The collection must not be null, because the handler is attached to it without a
                // check. From here on, removing a table from it prunes conditions that use that
                // table's columns.
                m_Tables.Changed += new NotifyCollectionChangedEventHandler(Tables_Changed);
                // The clause is marked changed so its SQL is rebuilt against the new tables.
                Changed = true;
            }
        }

        /// <summary>
        /// Handles the Changed event of the Tables collection.
        /// </summary>
        /// <param name="sender">The object that is sending this event.</param>
        /// <param name="e">Additional event data.</param>
        private void Tables_Changed(Object sender, NotifyCollectionChangedEventArgs e) {
            // Only removals are handled. Additions, replacements and resets leave existing
            // conditions untouched.
            if (e.Action == NotifyCollectionChangedAction.Remove) {
                List<Column> columns = new List<Column>();
                List<ISqlComponent> componentsNeedRemoved = new List<ISqlComponent>();

                // OldItems holds key/table-item pairs, so each pair's Value gives the removed
                // table. The schema columns of every removed table are gathered first, so a single
                // pass over the conditions is enough.
                foreach (KeyValuePair<Object, OleDbSelectTableCollection.TableItem> pair in e.OldItems) {
                    foreach (Column item in pair.Value.Table.Columns.Schema) {
                        columns.Add(item);
                    }
                }

                // When the removed tables have no schema columns, nothing can refer to them and
                // the scan is skipped.
                if (columns.Count > 0) {
                    // Only conditions are inspected. Brackets, AND and OR stay even when the
                    // condition next to them is removed.
                    foreach (ISqlComponent component in this.Components.Keys) {
                        if (component is ICondition) {
                            ICondition cond = component as ICondition;
                            foreach (Object obj in cond.Operands) {
                                if (obj is Column) {
                                    Column col = obj as Column;
                                    // The match is on the schema column behind the operand, not
                                    // the operand object itself. Operands of type Column that wrap
                                    // a removed table's column therefore mark the whole condition.
                                    if (columns.Contains(col.SchemaColumn)) {
                                        componentsNeedRemoved.Add(component);
                                    }
                                }
                            }
                        }
                    }
                    // Removal happens after the scan, because the component collection is being
                    // enumerated above and cannot change during that loop.
                    foreach (ISqlComponent item in componentsNeedRemoved) {
                        RemoveComponent(item);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a <see cref="BetweenCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <returns>The created <see cref="BetweenCondition"/>.</returns>
        protected override Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue) {
            // The column supplies both its DbType and the left operand.
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Creates a <see cref="BetweenCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="minValue">The minimum value of the condition.</param>
        /// <param name="maxValue">The maximum value of the condition.</param>
        /// <returns>The created <see cref="BetweenCondition"/>.</returns>
        protected override Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue) {
            // This override is called by the base class. It goes through the public Between so the
            // condition is built and tied to this clause in the same way, then hands the condition
            // back.
            BetweenCondition cond = null;
            Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
            return cond;
        }

        /// <summary>
        /// Creates a <see cref="ComparisonCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="value">The right operand of the condition.</param>
        /// <returns>The created <see cref="ComparisonCondition"/>.</returns>
        protected override Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value) {
            // The column supplies both its DbType and the left operand.
            return CreateCompare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Creates a <see cref="ComparisonCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="op">The comparison operator of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <returns>The created <see cref="ComparisonCondition"/>.</returns>
        protected override Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue) {
            // Built through the public Compare so construction matches the fluent path. The
            // created condition is returned to the base class.
            ComparisonCondition cond = null;
            Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
            return cond;
        }

        /// <summary>
        /// Creates a <see cref="InCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <returns>The created <see cref="InCondition"/>.</returns>
        protected override Common.InCondition CreateIn(Column column, params object[] rightValues) {
            // The column supplies both its DbType and the left operand.
            return CreateIn(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Creates a <see cref="InCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValues">The collection of right operands of the condition.</param>
        /// <returns>The created <see cref="InCondition"/>.</returns>
        protected override Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues) {
            // Built through the public In overload with out, so the right values are added in the
            // same way.
            InCondition cond = null;
            In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
            return cond;
        }

        /// <summary>
        /// Creates a <see cref="LikeCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="column">The <see cref="Column"/> of the left operand of the condition.</param>
        /// <param name="value">The right operand of the condition.</param>
        /// <returns>The created <see cref="LikeCondition"/>.</returns>
        protected override Common.LikeCondition CreateLike(Column column, object value) {
            // The column supplies both its DbType and the left operand.
            return CreateLike(column.DbType, column, value);
        }

        /// <summary>
        /// Creates a <see cref="LikeCondition"/>.
        /// </summary>
        /// <remarks>Abstract function.</remarks>
        /// <param name="dbType">The <see cref="DbType"/> of operands of the condition.</param>
        /// <param name="leftValue">The left operand of the condition.</param>
        /// <param name="rightValue">The right operand of the condition.</param>
        /// <returns>The created <see cref="LikeCondition"/>.</returns>
        protected override Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue) {
            // Built through the public Like so construction matches the fluent path. The created
            // condition is returned to the base class.
            LikeCondition cond = null;
            Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
            return cond;
        }

        #region Class InCondition
        /// <summary>
        /// Represents the condition of "in".
        /// </summary>
        public sealed class InCondition : Common.InCondition {
            private OleDbSelectTableCollection m_Tables;
            private OleDbType m_OleDbType;

            /// <summary>
            /// Gets or sets the <see cref="OleDbType"/>.
            /// </summary>
            public OleDbType OleDbType {
                get {
                    return m_OleDbType;
                }
                set {
                    m_OleDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the OleDbSelectWhere.InCondition class.
            /// </summary>
            /// <param name="tables">The collection of OleDbSelectTable.</param>
            /// <param name="container">The SQL container that want to contain this object.</param>
            public InCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(container) {
                // The table collection is kept to resolve column operands into select columns.
                m_Tables = tables;
            }

            /// <summary>
            /// Gets the <see cref="OleDbDataFactory"/>.
            /// </summary>
            /// <returns>The <see cref="OleDbDataFactory"/> instance.</returns>
            protected override DataFactory GetDataFactory() {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Create the left operand of the condition.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the left operand component.</param>
            /// <param name="value">The value of left operand.</param>
            /// <returns>The left operand component.</returns>
            protected override Telremex.Data.Common.ISqlComponent CreateLeftComponent(ISqlContainer container, Object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Create the right operand of the condition.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the right operand component.</param>
            /// <param name="value">The value of right operand.</param>
            /// <returns>The right operand component.</returns>
            protected override Telremex.Data.Common.ISqlComponent CreateRightComponent(ISqlContainer container, Object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Gets the component of object.
            /// </summary>
            /// <param name="value">The operand wanted to gets component.</param>
            /// <param name="container">The SQL container that want to contain the component.</param>
            /// <returns>The component of the operand.</returns>
            private ISqlComponent GetOperandComponent(object value, ISqlContainer container) {
                // This operand conversion is the same in all four condition classes. Changes to
                // one should be made in all of them.
                ISqlComponent comp = null;
                if (value is Column) {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    try {
                        // A column operand must belong to a table already in the select's table
                        // collection. A missing table key, a failed column lookup or a null result
                        // all end up as the same ArgumentException.
                        selectColumn = m_Tables[column.DataSchema].Columns[column];
                        if (selectColumn == null) {
                            // A null lookup is turned into an exception here so the catch below
                            // reports it the same way as a failed lookup.
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException(Resources.ExceptionMessages.ARGUMENT_ARGUMENT_IS_INCORRECT);
                    }
                    comp = new OleDbSelectWhere.OleDbSelectColumnComponent(selectColumn, container);
                    // Every converted operand overwrites OleDbType. The type left on the condition
                    // is therefore the one from the last operand converted, not the one the caller
                    // passed in. For example, a column of DbType Int32 compared with a string
                    // literal ends with the type mapped from System.String, if the right operand
                    // is converted last.
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value is OleDbSelectFrom) {
                    // A sub-query is used as the component itself rather than being wrapped. It is
                    // added to the container directly, and its type is Variant because no single
                    // value type applies.
                    comp = value as OleDbSelectFrom;
                    container.Add(comp);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (value != null) {
                    // A literal value gets the default OleDbType for its runtime .NET type.
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else {
                    // A null operand cannot give a runtime type, so it is stored as a Variant
                    // value.
                    this.OleDbType = OleDbType.Variant;
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }

                return comp;
            }
        }
        #endregion

        #region Class LikeCondition
        /// <summary>
        /// Represents the condition of "like".
        /// </summary>
        public sealed class LikeCondition : Common.LikeCondition {
            private OleDbSelectTableCollection m_Tables;
            private OleDbType m_OleDbType;

            /// <summary>
            /// Gets or sets the <see cref="OleDbType"/>.
            /// </summary>
            public OleDbType OleDbType {
                get {
                    return m_OleDbType;
                }
                set {
                    m_OleDbType = value;
                }
            }
            
            /// <summary>
            /// Initializes a new instance of the OleDbSelectWhere.LikeCondition class.
            /// </summary>
            /// <param name="tables">The collection of OleDbSelectTable.</param>
            /// <param name="container">The SQL container that want to contain this object.</param>
            public LikeCondition(OleDbSelectTableCollection tables, ISqlContainer container) : base(container) {
                // The table collection is kept to resolve column operands into select columns.
                m_Tables = tables;
            }

            /// <summary>
            /// Gets the <see cref="OleDbDataFactory"/>.
            /// </summary>
            /// <returns>The <see cref="OleDbDataFactory"/> instance.</returns>
            protected override DataFactory GetDataFactory() {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Create the left operand of the condition.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the left operand component.</param>
            /// <param name="value">The value of left operand.</param>
            /// <returns>The left operand component.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Create the right operand of the condition.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the right operand component.</param>
            /// <param name="value">The value of right operand.</param>
            /// <returns>The right operand component.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Gets the component of object.
            /// </summary>
            /// <param name="value">The operand wanted to gets component.</param>
            /// <param name="container">The SQL container that want to contain the component.</param>
            /// <returns>The component of the operand.</returns>
            private ISqlComponent GetOperandComponent(object value, ISqlContainer container) {
                // Same conversion as in InCondition. A column must be in a table of the
                // collection, or an ArgumentException follows. Each call overwrites OleDbType,
                // sub-queries become Variant and are added to the container, and null becomes a
                // Variant value.
                ISqlComponent comp = null;
                if (value is Column) {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    try {
                        selectColumn = m_Tables[column.DataSchema].Columns[column];
                        if (selectColumn == null) {
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException(Resources.ExceptionMessages.ARGUMENT_ARGUMENT_IS_INCORRECT);
                    }
                    comp = new OleDbSelectWhere.OleDbSelectColumnComponent(selectColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value is OleDbSelectFrom) {
                    comp = value as OleDbSelectFrom;
                    container.Add(comp);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (value != null) {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else {
                    this.OleDbType = OleDbType.Variant;
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }

                return comp;
            }
        }
        #endregion

        #region Class ComparisonCondition
        /// <summary>
        /// Represents the comparison condition.
        /// </summary>
        public sealed class ComparisonCondition : Common.ComparisonCondition {
            private OleDbSelectTableCollection m_Tables;
            private OleDbType m_OleDbType;

            /// <summary>
            /// Gets or sets the <see cref="OleDbType"/>.
            /// </summary>
            public OleDbType OleDbType {
                get {
                    return m_OleDbType;
                }
                set {
                    m_OleDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the OleDbSelectWhere.ComparisonCondition class.
            /// </summary>
            /// <param name="tables">The collection of OleDbSelectTable.</param>
            /// <param name="container">The SQL container that want to contain this object.</param>
            public ComparisonCondition(OleDbSelectTableCollection tables, ISqlContainer container) : this(CompareOperator.Equal, tables, container) {
            }

            /// <summary>
            /// Initializes a new instance of the OleDbSelectWhere.ComparisonCondition class.
            /// </summary>
            /// <param name="op">The comparison operator.</param>
            /// <param name="tables">The collection of OleDbSelectTable.</param>
            /// <param name="container">The SQL container that want to contain this object.</param>
            public ComparisonCondition(CompareOperator op, OleDbSelectTableCollection tables, ISqlContainer container) : base(op, container) {
                // The table collection is kept to resolve column operands into select columns. The
                // operator goes to the base class.
                m_Tables = tables;
            }

            /// <summary>
            /// Gets the <see cref="OleDbDataFactory"/>.
            /// </summary>
            /// <returns>The <see cref="OleDbDataFactory"/> instance.</returns>
            protected override DataFactory GetDataFactory() {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Create the left operand of the condition.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the left operand component.</param>
            /// <param name="value">The value of left operand.</param>
            /// <returns>The left operand component.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, Object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Create the right operand of the condition.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the right operand component.</param>
            /// <param name="value">The value of right operand.</param>
            /// <returns>The right operand component.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, Object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Gets the component of object.
            /// </summary>
            /// <param name="value">The operand wanted to gets component.</param>
            /// <param name="container">The SQL container that want to contain the component.</param>
            /// <returns>The component of the operand.</returns>
            private ISqlComponent GetOperandComponent(object value, ISqlContainer container) {
                // Same conversion as in the other condition classes. A column must resolve through
                // the table collection, each call replaces OleDbType, and sub-queries and null map
                // to Variant.
                ISqlComponent comp = null;
                if (value is Column) {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    try {
                        selectColumn = m_Tables[column.DataSchema].Columns[column];
                        if (selectColumn == null) {
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException(Resources.ExceptionMessages.ARGUMENT_ARGUMENT_IS_INCORRECT);
                    }
                    comp = new OleDbSelectWhere.OleDbSelectColumnComponent(selectColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value is OleDbSelectFrom) {
                    comp = value as OleDbSelectFrom;
                    container.Add(comp);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (value != null) {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else {
                    this.OleDbType = OleDbType.Variant;
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }

                return comp;
            }
        }
        #endregion

        #region Class BetweenCondition
        /// <summary>
        /// Represents the condition of "Between".
        /// </summary>
        public sealed class BetweenCondition : Common.BetweenCondition {
            private OleDbSelectTableCollection m_Tables;
            private OleDbType m_OleDbType;

            /// <summary>
            /// Gets or sets the <see cref="OleDbType"/>.
            /// </summary>
            public OleDbType OleDbType {
                get {
                    return m_OleDbType;
                }
                set {
                    m_OleDbType = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the OleDbSelectWhere.BetweenCondition class.
            /// </summary>
            /// <param name="tables">The collection of OleDbSelectTable.</param>
            /// <param name="container">The SQL container that want to contain this object.</param>
            public BetweenCondition(OleDbSelectTableCollection tables, ISqlContainer container) : base(container) {
                // The table collection is kept to resolve column operands into select columns.
                m_Tables = tables;
            }

            /// <summary>
            /// Gets the <see cref="OleDbDataFactory"/>.
            /// </summary>
            /// <returns>The <see cref="OleDbDataFactory"/> instance.</returns>
            protected override DataFactory GetDataFactory() {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Create the left operand of the condition.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the left operand component.</param>
            /// <param name="value">The value of left operand.</param>
            /// <returns>The left operand component.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Create the minimum component.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the minimum operand component.</param>
            /// <param name="value">The value of minimum operand.</param>
            /// <returns>The minimum operand component.</returns>
            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Create the maximum component.
            /// </summary>
            /// <param name="container">The SQL container that want to contain the maximum operand component.</param>
            /// <param name="value">The value of maximum operand.</param>
            /// <returns>The maximum operand component.</returns>
            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value) {
                return GetOperandComponent(value, container);
            }

            /// <summary>
            /// Gets the component of object.
            /// </summary>
            /// <param name="value">The operand wanted to gets component.</param>
            /// <param name="container">The SQL container that want to contain the component.</param>
            /// <returns>The component of the operand.</returns>
            private ISqlComponent GetOperandComponent(object value, ISqlContainer container) {
                // Same conversion as in the other condition classes. The left, minimum and maximum
                // operands all pass through here, so the type of whichever is converted last stays
                // on the condition.
                ISqlComponent comp = null;
                if (value is Column) {
                    Column column = value as Column;
                    OleDbSelectColumn selectColumn = null;
                    try {
                        selectColumn = m_Tables[column.DataSchema].Columns[column];
                        if (selectColumn == null) {
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException(Resources.ExceptionMessages.ARGUMENT_ARGUMENT_IS_INCORRECT);
                    }
                    comp = new OleDbSelectWhere.OleDbSelectColumnComponent(selectColumn, container);
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value is OleDbSelectFrom) {
                    comp = value as OleDbSelectFrom;
                    container.Add(comp);
                    this.OleDbType = OleDbType.Variant;
                }
                else if (value != null) {
                    this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else {
                    this.OleDbType = OleDbType.Variant;
                    comp = new OleDbValueComponent(this.OleDbType, value, container);
                }

                return comp;
            }
        }
        #endregion

        #region Class OleDbSelectColumnComponent
        /// <summary>
        /// Column reference used as an operand inside a WHERE condition. It differs from a plain
        /// select column only in registering its SQL under the WHERE expression.
        /// </summary>
        private sealed class OleDbSelectColumnComponent : OleDbSelectColumn {
            /// <summary>
            /// Initializes a new instance of the OleDbSelectWhere.OleDbSelectColumnComponent class.
            /// </summary>
            /// <param name="column">The <see cref="OleDbSelectColumn"/>.</param>
            /// <param name="container">The SQL container that want to contain this object.</param>
            public OleDbSelectColumnComponent(OleDbSelectColumn column, ISqlContainer container)
                : base(column, container) {
            }

            /// <summary>
            /// Initializes a new instance of the OleDbSelectWhere.OleDbSelectColumnComponent class.
            /// </summary>
            /// <param name="column">The <see cref="Column"/>.</param>
            /// <param name="table">The <see cref="OleDbSelectTable"/>.</param>
            /// <param name="container">The SQL container that want to contain this object.</param>
            public OleDbSelectColumnComponent(Column column, OleDbSelectTable table, ISqlContainer container)
                : base(column, table, container) {
            }

            /// <summary>
            /// Regenerate the SQL component.
            /// </summary>
            /// <returns>Is the SQL component regenerated or not.</returns>
            protected override bool ComponentSqlBuilder() {
                bool isSuccessful = false;
                // SQL is registered with the container only when the column has changed since the
                // last build. Otherwise the earlier registration stands.
                if (Changed) {
                    ISqlContainer container = GetSqlContainer();

                    if (container != null) {
                        // The column is registered under the WHERE expression. Without a container
                        // it is not registered, but it is still marked as built.
                        container.RegisterSql(this, SqlExpressions.SelectWhere);
                    }

                    // Both branches report success. The result never signals a failure to the
                    // caller.
                    isSuccessful = true;
                    // Changed is reset after registering, so the next build skips the registration
                    // unless the column changes again.
                    Changed = false;
                }
                else {
                    isSuccessful = true;
                }
                return isSuccessful;
            }
        }
        #endregion
    }
}
