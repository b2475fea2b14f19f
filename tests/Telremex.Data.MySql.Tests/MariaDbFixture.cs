/*
 * Gives each MySQL test a throwaway database and the mapped classes the tests query. MariaDb
 * creates a randomly named database, runs the given setup statements in it and drops it on
 * Dispose, so a test wraps it in using. Emp, Dept, Plot, Crop and Missing map tables, Bonus maps a
 * scalar function and Raise a procedure. Each declares its mapping with attributes and calls a
 * DataFactories Init...Schema method in its constructor. CallHolder acts as the ISqlContainer of a
 * component and records the last SQL text and parameters that component registers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using Telremex.Data;
using Telremex.Data.MySql.Common;

namespace Telremex.Data.MySql.Tests
{
    /// <summary>
    /// Each test gets its own database on the MariaDB named by TELREMEX_MYSQL, dropped afterwards.
    /// </summary>
    public sealed class MariaDb : IDisposable
    {
        public readonly string Name;
        public readonly string ConnectionString;
        private readonly string server;

        public MariaDb(params string[] setup)
        {
            // The server connection string names no database. When the variable is unset or empty,
            // a local default on port 3306 is used.
            server = Environment.GetEnvironmentVariable("TELREMEX_MYSQL");
            if (string.IsNullOrEmpty(server))
            {
                server = "Server=127.0.0.1;Port=3306;Uid=telremex;Pwd=telremex;";
            }
            // The name is "tx_" plus the first 12 of the 32 hex digits of a GUID in "N" form,
            // which has no hyphens, so every instance asks for a fresh database. It is backquoted
            // in the statements.
            Name = "tx_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Run(server, "CREATE DATABASE `" + Name + "`");
            // TrimEnd stops a doubled semicolon: "A;B;" and "A;B" both become
            // "A;B;Database=tx_...;".
            ConnectionString = server.TrimEnd(';') + ";Database=" + Name + ";";
            // Setup statements run in the given order, each on its own connection to the new
            // database. The first one that fails throws out of the constructor.
            foreach (string sql in setup)
            {
                Run(ConnectionString, sql);
            }
        }

        /// <summary>
        /// Opens a new connection to the test database for each call and returns ExecuteScalar's
        /// result: the first column of the first row, or null when there are no rows.
        /// </summary>
        public object Scalar(string sql)
        {
            using (MySqlConnection c = new MySqlConnection(ConnectionString))
            {
                c.Open();
                return new MySqlCommand(sql, c).ExecuteScalar();
            }
        }

        /// <summary>
        /// Opens one connection per statement, and the using closes it again, so no connection
        /// outlives a call.
        /// </summary>
        private static void Run(string cs, string sql)
        {
            using (MySqlConnection c = new MySqlConnection(cs))
            {
                c.Open();
                new MySqlCommand(sql, c).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Connects without a database, since the one being dropped is the target. IF EXISTS lets a
        /// second Dispose run without an error.
        /// </summary>
        public void Dispose()
        {
            Run(server, "DROP DATABASE IF EXISTS `" + Name + "`");
        }
    }

    [Table("emp")]
    public class Emp
    {
        /// <summary>
        /// PrimaryKey marks id, matching the PRIMARY KEY that the join test's CREATE TABLE gives
        /// emp.id.
        /// </summary>
        [Column("id", DbType.Int32, PrimaryKey = true)] internal Column Id;
        [Column("name", DbType.String)] internal Column Name;
        [Column("dept", DbType.String)] internal Column Dept;
        [Column("salary", DbType.Int32)] internal Column Salary;

        public Emp() { DataFactories.InitTableSchema(this); }
    }

    [Table("dept")]
    public class Dept
    {
        [Column("code", DbType.String, PrimaryKey = true)] internal Column Code;
        [Column("title", DbType.String)] internal Column Title;

        public Dept() { DataFactories.InitTableSchema(this); }
    }

    [Table("plot")]
    public class Plot
    {
        [Column("code", DbType.String, PrimaryKey = true)] internal Column Code;
        [Column("owner", DbType.String)] internal Column Owner;
        /// <summary>
        /// Crop.Plot names the same relation "plot_crops", with the same types and columns
        /// (plot.code to crop.plot_code). The two attributes differ only in TableStatus: this side
        /// is the foreign table, Crop's side the primary or unique table.
        /// </summary>
        [Relation("plot_crops", typeof(Plot), typeof(Crop), new[] { "code" }, new[] { "plot_code" }, TableStatus.ForeignTable, ProviderName.MySql)]
        internal Table<Crop> Crops;

        public Plot() { DataFactories.InitTableSchema(this); }
    }

    [Table("crop")]
    public class Crop
    {
        [Column("id", DbType.Int32, PrimaryKey = true)] internal Column Id;
        [Column("plot_code", DbType.String)] internal Column PlotCode;
        [Column("kilos", DbType.Int32)] internal Column Kilos;
        [Relation("plot_crops", typeof(Plot), typeof(Crop), new[] { "code" }, new[] { "plot_code" }, TableStatus.PrimaryOrUniqueTable, ProviderName.MySql)]
        internal Table<Plot> Plot;

        public Crop() { DataFactories.InitTableSchema(this); }
    }

    /// <summary>
    /// Maps a table named nosuchtable, which none of the setup statements shown here create.
    /// </summary>
    [Table("nosuchtable")]
    public class Missing
    {
        [Column("id", DbType.Int32)] internal Column Id;

        public Missing() { DataFactories.InitTableSchema(this); }
    }

    /// <summary>
    /// Maps a scalar function fn_bonus that takes one Int32 parameter, amount, and returns an Int32
    /// named bonus. The constructor uses InitFunctionSchema rather than InitTableSchema.
    /// </summary>
    [Function("fn_bonus", FunctionType.Scalar)]
    public class Bonus
    {
        [Parameter("amount", DbType.Int32)] internal Parameter Amount;
        [ReturnScalar("bonus", DbType.Int32)] internal Return Result;

        public Bonus() { DataFactories.InitFunctionSchema(this); }
    }

    /// <summary>
    /// Maps a procedure raise_salary with two Int32 parameters, pid and amount, set up through
    /// InitProcedureSchema.
    /// </summary>
    [Procedure("raise_salary")]
    public class Raise
    {
        [Parameter("pid", DbType.Int32)] internal Parameter Pid;
        [Parameter("amount", DbType.Int32)] internal Parameter Amount;

        public Raise() { DataFactories.InitProcedureSchema(this); }
    }

    /// <summary>
    /// The part has no statement that runs a stored procedure, so the test holds the procedure
    /// component and keeps the text and parameters it registers.
    /// </summary>
    public sealed class CallHolder : ISqlContainer
    {
        private readonly List<ISqlComponent> components = new List<ISqlComponent>();
        public string Sql;
        public IDataParameter[] Parameters;

        /// <summary>
        /// Each call builds a new collection over ToArray's copy of the list, so a later Add or
        /// Remove does not change a collection already returned.
        /// </summary>
        public SqlComponentCollection Components { get { return new SqlComponentCollection(components.ToArray()); } }

        /// <summary>
        /// A component already in the list is not added twice. Its Site is still replaced each time
        /// with a new site from MySqlDataFactory that is bound to this container, with null as the
        /// third argument.
        /// </summary>
        public void Add(ISqlComponent component)
        {
            if (!components.Contains(component)) components.Add(component);
            component.Site = MySqlDataFactory.Instance.CreateSqlSite(component, this, null);
        }

        public bool Contains(ISqlComponent component) { return components.Contains(component); }
        public bool Remove(ISqlComponent component) { return components.Remove(component); }
        /// <summary>
        /// Both register methods keep only the latest value, overwriting any earlier text or
        /// parameters, and always report success.
        /// </summary>
        public bool RegisterSql(ISqlComponent component, string sql) { Sql = sql; return true; }
        public bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) { Parameters = parameters; return true; }
        /// <summary>
        /// Does nothing: the held components are neither disposed nor removed.
        /// </summary>
        public void Dispose() { }
    }
}
