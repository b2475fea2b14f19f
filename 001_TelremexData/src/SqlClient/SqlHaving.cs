/*
 * Builds the HAVING clause of a SQL Server query, where every column operand must come from one
 * shared collection of grouped columns. The public Between, Compare, In and Like factories each
 * create a nested condition bound to that collection and to this container. They set its type and
 * operands, mapping DbType overloads to a SqlDbType through SqlDbTypeMapper. The base class's
 * Create* overrides route into the same factories, so generic callers also get the SQL Server
 * condition types. Each condition turns its operands into components: a grouped column, a
 * subquery, or a literal value. The class listens to the column collection and drops conditions
 * whose columns are removed from it.
 */
namespace Telremex.Data.SqlClient {
    using Telremex.Data.Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;

    public sealed class SqlHaving : Having {
        /// <summary>
        /// Held by reference and passed to every condition created here, so later lookups and the
        /// removal handler see the collection's current contents rather than a snapshot.
        /// </summary>
        private SqlGroupByColumnCollection _columns;
        
        /// <summary>
        /// The base constructor runs first; ConstructSelectColumns then finds _columns still null,
        /// so it skips Clear and only subscribes to the collection. If columns is null, nothing is
        /// subscribed, and any later Column operand fails its lookup with the ArgumentException
        /// raised in CreateComponent.
        /// </summary>
        public SqlHaving(SqlGroupByColumnCollection columns, ISqlContainer container) : base(container) {
            ConstructSelectColumns(columns);
        }

        /// <summary>
        /// The SqlDbType set here is reassigned by the condition's CreateComponent each time it
        /// converts an operand, so the explicit type lasts only until an operand is converted.
        /// </summary>
        public SqlHaving.BetweenCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue) {
            SqlHaving.BetweenCondition condition = new SqlHaving.BetweenCondition(_columns, this);
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            condition.MinValue = minValue;
            condition.MaxValue = maxValue;
            return condition;
        }

        /// <summary>
        /// The column is both the left operand and the source of the type: column.DbType goes
        /// through the DbType overload, which maps it and lands in the SqlDbType overload.
        /// </summary>
        public SqlHaving.BetweenCondition Between(Column column, object minValue, object maxValue) {
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Advanced browsable state hides this overload from default IntelliSense listings; the
        /// DbType is turned into the mapper's default SqlDbType before delegating.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving.BetweenCondition Between(DbType dbType, object leftValue, object minValue, object maxValue) {
            return Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// The operator goes to the condition's constructor rather than through a property, and the
        /// left and right operands are then assigned.
        /// </summary>
        public SqlHaving.ComparisonCondition Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue) {
            SqlHaving.ComparisonCondition condition = new SqlHaving.ComparisonCondition(op, _columns, this);
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            condition.RightOperand = rightValue;
            return condition;
        }

