/*
 * Builds SQL WHERE conditions for OLE DB through a fluent interface in which each condition method
 * returns the same OleDbWhere, so calls can be chained. The Column and DbType overloads turn their
 * type into an OleDbType with OleDbTypeMapper.Instance.GetDefaultOleDbType and pass it to the
 * virtual OleDbType overloads. Those overloads are the only ones that reach
 * ComplexConditionComponent, which does the actual work. The nested abstract condition classes
 * each store an OleDbType and build every operand component through one abstract
 * CreateExpressionComponent. Their setters drop the old component before making and placing a new
 * one, and every class here supplies OleDbDataFactory.Instance as its factory.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.OleDb.Conditions
{
    public abstract class OleDbWhere : Where
    {

        /// <summary>
        /// Casts the inherited complexCondition field with as, so it yields null rather than
        /// throwing when the field holds some other type. The OleDbType overloads below use it
        /// without a null check, so the field must hold an OleDbWhere.ComplexCondition before any
        /// of them runs.
        /// </summary>
        protected OleDbWhere.ComplexCondition ComplexConditionComponent
        {
            get { return (this.complexCondition as OleDbWhere.ComplexCondition); }
        }

        public OleDbWhere(ISqlContainer container) : base(container)
        {
        }

        /// <summary>
        /// Hides the base method with new only to narrow the return type, so a chain like
        /// OpenCurveBracket().Compare(...) keeps the OleDb overloads. Because of the as cast, the
        /// caller gets null unless the base call returns an OleDbWhere.
        /// </summary>
        public new OleDbWhere OpenCurveBracket()
        {
            return base.OpenCurveBracket() as OleDbWhere;
        }

        public new OleDbWhere CloseCurveBracket()
        {
            return base.CloseCurveBracket() as OleDbWhere;
        }

        public new OleDbWhere And()
        {
            return base.And() as OleDbWhere;
        }

        public new OleDbWhere Or()
        {
            return base.Or() as OleDbWhere;
        }

        /// <summary>
        /// Every Between overload ends here. The work goes to the complex component and this
        /// instance is returned for chaining; the component's own return value is not used.
        /// EditorBrowsableState.Advanced only hides the method in editors that filter advanced
        /// members.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
        {
            ComplexConditionComponent.Between(oleDbType, leftValue, minValue, maxValue);

            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            ComplexConditionComponent.Between(oleDbType, leftValue, minValue, maxValue, out cond);

            return this;
        }

        /// <summary>
        /// Sink for every Compare overload. The type, both operands and the operator go to the
        /// component unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            ComplexConditionComponent.Compare(oleDbType, leftValue, op, rightValue);

            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
        {
            ComplexConditionComponent.Compare(oleDbType, leftValue, op, rightValue, out cond);

            return this;
        }

        /// <summary>
        /// The params array goes to the component as it is, so an empty or null rightValues is left
        /// for the component to deal with.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere In(OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            ComplexConditionComponent.In(oleDbType, leftValue, rightValues);

            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere In(out InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
        {
            ComplexConditionComponent.In(out cond, oleDbType, leftValue, rightValues);

            return this;
        }

        /// <summary>
        /// Sink for every Like overload. The pattern value is forwarded without any escaping or
        /// checks.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere Like(OleDbType oleDbType, object leftValue, object rightValue)
        {
            ComplexConditionComponent.Like(oleDbType, leftValue, rightValue);

            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual OleDbWhere Like(OleDbType oleDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            ComplexConditionComponent.Like(oleDbType, leftValue, rightValue, out cond);

            return this;
        }

        /// <summary>
        /// Passes the column itself as the left value and its DbType as the type. For example,
        /// Between(col, 1, 10) becomes Between(col.DbType, col, 1, 10), then
        /// Between(mappedOleDbType, col, 1, 10). A null column throws when DbType is read.
        /// </summary>
        public OleDbWhere Between(Column column, object minValue, object maxValue)
        {
            return this.Between(column.DbType, column, minValue, maxValue);
        }

        public OleDbWhere Between(Column column, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            return this.Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// EditorBrowsableState.Never only hides this overload from completion lists; it can still
        /// be called. The DbType is replaced by the mapper's default OleDbType for it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            return this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere Between(DbType dbType, object leftValue, object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // An out argument must match the parameter type exactly, so the OleDb-specific
            // condition is caught in a local of the nested type. It is then widened into the
            // caller's base-typed cond.
            BetweenCondition oleDbCond = null;
            // If the call throws, cond is never assigned, because the exception leaves the method
            // before the next line.
            OleDbWhere whr = this.Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out oleDbCond);
            cond = oleDbCond;
            return whr;
        }

        /// <summary>
        /// Same pattern as Between: the column is the left operand and its DbType picks the
        /// OleDbType through the DbType overload.
        /// </summary>
        public OleDbWhere Compare(Column column, ComparisonOperator op, object value)
        {
            return this.Compare(column.DbType, column, op, value);
        }

        public OleDbWhere Compare(Column column, ComparisonOperator op, object value, out Telremex.Data.Common.ComparisonCondition cond)
        {
            return this.Compare(column.DbType, column, op, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            return this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out Telremex.Data.Common.ComparisonCondition cond)
        {
            // Same out widening as in Between: the nested ComparisonCondition is received first
            // and then assigned to the base-typed cond.
            ComparisonCondition oleDbCond = null;
            OleDbWhere whr = this.Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out oleDbCond);
            cond = oleDbCond;
            return whr;
        }

        /// <summary>
        /// rightValues is passed on as one array, not re-expanded, so a single array argument is
        /// not wrapped a second time.
        /// </summary>
        public OleDbWhere In(Column column, params object[] rightValues)
        {
            return this.In(column.DbType, column, rightValues);
        }

        public OleDbWhere In(out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            return this.In(out cond, column.DbType, column, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere In(DbType dbType, object leftValue, params object[] rightValues)
        {
            return this.In(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere In(out Telremex.Data.Common.InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            // Same out widening as in Between, with cond placed before the other parameters to fit
            // the params signature.
            InCondition oleDbCond = null;
            OleDbWhere whr = this.In(out oleDbCond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);
            cond = oleDbCond;
            return whr;
        }


        /// <summary>
        /// The column becomes the left operand and value the pattern, typed by the column's DbType.
        /// </summary>
        public OleDbWhere Like(Column column, object value)
        {
            return this.Like(column.DbType, column, value);
        }

        public OleDbWhere Like(Column column, object value, out Telremex.Data.Common.LikeCondition cond)
        {
            return this.Like(column.DbType, column, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere Like(DbType dbType, object leftValue, object rightValue)
        {
            return this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbWhere Like(DbType dbType, object leftValue, object rightValue, out Telremex.Data.Common.LikeCondition cond)
        {
            // Same out widening as in Between, for LikeCondition.
            LikeCondition oleDbCond = null;
            OleDbWhere whr = this.Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out oleDbCond);
            cond = oleDbCond;
            return whr;
        }

        /// <summary>
        /// Makes the OleDb data factory the one the base Where uses; each nested condition
        /// overrides this the same way.
        /// </summary>
        protected override Telremex.Data.Common.DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }


        /// <summary>
        /// Base for OLE DB BETWEEN conditions. A subclass only has to supply
        /// CreateExpressionComponent, which builds the component for the left, minimum and maximum
        /// values alike.
        /// </summary>
        public abstract class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            /// <summary>
            /// OleDbType recorded for this condition. Only this assembly and derived classes can
            /// set it through the protected internal setter.
            /// </summary>
            private OleDbType oleDbType;
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                protected internal set { this.oleDbType = value; }
            }

            protected BetweenCondition(ISqlContainer container) : base(container)
            {
            }

            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// != on object compares references, so passing the operand already stored does
            /// nothing. A separately boxed equal value, such as two boxings of 5, counts as a
            /// change and rebuilds the component. Null is rejected only when it differs from the
            /// stored value, so passing null while nothing is stored yet neither throws nor changes
            /// anything.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftOperand = value;

                    // The old component is removed before the new one is created, so the container
                    // never holds two left components at once.
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }

                    this.leftComponent = this.CreateLeftComponent(value);
                    // MoveFirst is applied to the new left component, unlike the min and max
                    // components, which are placed by their own Arrange methods.
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// Follows the same replace rules as SetLeftOperand, then hands placement of the new
            /// component to ArrangeMinComponent.
            /// </summary>
            protected override void SetMinValue(object value)
            {
                if (this.minValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.minValue = value;

                    if (this.minComponent != null)
                    {
                        this.RemoveComponent(this.minComponent);
                    }

                    this.minComponent = this.CreateMinComponent(value);
                    this.ArrangeMinComponent();
                }
            }

            /// <summary>
            /// Follows the same replace rules for the upper bound; ArrangeMaxComponent places it.
            /// </summary>
            protected override void SetMaxValue(object value)
            {
                if (this.maxValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.maxValue = value;

                    if (this.maxComponent != null)
                    {
                        this.RemoveComponent(this.maxComponent);
                    }

                    this.maxComponent = this.CreateMaxComponent(value);
                    this.ArrangeMaxComponent();
                }
            }

            /// <summary>
            /// All three operand factories route to the one abstract method, so a subclass controls
            /// how every operand is rendered from a single override.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            protected override ISqlComponent CreateMinComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }
        }


        /// <summary>
        /// Base for OLE DB binary comparisons. As with BetweenCondition, one abstract factory
        /// builds both operand components.
        /// </summary>
        public abstract class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            private OleDbType oleDbType;
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                protected internal set { this.oleDbType = value; }
            }

            /// <summary>
            /// With no operator given, the condition is built with ComparisonOperator.Equal.
            /// </summary>
            protected ComparisonCondition(ISqlContainer container) : this(ComparisonOperator.Equal, container)
            {
            }

            protected ComparisonCondition(ComparisonOperator op, ISqlContainer container) : base(op, container)
            {
            }

            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Uses the same reference-based change test, null rule and remove-then-recreate order
            /// as the BETWEEN setters.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftOperand = value;

                    if (this.leftOperandComponent != null)
                    {
                        this.RemoveComponent(this.leftOperandComponent);
                    }

                    this.leftOperandComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftOperandComponent);
                }
            }

            /// <summary>
            /// Follows the same replace rules as SetLeftOperand. After the new component is
            /// assigned it calls Initialize rather than an Arrange method, so placing the right
            /// operand depends on that base call.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (this.rightOperand != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.rightOperand = value;

                    if (this.rightOperandComponent != null)
                    {
                        this.RemoveComponent(this.rightOperandComponent);
                    }

                    this.rightOperandComponent = this.CreateRightComponent(value);
                    this.Initialize();
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }
        }


        /// <summary>
        /// Protected backing component that does the real work for OleDbWhere. Its abstract methods
        /// match the public OleDbType overloads one for one, and a subclass must implement all of
        /// them.
        /// </summary>
        protected abstract class ComplexCondition : Telremex.Data.Common.ComplexCondition
        {
            /// <summary>
            /// These return a ComplexCondition, but OleDbWhere ignores the result and returns
            /// itself.
            /// </summary>
            public abstract OleDbWhere.ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue);
            public abstract OleDbWhere.ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out OleDbWhere.BetweenCondition cond);
            public abstract OleDbWhere.ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue);
            public abstract OleDbWhere.ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue, out OleDbWhere.ComparisonCondition cond);
            public abstract OleDbWhere.ComplexCondition In(OleDbType oleDbType, object leftValue, params object[] rightValues);
            public abstract OleDbWhere.ComplexCondition In(out OleDbWhere.InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues);
            public abstract OleDbWhere.ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue);
            public abstract OleDbWhere.ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue, out OleDbWhere.LikeCondition cond);
            /// <summary>
            /// The container is passed on unchanged to the common base.
            /// </summary>
            protected ComplexCondition(ISqlContainer container) : base(container)
            {
            }

            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }
        }


        /// <summary>
        /// Base for OLE DB IN conditions. Its factory also takes the container that the new
        /// component belongs to.
        /// </summary>
        public abstract class InCondition : Telremex.Data.Common.InCondition
        {
            private OleDbType oleDbType;
            /// <summary>
            /// The container argument lets the left and right operands be created under different
            /// containers.
            /// </summary>
            protected abstract ISqlComponent CreateExpressionComponent(ISqlContainer container, object value);

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                protected internal set { this.oleDbType = value; }
            }

            protected InCondition(ISqlContainer container) : base(container)
            {
            }

            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Same change, null and replace rules as the other setters, applied to the leftValue
            /// field. No setter for the right values is overridden here.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftValue = value;

                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }

                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }

            protected override ISqlComponent CreateLeftComponent(object value)
            {
                // The left operand is created with this condition as its container.
                return this.CreateExpressionComponent(this, value);
            }

            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                // Right values are created in whatever container the base passes in, not
                // necessarily this condition.
                return this.CreateExpressionComponent(container, value);
            }
        }


        /// <summary>
        /// Base for OLE DB LIKE conditions. The left operand and the pattern are both built by the
        /// one abstract factory.
        /// </summary>
        public abstract class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            private OleDbType oleDbType;
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OleDbType OleDbType
            {
                get { return this.oleDbType; }
                protected internal set { this.oleDbType = value; }
            }

            protected LikeCondition(ISqlContainer container) : base(container)
            {
            }

            protected override Telremex.Data.Common.DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// Same reference-based change test and remove-then-recreate order as in the other
            /// condition classes.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.leftValue = value;

                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }

                    this.leftComponent = this.CreateLeftComponent(value);
                    this.MoveFirst(this.leftComponent);
                }
            }

            /// <summary>
            /// Replaces the pattern component under the same rules, then lets ArrangeRightComponent
            /// place it.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (this.rightValue != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.rightValue = value;

                    if (this.rightComponent != null)
                    {
                        this.RemoveComponent(this.rightComponent);
                    }

                    this.rightComponent = this.CreateRightComponent(value);
                    this.ArrangeRightComponent();
                }
            }

            /// <summary>
            /// Both operand factories go through CreateExpressionComponent, so the pattern is built
            /// the same way as the left operand.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateExpressionComponent(value);
            }
        }
    }
}
