using System;

namespace Telremex.Data.OracleClient {
    /// <summary>
    /// represents the AVG( DISTINCT|ALL|all_list_expr ) Sql-function
    /// built for the Oracle DBMS.
    /// 
    /// This class cannot be inherited
    /// </summary>
    public sealed class OracleAvg : OracleAggregateFunction {
        /// <summary>
        /// Initializes a new instance of the OracleAvg class
        /// </summary>
        /// <param name="param">Parameter of the aggregate function</param>
        /// <param name="tables">collection that contains OracleSelectTable Sql objects</param>
        /// <param name="container">object that supports an Sql connection</param>
        public OracleAvg( Column param, OracleSelectTableCollection tables,
                ISqlContainer container ): base( "AVG", param, tables, container ) { }
        
        /// <summary>
        /// Initializes a new instance of the OracleAvg class
        /// </summary>
        /// <param name="param">Parameter of the aggregate function</param>
        /// <param name="container">object that supports an Sql connection</param>
        public OracleAvg( Object param,
                ISqlContainer container ): base( "AVG", param, container ) { }
    }
}
