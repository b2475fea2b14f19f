using System.Data;
using System.Text.RegularExpressions;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Xunit;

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
            Assert.True(statement.SqlBuilder());
            return recorder;
        }

        /// <summary>
        /// The SQL with the generated parts (table aliases T0.., parameter names P0.., the unique
        /// numbers in column aliases) replaced by fixed marks.
        /// </summary>
        public string Shape
        {
            get
            {
                string s = Regex.Replace(Sql, "\"T\\d+\"", "\"T\"");
                s = Regex.Replace(s, "\"T\\d+_", "\"T_");
                s = Regex.Replace(s, ":P\\d+", ":p");
                return Regex.Replace(s, "[_.]\\d+\"", "#\"");
            }
        }

        /// <summary>
        /// Checks the parameters' values in order, and that each is bound by its :name marker in the SQL.
        /// </summary>
        public void AssertParameters(params object[] values)
        {
            Assert.Equal(values.Length, Parameters.Length);
            int at = 0;
            for (int i = 0; i < values.Length; i++)
            {
                Assert.Equal(values[i], Parameters[i].Value);
                Assert.Equal(ParameterDirection.Input, Parameters[i].Direction);
                Assert.Matches("^P\\d+$", Parameters[i].ParameterName);
                int found = Sql.IndexOf(":" + Parameters[i].ParameterName, at);
                Assert.True(found >= 0, Parameters[i].ParameterName + " is not in " + Sql);
                at = found;
            }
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
