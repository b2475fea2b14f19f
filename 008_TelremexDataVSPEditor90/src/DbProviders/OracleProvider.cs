/*
 * Reads Oracle catalog information through connections, commands and adapters from
 * ProviderFactory; each method that gets past its argument checks opens its own connection and
 * disposes it before returning. GetTables checks a project's listed tables against the database's
 * table schema and returns the ones it cannot find, keyed by qualified name. GetColumns returns
 * column metadata for one table without reading rows. GetIndexColumns and GetForeignKeyColumns
 * query the current user's constraint views for key columns, and GetFunctions lists the Functions
 * schema collection. All methods are static and share no state, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.CompilerServices;

using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90.DbProviders
{
	using DataRow = System.Data.DataRow;

	internal partial class DbProviderHost
	{
		/// <summary>
		/// 实现Oracle数据库访问支持
		/// </summary>
		internal partial class OracleProvider
		{
	        /// <summary>
	        /// 获取指定数据库连接的所有表
	        /// </summary>
	        /// <param name="connectionString">数据连接字符串</param>
	        /// <param name="selected">是否选择表</param>
	        /// <param name="includedDatabase">包含的数据库对象</param>
	        /// <returns>表名称泛型集合（以查询键值对形式查询）</returns>
			internal static Dictionary<string, DbObject> GetTables(string connectionString, bool selected, Database includedDatabase)
			{
				// Returned as is by both early exits, so an empty dictionary can mean "no input"
				// as well as "nothing missing".
				Dictionary<string, DbObject> tables = new Dictionary<string, DbObject>();
				if (string.IsNullOrEmpty(connectionString))
				{
					return tables;
				}
				// 检查：存在这样的情况「类库工程没有IncludedDatabase对象」
				if (includedDatabase == null || includedDatabase.Tables == null || includedDatabase.Tables.Count < 1)
				{
					return tables;	
				}

				DataTable schemaTable = null;
				DbObject table = null;
				DataRow[] rowTables = null;
				// When selected, the whole unrestricted Tables collection is searched. Otherwise
				// the search covers only one owner's tables, with system-style names removed
				// first.
				if (selected)
				{
					using (DbConnection connection = ProviderFactory.CreateConnection())
					{
						connection.ConnectionString = connectionString;
						
						if (connection.State != ConnectionState.Open)
						{
							connection.Open();
						}
						// The schema DataTable stays usable after the using block disposes the
						// connection, so the matching below runs offline.
						schemaTable = connection.GetSchema("Tables");
					}

	                foreach (Telremex.Data.VSPEditor.SqlobjectXml.Table dest in includedDatabase.Tables)
					{
						rowTables = schemaTable.Select(string.Format("{0}='{1}' AND {2}='{3}'", "OWNER", dest.Schema, "TABLE_NAME", dest.Name));
						// Only tables with no matching OWNER and TABLE_NAME row are added, so the
						// result lists included tables that are absent. For example, if HR.EMP and
						// HR.DEPT are included and the schema holds only HR.EMP, the result holds
						// just the DEPT entry.
						if (rowTables == null || rowTables.Length < 1)
						{
	                        table = new DbObject(includedDatabase.Name, dest.Schema, dest.Name);
	                        // Dictionary.Add throws ArgumentException if two included tables
	                        // produce the same QualifiedName.
	                        tables.Add(table.QualifiedName, table);
						}
					}
				}
				else
				{
					string schema = GetDataSourceFromConnectionString(connectionString);

					DataTable oraclePrimitiveSchemaTable = null;
	                using (DbConnection connection = ProviderFactory.CreateConnection())
					{
	                    connection.ConnectionString = connectionString;
						if (connection.State != ConnectionState.Open)
						{
	                        connection.Open();
						}
	                    // The owner read from the connection string is upper-cased because Oracle
	                    // stores unquoted identifiers in upper case. It is passed as the first
	                    // restriction value.
	                    schemaTable = connection.GetSchema("Tables", new string[] { schema.ToUpper() });
					}
					// Clone copies only the columns, so the loop below fills the copy with just
					// the rows that pass the name filter.
					oraclePrimitiveSchemaTable = schemaTable.Clone();
					// Excludes names with the listed prefixes and the two exact names. An included
					// table whose name matches one of these patterns is reported as missing even
					// if it exists.
					foreach (DataRow row in schemaTable.Select("TABLE_NAME NOT LIKE 'AQ$%' AND TABLE_NAME NOT LIKE 'DEF$%' AND TABLE_NAME <> 'HELP' AND TABLE_NAME NOT LIKE 'LOGMNRC_%' AND TABLE_NAME NOT LIKE 'LOGMNR_%' AND TABLE_NAME NOT LIKE 'LOGSTDBY$%' AND TABLE_NAME NOT LIKE 'MVIEW$%' AND TABLE_NAME NOT LIKE 'REPCAT$_%' AND TABLE_NAME <> 'SQLPLUS_PRODUCT_PROFILE'"))
					{
						oraclePrimitiveSchemaTable.ImportRow(row);
					}

	                foreach (Telremex.Data.VSPEditor.SqlobjectXml.Table dest in includedDatabase.Tables)
	                {
						rowTables = oraclePrimitiveSchemaTable.Select(string.Format("{0}='{1}' AND {2}='{3}'", "OWNER", dest.Schema, "TABLE_NAME", dest.Name));
						if (rowTables == null || rowTables.Length < 1)
						{
							table = new DbObject(includedDatabase.Name, dest.Schema, dest.Name);
							tables.Add(table.QualifiedName, table);
						}
					}
				}
				return tables;
			}
	        /// <summary>
	        /// 获取表的列构架
	        /// </summary>
	        /// <param name="connectionString">数据连接字符串</param>
	        /// <param name="tableName">表名</param>
	        /// <returns>表实例</returns>
			internal static DataTable GetColumns(string connectionString, string tableName)
			{
				// An empty table name gives null rather than an empty DataTable, so callers must
				// check for null. The connection string is not checked here.
				if (string.IsNullOrEmpty(tableName))
				{
					return null;
				}

				DataTable schemaTable = null;

				// The table name goes into the SQL text verbatim, so an owner-qualified name such
				// as HR.EMP works as written.
				string sql = string.Format("SELECT * FROM {0}", tableName);
	            using (DbConnection connection = ProviderFactory.CreateConnection())
				{
					connection.ConnectionString = connectionString;

					using (DbCommand command = ProviderFactory.CreateCommand())
					{
						command.CommandText = sql;
						command.Connection = connection;
						if (connection.State != ConnectionState.Open)
						{
							connection.Open();
						}

						// SchemaOnly fetches no data rows. KeyInfo adds key and base-table
						// details, such as the IsKey column, to the schema table returned below.
						IDataReader readerOracle = command.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly);
						schemaTable = readerOracle.GetSchemaTable();
						// The reader is closed before the command and connection are disposed,
						// which releases it in that order.
						readerOracle.Close();
					}
				}

				return schemaTable;
	        }

	        #region Index
	        /// <summary>
	        /// Returns one row per column that takes part in constraints of the given Oracle type,
	        /// restricted to objects the connected user owns.
	        /// </summary>
	        internal static DataTable GetIndexColumns(string connectionString, string constraintType)
	        {
	            if (string.IsNullOrEmpty(constraintType))
	            {
	                throw new ArgumentNullException("constraintType");
	            }
	            // P is primary key, U is unique, and O is a read-only view constraint. Any other
	            // code is rejected before a connection is made.
	            if (!"O".Equals(constraintType) && !"P".Equals(constraintType) && !"U".Equals(constraintType))
	            {
	                throw new ArgumentException("ReadOnly, PrimaryKey or Unique only !");
	            }
	            DataTable dataTable = new DataTable();

	            // Tables whose names contain $ are skipped. Result columns take the quoted
	            // aliases, for example TABLE and COLUMN, in place of the dictionary names.
	            string sql = @"select c.owner as ""CONSTRAINT_OWNER"", c.constraint_name,c.constraint_type, t.OWNER as ""TABLE_OWNER"", t.table_name as ""TABLE"", t.column_name as ""COLUMN"" from user_tab_columns col join user_cons_columns t on col.table_name = t.table_name and col.column_name = t.column_name join user_constraints c on t.owner = c.owner AND t.constraint_name = c.constraint_name where col.table_name not like '%$%' AND c.constraint_type = :CT";
	            DbParameter parameter = null;

	            using (DbConnection connection = ProviderFactory.CreateConnection())
	            {
	                connection.ConnectionString = connectionString;
	                using (DbCommand command = ProviderFactory.CreateCommand())
	                {
	                    command.CommandText = sql;
	                    command.Connection = connection;
	                    parameter = ProviderFactory.CreateParameter();
	                    // The constraint code is a single character, so it is bound as a
	                    // fixed-length ANSI string to match the :CT placeholder.
	                    parameter.DbType = DbType.AnsiStringFixedLength;
	                    parameter.ParameterName = "CT";
	                    parameter.Value = constraintType;
	                    command.Parameters.Add(parameter);
	                    using (DbDataAdapter adapter = ProviderFactory.CreateDataAdapter())
	                    {
	                        adapter.SelectCommand = command;
	                        if (connection.State != ConnectionState.Open)
	                        {
	                            connection.Open();
	                        }
	                        // Fill adds a row for each constrained column, so a two-column primary
	                        // key produces two rows sharing one CONSTRAINT_NAME.
	                        adapter.Fill(dataTable);
	                    }
	                }
	            }

	            return dataTable;
	        }
	        #endregion

	        #region ForeignKey
	        /// <summary>
	        /// 获取外键列集合
	        /// </summary>
	        /// <param name="connectionString">数据库连接字符串</param>
	        /// <returns>列名称集合</returns>
	        internal static DataTable GetForeignKeyColumns(string connectionString)
	        {
	            DataTable dataTable = new DataTable();

	            // Each referencing column f is paired with the referenced key column u through
	            // r_constraint_name and the same position. For a foreign key (A, B) that
	            // references (X, Y), this gives the rows A–X and B–Y.
	            string sql = @"select c.owner as ""CONSTRAINT_OWNER"", c.constraint_name,c.constraint_type, f.owner as ""FOREIGN_TABLE_OWNER"", f.table_name as ""FOREIGN_TABLE"", f.column_name as ""FOREIGN_COLUMN"", u.owner as  ""UNIQUE_TABLE_OWNER"",u.table_name as ""UNIQUE_TABLE"", u.column_name as ""UNIQUE_COLUMN"" from user_tab_columns col join user_cons_columns f on col.table_name = f.table_name and col.column_name = f.column_name join user_constraints c on f.owner = c.owner and f.constraint_name = c.constraint_name join user_cons_columns u on c.owner = u.owner and c.r_constraint_name = u.constraint_name and f.position = u.position where col.table_name not like '%$%' AND c.constraint_type = 'R'";

	            using (DbConnection connection = ProviderFactory.CreateConnection())
	            {
	                connection.ConnectionString = connectionString;
	                using (DbCommand command = ProviderFactory.CreateCommand())
	                {
	                    command.CommandText = sql;
	                    command.Connection = connection;
	                    using (DbDataAdapter adapter = ProviderFactory.CreateDataAdapter())
	                    {
	                        adapter.SelectCommand = command;
	                        if (connection.State != ConnectionState.Open)
	                        {
	                            connection.Open();
	                        }
	                        adapter.Fill(dataTable);
	                    }
	                }
	            }

	            return dataTable;
	        }
	        #endregion

	        public OracleProvider()
	        {
	        }
		}

	    internal partial class _OracleProvider
	    {
	        #region Function
	        /// <summary>
	        /// Lists Functions schema entries as DbObjects keyed by qualified name: all of them
	        /// when selected, otherwise only those for the owner named in the connection string.
	        /// </summary>
	        internal static Dictionary<string, DbObject> GetFunctions(string connectionString, bool selected)
	        {
	            Dictionary<string, DbObject> functions = new Dictionary<string, DbObject>();
	            if (string.IsNullOrEmpty(connectionString))
	            {
	                return functions;
	            }

	            DataTable schemaTable = null;
	            DbObject function = null;

	            // Functions指「procedure」、「function」
	            string databaseName = string.Empty;
	            string owner = string.Empty;
	            string name = string.Empty;
	            if (selected)
	            {
	                using (DbConnection connection = ProviderFactory.CreateConnection())
	                {
	                    connection.ConnectionString = connectionString;
	                    if (connection.State != ConnectionState.Open)
	                    {
	                        connection.Open();
	                    }
	                    // No restriction is passed, so every entry the provider exposes in the
	                    // Functions collection is read.
	                    schemaTable = connection.GetSchema("Functions");
	                }
	                foreach (DataRow row in schemaTable.Rows)
	                {
	                    // The DataRow indexer returns DBNull.Value rather than null for database
	                    // nulls, and DBNull.ToString() is empty, so a missing owner ends up as an
	                    // empty string either way.
	                    owner = row["OWNER"] == null ? string.Empty : row["OWNER"].ToString();
	                    name = row["OBJECT_NAME"] == null ? string.Empty : row["OBJECT_NAME"].ToString();
	                    // databaseName is never assigned after its declaration, so every DbObject
	                    // built here has an empty database name.
	                    function = new DbObject(databaseName, owner, name);
	                    // Add throws ArgumentException when two rows yield the same QualifiedName.
	                    functions.Add(function.QualifiedName, function);
	                }
	            }
	            else
	            {
	                // The value taken from the connection string is used as the owner restriction,
	                // upper-cased below, even though the variable is named tableName.
	                string tableName = GetDataSourceFromConnectionString(connectionString);
	                using (DbConnection connection = ProviderFactory.CreateConnection())
	                {
	                    connection.ConnectionString = connectionString;
	                    if (connection.State != ConnectionState.Open)
	                    {
	                        connection.Open();
	                    }
	                    schemaTable = connection.GetSchema("Functions", new string[] { tableName.ToUpper() });
	                }
	                foreach (DataRow row in schemaTable.Rows)
	                {
	                    owner = row["OWNER"] == null ? string.Empty : row["OWNER"].ToString();
	                    name = row["OBJECT_NAME"] == null ? string.Empty : row["OBJECT_NAME"].ToString();
	                    function = new DbObject(databaseName, owner, name);
	                    functions.Add(function.QualifiedName, function);
	                }
	            }
	            return functions;
	        }
	        #endregion
	    }
	}
}
