/*
 * Builds WHERE conditions for a SELECT statement whose operands can be columns of the tables in an
 * OracleSelectTableCollection. OracleSelectWhere keeps that table collection and passes it on to
 * its complex condition. The complex condition's Compare, Like, In and Between methods each create
 * a nested condition that shares the same tables and uses the complex condition as its container.
 * Each nested condition turns a Column operand into a WhereColumn that renders the column's
 * qualified name, and any other value into an OracleValueComponent parameter. The complex
 * condition also listens to the table collection and drops conditions whose columns belong to a
 * table that is removed.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Oracle.DataAccess.Client;

using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Conditions
{
    /// <summary>
    /// 表示条件操作器
    /// </summary>
    public sealed class OracleSelectWhere : OracleWhere
    {
        /// <summary>
        /// Backing store for Tables; the setter both replaces it and hands the new collection to
        /// the complex condition, so the two stay the same.
        /// </summary>
        private OracleSelectTableCollection _tables;
        /// <summary>
        /// 表集合
        /// </summary>
        internal OracleSelectTableCollection Tables
        {
            get { return _tables; }
            set
            {
                // Only a different reference counts as a change, so setting the same collection
                // again does not reach the complex condition, whose own setter would clear its
                // conditions.
                if (_tables != value)
                {
                    _tables = value;
                    // The complex condition may not exist yet, for example during construction, so
                    // the new collection is passed on only when it is already there.
                    if (SelectCondition != null)
                    {
                        SelectCondition.Tables = value;
                    }
                }
            }
        }

        /// <summary>
        /// 复合条件
        /// </summary>
        private ComplexCondition SelectCondition
        {
            // Casts the inherited complexCondition field, giving null if it holds some other kind
            // of condition; the Tables setter relies on that null check.
            get { return this.complexCondition as ComplexCondition; }
        }
        #region 构造器
        /// <summary>
        /// 初始化类的新实例
        /// </summary>
        /// <param name="tables">表集合</param>
        /// <param name="container">包含列表</param>
        public OracleSelectWhere(OracleSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            // The setter is used instead of the field, so a complex condition that already exists
            // at this point also gets the collection.
            this.Tables = tables;
        }
        #endregion 构造器
        #region 受保护方法
        /// <summary>
        /// 创建复合条件
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // Passes the current _tables and this as container, so column operands of every
            // condition added later are looked up in the same table collection.
            new ComplexCondition(_tables, this);
        }
        #endregion 受保护方法

        /// <summary>
        /// 表示比较条件
        /// </summary>
        public sealed class ComparisonCondition : OracleWhere.ComparisonCondition
        {
            /// <summary>
            /// Table collection used by CreateExpressionComponent to resolve Column operands into
            /// select columns.
            /// </summary>
            private OracleSelectTableCollection _tables;
            #region 构造器
            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="tables">表集合</param>
            /// <param name="container">包含列表</param>
            public ComparisonCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(ComparisonOperator.Equal, container)
            {
                // With this overload the operator is always Equal.
                _tables = tables;
            }

            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="op">比较运算符</param>
            /// <param name="tables">表集合</param>
            /// <param name="container">包含列表</param>
            public ComparisonCondition(ComparisonOperator op, OracleSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                _tables = tables;
            }
            #endregion 构造器
            #region 受保护方法
            /// <summary>
            /// 添加组件
            /// </summary>
            /// <param name="component">操作前组件</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Columns and values fill the operand slots; the type test comes first, so a
                // column or value never falls through to the operator branch below.
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    // A component that is already the left operand is added to this container
                    // again only when it is unsited or sited elsewhere, which stops it from being
                    // registered twice.
                    if (component == LeftComponent)
                    {
                        // Site null means the component has not been placed in any container yet;
                        // a different Site.Container means it belongs to another container.
                        if (LeftComponent.Site == null || LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(LeftComponent);
                        }
                    }
                    else if (component == RightComponent)
                    {
                        if (RightComponent.Site == null || RightComponent.Site.Container != this)
                        {
                            base.AddRightComponent();
                        }
                    }
                    else
                    {
                        // A new operand takes the first free slot, left before right: in a
                        // condition built from a column and the value 5, the column fills
                        // LeftComponent and the 5 fills RightComponent.
                        if (LeftComponent == null)
                        {
                            LeftComponent = component;
                            base.AddLeftComponent(LeftComponent);
                        }
                        else if (RightComponent == null)
                        {
                            RightComponent = component;
                            base.AddRightComponent();
                        }
                        else
                        {
                            // A third operand has no slot left, so it is rejected as an invalid
                            // component.
                            ExceptionHelper.ThrowInvalidComponent("component", component);
                        }
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    // Only ComparisonOperatorComponent is accepted besides operands; it is handled
                    // by the base comparison condition.
                    base.AddComponent(component);
                }
                else
                {
                    // Any other type is rejected, and the three accepted types are given to the
                    // exception helper.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleSelectColumn), typeof(OracleValueComponent), typeof(ComparisonOperatorComponent) });
                }
            }

            /// <summary>
            /// 创建表达式组件
            /// </summary>
            /// <param name="value">参数值</param>
            /// <returns>组件</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Maps one operand value to a component and also writes OracleDbType. Each call
                // replaces the type, so whichever operand is converted last leaves its type on the
                // condition.
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn fromColumn = null;
                    try
                    {
                        // Looks up the table by the column's DataSchema, then the select column
                        // for that column in that table.
                        fromColumn = _tables[column.DataSchema].Columns[column];
                        if (fromColumn == null)
                        {
                            // A lookup that gives null is turned into an exception, so the catch
                            // below handles a missing table and a missing column in the same way.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Every failure in the lookup, whatever its exception type, is reported as
                        // column not found with the column's name.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // Wraps the found select column in a WhereColumn with this condition as
                    // container, so it renders its qualified name inside the condition.
                    component = new WhereColumn(fromColumn, this);
                    // The parameter type follows the column's DbType through the default mapping,
                    // not the type of any value.
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else if (value != null)
                {
                    // For a plain value the default Oracle type comes from the value's runtime
                    // type; an int, for example, is mapped through
                    // GetDefaultOracleDbType(typeof(int)).
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                else
                {
                    // A null value has no runtime type to map, so OracleDbType.Object is used for
                    // it.
                    this.OracleDbType = OracleDbType.Object;
                    component = new OracleValueComponent(this.OracleDbType, value, this);
                }
                return component;
            }
            #endregion 受保护方法
        }

        /// <summary>
        /// 表示复合条件
        /// </summary>
        private sealed class ComplexCondition : OracleWhere.ComplexCondition
        {
            /// <summary>
            /// Tables whose changes this condition watches; the setter moves the CollectionChanged
            /// subscription from the old collection to the new one.
            /// </summary>
            private OracleSelectTableCollection _tables;
            internal OracleSelectTableCollection Tables
            {
                get { return _tables; }
                set
                {
                    if (_tables != value)
                    {
                        // When an old collection is replaced, every condition built on it is
                        // cleared and the handler is detached, so removals in the old collection
                        // no longer affect this condition.
                        if (_tables != null)
                        {
                            // Clear runs before the unsubscribe, so conditions that may refer to
                            // columns of the old tables are gone before the new collection is
                            // attached.
                            this.Clear();
                            _tables.CollectionChanged -= Columns_CollectionChanged;
                        }
                        _tables = value;
                        // The handler is attached to the new value unconditionally, so value must
                        // not be null.
                        _tables.CollectionChanged += Columns_CollectionChanged;
                        // Marks the condition as changed so its SQL is built again with the new
                        // tables.
                        this.Changed = true;
                    }
                }
            }
            #region 构造器
            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="tables">表集合</param>
            /// <param name="container">包含列表</param>
            public ComplexCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // The setter is used so the CollectionChanged subscription is made at
                // construction.
                this.Tables = tables;
            }
            #endregion 构造器
            #region 公共方法
            /// <summary>
            /// 添加补偿条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="minValue">补偿最小值</param>
            /// <param name="maxValue">补偿最大值</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition Between(OracleDbType oracleDbType, object leftValue, object minValue, object maxValue)
            {
                // The new condition gets this as container and the shared tables; it is not
                // returned, so this overload is for chaining calls only.
                BetweenCondition cond = new BetweenCondition(_tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                // Returning this allows chaining, for example Compare(...).Like(...), with each
                // call adding one more condition to the same complex condition.
                return this;
            }

            /// <summary>
            /// 添加补偿条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="minValue">补偿最小值</param>
            /// <param name="maxValue">补偿最大值</param>
            /// <param name="cond">添加的补偿条件</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition Between(OracleDbType oracleDbType, object leftValue, object minValue, object maxValue, out OracleWhere.BetweenCondition cond)
            {
                // Same as the overload above, but the created condition is also given back through
                // cond so the caller can change it later.
                cond = new BetweenCondition(_tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// 添加比较条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="op">比较运算符</param>
            /// <param name="rightValue">条件右边的参数值</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition Compare(OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // The operator is passed to the constructor; the type is set before the operands,
                // and converting the operands in CreateExpressionComponent also writes
                // OracleDbType.
                ComparisonCondition cond = new ComparisonCondition(op, _tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 添加比较条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="op">比较运算符</param>
            /// <param name="rightValue">条件右边的参数值</param>
            /// <param name="cond">比较条件</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition Compare(OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue, out OracleWhere.ComparisonCondition cond)
            {
                // Also gives back the created comparison through cond; CreateCompare uses this
                // overload to obtain the condition it returns.
                cond = new ComparisonCondition(op, _tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 添加IN条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="rightValues">条件右边的参数值列表</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition In(OracleDbType oracleDbType, object leftValue, params object[] rightValues)
            {
                // IN conditions take one left operand and any number of right values.
                InCondition cond = new InCondition(_tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                // The right values are added as a list, so an empty params array gives an IN
                // condition without values.
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// 添加IN条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="rightValues">条件右边的参数值列表</param>
            /// <param name="cond">IN条件</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition In(out OracleWhere.InCondition cond, OracleDbType oracleDbType, object leftValue, params object[] rightValues)
            {
                // The out parameter comes first here because params rightValues has to stay last.
                cond = new InCondition(_tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// 添加LIKE条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="rightValue">条件右边的参数值</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition Like(OracleDbType oracleDbType, object leftValue, object rightValue)
            {
                // Builds a LIKE condition in the same way as Compare, with the pattern as the
                // right operand.
                LikeCondition cond = new LikeCondition(_tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// 添加LIKE条件
            /// </summary>
            /// <param name="oracleDbType">参数值的Oracle数据库类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="rightValue">条件右边的参数值</param>
            /// <param name="cond">LIKE条件</param>
            /// <returns>操作后复合条件</returns>
            public override OracleWhere.ComplexCondition Like(OracleDbType oracleDbType, object leftValue, object rightValue, out OracleWhere.LikeCondition cond)
            {
                // Also gives back the LIKE condition through cond; CreateLike relies on this.
                cond = new LikeCondition(_tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }
            #endregion 公共方法
            #region 事件处理器
            /// <summary>
            /// 集合修改处理器
            /// </summary>
            /// <param name="sender">表集合</param>
            /// <param name="e">事件参数</param>
            private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only removals and clears that carry OldItems are handled; added or replaced
                // tables cannot make an existing condition refer to a missing column.
                if ((e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Clear) && e.OldItems != null)
                {
                    // columns gathers the schema columns of every removed table, and components
                    // the conditions that refer to any of them.
                    List<Column> columns = new List<Column>();
                    List<ISqlComponent> components = new List<ISqlComponent>();
                    // Each old item is a key and SelectTableValue pair of the table collection;
                    // its Table supplies the schema columns.
                    foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> item in e.OldItems)
                    {
                        // Columns are taken from the schema, which is what SourceColumn is
                        // compared against below.
                        foreach (Column column in item.Value.Table.Columns.Schema)
                        {
                            columns.Add(column);
                        }
                    }
                    if (columns.Count > 0)
                    {
                        ICondition condition = null;
                        Column column = null;
                        // Only ICondition components are checked, since only they expose Operands.
                        foreach (ISqlComponent component in this.components.Keys)
                        {
                            if (component is ICondition)
                            {
                                condition = component as ICondition;
                                foreach (object operand in condition.Operands)
                                {
                                    if (operand is Column)
                                    {
                                        column = operand as Column;
                                        // A column operand matches through its SourceColumn, so an
                                        // operand that is a derived column of a removed table also
                                        // matches.
                                        if (columns.Contains(column.SourceColumn))
                                        {
                                            components.Add(component);
                                            // One matching operand is enough, and the break keeps
                                            // a condition from being listed twice when it refers
                                            // to several removed columns.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Removal happens in a second loop, so the component collection is not
                        // changed while its keys are being enumerated.
                        foreach (ISqlComponent component in components)
                        {
                            this.RemoveComponent(component);
                        }
                        // Changed is set only when something was removed, so removing a table that
                        // no condition uses does not make the SQL be rebuilt.
                        if (components.Count > 0)
                        {
                            this.Changed = true;
                        }
                    }
                }
            }
            #endregion 事件处理器
            #region 受保护方法
            /// <summary>
            /// 创建补偿条件
            /// </summary>
            /// <param name="dbType">参数值数据类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="minValue">类型下限</param>
            /// <param name="maxValue">类型上限</param>
            /// <returns>补偿条件</returns>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
            {
                // The create methods take a general DbType; each maps it to the default
                // OracleDbType and calls the out overload so it can return the created condition.
                OracleWhere.BetweenCondition cond = null;
                // For example, DbType.Int32 is mapped through GetDefaultOracleDbType before the
                // Between condition is built.
                this.Between(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, minValue, maxValue, out cond);
                return cond;
            }

            /// <summary>
            /// 创建比较条件
            /// </summary>
            /// <param name="dbType">参数值数据类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="op">比较运算符</param>
            /// <param name="rightValue">条件右边的参数值</param>
            /// <returns>比较条件</returns>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // The comparison is created and added through Compare, and cond receives it for
                // the return.
                OracleWhere.ComparisonCondition cond = null;
                this.Compare(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, op, rightValue, out cond);
                return cond;
            }

            /// <summary>
            /// 创建IN条件
            /// </summary>
            /// <param name="dbType">参数值数据类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="rightValues">条件右边的参数值列表</param>
            /// <returns>IN条件</returns>
            protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                // In takes the out parameter first, so the argument order differs from the other
                // create methods.
                OracleWhere.InCondition cond = null;
                this.In(out cond, OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValues);
                return cond;
            }

            /// <summary>
            /// 创建LIKE条件
            /// </summary>
            /// <param name="dbType">参数值数据类型</param>
            /// <param name="leftValue">条件左边的参数值</param>
            /// <param name="rightValue">条件右边的参数值</param>
            /// <returns>LIKE条件</returns>
            protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                // Converts the type and delegates to Like with out, returning the LIKE condition
                // that was added to this.
                OracleWhere.LikeCondition cond = null;
                this.Like(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValue, out cond);
                return cond;
            }
            #endregion 受保护方法
        }

        /// <summary>
        /// 表示列
        /// </summary>
        private sealed class WhereColumn : Telremex.Data.OracleClient.Columns.OracleSelectColumn
        {
            #region 构造器
            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="column">列</param>
            /// <param name="table">表</param>
            /// <param name="container">包含列表</param>
            internal WhereColumn(Column column, OracleSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="column">列</param>
            /// <param name="container">包含列表</param>
            internal WhereColumn(OracleSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }
            #endregion 构造器
            #region 受保护方法
            /// <summary>
            /// 组件组名
            /// </summary>
            /// <returns>bool</returns>
            protected override bool ComponentSqlBuilder()
            {
                // Registers the column's SQL text with its container when the column has changed,
                // and reports true in both cases.
                bool bl = false;
                if (base.Changed)
                {
                    // The container found through GetSqlContainer may be null, for example before
                    // the column is sited; the text is then not registered, but the flag is still
                    // cleared.
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // The qualified name is registered, so a column in the WHERE clause is
                        // written together with its table qualifier.
                        container.RegisterSql(this, this.QualifiedName);
                    }
                    bl = true;
                    // Clearing Changed makes the next call skip registration until the column
                    // changes again.
                    base.Changed = false;
                }
                else
                {
                    // An unchanged column keeps the text it registered earlier and still reports
                    // success.
                    bl = true;
                }
                return bl;
            }
            #endregion 受保护方法
        }

        /// <summary>
        /// 表示模糊条件
        /// </summary>
        public sealed class LikeCondition : OracleWhere.LikeCondition
        {
            /// <summary>
            /// Table collection used to resolve Column operands of the LIKE condition.
            /// </summary>
            private OracleSelectTableCollection _tables;

            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="tables">表集合</param>
            /// <param name="container">包含列表</param>
            public LikeCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _tables = tables;
            }
            #region 受保护方法
            /// <summary>
            /// 添加组件
            /// </summary>
            /// <param name="component">操作前组件</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Operand handling matches the comparison condition: the left slot is filled
                // before the right one, and a sited component is not added again.
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    if (component == LeftComponent)
                    {
                        if (LeftComponent.Site == null || LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(LeftComponent);
                        }
                    }
                    else if (component == RightComponent)
                    {
                        if (RightComponent.Site == null || RightComponent.Site.Container != this)
                        {
                            base.AddRightComponent();
                        }
                    }
                    else
                    {
                        if (LeftComponent == null)
                        {
                            LeftComponent = component;
                            base.AddLeftComponent(LeftComponent);
                        }
                        else if (RightComponent == null)
                        {
                            RightComponent = component;
                            base.AddRightComponent();
                        }
                        else
                        {
                            // A LIKE condition has two operand slots; a third operand is rejected.
                            ExceptionHelper.ThrowInvalidComponent("component", component);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Unlike the comparison condition, any SqlComponent that is not a column or
                    // value goes to the base class here.
                    base.AddComponent(component);
                }
                else
                {
                    // Anything that is neither an operand nor a SqlComponent is rejected with the
                    // three accepted types.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleSelectColumn), typeof(OracleValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// 创建表达式组件
            /// </summary>
            /// <param name="value">参数值</param>
            /// <returns>组件</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Same mapping as in the comparison condition: a column becomes a WhereColumn, a
                // value a parameter, and null uses OracleDbType.Object; each call overwrites
                // OracleDbType.
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn fromColumn = null;
                    try
                    {
                        // A missing table or column either throws from the indexers or gives null;
                        // both end in ThrowColumnNotFound below.
                        fromColumn = _tables[column.DataSchema].Columns[column];
                        if (fromColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new WhereColumn(fromColumn, this);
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
            #endregion 受保护方法
        }

        /// <summary>
        /// 表示IN条件
        /// </summary>
        public sealed class InCondition : OracleWhere.InCondition
        {
            /// <summary>
            /// Table collection used to resolve Column operands, including values in the IN list.
            /// </summary>
            private OracleSelectTableCollection _tables;

            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="tables">表集合</param>
            /// <param name="container">包含列表</param>
            public InCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _tables = tables;
            }

            /// <summary>
            /// 添加组件
            /// </summary>
            /// <param name="component">操作前组件</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // Only the left operand has a slot here; the IN values are handled through the
                // base class.
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    if (component == LeftComponent)
                    {
                        // The left operand is added again only when it is unsited or sited in
                        // another container.
                        if (LeftComponent.Site == null || LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(LeftComponent);
                        }
                    }
                    else
                    {
                        if (LeftComponent == null)
                        {
                            // The first operand fills the left slot; a second column or value
                            // added directly is rejected, since the right side is a list.
                            LeftComponent = component;
                            base.AddLeftComponent(LeftComponent);
                        }
                        else
                        {
                            ExceptionHelper.ThrowInvalidComponent("component", component);
                        }
                    }
                }
                else if (component is SqlComponent || component is SqlContainer)
                {
                    // SqlContainer is accepted as well, as the IN values may come as a container
                    // of components.
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists four accepted types, one more than the other conditions,
                    // because of SqlContainer.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleSelectColumn), typeof(OracleValueComponent), typeof(SqlComponent), typeof(SqlContainer) });
                }
            }
            #region 受保护方法
            /// <summary>
            /// 创建表达式组件
            /// </summary>
            /// <param name="container">包含列表</param>
            /// <param name="value">参数值</param>
            /// <returns>组件</returns>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                // Unlike the other conditions, the component is placed in the container that is
                // passed in instead of this, so values can belong to a list inside the IN
                // condition.
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn fromColumn = null;
                    try
                    {
                        fromColumn = _tables[column.DataSchema].Columns[column];
                        if (fromColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // The WhereColumn is created in the given container, but the lookup still uses
                    // this condition's tables.
                    component = new WhereColumn(fromColumn, container);
                    // OracleDbType is overwritten by each converted operand, so with mixed values
                    // the last one converted decides the type.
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
            #endregion 受保护方法
        }

        /// <summary>
        /// 表示补偿条件
        /// </summary>
        public sealed class BetweenCondition : OracleWhere.BetweenCondition
        {
            /// <summary>
            /// Table collection used to resolve the Between condition's left, lower and upper
            /// operands.
            /// </summary>
            private OracleSelectTableCollection _tables;

            /// <summary>
            /// 初始化类的新实例
            /// </summary>
            /// <param name="tables">表集合</param>
            /// <param name="container">包含列表</param>
            public BetweenCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _tables = tables;
            }
            #region 受保护方法
            /// <summary>
            /// 添加组件
            /// </summary>
            /// <param name="component">操作前组件</param>
            protected override void AddComponent(ISqlComponent component)
            {
                // The three operand slots are filled in order, left, minimum, maximum: for a
                // column with bounds 1 and 10 the column is left, 1 is MinComponent and 10 is
                // MaxComponent.
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    if (component == LeftComponent)
                    {
                        // A component already in a slot is added again only when it is unsited or
                        // belongs to another container.
                        if (LeftComponent.Site == null || LeftComponent.Site.Container != this)
                        {
                            base.AddLeftComponent(LeftComponent);
                        }
                    }
                    else if (component == MinComponent)
                    {
                        if (MinComponent.Site == null || MinComponent.Site.Container != this)
                        {
                            base.AddMinComponent();
                        }
                    }
                    else if (component == MaxComponent)
                    {
                        if (MaxComponent.Site == null || MaxComponent.Site.Container != this)
                        {
                            base.AddMaxComponent();
                        }
                    }
                    else
                    {
                        // A new operand takes the first empty slot, checked in left, minimum,
                        // maximum order.
                        if (LeftComponent == null)
                        {
                            LeftComponent = component;
                            base.AddLeftComponent(LeftComponent);
                        }
                        else if (MinComponent == null)
                        {
                            MinComponent = component;
                            base.AddMinComponent();
                        }
                        else if (MaxComponent == null)
                        {
                            MaxComponent = component;
                            base.AddMaxComponent();
                        }
                        else
                        {
                            // A fourth operand has no slot left and is rejected.
                            ExceptionHelper.ThrowInvalidComponent("component", component);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Other SqlComponent instances, such as keywords between the operands, are
                    // handed to the base class.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleSelectColumn), typeof(OracleValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// 创建表达式组件
            /// </summary>
            /// <param name="value">参数值</param>
            /// <returns>组件</returns>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                // Each of the three operands passes through here, so the upper bound, if it is
                // converted last, sets the final OracleDbType; null values use
                // OracleDbType.Object.
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn fromColumn = null;
                    try
                    {
                        fromColumn = _tables[column.DataSchema].Columns[column];
                        if (fromColumn == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    component = new WhereColumn(fromColumn, this);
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
            #endregion 受保护方法
        }
    }
}
