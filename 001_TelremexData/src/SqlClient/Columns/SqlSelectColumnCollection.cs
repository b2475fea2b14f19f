using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Functions.Aggregate;
using Telremex.Data.SqlClient.Functions.User;

using Telremex.Collections.Generic;

namespace Telremex.Data.SqlClient.Columns
{
    /// <summary>Represents a collection of <see cref="Column"/> objects and their associated <see cref="SqlSelectColumn"/> objects in a database.</summary>
    public class SqlSelectColumnCollection : SelectColumnCollection
    {
        #region Private Fields

        internal MultiKeyValuePairCollection<Column, ColumnItem> dict;
        private SqlTextBuilder sb;
        private ParameterCollection prms;

        #endregion
        #region Constructors

        /// <summary>Initializes a new instance of the SqlSelectColumnCollection class.</summary>
        /// <param name="container">An <see cref="ISqlContainer"/> object.</param>
        protected internal SqlSelectColumnCollection( ISqlContainer container )
            : base()
        {
            // Members must exist before the container is set, since setting it may use this
            // collection.
            InitializeMembers();
            SetSqlContainer( container );
        }

        #endregion
        #region Public Properties

        /// <summary>Gets the SqlSelectColumn object from the specified column.</summary>
        /// <param name="column">A Column object to located in this SqlSelectColumnCollection.</param>
        /// <returns>A SqlSelectColumn object.</returns>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public new SqlSelectColumn this[ Column column ]
        {
            get { return GetColumnComponent( column ) as SqlSelectColumn; }
        }

        /// <summary>Gets the SqlSelectColumn object list.</summary>
        internal IEnumerable<SqlSelectColumn> SqlSelectColumns
        {
            // Enumerates lazily over the live dictionary, so changing the collection during
            // enumeration affects the iteration.
            get { foreach( var pair in this.dict ) { yield return pair.Value.ColumnComponent; } }
        }

        /// <summary>Gets the connection string mapped on the first user-defined scalar function column; empty when there is none.</summary>
        internal string GetDefaultConnectionString()
        {
            foreach( var pair in this.dict )
            {
                ScalarUserDefinedFunction function = pair.Value.SqlComponent as ScalarUserDefinedFunction;
                if( function != null && !string.IsNullOrEmpty( function.ConnectionString ) )
                {
                    return function.ConnectionString;
                }
            }
            return string.Empty;
        }

        #endregion
        #region Public methods

        /// <summary>Adds a column of a user-defined scalar function.</summary>
        /// <param name="scalarForm">An object having the user-defined function schema.</param>
        /// <remarks>
        /// After calling the AddUserScalarFunction method, calling the Reset method removes the added columns.
        /// </remarks>
        public void AddUserScalarFunction( object scalarForm )
        {
            if( scalarForm == null )
            {
                throw new ArgumentNullException( "scalarForm" );
            }
            // The constructor receives this collection and is expected to register itself, so the
            // result of new is not kept here.
            new SqlScalarUserDefinedFunctionColumn( scalarForm, this );
        }

        /// <summary>This method is not supported. Use AddUserScalarFunction method.</summary>
        /// <param name="column">A Column object whose DataSchema is a user-defined scalar function.</param>
        /// <remarks>
        /// After calling the Add method, calling the Reset method removes the added columns.
        /// </remarks>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public override void Add( Column column )
        {
            // Rejected before the schema is checked, so a duplicate column throws even when its
            // DataSchema is valid.
            if( this.dict.Contains( column ) )
            {
                ExceptionHelper.ThrowColumnExists("column");
            }

            // Only columns whose DataSchema is a valid function type are accepted, and they are
            // added through AddUserScalarFunction using that schema.
            if( SqlDataFactory.Instance.FunctionFactory.IsValidType( column.DataSchema ) )
            {
                this.AddUserScalarFunction( column.DataSchema );
            }
            else
            {
                ExceptionHelper.ThrowInvalidPropertyValue("column", "DataSchema", column.DataSchema, null);
            }
        }

        /// <summary>This method is not supported.</summary>
        /// <param name="columns">A collection of Column to add to this collection.</param>
        /// <remarks>
        /// After calling the AddRange method, calling the Reset method removes the added columns.
        /// </remarks>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public void AddRange( Column[] columns )
        {
            // Columns are added one by one; if one throws, the columns added before it remain in
            // the collection.
            foreach( var column in columns )
            {
                this.Add( column );
            }
        }

        /// <summary>This method is not supported.</summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public override void Clear()
        {
            this.dict.Clear();
            // Marks the collection so the next ComponentSqlBuilder call rebuilds the fragment,
            // which is then left with no column text.
            this.Changed = true;
        }

        /// <summary>This method is not supported.</summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public override bool Remove( Column column )
        {
            // The column's component is removed through RemoveComponent, so its site is detached
            // and Changed is set as for any other removal.
            return this.dict.Contains( column ) && this.RemoveComponent( this.dict[ column ].Value.SqlComponent );
        }

