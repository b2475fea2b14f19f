using System;
using Telremex.Data.OracleClient.Functions.Aggregate;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient {
    /// <summary>
    /// represents the MAX( DISTINCT|ALL|expr ) Sql-function
    /// built for the Oracle DBMS.
    /// 
    /// This class cannot be inherited
    /// </summary>
    public sealed class OracleMax : OracleAggregateFunction {
        /// <summary>
        /// Initializes a new instance of the OracleMax class
        /// </summary>
        /// <param name="param">Parameter of the aggregate function</param>
        /// <param name="tables">collection that contains OracleSelectTable objects</param>
        /// <param name="container">object that supports an Sql connection</param>
        public OracleMax( Column param, OracleSelectTableCollection tables,
                ISqlContainer container ): base( "MAX", param, tables, container ) { }
        
        /// <summary>
        /// Initializes a new instance of the OracleMax class
        /// </summary>
        /// <param name="param">Parameter of the aggregate function</param>
        /// <param name="container">object that supports an Sql connection</param>
        public OracleMax( Object param,
                ISqlContainer container ): base( "MAX", param, container ) { }
    
    }
}
