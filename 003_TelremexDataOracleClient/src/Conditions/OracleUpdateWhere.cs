using System;
using System.Data;

using Oracle.DataAccess.Client;

using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Conditions
{
	/// <summary>
	/// <b>OracleUpdateWhere</b> is used to build Where conditions that contain in UPDATE SQL statements for table.
	/// </summary>
	public sealed class OracleUpdateWhere : OracleWhere
	{
		/// <summary>
		/// This class is used to create a SqlComponent that presents an expression like "Column Operator Value" for SqlBuilder.
		/// </summary>
		public sealed class ComparisonCondition : OracleWhere.ComparisonCondition
		{
			private OracleUpdateTable table;

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.ComparisonCondition"/> class with the owner and the SqlBuilder that contains it.
			/// The <paramref name="container"/> cannot be null.
			/// </summary>
			/// <param name="table">Onwer.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			public ComparisonCondition(OracleUpdateTable table, ISqlContainer container) : base(ComparisonOperator.Equal, container)
			{
				this.table = table;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.ComparisonCondition"/> class with operator, owner and the SqlBuilder that contains it.
			/// The <paramref name="container"/> cannot be null.
			/// </summary>
			/// <param name="op">Comparison operator.</param>
			/// <param name="table">Owner.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			public ComparisonCondition(ComparisonOperator op, OracleUpdateTable table, ISqlContainer container) : base(op, container)
			{
				this.table = table;
			}

			/// <summary>
			/// Adds the specific ISqlComponent to this ISqlComponent's internal collection.
			/// </summary>
			/// <param name="component">The component.</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// Column and value operands fill the operand slots in order: the first becomes the
				// left operand and the second the right. Any other component kind is handed to the
				// base class or rejected below.
				if (component is ColumnComponent || component is OracleValueComponent)
				{
					// The same left operand may be added again. It is re-attached only when its
					// Site is missing or points at another container, so it is never attached
					// twice here.
					if (component == this.LeftComponent)
					{
						if(this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
						{
							base.AddLeftComponent(this.LeftComponent);
						}

						return;
					}
					if (component == this.RightComponent)
					{
						if (this.RightComponent.Site == null || this.RightComponent.Site.Container != this)
						{
							base.AddRightComponent();
						}

						return;
					}

					// The first free slot takes a new operand. After both slots are filled, a
					// third operand is rejected below.
					if (this.LeftComponent == null)
					{
						this.LeftComponent = component;
						base.AddLeftComponent(this.LeftComponent);
						return;
					}
					if (this.RightComponent == null)
					{
						this.RightComponent = component;
						base.AddRightComponent();
						return;
					}
					
					// A third operand has no slot to go into, so it is reported as an unsupported
					// component.
					ExceptionHelper.ThrowComponentExists("component", component, this);
					return;
				}

				// Operator components are passed to the base class, which handles them.
				if (component is ComparisonOperatorComponent)
				{
					base.AddComponent(component);
					return;
				}

				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(ColumnComponent), typeof(OracleValueComponent), typeof(ComparisonOperatorComponent));
			}

			/// <summary>
			/// A Column value is resolved against the owning table's columns. Any other value
			/// becomes a parameter value typed from its CLR type. Each call overwrites
			/// OracleDbType, so the operand created last decides the condition's Oracle type.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					OracleUpdateColumn tableColumn = null;
					try
					{
						// The lookup can fail by throwing or by returning null. The throw below
						// sends the null case into the same catch, so both are reported through
						// ColumnNotFound.
						tableColumn = this.table.Columns[column];
						if (tableColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					component = new OracleUpdateWhere.ColumnComponent(tableColumn, this);

					// A column operand takes its Oracle type from the column's DbType, not from
					// any literal value.
					this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
				}
				else if (value != null)
				{
					this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
					component = new OracleValueComponent(this.OracleDbType, value, this);
				}
				else
				{
					// A null value has no CLR type to map, so it is given OracleDbType.Object.
					this.OracleDbType = OracleDbType.Object;
					component = new OracleValueComponent(this.OracleDbType, value, this);
				}
				return component;
			}
		}

		/// <summary>
		/// This class is used to create a SqlComponent that presents an expression like "Column Like Value" for SqlBuilder.
		/// </summary>
		public sealed class LikeCondition : OracleWhere.LikeCondition
		{
			private OracleUpdateTable table;

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.LikeCondition"/> class with the owner and the SqlBuilder that contains it.
			/// The <paramref name="container"/> cannot be null.
			/// </summary>
			/// <param name="table">Owner.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			public LikeCondition(OracleUpdateTable table, ISqlContainer container) : base(container)
			{
				this.table = table;
			}

			/// <summary>
			/// Adds the specific ISqlComponent to this ISqlComponent's internal collection.
			/// </summary>
			/// <param name="component">The component.</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// The operand slots fill the same way as in ComparisonCondition: first left, then
				// right, and a third is rejected.
				if (component is ColumnComponent || component is OracleValueComponent)
				{
					if (component == this.LeftComponent)
					{
						if(this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
						{
							base.AddLeftComponent(this.LeftComponent);
						}

						return;
					}
					if (component == this.RightComponent)
					{
						if (this.RightComponent.Site == null || this.RightComponent.Site.Container != this)
						{
							base.AddRightComponent();
						}

						return;
					}

					if (this.LeftComponent == null)
					{
						this.LeftComponent = component;
						base.AddLeftComponent(this.LeftComponent);
						return;
					}
					if (this.RightComponent == null)
					{
						this.RightComponent = component;
						base.AddRightComponent();
						return;
					}
					
					ExceptionHelper.ThrowComponentExists("component", component, this);
					return;
				}

				// Every other SqlComponent, such as an operator, is passed to the base class.
				if (component is SqlComponent)
				{
					base.AddComponent(component);
					return;
				}

				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(ColumnComponent), typeof(OracleValueComponent), typeof(SqlComponent));
			}

			/// <summary>
			/// Creates the expression component.
			/// </summary>
			/// <param name="value">The value.</param>
			/// <returns></returns>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					OracleUpdateColumn tableColumn = null;
					try
					{
						// Both a throw and a null result are reported through ColumnNotFound.
						tableColumn = this.table.Columns[column];
						if (tableColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					component = new OracleUpdateWhere.ColumnComponent(tableColumn, this);

					this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
				}
				else if (value != null)
				{
					this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
					component = new OracleValueComponent(this.OracleDbType, value, this);
				}
				else
				{
					// A null value is typed as OracleDbType.Object because it has no CLR type to
					// map.
					this.OracleDbType = OracleDbType.Object;
					component = new OracleValueComponent(this.OracleDbType, value, this);
				}
				return component;
			}
		}

		/// <summary>
		/// This class is used to create a SqlComponent that presents an expression like "Column Between Value1 and Value2" for SqlBuilder.
		/// </summary>
		public sealed class BetweenCondition : OracleWhere.BetweenCondition
		{
			private OracleUpdateTable table;

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.BetweenCondition"/> class with the owner and the SqlBuilder that contains it.
			/// The <paramref name="container"/> cannot be null.
			/// </summary>
			/// <param name="table">Owner.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			public BetweenCondition(OracleUpdateTable table, ISqlContainer container) : base(container)
			{
				this.table = table;
			}

			/// <summary>
			/// Adds the specific ISqlComponent to this ISqlComponent's internal collection.
			/// </summary>
			/// <param name="component">The component.</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// BETWEEN has three slots, filled in the order left operand, minimum, maximum. A
				// fourth operand is rejected.
				if (component is ColumnComponent || component is OracleValueComponent)
				{
					if (component == this.LeftComponent)
					{
						if(this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
						{
							base.AddLeftComponent(this.LeftComponent);
						}

						return;
					}
					// A minimum or maximum added again is re-attached only when it is detached or
					// belongs to another container.
					if (component == this.MinComponent)
					{
						if (this.MinComponent.Site == null || this.MinComponent.Site.Container != this)
						{
							base.AddMinComponent();
						}

						return;
					}
					if (component == this.MaxComponent)
					{
						if (this.MaxComponent.Site == null || this.MaxComponent.Site.Container != this)
						{
							base.AddMaxComponent();
						}

						return;
					}

					if (this.LeftComponent == null)
					{
						this.LeftComponent = component;
						base.AddLeftComponent(this.LeftComponent);
						return;
					}
					if (this.MinComponent == null)
					{
						this.MinComponent = component;
						base.AddMinComponent();
						return;
					}
					if (this.MaxComponent == null)
					{
						this.MaxComponent = component;
						base.AddMaxComponent();
						return;
					}

					ExceptionHelper.ThrowComponentExists("component", component, this);
					return;
				}

				if (component is SqlComponent)
				{
					base.AddComponent(component);
					return;
				}

				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(ColumnComponent), typeof(OracleValueComponent), typeof(SqlComponent));
			}

			/// <summary>
			/// Creates the expression component.
			/// </summary>
			/// <param name="value">The value.</param>
			/// <returns></returns>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					OracleUpdateColumn tableColumn = null;
					try
					{
						// Both a throw and a null result are reported through ColumnNotFound.
						tableColumn = this.table.Columns[column];
						if (tableColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					component = new OracleUpdateWhere.ColumnComponent(tableColumn, this);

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
		}

		/// <summary>
		/// This class is used to create a SqlComponent that presents an expression like "Column In (Value1, Value2, ..., ValueN)" for SqlBuilder.
		/// </summary>
		public sealed class InCondition : OracleWhere.InCondition
		{
			private OracleUpdateTable table;

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.InCondition"/> class with the owner and the SqlBuilder that contains it.
			/// The <paramref name="container"/> cannot be null.
			/// </summary>
			/// <param name="table">Owner.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			public InCondition(OracleUpdateTable table, ISqlContainer container) : base(container)
			{
				this.table = table;
			}

			/// <summary>
			/// Adds the specific ISqlComponent to this ISqlComponent's internal collection.
			/// </summary>
			/// <param name="component">The component.</param>
			protected override void AddComponent(ISqlComponent component)
			{
				// IN has only the left operand slot. The list values come through the
				// OperandCollection path below, so a second loose operand is rejected.
				if (component is ColumnComponent || component is OracleValueComponent)
				{
					if (component == this.LeftComponent)
					{
						if(this.LeftComponent.Site == null || this.LeftComponent.Site.Container != this)
						{
							base.AddLeftComponent(this.LeftComponent);
						}

						return;
					}

					if (this.LeftComponent == null)
					{
						this.LeftComponent = component;
						base.AddLeftComponent(this.LeftComponent);
						return;
					}

					ExceptionHelper.ThrowComponentExists("component", component, this);
					return;
				}

				// The right-hand list of IN arrives as an OperandCollection, and the base class
				// stores it.
				if (component is SqlComponent || component is SqlContainer)
				{
					base.AddComponent(component);
					return;
				}

				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(ColumnComponent), typeof(OracleValueComponent), typeof(SqlComponent), typeof(SqlContainer));
			}

			/// <summary>
			/// Creates the expression component.
			/// </summary>
			/// <param name="container">Container.</param>
			/// <param name="value">The value.</param>
			/// <returns></returns>
			protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = value as Column;
					OracleUpdateColumn tableColumn = null;
					try
					{
						tableColumn = this.table.Columns[column];
						if (tableColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					// The column component is attached to the given container, not to this
					// condition.
					component = new OracleUpdateWhere.ColumnComponent(tableColumn, container);

					this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
				}
				else if (value != null)
				{
					this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
					component = new OracleValueComponent(this.OracleDbType, value, container);
				}
				else
				{
					// A null list item is typed as OracleDbType.Object.
					this.OracleDbType = OracleDbType.Object;
					component = new OracleValueComponent(this.OracleDbType, value, container);
				}
				return component;
			}
		}

		private OracleUpdateTable table;

		/// <summary>
		/// Gets/sets the instance of <see cref="OracleUpdateTable"/>.
		/// </summary>
		/// <value>
		/// The instance of <see cref="OracleUpdateTable"/>.
		/// </value>
		internal OracleUpdateTable Table
		{
			get
			{
				return this.table;
			}
			set
			{
				// A new table is pushed down to the root condition, so that later column lookups
				// resolve against that table.
				if(this.table != value)
				{
					this.table = value;
					// The root condition may not exist yet. CreateComplexCondition passes the
					// table on when it builds the root condition.
					if(this.RootCondition != null)
					{
						this.RootCondition.Table = value;
					}
				}
			}
		}

		/// <summary>
		/// The root bracketed condition is found through Left and is not kept in a field. The
		/// result is null when Left holds something else.
		/// </summary>
		private ComplexConditionR RootCondition
		{
			get
			{
				return this.complexCondition as ComplexConditionR;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OracleUpdateWhere"/> class with the table and the SqlBuilder that contains it.
		/// </summary>
		/// <param name="table">Owner.</param>
		/// <param name="container">The SqlBuilder that contains it.</param>
		public OracleUpdateWhere(OracleUpdateTable table, ISqlContainer container) : base(container)
		{
			// The table is assigned through the property, not the field, so that an existing root
			// condition receives it as well.
			this.Table = table;
		}

		/// <summary>
		/// Creates the bracketed condition that holds all conditions of this Where clause.
		/// </summary>
		protected override void CreateComplexCondition()
		{
			// The new instance is not stored here. Its constructor receives this as its container,
			// and RootCondition later finds it through Left.
			new ComplexConditionR(this.table, this);
		}

		/// <summary>
		/// This class is used to create a SqlComponent that has been bracket for other SqlComponent for SqlBuilder.
		/// </summary>
		private sealed class ComplexConditionR : ComplexCondition
		{
			private OracleUpdateTable table;
			/// <summary>
			/// Gets/sets the instance of <see cref="OracleUpdateTable"/>.
			/// </summary>
			/// <value>
			/// The instance of <see cref="OracleUpdateTable"/>.
			/// </value>
			internal OracleUpdateTable Table
			{
				get
				{
					return this.table;
				}
				set
				{
					if(this.table != value)
					{
						// Conditions that already exist resolved their columns against the old
						// table. They are cleared so that no column of another table stays in the
						// WHERE clause. The first assignment, from null, has nothing to clear.
						if(this.table != null)
						{
							this.Clear();
						}

						this.table = value;
						// Marked as changed so that the SQL is built again for the new table.
						this.Changed = true;
					}
				}
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.ComplexConditionR"/> class.
			/// </summary>
			/// <param name="table">Owner.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			public ComplexConditionR(OracleUpdateTable table, ISqlContainer container) : base(container)
			{
				this.table = table;
			}

			/// <summary>
			/// Each builder method creates its condition with this as the container, so the
			/// condition attaches itself here. The method returns this so that calls can be
			/// chained.
			/// </summary>
			public override OracleWhere.ComplexCondition Between(OracleDbType oracleDbType, object leftValue, object minValue, object maxValue)
			{
				// The type is set before the operands are assigned. Assigning an operand may
				// create a component, and creating one overwrites OracleDbType.
				OracleUpdateWhere.BetweenCondition cond = new BetweenCondition(this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;

				return this;
			}
			/// <summary>
			/// Same as the overload above, but the created condition is also handed back through
			/// the out parameter.
			/// </summary>
			public override OracleWhere.ComplexCondition Between(OracleDbType oracleDbType, object leftValue, object minValue, object maxValue, out OracleWhere.BetweenCondition cond)
			{
				cond = new BetweenCondition(this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;

				return this;
			}
			public override OracleWhere.ComplexCondition Compare(OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue)
			{
				// The operator is passed to the constructor. The operands are assigned afterwards
				// and fill the left slot, then the right.
				OracleUpdateWhere.ComparisonCondition cond = new ComparisonCondition(op, this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;

				return this;
			}
			public override OracleWhere.ComplexCondition Compare(OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue, out OracleWhere.ComparisonCondition cond)
			{
				cond = new ComparisonCondition(op, this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;

				return this;
			}
			/// <summary>
			/// An empty rightValues array still creates the IN condition, with no items in its
			/// list.
			/// </summary>
			public override OracleWhere.ComplexCondition In(OracleDbType oracleDbType, object leftValue, params object[] rightValues)
			{
				OracleUpdateWhere.InCondition cond = new InCondition(this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				// AddRange passes each value through CreateExpressionComponent, so Column items
				// are resolved against the table as well.
				cond.RightOperands.AddRange(rightValues);

				return this;
			}
			public override OracleWhere.ComplexCondition In(out OracleWhere.InCondition cond, OracleDbType oracleDbType, object leftValue, params object[] rightValues)
			{
				cond = new InCondition(this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperands.AddRange(rightValues);

				return this;
			}
			public override OracleWhere.ComplexCondition Like(OracleDbType oracleDbType, object leftValue, object rightValue)
			{
				OracleUpdateWhere.LikeCondition cond = new LikeCondition(this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;

				return this;
			}
			public override OracleWhere.ComplexCondition Like(OracleDbType oracleDbType, object leftValue, object rightValue, out OracleWhere.LikeCondition cond)
			{
				cond = new LikeCondition(this.table, this);
				cond.OracleDbType = oracleDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;

				return this;
			}

			/// <summary>
			/// The generic DbType is mapped to its default OracleDbType, and the work goes to the
			/// Oracle overload that returns the condition through its out parameter.
			/// </summary>
			protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
			{
				OracleWhere.BetweenCondition cond = null;
				this.Between(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, minValue, maxValue, out cond);
				return cond;
			}

			/// <summary>
			/// Maps the DbType the same way and returns the comparison condition that was created.
			/// </summary>
			protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
			{
				OracleWhere.ComparisonCondition cond = null;
				this.Compare(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, op, rightValue, out cond);
				return cond;
			}

			/// <summary>
			/// Maps the DbType the same way and returns the IN condition that was created.
			/// </summary>
			protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
			{
				OracleWhere.InCondition cond = null;
				this.In(out cond, OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValues);
				return cond;
			}

			/// <summary>
			/// Maps the DbType the same way and returns the LIKE condition that was created.
			/// </summary>
			protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
			{
				OracleWhere.LikeCondition cond = null;
				this.Like(OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType), leftValue, rightValue, out cond);
				return cond;
			}

		}

		/// <summary>
		/// This class is used to create a SqlComponent that presents a column for SqlBuilder.
		/// </summary>
		private sealed class ColumnComponent : Telremex.Data.Common.ColumnComponent
		{
			public OracleUpdateTable Table
			{
				get
				{
					return this.GetTable() as OracleUpdateTable;
				}
				internal set
				{
					this.SetTable(value);
				}
			}

			/// <summary>
			/// The name is wrapped in double quotes. For example, Name "PRICE" gives "\"PRICE\"".
			/// Oracle compares quoted identifiers case-sensitively, which is why the name is
			/// upper-cased when it is set from the column schema.
			/// </summary>
			internal string QuotedName
			{
				get
				{
					return string.Format("\"{0}\"", this.Name);
				}
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.ColumnComponent"/> class with the column and the SqlBuilder that contains it.
			/// The <paramref name="container"/> cannot be null.
			/// </summary>
			/// <param name="column">The Column instance.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			internal ColumnComponent(Telremex.Data.Common.ColumnComponent column, ISqlContainer container) : base(column, container)
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="OracleUpdateWhere.ColumnComponent"/> class with the column schema, table and the SqlBuilder that contains it.
			/// The <paramref name="container"/> cannot be null.
			/// </summary>
			/// <param name="column">The Column instance.</param>
			/// <param name="table">The Table instance.</param>
			/// <param name="container">The SqlBuilder that contains it.</param>
			internal ColumnComponent(Column column, OracleUpdateTable table, ISqlContainer container) : base(column, table, container)
			{
			}

			/// <summary>
			/// Attempts to compile and register this component for given SqlBuilder.
			/// </summary>
			/// <returns></returns>
			protected override bool ComponentSqlBuilder()
			{
				bool result = false;

				// SQL is registered only when something has changed. An unchanged component
				// returns true without registering again.
				if (this.Changed)
				{
					ISqlContainer container = this.GetSqlContainer();
					// Without a container there is nothing to register with, yet the component
					// still counts as built and Changed is reset.
					if (container != null)
					{
						container.RegisterSql(this, this.QuotedName);
					}
				
					result = true;
					this.Changed = false;
				}
				else
				{
					result = true;
				}
			
				return result;
			}

			/// <summary>
			/// Initializes from column schema.
			/// </summary>
			protected override void InitFromColumnSchema()
			{
				// With no column schema the name is empty, and the SQL then comes out as a pair of
				// empty quotes.
				if (this.ColumnSchema == null)
				{
					this._name = string.Empty;
				}
				else
				{
					// The name is upper-cased to match Oracle's storage of unquoted names. For
					// example, "unitPrice" becomes "UNITPRICE", which is then quoted as
					// "\"UNITPRICE\"".
					this._name = this.ColumnSchema.Name.ToUpper();
				}
			}
		}
	}
}
