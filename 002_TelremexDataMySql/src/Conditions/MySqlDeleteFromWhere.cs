/*
 * Builds the WHERE part of a MySQL DELETE statement, where every condition's column operands are
 * looked up in one MySqlDeleteTable. MySqlDeleteFromWhere holds that table and creates a private
 * WhereClause as its compound condition. WhereClause's Between, Compare, In and Like methods, and
 * their Create* counterparts that take a DbType, build the matching nested condition class with
 * the clause as container and the clause's table. Each condition's AddComponent puts column and
 * value operands into fixed slots in order, and CreateExpressionComponent turns a raw operand into
 * either a column wrapper or a typed value component. Changing the table on the outer object
 * passes it down to the clause, which clears any conditions it already holds.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Conditions
{
    /// <summary>
    /// MySQL 条件，用于 Delete 语句中的 Where 子句中。不可继承。
    /// </summary>
    public sealed class MySqlDeleteFromWhere : MySqlWhere
    {
        /// <summary>
        /// 表示创建此条件的表的子类。不可继承。
        /// </summary>
        public sealed class BetweenCondition : MySqlWhere.BetweenCondition
        {
            #region 类成员变量定义

            /// <summary>
            /// Table that Column operands are looked up in. It is set only by the constructor and
            /// read by CreateExpressionComponent.
            /// </summary>
            private MySqlDeleteTable oTable;

            #endregion

            /// <summary>
            /// 初始化 BetweenCondition 类的新实例。
            /// </summary>
            /// <param name="table">在 DELETE 语句中 FROM 子句中支持的表。</param>
            /// <param name="container">一个 SQL 语句容器。相当于调用 SqlComponent(ISqlContainer) 构造函数。</param>
            public BetweenCondition(MySqlDeleteTable table, ISqlContainer container)
                : base(container)
            {
                // The table is stored without a null check. With a null table, the oTable.Columns
                // access in CreateExpressionComponent throws inside its try block, so every Column
                // operand ends up on the column-not-found path.
                oTable = table;
            }

            /// <summary>
            /// 将操作分量加入当前 SQL 子句。
            /// </summary>
            /// <param name="component">将要加入当前 SQL 子句的操作分量。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Only these two types fill operand slots. ConditionColumn derives from
                // MySqlDeleteColumn, so the column wrappers made by CreateExpressionComponent pass
                // this test.
                if (component is MySqlDeleteColumn ||
                    component is MySqlValueComponent)
                {
                    // A component already held in the left slot is attached again only when it has
                    // no Site, or its Site points at another container. Adding the same operand
                    // twice therefore does not register it twice with this condition.
                    if (component == leftComponent)
                    {
                        if (leftComponent.Site == null ||
                            leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(leftComponent);
                        }
                    }
                    else if (component == minComponent)
                    {
                        // Same re-attach check as for the left slot, applied to the lower bound.
                        if (minComponent.Site == null ||
                            minComponent.Site.Container != this)
                        {
                            // AddMinValueComponent takes no argument. Where a new component is
                            // placed in this slot, the minComponent field is assigned before the
                            // call.
                            base.AddMinValueComponent();
                        }
                    }
                    else if (component == maxComponent)
                    {
                        if (maxComponent.Site == null ||
                            maxComponent.Site.Container != this)
                        {
                            base.AddMaxValueComponent();
                        }
                    }
                    else
                    {
                        // A component not yet in any slot goes into the first empty one, in the
                        // order left, min, max. Example: on a fresh condition, adding column A,
                        // then value 10, then value 20 fills left=A, min=10, max=20. A fourth
                        // operand reaches the ThrowComponentExists branch.
                        if (leftComponent == null)
                        {
                            leftComponent = component;
                            base.AddLeftOperandComponent(leftComponent);
                        }
                        else if (minComponent == null)
                        {
                            minComponent = component;
                            // The field is set first, then the base method is called, matching the
                            // order used for the left slot.
                            base.AddMinValueComponent();
                        }
                        else if (maxComponent == null)
                        {
                            maxComponent = component;
                            base.AddMaxValueComponent();
                        }
                        else
                        {
                            // All three slots are already filled, so the extra operand is reported
                            // as a component that already exists.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Components that are SqlComponent but not an operand type go to the base
                    // class unchanged and take no slot.
                    base.AddComponent(component);
                }
                else
                {
                    // Anything else is rejected. The error lists the three types this condition
                    // accepts.
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlDeleteColumn), typeof(MySqlValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// 把指定的 value 作为表达式值转换为对应的 SQL 组件。
            /// </summary>
            /// <param name="value">指定的值转换为 SQL 组件。</param>
            /// <returns>返回 value 转换后的 SQL 组件。</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Each branch below sets both result and the condition's MySqlDbType. The type
                // from the most recently converted operand is the one left on the condition.
                ISqlComponent result = null;
                // A Column operand is not used as it is. It is replaced by the matching column of
                // the DELETE table.
                if (value is Column)
                {
                    MySqlDeleteColumn column = null;
                    // The lookup sits in a try block, so an exception from the Columns indexer and
                    // a null result both lead to the same column-not-found report.
                    try
                    {
                        column = oTable.Columns[value as Column];
                        if (column == null)
                        {
                            // Turns a null lookup result into an exception so that the single
                            // catch block handles both failure cases.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // The error carries the operand's Name, read through a cast to FieldBase.
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)value).Name);
                    }
                    // The found table column is wrapped in a new ConditionColumn whose container
                    // is this condition. The table's own column object is not placed in the
                    // condition directly.
                    result = new ConditionColumn(column, this);
                    // For columns, the type is mapped from the field's DbType after the component
                    // is built, because the ConditionColumn constructor does not take a type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)value).DbType);
                }
                else if (value != null)
                {
                    // For plain values, the type is mapped from the value's runtime type before
                    // construction, because MySqlValueComponent receives it as its first argument.
                    // Example: an int value gets whatever default MySqlDbType the mapper returns
                    // for System.Int32.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    result = new MySqlValueComponent(MySqlDbType, value, this);
                }
                else
                {
                    // A null value has no runtime type to map, so the type falls back to Blob and
                    // a value component holding null is created.
                    MySqlDbType = MySqlDbType.Blob;
                    result = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return result;
            }
        }

        /// <summary>
        /// 表示创建此条件的表的子类。不可继承。
        /// </summary>
        public sealed class ComparisonCondition : MySqlWhere.ComparisonCondition
        {
            #region 类成员变量

            /// <summary>
            /// Table that Column operands of this comparison are looked up in. It is set only
            /// through the constructors.
            /// </summary>
            private MySqlDeleteTable oTable;

            #endregion

            /// <summary>
            /// 初始化 ComparisonCondition 类的新实例。
            /// </summary>
            /// <param name="table">在 DELETE 语句中 FROM 子句中支持的表。</param>
            /// <param name="container">一个 SQL 语句容器。相当于调用 SqlComponent(ISqlContainer) 构造函数。</param>
            public ComparisonCondition(MySqlDeleteTable table, ISqlContainer container)
                : this(ComparisonOperator.Equal, table, container)
            { }

            /// <summary>
            /// 初始化 ComparisonCondition 类的新实例。
            /// </summary>
            /// <param name="op">指定操作数的比较类型。</param>
            /// <param name="table">在 DELETE 语句中 FROM 子句中支持的表。</param>
            /// <param name="container">一个 SQL 语句容器。相当于调用 SqlComponent(ISqlContainer) 构造函数。</param>
            public ComparisonCondition(ComparisonOperator op, MySqlDeleteTable table, ISqlContainer container)
                : base(op, container)
            {
                // Both constructors end here. The shorter one passes ComparisonOperator.Equal.
                oTable = table;
            }

            /// <summary>
            /// 将操作分量加入当前 SQL 子句。
            /// </summary>
            /// <param name="component">将要加入当前 SQL 子句的操作分量。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // A comparison has two operand slots, left and right, and both accept only these
                // two types.
                if (component is MySqlDeleteColumn ||
                    component is MySqlValueComponent)
                {
                    // Re-adding the current left operand only re-attaches it when it is not
                    // already sited in this condition.
                    if (component == leftOperandComponent)
                    {
                        if (leftOperandComponent.Site == null ||
                            leftOperandComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(leftOperandComponent);
                        }
                    }
                    else if (component == rightOperandComponent)
                    {
                        // Same re-attach check for the right operand.
                        if (rightOperandComponent.Site == null ||
                            rightOperandComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        // A new operand fills left first, then right. A third operand is rejected
                        // below.
                        if (leftOperandComponent == null)
                        {
                            leftOperandComponent = component;
                            base.AddLeftOperandComponent(leftOperandComponent);
                        }
                        else if (rightOperandComponent == null)
                        {
                            rightOperandComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            // Both sides are already set, so the operand is reported as already
                            // existing.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    // Unlike the other conditions, this one passes only operator components to the
                    // base class. Any other SqlComponent falls through to the invalid-type error.
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists the operand types and the operator component type as the
                    // accepted types.
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlDeleteColumn), typeof(MySqlValueComponent), typeof(ComparisonOperatorComponent) });
                }
            }

            /// <summary>
            /// 把指定的 value 作为表达式值转换为对应的 SQL 组件。
            /// </summary>
            /// <param name="value">指定的值转换为 SQL 组件。</param>
            /// <returns>返回 value 转换后的 SQL 组件。</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // The conversion follows the same three cases as BetweenCondition: table column,
                // typed non-null value, or Blob for null.
                ISqlComponent result = null;
                if (value is Column)
                {
                    MySqlDeleteColumn column = null;
                    try
                    {
                        // A failed or null lookup is reported by the catch block as a missing
                        // column, using the field's Name.
                        column = oTable.Columns[value as Column];
                        if (column == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)value).Name);
                    }
                    // The wrapper belongs to this comparison. The column's DbType then sets the
                    // comparison's MySqlDbType.
                    result = new ConditionColumn(column, this);
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)value).DbType);
                }
                else if (value != null)
                {
                    // The type must be mapped before the value component is built, because the
                    // component's constructor takes it.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    result = new MySqlValueComponent(MySqlDbType, value, this);
                }
                else
                {
                    // Blob is the fallback type for a null operand.
                    MySqlDbType = MySqlDbType.Blob;
                    result = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return result;
            }
        }

        /// <summary>
        /// 表示创建此条件的表的子类。不可继承。
        /// </summary>
        public sealed class InCondition : MySqlWhere.InCondition
        {
            #region 类成员变量定义

            /// <summary>
            /// Table used to resolve Column operands of this IN condition.
            /// </summary>
            private MySqlDeleteTable oTable;

            #endregion

            /// <summary>
            /// 初始化 InCondition 类的新实例。
            /// </summary>
            /// <param name="table">在 DELETE 语句中 FROM 子句中支持的表。</param>
            /// <param name="container">一个 SQL 语句容器。相当于调用 SqlComponent(ISqlContainer) 构造函数。</param>
            public InCondition(MySqlDeleteTable table, ISqlContainer container)
                : base(container)
            {
                // No null check. A null table sends every Column operand to the column-not-found
                // error.
                oTable = table;
            }

            /// <summary>
            /// 将操作分量加入当前 SQL 子句。
            /// </summary>
            /// <param name="component">将要加入当前 SQL 子句的操作分量。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Only the left side of IN takes a column or value operand through this path. The
                // right-hand values do not fill a slot here.
                if (component is MySqlDeleteColumn ||
                    component is MySqlValueComponent)
                {
                    // The current left operand is re-attached only when it is not yet sited in
                    // this condition.
                    if (component == leftComponent)
                    {
                        if (leftComponent.Site == null ||
                            leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(leftComponent);
                        }
                    }
                    else
                    {
                        // The first column or value operand becomes the left side. A second one of
                        // these types is rejected.
                        if (leftComponent == null)
                        {
                            leftComponent = component;
                            base.AddLeftOperandComponent(leftComponent);
                        }
                        else
                        {
                            // The left side is already taken, so another column or value operand
                            // is reported as already existing.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Other SqlComponent instances are passed to the base class unchanged.
                    base.AddComponent(component);
                }
                else if (component is Telremex.Data.Common.SqlContainer)
                {
                    // SqlContainer instances are also accepted and passed to the base class, which
                    // makes IN the only condition here that takes them.
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists all four accepted types, including SqlContainer.
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlDeleteColumn), typeof(MySqlValueComponent), typeof(SqlComponent),
                            typeof(Telremex.Data.Common.SqlContainer) });
                }
            }

            /// <summary>
            /// 初始化 IN 子句中的操作数分量，并返回一个以 SQL 格式表示的子句操作数分量。
            /// </summary>
            /// <param name="container">组件容器。</param>
            /// <param name="value">分量的现有值。</param>
            /// <returns>一个以 SQL 格式表示的子句操作数分量。</returns>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                // This overload receives the container explicitly. Components built here are owned
                // by that container, which need not be this condition.
                ISqlComponent result = null;
                // Column operands are resolved against the DELETE table, as in the other
                // conditions.
                if (value is Column)
                {
                    MySqlDeleteColumn column = null;
                    try
                    {
                        // A missing column and an exception thrown by the indexer are both turned
                        // into a column-not-found error below.
                        column = oTable.Columns[value as Column];
                        if (column == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)value).Name);
                    }
                    // The wrapper is created in the given container rather than in this condition.
                    result = new ConditionColumn(column, container);
                    // The condition's MySqlDbType is overwritten with the column's mapped type, so
                    // the last operand converted decides the stored type.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)value).DbType);
                }
                else if (value != null)
                {
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    // The value's runtime type is mapped first because the value component's
                    // constructor needs it.
                    result = new MySqlValueComponent(MySqlDbType, value, container);
                }
                else
                {
                    // A null operand gets the Blob type and is built in the given container.
                    MySqlDbType = MySqlDbType.Blob;
                    result = new MySqlValueComponent(MySqlDbType, value, container);
                }

                return result;
            }
        }

        /// <summary>
        /// MySQL 的 Like 运算符的操作类型引用的表的子类。不可继承。
        /// </summary>
        public sealed class LikeCondition : MySqlWhere.LikeCondition
        {
            #region 类成员变量定义

            /// <summary>
            /// Table used to resolve Column operands of this LIKE condition.
            /// </summary>
            private MySqlDeleteTable oTable;

            #endregion

            /// <summary>
            /// 初始化 LikeCondition 类的新实例。
            /// </summary>
            /// <param name="table">在 DELETE 语句中 FROM 子句中支持的表。</param>
            /// <param name="container">一个 SQL 语句容器。相当于调用 SqlComponent(ISqlContainer) 构造函数。</param>
            public LikeCondition(MySqlDeleteTable table, ISqlContainer container)
                : base(container)
            {
                // Stored as given. A null table makes every Column operand fail the lookup.
                oTable = table;
            }

            /// <summary>
            /// 将操作分量加入当前 SQL 子句。
            /// </summary>
            /// <param name="component">将要加入当前 SQL 子句的操作分量。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // LIKE has a left slot and a pattern slot, and both accept only column or value
                // components.
                if (component is MySqlDeleteColumn ||
                    component is MySqlValueComponent)
                {
                    // The left operand is re-attached only if it has no Site or its Site belongs
                    // to another container.
                    if (component == leftComponent)
                    {
                        if (leftComponent.Site == null ||
                            leftComponent.Site.Container != this)
                        {
                            base.AddLeftOperandComponent(leftComponent);
                        }
                    }
                    else if (component == rightComponent)
                    {
                        // Same check for the right operand, the pattern.
                        if (rightComponent.Site == null ||
                            rightComponent.Site.Container != this)
                        {
                            base.AddRightOperandComponent();
                        }
                    }
                    else
                    {
                        // New operands fill left first, then right. Example: adding column Name
                        // and then the value "A%" gives left=Name and right="A%".
                        if (leftComponent == null)
                        {
                            leftComponent = component;
                            base.AddLeftOperandComponent(leftComponent);
                        }
                        else if (rightComponent == null)
                        {
                            rightComponent = component;
                            base.AddRightOperandComponent();
                        }
                        else
                        {
                            // Both slots are occupied, so the extra operand is reported as already
                            // existing.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Other SqlComponent instances go to the base class without taking a slot.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this,
                        new Type[] { typeof(MySqlDeleteColumn), typeof(MySqlValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// 把指定的 value 作为表达式值转换为对应的 SQL 组件。
            /// </summary>
            /// <param name="value">指定的值转换为 SQL 组件。</param>
            /// <returns>返回 value 转换后的 SQL 组件。</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent result = null;
                // Same three-way conversion as the other conditions: table column, typed value, or
                // Blob for null.
                if (value is Column) 
                {
                    MySqlDeleteColumn column = null;
                    try
                    {
                        // The indexer takes the Column itself, not its name.
                        column = oTable.Columns[value as Column];
                        if (column == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Any failure in the try block is reported as a column-not-found error
                        // carrying the field's Name.
                        ExceptionHelper.ThrowColumnNotFound(((FieldBase)value).Name);
                    }
                    // The wrapper's container is this LIKE condition.
                    result = new ConditionColumn(column, this);
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(((FieldBase)value).DbType);
                }
                else if (value != null)
                {
                    // The type comes from the pattern's runtime type, for example the default
                    // MySqlDbType for string when the pattern is text.
                    MySqlDbType = MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(value.GetType());
                    result = new MySqlValueComponent(MySqlDbType, value, this);
                }
                else
                {
                    // A null pattern is stored as a Blob-typed value component.
                    MySqlDbType = MySqlDbType.Blob;
                    result = new MySqlValueComponent(MySqlDbType, value, this);
                }

                return result;
            }
        }

        /// <summary>
        /// 在条件中引用的 DELETE 语句的列。不可继承。
        /// </summary>
        private sealed class ConditionColumn : MySqlDeleteColumn
        {
            /// <summary>
            /// 初始化 ConditionColumn 类的新实例。
            /// </summary>
            /// <param name="column">被引用的列。</param>
            /// <param name="container">此 SQL 组件的容器。</param>
            internal ConditionColumn(MySqlDeleteColumn column, ISqlContainer container)
                : base(column, container)
            { }

            /// <summary>
            /// 初始化 ConditionColumn 类的新实例。
            /// </summary>
            /// <param name="column">被引用的列。</param>
            /// <param name="table">列所属的表。</param>
            /// <param name="container">此 SQL 组件的容器。</param>
            internal ConditionColumn(Column column, MySqlDeleteTable table, ISqlContainer container)
                : base(column, table, container)
            { }
        }

        #region 类成员变量定义

        /// <summary>
        /// 一个条件类所引用的表。
        /// </summary>
        private MySqlDeleteTable oMySqlDeleteTable;

        #endregion

        /// <summary>
        /// 获取一个 MySQLDeleteFromWhere 类所引用的表。
        /// </summary>
        internal MySqlDeleteTable MySqlDeleteTable
        {
            // Returns the table given to the constructor or to the latest assignment.
            get { return oMySqlDeleteTable; }
            set
            {
                // Assigning the same table again does nothing, so an existing clause is not
                // cleared.
                if (oMySqlDeleteTable != value)
                {
                    oMySqlDeleteTable = value;
                    // If no WhereClause exists yet, the table is only stored here.
                    // CreateComplexCondition later passes oMySqlDeleteTable to the clause it
                    // builds.
                    if (WhereCondition != null)
                    {
                        // Passing the new table down makes the clause clear the conditions it
                        // built against the previous table.
                        WhereCondition.MySqlDeleteTable = value;
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前 WHERE 子句的复合条件。
        /// </summary>
        private WhereClause WhereCondition
        {
            // The as-cast yields null when no compound condition exists or when it is not a
            // WhereClause, so callers must check for null.
            get { return complexCondition as WhereClause; }
        }

        /// <summary>
        /// 初始化 MySQLDeleteFromWhere 类的新实例。
        /// </summary>
        /// <param name="table">一个 DELETE 语句的 FROM 子句</param>
        /// <param name="container">一个 SQL 语句容器。相当于调用 SqlComponent(ISqlContainer) 构造函数。</param>
        public MySqlDeleteFromWhere(MySqlDeleteTable table, ISqlContainer container)
            : base(container) 
        {
            // Assigns through the property rather than the field, so a clause that already exists
            // also receives the table.
            MySqlDeleteTable = table;
        }

        /// <summary>
        /// 创建复合条件
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The new instance is not stored here. WhereCondition later reads it back through
            // complexCondition.
            new WhereClause(oMySqlDeleteTable, this);
        }

        /// <summary>
        /// 表示创建此条件的表的子类。不可继承。
        /// </summary>
        private sealed class WhereClause : MySqlWhere.ComplexCondition
        {
            #region 类成员变量定义

            /// <summary>
            /// 一个条件类所引用的表。
            /// </summary>
            private MySqlDeleteTable oTable;

            #endregion 

            /// <summary>
            /// 获取一个 MySQLDeleteFromWhere 类所引用的表。
            /// </summary>
            internal MySqlDeleteTable MySqlDeleteTable
            {
                // The table whose columns every condition built by this clause is resolved
                // against.
                get { return oTable; }
                set
                {
                    // Only a different table triggers a change. Assigning the same reference
                    // leaves conditions and Changed untouched.
                    if (oTable != value)
                    {
                        // Conditions are cleared only when a real table is being replaced. The
                        // first assignment, starting from null, keeps what the clause holds.
                        if (oTable != null)
                        {
                            // Existing conditions wrap columns from the old table, so Clear
                            // removes them before the switch.
                            Clear();
                        }
                        oTable = value;
                        // Marks the clause as changed after any switch of table.
                        Changed = true;
                    }
                }
            }

            /// <summary>
            /// 获取一个 MySQLDeleteFromWhere 类的实例。
            /// </summary>
            internal MySqlDeleteFromWhere MySqlDeleteFromWhere
            {
                // Yields null when the container returned by GetSqlContainer is not a
                // MySqlDeleteFromWhere.
                get { return GetSqlContainer() as MySqlDeleteFromWhere; }
            }

            /// <summary>
            /// 初始化 WhereClause 类的新实例。
            /// </summary>
            /// <param name="table">一个 DELETE 语句的 FROM 子句</param>
            /// <param name="container">此 SQL 组件的容器。</param>
            public WhereClause(MySqlDeleteTable table, ISqlContainer container)
                : base(container)
            {
                // The constructor writes the field directly, bypassing the setter, so it neither
                // calls Clear nor sets Changed.
                oTable = table;
            }

            /// <summary>
            /// 指示两个指定的表示范围的操作数的条件，以及是否在其之间（之内或之外）的操作数的条件。
            /// </summary>
            /// <param name="mySqlDbType">这些操作数值的类型。</param>
            /// <param name="leftValue">“左”操作数，用于检查是否在其中的值。</param>
            /// <param name="minValue">范围的下限。</param>
            /// <param name="maxValue">范围的上限。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue)
            {
                // The new condition gets this clause as its container and the clause's current
                // table for resolving columns.
                MySqlDeleteFromWhere.BetweenCondition cond = new MySqlDeleteFromWhere.BetweenCondition(MySqlDeleteTable, this);
                // The caller's type is assigned first. Any later conversion through
                // CreateExpressionComponent overwrites MySqlDbType with the operand's mapped type.
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                // Returns the clause so calls can be chained. The condition is not returned and
                // stays tied to the clause only through the container given to its constructor.
                return this;
            }

            /// <summary>
            /// 指示两个指定的表示范围的操作数的条件，以及是否在其之间（之内或之外）的操作数的条件。
            /// </summary>
            /// <param name="mySqlDbType">这些操作数值的类型。</param>
            /// <param name="leftValue">“左”操作数，用于检查是否在其中的值。</param>
            /// <param name="minValue">范围的下限。</param>
            /// <param name="maxValue">范围的上限。</param>
            /// <param name="cond">表示范围条件的对象。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition Between(MySqlDbType mySqlDbType, object leftValue, object minValue, object maxValue, out MySqlWhere.BetweenCondition cond)
            {
                // Builds the condition the same way as the overload above, but hands it back
                // through the out parameter.
                cond = new MySqlDeleteFromWhere.BetweenCondition(MySqlDeleteTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// 使用比较运算符操作类型。
            /// </summary>
            /// <param name="mySqlDbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="op">ComparisonOperator 值之一，指定要用于操作数的运算符类型。</param>
            /// <param name="rightValue">右值或操作数。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // The operator goes to the constructor, and the table and container are wired the
                // same way as for BETWEEN.
                MySqlDeleteFromWhere.ComparisonCondition cond = new MySqlDeleteFromWhere.ComparisonCondition(op, MySqlDeleteTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                // Returns the clause for chaining. The comparison itself is reachable only through
                // its container.
                return this;
            }

            /// <summary>
            /// 使用比较运算符操作类型。
            /// </summary>
            /// <param name="mySqlDbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="op">ComparisonOperator 值之一，指定要用于操作数的运算符类型。</param>
            /// <param name="rightValue">右值或操作数。</param>
            /// <param name="cond">表示比较条件的对象。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition Compare(MySqlDbType mySqlDbType, object leftValue, ComparisonOperator op, object rightValue, out MySqlWhere.ComparisonCondition cond)
            {
                // Same construction as the overload above, with the comparison returned through
                // cond.
                cond = new MySqlDeleteFromWhere.ComparisonCondition(op, MySqlDeleteTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 使用 IN 运算符操作类型。
            /// </summary>
            /// <param name="mySqlDbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="rightValues">一个表示 IN 运算符右侧的值集合。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition In(MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
            {
                // The IN condition is bound to this clause and to the clause's table.
                MySqlDeleteFromWhere.InCondition cond = new MySqlDeleteFromWhere.InCondition(MySqlDeleteTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                // All right-hand values are added in the order given to RightOperands.
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// 使用 IN 运算符操作类型。
            /// </summary>
            /// <param name="cond">表示 IN 条件的对象。</param>
            /// <param name="mySqlDbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="rightValues">一个表示 IN 运算符右侧的值集合。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition In(out MySqlWhere.InCondition cond, MySqlDbType mySqlDbType, object leftValue, params object[] rightValues)
            {
                // The out parameter comes first in this overload. Apart from that, the condition
                // is built like the one above.
                cond = new MySqlDeleteFromWhere.InCondition(MySqlDeleteTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// 使用 LIKE 运算符操作类型。
            /// </summary>
            /// <param name="mySqlDbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="rightValue">右操作数。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue)
            {
                // The LIKE condition is bound to this clause and to the clause's current table.
                MySqlDeleteFromWhere.LikeCondition cond = new MySqlDeleteFromWhere.LikeCondition(MySqlDeleteTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 使用 LIKE 运算符操作类型。
            /// </summary>
            /// <param name="mySqlDbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="rightValue">右操作数。</param>
            /// <param name="cond">表示 LIKE 运算的对象。</param>
            /// <returns>该复合条件对象。</returns>
            public override MySqlWhere.ComplexCondition Like(MySqlDbType mySqlDbType, object leftValue, object rightValue, out MySqlWhere.LikeCondition cond)
            {
                // Same as the overload above, except that the LIKE condition is returned through
                // cond.
                cond = new MySqlDeleteFromWhere.LikeCondition(MySqlDeleteTable, this);
                cond.MySqlDbType = mySqlDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 指示两个指定的表示范围的操作数的条件，以及是否在其之间（之内或之外）的操作数的条件。
            /// </summary>
            /// <param name="dbType">这些操作数值的类型。</param>
            /// <param name="leftValue">“左”操作数，用于检查是否在其中的值。</param>
            /// <param name="minValue">范围的下限。</param>
            /// <param name="maxValue">范围的上限。</param>
            /// <returns>一个表示范围条件的对象。</returns>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                MySqlWhere.BetweenCondition cond = null;
                // Maps the provider-neutral DbType to its default MySqlDbType, then delegates to
                // the out overload so the condition is built exactly like a direct Between call.
                this.Between(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, minValue, maxValue, out cond);
                // Returns the BETWEEN condition typed as the common base the override requires.
                return cond;
            }

            /// <summary>
            /// 为两个指定的操作数创建比较运算符操作类型。
            /// </summary>
            /// <param name="dbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="op">ComparisonOperator 值之一，指定要用于操作数的运算符类型。</param>
            /// <param name="rightValue">右值或操作数。</param>
            /// <returns>一个表示比较条件的对象。</returns>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                MySqlWhere.ComparisonCondition cond = null;
                // Converts the DbType through the mapper and reuses the out overload of Compare,
                // keeping a single construction path.
                this.Compare(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, op, rightValue, out cond);

                return cond;
            }

            /// <summary>
            /// 创建 IN 运算符操作类型。
            /// </summary>
            /// <param name="dbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="rightValues">一个表示 IN 运算符右侧的值集合。</param>
            /// <returns>一个表示 IN 条件的对象。</returns>
            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                MySqlWhere.InCondition cond = null;
                // The out argument comes first here, matching the In overload's parameter order.
                // The right-hand values are passed on as one array.
                this.In(out cond, MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValues);

                return cond;
            }

            /// <summary>
            /// 创建 LIKE 运算符操作类型。
            /// </summary>
            /// <param name="dbType">操作数的类型。</param>
            /// <param name="leftValue">左操作数。</param>
            /// <param name="rightValue">右操作数。</param>
            /// <returns>一个表示 LIKE 运算的对象。</returns>
            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                MySqlWhere.LikeCondition cond = null;
                // Maps the DbType to its default MySqlDbType and reuses the out overload of Like,
                // which builds the condition in this clause.
                this.Like(MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType), leftValue, rightValue, out cond);

                return cond;
            }
        }
    }
}
