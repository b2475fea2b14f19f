/*
 * Builds Oracle-specific SQL WHERE clauses through a chained call style. Calls on OracleWhere hand
 * the real work to the ComplexCondition object that the base Where holds. Overloads that take a
 * Column or a generic DbType turn it into an OracleDbType with OracleTypeMapper and then end at
 * the virtual OracleDbType overloads, which record the condition and return this. The nested
 * condition classes each keep an OracleDbType and rebuild an operand's component when that operand
 * is set, removing the old one first. Concrete subclasses supply CreateExpressionComponent, and
 * every class here returns OracleDataFactory.Instance as its factory.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;

using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;

using Oracle.DataAccess.Client;

namespace Telremex.Data.OracleClient.Conditions
{
	#region WHERE

	/// <summary>
	/// The WHERE clause in SQL.
	/// </summary>
	public abstract class OracleWhere : Where
	{
		/// <summary>
		/// Reads the base field complexCondition through an `as` cast, so it is null unless the
		/// base stored an instance of the nested ComplexCondition type; every condition method
		/// below calls through it without a null check.
		/// </summary>
		protected new ComplexCondition ComplexConditionComponent
		{
			get { return this.complexCondition as ComplexCondition; }
		}

		public OracleWhere( ISqlContainer container )
			: base( container ) {}

		/// <summary>
		/// Hides the base method with `new` so that chained calls keep the OracleWhere type; the
		/// `as` cast yields null if the base returns an object of another type.
		/// </summary>
		public new OracleWhere OpenCurveBracket()
		{
			return base.OpenCurveBracket() as OracleWhere;
		}

		public new OracleWhere CloseCurveBracket()
		{
			return base.CloseCurveBracket() as OracleWhere;
		}

		public new OracleWhere And()
		{
			return base.And() as OracleWhere;
		}

		public new OracleWhere Or()
		{
			return base.Or() as OracleWhere;
		}

		/// <summary>
		/// The OracleDbType overloads are the point where all the Column and DbType overloads of
		/// the same name end; each records the condition on the complex component and returns this
		/// so calls can be chained.
		/// </summary>
		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere Between( OracleDbType oracleDbType, object leftValue, object minValue, object maxValue )
		{
			ComplexConditionComponent.Between( oracleDbType, leftValue, minValue, maxValue );
			return this;
		}

		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere Between( OracleDbType oracleDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond )
		{
			ComplexConditionComponent.Between( oracleDbType, leftValue, minValue, maxValue, out cond );
			return this;
		}

		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere Compare( OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue )
		{
			ComplexConditionComponent.Compare( oracleDbType, leftValue, op, rightValue );
			return this;
		}

		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere Compare( OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond )
		{
			ComplexConditionComponent.Compare( oracleDbType, leftValue, op, rightValue, out cond );
			return this;
		}

		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere In( OracleDbType oracleDbType, object leftValue, params object[] rightValues )
		{
			ComplexConditionComponent.In( oracleDbType, leftValue, rightValues );
			return this;
		}

		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere In( out InCondition cond, OracleDbType oracleDbType, object leftValue, params object[] rightValues )
		{
			ComplexConditionComponent.In( out cond, oracleDbType, leftValue, rightValues );
			return this;
		}

		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere Like( OracleDbType oracleDbType, object leftValue, object rightValue )
		{
			ComplexConditionComponent.Like( oracleDbType, leftValue, rightValue );
			return this;
		}

		[ EditorBrowsable( EditorBrowsableState.Advanced ) ]
		public virtual OracleWhere Like( OracleDbType oracleDbType, object leftValue, object rightValue, out LikeCondition cond )
		{
			ComplexConditionComponent.Like( oracleDbType, leftValue, rightValue, out cond );
			return this;
		}

		/// <summary>
		/// Passes the column itself as the left operand and its DbType as the type. Because the
		/// DbType is not yet an Oracle type, the call lands on the DbType overload, which maps it
		/// before reaching the virtual one.
		/// </summary>
		public OracleWhere Between( Column column, object minValue, object maxValue )
		{
			return Between( column.DbType, column, minValue, maxValue );
		}

		/// <summary>
		/// The out parameter is the common BetweenCondition type, and an out argument must match
		/// its parameter type exactly, so this call can only bind to the DbType overload that
		/// declares the same out type.
		/// </summary>
		public OracleWhere Between( Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond )
		{
			return Between( column.DbType, column, minValue, maxValue, out cond );
		}

		/// <summary>
		/// Hidden from code completion; it maps the generic DbType to its default OracleDbType
		/// through the shared mapper singleton and forwards the call.
		/// </summary>
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere Between( DbType dbType, object leftValue, object minValue, object maxValue )
		{
			return Between( OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, minValue, maxValue );
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere Between( DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond )
		{
			// The virtual overload's out parameter is the nested Oracle BetweenCondition, so a
			// local of that exact type receives it and is then assigned, as its base type, to the
			// caller's out parameter.
			BetweenCondition tmpCond = null;

			OracleWhere ret = Between( OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, minValue, maxValue, out tmpCond );
			cond = tmpCond;
			return ret;
		}

		public OracleWhere Compare( Column column, ComparisonOperator op, object value )
		{
			return Compare( column.DbType, column, op, value );
		}

		public OracleWhere Compare( Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond )
		{
			return Compare( column.DbType, column, op, value, out cond );
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere Compare( DbType dbType, object leftValue, ComparisonOperator op, object rightValue )
		{
			return Compare( OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, op, rightValue );
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere Compare( DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond )
		{
			// Same conversion as in the Between overload: an exact-type local receives the Oracle
			// condition, which is then widened to the common type.
			ComparisonCondition tmpCond = null;

			OracleWhere ret = Compare( OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, op, rightValue, out tmpCond );
			cond = tmpCond;
			return ret;
		}

		public OracleWhere In( Column column, params object[] rightValues )
		{
			return In( column.DbType, column, rightValues );
		}

		public OracleWhere In( out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues )
		{
			return In( out cond, column.DbType, column, rightValues );
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere In( DbType dbType, object leftValue, params object[] rightValues )
		{
			return In( OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, rightValues );
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere In( out Telremex.Data.Common.InCondition cond, DbType dbType, object leftValue, params object[] rightValues )
		{
			// Here the out parameter comes first because params must be the last parameter; the
			// local again bridges the Oracle and common condition types.
			InCondition tmpCond = null;

			OracleWhere ret = In( out tmpCond, OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, rightValues );
			cond = tmpCond;
			return ret;
		}

		public OracleWhere Like( Column column, object value )
		{
			return Like( column.DbType, column, value );
		}

		public OracleWhere Like( Column column, object value, out Telremex.Data.Common.LikeCondition cond )
		{
			return Like( column.DbType, column, value, out cond );
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere Like( DbType dbType, object leftValue, object rightValue )
		{
			return Like( OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, rightValue );
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public OracleWhere Like( DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond )
		{
			LikeCondition tmpCond = null;

			OracleWhere ret = Like( OracleTypeMapper.Instance.GetDefaultOracleDbType( dbType ), leftValue, rightValue, out tmpCond );
			cond = tmpCond;
			return ret;
		}

		/// <summary>
		/// Supplies the Oracle factory to the base class, so parts the base creates are
		/// Oracle-specific.
		/// </summary>
		protected override Telremex.Data.Common.DataFactory GetDataFactory()
		{
			return OracleDataFactory.Instance;
		}

		#region BetweenCondition Class

		/// <summary>
		/// BETWEEN condition in SQL.
		/// </summary>
		public abstract class BetweenCondition : Telremex.Data.Common.BetweenCondition
		{
			/// <summary>
			/// Settable only from derived classes or from this assembly (protected internal), so
			/// callers outside can only read the Oracle type.
			/// </summary>
			private OracleDbType m_OracleDbType;

			[ EditorBrowsable( EditorBrowsableState.Never ) ]
			public OracleDbType OracleDbType
			{
				get { return m_OracleDbType; }
				protected internal set { m_OracleDbType = value; }
			}

			protected BetweenCondition( ISqlContainer container )
				: base( container ) {}

			/// <summary>
			/// The operand components: the left operand is placed first, the minimum and maximum
			/// after BETWEEN and AND.
			/// </summary>
			protected ISqlComponent LeftComponent
			{
				get { return this.leftComponent; }
				set { this.leftComponent = value; }
			}

			protected ISqlComponent MinComponent
			{
				get { return this.minComponent; }
				set { this.minComponent = value; }
			}

			protected ISqlComponent MaxComponent
			{
				get { return this.maxComponent; }
				set { this.maxComponent = value; }
			}

			/// <summary>
			/// Inserts at the front so the left operand comes before BETWEEN and the bounds in the
			/// output.
			/// </summary>
			protected void AddLeftComponent( ISqlComponent component )
			{
				this.InsertFirst( component );
			}

			/// <summary>
			/// Appends whatever minComponent holds at the time of the call and then lets the base
			/// arrange it, so SetMinValue should run first to build it.
			/// </summary>
			protected void AddMinComponent()
			{
				this.InsertLast( this.minComponent );
				this.ArrangeMinComponent();
			}

			protected void AddMaxComponent()
			{
				this.InsertLast( this.maxComponent );
				this.ArrangeMaxComponent();
			}

			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			/// <summary>
			/// The `!=` test compares references, so two separately boxed equal values, such as 5
			/// and 5, count as different and the component is rebuilt. A null value throws only
			/// when it differs from the stored operand.
			/// </summary>
			protected override void SetLeftOperand( object value )
			{
				if ( leftOperand != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

					leftOperand = value;

					// The old component is taken out of the container before its replacement is
					// built, so a rebuild does not leave two left operands behind.
					if ( leftComponent != null )
						RemoveComponent( leftComponent );

					// Nothing in this method inserts the new component; AddLeftComponent places
					// it.
					leftComponent = CreateLeftComponent( value );
				}
			}

			protected override void SetMinValue( object value )
			{
				if ( minValue != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

					minValue = value;

					if ( minComponent != null )
						RemoveComponent( minComponent );

					minComponent = CreateMinComponent( value );
				}
			}

			protected override void SetMaxValue( object value )
			{
				if ( maxValue != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

					maxValue = value;

					if ( maxComponent != null )
						RemoveComponent( maxComponent );

					maxComponent = CreateMaxComponent( value );
				}
			}

			/// <summary>
			/// Left operand, minimum and maximum are all built through this one factory method, so
			/// a subclass decides in one place how any operand becomes SQL.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent( object value );

			protected override ISqlComponent CreateLeftComponent( object value )
			{
				return CreateExpressionComponent( value );
			}

			protected override ISqlComponent CreateMinComponent( object value )
			{
				return CreateExpressionComponent( value );
			}

			protected override ISqlComponent CreateMaxComponent( object value )
			{
				return CreateExpressionComponent( value );
			}
		}

		#endregion

		#region LikeCondition Class

		/// <summary>
		/// LIKE condition in SQL.
		/// </summary>
		public abstract class LikeCondition : Telremex.Data.Common.LikeCondition
		{
			private OracleDbType m_OracleDbType;

			[ EditorBrowsable( EditorBrowsableState.Never ) ]
			public OracleDbType OracleDbType
			{
				get { return m_OracleDbType; }
				protected internal set { m_OracleDbType = value; }
			}

			protected LikeCondition( ISqlContainer container )
				: base( container ) { }

			/// <summary>
			/// The operand components: the left operand is placed first, the pattern after LIKE.
			/// </summary>
			protected ISqlComponent LeftComponent
			{
				get { return this.leftComponent; }
				set { this.leftComponent = value; }
			}

			protected ISqlComponent RightComponent
			{
				get { return this.rightComponent; }
				set { this.rightComponent = value; }
			}

			/// <summary>
			/// Places the left operand first, before LIKE and the pattern.
			/// </summary>
			protected void AddLeftComponent( ISqlComponent component )
			{
				this.InsertFirst( component );
			}

			/// <summary>
			/// Appends the current rightComponent and lets the base arrange it; SetRightOperand
			/// must have built the component before this call.
			/// </summary>
			protected void AddRightComponent()
			{
				this.InsertLast( this.rightComponent );
				this.ArrangeRightComponent();
			}

			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			/// <summary>
			/// Same replace-on-change rule as BetweenCondition: a reference comparison, a null
			/// check only on change, and removal of the old component before its replacement is
			/// created.
			/// </summary>
			protected override void SetLeftOperand( object value )
			{
				if ( leftValue != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

					leftValue = value;

					if ( leftComponent != null )
						RemoveComponent( leftComponent );

					leftComponent = CreateLeftComponent( value );
				}
			}

			protected override void SetRightOperand( object value )
			{
				if ( rightValue != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

                    rightValue = value;

					if ( rightComponent != null )
						RemoveComponent( rightComponent );

					rightComponent = CreateRightComponent( value );
				}
			}

			/// <summary>
			/// Both the tested value and the pattern go through this method, so they are built the
			/// same way.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent( object value );

			protected override ISqlComponent CreateLeftComponent( object value )
			{
				return CreateExpressionComponent( value );
			}

			protected override ISqlComponent CreateRightComponent( object value )
			{
				return CreateExpressionComponent( value );
			}
		}

		#endregion

		#region ComplexCondition Class

		/// <summary>
		/// Abstract complex conditions.
		/// </summary>
		protected abstract class ComplexCondition : Telremex.Data.Common.ComplexCondition
		{
			/// <summary>
			/// The nested complex condition that OracleWhere forwards its condition calls to;
			/// concrete subclasses implement the abstract methods below.
			/// </summary>
			protected ComplexCondition( ISqlContainer container )
				: base( container ) { }

			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			/// <summary>
			/// These abstract `new` members hide the base versions with signatures that take an
			/// OracleDbType and produce the nested Oracle condition types, which the OracleWhere
			/// forwarding methods depend on.
			/// </summary>
			public abstract new ComplexCondition Between( OracleDbType oracleDbType, object leftValue, object minValue, object maxValue );
			public abstract new ComplexCondition Between( OracleDbType oracleDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond );
			public abstract new ComplexCondition Compare( OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue );
			public abstract new ComplexCondition Compare( OracleDbType oracleDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond );
			public abstract new ComplexCondition In( OracleDbType oracleDbType, object leftValue, params object[] rightValues );
			public abstract new ComplexCondition In( out InCondition cond, OracleDbType oracleDbType, object leftValue, params object[] rightValues );
			public abstract new ComplexCondition Like( OracleDbType oracleDbType, object leftValue, object rightValue );
			public abstract new ComplexCondition Like( OracleDbType oracleDbType, object leftValue, object rightValue, out LikeCondition cond );
		}

		#endregion

		#region INCondition

		/// <summary>
		/// IN condition in SQL.
		/// </summary>
		public abstract class InCondition : Telremex.Data.Common.InCondition
		{
			private OracleDbType m_OracleDbType;

			[ EditorBrowsable( EditorBrowsableState.Never ) ]
			public OracleDbType OracleDbType
			{
				get { return m_OracleDbType; }
				protected internal set { m_OracleDbType = value; }
			}

			protected InCondition( ISqlContainer container )
				: base( container ) {}

			/// <summary>
			/// The left operand component, placed before IN and the value list.
			/// </summary>
			protected ISqlComponent LeftComponent
			{
				get { return this.leftComponent; }
				set { this.leftComponent = value; }
			}

			/// <summary>
			/// Puts the left operand ahead of IN and the value list.
			/// </summary>
			protected void AddLeftComponent( ISqlComponent component )
			{
				this.InsertFirst( component );
			}

			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			/// <summary>
			/// Rebuilds the left component only when the value's reference changes; a null
			/// replacement throws.
			/// </summary>
			protected override void SetLeftOperand( object value )
			{
				if ( leftValue != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

					leftValue = value;

					if ( leftComponent != null )
						RemoveComponent( leftComponent );

					leftComponent = CreateLeftComponent( value );
				}
			}

			/// <summary>
			/// Unlike the other condition classes, this factory takes a container, so each value
			/// can be built for the container it will belong to.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent( ISqlContainer container, object value );

			protected override ISqlComponent CreateLeftComponent( object value )
			{
				// The left operand is built with this condition as its container.
				return CreateExpressionComponent( this, value );
			}

			/// <summary>
			/// The right values are built in whatever container the base class passes in, which
			/// need not be this condition.
			/// </summary>
			protected override ISqlComponent CreateRightComponent( ISqlContainer container, object value )
			{
				return CreateExpressionComponent( container, value );
			}
		}

		#endregion

		#region ComparisonCondition Class

		/// <summary>
		/// Compare condition in SQL.
		/// </summary>
		public abstract class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
		{
			private OracleDbType m_OracleDbType;

			[ EditorBrowsable( EditorBrowsableState.Never ) ]
			public OracleDbType OracleDbType
			{
				get { return m_OracleDbType; }
				protected internal set { m_OracleDbType = value; }
			}

			/// <summary>
			/// Without an explicit operator the comparison defaults to Equal.
			/// </summary>
			protected ComparisonCondition( ISqlContainer container )
				: this( ComparisonOperator.Equal, container ) {}

			protected ComparisonCondition( ComparisonOperator op, ISqlContainer container )
				: base( op, container ) { }

			/// <summary>
			/// The operand components: the left operand is placed first, the right one after the
			/// operator.
			/// </summary>
			protected ISqlComponent LeftComponent
			{
				get { return this.leftOperandComponent; }
				set { this.leftOperandComponent = value; }
			}

			protected ISqlComponent RightComponent
			{
				get { return this.rightOperandComponent; }
				set { this.rightOperandComponent = value; }
			}

			protected void AddLeftComponent( ISqlComponent component )
			{
				this.InsertFirst( component );
			}

			/// <summary>
			/// Appends the right operand component with no arrange step, unlike the Between and
			/// Like classes; it must already be built by SetRightOperand.
			/// </summary>
			protected void AddRightComponent()
			{
				this.InsertLast( this.rightOperandComponent );
			}

			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return OracleDataFactory.Instance;
			}

			/// <summary>
			/// Same replace-on-change rule as the other classes: reference comparison, a null check
			/// only on change, and removal of the old component before its replacement is created.
			/// </summary>
			protected override void SetLeftOperand( object value )
			{
				if ( leftOperand != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

					leftOperand = value;

					if ( leftOperandComponent != null )
						RemoveComponent( leftOperandComponent );

					leftOperandComponent = CreateLeftComponent( value );
				}
			}

			protected override void SetRightOperand( object value )
			{
				if ( rightOperand != value )
				{
					if ( value == null )
						ExceptionHelper.ThrowArgumentNull( "value" );

					rightOperand = value;

					if ( rightOperandComponent != null )
						RemoveComponent( rightOperandComponent );

					rightOperandComponent = CreateRightComponent( value );
				}
			}

			/// <summary>
			/// Both sides of the comparison are built through this one method, so a subclass
			/// controls how any operand becomes SQL.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent( object value );

			protected override ISqlComponent CreateLeftComponent( object value )
			{
				return CreateExpressionComponent( value );
			}

			protected override ISqlComponent CreateRightComponent( object value )
			{
				return CreateExpressionComponent( value );
			}
		}

		#endregion
	}

	#endregion
}
