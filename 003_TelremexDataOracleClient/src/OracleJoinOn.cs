/*
 * Builds the ON clause of an Oracle join from chained condition calls. Each public Between,
 * Compare, In or Like overload turns a Column's DbType, or a given DbType, into an OracleType,
 * creates one of the nested condition classes with the shared source-table collection and this
 * instance as container, and returns this so calls can be chained. When a condition turns an
 * operand into a SQL component, a Column is looked up in the source tables and wrapped as a join
 * column, a subquery object joins the container as it is, and any other value becomes a typed
 * value component. The instance listens to the source-table collection and, when tables are
 * removed from it, drops the conditions whose column operands belong to those tables.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using Telremex.Data.Common;
using Telremex.Collections;

namespace Telremex.Data.OracleClient
{
	/// <summary>
	/// 表示源数据表与参照数据表之间的连接条件。
	/// </summary>
	public sealed class OracleJoinOn : On
	{
		#region 类声明
		/// <summary>
		/// BETWEEN condition of the ON clause; its three operands are built into components by
		/// GetSqlComponent, which resolves columns against the join's source tables.
		/// </summary>
		public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
		{
            #region 字段
            /// <summary>
            /// Tables of the join that column operands are looked up in; shared by reference with
            /// the owning OracleJoinOn, not copied.
            /// </summary>
            private OracleSelectTableCollection _SourceTables;
            /// <summary>
            /// Oracle type of the most recently built operand; GetSqlComponent overwrites it each
            /// time it runs, so a value set from outside holds only until the next operand
            /// component is built.
            /// </summary>
            private System.Data.OracleClient.OracleType _OracleType;
            #endregion

            #region 属性
            public OracleType OracleType
            {
                get
                {
                    return _OracleType;
                }
                set
                {
                    _OracleType = value;
                }
            }
            #endregion

            #region 构造方法
            /// <summary>
            /// The tables must hold the schema of every column later used as an operand, or
            /// GetSqlComponent throws an ArgumentException for that column.
            /// </summary>
            public BetweenCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _SourceTables = tables;
            }
            #endregion

            #region 重载方法
            /// <summary>
            /// Supplies the Oracle data factory so the base condition produces Oracle-specific SQL
            /// pieces.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// The left, minimum and maximum operands all go through the same conversion, so a
            /// column, a subquery or a literal may stand in any of the three places.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            /// <summary>
            /// Picks the component by operand kind, in this order: Column, OracleSelectFrom
            /// subquery, any other non-null value, then null. Each branch also records the Oracle
            /// type of what it built in _OracleType.
            /// </summary>
            private ISqlComponent GetSqlComponent(object obj, ISqlContainer container)
            {
                ISqlComponent result = null;
                if (obj is Column)
                {
                    Column col = obj as Column;
                    OracleSelectColumn col_select = null;
                    try
                    {
                        // The lookup goes through two steps, table by the column's DataSchema and
                        // then the column within that table; a failure in either step, or a null
                        // result, lands in the catch below.
                        col_select = _SourceTables[col.DataSchema].Columns[col];
                        if (col_select == null)
                        {
                            // Turns a null lookup result into the same failure path as an indexer
                            // exception, so callers see one kind of error for every missing
                            // column.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Any failure is reported as an ArgumentException naming the column's full
                        // name, and the original exception is not kept.
                        throw new ArgumentException(((FieldBase)col).FullName + "的列并不存在！");
                    }
                    // Wraps the table's select column, not the raw Column, so the SQL refers to
                    // the column as the joined table exposes it.
                    result = new OracleJoinColumnComponent(col_select, container);
                    // The type follows the column's declared DbType, not the runtime type of any
                    // value.
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (obj is OracleSelectFrom)
                {
                    // The subquery object is used directly as the component and is added to the
                    // container, so its SQL is produced together with the rest of the clause.
                    result = obj as OracleSelectFrom;
                    container.Add(result);
                    // Subqueries get VarChar as their recorded type whatever they select.
                    _OracleType = OracleType.VarChar;
                }
                else if (obj != null)
                {
                    // For a literal the type comes from its runtime type; for example an int value
                    // is mapped through typeof(int), and the same type is handed to the value
                    // component so the component and the property agree.
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(obj.GetType());
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                else
                {
                    // Null carries no runtime type, so VarChar is used and the null itself becomes
                    // the value component.
                    _OracleType = OracleType.VarChar;
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// LIKE condition of the ON clause; operands are converted exactly as in BetweenCondition,
        /// with the same column lookup and the same type rules.
        /// </summary>
        public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
		{
            #region 字段
            /// <summary>
            /// Shared source tables used to resolve column operands; shared by reference with the
            /// owning join.
            /// </summary>
            private OracleSelectTableCollection _SourceTables;
            /// <summary>
            /// Overwritten by every GetSqlComponent call, so it reflects the last operand built.
            /// </summary>
            private System.Data.OracleClient.OracleType _OracleType;
            #endregion

            #region 属性
            public OracleType OracleType
            {
                get
                {
                    return _OracleType;
                }
                set
                {
                    _OracleType = value;
                }
            }
            #endregion

            #region 构造方法
            public LikeCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _SourceTables = tables;
            }
            #endregion

            #region 重载方法
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Left and right sides share one conversion, so a column can be matched against a
            /// pattern column as well as a literal.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            /// <summary>
            /// Same four-way choice as in BetweenCondition: a column looked up in the source
            /// tables, a subquery added to the container, a typed literal, or null as VarChar.
            /// </summary>
            private ISqlComponent GetSqlComponent(object obj, ISqlContainer container)
            {
                ISqlComponent result = null;
                if (obj is Column)
                {
                    Column col = obj as Column;
                    OracleSelectColumn col_select = null;
                    // A missing table, a missing column or a null result all end in the
                    // ArgumentException below.
                    try
                    {
                        col_select = _SourceTables[col.DataSchema].Columns[col];
                        if (col_select == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(((FieldBase)col).FullName + "的列并不存在！");
                    }
                    result = new OracleJoinColumnComponent(col_select, container);
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (obj is OracleSelectFrom)
                {
                    result = obj as OracleSelectFrom;
                    container.Add(result);
                    _OracleType = OracleType.VarChar;
                }
                else if (obj != null)
                {
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(obj.GetType());
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                else
                {
                    _OracleType = OracleType.VarChar;
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                return result;
            }
            #endregion
        }

		/// <summary>
		/// IN condition of the ON clause; the left operand and each right-hand entry are built into
		/// components with the same rules as BetweenCondition.
		/// </summary>
		public sealed class InCondition : Telremex.Data.Common.InCondition
		{
            #region 字段
            /// <summary>
            /// Shared source tables used to resolve column operands.
            /// </summary>
            private OracleSelectTableCollection _SourceTables;
            /// <summary>
            /// Holds the type of the last converted operand, so with several right-hand values it
            /// ends as the type of whichever was built last.
            /// </summary>
            private System.Data.OracleClient.OracleType _OracleType;
            #endregion

            #region 属性
            public OracleType OracleType
            {
                get
                {
                    return _OracleType;
                }
                set
                {
                    _OracleType = value;
                }
            }
            #endregion

            #region 构造方法
            public InCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                _SourceTables = tables;
            }
            #endregion

            #region 重载方法
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            /// <summary>
            /// Used for right-hand entries, so an IN list may mix columns, subqueries and literals.
            /// </summary>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            /// <summary>
            /// Same conversion as in the other conditions; a Column with no matching select column
            /// throws ArgumentException.
            /// </summary>
            private ISqlComponent GetSqlComponent(object obj, ISqlContainer container)
            {
                ISqlComponent result = null;
                if (obj is Column)
                {
                    Column col = obj as Column;
                    OracleSelectColumn col_select = null;
                    try
                    {
                        col_select = _SourceTables[col.DataSchema].Columns[col];
                        if (col_select == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(((FieldBase)col).FullName + "的列并不存在！");
                    }
                    result = new OracleJoinColumnComponent(col_select, container);
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (obj is OracleSelectFrom)
                {
                    result = obj as OracleSelectFrom;
                    container.Add(result);
                    _OracleType = OracleType.VarChar;
                }
                else if (obj != null)
                {
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(obj.GetType());
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                else
                {
                    _OracleType = OracleType.VarChar;
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Column component used inside the ON clause; it differs from its base only in how it
        /// registers its SQL with the container.
        /// </summary>
        private sealed class OracleJoinColumnComponent : OracleSelectColumn
        {
            #region 构造方法
            /// <summary>
            /// Copies an existing select column of a source table into a component owned by the
            /// given container.
            /// </summary>
            protected internal OracleJoinColumnComponent(OracleSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            protected internal OracleJoinColumnComponent(Column column, OracleSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }
            #endregion

            #region 重载方法
            /// <summary>
            /// Registers the column SQL only when the component is marked changed, then clears the
            /// mark, so unchanged components are not registered again. Both branches return true,
            /// so this builder always reports success.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool result = false;
                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();
                    if (container != null)
                    {
                        // Without a container there is nowhere to register, but the component is
                        // still treated as built and its changed mark is cleared.
                        container.RegisterSql(this, ColumnSql);
                    }
                    result = true;
                    Changed = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Comparison condition of the ON clause, such as equality between a source column and a
        /// reference column; operands are converted as in the other conditions.
        /// </summary>
        public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            #region 字段
            private OracleSelectTableCollection _SourceTables;
            private System.Data.OracleClient.OracleType _OracleType;
            #endregion

            #region 属性
            public OracleType OracleType
            {
                get
                {
                    return _OracleType;
                }
                set
                {
                    _OracleType = value;
                }
            }
            #endregion

            #region 构造方法
            /// <summary>
            /// With no operator given, the comparison defaults to Equal.
            /// </summary>
            public ComparisonCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : this(CompareOperator.Equal, tables, container)
            {
            }

            public ComparisonCondition(CompareOperator op, OracleSelectTableCollection tables, ISqlContainer container)
                : base(op, container)
            {
                _SourceTables = tables;
            }
            #endregion

            #region 重载方法
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return GetSqlComponent(value, container);
            }

            /// <summary>
            /// Same conversion as the other conditions: column lookup with ArgumentException on
            /// failure, subquery added to the container, typed literal, or null as VarChar.
            /// </summary>
            private ISqlComponent GetSqlComponent(object obj, ISqlContainer container)
            {
                ISqlComponent result = null;
                if (obj is Column)
                {
                    Column col = obj as Column;
                    OracleSelectColumn col_select = null;
                    try
                    {
                        col_select = _SourceTables[col.DataSchema].Columns[col];
                        if (col_select == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(((FieldBase)col).FullName + "的列并不存在！");
                    }
                    result = new OracleJoinColumnComponent(col_select, container);
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(col.DbType);
                }
                else if (obj is OracleSelectFrom)
                {
                    result = obj as OracleSelectFrom;
                    container.Add(result);
                    _OracleType = OracleType.VarChar;
                }
                else if (obj != null)
                {
                    _OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(obj.GetType());
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                else
                {
                    _OracleType = OracleType.VarChar;
                    result = new OracleValueComponent(_OracleType, obj, container);
                }
                return result;
            }
            #endregion
        }
        #endregion

        #region 字段
        /// <summary>
        /// Source tables whose columns the conditions may reference; set once by the constructor
        /// and watched for removed tables.
        /// </summary>
        private OracleSelectTableCollection _SourceTables;
        #endregion

        #region 构造方法
        /// <summary>
        /// Subscribes to the given tables right away, so removals made after construction already
        /// prune conditions.
        /// </summary>
        public OracleJoinOn(OracleSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            SetSourceTables(tables);
        }
        #endregion

        #region 公开方法
        /// <summary>
        /// These four methods call the base versions and return this typed as OracleJoinOn, so a
        /// chain keeps access to the Oracle overloads below.
        /// </summary>
        public OracleJoinOn OpenCurveBracket()
        {
            base.OpenCurveBracket();
            return this;
        }

        public OracleJoinOn CloseCurveBracket()
        {
            base.CloseCurveBracket();
            return this;
        }

        public OracleJoinOn And()
        {
            base.And();
            return this;
        }

        public OracleJoinOn Or()
        {
            base.Or();
            return this;
        }

        #region Between条件相关
        /// <summary>
        /// Builds the condition and returns the join, not the condition; the condition gets this
        /// instance as its container and is not stored anywhere else here.
        /// </summary>
        public OracleJoinOn Between(OracleType oracleType, object leftValue, object minValue, object maxValue)
        {
            BetweenCondition cond = new BetweenCondition(_SourceTables, this);
            // The type is set before the operands; since GetSqlComponent overwrites OracleType,
            // the stored value is this one only until an operand component is built.
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;
            return this;
        }

        /// <summary>
        /// Same as the overload above but hands the condition back through cond so the caller can
        /// change it later.
        /// </summary>
        public OracleJoinOn Between(OracleType oracleType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            cond = new BetweenCondition(_SourceTables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;
            return this;
        }

        /// <summary>
        /// For example Between(col, 1, 10) becomes Between(col.DbType, col, 1, 10), which maps the
        /// DbType to its default OracleType and reaches the first overload with col as the left
        /// operand.
        /// </summary>
        public OracleJoinOn Between(Column column, object minValue, object maxValue)
        {
            return Between(column.DbType, column, minValue, maxValue);
        }

        public OracleJoinOn Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
        {
            return Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// DbType overloads map to the default OracleType first, so they are marked Advanced to
        /// keep them out of normal editor listings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            return Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, minValue, maxValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            return Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, minValue, maxValue, out cond);
        }
        #endregion

        #region 比较条件相关
        /// <summary>
        /// Builds a comparison with the given operator; the return value is this join, and the
        /// condition is reachable only through its container.
        /// </summary>
        public OracleJoinOn Compare(OracleType oracleType, object leftValue, CompareOperator op, object rightValue)
        {
            ComparisonCondition cond = new ComparisonCondition(op, _SourceTables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        public OracleJoinOn Compare(OracleType oracleType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            cond = new ComparisonCondition(op, _SourceTables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// The column is the left operand and its DbType decides the Oracle type, so Compare(col,
        /// op, v) equals Compare(col.DbType, col, op, v).
        /// </summary>
        public OracleJoinOn Compare(Column column, CompareOperator op, object value)
        {
            return Compare(column.DbType, column, op, value);
        }

        public OracleJoinOn Compare(Column column, CompareOperator op, object value, out ComparisonCondition cond)
        {
            return Compare(column.DbType, column, op, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            return Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, op, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            return Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, op, rightValue, out cond);
        }
        #endregion

        #region In条件相关
        /// <summary>
        /// The right-hand values are copied one by one into the condition's RightOperands list; an
        /// empty params array gives an IN condition with no right-hand entries.
        /// </summary>
        public OracleJoinOn In(OracleType oracleType, object leftValue, params object[] rightValues)
        {
            InCondition cond = new InCondition(_SourceTables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);
            return this;
        }

        /// <summary>
        /// The out parameter comes first here because a params array has to be the last parameter.
        /// </summary>
        public OracleJoinOn In(out InCondition cond, OracleType oracleType, object leftValue, params object[] rightValues)
        {
            cond = new InCondition(_SourceTables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);
            return this;
        }

        /// <summary>
        /// Routes through the DbType overload with the column as the left operand.
        /// </summary>
        public OracleJoinOn In(Column column, params object[] rightValues)
        {
            return In(column.DbType, column, rightValues);
        }

        public OracleJoinOn In(out InCondition cond, Column column, params object[] rightValues)
        {
            return In(out cond, column.DbType, column, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn In(DbType dbType, object leftValue, params object[] rightValues)
        {
            return In(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            return In(out cond, OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValues);
        }
        #endregion

        #region Like条件相关
        /// <summary>
        /// Builds a LIKE condition; rightValue is the pattern operand and may itself be a column or
        /// subquery.
        /// </summary>
        public OracleJoinOn Like(OracleType oracleType, object leftValue, object rightValue)
        {
            LikeCondition cond = new LikeCondition(_SourceTables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        public OracleJoinOn Like(OracleType oracleType, object leftValue, object rightValue, out LikeCondition cond)
        {
            cond = new LikeCondition(_SourceTables, this);
            cond.OracleType = oracleType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// The column is the left operand and its DbType picks the Oracle type.
        /// </summary>
        public OracleJoinOn Like(Column column, object value)
        {
            return Like(column.DbType, column, value);
        }

        public OracleJoinOn Like(Column column, object value, out LikeCondition cond)
        {
            return Like(column.DbType, column, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Like(DbType dbType, object leftValue, object rightValue)
        {
            return Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            return Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValue, out cond);
        }
        #endregion
        #endregion

        #region 重载方法
        /// <summary>
        /// Supplies the Oracle data factory to the base ON clause.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Swaps the watched table collection; the reference check means passing the current
        /// collection again changes nothing.
        /// </summary>
        private void SetSourceTables(OracleSelectTableCollection value)
        {
            if (value != _SourceTables)
            {
                if (_SourceTables != null)
                {
                    // Before switching, existing conditions are cleared and the old handler
                    // removed, since those conditions refer to tables of the old collection.
                    Clear();
                    _SourceTables.Changed -= new NotifyCollectionChangedEventHandler(OnSourceTablesChanged);
                }
                _SourceTables = value;
                // The new value must not be null, because the handler is attached without a check;
                // in the constructor the old value is still null, so only this subscription
                // happens.
                _SourceTables.Changed += new NotifyCollectionChangedEventHandler(OnSourceTablesChanged);
                // Marks the clause as changed so its SQL is built again with the new tables.
                Changed = true;
            }
        }

        /// <summary>
        /// Base-class factory calls are sent through the public overloads, so the base receives the
        /// Oracle-specific condition rather than a generic one.
        /// </summary>
        protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
        {
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }

        protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            BetweenCondition result = null;
            // The out overload is the one that returns the new condition; the result is always the
            // BetweenCondition just created.
            Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, minValue, maxValue, out result);
            return result;
        }

        /// <summary>
        /// The column is the left operand and its DbType decides the Oracle type.
        /// </summary>
        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
        {
            return CreateCompare(column.DbType, column, op, value);
        }

        protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            ComparisonCondition result = null;
            // The out overload returns the ComparisonCondition it just built.
            Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, op, rightValue, out result);
            return result;
        }

        protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            return CreateIn(column.DbType, column, rightValues);
        }

        protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
        {
            InCondition result = null;
            // Uses the In overload with out first; the params values pass through unchanged.
            In(out result, OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValues);
            return result;
        }

        protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
        {
            return CreateLike(column.DbType, column, value);
        }

        protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
        {
            LikeCondition result = null;
            // The out overload returns the LikeCondition it just built.
            Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType), leftValue, rightValue, out result);
            return result;
        }

        /// <summary>
        /// Keeps the clause consistent with the source tables: when tables are removed, any
        /// condition with a column operand from those tables is taken out. Other kinds of change
        /// are ignored.
        /// </summary>
        private void OnSourceTablesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                List<Column> columns = new List<Column>();
                List<ISqlComponent> removes = new List<ISqlComponent>();
                // Each removed item is a key and schema-reader pair; the columns of the reader's
                // table schema are gathered as the set to match against.
                foreach (KeyValuePair<object, OracleSelectTableCollection.OracleDataSchemaReader> reader in e.OldItems)
                {
                    foreach (Column col in reader.Value.Table.Columns.Schema)
                    {
                        columns.Add(col);
                    }
                }
                // If the removed tables had no columns, no condition can match and the scan is
                // skipped.
                if (columns.Count > 0)
                {
                    ICondition condition = null;
                    Column column = null;
                    // Only components that are conditions are checked; other components in the
                    // collection are left alone.
                    foreach (ISqlComponent comp in GetComponentCollection().Keys)
                    {
                        if (comp is ICondition)
                        {
                            condition = comp as ICondition;
                            foreach (object operand in condition.Operands)
                            {
                                if (operand is Column)
                                {
                                    column = operand as Column;
                                    // Matching uses BaseColumn, so a condition refers to a removed
                                    // table when any of its column operands comes from that
                                    // table's schema.
                                    if (columns.Contains(column.BaseColumn))
                                    {
                                        removes.Add(comp);
                                    }
                                }
                            }
                        }
                    }
                    // Matches are removed only after the scan has finished, so the component
                    // collection is not changed while it is being enumerated.
                    foreach (ISqlComponent comp in removes)
                    {
                        RemoveComponent(comp);
                    }
                }
            }
        }
        #endregion
    }
}
