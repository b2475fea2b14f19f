/*
 * Builds the ON clause of a join for SQL Server CE. A private complex condition creates BETWEEN,
 * comparison, IN and LIKE sub-conditions, and each operand is either a column resolved against the
 * query's table collection or a literal value typed with a SqlDbType. The public fluent methods of
 * SqlCeJoinOn map DbType or Column arguments to SqlDbType and forward them to InnerCondition,
 * which builds each nested condition with itself as container and with the shared table
 * collection. Each nested condition turns a Column operand into a JoinSelectColumn and any other
 * value into a SqlCeValueComponent. InnerCondition watches the table collection, and when the
 * collection is cleared it drops every sub-condition that refers to a column of the cleared
 * tables.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;

using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe.Conditions
{
    /// <summary>
    /// 表示在关联表时 ON 关键字后的表达式。
    /// </summary>
    public sealed class SqlCeJoinOn : On
    {
        /// <summary>
        /// The table collection that is handed to the inner complex condition. It is kept here so
        /// it can be passed down again whenever it is replaced.
        /// </summary>
        private SqlCeSelectTableCollection tables;

        /// <summary>
        /// 获取或设置当前的查询表集合。
        /// </summary>
        internal SqlCeSelectTableCollection Tables
        {
            get
            {
                return this.tables;
            }
            set
            {
                // Assigning the instance that is already held does nothing, so the inner condition
                // is neither cleared nor subscribed a second time.
                if(this.tables != value)
                {
                    this.tables = value;
                    // pCondition is null while no InnerCondition exists. In that case only the
                    // local field changes, and CreateComplexCondition passes this field on when it
                    // builds the inner condition.
                    if(this.pCondition != null)
                    {
                        this.pCondition.Tables = value;
                    }
                }
            }
        }

        // 获取当前的复杂表达式。
        private InnerCondition pCondition
        {
            get
            {
                // The as cast yields null when complexCondition is unset or holds another type.
                // Every fluent Between, Compare, In and Like method below calls through this
                // property without checking for null.
                return this.complexCondition as InnerCondition;
            }
        }

        // 表示使用复杂表达式的关键字后的表达式。
        private sealed class InnerCondition : ComplexCondition
        {
            /// <summary>
            /// The collection whose CollectionChanged event this instance is subscribed to. Column
            /// operands of every sub-condition built here are looked up in it.
            /// </summary>
            private SqlCeSelectTableCollection tables;

            public InnerCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Uses SetTables, which runs the same steps as the Tables setter. The collection
                // must not be null, because the event subscription dereferences it.
                this.SetTables(tables);
            }

            /// <summary>
            /// 获取具体数据库的数据库工厂。
            /// </summary>
            /// <returns>具体数据库的数据库工厂。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                // Returns the shared SQL CE factory, so that pieces the base condition builds come
                // from the SQL CE provider.
                return SqlCeDataFactory.Instance;
            }

            /// <summary>
            /// 获取或设置当前的查询表集合。
            /// </summary>
            internal SqlCeSelectTableCollection Tables
            {
                get
                {
                    return this.tables;
                }
                set
                {
                    if(this.tables != value)
                    {
                        // When collections are switched, existing sub-conditions are cleared and
                        // the handler is detached from the old collection. Afterwards, clearing
                        // the old collection no longer removes anything from this condition.
                        if(this.tables != null)
                        {
                            this.Clear();
                            this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(Schema_CollectionChanged);
                        }
                        this.tables = value;
                        // The handler is attached to the new collection only after the old
                        // subscription is gone. A later Clear on the new collection is then
                        // handled exactly once.
                        this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(Schema_CollectionChanged);
                        
                        // Marks the condition as changed so that its SQL is rebuilt against the
                        // new tables.
                        base.Changed = true;
                    }
                }
            }

            /// <summary>
            /// 创建一个 BETWEEN 表达式。
            /// </summary>
            public InnerCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
            {
                // The new condition receives this as its container, and the method does not add it
                // explicitly. Because the method returns this, a caller who needs the created
                // condition uses the out overload. SqlDbType is set before the operands, but
                // building each operand component overwrites it. For example, with NVarChar, a
                // Column and the values 1 and 10, the type ends up as the mapping for Int32 set by
                // the last operand.
                BetweenCondition cond = new BetweenCondition(this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// 创建一个 BETWEEN 表达式并返回。
            /// </summary>
            public InnerCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
            {
                // Same steps as the overload above, except that the created condition is also
                // handed back through cond so the caller can change it later.
                cond = new BetweenCondition(this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// 创建一个比较操作符表达式。
            /// </summary>
            public InnerCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // The operator is fixed at construction. Setting the left and right operands
                // afterwards builds their components and overwrites the SqlDbType that was just
                // assigned.
                ComparisonCondition cond = new ComparisonCondition(op, this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 创建一个比较操作符表达式并返回。
            /// </summary>
            public InnerCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
            {
                // Same as the overload above, with the created comparison handed back through
                // cond.
                cond = new ComparisonCondition(op, this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 创建一个 IN 表达式。
            /// </summary>
            public InnerCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
            {
                // The right values are appended in the given order. A call with no values after
                // leftValue passes an empty array to AddRange.
                InCondition cond = new InCondition(this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// 创建一个 IN 表达式并返回。
            /// </summary>
            public InnerCondition In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
            {
                // cond comes first because a params parameter must be the last one in the list.
                // Otherwise this matches the overload above.
                cond = new InCondition(this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// 创建一个 LIKE 表达式。
            /// </summary>
            public InnerCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue)
            {
                // The pattern goes in as the right operand. Like the other operands, it becomes
                // either a join column or a typed value component.
                LikeCondition cond = new LikeCondition(this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 创建一个 LIKE 表达式并返回。
            /// </summary>
            public InnerCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
            {
                // Same as the overload above, with the created LIKE condition handed back through
                // cond.
                cond = new LikeCondition(this.tables, this);
                cond.SqlDbType = sqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Same steps as the Tables setter, so the constructor can subscribe without going
            /// through the property.
            /// </summary>
            private void SetTables(SqlCeSelectTableCollection value)
            {
                // Passing the collection already held does nothing. In the constructor the field
                // is still null, so the first call always subscribes.
                if(this.tables != value)
                {
                    if(this.tables != null)
                    {
                        this.Clear();
                        this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(Schema_CollectionChanged);
                    }
                    this.tables = value;
                    this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(Schema_CollectionChanged);

                    base.Changed = true;
                }
            }

            /// <summary>
            /// 创建一个 BETWEEN 表达式。
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                // The base class calls this factory with a DbType. The type is mapped to the
                // default SqlDbType, the SqlCe-specific builder runs, and the nested condition is
                // returned as its base type.
                BetweenCondition cond = null;
                this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            /// <summary>
            /// 创建一个比较操作符表达式。
            /// </summary>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // Maps the DbType and delegates to the SqlCe Compare builder. The out local has
                // the nested type because out arguments must match the parameter type exactly.
                ComparisonCondition cond = null;
                this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// 创建一个 IN 表达式。
            /// </summary>
            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                // Maps the DbType, delegates to the SqlCe In builder and returns the created IN
                // condition through its base type.
                InCondition cond = null;
                this.In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
                return cond;
            }

            /// <summary>
            /// 创建一个 LIKE 表达式。
            /// </summary>
            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                // Maps the DbType, delegates to the SqlCe Like builder and returns the created
                // LIKE condition through its base type.
                LikeCondition cond = null;
                this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }

            private void Schema_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only a Clear of the table collection is handled. Add, Remove and other actions
                // leave the sub-conditions untouched.
                if(e.Action == NotifyCollectionChangedAction.Clear)
                {
                    List<Column> removedSchemaColumn = new List<Column>();
                    List<ISqlComponent> removedComponents = new List<ISqlComponent>();
                    // The explicit element type in the foreach casts each old item to a key/value
                    // pair, so an item of another type would raise InvalidCastException.
                    foreach(KeyValuePair<object, SqlCeSelectTableCollection.SqlCeSelectTableItem> table in e.OldItems)
                    {
                        // Every schema column of every cleared table is collected before any
                        // sub-condition is inspected.
                        foreach(Column column in table.Value.Table.Columns.Schema)
                        {
                            removedSchemaColumn.Add(column);
                        }
                    }
                    // If the cleared tables had no schema columns, no sub-condition can refer to
                    // them and the scan is skipped.
                    if(removedSchemaColumn.Count > 0)
                    {
                        ICondition condition = null;
                        Column column = null;
                        // Only components that are conditions are inspected. Brackets, operators
                        // and any other component kinds are never removed by this handler.
                        foreach(ISqlComponent component in this.components.Keys)
                        {
                            if(component is ICondition)
                            {
                                condition = component as ICondition;
                                foreach(object value in condition.Operands)
                                {
                                    if(value is Column)
                                    {
                                        column = value as Column;
                                        // An operand matches when its SourceColumn is one of the
                                        // cleared schema columns. For example, if table A with
                                        // columns Id and Name was cleared, a comparison on A.Id is
                                        // removed and a LIKE on a column of table B stays.
                                        if(removedSchemaColumn.Contains(column.SourceColumn))
                                        {
                                            removedComponents.Add(component);
                                            // Stops after the first matching operand, so a
                                            // condition that refers to several cleared columns is
                                            // listed only once.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Removal happens in a second loop. Removing inside the loop over
                        // components.Keys would change that collection while it is being
                        // enumerated.
                        foreach(ISqlComponent component in removedComponents)
                        {
                            this.RemoveComponent(component);
                        }
                        // The condition is marked changed only when at least one sub-condition was
                        // actually removed, so a Clear that touches nothing does not force the SQL
                        // to be rebuilt.
                        if(removedComponents.Count > 0)
                        {
                            this.Changed = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 表示使用(NOT) BETWEEN 的条件或子条件表达式。
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            /// <summary>
            /// The table collection used to look up column operands. It is shared with the owning
            /// InnerCondition and never replaced here.
            /// </summary>
            private SqlCeSelectTableCollection tables;
            /// <summary>
            /// Written by InnerCondition and then overwritten by every operand component
            /// CreateBetweenComponent builds, so it reflects the operand that was set last.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置该条件的 Microsoft SQL CE 的数据类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get
                {
                    return this.sqlDbType;
                }
                // The setter is protected internal so InnerCondition can assign the type while
                // outside callers can only read it.
                protected internal set
                {
                    this.sqlDbType = value;
                }
            }

            /// <summary>
            /// 初始化 BetweenCondition 类的新实例。
            /// </summary>
            /// <param name="tables">查询表集合。</param>
            /// <param name="container">一个 ISqlContainer 对象，即该表达式的容器。</param>
            public BetweenCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Only stores the collection. Operand components are built later, when operands
                // are assigned.
                this.tables = tables;
            }

            /// <summary>
            /// 获取具体数据库的数据库工厂。
            /// </summary>
            /// <returns>具体数据库的数据库工厂。</returns>
            protected override  Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            /// <summary>
            /// 设置左运算数。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            protected override void SetLeftOperand(object value)
            {
                // Both sides are object, so != compares references. A newly boxed 5 differs from a
                // stored boxed 5, so assigning the same number again rebuilds the component.
                if(this.leftOperand != value)
                {
                    // Null is rejected only once the value differs from the stored one. While the
                    // stored operand is still null, passing null matches it and returns without
                    // throwing.
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.leftOperand = value;
                    // The previous component is removed before the new one is built, so the
                    // condition never holds two left components at the same time.
                    if(this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                    // Puts the left operand first in the component order, ahead of the range
                    // bounds.
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// 设置值范围的最小值。
            /// </summary>
            /// <param name="value">值范围的最小值。</param>
            protected override void SetMinValue(object value)
            {
                // Same reference check and null rule as the left operand, applied to the lower
                // bound.
                if(this.minValue != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.minValue = value;
                    if(this.minComponent != null)
                    {
                        // Drops the old lower-bound component before its replacement is created
                        // and placed by ArrangeMinComponent.
                        this.RemoveComponent(this.minComponent);
                    }
                    this.minComponent = this.CreateMinComponent(value);
                    this.ArrangeMinComponent();
                }
            }

            /// <summary>
            /// 设置值范围的最大值。
            /// </summary>
            /// <param name="value">值范围的最大值</param>
            protected override void SetMaxValue(object value)
            {
                // Same reference check and null rule as the other two setters, applied to the
                // upper bound.
                if(this.maxValue != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.maxValue = value;
                    if(this.maxComponent != null)
                    {
                        // Drops the old upper-bound component before its replacement is created
                        // and placed by ArrangeMaxComponent.
                        this.RemoveComponent(this.maxComponent);
                    }
                    this.maxComponent = this.CreateMaxComponent(value);
                    this.ArrangeMaxComponent();
                }
            }

            /// <summary>
            /// 增加一个子组件。
            /// </summary>
            /// <param name="component">子组件。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Column and value components fill the three operand slots. Other SqlComponent
                // instances pass straight through, and anything else is refused.
                if((component is SqlCeSelectColumn) || (component is SqlCeValueComponent))
                {
                    if(component == this.leftComponent)
                    {
                        // The current left component is added only if it is not already sited in
                        // this container, so the same component is never added twice.
                        if(this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else if(component == this.minComponent)
                    {
                        // Same rule for the current lower-bound component.
                        if(this.minComponent.Site == null || this.minComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else if(component == this.maxComponent)
                    {
                        // Same rule for the current upper-bound component.
                        if(this.maxComponent.Site == null || this.maxComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else
                    {
                        // A component that is not yet assigned to a slot takes the first empty
                        // slot, in the order left, min, max.
                        if(this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddComponent(component);
                        }
                        else if(this.minComponent == null)
                        {
                            this.minComponent = component;
                            base.AddComponent(component);
                        }
                        else if(this.maxComponent == null)
                        {
                            this.maxComponent = component;
                            base.AddComponent(component);
                        }
                        else
                        {
                            // A fourth column or value component, added when all three slots are
                            // taken, raises the component-exists error.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if(component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists the three component types this condition accepts.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[3] { typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// 根据左运算数的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // All three operands share one builder, so a column or a value is handled the same
                // way in any position.
                return this.CreateBetweenComponent(value);
            }

            /// <summary>
            /// 根据值范围的最小值的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">值范围的最小值的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateMinComponent(object value)
            {
                // The lower bound goes through the same builder, which also overwrites sqlDbType
                // with the bound's type.
                return this.CreateBetweenComponent(value);
            }

            /// <summary>
            /// 根据值范围的最大值的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">值范围的最大值的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateMaxComponent(object value)
            {
                // The upper bound goes through the same builder. It is set last by InnerCondition,
                // so its type is the one that remains in sqlDbType.
                return this.CreateBetweenComponent(value);
            }

            private ISqlComponent CreateBetweenComponent(object value)
            {
                SqlCeSelectColumn column;
                ISqlComponent component = null;

                if(value is Column)
                {
                    Column targetColumn = value as Column;
                    column = null;
                    try
                    {
                        // Two-step lookup: the select table is found by the column's DataSchema,
                        // then the select column is found by the column inside that table.
                        column = this.tables[targetColumn.DataSchema].Columns[targetColumn];
                        if(column == null)
                        {
                            // A null result is turned into an exception, so the catch below
                            // handles a missing table, a missing column and a null table
                            // collection the same way.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Every lookup failure is reported as a missing column, identified by the
                        // column's name.
                        ExceptionHelper.ThrowColumnNotFound(targetColumn.Name);
                    }
                    // The found select column is wrapped in a JoinSelectColumn with this as
                    // container, so it registers its SQL with this condition.
                    component = new JoinSelectColumn(column, (ISqlContainer)this);
                    // For a column operand, the SqlDbType comes from the column's DbType, not from
                    // the type the caller passed.
                    this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(targetColumn.DbType);
                }
                else if(value is ISelect)
                {
                    // A subquery cannot be used as a BETWEEN operand in a join condition.
                    ExceptionHelper.ThrowInvalidComponent("value", value);
                }
                else
                {
                    if(value != null)
                    {
                        // For a literal, the SqlDbType comes from the value's CLR type through the
                        // mapper's default mapping.
                        this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                        component = new SqlCeValueComponent(this.sqlDbType, value, (ISqlContainer)this);
                    }
                    else
                    {
                        // A null value is typed as NVarChar. The three Set overrides in this class
                        // never pass null here, because they throw first.
                        this.sqlDbType = SqlDbType.NVarChar;
                        component = new SqlCeValueComponent(this.sqlDbType, value, (ISqlContainer)this);
                    }
                }
                return component;
            }
        }

        // 表示关联条件中使用的查询列。
        private sealed class JoinSelectColumn : SqlCeSelectColumn
        {
            /// <summary>
            /// Wraps an existing select column, so the column keeps its table and alias while it is
            /// sited in the join condition.
            /// </summary>
            internal JoinSelectColumn(SqlCeSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Builds the select column from a schema column and its select table, with the join
            /// condition as container.
            /// </summary>
            internal JoinSelectColumn(Column column, SqlCeSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            /// <summary>
            /// 生成该组件的 SQL 语句并注册到容器中。
            /// </summary>
            /// <returns>是否生成成功。</returns>
            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                // SQL is registered only when the column changed. An unchanged column skips
                // registration and still reports success.
                if(base.Changed)
                {
                    // With no container, nothing is registered, but Changed is still cleared and
                    // true is returned.
                    ISqlContainer container = this.GetSqlContainer();
                    if(container != null)
                    {
                        // The column is registered under its SqlOrderName, which decides where its
                        // SQL falls in the container's output.
                        container.RegisterSql(this, this.SqlOrderName);
                    }
                    result = true;
                    // Clearing Changed means that a second call with no edits in between returns
                    // true without registering again.
                    base.Changed = false;
                }
                else
                {
                    result = true;
                }
                // Every path sets result to true, so this builder never reports a failure.
                return result;
            }
        }

        /// <summary>
        /// 表示使用比较运算符的条件或子条件表达式。
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            /// <summary>
            /// The table collection used to look up column operands, shared with the owning
            /// InnerCondition.
            /// </summary>
            private SqlCeSelectTableCollection tables;
            /// <summary>
            /// Overwritten by each operand component CreateComparisonComponent builds, so it
            /// follows the last operand assigned.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置该条件的 Microsoft SQL CE 的数据类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get
                {
                    return this.sqlDbType;
                }
                // The setter is protected internal so InnerCondition can assign the type while
                // outside callers can only read it.
                protected internal set
                {
                    this.sqlDbType = value;
                }
            }

            /// <summary>
            /// 使用默认的等于操作符初始化 ComparisonCondition 类的新实例。
            /// </summary>
            /// <param name="tables">查询表集合。</param>
            /// <param name="container">一个 ISqlContainer 对象，即该表达式的容器。</param>
            public ComparisonCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                // This constructor fixes the operator to Equal. The other constructor takes the
                // operator explicitly.
                this.tables = tables;
            }

            /// <summary>
            /// 使用指定的操作符初始化 ComparisonCondition 类的新实例。
            /// </summary>
            /// <param name="op">比较运算符。</param>
            /// <param name="tables">查询表集合。</param>
            /// <param name="container">一个 ISqlContainer 对象，即该表达式的容器。</param>
            public ComparisonCondition(ComparisonOperator op, SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                // Only stores the collection. Operand components are built once operands are
                // assigned.
                this.tables = tables;
            }

            /// <summary>
            /// 获取具体数据库的数据库工厂。
            /// </summary>
            /// <returns>具体数据库的数据库工厂。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            /// <summary>
            /// 设置左运算数。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            protected override void SetLeftOperand(object value)
            {
                // The reference check and null rule are the same as in BetweenCondition: null is
                // rejected only when it differs from the stored operand.
                if(this.leftOperand != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.leftOperand = value;
                    if(this.leftOperandComponent != null)
                    {
                        // The previous left component is removed first, so only one left component
                        // is ever present.
                        this.RemoveComponent(this.leftOperandComponent);
                    }
                    this.leftOperandComponent = this.CreateLeftComponent(value);
                    // Keeps the left operand at the front, before the operator component.
                    this.MoveFirst(this.leftOperandComponent);
                }
            }

            /// <summary>
            /// 设置右运算数。
            /// </summary>
            /// <param name="value">右运算数的值。</param>
            protected override void SetRightOperand(object value)
            {
                // Same reference check and null rule, applied to the right operand.
                if(this.rightOperand != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.rightOperand = value;
                    if(this.rightOperandComponent != null)
                    {
                        // The previous right component is removed before the replacement is built.
                        this.RemoveComponent(this.rightOperandComponent);
                    }
                    this.rightOperandComponent = this.CreateRightComponent(value);
                    // After the right operand is replaced, the rebuild ends with the inherited
                    // Initialize rather than a positioning call such as MoveFirst.
                    this.Initialize();
                }
            }

            /// <summary>
            /// 增加一个子组件。
            /// </summary>
            /// <param name="component">子组件。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Column and value components fill the left and right slots. The operator
                // component is accepted separately below.
                if((component is SqlCeSelectColumn) || (component is SqlCeValueComponent))
                {
                    if(component == this.leftOperandComponent)
                    {
                        // The current left component is re-added only when it is not already sited
                        // in this container.
                        if(this.leftOperandComponent.Site == null || this.leftOperandComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else if(component == this.rightOperandComponent)
                    {
                        // Same rule for the current right component.
                        if(this.rightOperandComponent.Site == null || this.rightOperandComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else
                    {
                        // An unassigned component fills the left slot first, then the right slot.
                        if(this.leftOperandComponent == null)
                        {
                            this.leftOperandComponent = component;
                            base.AddComponent(component);
                        }
                        else if(this.rightOperandComponent == null)
                        {
                            this.rightOperandComponent = component;
                            base.AddComponent(component);
                        }
                        else
                        {
                            // A third column or value component raises the component-exists error.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if(component is ComparisonOperatorComponent)
                {
                    // Unlike BETWEEN and LIKE, which accept any SqlComponent here, only the
                    // comparison operator component is accepted besides the operands.
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists the three component types this condition accepts.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[3] { typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(ComparisonOperatorComponent) });
                }
            }

            /// <summary>
            /// 根据左运算数的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // Both sides share one builder, so a column may appear on either side of the
                // operator.
                return this.CreateComparisonComponent(value);
            }
            
            /// <summary>
            /// 根据右运算数的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">右运算数的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                // The right side goes through the same builder, which overwrites sqlDbType with
                // the right operand's type.
                return this.CreateComparisonComponent(value);
            }

            private ISqlComponent CreateComparisonComponent(object value)
            {
                SqlCeSelectColumn column;
                ISqlComponent component = null;

                if(value is Column)
                {
                    Column targetColumn = value as Column;
                    column = null;
                    try
                    {
                        // The select table is found by DataSchema and then the column within it. A
                        // failure at either step falls into the catch.
                        column = this.tables[targetColumn.DataSchema].Columns[targetColumn];
                        if(column == null)
                        {
                            // A null column is turned into an exception so it is reported in the
                            // same way as a missing table.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Every lookup failure is reported as a missing column, identified by the
                        // column's name.
                        ExceptionHelper.ThrowColumnNotFound(targetColumn.Name);
                    }
                    // The column is wrapped with this comparison as container.
                    component = new JoinSelectColumn(column, (ISqlContainer)this);
                    // A column operand takes its SqlDbType from the column's DbType.
                    this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(targetColumn.DbType);
                }
                else if(value is ISelect)
                {
                    // Subqueries are refused as comparison operands.
                    ExceptionHelper.ThrowInvalidComponent("value", value);
                }
                else
                {
                    if(value != null)
                    {
                        // A literal is typed from its CLR type through the mapper's default
                        // mapping.
                        this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                        component = new SqlCeValueComponent(this.sqlDbType, value, (ISqlContainer)this);
                    }
                    else
                    {
                        // A null value is typed as NVarChar. The Set overrides here reject null
                        // before this point.
                        this.sqlDbType = SqlDbType.NVarChar;
                        component = new SqlCeValueComponent(this.sqlDbType, value, (ISqlContainer)this);
                    }
                }
                return component;
            }
        }

        /// <summary>
        /// 表示使用IN的条件或子条件表达式。
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition
        {
            /// <summary>
            /// The table collection used to look up the left column and any column among the right
            /// values.
            /// </summary>
            private SqlCeSelectTableCollection tables;
            /// <summary>
            /// Overwritten by every component CreateInComponent builds, left operand and right
            /// values alike, so it follows the last one built.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置该条件的 Microsoft SQL CE 的数据类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get
                {
                    return this.sqlDbType;
                }
                // The setter is protected internal so InnerCondition can assign the type while
                // outside callers can only read it.
                protected internal set
                {
                    this.sqlDbType = value;
                }
            }

            /// <summary>
            /// 初始化 InCondition 类的新实例。
            /// </summary>
            /// <param name="tables">查询表集合。</param>
            /// <param name="container">一个 ISqlContainer 对象，即该表达式的容器。</param>
            public InCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Only stores the collection. Components are built when the operand and the values
                // are assigned.
                this.tables = tables;
            }

            /// <summary>
            /// 获取具体数据库的数据库工厂。
            /// </summary>
            /// <returns>具体数据库的数据库工厂。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            /// <summary>
            /// 设置左运算数。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            protected override void SetLeftOperand(object value)
            {
                // The reference check and null rule are the same as in the other conditions: null
                // throws only when it differs from the stored value.
                if(this.leftValue != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.leftValue = value;
                    if(this.leftComponent != null)
                    {
                        // The old left component is removed before the new one is built.
                        this.RemoveComponent(this.leftComponent);
                    }
                    // The new left component is built but not moved or arranged here.
                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// 增加一个子组件。
            /// </summary>
            /// <param name="component">子组件。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Only one column or value slot exists, for the left operand. The right values
                // arrive through the SqlComponent or SqlContainer branch below.
                if((component is SqlCeSelectColumn) || (component is SqlCeValueComponent))
                {
                    if(component == this.leftComponent)
                    {
                        // The current left component is re-added only when it is not already sited
                        // in this container.
                        if(this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else
                    {
                        // An unassigned column or value component becomes the left operand if that
                        // slot is empty.
                        if(this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddComponent(component);
                        }
                        else
                        {
                            // Any further column or value component, added once the left slot is
                            // taken, raises the component-exists error.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if((component is SqlComponent) || (component is SqlContainer))
                {
                    // Containers are accepted here as well, which the other three conditions do
                    // not allow.
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists the four component types this condition accepts.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[4] { typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(SqlComponent), typeof(SqlContainer) });
                }
            }

            /// <summary>
            /// 根据左运算数的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // The left operand is always sited in this condition.
                return this.CreateInComponent(this, value);
            }

            /// <summary>
            /// 根据右运算数的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">右运算数的值。</param>
            /// <param name="container">该子查询组织器的容器。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                // Right values are sited in the container the caller supplies, which may differ
                // from this condition.
                return this.CreateInComponent(container, value);
            }

            private ISqlComponent CreateInComponent(ISqlContainer container, object value)
            {
                SqlCeSelectColumn column;
                ISqlComponent component = null;

                if(value is Column)
                {
                    Column targetColumn = value as Column;
                    column = null;
                    try
                    {
                        // Same two-step lookup as the other builders, first by DataSchema and then
                        // by column.
                        column = this.tables[targetColumn.DataSchema].Columns[targetColumn];
                        if(column == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Every lookup failure is reported as a missing column, identified by the
                        // column's name.
                        ExceptionHelper.ThrowColumnNotFound(targetColumn.Name);
                    }
                    // The join column is sited in the given container, not necessarily in this
                    // condition.
                    component = new JoinSelectColumn(column, container);
                    // A column operand takes its SqlDbType from the column's DbType.
                    this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(targetColumn.DbType);
                }
                else if(value is ISelect)
                {
                    // Subqueries are refused as IN operands here.
                    ExceptionHelper.ThrowInvalidComponent("value", value);
                }
                else
                {
                    if(value != null)
                    {
                        // The value component is created in the given container and typed from the
                        // value's CLR type.
                        this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                        component = new SqlCeValueComponent(this.sqlDbType, value, container);
                    }
                    else
                    {
                        // A null value is typed as NVarChar and is still wrapped in a value
                        // component.
                        this.sqlDbType = SqlDbType.NVarChar;
                        component = new SqlCeValueComponent(this.sqlDbType, value, container);
                    }
                }
                return component;
            }
        }

        /// <summary>
        /// 表示使用LIKE的条件或子条件表达式。
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            /// <summary>
            /// The table collection used to look up column operands, shared with the owning
            /// InnerCondition.
            /// </summary>
            private SqlCeSelectTableCollection tables;
            /// <summary>
            /// Overwritten by each operand component CreateLikeComponent builds, so it follows the
            /// pattern when the pattern is set last.
            /// </summary>
            private SqlDbType sqlDbType;

            /// <summary>
            /// 获取或设置该条件的 Microsoft SQL CE 的数据类型。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public SqlDbType SqlDbType
            {
                get
                {
                    return this.sqlDbType;
                }
                // The setter is protected internal so InnerCondition can assign the type while
                // outside callers can only read it.
                protected internal set
                {
                    this.sqlDbType = value;
                }
            }

            /// <summary>
            /// 初始化 LikeCondition 类的新实例。
            /// </summary>
            /// <param name="tables">查询表集合。</param>
            /// <param name="container">一个 ISqlContainer 对象，即该表达式的容器。</param>
            public LikeCondition(SqlCeSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Only stores the collection. Components are built once operands are assigned.
                this.tables = tables;
            }

            /// <summary>
            /// 获取具体数据库的数据库工厂。
            /// </summary>
            /// <returns>具体数据库的数据库工厂。</returns>
            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return SqlCeDataFactory.Instance;
            }

            /// <summary>
            /// 设置左运算数。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            protected override void SetLeftOperand(object value)
            {
                // The reference check and null rule are the same as in the other conditions.
                if(this.leftValue != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.leftValue = value;
                    if(this.leftComponent != null)
                    {
                        // The old left component is removed before the replacement is built.
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = this.CreateLeftComponent(value);
                    // Keeps the left operand first, ahead of the LIKE keyword and the pattern.
                    this.MoveFirst(this.leftComponent);
                }
            }
            
            /// <summary>
            /// 设置右运算数。
            /// </summary>
            /// <param name="value">右运算数的值。</param>
            protected override void SetRightOperand(object value)
            {
                // Same reference check and null rule, applied to the pattern.
                if(this.rightValue != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.rightValue = value;
                    if(this.rightComponent != null)
                    {
                        // The old pattern component is removed before the replacement is built.
                        this.RemoveComponent(this.rightComponent);
                    }
                    this.rightComponent = this.CreateRightComponent(value);
                    // ArrangeRightComponent places the new pattern after the left operand.
                    this.ArrangeRightComponent();
                }
            }

            /// <summary>
            /// 增加一个子组件。
            /// </summary>
            /// <param name="component">子组件。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Column and value components fill the left and right slots. Any other
                // SqlComponent passes straight through.
                if((component is SqlCeSelectColumn) || (component is SqlCeValueComponent))
                {
                    if(component == this.leftComponent)
                    {
                        // The current left component is re-added only when it is not already sited
                        // in this container.
                        if(this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else if(component == this.rightComponent)
                    {
                        // Same rule for the current pattern component.
                        if(this.rightComponent.Site == null || this.rightComponent.Site.Container != this)
                        {
                            base.AddComponent(component);
                        }
                    }
                    else
                    {
                        // An unassigned component fills the left slot first, then the pattern
                        // slot.
                        if(this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            base.AddComponent(component);
                        }
                        else if(this.rightComponent == null)
                        {
                            this.rightComponent = component;
                            base.AddComponent(component);
                        }
                        else
                        {
                            // A third column or value component raises the component-exists error.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if(component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists the three component types this condition accepts.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[3] { typeof(SqlCeSelectColumn), typeof(SqlCeValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// 根据左运算数的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">左运算数的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // Both sides share one builder, so either side may be a column or a literal.
                return this.CreateLikeComponent(value);
            }
            
            /// <summary>
            /// 根据右运算数的值创建一个SQL组件。
            /// </summary>
            /// <param name="value">右运算数的值。</param>
            /// <returns>一个Sql组件。</returns>
            protected override ISqlComponent CreateRightComponent(object value)
            {
                // The pattern goes through the same builder and may itself be a column.
                return this.CreateLikeComponent(value);
            }

            private ISqlComponent CreateLikeComponent(object value)
            {
                SqlCeSelectColumn column;
                ISqlComponent component = null;

                if(value is Column)
                {
                    Column targetColumn = value as Column;
                    column = null;
                    try
                    {
                        // Same two-step lookup as the other builders, first by DataSchema and then
                        // by column.
                        column = this.tables[targetColumn.DataSchema].Columns[targetColumn];
                        if(column == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Every lookup failure is reported as a missing column, identified by the
                        // column's name.
                        ExceptionHelper.ThrowColumnNotFound(targetColumn.Name);
                    }
                    // The column is wrapped with this LIKE condition as container.
                    component = new JoinSelectColumn(column, (ISqlContainer)this);
                    // A column operand takes its SqlDbType from the column's DbType.
                    this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(targetColumn.DbType);
                }
                else if(value is ISelect)
                {
                    // Subqueries are refused as LIKE operands.
                    ExceptionHelper.ThrowInvalidComponent("value", value);
                }
                else
                {
                    if(value != null)
                    {
                        // A literal pattern is typed from its CLR type, for example the mapper's
                        // default for String when a string is passed.
                        this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                        component = new SqlCeValueComponent(this.sqlDbType, value, (ISqlContainer)this);
                    }
                    else
                    {
                        // A null value is typed as NVarChar. The Set overrides here reject null
                        // before this point.
                        this.sqlDbType = SqlDbType.NVarChar;
                        component = new SqlCeValueComponent(this.sqlDbType, value, (ISqlContainer)this);
                    }
                }
                return component;
            }
        }

        /// <summary>
        /// 初始化 SqlCeJoinOn 类的新实例。
        /// </summary>
        /// <param name="tables">查询表集合。</param>
        /// <param name="container">一个 ISqlContainer 对象，即该表达式的容器。</param>
        public SqlCeJoinOn(SqlCeSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            // Assigned through the property so that an InnerCondition that already exists also
            // receives the collection.
            this.Tables = tables;
        }

        /// <summary>
        /// 开启一个圆括号子表达式。
        /// </summary>
        /// <returns>返回开启圆括号后的表达式。</returns>
        public new SqlCeJoinOn OpenCurveBracket()
        {
            // The base result is cast back so chaining keeps the SqlCe-specific overloads. It
            // becomes null if the base returns another type.
            return base.OpenCurveBracket() as SqlCeJoinOn;
        }
        
        /// <summary>
        /// 关闭一个圆括号子表达式。
        /// </summary>
        /// <returns>返回关闭圆括号后的表达式。</returns>
        public new SqlCeJoinOn CloseCurveBracket()
        {
            // Same cast as OpenCurveBracket, so chaining can continue after closing a bracket.
            return base.CloseCurveBracket() as SqlCeJoinOn;
        }

        /// <summary>
        /// 设置为AND操作符。
        /// </summary>
        /// <returns>返回设置AND操作符后的表达式。</returns>
        public new SqlCeJoinOn And()
        {
            // Cast back so the next call in the chain resolves to the SqlCe overloads.
            return base.And() as SqlCeJoinOn;
        }

        /// <summary>
        /// 设置为OR操作符。
        /// </summary>
        /// <returns>返回设置OR操作符后的表达式。</returns>
        public new SqlCeJoinOn Or()
        {
            // Cast back so the next call in the chain resolves to the SqlCe overloads.
            return base.Or() as SqlCeJoinOn;
        }

        /// <summary>
        /// 指定使用BETWEEN的表达式的属性。如果已经存在了BETWEEN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="minValue">值范围的最小值的值。</param>
        /// <param name="maxValue">值范围的最大值的值。</param>
        /// <returns>返回创建BETWEEN以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
        {
            // Forwards to the inner condition and returns this, so the chain stays on the join
            // clause.
            this.pCondition.Between(sqlDbType, leftValue, minValue, maxValue);
            return this;
        }
        
        /// <summary>
        /// 指定使用BETWEEN的表达式的属性，并创建一个BETWEEN表达式并返回。如果已经存在了BETWEEN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="minValue">值范围的最小值的值。</param>
        /// <param name="maxValue">值范围的最大值的值。</param>
        /// <param name="cond">当前操作所创建或使用的BETWEEN表达式。</param>
        /// <returns>返回创建BETWEEN以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            // The out parameter is passed straight through, so cond is the object the inner
            // condition created.
            this.pCondition.Between(sqlDbType, leftValue, minValue, maxValue, out cond);
            return this;
        }
        
        /// <summary>
        /// 指定使用比较操作符的表达式的属性。如果已经存在了比较表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <returns>返回创建比较操作符以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            // Forwards the operator and both operands unchanged.
            this.pCondition.Compare(sqlDbType, leftValue, op, rightValue);
            return this;
        }
        
        /// <summary>
        /// 指定使用比较操作符的表达式的属性，并创建一个比较操作符表达式并返回。如果已经存在了比较表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <param name="cond">当前操作所创建或使用的比较操作符表达式。</param>
        /// <returns>返回创建比较操作符以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
        {
            // cond receives the comparison the inner condition created.
            this.pCondition.Compare(sqlDbType, leftValue, op, rightValue, out cond);
            return this;
        }
        
        /// <summary>
        /// 指定使用IN的表达式的属性，并创建一个IN表达式并返回。如果已经存在了IN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValues">右运算数数组的值。</param>
        /// <returns>返回创建IN表达式以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // The params array is forwarded as is, so the values keep their order.
            this.pCondition.In(sqlDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 指定使用IN的表达式的属性，并创建一个IN表达式并返回。如果已经存在了IN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="cond">当前操作所创建或使用的IN表达式。</param>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValues">右运算数数组的值。</param>
        /// <returns>返回创建IN以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // cond receives the IN condition the inner condition created, with its right values
            // already appended.
            this.pCondition.In(out cond, sqlDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 指定使用LIKE的表达式的属性，并创建一个LIKE表达式并返回。如果已经存在了LIKE表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <returns>返回创建LIKE以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn Like(SqlDbType sqlDbType, object leftValue, object rightValue)
        {
            // Forwards the operand and the pattern unchanged.
            this.pCondition.Like(sqlDbType, leftValue, rightValue);
            return this;
        }
        
        /// <summary>
        /// 指定使用LIKE的表达式的属性，并创建一个LIKE表达式并返回。如果已经存在了LIKE表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="sqlDbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <param name="cond">当前操作所创建或使用的LIKE表达式。</param>
        /// <returns>返回创建LIKE以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlCeJoinOn Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            // cond receives the LIKE condition the inner condition created.
            this.pCondition.Like(sqlDbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// 指定使用BETWEEN的表达式的属性，并创建一个BETWEEN表达式并返回。如果已经存在了BETWEEN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="minValue">值范围的最小值的值。</param>
        /// <param name="maxValue">值范围的最大值的值。</param>
        /// <returns>返回创建BETWEEN以后的表达式。</returns>
        public new SqlCeJoinOn Between(Column column, object minValue, object maxValue)
        {
            // The column supplies both the type and the left operand. A null column throws
            // NullReferenceException at column.DbType before anything changes.
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// 指定使用BETWEEN的表达式的属性，并创建一个BETWEEN表达式并返回。如果已经存在了BETWEEN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="minValue">值范围的最小值的值。</param>
        /// <param name="maxValue">值范围的最大值的值。</param>
        /// <param name="cond">当前操作所创建或使用的BETWEEN表达式。</param>
        /// <returns>返回创建BETWEEN以后的表达式。</returns>
        public new SqlCeJoinOn Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // The out argument has the base type, so this call resolves to the DbType overload
            // with a base-typed out parameter.
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// 指定使用BETWEEN的表达式的属性，并创建一个BETWEEN表达式并返回。如果已经存在了BETWEEN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="minValue">值范围的最小值的值。</param>
        /// <param name="maxValue">值范围的最大值的值。</param>
        /// <returns>返回创建BETWEEN以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // Maps the DbType to its default SqlDbType and continues with the SqlDbType overload.
            return this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// 指定使用BETWEEN的表达式的属性，并创建一个BETWEEN表达式并返回。如果已经存在了BETWEEN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="minValue">值范围的最小值的值。</param>
        /// <param name="maxValue">值范围的最大值的值。</param>
        /// <param name="cond">当前操作所创建或使用的BETWEEN表达式。</param>
        /// <returns>返回创建BETWEEN以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // The local has the nested type because an out argument must match the parameter type
            // exactly. It is widened to the base type afterwards.
            BetweenCondition _cond = null;
            SqlCeJoinOn _on = this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out _cond);
            cond = _cond;
            return _on;
        }

        /// <summary>
        /// 指定使用比较操作符的表达式的属性，并创建一个比较操作符表达式并返回。如果已经存在了比较表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="value">右运算数的值。</param>
        /// <returns>返回创建比较操作符以后的表达式。</returns>
        public new SqlCeJoinOn Compare(Column column, ComparisonOperator op, object value)
        {
            // Uses the column's own DbType and passes the column itself as the left operand.
            return this.Compare(column.DbType, column, op, value);

        }

        /// <summary>
        /// 指定使用比较操作符的表达式的属性，并创建一个比较操作符表达式并返回。如果已经存在了比较表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="value">右运算数的值。</param>
        /// <param name="cond">当前操作所创建或使用的比较操作符表达式。</param>
        /// <returns>返回创建比较操作符以后的表达式。</returns>
        public new SqlCeJoinOn Compare(Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // The out argument has the base type, so this call resolves to the DbType overload
            // with a base-typed out parameter.
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        /// <summary>
        /// 指定使用比较操作符的表达式的属性，并创建一个比较操作符表达式并返回。如果已经存在了比较表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <returns>返回创建比较操作符以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            // Maps the DbType to its default SqlDbType and continues with the SqlDbType overload.
            return this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
        }
        
        /// <summary>
        /// 指定使用比较操作符的表达式的属性，并创建一个比较操作符表达式并返回。如果已经存在了比较表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <param name="cond">当前操作所创建或使用的比较操作符表达式。</param>
        /// <returns>返回创建比较操作符以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // Declared with the nested type so it can be passed as the out argument, then assigned
            // to the base-typed cond.
            ComparisonCondition _cond = null;
            SqlCeJoinOn _on = this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out _cond);
            cond = _cond;
            return _on;
        }

        /// <summary>
        /// 指定使用IN的表达式的属性，并创建一个IN表达式并返回。如果已经存在了IN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="rightValues">右运算数数组的值。</param>
        /// <returns>返回创建IN以后的表达式。</returns>
        public new SqlCeJoinOn In(Column column, params object[] rightValues)
        {
            // The column gives the type and the left operand. The right values are forwarded as
            // the same array.
            return this.In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// 指定使用IN的表达式的属性，并创建一个IN表达式并返回。如果已经存在了IN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="rightValues">右运算数数组的值。</param>
        /// <param name="cond">当前操作所创建或使用的IN表达式。</param>
        /// <returns>返回创建IN以后的表达式。</returns>
        public new SqlCeJoinOn In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            // cond is declared with the base type, so this call reaches the DbType overload with a
            // base-typed out parameter.
            return this.In(out cond, column.DbType, column, rightValues);
        }

        /// <summary>
        /// 指定使用IN的表达式的属性，并创建一个IN表达式并返回。如果已经存在了IN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValues">右运算数数组的值。</param>
        /// <returns>返回创建IN以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn In(DbType dbType, object leftValue, params object[] rightValues)
        {
            // Maps the DbType and continues with the SqlDbType overload.
            return this.In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// 指定使用IN的表达式的属性，并创建一个IN表达式并返回。如果已经存在了IN表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValues">右运算数数组的值。</param>
        /// <param name="cond">当前操作所创建或使用的IN表达式。</param>
        /// <returns>返回创建IN以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn In(out Telremex.Data.Common.InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            // Declared with the nested type to match the out parameter exactly, then widened into
            // cond.
            InCondition _cond = null;
            SqlCeJoinOn _on = this.In(out _cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
            cond = _cond;
            return _on;
        }

        /// <summary>
        /// 指定使用LIKE的表达式的属性，并创建一个LIKE表达式并返回。如果已经存在了LIKE表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="value">右运算数的值。</param>
        /// <returns>返回创建LIKE以后的表达式。</returns>
        public new SqlCeJoinOn Like(Column column, object value)
        {
            // The column gives the type and the left operand, and value becomes the pattern.
            return this.Like(column.DbType, column, value);
        }

        /// <summary>
        /// 指定使用LIKE的表达式的属性，并创建一个LIKE表达式并返回。如果已经存在了LIKE表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="column">左运算数的列。</param>
        /// <param name="value">右运算数的值。</param>
        /// <param name="cond">当前操作所创建或使用的LIKE表达式。</param>
        /// <returns>返回创建LIKE以后的表达式。</returns>
        public new SqlCeJoinOn Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
        {
            // cond is declared with the base type, so this call reaches the DbType overload with a
            // base-typed out parameter.
            return this.Like(column.DbType, column, value, out cond);
        }

        /// <summary>
        /// 指定使用LIKE的表达式的属性，并创建一个LIKE表达式并返回。如果已经存在了LIKE表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <returns>返回创建LIKE以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn Like(DbType dbType, object leftValue, object rightValue)
        {
            // Maps the DbType and continues with the SqlDbType overload.
            return this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// 指定使用LIKE的表达式的属性，并创建一个LIKE表达式并返回。如果已经存在了LIKE表达式，则重新设置原表达式的属性。
        /// </summary>
        /// <param name="dbType">数据类型。</param>
        /// <param name="leftValue">左运算数的值。</param>
        /// <param name="rightValue">右运算数的值。</param>
        /// <param name="cond">当前操作所创建或使用的LIKE表达式。</param>
        /// <returns>返回创建LIKE以后的表达式。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeJoinOn Like(DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
        {
            // Declared with the nested type to match the out parameter exactly, then widened into
            // cond.
            LikeCondition _cond = null;
            SqlCeJoinOn _on = this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out _cond);
            cond = _cond;
            return _on;
        }

        /// <summary>
        /// 获取具体数据库的数据库工厂。
        /// </summary>
        /// <returns>具体数据库的数据库工厂。</returns>
        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            // Returns the shared SQL CE factory for this clause, as the nested conditions do.
            return SqlCeDataFactory.Instance;
        }

        /// <summary>
        /// 创建一个复杂表达式。
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The new object is not stored by this method; pCondition reads it back through
            // complexCondition. It takes the table collection held when it is built, and later
            // replacements reach it through the Tables setter.
            new InnerCondition(this.tables, this);
        }
    }
}
