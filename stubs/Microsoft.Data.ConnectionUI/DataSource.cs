// Stand-in for Microsoft.Data.ConnectionUI (the data connection dialog of Visual Studio), which no
// package registry serves: the data sources and providers the add-in's wizards offer and compare.
using System;
using System.Collections.Generic;

namespace Microsoft.Data.ConnectionUI
{
	/// <summary>
	/// A kind of database (SQL Server, a database file, Oracle, ...) and the providers that reach it.
	/// </summary>
	public class DataSource
	{
		private readonly string _name;
		private readonly string _displayName;
		private readonly List<DataProvider> _providers = new List<DataProvider>();

		public static readonly DataSource SqlDataSource = new DataSource("MicrosoftSqlServer", "Microsoft SQL Server",
			DataProvider.SqlDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider);
		public static readonly DataSource SqlFileDataSource = new DataSource("MicrosoftSqlServerFile", "Microsoft SQL Server Database File",
			DataProvider.SqlDataProvider);
		public static readonly DataSource OracleDataSource = new DataSource("Oracle", "Oracle Database",
			DataProvider.OracleDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider);

		public DataSource(string name, string displayName, params DataProvider[] providers)
		{
			_name = name;
			_displayName = displayName;
			if (providers != null)
			{
				_providers.AddRange(providers);
			}
		}

		public string Name
		{
			get { return _name; }
		}

		public string DisplayName
		{
			get { return _displayName; }
		}

		/// <summary>
		/// The providers that reach this source; the first is the default.
		/// </summary>
		public ICollection<DataProvider> Providers
		{
			get { return _providers; }
		}

		public override string ToString()
		{
			return _displayName;
		}
	}

	/// <summary>
	/// An ADO.NET provider: its name and the connection type that opens its connections.
	/// </summary>
	public class DataProvider
	{
		private readonly string _name;
		private readonly string _displayName;
		private readonly string _description;
		private readonly Type _targetConnectionType;

		public static readonly DataProvider SqlDataProvider = new DataProvider("System.Data.SqlClient", ".NET Framework Data Provider for SQL Server",
			"Use this selection to connect to Microsoft SQL Server using the .NET Framework Data Provider for SQL Server.", typeof(System.Data.SqlClient.SqlConnection));
		public static readonly DataProvider OracleDataProvider = new DataProvider("System.Data.OracleClient", ".NET Framework Data Provider for Oracle",
			"Use this selection to connect to Oracle using the .NET Framework Data Provider for Oracle.", Type.GetType("System.Data.OracleClient.OracleConnection, System.Data.OracleClient, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false));
		public static readonly DataProvider OleDBDataProvider = new DataProvider("System.Data.OleDb", ".NET Framework Data Provider for OLE DB",
			"Use this selection to connect through an OLE DB provider.", typeof(System.Data.OleDb.OleDbConnection));
		public static readonly DataProvider OdbcDataProvider = new DataProvider("System.Data.Odbc", ".NET Framework Data Provider for ODBC",
			"Use this selection to connect through an ODBC driver or DSN.", typeof(System.Data.Odbc.OdbcConnection));

		public DataProvider(string name, string displayName, string description, Type targetConnectionType)
		{
			_name = name;
			_displayName = displayName;
			_description = description;
			_targetConnectionType = targetConnectionType;
		}

		/// <summary>
		/// The invariant name of the provider (e.g. System.Data.SqlClient).
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		public string DisplayName
		{
			get { return _displayName; }
		}

		public string Description
		{
			get { return _description; }
		}

		/// <summary>
		/// The DbConnection type of this provider.
		/// </summary>
		public Type TargetConnectionType
		{
			get { return _targetConnectionType; }
		}

		public override string ToString()
		{
			return _displayName;
		}
	}
}
