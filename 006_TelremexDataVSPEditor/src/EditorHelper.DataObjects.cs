using System;
using System.Collections.Generic;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor
{
	internal static partial class EditorHelper
	{
		/// <summary>
		/// Finds the data-object tables a reference can point at.
		/// </summary>
		internal static class DataObjects
		{
			/// <summary>
			/// True when the relation's table belongs to a group of a model, so that model's tables
			/// can be listed.
			/// </summary>
			internal static bool CanLoadTables(RelationObjectBase relationObject)
			{
				return relationObject != null && relationObject.ParentTableObject != null && CanLoadTables(relationObject.ParentTableObject.ObjectGroup);
			}

			internal static bool CanLoadTables(TableFunctionReference tableFunctionReference)
			{
				return tableFunctionReference != null && tableFunctionReference.Function != null && CanLoadTables(tableFunctionReference.Function.ObjectGroup);
			}

			internal static bool CanLoadTables(TableProcedureReference tableProcedureReference)
			{
				if (tableProcedureReference == null)
				{
					return false;
				}

				ProcedureObject procedure = tableProcedureReference.Procedure;

				if (procedure == null && tableProcedureReference.multiResults != null)
				{
					procedure = tableProcedureReference.multiResults.Procedure;
				}

				return procedure != null && CanLoadTables(procedure.ObjectGroup);
			}

			private static bool CanLoadTables(DataObjectGroup group)
			{
				return group != null && group.Owner != null && group.Owner.SqlDataObjects != null;
			}

			/// <summary>
			/// The tables of the groups named <paramref name="nameSpace"/> that are mapped to the
			/// database table <paramref name="schema"/>.<paramref name="name"/>, by group. Groups
			/// without such a table are left out.
			/// </summary>
			internal static Dictionary<DataObjectGroup, List<TableObject>> GroupTables(DataObjectGroupList groups, string nameSpace, string schema, string name)
			{
				StringComparer comparer = EditorOptions.GetStringComparer();

				return GroupTables(groups, delegate(DataObjectGroup group, TableObject table)
				{
					return comparer.Equals(group.Namespace, nameSpace) && table.MapTo != null
						&& comparer.Equals(table.MapTo.Schema, schema) && comparer.Equals(table.MapTo.Name, name);
				});
			}

			/// <summary>
			/// The tables that have a column mapped to each of <paramref name="columns"/>, by group.
			/// Groups without such a table are left out.
			/// </summary>
			internal static Dictionary<DataObjectGroup, List<TableObject>> GroupTables(DataObjectGroupList groups, IList<SqlobjectXml.Column> columns)
			{
				StringComparer comparer = EditorOptions.GetStringComparer();

				return GroupTables(groups, delegate(DataObjectGroup group, TableObject table)
				{
					if (table.Columns == null)
					{
						return false;
					}

					foreach (SqlobjectXml.Column column in columns)
					{
						bool mapped = false;

						foreach (ColumnObject columnObject in table.Columns)
						{
							if (comparer.Equals(columnObject.MapTo, column.Name))
							{
								mapped = true;
								break;
							}
						}

						if (!mapped)
						{
							return false;
						}
					}

					return true;
				});
			}

			private static Dictionary<DataObjectGroup, List<TableObject>> GroupTables(DataObjectGroupList groups, Func<DataObjectGroup, TableObject, bool> fits)
			{
				Dictionary<DataObjectGroup, List<TableObject>> grouped = new Dictionary<DataObjectGroup, List<TableObject>>();

				foreach (DataObjectGroup group in groups)
				{
					if (group.Tables == null)
					{
						continue;
					}

					foreach (TableObject table in group.Tables)
					{
						if (fits(group, table))
						{
							if (!grouped.ContainsKey(group))
							{
								grouped.Add(group, new List<TableObject>());
							}

							grouped[group].Add(table);
						}
					}
				}

				return grouped;
			}
		}
	}
}
