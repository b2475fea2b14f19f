/*
 * A single-statement test host that acts as both the statement's container and its site. Build
 * stores the statement, adds it to the component list, sets the statement's Site to the recorder
 * itself and runs SqlBuilder. During the build the statement calls RegisterSql and
 * RegisterParameter, which the recorder keeps as Sql and Parameters for the test to read, by name
 * through Parameter. The site answers Component, Mapper and ProviderVersion from the stored
 * statement.
 */
using System.Collections.Generic;
using System.Data;
using Telremex.Data;

namespace Telremex.Data.Tests.SqlClient
{
    /// <summary>
    /// A container that holds one statement and keeps the SQL text and parameters the statement
    /// registers with it (ISqlContainer.RegisterSql / RegisterParameter).
    /// </summary>
    internal sealed class Recorder : ISqlContainer, ISqlSite
    {
        /// <summary>
        /// Backs the ISqlContainer members; Build puts the statement in it first.
        /// </summary>
        private readonly List<ISqlComponent> components = new List<ISqlComponent>();
        private ISqlComponent statement;

        public string Sql { get; private set; }

        /// <summary>
        /// Stays null until RegisterParameter runs, so Parameter(name) should only be called after
        /// a build that registered parameters.
        /// </summary>
        public IDataParameter[] Parameters { get; private set; }

        /// <summary>Sites the statement in this container, builds it and returns the registered text.</summary>
        public static Recorder Build(ISqlComponent statement)
        {
            Recorder recorder = new Recorder();
            // Stored before Site is set, so the site's getters already answer if the statement
            // reads them while being sited.
            recorder.statement = statement;
            recorder.components.Add(statement);
            statement.Site = recorder;
            Assert(statement.SqlBuilder());
            return recorder;
        }

        private static void Assert(bool built)
        {
            Xunit.Assert.True(built, "the statement did not build");
        }

        /// <summary>
        /// Linear search by exact ParameterName; returns null when none matches.
        /// </summary>
        public IDataParameter Parameter(string name)
        {
            foreach (IDataParameter parameter in Parameters)
            {
                if (parameter.ParameterName == name)
                {
                    return parameter;
                }
            }
            return null;
        }

        SqlComponentCollection ISqlContainer.Components { get { return new SqlComponentCollection(components.ToArray()); } }
        void ISqlContainer.Add(ISqlComponent component) { components.Add(component); }
        bool ISqlContainer.Contains(ISqlComponent component) { return components.Contains(component); }
        bool ISqlContainer.Remove(ISqlComponent component) { return components.Remove(component); }
        bool ISqlContainer.RegisterSql(ISqlComponent component, string sql) { Sql = sql; return true; }
        /// <summary>
        /// A null array is stored as an empty one, so lookups after such a build find nothing
        /// instead of failing.
        /// </summary>
        bool ISqlContainer.RegisterParameter(ISqlComponent component, IDataParameter[] parameters) { Parameters = parameters ?? new IDataParameter[0]; return true; }
        void System.IDisposable.Dispose() { }

        ISqlComponent ISqlSite.Component { get { return statement; } }
        ISqlContainer ISqlSite.Container { get { return this; } }
        /// <summary>
        /// The statement itself when it implements ISqlMapper, otherwise null.
        /// </summary>
        ISqlMapper ISqlSite.Mapper { get { return statement as ISqlMapper; } }
        /// <summary>
        /// Taken from the statement's mapper; null when the statement is not an ISqlMapper.
        /// </summary>
        object ISqlSite.ProviderVersion { get { ISqlMapper mapper = statement as ISqlMapper; return mapper != null ? mapper.ProviderVersion : null; } }
    }
}
