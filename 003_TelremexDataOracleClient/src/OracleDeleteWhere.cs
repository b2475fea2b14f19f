/*
 * Builds the WHERE clause of an Oracle DELETE statement through a chainable interface: each method
 * adds a bracket, a logic operator or a condition and returns the same OracleDeleteWhere.
 * Condition methods come in three forms: by OracleType, by Column (its DbType is used and the
 * column itself becomes the left operand), and by System.Data.DbType (mapped to a default
 * OracleType through OracleTypeMapper). The Column and DbType forms funnel into the OracleType
 * form. Nested condition classes turn each operand into an SQL component: a Column is looked up in
 * the delete table, an OracleSelectFrom is added to the container as a subquery, and any other
 * value becomes a typed value component.
 */
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using Telremex.Data.Common;
using Telremex.Reflection;
using System.ComponentModel;

namespace Telremex.Data.OracleClient
{
	public sealed class OracleDeleteWhere : Where
	{
		/// <summary>
		/// The delete target, passed to every condition this clause creates so that Column operands
		/// can be resolved against its column set.
		/// </summary>
		private OracleDeleteTable table = null;

		/// <summary>
		/// The container is passed to the base Where; each condition created later is given this
		/// clause as its own container.
		/// </summary>
		public OracleDeleteWhere(OracleDeleteTable table, ISqlContainer container) : base(container)
		{
			this.table = table;
		}

        #region Basic

        #region Bracket

		/// <summary>
		/// The bracket and logic-operator wrappers only call the base implementation and return
		/// this, so they can sit in a chain between conditions.
		/// </summary>
		public OracleDeleteWhere OpenCurveBracket()
		{
			base.OpenCurveBracket();
			return this;
		}

		public OracleDeleteWhere CloseCurveBracket()
		{
			base.CloseCurveBracket();
			return this;
		}

		#endregion

		#region Logic Operator

		public OracleDeleteWhere And()
		{
			base.And();
			return this;
		}

		public OracleDeleteWhere Or()
		{
			base.Or();
			return this;
		}
		
		#endregion
		
		#region Between

		/// <summary>
		/// Builds a BETWEEN condition with this clause as its container; the condition object is
		/// not kept here, so use the out overload when the caller needs it afterwards.
		/// </summary>
		public OracleDeleteWhere Between(OracleType oracleType, object leftValue,
			object minValue, object maxValue)
		{
			BetweenCondition between = new BetweenCondition(this.table, this);
			// OracleType is set before the operands; the nested condition's component builder
			// overwrites it whenever it builds a component from an operand.
			between.OracleType = oracleType;
			between.LeftOperand = leftValue;
			between.MinValue = minValue;
			between.MaxValue = maxValue;
			return this;
		}
		
		/// <summary>
		/// Same as the previous overload, but hands the new condition back through cond.
		/// </summary>
		public OracleDeleteWhere Between(OracleType oracleType, object leftValue,
			object minValue, object maxValue, out BetweenCondition cond)
		{
			cond = new BetweenCondition(this.table, this);
			cond.OracleType = oracleType;
			cond.LeftOperand = leftValue;
			cond.MinValue = minValue;
			cond.MaxValue = maxValue;
			return this;
		}

		/// <summary>
		/// The column is passed both as the DbType source and as the left operand, so the call goes
		/// Between(Column) to Between(DbType) to Between(OracleType).
		/// </summary>
		public OracleDeleteWhere Between(Column column, object minValue, object maxValue)
		{
			return Between(column.DbType, column, minValue, maxValue);
		}
		
		public OracleDeleteWhere Between(Column column, object minValue, object maxValue,
			out BetweenCondition cond)
		{
			return Between(column.DbType, column, minValue, maxValue, out cond);
		}
		
