/*
 * Holds twelve upper-case column names for an object listing, and each member is named exactly as
 * its value. The values are plain strings, so a case-sensitive comparison would not match the same
 * name written in lower case.
 */
namespace Telremex.Data.VSPEditor90.DbProviders
{
	internal static class ObjectColumnNames
	{
		internal const string OWNER = "OWNER";
		internal const string OBJECT_NAME = "OBJECT_NAME";
		internal const string SUBOBJECT_NAME = "SUBOBJECT_NAME";
		internal const string OBJECT_ID = "OBJECT_ID";
		internal const string DATA_OBJECT_ID = "DATA_OBJECT_ID";
		internal const string CREATED = "CREATED";
		internal const string LAST_DDL_TIME = "LAST_DDL_TIME";
		internal const string TIMESTAMP = "TIMESTAMP";
		internal const string STATUS = "STATUS";
		internal const string TEMPORARY = "TEMPORARY";
		internal const string GENERATED = "GENERATED";
		internal const string SECONDARY = "SECONDARY";
	}
}
