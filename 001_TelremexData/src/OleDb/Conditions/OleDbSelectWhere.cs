/*
 * Builds the WHERE clause of an OLE DB select query, where column operands must belong to the
 * select's own table collection. The outer class holds that collection and passes it to its nested
 * complex condition. The complex condition creates between, comparison, in and like conditions,
 * and gives each one the same collection with itself as container. Each condition turns a Column
 * operand into a select-column component found through the collection. Any other value becomes a
 * value component, typed from its runtime type, or Variant when null. The complex condition
 * listens to the collection, and when tables are removed or replaced it drops the conditions that
 * use their columns and marks itself changed.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Conditions
{
    /// <summary>
    /// 表示一个Select语句的Where语句。
    /// </summary>
    public sealed class OleDbSelectWhere : OleDbWhere
    {
        /// <summary>
        /// Table collection the clause resolves columns against; it is also handed to the complex
        /// condition so both work from the same set of tables.
        /// </summary>
        private OleDbSelectTableCollection _tables;

        /// <summary>
        /// Assigning the instance already held does nothing, so the complex condition is not
        /// re-subscribed or re-marked as changed; a different collection is stored and forwarded.
        /// </summary>
        internal OleDbSelectTableCollection Tables
        {
            get { return _tables; }
            set
            {
                if (_tables != value)
                {
                    _tables = value;
                    // Container is null while base.complexCondition is unset or holds an object of
                    // another type, and in that case only the local field changes.
                    if (Container != null)
                    {
                        Container.Tables = value;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the base Container with a typed view of base.complexCondition; the as cast yields
        /// null instead of throwing when the object is of another type.
        /// </summary>
        private new ComplexCondition Container
        {
            get { return base.complexCondition as ComplexCondition; }
        }

        /// <summary>
        /// 初始化 Telremex.Data.oleDb.conditions.OleDbSelectWhere 类的新实例。
        /// </summary>
        /// <param name="tables">Select表集合。</param>
        /// <param name="container">逻辑条件集合。</param>
        public OleDbSelectWhere(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(container)
        {
            // Set through the property rather than the field, so a complex condition that already
            // exists receives the collection too.
            Tables = tables;
        }

        /// <summary>
        /// 创建复杂条件。
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The new complex condition is not stored here: it gets this clause as its container,
            // and Container reads it back through base.complexCondition. It is built with whatever
            // _tables holds at that moment; the Tables setter forwards any later collection.
            new ComplexCondition(_tables, this);
        }

        /// <summary>
        /// 表示一个复杂的查询条件。
        /// </summary>
        private sealed class ComplexCondition : OleDbWhere.ComplexCondition
        {
            /// <summary>
            /// Collection whose CollectionChanged event this condition is subscribed to; the setter
            /// keeps at most one subscription at a time.
            /// </summary>
            private OleDbSelectTableCollection _tables;

            internal OleDbSelectTableCollection Tables
            {
                get { return _tables; }
                set
                {
                    // Switching collections first calls Clear and detaches the handler from the
                    // old collection, so events from tables no longer in use stop reaching this
                    // object. The handler is then attached to the new collection.
                    if (_tables != value)
                    {
                        if (_tables != null)
                        {
                            Clear();
                            // 注销_tables变化事件。
                            _tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(_tables_CollectionChanged);
                        }
                        _tables = value;
                        // 注册_tables变化事件。
                        _tables.CollectionChanged += new NotifyCollectionChangedEventHandler(_tables_CollectionChanged);
                        // Marks the SQL for rebuilding, since every later column lookup goes
                        // through a different table set.
                        Changed = true;
                    }
                }
            }

            /// <summary>
            /// 初始化 Telremex.Data.oleDb.conditions.OleDbSelectWhere.ComplexCondition 类的新实例。
            /// </summary>
            /// <param name="tables">Select表集合。</param>
            /// <param name="container">逻辑条件集合。</param>
            public ComplexCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                    : base(container)
            {
                // Assigned through the property so the event subscription is made at construction.
                Tables = tables;
            }

            /// <summary>
            /// Builds a between condition that is bound to this condition's tables and owned by
            /// this condition as its container. It sets the type and the three operands, then
            /// returns this for chaining; the new condition itself is not handed back.
            /// </summary>
            public override OleDbWhere.ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
            {
                BetweenCondition cond = new BetweenCondition(_tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// Same as the overload above, but the new condition is returned through cond so the
            /// caller can adjust it later; CreateBetween relies on this form.
            /// </summary>
            public override OleDbWhere.ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out OleDbWhere.BetweenCondition cond)
            {
                cond = new BetweenCondition(_tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// The operator is fixed when the condition is constructed. OleDbType is assigned
            /// before the operands, and the nested conditions' CreateExpressionComponent also
            /// assigns OleDbType for each operand it converts.
            /// </summary>
            public override OleDbWhere.ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                ComparisonCondition cond = new ComparisonCondition(op, _tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Out form of Compare; CreateCompare uses it so it can return the condition it built.
            /// </summary>
            public override OleDbWhere.ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue, out OleDbWhere.ComparisonCondition cond)
            {
                cond = new ComparisonCondition(op, _tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// rightValues is appended to RightOperands as given; because of params, a call with no
            /// values passes an empty array and adds nothing.
            /// </summary>
            public override OleDbWhere.ComplexCondition In(OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                InCondition cond = new InCondition(_tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// The out parameter comes first in this overload because C# requires a params array to
            /// be the last parameter.
            /// </summary>
            public override OleDbWhere.ComplexCondition In(out OleDbWhere.InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                cond = new InCondition(_tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// Builds a like condition with one left and one right operand, owned by this
            /// condition, and returns this for chaining.
            /// </summary>
            public override OleDbWhere.ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue)
            {
                LikeCondition cond = new LikeCondition(_tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Out form of Like, used by CreateLike.
            /// </summary>
            public override OleDbWhere.ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue, out OleDbWhere.LikeCondition cond)
            {
                cond = new LikeCondition(_tables, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Bridges the provider-neutral DbType API to the OLE DB one. The mapper picks the
            /// default OleDbType for dbType, the out overload builds the condition, and the result
            /// is returned as the common base type. For example, DbType.Int32 gives the new
            /// condition the mapper's default OLE DB type for Int32.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
            {
                OleDbWhere.BetweenCondition cond = null;
                Between(Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            /// <summary>
            /// Same DbType mapping as CreateBetween, routed through the out form of Compare so the
            /// given operator is kept.
            /// </summary>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                OleDbWhere.ComparisonCondition cond = null;
                Compare(Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// rightValues is passed on unchanged, so each element becomes one item of the in list.
            /// </summary>
            protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType, object leftValue, params object[] rightValues)
            {
                OleDbWhere.InCondition cond = null;
                In(out cond, Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
                return cond;
            }

            /// <summary>
            /// Same DbType mapping, routed through the out form of Like.
            /// </summary>
            protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType, object leftValue, object rightValue)
            {
                OleDbWhere.LikeCondition cond = null;
                Like(Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            #region Table CollectionChanged

            /// <summary>
            /// Handles only Remove and Replace, the actions that take tables out of the select;
            /// other actions leave existing conditions alone. It gathers every schema column of
            /// each old table, then drops each ICondition child that has a Column operand whose
            /// SourceColumn is among them. Example: removing a table with columns Id and Name drops
            /// a comparison on a column sourced from Id, but a comparison of two plain values
            /// stays.
            /// </summary>
            private void _tables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    List<Column> columnList = new List<Column>();
                    List<ISqlComponent> removeComponents = new List<ISqlComponent>();
                    // Items in OldItems are key/value pairs of the table collection, and the
                    // value's Table supplies the schema columns to look for.
                    foreach (KeyValuePair<object, OleDbSelectTableCollection.TableBuilderData> item in e.OldItems)
                    {
                        foreach (Column column in item.Value.Table.Columns.Schema)
                        {
                            columnList.Add(column);
                        }
                    }
                    // When no columns were gathered, nothing can match and the scan of components
                    // is skipped.
                    if (columnList.Count > 0)
                    {
                        ICondition condition = null;
                        Column column2 = null;
                        // Only components implementing ICondition are examined, and only their own
                        // Operands list is checked.
                        foreach (ISqlComponent component in components.Keys)
                        {
                            if (component is ICondition)
                            {
                                condition = component as ICondition;
                                foreach (object operand in condition.Operands)
                                {
                                    if (operand is Column)
                                    {
                                        column2 = operand as Column;
                                        // Matching uses SourceColumn, the schema column behind the
                                        // select column, because the removed tables are described
                                        // by their schema columns.
                                        if (columnList.Contains(column2.SourceColumn))
                                        {
                                            removeComponents.Add(component);
                                            // One matching operand is enough; the break stops the
                                            // same component from being added twice.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Removal waits until the scan ends so the key collection is not modified
                        // while it is being enumerated.
                        foreach (ISqlComponent component in removeComponents)
                        {
                            RemoveComponent(component);
                        }
                        // Changed is set only when something was removed, so removing a table that
                        // no condition used does not force a rebuild.
                        if (removeComponents.Count > 0)
                        {
                            Changed = true;
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// 表示一个范围条件。
        /// </summary>
        public sealed class BetweenCondition : OleDbWhere.BetweenCondition
        {
            /// <summary>
            /// Tables used to turn Column operands into select columns of this query.
            /// </summary>
            private OleDbSelectTableCollection _tables;

            /// <summary>
            /// 初始化 Telremex.Data.oleDb.conditions.OleDbSelectWhere.BetweenCondition 类的新实例。
            /// </summary>
            /// <param name="tables">Select表集合。</param>
            /// <param name="container">查询条件集合。</param>
            public BetweenCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                    : base(container)
            {
                _tables = tables;
            }

            #region Methods

            /// <summary>
            /// 添加一个组件。
            /// </summary>
            /// <param name="component">指定要添加的组件。</param>
            /// <exception cref="T:System.ArgumentNullException">指定的组件为 null 。</exception>
            /// <exception cref="T:System.NotSupportedException">不支持的组件。</exception>
            protected override void AddComponent(ISqlComponent component)
            {
                // Accepts select columns, value components and any other SqlComponent. Anything
                // else is reported through ExceptionHelper, which names the three accepted types.
                if (component is OleDbSelectColumn || component is OleDbValueComponent)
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
                    // Reached for a component of none of the accepted kinds; the listed types tell
                    // the caller what would have been allowed.
                    ExceptionHelper.ThrowInvalidComponentType(
                            "component",
                            this,
                            typeof(OleDbSelectColumn),
                            typeof(OleDbValueComponent),
                            typeof(SqlComponent));
                }
            }

            /// <summary>
            /// 创建表达式组件。
            /// </summary>
            /// <param name="value">参数值。</param>
            /// <returns>返回结果。</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Turns one operand value into a component and sets the condition's OleDbType from
                // it. A Column becomes a select column found through _tables, a non-null value
                // becomes a value component typed by its runtime type, and null becomes a Variant
                // value component.
                ISqlComponent operand = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn component = null;
                    try
                    {
                        // A column is accepted only if its schema's table is part of the select
                        // and that table exposes the column. An indexer failure and a null result
                        // are both turned into one column-not-found error naming the
                        // column.
                        component = _tables[column.DataSchema].Columns[column];
                        if (component == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // A new SelectColumn is built from the found column with this condition as
                    // owner, and it becomes the operand.
                    operand = new SelectColumn(component, this);
                    // The type comes from the schema column's DbType through the mapper and
                    // replaces whatever OleDbType the condition held, so the operand converted
                    // last decides the condition's type.
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    // For a non-null value the mapper picks the type from the runtime type; an
                    // int, for instance, gets the mapper's default OLE DB type for System.Int32.
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    operand = new OleDbValueComponent(OleDbType, value, this);
                }
                else
                {
                    // A null value has no runtime type to map, so Variant is used and the null
                    // itself is stored in the value component.
                    OleDbType = OleDbType.Variant;
                    operand = new OleDbValueComponent(OleDbType, value, this);
                }
                return operand;
            }

            #endregion
        }

        /// <summary>
        /// 表示一个选择列对象。
        /// </summary>
        private sealed class SelectColumn : OleDbSelectColumn
        {
            /// <summary>
            /// Builds a select column from one found in the table collection, owned by the given
            /// container; every use in this file goes through this constructor.
            /// </summary>
            internal SelectColumn(OleDbSelectColumn column, ISqlContainer container)
                    : base(column, container) { }

            internal SelectColumn(Column column, OleDbSelectTable table, ISqlContainer container)
                    : base(column, table, container) { }

            /// <summary>
            /// Registers this column's SQL with its container under SqlPath only while Changed is
            /// set, then clears Changed; an unchanged column registers nothing. It reports success
            /// in both branches. When no container is found, Changed is still cleared.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool success = false;
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, SqlPath);
                    }
                    success = true;
                    Changed = false;
                }
                else
                {
                    success = true;
                }
                return success;
            }
        }

        /// <summary>
        /// 表示一个比较条件。
        /// </summary>
        public sealed class ComparisonCondition : OleDbWhere.ComparisonCondition
        {
            /// <summary>
            /// Tables used to turn Column operands into select columns of this query.
            /// </summary>
            private OleDbSelectTableCollection _tables;

            /// <summary>
            /// 初始化 Telremex.Data.oleDb.conditions.OleDbSelectWhere.ComparisonCondition 类的新实例。
            /// </summary>
            /// <param name="tables">Select表集合。</param>
            /// <param name="container">逻辑条件集合。</param>
            public ComparisonCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                // Without an explicit operator, the comparison starts as Equal.
                _tables = tables;
            }

            /// <summary>
            /// 初始化 Telremex.Data.oleDb.conditions.OleDbSelectWhere.ComparisonCondition 类的新实例。
            /// </summary>
            /// <param name="tables">Select表集合。</param>
            /// <param name="op">比较运算符。</param>
            /// <param name="container">逻辑条件集合。</param>
            public ComparisonCondition(ComparisonOperator op, OleDbSelectTableCollection tables, ISqlContainer container)
                    : base(op, container)
            {
                _tables = tables;
            }

            #region Methods

            /// <summary>
            /// 添加一个组件。
            /// </summary>
            /// <param name="component">指定要添加的组件。</param>
            /// <exception cref="T:System.ArgumentNullException">指定的组件为 null 。</exception>
            /// <exception cref="T:System.NotSupportedException">不支持的组件。</exception>
            protected override void AddComponent(ISqlComponent component)
            {
                // Unlike the between and like conditions, this one accepts
                // ComparisonOperatorComponent instead of any SqlComponent, so other SqlComponent
                // kinds are rejected here.
                if (component is OleDbSelectColumn || component is OleDbValueComponent)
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
                    // The error names the three kinds this condition accepts.
                    ExceptionHelper.ThrowInvalidComponentType(
                            "component",
                            this,
                            typeof(OleDbSelectColumn),
                            typeof(OleDbValueComponent),
                            typeof(ComparisonOperatorComponent));
                }
            }

            /// <summary>
            /// 创建表达式组件。
            /// </summary>
            /// <param name="value">参数值。</param>
            /// <returns>返回结果。</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Same conversion as in BetweenCondition: a column is looked up through _tables, a
                // value is typed by its runtime type, and null becomes Variant. Each call resets
                // the condition's OleDbType.
                ISqlComponent operand = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn component = null;
                    try
                    {
                        // The lookup is keyed first by the column's schema to find the table, then
                        // by the column itself; both a thrown indexer error and a null result end
                        // in the column-not-found error below.
                        component = _tables[column.DataSchema].Columns[column];
                        if (component == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    operand = new SelectColumn(component, this);
                    // The comparison's type follows the column's DbType, as mapped by the mapper.
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    operand = new OleDbValueComponent(OleDbType, value, this);
                }
                else
                {
                    OleDbType = OleDbType.Variant;
                    // Null still produces an operand, typed Variant, rather than being rejected.
                    operand = new OleDbValueComponent(OleDbType, value, this);
                }
                return operand;
            }

            #endregion
        }

        /// <summary>
        /// 表示一个多条件比较条件。
        /// </summary>
        public sealed class InCondition : OleDbWhere.InCondition
        {
            /// <summary>
            /// Tables used to turn Column operands, including in-list items, into select columns.
            /// </summary>
            private OleDbSelectTableCollection _tables;

            /// <summary>
            /// 初始化 Telremex.Data.oleDb.conditions.OleDbSelectWhere.InCondition 类的新实例。
            /// </summary>
            /// <param name="tables">Select表集合。</param>
            /// <param name="container">逻辑条件集合。</param>
            public InCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _tables = tables;
            }

            #region Methods

            /// <summary>
            /// 添加一个组件。
            /// </summary>
            /// <param name="component">指定要添加的组件。</param>
            /// <exception cref="T:System.ArgumentNullException">指定的组件为 null 。</exception>
            /// <exception cref="T:System.NotSupportedException">不支持的组件。</exception>
            protected override void AddComponent(ISqlComponent component)
            {
                // Besides select columns and value components, this condition accepts any
                // SqlComponent and any SqlContainer, so a container object can be added as one of
                // its components.
                if (component is OleDbSelectColumn || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is SqlComponent || component is Telremex.Data.Common.SqlContainer)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists all four accepted kinds.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        typeof(OleDbSelectColumn),
                        typeof(OleDbValueComponent),
                        typeof(SqlComponent),
                        typeof(Telremex.Data.Common.SqlContainer));
                }
            }

            /// <summary>
            /// 创建表达式组件。
            /// </summary>
            /// <param name="container">指定表达式组件的容器。</param>
            /// <param name="value">参数值。</param>
            /// <returns>返回结果。</returns>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                // Unlike the other conditions, the caller names the container here, so each new
                // operand is owned by that container rather than directly by this condition.
                // OleDbType is still set on this condition, and the operand converted last decides
                // it.
                ISqlComponent operand = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn component = null;
                    try
                    {
                        // A column whose schema table is not in the select, or that the table does
                        // not expose, ends in the column-not-found error for column.Name.
                        component = _tables[column.DataSchema].Columns[column];
                        if (component == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // The select column is owned by the passed container, not by this condition.
                    operand = new SelectColumn(component, container);
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    // A value item is typed from its runtime type and placed in the passed
                    // container.
                    operand = new OleDbValueComponent(OleDbType, value, container);
                }
                else
                {
                    OleDbType = OleDbType.Variant;
                    // A null item becomes a Variant value component in the passed container.
                    operand = new OleDbValueComponent(OleDbType, value, container);
                }
                return operand;
            }

            #endregion
        }

        /// <summary>
        /// 表示一个模糊条件。
        /// </summary>
        public sealed class LikeCondition : OleDbWhere.LikeCondition
        {
            /// <summary>
            /// Tables used to turn Column operands into select columns of this query.
            /// </summary>
            private OleDbSelectTableCollection _tables;

            /// <summary>
            /// 初始化 Telremex.Data.oleDb.conditions.OleDbSelectWhere.LikeCondition 类的新实例。
            /// </summary>
            /// <param name="tables">Select表集合。</param>
            /// <param name="container">逻辑条件集合。</param>
            public LikeCondition(OleDbSelectTableCollection tables, ISqlContainer container)
                    : base(container)
            {
                _tables = tables;
            }

            #region Methods

            /// <summary>
            /// 添加一个组件。
            /// </summary>
            /// <param name="component">指定要添加的组件。</param>
            /// <exception cref="T:System.ArgumentNullException">指定的组件为 null 。</exception>
            /// <exception cref="T:System.NotSupportedException">不支持的组件。</exception>
            protected override void AddComponent(ISqlComponent component)
            {
                // Accepts the same kinds as BetweenCondition: select columns, value components and
                // any SqlComponent.
                if (component is OleDbSelectColumn || component is OleDbValueComponent)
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
                    // The error names the three accepted kinds.
                    ExceptionHelper.ThrowInvalidComponentType(
                            "component",
                            this,
                            typeof(OleDbSelectColumn),
                            typeof(OleDbValueComponent),
                            typeof(SqlComponent));
                }
            }

            /// <summary>
            /// 创建表达式组件。
            /// </summary>
            /// <param name="value">参数值。</param>
            /// <returns>返回结果。</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Same conversion as in BetweenCondition, with this condition as the owner of each
                // new operand.
                ISqlComponent operand = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbSelectColumn component = null;
                    try
                    {
                        component = _tables[column.DataSchema].Columns[column];
                        if (component == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // The found column is wrapped in a SelectColumn owned by this condition.
                    operand = new SelectColumn(component, this);
                    // The type follows the column's DbType and replaces the condition's previous
                    // OleDbType.
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    // A pattern or other non-null value is typed from its runtime type; a string
                    // gets the mapper's default OLE DB type for System.String.
                    OleDbType = Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    operand = new OleDbValueComponent(OleDbType, value, this);
                }
                else
                {
                    // Null is stored as a Variant value component rather than rejected.
                    OleDbType = OleDbType.Variant;
                    operand = new OleDbValueComponent(OleDbType, value, this);
                }
                return operand;
            }

            #endregion
        }
    }
}
