using System;
using System.Data;
using System.ComponentModel;

namespace Telremex.Data.SqlClient.Conditions
{
	/// <summary>
	/// Where clause object of the SqlClient provider.
	/// It adds some SqlClient specific convenience extensions.
	/// </summary>
	public abstract class SqlWhere : Telremex.Data.Common.Where
	{
		/// <summary>
		/// Constructor that takes something that implements
		/// ISqlContainer as a parameter.
		/// </summary>
		/// <param name="container">An ISqlContainer implementation.</param>
		public SqlWhere(ISqlContainer container) : base(container) {}

		#region Public: Adding condition with a single condition

		#region Return: SqlWhere

		#region Logical connectors

		/// <summary>
		/// Added the opening curve bracket into the where clause.
		/// </summary>
		public new SqlWhere OpenCurveBracket()
		{
			// The cast yields null unless the base call returns an SqlWhere. Chained calls depend
			// on the base returning this same instance.
			return base.OpenCurveBracket() as SqlWhere;
		}

		/// <summary>
		/// Adds the closing a curve bracket into the where clause.
		/// </summary>
		public new SqlWhere CloseCurveBracket()
		{
			// As with the opening bracket, chaining needs the base call to return this instance,
			// or the result is null.
			return base.CloseCurveBracket() as SqlWhere;
		}

		/// <summary>
		/// Adds an <i>AND</i> logical operator into the where clause.
		/// </summary>
		public new SqlWhere And()
		{
			// The cast gives null if the base returns anything other than an SqlWhere. A chained
			// call would then fail on the next member access.
			return base.And() as SqlWhere;
		}

		/// <summary>
		/// Adds an <i>OR</i> logical operator into the where clause.
		/// </summary>
		public new SqlWhere Or()
		{
			// Same rule as the other connectors: the base must return this instance for the chain
			// to continue.
			return base.Or() as SqlWhere;
		}
		#endregion

		#region Condition patterns

		/// <summary>
		/// Adds a <b>BETWEEN</b> condition, using the <paramref name="sqlDbType"/>, <paramref name="leftValue"/>, <paramref name="minValue"/> and <paramref name="maxValue"/> values.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The original compared value.</param>
		/// <param name="minValue">The minimal value.</param>
		/// <param name="maxValue">The maximal value.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
		{
			// The condition goes into the last complex condition, not onto this where clause. The
			// method then returns this where clause so calls can be chained.
			this.ComplexConditionComponent.Between(sqlDbType, leftValue, minValue, maxValue);
			return this;
		}

		/// <summary>
		/// Adds a <b>BETWEEN</b> condition, using the <paramref name="sqlDbType"/>, <paramref name="leftValue"/>, <paramref name="minValue"/> and <paramref name="maxValue"/> values.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The original compared value.</param>
		/// <param name="minValue">The minimal value.</param>
		/// <param name="maxValue">The maximal value.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
		{
			this.ComplexConditionComponent.Between(sqlDbType, leftValue, minValue, maxValue, out cond);
			return this;
		}

		/// <summary>
		/// Adds a <b>relational</b> condition, with the <paramref name="leftValue"/>, <paramref name="op"/> operator and <paramref name="rightValue"/> values.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="op">The operator.</param>
		/// <param name="rightValue">The right operand.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue)
		{
			this.ComplexConditionComponent.Compare(sqlDbType, leftValue, op, rightValue);
			return this;
		}

		/// <summary>
		/// Adds a <b>relational</b> condition, with the <paramref name="leftValue"/>, <paramref name="op"/> operator and <paramref name="rightValue"/> operator.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="op">The operator.</param>
		/// <param name="rightValue">The right operand.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
		{
			this.ComplexConditionComponent.Compare(sqlDbType, leftValue, op, rightValue, out cond);
			return this;
		}

		/// <summary>
		/// Adds an <b>IN</b> condition, using the <paramref name="leftValue"/> parameters.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValues">The values to be tested.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)
		{
			this.ComplexConditionComponent.In(sqlDbType, leftValue, rightValues);
			return this;
		}

		/// <summary>
		/// Adds an <b>IN</b> condition, with <paramref name="leftValue"/> values.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValues">The values to be tested.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues)
		{
			this.ComplexConditionComponent.In(out cond, sqlDbType, leftValue, rightValues);
			return this;
		}

