using System;

namespace Telremex.Data.OracleClient {
    /// <summary>
    /// represents the MIN( DISTINCT|ALL|expr ) Sql-function
    /// built for the Oracle DBMS.
    /// 
    /// This class cannot be inherited
    /// </summary>
    public sealed class OracleMin : OracleAggregateFunction {
        /// <summary>
        /// Initializes a new instance of the OracleMin class
        /// </summary>
        /// <param name="param">Parameter of the aggregate function</param>
        /// <param name="tables">collection that contains OracleSelectTable objects</param>
        /// <param name="container">object that supports an Sql connection</param>
        public OracleMin( Column param, OracleSelectTableCollection tables,
                ISqlContainer container ): base( "MIN", param, tables, container ) { }
        
        /// <summary>
        /// Initializes a new instance of the OracleMin class
        /// </summary>
        /// <param name="param">Parameter of the aggregate function</param>
        /// <param name="container">object that supports an Sql connection</param>
        public OracleMin( Object param,
                ISqlContainer container ): base( "MIN", param, container ) { }
    }
}