        /// <summary>This method is not supported.</summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public override IEnumerator GetEnumerator()
        {
            return this.dict.Keys.GetEnumerator();
        }

        #endregion
        #region Protected or Private methods

        /// <summary>Gets the DataFactory object indicating the current DataProvider.</summary>
        /// <returns>A DataFactory object.</returns>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>Creates the AVG, COUNT, MAX, MIN and SUM aggregates of a column; a SELECT without FROM has no table list.</summary>
        protected override AggregateFunction CreateAvg(Column column)
        {
            return new SqlAvg(column, this);
        }

        protected override AggregateFunction CreateCount(Column column)
        {
            return new SqlCount(column, this);
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            return new SqlMax(column, this);
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            return new SqlMin(column, this);
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            return new SqlSum(column, this);
        }

        /// <summary>Gets the SqlComponentCollection object having SqlComponents created in this collection.</summary>
        /// <returns>A SqlComponentCollection object.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            var coll = new List<ISqlComponent>();
            // A guard for being called before InitializeMembers has created the dictionary.
            if( this.dict != null )
            {
                foreach( var pair in this.dict )
                {
                    coll.Add( pair.Value.SqlComponent );
                }
            }
            return new SqlComponentCollection( coll.ToArray() );
        }

        /// <summary>Gets the number of components in this collection.</summary>
        /// <returns>The number of components.</returns>
        protected override int GetItemsCount() { return this.dict.Count; }

        /// <summary>Gets the IColumnComponent object based on the DataItem object having the specified column.</summary>
        /// <param name="column">A Column object associated with a DataItem object.</param>
        /// <returns>An IColumnComponent object.</returns>
        protected override IColumnComponent GetColumnComponent( Column column )
        {
            IColumnComponent component = null;
            if( this.dict.Contains( column ) )
            {
                component = this.dict[ column ].Value.ColumnComponent;
            }
            return component;
        }

        /// <summary>Gets an array of Column objects of this collection.</summary>
        /// <returns>An array of Column objects.</returns>
        protected override Column[] GetColumnSchema()
        {
            var schemas = new Column[ this.dict.Count ];
            this.dict.Keys.CopyTo( schemas, 0 );
            return schemas;
        }

