/*
 * Builds the ON condition of a MySql SELECT join in which operands may be Column objects that have
 * to be resolved against the select's table collection. The join holds a
 * MySqlSelectTableCollection and forwards it to its complex condition. That condition's Between,
 * Compare, In and Like methods create leaf conditions, and each leaf receives the same collection
 * when it is constructed. Each leaf's CreateExpressionComponent turns a Column into a
 * SelectColumnInTable that wraps the MySqlSelectColumn registered for it, and turns any other
 * value into a MySqlValueComponent. The complex condition listens to the collection's
 * FirstDataSchemaChanged event and drops conditions whose Column operands belong to a removed or
 * replaced table. Because leaves capture the collection only once, Tables should be settled before
 * conditions are added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;
using MySql.Data.MySqlClient;

namespace Telremex.Data.MySql.Conditions
{
    /// <summary>
    /// Provides MySql join on condition for selecting.
    /// </summary>
    /// <remarks>
    /// <para>Support multi-table relation for selection.</para>
    /// </remarks>
    public sealed class MySqlSelectJoinOn : MySqlJoinOn
    {
        /// <summary>
        /// Gets or sets the table information.
        /// </summary>
        /// <value>A table collection, that's <see cref="MySqlSelectTableCollection"/> type value.</value>
        internal new MySqlSelectTableCollection Tables
        {
            get
            {
                return this.m_selTbls;
            }
            set
            {
                // Only a different reference triggers any work. When a complex condition of this
                // class already exists, the new collection is pushed into it, so conditions
                // created afterwards resolve their columns against it. While none exists, the
                // value is only stored in the field.
                if (this.m_selTbls != value)
                {
                    this.m_selTbls = value;
                    if (this.MySqlSelCompCond != null)
                    {
                        this.MySqlSelCompCond.Tables = value;
                    }
                }
            }
        }
        /// <summary>
        /// Backing field for the hiding Tables property; code that holds this object through a
        /// MySqlJoinOn reference reaches the base member rather than this property.
        /// </summary>
        private MySqlSelectTableCollection m_selTbls;
        /// <summary>
        /// Typed view of the inherited complexCondition field. The as cast yields null when no
        /// complex condition exists yet or when it is of another type, and the Tables setter checks
        /// for that null.
        /// </summary>
        private MySqlSelectJoinOn.ComplexCondition MySqlSelCompCond
        {
            get
            {
                return this.complexCondition as MySqlSelectJoinOn.ComplexCondition;
            }
        }

        /// <summary>
        /// Initializes a new join on condition object.
        /// </summary>
        /// <param name="tables">The table information.</param>
        /// <param name="container">The SQL container object.</param>
        public MySqlSelectJoinOn(MySqlSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            // Runs after base(container) has finished, so the collection is forwarded only if a
            // complex condition already exists at this point.
            this.Tables = tables;
        }

        /// <summary>
        /// Creates a complex condition object.
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The new object receives this join as its container and the current Tables. The
            // reference is not kept here; MySqlSelCompCond looks for the complex condition in the
            // inherited complexCondition field.
            new ComplexCondition(this.Tables, this);
        }

        #region Inner classes

        /// <summary>
        /// Provides specifying column object from table object for selecting.
        /// </summary>
        private sealed class SelectColumnInTable : MySqlSelectColumn
        {
            /// <summary>
            /// Initializes a new column object.
            /// </summary>
            /// <param name="column">A select column object.</param>
            /// <param name="container">The container object of SQL.</param>
            public SelectColumnInTable(MySqlSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Initializes a new column object.
            /// </summary>
            /// <param name="column">A column object.</param>
            /// <param name="selTable">A select table object.</param>
            /// <param name="container">The container object of SQL.</param>
            public SelectColumnInTable(Column column, MySqlSelectTable selTable, ISqlContainer container)
                : base(column, selTable, container)
            {
            }

            /// <summary>
            /// Registers this column's SQL with its container under HostName only while Changed is
            /// set, then clears the flag so later builds skip registration until the column changes
            /// again. A null container still clears Changed, and the method returns true on both
            /// paths.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool r = false;

                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    if (container != null)
                    {
                        container.RegisterSql(this, this.HostName);
                    }

                    r = true;
                    this.Changed = false;
                }
                else
                {
                    r = true;
                }

                return r;
            }
        }

        /// <summary>
        /// Provides complex (and, or, not) condition.
        /// </summary>
        private new sealed class ComplexCondition : MySqlJoinOn.ComplexCondition
        {
            /// <summary>
            /// Gets or sets the table information.
            /// </summary>
            /// <value>A table collection, that's <see cref="MySqlSelectTableCollection"/> type value.</value>
            internal new MySqlSelectTableCollection Tables
            {
                get
                {
                    return this.m_selTbls;
                }
                set
                {
                    if (this.m_selTbls != value)
                    {
                        // Switching collections first clears the existing components, because they
                        // were resolved against columns of the old collection. It then detaches
                        // the handler so that removals in the old collection no longer reach this
                        // condition.
                        if (this.m_selTbls != null)
                        {
                            this.Clear();
                            this.m_selTbls.FirstDataSchemaChanged -= new NotifyCollectionChangedEventHandler(SelectTables_OnCollectionChanged);
                        }

                        // The handler is attached to the new collection, and Changed marks the
                        // condition for rebuilding.
                        this.m_selTbls = value;
                        this.m_selTbls.FirstDataSchemaChanged += new NotifyCollectionChangedEventHandler(SelectTables_OnCollectionChanged);
                        this.Changed = true;
                    }
                }
            }
            /// <summary>
            /// This collection is handed to every leaf condition created below and is watched for
            /// table removals through FirstDataSchemaChanged.
            /// </summary>
            private MySqlSelectTableCollection m_selTbls;

            /// <summary>
            /// Initializes a new complex condition object.
            /// </summary>
            /// <param name="tables">The table information.</param>
            /// <param name="container">The SQL container object.</param>
            public ComplexCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Going through the setter attaches the removal handler from construction on; a
                // null collection equals the field's initial null, so nothing is attached.
                this.Tables = tables;
            }

            /// <summary>
            /// The new BetweenCondition gets this complex condition as its container along with the
            /// current collection. The local variable is used only to set the MySql type, the left
            /// operand and both bounds, and returning this lets calls chain, as in
            /// cc.Between(...).Compare(...).
            /// </summary>
            public override MySqlJoinOn.ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue)
            {
                MySqlSelectJoinOn.BetweenCondition cond = new BetweenCondition(this.m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// Works like the overload above but hands the created condition back through cond,
            /// typed as the MySqlJoinOn base class; CreateBetween relies on this overload.
            /// </summary>
            public override MySqlJoinOn.ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue, out MySqlJoinOn.BetweenCondition cond)
            {
                cond = new BetweenCondition(this.m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// Builds a ComparisonCondition with the given operator and the current collection,
            /// sets the type and both operands, and returns this so further conditions can be
            /// chained.
            /// </summary>
            public override MySqlJoinOn.ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                MySqlSelectJoinOn.ComparisonCondition cond = new ComparisonCondition(op, m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Out variant of Compare that exposes the created condition; CreateCompare calls this
            /// overload.
            /// </summary>
            public override MySqlJoinOn.ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue, out MySqlJoinOn.ComparisonCondition cond)
            {
                cond = new ComparisonCondition(op, m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Builds an InCondition and appends the elements of rightValues to RightOperands in
            /// their given order, so In(type, col, 1, 2, 3) produces three list entries after the
            /// left operand.
            /// </summary>
            public override MySqlJoinOn.ComplexCondition In(MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
            {
                MySqlSelectJoinOn.InCondition cond = new InCondition(this.m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// Unlike the other out overloads, cond comes first here because rightValues is a
            /// params array and must stay the last parameter; CreateIn calls this overload.
            /// </summary>
            public override MySqlJoinOn.ComplexCondition In(out MySqlJoinOn.InCondition cond, MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
            {
                cond = new InCondition(this.m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// Builds a LikeCondition with the current collection; the left value is the tested
            /// operand and the right value is the pattern.
            /// </summary>
            public override MySqlJoinOn.ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue)
            {
                MySqlSelectJoinOn.LikeCondition cond = new LikeCondition(this.m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Out variant of Like that exposes the created condition; CreateLike calls this
            /// overload.
            /// </summary>
            public override MySqlJoinOn.ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue, out MySqlJoinOn.LikeCondition cond)
            {
                cond = new LikeCondition(this.m_selTbls, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Bridges from the provider-neutral DbType API. The DbType is mapped to its default
            /// MySqlDbType by MySqlDbTypeMapper, the out overload of Between builds the condition,
            /// and the condition is returned as the common BetweenCondition base type.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                MySqlJoinOn.BetweenCondition cond = null;
                this.Between(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            /// <summary>
            /// Applies the same DbType mapping as CreateBetween and delegates to the out overload
            /// of Compare, keeping the operator unchanged.
            /// </summary>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                MySqlJoinOn.ComparisonCondition cond = null;
                this.Compare(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// Applies the same DbType mapping and delegates to the out overload of In, passing the
            /// value list through unchanged.
            /// </summary>
            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                MySqlJoinOn.InCondition cond = null;
                this.In(out cond, MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValues);
                return cond;
            }

            /// <summary>
            /// Applies the same DbType mapping and delegates to the out overload of Like.
            /// </summary>
            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                MySqlJoinOn.LikeCondition cond = null;
                this.Like(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// Keeps conditions consistent when tables leave the select. On Remove or Replace,
            /// every column in the schema of each removed table is gathered, and any ICondition
            /// whose Operands include one of those columns is removed; all other actions are
            /// ignored. For example, removing table A drops a.id = b.aid, while b.x &gt; 5 stays.
            /// </summary>
            private void SelectTables_OnCollectionChanged(object item, NotifyCollectionChangedEventArgs e)
            {
                // Check operation action type.
                if (e.Action == NotifyCollectionChangedAction.Remove
                    || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    // Get removed columns.
                    List<Column> removedCols = new List<Column>();
                    // Matches are collected first and removed afterwards, because removing them
                    // inside the loop over components.Keys would change the keys while they are
                    // being enumerated.
                    List<ISqlComponent> removedComs = new List<ISqlComponent>();
                    // The foreach casts each OldItems entry to KeyValuePair<object,
                    // SelectTableData>, so an entry of any other type raises InvalidCastException.
                    foreach (KeyValuePair<object, MySqlSelectTableCollection.SelectTableData> removedTbl in e.OldItems)
                    {
                        // Every column in the removed table's schema is collected, not only the
                        // columns that some condition uses.
                        foreach (Column removedCol in removedTbl.Value.TableComponent.Columns.Schema)
                        {
                            removedCols.Add(removedCol);
                        }
                    }

                    if (removedCols.Count > 0)
                    {
                        // Find matched condition or value components.
                        ICondition cond = null;
                        Column column = null;
                        // Only components that implement ICondition are inspected; every other
                        // component stays in place.
                        foreach (ISqlComponent com in this.components.Keys)
                        {
                            if (com is ICondition)
                            {
                                cond = com as ICondition;
                                // Operands is cast to object[], and only operands that are Column
                                // instances are compared. The break after the first match keeps a
                                // condition from entering removedComs twice.
                                foreach (object leftOp in (object[])cond.Operands)
                                {
                                    if (leftOp is Column)
                                    {
                                        column = leftOp as Column;
                                        if (removedCols.Contains(column))
                                        {
                                            removedComs.Add(com);
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Remove conditions.
                        foreach (ISqlComponent com in removedComs)
                        {
                            // RemoveComponent is called once for each matched condition, after the
                            // scan over the keys has finished.
                            this.RemoveComponent(com);
                        }

                        // Changed is raised only when at least one condition was actually removed,
                        // so dropping a table that no operand uses leaves the condition untouched.
                        if (removedComs.Count > 0)
                        {
                            this.Changed = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provides BETWEEN condition.
        /// </summary>
        public sealed new class BetweenCondition : MySqlJoinOn.BetweenCondition
        {
            /// <summary>
            /// The select collection captured at construction and used to resolve Column operands;
            /// nothing here updates it when the owning complex condition's Tables changes later.
            /// </summary>
            private MySqlSelectTableCollection m_tbls;

            /// <summary>
            /// Initializes a new condition object.
            /// </summary>
            /// <param name="tables">The table information.</param>
            /// <param name="container">The SQL container object.</param>
            public BetweenCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.m_tbls = tables;
            }

            /// <summary>
            /// Places operand components into three slots. A component already held in a slot is
            /// attached again only when it has no Site or is sited in another container, which
            /// prevents adding it twice. A new operand fills the first empty slot in the order
            /// left, min, max: adding column c, then value 1, then value 10 makes c the left
            /// operand, 1 the minimum and 10 the maximum. A fourth operand goes to
            /// ThrowComponentExists.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                // SelectColumnInTable derives from MySqlSelectColumn, so the columns made by
                // CreateExpressionComponent take this branch.
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else if (component == this.minComponent)
                    {
                        if (this.minComponent.Site == null || this.minComponent.Site.Container != this)
                        {
                            base.AddMinValueComponent();
                        }
                    }
                    else if (component == this.maxComponent)
                    {
                        if (this.maxComponent.Site == null || this.maxComponent.Site.Container != this)
                        {
                            base.AddMaxValueComponent();
                        }
                    }
                    else
                    {
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else if (this.minComponent == null)
                        {
                            this.minComponent = component;
                            base.AddMinValueComponent();
                        }
                        else if (this.maxComponent == null)
                        {
                            this.maxComponent = component;
                            base.AddMaxValueComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Any other SqlComponent is handed to the base class as it is; anything else
                    // is rejected with the list of accepted types.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// Turns one operand value into a component. A Column is looked up first by its
            /// DataSchema in the table collection and then within that table's Columns. A missing
            /// table, a missing column or an entry that is not a MySqlSelectColumn all end in the
            /// catch, which reports the column name through ThrowColumnNotFound.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent r = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn mySqlSelCol = null;

                    try
                    {
                        mySqlSelCol = this.m_tbls[column.DataSchema].Columns[column] as MySqlSelectColumn;
                        if (mySqlSelCol == null)
                        {
                            // Throwing here sends a null lookup result into the same catch that
                            // handles a failed indexer lookup.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    // The column that was found is wrapped in a SelectColumnInTable owned by this
                    // condition, and the condition's MySqlDbType is taken from the column's
                    // DbType.
                    r = new SelectColumnInTable(mySqlSelCol, this);
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    // A non-null value gets its MySqlDbType from its runtime type. Each call
                    // overwrites the condition's MySqlDbType, so the operand converted last
                    // decides the type that remains.
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    r = new MySqlValueComponent(this.MySqlDbType, value, this);
                }
                else
                {
                    // A null value has no runtime type to map, so Blob is used for it.
                    MySqlDbType = MySqlDbType.Blob;
                    r = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return r;
            }
        }

        /// <summary>
        /// Provides comparison condition.
        /// </summary>
        public sealed new class ComparisonCondition : MySqlJoinOn.ComparisonCondition
        {
            /// <summary>
            /// The select collection captured at construction and used to resolve Column operands;
            /// it is never replaced afterwards.
            /// </summary>
            private MySqlSelectTableCollection m_tbls;

            /// <summary>
            /// Initializes a new condition object.
            /// </summary>
            /// <param name="tables">The table information.</param>
            /// <param name="container">The SQL container object.</param>
            public ComparisonCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                // With this constructor the operator is always Equal, as passed to the base
                // constructor.
                this.m_tbls = tables;
            }

            /// <summary>
            /// Initializes a new condition object.
            /// </summary>
            /// <param name="op">A operator.</param>
            /// <param name="tables">The table information.</param>
            /// <param name="container">The SQL container object.</param>
            public ComparisonCondition(ComparisonOperator op, MySqlSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                this.m_tbls = tables;
            }

            /// <summary>
            /// Has two operand slots, left then right, filled in the order the operands arrive.
            /// ComparisonOperatorComponent instances go to the base class, and unlike the other
            /// conditions in this file, no other SqlComponent type is accepted.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    if (component == this.leftOperandComponent)
                    {
                        // A component that already fills the left slot is re-added only if it has
                        // no Site or belongs to another container.
                        if (this.leftOperandComponent.Site == null || this.leftOperandComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftOperandComponent);
                        }
                    }
                    else if (component == this.rightOperandComponent)
                    {
                        if (this.rightOperandComponent.Site == null || this.rightOperandComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        if (this.leftOperandComponent == null)
                        {
                            this.leftOperandComponent = component;
                            base.AddLeftOperandComponent(this.leftOperandComponent);
                        }
                        else if (this.rightOperandComponent == null)
                        {
                            this.rightOperandComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            // A third column or value component is rejected, because both operand
                            // slots are taken.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(ComparisonOperatorComponent) });
                }
            }

            /// <summary>
            /// Resolves operands the same way BetweenCondition does: a Column becomes a
            /// SelectColumnInTable through the table collection, another non-null value is typed by
            /// its runtime type, and null becomes Blob. Each call overwrites MySqlDbType.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent r = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn mySqlSelCol = null;

                    try
                    {
                        mySqlSelCol = this.m_tbls[column.DataSchema].Columns[column] as MySqlSelectColumn;
                        if (mySqlSelCol == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    r = new SelectColumnInTable(mySqlSelCol, this);
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    r = new MySqlValueComponent(this.MySqlDbType, value, this);
                }
                else
                {
                    MySqlDbType = MySqlDbType.Blob;
                    r = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return r;
            }
        }

        /// <summary>
        /// Provides IN condition.
        /// </summary>
        public sealed new class InCondition : MySqlJoinOn.InCondition
        {
            /// <summary>
            /// The select collection captured at construction and used to resolve the left operand
            /// and each list value that is a Column.
            /// </summary>
            private MySqlSelectTableCollection m_tbls;

            /// <summary>
            /// Initializes a new condition object.
            /// </summary>
            /// <param name="tables">The table information.</param>
            /// <param name="container">The SQL container object.</param>
            public InCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.m_tbls = tables;
            }

            /// <summary>
            /// Only the left operand has its own slot here. A second column or value component
            /// raises an operand overflow error, because list values must arrive through an
            /// SqlContainer.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else
                    {
                        // Only the left operand has a slot here; once that slot is filled, any
                        // further column or value component goes to ThrowComponentExists.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent || component is SqlContainer)
                {
                    // Unlike the other conditions in this file, SqlContainer instances are
                    // accepted alongside SqlComponent and handed to the base class.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(SqlComponent), typeof(SqlContainer) });
                }
            }

            /// <summary>
            /// The new component is created in the container that is passed in, not in this
            /// condition, so a value can belong to a container other than the IN condition itself.
            /// The lookup and typing rules match BetweenCondition, including overwriting
            /// MySqlDbType on each call and using Blob for null.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                ISqlComponent r = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn mySqlSelCol = null;

                    try
                    {
                        mySqlSelCol = this.m_tbls[column.DataSchema].Columns[column] as MySqlSelectColumn;
                        if (mySqlSelCol == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    r = new SelectColumnInTable(mySqlSelCol, container);
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    r = new MySqlValueComponent(this.MySqlDbType, value, container);
                }
                else
                {
                    MySqlDbType = MySqlDbType.Blob;
                    r = new MySqlValueComponent(MySqlDbType, value, container);
                }

                return r;
            }
        }

        /// <summary>
        /// Provides LIKE condition.
        /// </summary>
        public sealed new class LikeCondition : MySqlJoinOn.LikeCondition
        {
            /// <summary>
            /// The select collection captured at construction and used to resolve both the tested
            /// operand and the pattern operand.
            /// </summary>
            private MySqlSelectTableCollection m_tbls;

            /// <summary>
            /// Initializes a new condition object.
            /// </summary>
            /// <param name="tables">The table information.</param>
            /// <param name="container">The SQL container object.</param>
            public LikeCondition(MySqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.m_tbls = tables;
            }

            /// <summary>
            /// Fills the left and right slots in arrival order, as ComparisonCondition does, but
            /// passes any other SqlComponent to the base class instead of accepting only operator
            /// components.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is MySqlSelectColumn || component is MySqlValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                    }
                    else if (component == this.rightComponent)
                    {
                        // A component that already fills the right slot is re-added only if it has
                        // no Site or belongs to another container.
                        if (this.rightComponent.Site == null || this.rightComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddLeftOperandComponent(this.leftComponent);
                        }
                        else if (this.rightComponent == null)
                        {
                            this.rightComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlSelectColumn), typeof(MySqlValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// Resolves operands as BetweenCondition does, so a Column on either side, including
            /// the pattern side, becomes a SelectColumnInTable.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent r = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    MySqlSelectColumn mySqlSelCol = null;

                    try
                    {
                        mySqlSelCol = this.m_tbls[column.DataSchema].Columns[column] as MySqlSelectColumn;
                        if (mySqlSelCol == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Any exception from either indexer lookup ends here and is replaced by
                        // the column-not-found error for this column's name.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    r = new SelectColumnInTable(mySqlSelCol, this);
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(column.DbType);
                }
                else if (value != null)
                {
                    this.MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    r = new MySqlValueComponent(this.MySqlDbType, value, this);
                }
                else
                {
                    MySqlDbType = MySqlDbType.Blob;
                    r = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return r;
            }
        }
        #endregion
    }
}
