// Stand-in for Microsoft.Data.ConnectionUI (the data connection dialog of Visual Studio), which no
// package registry serves: the connection properties a connection dialog edits and tests.
using System;
using System.Data.Common;

namespace Microsoft.Data.ConnectionUI
{
	/// <summary>
	/// The connection string of one provider, edited key by key, completed and tested.
	/// </summary>
	public abstract class ConnectionPropertiesBase
	{
		private readonly string _providerName;
		private DbConnectionStringBuilder _connectionStringBuilder;

		/// <param name="providerName">Invariant name of the ADO.NET provider; empty for a plain builder.</param>
		protected ConnectionPropertiesBase(string providerName)
		{
			_providerName = providerName;
			_connectionStringBuilder = CreateConnectionStringBuilder();
		}

		public string ProviderName
		{
			get { return _providerName; }
		}

		public object this[string propertyName]
		{
			get
			{
				object value;
				return _connectionStringBuilder.TryGetValue(propertyName, out value) ? value : null;
			}
			set
			{
				if (value == null)
				{
					_connectionStringBuilder.Remove(propertyName);
				}
				else
				{
					_connectionStringBuilder[propertyName] = value;
				}
			}
		}

		/// <summary>
		/// A connection is complete once it has any key at all; providers ask for more.
		/// </summary>
		public virtual bool IsComplete
		{
			get { return _connectionStringBuilder.Count > 0; }
		}

		protected DbConnectionStringBuilder ConnectionStringBuilder
		{
			get { return _connectionStringBuilder; }
		}

		public virtual void Reset()
		{
			_connectionStringBuilder.Clear();
		}

		public virtual void Parse(string s)
		{
			_connectionStringBuilder.ConnectionString = s;
		}

		/// <summary>
		/// Opens and closes a connection of the provider with the test string; throws when it fails.
		/// </summary>
		public virtual void Test()
		{
			DbProviderFactory factory = DbProviderFactories.GetFactory(_providerName);
			using (DbConnection connection = factory.CreateConnection())
			{
				connection.ConnectionString = ToTestString();
				connection.Open();
			}
		}

		/// <summary>
		/// The connection string without the password.
		/// </summary>
		public virtual string ToDisplayString()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = _connectionStringBuilder.ConnectionString;
			builder.Remove("Password");
			builder.Remove("Pwd");
			return builder.ConnectionString;
		}

		public virtual string ToFullString()
		{
			return _connectionStringBuilder.ConnectionString;
		}

		protected virtual string ToTestString()
		{
			return _connectionStringBuilder.ConnectionString;
		}

		protected virtual DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			if (!string.IsNullOrEmpty(_providerName))
			{
				try
				{
					return DbProviderFactories.GetFactory(_providerName).CreateConnectionStringBuilder();
				}
				catch (ArgumentException)
				{
				}
			}
			return new DbConnectionStringBuilder();
		}
	}

	/// <summary>
	/// Connection properties of the OLE DB provider bound to one OLE DB driver (its Provider key).
	/// </summary>
	public class OleDBSpecializedConnectionProperties : ConnectionPropertiesBase
	{
		private readonly string _provider;

		public OleDBSpecializedConnectionProperties(string provider)
			: base("System.Data.OleDb")
		{
			_provider = provider;
			this["Provider"] = provider;
		}

		public override void Reset()
		{
			base.Reset();
			this["Provider"] = _provider;
		}

		public override bool IsComplete
		{
			get { return this["Provider"] is string && ((string)this["Provider"]).Length > 0; }
		}
	}
}
