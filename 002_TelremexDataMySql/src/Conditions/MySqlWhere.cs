/*
 * Builds MySQL-typed WHERE clauses through a fluent chain in which every Between, Compare, In and
 * Like call hands its work to the complex condition held by the base Where and then returns this.
 * Overloads taking a Column read its DbType. Overloads taking a DbType convert it to a default
 * MySqlDbType with MySqlDbTypeMapper and then call the virtual MySqlDbType overloads, which do the
 * real work. The nested abstract condition classes share one pattern: changing an operand removes
 * the old SQL component and builds a new one through a single CreateExpressionComponent hook.
 * Separate Add methods then place that component in the condition.
 */
using System;
using System.Data;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using MySql.Data.MySqlClient;

namespace Telremex.Data.MySql.Conditions
{
    /// <summary>
    /// Abstract MySQL layer over Where; it and every nested condition return
    /// MySqlDataFactory.Instance as their data factory.
    /// </summary>
    public abstract class MySqlWhere : Where
    {
        /// <summary>
        /// Casts the base complexCondition field with as, so the field must hold a
        /// MySqlWhere.ComplexCondition; any other type gives null, and every condition method below
        /// would then throw NullReferenceException.
        /// </summary>
        protected virtual ComplexCondition ComplexConditionComponent
        {
            get { return this.complexCondition as ComplexCondition; }
        }

        public MySqlWhere(ISqlContainer container) : base(container) { }

        /// <summary>
        /// Hides the base method with new so the chain keeps the MySqlWhere type; the as cast
        /// yields null if the base result is not a MySqlWhere.
        /// </summary>
        public new MySqlWhere OpenCurveBracket() 
        {
            return base.OpenCurveBracket() as MySqlWhere;
        }

        public new MySqlWhere CloseCurveBracket() 
        {
            return base.CloseCurveBracket() as MySqlWhere;
        }

        public new MySqlWhere And() 
        {
            return base.And() as MySqlWhere;
        }

        public new MySqlWhere Or() 
        {
            return base.Or() as MySqlWhere;
        }

