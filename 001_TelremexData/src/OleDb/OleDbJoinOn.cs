using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.Properties;
using Telremex.Data.SqlMapping;
using Telremex.Specialized;

namespace Telremex.Data.OleDb
{
	/// <summary>
	/// This class represents the SQL ON clause.
	/// </summary>
	public sealed class OleDbJoinOn : On
	{
		/// <summary>
		/// The table collection whose tables may supply Column operands. Every condition created
		/// here gets this same reference to resolve its columns.
		/// </summary>
		private OleDbSelectTableCollection tables;

		#region Constructors and Destructor

		/// <summary>
		/// Initializes a new instance of the OleDbJoinOn class with the OleDbSelectTableCollection.
		/// </summary>
		/// 
		/// <param name="tables">An instance of OleDbSelectTableCollection.</param>
		/// 
		/// <param name="container">The container of the OleDbJoinOn.</param>
		public OleDbJoinOn(OleDbSelectTableCollection tables, ISqlContainer container)
			: base(container)
		{
			this.SetTables(tables);
		}

		#endregion

		#region Methods and Event Processing

		/// <summary>
		/// Binds the clause to a table collection and keeps exactly one subscription to its
		/// CollectionChanged event. Passing the same instance does nothing, and so does passing
		/// null while no collection is set yet.
		/// </summary>
		private void SetTables(OleDbSelectTableCollection value)
		{
			if (this.tables != value)
			{
				if (this.tables != null)
				{
					// Conditions built against the old collection are discarded before switching,
					// because each one keeps its own reference to the collection it was created
					// with.
					this.Clear();

					// Unsubscribing stops later removals from the old collection from pruning this
					// clause.
					this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnTablesComponentRemoved);
				}

				this.tables = value;
				this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnTablesComponentRemoved);
				// Marks the clause so its SQL is rebuilt against the new tables.
				this.Changed = true;
			}
		}

		/// <summary>
		/// Drops every condition that still points at a column of a table just removed from the
		/// collection, so the ON clause never refers to a table that has left the select. Only
		/// Remove notifications are handled; adds, replaces and resets leave the conditions as they
		/// are.
		/// </summary>
		private void OnTablesComponentRemoved(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				List<Column> removedTablesColumns = new List<Column>();

				List<ISqlComponent> removedComponents = new List<ISqlComponent>();

				// The foreach casts each old item to KeyValuePair<Object, TableEntry>. Removals
				// must be reported in that shape, or this loop throws InvalidCastException.
				foreach (KeyValuePair<Object, OleDbSelectTableCollection.TableEntry> removed in e.OldItems)
				{
					foreach (Column column in removed.Value.Table.Columns.Schema)
					{
						removedTablesColumns.Add(column);
					}
				}

				// A removed table with no schema columns cannot be referenced by any condition, so
				// the scan is skipped.
				if (removedTablesColumns.Count > 0)
				{
					// Matches are collected first and removed afterwards, because removing from
					// the components while enumerating their keys would invalidate the enumerator.
					foreach (ISqlComponent component in this.components.Keys)
					{
						// Only conditions are inspected. Brackets and And/Or connectors stay in
						// place even when the condition between them is removed.
						if (component is ICondition)
						{
							ICondition condition = component as ICondition;

							foreach (Object operand in condition.Operands)
							{
								if (operand is Column)
								{
									Column column = operand as Column;

									// Operands are matched through their SchemaColumn, because the
									// removed tables are enumerated as schema columns. A condition
									// is listed once for each operand that matches, so one that
									// joins two removed tables appears twice.
									if (removedTablesColumns.Contains(column.SchemaColumn))
									{
										removedComponents.Add(component);
									}
								}
							}
						}
					}

					foreach (ISqlComponent removedComponent in removedComponents)
					{
						this.RemoveComponent(removedComponent);
					}
				}
			}
		}

		#region Table Condition

		/// <summary>
		/// Adds an open curve bracket into the OleDbJoinOn.
		/// </summary>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn OpenCurveBracket()
		{
			// Each connector forwards to the base and returns this, so calls can be chained.
			base.OpenCurveBracket();

			return this;
		}

		/// <summary>
		/// Adds a close curve bracket into the OleDbJoinOn.
		/// </summary>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn CloseCurveBracket()
		{
			base.CloseCurveBracket();

			return this;
		}

		/// <summary>
		/// Adds an And into the OleDbJoinOn.
		/// </summary>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn And()
		{
			base.And();

			return this;
		}

		/// <summary>
		/// Adds an Or into the OleDbJoinOn.
		/// </summary>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Or()
		{
			base.Or();

			return this;
		}

		#endregion

		#region BetweenCondition

		/// <summary>
		/// Adds a Between clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the leftValue database type.
		/// </param>
		/// 
		/// <param name="minValue">The min value.</param>
		/// 
		/// <param name="maxValue">The max value.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Between(System.Data.OleDb.OleDbType oleDbType, object leftValue, object minValue, object maxValue)
		{
			// Only the container argument ties the new condition to this clause. The local is not
			// kept, so use an overload with an out parameter to get the condition back.
			OleDbJoinOn.BetweenCondition between = new OleDbJoinOn.BetweenCondition(this.tables, this);
			// The OleDbType set here lasts only until GetOperandComponent builds an operand
			// component, which overwrites it. For Between, the last of the left, min and max
			// components built decides the type.
			between.OleDbType = oleDbType;
			between.LeftOperand = leftValue;
			between.MinValue = minValue;
			between.MaxValue = maxValue;

			return this;
		}

		/// <summary>
		/// Adds a Between clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance and the BetweenCondition component.
		/// </summary>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the leftValue database type.
		/// </param>
		/// 
		/// <param name="minValue">The min value.</param>
		/// 
		/// <param name="maxValue">The max value.</param>
		/// 
		/// <param name="cond">An BetweenCondition component.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Between(System.Data.OleDb.OleDbType oleDbType, object leftValue, object minValue, object maxValue, out OleDbJoinOn.BetweenCondition cond)
		{
			cond = new OleDbJoinOn.BetweenCondition(this.tables, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.MinValue = minValue;
			cond.MaxValue = maxValue;

			return this;
		}

		/// <summary>
		/// Adds a Between clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="column">A Column represents the leftValue.</param>
		/// 
		/// <param name="minValue">The min value.</param>
		/// 
		/// <param name="maxValue">The max value.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Between(Column column, object minValue, object maxValue)
		{
			// The column itself becomes the left value. When its component is built, it is
			// resolved through the table collection and throws ArgumentException if no table there
			// holds it.
			return this.Between(column.DbType, column, minValue, maxValue);
		}

		/// <summary>
		/// Adds a Between clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance and the BetweenCondition component.
		/// </summary>
		/// 
		/// <param name="column">A Column represents the leftValue.</param>
		/// 
		/// <param name="minValue">The min value.</param>
		/// 
		/// <param name="maxValue">The max value.</param>
		/// 
		/// <param name="cond">An BetweenCondition component.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Between(Column column, object minValue, object maxValue, out OleDbJoinOn.BetweenCondition cond)
		{
			return this.Between(column.DbType, column, minValue, maxValue, out cond);
		}

		/// <summary>
		/// Adds a Between clause to the OnJoin, and returns the current OleDbJoinOn 
		/// instance.
		/// </summary>
		/// 
		/// <param name="dbType">
		/// The database type of the leftValue.
		/// </param>
		/// 
		/// <param name="minValue">The min value.</param>
		/// 
		/// <param name="maxValue">The max value.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn Between(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
		{
			// The DbType is mapped to its default OleDbType first, so an unmapped DbType throws
			// before any condition is created.
			return this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue);
		}

		/// <summary>
		/// Adds a Between clause to the OnJoin, and returns the current OleDbJoinOn 
		/// instance and the BetweenCondition component.
		/// </summary>
		/// 
		/// <param name="dbType">
		/// The database type of the leftValue.
		/// </param>
		/// 
		/// <param name="minValue">The min value.</param>
		/// 
		/// <param name="maxValue">The max value.</param>
		/// 
		/// <param name="cond">An BetweenCondition component.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn Between(System.Data.DbType dbType, object leftValue, object minValue, object maxValue, out OleDbJoinOn.BetweenCondition cond)
		{
			return this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
		}

		/// <internal/>
		protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
		{
			// Routes through the DbType overload so that base-class builders get the OLE DB
			// condition bound to this clause's tables.
			return this.CreateBetween(column.DbType, column, minValue, maxValue);
		}

		/// <internal/>
		protected override Telremex.Data.Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
		{
			OleDbJoinOn.BetweenCondition cond = null;
			// Both the protected and the public path end in the out overload, so the returned
			// condition is the same instance that was placed in the clause.
			this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);

			return cond;
		}

		#endregion

		#region ComparisonCondition

		#region Compare

		/// <summary>
		/// Adds a compare clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the leftValue database type.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="op">
		/// An CompareOperator represents the comparing method.
		/// </param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Compare(System.Data.OleDb.OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue)
		{
			// Same pattern as Between: the comparison attaches through the container argument. Its
			// OleDbType is replaced once its operand components are built.
			ComparisonCondition compare = new ComparisonCondition(op, this.tables, this);
			compare.OleDbType = oleDbType;
			compare.LeftOperand = leftValue;
			compare.RightOperand = rightValue;

			return this;
		}

		/// <summary>
		/// Adds a compare clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance and the ComparisonCondition component.
		/// </summary>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the leftValue database type.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="op">
		/// An CompareOperator represents the comparing method.
		/// </param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <param name="cond">An ComparisonCondition component.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Compare(System.Data.OleDb.OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue, out OleDbJoinOn.ComparisonCondition cond)
		{
			cond = new ComparisonCondition(op, this.tables, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;

			return this;
		}

		/// <summary>
		/// Adds a compare clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="column">A Column represents the leftValue.</param>
		/// 
		/// <param name="op">
		/// A CompareOperator represents the comparing method.
		/// </param>
		/// 
		/// <param name="value">
		/// A value which is compared with the leftValue. It the right
		/// operand of the comparison.
		/// </param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Compare(Column column, CompareOperator op, object value)
		{
			return this.Compare(column.DbType, column, op, value);
		}

		/// <summary>
		/// Adds a compare clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance and the ComparisonCondition component.
		/// </summary>
		/// 
		/// <param name="column">A Column represents the leftValue.</param>
		/// 
		/// <param name="op">
		/// A CompareOperator represents the comparing method.
		/// </param>
		/// 
		/// <param name="value">
		/// A value which is compared with the leftValue. It the right
		/// operand of the comparison.
		/// </param>
		/// 
		/// <param name="cond">An ComparisonCondition component.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Compare(Column column, CompareOperator op, object value, out OleDbJoinOn.ComparisonCondition cond)
		{
			return this.Compare(column.DbType, column, op, value, out cond);
		}

		/// <summary>
		/// Adds a compare clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="dbType">
		/// The database type of the leftValue.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="op">
		/// A CompareOperator represents the comparing method.
		/// </param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
		{
			return this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue);
		}

		/// <summary>
		/// Adds a compare clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance and the ComparisonCondition component.
		/// </summary>
		/// 
		/// <param name="dbType">
		/// The database type of the leftValue.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="op">
		/// A CompareOperator represents the comparing method.
		/// </param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <param name="cond">An ComparisonCondition component.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue, out OleDbJoinOn.ComparisonCondition cond)
		{
			return this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
		}

		/// <internal/>
		protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
		{
			// The column serves as both the source of the DbType and the left operand.
			return this.CreateCompare(column.DbType, column, op, value);
		}

		/// <internal/>
		protected override Telremex.Data.Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
		{
			OleDbJoinOn.ComparisonCondition compare = null;
			this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out compare);

			return compare;
		}

		#endregion

		#region In

		/// <summary>
		/// Adds an In clause to the OleDbJoinOn, and returns the current OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValues">The right values.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn In(System.Data.OleDb.OleDbType oleDbType, object leftValue, params object[] rightValues)
		{
			// Each right value becomes a separate operand. An empty params array leaves the IN
			// list without values.
			OleDbJoinOn.InCondition cond = new OleDbJoinOn.InCondition(this.tables, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperands.AddRange(rightValues);

			return this;
		}

		/// <summary>
		/// Adds an In clause to the OleDbJoinOn, and returns the current OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="cond">An InCondition which represents the In clause.</param>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValues">The right values.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn In(out OleDbJoinOn.InCondition cond, System.Data.OleDb.OleDbType oleDbType, object leftValue, params object[] rightValues)
		{
			cond = new OleDbJoinOn.InCondition(this.tables, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperands.AddRange(rightValues);

			return this;
		}

		/// <summary>
		/// Adds an In clause to the OleDbJoinOn, and returns the current OleDbJoinOn 
		/// instance.
		/// </summary>
		/// 
		/// <param name="column">
		/// A Column represents the left value.
		/// </param>
		/// 
		/// <param name="rightValues">The right values.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn In(Column column, params object[] rightValues)
		{
			return this.In(column.DbType, column, rightValues);
		}

		/// <summary>
		/// Adds an In clause to the OleDbJoinOn, and returns the current OleDbJoinOn 
		/// instance.
		/// </summary>
		/// 
		/// <param name="cond">An InCondition which represents the In clause.</param>
		/// 
		/// <param name="column">
		/// A Column represents the left value.
		/// </param>
		/// 
		/// <param name="rightValues">The right values.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn In(out OleDbJoinOn.InCondition cond, Column column, params object[] rightValues)
		{
			return this.In(out cond, column.DbType, column, rightValues);
		}

		/// <summary>
		/// Adds an In clause to the OleDbJoinOn, and returns the current OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="dbType">
		/// A DbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValues">The right values.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn In(DbType dbType, object leftValue, params object[] rightValues)
		{
			return this.In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
		}

		/// <summary>
		/// Adds an In clause to the OleDbJoinOn, and returns the current OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="cond">An InCondition which represents the In clause.</param>
		/// 
		/// <param name="dbType">
		/// A DbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValues">The right values.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn In(out OleDbJoinOn.InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
		{
			return this.In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
		}

		/// <internal/>
		protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
		{
			return this.CreateIn(column.DbType, column, rightValues);
		}

		/// <internal/>
		protected override Telremex.Data.Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
		{
			OleDbJoinOn.InCondition cond = null;
			this.In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);

			return cond;
		}

		#endregion

		#region Like

		/// <summary>
		/// Adds a Like clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Like(System.Data.OleDb.OleDbType oleDbType, object leftValue, object rightValue)
		{
			// Same pattern as Compare. The pattern string is the right operand and is typed from
			// its own CLR type when its component is built.
			OleDbJoinOn.LikeCondition cond = new OleDbJoinOn.LikeCondition(this.tables, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;

			return this;
		}

		/// <summary>
		/// Adds a Like clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="cond">An LikeCondition which represents the Like clause.</param>
		/// 
		/// <param name="oleDbType">
		/// An OleDbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Like(System.Data.OleDb.OleDbType oleDbType, object leftValue, object rightValue, out OleDbJoinOn.LikeCondition cond)
		{
			cond = new OleDbJoinOn.LikeCondition(this.tables, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;

			return this;
		}

		/// <summary>
		/// Adds a Like clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="column">
		/// A Column represents the left value.
		/// </param>
		/// 
		/// <param name="value">A value which is equal to the left value.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Like(Column column, object value)
		{
			return this.Like(column.DbType, column, value);
		}

		/// <summary>
		/// Adds a Like clause to the OleDbJoinOn, and returns the current 
		/// OleDbJoinOn instance.
		/// </summary>
		/// 
		/// <param name="cond">An LikeCondition which represents the Like clause.</param>
		/// 
		/// <param name="column">
		/// A Column represents the left value.
		/// </param>
		/// 
		/// <param name="value">A value which is equal to the left value.</param>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		public OleDbJoinOn Like(Column column, object value, out OleDbJoinOn.LikeCondition cond)
		{
			return this.Like(column.DbType, column, value, out cond);
		}

		/// <summary>
		/// Adds a Like clause to the OleDbJoinOn, and returns the current OleDbJoinOn 
		/// instance.
		/// </summary>
		/// 
		/// <param name="dbType">
		/// A DbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn Like(DbType dbType, object leftValue, object rightValue)
		{
			return this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue);
		}

		/// <summary>
		/// Adds a Like clause to the OleDbJoinOn, and returns the current OleDbJoinOn 
		/// instance.
		/// </summary>
		/// 
		/// <param name="cond">An LikeCondition which represents the Like clause.</param>
		/// 
		/// <param name="dbType">
		/// A DbType represents the type of the left value.
		/// </param>
		/// 
		/// <param name="leftValue">The left value.</param>
		/// 
		/// <param name="rightValue">The right value.</param>
		/// 
		/// <exception cref="System.PlatformNotSupportedException">
		/// The dbType doesn't has a correspondence OleDbType.
		/// </exception>
		/// 
		/// <returns>
		/// The current OleDbJoinOn instance.
		/// </returns>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public OleDbJoinOn Like(DbType dbType, object leftValue, object rightValue, out OleDbJoinOn.LikeCondition cond)
		{
			return this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
		}

		/// <internal/>
		protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
		{
			return this.CreateLike(column.DbType, column, value);
		}

		/// <internal/>
		protected override Telremex.Data.Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
		{
			OleDbJoinOn.LikeCondition cond = null;
			this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);

			return cond;
		}

		#endregion

		#endregion

		/// <internal/>
		protected override DataFactory GetDataFactory()
		{
			// Matches the factory returned by each nested condition below, so the clause and its
			// conditions use one provider.
			return OleDbDataFactory.Instance;
		}

		#endregion

		#region BetweenCondition, ComparisonCondition, InCondition, LikeCondition

		/// <summary>
		/// OLE DB BETWEEN condition. It resolves Column operands against the join's table
		/// collection and records the OleDbType of the last operand component it built.
		/// </summary>
		public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
		{
			private OleDbSelectTableCollection tables;
			private System.Data.OleDb.OleDbType oleDbType;

			public System.Data.OleDb.OleDbType OleDbType
			{
				get
				{
					return this.oleDbType;
				}

				set
				{
					this.oleDbType = value;
				}
			}

			/// <summary>
			/// Null when the container is not an OleDbJoinOn.
			/// </summary>
			public OleDbJoinOn OleDbJoinOn
			{
				get
				{
					return this.GetSqlContainer() as OleDbJoinOn;
				}
			}

			public BetweenCondition(OleDbSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				this.tables = tables;
			}

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			protected override ISqlComponent CreateMinComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			protected override ISqlComponent CreateMaxComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			/// <summary>
			/// Replaces the left operand and broadcasts the change through the container with the
			/// old and new value and child component.
			/// </summary>
			protected override void SetLeftOperand(Object value)
			{
				// This is a reference comparison on object. Two separately boxed values such as 5
				// and 5 are different references, so the setter runs again and rebuilds the
				// component.
				if (this.LeftOperand != value)
				{
					// The old value and component are captured before the base call replaces them.
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.LeftOperand;
					eArgs.OldChildComponent = this.LeftComponent;

					base.SetLeftOperand(value);

					// The broadcast happens only when the condition was already marked changed
					// before the assignment and still is afterwards; a set on an unchanged
					// condition sends nothing. The container must be non-null and implement
					// IBroadcastSqlContainerChanged, or the call that follows throws.
					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.LeftComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			protected override void SetMinValue(Object value)
			{
				// Same reference-comparison rule as the left operand.
				if (this.MinValue != value)
				{
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.MinValue;
					eArgs.OldChildComponent = this.MinComponent;

					base.SetMinValue(value);

					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.MinComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			protected override void SetMaxValue(Object value)
			{
				// Same reference-comparison rule as the left operand.
				if (this.MaxValue != value)
				{
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.MaxValue;
					eArgs.OldChildComponent = this.MaxComponent;

					base.SetMaxValue(value);

					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.MaxComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			/// <summary>
			/// Turns an operand into its SQL component and sets OleDbType to match. A Column
			/// becomes a select column bound to the container, a subquery is added to the container
			/// unchanged, and any other value becomes a value component.
			/// </summary>
			private ISqlComponent GetOperandComponent(Object operand, ISqlContainer container)
			{
				ISqlComponent operandComponent = null;

				if (operand is Column)
				{
					Column column = operand as Column;

					OleDbSelectColumn oleDbColumn = null;

					try
					{
						// Any failure in this lookup is reported as the same ArgumentException: a
						// schema missing from the collection, a null collection, or a column not
						// found.
						oleDbColumn = this.tables[column.DataSchema].Columns[column];

						if (oleDbColumn == null)
						{
							// The bare exception only funnels a null lookup result into the catch
							// below, so both cases surface as InvalidColumn.
							throw new Exception();
						}
					}
					catch
					{
						throw new ArgumentException(Resources.InvalidColumn);
					}

					// A new wrapper bound to the given container is created instead of reusing the
					// table's column, so it registers its SQL with that container.
					operandComponent = new OleDbJoinOn.OleDbSelectColumnComponent(oleDbColumn, container);

					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (operand is OleDbSelectFrom)
				{
					// The subquery object itself becomes the component and is added to the
					// container. Its result type is not known here, hence Variant.
					operandComponent = operand as OleDbSelectFrom;
					container.Add(operandComponent);

					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
				}
				else if (operand != null)
				{
					// The type comes from the value's CLR type, not from the DbType passed to the
					// public overload. For example, an Int32 argument maps through OleDbTypeMapper
					// even if DbType.String was given.
					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(operand.GetType());
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}
				else
				{
					// A null operand has no CLR type to map, so it is sent as Variant with a null
					// value.
					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}

				return operandComponent;
			}
		}

		/// <summary>
		/// OLE DB comparison condition, built the same way as BetweenCondition.
		/// </summary>
		public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
		{
			private OleDbSelectTableCollection tables;
			private System.Data.OleDb.OleDbType oleDbType;

			public System.Data.OleDb.OleDbType OleDbType
			{
				get
				{
					return this.oleDbType;
				}

				set
				{
					this.oleDbType = value;
				}
			}

			public OleDbJoinOn OleDbJoinOn
			{
				get
				{
					return this.GetSqlContainer() as OleDbJoinOn;
				}
			}

			/// <summary>
			/// Defaults the operator to Equal.
			/// </summary>
			public ComparisonCondition(OleDbSelectTableCollection tables, ISqlContainer container)
				: this(CompareOperator.Equal, tables, container)
			{
			}

			public ComparisonCondition(CompareOperator op, OleDbSelectTableCollection tables, ISqlContainer container)
				: base(op, container)
			{
				this.tables = tables;
			}

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			protected override ISqlComponent CreateRightComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			protected override void SetLeftOperand(Object value)
			{
				// Same reference-comparison and broadcast rules as
				// BetweenCondition.SetLeftOperand.
				if (this.LeftOperand != value)
				{
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.LeftOperand;
					eArgs.OldChildComponent = this.LeftComponent;

					base.SetLeftOperand(value);

					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.LeftComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			protected override void SetRightOperand(Object value)
			{
				// Same reference-comparison rule; old value and component are captured before the
				// base call.
				if (this.RightOperand != value)
				{
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.RightOperand;
					eArgs.OldChildComponent = this.RightComponent;

					base.SetRightOperand(value);

					// Broadcasts only if the condition was already changed before the assignment.
					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.RightComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			/// <summary>
			/// Same resolution rules as BetweenCondition. Both operands go through this method, so
			/// whichever is built last sets OleDbType.
			/// </summary>
			private ISqlComponent GetOperandComponent(Object operand, ISqlContainer container)
			{
				ISqlComponent operandComponent = null;

				if (operand is Column)
				{
					Column column = operand as Column;

					OleDbSelectColumn oleDbColumn = null;

					try
					{
						oleDbColumn = this.tables[column.DataSchema].Columns[column];

						if (oleDbColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						// Every lookup failure surfaces as InvalidColumn.
						throw new ArgumentException(Resources.InvalidColumn);
					}

					operandComponent = new OleDbJoinOn.OleDbSelectColumnComponent(oleDbColumn, container);

					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (operand is OleDbSelectFrom)
				{
					operandComponent = operand as OleDbSelectFrom;
					container.Add(operandComponent);

					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
				}
				else if (operand != null)
				{
					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(operand.GetType());
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}
				else
				{
					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}

				return operandComponent;
			}
		}

		/// <summary>
		/// OLE DB IN condition whose right side is a list of operands.
		/// </summary>
		public sealed class InCondition : Telremex.Data.Common.InCondition
		{
			private OleDbSelectTableCollection tables;
			private System.Data.OleDb.OleDbType oleDbType;

			public System.Data.OleDb.OleDbType OleDbType
			{
				get
				{
					return this.oleDbType;
				}

				set
				{
					this.oleDbType = value;
				}
			}

			public OleDbJoinOn OleDbJoinOn
			{
				get
				{
					return this.GetSqlContainer() as OleDbJoinOn;
				}
			}

			public InCondition(OleDbSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				this.tables = tables;
			}

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			/// <summary>
			/// Right-hand list values also go through GetOperandComponent, so each one built
			/// overwrites OleDbType.
			/// </summary>
			protected override ISqlComponent CreateRightComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			protected override void SetLeftOperand(Object value)
			{
				// Same reference-comparison and broadcast rules as the other conditions.
				if (this.LeftOperand != value)
				{
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.LeftOperand;
					eArgs.OldChildComponent = this.LeftComponent;

					base.SetLeftOperand(value);

					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.LeftComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			/// <summary>
			/// The flag is set after the base call creates the collection; set earlier, it would
			/// land on the previous collection or on none.
			/// </summary>
			protected override void CreateRightOperandCollection()
			{
				base.CreateRightOperandCollection();

				this.RightOperands.DefaultComponent = true;
			}

			private ISqlComponent GetOperandComponent(Object operand, ISqlContainer container)
			{
				ISqlComponent operandComponent = null;

				if (operand is Column)
				{
					Column column = operand as Column;

					OleDbSelectColumn oleDbColumn = null;

					try
					{
						oleDbColumn = this.tables[column.DataSchema].Columns[column];

						if (oleDbColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						// Every lookup failure surfaces as InvalidColumn.
						throw new ArgumentException(Resources.InvalidColumn);
					}

					operandComponent = new OleDbJoinOn.OleDbSelectColumnComponent(oleDbColumn, container);

					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (operand is OleDbSelectFrom)
				{
					operandComponent = operand as OleDbSelectFrom;
					container.Add(operandComponent);

					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
				}
				else if (operand != null)
				{
					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(operand.GetType());
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}
				else
				{
					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}

				return operandComponent;
			}
		}

		/// <summary>
		/// OLE DB LIKE condition, built the same way as ComparisonCondition.
		/// </summary>
		public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
		{
			private OleDbSelectTableCollection tables;
			private System.Data.OleDb.OleDbType oleDbType;

			public System.Data.OleDb.OleDbType OleDbType
			{
				get
				{
					return this.oleDbType;
				}

				set
				{
					this.oleDbType = value;
				}
			}

			public OleDbJoinOn OleDbJoinOn
			{
				get
				{
					return this.GetSqlContainer() as OleDbJoinOn;
				}
			}

			public LikeCondition(OleDbSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				this.tables = tables;
			}

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			protected override ISqlComponent CreateRightComponent(ISqlContainer container, Object value)
			{
				return this.GetOperandComponent(value, container);
			}

			protected override void SetLeftOperand(Object value)
			{
				// Same reference-comparison and broadcast rules as the other conditions.
				if (this.LeftOperand != value)
				{
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.LeftOperand;
					eArgs.OldChildComponent = this.LeftComponent;

					base.SetLeftOperand(value);

					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.LeftComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			protected override void SetRightOperand(Object value)
			{
				// Same reference-comparison rule for the pattern operand.
				if (this.RightOperand != value)
				{
					Boolean orgChanged = this.Changed;

					SqlComponentChangedEventArgs eArgs = new SqlComponentChangedEventArgs(this);
					eArgs.OldValue = this.RightOperand;
					eArgs.OldChildComponent = this.RightComponent;

					base.SetRightOperand(value);

					if (orgChanged && this.Changed)
					{
						eArgs.NewValue = value;
						eArgs.NewChildComponent = this.RightComponent;

						((SqlMapping.IBroadcastSqlContainerChanged)this.GetSqlContainer()).BroadcastChanged(this, eArgs);
					}
				}
			}

			/// <summary>
			/// Same resolution rules as BetweenCondition, applied to both the value and the
			/// pattern.
			/// </summary>
			private ISqlComponent GetOperandComponent(Object operand, ISqlContainer container)
			{
				ISqlComponent operandComponent = null;

				if (operand is Column)
				{
					Column column = operand as Column;

					OleDbSelectColumn oleDbColumn = null;

					try
					{
						oleDbColumn = this.tables[column.DataSchema].Columns[column];

						if (oleDbColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						throw new ArgumentException(Resources.InvalidColumn);
					}

					operandComponent = new OleDbJoinOn.OleDbSelectColumnComponent(oleDbColumn, container);

					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (operand is OleDbSelectFrom)
				{
					operandComponent = operand as OleDbSelectFrom;
					container.Add(operandComponent);

					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
				}
				else if (operand != null)
				{
					this.OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(operand.GetType());
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}
				else
				{
					this.OleDbType = System.Data.OleDb.OleDbType.Variant;
					operandComponent = new OleDbValueComponent(this.OleDbType, operand, container);
				}

				return operandComponent;
			}
		}

		#endregion

		#region OleDbComponents

		/// <summary>
		/// Column wrapper used inside conditions. It registers its SQL with its container once per
		/// change.
		/// </summary>
		private sealed class OleDbSelectColumnComponent : OleDbSelectColumn
		{
			protected internal OleDbSelectColumnComponent(OleDbSelectColumn column, ISqlContainer container)
				: base(column, container)
			{
			}

			protected internal OleDbSelectColumnComponent(Column column, OleDbSelectTable table, ISqlContainer container)
				: base(column, table, container)
			{
			}

			/// <summary>
			/// Both branches return true, so a column never reports itself incomplete. When
			/// changed, the SQL is registered with the container if there is one, and Changed is
			/// cleared so the next build does not register it again. With no container, the change
			/// is still cleared and nothing is registered.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool complete = false;

				if (this.Changed)
				{
					ISqlContainer container = this.GetSqlContainer();

					if (container != null)
					{
						container.RegisterSql(this, this.SqlBuilder);
					}

					complete = true;

					this.Changed = false;
				}
				else
				{
					complete = true;
				}

				return complete;
			}
		}

		#endregion
	}
}