        /// <summary>Adds the specified SqlComponent object to this collection.</summary>
        /// <param name="component">A SqlComponent object.</param>
        /// <remarks>A SqlComponent object indicates an except of the SelectColumn object.</remarks>
        protected override void AddComponent( ISqlComponent component )
        {
            var schema = default( Column );
            var col = default( ColumnItem );
            // Only aggregate functions and user-defined scalar function columns are accepted; each
            // is keyed by the column it produces, not by the component itself.
            if( component is SqlAggregateFunction )
            {
                var component2 = component as IAggregateFunction;
                schema = component2.ReturnComponent.ColumnSchema;
                col = new ColumnItem();
                col.SqlComponent = component;
            }
            else if( component is SqlScalarUserDefinedFunctionColumn )
            {
                var component2 = component as SqlScalarUserDefinedFunctionColumn;
                schema = component2.ReturnColumn.ColumnSchema;
                col = new ColumnItem();
                col.SqlComponent = component;
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof( SqlAggregateFunction ), typeof( SqlScalarUserDefinedFunctionColumn ) });
            }

            // Stays null when the type check above throws, or when the component reports no result
            // column; the latter is reported as a null member.
            if( schema != null )
            {
                // A column may appear only once; adding a second component whose result column is
                // already present throws instead of replacing the first.
                if( !this.dict.Contains( schema ) )
                {
                    this.dict.Add( schema, col );
                    // The site is created only after the pair is in the dictionary, and the
                    // component is added as a reference key, so later lookups by component
                    // (RegisterSql, RemoveComponent, ContainsComponent) find this entry.
                    component.Site = CreateSqlSite( component );
                    this.dict.AddRefKey( schema, component );
                    this.Changed = true;
                }
                else
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>Checks whether or not the specified component is in this collection.</summary>
        /// <param name="component">A SqlComponent object to locate in this collection.</param>
        /// <returns>A bool value to indicate that component is in this collection.</returns>
        protected override bool ContainsComponent( ISqlComponent component )
        {
            return this.dict.ContainsRefKey( component );
        }

        /// <summary>Removes the specified SqlComponent object.</summary>
        /// <param name="component">A SqlComponent object to locate in this SqlSelectColumnCollection.</param>
        /// <remarks>A SqlComponent object indicates an except of the SelectColumn object.</remarks>
        protected override bool RemoveComponent( ISqlComponent component )
        {
            var flag = false;
            if( component != null )
            {
                // Removes both the column key and the component reference key together, so the two
                // lookups stay in step.
                flag = this.dict.RemoveWithKey( component );
            }

            if( flag )
            {
                if( component.Site != null )
                {
                    component.Site = null;
                }
                this.Changed = true;
            }

            return flag;
        }

        /// <summary>Assigns sql text to a DataItem created by the specified component.</summary>
        /// <param name="component">A SqlComponent object in this collection.</param>
        /// <param name="sql">The sql text to assign.</param>
        /// <returns>A bool value to indicate that sql text is success to assign.</returns>
        protected override bool RegisterSql( ISqlComponent component, string sql )
        {
            var flag = this.dict.ContainsRefKey( component );
            if( flag )
            {
                // Stores text per column; it is only joined into the collection's fragment by
                // ComponentSqlBuilder.
                this.dict.Key[ component ].Value.CommandData.SqlText = sql;
            }
            return flag;
        }

        protected override bool RegisterParameter( ISqlComponent component, IDataParameter[] parameters )
        {
            var flag = this.dict.ContainsRefKey( component );
            if( flag )
            {
                var value = this.dict.Key[ component ].Value;
                // Replaces rather than appends, so building a component again does not duplicate
                // its parameters.
                value.CommandData.Parameters.Clear();
                value.CommandData.Parameters.AddRange( parameters );
            }
            return flag;
        }

        /// <summary>Generates sql text and parameters of this collection.</summary>
        /// <returns>A bool value to indicate success.</returns>
        protected override bool ComponentSqlBuilder()
        {
            // Starts true so that an empty collection, or an unchanged one, reports success
            // without building anything.
            var result = true;
            if( this.Changed )
            {
                this.sb.Clear();
                this.prms.Clear();
                // Every component rebuilds its own text first; each SqlBuilder call writes back
                // into this collection through RegisterSql and RegisterParameter, so the joining
                // loop below must run only after all of them finish.
                foreach( var pair in this.dict )
                {
                    result = pair.Value.SqlComponent.SqlBuilder();
                    if( !result )
                    {
                        // On the first failure the remaining components are not built and nothing
                        // is registered with the container; Changed stays set below, so a later
                        // call retries.
                        break;
                    }
                }

                if( result )
                {
                    var container = this.GetSqlContainer();
                    foreach( var pair in this.dict )
                    {
                        // Columns with null or empty text are skipped, so they leave no empty slot
                        // between commas.
                        if( !String.IsNullOrEmpty( pair.Value.CommandData.SqlText ) )
                        {
                            this.sb.Add( pair.Value.CommandData.SqlText );
                        }
                        if( pair.Value.CommandData.Parameters != null )
                        {
                            this.prms.AddRange( pair.Value.CommandData.Parameters );
                        }
                    }

                    // Without a container the fragment is still built into sb and prms, but it is
                    // not passed on to an enclosing query.
                    if( container != null )
                    {
                        container.RegisterSql( this, this.sb.ToString() );
                        container.RegisterParameter( this, this.prms.ToArray() );
                    }
                }

                this.Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns the text of the first user-defined scalar column whose text is not empty, or an
        /// empty string if there is none; aggregate columns are ignored.
        /// </summary>
        internal string GetSqlText()
        {
            var sql = string.Empty;
            foreach( var pair in this.dict )
            {
                if( pair.Value.SqlComponent is SqlScalarUserDefinedFunctionColumn )
                {
                    sql = pair.Value.CommandData.SqlText;
                    if( !String.IsNullOrEmpty( sql ) )
                    {
                        break;
                    }
                }
            }
            return sql;
        }

        private void InitializeMembers()
        {
            this.dict = new MultiKeyValuePairCollection<Column, ColumnItem>();
            // The SqlTextBuilder here is a library type whose Add appends items; the constructor
            // argument "," is used as the separator, so the built fragment joins column texts with
            // commas, e.g. "SUM(a)" and "dbo.f(b)" give "SUM(a),dbo.f(b)".
            this.sb = new SqlTextBuilder( "," );
            this.prms = new ParameterCollection();
        }

        #endregion
        #region Internal or Private class

        protected internal class ColumnItem : ContainerItem
        {
            public SqlSelectColumn ColumnComponent
            {
                get { return this.GetColumnComponent(); }
            }

            /// <summary>
            /// Returns null when the component is neither an aggregate function nor a user-defined
            /// scalar column, or when the aggregate's return component is not a SqlSelectColumn.
            /// </summary>
            protected virtual SqlSelectColumn GetColumnComponent()
            {
                var col = default( SqlSelectColumn );
                if( this.SqlComponent is SqlAggregateFunction )
                {
                    var component = this.SqlComponent as IAggregateFunction;
                    col = component.ReturnComponent as SqlSelectColumn;
                }
                else if( this.SqlComponent is SqlScalarUserDefinedFunctionColumn )
                {
                    var component = this.SqlComponent as SqlScalarUserDefinedFunctionColumn;
                    col = component.ReturnColumn;
                }
                return col;
            }
        }

        #endregion
    }
}
