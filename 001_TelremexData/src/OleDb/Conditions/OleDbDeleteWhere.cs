/*
 * Builds the WHERE clause of an OLE DB DELETE statement so that every column named in a condition
 * is resolved against one delete table. OleDbDeleteWhere holds that table and passes it on to a
 * private DeleteComplexCondition, whose Between, Compare, In and Like methods create the nested
 * condition nodes and return the complex condition itself for chaining. Each node turns a raw
 * operand into a component: a Column becomes an OleDbDeleteConditionColumn looked up in the table,
 * and any other value becomes an OleDbValueComponent whose OleDbType is inferred from it. The
 * CreateX overrides accept a DbType, map it to a default OleDbType, and call the OleDbType
 * overloads.
 */
namespace Telremex.Data.OleDb.Conditions {
    using System;
    using System.Data;
    using System.Data.OleDb;
    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.OleDb.Columns;
    using Telremex.Data.OleDb.Common;
    using Telremex.Data.OleDb.Tables;
    
    
    /// <summary>
    /// OleDbDeleteWhere 
    /// </summary>
    public sealed class OleDbDeleteWhere : OleDbWhere {
        
        /// <summary>
        /// The delete table that column operands are looked up in; it is shared with the complex
        /// condition through the Table setter.
        /// </summary>
        private OleDbDeleteTable _Table;
        
