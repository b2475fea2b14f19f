namespace Telremex.Data.VSPEditor80.DbProviders
{
	/// <summary>
	/// A database object as the schema metadata names it: its schema (owner) and its name.
	/// Written from its callers (SchemaUtility.ColumnMatcher).
	/// </summary>
	internal class DbObject
	{
		internal DbObject(string schemaName, string name)
		{
			SchemaName = schemaName;
			Name = name;
		}

		internal string SchemaName { get; private set; }

		internal string Name { get; private set; }
	}

	/// <summary>
	/// A table of the database.
	/// </summary>
	internal class DbTable : DbObject
	{
		internal DbTable(string schemaName, string name)
			: base(schemaName, name)
		{
		}
	}

	/// <summary>
	/// A view of the database.
	/// </summary>
	internal class DbView : DbObject
	{
		internal DbView(string schemaName, string name)
			: base(schemaName, name)
		{
		}
	}
}
