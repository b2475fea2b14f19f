/*
 * Builds the WHERE clause of an OLE DB delete statement through chained calls: each operator
 * method delegates to the base Where and returns this object, and each condition method creates a
 * nested condition bound to the owning delete table and to this clause as its container. The
 * nested condition classes turn every operand into a SQL component through a private
 * GetSqlComponent. A Column is resolved against the delete table's columns, a sub-select is added
 * to the container as is, and any other value becomes a typed value component. Overloads taking a
 * Column or a DbType map the type through OleDbTypeMapper and end in the OleDbType overloads. The
 * protected Create* overrides let the base class build conditions along that same path and get the
 * condition object back.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
	/// <summary>
	/// 该类表示执行 IO OleDbCommand 删除数据的参数。
	/// </summary>
	public sealed class OleDbDeleteWhere : Where
	{
		#region Fields

		/// <summary>
		/// The delete table whose Columns collection is passed to every condition created here, so
		/// that Column operands can be looked up in it when their components are built.
		/// </summary>
		private OleDbDeleteTable control = null;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// 创建一个对象的新实例。
		/// </summary>
		/// <param name="container">主 SQL 语句。</param>
		public OleDbDeleteWhere(OleDbDeleteTable table, ISqlContainer container)
			: base(container)
		{
			// The table is kept for later condition construction; the container passed to the base
			// is where this clause's own pieces go.
			control = table;
		}

		#endregion Constructors
		
		#region Methods

		#region Open Curve Bracket 小括号“(”

		/// <summary>
		/// Redeclares the base call only to return OleDbDeleteWhere, so that a chain such as
		/// OpenCurveBracket().Compare(...) stays on this type and keeps the OLE DB overloads.
		/// </summary>
		public OleDbDeleteWhere OpenCurveBracket()
		{
			base.OpenCurveBracket();
			return this;
		}

		#endregion Open Curve Bracket 小括号“(”

		#region Close Curve Bracket 右小括号“)”

		/// <summary>
		/// Same wrapping as OpenCurveBracket; it is left to the caller to balance brackets, because
		/// nothing here counts them.
		/// </summary>
		public OleDbDeleteWhere CloseCurveBracket()
		{
			base.CloseCurveBracket();
			return this;
		}

		#endregion Close Curve Bracket 右操作符“)”

		#region And 与操作符“AND”

		/// <summary>
		/// Returns this so that a connector can sit between two condition calls in one chain, for
		/// example Compare(...).And().Like(...).
		/// </summary>
		public OleDbDeleteWhere And()
		{
			base.And();
			return this;
		}

		#endregion And 与操作符“AND”

		#region Or 或操作符“OR”

		public OleDbDeleteWhere Or()
		{
			base.Or();
			return this;
		}

		#endregion Or 或操作符“OR”
		
		#region Between 条件“BETWEEN”

		/// <summary>
		/// The new condition gets this clause as its container and is not kept in a local past this
		/// call. OleDbType is set before the operands, but GetSqlComponent overwrites that field
		/// whenever it builds an operand component.
		/// </summary>
		public OleDbDeleteWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
		{
			BetweenCondition cond = new BetweenCondition(control, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.MinValue = minValue;
			cond.MaxValue = maxValue;
			return this;
		}

		/// <summary>
		/// Same as the overload above, but it hands the condition to the caller through cond so its
		/// operands can be changed after the chain.
		/// </summary>
		public OleDbDeleteWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
		{
			cond = new BetweenCondition(control, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.MinValue = minValue;
			cond.MaxValue = maxValue;
			return this;
		}

		/// <summary>
		/// The column itself becomes the left operand and its DbType supplies the type.
		/// Between(col, 1, 10) becomes Between(col.DbType, col, 1, 10), and then Between(mapped
		/// OleDbType, col, 1, 10).
		/// </summary>
		public OleDbDeleteWhere Between(Column column, object minValue, object maxValue)
		{
			return Between(column.DbType, column, minValue, maxValue);
		}

		public OleDbDeleteWhere Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
		{
			return Between(column.DbType, column, minValue, maxValue, out cond);
		}

		/// <summary>
		/// Advanced hides this overload from default IntelliSense lists. It only maps the DbType to
		/// its default OleDbType and forwards the call.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere Between(DbType dbType, object leftValue, object minValue, object maxValue)
		{
			return Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
		{
			return Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
		}

		#endregion Between 条件“BETWEEN”

		#region Compare 条件“=”

		/// <summary>
		/// The operator goes into the condition's constructor and is not set afterwards, so one
		/// condition object keeps one operator.
		/// </summary>
		public OleDbDeleteWhere Compare(OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue)
		{
			ComparisonCondition comparison = new ComparisonCondition(op, control, this);
			comparison.OleDbType = oleDbType;
			comparison.LeftOperand = leftValue;
			comparison.RightOperand = rightValue;
			return this;
		}

		public OleDbDeleteWhere Compare(OleDbType oleDbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
		{
			cond = new ComparisonCondition(op, control, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;
			return this;
		}

		/// <summary>
		/// The column is the left operand and value is the right one, so Compare(col, op, 5)
		/// compares col with 5.
		/// </summary>
		public OleDbDeleteWhere Compare(Column column, CompareOperator op, object value)
		{
			return Compare(column.DbType, column, op, value);
		}

		public OleDbDeleteWhere Compare(Column column, CompareOperator op, object value, out ComparisonCondition cond)
		{
			return Compare(column.DbType, column, op, value, out cond);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
		{
			return Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
		{
			return Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
		}

		#endregion Compare 条件“=”

		#region In 条件“IN”

		/// <summary>
		/// Because of params, a call with no right values passes an empty array, and AddRange then
		/// adds nothing to RightOperands.
		/// </summary>
		public OleDbDeleteWhere In(OleDbType oleDbType, object leftValue, params object[] rightValues)
		{
			InCondition cond = new InCondition(control, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperands.AddRange(rightValues);
			return this;
		}

		/// <summary>
		/// The out parameter comes first here, unlike in the other families, because a params array
		/// must be the last parameter.
		/// </summary>
		public OleDbDeleteWhere In(out InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
		{
			cond = new InCondition(control, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperands.AddRange(rightValues);
			return this;
		}

		/// <summary>
		/// The column array is forwarded as it is, so In(col, 1, 2, 3) reaches In(col.DbType, col,
		/// new object[] {1, 2, 3}).
		/// </summary>
		public OleDbDeleteWhere In(Column column, params object[] rightValues)
		{
			return In(column.DbType, column, rightValues);
		}

		public OleDbDeleteWhere In(out InCondition cond, Column column, params object[] rightValues)
		{
			return In(out cond, column.DbType, column, rightValues);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere In(DbType dbType, object leftValue, params object[] rightValues)
		{
			return In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
		{
			return In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
		}

		#endregion In 条件“IN”

		#region Like 条件“LIKE”

		/// <summary>
		/// The right operand is the pattern. It goes through GetSqlComponent like any other value,
		/// so a string is sent as a typed value and not as SQL text.
		/// </summary>
		public OleDbDeleteWhere Like(OleDbType oleDbType, object leftValue, object rightValue)
		{
			LikeCondition cond = new LikeCondition(control, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;
			return this;
		}

		public OleDbDeleteWhere Like(OleDbType oleDbType, object leftValue, object rightValue, out LikeCondition cond)
		{
			cond = new LikeCondition(control, this);
			cond.OleDbType = oleDbType;
			cond.LeftOperand = leftValue;
			cond.RightOperand = rightValue;
			return this;
		}

		public OleDbDeleteWhere Like(Column column, object value)
		{
			return Like(column.DbType, column, value);
		}

		public OleDbDeleteWhere Like(Column column, object value, out LikeCondition cond)
		{
			return Like(column.DbType, column, value, out cond);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere Like(DbType dbType, object leftValue, object rightValue)
		{
			return Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OleDbDeleteWhere Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
		{
			return Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
		}
		
		#endregion Like 条件“LIKE”

		#region Data Factory

		/// <summary>
		/// Gives the base class the OLE DB factory. Each nested condition returns the same
		/// instance, so all parts of one delete statement use one provider.
		/// </summary>
		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		#endregion Data Factory
		
		#region Create Condition

		protected override Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
		{
			return CreateBetween(column.DbType, column, minValue, maxValue);
		}

		/// <summary>
		/// Goes through the public out overload, so the base class gets a condition built exactly
		/// as a caller's would be, with this clause as its container, and typed as the common base
		/// class.
		/// </summary>
		protected override Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
		{
			BetweenCondition cond = null;
			Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);
			return cond;
		}

		protected override Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
		{
			return CreateCompare(column.DbType, column, op, value);
		}

		/// <summary>
		/// Like CreateBetween, this maps the DbType once and returns the ComparisonCondition that
		/// the public Compare created.
		/// </summary>
		protected override Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
		{
			ComparisonCondition cond = null;
			Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);
			return cond;
		}

		protected override Common.InCondition CreateIn(Column column, params object[] rightValues)
		{
			return CreateIn(column.DbType, column, rightValues);
		}

		/// <summary>
		/// The rightValues array is passed straight on to the public In, so an empty array yields a
		/// condition with no right operands.
		/// </summary>
		protected override Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
		{
			InCondition cond = null;
			In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
			return cond;
		}

		protected override Common.LikeCondition CreateLike(Column column, object value)
		{
			return CreateLike(column.DbType, column, value);
		}

		protected override Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
		{
			LikeCondition cond = null;
			Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);
			return cond;
		}

		#endregion Create Condition

		#endregion Methods

		#region Nested Classes

		#region class InCondition 条件“IN”

		/// <summary>
		/// The IN condition for delete statements. The table reference lets Column operands be
		/// matched to columns of the delete table, and the oleDbType field records the type of the
		/// last operand component built.
		/// </summary>
		public sealed class InCondition : Common.InCondition
		{
			#region Fields

			private OleDbDeleteTable control = null;
			private OleDbType oleDbType;

			#endregion Fields

			#region Properties

			public OleDbType OleDbType
			{
				get { return oleDbType; }
				set { oleDbType = value; }
			}
			
			#endregion Properties

			#region Constructors

			public InCondition(OleDbDeleteTable table, ISqlContainer container)
				: base(container)
			{
				control = table;
			}

			#endregion Constructors
			#region Data Factory

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}
			
			#endregion Data Factory

			#region Create Sql Component

			/// <summary>
			/// The left operand and each right operand use the same conversion, so either side may
			/// be a Column, a sub-select or a plain value.
			/// </summary>
			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			/// <summary>
			/// The result depends on the operand's kind, and every branch also overwrites
			/// oleDbType, so the type of the most recently built operand wins. The final else-if is
			/// true whenever it is reached, so the method never returns null.
			/// </summary>
			private ISqlComponent GetSqlComponent(object value, ISqlContainer container)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = (Column)value;
					OleDbDeleteColumn deleteColumn = null;
					try
					{
						// A missing column gives null and is turned into an exception here. That
						// exception, or any exception from the indexer itself, is replaced by an
						// ArgumentException carrying SR.ColumnNotFound, and the original exception
						// is dropped.
						deleteColumn = control.Columns[column];
						if (deleteColumn == null)
							throw new Exception();
					}
					catch
					{
						//找不到该列。
						throw new ArgumentException(SR.ColumnNotFound);
					}
					component = new OleDbDeleteColumnComponent(deleteColumn, container);
					this.oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (value is OleDbSelectFrom)
				{
					// The sub-select is used as its own component and is also added to the
					// container, and its type is set to Variant because no single column type
					// applies.
					component = (OleDbSelectFrom)value;
					container.Add(component);
					this.oleDbType = OleDbType.Variant;
				}
				else if (value != null)
				{
					// The field is assigned before the component is built because the OleDbType
					// property reads it. So a value of 5 gets the type mapped from Int32, and that
					// type is passed to OleDbValueComponent.
					oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				else if (value == null)
				{
					// Null has no runtime type to map from, so Variant is used and the null is
					// still wrapped as a value component.
					this.oleDbType = OleDbType.Variant;
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				return component;
			}

			#endregion Create Sql Component
		}
		
		#endregion class InCondition 条件“IN”

		#region class BetweenCondition 条件“BETWEEN”

		/// <summary>
		/// The BETWEEN condition for delete statements. The left, minimum and maximum operands each
		/// go through the same GetSqlComponent, so any of the three may be a column of the delete
		/// table, a sub-select or a value.
		/// </summary>
		public sealed class BetweenCondition : Common.BetweenCondition
		{
			#region Fields

			private OleDbDeleteTable control = null;
			private OleDbType oleDbType;

			#endregion Fields

			#region Properties

			public OleDbType OleDbType
			{
				get { return oleDbType; }
				set { oleDbType = value; }
			}
			#endregion Properties

			#region Constructors

			public BetweenCondition(OleDbDeleteTable table, ISqlContainer container)
				: base(container)
			{
				control = table;
			}

			#endregion Constructors
			#region Data Factory

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}
			
			#endregion Data Factory

			#region Create Sql Component

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			/// <summary>
			/// Works the same way as InCondition's version: a Column must exist in the delete table
			/// or an ArgumentException is thrown, a sub-select is added to the container, and other
			/// values are typed by their runtime type or as Variant when null. Whichever bound is
			/// built last decides oleDbType.
			/// </summary>
			private ISqlComponent GetSqlComponent(object value, ISqlContainer container)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = (Column)value;
					OleDbDeleteColumn deleteColumn = null;
					try
					{
						// The lookup uses the table from the constructor, so a column from another
						// table fails here instead of being written into the statement.
						deleteColumn = control.Columns[column];
						if (deleteColumn == null)
							throw new Exception();
					}
					catch
					{
						//找不到该列。
						throw new ArgumentException(SR.ColumnNotFound);
					}
					component = new OleDbDeleteColumnComponent(deleteColumn, container);
					this.oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (value is OleDbSelectFrom)
				{
					component = (OleDbSelectFrom)value;
					container.Add(component);
					this.oleDbType = OleDbType.Variant;
				}
				else if (value != null)
				{
					oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				else if (value == null)
				{
					this.oleDbType = OleDbType.Variant;
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				return component;
			}

			#endregion Create Sql Component
		}

		#endregion class BetweenCondition 条件“BETWEEN”
				
		#region class ComparisonCondition 条件“==”

		/// <summary>
		/// The comparison condition for delete statements. The operator comes from the constructor,
		/// and its two operands are built through GetSqlComponent.
		/// </summary>
		public sealed class ComparisonCondition : Common.ComparisonCondition
		{
			#region Fields

			private OleDbDeleteTable control = null;
			private OleDbType oleDbType;

			#endregion Fields

			#region Properties

			public OleDbType OleDbType
			{
				get { return oleDbType; }
				set { oleDbType = value; }
			}

			#endregion Properties
			
			#region Constructors

			/// <summary>
			/// Without an operator argument, the comparison defaults to CompareOperator.Equal.
			/// </summary>
			public ComparisonCondition(OleDbDeleteTable table, ISqlContainer container)
				: base(CompareOperator.Equal, container)
			{
				control = table;
			}

			public ComparisonCondition(CompareOperator op, OleDbDeleteTable table, ISqlContainer container)
				: base(op, container)
			{
				control = table;
			}

			#endregion Constructors
			#region Data Factory

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}
			
			#endregion Data Factory
			#region Create Sql Component

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			/// <summary>
			/// Works the same way as the IN and BETWEEN versions, so Compare(col, op, otherCol)
			/// checks that both columns are in the delete table.
			/// </summary>
			private ISqlComponent GetSqlComponent(object value, ISqlContainer container)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = (Column)value;
					OleDbDeleteColumn deleteColumn = null;
					try
					{
						deleteColumn = control.Columns[column];
						if (deleteColumn == null)
							throw new Exception();
					}
					catch
					{
						//找不到该列。
						throw new ArgumentException(SR.ColumnNotFound);
					}
					component = new OleDbDeleteColumnComponent(deleteColumn, container);
					this.oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (value is OleDbSelectFrom)
				{
					component = (OleDbSelectFrom)value;
					container.Add(component);
					this.oleDbType = OleDbType.Variant;
				}
				else if (value != null)
				{
					oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				else if (value == null)
				{
					this.oleDbType = OleDbType.Variant;
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				return component;
			}

			#endregion Create Sql Component
		}

		#endregion class ComparisonCondition 条件“==”
				
		#region class LikeCondition 条件“LIKE”

		/// <summary>
		/// The LIKE condition for delete statements. It has the same table binding and operand
		/// conversion as the other conditions.
		/// </summary>
		public sealed class LikeCondition : Common.LikeCondition
		{
			#region Fields

			private OleDbDeleteTable control = null;
			private OleDbType oleDbType;

			#endregion Fields

			#region Properties

			public OleDbType OleDbType
			{
				get { return oleDbType; }
				set { oleDbType = value; }
			}
			
			#endregion Properties

			#region Constructors

			public LikeCondition(OleDbDeleteTable table, ISqlContainer container)
				: base(container)
			{
				control = table;
			}

			#endregion Constructors
			#region Data Factory

			protected override DataFactory GetDataFactory()
			{
				return OleDbDataFactory.Instance;
			}
			
			#endregion Data Factory

			#region Create Sql Component

			protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
			{
				return GetSqlComponent(value, container);
			}

			/// <summary>
			/// Works the same way as the other conditions. A null pattern becomes a Variant value
			/// component and does not raise an exception.
			/// </summary>
			private ISqlComponent GetSqlComponent(object value, ISqlContainer container)
			{
				ISqlComponent component = null;
				if (value is Column)
				{
					Column column = (Column)value;
					OleDbDeleteColumn deleteColumn = null;
					try
					{
						deleteColumn = control.Columns[column];
						if (deleteColumn == null)
							throw new Exception();
					}
					catch
					{
						//找不到该列。
						throw new ArgumentException(SR.ColumnNotFound);
					}
					component = new OleDbDeleteColumnComponent(deleteColumn, container);
					this.oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
				}
				else if (value is OleDbSelectFrom)
				{
					component = (OleDbSelectFrom)value;
					container.Add(component);
					this.oleDbType = OleDbType.Variant;
				}
				else if (value != null)
				{
					oleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				else if (value == null)
				{
					this.oleDbType = OleDbType.Variant;
					component = new OleDbValueComponent(OleDbType, value, container);
				}
				return component;
			}

			#endregion Create Sql Component
		}

		#endregion class LikeCondition 条件“LIKE”
		
		/// <summary>
		/// A private subclass that adds no members. It wraps a column of the delete table as a
		/// component of a particular container, as GetSqlComponent does with the column found in
		/// the table.
		/// </summary>
		private sealed class OleDbDeleteColumnComponent : OleDbDeleteColumn
		{
			protected internal OleDbDeleteColumnComponent(OleDbDeleteColumn column, ISqlContainer container)
				: base(column, container)
			{
			}
			
			/// <summary>
			/// Builds the component from a plain Column and the delete table instead of from an
			/// existing OleDbDeleteColumn.
			/// </summary>
			protected internal OleDbDeleteColumnComponent(Column column, OleDbDeleteTable table, ISqlContainer container)
				: base(column, table, container)
			{
			}
		}
		#endregion Nested Classes
	}
}