		/// <summary>
		/// Adds a <b>LIKE</b> condition, with the <paramref name="leftValue"/> and the <paramref name="rightValue"/>.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValue">The right operand.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue)
		{
			this.ComplexConditionComponent.Like(sqlDbType, leftValue, rightValue);
			return this;
		}

		/// <summary>
		/// Adds a <b>LIKE</b> condition, with the <paramref name="leftValue"/> and the <paramref name="rightValue"/>.
		/// </summary>
		/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValue">The right operand.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual SqlWhere Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
		{
			this.ComplexConditionComponent.Like(sqlDbType, leftValue, rightValue, out cond);
			return this;
		}
		#endregion

		#region Special conditions

		#region Parameter types: Columns

		/// <summary>
		/// Adds a <b>BETWEEN</b> condition, using <paramref name="column"/> and <paramref name="minValue"/> and <paramref name="maxValue"/> values.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="minValue">The minimal value.</param>
		/// <param name="maxValue">The maximal value.</param>
		public SqlWhere Between(Column column, object minValue, object maxValue)
		{
			// The column object itself is the left operand. Its own type information picks the
			// overload and so the SQL type of the condition.
			return this.Between(column.DbType, column, minValue, maxValue);
		}

		/// <summary>
		/// Adds a <b>BETWEEN</b> condition, using <paramref name="column"/> and <paramref name="minValue"/> and <paramref name="maxValue"/> values.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="minValue">The minimal value.</param>
		/// <param name="maxValue">The maximal value.</param>
		/// <param name="cond">The newly created condition block.</param>
		public SqlWhere Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
		{
			// The out parameter has the common BetweenCondition type, which among the overloads
			// shown only the DbType variant accepts. The column's type therefore passes through
			// the default SqlDbType mapping.
			return this.Between(column.DbType, column, minValue, maxValue, out cond);
		}

		/// <summary>
		/// Adds a <b>relational</b> condition, with the <paramref name="column"/>, <paramref name="op"/> operator and <paramref name="value"/> values.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="op">The operator.</param>
		/// <param name="value">The right operand.</param>
		public SqlWhere Compare(Column column, ComparisonOperator op, object value)
		{
			// The column serves as both the type source and the left operand. The value becomes
			// the right operand.
			return this.Compare(column.DbType, column, op, value);
		}

		/// <summary>
		/// Adds a <b>relational</b> condition, with the <paramref name="column"/>, <paramref name="op"/> operator and <paramref name="value"/> operator.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="op">The operator.</param>
		/// <param name="value">The right operand.</param>
		/// <param name="cond">The newly created condition block.</param>
		public SqlWhere Compare(Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond)
		{
			// The common-type out parameter binds this call to the DbType overload, which maps the
			// type and returns the created condition.
			return this.Compare(column.DbType, column, op, value, out cond);
		}

		/// <summary>
		/// Adds an <b>IN</b> condition, using a<paramref name="column"/> for the left operand.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="rightValues">The values to be tested.</param>
		public SqlWhere In(Column column, params object[] rightValues)
		{
			// A call with no values passes an empty array, not null. What an empty IN list yields
			// is left to the complex condition.
			return this.In(column.DbType, column, rightValues);
		}
		
		/// <summary>
		/// Adds an <b>IN</b> condition, using the a <paramref name="column"/> for the left operand.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="rightValues">The values to be tested.</param>
		/// <param name="cond">The newly created condition block.</param>
		public SqlWhere In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
		{
			// The out parameter leads because the params array must come last. The common-type out
			// binds the call to the DbType overload.
			return this.In(out cond, column.DbType, column, rightValues);
		}
		
		/// <summary>
		/// Adds a <b>LIKE</b> condition, using the <paramref name="column"/> and the <paramref name="value"/> values.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="value">The value to be tested.</param>
		public SqlWhere Like(Column column, object value)
		{
			// The column is the left operand and the value is the pattern. The column's type
			// selects the overload.
			return this.Like(column.DbType, column, value);
		}

