/*
 * Builds the WHERE part of a SELECT whose column operands must come from the query's own table
 * collection. SqlSelectWhere holds that collection and hands it to ImplComplexCondition, which
 * creates Between, Compare, In and Like conditions and watches the collection for removed tables.
 * Each condition class resolves a Column operand to the matching SqlSelectColumn in that
 * collection, wrapped in Comper, and turns any other value into a SqlValueComponent. When tables
 * are removed or the collection is reset, conditions that use any of their columns are dropped and
 * the complex condition is marked changed.
 */
namespace Telremex.Data.SqlClient.Conditions {
	using System;
	using System.Collections.Generic;
	using System.Data;

	using Telremex.Data;
	using Telremex.Data.Common;
	using Telremex.Data.SqlClient;
	using Telremex.Data.SqlClient.Tables;
	using Telremex.Data.SqlClient.Columns;
	using Telremex.Data.SqlClient.Common;

	/// <summary>
	/// WHERE clause for a SELECT; the table collection it holds is what every condition it creates
	/// searches when a Column is used as an operand.
	/// </summary>
	public sealed class SqlSelectWhere : SqlWhere
	{
		private SqlSelectTableCollection tables;

		internal SqlSelectTableCollection Tables {
			get {
				return tables;
			}
			// Only a different collection is passed on to the complex condition, because that
			// object keeps its own reference and event subscription; before the complex condition
			// exists, only the field is set.
			set {
				if(tables != value)
				{
					tables = value;
					if(ComplexConditionImpl != null)
					{
						((SqlSelectWhere.ImplComplexCondition)ComplexConditionImpl).Tables = value;
					}
				}
			}
		}

		/// <summary>
		/// Null until a complex condition has been created, or when complexCondition holds an
		/// object of another type.
		/// </summary>
		ImplComplexCondition ComplexConditionImpl
		{
		    get
		    {
				return complexCondition as SqlSelectWhere.ImplComplexCondition;
		    }
		}

		public SqlSelectWhere(SqlSelectTableCollection tables, ISqlContainer container) : base (container)
		{
			Tables = tables;
		}

		protected override void CreateComplexCondition()
		{
			// The new object is not kept by this method; ComplexConditionImpl reads the inherited
			// complexCondition field instead.
			new ImplComplexCondition(tables, this);
		}

		/// <summary>
		/// Condition builder tied to one table collection, whose condition factory methods each
		/// attach the new condition to this container and return this so calls can be chained.
		/// </summary>
		private sealed class ImplComplexCondition : ComplexCondition
		{
			private SqlSelectTableCollection tables;

			internal SqlSelectTableCollection Tables {
				get {
					return tables;
				}
				set {
					if(tables != value)
					{
						// Switching collections first clears the existing conditions, which were
						// built against the old tables, and unhooks the old collection so its
						// later changes no longer reach tables_Changed.
						if(tables != null)
						{
							Clear();

							tables.CollectionChanged -=
								new Telremex.Collections.NotifyCollectionChangedEventHandler(
								tables_Changed);
						}
						tables = value;

						// Subscribing here lets tables_Changed drop conditions whose columns
						// belong to tables that are later removed.
						tables.CollectionChanged +=
							new Telremex.Collections.NotifyCollectionChangedEventHandler(
							tables_Changed);

						// Marks the condition changed after any switch, so the text is rebuilt
						// from the new state.
						this.Changed = true;
					}
				}
			}

			public ImplComplexCondition(SqlSelectTableCollection tables, ISqlContainer container) : base(container)
			{
				Tables = tables;
			}

			/// <summary>
			/// The created condition is not returned; the overload with an out parameter hands it
			/// back so its operands can be changed later.
			/// </summary>
			public override ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
			{
				BetweenCondition cond = new BetweenCondition(tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;
				return this;
			}

			public override ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out SqlWhere.BetweenCondition cond)
			{
				cond = new BetweenCondition(tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.MinValue = minValue;
				cond.MaxValue = maxValue;
				return this;
			}

			public override ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
			{
				ComparisonCondition cond = new ComparisonCondition(op, tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}

			public override ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out SqlWhere.ComparisonCondition cond)
			{
				cond = new ComparisonCondition(op, tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}

			public override ComplexCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
			{
				InCondition cond = new InCondition(tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				// The right-hand values are added in the order given; an empty params array leaves
				// the list empty.
				cond.RightOperands.AddRange(rightValues);
				return this;
			}

			public override ComplexCondition In(out SqlWhere.InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
			{
				cond = new InCondition(tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperands.AddRange(rightValues);
				return this;
			}

			public override ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue)
			{
				LikeCondition cond = new LikeCondition(tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}

			public override ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue, out SqlWhere.LikeCondition cond)
			{
				cond = new LikeCondition(tables, this);
				cond.SqlDbType = sqlDbType;
				cond.LeftOperand = leftValue;
				cond.RightOperand = rightValue;
				return this;
			}

			/// <summary>
			/// Bridges a generic DbType request to the SQL Server overload by mapping it to its
			/// default SqlDbType, then returns the condition taken from the out parameter.
			/// </summary>
			protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
			{
				SqlWhere.BetweenCondition cond = null;
				Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, minValue, maxValue, out cond);

				return cond;
			}

			protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
			{
				SqlWhere.ComparisonCondition cond = null;
				Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, op, rightValue, out cond);

				return cond;
			}

			protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType, object leftValue, params object[] rightValues)
			{
				SqlWhere.InCondition cond = null;
				In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, rightValues);

				return cond;
			}

			protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType, object leftValue, object rightValue)
			{
				SqlWhere.LikeCondition cond = null;
				Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType),
					leftValue, rightValue, out cond);

				return cond;
			}

			/// <summary>
			/// Reacts only to Reset and Remove; Add and other actions leave existing conditions as
			/// they are.
			/// </summary>
			void tables_Changed(
				object sender,
				Telremex.Collections.NotifyCollectionChangedEventArgs e)
			{
				if ((e.Action == Telremex.Collections.NotifyCollectionChangedAction.Reset)
					|| (e.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove))
				{
				    // Collects every schema column of the removed tables, so a condition can be
				    // matched by any of its Column operands.
				    List<Column> oldColumns = new List<Column>();

					List<ISqlComponent> removeList = new List<ISqlComponent>();

				    // Each old item is a pair whose value holds the removed table's component; its
				    // column schema gives the columns that are no longer available.
				    foreach(KeyValuePair<object, SqlSelectTableCollection.TableDataSet> item in e.OldItems)
				    {
				        foreach (Column schema in item.Value.tableComponent.Columns.Schema)
				        {
				            oldColumns.Add(schema);
				        }
				    }

				    if (oldColumns.Count > 0)
				    {
				        ICondition contCond = null;
                        Column column = null;

				        // Example: with conditions A.Id = 5 and B.Name LIKE 'x', removing table A
				        // puts only the first condition on removeList.
				        foreach (ISqlComponent item in components.Keys)
				        {
				            if (item is ICondition)
				            {
				                contCond = item as ICondition;
				                foreach(object operand in contCond.Operands)
				                {
				                    if (operand is Column)
				                    {
				                        column = operand as Column;
				                        
				                        if (oldColumns.Contains(column))
				                        {
				                            removeList.Add(item);
				                            // One matching operand is enough, so the break keeps a
				                            // condition from being listed twice when it uses
				                            // several removed columns.
				                            break;
				                        }
				                    }
				                }
				            }
				        }
                        
				        // Removal waits until the scan over components.Keys ends, so the keys
				        // being enumerated are not changed during the loop.
				        foreach (ISqlComponent item in removeList)
				        {
				            RemoveComponent(item);
				        }
                        
				        // The condition is marked changed only when something was removed, so an unchanged
				        // condition keeps its built text.
				        if (removeList.Count > 0)
				        {
				            this.Changed = true;
				        }
				    }
				}
			}
		}

		/// <summary>
		/// BETWEEN condition with three operand slots, left, minimum and maximum, whose column
		/// operands are resolved against the SELECT's tables.
		/// </summary>
		public sealed class BetweenCondition : SqlWhere.BetweenCondition
		{
			private SqlSelectTableCollection tables;

			public BetweenCondition(SqlSelectTableCollection tables, ISqlContainer container) : base(container)
			{
				this.tables = tables;
			}

			/// <summary>
			/// Places operand components by slot: left at the start, the minimum after
			/// betweenComponent and the maximum after andComponent; other SqlComponent types go to
			/// the base class and anything else is rejected.
			/// </summary>
			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlSelectColumn || component is SqlValueComponent)
				{
					if(component == leftComponent)
					{
						// A component already in a slot is inserted again only when it is not
						// sited in this container, so adding it twice does not duplicate it.
						if(leftComponent.Site == null || leftComponent.Site.Container != this)
						{
							InsertFirst(leftComponent);
						}
					}
					else
					if(component == minComponent)
					{
						if(minComponent.Site == null || minComponent.Site.Container != this)
						{
							InsertAfter(betweenComponent, minComponent);
						}
					}
					else
					if(component == maxComponent)
					{
						if(maxComponent.Site == null || maxComponent.Site.Container != this)
						{
							InsertAfter(andComponent, maxComponent);
						}
					}
					else
					{
						// A new operand fills the first empty slot in the order left, minimum,
						// maximum; a fourth operand throws because all slots are taken.
						if(leftComponent == null)
						{
							leftComponent = component;
							InsertFirst(leftComponent);
						}
						else
						if(minComponent == null)
						{
							minComponent = component;
							InsertAfter(betweenComponent, minComponent);
						}
						else
						if(maxComponent == null)
						{
							maxComponent = component;
							InsertAfter(andComponent, maxComponent);
						}
						else
						{
							ExceptionHelper.ThrowComponentExists("component", component, this);
						}
					}
				}
				else
				if(component is SqlComponent)
				{
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(SqlComponent));
				}
			}

			/// <summary>
			/// Column operands become Comper wrappers of the matching SqlSelectColumn; other values
			/// become SqlValueComponent. Each call overwrites the condition's SqlDbType, so the
			/// type follows the operand built most recently.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent cmp = null;

				if(value is Column)
				{
					Column column = value as Column;
					SqlSelectColumn srcColumn = null;
					// Any failure to find the column, whether the table lookup throws or the
					// column lookup returns null, ends in ThrowColumnNotFound with the column's
					// name.
					try
					{
						srcColumn = tables[column.DataSchema].Columns[column];
						if(srcColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					cmp = new Comper(srcColumn, this);

					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else
				if(value != null)
				{
					// The SQL type is mapped from the value's runtime type.
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					cmp = new SqlValueComponent(this.SqlDbType, value, this);
				}
				else
				{
					// A null value has no runtime type to map, so Variant is used.
					this.SqlDbType = SqlDbType.Variant;
					cmp = new SqlValueComponent(this.SqlDbType, value, this);
				}

				return cmp;
			}
		}

		/// <summary>
		/// Column wrapper used as a condition operand; it writes only the column's sqlColumnName
		/// text into its container.
		/// </summary>
		private sealed class Comper : SqlSelectColumn
		{
			internal Comper(SqlSelectColumn column, ISqlContainer container) : base(column, container)
			{
			}

			internal Comper(Column column, SqlSelectTable table, ISqlContainer container) : base(column, table, container)
			{
			}

			/// <summary>
			/// Registers the text only when Changed is set and a container is found, and clears the
			/// flag even with no container; both branches return true.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool res = false;
				if(Changed)
				{
					ISqlContainer cont = GetSqlContainer();
					if(cont != null)
					{
						cont.RegisterSql(this, this.sqlColumnName);
					}

					res = true;
					Changed = false;
				}
				else
				{
					res = true;
				}

				return res;
			}
		}

		/// <summary>
		/// Comparison condition with left and right operand slots around an operator component;
		/// Column operands are resolved against the SELECT's tables.
		/// </summary>
		public sealed class ComparisonCondition : SqlWhere.ComparisonCondition
		{
			private SqlSelectTableCollection tables;

			/// <summary>
			/// Without an operator argument the comparison uses Equal.
			/// </summary>
			public ComparisonCondition(SqlSelectTableCollection tables, ISqlContainer container) : base (ComparisonOperator.Equal, container)
			{
				this.tables = tables;
			}

			public ComparisonCondition(ComparisonOperator op, SqlSelectTableCollection tables, ISqlContainer container) : base (op, container)
			{
				this.tables = tables;
			}

			/// <summary>
			/// The left operand goes first and the right one after operatorComponent; a third
			/// operand throws because both slots are taken.
			/// </summary>
			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlSelectColumn || component is SqlValueComponent)
				{
					if(component == leftOperandComponent)
					{
						if(leftOperandComponent.Site == null || leftOperandComponent.Site.Container != this)
						{
							InsertFirst(leftOperandComponent);
						}
					}
					else
					if(component == rightOperandComponent)
					{
						if(rightOperandComponent.Site == null || rightOperandComponent.Site.Container != this)
						{
							InsertAfter(operatorComponent, rightOperandComponent);
						}
					}
					else
					{
						if(leftOperandComponent == null)
						{
							leftOperandComponent = component;
							InsertFirst(leftOperandComponent);
						}
						else
						if(rightOperandComponent == null)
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
				if(component is ComparisonOperatorComponent)
				{
					// Only the operator component is passed to the base class; other SqlComponent
					// types are rejected, unlike in the Between and Like conditions.
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(ComparisonOperatorComponent));
				}
			}

			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent cmp = null;

				if(value is Column)
				{
					Column column = value as Column;
					SqlSelectColumn srcColumn = null;
					try
					{
						srcColumn = tables[column.DataSchema].Columns[column];
						if(srcColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					cmp = new Comper(srcColumn, this);

					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else
				if(value != null)
				{
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					cmp = new SqlValueComponent(this.SqlDbType, value, this);
				}
				else
				{
					this.SqlDbType = SqlDbType.Variant;
					cmp = new SqlValueComponent(this.SqlDbType, value, this);
				}

				return cmp;
			}
		}

		/// <summary>
		/// IN condition whose only operand slot is the left side; the right-hand list items and any
		/// nested container go to the base class.
		/// </summary>
		public sealed class InCondition : SqlWhere.InCondition
		{
			private SqlSelectTableCollection tables;
			
			public InCondition(SqlSelectTableCollection tables, ISqlContainer container) : base(container)
			{
				this.tables = tables;
			}

			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlSelectColumn || component is SqlValueComponent)
				{
					if(component == leftComponent)
					{
						if(leftComponent.Site == null || leftComponent.Site.Container != this)
						{
							InsertFirst(leftComponent);
						}
					}
					else
					{
						// A second left-side component throws because this condition has a single
						// operand slot.
						if(leftComponent == null)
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
				if(component is SqlComponent || component is Telremex.Data.Common.SqlContainer)
				{
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(SqlComponent), typeof(Telremex.Data.Common.SqlContainer));
				}
			}

			/// <summary>
			/// The created component is parented to the supplied container rather than to this, so
			/// a right-hand value can belong to a nested container; lookup and type rules match the
			/// other conditions.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
			{
				ISqlComponent cmp = null;

				if(value is Column)
				{
					Column column = value as Column;
					SqlSelectColumn srcColumn = null;
					try
					{
						srcColumn = tables[column.DataSchema].Columns[column];
						if(srcColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					cmp = new Comper(srcColumn, container);

					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else
				if(value != null)
				{
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					cmp = new SqlValueComponent(this.SqlDbType, value, container);
				}
				else
				{
					this.SqlDbType = SqlDbType.Variant;
					cmp = new SqlValueComponent(this.SqlDbType, value, container);
				}

				return cmp;
			}
		}

		/// <summary>
		/// LIKE condition with left and right operand slots around operatorComponent; Column
		/// operands are resolved against the SELECT's tables.
		/// </summary>
		public sealed class LikeCondition : SqlWhere.LikeCondition
		{
			private SqlSelectTableCollection tables;

			public LikeCondition(SqlSelectTableCollection tables, ISqlContainer container) : base(container)
			{
				this.tables = tables;
			}

			protected override void AddComponent(ISqlComponent component)
			{
				if(component is SqlSelectColumn || component is SqlValueComponent)
				{
					if(component == leftComponent)
					{
						if(leftComponent.Site == null || leftComponent.Site.Container != this)
						{
							InsertFirst(leftComponent);
						}
					}
					else
					if(component == rightComponent)
					{
						if(rightComponent.Site == null || rightComponent.Site.Container != this)
						{
							InsertAfter(operatorComponent, rightComponent);
						}
					}
					else
					{
						// A new operand fills the left slot first, then the right slot after
						// operatorComponent; once both are filled, a further operand throws.
						if(leftComponent == null)
						{
							leftComponent = component;
							InsertFirst(leftComponent);
						}
						else
						if(rightComponent == null)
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
				if(component is SqlComponent)
				{
					base.AddComponent(component);
				}
				else
				{
					ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlSelectColumn), typeof(SqlValueComponent), typeof(SqlComponent));
				}
			}

			/// <summary>
			/// Column operands are resolved as in the other conditions; a missing table or column
			/// throws ThrowColumnNotFound, and a null value maps to Variant.
			/// </summary>
			protected override ISqlComponent CreateExpressionComponent(object value)
			{
				ISqlComponent cmp = null;

				if(value is Column)
				{
					Column column = value as Column;
					SqlSelectColumn srcColumn = null;
					try
					{
						srcColumn = tables[column.DataSchema].Columns[column];
						if(srcColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						ExceptionHelper.ThrowColumnNotFound(column.Name);
					}
					
					cmp = new Comper(srcColumn, this);

					SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
				}
				else
				if(value != null)
				{
					this.SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
					cmp = new SqlValueComponent(this.SqlDbType, value, this);
				}
				else
				{
					this.SqlDbType = SqlDbType.Variant;
					cmp = new SqlValueComponent(this.SqlDbType, value, this);
				}

				return cmp;
			}
		}
	}
}
