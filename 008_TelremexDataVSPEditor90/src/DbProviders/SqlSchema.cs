using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Telremex.Data.VSPEditor90.DbProviders
{
	using DataRow = System.Data.DataRow;

	/// <summary>
	/// The SQL Server schema reader the procedure import (SchemaImport.SqlServer) calls: written from
	/// its callers, reading through ADO.NET (GetSchema, DeriveParameters, a schema-only reader).
	/// </summary>
	internal static class SqlSchema
	{
		internal static class Procedures
		{
			/// <summary>
			/// The stored procedures of the database, keyed by schema.name. <paramref name="selected"/> is
			/// not used by this reader: every procedure is listed.
			/// </summary>
			internal static Dictionary<string, DbObject> GetProcedures(string connectionString, bool selected)
			{
				Dictionary<string, DbObject> procedures = new Dictionary<string, DbObject>();
				using (SqlConnection connection = new SqlConnection(connectionString))
				{
					connection.Open();
					DataTable schemaTable = connection.GetSchema(SchemaNames.Procedures);
					foreach (DataRow row in schemaTable.Rows)
					{
						if ("PROCEDURE".Equals(row["ROUTINE_TYPE"] as string))
						{
							DbObject procedure = new DbObject(connection.Database, row["ROUTINE_SCHEMA"] as string, row["ROUTINE_NAME"] as string);
							procedures[procedure.QualifiedName] = procedure;
						}
					}
				}
				return procedures;
			}

			/// <summary>
			/// The parameters of a procedure as SQL Server derives them, the return value (@RETURN_VALUE) first.
			/// </summary>
			internal static SqlParameter[] GetParameters(string connectionString, string procedureName)
			{
				using (SqlConnection connection = new SqlConnection(connectionString))
				using (SqlCommand command = new SqlCommand(procedureName, connection))
				{
					command.CommandType = CommandType.StoredProcedure;
					connection.Open();
					SqlCommandBuilder.DeriveParameters(command);
					SqlParameter[] parameters = new SqlParameter[command.Parameters.Count];
					command.Parameters.CopyTo(parameters, 0);
					command.Parameters.Clear();
					return parameters;
				}
			}

			/// <summary>
			/// The schema tables (one per result set) of a procedure, read without running it.
			/// </summary>
			internal static List<DataTable> GetResultTables(string connectionString, string procedureName, SqlParameter[] parameters)
			{
				List<DataTable> tables = new List<DataTable>();
				using (SqlConnection connection = new SqlConnection(connectionString))
				using (SqlCommand command = new SqlCommand(procedureName, connection))
				{
					command.CommandType = CommandType.StoredProcedure;
					if (parameters != null)
					{
						command.Parameters.AddRange(parameters);
					}
					connection.Open();
					using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
					{
						do
						{
							DataTable schemaTable = reader.GetSchemaTable();
							if (schemaTable != null)
							{
								tables.Add(schemaTable);
							}
						}
						while (reader.NextResult());
					}
					command.Parameters.Clear();
				}
				return tables;
			}
		}
	}
}
