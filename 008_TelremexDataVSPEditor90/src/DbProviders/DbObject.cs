namespace Telremex.Data.VSPEditor90.DbProviders
{
	/// <summary>
	/// A database object (table, view, procedure or function) as the schema readers find it: the
	/// database it lives in, its schema (owner) and its name.
	/// </summary>
	internal class DbObject
	{
		internal DbObject(string databaseName, string schema, string name)
		{
			DatabaseName = databaseName;
			Schema = schema;
			Name = name;
		}

		internal string DatabaseName { get; private set; }

		internal string Schema { get; private set; }

		internal string Name { get; private set; }

		/// <summary>
		/// schema.name, or the name alone when there is no schema.
		/// </summary>
		internal string QualifiedName
		{
			get { return string.IsNullOrEmpty(Schema) ? Name : Schema + "." + Name; }
		}

		/// <summary>
		/// Two descriptors name the same object when database, schema and name agree, ignoring case.
		/// </summary>
		public override bool Equals(object obj)
		{
			DbObject other = obj as DbObject;
			return other != null
				&& string.Equals(DatabaseName, other.DatabaseName, System.StringComparison.InvariantCultureIgnoreCase)
				&& string.Equals(Schema, other.Schema, System.StringComparison.InvariantCultureIgnoreCase)
				&& string.Equals(Name, other.Name, System.StringComparison.InvariantCultureIgnoreCase);
		}

		public override int GetHashCode()
		{
			return (Name ?? string.Empty).ToUpperInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return QualifiedName;
		}
	}

	/// <summary>
	/// A table reached through a column link (a foreign key column of another table).
	/// </summary>
	internal sealed class ColumnLinkIndex : DbObject
	{
		internal ColumnLinkIndex(string databaseName, string schema, string name)
			: base(databaseName, schema, name)
		{
		}
	}
}