        /// <summary>
        /// Advanced overload that takes the MySQL type directly; the value returned by the complex
        /// condition is dropped and this is returned, so calls can be chained.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere Between(
            MySqlDbType mySqlDbType, object leftValue,
            object minValue, object maxValue)
        {
            ComplexConditionComponent.Between(
                mySqlDbType, leftValue, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// Same as the overload above, but also hands back the created condition through cond so
        /// the caller can change its operands later.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere Between(
            MySqlDbType mySqlDbType, object leftValue,
            object minValue, object maxValue, 
            out BetweenCondition cond)
        {
            ComplexConditionComponent.Between(
                mySqlDbType, leftValue, 
                minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// Adds left op right to the complex condition, using mySqlDbType to build the operand
        /// components.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere Compare(
            MySqlDbType mySqlDbType, 
            object leftValue, ComparisonOperator op, object rightValue)
        {
            ComplexConditionComponent.Compare(
                mySqlDbType, leftValue, op, rightValue);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere Compare(
            MySqlDbType mySqlDbType, object leftValue, 
            ComparisonOperator op, object rightValue,
            out ComparisonCondition cond)
        {
            ComplexConditionComponent.Compare(
                mySqlDbType, leftValue, op, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// rightValues is params, so a call such as In(type, col, 1, 2, 3) passes a three-element
        /// array straight through to the complex condition.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere In(
            MySqlDbType mySqlDbType, 
            object leftValue, params object[] rightValues)
        {
            ComplexConditionComponent.In(
                mySqlDbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// cond comes first here because a params array must be the last parameter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere In(
            out InCondition cond, MySqlDbType mySqlDbType, object leftValue, 
            params object[] rightValues)
        {
            ComplexConditionComponent.In(
                out cond, mySqlDbType, leftValue, rightValues);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere Like(
            MySqlDbType mySqlDbType, 
            object leftValue, object rightValue)
        {
            ComplexConditionComponent.Like(mySqlDbType, leftValue, rightValue);
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual MySqlWhere Like(
            MySqlDbType mySqlDbType, 
            object leftValue, object rightValue,
            out LikeCondition cond)
        {
            ComplexConditionComponent.Like(
                mySqlDbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// The column serves twice: its DbType chooses the MySQL type, and the column object itself
        /// becomes the left operand.
        /// </summary>
        public MySqlWhere Between(Column column, object minValue, object maxValue)
        {
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Out arguments must match the parameter type exactly, so this call binds to the DbType
        /// overload whose out parameter is the common BetweenCondition, and that overload maps the
        /// type.
        /// </summary>
        public MySqlWhere Between(
            Column column, object minValue, object maxValue,
            out Telremex.Data.Common.BetweenCondition cond)
        {
            return Between(column.DbType, column, minValue, maxValue, out cond);
        }

        /// <summary>
        /// Hidden from IntelliSense; maps a provider-neutral DbType to the mapper's default
        /// MySqlDbType and forwards to the virtual overload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere Between(
            DbType dbType, object leftValue,
            object minValue, object maxValue)
        {
            return Between(
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, minValue, maxValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere Between(
            DbType dbType, object leftValue,
            object minValue, object maxValue, out Telremex.Data.Common.BetweenCondition cond)
        {
            // An out argument cannot be passed through a base-typed variable, so the nested type
            // is captured first and then upcast into the common-typed cond.
            BetweenCondition innerCond = null;
            MySqlWhere result = Between(
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, minValue, maxValue, out innerCond);
            cond = innerCond;
            return result;
        }

        /// <summary>
        /// Left operand is the column; the comparison uses the column's DbType, which the DbType
        /// overload maps to a MySQL type.
        /// </summary>
        public MySqlWhere Compare(
            Column column, ComparisonOperator op, object value)
        {
            return Compare(column.DbType, column, op, value);
        }

        public MySqlWhere Compare(
            Column column, ComparisonOperator op, object value,
            out Telremex.Data.Common.ComparisonCondition cond)
        {
            return Compare(column.DbType, column, op, value, out cond);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere Compare(
            DbType dbType, object leftValue, 
            ComparisonOperator op, object rightValue)
        {
            return Compare(
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, op, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere Compare(
            DbType dbType, object leftValue, 
            ComparisonOperator op, object rightValue,
            out Telremex.Data.Common.ComparisonCondition cond)
        {
            // Same capture-then-upcast step as in the Between overload, because the out parameter
            // types differ.
            ComparisonCondition innerCond = null;
            MySqlWhere result = Compare(
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, op, rightValue, out innerCond);
            cond = innerCond;
            return result;
        }

        /// <summary>
        /// column.DbType selects the DbType overload, which maps the type before the values reach
        /// the complex condition.
        /// </summary>
        public MySqlWhere In(Column column, params object[] rightValues)
        {
            return In(column.DbType, column, rightValues);
        }

        public MySqlWhere In(
            out Telremex.Data.Common.InCondition cond, Column column, params object[] rightValues)
        {
            return In(out cond, column.DbType, column, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere In(
            DbType dbType, object leftValue, params object[] rightValues)
        {
            return In(
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, rightValues);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere In(
            out Telremex.Data.Common.InCondition cond, DbType dbType, 
            object leftValue, params object[] rightValues)
        {
            // Captures the nested InCondition and upcasts it to the common InCondition for the
            // caller.
            InCondition innerCond = null;
            MySqlWhere result = In(
                out innerCond, 
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, rightValues);
            cond = innerCond;
            return result;
        }

        /// <summary>
        /// Uses the column as the left operand and value as the LIKE pattern operand.
        /// </summary>
        public MySqlWhere Like(Column column, object value)
        {
            return Like(column.DbType, column, value);
        }

        public MySqlWhere Like(
            Column column, object value,
            out Telremex.Data.Common.LikeCondition cond)
        {
            return Like(column.DbType, column, value, out cond);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere Like(
            DbType dbType, object leftValue, object rightValue)
        {
            return Like(
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, rightValue);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MySqlWhere Like(
            DbType dbType, object leftValue, object rightValue, 
            out Telremex.Data.Common.LikeCondition cond)
        {
            // Captures the nested LikeCondition and upcasts it to the common type for the caller.
            LikeCondition innerCond = null;
            MySqlWhere result = Like(
                MySqlDbTypeMapper.Instance.GetDefaultMySqlDbType(dbType),
                leftValue, rightValue, out innerCond);
            cond = innerCond;
            return result;
        }

        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// Shares its name with the common BetweenCondition, so inside MySqlWhere the bare name
        /// means this nested type; the public overloads above qualify the common type for that
        /// reason.
        /// </summary>
        public abstract class BetweenCondition : Telremex.Data.Common.BetweenCondition
        {
            protected BetweenCondition(ISqlContainer container) : base(container) { }

            /// <summary>
            /// One hook builds the left, minimum and maximum components, so a subclass controls how
            /// all three operands become SQL.
            /// </summary>
            protected abstract ISqlComponent CreateExpressionComponent(object value);

            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// != on object compares references, so setting the same instance again does nothing,
            /// while an equal value in a different boxed object rebuilds the component. Null throws
            /// only when it differs from the stored value, so passing null while the field is still
            /// null is silently ignored. This setter removes the old component but does not insert
            /// the new one; the Add methods below do that.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftOperand != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.leftOperand = value;
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Same replace rule for the lower bound: store the value, drop the old component,
            /// build the new one.
            /// </summary>
            protected override void SetMinValue(object value)
            {
                if (this.minValue != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.minValue = value;
                    if (this.minComponent != null)
                    {
                        this.RemoveComponent(this.minComponent);
                    }
                    this.minComponent = CreateMinComponent(value);
                }
            }

            /// <summary>
            /// Same replace rule for the upper bound.
            /// </summary>
            protected override void SetMaxValue(object value)
            {
                if (this.maxValue != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.maxValue = value;
                    if (this.maxComponent != null)
                    {
                        this.RemoveComponent(this.maxComponent);
                    }
                    this.maxComponent = CreateMaxComponent(value);
                }
            }

            /// <summary>
            /// All three factory overrides route to CreateExpressionComponent, so any change to
            /// component building belongs in that one hook.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return CreateExpressionComponent(value);
            }

            protected override ISqlComponent CreateMinComponent(object value)
            {
                return CreateExpressionComponent(value);
            }

            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return CreateExpressionComponent(value);
            }

            /// <summary>
            /// Settable only within the assembly or by subclasses, so the type is fixed by whoever
            /// creates the condition.
            /// </summary>
            /// <summary>
            /// Places the left operand first; the minimum and maximum are placed after BETWEEN and
            /// AND.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            /// <summary>
            /// Appends the minimum component and then lets the base arrange it after BETWEEN;
            /// SetMinValue must have run first, or a null component is inserted.
            /// </summary>
            protected void AddMinValueComponent()
            {
                this.InsertLast(this.minComponent);
                this.ArrangeMinComponent();
            }

            /// <summary>
            /// Same for the maximum, which the base arranges after AND.
            /// </summary>
            protected void AddMaxValueComponent()
            {
                this.InsertLast(this.maxComponent);
                this.ArrangeMaxComponent();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType { get; protected internal set; }
        }

        /// <summary>
        /// MySQL comparison condition built on the same operand-replacement pattern as
        /// BetweenCondition.
        /// </summary>
        public abstract class ComparisonCondition : Telremex.Data.Common.ComparisonCondition
        {
            /// <summary>
            /// A comparison built without an operator defaults to Equal.
            /// </summary>
            protected ComparisonCondition(ISqlContainer container) : this(ComparisonOperator.Equal, container) { }

            protected ComparisonCondition(ComparisonOperator op, ISqlContainer container) : base(op, container) { }

            protected abstract ISqlComponent CreateExpressionComponent(object value);

            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Reference-based change check as in BetweenCondition: null throws only if it differs
            /// from the stored operand, and the new component is built but not inserted.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftOperand != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.leftOperand = value;
                    if (this.leftOperandComponent != null)
                    {
                        this.RemoveComponent(this.leftOperandComponent);
                    }
                    this.leftOperandComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Same rule for the right operand; AddRightOperandComponent places it afterwards.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (this.rightOperand != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.rightOperand = value;
                    if (this.rightOperandComponent != null)
                    {
                        this.RemoveComponent(this.rightOperandComponent);
                    }
                    this.rightOperandComponent = CreateRightComponent(value);
                }
            }

            /// <summary>
            /// Both sides use the same expression hook, so a column or a literal becomes SQL the
            /// same way on either side.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value) 
            {
                return CreateExpressionComponent(value);
            }
            
            protected override ISqlComponent CreateRightComponent(object value) 
            {
                return CreateExpressionComponent(value);
            }

            /// <summary>
            /// Places the left operand first and the right operand last, after the operator.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            /// <summary>
            /// Appends the current right component after the operator; call it after
            /// SetRightOperand so the field is set.
            /// </summary>
            protected void AddRightOperandComponent()
            {
                this.InsertLast(this.rightOperandComponent);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType { get; protected internal set; }
        }

        /// <summary>
        /// Redeclares the condition methods with new abstract versions that take a MySqlDbType and
        /// return the MySQL type; MySqlWhere calls these and ignores their return value.
        /// </summary>
        protected internal abstract class ComplexCondition : Telremex.Data.Common.ComplexCondition
        {
            public abstract new MySqlWhere.ComplexCondition Between(
                MySqlDbType mySqlDbType,
                object leftValue, object minValue, object maxValue);

            public abstract new MySqlWhere.ComplexCondition Between(
                MySqlDbType mySqlDbType, object leftValue,
                object minValue, object maxValue, out BetweenCondition cond);

            public abstract new MySqlWhere.ComplexCondition Compare(
                MySqlDbType mySqlDbType, object leftValue,
                ComparisonOperator op, object rightValue);

            public abstract new MySqlWhere.ComplexCondition Compare(
                MySqlDbType mySqlDbType, object leftValue,
                ComparisonOperator op, object rightValue, out ComparisonCondition cond);

            public abstract new MySqlWhere.ComplexCondition In(
                MySqlDbType mySqlDbType,
                object leftValue, params object[] rightValues);

            public abstract new MySqlWhere.ComplexCondition In(
                out InCondition cond,
                MySqlDbType mySqlDbType,
                object leftValue, params object[] rightValues);

            public abstract new MySqlWhere.ComplexCondition Like(
                MySqlDbType mySqlDbType,
                object leftValue, object rightValue);

            public abstract new MySqlWhere.ComplexCondition Like(
                MySqlDbType mySqlDbType,
                object leftValue, object rightValue,
                out LikeCondition cond);

            protected ComplexCondition(ISqlContainer container) : base(container) { }

            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }
        }

        /// <summary>
        /// MySQL IN condition; only the left operand has a setter here, and the right values are
        /// built through CreateRightComponent.
        /// </summary>
        public abstract class InCondition : Telremex.Data.Common.InCondition
        {
            protected InCondition(ISqlContainer container) : base(container) { }

            /// <summary>
            /// This hook takes a container, so each component can be created under the container it
            /// belongs to.
            /// </summary>
            protected abstract ISqlComponent CreateExpressionComponent(ISqlContainer container, object value);

            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Same reference-based replacement as the other conditions; null throws only when it
            /// differs from the stored left value.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftValue != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.leftValue = value;
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// The left operand is built with this condition as its container.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return CreateExpressionComponent(this, value);
            }

            /// <summary>
            /// Right-hand values are built under the container passed in by the base, which may
            /// differ from this condition.
            /// </summary>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateExpressionComponent(container, value);
            }

            /// <summary>
            /// Places the left operand first, before IN and the value list.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType { get; protected internal set; }
        }

        /// <summary>
        /// MySQL LIKE condition: left operand, then the pattern as the right operand.
        /// </summary>
        public abstract class LikeCondition : Telremex.Data.Common.LikeCondition
        {
            protected LikeCondition(ISqlContainer container) : base(container) { }

            protected abstract ISqlComponent CreateExpressionComponent(object value);

            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            /// <summary>
            /// Replaces the left component when a different reference arrives; null throws only if
            /// it differs from the stored value.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftValue != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.leftValue = value;
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    this.leftComponent = CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Same replacement for the pattern; AddRightOperandComponent inserts and arranges it
            /// afterwards.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (this.rightValue != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    this.rightValue = value;
                    if (this.rightComponent != null)
                    {
                        this.RemoveComponent(this.rightComponent);
                    }
                    this.rightComponent = CreateRightComponent(value);
                }
            }

            /// <summary>
            /// Left side and pattern share one expression hook.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return CreateExpressionComponent(value);
            }

            protected override ISqlComponent CreateRightComponent(object value)
            {
                return CreateExpressionComponent(value);
            }

            /// <summary>
            /// Places the left operand first and the pattern after LIKE.
            /// </summary>
            protected void AddLeftOperandComponent(ISqlComponent component)
            {
                this.InsertFirst(component);
            }

            /// <summary>
            /// Appends the pattern component and then lets the base arrange it after LIKE;
            /// SetRightOperand must run first so rightComponent is not null.
            /// </summary>
            protected void AddRightOperandComponent()
            {
                this.InsertLast(this.rightComponent);
                this.ArrangeRightComponent();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public MySqlDbType MySqlDbType { get; protected internal set; }
        }
    }
}