		/// <summary>
		/// Adds a <b>LIKE</b> condition, using the <paramref name="column"/> and the string <paramref name="value"/>.
		/// </summary>
		/// <param name="column">The <paramref name="column"/> that specify the left operand.</param>
		/// <param name="cond">The newly created condition block.</param>
		/// <param name="value">the value to be tested.</param>
		public SqlWhere Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
		{
			// The common LikeCondition out type sends this call through the DbType overload and
			// its default SqlDbType mapping.
			return this.Like(column.DbType, column, value, out cond);
		}
		#endregion

		#region Parameter types: DbTypes

		/// <summary>
		/// Adds a <b>BETWEEN</b> condition, using the <paramref name="dbType"/>, <paramref name="leftValue"/>, <paramref name="minValue"/> and <paramref name="maxValue"/> values.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The original compared value.</param>
		/// <param name="minValue">The minimal value.</param>
		/// <param name="maxValue">The maximal value.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere Between(DbType dbType, object leftValue, object minValue, object maxValue)
		{
			// The DbType is mapped to the default SqlDbType and then forwarded. The mapper decides
			// which SQL Server type a generic type becomes.
			return this.Between(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
		}

		/// <summary>
		/// Adds a <b>BETWEEN</b> condition, using the <paramref name="dbType"/>, <paramref name="leftValue"/>, <paramref name="minValue"/> and <paramref name="maxValue"/> values.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The original compared value.</param>
		/// <param name="minValue">The minimal value.</param>
		/// <param name="maxValue">The maximal value.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere Between(DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
		{
			// A separate local is needed because an out argument must match the parameter type
			// exactly. The SqlWhere overload expects the nested BetweenCondition, while this
			// method exposes the common base type. The result is copied out after the call.
			BetweenCondition cond2;
			// The generic DbType is turned into its default SqlDbType before the call. A caller
			// who needs a specific SQL Server type, such as a particular string or date type,
			// should call the SqlDbType overload instead.
			SqlWhere where = this.Between(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond2);
			cond = cond2;
			return where;
		}

		/// <summary>
		/// Adds a <b>relational</b> condition, with the <paramref name="leftValue"/>, <paramref name="op"/> operator and <paramref name="rightValue"/> values.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="op">The operator.</param>
		/// <param name="rightValue">The right operand.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
		{
			// The DbType is mapped to its default SqlDbType, and the call goes through the virtual
			// SqlDbType overload, so subclass overrides still apply.
			return this.Compare(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
		}

		/// <summary>
		/// Adds a <b>relational</b> condition, with the <paramref name="leftValue"/>, <paramref name="op"/> operator and <paramref name="rightValue"/> operator.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="op">The operator.</param>
		/// <param name="rightValue">The right operand.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
		{
			// The local has the nested ComparisonCondition type so it can bind to the SqlWhere
			// overload's out parameter. It is then widened to the common type.
			ComparisonCondition cond2;
			SqlWhere where = this.Compare(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond2);
			cond = cond2;
			return where;
		}

		/// <summary>
		/// Adds an <b>IN</b> condition, using the <paramref name="leftValue"/> parameters.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValues">The values to be tested.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere In(DbType dbType, object leftValue, params object[] rightValues)
		{
			// The rightValues array is passed on as one array, not wrapped as a single element,
			// because it is already typed object[].
			return this.In(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
		}

		/// <summary>
		/// Adds an <b>IN</b> condition, with <paramref name="leftValue"/> values.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValues">The values to be tested.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere In(out Telremex.Data.Common.InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
		{
			// The out parameter comes first here because the params array must be the last
			// parameter. The local matches the nested InCondition type required by the SqlDbType
			// overload.
			InCondition cond2;
			SqlWhere where = this.In(out cond2, Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
			cond = cond2;
			return where;
		}

		/// <summary>
		/// Adds a <b>LIKE</b> condition, with the <paramref name="leftValue"/> and the <paramref name="rightValue"/>.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValue">The right operand.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere Like(DbType dbType, object leftValue, object rightValue)
		{
			// The DbType is converted to the default SqlDbType and passed to the virtual LIKE
			// overload.
			return this.Like(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
		}

		/// <summary>
		/// Adds a <b>LIKE</b> condition, with the <paramref name="leftValue"/> and the <paramref name="rightValue"/>.
		/// </summary>
		/// <param name="dbType">The DbType of the left operand.</param>
		/// <param name="leftValue">The left operand.</param>
		/// <param name="rightValue">The right operand.</param>
		/// <param name="cond">The newly created condition block.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlWhere Like(DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
		{
			// The nested-type local lets the call bind to the SqlDbType overload. The value is
			// assigned to the common-type out parameter afterwards.
			LikeCondition cond2;
			SqlWhere where = this.Like(Telremex.Data.SqlClient.Common.SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond2);
			cond = cond2;
			return where;
		}
		#endregion

		#endregion // Special conditions

		#endregion // Return: SqlWhere

		#endregion // Adding condition with a single condition

		/// <summary>
		/// Returns an element of the complex condition part of the where clause
		/// that was created and is already added.
		/// </summary>
		protected ComplexCondition ComplexConditionComponent
		{
			// Returns null when the where's complex condition is not a SqlWhere.ComplexCondition.
			// Every condition method above dereferences this value.
			get { return this.complexCondition as ComplexCondition; }
		}

		/// <summary>
		/// Retrieve a data factory that can create object of the current database type.
		/// </summary>
		/// <returns>The current database's data factory.</returns>
		protected override Telremex.Data.Common.DataFactory GetDataFactory()
		{
			// Every SqlClient condition type returns this same factory, so objects created
			// anywhere in the tree belong to SQL Server.
			return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
		}

		#region Public inner classes

		#region Condition template classes

		/// <summary>
		/// Condition template, that uses the BETWEEN operator.
		/// </summary>
		public abstract class BetweenCondition : Telremex.Data.Common.BetweenCondition
		{
			/// <summary>
			/// Only this class and its subclasses can set the value, through the protected internal
			/// setter. It starts as the enum's default until set.
			/// </summary>
			SqlDbType _SqlDbType;
			
			/// <summary>
			/// Subclasses decide how a value becomes a SQL component, whether a column reference or
			/// a parameter. All three BETWEEN operands go through this method.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent(object value);

			/// <summary>
			/// The SqlDbType of the condition.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public SqlDbType SqlDbType
			{
				get { return _SqlDbType; }
				// The setter does not rebuild existing components, so a new type only affects
				// components created afterwards.
				protected internal set { _SqlDbType = value; }
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			protected BetweenCondition(ISqlContainer container) : base(container) {}
			
			/// <summary>
			/// Retrieve a data factory that can create object of the current database type.
			/// </summary>
			/// <returns>The current database's data factory.</returns>
			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
			}

			/// <summary>
			/// Sets the value to be comapred.
			/// </summary>
			/// <param name="value">The value to be comapred.</param>
			protected override void SetLeftOperand(object value)
			{
				// This compares references, not values. The same object passed again is a no-op.
				// Two separately boxed equal numbers count as different and rebuild the component.
				if (this.leftOperand != value)
				{
					// Null is rejected only after the equality check. So a null value stored
					// earlier would compare equal to a null argument and return without throwing.
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					// The raw value is stored before the old component is removed and the new one
					// is created. If creation throws, the stored value and the component no longer
					// match.
					this.leftOperand = value;
				
					// The old component has to be removed from the container before its
					// replacement is made. Otherwise both would stay as children and both would be
					// rendered.
					if (this.leftComponent != null)
					{
						this.RemoveComponent(this.leftComponent);
					}	

					// Which expression is produced depends only on the subclass's
					// CreateExpressionComponent.
					this.leftComponent = this.CreateLeftComponent(value);
				}
			}

			/// <summary>
			/// Sets the minimal acceptable value.
			/// </summary>
			/// <param name="value">The minimal value.</param>
			protected override void SetMinValue(object value)
			{
				// Reference comparison: only the same object instance counts as unchanged and
				// skips the rebuild.
				if (this.minValue != value)
				{
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					// The value is stored first, then the old component is swapped for a new one,
					// in the same order as the left operand.
					this.minValue = value;
				
					// The previous min component is removed so the container never holds two lower
					// bounds.
					if (this.minComponent != null)
					{
						this.RemoveComponent(this.minComponent);
					}	

					this.minComponent = this.CreateMinComponent(value);
				}
			}

			/// <summary>
			/// Sets the maximal acceptable value.
			/// </summary>
			/// <param name="value">The maximal value.</param>
			protected override void SetMaxValue(object value)
			{
				// Reference comparison: reassigning the same instance leaves the existing upper
				// bound in place.
				if (this.maxValue != value)
				{
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					this.maxValue = value;
				
					// The previous max component is removed before the replacement is created, so
					// only one upper bound stays in the container.
					if (this.maxComponent != null)
					{
						this.RemoveComponent(this.maxComponent);
					}	

					this.maxComponent = this.CreateMaxComponent(value);
				}
			}

			/// <summary>
			/// Creates expression component from the left value.
			/// </summary>
			/// <param name="value">The left value.</param>
			/// <returns>The ISqlComponent created from the left value.</returns>
			protected override ISqlComponent CreateLeftComponent(object value)
			{
				// The left operand, minimum and maximum are all built by the same factory method,
				// so each is treated as a plain expression of the condition.
				return this.CreateExpressionComponent(value);
			}
			
			/// <summary>
			/// Creates expression component from the min value.
			/// </summary>
			/// <param name="value">The min value.</param>
			/// <returns>The ISqlComponent created from the min value.</returns>
			protected override ISqlComponent CreateMinComponent(object value)
			{
				return this.CreateExpressionComponent(value);
			}

			/// <summary>
			/// Creates expression component from the max value.
			/// </summary>
			/// <param name="value">The max value.</param>
			/// <returns>The ISqlComponent created from the max value.</returns>
			protected override ISqlComponent CreateMaxComponent(object value)
			{
				return this.CreateExpressionComponent(value);
			}
		}

		/// <summary>
		/// Condition template, that uses a relational operator.
		/// </summary>
		public abstract class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
		{
			SqlDbType _SqlDbType;
			
			/// <summary>
			/// A single factory serves both sides of the comparison, so the left and right operands
			/// are built the same way.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent(object value);

			/// <summary>
			/// The SqlDbType of the condition.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public SqlDbType SqlDbType
			{
				get { return _SqlDbType; }
				protected internal set { _SqlDbType = value; }
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			protected ComparisonCondition(ISqlContainer container) : this(ComparisonOperator.Equal, container) {}

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="op">The relational operator.</param>
			protected ComparisonCondition(ComparisonOperator op, ISqlContainer container) : base(op, container) {}
			
			/// <summary>
			/// Retrieve a data factory that can create object of the current database type.
			/// </summary>
			/// <returns>The current database's data factory.</returns>
			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
			}

			/// <summary>
			/// Sets the value to be comapred.
			/// </summary>
			/// <param name="value">The value to be comapred.</param>
			protected override void SetLeftOperand(object value)
			{
				// The same instance means no change. A different instance replaces the left
				// component, and null is refused.
				if (this.leftOperand != value)
				{
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					// The order is: store the value, drop the old component, create the new one. A
					// throw during creation leaves the stored value without a matching component.
					this.leftOperand = value;
				
					if (this.leftOperandComponent != null)
					{
						this.RemoveComponent(this.leftOperandComponent);
					}	

					this.leftOperandComponent = this.CreateLeftComponent(value);
				}
			}

			/// <summary>
			/// Sets the other value to which the value will be compared.
			/// </summary>
			/// <param name="value">The value to compare to.</param>
			protected override void SetRightOperand(object value)
			{
				// Reference equality decides whether the right operand is rebuilt. Equal values in
				// different boxes still cause a rebuild.
				if (this.rightOperand != value)
				{
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					this.rightOperand = value;
				
					// The old right component is removed so the comparison keeps exactly one
					// right-hand child.
					if (this.rightOperandComponent != null)
					{
						this.RemoveComponent(this.rightOperandComponent);
					}	

					this.rightOperandComponent = this.CreateRightComponent(value);
				}
			}

			/// <summary>
			/// Creates expression component from the left value.
			/// </summary>
			/// <param name="value">The left value.</param>
			/// <returns>The ISqlComponent created from the left value.</returns>
			protected override ISqlComponent CreateLeftComponent(object value)
			{
				return this.CreateExpressionComponent(value);
			}

			/// <summary>
			/// Creates expression component from the right value.
			/// </summary>
			/// <param name="value">The right value.</param>
			/// <returns>The ISqlComponent created from the right value.</returns>
			protected override ISqlComponent CreateRightComponent(object value)
			{
				return this.CreateExpressionComponent(value);
			}
		}
		
		/// <summary>
		/// Provides an abstract basis for complex conditions, which hold the single condition blocks.
		/// </summary>
		protected abstract class ComplexCondition : Telremex.Data.Common.ComplexCondition
		{
			/// <summary>
			/// Adds a <b>BETWEEN</b> condition, using the <paramref name="sqlDbType"/>, <paramref name="leftValue"/>, <paramref name="minValue"/> and <paramref name="maxValue"/> values.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The original compared value.</param>
			/// <param name="minValue">The minimal value.</param>
			/// <param name="maxValue">The maximal value.</param>
			public abstract SqlWhere.ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue);

			/// <summary>
			/// Adds a <b>BETWEEN</b> condition, using the <paramref name="sqlDbType"/>, <paramref name="leftValue"/>, <paramref name="minValue"/> and <paramref name="maxValue"/> values.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The original compared value.</param>
			/// <param name="minValue">The minimal value.</param>
			/// <param name="maxValue">The maximal value.</param>
			/// <param name="cond">The newly created condition block.</param>
			public abstract SqlWhere.ComplexCondition Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond);

			/// <summary>
			/// Adds a <b>relational</b> condition, with the <paramref name="leftValue"/>, <paramref name="op"/> operator and <paramref name="rightValue"/> values.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The left operand.</param>
			/// <param name="op">The operator.</param>
			/// <param name="rightValue">The right operand.</param>
			public abstract SqlWhere.ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue);

			/// <summary>
			/// Adds a <b>relational</b> condition, with the <paramref name="leftValue"/>, <paramref name="op"/> operator and <paramref name="rightValue"/> operator.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The left operand.</param>
			/// <param name="op">The operator.</param>
			/// <param name="rightValue">The right operand.</param>
			/// <param name="cond">The newly created condition block.</param>
			public abstract SqlWhere.ComplexCondition Compare(SqlDbType sqlDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond);

			/// <summary>
			/// Adds an <b>IN</b> condition, using the <paramref name="leftValue"/> parameters.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The left operand.</param>
			/// <param name="rightValues">The values to be tested.</param>
			public abstract SqlWhere.ComplexCondition In(SqlDbType sqlDbType, object leftValue, params object[] rightValues);

			/// <summary>
			/// Adds an <b>IN</b> condition, with <paramref name="leftValue"/> values.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The left operand.</param>
			/// <param name="rightValues">The values to be tested.</param>
			/// <param name="cond">The newly created condition block.</param>
			public abstract SqlWhere.ComplexCondition In(out InCondition cond, SqlDbType sqlDbType, object leftValue, params object[] rightValues);

			/// <summary>
			/// Adds a <b>LIKE</b> condition, with the <paramref name="leftValue"/> and the <paramref name="rightValue"/>.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The left operand.</param>
			/// <param name="rightValue">The right operand.</param>
			public abstract SqlWhere.ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue);

			/// <summary>
			/// Adds a <b>LIKE</b> condition, with the <paramref name="leftValue"/> and the <paramref name="rightValue"/>.
			/// </summary>
			/// <param name="sqlDbType">The SqlDbType of the left operand.</param>
			/// <param name="leftValue">The left operand.</param>
			/// <param name="rightValue">The right operand.</param>
			/// <param name="cond">The newly created condition block.</param>
			public abstract SqlWhere.ComplexCondition Like(SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond);

			/// <summary>
			/// Constructor.
			/// </summary>
			protected ComplexCondition(ISqlContainer container) : base(container) {}

			/// <summary>
			/// Retrieve a data factory that can create object of the current database type.
			/// </summary>
			/// <returns>The current database's data factory.</returns>
			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
			}
		}
		