        /// <summary>
        /// Example: Compare(col, op, 10) becomes Compare(col.DbType, col, op, 10) and then
        /// Compare(mapped type, col, op, 10).
        /// </summary>
        public SqlHaving.ComparisonCondition Compare(Column column, CompareOperator op, object value) {
            return Compare(column.DbType, column, op, value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving.ComparisonCondition Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue) {
            return Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// The right values are appended to whatever RightOperands already holds; calling with no
        /// values passes an empty params array, so nothing is added.
        /// </summary>
        public SqlHaving.InCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues) {
            SqlHaving.InCondition condition = new SqlHaving.InCondition(_columns, this);
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            condition.RightOperands.AddRange(rightValues);
            return condition;
        }

        public SqlHaving.InCondition In(Column column, params object[] rightValues) {
            return In(column.DbType, column, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving.InCondition In(DbType dbType, object leftValue, params object[] rightValues) {
            return In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        public SqlHaving.LikeCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue) {
            SqlHaving.LikeCondition condition = new SqlHaving.LikeCondition(_columns, this);
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            condition.RightOperand = rightValue;
            return condition;
        }

        public SqlHaving.LikeCondition Like(Column column, object value) {
            return Like(column.DbType, column, value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlHaving.LikeCondition Like(DbType dbType, object leftValue, object rightValue) {
            return Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Supplies the SQL Server factory singleton to the base class; each nested condition
        /// overrides this the same way.
        /// </summary>
        protected override DataFactory GetDataFactory() {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// The equality check avoids subscribing the same handler twice to one collection. When
        /// switching collections, existing components are cleared before the old handler is
        /// unhooked, and only then is the new collection stored and hooked.
        /// </summary>
        private void ConstructSelectColumns(SqlGroupByColumnCollection columns) {
            if (_columns != columns) {
                if (_columns != null) {
                    Clear();
                    _columns.CollectionChanged -= new Telremex.Collections.NotifyCollectionChangedEventHandler(this.OnSelectColumnsChanged);
                }
                _columns = columns;
                _columns.CollectionChanged += new Telremex.Collections.NotifyCollectionChangedEventHandler(this.OnSelectColumnsChanged);
            }
        }

        /// <summary>
        /// The Column form and the DbType form are chained: CreateBetween(col, a, b) calls
        /// CreateBetween(col.DbType, col, a, b), which maps the type and calls the public Between.
        /// The result is therefore a SqlHaving.BetweenCondition, returned as the common base type.
        /// </summary>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue) {
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }
        
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue) {
            return Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Same chain as CreateBetween, ending in the public Compare with the mapped SqlDbType.
        /// </summary>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value) {
            return CreateCompare(column.DbType, column, op, value);
        }

        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue) {
            return Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// Same chain, ending in the public In; the params array is passed through unchanged.
        /// </summary>
        protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues) {
            return CreateIn(column.DbType, column, rightValues);
        }

        protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues) {
            return In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Same chain, ending in the public Like with the mapped SqlDbType.
        /// </summary>
        protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value) {
            return CreateLike(column.DbType, column, value);
        }

        protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue) {
            return Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Only Remove notifications are handled; additions and other actions leave existing
        /// conditions alone. Matching components are first collected and then removed in a second
        /// loop, because removing them while enumerating Components.Keys would change the
        /// collection being walked. Example: if grouped column X leaves the collection, a condition
        /// built by Compare(X, op, 10) has a Column operand whose Expression is in OldItems, so it
        /// is removed; conditions on other columns stay.
        /// </summary>
        private void OnSelectColumnsChanged(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e) {
            if (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove) {
                List<ISqlComponent> removedItems = new List<ISqlComponent>();
                if (e.OldItems != null && e.OldItems.Count > 0) {
                    ICondition condition = null;
                    Column column = null;
                    foreach (ISqlComponent component in Components.Keys) {
                        // Only ICondition components are inspected; among their operands, only
                        // Column instances are compared against the removed items.
                        if (component is ICondition) {
                            condition = component as ICondition;
                            foreach (object obj2 in condition.Operands) {
                                if (obj2 is Column) {
                                    column = obj2 as Column;
                                    if (e.OldItems.Contains(column.Expression)) {
                                        removedItems.Add(component);
                                    }
                                }
                            }
                        }
                    }
                    foreach (ISqlComponent component2 in removedItems) {
                        this.RemoveComponent(component2);
                    }
                }
            }
        }
        
        /// <summary>
        /// Condition with a comparison operator whose operands are resolved against the grouped
        /// column collection.
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition {
            private SqlGroupByColumnCollection _columns;
            private SqlDbType _SqlDbType;

            public SqlDbType SqlDbType {
                get {
                    return _SqlDbType;
                }
                set {
                    _SqlDbType = value;
                }
            }

            /// <summary>
            /// Without an explicit operator, the condition compares with Equal.
            /// </summary>
            public ComparisonCondition(SqlGroupByColumnCollection columns, ISqlContainer container) : this(CompareOperator.Equal, columns, container) {
            }

            public ComparisonCondition(CompareOperator op, SqlGroupByColumnCollection columns, ISqlContainer container) : base(op, container) {
                _columns = columns;
            }

            protected override DataFactory GetDataFactory() {
                return SqlDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Resolves one operand into a component and records its SqlDbType, overwriting
            /// whatever type the previous operand set. A Column must be present in _columns: a null
            /// result or any exception from the indexer becomes an ArgumentException, so columns
            /// outside the grouped set are rejected. A found column is wrapped in
            /// HavingSelectColumn and typed from its DbType. A SqlSelectFrom subquery is added to
            /// the container as it is and typed Variant. Any other non-null value is typed from its
            /// runtime type, and null becomes a Variant value component holding null.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent operand = null;
                if (value is Column) {
                    Column column = value as Column;
                    SqlSelectColumn column2 = null;
                    try {
                        column2 = _columns[column];
                        if (column2 == null) {
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException("Unselected Column not allowed.");
                    }
                    operand = new SqlHaving.HavingSelectColumn(column2, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom) {
                    operand = value as SqlSelectFrom;
                    container.Add(operand);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null) {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                else {
                    SqlDbType = SqlDbType.Variant;
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                return operand;
            }
        }
        
        /// <summary>
        /// LIKE condition whose operands follow the same resolution rules as ComparisonCondition,
        /// including the rejection of ungrouped columns.
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition {
            private SqlGroupByColumnCollection _columns;
            private SqlDbType _SqlDbType;

            public SqlDbType SqlDbType {
                get {
                    return _SqlDbType;
                }
                set {
                    _SqlDbType = value;
                }
            }

            public LikeCondition(SqlGroupByColumnCollection columns, ISqlContainer container) : base(container) {
                _columns = columns;
            }

            protected override DataFactory GetDataFactory() {
                return SqlDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Same four cases as ComparisonCondition.CreateComponent: grouped column, subquery
            /// added to the container, typed literal, or Variant null; the last operand converted
            /// sets SqlDbType.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent operand = null;
                if (value is Column) {
                    Column column = value as Column;
                    SqlSelectColumn column2 = null;
                    try {
                        column2 = _columns[column];
                        if (column2 == null) {
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException("Unselected Column not allowed.");
                    }
                    operand = new SqlHaving.HavingSelectColumn(column2, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom) {
                    operand = value as SqlSelectFrom;
                    container.Add(operand);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null) {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                else {
                    SqlDbType = SqlDbType.Variant;
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                return operand;
            }
        }

        /// <summary>
        /// BETWEEN condition: the left, minimum and maximum operands all pass through one
        /// CreateComponent, so each can be a grouped column, a subquery or a value.
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition {
            private SqlGroupByColumnCollection _columns;
            private SqlDbType _SqlDbType;

            public SqlDbType SqlDbType {
                get {
                    return _SqlDbType;
                }
                set {
                    _SqlDbType = value;
                }
            }

            public BetweenCondition(SqlGroupByColumnCollection columns, ISqlContainer container) : base(container) {
                _columns = columns;
            }

            protected override DataFactory GetDataFactory() {
                return SqlDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Same four cases as the other conditions. With three operands, SqlDbType ends up as
            /// whichever was converted last, so a Column left operand followed by literal bounds
            /// leaves the literal's type.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent operand = null;
                if (value is Column) {
                    Column column = value as Column;
                    SqlSelectColumn column2 = null;
                    try {
                        column2 = _columns[column];
                        if (column2 == null) {
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException("Unselected Column not allowed.");
                    }
                    operand = new SqlHaving.HavingSelectColumn(column2, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom) {
                    operand = value as SqlSelectFrom;
                    container.Add(operand);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null) {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                else {
                    SqlDbType = SqlDbType.Variant;
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                return operand;
            }
        }
        
        /// <summary>
        /// Wraps a grouped select column so that, when built, it registers its SQL under the HAVING
        /// part of its container instead of wherever an ordinary select column would go.
        /// </summary>
        private sealed class HavingSelectColumn : SqlSelectColumn {
            /// <summary>
            /// Copies an existing select column; this is the form CreateComponent uses for the
            /// column found in the grouped collection.
            /// </summary>
            protected internal HavingSelectColumn(SqlSelectColumn selectColumn, ISqlContainer container) : base(selectColumn, container) {
            }

            protected internal HavingSelectColumn(Column column, SqlSelectTable selectTable, ISqlContainer container) : base(column, selectTable, container) {
            }

            /// <summary>
            /// When Changed is set, the column registers itself under HavingClausePart in its
            /// container (if it has one) and clears Changed, so later builds do not register it
            /// again until it changes. The method returns true in both branches, and the flag is
            /// cleared even when no container is found.
            /// </summary>
            protected override bool ComponentSqlBuilder() {
                bool flag = false;
                if (base.Changed) {
                    ISqlContainer sqlContainer = base.GetSqlContainer();
                    if (sqlContainer != null) {
                        sqlContainer.RegisterSql(this, HavingClausePart);
                    }
                    flag = true;
                    base.Changed = false;
                }
                else {
                    flag = true;
                }
                return flag;
            }
        }
        
        /// <summary>
        /// IN condition: the left operand and the right operands are resolved against the grouped
        /// column collection by the same rules as the other conditions.
        /// </summary>
        public sealed class InCondition : Telremex.Data.Common.InCondition {
            private SqlGroupByColumnCollection _columns;
            private SqlDbType _SqlDbType;

            public SqlDbType SqlDbType {
                get {
                    return _SqlDbType;
                }
                set {
                    _SqlDbType = value;
                }
            }

            public InCondition(SqlGroupByColumnCollection columns, ISqlContainer container) : base(container) {
                _columns = columns;
            }

            protected override DataFactory GetDataFactory() {
                return SqlDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }
            
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) {
                return CreateComponent(value, container);
            }

            /// <summary>
            /// Same four cases as the other conditions. Because SqlDbType is reassigned per
            /// operand, a mix of right values of different runtime types leaves the type of the
            /// last one converted.
            /// </summary>
            private ISqlComponent CreateComponent(object value, ISqlContainer container) {
                ISqlComponent operand = null;
                if (value is Column) {
                    Column column = value as Column;
                    SqlSelectColumn column2 = null;
                    try {
                        column2 = _columns[column];
                        if (column2 == null) {
                            throw new Exception();
                        }
                    }
                    catch {
                        throw new ArgumentException("Unselected Column not allowed.");
                    }
                    operand = new SqlHaving.HavingSelectColumn(column2, container);
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom) {
                    operand = value as SqlSelectFrom;
                    container.Add(operand);
                    SqlDbType = SqlDbType.Variant;
                }
                else if (value != null) {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                else {
                    SqlDbType = SqlDbType.Variant;
                    operand = new SqlValueComponent(SqlDbType, value, container);
                }
                return operand;
            }
        }
    }
}
