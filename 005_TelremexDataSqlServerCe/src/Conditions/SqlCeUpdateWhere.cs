/*
 * Builds the WHERE clause of an UPDATE statement for SQL Server Compact, where any Column operand
 * must resolve to a column of one SqlCeUpdateTable. SqlCeUpdateWhere holds that table and pushes
 * it down to its UpdateComplexCondition. The Between, Compare, In and Like methods there create
 * the nested condition classes, handing each the same table and the complex condition as its
 * container. Each condition turns raw operands into components in CreateExpressionComponent and
 * places them into fixed operand slots in AddComponent. Columns become UpdateColumnOperand, which
 * renders as a bracketed name, and other values become SqlCeValueComponent. The DbType-based
 * Create overrides map to a default SqlDbType and return the condition through the out-parameter
 * overloads.
 */
#region Using Directives

using System;

using System.Data;

using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Tables;

#endregion

namespace Telremex.Data.SqlServerCe.Conditions
{
	/// <summary>
	/// Conditions capture the table when they are created, so Table has to be set before operands
	/// are added. The constructor does this.
	/// </summary>
	public sealed class SqlCeUpdateWhere : SqlCeWhere
	{
		/// <summary>
		/// The update target whose Columns collection resolves every Column operand.
		/// </summary>
		private SqlCeUpdateTable _table;

		#region PROPERTIES

		internal SqlCeUpdateTable Table
		{
			get { return _table; }
			set
			{
				// The guard skips an assignment of the same table, so the complex condition is not
				// told to clear conditions that are still valid.
				if (_table != value)
				{
					_table = value;

					// The complex condition may not exist yet. In that case it gets the table
					// later, when CreateComplexCondition passes Table to its constructor.
					if (UpdateCondition != null)
					{
						UpdateCondition.Table = value;
					}
				}
			}
		}

		/// <summary>
		/// The as-cast gives null when complexCondition is unset or is some other ComplexCondition
		/// type, which is why the Table setter checks for null.
		/// </summary>
		private UpdateComplexCondition UpdateCondition
		{
			get { return complexCondition as UpdateComplexCondition; }
		}

		#endregion

		#region CLASS SqlCeUpdateWhere.UpdateColumnOperand

		/// <summary>
		/// A column operand that writes its column name in square brackets into the container's
		/// SQL.
		/// </summary>
		private sealed class UpdateColumnOperand : Telremex.Data.Common.ColumnComponent
		{
			#region PROPERTIES

			public SqlCeUpdateTable Table
			{
				// Yields null when the stored table is not a SqlCeUpdateTable, because of the
				// as-cast.
				get { return GetTable() as SqlCeUpdateTable; }
				internal set { SetTable(value); }
			}

			internal string QuotedName
			{
				get
				{
					// For example, a Name of Price gives [Price].
					return String.Format("[{0}]", Name);
				}
			}

			#endregion

			#region CONSTRUCTORS

			internal UpdateColumnOperand(Telremex.Data.Common.ColumnComponent column, ISqlContainer container) :
				base(column, container)
			{
			}

			internal UpdateColumnOperand(Column column, SqlCeUpdateTable table,
				ISqlContainer container) : base(column, table, container)
			{
			}

			#endregion

			#region Telremex.Data.Common.ColumnComponent Members

			/// <summary>
			/// Appends Sql in a components presentation to SqlBuilder.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool result = false;

