/*
 * Builds the conditions of a join's ON clause for Oracle: comparisons, BETWEEN, IN and LIKE tests
 * over columns of a shared collection of selected tables and over literal values, combined with
 * AND, OR and brackets. OracleJoinOn is the fluent front end; it passes each call to a private
 * complex condition, turning a DbType into an OracleDbType on the way. The complex condition
 * creates the nested condition types, and each of them turns a Column operand into the matching
 * select column from the shared table collection, or wraps any other value in a typed value
 * component. Every object holds the same OracleSelectTableCollection. The complex condition also
 * listens to that collection and drops conditions that use columns of a table once that table is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Oracle.DataAccess.Client;

using Telremex.Collections;
using Telremex.Data;
using Telremex.Data.Common;
using Common = Telremex.Data.Common;
using CommonCondition = Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Conditions
{
    /// <summary>
    /// Fluent ON-clause builder. Every condition method returns this object so calls can be
    /// chained, and the real work is done by the OracleJoinOnComplexCondition reached through
    /// Translated. The Oracle-typed overloads therefore need that complex condition to exist, or
    /// Translated is null and the call fails.
    /// </summary>
    public sealed class OracleJoinOn : On
    {
        #region Fields

        /// <summary>
        /// Tables the join can refer to. The same collection is passed to the complex condition
        /// and, through it, to every condition it creates, so Column operands are looked up in it.
        /// </summary>
        private OracleSelectTableCollection _tables;

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Tables property with the Oracle-specific collection type. Assigning it
        /// keeps this object and its complex condition on the same collection.
        /// </summary>
        internal new OracleSelectTableCollection Tables
        {
            get { return this._tables; }
            set
            {
                // The reference comparison skips the forwarding when the same collection is
                // assigned again. Forwarding would otherwise make the complex condition treat it
                // as a change.
                if (this._tables != value)
                {
                    this._tables = value;
                    // Without a complex condition there is nothing to forward to; the new
                    // collection is only kept in the field until one exists.
                    if (this.Translated != null)
                    {
                        // The complex condition's setter clears its components and moves its event
                        // subscription when the collection changes, so replacing the tables here
                        // discards conditions already built.
                        this.Translated.Tables = value;
                    }
                }
            }
        }
        /// <summary>
        /// Typed view of the inherited complexCondition field. The as cast yields null when that
        /// field holds anything other than an OracleJoinOnComplexCondition, including before one
        /// has been created.
        /// </summary>
        private new OracleJoinOnComplexCondition Translated
        {
            get
            {
                return this.complexCondition as OracleJoinOnComplexCondition;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// The base constructor runs first with the container. The tables are assigned afterwards
        /// through the property, so the value also reaches any complex condition that already
        /// exists by then.
        /// </summary>
        public OracleJoinOn(OracleSelectTableCollection tables, ISqlContainer container)
            : base(container)
        {
            this.Tables = tables;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Bracket and connective wrappers only narrow the base return type for chaining; the as
        /// cast returns null if the base hands back an object that is not an OracleJoinOn.
        /// </summary>
        public new OracleJoinOn OpenCurveBracket()
        {
            return base.OpenCurveBracket() as OracleJoinOn;
        }

        public new OracleJoinOn CloseCurveBracket()
        {
            return base.CloseCurveBracket() as OracleJoinOn;
        }

        /// <summary>
        /// Adds the AND connective between the previous and the next condition. The result is
        /// narrowed to OracleJoinOn so Oracle-specific methods can follow in the same chain.
        /// </summary>
        public new OracleJoinOn And()
        {
            return base.And() as OracleJoinOn;
        }

        public new OracleJoinOn Or()
        {
            return base.Or() as OracleJoinOn;
        }

        /// <summary>
        /// Oracle-typed overloads are the end point of every other overload below. They hand the
        /// operands straight to the complex condition and return this rather than the complex
        /// condition, so the chain stays on the public type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Between(
            OracleDbType oracleDbType,
            object leftValue,
            object minValue,
            object maxValue
            )
        {
            // The complex condition returns itself, which is ignored here. The new
            // BetweenCondition is created inside it with the complex condition as its container.
            this.Translated.Between(
                oracleDbType, leftValue, minValue, maxValue
                );
            return this;
        }

        /// <summary>
        /// Same as the overload above, and also hands back the created nested BetweenCondition so
        /// the caller can change its operands later.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Between(
            OracleDbType oracleDbType,
            object leftValue,
            object minValue,
            object maxValue,
            out BetweenCondition cond
            )
        {
            this.Translated.Between(
                oracleDbType, leftValue, minValue, maxValue, out cond
                );
            return this;
        }

        /// <summary>
        /// Records leftValue op rightValue. leftValue and rightValue may each be a Column, which
        /// becomes a select column, or a literal, which becomes a value component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Compare(
            OracleDbType oracleDbType,
            object leftValue,
            ComparisonOperator op,
            object rightValue
            )
        {
            this.Translated.Compare(
                oracleDbType, leftValue, op, rightValue
                );
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Compare(
            OracleDbType oracleDbType,
            object leftValue,
            ComparisonOperator op,
            object rightValue,
            out ComparisonCondition cond
            )
        {
            this.Translated.Compare(
                oracleDbType, leftValue, op, rightValue, out cond
                );
            return this;
        }

        /// <summary>
        /// IN test of leftValue against rightValues. The params array is passed on as one array and
        /// appended to the condition's right operand list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn In(
            OracleDbType oracleDbType,
            object leftValue,
            params object[] rightValues
            )
        {
            this.Translated.In(
                oracleDbType, leftValue, rightValues
                );
            return this;
        }

        /// <summary>
        /// The out parameter comes first because a params array must be the last parameter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn In(
            out InCondition cond,
            OracleDbType oracleDbType,
            object leftValue,
            params object[] rightValues
            )
        {
            this.Translated.In(
                out cond, oracleDbType, leftValue, rightValues
                );
            return this;
        }

        /// <summary>
        /// LIKE test; the pattern in rightValue is passed on unchanged, with no escaping or
        /// wildcards added here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Like(
            OracleDbType oracleDbType,
            object leftValue,
            object rightValue
            )
        {
            this.Translated.Like(
                oracleDbType, leftValue, rightValue
                );
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OracleJoinOn Like(
            OracleDbType oracleDbType,
            object leftValue,
            object rightValue,
            out LikeCondition cond
            )
        {
            this.Translated.Like(
                oracleDbType, leftValue, rightValue, out cond
                );
            return this;
        }

        /// <summary>
        /// Column convenience overloads use the column both as the left operand and, through its
        /// DbType, as the source of the parameter type. So Between(col, 1, 10) becomes
        /// Between(col.DbType, col, 1, 10) and then the Oracle-typed overload.
        /// </summary>
        public OracleJoinOn Between(
            Column column,
            object minValue,
            object maxValue
            )
        {
            return this.Between(
                column.DbType, column, minValue, maxValue
                );
        }

        /// <summary>
        /// The out argument has the common BetweenCondition type, and out arguments must match
        /// exactly, so this call resolves to the DbType overload with the common out type below.
        /// </summary>
        public OracleJoinOn Between(
            Column column,
            object minValue,
            object maxValue,
            out CommonCondition::BetweenCondition cond
            )
        {
            return this.Between(
                column.DbType, column, minValue, maxValue, out cond
                );
        }

        /// <summary>
        /// DbType overloads map the generic type to Oracle's default through OracleTypeMapper, then
        /// forward to the Oracle-typed overload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn Between(
            DbType dbType,
            object leftValue,
            object minValue,
            object maxValue
            )
        {
            return this.Between(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                minValue,
                maxValue
                );
        }

        /// <summary>
        /// Bridges the two BetweenCondition types. The Oracle-typed overload returns the nested
        /// type, while this one exposes the common base type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn Between(
            DbType dbType,
            object leftValue,
            object minValue,
            object maxValue,
            out CommonCondition::BetweenCondition cond
            )
        {
            // A local of the nested type is needed because an out argument cannot be passed as a
            // variable of its base type. It is copied to cond once the call returns.
            BetweenCondition betweenCond = null;
            OracleJoinOn onCond = this.Between(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                minValue,
                maxValue,
                out betweenCond
                );
            cond = betweenCond;
            return onCond;
        }

        /// <summary>
        /// Compares the column with a value or another Column under the given operator, taking the
        /// parameter type from the column.
        /// </summary>
        public OracleJoinOn Compare(
            Column column,
            ComparisonOperator op,
            object value
            )
        {
            return this.Compare(
                column.DbType, column, op, value
                );
        }

        /// <summary>
        /// Resolves to the DbType overload with the common out type, for the same exact-match
        /// reason as the Between overload above.
        /// </summary>
        public OracleJoinOn Compare(
            Column column,
            ComparisonOperator op,
            object value,
            out CommonCondition::ComparisonCondition cond
            )
        {
            return this.Compare(
                column.DbType, column, op, value, out cond
                );
        }

        /// <summary>
        /// Maps dbType to its default OracleDbType and forwards, without returning the created
        /// condition.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn Compare(
            DbType dbType,
            object leftValue,
            ComparisonOperator op,
            object rightValue
            )
        {
            return this.Compare(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                op,
                rightValue
                );
        }

        /// <summary>
        /// Same exact-type out bridging as Between: the nested ComparisonCondition is received in a
        /// local and then exposed as the common base type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn Compare(
            DbType dbType,
            object leftValue,
            ComparisonOperator op,
            object rightValue,
            out CommonCondition::ComparisonCondition cond
            )
        {
            // Holds the nested-type result that the out parameter of the Oracle-typed overload
            // requires.
            ComparisonCondition comparisonCond = null;
            OracleJoinOn onCond = this.Compare(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                op,
                rightValue,
                out comparisonCond
                );
            cond = comparisonCond;
            return onCond;
        }

        /// <summary>
        /// IN over a column. rightValues is forwarded as the array itself, so an empty call still
        /// creates an IN condition, with no right operands.
        /// </summary>
        public OracleJoinOn In(
            Column column,
            params object[] rightValues)
        {
            return this.In(
                column.DbType,
                column,
                rightValues
                );
        }

        /// <summary>
        /// The out parameter stays first, since params has to be last. It forwards to the DbType
        /// overload with the common out type.
        /// </summary>
        public OracleJoinOn In(
            out CommonCondition::InCondition cond,
            Column column,
            params object[] rightValues)
        {
            return this.In(
                out cond,
                column.DbType,
                column,
                rightValues
                );
        }

        /// <summary>
        /// Maps the DbType, then forwards to the Oracle-typed IN overload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn In(
            DbType dbType,
            object leftValue,
            params object[] rightValues
            )
        {
            return this.In(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                rightValues
                );
        }

        /// <summary>
        /// Receives the nested InCondition in a local and exposes it through the common-typed out
        /// parameter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn In(
            out CommonCondition::InCondition cond,
            DbType dbType,
            object leftValue,
            params object[] rightValues
            )
        {
            InCondition inCond = null;
            OracleJoinOn onCond = this.In(
                out inCond,
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                rightValues
                );
            cond = inCond;
            return onCond;
        }

        /// <summary>
        /// LIKE with the column on the left. The pattern value's runtime type sets the parameter
        /// type of its own component, not the column's type.
        /// </summary>
        public OracleJoinOn Like(
            Column column,
            object value
            )
        {
            return this.Like(
                column.DbType, column, value
                );
        }

        /// <summary>
        /// Forwards to the DbType LIKE overload that has the common out type.
        /// </summary>
        public OracleJoinOn Like(
            Column column,
            object value,
            out CommonCondition::LikeCondition cond
            )
        {
            return this.Like(
                column.DbType, column, value, out cond
                );
        }

        /// <summary>
        /// Maps dbType through OracleTypeMapper and forwards to the Oracle-typed LIKE overload.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn Like(
            DbType dbType,
            object leftValue,
            object rightValue
            )
        {
            return this.Like(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                rightValue
                );
        }

        /// <summary>
        /// Same nested-to-common out bridging as the other DbType overloads with an out parameter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleJoinOn Like(
            DbType dbType,
            object leftValue,
            object rightValue,
            out CommonCondition::LikeCondition cond
            )
        {
            // Local of the nested LikeCondition type, copied to cond after the call.
            LikeCondition likeCond = null;
            OracleJoinOn onCond = this.Like(
                OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                leftValue,
                rightValue,
                out likeCond
                );
            cond = likeCond;
            return onCond;
        }

        /// <summary>
        /// Supplies the Oracle data factory to the base class, so anything the base builds through
        /// the factory is Oracle-specific.
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Hook through which the base class obtains its complex condition. This override supplies
        /// the Oracle version, which shares this object's table collection.
        /// </summary>
        protected override void CreateComplexCondition()
        {
            // The new instance is not assigned here. It gets this object as its container, and
            // Translated later finds it through the inherited complexCondition field. If _tables
            // is still null at this point, the complex condition starts without a collection until
            // the Tables property forwards one.
            new OracleJoinOnComplexCondition(
                this._tables, this
                );
        }

        #endregion

        #region Nested type: ComparisonCondition

        /// <summary>
        /// Binary comparison with one left and one right operand component around a
        /// ComparisonOperatorComponent. Column operands become select columns found in the shared
        /// table collection; other values become OracleValueComponents.
        /// </summary>
        public sealed class ComparisonCondition : CommonCondition::ComparisonCondition
        {
            #region Fields

            /// <summary>
            /// Collection used by CreateComponent to find the select column of a Column operand.
            /// </summary>
            private OracleSelectTableCollection _tables;
            /// <summary>
            /// Oracle parameter type of this condition. CreateComponent overwrites it each time an
            /// operand component is built, so it follows the operand created most recently.
            /// </summary>
            private OracleDbType _oracleDbType;

            #endregion

            #region Properties

            /// <summary>
            /// Hidden from editors. The setter is protected internal so the complex condition in
            /// this assembly can set it before assigning operands.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public OracleDbType OracleDbType
            {
                get { return this._oracleDbType; }
                protected internal set { this._oracleDbType = value; }
            }

            #endregion

            #region Construction

            /// <summary>
            /// With no operator given, the comparison defaults to Equal.
            /// </summary>
            public ComparisonCondition(
                OracleSelectTableCollection tables,
                ISqlContainer container
                )
                : base(ComparisonOperator.Equal, container)
            {
                this._tables = tables;
            }

            /// <summary>
            /// Operator chosen by the caller. The table collection is only kept for resolving
            /// Column operands.
            /// </summary>
            public ComparisonCondition(
                ComparisonOperator op,
                OracleSelectTableCollection tables,
                ISqlContainer container
                )
                : base(op, container)
            {
                this._tables = tables;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Makes the base comparison build its parts through the Oracle factory.
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Replacing the left operand discards the old component and builds a new one, so there
            /// is at most one left component at any time.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                // The != on object compares references, so a second, separately boxed 5 counts as
                // a new value and rebuilds the component, while passing the same reference again
                // does nothing.
                if (this.leftOperand != value)
                {
                    // Null is reported through ExceptionHelper before any field changes.
                    // CreateComponent's null branch is therefore not reached by this path.
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    // The raw value is stored before the component is rebuilt. CreateLeftComponent
                    // receives it as its argument, not from this field.
                    this.leftOperand = value;
                    //remove old left operand
                    if (this.leftOperandComponent != null)
                    {
                        // The old component leaves the container before the new one is created, so
                        // the comparison never holds two left operands.
                        this.RemoveComponent(this.leftOperandComponent);
                    }
                    //create new left operand component
                    this.leftOperandComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Mirrors SetLeftOperand for the right side, with the same reference test, null
            /// rejection and replace order.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (this.rightOperand != value)
                {
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    this.rightOperand = value;
                    //remove old right operand
                    if (this.rightOperandComponent != null)
                    {
                        this.RemoveComponent(this.rightOperandComponent);
                    }
                    //create new right operand component
                    this.rightOperandComponent = this.CreateRightComponent(value);
                }
            }

            /// <summary>
            /// Keeps the children in the order left, operator, right. Left operands are inserted
            /// first and right operands last, and operator components go to the base class.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                // Only Oracle select columns and Oracle value components may be operands. Any
                // other type is rejected below unless it is a ComparisonOperatorComponent.
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    // A component already recorded as the left operand is placed only if it is not
                    // yet sited in this container, so it is never inserted twice.
                    if (component == this.leftOperandComponent)
                    {
                        // Site null means the component belongs to no container yet, and a
                        // different Site.Container means it sits elsewhere. Either way it is
                        // inserted first.
                        if (this.leftOperandComponent.Site == null || this.leftOperandComponent.Site.Container != (ISqlContainer)this)
                        {
                            this.InsertFirst(this.leftOperandComponent);
                        }
                    }
                    else if (component == this.rightOperandComponent)
                    {
                        if (this.rightOperandComponent.Site == null || this.rightOperandComponent.Site.Container != (ISqlContainer)this)
                        {
                            this.InsertLast(this.rightOperandComponent);
                        }
                    }
                    else
                    {
                        // A component not yet recorded fills the first empty slot, left before
                        // right. On an empty comparison, the first such component added becomes
                        // left and the second becomes right.
                        if (this.leftOperandComponent == null)
                        {
                            this.leftOperandComponent = component;
                            this.InsertFirst(this.leftOperandComponent);
                        }
                        else if (this.rightOperandComponent == null)
                        {
                            this.rightOperandComponent = component;
                            this.InsertLast(this.rightOperandComponent);
                        }
                        else
                        {
                            // Both operand slots are taken, so a third operand component is
                            // reported as already existing.
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is ComparisonOperatorComponent)
                {
                    // Operator components are left to the base comparison to place between the
                    // operands.
                    base.AddComponent(component);
                }
                else
                {
                    // Every other component type is reported together with the three types this
                    // condition accepts.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] {
                            typeof(OracleSelectColumn),
                            typeof(OracleValueComponent),
                            typeof(ComparisonOperatorComponent)
                        }
                        );
                }
            }

            /// <summary>
            /// Left and right operands are built the same way; only the slot they are assigned to
            /// differs.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponent(value);
            }
            /// <summary>
            /// Creates sql components according to the value given.
            /// </summary>
            /// <param name="value">An instance of Column, or object value.</param>
            /// <returns>A sql component instance that can be used for sql builder. </returns>
            private ISqlComponent CreateComponent(object value)
            {
                ISqlComponent ret = null;
                // Column operands are not rendered directly. They are matched to the select column
                // the join already holds for them.
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn sc = null;
                    try
                    {
                        // The table is looked up by the column's DataSchema, then the column
                        // within that table. If _tables is null or the table is absent, the lookup
                        // can throw, and that is caught below.
                        sc = this._tables[column.DataSchema].Columns[column];
                        if (sc == null)
                        {
                            // A null result is turned into an exception, so a missing column and a
                            // failed lookup both end in the single column-not-found report.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Reports the column by name, whichever of the two failures occurred.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // Wraps the select column in OnSelectColumn, which renders only its qualified
                    // name, and sites the wrapper in this comparison.
                    ret = new OnSelectColumn(sc, this as ISqlContainer);
                    // For a column, the parameter type comes from the column's DbType, not from
                    // any runtime value.
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else
                {
                    // A literal's parameter type is mapped from its runtime type. A string and an
                    // int, for example, get whatever defaults OracleTypeMapper gives for their
                    // types.
                    if (value != null)
                    {
                        this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                        ret = new OracleValueComponent(
                            this.OracleDbType, value, this as ISqlContainer
                            );
                    }
                    else
                    {
                        // Null has no runtime type to map, so OracleDbType.Object is used and the
                        // null value is still wrapped.
                        this.OracleDbType = OracleDbType.Object;
                        ret = new OracleValueComponent(
                            this.OracleDbType, value, this as ISqlContainer
                            );
                    }
                }
                return ret;
            }

            #endregion
        }

        #endregion

        #region Nested type: OnSelectColumn

        /// <summary>
        /// Select column used inside ON conditions. Its SQL is the column's qualified name alone.
        /// </summary>
        private sealed class OnSelectColumn : OracleSelectColumn
        {
            #region Construction

            /// <summary>
            /// Copies an existing select column into a new instance sited in the given condition,
            /// leaving the original where it is.
            /// </summary>
            internal OnSelectColumn(OracleSelectColumn column, ISqlContainer container)
                : base(column, container)
            {
            }

            /// <summary>
            /// Builds the select column from a schema column and its table, for cases that have no
            /// existing select column to copy.
            /// </summary>
            internal OnSelectColumn(Column column, OracleSelectTable table, ISqlContainer container)
                : base(column, table, container)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Replaces the base rendering: when changed, the column registers its QualifiedName as
            /// its SQL text with its container.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                // Unchanged columns skip registration, so earlier registered text is kept until
                // Changed is set again.
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        // A column with no container registers nothing, yet is still marked as
                        // built below.
                        container.RegisterSql(this, this.QualifiedName);
                    }
                    // Resetting Changed stops repeated builds from registering the same text
                    // again.
                    this.Changed = false;
                }
                // Always reports success; this builder has no failure path.
                return true;
            }

            #endregion
        }

        #endregion

        #region Nested type: InCondition

        /// <summary>
        /// IN condition. It holds one left operand component of its own; right values are created
        /// through CreateRightComponent in the container the base class passes in.
        /// </summary>
        public sealed class InCondition : CommonCondition::InCondition
        {
            #region Fields

            private OracleSelectTableCollection _tables;
            private OracleDbType _oracleDbType;

            #endregion

            #region Properties

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OracleDbType OracleDbType
            {
                get { return this._oracleDbType; }
                protected internal set { this._oracleDbType = value; }
            }

            #endregion

            #region Construction

            /// <summary>
            /// Stores the table collection for resolving Column operands, whether left or right.
            /// </summary>
            public InCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this._tables = tables;
            }

            #endregion

            #region Methods

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Replaces the left operand only. The right side is a list managed through
            /// RightOperands, so there is no SetRightOperand here.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    this.leftValue = value;
                    //remove old left operand
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    //create new left operand component
                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Accepts a single Oracle operand component, the left one, and passes general SQL
            /// components and containers to the base class.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                // The Oracle types are tested before the general SqlComponent and SqlContainer
                // branch, so they are handled here even if they also match it.
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != (ISqlContainer)this)
                        {
                            this.InsertFirst(this.leftComponent);
                        }
                    }
                    else
                    {
                        // An unrecorded Oracle component becomes the left operand only while that
                        // slot is empty. The return skips the exists report below.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            this.InsertFirst(this.leftComponent);
                            return;
                        }

                        // Once a left operand exists, any other Oracle column or value added
                        // directly to this condition is reported. Right values must go into the
                        // container given to CreateRightComponent.
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                }
                else if (component is SqlComponent || component is SqlContainer)
                {
                    // SQL components and containers, including the container that holds the right
                    // values, are placed by the base class.
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists all four accepted types, matching the two branches above.
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] {
                            typeof(OracleSelectColumn),
                            typeof(OracleValueComponent),
                            typeof(SqlComponent),
                            typeof(SqlContainer)
                        }
                        );
                }
            }

            /// <summary>
            /// The left operand is sited in this condition itself.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(this, value);
            }
            /// <summary>
            /// Right values are sited in whatever container the base class supplies, not
            /// necessarily in this condition.
            /// </summary>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return this.CreateComponent(container, value);
            }
            /// <summary>
            /// Creates sql components according to the value given.
            /// </summary>
            /// <param name="value">An instance of Column, or object value.</param>
            /// <returns>A sql component instance that can be used for sql builder. </returns>
            private ISqlComponent CreateComponent(ISqlContainer container, object value)
            {
                ISqlComponent ret = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn sc = null;
                    try
                    {
                        sc = this._tables[column.DataSchema].Columns[column];
                        if (sc == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    // Unlike the other conditions, the wrapper goes into the container argument,
                    // so a right-hand Column lands next to the other right values.
                    ret = new OnSelectColumn(sc, container);
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else
                {
                    if (value != null)
                    {
                        this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                        ret = new OracleValueComponent(this.OracleDbType, value, container);
                    }
                    else
                    {
                        this.OracleDbType = OracleDbType.Object;
                        ret = new OracleValueComponent(this.OracleDbType, value, container);
                    }
                }
                return ret;
            }

            #endregion
        }

        #endregion

        #region Nested type: BetweenCondition

        /// <summary>
        /// BETWEEN condition with three operand components: left, min and max. Each slot can hold a
        /// Column or a literal.
        /// </summary>
        public sealed class BetweenCondition : CommonCondition::BetweenCondition
        {
            #region Fields

            private OracleSelectTableCollection _tables;
            private OracleDbType _oracleDbType;

            #endregion

            #region Properties

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OracleDbType OracleDbType
            {
                get { return this._oracleDbType; }
                protected internal set { this._oracleDbType = value; }
            }

            #endregion

            #region Construction

            public BetweenCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this._tables = tables;
            }

            #endregion

            #region Methods

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Same replace pattern as the comparison: reference test, null rejection, store,
            /// remove old, build new.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftOperand != value)
                {
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    this.leftOperand = value;
                    //remove old left operand
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    //create new left operand component
                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Replaces the lower bound. A null bound is rejected, so BETWEEN always receives both
            /// ends.
            /// </summary>
            protected override void SetMinValue(object value)
            {
                if (this.minValue != value)
                {
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    this.minValue = value;
                    //remove old min value
                    if (this.minComponent != null)
                    {
                        this.RemoveComponent(this.minComponent);
                    }
                    //create new min value component
                    this.minComponent = this.CreateMinComponent(value);
                }
            }

            /// <summary>
            /// Replaces the upper bound with the same rules as the lower bound.
            /// </summary>
            protected override void SetMaxValue(object value)
            {
                if (this.maxValue != value)
                {
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    this.maxValue = value;
                    //remove old max value
                    if (this.maxComponent != null)
                    {
                        this.RemoveComponent(this.maxComponent);
                    }
                    //create new max value component
                    this.maxComponent = this.CreateMaxComponent(value);
                }
            }

            /// <summary>
            /// Places up to three operand components: left first, then min and max appended at the
            /// end, each followed by its Arrange call.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != (ISqlContainer)this)
                        {
                            this.InsertFirst(this.leftComponent);
                        }
                    }
                    else if (component == this.minComponent)
                    {
                        if (this.minComponent.Site == null || this.minComponent.Site.Container != (ISqlContainer)this)
                        {
                            // Arrange runs right after the append, on the component now in the min
                            // slot.
                            this.InsertLast(this.minComponent); this.ArrangeMinComponent();
                        }
                    }
                    else if (component == this.maxComponent)
                    {
                        if (this.maxComponent.Site == null || this.maxComponent.Site.Container != (ISqlContainer)this)
                        {
                            this.InsertLast(this.maxComponent); this.ArrangeMaxComponent();
                        }
                    }
                    else
                    {
                        // Unrecorded components fill left, then min, then max. On an empty
                        // condition the first three added take those roles, and a fourth is
                        // reported as existing.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            this.InsertFirst(this.leftComponent);
                        }
                        else if (this.minComponent == null)
                        {
                            this.minComponent = component;
                            this.InsertLast(this.minComponent); this.ArrangeMinComponent();
                        }
                        else if (this.maxComponent == null)
                        {
                            this.maxComponent = component;
                            this.InsertLast(this.maxComponent); this.ArrangeMaxComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // Other SQL components, not containers, go to the base BetweenCondition.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] {
                            typeof(OracleSelectColumn),
                            typeof(OracleValueComponent),
                            typeof(SqlComponent)
                        }
                        );
                }
            }

            /// <summary>
            /// All three slots share one factory. The OracleDbType left afterwards comes from
            /// whichever slot was built last.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }
            protected override ISqlComponent CreateMinComponent(object value)
            {
                return this.CreateComponent(value);
            }
            protected override ISqlComponent CreateMaxComponent(object value)
            {
                return this.CreateComponent(value);
            }
            /// <summary>
            /// Creates sql components according to the value given.
            /// </summary>
            /// <param name="value">An instance of Column, or object value.</param>
            /// <returns>A sql component instance that can be used for sql builder. </returns>
            private ISqlComponent CreateComponent(object value)
            {
                ISqlComponent ret = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn sc = null;
                    try
                    {
                        // Same lookup as the comparison: table by DataSchema, then column, with
                        // any failure reported as column not found.
                        sc = this._tables[column.DataSchema].Columns[column];
                        if (sc == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    ret = new OnSelectColumn(sc, this as ISqlContainer);
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else
                {
                    if (value != null)
                    {
                        this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                        ret = new OracleValueComponent(
                            this.OracleDbType, value, this as ISqlContainer
                            );
                    }
                    else
                    {
                        // Null maps to OracleDbType.Object, as in the other conditions.
                        this.OracleDbType = OracleDbType.Object;
                        ret = new OracleValueComponent(
                            this.OracleDbType, value, this as ISqlContainer
                            );
                    }
                }
                return ret;
            }

            #endregion
        }

        #endregion

        #region Nested type: LikeCondition

        /// <summary>
        /// LIKE condition with a left operand and a pattern operand. Both can be Columns or
        /// literals, and both are built by the same factory.
        /// </summary>
        public sealed class LikeCondition : CommonCondition::LikeCondition
        {
            #region Fields

            private OracleSelectTableCollection _tables;
            private OracleDbType _oracleDbType;

            #endregion

            #region Properties

            [EditorBrowsable(EditorBrowsableState.Never)]
            public OracleDbType OracleDbType
            {
                get { return this._oracleDbType; }
                protected internal set { this._oracleDbType = value; }
            }

            #endregion

            #region Construction

            public LikeCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this._tables = tables;
            }
            
            #endregion

            #region Methods

            protected override DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Replaces the left operand using the reference-equality test and null rejection of
            /// the other conditions.
            /// </summary>
            protected override void SetLeftOperand(object value)
            {
                if (this.leftValue != value)
                {
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    this.leftValue = value;
                    //remove old left operand
                    if (this.leftComponent != null)
                    {
                        this.RemoveComponent(this.leftComponent);
                    }
                    //create new left operand component
                    this.leftComponent = this.CreateLeftComponent(value);
                }
            }

            /// <summary>
            /// Replaces the pattern operand. Null is rejected, so a LIKE with no pattern cannot be
            /// recorded this way.
            /// </summary>
            protected override void SetRightOperand(object value)
            {
                if (this.rightValue != value)
                {
                    if (value == null)
                    {
                        ExceptionHelper.ThrowArgumentNull("value");
                    }
                    this.rightValue = value;
                    //remove old right operand
                    if (this.rightComponent != null)
                    {
                        this.RemoveComponent(this.rightComponent);
                    }
                    //create new right operand component
                    this.rightComponent = this.CreateRightComponent(value);
                }
            }

            /// <summary>
            /// Left operands are inserted first. The right operand is appended and then arranged;
            /// other SQL components go to the base class.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is OracleSelectColumn || component is OracleValueComponent)
                {
                    if (component == this.leftComponent)
                    {
                        if (this.leftComponent.Site == null || this.leftComponent.Site.Container != (ISqlContainer)this)
                        {
                            this.InsertFirst(this.leftComponent);
                        }
                    }
                    else if (component == this.rightComponent)
                    {
                        if (this.rightComponent.Site == null || this.rightComponent.Site.Container != (ISqlContainer)this)
                        {
                            // ArrangeRightComponent follows the append, in the same way as the min
                            // and max handling in BetweenCondition.
                            this.InsertLast(this.rightComponent); this.ArrangeRightComponent();
                        }
                    }
                    else
                    {
                        // First empty slot wins, left before right. A third unrecorded operand is
                        // reported as existing.
                        if (this.leftComponent == null)
                        {
                            this.leftComponent = component;
                            this.InsertFirst(this.leftComponent);
                        }
                        else if (this.rightComponent == null)
                        {
                            this.rightComponent = component;
                            this.InsertLast(this.rightComponent); this.ArrangeRightComponent();
                        }
                        else
                        {
                            ExceptionHelper.ThrowComponentExists("component", component, this);
                        }
                    }
                }
                else if (component is SqlComponent)
                {
                    // General SQL components are passed to the base LikeCondition.
                    base.AddComponent(component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponentType(
                        "component",
                        this,
                        new Type[] {
                            typeof(OracleSelectColumn),
                            typeof(OracleValueComponent),
                            typeof(SqlComponent)
                        }
                        );
                }
            }

            /// <summary>
            /// Both operand sides use the one CreateComponent below.
            /// </summary>
            protected override ISqlComponent CreateLeftComponent(object value)
            {
                return this.CreateComponent(value);
            }
            protected override ISqlComponent CreateRightComponent(object value)
            {
                return this.CreateComponent(value);
            }
            /// <summary>
            /// Creates like components according to the value given.
            /// </summary>
            /// <param name="value">An instance of Column, or object value.</param>
            /// <returns>A like component instance that can be used for sql builder. </returns>
            private ISqlComponent CreateComponent(object value)
            {
                ISqlComponent ret = null;
                if (value is Column)
                {
                    Column column = value as Column;
                    OracleSelectColumn sc = null;
                    try
                    {
                        // A column used as a pattern is resolved through the shared tables just
                        // like a left-hand column.
                        sc = this._tables[column.DataSchema].Columns[column];
                        if (sc == null)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }
                    ret = new OnSelectColumn(sc, this as ISqlContainer);
                    this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(column.DbType);
                }
                else
                {
                    if (value != null)
                    {
                        this.OracleDbType = OracleTypeMapper.Instance.GetDefaultOracleDbType(value.GetType());
                        ret = new OracleValueComponent(
                            this.OracleDbType, value, this as ISqlContainer
                            );
                    }
                    else
                    {
                        this.OracleDbType = OracleDbType.Object;
                        ret = new OracleValueComponent(
                            this.OracleDbType, value, this as ISqlContainer
                            );
                    }
                }
                return ret;
            }

            #endregion
        }

        #endregion

        #region Nested type: OracleJoinOnComplexCondition

        /// <summary>
        /// Complex condition behind OracleJoinOn. It creates the Oracle nested conditions with
        /// itself as their container, implements the base factory hooks that take a DbType, and
        /// drops conditions whose columns belong to tables removed from the collection.
        /// </summary>
        private sealed class OracleJoinOnComplexCondition : ComplexCondition
        {
            #region Fields

            /// <summary>
            /// Collection handed to every condition this object creates. Its CollectionChanged
            /// event is subscribed while it is assigned.
            /// </summary>
            private OracleSelectTableCollection _tables;

            #endregion

            #region Properties

            /// <summary>
            /// Swapping collections clears every component and moves the event subscription. The
            /// new value must not be null unless the current one is already null, because the
            /// subscription line dereferences it.
            /// </summary>
            internal new OracleSelectTableCollection Tables
            {
                get { return this._tables; }
                set
                {
                    if (this._tables != value)
                    {
                        // Conditions built against the old tables are discarded with Clear, and
                        // the handler is detached so the old collection no longer triggers
                        // removals here.
                        if (this._tables != null)
                        {
                            // Clear runs before unsubscribing. Both happen only when there was a
                            // previous collection.
                            this.Clear();
                            this._tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(
                                Schema_CollectionChanged
                                );
                        }
                        this._tables = value;
                        // Subscribing lets Schema_CollectionChanged prune conditions when a table
                        // leaves this collection.
                        this._tables.CollectionChanged += new NotifyCollectionChangedEventHandler(
                            Schema_CollectionChanged
                            );
                        // Marks the SQL as needing a rebuild after the components were cleared or
                        // the collection replaced.
                        this.Changed = true;
                    }
                }
            }

            #endregion

            #region Construction

            /// <summary>
            /// Goes through the Tables setter, so the subscription is made at construction. A null
            /// collection is accepted here only because the field starts as null.
            /// </summary>
            public OracleJoinOnComplexCondition(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.Tables = tables;
            }

            #endregion

            #region Others

            /// <summary>
            /// Each builder creates the nested condition with this as its container, sets the
            /// Oracle type, then sets the operands. The condition is not stored or added here, and
            /// the method returns this for chaining.
            /// </summary>
            public new OracleJoinOnComplexCondition Between(
            OracleDbType oracleDbType,
            object leftValue,
            object minValue,
            object maxValue
            )
            {
                // Type first, then left, min and max, the same order as the overload below.
                BetweenCondition cond = new BetweenCondition(this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// Same as above, but the created condition also leaves through the out parameter.
            /// </summary>
            public new OracleJoinOnComplexCondition Between(
                OracleDbType oracleDbType,
                object leftValue,
                object minValue,
                object maxValue,
                out BetweenCondition cond
                )
            {
                // The caller's out variable receives the condition before its operands are set. If
                // an operand is rejected, the out parameter is not assigned, because the method
                // exits with the error.
                cond = new BetweenCondition(this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;
                return this;
            }

            /// <summary>
            /// Comparison using the operator given by the caller, built with the same
            /// type-then-operands order.
            /// </summary>
            public new OracleJoinOnComplexCondition Compare(
                OracleDbType oracleDbType,
                object leftValue,
                ComparisonOperator op,
                object rightValue
                )
            {
                // The operator is fixed in the constructor; only the operands are assigned
                // afterwards.
                ComparisonCondition cond = new ComparisonCondition(op, this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            public new OracleJoinOnComplexCondition Compare(
                OracleDbType oracleDbType,
                object leftValue,
                ComparisonOperator op,
                object rightValue,
                out ComparisonCondition cond
                )
            {
                cond = new ComparisonCondition(op, this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// IN builder. The left operand is set through LeftOperand and the right values are
            /// appended to RightOperands.
            /// </summary>
            public new OracleJoinOnComplexCondition In(
                OracleDbType oracleDbType,
                object leftValue,
                params object[] rightValues
                )
            {
                InCondition cond = new InCondition(this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                // AddRange receives the params array directly. An empty array adds nothing, and a
                // null array is passed on as it is.
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// Same as the IN builder above, also returning the created condition.
            /// </summary>
            public new OracleJoinOnComplexCondition In(
                out InCondition cond,
                OracleDbType oracleDbType,
                object leftValue,
                params object[] rightValues
                )
            {
                cond = new InCondition(this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);
                return this;
            }

            /// <summary>
            /// LIKE builder, setting the type and then the left and pattern operands.
            /// </summary>
            public new OracleJoinOnComplexCondition Like(
                OracleDbType oracleDbType,
                object leftValue,
                object rightValue
                )
            {
                LikeCondition cond = new LikeCondition(this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// LIKE builder that also returns the created condition.
            /// </summary>
            public new OracleJoinOnComplexCondition Like(
                OracleDbType oracleDbType,
                object leftValue,
                object rightValue,
                out LikeCondition cond
                )
            {
                cond = new LikeCondition(this._tables, this);
                cond.OracleDbType = oracleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;
                return this;
            }

            /// <summary>
            /// Oracle factory for the base complex condition.
            /// </summary>
            protected override Common::DataFactory GetDataFactory()
            {
                return OracleDataFactory.Instance;
            }

            /// <summary>
            /// Base hook that takes a DbType. It maps the type to its Oracle default, builds the
            /// nested BetweenCondition through the out overload, and returns it as the common type.
            /// </summary>
            protected override CommonCondition::BetweenCondition CreateBetween(
                DbType dbType,
                object leftValue,
                object minValue,
                object maxValue
                )
            {
                // The nested type is needed for the out argument, then widened on return.
                BetweenCondition cond = null;
                this.Between(
                    OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                    leftValue,
                    minValue,
                    maxValue,
                    out cond
                    );
                return cond;
            }

            /// <summary>
            /// Base hook for comparisons. It maps dbType through OracleTypeMapper and returns the
            /// nested ComparisonCondition as the common type.
            /// </summary>
            protected override CommonCondition::ComparisonCondition CreateCompare(
                DbType dbType,
                object leftValue,
                ComparisonOperator op,
                object rightValue
                )
            {
                ComparisonCondition cond = null;
                this.Compare(
                    OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                    leftValue,
                    op,
                    rightValue,
                    out cond
                    );
                return cond;
            }

            /// <summary>
            /// Base hook for IN. The mapped type and the params array are forwarded to the out
            /// overload.
            /// </summary>
            protected override CommonCondition::InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
            {
                InCondition cond = null;
                this.In(
                    out cond,
                    OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                    leftValue,
                    rightValues
                    );
                return cond;
            }

            /// <summary>
            /// Base hook for LIKE, returning the nested LikeCondition as the common type.
            /// </summary>
            protected override CommonCondition::LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
            {
                LikeCondition cond = null;
                this.Like(
                    OracleTypeMapper.Instance.GetDefaultOracleDbType(dbType),
                    leftValue,
                    rightValue,
                    out cond
                    );
                return cond;
            }

            /// <summary>
            /// Prunes conditions when tables leave the collection. Additions are ignored, since
            /// they cannot invalidate existing conditions.
            /// </summary>
            private void Schema_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only Remove and Reset are handled. Both read the departed tables from
                // e.OldItems.
                if (e.Action == NotifyCollectionChangedAction.Remove
                    || e.Action == NotifyCollectionChangedAction.Reset)
                {
                    List<Column> columns = new List<Column>();
                    List<ISqlComponent> removeList = new List<ISqlComponent>();
                    // Each old item is a key and SelectTableValue pair. The schema columns of
                    // every departed table are gathered into one list.
                    foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> item in e.OldItems)
                    {
                        foreach (Column column in item.Value.Table.Columns.Schema)
                        {
                            columns.Add(column);
                        }
                    }
                    // If no columns were gathered, the component scan is skipped.
                    if (columns.Count > 0)
                    {
                        ICondition cond = null;
                        Column operandColumn = null;
                        // Only direct components that are conditions are checked; brackets and
                        // connectives are left alone.
                        foreach (ISqlComponent component in this.components.Keys)
                        {
                            if (component is ICondition)
                            {
                                cond = component as ICondition;
                                // Operands is cast to object[], so every condition here must
                                // expose its operands as an array. Only operands that are Columns
                                // are compared.
                                foreach (object operand in (object[])cond.Operands)
                                {
                                    if (operand is Column)
                                    {
                                        operandColumn = operand as Column;
                                        // The match is by SourceColumn against the departed schema
                                        // columns. For example, if table B is removed, a
                                        // comparison whose operands include a column whose
                                        // SourceColumn is one of B's schema columns is marked for
                                        // removal.
                                        if (columns.Contains(operandColumn.SourceColumn))
                                        {
                                            removeList.Add(component);
                                            // One matching operand is enough to mark the
                                            // condition, so it is added to the list only once.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Removal happens after the scan because the component collection must not
                        // change while it is being enumerated.
                        foreach (ISqlComponent component in removeList)
                        {
                            this.RemoveComponent(component);
                        }
                        // Changed is set only when something was removed, so an unrelated removal
                        // does not force a rebuild.
                        if (removeList.Count > 0)
                        {
                            this.Changed = true;
                        }
                    }
                }
            }

            #endregion
        }

        #endregion

    }
}