		/// <summary>
		/// Condition template, that uses the IN operator.
		/// </summary>
		public abstract class InCondition : Telremex.Data.Common.InCondition
		{
			SqlDbType _SqlDbType;
			
			/// <summary>
			/// This factory also takes a container, because list values may be added to a container
			/// other than the condition itself.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent(ISqlContainer container, object value);

			/// <summary>
			/// The SqlDbType of the condition.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public SqlDbType SqlDbType
			{
				get { return _SqlDbType; }
				protected internal set { _SqlDbType = value; }
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			protected InCondition(ISqlContainer container) : base(container) {}

			/// <summary>
			/// Retrieve a data factory that can create object of the current database type.
			/// </summary>
			/// <returns>The current database's data factory.</returns>
			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
			}
			
			/// <summary>
			/// Sets the left value to be tested.
			/// </summary>
			/// <param name="value">The left value.</param>
			protected override void SetLeftOperand(object value)
			{
				// Reference check followed by a null check. Only the left operand is set here; the
				// list values are handled elsewhere.
				if (this.leftValue != value)
				{
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					this.leftValue = value;
				
					// The old left component is removed first so the IN condition never renders
					// two left operands.
					if (this.leftComponent != null)
					{
						this.RemoveComponent(this.leftComponent);
					}	

					this.leftComponent = this.CreateLeftComponent(value);
				}
			}