        /// <summary>
        /// 获取或设置表
        /// </summary>
        internal OleDbDeleteTable Table {
            get {
                return this._Table;
            }
            set {
                // Assigning the same instance again does nothing, so the complex condition is not
                // told about a change that did not happen.
                if ((this._Table != value)) {
                    this._Table = value;
                    // Passes the new table to an existing complex condition; when none exists yet,
                    // the table is picked up later by CreateComplexCondition.
                    if ((this.DeleteCondition != null)) {
                        this.DeleteCondition.DeleteTable = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Yields null when complexCondition is unset or holds a type other than
        /// DeleteComplexCondition; the Table setter checks for this.
        /// </summary>
        private DeleteComplexCondition DeleteCondition {
            get {
                return (this.complexCondition as DeleteComplexCondition);
            }
        }
        
        /// <summary>
        /// 初始化 Telremex.Data.OleDb.Conditions.OleDbDeleteWhere 实例
        /// </summary>
        /// <param name="table"></param>
        /// <param name="container"></param>
        public OleDbDeleteWhere(OleDbDeleteTable table, ISqlContainer container) : 
                base(container) {
            // Goes through the setter rather than the field, so a complex condition that already
            // exists at this point also receives the table.
            this.Table = table;
        }
        
        protected override void CreateComplexCondition() {
            // The new instance is given this as its container and is not assigned here;
            // DeleteCondition reads it back later through complexCondition. It captures the Table
            // value current at creation time.
            new DeleteComplexCondition(this.Table, this);
        }
        
        /// <summary>
        /// Complex condition whose builder methods create nodes bound to the delete table it holds
        /// and register them with this instance as their container.
        /// </summary>
        private sealed class DeleteComplexCondition : OleDbWhere.ComplexCondition {

            private OleDbDeleteTable _Table;
            
            internal OleDbDeleteTable DeleteTable {
                get {
                    return this._Table;
                }
                set {
                    // A change of table matters because nodes already built resolved their columns
                    // against the old table. Clear runs only when an earlier table existed, so the
                    // first assignment from null keeps whatever has been added.
                    if ((this._Table != value)) {
                        if ((this._Table != null)) {
                            this.Clear();
                        }
                        this._Table = value;
                        // Marks the condition as modified after the table swap.
                        this.Changed = true;
                    }
                }
            }

            public DeleteComplexCondition(OleDbDeleteTable table, ISqlContainer container) : 
                    base(container) {
                // Assigns the field directly, skipping the setter, so construction neither clears
                // the condition nor sets Changed.
                this._Table = table;
            }
            
            /// <summary>
            /// The node is built with this as its container and is not returned; use the out
            /// overload when the caller needs the node itself.
            /// </summary>
            public override OleDbWhere.ComplexCondition Between(System.Data.OleDb.OleDbType oleDbType, object leftValue, object minValue, object maxValue) {
                BetweenCondition condition = new BetweenCondition(this._Table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.MinValue = minValue;
                condition.MaxValue = maxValue;
                // Returning this lets calls chain, for example Between(...).Compare(...), adding
                // each node to the same complex condition.
                return this;
            }
            /// <summary>
            /// Same as the overload above, but also hands back the created node through cond so it
            /// can be adjusted after creation.
            /// </summary>
            public override OleDbWhere.ComplexCondition Between(System.Data.OleDb.OleDbType oleDbType, object leftValue, object minValue, object maxValue, out OleDbWhere.BetweenCondition cond) {
                cond = new BetweenCondition(this._Table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }
            
            /// <summary>
            /// The operator goes to the node's constructor; the type and operands are set after it.
            /// </summary>
            public override OleDbWhere.ComplexCondition Compare(System.Data.OleDb.OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue) {
                ComparisonCondition condition = new ComparisonCondition(op, this._Table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;
                return this;
            }
            public override OleDbWhere.ComplexCondition Compare(System.Data.OleDb.OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue, out OleDbWhere.ComparisonCondition cond) {
                cond = new ComparisonCondition(op, this._Table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }
            
            /// <summary>
            /// Each element of rightValues becomes one right operand in order; an empty array adds
            /// none.
            /// </summary>
            public override OleDbWhere.ComplexCondition In(System.Data.OleDb.OleDbType oleDbType, object leftValue, params object[] rightValues) {
                InCondition condition = new InCondition(this._Table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperands.AddRange(rightValues);
                return this;
            }
            /// <summary>
            /// The out parameter comes first because a params array must be the last parameter.
            /// </summary>
            public override OleDbWhere.ComplexCondition In(out OleDbWhere.InCondition cond, System.Data.OleDb.OleDbType oleDbType, object leftValue, params object[] rightValues) {
                cond = new InCondition(this._Table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }
            
            public override OleDbWhere.ComplexCondition Like(System.Data.OleDb.OleDbType oleDbType, object leftValue, object rightValue) {
                LikeCondition condition = new LikeCondition(this._Table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;
                return this;
            }
            public override OleDbWhere.ComplexCondition Like(System.Data.OleDb.OleDbType oleDbType, object leftValue, object rightValue, out OleDbWhere.LikeCondition cond) {
                cond = new LikeCondition(this._Table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }
            
            /// <summary>
            /// Bridges the provider-neutral API: the DbType is mapped to its default OleDbType and
            /// the out overload builds the node, which is returned as the common base type.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType, object leftValue, object minValue, object maxValue) {
                OleDbWhere.BetweenCondition condition = null;
                this.Between(Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out condition);
                return condition;
            }
            
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue) {
                OleDbWhere.ComparisonCondition condition = null;
                // The node is created and registered by Compare; only the reference caught through
                // the out parameter is returned.
                this.Compare(Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out condition);
                return condition;
            }
            
            protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType, object leftValue, params object[] rightValues) {
                OleDbWhere.InCondition condition = null;
                // Uses the In overload that has the out parameter first, forwarding rightValues as
                // the params array.
                this.In(out condition, Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
                return condition;
            }
            
            protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType, object leftValue, object rightValue) {
                OleDbWhere.LikeCondition condition = null;
                // Like the other CreateX methods, the mapper's default is the only OleDbType
                // choice; a caller needing another type uses the OleDbType overload.
                this.Like(Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out condition);
                return condition;
            }
        }
        
        
        /// <summary>
        /// OleDbDeleteWhere.BetweenCondition 表示 OleDbDeleteWhere 之 Between 子句。
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.OleDb.Conditions.OleDbWhere.BetweenCondition {
            
            /// <summary>
            /// Table whose Columns collection resolves Column operands in
            /// CreateExpressionComponent.
            /// </summary>
            private Telremex.Data.OleDb.Tables.OleDbDeleteTable _Table;
            
            /// <summary>
            /// True unless the site is an OleDbSite whose provider is MySql; a site of any other
            /// type leaves the current value unchanged.
            /// </summary>
            private bool AlwaysAddAs = true;
            
            /// <summary>
            /// 初始化 Telremex.Data.OleDb.Conditions.OleDbDeleteWhere.BetweenCondition 实例
            /// </summary>
            /// <param name="table"></param>
            /// <param name="container"></param>
            public BetweenCondition(OleDbDeleteTable table, ISqlContainer container) : 
                    base(container) {
                this._Table = table;
            }
            
            /// <summary>
            /// 设置该条件的输出位置
            /// </summary>
            /// <param name="site"></param>
            protected override void SetSqlSite(ISqlSite site) {
                // The base records the site first; the provider check below only reads the site
                // passed in.
                base.SetSqlSite(site);
                if ((site is OleDbSite)) {
                    // For example, an OleDbSite with ProviderID MySql sets the flag to false, and
                    // any other provider sets it to true.
                    this.AlwaysAddAs = (((OleDbSite)site).ProviderID != DbProviderID.MySql);
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该条件只接受 OleDbDeleteColumn 列或 OleDbValueComponent 值类型的组建
            /// </summary>
            /// <param name="component"></param>
            protected override void AddComponent(ISqlComponent component) {
                // Columns from the delete table and value components are the operand types built
                // by CreateExpressionComponent.
                if ((component is OleDbDeleteColumn) 
                            || (component is OleDbValueComponent)) {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else {
                    // Any other SqlComponent is also accepted; only components outside all three
                    // types reach the throw below.
                    if ((component is Telremex.Data.Common.SqlComponent)) {
                        base.AddComponent(component);
                    }
                    else {
                        // The array lists the accepted types so the error can name them.
                        ExceptionHelper.ThrowInvalidComponentType(
                                "component", 
                                this, 
                                new System.Type[] {
                                        typeof(OleDbDeleteColumn), 
                                        typeof(OleDbValueComponent), 
                                        typeof(Telremex.Data.Common.SqlComponent)});
                    }
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该方法根据传入的实参创建相应的 OleDbWhereComponent 对象
            /// </summary>
            /// <param name="value"></param>
            protected override ISqlComponent CreateExpressionComponent(object value) {
                ISqlComponent component = null;
                // A Column operand must belong to the delete table; a column from another table
                // fails the lookup below.
                if ((value is Column)) {
                    Column column = (value as Column);
                    OleDbDeleteColumn c = null;
                    try {
                        // The indexer may return null or throw; both outcomes end in the same
                        // catch.
                        c = this._Table.Columns[column];
                        if ((c == null)) {
                            // Throwing here turns a null lookup result into the catch path, so
                            // missing columns and lookup errors are reported the same way.
                            throw new Exception();
                        }
                    }
                    catch {
                        // Reports the column by its Name. A null _Table also ends up here, because
                        // the NullReferenceException is caught by the bare catch.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // The found column is wrapped in a new OleDbDeleteConditionColumn owned by
                    // this condition.
                    component = new OleDbDeleteConditionColumn(c, this);
                    // Each call overwrites OleDbType, so a type set on the condition earlier is
                    // replaced by the one inferred from this operand's column.
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if ((value != null)) {
                    // A non-column value takes the default OleDbType for its runtime type; the
                    // same type is stored on the condition and on the component.
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                else if ((value == null)) {
                    // Null has no runtime type to map, so Variant is used.
                    this.OleDbType = System.Data.OleDb.OleDbType.Variant;
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                // The three branches cover Column, non-null and null input, so every input builds
                // a component.
                return component;
            }
        }

        /// <summary>
        /// Adds no members. It gives a condition its own column instance, bound to the condition's
        /// container, built from an existing delete column or from a column and a table. Being an
        /// OleDbDeleteColumn, it passes the first check in AddComponent.
        /// </summary>
        private sealed class OleDbDeleteConditionColumn : OleDbDeleteColumn {

            /// <summary>
            /// Copies from a column already resolved in the delete table; CreateExpressionComponent
            /// uses this form.
            /// </summary>
            internal OleDbDeleteConditionColumn(OleDbDeleteColumn c, ISqlContainer container) : 
                    base(c, container) {
            }
            
            /// <summary>
            /// Builds from a provider-neutral Column and the table, leaving the base to bind them.
            /// </summary>
            internal OleDbDeleteConditionColumn(Column c, OleDbDeleteTable table, ISqlContainer container) : 
                    base(c, table, container) {
            }
        }
        
        
        /// <summary>
        /// OleDbDeleteWhere.ComparisonCondition 表示 OleDbDeleteWhere 之 Compare 子句。
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.OleDb.Conditions.OleDbWhere.ComparisonCondition {

            /// <summary>
            /// Delete table used to resolve Column operands on either side of the comparison.
            /// </summary>
            private OleDbDeleteTable _Table;
            
            /// <summary>
            /// Same provider flag as in BetweenCondition: false only when the site is an OleDbSite
            /// for MySql.
            /// </summary>
            private bool AlwaysAddAs = true;
            
            /// <summary>
            /// 初始化 Telremex.Data.OleDb.Conditions.OleDbDeleteWhere.ComparisonCondition 实例
            /// </summary>
            /// <param name="table"></param>
            /// <param name="container"></param>
            public ComparisonCondition(OleDbDeleteTable table, ISqlContainer container) : 
                    base(ComparisonOperator.Equal, container) {
                // Without an explicit operator the comparison starts as Equal.
                this._Table = table;
            }

            /// <summary>
            /// 初始化 Telremex.Data.OleDb.Conditions.OleDbDeleteWhere.ComparisonCondition 实例
            /// </summary>
            /// <param name="table"></param>
            /// <param name="container"></param>
            public ComparisonCondition(ComparisonOperator op, OleDbDeleteTable table, ISqlContainer container) : 
                    base(op, container) {
                // Used by DeleteComplexCondition.Compare, which always passes the caller's
                // operator.
                this._Table = table;
            }
            
            /// <summary>
            /// 设置该条件的输出位置
            /// </summary>
            /// <param name="site"></param>
            protected override void SetSqlSite(ISqlSite site) {
                base.SetSqlSite(site);
                if ((site is OleDbSite)) {
                    // Sites that are not OleDbSite leave the flag at its previous value, which
                    // starts as true.
                    this.AlwaysAddAs = (((OleDbSite)site).ProviderID != DbProviderID.MySql);
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该条件只接受 OleDbDeleteColumn 列或 OleDbValueComponent 值类型的组建
            /// </summary>
            /// <param name="component"></param>
            protected override void AddComponent(ISqlComponent component) {
                if ((component is OleDbDeleteColumn) 
                            || (component is OleDbValueComponent)) {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else {
                    // Unlike Between and Like, the only extra type accepted here is
                    // ComparisonOperatorComponent, for the operator between the operands.
                    if ((component is Telremex.Data.Common.ComparisonOperatorComponent)) {
                        base.AddComponent(component);
                    }
                    else {
                        ExceptionHelper.ThrowInvalidComponentType(
                                "component", 
                                this, 
                                new System.Type[] {
                                        typeof(OleDbDeleteColumn), 
                                        typeof(OleDbValueComponent), 
                                        typeof(Telremex.Data.Common.ComparisonOperatorComponent)});
                    }
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该方法根据传入的实参创建相应的 OleDbWhereComponent 对象
            /// </summary>
            /// <param name="value"></param>
            protected override ISqlComponent CreateExpressionComponent(object value) {
                ISqlComponent component = null;
                if ((value is Column)) {
                    Column column = (value as Column);
                    OleDbDeleteColumn c = null;
                    try {
                        // The lookup and error handling match BetweenCondition: a null result or
                        // any exception is reported as a missing column.
                        c = this._Table.Columns[column];
                        if ((c == null)) {
                            throw new Exception();
                        }
                    }
                    catch {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new OleDbDeleteConditionColumn(c, this);
                    // When the right operand is processed after the left, its inferred type
                    // replaces the one inferred from the left.
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if ((value != null)) {
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                else if ((value == null)) {
                    // A null operand gives Variant here as well.
                    this.OleDbType = System.Data.OleDb.OleDbType.Variant;
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                return component;
            }
        }
        
        /// <summary>
        /// OleDbDeleteWhere.InCondition 表示 OleDbDeleteWhere 之 In 子句。
        /// </summary>
        public sealed class InCondition : Telremex.Data.OleDb.Conditions.OleDbWhere.InCondition {
            
            /// <summary>
            /// Delete table used to resolve a Column given as the left operand or as any item of
            /// the list.
            /// </summary>
            private Telremex.Data.OleDb.Tables.OleDbDeleteTable _Table;
            
            private bool AlwaysAddAs = true;
            
            /// <summary>
            /// 初始化 Telremex.Data.OleDb.Conditions.OleDbDeleteWhere.InCondition 实例
            /// </summary>
            /// <param name="table"></param>
            /// <param name="container"></param>
            public InCondition(OleDbDeleteTable table, ISqlContainer container) : 
                    base(container) {
                this._Table = table;
            }
            
            /// <summary>
            /// 设置该条件的输出位置
            /// </summary>
            /// <param name="site"></param>
            protected override void SetSqlSite(ISqlSite site) {
                base.SetSqlSite(site);
                if ((site is OleDbSite)) {
                    // Same MySql check as the other condition types.
                    this.AlwaysAddAs = (((OleDbSite)site).ProviderID != DbProviderID.MySql);
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该条件只接受 OleDbDeleteColumn 列或 OleDbValueComponent 值类型的组建
            /// </summary>
            /// <param name="component"></param>
            protected override void AddComponent(ISqlComponent component) {
                if ((component is OleDbDeleteColumn) 
                            || (component is OleDbValueComponent)) {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else {
                    // Also accepts a SqlContainer, which the other three condition types reject.
                    if ((component is Telremex.Data.Common.SqlComponent) 
                                || (component is Telremex.Data.Common.SqlContainer)) {
                        base.AddComponent(component);
                    }
                    else {
                        ExceptionHelper.ThrowInvalidComponentType(
                                "component", 
                                this, 
                                new System.Type[] {
                                        typeof(OleDbDeleteColumn), 
                                        typeof(OleDbValueComponent), 
                                        typeof(Telremex.Data.Common.SqlComponent), 
                                        typeof(Telremex.Data.Common.SqlContainer)});
                    }
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该方法根据传入的实参创建相应的 OleDbWhereComponent 对象
            /// </summary>
            /// <param name="value"></param>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value) {
                // Receives the container that will own the new component, rather than always using
                // this.
                ISqlComponent component = null;
                if ((value is Column)) {
                    Column column = (value as Column);
                    OleDbDeleteColumn c = null;
                    try {
                        c = this._Table.Columns[column];
                        if ((c == null)) {
                            throw new Exception();
                        }
                    }
                    catch {
                        // A list item that is a column of another table is reported with the same
                        // error as a left operand.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // Ownership goes to the container argument, so list items can belong to a
                    // container other than the condition.
                    component = new OleDbDeleteConditionColumn(c, container);
                    // Each item overwrites OleDbType; after the list is processed it holds the
                    // type of the item processed last.
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if ((value != null)) {
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    // For example, an int item and a string item each set the condition's
                    // OleDbType from their own runtime type as they are processed.
                    component = new OleDbValueComponent(this.OleDbType, value, container);
                }
                else if ((value == null)) {
                    this.OleDbType = System.Data.OleDb.OleDbType.Variant;
                    // A null list item becomes a Variant value component owned by the supplied
                    // container.
                    component = new OleDbValueComponent(this.OleDbType, value, container);
                }
                return component;
            }
        }
        
        /// <summary>
        /// OleDbDeleteWhere.LikeCondition 表示 OleDbDeleteWhere 之 Like 子句。
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.OleDb.Conditions.OleDbWhere.LikeCondition {
            
            /// <summary>
            /// Delete table used to resolve Column operands of the LIKE expression.
            /// </summary>
            private Telremex.Data.OleDb.Tables.OleDbDeleteTable _Table;
            
            private bool AlwaysAddAs = true;
            
            /// <summary>
            /// 初始化 Telremex.Data.OleDb.Conditions.OleDbDeleteWhere.LikeCondition 实例
            /// </summary>
            /// <param name="table"></param>
            /// <param name="container"></param>
            public LikeCondition(OleDbDeleteTable table, ISqlContainer container) : 
                    base(container) {
                this._Table = table;
            }
            
            /// <summary>
            /// 设置该条件的输出位置
            /// </summary>
            /// <param name="site"></param>
            protected override void SetSqlSite(ISqlSite site) {
                base.SetSqlSite(site);
                if ((site is OleDbSite)) {
                    // Same MySql check as the other condition types.
                    this.AlwaysAddAs = (((OleDbSite)site).ProviderID != DbProviderID.MySql);
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该条件只接受 OleDbDeleteColumn 列或 OleDbValueComponent 值类型的组建
            /// </summary>
            /// <param name="component"></param>
            protected override void AddComponent(ISqlComponent component) {
                if ((component is OleDbDeleteColumn) 
                            || (component is OleDbValueComponent)) {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else {
                    // As in BetweenCondition, any other SqlComponent is accepted before the type
                    // error is raised.
                    if ((component is Telremex.Data.Common.SqlComponent)) {
                        base.AddComponent(component);
                    }
                    else {
                        ExceptionHelper.ThrowInvalidComponentType(
                                "component", 
                                this, 
                                new System.Type[] {
                                        typeof(OleDbDeleteColumn), 
                                        typeof(OleDbValueComponent), 
                                        typeof(Telremex.Data.Common.SqlComponent)});
                    }
                }
            }
            
            /// <summary>
            /// 重写了父类的方法，使得该方法根据传入的实参创建相应的 OleDbWhereComponent 对象
            /// </summary>
            /// <param name="value"></param>
            protected override ISqlComponent CreateExpressionComponent(object value) {
                ISqlComponent component = null;
                if ((value is Column)) {
                    Column column = (value as Column);
                    OleDbDeleteColumn c = null;
                    try {
                        // Same lookup as the other condition types; the catch below covers both a
                        // null result and a thrown error.
                        c = this._Table.Columns[column];
                        if ((c == null)) {
                            throw new Exception();
                        }
                    }
                    catch {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // The column copy is owned by this condition, like the Between and Compare
                    // nodes.
                    component = new OleDbDeleteConditionColumn(c, this);
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if ((value != null)) {
                    // A string pattern takes the default OleDbType for string, which replaces any
                    // type set before.
                    this.OleDbType = Telremex.Data.OleDb.Common.OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                else if ((value == null)) {
                    this.OleDbType = System.Data.OleDb.OleDbType.Variant;
                    // A null pattern gives Variant, as in the other condition types.
                    component = new OleDbValueComponent(this.OleDbType, value, this);
                }
                // Never null, because one of the three branches always assigns component.
                return component;
            }
        }
    }
}
