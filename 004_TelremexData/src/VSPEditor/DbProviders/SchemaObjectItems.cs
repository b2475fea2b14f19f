using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Telremex.Data.VSPEditor.DbProviders
{
    // The database objects the wizards list and check, one descriptor per provider family
    // (written from the wizards' calls), read through ADO.NET GetSchema.

    /// <summary>
    /// A schema object (a routine or a table) of a database: its schema, its name and its kind.
    /// </summary>
    internal abstract class SchemaObjectItem
    {
        internal const string ProcedureType = "PROCEDURE";
        internal const string FunctionType = "FUNCTION";
        internal const string PackageType = "PACKAGE";

        internal string SchemaName = string.Empty;
        internal string TableName = string.Empty;
        internal string ObjectType = string.Empty;

        public override string ToString()
        {
            return string.IsNullOrEmpty(SchemaName) ? TableName : SchemaName + "." + TableName;
        }

        /// <summary>
        /// Reads the rows of a GetSchema collection into descriptors; a missing column reads as
        /// empty.
        /// </summary>
        protected static List<T> Load<T>(DbConnection connection, string collection, string schemaColumn, string nameColumn, string typeColumn, string fixedType)
            where T : SchemaObjectItem, new()
        {
            List<T> items = new List<T>();
            System.Data.DataTable table = connection.GetSchema(collection);

            foreach (System.Data.DataRow row in table.Rows)
            {
                T item = new T();
                item.SchemaName = Read(row, schemaColumn);
                item.TableName = Read(row, nameColumn);
                item.ObjectType = fixedType ?? Read(row, typeColumn).ToUpperInvariant();
                items.Add(item);
            }
            return items;
        }

        private static string Read(System.Data.DataRow row, string column)
        {
            if (column == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
            {
                return string.Empty;
            }
            return row[column].ToString();
        }
    }

    /// <summary>
    /// A routine of an Oracle or other (OLE DB, ODBC) connection: OWNER, OBJECT_NAME.
    /// </summary>
    internal class DbProviderSession : SchemaObjectItem
    {
        internal static List<DbProviderSession> Load(DbConnection connection)
        {
            List<DbProviderSession> items = Load<DbProviderSession>(connection, "Procedures", "OWNER", "OBJECT_NAME", null, ProcedureType);
            items.AddRange(Load<DbProviderSession>(connection, "Functions", "OWNER", "OBJECT_NAME", null, FunctionType));
            items.AddRange(Load<DbProviderSession>(connection, "Packages", "OWNER", "OBJECT_NAME", null, PackageType));
            return items;
        }
    }

    /// <summary>
    /// A routine of a SQL Server catalog (INFORMATION_SCHEMA.ROUTINES).
    /// </summary>
    internal class DbProviderCatalog : SchemaObjectItem
    {
        internal static List<DbProviderCatalog> Load(DbConnection connection)
        {
            return Load<DbProviderCatalog>(connection, "Procedures", "ROUTINE_SCHEMA", "ROUTINE_NAME", "ROUTINE_TYPE", null);
        }
    }

    /// <summary>
    /// A table of a SQL Server schema, as the column lists name it.
    /// </summary>
    internal class DbProviderSchemaSession : SchemaObjectItem
    {
    }

    /// <summary>
    /// A table or view of a SQL Server Compact database file, which has no routines.
    /// </summary>
    internal class ViewItem : SchemaObjectItem
    {
        internal static List<ViewItem> Load(DbConnection connection)
        {
            return Load<ViewItem>(connection, "Tables", null, "TABLE_NAME", "TABLE_TYPE", null);
        }
    }

    /// <summary>
    /// A stored procedure or function of a MySQL database.
    /// </summary>
    internal class MySqlObjectItem : SchemaObjectItem
    {
        internal static List<MySqlObjectItem> Load(DbConnection connection)
        {
            // The collection lists the routines of every database the user sees: keep the
            // connection's own.
            return Load<MySqlObjectItem>(connection, "Procedures", "ROUTINE_SCHEMA", "ROUTINE_NAME", "ROUTINE_TYPE", null)
                .FindAll(delegate(MySqlObjectItem item) { return string.Equals(item.SchemaName, connection.Database, StringComparison.OrdinalIgnoreCase); });
        }
    }

    /// <summary>
    /// A connection string shown without its password.
    /// </summary>
    internal static class GenericProvider
    {
        internal static string DescribeConnection(string connectionString, string notSpecified)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return notSpecified;
            }
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            builder.Remove("Password");
            builder.Remove("Pwd");
            return builder.ConnectionString;
        }
    }
}

namespace Telremex.Data.VSPEditor.DbProviders
{
    // Where the providers' own assemblies are installed (written from the wizard's calls): the
    // loaded or loadable assembly of each; empty when it is not installed.

    internal static class SystemDataInfo
    {
        internal static string GetAssemblyPath(EnvDTE.Property targetFrameworkMoniker)
        {
            return typeof(System.Data.DataSet).Assembly.Location;
        }
    }

    internal static class MySqlDataInfo
    {
        internal static string GetAssemblyPath()
        {
            return typeof(MySql.Data.MySqlClient.MySqlConnection).Assembly.Location;
        }
    }

    internal static class SqlServerCeInfo
    {
        internal static string GetAssemblyPath()
        {
            System.Type type = System.Type.GetType("System.Data.SqlServerCe.SqlCeConnection, System.Data.SqlServerCe", false);
            return type == null ? string.Empty : type.Assembly.Location;
        }
    }

    internal static class OracleDataAccessInfo
    {
        private static string GetPath()
        {
            System.Type type = System.Type.GetType("Oracle.DataAccess.Client.OracleConnection, Oracle.DataAccess", false);
            return type == null ? string.Empty : type.Assembly.Location;
        }

        internal static string GetPath32(int frameworkVersion) { return GetPath(); }
        internal static string GetPath64(int frameworkVersion) { return GetPath(); }
    }
}