				// SQL is registered only when the operand has changed, and the flag is then reset,
				// so a repeated build with no edits registers nothing new. Both branches report
				// success. When there is no container, nothing is registered but the result is
				// still true.
				if (Changed)
				{
					ISqlContainer container = this.GetSqlContainer();

					if (container != null)
					{
						container.RegisterSql(this, QuotedName);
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

		#endregion

		#region CLASS SqlCeUpdateWhere.UpdateComplexCondition

		/// <summary>
		/// The complex condition of this WHERE clause. Every condition it creates is bound to its
		/// current table.
		/// </summary>
		private sealed class UpdateComplexCondition : ComplexCondition
		{
			#region VARIABLES

			private SqlCeUpdateTable _table;

			#endregion

			#region PROPERTIES

			internal SqlCeUpdateTable Table
			{
				get { return _table; }
				set
				{
					// Assigning the same table again is a no-op, so nothing is cleared and Changed
					// is not set.
					if (_table != value)
					{
						// The old conditions are cleared only when one table replaces another,
						// because they still hold the previous table. A first assignment from null
						// clears nothing but still marks the condition Changed.
						if (_table != null)
						{
							Clear();
						}

						_table = value;
						// Marks the condition so its SQL is rebuilt for the new table.
						Changed = true;
					}
				}
			}

			#endregion

			#region CONSTRUCTORS

			/// <summary>
			/// The table is stored directly, bypassing the setter, so construction neither clears
			/// anything nor sets Changed.
			/// </summary>
			public UpdateComplexCondition(SqlCeUpdateTable table, ISqlContainer container) : base(container)
			{
				_table = table;
			}

			#endregion

			#region IExpression Members

			public override ComplexCondition Between(SqlDbType sqlDbType, 
				object leftValue, object minValue, object maxValue)
			{
				// The new condition receives this complex condition as its container and is not
				// kept in a local field. The method returns this so calls can be chained.
				SqlCeUpdateWhere.BetweenCondition between = new SqlCeUpdateWhere.BetweenCondition(Table, this);

				// SqlDbType is set before the operands. Each operand assignment can overwrite it
				// with the type inferred in CreateExpressionComponent.
				between.SqlDbType = sqlDbType;
				between.LeftOperand = leftValue;
				between.MinValue = minValue;
				between.MaxValue = maxValue;

				return this;
			}

			public override ComplexCondition Between(SqlDbType sqlDbType,
				object leftValue, object minValue, object maxValue, out SqlCeWhere.BetweenCondition cond)
			{
				// This matches the overload above, but it hands the created condition back through
				// cond so the caller can adjust it afterwards.
				cond = new SqlCeUpdateWhere.BetweenCondition(Table, this);

				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;

				return this;
			}

			public override ComplexCondition Compare(SqlDbType sqlDbType, 
                object leftValue, ComparisonOperator op, object rightValue)
			{
				// The comparison operator is fixed in the constructor and is not assigned as a
				// property.
				SqlCeUpdateWhere.ComparisonCondition comparison = 
					new SqlCeUpdateWhere.ComparisonCondition(
						op, Table, this);

				comparison.SqlDbType = sqlDbType;
				comparison.LeftOperand = leftValue;
				comparison.RightOperand = rightValue;

				return this;
			}

			public override ComplexCondition Compare(SqlDbType sqlDbType, 
                object leftValue, ComparisonOperator op, 
				object rightValue, out SqlCeWhere.ComparisonCondition cond)
			{
				cond = 
					new SqlCeUpdateWhere.ComparisonCondition(
						op, Table, this);

				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;

				return this;
			}

			public override ComplexCondition In(SqlDbType sqlDbType,
                object leftValue, params object[] rightValues)
			{
				SqlCeUpdateWhere.InCondition inCond = new SqlCeUpdateWhere.InCondition(Table, this);

				inCond.SqlDbType = sqlDbType;
				inCond.LeftOperand = leftValue;
				// The right values are appended in the order given, after any already present in
				// RightOperands.
				inCond.RightOperands.AddRange(rightValues);

				return this;
			}

			public override ComplexCondition In(out SqlCeWhere.InCondition cond, 
				SqlDbType sqlDbType, object leftValue, 
				params object[] rightValues)
			{
				// The out parameter comes first here, unlike the other out overloads, because the
				// params array must be the last parameter.
				cond = new SqlCeUpdateWhere.InCondition(Table, this);

				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperands.AddRange(rightValues);

				return this;
			}

			public override ComplexCondition Like(SqlDbType sqlDbType, 
				object leftValue, object rightValue)
			{
				SqlCeUpdateWhere.LikeCondition like =
					new SqlCeUpdateWhere.LikeCondition(Table, this);

				like.SqlDbType = sqlDbType;
				like.LeftOperand = leftValue;
				like.RightOperand = rightValue;

				return this;
			}

			public override ComplexCondition Like(SqlDbType sqlDbType,
				object leftValue, object rightValue, out SqlCeWhere.LikeCondition cond)
			{
				cond = new SqlCeUpdateWhere.LikeCondition(Table, this);

				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;

				return this;
			}
	
			#endregion

			#region Telremex.Data.Common.ComplexCondition Members

			/// <summary>
			/// Maps the provider-neutral DbType to its default SqlDbType and delegates to the out
			/// overload, so the base class receives the concrete SqlCeUpdateWhere.BetweenCondition.
			/// </summary>
			protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, 
				object leftValue, object minValue, object maxValue)
			{
				SqlCeWhere.BetweenCondition cond = null;  

				Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, minValue, maxValue, out cond);

				return cond;
			}

			protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, 
				object leftValue, ComparisonOperator op, object rightValue)
			{
				// Starts as null and is always assigned by the out overload before it is returned.
				SqlCeWhere.ComparisonCondition cond = null;

				Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, op, rightValue, out cond);

