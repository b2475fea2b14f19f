using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Telremex.Data.Common;



namespace Telremex.Data.SqlClient
{

    /// <summary>
    /// Where sub-query for update query.
    /// </summary>
    ///<threadsafety static="true" instance="false" />
    public sealed class SqlUpdateWhere : Where
    {

        #region Nested types

        /// <summary>
        /// Represents a comparison condition for update query.
        /// </summary>
        ///<threadsafety static="true" instance="false" />
        public sealed class ComparisonCondition : Common.ComparisonCondition
        {

            #region Constants & Fields

            private SqlUpdateTable _Table;

            private System.Data.SqlDbType _SqlDbType;

            #endregion


            #region Construction & Destruction

            #region ComparisonCondition(SqlUpdateTable table, ISqlContainer container)

            /// <summary>
            /// Initializes a new instance of ComparisonCondition 
            /// with the given table and container.
            /// </summary>
            /// <param name="table">The target table for comparison.</param>
            /// <param name="container">The parent container to add component to.</param>
            public ComparisonCondition(SqlUpdateTable table, ISqlContainer container) : this(CompareOperator.Equal, table, container)
            {
            }

            #endregion


            #region ComparisonCondition(CompareOperator op, SqlUpdateTable table, ISqlContainer container)

            /// <summary>
            /// Initializes a new instance of ComparisonCondition
            /// with the given comparison operator, table and container.
            /// </summary>
            /// <param name="op">The comparison operator.</param>
            /// <param name="table">The target table for comparison.</param>
            /// <param name="container">The parent container to add component to.</param>
            public ComparisonCondition(CompareOperator op, SqlUpdateTable table, ISqlContainer container) : base(op, container)
            {
                // Column operands are checked against this table when they are turned into
                // components.
                _Table = table;
            }
            #endregion


            #endregion


            #region Properties

            #region PropertyDescriptions

            /// <summary>
            /// Gets or sets the type of the Variant value being compared.
            /// This property helps to match type during SQL parameter binding phase.
            /// </summary>
            public System.Data.SqlDbType SqlDbType
            {
                get { return _SqlDbType; }
                set { _SqlDbType = value; }
            }

            #endregion

            #endregion


            #region Methods

            #region InternalMethods

            #region GetDataFactory()

            /// <summary>
            /// Returns the concrete DataFactory for the current DataSource instance.
            /// </summary>
            /// <returns>The concrete DataFactory for the current DataSource instance.</returns>
            protected override DataFactory GetDataFactory()
            {
                // Each nested condition returns the SQL Server factory, so the components it
                // creates use SQL Server conventions.
                return SqlDataFactory.Instance;
            }

            #endregion


            #region CreateLeftComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the left column of a comparison condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The left column to create.The left value may be a string representing a column or a scalar value.</param>
            /// <returns>The component created from given column or scalar value.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateRightComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the right column of a comparison condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The right column to create.The right value may be a string representing a column or a scalar value.</param>
            /// <returns>The component created from given column or scalar value.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateComponent(object value, ISqlContainer container)

