using System;
using System.Collections;
using System.Collections.Generic;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.DataSchemas;

namespace Telremex.Data.OracleClient {
    /// <summary>
    /// object-oriented component that represents the ORDER BY clause
    /// in an SQL Select statement, created specifically for Oracle DBMS.
    /// 
    /// This class cannot be inherited
    /// </summary>
    public sealed class OracleOrderByColumnCollection : OrderByColumnCollection {
        
        /// <summary>
        /// Keyed by Column and also by the component through AddRefKey, so lookups work from either
        /// side; one entry per column.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> container;
        private OracleSelectFromColumnCollection columns;
        private OracleSelectTableCollection tables;
        private NotifyList<string> sqlCollect;
        private ParameterCollection parCollect;
        
        /// <summary>
        /// Gets the OracleOrderByColumn object
        /// </summary>
        /// <param name="column">column of the ORDER BY clause</param>
        /// <value>OracleOrderByColumn</value>
        public OracleOrderByColumn this[Column column] {
            get {
                return ( GetColumn( column ) as OracleOrderByColumn );
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the OracleOrderByColumnCollection object
        /// </summary>
        /// <param name="columns">OracleSelectFromColumnCollection object</param>
        /// <param name="tables">OracleSelectTableCollection object</param>
        /// <param name="container">object that supports an Sql connection</param>
        public OracleOrderByColumnCollection( OracleSelectFromColumnCollection columns,
                OracleSelectTableCollection tables, ISqlContainer container ) {
            // Init must run first: the setters and Add rely on the inner collections existing.
            Init();
            SetColumns( columns );
            SetTables( tables );
            SetSqlContainer( container );
        }
        
        /// <summary>
        /// Adds a five-part column operator
        /// </summary>
        /// <param name="column">Data schema</param>
        /// <exception cref="ArgumentException">Column schema <c>column</c> is already exists -or- its table is not found</exception>
        public override void Add( Column column ) {
            // A column added without an explicit order gets SortOrder.None.
            Add( column, SortOrder.None );
        }
        
        /// <summary>
        /// Adds a five-part column operator
        /// </summary>
        /// <param name="column">Data schema</param>
        /// <param name="order">sort order of a column</param>
        /// <exception cref="ArgumentException">Column schema <c>column</c> is already exists -or- its table is not found</exception>
        public void Add( Column column, SortOrder order ) {
            // A column already listed is refused here, before a component is built for it.
            if ( container.Contains( column ) ) {
                throw new ArgumentException( String.Format(
                        DataSchemaCollection.SqlResource.
                        GetString( DataSchemaCollection.SqlTokens.DubleObject ),
                        DataSchemaCollection.SqlResource.
                        GetString( DataSchemaCollection.SqlTokens.Column ),
                        "<Column> " ) );
            } else {
                // The new column is not stored here; its constructor is handed this collection and
                // is expected to call back into AddComponent.
                new OracleOrderByColumn( column, GetSelectTable( column ),
                        order, this );
            }
        }
        
        /// <summary>
        /// Adds a range of ColumnSchema objects to the end of the collection.
        /// </summary>
        /// <param name="columns">array of the Column object</param>
        /// <exception cref="ArgumentException">the table of a column is not found</exception>
        public void AddRange( Column[] columns ) {
            // Unlike Add, columns already present are skipped silently rather than throwing, and
            // no sort order is passed.
            foreach ( Column column in columns ) {
                if ( !container.Contains( column ) ) {
                    // A column whose table is missing from tables still throws from
                    // GetSelectTable, leaving the earlier columns of the array added.
                    new OracleOrderByColumn( column, GetSelectTable( column ),
                            this );
                }
            }
        }

        /// <summary>
        /// Removes all items from the OracleOrderByColumnCollection
        /// </summary>
        public override void Clear() {
            container.Clear();
            Changed = true;
        }
        
        /// <summary>
        /// Removes a five-part column operator from the OracleOrderByColumnCollection
        /// </summary>
        /// <param name="column">Data schema</param>
        /// <returns><c>true</c> if the item has been removed, <c>false</c> otherwise</returns>
        public override bool Remove( Column column ) {
            // The indexer is used without a Contains check, so an unknown column does not simply
            // return false.
            return RemoveComponent( container[column].Value.SqlComponent );
        }
        
        /// <summary>
        /// Determines whether an element is in the OrderByColumnCollection
        /// </summary>
        /// <param name="column">Data schema</param>
        /// <returns><c>true</c> if the element is found in the OrderByColumnCollection, <c>false</c> otherwise</returns>
        public bool Contains( Column column ) {
            return container.Contains( column );
        }

        /// <summary>
        /// Returns an enumerator that iterates through the OrderByColumnCollection
        /// </summary>
        public override IEnumerator GetEnumerator() {
            return container.Keys.GetEnumerator();
        }
        
        #region Telremex.Collections.Generic.NotifyCollectionChangedEventHandler implementation
        
        /// <summary>
        /// Adds the specified object and obtains a value that indicates whether the object was added successfully.
        /// </summary>
        /// <param name="component">object to add to the <see cref="ISqlComponent">ISqlComponent</see> instance</param>
        protected override void AddComponent( ISqlComponent component ) {
            Column column = null;
            ContainerItem item = null;
            // Only OracleSelectColumn components are accepted; anything else throws a mismatch
            // exception.
            if ( component is OracleSelectColumn ) {
                OracleSelectColumn param = ( component as OracleSelectColumn );
                column = param.ColumnSchema;
                item = new ContainerItem();
                item.SqlComponent = component;
            } else {
                throw GetDataFactory().CreateSqlObjectException(
                        String.Format(
                        DataSchemaCollection.SqlResource.
                        GetString( DataSchemaCollection.SqlTokens.DataObjectMismatch ),
                        DataSchemaCollection.SqlResource.
                        GetString( DataSchemaCollection.SqlTokens.Container ),
                        component ),
                        null );
            }
            if ( column != null ) {
                if ( !container.Contains( column ) ) {
                    // The order matters: the entry must exist before AddRefKey can attach the
                    // component as its second key.
                    container.Add( column, item );
                    // The site is set only after the entry is stored, so a component gets a site
                    // only when its column is in the collection.
                    component.Site = CreateSqlSite( component );
                    container.AddRefKey( column, component );
                    Changed = true;
                } else {
                    throw GetDataFactory().CreateSqlObjectException( 
                            String.Format(
                            DataSchemaCollection.SqlResource.
                            GetString( DataSchemaCollection.SqlTokens.DubleObject ),
                            DataSchemaCollection.SqlResource.
                            GetString( DataSchemaCollection.SqlTokens.Column ),
                            "<Column> " ),
                            null );
                }
            } else {
                throw GetDataFactory().CreateSqlObjectException(
                        String.Format(
                        DataSchemaCollection.SqlResource.
                        GetString( DataSchemaCollection.SqlTokens.DataObjectMismatch ),
                        "Column",
                        component ),
                        null );
            }
        }
        
        /// <summary>
        /// Determines whether an element is in the ISqlComponent instance
        /// </summary>
        /// <param name="component">object to locate in the ISqlComponent</param>
        /// <returns><c>true</c> if the element is found in the ISqlComponent instance, <c>false</c> otherwise</returns>
        protected override bool ContainsComponent( ISqlComponent component ) {
            return container.ContainsRefKey( component );
        }
        
        /// <summary>
        /// Removes the first occurrence of a specific object from the ISqlComponent instance
        /// </summary>
        /// <param name="component">object to remove from the ISqlComponent instance</param>
        /// <returns><c>true</c> if the item has been removed, <c>false</c> otherwise</returns>
        protected override bool RemoveComponent( ISqlComponent component ) {
            bool retVal = false;
            if ( component != null ) {
                // RemoveWithKey finds the entry through the component key, so a null component
                // returns false without touching the container.
                retVal = container.RemoveWithKey( component );
            }
            if ( retVal ) {
                // The site is cleared only after a successful removal, detaching the component
                // from this collection.
                if ( component.Site != null ) {
                    component.Site = null;
                }
                Changed = true;
            }
            return retVal;
        }
        
        /// <summary>
        /// Registers an Sql-statement with the ISqlComponent instance.
        /// </summary>
        /// <param name="component">object that represents Sql-statement</param>
        /// <param name="sql">Sql-statement</param>
        /// <returns><c>true</c> if component is found in the ISqlComponent instance, <c>false</c> otherwise</returns>
        protected override bool RegisterSql( ISqlComponent component, string sql ) {
            bool retVal = container.ContainsRefKey( component );
            if ( retVal ) {
                // A component not in the collection is ignored and false is returned, so stray
                // components cannot inject Sql.
                container.Key[component].Value.CommandData.SqlText = sql;
            }
            return retVal;
        }
        
        /// <summary>
        /// Registers parameters with the ISqlComponent instance.
        /// </summary>
        /// <param name="component">object that represents Sql-statement</param>
        /// <param name="parameters">array of System.Data.IDataParameter</param>
        /// <returns><c>true</c> if component is found in the ISqlComponent instance, <c>false</c> otherwise</returns>
        protected override bool RegisterParameter( ISqlComponent component, IDataParameter[] parameters ) {
            bool retVal = container.ContainsRefKey( component );
            if ( retVal ) {
                ContainerItem item = container.Key[component].Value;
                // Parameters are replaced, not appended, so rebuilding a column does not duplicate
                // its parameters.
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange( parameters );
            }
            return retVal;
        }

        /// <summary>
        /// Builds an Sql-statement that represents an ORDER BY clause in an Sql-statement
        /// and registers this Sql-statement at the container supporting a connection if a component has changed
        /// </summary>
        /// <returns><c>true</c> if all items have been built, <c>false</c> otherwise</returns>
        protected override bool ComponentSqlBuilder() {
            bool retVal = true;
            if ( Changed ) {
                ISqlContainer container = GetSqlContainer();
                // Both lists are rebuilt from scratch on each changed build.
                sqlCollect.Clear();
                parCollect.Clear();
                foreach ( var pair in this.container ) {
                    // Every column is built first; the first failure stops the loop and nothing is
                    // registered for this build.
                    retVal = pair.Value.SqlComponent.SqlBuilder();
                    if ( !retVal ) break;
                }
                if ( retVal ) {
                    foreach ( var pair in this.container ) {
                        // Columns with empty Sql text are left out so the list holds no empty
                        // items between commas.
                        if ( !String.IsNullOrEmpty( pair.Value.CommandData.SqlText ) ) {
                            sqlCollect.Add( pair.Value.CommandData.SqlText );
                        }
                        
                        if ( pair.Value.CommandData.Parameters != null ) {
                            parCollect.AddRange( pair.Value.CommandData.Parameters );
                        }
                    }
                    if ( container != null ) {
                        // sqlCollect was created with "," as separator, so for columns A and B
                        // this registers "A,B".
                        container.RegisterSql( this, sqlCollect.ToString() );
                        container.RegisterParameter( this,
                                parCollect.ToArray() );
                    }
                }
                // Changed is cleared even after a failed build, so a later call returns true
                // without retrying until something changes again.
                Changed = false;
            } else {
                retVal = true;
            }
            return retVal;
        }
        
        /// <summary>
        /// Gets DataFactory object
        /// </summary>
        /// <returns>OracleDataFactory object</returns>
        protected override DataFactory GetDataFactory() {
            return OracleDataFactory.Instance;
        }
        
        /// <summary>
        /// Gets the SqlComponentCollection
        /// </summary>
        /// <returns>SqlComponentCollection object</returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            List<ISqlComponent> list = new List<ISqlComponent>();
            if ( container != null ) {
                foreach ( var pair in container ) {
                    list.Add( pair.Value.SqlComponent );
                }
            }
            // An uninitialised container gives an empty collection rather than an error.
            return new SqlComponentCollection( list.ToArray() );
        }
        
        protected override int GetItemsCount() {
            return container.Count;
        }
        #endregion
        
        #region SqlCommand members
        
        /// <summary>
        /// Gets the SqlCommand element
        /// </summary>
        /// <param name="column">represents a column</param>
        /// <returns>OrderByColumn object</returns>
        protected override ColumnComponent GetColumn( Column column ) {
            ColumnComponent info = null;
            if ( container.Contains( column ) ) {
                // The cast to object picks the single-key indexer, matching the entry by its
                // column.
                info = ( container[( object )column].Value.
                        SqlComponent as ColumnComponent );
            }
            return info;
        }
        
        #region OracleSelectTableCollection members
        
        /// <summary>
        /// Gets a table selection operator
        /// </summary>
        /// <returns>OracleSelectTableCollection</returns>
        private OracleSelectTableCollection GetTables() {
            return tables;
        }
        
        /// <summary>
        /// Sets a table selection operator
        /// </summary>
        /// <param name="tables">OracleSelectTableCollection</param>
        private void SetTables( OracleSelectTableCollection tables ) {
            // Changed is raised only when a different collection is assigned.
            if ( this.tables != tables ) {
                this.tables = tables;
                Changed = true;
            }
        }
        #endregion
        
        #region OracleSelectFromColumnCollection
        
        /// <summary>
        /// Sets a column selection operator
        /// </summary>
        /// <param name="columns">OracleSelectFromColumnCollection</param>
        private void SetColumns( OracleSelectFromColumnCollection columns ) {
            if ( this.columns != columns ) {
                this.columns = columns;
                Changed = true;
            }
        }
        
        #endregion

        /// <summary>
        /// Creates the inner collections
        /// </summary>
        private void Init() {
            container = new MultiKeyValuePairCollection<Column, ContainerItem>();
            sqlCollect = new NotifyList<string>( "," );
            parCollect = new ParameterCollection();
        }

        private OracleSelectTable GetSelectTable( Column schema ) {
            OracleSelectTable retVal = null;
            try {
                // Any failure of the table lookup, including a null schema, is turned into an
                // ArgumentException.
                retVal = tables[schema.DataSchema];
            } catch {
                throw new ArgumentException( String.Format(
                        SqlResource.GetString( SqlTokens.RequiredToken ),
                        "ISqlComponent" ) );
            }
            return retVal;
        }


        #endregion
    }
}
