using System;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.DataSchemas;

namespace Telremex.Data.OracleClient {
    /// <summary>
    /// object-oriented component that represents a table in the FROM clause of
    /// an SQL Delete statement, created specifically for Oracle DBMS.
    /// </summary>
    public class OracleDeleteTable : TableComponent {
        
        /// <summary>
        /// Gets the OracleDeleteColumns object
        /// </summary>
        /// <value>
        /// created <see cref="OracleDeleteColumnSchema"/> object,
        /// null otherwise
        /// </value>
        public OracleDeleteColumnSchema Columns {
            get {
                return (GetColumnSchema() as OracleDeleteColumnSchema);
            }
        }
        
        /// <summary>
        /// Name of the instance
        /// </summary>
        internal string Name {
            get {
                return GetName();
            }
        }
        
        /// <summary>
        /// Creates an instance of an OracleDeleteTable object that
        /// supports a connection to a container
        /// </summary>
        /// <param name="dataSchema">data schema that represents a table</param>
        /// <param name="container">object that supports connection to a container</param>
        protected internal OracleDeleteTable(Object dataSchema,
                ISqlContainer container) : base(dataSchema, container) { }
        
        /// <summary>
        /// Builds an Sql-statement that represents a table in the FROM clause of an Sql-statement
        /// and registers this Sql-statement at the container supporting a connection if a component has changed
        /// </summary>
        /// <returns><c>true</c></returns>
        protected override bool ComponentSqlBuilder() {
            // Both branches return true, so a null container still counts as a successful build;
            // registration is only skipped.
            bool retVal = false;
            if ( Changed ) {
                ISqlContainer container = GetSqlContainer();
                if ( container != null ) {
                    // The table registers its own name as its Sql text, so a table with no name
                    // registers whatever GetName returns.
                    container.RegisterSql( this, Name );
                }
                retVal = true;
                // Cleared after registering so a second call without changes does not register
                // again.
                Changed = false;
            } else {
                retVal = true;
            }
            return retVal;
        }
        
        /// <summary>
        /// Gets the OracleDataFactory instance
        /// </summary>
        /// <returns>OracleDataFactory</returns>
        protected OracleDataFactory GetDataFactory() {
            return OracleDataFactory.Instance;
        }
        
        #region IIrDataTable implementation
        
        protected override ColumnSchema CreateColumnSchema(Column[] schema,
                TableComponent table) {
            // The cast yields null when the table passed in is not an OracleDeleteTable, and that
            // null is handed on to the column schema.
            return new OracleDeleteColumnSchema( schema,
                    ( table as OracleDeleteTable ) );
        }
        
        #endregion
        
        #region	OracleDeleteTable members
        
        /// <summary>
        /// Gets the name of the OracleDeleteTable object
        /// </summary>
        /// <returns>name of the instance</returns>
        internal virtual string GetName() {
            // Virtual so a subclass can change the name that ComponentSqlBuilder registers.
            return base.Name;
        }
        
        #endregion
        
    }
}
