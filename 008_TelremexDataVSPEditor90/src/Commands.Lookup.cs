using System;
using System.Collections.Generic;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90
{
	internal static partial class Commands
	{
		internal static partial class Synchronizer
		{
			/// <summary>
			/// The table objects of all groups that map to the database table
			/// <paramref name="schema"/>.<paramref name="name"/> of database <paramref name="databaseID"/>.
			/// </summary>
			private static List<TableObject> FindTableObjects(DataObjectGroupList groups, string databaseID, string schema, string name)
			{
				List<TableObject> tables = new List<TableObject>();

				foreach (DataObjectGroup group in groups)
				{
					tables.AddRange(EditorHelper.SqlObjectHelper.GetTablesByMapTo(group, databaseID, schema, name));
				}

				return tables;
			}

			/// <summary>
			/// The procedure objects of all groups that map to the database procedure
			/// <paramref name="schema"/>.<paramref name="name"/> of database <paramref name="databaseID"/>.
			/// </summary>
			private static List<ProcedureObject> FindProcedureObjects(DataObjectGroupList groups, string databaseID, string schema, string name)
			{
				List<ProcedureObject> procedures = new List<ProcedureObject>();

				foreach (DataObjectGroup group in groups)
				{
					if (group.Procedures == null)
					{
						continue;
					}

					foreach (ProcedureObject procedure in group.Procedures)
					{
						if (procedure.MapTo != null
							&& string.Compare(procedure.MapTo.DatabaseID, databaseID, StringComparison.InvariantCultureIgnoreCase) == 0
							&& string.Compare(procedure.MapTo.Schema, schema, StringComparison.InvariantCultureIgnoreCase) == 0
							&& string.Compare(procedure.MapTo.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							procedures.Add(procedure);
						}
					}
				}

				return procedures;
			}

			/// <summary>
			/// The foreign key relation object of the list mapped to the database relation
			/// <paramref name="schema"/>.<paramref name="name"/>, or <see langword="null"/>.
			/// </summary>
			private static RelationObject FindRelationObject(RelationObjectList relations, string schema, string name)
			{
				foreach (RelationObjectBase item in relations)
				{
					RelationObject relation = item as RelationObject;

					if (relation != null && relation.MapTo != null
						&& string.Compare(relation.MapTo.Schema, schema, StringComparison.InvariantCultureIgnoreCase) == 0
						&& string.Compare(relation.MapTo.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						return relation;
					}
				}

				return null;
			}
		}
	}
}