            /// <summary>
            /// Creates a component from the given column, subquery or scalar value.
            /// </summary>
            /// <param name="value">The column, subquery or scalar value.</param>
            /// <param name="container">The parent container of the component to create.</param>
            /// <returns>The component created from the given value.</returns>
            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                //This component may be one of the following three types: Column, SqlSelectFrom or scalar value.
                ISqlComponent component = null;
                // Column is tested first, then SqlSelectFrom, then any other non-null object, then
                // null. The order matters if one type derives from another. A value that is both a
                // Column and something else is always treated as a column.
                if (value is Column)
                {
                    //The column must belong to the target table.
                    Column column = value as Column;
                    SqlUpdateColumn sqlColum = null;
                    // Any failure in the lookup is reported as one ArgumentException. That covers
                    // a null result and also an exception thrown by the Columns indexer or by a
                    // null _Table. The original exception is not kept.
                    try
                    {
                        sqlColum = _Table.Columns[column];
                        if (sqlColum == null)
                        {
                            // This throw exists only to route a null lookup result into the catch
                            // below. There it becomes the same ArgumentException as any other
                            // lookup failure.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Res.GetString(Res.SqlUpdateWhere_comparisonConditionColumnArgumentInvalid));
                    }
                    
                    // The component wraps the table's own SqlUpdateColumn, not the Column that was
                    // passed in. That makes the column resolve against the update target table.
                    component = new SqlColumnComponent(sqlColum, container);
                    // This overwrites SqlDbType, including any value a caller set before assigning
                    // the operand. After the operands are set, the property holds the type of
                    // whichever component was created last.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    // A subquery is used as the component itself rather than being wrapped. It has
                    // to be added to the container explicitly here, because no constructor call
                    // does it.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    // The type of a subquery's result is not known here, so Variant is recorded.
                    SqlDbType = System.Data.SqlDbType.Variant;
                }
                else if (value != null)
                {
                    // The SqlDbType is taken from the runtime type of the value, not from the
                    // column being compared. For example, an int compared against a decimal column
                    // records the type mapped from int.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    // Null has no runtime type to map, so Variant is used. The null still becomes
                    // a value component rather than being skipped.
                    SqlDbType = System.Data.SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion


            #endregion

            #endregion

            
        }



        /// <summary>
        /// Represents a between condition for update query.
        /// </summary>
        ///<threadsafety static="true" instance="false" />
        public sealed class BetweenCondition : Common.BetweenCondition
        {

            #region Constants & Fields

            private SqlUpdateTable _Table;

            private System.Data.SqlDbType _SqlDbType;

            #endregion


            #region Construction & Destruction

            #region BetweenCondition(SqlUpdateTable table, ISqlContainer container)

            /// <summary>
            /// Initializes a new instance of BetweenCondition 
            /// with the given table and container.
            /// </summary>
            /// <param name="table">The target table for comparison.</param>
            /// <param name="container">The parent container to add component to.</param>
            public BetweenCondition(SqlUpdateTable table, ISqlContainer container) : base(container)
            {
                this._Table = table;
            }

            #endregion

            #endregion


            #region Properties

            #region PropertyDescriptions

            /// <summary>
            /// Gets or sets the type of the Variant value being compared.
            /// This property helps to match type during SQL parameter binding phase.
            /// </summary>
            public System.Data.SqlDbType SqlDbType
            {
                get { return _SqlDbType; }
                set { _SqlDbType = value; }
            }

            #endregion

            #endregion


            #region Methods

            #region InternalMethods

            #region GetDataFactory()

            /// <summary>
            /// Returns the concrete DataFactory for the current DataSource instance.
            /// </summary>
            /// <returns>The concrete DataFactory for the current DataSource instance.</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            #endregion


            #region CreateLeftComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the component representing the left operand of a between condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The left operand to create.
            /// The left operand may be a column or a scalar value.</param>
            /// <returns>The component created from given column or scalar value.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateMinComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the component representing the minimum boundary of a between condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The minimum value to create.
            /// The minimum value may be a column or a scalar value.</param>
            /// <returns>The component created from given column or scalar value.</returns>
            protected override ISqlComponent CreateMinComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateMaxComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the component representing the maximum boundary of a between condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The maximum value to create.
            /// The maximum value may be a column or a scalar value.</param>
            /// <returns>The component created from given column or scalar value.</returns>
            protected override ISqlComponent CreateMaxComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateComponent(object value, ISqlContainer container)

            /// <summary>
            /// Creates a component from the given column, subquery or scalar value.
            /// </summary>
            /// <param name="value">The column, subquery or scalar value.</param>
            /// <param name="container">The parent container of the component to create.</param>
            /// <returns>The component created from the given value.</returns>
            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                //This component may be one of the following three types: Column, SqlSelectFrom or scalar value.
                ISqlComponent component = null;
                if (value is Column)
                {
                    //The column must belong to the target table.
                    Column column = value as Column;
                    SqlUpdateColumn sqlColum = null;
                    try
                    {
                        // The column must belong to this condition's table. A column from another
                        // table either yields null or makes the indexer throw, and both cases end
                        // in an ArgumentException.
                        sqlColum = _Table.Columns[column];
                        if (sqlColum == null)
                        {
                            // This throw exists only so a null lookup result is reported through
                            // the catch below, the same way as an indexer failure.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // The between condition reuses the comparison-condition message text for a
                        // foreign column.
                        throw new ArgumentException(Res.GetString(Res.SqlUpdateWhere_comparisonConditionColumnArgumentInvalid));
                    }

                    component = new SqlColumnComponent(sqlColum, container);
                    // Each operand overwrites SqlDbType: the left operand, then the minimum, then
                    // the maximum. The value that is kept is the one mapped from whichever of
                    // these was created last.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    component = value as SqlSelectFrom;
                    // The subquery object becomes the component directly, so it must be added to
                    // the container here.
                    container.Add(component);
                    SqlDbType = System.Data.SqlDbType.Variant;
                }
                else if (value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    // A null bound gets Variant because it has no runtime type to map.
                    SqlDbType = System.Data.SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion


            #endregion

            #endregion

           
        }



        /// <summary>
        /// Represents a like condition for update query.
        /// </summary>
        ///<threadsafety static="true" instance="false" />
        public sealed class LikeCondition : Common.LikeCondition
        {

            #region Constants & Fields

            private SqlUpdateTable _Table;

            private System.Data.SqlDbType _SqlDbType;

            #endregion


            #region Construction & Destruction

            #region LikeCondition(SqlUpdateTable table, ISqlContainer container)

            /// <summary>
            /// Initializes a new instance of LikeCondition 
            /// with the given table and container.
            /// </summary>
            /// <param name="table">The target table for comparison.</param>
            /// <param name="container">The parent container to add component to.</param>
            public LikeCondition(SqlUpdateTable table, ISqlContainer container) : base(container)
            {
                _Table = table;
            }

            #endregion
            
            #endregion


            #region Properties

            #region PropertyDescriptions

            /// <summary>
            /// Gets or sets the type of the Variant value being compared.
            /// This property helps to match type during SQL parameter binding phase.
            /// </summary>
            public System.Data.SqlDbType SqlDbType
            {
                get { return _SqlDbType; }
                set { _SqlDbType = value; }
            }

            #endregion

            #endregion


            #region Methods

            #region InternalMethods

            #region GetDataFactory()

            /// <summary>
            /// Returns the concrete DataFactory for the current DataSource instance.
            /// </summary>
            /// <returns>The concrete DataFactory for the current DataSource instance.</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            #endregion


            #region CreateLeftComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the left operand of a like condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The left operand to create.
            /// The left operand can only be VARCHAR column.</param>
            /// <returns>The component created from given column.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateRightComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the right operand of a like condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The right operand (usually a subquery.)</param>
            /// <returns>The component created from given subquery or scalar value.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateComponent(object value, ISqlContainer container)

            /// <summary>
            /// Creates a component from the given column, subquery or scalar value.
            /// </summary>
            /// <param name="value">The column, subquery or scalar value.</param>
            /// <param name="container">The parent container of the component to create.</param>
            /// <returns>The component created from the given value.</returns>
            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                //This component may be one of the following three types: Column, SqlSelectFrom or scalar value.
                ISqlComponent component = null;
                if (value is Column)
                {
                    //The column must belong to the target table.
                    Column column = value as Column;
                    SqlUpdateColumn sqlColum = null;
                    try
                    {
                        // The column must belong to this condition's table. A null result and an
                        // indexer exception both end in the same ArgumentException.
                        sqlColum = _Table.Columns[column];
                        if (sqlColum == null)
                        {
                            // This throw exists only to send a null lookup result into the catch
                            // below.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Res.GetString(Res.SqlUpdateWhere_comparisonConditionColumnArgumentInvalid));
                    }

                    component = new SqlColumnComponent(sqlColum, container);
                    // LIKE operands go through the same type mapping as the other conditions. No
                    // check here limits a column to a character type.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    // A subquery is used as the component as-is and is added to the container
                    // here.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = System.Data.SqlDbType.Variant;
                }
                else if (value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    // A null pattern has no runtime type, so it gets Variant.
                    SqlDbType = System.Data.SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion


            #endregion

            #endregion

    
        }

        #region SqlColumnComponent

        /// <summary>
        /// Represents component wrapping a column for update query.
        /// </summary>
        private sealed class SqlColumnComponent : Common.ColumnComponent
        {

            #region Properties

            #region PropertyDescriptions
            /// <summary>
            /// Gets the Table object specified by current column.
            /// </summary>
            public new SqlUpdateTable Table
            {
                // The base table reference is exposed through the update-specific type. If the
                // stored table is not a SqlUpdateTable, the cast with as returns null rather than
                // throwing.
                get { return GetTable() as SqlUpdateTable; }
                internal set { SetTable(value); }
            }

            /// <summary>
            /// Gets the database specfic data type of current column.
            /// </summary>
            internal new string DataType
            {
                get { return GetDataType(); }
            }
            #endregion


            #endregion



            #region Construction & Destruction

            #region SqlColumnComponent(Common.ColumnComponent origin, ISqlContainer container)

            /// <summary>
            /// Initializes a new instance of SqlColumnComponent
            /// with the given origin column component and container.
            /// </summary>
            /// <param name="origin">The original column the component is built upon.</param>
            /// <param name="container">The parent SQL container of the component.</param>
            protected internal SqlColumnComponent(Common.ColumnComponent  origin, ISqlContainer container)
                : base(origin, container)
            {
            }
            #endregion


            #region SqlColumnComponent(Column origin, SqlUpdateTable table, ISqlContainer container)

            /// <summary>
            /// Initializes a new instance of SqlColumnComponent
            /// with the given origin column, table and container.
            /// </summary>
            /// <param name="origin">The original column the component is built upon.</param>
            /// <param name="table">The table the column belongs to.</param>
            /// <param name="container">The parent SQL container of the component.</param>
            protected internal SqlColumnComponent(Column origin, SqlUpdateTable table, ISqlContainer container)
                : base(origin, table,container)
            {
            }
            #endregion

            #endregion


            #region Methods

            internal string GetDataType()
            { 
                // The column name is wrapped in square brackets to form a SQL Server delimited
                // identifier. For example, the name Price gives [Price].
                return String.Format("[{0}]",Name);
            }
            #region ProtectedMethods

            #region ComponentSqlBuilder()

            /// <summary>
            /// Builds the SQL of the current column part and registers it in the SQL container.
            /// </summary>
            /// <returns>True if the SQL is built successfully, false otherwise.</returns>
            protected override bool ComponentSqlBuilder()
            {
                bool ret = false;
                // SQL is registered only when the component has changed since its last build. An
                // unchanged component returns true without registering anything again.
                if (Changed)
                {
                    ISqlContainer sqlContainer = GetSqlContainer();
                    // With no container there is nowhere to register the SQL. The build still
                    // counts as successful, and Changed is still cleared.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, DataType);
                    }

                    ret = true;
                    // Changed is cleared after registration, so the next build does not register
                    // the same column a second time.
                    Changed = false;
                }
                else
                {
                    ret = true;
                }
                return ret;
            }
            #endregion

            #endregion

            #endregion

        }
        #endregion

        #region SqlInCondition

        /// <summary>
        /// Represents a in condition for update query.
        /// </summary>
        ///<threadsafety static="true" instance="false" />
        public sealed class InCondition : Common.InCondition
        {

            #region Constants & Fields

            private SqlUpdateTable _Table;

            private System.Data.SqlDbType _SqlDbType;

            #endregion


            #region Construction & Destruction

            #region InCondition(SqlUpdateTable table, ISqlContainer container)

            /// <summary>
            /// Initializes a new instance of InCondition 
            /// with the given table and container.
            /// </summary>
            /// <param name="table">The target table for comparison.</param>
            /// <param name="container">The parent container to add component to.</param>
            public InCondition(SqlUpdateTable table, ISqlContainer container) : base(container)
            {
                _Table = table;
            }

        

            #endregion
            
            #endregion


            #region Properties

            #region PropertyDescriptions

            /// <summary>
            /// Gets or sets the type of the Variant value being compared.
            /// This property helps to match type during SQL parameter binding phase.
            /// </summary>
            public System.Data.SqlDbType SqlDbType
            {
                get { return _SqlDbType; }
                set { _SqlDbType = value; }
            }

            #endregion

            #endregion


            #region Methods

            #region InternalMethods

            #region GetDataFactory()

            /// <summary>
            /// Returns the concrete DataFactory for the current DataSource instance.
            /// </summary>
            /// <returns>The concrete DataFactory for the current DataSource instance.</returns>
            protected override DataFactory GetDataFactory()
            {
                return SqlDataFactory.Instance;
            }

            #endregion
            
            #region CreateLeftComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the component representing the left column of a in condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The left column to create.The left value may be a column or a scalar value.</param>
            /// <returns>The component created from given column or scalar value.</returns>
            protected override ISqlComponent CreateLeftComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateRightComponent(ISqlContainer container, object value)

            /// <summary>
            /// Creates the component representing the right column or scalar value of a in condition.
            /// </summary>
            /// <param name="container">The parent container of the component to create.</param>
            /// <param name="value">The right column to create.The right value may be a subquery.</param>
            /// <returns>The component created from given column or scalar value.</returns>
            protected override ISqlComponent CreateRightComponent(ISqlContainer container, object value)
            {
                return CreateComponent(value, container);
            }

            #endregion


            #region CreateComponent(object value, ISqlContainer container)

            /// <summary>
            /// Creates a component from the given column, subquery or scalar value.
            /// </summary>
            /// <param name="value">The column, subquery or scalar value.</param>
            /// <param name="container">The parent container of the component to create.</param>
            /// <returns>The component created from the given value.</returns>
            private ISqlComponent CreateComponent(object value, ISqlContainer container)
            {
                //This component may be one of the following three types: Column, SqlSelectFrom or scalar value.
                ISqlComponent component = null;
                if (value is Column)
                {
                    //The column must belong to the target table.
                    Column column = value as Column;
                    SqlUpdateColumn sqlColum = null;
                    try
                    {
                        // The column must belong to this condition's table. A null result and an
                        // indexer exception both end in the same ArgumentException.
                        sqlColum = _Table.Columns[column];
                        if (sqlColum == null)
                        {
                            // This throw exists only to send a null lookup result into the catch
                            // below.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ArgumentException(Res.GetString(Res.SqlUpdateWhere_comparisonConditionColumnArgumentInvalid));
                    }

                    component = new SqlColumnComponent(sqlColum, container);
                    // Every left operand and every list value passes through here. The SqlDbType
                    // that is kept comes from the last item that was created.
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(column.DbType);
                }
                else if (value is SqlSelectFrom)
                {
                    // A subquery used as an IN list is added to the container directly instead of
                    // being wrapped.
                    component = value as SqlSelectFrom;
                    container.Add(component);
                    SqlDbType = System.Data.SqlDbType.Variant;
                }
                else if (value != null)
                {
                    SqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType(value.GetType());
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                else
                {
                    // A null in the list gets Variant and becomes a value component rather than
                    // being dropped.
                    SqlDbType = System.Data.SqlDbType.Variant;
                    component = new SqlValueComponent(SqlDbType, value, container);
                }
                return component;
            }

            #endregion


            #endregion

            #endregion

            
        }

        #endregion
        
        #endregion


        #region Constants & Fields

        private SqlUpdateTable _Table;

        #endregion


        #region Construction & Destruction

        #region SqlUpdateWhere(SqlUpdateTable table, ISqlContainer container)

        /// <summary>
        /// Initializes a new instance of SqlUpdateWhere with the given table and container.
        /// </summary>
        /// <param name="table">The table belongs to the where clause represented by current SqlUpdateWhere object.</param>
        /// <param name="container">The parent container of current SqlUpdateWhere object.</param>
        public SqlUpdateWhere(SqlUpdateTable table, ISqlContainer container)
            : base(container)
        {
            // All conditions created by this where-clause check their columns against this table.
            _Table = table;
        }
        #endregion


        #endregion


        #region Methods

        #region PublicMethods

        #region OpenCurveBracket()

        /// <summary>
        /// Adds an open curve bracket to current SQL container.
        /// </summary>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere OpenCurveBracket()
        {
            // The base writes the bracket into the container. This wrapper returns the derived
            // type so calls can keep chaining.
            base.OpenCurveBracket();
            return this;
        }
        #endregion


        #region CloseCurveBracket()

        /// <summary>
        /// Adds a closed curve bracket to current SQL container.
        /// </summary>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere CloseCurveBracket()
        {
            // The base writes the bracket. Matching brackets is left to the caller.
            base.CloseCurveBracket();
            return this;
        }
        #endregion


        #region And()

        /// <summary>
        /// Adds an 'AND' oeprator to the current SqlUpdateWhere instance.
        /// </summary>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere And()
        {
            // The base adds the operator. This wrapper exists for the fluent return type.
            base.And();
            return this;
        }

        #endregion


        #region Or()

        /// <summary>
        /// Adds an 'OR' oeprator to the current SqlUpdateWhere instance.
        /// </summary>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Or()
        {
            // The base adds the operator. This wrapper exists for the fluent return type.
            base.Or();
            return this;
        }

        #endregion


        #region Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)

        /// <summary>
        /// Adds a between condition to current SQL container 
        /// with the given database type, left column, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Between(System.Data.SqlDbType sqlDbType, object leftValue, object minValue, object maxValue)
        {
            // The constructor receives this where-clause as its container, so the condition is
            // attached to it. The result is discarded because the method only chains.
            BetweenCondition condition = new BetweenCondition(_Table, this);
            // This sets the type before the operands. Creating each operand component afterwards
            // overwrites it, so the caller's type holds only until an operand is assigned.
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            condition.MinValue = minValue;
            condition.MaxValue = maxValue;
            return this;
        }

        /// <summary>
        /// Adds a between condition to current SQL container 
        /// with the given database type, left column, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Between(SqlDbType sqlDbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            cond = new BetweenCondition(_Table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.MinValue = minValue;
            cond.MaxValue = maxValue;
            return this;
        }
        #endregion


        #region Between(Column column, object minValue, object maxValue)

        /// <summary>
        /// Adds a between condition to current SQL container 
        /// with the given left column, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="column">The left operand is a column.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Between(Column column, object minValue, object maxValue)
        {
            // The column is also passed as the left operand, so it goes through the target-table
            // check in CreateComponent. Its DbType selects the DbType overload, which maps it to a
            // SqlDbType. A null column throws here before any condition is created.
            return Between(column.DbType, column, minValue, maxValue);
        }

        /// <summary>
        /// Adds a between condition to current SQL container 
        /// with the given left column, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="column">The left operand is a column.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
        {
            return Between(column.DbType, column, minValue, maxValue,out cond);
        }
        #endregion


        #region Between(DbType dbType, object leftValue, object minValue, object maxValue)

        /// <summary>
        /// Adds a between condition to current SQL container 
        /// with the given left column, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="dbType">The database type.</param> 
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // The DbType is converted to its default SqlDbType, and then the native overload
            // builds the condition.
            return Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue);
        }

        /// <summary>
        /// Adds a between condition to current SQL container 
        /// with the given left column, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="dbType">The database type.</param> 
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            return Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out cond);
        }
        #endregion


        #region Compare(SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue)

        /// <summary>
        /// Adds a comparison condition to current SQL container with the given parameters.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="rightValue">The right operand is a value of SQL type Variant.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Compare(System.Data.SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue)
        {
            // The condition is attached through its container argument. This overload returns only
            // this where-clause for chaining.
            ComparisonCondition condition = new ComparisonCondition(op, _Table, this);
            // The caller's type is replaced as soon as an operand component is created, because
            // CreateComponent assigns SqlDbType.
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            condition.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// Adds a comparison condition to current SQL container with the given parameters.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="rightValue">The right operand is a value of SQL type Variant.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Compare(System.Data.SqlDbType sqlDbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            cond = new ComparisonCondition(op, _Table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }
        #endregion


        #region Compare(Column column, CompareOperator op, object value)

        /// <summary>
        /// Adds a comparison condition to current SQL container with the given parameters.
        /// </summary>
        /// <param name="column">The left operand is a column.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="value">The right operand is a value of SQL type Variant.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Compare(Column column, CompareOperator op, object value)
        {
            // The column serves both as the type source and as the left operand. A column outside
            // the update table is rejected when the operand is set.
            return Compare(column.DbType, column, op, value);
        }

        /// <summary>
        /// Adds a comparison condition to current SQL container with the given parameters.
        /// </summary>
        /// <param name="column">The left operand is a column.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="value">The right operand is a value of SQL type Variant.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Compare(Column column, CompareOperator op, object value, out ComparisonCondition cond)
        {
            return Compare(column.DbType, column, op, value, out cond);
        }
        #endregion


        #region Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)

        /// <summary>
        /// Adds a comparison condition to current SQL container with the given parameters.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="rightValue">The right operand is a Scalar value or column name.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            // The DbType is converted to its default SqlDbType before the native overload runs.
            return Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue);
        }