		/// <summary>
		/// Hidden from ordinary IntelliSense listings; converts the DbType to its default
		/// OracleType and delegates to the OracleType overload.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere Between(System.Data.DbType dbType, object leftValue
			, object minValue, object maxValue)
		{
			return Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, minValue, maxValue);
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere Between(System.Data.DbType dbType, object leftValue,
			object minValue, object maxValue, out BetweenCondition cond)
		{
			return Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, minValue, maxValue, out cond);
		}
		
		#endregion
		
		#region Compare

		/// <summary>
		/// Builds a comparison with the given operator; as with Between, the condition is not
		/// returned unless the out overload is used.
		/// </summary>
		public OracleDeleteWhere Compare(OracleType oracleType, object leftValue,
			CompareOperator op, object rightValue)
		{
			ComparisonCondition cond = new ComparisonCondition(op, this.table, this);
			cond.OracleType = oracleType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;
			return this;
		}
		
		public OracleDeleteWhere Compare(OracleType oracleType, object leftValue,
			CompareOperator op, object rightValue, out ComparisonCondition cond)
		{
			cond = new ComparisonCondition(op, this.table, this);
			cond.OracleType = oracleType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;
			return this;
		}

		/// <summary>
		/// Routes through the DbType overload with the column as left operand, so the left side is
		/// resolved against the delete table's columns.
		/// </summary>
		public OracleDeleteWhere Compare(Column column, CompareOperator op, object value)
		{
			return Compare(column.DbType, column, op, value);
		}
		
		public OracleDeleteWhere Compare(Column column, CompareOperator op, object value,
			out ComparisonCondition cond)
		{
			return Compare(column.DbType, column, op, value, out cond);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere Compare(System.Data.DbType dbType, object leftValue,
			CompareOperator op, object rightValue)
		{
			return Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, op, rightValue);
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere Compare(System.Data.DbType dbType, object leftValue,
			CompareOperator op, object rightValue, out ComparisonCondition cond)
		{
			return Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, op, rightValue, out cond);
		}

		#endregion

		#region In

		/// <summary>
		/// Builds an IN condition whose right-hand list holds every element of rightValues, in
		/// order; an empty params array gives an empty list.
		/// </summary>
		public OracleDeleteWhere In(OracleType oracleType, object leftValue,
			params object[] rightValues)
		{
			InCondition cond = new InCondition(this.table, this);
			cond.OracleType = oracleType;
			cond.LeftOperand = leftValue;
			cond.RightOperands.AddRange(rightValues);
			return this;
		}
		
		/// <summary>
		/// cond comes first here because a params array must be the last parameter, so the out
		/// variable cannot follow rightValues.
		/// </summary>
		public OracleDeleteWhere In(out InCondition cond,
			OracleType oracleType, object leftValue, params object[] rightValues)
		{
			cond = new InCondition(this.table, this);
			cond.OracleType = oracleType;
			cond.LeftOperand = leftValue;
			cond.RightOperands.AddRange(rightValues);
			return this;
		}

		/// <summary>
		/// rightValues is passed on as the same array, so the params expansion happens only once,
		/// at the caller.
		/// </summary>
		public OracleDeleteWhere In(Column column, params object[] rightValues)
		{
			return In(column.DbType, column, rightValues);
		}
		
		public OracleDeleteWhere In(out InCondition cond, Column column,
			params object[] rightValues)
		{
			return In(out cond, column.DbType, column, rightValues);
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere In(System.Data.DbType dbType, object leftValue,
			params object[] rightValues)
		{
			return In(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, rightValues);
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere In(out InCondition cond, System.Data.DbType dbType,
			object leftValue, params object[] rightValues)
		{
			return In(out cond, OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, rightValues);
		}
		
		#endregion

		#region Like

		/// <summary>
		/// Builds a LIKE condition; the pattern is passed as given and no wildcard characters are
		/// added here.
		/// </summary>
		public OracleDeleteWhere Like(OracleType oracleType, object leftValue,
			object rightValue)
		{
			LikeCondition cond = new LikeCondition(this.table, this);
			cond.OracleType = oracleType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;
			return this;
		}
		
		public OracleDeleteWhere Like(OracleType oracleType, object leftValue,
			object rightValue, out LikeCondition cond)
		{
			cond = new LikeCondition(this.table, this);
			cond.OracleType = oracleType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;
			return this;
		}

		public OracleDeleteWhere Like(Column column, object value)
		{
			return Like(column.DbType, column, value);
		}
		
		public OracleDeleteWhere Like(Column column, object value, out LikeCondition cond)
		{
			return Like(column.DbType, column, value, out cond);
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere Like(System.Data.DbType dbType, object leftValue,
			object rightValue)
		{
			return Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, rightValue);
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OracleDeleteWhere Like(System.Data.DbType dbType, object leftValue,
			object rightValue, out LikeCondition cond)
		{
			return Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, rightValue, out cond);
		}
		
		#endregion
		
		#endregion
		
		/// <summary>
		/// Makes the base Where produce Oracle-specific objects through the shared
		/// OracleDataFactory.
		/// </summary>
		protected override DataFactory GetDataFactory()
		{
			return OracleDataFactory.Instance;
		}

		/// <summary>
		/// The CreateXxx overrides give the base class typed condition objects: each routes through
		/// the matching out overload and returns the condition it produced.
		/// </summary>
		protected override Telremex.Data.Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
		{
			return CreateBetween(column.DbType, column, minValue, maxValue);
		}
		
		protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType,
			object leftValue, object minValue, object maxValue)
		{
			// Initialized only because C# needs the variable declared before the out call; Between
			// always assigns it.
			BetweenCondition between = null;
			this.Between(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, minValue, maxValue, out between);
			return between;
		}

		protected override Telremex.Data.Common.ComparisonCondition CreateCompare(Column column,
			CompareOperator op, object value)
		{
			return CreateCompare(column.DbType, column, op, value);
		}
		
		protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType,
			object leftValue, CompareOperator op, object rightValue)
		{
			ComparisonCondition compare = null;
			this.Compare(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, op, rightValue, out compare);
			return compare;
		}

		/// <summary>
		/// Like the public In overloads, the Column form uses the column's DbType and passes the
		/// column as left operand.
		/// </summary>
		protected override Telremex.Data.Common.InCondition CreateIn(Column column, params object[] rightValues)
		{
			return CreateIn(column.DbType, column, rightValues);
		}
		
		protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType,
			object leftValue, params object[] rightValues)
		{
			InCondition cond = null;
			this.In(out cond, OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, rightValues);
			return cond;
		}
		
		protected override Telremex.Data.Common.LikeCondition CreateLike(Column column, object value)
		{
			return CreateLike(column.DbType, column, value);
		}

		protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType,
			object leftValue, object rightValue)
		{
			LikeCondition like = null;
			this.Like(OracleTypeMapper.Instance.GetDefaultOracleType(dbType),
				leftValue, rightValue, out like);
			return like;
		}

        /// <summary>
        /// Wraps an OracleDeleteColumn taken from the delete table, so a column inside a condition
        /// refers to the table's own column object; private because only the nested condition
        /// classes create it.
        /// </summary>
        private sealed class WhereColumn : OracleDeleteColumn
        {
            protected internal WhereColumn(OracleDeleteColumn column, ISqlContainer container) : base(column, container) {}
            protected internal WhereColumn(Column column, OracleDeleteTable table, ISqlContainer container) : base(column, table, container) {}
        }

        #region BetweenCondition

        /// <summary>
        /// Oracle BETWEEN condition that keeps the delete table for resolving Column operands and
        /// exposes the OracleType chosen for its values.
        /// </summary>
        public sealed class BetweenCondition : Telremex.Data.Common.BetweenCondition
		{
			private OracleDeleteTable table = null;
			private OracleType _oracleType;
			
			/// <summary>
			/// Overwritten each time an operand is turned into a component, so after the left, min
			/// and max operands are built it holds the type chosen for whichever was built last.
			/// </summary>
			public OracleType OracleType
			{
				get { return _oracleType; }
				set { _oracleType = value; }
			}

			public BetweenCondition(OracleDeleteTable table, ISqlContainer container) : base(container)
			{
				this.table = table;
			}

			protected override DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			/// <summary>
			/// The left, min and max operands are all built the same way, by the private helper
			/// below, which takes its parameters in the reverse order.
			/// </summary>
			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return CreateRightComponent(value, container);
			}

			protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
			{
				return CreateRightComponent(value, container);
			}

			protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
			{
                return CreateRightComponent(value, container);
			}

            /// <summary>
            /// Chooses the component by operand kind: Column, OracleSelectFrom subquery, non-null
            /// value, or null, and sets OracleType to match the choice.
            /// </summary>
            private ISqlComponent CreateRightComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
					OracleDeleteColumn searchColumn = null;
					// Any failure of the column lookup, or a null result, is turned into the
					// single ArgumentException below, so the caller gets that exception rather
					// than the indexer's own.
					try
					{
						searchColumn = this.table.Columns[column];
						if (searchColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						throw new ArgumentException("尝试搜索的字段在表“{0}”中并不存在");
					}
                    // The wrapper takes the table's column found above, not the caller's Column
                    // instance.
                    component = new WhereColumn(searchColumn,
                        container);
                    // For example, a Column of DbType String sets OracleType to whatever
                    // OracleTypeMapper gives as the default for String.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    // A subquery becomes a child of the container so that it is emitted inside
                    // this condition; its type is fixed to VarChar.
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    // The type is taken from the value's runtime type, so an int operand gets the
                    // mapper's default OracleType for Int32.
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(
                        value.GetType());
					component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                else
                {
					// A null operand cannot supply a runtime type, so VarChar is used and the
					// value component is built with null.
					this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                return component;
            }
		}
		
		#endregion

		#region ComparisonCondition

		/// <summary>
		/// Oracle comparison condition; it resolves operands exactly as BetweenCondition does, with
		/// a left and a right operand.
		/// </summary>
		public sealed class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
		{
			private OracleDeleteTable table = null;
			private OracleType _oracleType;
			
			public OracleType OracleType
			{
				get { return _oracleType; }
				set { _oracleType = value; }
			}

			/// <summary>
			/// The two-argument constructor uses CompareOperator.And as the operator; the Compare
			/// methods of the outer class always use the other constructor with an explicit
			/// operator.
			/// </summary>
			public ComparisonCondition(OracleDeleteTable table, ISqlContainer container)
				: base(CompareOperator.And, container)
			{
				this.table = table;
			}
			
			public ComparisonCondition(CompareOperator op, OracleDeleteTable table, ISqlContainer container)
				: base(op, container)
			{
				this.table = table;
			}

			protected override DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return CreateRightComponent(value, container);
			}

			/// <summary>
			/// The protected override and the private helper share a name but differ in parameter
			/// order, so this call binds to the private (object, ISqlContainer) overload and does
			/// not call itself.
			/// </summary>
			protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
			{
                return CreateRightComponent(value, container);
			}

            /// <summary>
            /// Same branching as BetweenCondition's helper: Column lookup in the delete table,
            /// subquery added to the container, runtime-typed value, or VarChar for null.
            /// </summary>
            private ISqlComponent CreateRightComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
					OracleDeleteColumn searchColumn = null;
					try
					{
						// The indexer is keyed by the Column itself; a null result or any thrown
						// exception both end in the ArgumentException.
						searchColumn = this.table.Columns[column];
						if (searchColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						throw new ArgumentException("尝试搜索的字段在表“{0}”中并不存在");
					}
                    component = new WhereColumn(searchColumn,
                        container);
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    // The subquery object is used directly as the component and also added to the
                    // container, so this condition holds it as a child.
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(
                        value.GetType());
					component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                else
                {
					this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                return component;
            }
		}
		
		#endregion

		#region LikeCondition

		/// <summary>
		/// Oracle LIKE condition; both the column side and the pattern side go through the same
		/// component builder as the other conditions.
		/// </summary>
		public sealed class LikeCondition : Telremex.Data.Common.LikeCondition
		{
			private OracleDeleteTable table = null;
			private OracleType _oracleType;
			
			public OracleType OracleType
			{
				get { return _oracleType; }
				set { _oracleType = value; }
			}

			public LikeCondition(OracleDeleteTable table, ISqlContainer container) : base(container)
			{
				this.table = table;
			}

			protected override DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return CreateRightComponent(value, container);
			}

			protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
			{
                return CreateRightComponent(value, container);
			}

            /// <summary>
            /// A string pattern such as "A%" takes the non-null branch and gets the default
            /// OracleType for System.String from the mapper.
            /// </summary>
            private ISqlComponent CreateRightComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
					OracleDeleteColumn searchColumn = null;
					try
					{
						searchColumn = this.table.Columns[column];
						if (searchColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						throw new ArgumentException("尝试搜索的字段在表“{0}”中并不存在");
					}
                    component = new WhereColumn(searchColumn,
                        container);
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(
                        value.GetType());
					component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                else
                {
					this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                return component;
            }
		}
		
		#endregion

		#region InCondition

		/// <summary>
		/// Oracle IN condition; the right side is a list of operands, and each one is presumably
		/// built through CreateRightComponent as the base requests it.
		/// </summary>
		public sealed class InCondition : Telremex.Data.Common.InCondition
		{
			private OracleDeleteTable table = null;
			private OracleType _oracleType;

			/// <summary>
			/// Since every right operand passes through the helper, OracleType ends up as the type
			/// chosen for the last operand built; a list mixing types leaves only that last type
			/// here.
			/// </summary>
			public OracleType OracleType
			{
				get { return _oracleType; }
				set { _oracleType = value; }
			}

			public InCondition(OracleDeleteTable table, ISqlContainer container) : base(container)
			{
				this.table = table;
			}

			protected override DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return CreateRightComponent(value, container);
			}

			protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
			{
                return CreateRightComponent(value, container);
			}

            /// <summary>
            /// Builds one operand of the IN list, or the left operand; a Column must exist in the
            /// delete table, a subquery is added to the container, and null becomes a VarChar
            /// value.
            /// </summary>
            private ISqlComponent CreateRightComponent(object value, ISqlContainer container)
            {
                ISqlComponent component = null;
                if (value is Column)
                {
                    Column column = value as Column;
					OracleDeleteColumn searchColumn = null;
					try
					{
						// Lookup against the delete table given to the constructor; columns of any
						// other table fail here and raise the ArgumentException.
						searchColumn = this.table.Columns[column];
						if (searchColumn == null)
						{
							throw new Exception();
						}
					}
					catch
					{
						throw new ArgumentException("尝试搜索的字段在表“{0}”中并不存在");
					}
                    component = new WhereColumn(searchColumn,
                        container);
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(column.DbType);
                }
                else if (value is OracleSelectFrom)
                {
                    component = value as OracleSelectFrom;
                    container.Add(component);
                    this.OracleType = OracleType.VarChar;
                }
                else if (value != null)
                {
                    this.OracleType = OracleTypeMapper.Instance.GetDefaultOracleType(
                        value.GetType());
					component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                else
                {
					this.OracleType = OracleType.VarChar;
                    component = new OracleValueComponent(this.OracleType,
                        value, container);
                }
                return component;
            }
		}
		
		#endregion
	}
}