			/// <summary>
			/// Creates expression component from the left value.
			/// </summary>
			/// <param name="value">The left value.</param>
			/// <returns>The ISqlComponent created from the left value.</returns>
			protected override ISqlComponent CreateLeftComponent(object value)
			{
				// The left operand is always created with this condition as its container.
				return this.CreateExpressionComponent(this, value);
			}

			/// <summary>
			/// Creates expression component from the right value.
			/// </summary>
			/// <param name="container">The container object, on which the created component can be added.</param>
			/// <param name="value">The right value.</param>
			/// <returns>The ISqlComponent created from the right value.</returns>
			protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
			{
				// Right-hand values go into whichever container the caller passes, such as an
				// inner list holder, not always into this condition.
				return this.CreateExpressionComponent(container, value);
			}
		}

		/// <summary>
		/// Condition template, that uses the LIKE operator.
		/// </summary>
		public abstract class LikeCondition : Telremex.Data.Common.LikeCondition
		{
			SqlDbType _SqlDbType;
			
			/// <summary>
			/// Both the tested value and the pattern are built through this single factory.
			/// </summary>
			protected abstract ISqlComponent CreateExpressionComponent(object value);

			/// <summary>
			/// The SqlDbType of the condition.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public SqlDbType SqlDbType
			{
				get { return _SqlDbType; }
				protected internal set { _SqlDbType = value; }
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			protected LikeCondition(ISqlContainer container) : base(container) {}

			/// <summary>
			/// Retrieve a data factory that can create object of the current database type.
			/// </summary>
			/// <returns>The current database's data factory.</returns>
			protected override Telremex.Data.Common.DataFactory GetDataFactory()
			{
				return Telremex.Data.SqlClient.Common.SqlDataFactory.Instance;
			}
			
			/// <summary>
			/// Sets the left value to be tested.
			/// </summary>
			/// <param name="value">The left value.</param>
			protected override void SetLeftOperand(object value)
			{
				// Reference comparison: the same instance skips the rebuild, and a new non-null
				// instance replaces the component.
				if (this.leftValue != value)
				{
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					this.leftValue = value;
				
					if (this.leftComponent != null)
					{
						this.RemoveComponent(this.leftComponent);
					}	

					this.leftComponent = this.CreateLeftComponent(value);
				}
			}

			/// <summary>
			/// Sets the value to compare with.
			/// </summary>
			/// <param name="value">The value to compare with.</param>
			protected override void SetRightOperand(object value)
			{
				// The pattern follows the same rule: reference check, null refused, value stored,
				// old component removed, new one created.
				if (this.rightValue != value)
				{
					if (value == null)
					{
						throw new System.ArgumentNullException("value");
					}

					this.rightValue = value;
				
					// The old pattern component is removed so only one right operand remains in
					// the LIKE condition.
					if (this.rightComponent != null)
					{
						this.RemoveComponent(this.rightComponent);
					}	

					this.rightComponent = this.CreateRightComponent(value);
				}
			}

			/// <summary>
			/// Creates expression component from the left value.
			/// </summary>
			/// <param name="value">The left value.</param>
			/// <returns>The ISqlComponent created from the left value.</returns>
			protected override ISqlComponent CreateLeftComponent(object value)
			{
				return this.CreateExpressionComponent(value);
			}

			/// <summary>
			/// Creates expression component from the right value.
			/// </summary>
			/// <param name="value">The right value.</param>
			/// <returns>The ISqlComponent created from the right value.</returns>
			protected override ISqlComponent CreateRightComponent(object value)
			{
				return this.CreateExpressionComponent(value);
			}
		}

		#endregion // Condition template classes

		#endregion // Public inner classes
	}
}