        /// <summary>
        /// Adds a comparison condition to current SQL container with the given parameters.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="rightValue">The right operand is a Scalar value or column name.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere Compare(DbType dbType, object leftValue, CompareOperator op, object rightValue, out ComparisonCondition cond)
        {
            return Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out cond);
        }
        #endregion


        #region In(SqlDbType sqlDbType, object leftValue, params object[] rightValues)

        /// <summary>
        /// Creates a in condition and adds it to current SQL container.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere In(System.Data.SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            // The condition is attached through its container argument. Its list values are added
            // afterwards.
            InCondition condition = new InCondition(_Table, this);
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            // A null rightValues array is passed through unchanged. If it is empty, no list values
            // are added.
            condition.RightOperands.AddRange(rightValues);
            return this;
        }

        /// <summary>
        /// Creates a in condition and adds it to current SQL container.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere In(out InCondition cond, System.Data.SqlDbType sqlDbType, object leftValue, params object[] rightValues)
        {
            cond = new InCondition(_Table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperands.AddRange(rightValues);
            return this;
        }

        #endregion


        #region In(Column column, params object[] rightValues)

        /// <summary>
        /// Creates a in condition and adds it to current SQL container.
        /// </summary>
        /// <param name="column">The target column of the IN clause.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere In(Column column, params object[] rightValues)
        {
            // The column's DbType is mapped to a SqlDbType, and the column becomes the left
            // operand. It must belong to the update table.
            return In(column.DbType, column, rightValues);
        }

        /// <summary>
        /// Creates a in condition and adds it to current SQL container.
        /// </summary>
        /// <param name="column">The target column of the IN clause.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere In(out InCondition cond, Column column, params object[] rightValues)
        {
            return In(out cond, column.DbType, column, rightValues);
        }
        #endregion


        #region In(DbType dbType, object leftValue, params object[] rightValues)

        /// <summary>
        /// Creates a in condition and adds it to current SQL container.
        /// </summary>
        /// <param name="dbType">The database type.</param> 
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere In(DbType dbType, object leftValue, params object[] rightValues)
        {
            // The DbType is converted to its default SqlDbType. The params array is forwarded as
            // one array, not wrapped a second time.
            return In(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }

        /// <summary>
        /// Creates a in condition and adds it to current SQL container.
        /// </summary>
        /// <param name="dbType">The database type.</param> 
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            return In(out cond, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
        }
        #endregion


        #region Like(SqlDbType sqlDbType, object leftValue, object rightValue)

        /// <summary>
        /// Adds a like condition to current SQL container 
        /// with the given left operand column, and right operand wildcard pattern.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="rightValue">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Like(System.Data.SqlDbType sqlDbType, object leftValue, object rightValue)
        {
            // The condition is attached through its container argument. Like the other conditions,
            // its SqlDbType is overwritten when the operands are created.
            LikeCondition condition = new LikeCondition(_Table, this);
            condition.SqlDbType = sqlDbType;
            condition.LeftOperand = leftValue;
            condition.RightOperand = rightValue;
            return this;
        }

        /// <summary>
        /// Adds a like condition to current SQL container 
        /// with the given left operand column, and right operand wildcard pattern.
        /// </summary>
        /// <param name="sqlDbType">The type of the target column.</param>
        /// <param name="leftValue">The left operand is a value of SQL type Variant.</param>
        /// <param name="rightValue">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Like(System.Data.SqlDbType sqlDbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            cond = new LikeCondition(_Table, this);
            cond.SqlDbType = sqlDbType;
            cond.LeftOperand = leftValue;
            cond.RightOperand = rightValue;
            return this;
        }
        #endregion


        #region Like(Column column, object value)

        /// <summary>
        /// Adds a like condition to current SQL container 
        /// with the given left operand column, and right operand wildcard pattern.
        /// </summary>
        /// <param name="column">The left operand of the LIKE clause.</param>
        /// <param name="value">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Like(Column column, object value)
        {
            // The column's DbType chooses the mapped SqlDbType, and the column is the left
            // operand, which is checked against the update table.
            return Like(column.DbType, column, value);
        }

        /// <summary>
        /// Adds a like condition to current SQL container 
        /// with the given left operand column, and right operand wildcard pattern.
        /// </summary>
        /// <param name="column">The left operand of the LIKE clause.</param>
        /// <param name="value">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        public SqlUpdateWhere Like(Column column, object value, out LikeCondition cond)
        {
            return Like(column.DbType, column, value, out cond);
        }
        #endregion


        #region Like(DbType dbType, object leftValue, object rightValue)

        /// <summary>
        /// Adds a like condition to current SQL container 
        /// with the given left operand column, and right operand wildcard pattern.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="rightValue">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere Like(DbType dbType, object leftValue, object rightValue)
        {
            // The DbType is converted to its default SqlDbType before the native overload runs.
            return Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue);
        }

