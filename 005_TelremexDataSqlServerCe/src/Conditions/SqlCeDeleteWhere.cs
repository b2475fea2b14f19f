/*
 * Builds the WHERE clause of a delete statement for SQL Server CE, where every operand column is
 * resolved against the one table being deleted from. SqlCeDeleteWhere holds that table and passes
 * it to a private complex condition. That condition's Between, Compare, In and Like methods create
 * delete-specific condition objects sited in it, then return it so calls can be chained. Each
 * condition turns a raw operand into a component: a Column becomes a ConditionColumn built from
 * the delete table's matching column, any other value becomes a typed value component, and a
 * subquery is rejected. Each condition's AddComponent then places column and value components into
 * fixed slots in order and refuses extras.
 */
namespace Telremex.Data.SqlServerCe.Conditions
{
	using System;
	using System.Data;
	using Telremex.Data.Common;
	using Telremex.Data.SqlServerCe.Tables;
	using Telremex.Data.SqlServerCe.Common;
	using Telremex.Data.SqlServerCe.Columns;

	/// <summary>
	/// 删除语句的Where子句。
	/// </summary>
	public sealed class SqlCeDeleteWhere : SqlCeWhere
	{
		/// <summary>
		/// Table the clause filters; the setter below keeps the complex condition's copy in step
		/// with it.
		/// </summary>
		private SqlCeDeleteTable deleteTable;
		internal SqlCeDeleteTable DeleteTable
		{
			get
			{
				return deleteTable;
			}
			set
			{
				// The equality check makes reassigning the same table a no-op, so the complex
				// condition is not cleared needlessly.
				if (deleteTable != value)
				{
					deleteTable = value;
					// While no complex condition exists, only the local field changes;
					// CreateComplexCondition later passes this field to the new instance.
					if(this.DeleteComplexCondition != null)
						this.DeleteComplexCondition.DeleteTable = value;
				}
			}
		}
		/// <summary>
		/// Typed view of the inherited complexCondition field; because it uses 'as', it is null
		/// when that field is null or holds another type.
		/// </summary>
		private ComplexConditionImpl DeleteComplexCondition
		{
			get
			{
				return complexCondition as ComplexConditionImpl;
			}
		}
		public SqlCeDeleteWhere(SqlCeDeleteTable table, ISqlContainer container) : base (container)
		{
			// Assigned through the property rather than the field, so the propagation rule in the
			// setter applies here too.
			this.DeleteTable = table;
		}
		protected override void CreateComplexCondition()
		{
			// The new instance is not stored here; DeleteComplexCondition reaches it only through
			// the inherited complexCondition field.
			new ComplexConditionImpl(this.deleteTable, this);
		}
		/// <summary>
		/// Every factory method here builds a SqlCeDeleteWhere condition bound to the same delete
		/// table and sited in this instance, then returns this for chaining.
		/// </summary>
		private sealed class ComplexConditionImpl : SqlCeWhere.ComplexCondition
		{
			private SqlCeDeleteTable deleteTable;
			internal SqlCeDeleteTable DeleteTable
			{
				get
				{
					return deleteTable;
				}
				set
				{
					// Conditions built against a previous table hold columns resolved from that
					// table, so they are cleared when it is replaced. The first assignment from
					// null clears nothing, but Changed is set in both cases.
					if (deleteTable != value)
					{
						if(deleteTable != null)
							this.Clear();
						deleteTable = value;
						base.Changed = true;
					}
				}
			}

			public ComplexConditionImpl(SqlCeDeleteTable table, ISqlContainer container) : base(container)
			{
				// Sets the field directly, so construction neither clears existing conditions nor
				// sets Changed.
				this.deleteTable = table;
			}

