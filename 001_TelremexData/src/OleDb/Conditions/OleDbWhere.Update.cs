/*
 * Builds the WHERE clause of an OleDb UPDATE statement and ties every condition to one update
 * table, so that Column operands are looked up among that table's columns. OleDbUpdateWhere holds
 * the table and passes it to its nested ComplexCondition. The Between, Compare, In and Like
 * methods on that ComplexCondition create matching condition objects that carry the same table.
 * Each condition turns its operands into components: a Column becomes a nested ColumnComponent
 * once it is found in the table, and any other value becomes an OleDbValueComponent typed from
 * that value. When the table is replaced, the conditions already added are cleared, because they
 * were bound to the old table.
 */
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Columns;
using System.Data;
using System.Data.OleDb;

namespace Telremex.Data.OleDb.Conditions
{
    /// <summary>
    /// Keeps the update table and the complex condition in step: the constructor sets the table,
    /// and any later change of table is pushed down to the condition if one exists.
    /// </summary>
    public sealed class OleDbUpdateWhere : OleDbWhere
    {
        /// <summary>
        /// This is the table against which every nested condition resolves its Column operands, and
        /// it is handed to the complex condition when that condition is created.
        /// </summary>
        private OleDbUpdateTable _table;

        internal OleDbUpdateTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                // Assigning the same reference does nothing, so the condition is not cleared or
                // marked changed without need. A different table is forwarded to the existing
                // condition, which then drops the conditions it built against the old table.
                if (_table != value)
                {
                    _table = value;

                    if (this.condition != null)
                    {
                        ((ComplexCondition)this.condition).Table = value;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the inherited condition member and reads base.complexCondition as this class's
        /// nested ComplexCondition. It yields null when there is no complex condition or when it is
        /// of another type, and the Table setter then skips forwarding.
        /// </summary>
        private new ComplexCondition condition
        {
            get
            {
                return base.complexCondition as ComplexCondition;
            }
        }

        public OleDbUpdateWhere(OleDbUpdateTable table, ISqlContainer container) : base(container)
        {
            // Assigning through the property rather than the field also passes the table to a
            // complex condition that already exists at this point.
            Table = table;
        }

        protected override void CreateComplexCondition()
        {
            // This method keeps no reference to the new instance; the condition property reads
            // base.complexCondition instead.
            new ComplexCondition(_table, this);
        }

        #region ComplexCondition
        /// <summary>
        /// Each factory method builds a condition tied to _table with this as its container and
        /// returns this, so that calls can be chained. The overloads with an out parameter also
        /// hand the new condition back to the caller.
        /// </summary>
        private sealed class ComplexCondition : OleDbWhere.ComplexCondition
        {
            private OleDbUpdateTable _table;

            internal OleDbUpdateTable Table
            {
                get
                {
                    return _table;
                }
                set
                {
                    if (_table != value)
                    {
                        // Conditions that were already added hold the previous table, so they are
                        // cleared. The first assignment, made while _table is still null, keeps
                        // whatever was added.
                        if (_table != null)
                        {
                            base.Clear();
                        }

                        _table = value;
                        // Flags the condition so that its SQL is built again for the new table.
                        base.Changed = true;
                    }
                }
            }

            public ComplexCondition(OleDbUpdateTable table, ISqlContainer container) : base(container)
            {
                _table = table;
            }

            #region Condition functions.
            public override OleDbWhere.ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue)
            {
                // The condition gets this as its container but is held only in a local variable. A
                // caller that needs to adjust it later must use the overload with the out
                // parameter.
                BetweenCondition condition = new BetweenCondition(_table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.MinValue = minValue;
                condition.MaxValue = maxValue;

                return this;
            }

            public override OleDbWhere.ComplexCondition Between(OleDbType oleDbType, object leftValue, object minValue, object maxValue, out OleDbWhere.BetweenCondition cond)
            {
                cond = new BetweenCondition(_table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.MinValue = minValue;
                cond.MaxValue = maxValue;

                return this;
            }

            public override OleDbWhere.ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                // The operator is fixed through the constructor, while the type and operands are
                // set afterwards through properties.
                ComparisonCondition condition = new ComparisonCondition(op, _table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;

                return this;
            }

            public override OleDbWhere.ComplexCondition Compare(OleDbType oleDbType, object leftValue, ComparisonOperator op, object rightValue, out OleDbWhere.ComparisonCondition cond)
            {
                cond = new ComparisonCondition(op, _table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this;
            }

            public override OleDbWhere.ComplexCondition In(OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                InCondition condition = new InCondition(_table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                // rightValues arrives as a params array, and AddRange appends each value in order.
                // A call that passes no values adds no right operands.
                condition.RightOperands.AddRange(rightValues);

                return this;
            }

            /// <summary>
            /// The out parameter comes first because the params parameter rightValues has to be the
            /// last parameter.
            /// </summary>
            public override OleDbWhere.ComplexCondition In(out OleDbWhere.InCondition cond, OleDbType oleDbType, object leftValue, params object[] rightValues)
            {
                cond = new InCondition(_table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperands.AddRange(rightValues);

                return this;
            }

            public override OleDbWhere.ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue)
            {
                LikeCondition condition = new LikeCondition(_table, this);
                condition.OleDbType = oleDbType;
                condition.LeftOperand = leftValue;
                condition.RightOperand = rightValue;

                return this;
            }

            public override OleDbWhere.ComplexCondition Like(OleDbType oleDbType, object leftValue, object rightValue, out OleDbWhere.LikeCondition cond)
            {
                cond = new LikeCondition(_table, this);
                cond.OleDbType = oleDbType;
                cond.LeftOperand = leftValue;
                cond.RightOperand = rightValue;

                return this;
            }
            #endregion


            #region Virtual function.
            /// <summary>
            /// Serves callers that work with DbType: it maps the DbType to its default OleDbType
            /// and goes through the out overload, so the caller gets back the BetweenCondition
            /// bound to the update table.
            /// </summary>
            protected override Telremex.Data.Common.BetweenCondition CreateBetween(System.Data.DbType dbType, object leftValue, object minValue, object maxValue)
            {
                OleDbWhere.BetweenCondition cond = null;
                Between(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, minValue, maxValue, out cond);

                return cond;
            }

            /// <summary>
            /// Works the same way as CreateBetween, but builds a comparison and passes op through
            /// unchanged.
            /// </summary>
            protected override Telremex.Data.Common.ComparisonCondition CreateCompare(System.Data.DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
            {
                OleDbWhere.ComparisonCondition cond = null;
                Compare(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, op, rightValue, out cond);

                return cond;
            }

            /// <summary>
            /// Works the same way as CreateBetween, but passes the whole rightValues array on to
            /// the In overload that has the out parameter.
            /// </summary>
            protected override Telremex.Data.Common.InCondition CreateIn(System.Data.DbType dbType, object leftValue, params object[] rightValues)
            {
                OleDbWhere.InCondition cond = null;
                In(out cond, OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValues);

                return cond;
            }

            /// <summary>
            /// Works the same way as CreateBetween, but builds a LIKE condition from a single right
            /// value.
            /// </summary>
            protected override Telremex.Data.Common.LikeCondition CreateLike(System.Data.DbType dbType, object leftValue, object rightValue)
            {
                OleDbWhere.LikeCondition cond = null;
                Like(OleDbTypeMapper.Instance.GetDefaultOleDbType(dbType), leftValue, rightValue, out cond);

                return cond;
            }
            #endregion
        }
        #endregion

        #region BetweenCondition.
        /// <summary>
        /// A BETWEEN condition whose Column operands must belong to the update table it was created
        /// with.
        /// </summary>
        public sealed class BetweenCondition : OleDbWhere.BetweenCondition
        {
            private OleDbUpdateTable _table;
            /// <summary>
            /// Starts as true, and SetSqlSite can change it once the condition is attached to a
            /// site.
            /// </summary>
            private bool _isParenthesized = true;

            public BetweenCondition(OleDbUpdateTable table, ISqlContainer container) : base(container)
            {
                _table = table;
            }

            protected override void SetSqlSite(ISqlSite site)
            {
                base.SetSqlSite(site);

                if (site is OleDbSite)
                {
                    // The flag is false only for a MySql provider and true for every other
                    // provider. A site that is not an OleDbSite leaves the earlier value in place.
                    _isParenthesized = ((OleDbSite)site).ProviderID == DbProviderID.MySql ? false : true;
                }
            }

            #region Functions.
            protected override void AddComponent(ISqlComponent component)
            {
                // ColumnComponent here means the nested class declared in this file, not the
                // common base type.
                if (component is ColumnComponent || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // Any other component type is rejected, and the error lists the three accepted
                    // types.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new System.Type[] { typeof(ColumnComponent), typeof(OleDbValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// Chooses the component and the condition's OleDbType from the value. A Column is
            /// looked up in _table and takes the default type for its DbType. Any other non-null
            /// value takes the default type for its runtime type; for example, a string maps
            /// through GetDefaultOleDbType(typeof(string)). A null value becomes Variant.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbUpdateColumn sourceColumn = null;

                    try
                    {
                        // The indexer finds the update table's own column for the given Column.
                        sourceColumn = _table.Columns[column];

                        if (sourceColumn == null)
                        {
                            throw new System.Exception();
                        }
                    }
                    catch
                    {
                        // A lookup that throws and a lookup that returns null both end here, and
                        // both are reported as column not found with the column's name.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new ColumnComponent(sourceColumn, this);
                    // Every call overwrites the condition's OleDbType, so the last operand that
                    // was converted decides the type.
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    // The type comes from the value's runtime type, not from any type that was set
                    // on the condition earlier.
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(OleDbType, value, this);
                }
                else
                {
                    // A null value has no runtime type to map, so Variant is used.
                    OleDbType = OleDbType.Variant;
                    component = new OleDbValueComponent(OleDbType, value, this);
                }

                return component;
            }
            #endregion
        }
        #endregion

        #region ColumnComponent.
        /// <summary>
        /// A column reference whose SQL text is the column name quoted for the provider of the
        /// current site.
        /// </summary>
        private sealed class ColumnComponent : Telremex.Data.Common.ColumnComponent
        {
            internal string FormalName
            {
                get
                {
                    // The quoting depends on the provider, as in these examples for the name qty:
                    // SqlClient, SqlServerCe and MsAccess give [qty], Oracle gives "QTY", and
                    // MySql gives `qty`.
                    OleDbSite site = GetSqlSite() as OleDbSite;

                    if (site != null)
                    {
                        if (site.ProviderID == DbProviderID.SqlClient || site.ProviderID == DbProviderID.SqlServerCe || site.ProviderID == DbProviderID.MsAccess)
                        {
                            return string.Format("[{0}]", Name);
                        }
                        else if (site.ProviderID == DbProviderID.Oracle)
                        {
                            // Oracle converts the name to upper case before putting it in double
                            // quotes, so orderId becomes "ORDERID".
                            return string.Format("\"{0}\"", Name.ToUpper());
                        }
                        else if (site.ProviderID == DbProviderID.MySql)
                        {
                            return string.Format("`{0}`", Name);
                        }
                    }

                    // When there is no OleDbSite, or the provider is not one listed above, the
                    // bare name is used.
                    return Name;
                }
            }

            internal ColumnComponent(Telremex.Data.Common.ColumnComponent column, ISqlContainer container) : base(column, container)
            {
            }

            internal ColumnComponent(Column column, OleDbUpdateTable source, ISqlContainer container) : base(column, (Telremex.Data.Common.TableComponent)source, container)
            {
            }

            /// <summary>
            /// Registers FormalName with the container only when Changed is set, then clears the
            /// flag so that later builds do not register it again. The method returns true in both
            /// branches.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool flag = false;

                if (Changed)
                {
                    ISqlContainer container = GetSqlContainer();

                    if (container != null)
                    {
                        container.RegisterSql(this, FormalName);
                    }

                    flag = true;
                    Changed = false;
                }
                else
                {
                    flag = true;
                }

                return flag;
            }
        }
        #endregion

        #region ComparisonCondition.
        /// <summary>
        /// A comparison condition bound to the update table. The constructor without an operator
        /// defaults to Equal.
        /// </summary>
        public sealed class ComparisonCondition : OleDbWhere.ComparisonCondition
        {
            private OleDbUpdateTable _table;
            private bool _isParenthesized = true;

            public ComparisonCondition(OleDbUpdateTable table, ISqlContainer container) : base(ComparisonOperator.Equal, container)
            {
                _table = table;
            }

            public ComparisonCondition(ComparisonOperator op, OleDbUpdateTable table, ISqlContainer container) : base(op, container)
            {
                _table = table;
            }

            protected override void SetSqlSite(ISqlSite site)
            {
                base.SetSqlSite(site);

                if (site is OleDbSite)
                {
                    // The rule matches the other conditions: false for MySql, true for other
                    // OleDbSite providers, and unchanged for any other site.
                    _isParenthesized = ((OleDbSite)site).ProviderID == DbProviderID.MySql ? false : true;
                }
            }

            protected override void AddComponent(ISqlComponent component)
            {
                // In addition to the operands, the operator component is accepted, because it
                // fills the middle slot of the comparison.
                if (component is ColumnComponent || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is ComparisonOperatorComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // Anything that is not a nested ColumnComponent, an OleDbValueComponent or a
                    // ComparisonOperatorComponent is rejected.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new System.Type[] { typeof(ColumnComponent), typeof(OleDbValueComponent), typeof(ComparisonOperatorComponent) });
                }
            }

            /// <summary>
            /// The rules match BetweenCondition: a Column resolved in _table, a non-null value
            /// typed by its runtime type, and null as Variant. Each call overwrites OleDbType.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbUpdateColumn sourceColumn = null;

                    try
                    {
                        sourceColumn = _table.Columns[column];

                        if (sourceColumn == null)
                        {
                            throw new System.Exception();
                        }
                    }
                    catch
                    {
                        // Both a thrown lookup and a null result are reported as the column's name
                        // not being found.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new ColumnComponent(sourceColumn, this);
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(OleDbType, value, this);
                }
                else
                {
                    OleDbType = OleDbType.Variant;
                    component = new OleDbValueComponent(OleDbType, value, this);
                }

                return component;
            }
        }
        #endregion

        #region InCondition.
        /// <summary>
        /// An IN condition bound to the update table. Its right side can hold several operands.
        /// </summary>
        public sealed class InCondition : OleDbWhere.InCondition
        {
            private OleDbUpdateTable _table;
            private bool _isParenthesized = true;

            public InCondition(OleDbUpdateTable table, ISqlContainer container) : base(container)
            {
                _table = table;
            }

            protected override void SetSqlSite(ISqlSite site)
            {
                base.SetSqlSite(site);

                if (site is OleDbSite)
                {
                    // false for MySql and true for other OleDbSite providers; any other site
                    // leaves the flag as it was.
                    _isParenthesized = ((OleDbSite)site).ProviderID == DbProviderID.MySql ? false : true;
                }
            }

            #region Functions.
            protected override void AddComponent(ISqlComponent component)
            {
                // Besides the operands, an SqlComponent or an SqlContainer is accepted as a
                // component of the IN list.
                if (component is ColumnComponent || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is SqlComponent || component is Telremex.Data.Common.SqlContainer)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // The error lists all four accepted types.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new System.Type[] { typeof(ColumnComponent), typeof(OleDbValueComponent), typeof(SqlComponent), typeof(Telremex.Data.Common.SqlContainer) });
                }
            }

            /// <summary>
            /// Unlike the other conditions, this one receives the container as a parameter. Each
            /// component is parented to that container rather than always to this condition.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbUpdateColumn sourceColumn = null;

                    try
                    {
                        sourceColumn = _table.Columns[column];

                        if (sourceColumn == null)
                        {
                            throw new System.Exception();
                        }
                    }
                    catch
                    {
                        // Both a thrown lookup and a null result are reported as the column's name
                        // not being found.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    // The nested column wraps the table's own column and belongs to the container
                    // that was passed in.
                    component = new ColumnComponent(sourceColumn, container);
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    // OleDbType is overwritten for each right operand converted, so with mixed
                    // value types the last one decides.
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(OleDbType, value, container);
                }
                else
                {
                    OleDbType = OleDbType.Variant;
                    component = new OleDbValueComponent(OleDbType, value, container);
                }

                return component;
            }
            #endregion
        }
        #endregion

        #region LikeCondition.
        /// <summary>
        /// A LIKE condition bound to the update table; it has a single left operand and a single
        /// right operand.
        /// </summary>
        public sealed class LikeCondition : OleDbWhere.LikeCondition
        {
            private OleDbUpdateTable _table;
            private bool _isParenthesized = true;

            public LikeCondition(OleDbUpdateTable table, ISqlContainer container) : base(container)
            {
                _table = table;
            }

            protected override void SetSqlSite(ISqlSite site)
            {
                base.SetSqlSite(site);

                if (site is OleDbSite)
                {
                    // false for MySql and true for other OleDbSite providers; any other site
                    // leaves the flag as it was.
                    _isParenthesized = ((OleDbSite)site).ProviderID == DbProviderID.MySql ? false : true;
                }
            }

            #region Functions.
            protected override void AddComponent(ISqlComponent component)
            {
                // Operand components are passed to the base class, which places each one in its
                // slot.
                if (component is ColumnComponent || component is OleDbValueComponent)
                {
                    // The base condition places the operand in its slot (left, operator, right).
                    base.AddComponent(component);
                }
                else if (component is SqlComponent)
                {
                    base.AddComponent(component);
                }
                else
                {
                    // Any other component type is rejected, and the error lists the three accepted
                    // types.
                    ExceptionHelper.ThrowInvalidComponentType("component", this, new System.Type[] { typeof(ColumnComponent), typeof(OleDbValueComponent), typeof(SqlComponent) });
                }
            }

            /// <summary>
            /// The rules match BetweenCondition: a Column found in _table, a non-null value typed
            /// by its runtime type, and null as Variant.
            /// </summary>
            protected override ISqlComponent CreateExpressionComponent(object value)
            {
                ISqlComponent component = null;

                if (value is Column)
                {
                    Column column = value as Column;
                    OleDbUpdateColumn sourceColumn = null;

                    try
                    {
                        sourceColumn = _table.Columns[column];

                        if (sourceColumn == null)
                        {
                            throw new System.Exception();
                        }
                    }
                    catch
                    {
                        // Both a thrown lookup and a null result are reported as the column's name
                        // not being found.
                        ExceptionHelper.ThrowColumnNotFound(column.Name);
                    }

                    component = new ColumnComponent(sourceColumn, this);
                    // The column's DbType decides OleDbType and replaces any value set before.
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(column.DbType);
                }
                else if (value != null)
                {
                    OleDbType = OleDbTypeMapper.Instance.GetDefaultOleDbType(value.GetType());
                    component = new OleDbValueComponent(OleDbType, value, this);
                }
                else
                {
                    OleDbType = OleDbType.Variant;
                    component = new OleDbValueComponent(OleDbType, value, this);
                }

                return component;
            }
            #endregion
        }
        #endregion
    }
}