        /// <summary>
        /// Adds a like condition to current SQL container 
        /// with the given left operand column, and right operand wildcard pattern.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="rightValue">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <param name="cond">Output reference of the newly created condition instance.</param>
        /// <returns>Current instance of SqlUpdateWhere.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SqlUpdateWhere Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            return Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out cond);
        }
        #endregion

        #endregion


        #region InternalMethods

        #region GetDataFactory()

        /// <summary>
        /// Returns the concrete DataFactory for the current DataSource instance.
        /// </summary>
        /// <returns>The concrete DataFactory for the current DataSource instance.</returns>
        protected override DataFactory GetDataFactory()
        {
            // The where-clause itself also uses the SQL Server factory, which matches its nested
            // conditions.
            return SqlDataFactory.Instance;
        }

        #endregion


        #region CreateBetween(Column column, object minValue, object maxValue)

        /// <summary>
        /// Creates a between condition with the given column name, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <returns>The newly created between condition.</returns>
        protected override Common.BetweenCondition CreateBetween(Column column, object minValue, object maxValue)
        {
            return CreateBetween(column.DbType, column, minValue, maxValue);
        }

        #endregion


        #region CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)

        /// <summary>
        /// Creates a between condition with the given column name, minimum boundary and maximum boundary.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="minValue">The minimum boundary of the range.</param>
        /// <param name="maxValue">The maximum boundary of the range.</param>
        /// <returns>The newly created between condition.</returns>
        protected override Common.BetweenCondition CreateBetween(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            // The public out overload creates the condition with this where-clause as its
            // container, and then hands it back. The null is only there so the out argument has a
            // declared local.
            BetweenCondition condition = null;
            Between(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, minValue, maxValue, out condition);
            return condition;
        }

        #endregion


        #region CreateCompare(Column column, CompareOperator op, object value)

        /// <summary>
        /// Creates a comparison condition with the given column name, comparison operator and value.
        /// </summary>
        /// <param name="column">The left operand is a column.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="value">The right operand is a Scalar value or column name.</param>
        /// <returns>The newly created comparison condition.</returns>
        protected override Common.ComparisonCondition CreateCompare(Column column, CompareOperator op, object value)
        {
            return CreateCompare(column.DbType, column, op, value);
        }

        #endregion


        #region CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue)

        /// <summary>
        /// Creates a comparison condition with the given column name, comparison operator and value.
        /// </summary>
        /// <param name="dbType">The database type.</param> 
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="op">The comparison operator.</param>
        /// <param name="rightValue">The right operand is a Scalar value or column name.</param>
        /// <returns>The newly created comparison condition.</returns>
        protected override Common.ComparisonCondition CreateCompare(DbType dbType, object leftValue, CompareOperator op, object rightValue)
        {
            ComparisonCondition condition = null;
            // This goes through the public Compare so the condition gets built the same way. Its
            // container is this where-clause, and the SqlDbType, LeftOperand and RightOperand
            // setters run in that order.
            Compare(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, op, rightValue, out condition);
            return condition;
        }

        #endregion


        #region CreateIn(Column column, params object[] rightValues)

        /// <summary>
        /// Creates a in condition with the given list of candidate values.
        /// </summary>
        /// <param name="column">The target column of the IN clause.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <returns>The newly created in condition.</returns>
        protected override Common.InCondition CreateIn(Column column, params object[] rightValues)
        {
            return CreateIn(column.DbType, column, rightValues);
        }

        #endregion


        #region CreateIn(DbType dbType, object leftValue, params object[] rightValues)

        /// <summary>
        /// Creates a in condition with the given list of candidate values.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="rightValues">The right operand is a set of value of SQL type Variant.</param>
        /// <returns>The newly created in condition.</returns>
        protected override Common.InCondition CreateIn(DbType dbType, object leftValue, params object[] rightValues)
        {
            InCondition condition = null;
            // This routes through the public In overload, where the out parameter comes first. A
            // params array has to be the last parameter, so the out cannot follow it.
            In(out condition, SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValues);
            return condition;
        }
        #endregion


        #region CreateLike(Column column, object value)

        /// <summary>
        /// Creates a like condition with the given column name, wildcard pattern.
        /// </summary>
        /// <param name="column">The left operand of the LIKE clause.</param>
        /// <param name="value">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <returns>The newly created like condition.</returns>
        protected override Common.LikeCondition CreateLike(Column column, object value)
        {
            return CreateLike(column.DbType, column, value);
        }

        #endregion


        #region CreateLike(DbType dbType, object leftValue, object rightValue)

        /// <summary>
        /// Creates a like condition with the given column name, wildcard pattern.
        /// </summary>
        /// <param name="dbType">The dbType of the column.</param>
        /// <param name="leftValue">The left operand is a Scalar value or column name.</param>
        /// <param name="rightValue">The right operand is can be either a constant or a column of type VARCHAR.</param>
        /// <returns>The newly created like condition.</returns>
        protected override Common.LikeCondition CreateLike(DbType dbType, object leftValue, object rightValue)
        {
            LikeCondition condition = null;
            // Like the other Create overrides, this maps the DbType to its default SqlDbType and
            // reuses the public Like path. The result is that base-class callers and fluent
            // callers build identical conditions.
            Like(SqlDbTypeMapper.Instance.GetDefaultSqlDbType(dbType), leftValue, rightValue, out condition);
            return condition;
        }
        #endregion

        #endregion

        #endregion

        
    }
}
