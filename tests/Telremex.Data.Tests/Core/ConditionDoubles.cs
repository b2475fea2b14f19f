/*
 * Test doubles for the core's abstract condition classes. Each leaf condition (compare, between,
 * like, in) creates its operands as LiteralValue objects whose container is the condition itself.
 * TestComplex's factory methods create leaf conditions with TestComplex as their container and
 * then fill their operands. A LiteralValue registers its rendered text and an empty parameter list
 * with its container when built. TestComplex.Build runs the core's SqlBuilder on the whole tree
 * and returns the base class's sqlText buffer. Every double uses the core DataFactory.Instance
 * rather than a provider factory.
 */
using System;
using System.Data;
using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.Tests.Core
{
    // Minimal concrete parts for the core's abstract condition classes, the way a provider
    // supplies them. A value renders as its column name or as its literal text.

    internal sealed class LiteralValue : ValueComponent
    {
        public LiteralValue(DbType dbType, object value, ISqlContainer container) : base(dbType, value, container) { }

        protected override bool ComponentSqlBuilder()
        {
            ISqlContainer container = GetSqlContainer();
            object value = Value;
            // A Column renders as its Name and a string as quoted text; anything else goes through
            // Convert.ToString. For example, customer.Id gives Id, "A%" gives 'A%', and 5 gives 5.
            string text = value is Column ? ((Column)value).Name : value is string ? "'" + value + "'" : Convert.ToString(value);
            // With no container the text is computed but registered nowhere.
            if (container != null)
            {
                container.RegisterSql(this, text);
                // Values are written inline as literals, so an empty parameter array is
                // registered.
                container.RegisterParameter(this, new IDataParameter[0]);
            }
            Changed = false;
            return true;
        }
    }

    internal sealed class TestCompare : ComparisonCondition
    {
        /// <summary>
        /// Kept only to pass on to each operand it creates.
        /// </summary>
        private readonly DbType dbType;
        public TestCompare(DbType dbType, ComparisonOperator op, ISqlContainer container) : base(op, container) { this.dbType = dbType; }
        protected override DataFactory GetDataFactory() { return DataFactory.Instance; }
        protected override ISqlComponent CreateLeftComponent(object value) { return new LiteralValue(dbType, value, this); }
        protected override ISqlComponent CreateRightComponent(object value) { return new LiteralValue(dbType, value, this); }
    }

    internal sealed class TestBetween : BetweenCondition
    {
        private readonly DbType dbType;
        public TestBetween(DbType dbType, ISqlContainer container) : base(container) { this.dbType = dbType; }
        protected override DataFactory GetDataFactory() { return DataFactory.Instance; }
        protected override ISqlComponent CreateLeftComponent(object value) { return new LiteralValue(dbType, value, this); }
        protected override ISqlComponent CreateMinComponent(object value) { return new LiteralValue(dbType, value, this); }
        protected override ISqlComponent CreateMaxComponent(object value) { return new LiteralValue(dbType, value, this); }
    }

    internal sealed class TestLike : LikeCondition
    {
        private readonly DbType dbType;
        public TestLike(DbType dbType, ISqlContainer container) : base(container) { this.dbType = dbType; }
        protected override DataFactory GetDataFactory() { return DataFactory.Instance; }
        protected override ISqlComponent CreateLeftComponent(object value) { return new LiteralValue(dbType, value, this); }
        protected override ISqlComponent CreateRightComponent(object value) { return new LiteralValue(dbType, value, this); }
    }

    internal sealed class TestIn : InCondition
    {
        private readonly DbType dbType;
        public TestIn(DbType dbType, ISqlContainer container) : base(container) { this.dbType = dbType; }
        protected override DataFactory GetDataFactory() { return DataFactory.Instance; }
        protected override ISqlComponent CreateLeftComponent(object value) { return new LiteralValue(dbType, value, this); }
        /// <summary>
        /// Unlike the other operand factories, this uses the container the base class passes in
        /// rather than the condition itself.
        /// </summary>
        protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value) { return new LiteralValue(dbType, value, container); }
    }

    internal sealed class TestComplex : ComplexCondition
    {
        /// <summary>
        /// There is no outer container; the joined text is read from sqlText in Build instead.
        /// </summary>
        public TestComplex() : base(null) { }

        protected override DataFactory GetDataFactory() { return DataFactory.Instance; }

        protected override BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // Passing this as the container makes the child register its text with this complex
            // condition.
            TestBetween cond = new TestBetween(dbType, this);
            // Operands are set after construction, so the base calls the Create*Component methods
            // with these values.
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;
            return cond;
        }

        protected override ComparisonCondition CreateCompare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            TestCompare cond = new TestCompare(dbType, op, this);
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return cond;
        }

        protected override InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
        {
            TestIn cond = new TestIn(dbType, this);
            cond.LeftOperand = leftValue;
            // Each value becomes its own right operand; 1, 2, 3 renders as "( 1 , 2 , 3 )".
            cond.RightOperands.AddRange(rightValues);
            return cond;
        }

        protected override LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
        {
            TestLike cond = new TestLike(dbType, this);
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return cond;
        }

        /// <summary>Builds the condition and returns its joined text.</summary>
        public string Build()
        {
            // A false result throws, so Build never returns a partial text.
            Assert(((ISqlComponent)this).SqlBuilder());
            return sqlText.ToString();
        }

        private static void Assert(bool built)
        {
            if (!built) throw new InvalidOperationException("SqlBuilder returned false");
        }
    }
}
