/*
 * Declares the MIN aggregate as a sealed SqlAggregateFunction, passing the keyword MIN to the base
 * with either a column or an object argument.
 */
using System.Data.SqlClient;

namespace Telremex.Data.SqlClient {
    public sealed class SqlMin : SqlAggregateFunction {
        public SqlMin(Column param, SqlSelectTableCollection tables, ISqlContainer container) :
            base("MIN", param, tables, container) { }

        public SqlMin(object param, ISqlContainer container) : base("MIN", param, container) { }
    }
}
