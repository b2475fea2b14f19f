namespace Telremex.Data.SqlClient.Conditions {
	using System;
	using System.Data;
	using Common;
	using Columns;
	using Tables;

	/// <summary>
	/// Represents a WHERE clause for UPDATE Statement.
	/// </summary>
	public sealed class SqlUpdateWhere : SqlWhere {
		#region Properties

		/// <summary>
		/// Procedure is null whenever the base command field is empty or holds another type. In
		/// that case only the local table changes and no conditions are touched.
		/// </summary>
		internal SqlUpdateTable Table {
			get { return this._table; }
			set {
				if (this._table != value) {
					this._table = value;
					if (this.Procedure != null) {
						this.Procedure.Items = this._table;
					}
				}
			}
		}
		private SqlUpdateTable _table;

		private UpdateWhereProcedure Procedure {
			get { return base.complexCondition as UpdateWhereProcedure; }
		}

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlUpdateWhere" /> class.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="container"></param>
		public SqlUpdateWhere(SqlUpdateTable table, ISqlContainer container)
			: base(container) {
			// Assigning through the property rather than the field means a procedure already held
			// by the base also receives the table.
			this.Table = table;
		}

		#endregion

		#region Methods of package
		/// <summary>
		/// Create complex condition.
		/// </summary>
		protected override void CreateComplexCondition() {
			// The new procedure is not kept here, and Procedure can reach it only through the base
			// command field. _table is passed as it stands at the time of the call, so a later
			// Table change reaches it only through the Items setter.
			new UpdateWhereProcedure(this._table, this);
		}
		#endregion

		#region Inner class : UpdateWhereProcedure
		private sealed class UpdateWhereProcedure :
		   ComplexCondition {
			#region Properties

			/// <summary>
			/// This hides the base Items. Switching to a different table clears the conditions
			/// already added, because their columns were resolved against the previous table, and
			/// it marks the procedure as changed. Assigning the same table does nothing. The first
			/// assignment over a null table skips the clear.
			/// </summary>
			internal new SqlUpdateTable Items {
				get { return this._items; }
				set {
					if (this._items != value) {
						if (this._items != null) {
							this.Clear();
						}
						this._items = value;
						this.Changed = true;
					}
				}
			}
			private SqlUpdateTable _items;

			#endregion

			#region Constructors
			public UpdateWhereProcedure(SqlUpdateTable items, ISqlContainer container)
				: base(container) {
				// Setting the field directly avoids the clear and the Changed flag that the
				// property would trigger.
				this._items = items;
			}
			#endregion

			#region Methods for adding condition
			/// <summary>
			/// Creates BETWEEN condition by using three values and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="minValue"></param>
			/// <param name="maxValue"></param>
			/// <returns></returns>
			public override ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue) {
				// The condition is given this procedure as its container instead of being stored
				// in a local list. Returning this lets calls be chained.
				BetweenCondition cond = new BetweenCondition(this.Items, this);
				// The type is assigned before the operands. If assigning an operand goes through
				// CreateExpressionComponent, the type set here is replaced by the one mapped from
				// that operand.
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;
				return this;
			}
			
			/// <summary>
			/// Creates BETWEEN condition by using three values and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="minValue"></param>
			/// <param name="maxValue"></param>
			/// <param name="cond"></param>
			/// <returns></returns>
			public override ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlWhere.BetweenCondition cond) {
				// This overload differs only in handing the created condition back through the out
				// parameter. The Create methods below rely on it.
				cond = new BetweenCondition(this.Items, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;
				return this;
			}
			
			/// <summary>
			/// Creates comparison condition by using two values and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="op"></param>
			/// <param name="rightValue"></param>
			/// <returns></returns>
			public override ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue) {
				ComparisonCondition cond = new ComparisonCondition(op, this.Items, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}

			/// <summary>
			/// Creates comparison condition by using two values and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="op"></param>
			/// <param name="rightValue"></param>
			/// <param name="cond"></param>
			/// <returns></returns>
			public override ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out SqlWhere.ComparisonCondition cond) {
				cond = new ComparisonCondition(op, this.Items, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}
			
			/// <summary>
			/// Creates IN condition by using values and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="rightValues"></param>
			/// <returns></returns>
			public override ComplexCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues) {
				InCondition cond = new InCondition(this.Items, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				// An empty params list adds no right operands.
				cond.RightOperands.AddRange(rightValues);
				return this;
			}

			/// <summary>
			/// Creates IN condition by using values and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="rightValues"></param>
			/// <param name="cond"></param>
			/// <returns></returns>
			public override ComplexCondition In(out SqlWhere.InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues) {
				cond = new InCondition(this.Items, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperands.AddRange(rightValues);
				return this;
			}

			/// <summary>
			/// Creates LIKE condition by using two value and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="rightValue"></param>
			/// <returns></returns>
			public override ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue) {
				LikeCondition cond = new LikeCondition(this.Items, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}

			/// <summary>
			/// Creates LIKE condition by using two value and adds it to the complex condition.
			/// </summary>
			/// <param name="sqlDbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="rightValue"></param>
			/// <param name="cond"></param>
			/// <returns></returns>
			public override ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue, out SqlWhere.LikeCondition cond) {
				cond = new LikeCondition(this.Items, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}
			#endregion

			#region Create condition
			/// <summary>
			/// Create BETWEEN condition by using three values.
			/// </summary>
			/// <param name="dbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="minValue"></param>
			/// <param name="maxValue"></param>
			/// <returns></returns>
			protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue) {
				// This maps the common DbType to its default SqlDbType and delegates to the out
				// overload. Callers on the common layer therefore get the SQL Server specific
				// condition.
				SqlWhere.BetweenCondition cond = null;
				this.Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
				return cond;
			}

			/// <summary>
			/// Create comparison condition by using tow values.
			/// </summary>
			/// <param name="dbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="op"></param>
			/// <param name="rightValue"></param>
			/// <returns></returns>
			protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue) {
				// Same mapping and delegation as CreateBetween, for comparisons.
				SqlWhere.ComparisonCondition cond = null;
				this.Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
				return cond;
			}

			/// <summary>
			/// Create IN condition by using values.
			/// </summary>
			/// <param name="dbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="rightValues"></param>
			/// <returns></returns>
			protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues) {
				// Same mapping and delegation as CreateBetween; the values are passed on as one
				// array.
				SqlWhere.InCondition cond = null;
				this.In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
				return cond;
			}

			/// <summary>
			/// Create LIKE condition by using two values.
			/// </summary>
			/// <param name="dbType"></param>
			/// <param name="leftValue"></param>
			/// <param name="rightValue"></param>
			/// <returns></returns>
			protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue) {
				// Same mapping and delegation as CreateBetween, for LIKE.
				SqlWhere.LikeCondition cond = null;
				this.Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
				return cond;
			}
			#endregion
		}
		#endregion

		#region Inner class : BetweenCondition
		#region Sub Class : BetweenCondition
		/// <summary>
		/// Represents BETWEEN condition of WHERE.
		/// </summary>
		public sealed class BetweenCondition :
			   Conditions.SqlWhere.BetweenCondition {
			private SqlUpdateTable _table;

			#region Construcor
			/// <summary>
			/// Initializes a new instance of the <see cref="BetweenCondition" /> class.
			/// </summary>
			/// <param name="table"></param>
			/// <param name="container"></param>
			public BetweenCondition(SqlUpdateTable table, ISqlContainer container)
				: base(container) {

				this._table = table;
			}
			#endregion
			
			#region Method : Component management
			/// <summary>
			/// Manage components of expression.
			/// </summary>
			/// <param name="component"></param>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
			protected override void AddComponent(ISqlComponent component) {
				// Only UpdateColumn and SqlValueComponent count as operands. Other SqlComponent
				// instances go to the base unchanged, and anything else is rejected as
				// unsupported.
				if (
				   component is UpdateColumn ||
				   component is SqlValueComponent) {
					// Adding a component that already holds a slot does not use up another slot.
					// It is reattached only when it has no site or is sited in a different
					// container.
					if (component == this.leftComponent) {
						if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this) {
							this.InsertFirst(this.leftComponent);
						}
					} else if (component == this.minComponent) {
						if (this.minComponent.Site == null || this.minComponent.Site.Container != this) {
							this.InsertAfter(this.betweenComponent, this.minComponent);
						}
					} else if (component == this.maxComponent) {
						if (this.maxComponent.Site == null || this.maxComponent.Site.Container != this) {
							this.InsertAfter(this.andComponent, this.maxComponent);
						}
					} else {
						// A new operand fills the first empty slot in the order left, min, max.
						// Three successive literals therefore become left operand, lower bound and
						// upper bound, and a fourth raises CannotAddMore.
						if (this.leftComponent == null) {
							this.leftComponent = component;
							this.InsertFirst(this.leftComponent);
						} else if (this.minComponent == null) {
							this.minComponent = component;
							this.InsertAfter(this.betweenComponent, this.minComponent);
						} else if (this.maxComponent == null) {
							this.maxComponent = component;
							this.InsertAfter(this.andComponent, this.maxComponent);
						} else {
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				}  else if (component is Telremex.Data.Common.SqlComponent) {
					base.AddComponent(component);
				} else {
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(UpdateColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
				}
			}
			#endregion

			#region Method : Expessions management
			/// <summary>
			/// Creates a component which contains value.
			/// </summary>
			/// <param name="value"></param>
			/// <returns></returns>
			protected override ISqlComponent CreateExpressionComponent(object value) {
				// Any Column operand must be found in the update table, and the condition's
				// SqlDbType is overwritten on every call. A column takes the type mapped from its
				// own DbType, a non-null literal takes the type mapped from its CLR type, and null
				// becomes Variant because no type can be inferred from it. Whichever operand is
				// created last decides the type, so a column followed by an int literal leaves the
				// int mapping.
				ISqlComponent expressionComponent = null;
				if (value is Column) {
					Column column = value as Column;
					SqlUpdateColumn tableColumn = null;
					// The bare catch also traps exceptions thrown by the indexer itself, including
					// the one raised when _table is null. A failed lookup and a lookup that
					// returns null are both reported as the same NotFoundInTable error.
					try {
						tableColumn = this._table.Columns[column];
						if (tableColumn == null) {
							throw new Exception();
						}
					} catch {
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					expressionComponent = new UpdateColumn(tableColumn, this);
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				} else if (value != null) {
					// For literals the type is set before the value component is built, because
					// that component is created with the condition's current SqlDbType.
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, this);
				} else {
					this.SqlDbType = System.Data.SqlDbType.Variant;
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, this);
				}

				return expressionComponent;
			}
			#endregion
		}
		#endregion
		#endregion

		#region Inner class : UpdateColumn
		#region Sub class : UpdateColumn
		/// <summary>
		/// Represents column by which is the condition of WHERE corrects. 
		/// </summary>
		private sealed class UpdateColumn : Telremex.Data.Common.ColumnComponent {
			#region Properties

			/// <summary>
			/// Gets the table which this column belongs to.
			/// </summary>
			public new SqlUpdateTable Table {
				// The setter carries a full-trust LinkDemand, so only callers holding unrestricted
				// permission can link to it.
				get { return this.GetTable() as SqlUpdateTable; }
				[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
					internal set { this.SetTable(value); }
			}

			/// <summary>
			/// Only the bracketed column name is written, with no table prefix. A column named
			/// Price is written as [Price].
			/// </summary>
			internal string SqlString {
				get { return string.Format("[{0}]", this.Name); } 
			}

			#endregion

			#region Constructor
			/// <summary>
			/// Initializes a new instance of the <see cref="UpdateColumn" /> class.
			/// </summary>
			/// <param name="column"></param>
			/// <param name="container"></param>
			internal UpdateColumn(Telremex.Data.Common.ColumnComponent column, ISqlContainer container)
				: base(column, container) {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="UpdateColumn" /> class.
			/// </summary>
			/// <param name="column"></param>
			/// <param name="table"></param>
			/// <param name="container"></param>
			internal UpdateColumn(Column column, SqlUpdateTable table, ISqlContainer container)
				: base(column, table, container) {
			}

			#endregion

			#region Method : SQL
			/// <summary>
			/// Build SQL.
			/// </summary>
			/// <returns></returns>
			protected override bool ComponentSqlBuilder() {
				// The SQL is registered only while Changed is set, and the flag is then cleared so
				// an unchanged column is not registered again. True is returned in both branches.
				bool result = false;
				if (this.Changed) {
					ISqlContainer container = this.GetSqlContainer();
					if (container != null) {
						container.RegisterSql(this, this.SqlString);
					}
					result = true;
					this.Changed = false;
				} else {
					result = true;
				}
				return result;
			}
			#endregion
		}
		#endregion
		#endregion

		#region Inner class : SqlComparisonCondition
		#region Sub class : ComparisonCondition
		/// <summary>
		/// Comparison Condition
		/// </summary>
		public sealed class ComparisonCondition :
			   Conditions.SqlWhere.ComparisonCondition {
			private SqlUpdateTable _table;

			#region Constructor
			/// <summary>
			/// Without an operator argument the comparison defaults to Equal.
			/// </summary>
			public ComparisonCondition(SqlUpdateTable table, ISqlContainer container)
				: base(ComparisonOperator.Equal, container) {
				this._table = table;
			}

			public ComparisonCondition(ComparisonOperator op, SqlUpdateTable table, ISqlContainer container)
				: base(op, container) {
				this._table = table;
			}
			#endregion

			#region Method : Component management
			/// <summary>
			/// Manage components of expression.
			/// </summary>
			/// <param name="component"></param>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
			protected override void AddComponent(ISqlComponent component) {
				// The slot handling matches BetweenCondition but uses only the left and right
				// slots. Any third operand raises CannotAddMore.
				if (
				   component is UpdateColumn ||
				   component is SqlValueComponent) {
					if (component == this.leftOperandComponent) {
						if (this.leftOperandComponent.Site == null || this.leftOperandComponent.Site.Container != this) {
							this.InsertFirst(this.leftOperandComponent);
						}
					} else if (component == this.rightOperandComponent) {
						if (this.rightOperandComponent.Site == null || this.rightOperandComponent.Site.Container != this) {
							this.InsertAfter(this.operatorComponent, this.rightOperandComponent);
						}
					} else {
						if (this.leftOperandComponent == null) {
							this.leftOperandComponent = component;
							this.InsertFirst(this.leftOperandComponent);
						} else if (this.rightOperandComponent == null) {
							this.rightOperandComponent = component;
							this.InsertAfter(this.operatorComponent, this.rightOperandComponent);
						} else {
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				}  else if (component is Telremex.Data.Common.ComparisonOperatorComponent) {
					base.AddComponent(component);
				} else {
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(UpdateColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.ComparisonOperatorComponent) });
				}
			}
			#endregion

			#region Method : Expessions management
			/// <summary>
			/// Creates a component which contains value.
			/// </summary>
			/// <param name="value"></param>
			/// <returns></returns>
			protected override ISqlComponent CreateExpressionComponent(object value) {
				// Same column lookup and type rules as BetweenCondition. The last operand created
				// decides the comparison's SqlDbType.
				ISqlComponent expressionComponent = null;
				if (value is Column) {
					Column column = value as Column;
					SqlUpdateColumn tableColumn = null;
					try {
						tableColumn = this._table.Columns[column];
						if (tableColumn == null) {
							throw new Exception();
						}
					} catch {
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					expressionComponent = new UpdateColumn(tableColumn, this);
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				} else if (value != null) {
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, this);
				} else {
					this.SqlDbType = System.Data.SqlDbType.Variant;
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, this);
				}

				return expressionComponent;
			}
			#endregion
		}
		#endregion
		#endregion

		#region Inner class : SqlInCondition
		#region Sub class : InCondition
		/// <summary>
		/// IN Condition
		/// </summary>
		public sealed class InCondition :
			   Conditions.SqlWhere.InCondition {
			private SqlUpdateTable _table;

			#region Constructor
			/// <summary>
			/// Initializes a new instance of the <see cref="InCondition" /> class.
			/// </summary>
			/// <param name="table"></param>
			/// <param name="container"></param>
			public InCondition(SqlUpdateTable table, ISqlContainer container)
				: base(container) {

				this._table = table;
			}
			#endregion
			
			#region Method : Component management
			/// <summary>
			/// Manage components of expression.
			/// </summary>
			/// <param name="component"></param>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
			protected override void AddComponent(ISqlComponent component) {
				// An IN condition has a single operand slot, on the left. The list values reach
				// the base as an OperandCollection, so a second loose operand raises
				// CannotAddMore.
				if (
				   component is UpdateColumn ||
				   component is SqlValueComponent) {
					if (component == this.leftComponent) {
						if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this) {
							this.InsertFirst(this.leftComponent);
						}
					} else {
						if (this.leftComponent == null) {
							this.leftComponent = component;
							this.InsertFirst(this.leftComponent);
						} else {
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				} else if (
				   component is Telremex.Data.Common.SqlComponent ||
				   component is Telremex.Data.Common.SqlContainer) {
					base.AddComponent(component);
				} else {
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(UpdateColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent), typeof(Telremex.Data.Common.SqlContainer) });
				}
			}
			#endregion

			#region Method : Expessions management
			/// <summary>
			/// Creates a component which contains value.
			/// </summary>
			/// <param name="container"></param>
			/// <param name="value"></param>
			/// <returns></returns>
			protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value) {
				// Components are created in the container that is passed in, such as the operand
				// collection, rather than in this condition. Each list value still overwrites the
				// condition's SqlDbType, so the last value in the list decides it.
				ISqlComponent expressionComponent = null;
				if (value is Column) {
					Column column = value as Column;
					SqlUpdateColumn tableColumn = null;
					try {
						// Any failure of this lookup is reported as NotFoundInTable, just as in
						// BetweenCondition.
						tableColumn = this._table.Columns[column];
						if (tableColumn == null) {
							throw new Exception();
						}
					} catch {
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					expressionComponent = new UpdateColumn(tableColumn, container);
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				} else if (value != null) {
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, container);
				} else {
					this.SqlDbType = System.Data.SqlDbType.Variant;
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, container);
				}

				return expressionComponent;
			}
			#endregion
		}
		#endregion
		#endregion

		#region Inner class : SqlLike
		#region Sub Class : Like
		/// <summary>
		/// LIKE Condition
		/// </summary>
		public sealed class LikeCondition :
			   Conditions.SqlWhere.LikeCondition {
			private SqlUpdateTable _table;

			#region Constructor
			public LikeCondition(SqlUpdateTable table, ISqlContainer container)
				: base(container) {
				this._table = table;
			}
			#endregion

			#region Method : Component management
			/// <summary>
			/// Manage components of expression.
			/// </summary>
			/// <param name="component"></param>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
			protected override void AddComponent(ISqlComponent component) {
				// Operands fill the left slot and then the right slot. A third raises
				// CannotAddMore, and other SqlComponent instances go to the base.
				if (
				   component is UpdateColumn ||
				   component is SqlValueComponent) {
					if (component == this.leftComponent) {
						if (this.leftComponent.Site == null || this.leftComponent.Site.Container != this) {
							this.InsertFirst(this.leftComponent);
						}
					} else if (component == this.rightComponent) {
						if (this.rightComponent.Site == null || this.rightComponent.Site.Container != this) {
							this.InsertAfter(this.operatorComponent, this.rightComponent);
						}
					} else {
						if (this.leftComponent == null) {
							this.leftComponent = component;
							this.InsertFirst(this.leftComponent);
						} else if (this.rightComponent == null) {
							this.rightComponent = component;
							this.InsertAfter(this.operatorComponent, this.rightComponent);
						} else {
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				} else if (component is Telremex.Data.Common.SqlComponent) {
					base.AddComponent(component);
				} else {
					ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(UpdateColumn), typeof(SqlValueComponent), typeof(Telremex.Data.Common.SqlComponent) });
				}
			}
			#endregion

			#region Method : Expessions management
			/// <summary>
			/// Creates a component which contains value.
			/// </summary>
			/// <param name="value"></param>
			/// <returns></returns>
			protected override ISqlComponent CreateExpressionComponent(object value) {
				// Same column lookup and type rules as BetweenCondition. A null pattern is typed
				// as Variant.
				ISqlComponent expressionComponent = null;
				if (value is Column) {
					Column column = value as Column;
					SqlUpdateColumn tableColumn = null;
					try {
						tableColumn = this._table.Columns[column];
						if (tableColumn == null) {
							throw new Exception();
						}
					} catch {
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					expressionComponent = new UpdateColumn(tableColumn, this);
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				} else if (value != null) {
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, this);
				} else {
					this.SqlDbType = System.Data.SqlDbType.Variant;
					expressionComponent = new SqlValueComponent(this.SqlDbType, value, this);
				}

				return expressionComponent;
			}
			#endregion
		}
		#endregion
		#endregion
	}
}
