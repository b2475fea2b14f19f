/*
 * Builds the WHERE conditions of a DELETE statement against one SqlDeleteTable. SqlDeleteWhere
 * holds the table and passes it to a nested complex condition. That condition's chainable Between,
 * Compare, In and Like methods create DELETE-specific condition objects, each keeping its own
 * reference to the table. Each condition turns operands into components: Column values are looked
 * up in the table's columns and wrapped in ConditionColumn, and other values become
 * SqlValueComponent with an SqlDbType from SqlDbTypeMapper. AddComponent puts operands into fixed
 * slots that follow the SQL shape and rejects extra operands or foreign component types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Conditions
{
	public sealed class SqlDeleteWhere : SqlWhere
	{
		#region 公共属性
		#region Table
		/// <summary>
		/// The table that every column operand in this WHERE clause is resolved against; the setter
		/// passes it on to the nested complex condition.
		/// </summary>
		private SqlDeleteTable m_table;
		/// <summary>
		/// 数据表
		/// </summary>
		internal new SqlDeleteTable Table
		{
			get
			{
				return m_table;
			}
			set
			{
				// A real change is passed to the complex condition, whose own setter clears any
				// conditions that were built against an earlier non-null table.
				if (m_table != value)
				{
					m_table = value;
					// The complex condition is null when the base holds none or holds one of
					// another type; then only the local field changes.
					if (DeleteComplexCondition != null)
					{
						DeleteComplexCondition.Table = value;
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// <para>获取此条件中多条件、嵌套的条件实例。</para>
		/// <para>此条件实例包含一些方法，可在此条件实例中构建多条件(复合条件)或嵌套的条件。</para>
		/// <para>重复调用这些方法的顺序不变，但构建条件时可以混合使用其他的条件方法。</para>
		/// </summary>
		private SqlDeleteComplexCondition DeleteComplexCondition
		{
			get
			{
				// The as cast yields null instead of throwing when the base instance is not a
				// SqlDeleteComplexCondition.
				return base.complexCondition as SqlDeleteComplexCondition;
			}
		}
		#endregion

		#region "构造函数"
		/// <summary>
		/// 初始化 SqlDeleteWhere 的新实例。
		/// </summary>
		/// <param name="table">数据表</param>
		/// <param name="container">容器</param>
		public SqlDeleteWhere(SqlDeleteTable table, ISqlContainer container)
			: base(container)
		{
			// Set through the property: the base constructor has already created the complex
			// condition, which takes the table from here.
			Table = table;
		}
		#endregion

		#region 公共方法
		/// <summary>
		/// 创建多条件(复合条件)或嵌套的条件实例。
		/// </summary>
		protected override void CreateComplexCondition()
		{
			// Table is passed as it stands at call time. If this runs before the constructor's
			// assignment, the new instance starts with a null table and gets the real one later
			// through the Table setter. This WHERE instance becomes its container.
			new SqlDeleteComplexCondition(Table, this);
		}
		#endregion

		#region 内部类
		/// <summary>
		/// Chainable builder for compound or nested conditions inside the DELETE WHERE clause. Each
		/// method creates the matching DELETE condition kind with this instance as its container
		/// and returns this, so calls can follow one another.
		/// </summary>
		private sealed class SqlDeleteComplexCondition
			: SqlWhere.ComplexCondition
		{
			#region Table
			private SqlDeleteTable m_table;
			internal new SqlDeleteTable Table
			{
				get
				{
					return m_table;
				}
				set
				{
					if (m_table != value)
					{
						// Moving from one non-null table to another clears all conditions added so
						// far, because their column components were resolved against the old
						// table; the first assignment from null keeps them.
						if (m_table != null)
						{
							Clear();
						}
						m_table = value;
						// Flags this condition as changed whenever the table differs, including
						// the first assignment through the setter.
						Changed = true;
					}
				}
			}
			#endregion
			#region 构造函数
			public SqlDeleteComplexCondition(
				SqlDeleteTable table,
				ISqlContainer container)
				: base(container)
			{
				// Writing the field directly skips the setter, so construction neither clears
				// existing conditions nor sets Changed.
				m_table
					= table;
			}
			#endregion

			#region 公共方法
			#region Between
			/// <summary>
			/// The new condition gets this instance as its container and is not stored here. The
			/// method returns this rather than the condition, so the caller cannot adjust it
			/// afterwards.
			/// </summary>
			public override SqlWhere.ComplexCondition Between(System.Data.SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
			{
				BetweenCondition condition = new BetweenCondition(m_table, this);
				condition.SqlDbType = sqlDbType;
				condition.LeftOperand = leftValue;
				condition.MinValue = minValue;
				condition.MaxValue = maxValue;
				return this;
			}
			/// <summary>
			/// Same as the overload above, but the created condition is also handed back through
			/// cond; CreateBetween relies on this to return it.
			/// </summary>
			public override SqlWhere.ComplexCondition Between(System.Data.SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlWhere.BetweenCondition cond)
			{
				cond = new BetweenCondition(m_table, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;
				return this;
			}
			#endregion
			#region Compare
			/// <summary>
			/// The operator is fixed through the constructor; only the type and both operands are
			/// assigned afterwards.
			/// </summary>
			public override SqlWhere.ComplexCondition Compare(System.Data.SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
			{
				ComparisonCondition condition = new ComparisonCondition(op, m_table, this);
				condition.SqlDbType = sqlDbType;
				condition.LeftOperand = leftValue;
				condition.RightOperand = rightValue;
				return this;
			}
			/// <summary>
			/// The out overload exposes the created comparison; CreateCompare uses it to return a
			/// typed instance.
			/// </summary>
			public override SqlWhere.ComplexCondition Compare(System.Data.SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out SqlWhere.ComparisonCondition cond)
			{
				cond = new ComparisonCondition(op, m_table, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}
			#endregion
			#region In
			/// <summary>
			/// The right-hand values are added to RightOperands in the order they were given.
			/// </summary>
			public override SqlWhere.ComplexCondition In(System.Data.SqlDbType sqlDbType, object leftValue, params object[] rightValues)
			{
				InCondition condition = new InCondition(m_table, this);
				condition.SqlDbType = sqlDbType;
				condition.LeftOperand = leftValue;
				condition.RightOperands.AddRange(rightValues);
				return this;
			}
			/// <summary>
			/// cond comes first in this overload because a params array must be the last parameter.
			/// </summary>
			public override SqlWhere.ComplexCondition In(out SqlWhere.InCondition cond, System.Data.SqlDbType sqlDbType, object leftValue, params object[] rightValues)
			{
				cond = new InCondition(m_table, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperands.AddRange(rightValues);
				return this;
			}
			#endregion
			#region Like
			/// <summary>
			/// rightValue is the LIKE pattern operand and goes into RightOperand.
			/// </summary>
			public override SqlWhere.ComplexCondition Like(System.Data.SqlDbType sqlDbType, object leftValue, object rightValue)
			{
				LikeCondition condition = new LikeCondition(m_table, this);
				condition.SqlDbType = sqlDbType;
				condition.LeftOperand = leftValue;
				condition.RightOperand = rightValue;
				return this;
			}
			/// <summary>
			/// The out overload is what CreateLike calls to get the condition back.
			/// </summary>
			public override SqlWhere.ComplexCondition Like(System.Data.SqlDbType sqlDbType, object leftValue, object rightValue, out SqlWhere.LikeCondition cond)
			{
				cond = new LikeCondition(m_table, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}
			#endregion
			#endregion

			#region 保护方法
			#region Between
			/// <summary>
			/// Maps the provider-neutral DbType to its default SqlDbType, then reuses the
			/// SQL-specific out overload. Both entry points therefore build the same DELETE
			/// BetweenCondition.
			/// </summary>
			protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType,
				object leftValue, object minValue, object maxValue)
			{
				SqlWhere.BetweenCondition cond = null;
				// cond starts as null and is always assigned by the out call before it is
				// returned.
				Between(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, minValue, maxValue, out cond);
				return cond;
			}
			#endregion
			#region Compare
			/// <summary>
			/// Same mapping-and-delegate pattern as CreateBetween, keeping the operator unchanged.
			/// </summary>
			protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType,
				object leftValue, ComparisonOperator op, object rightValue)
			{
				SqlWhere.ComparisonCondition cond = null;
				Compare(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, op, rightValue, out cond);
				return cond;
			}
			#endregion
			#region In
			/// <summary>
			/// rightValues is forwarded as one array to the params parameter of the out overload.
			/// </summary>
			protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType,
				object leftValue, params object[] rightValues)
			{
				SqlWhere.InCondition cond = null;
				In(out cond, Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, rightValues);
				return cond;
			}
			#endregion
			#region Like
			/// <summary>
			/// Same mapping-and-delegate pattern; the result is the DELETE LikeCondition typed as
			/// the common base.
			/// </summary>
			protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType,
				object leftValue, object rightValue)
			{
				SqlWhere.LikeCondition cond = null;
				Like(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, rightValue, out cond);
				return cond;
			}
			#endregion
			#endregion
		}
		#endregion

		#region BetweenCondition
		/// <summary>
		/// DELETE 语句中表示&lt;a between b and c&gt;的 SQL 语句成分。
		/// </summary>
		public sealed class BetweenCondition : SqlWhere.BetweenCondition
		{
			#region Table
			/// <summary>
			/// Used only to resolve Column operands into this table's delete columns.
			/// </summary>
			private SqlDeleteTable m_table;
			#endregion
			#region 构造函数
			/// <summary>
			/// 构造函数
			/// </summary>
			/// <param name="table">数据表</param>
			/// <param name="container">容器</param>
			public BetweenCondition(SqlDeleteTable table, ISqlContainer container)
				: base(container)
			{
				m_table = table;
			}
			#endregion

			#region 保护方法
			/// <summary>
			/// 添加 SQL 语句成分组件。
			/// </summary>
			/// <param name="component">SQL 语句成分组件</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// Only delete columns and value components are treated as operands.
				// ConditionColumn, created below, derives from SqlDeleteColumn, so it passes this
				// check.
				if (component is Telremex.Data.SqlClient.Columns.SqlDeleteColumn || component is Telremex.Data.SqlClient.Common.SqlValueComponent)
				{
					// Re-adding an operand already assigned to leftComponent only re-attaches it when it is
					// not yet sited in this condition, so repeated adds never duplicate it.
					if (component == base.leftComponent)
					{
						if (leftComponent.Site == null || leftComponent.Site.Container != this)
						{
							InsertFirst(leftComponent);
						}
					}
					else if (component == base.minComponent)
					{
						if (minComponent.Site == null || minComponent.Site.Container != this)
						{
							// min goes right after the BETWEEN keyword component and max after the
							// AND component, so the text reads left BETWEEN min AND max whatever
							// the order of insertion.
							InsertAfter(betweenComponent, minComponent);
						}
					}
					else if (component == base.maxComponent)
					{
						if (maxComponent.Site == null || maxComponent.Site.Container != this)
						{
							InsertAfter(andComponent, maxComponent);
						}
					}
					else
					{
						// A new operand fills the first empty slot in the fixed order leftComponent, minComponent,
						// maxComponent, matching "a BETWEEN b AND c"; a fourth operand throws.
						if (leftComponent == null)
						{
							leftComponent = component;
							InsertFirst(leftComponent);
						}
						else if (minComponent == null)
						{
							minComponent = component;
							InsertAfter(betweenComponent, minComponent);
						}
						else if (maxComponent == null)
						{
							maxComponent = component;
							InsertAfter(andComponent, maxComponent);
						}
						else
						{
							// All three slots are already taken by other components, so a fourth
							// operand has nowhere to go.
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				}
				else
				{
					// Any other SqlComponent is handled by the base class; everything else throws
					// an error listing the three accepted types.
					if (component is Telremex.Data.Common.SqlComponent)
					{
						base.AddComponent(component);
					}
					else
					{
						ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.SqlClient.Columns.SqlDeleteColumn), typeof(Telremex.Data.SqlClient.Common.SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
					}
				}
			}
			/// <summary>
			/// 创建表达式组件实例。
			/// </summary>
			/// <param name="value">列表达式或值</param>
			/// <returns>表达式组件</returns>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				// Turns one operand into a component. A Column is looked up in the table. Any
				// other non-null value becomes a value component typed from its runtime type. Null
				// becomes a Variant value component.
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					Telremex.Data.SqlClient.Columns.SqlDeleteColumn dbColumn = null;
					try
					{
						// Any failure here, whether the indexer throws or returns null, is caught
						// and reported as column-not-found with the column's name.
						dbColumn = m_table.Columns[column];
						if (dbColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					// The table's column is wrapped in a ConditionColumn sited in this condition,
					// and the SqlDbType comes from the Column's DbType.
					component = new ConditionColumn(dbColumn, this);
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else if (value != null)
				{
					// For example, the value "abc" makes the mapper receive typeof(string). Each
					// conversion overwrites base.SqlDbType, so the operand converted last decides
					// it.
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, this);
				}
				else
				{
					// Null has no runtime type to map, so Variant is used and the value component
					// holds null.
					base.SqlDbType = System.Data.SqlDbType.Variant;
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, this);
				}
				return component;
			}
			#endregion
		}
		/// <summary>
		/// A SqlDeleteColumn whose container is the condition that uses it, so a table column can
		/// sit inside a condition's component list and pass the AddComponent operand check.
		/// </summary>
		private sealed class ConditionColumn : Telremex.Data.SqlClient.Columns.SqlDeleteColumn
		{
			internal ConditionColumn(Telremex.Data.SqlClient.Columns.SqlDeleteColumn column,
				ISqlContainer container)
				: base(column,
				container)
			{
			}
			/// <summary>
			/// Builds the column from a Column definition and the delete table instead of copying
			/// an existing delete column.
			/// </summary>
			internal ConditionColumn(Column column,
				SqlDeleteTable table,
				ISqlContainer container)
				: base(column,
				table,
				container)
			{
			}
		}
		#endregion

		#region ComparisonCondition
		/// <summary>
		/// DELETE 语句中表示&lt;comparison operator&gt;的 SQL 语句成分。
		/// </summary>
		public sealed class ComparisonCondition : SqlWhere.ComparisonCondition
		{
			#region Table
			/// <summary>
			/// Used only to resolve Column operands into this table's delete columns.
			/// </summary>
			private SqlDeleteTable m_table;
			#endregion
			#region 构造函数
			/// <summary>
			/// 构造函数
			/// </summary>
			/// <param name="table">数据表</param>
			/// <param name="container">容器</param>
			public ComparisonCondition(SqlDeleteTable table, ISqlContainer container)
				: base(ComparisonOperator.Equal, container)
			{
				// This overload always starts with ComparisonOperator.Equal as its operator.
				m_table = table;
			}
			/// <summary>
			/// 构造函数
			/// </summary>
			/// <param name="op">操作符</param>
			/// <param name="table">数据表</param>
			/// <param name="container">容器</param>
			public ComparisonCondition(ComparisonOperator op,
				SqlDeleteTable table, ISqlContainer container)
				: base(op, container)
			{
				m_table = table;
			}
			#endregion

			#region 保护方法
			/// <summary>
			/// 添加 SQL 语句成分组件。
			/// </summary>
			/// <param name="component">SQL 语句成分组件</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// Operands fill two slots, with the operator component between them.
				if (component is Telremex.Data.SqlClient.Columns.SqlDeleteColumn || component is Telremex.Data.SqlClient.Common.SqlValueComponent)
				{
					if (component == base.leftOperandComponent)
					{
						if (leftOperandComponent.Site == null ||
							leftOperandComponent.Site.Container != this)
						{
							InsertFirst(leftOperandComponent);
						}
					}
					else if (component == base.rightOperandComponent)
					{
						if (rightOperandComponent.Site == null ||
							rightOperandComponent.Site.Container != this)
						{
							// The right operand is placed after the operator component, so
							// re-attaching it keeps the order left, operator, right.
							InsertAfter(operatorComponent, rightOperandComponent);
						}
					}
					else
					{
						// A new operand fills leftOperandComponent, then rightOperandComponent; a third throws because a
						// comparison has only two sides.
						if (leftOperandComponent == null)
						{
							leftOperandComponent = component;
							InsertFirst(leftOperandComponent);
						}
						else if (rightOperandComponent == null)
						{
							rightOperandComponent = component;
							InsertAfter(operatorComponent, rightOperandComponent);
						}
						else
						{
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				}
				else
				{
					// Unlike the other kinds, only a ComparisonOperatorComponent is accepted as a
					// non-operand here; any other SqlComponent throws.
					if (component is Telremex.Data.Common.ComparisonOperatorComponent)
					{
						base.AddComponent(component);
					}
					else
					{
						ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.SqlClient.Columns.SqlDeleteColumn), typeof(Telremex.Data.SqlClient.Common.SqlValueComponent), typeof(Telremex.Data.Common.ComparisonOperatorComponent) });
					}
				}
			}
			/// <summary>
			/// 创建表达式组件实例。
			/// </summary>
			/// <param name="value">列表达式或值</param>
			/// <returns>表达式组件</returns>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				// Same conversion rules as in BetweenCondition: Column goes through a table
				// lookup, a non-null value is typed by its runtime type, and null becomes Variant.
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					Telremex.Data.SqlClient.Columns.SqlDeleteColumn dbColumn = null;
					try
					{
						// A lookup exception and a null result both end up as the same
						// column-not-found error.
						dbColumn = m_table.Columns[column];
						if (dbColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					component = new ConditionColumn(dbColumn, this);
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else if (value != null)
				{
					// Both operands run through here, so the SqlDbType of the comparison is that
					// of the last operand converted.
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, this);
				}
				else
				{
					base.SqlDbType = System.Data.SqlDbType.Variant;
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, this);
				}
				return component;
			}
			#endregion
		}
		#endregion

		#region InCondition
		/// <summary>
		/// DELETE 语句中表示&lt;a IN (b,c,d)&gt;的 SQL 语句成分。
		/// </summary>
		public sealed class InCondition : SqlWhere.InCondition
		{
			/// <summary>
			/// Used only to resolve Column operands into this table's delete columns.
			/// </summary>
			private SqlDeleteTable m_table;
			#region 构造函数
			/// <summary>
			/// 构造函数
			/// </summary>
			/// <param name="table">数据表</param>
			/// <param name="container">容器</param>
			public InCondition(SqlDeleteTable table, ISqlContainer container)
				: base(container)
			{
				m_table = table;
			}
			#endregion

			#region 保护方法
			/// <summary>
			/// 添加 SQL 语句成分组件。
			/// </summary>
			/// <param name="component">SQL 语句成分组件</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// Only the tested value has its own slot; the list items are not kept in a slot of
				// this class.
				if (component is Telremex.Data.SqlClient.Columns.SqlDeleteColumn || component is Telremex.Data.SqlClient.Common.SqlValueComponent)
				{
					if (component == base.leftComponent)
					{
						if (leftComponent.Site == null || leftComponent.Site.Container != this)
						{
							InsertFirst(leftComponent);
						}
					}
					else
					{
						// Only leftComponent is a slot here; the list values go through the operand
						// collection handled by the base class, so a second single operand throws.
						if (leftComponent == null)
						{
							leftComponent = component;
							InsertFirst(leftComponent);
						}
						else
						{
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				}
				else
				{
					// Both SqlComponent and SqlContainer are passed to the base, so the value list
					// can arrive as a container of its own.
					if (component is Telremex.Data.Common.SqlComponent ||
						component is Telremex.Data.Common.SqlContainer)
					{
						base.AddComponent(component);
					}
					else
					{
						ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.SqlClient.Columns.SqlDeleteColumn), typeof(Telremex.Data.SqlClient.Common.SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent), typeof(Telremex.Data.Common.SqlContainer) });
					}
				}
			}
			/// <summary>
			/// 创建表达式组件实例。
			/// </summary>
			/// <param name="container">容器</param>
			/// <param name="value">列表达式或值</param>
			/// <returns>表达式组件</returns>
			protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
			{
				// Unlike the other kinds, the new component is sited in the container passed in,
				// which need not be this condition.
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					Telremex.Data.SqlClient.Columns.SqlDeleteColumn dbColumn = null;
					try
					{
						dbColumn = m_table.Columns[column];
						if (dbColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					// The wrapped column joins the given container; its SqlDbType comes from the
					// Column's DbType.
					component = new ConditionColumn(dbColumn, container);
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else if (value != null)
				{
					// Each list item overwrites base.SqlDbType, so the item converted last decides
					// the type of the whole IN condition.
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, container);
				}
				else
				{
					// A null item maps to Variant and becomes a value component holding null.
					base.SqlDbType = System.Data.SqlDbType.Variant;
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, container);
				}
				return component;
			}
			#endregion
		}
		#endregion

		#region LikeCondition
		/// <summary>
		/// DELETE 语句中表示&lt;a LIKE b&gt;的 SQL 语句成分。
		/// </summary>
		public sealed class LikeCondition : SqlWhere.LikeCondition
		{
			#region Table
			/// <summary>
			/// Used only to resolve Column operands into this table's delete columns.
			/// </summary>
			private SqlDeleteTable m_table;
			#endregion
			#region 构造函数
			/// <summary>
			/// 构造函数
			/// </summary>
			/// <param name="table">数据表</param>
			/// <param name="container">容器</param>
			public LikeCondition(SqlDeleteTable table, ISqlContainer container)
				: base(container)
			{
				m_table = table;
			}
			#endregion

			#region 保护方法
			/// <summary>
			/// 添加 SQL 语句成分组件。
			/// </summary>
			/// <param name="component">SQL 语句成分组件</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// Operands fill two slots: the tested expression and the pattern.
				if (component is Telremex.Data.SqlClient.Columns.SqlDeleteColumn || component is Telremex.Data.SqlClient.Common.SqlValueComponent)
				{
					if (component == base.leftComponent)
					{
						if (leftComponent.Site == null ||
							leftComponent.Site.Container != this)
						{
							InsertFirst(leftComponent);
						}
					}
					else if (component == base.rightComponent)
					{
						if (rightComponent.Site == null ||
							rightComponent.Site.Container != this)
						{
							// The pattern is placed after the LIKE operator component when it is
							// re-attached.
							InsertAfter(operatorComponent, rightComponent);
						}
					}
					else
					{
						// A new operand fills leftComponent, then rightComponent (the pattern); a third throws.
						if (leftComponent == null)
						{
							leftComponent = component;
							InsertFirst(leftComponent);
						}
						else if (rightComponent == null)
						{
							rightComponent = component;
							InsertAfter(operatorComponent, rightComponent);
						}
						else
						{
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				}
				else
				{
					// Any other SqlComponent is handled by the base class; a component of any
					// other type throws.
					if (component is Telremex.Data.Common.SqlComponent)
					{
						base.AddComponent(component);
					}
					else
					{
						ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(Telremex.Data.SqlClient.Columns.SqlDeleteColumn), typeof(Telremex.Data.SqlClient.Common.SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
					}
				}
			}
			/// <summary>
			/// 创建表达式组件实例。
			/// </summary>
			/// <param name="value">列表达式或值</param>
			/// <returns>表达式组件</returns>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				// Same conversion rules as the other conditions: a table lookup for Column, the
				// runtime type for a non-null value, and Variant for null.
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					Telremex.Data.SqlClient.Columns.SqlDeleteColumn dbColumn = null;
					try
					{
						// Any failure of this lookup, including a null result, is reported as
						// column-not-found.
						dbColumn = m_table.Columns[column];
						if (dbColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					component = new ConditionColumn(dbColumn, this);
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else if (value != null)
				{
					// A string pattern such as "a%" makes the mapper receive typeof(string); the
					// type set last wins.
					base.SqlDbType = Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, this);
				}
				else
				{
					base.SqlDbType = System.Data.SqlDbType.Variant;
					component = new Telremex.Data.SqlClient.Common.SqlValueComponent(base.SqlDbType, value, this);
				}
				return component;
			}
			#endregion
		}
		#endregion
	}
}
