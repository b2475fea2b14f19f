using System.Collections.Generic;
using System.Data;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.Tests.OleDb
{
    /// <summary>
    /// An outer container for one statement: the statement registers its joined SQL text and its
    /// parameters here when it is built (ISqlContainer.RegisterSql / RegisterParameter).
    /// </summary>
    internal sealed class Recorder : ISqlContainer
    {
        public string Sql;
        public IDataParameter[] Parameters = new IDataParameter[0];

        /// <summary>
        /// Hangs the statement (or a single part) under this recorder through the provider's own site
        /// and builds it.
        /// </summary>
        public static Recorder Build(ISqlComponent statement)
        {
            Recorder recorder = new Recorder();
            statement.Site = OleDbDataFactory.Instance.CreateSqlSite(statement, recorder, statement as ISqlMapper);
            Assert(statement.SqlBuilder());
            return recorder;
        }

        private static void Assert(bool built)
        {
            Xunit.Assert.True(built, "statement did not build");
        }

        public SqlComponentCollection Components { get { return new SqlComponentCollection(new ISqlComponent[0]); } }
        public void Add(ISqlComponent component) { }
        public bool Contains(ISqlComponent component) { return false; }
        public bool Remove(ISqlComponent component) { return false; }
        public void Dispose() { }

        public bool RegisterSql(ISqlComponent component, string sql)
        {
            Sql = sql;
            return true;
        }

        public bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            Parameters = parameters;
            return true;
        }
    }
}