			public override SqlCeWhere.ComplexCondition Between(System.Data.SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
			{
				// The condition object is not kept in a local; it is reached only through this
				// container, which is passed to its constructor.
				SqlCeDeleteWhere.BetweenCondition betweenCondition = new SqlCeDeleteWhere.BetweenCondition(deleteTable, this);
				betweenCondition.SqlDbType = sqlDbType;
				betweenCondition.LeftOperand = leftValue;
				betweenCondition.MinValue = minValue;
				betweenCondition.MaxValue = maxValue;
				return this;
			}
        
			public override SqlCeWhere.ComplexCondition Between(System.Data.SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlCeWhere.BetweenCondition cond)
			{
				// Same as the overload above, but the new condition is returned through cond so
				// the caller can adjust it later.
				cond = new SqlCeDeleteWhere.BetweenCondition(deleteTable, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;
				return this;
			}
        
			public override SqlCeWhere.ComplexCondition Compare(System.Data.SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
			{
				// The operator goes to the constructor rather than being set afterwards.
				SqlCeDeleteWhere.ComparisonCondition comparisonCondition = new SqlCeDeleteWhere.ComparisonCondition(op, deleteTable, this);
				comparisonCondition.SqlDbType = sqlDbType;
				comparisonCondition.LeftOperand = leftValue;
				comparisonCondition.RightOperand = rightValue;
				return this;
			}
        
			public override SqlCeWhere.ComplexCondition Compare(System.Data.SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out SqlCeWhere.ComparisonCondition cond)
			{
				cond = new SqlCeDeleteWhere.ComparisonCondition(op, deleteTable, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}
        
			public override SqlCeWhere.ComplexCondition In(System.Data.SqlDbType sqlDbType, object leftValue, params object[] rightValues)
			{
				SqlCeDeleteWhere.InCondition inCondition = new SqlCeDeleteWhere.InCondition(deleteTable, this);
				inCondition.SqlDbType = sqlDbType;
				inCondition.LeftOperand = leftValue;
				// The values are added as one range; with no values, params yields an empty array
				// and the list gains nothing.
				inCondition.RightOperands.AddRange(rightValues);
				return this;
			}

			/// <summary>
			/// cond comes first in this overload because a params parameter must be the last one.
			/// </summary>
			public override SqlCeWhere.ComplexCondition In(out SqlCeWhere.InCondition cond, System.Data.SqlDbType sqlDbType, object leftValue, params object[] rightValues)
			{
				cond = new SqlCeDeleteWhere.InCondition(deleteTable, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperands.AddRange(rightValues);
				return this;
			}

			public override SqlCeWhere.ComplexCondition Like(System.Data.SqlDbType sqlDbType, object leftValue, object rightValue)
			{
				// Builds a LIKE condition from left and right operands, in the same pattern as
				// Compare.
				SqlCeDeleteWhere.LikeCondition likeCondition = new SqlCeDeleteWhere.LikeCondition(deleteTable, this);
				likeCondition.SqlDbType = sqlDbType;
				likeCondition.LeftOperand = leftValue;
				likeCondition.RightOperand = rightValue;
				return this;
			}

			public override SqlCeWhere.ComplexCondition Like(System.Data.SqlDbType sqlDbType, object leftValue, object rightValue, out SqlCeWhere.LikeCondition cond)
			{
				cond = new SqlCeDeleteWhere.LikeCondition(deleteTable, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}
        
			/// <summary>
			/// Bridges the DbType-based API to the SqlDbType overloads. The type is mapped to its
			/// default SqlDbType, and the out overload supplies the condition to return.
			/// </summary>
			protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
			{
				SqlCeWhere.BetweenCondition cond = null;
				this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
				return cond;
			}

			/// <summary>
			/// Same bridging as CreateBetween, for comparisons.
			/// </summary>
			protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
			{
				SqlCeWhere.ComparisonCondition cond = null;
				this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
				return cond;
			}

			/// <summary>
			/// Same bridging as CreateBetween; rightValues is forwarded unchanged as the params
			/// array.
			/// </summary>
			protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType, object leftValue, params object[] rightValues)
			{
				SqlCeWhere.InCondition cond = null;
				this.In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
				return cond;
			}

			/// <summary>
			/// Same bridging as CreateBetween, for LIKE.
			/// </summary>
			protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType, object leftValue, object rightValue)
			{
				SqlCeWhere.LikeCondition cond = null;
				this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
				return cond;
			}
		}
		/// <summary>
		/// BETWEEN condition with three operand slots, filled in the order left, min, max.
		/// </summary>
		public sealed class BetweenCondition : SqlCeWhere.BetweenCondition
		{
			private SqlCeDeleteTable deleteTable;
			public BetweenCondition(SqlCeDeleteTable table, ISqlContainer container) : base (container)
			{
				this.deleteTable = table;
			}

			/// <summary>
			/// A component already held in a slot goes to the base only when it is not yet sited in
			/// this condition, so adding it again does not register it twice.
			/// </summary>
			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlCeDeleteColumn || component is SqlCeValueComponent)
				{
					if (component == this.leftComponent)
					{
						if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else if (component == this.minComponent)
					{
						if (this.minComponent.Site == null || this.minComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else if (component == this.maxComponent)
					{
						if (this.maxComponent.Site == null || this.maxComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else
					{
						// A new component takes the first empty slot. For example, adding three
						// values in turn fills left, then min, then max, and a fourth throws as
						// already existing.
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
							ExceptionHelper.ThrowComponentExists("component", component, this);
					}
				}
				else if(component is SqlComponent)
				{
					// Any other SqlComponent goes straight to the base without taking a slot.
					base.AddComponent (component);
				}
				else
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[]
					{
						typeof(SqlCeDeleteColumn),
						typeof(SqlCeValueComponent),
						typeof(SqlComponent)
					});
			}
			/// <summary>
			/// Converts a raw operand into a component owned by this condition. It also sets
			/// SqlDbType, so that property reflects the last operand converted.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;
				if(value is Column)
				{
					Column column = value as Column;
					SqlCeDeleteColumn deleteColumn = null;
					// Any failure of the lookup, including a null result turned into an exception,
					// is reported as column-not-found under the column's Name.
					try
					{
						deleteColumn = this.deleteTable.Columns[column];
						if(deleteColumn == null)
							throw new Exception ();
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
					}
					// The table's column is wrapped in a ConditionColumn sited here, and SqlDbType
					// follows the column's declared DbType.
					component = new ConditionColumn(deleteColumn, this);
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(((FieldBase)column).DbType);
				}
				else if(value is ISelect)
				{
					// Subqueries are rejected as operands of a delete clause.
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if(value != null)
				{
					// A non-null value is typed from its runtime type through the mapper.
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new SqlCeValueComponent(base.SqlDbType, value, this);
				}
				else
				{
					// null has no runtime type, so NVarChar is used for the value component that
					// carries null.
					base.SqlDbType = System.Data.SqlDbType.NVarChar;
					component = new SqlCeValueComponent(base.SqlDbType, value, this);
				}
				return component;
			}
		}
		/// <summary>
		/// Comparison condition with left and right operand slots. Besides operands, only the
		/// operator component is accepted.
		/// </summary>
		public sealed class ComparisonCondition : SqlCeWhere.ComparisonCondition
		{
			private SqlCeDeleteTable deleteTable;
		
			/// <summary>
			/// This overload defaults the operator to Equal.
			/// </summary>
			public ComparisonCondition(SqlCeDeleteTable table, ISqlContainer container) : base (ComparisonOperator.Equal, container)
			{
				this.deleteTable = table;
			}
			public ComparisonCondition(ComparisonOperator op, SqlCeDeleteTable table, ISqlContainer container) : base (op, container)
			{
				this.deleteTable = table;
			}
	
			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlCeDeleteColumn || component is SqlCeValueComponent)
				{
					if (component == this.leftOperandComponent)
					{
						if (this.leftOperandComponent.Site == null || this.leftOperandComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else if (component == this.rightOperandComponent)
					{
						if (this.rightOperandComponent.Site == null || this.rightOperandComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else
					{
						// A new column or value fills left first, then right; a third throws as
						// already existing.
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
							ExceptionHelper.ThrowComponentExists("component", component, this);
					}
				}
				else if(component is ComparisonOperatorComponent)
				{
					// The operator component goes to the base without occupying an operand slot.
					base.AddComponent (component);
				}
				else
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[]
					{
						typeof(SqlCeDeleteColumn),
						typeof(SqlCeValueComponent),
						typeof(ComparisonOperatorComponent)
					});
			}
			/// <summary>
			/// Same conversion rules as BetweenCondition: table column lookup, subquery rejection,
			/// runtime-type mapping and the NVarChar default for null.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;
				if(value is Column)
				{
					Column column = value as Column;
					SqlCeDeleteColumn deleteColumn = null;
					try
					{
						deleteColumn = this.deleteTable.Columns[column];
						if(deleteColumn == null)
							throw new Exception ();
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
					}
					component = new ConditionColumn(deleteColumn, this);
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(((FieldBase)column).DbType);
				}
				else if(value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if(value != null)
				{
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new SqlCeValueComponent(base.SqlDbType, value, this);
				}
				else
				{
					base.SqlDbType = System.Data.SqlDbType.NVarChar;
					component = new SqlCeValueComponent(base.SqlDbType, value, this);
				}
				return component;
			}
		}
		/// <summary>
		/// IN condition that has only a left operand slot; the value list is passed to the base as
		/// SqlComponent or SqlContainer instances.
		/// </summary>
		public sealed class InCondition : SqlCeWhere.InCondition
		{
			private SqlCeDeleteTable deleteTable;
		
			public InCondition(SqlCeDeleteTable table, ISqlContainer container) : base (container)
			{
				this.deleteTable = table;
			}
	
			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlCeDeleteColumn || component is SqlCeValueComponent)
				{
					if (component == this.leftComponent)
					{
						if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else
					{
						// A second column or value component added directly to this condition
						// throws as already existing.
						if (this.leftComponent == null)
						{
							this.leftComponent = component;
							base.AddComponent(component);
						}
						else
							ExceptionHelper.ThrowComponentExists("component", component, this);
					}
				}
				else if(component is SqlComponent || component is SqlContainer)
				{
					// SqlComponent and SqlContainer instances pass through to the base without a
					// slot check.
					base.AddComponent (component);
				}
				else
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[]
					{
						typeof(SqlCeDeleteColumn),
						typeof(SqlCeValueComponent),
						typeof(SqlComponent),
						typeof(SqlContainer)
					});
			}
			/// <summary>
			/// Unlike the other conditions, the caller passes the container that will own the new
			/// component, and the ConditionColumn or value component is sited there instead of in
			/// this condition.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
			{
				ISqlComponent component = null;
				if(value is Column)
				{
					Column column = value as Column;
					SqlCeDeleteColumn deleteColumn = null;
					try
					{
						deleteColumn = this.deleteTable.Columns[column];
						if(deleteColumn == null)
							throw new Exception ();
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
					}
					component = new ConditionColumn(deleteColumn, container);
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(((FieldBase)column).DbType);
				}
				else if(value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if(value != null)
				{
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new SqlCeValueComponent(base.SqlDbType, value, container);
				}
				else
				{
					base.SqlDbType = System.Data.SqlDbType.NVarChar;
					component = new SqlCeValueComponent(base.SqlDbType, value, container);
				}
				return component;
			}
		}
		/// <summary>
		/// LIKE condition with left and right operand slots; any other SqlComponent passes through
		/// to the base.
		/// </summary>
		public sealed class LikeCondition : SqlCeWhere.LikeCondition
		{
			private SqlCeDeleteTable deleteTable;
			public LikeCondition(SqlCeDeleteTable table, ISqlContainer container) : base(container)
			{
				this.deleteTable = table;
			}
	
			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlCeDeleteColumn || component is SqlCeValueComponent)
				{
					if (component == this.leftComponent)
					{
						if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else if (component == this.rightComponent)
					{
						if (this.rightComponent.Site == null || this.rightComponent.Site.Container != this)
							base.AddComponent(component);
					}
					else
					{
						// A new column or value fills left first, then right; a third throws as
						// already existing.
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
							ExceptionHelper.ThrowComponentExists("component", component, this);
					}
				}
				else if(component is SqlComponent)
				{
					base.AddComponent (component);
				}
				else
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[]
					{
						typeof(SqlCeDeleteColumn),
						typeof(SqlCeValueComponent),
						typeof(SqlComponent)
					});
			}
			/// <summary>
			/// Same conversion rules as BetweenCondition, with each new component sited in this
			/// condition.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;
				if(value is Column)
				{
					Column column = value as Column;
					SqlCeDeleteColumn deleteColumn = null;
					try
					{
						deleteColumn = this.deleteTable.Columns[column];
						if(deleteColumn == null)
							throw new Exception ();
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(((FieldBase)column).Name);
					}
					component = new ConditionColumn(deleteColumn, this);
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(((FieldBase)column).DbType);
				}
				else if(value is ISelect)
				{
					ExceptionHelper.ThrowInvalidComponent("value", value);
				}
				else if(value != null)
				{
					base.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					component = new SqlCeValueComponent(base.SqlDbType, value, this);
				}
				else
				{
					base.SqlDbType = System.Data.SqlDbType.NVarChar;
					component = new SqlCeValueComponent(base.SqlDbType, value, this);
				}
				return component;
			}
		}

		/// <summary>
		/// Private subclass used to place a delete-table column in a condition. The first
		/// constructor builds it from an existing delete column and a new container; the second
		/// builds it from a Column and its table.
		/// </summary>
		private sealed class ConditionColumn : SqlCeDeleteColumn
		{
			internal ConditionColumn(SqlCeDeleteColumn column, ISqlContainer container) : base(column, container)
			{}

			internal ConditionColumn(Column column, SqlCeDeleteTable table, ISqlContainer container) : base (column, table, container)
			{}
		}
	}
}
