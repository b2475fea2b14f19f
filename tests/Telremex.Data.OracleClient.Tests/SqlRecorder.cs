using System.Collections.Generic;
using System.Data;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;

namespace Telremex.Data.OracleClient.Tests
{
    /// <summary>
    /// A container that a statement is sited in, so the statement hands its finished SQL text and
    /// parameters over through RegisterSql/RegisterParameter.
    /// </summary>
    internal sealed class SqlRecorder : ISqlContainer
    {
        public string Sql;
        public IDataParameter[] Parameters = new IDataParameter[0];

        public static SqlRecorder Build(ISqlComponent statement)
        {
            SqlRecorder recorder = new SqlRecorder();
            statement.Site = OracleDataFactory.Instance.CreateSqlSite(statement, recorder, statement as ISqlMapper);
            Xunit.Assert.True(statement.SqlBuilder());
            return recorder;
        }

        public SqlComponentCollection Components { get { return new SqlComponentCollection(new ISqlComponent[0]); } }
        public void Add(ISqlComponent component) { }
        public bool Contains(ISqlComponent component) { return false; }
        public bool Remove(ISqlComponent component) { return false; }
        public bool RegisterSql(ISqlComponent component, string sql) { Sql = sql; return true; }
        public bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) { Parameters = parameters ?? new IDataParameter[0]; return true; }
        public void Dispose() { }
    }
}