				return cond;
			}

			protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, 
				object leftValue, params object[] rightValues)
			{
				SqlCeWhere.InCondition cond = null;

				// rightValues is passed on unchanged as the params array.
				In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), 
					leftValue, rightValues);

				return cond;
			}

			protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, 
				object leftValue, object rightValue)
			{
				SqlCeWhere.LikeCondition cond = null;

				// As with the other Create methods, the returned condition has already been
				// attached to this container by the Like call.
				Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, rightValue, out cond);

				return cond;
			}

			#endregion
		}

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// The table goes through the Table property. If the base constructor has already produced
		/// a complex condition, that condition gets the table too.
		/// </summary>
		public SqlCeUpdateWhere(SqlCeUpdateTable table, ISqlContainer container) : 
			base(container)
		{
			Table = table;
		}

		#endregion

		#region ExpressionBase Members

		protected override void CreateComplexCondition()
		{
			// The instance is not assigned here. UpdateCondition later reads complexCondition and
			// casts it to UpdateComplexCondition.
			new UpdateComplexCondition(Table, this);
		}

		#endregion

		#region INNER CLASSES

		/// <summary>
		/// A BETWEEN condition whose three operand slots (left, min, max) accept only update-table
		/// column operands or value components.
		/// </summary>
		public sealed class BetweenCondition : Telremex.Data.SqlServerCe.Conditions.SqlCeWhere.BetweenCondition
		{
			#region VARIABLES

			private SqlCeUpdateTable _table;

			#endregion

			#region CONSTRUCTORS

			public BetweenCondition(SqlCeUpdateTable table,
				ISqlContainer container) : base(container)
			{
				_table = table;
			}

			#endregion

			#region SqlCeWhere.BetweenCondition Members

			/// <summary>
			/// Operands fill the slots in the order left, min, max. A component that already
			/// occupies a slot is only re-added when it has no site or its site belongs to another
			/// container.
			/// </summary>
			protected override void AddComponent(ISqlComponent component)
			{
				if (component is SqlCeUpdateWhere.UpdateColumnOperand || component is
					Telremex.Data.SqlServerCe.Common.SqlCeValueComponent)
				{
					// Re-adding the same left component while it is already sited here does
					// nothing, so it is never registered twice.
					if(component == this.leftComponent)
					{
						if (this.leftComponent.Site == null ||
							this.leftComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else if(component == this.minComponent)
					{
						if (this.minComponent.Site == null ||
							this.minComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else if(component == this.maxComponent)
					{
						if (this.maxComponent.Site == null ||
							this.maxComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else
					{
						// A new operand takes the first empty slot. For example, the third new
						// value becomes maxComponent once left and min are filled.
						if (this.leftComponent == null)
						{
							this.leftComponent = component;

							base.AddComponent(component);
						}
						else if (this.minComponent == null)
						{
							this.minComponent = component;

							base.AddComponent(component);
						}
						else if (this.maxComponent == null)
						{
							this.maxComponent = component;

							base.AddComponent(component);
						}
						else
						{
							// A fourth operand after left, min and max are all filled is rejected.
							ExceptionHelper.ThrowComponentExists(
								"component", component, this);
						}
					}
				}
				else if(component is SqlComponent)
				{
					// Other SqlComponent instances bypass slot tracking and go straight to the
					// base.
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlCeUpdateWhere.UpdateColumnOperand), typeof(SqlCeValueComponent), typeof(SqlComponent) });
				}
			}

			/// <summary>
			/// Converts one raw operand into a component and also sets the condition's SqlDbType
			/// from that operand.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;

				if (value is Column)
				{
					Column col = value as Column;
					SqlCeUpdateColumn colComp = null;

					try
					{
						// Any failure in the lookup, including a null _table or a missing column,
						// is reported as column-not-found under the column's name.
						colComp = _table.Columns[col];

						if (colComp == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(col.Name);
					}

					// The operand wraps the table's own column, not the Column that was passed in,
					// so it renders that column's name.
					component = new SqlCeUpdateWhere.UpdateColumnOperand(colComp, this);

					// Each operand overwrites SqlDbType, so the type inferred for the last operand
					// created is the one that remains.
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						col.DbType);
				}
				else if (value is ISelect)
				{
					// A select used as an operand is rejected, so subqueries cannot appear in this
					// clause.
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if (value != null)
				{
					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						value.GetType());

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, this);
				}
				else
				{
					// A null value has no runtime type to map, so NVarChar is used.
					SqlDbType = SqlDbType.NVarChar;

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, this);
				}

				return component;
			}

			#endregion
		}

		/// <summary>
		/// A comparison with two operand slots, left and right, plus a separate operator component.
		/// </summary>
		public sealed class ComparisonCondition : Telremex.Data.SqlServerCe.Conditions.SqlCeWhere.ComparisonCondition
		{
			#region VARIABLES

			private SqlCeUpdateTable _table;

			#endregion

			#region CONSTRUCTORS

			/// <summary>
			/// Without an explicit operator the comparison defaults to Equal.
			/// </summary>
			public ComparisonCondition(SqlCeUpdateTable table, 
				ISqlContainer container) : 
				base(ComparisonOperator.Equal, container)
			{
				_table = table;
			}

			public ComparisonCondition(ComparisonOperator op, 
				SqlCeUpdateTable table, 
				ISqlContainer container) : base(op, container)
			{
				_table = table;
			}

			#endregion

			#region SqlCeWhere.ComparisonCondition Members

			protected override void AddComponent(ISqlComponent component)
			{
				if (component is SqlCeUpdateWhere.UpdateColumnOperand || component is
					Telremex.Data.SqlServerCe.Common.SqlCeValueComponent)
				{
					if(component == this.leftOperandComponent)
					{
						if (this.leftOperandComponent.Site == null ||
							this.leftOperandComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else if(component == this.rightOperandComponent)
					{
						if (this.rightOperandComponent.Site == null ||
							this.rightOperandComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else
					{
						// The left slot fills first and the right slot second. A third distinct
						// operand is rejected below.
						if (this.leftOperandComponent == null)
						{
							this.leftOperandComponent = component;

							base.AddComponent(component);
						}
						else if (this.rightOperandComponent == null)
						{
							this.rightOperandComponent = component;

							base.AddComponent(component);
						}
						else
						{
							ExceptionHelper.ThrowComponentExists(
								"component", component, this);
						}
					}
				}
				else if(component is ComparisonOperatorComponent)
				{
					// The operator component is not an operand, so it goes to the base without any
					// slot check.
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlCeUpdateWhere.UpdateColumnOperand), typeof(SqlCeValueComponent), typeof(ComparisonOperatorComponent) });
				}
			}

			protected override ISqlComponent CreateExpressionComponent(
				object value)
			{
				ISqlComponent component = null;

				if (value is Column)
				{
					Column col = value as Column;
					SqlCeUpdateColumn colComp = null;

					try
					{
						// A null table or a column missing from the table ends up as
						// column-not-found, through the catch below.
						colComp = _table.Columns[col];

						if (colComp == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(col.Name);
					}

					component = new SqlCeUpdateWhere.UpdateColumnOperand(colComp, this);

					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						col.DbType);
				}
				else if (value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if (value != null)
				{
					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						value.GetType());

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, this);
				}
				else
				{
					SqlDbType = SqlDbType.NVarChar;

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, this);
				}

				return component;
			}

			#endregion
		}

		/// <summary>
		/// An IN condition that tracks only the left operand. The list of right values arrives as
		/// SqlComponent or SqlContainer pieces.
		/// </summary>
		public sealed class InCondition : Telremex.Data.SqlServerCe.Conditions.SqlCeWhere.InCondition
		{
			#region VARIABLES

			private SqlCeUpdateTable _table;

			#endregion

			#region CONSTRUCTORS

			public InCondition(SqlCeUpdateTable table,
				ISqlContainer container) : base(container)
			{
				_table = table;
			}

			#endregion

			#region SqlCeWhere.InCondition Members

			protected override void AddComponent(ISqlComponent component)
			{
				if (component is SqlCeUpdateWhere.UpdateColumnOperand || component is
					Telremex.Data.SqlServerCe.Common.SqlCeValueComponent)
				{
					if(component == this.leftComponent)
					{
						if (this.leftComponent.Site == null ||
							this.leftComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else
					{
						// Only one operand slot exists here, so any second column or value
						// component is rejected.
						if (this.leftComponent == null)
						{
							this.leftComponent = component;

							base.AddComponent(component);
						}
						else
						{
							ExceptionHelper.ThrowComponentExists(
								"component", component, this);
						}
					}
				}
				else if(component is SqlComponent || 
					component is SqlContainer)
				{
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlCeUpdateWhere.UpdateColumnOperand), typeof(SqlCeValueComponent), typeof(SqlComponent), typeof(SqlContainer) });
				}
			}

			/// <summary>
			/// Unlike the other conditions, this one receives the container explicitly, so the new
			/// operand is parented to that container rather than to this condition.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(
				ISqlContainer container, object value)
			{
				ISqlComponent component = null;

				if (value is Column)
				{
					Column col = value as Column;
					SqlCeUpdateColumn colComp = null;

					try
					{
						colComp = _table.Columns[col];

						if (colComp == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(col.Name);
					}

					component = new SqlCeUpdateWhere.UpdateColumnOperand(colComp, container);

					// As with the other conditions, the last operand created decides SqlDbType.
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						col.DbType);
				}
				else if (value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if (value != null)
				{
					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						value.GetType());

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, container);
				}
				else
				{
					// A null value in the list is typed NVarChar.
					SqlDbType = SqlDbType.NVarChar;

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, container);
				}

				return component;
			}

			#endregion
		}

		/// <summary>
		/// A LIKE condition with a left operand slot and a right pattern slot, filled in that
		/// order.
		/// </summary>
		public sealed class LikeCondition : Telremex.Data.SqlServerCe.Conditions.SqlCeWhere.LikeCondition
		{
			#region VARIABLES

			private SqlCeUpdateTable _table;

			#endregion

			#region CONSTRUCTORS

			public LikeCondition(SqlCeUpdateTable table,
				ISqlContainer container) : base(container)
			{
				_table = table;
			}

			#endregion

			#region SqlCeWhere.LikeCondition Members

			protected override void AddComponent(ISqlComponent component)
			{
				if (component is SqlCeUpdateWhere.UpdateColumnOperand || component is
					Telremex.Data.SqlServerCe.Common.SqlCeValueComponent)
				{
					// A component already in the left slot is re-added only when it is unsited or
					// sited elsewhere.
					if(component == this.leftComponent)
					{
						if (this.leftComponent.Site == null ||
							this.leftComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else if(component == this.rightComponent)
					{
						if (this.rightComponent.Site == null ||
							this.rightComponent.Site.Container != this)
						{
							base.AddComponent(component);
						}
					}
					else
					{
						if (this.leftComponent == null)
						{
							this.leftComponent = component;

							base.AddComponent(component);
						}
						else if (this.rightComponent == null)
						{
							this.rightComponent = component;

							base.AddComponent(component);
						}
						else
						{
							// A third distinct operand after left and right are filled is
							// rejected.
							ExceptionHelper.ThrowComponentExists(
								"component", component, this);
						}
					}
				}
				else if(component is SqlComponent)
				{
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlCeUpdateWhere.UpdateColumnOperand), typeof(SqlCeValueComponent), typeof(SqlComponent) });
				}
			}

			/// <summary>
			/// Applies the same operand rules as the other conditions: columns resolve through
			/// _table, selects are rejected, and values are typed from their runtime type.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(
				object value)
			{
				ISqlComponent component = null;

				if (value is Column)
				{
					Column col = value as Column;
					SqlCeUpdateColumn colComp = null;

					try
					{
						colComp = _table.Columns[col];

						if (colComp == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(col.Name);
					}

					component = new SqlCeUpdateWhere.UpdateColumnOperand(colComp, this);

					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						col.DbType);
				}
				else if (value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if (value != null)
				{
					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(
						value.GetType());

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, this);
				}
				else
				{
					// A null pattern or value falls back to NVarChar.
					SqlDbType = SqlDbType.NVarChar;

					component =
						new Telremex.Data.SqlServerCe.Common.SqlCeValueComponent(SqlDbType, value, this);
				}

				return component;
			}

			#endregion
		}

		#endregion
	}
}
