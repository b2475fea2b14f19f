/*
 * Builds the WHERE block of an Oracle DELETE statement and binds every column operand to one
 * OracleDeleteTable. OracleDeleteWhere keeps the table and passes it on to its
 * DeleteComplexCondition. That class's Between, Compare, In and Like methods create the nested
 * condition classes with the same table and return the complex condition itself for chaining. Each
 * nested condition turns operands into components: a Column is looked up in the table's Columns
 * and wrapped in an OracleDeleteColumnComponent, and any other value becomes an
 * OracleValueComponent typed through OracleTypeMapper. AddComponent fills the operand slots in a
 * fixed order and rejects foreign component types. Replacing the table clears conditions already
 * built against the previous one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.DataAccess.Client;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Conditions
{
    /// <summary>
    /// 提供构建 Sql 的 Where 块的方法。此类的默认实现是和 Oracle 的 Sql 的格式兼容的。
    /// </summary>
    public sealed class OracleDeleteWhere : OracleWhere
    {
        /// <summary>
        /// Table that Column operands are resolved against; the Table property keeps it in step
        /// with the complex condition.
        /// </summary>
        private OracleDeleteTable table = null;

        /// <summary>
        /// Assigning the instance already held does nothing. A different instance is stored and
        /// also pushed to the complex condition when one exists, and that complex condition then
        /// clears what it built if it already had a table.
        /// </summary>
        internal OracleDeleteTable Table
        {
            get
            {
                return table;
            }
            set
            {
                if (table != value)
                {
                    table = value;
                    if (this.ComplexCondition != null)
                    {
                        ComplexCondition.Table = value;
                    }
                }
            }
        }

        /// <summary>
        /// Typed view of the inherited complexCondition field. It is null when the field is null or
        /// holds another type, which is why the Table setter checks it before passing the table on.
        /// </summary>
        private DeleteComplexCondition ComplexCondition
        {
            get { return this.complexCondition as DeleteComplexCondition; }
        }

        public OracleDeleteWhere(OracleDeleteTable table, ISqlContainer container)
            : base(container)
        {
            // Assigning through the property rather than the field means a complex condition that
            // already exists at this point receives the table as well.
            this.Table = table;
        }

        protected override void CreateComplexCondition()
        {
            // The new instance is not kept in a local or field here. It gets the current table
            // field and this block as its container, and ComplexCondition only reads the inherited
            // complexCondition field.
            new DeleteComplexCondition(this.table, this);
        }

        /// <summary>
        /// BETWEEN test with three operand slots, Left, Min and Max, each holding either a column
        /// of the delete table or a typed value.
        /// </summary>
        public sealed class BetweenCondition : OracleWhere.BetweenCondition
        {
            /// <summary>
            /// Table used by CreateExpressionComponent to resolve Column operands; it is fixed at
            /// construction.
            /// </summary>
            private OracleDeleteTable table = null;

            public BetweenCondition(OracleDeleteTable table, ISqlContainer container)
                : base(container)
            {
                this.table = table;
            }

            /// <summary>
            /// Column and value components go into operand slots, and any other SqlComponent goes
            /// to the base class. Anything else is reported as an invalid type naming the three
            /// accepted types.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is OracleDeleteColumn || component is OracleValueComponent)
                {
                    if (component == this.LeftComponent)
                    {
                        // A component that is already the left operand is only registered when it
                        // is not yet sited in this condition. If it is already sited here, nothing
                        // happens and the call falls through without an error.
                        if (this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }
                    }
                    else if (component == this.MinComponent)
                    {
                        if (this.MinComponent.Site == null || this.MinComponent.Site.Container != this)
                        {
                            base.AddMinComponent();
                            return;
                        }
                    }
                    else if (component == this.MaxComponent)
                    {
                        if (this.MaxComponent.Site == null || this.MaxComponent.Site.Container != this)
                        {
                            base.AddMaxComponent();
                            return;
                        }
                    }
                    else
                    {
                        // A component that is in no slot fills the first empty one in the order
                        // Left, Min, Max. Adding three fresh value components to an empty
                        // condition makes them left, min and max in turn.
                        if (this.LeftComponent == null)
                        {
                            this.LeftComponent = component;
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }
                        if (this.MinComponent == null)
                        {
                            this.MinComponent = component;
                            base.AddMinComponent();
                            return;
                        }
                        if (this.MaxComponent == null)
                        {
                            this.MaxComponent = component;
                            base.AddMaxComponent();
                            return;
                        }

                        // All three slots are taken, so a fourth fresh column or value component
                        // is reported as already existing.
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                        return;
                    }
                }
                else
                {
                    // Non-operand parts such as keywords are accepted only as SqlComponent and
                    // passed to the base class unchanged.
                    if (component is SqlComponent)
                    {
                        base.AddComponent(component);
                        return;
                    }

                    ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(OracleDeleteColumn), typeof(OracleValueComponent), typeof(SqlComponent));
                }
            }

            /// <summary>
            /// Turns one operand into a component. A Column is looked up in the table, a non-null
            /// value is typed from its runtime type, and null becomes an Object-typed value. Each
            /// call overwrites OracleDbType, so the operand converted last decides the value left
            /// there.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleDeleteColumn oracleColumn = null;
                    // A null lookup result and any exception from the lookup, including one raised
                    // while the table is null, end in the same column-not-found report carrying
                    // the column's name.
                    try
                    {
                        oracleColumn = this.table.Columns[column];
                        if (oracleColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    // The table's column is wrapped in a new component sited in this condition, so
                    // the table's own column object is never the one placed here. The Oracle type
                    // follows the column's DbType.
                    component = new OracleDeleteColumnComponent(oracleColumn, this);
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value != null)
                {
                    // The runtime type of the value picks the mapper's default Oracle type. That
                    // type is then also used to build the value component.
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                else
                {
                    // A null value carries no type to map, so Object is used.
                    this.OracleDbType = OracleDbType.Object;
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                return component;
            }
        }

        /// <summary>
        /// IN test whose left operand is a column of the delete table or a value. Only the left
        /// operand has a slot here, and the list of right operands is handled by the base class.
        /// </summary>
        public sealed class InCondition : OracleWhere.InCondition
        {
            private OracleDeleteTable table = null;

            public InCondition(OracleDeleteTable table, ISqlContainer container)
                : base(container)
            {
                this.table = table;
            }

            /// <summary>
            /// Once the left slot is filled, another fresh column or value component added directly
            /// to this condition is reported as already existing. SqlComponent and SqlContainer
            /// parts go to the base class.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is OracleDeleteColumn || component is OracleValueComponent)
                {
                    if (component == this.LeftComponent)
                    {
                        if (this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }
                    }
                    else
                    {
                        if (this.LeftComponent == null)
                        {
                            this.LeftComponent = component;
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }

                        ExceptionHelper.ThrowComponentExists("component", component, this);
                        return;
                    }
                }
                else
                {
                    // SqlContainer is accepted here, unlike in the other conditions, so a nested
                    // container of parts can be added to this condition.
                    if (component is SqlComponent || component is SqlContainer)
                    {
                        base.AddComponent(component);
                        return;
                    }

                    ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(OracleDeleteColumn), typeof(OracleValueComponent), typeof(SqlComponent), typeof(SqlContainer));
                }
            }

            /// <summary>
            /// Same conversion as in the other conditions, except that the new component is sited
            /// in the container passed in rather than in this condition. Value components for the
            /// right-hand list can therefore belong to a container other than this one.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleDeleteColumn oracleColumn = null;
                    try
                    {
                        oracleColumn = this.table.Columns[column];
                        if (oracleColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new OracleDeleteColumnComponent(oracleColumn, container);
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleDbType, value, container);
                }
                else
                {
                    this.OracleDbType = OracleDbType.Object;
                    component = new OracleValueComponent(this.OracleDbType, value, container);
                }
                return component;
            }
        }

        /// <summary>
        /// Delete-specific complex condition. Every condition it creates shares its table and uses
        /// it as container, and each fluent method returns this complex condition so that calls can
        /// be chained.
        /// </summary>
        private sealed class DeleteComplexCondition : OracleWhere.ComplexCondition
        {
            private OracleDeleteTable table = null;

            /// <summary>
            /// Hides the base Table with the delete table type. The setter is reached through
            /// OracleDeleteWhere.Table.
            /// </summary>
            internal new OracleDeleteTable Table
            {
                get
                {
                    return table;
                }
                set
                {
                    if (table != value)
                    {
                        // Conditions built so far hold columns resolved against the old table, so
                        // they are cleared before the switch. The first assignment from null skips
                        // the clear because there is nothing to discard.
                        if (table != null)
                        {
                            this.Clear();
                        }
                        table = value;
                        // The replacement is flagged as a change; setting the same table again
                        // leaves Changed untouched.
                        base.Changed = true;
                    }
                }
            }

            /// <summary>
            /// The constructor writes the field directly, so building the condition does not clear
            /// anything and does not set Changed.
            /// </summary>
            public DeleteComplexCondition(OracleDeleteTable table, ISqlContainer container)
                : base(container)
            {
                this.table = table;
            }

            /// <summary>
            /// Creates the condition with this complex condition as its container and returns this,
            /// not the new condition. The out overload below exposes the condition when the caller
            /// needs it.
            /// </summary>
            public override OracleWhere.ComplexCondition Between(OracleDbType oracleDbType, object leftValue, object minValue, object maxValue)
            {
                BetweenCondition condition = new BetweenCondition(this.table, this);
                // CreateExpressionComponent in the nested condition classes assigns OracleDbType
                // from each operand it converts, so this value stands only until such a conversion
                // runs.
                condition.OracleDbType = oracleDbType;
                condition.LeftOperand = leftValue;
                condition.MinValue = minValue;
                condition.MaxValue = maxValue;
                return this;
            }

            public override OracleWhere.ComplexCondition Between(OracleDbType oracleDbType, object leftValue, object minValue, object maxValue, out OracleWhere.BetweenCondition cond)
            {
                cond = new BetweenCondition(this.table, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// The comparison operator goes to the constructor of the condition; the operands are
            /// set afterwards.
            /// </summary>
            public override OracleWhere.ComplexCondition Compare(OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                ComparisonCondition condition = new ComparisonCondition(op, this.table, this);
                condition.OracleDbType = oracleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;
                return this;
            }

            public override OracleWhere.ComplexCondition Compare(OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue, out OracleWhere.ComparisonCondition cond)
            {
                cond = new ComparisonCondition(op, this.table, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// The right values are appended in the order given, after the left operand has been
            /// set.
            /// </summary>
            public override OracleWhere.ComplexCondition In(OracleDbType oracleDbType, object leftValue, params object[] rightValues)
            {
                InCondition condition = new InCondition(this.table, this);
                condition.OracleDbType = oracleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperands.AddRange(rightValues);
                return this;
            }

            public override OracleWhere.ComplexCondition In(out OracleWhere.InCondition cond, OracleDbType oracleDbType, object leftValue, params object[] rightValues)
            {
                cond = new InCondition(this.table, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            public override OracleWhere.ComplexCondition Like(OracleDbType oracleDbType, object leftValue, object rightValue)
            {
                LikeCondition condition = new LikeCondition(this.table, this);
                condition.OracleDbType = oracleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;
                return this;
            }

            public override OracleWhere.ComplexCondition Like(OracleDbType oracleDbType, object leftValue, object rightValue, out OracleWhere.LikeCondition cond)
            {
                cond = new LikeCondition(this.table, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Maps the generic DbType to the mapper's default Oracle type and delegates to the out
            /// overload. The result is returned as the generic BetweenCondition type.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                OracleWhere.BetweenCondition condition = null;
                this.Between(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, minValue, maxValue, out condition);
                return condition;
            }

            /// <summary>
            /// Same mapping and delegation as CreateBetween, this time for a comparison that keeps
            /// the given operator.
            /// </summary>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                OracleWhere.ComparisonCondition condition = null;
                this.Compare(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, op, rightValue, out condition);
                return condition;
            }

            /// <summary>
            /// Same mapping and delegation for IN; the params array is passed on as it is.
            /// </summary>
            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                OracleWhere.InCondition condition = null;
                this.In(out condition, OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValues);
                return condition;
            }

            /// <summary>
            /// Same mapping and delegation for LIKE.
            /// </summary>
            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                OracleWhere.LikeCondition condition = null;
                this.Like(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValue, out condition);
                return condition;
            }
        }

        /// <summary>
        /// LIKE test with a left and a right slot, each holding either a column of the delete table
        /// or a typed value.
        /// </summary>
        public sealed class LikeCondition : OracleWhere.LikeCondition
        {
            private OracleDeleteTable table = null;

            public LikeCondition(OracleDeleteTable table, ISqlContainer container)
                : base(container)
            {
                this.table = table;
            }

            /// <summary>
            /// Slots fill in the order Left, Right, so a third fresh column or value component is
            /// reported as already existing. Other parts are accepted only as SqlComponent.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is OracleDeleteColumn || component is OracleValueComponent)
                {
                    if (component == this.LeftComponent)
                    {
                        // The current left operand is registered only when it is not yet sited in
                        // this condition. Otherwise the call does nothing.
                        if (this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }
                    }
                    else if (component == this.RightComponent)
                    {
                        if (this.RightComponent.Site == null || this.RightComponent.Site.Container != this)
                        {
                            base.AddRightComponent();
                            return;
                        }
                    }
                    else
                    {
                        if (this.LeftComponent == null)
                        {
                            this.LeftComponent = component;
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }
                        if (this.RightComponent == null)
                        {
                            this.RightComponent = component;
                            base.AddRightComponent();
                            return;
                        }

                        ExceptionHelper.ThrowComponentExists("component", component, this);
                        return;
                    }
                }
                else
                {
                    if (component is SqlComponent)
                    {
                        base.AddComponent(component);
                        return;
                    }

                    ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(OracleDeleteColumn), typeof(OracleValueComponent), typeof(SqlComponent));
                }
            }

            /// <summary>
            /// The Column lookup, the not-found report and the Oracle type rule match the other
            /// conditions. The component is sited in this condition.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleDeleteColumn oracleColumn = null;
                    try
                    {
                        oracleColumn = this.table.Columns[column];
                        if (oracleColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new OracleDeleteColumnComponent(oracleColumn, this);
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                else
                {
                    this.OracleDbType = OracleDbType.Object;
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                return component;
            }
        }

        /// <summary>
        /// Comparison test with a left and a right slot and an operator component; the operator
        /// itself is supplied to the base class.
        /// </summary>
        public sealed class ComparisonCondition : OracleWhere.ComparisonCondition
        {
            private OracleDeleteTable table = null;

            /// <summary>
            /// Without an explicit operator, the comparison is built as Equal.
            /// </summary>
            public ComparisonCondition(OracleDeleteTable table, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                this.table = table;
            }

            public ComparisonCondition(ComparisonOperator op, OracleDeleteTable table, ISqlContainer container)
                : base(op, container)
            {
                this.table = table;
            }

            /// <summary>
            /// Slots fill in the order Left, Right. The only non-operand part accepted is a
            /// ComparisonOperatorComponent, unlike the plain SqlComponent accepted by the other
            /// conditions.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is OracleDeleteColumn || component is OracleValueComponent)
                {
                    if (component == this.LeftComponent)
                    {
                        if (this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }
                    }
                    else if (component == this.RightComponent)
                    {
                        // The current right operand is registered only when it is not yet sited in
                        // this condition. Otherwise the call does nothing.
                        if (this.RightComponent.Site == null || this.RightComponent.Site.Container != this)
                        {
                            base.AddRightComponent();
                            return;
                        }
                    }
                    else
                    {
                        if (this.LeftComponent == null)
                        {
                            this.LeftComponent = component;
                            base.AddLeftComponent(this.LeftComponent);
                            return;
                        }
                        if (this.RightComponent == null)
                        {
                            this.RightComponent = component;
                            base.AddRightComponent();
                            return;
                        }

                        ExceptionHelper.ThrowComponentExists("component", component, this);
                        return;
                    }
                }
                else
                {
                    if (component is ComparisonOperatorComponent)
                    {
                        base.AddComponent(component);
                        return;
                    }

                    ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(OracleDeleteColumn), typeof(OracleValueComponent), typeof(ComparisonOperatorComponent));
                }
            }

            /// <summary>
            /// Same conversion rules as the other conditions. For example, a Column missing from
            /// the table is reported by name, and a null value becomes an Object-typed value
            /// component.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleDeleteColumn oracleColumn = null;
                    try
                    {
                        oracleColumn = this.table.Columns[column];
                        if (oracleColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new OracleDeleteColumnComponent(oracleColumn, this);
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                else
                {
                    this.OracleDbType = OracleDbType.Object;
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                return component;
            }
        }

        /// <summary>
        /// Column component used inside conditions. It derives from OracleDeleteColumn so that it
        /// passes the type test in AddComponent while being a distinct object sited in its own
        /// container.
        /// </summary>
        private sealed class OracleDeleteColumnComponent : OracleDeleteColumn
        {
            /// <summary>
            /// Builds a component from a column already resolved in the delete table, placed in the
            /// given container.
            /// </summary>
            internal OracleDeleteColumnComponent(OracleDeleteColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Builds a component from a generic Column and the table it belongs to, placed in the
            /// given container.
            /// </summary>
            internal OracleDeleteColumnComponent(Column column, OracleDeleteTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }
        }
    }
}
