/*
 * Refreshes project table and procedure objects from the schema of one database, and only when the
 * provider is SqlClient. Each requested database object is matched to the project objects built
 * from it. Their column or parameter lists are then cleared and rebuilt from the source schema.
 * For tables, relations can also be rebuilt: as relations on the table itself (source relations),
 * or as user relations on the related primary tables (target relations). One call keeps a list of
 * the user relations it has touched, so later tables in the same call can restore them.
 */
using System;
using System.Collections.Generic;
using Telremex.Data.VSPEditor.SqlobjectXml;

namespace Telremex.Data.VSPEditor90
{
	using Column = Telremex.Data.VSPEditor.SqlobjectXml.Column;
	using Parameter = Telremex.Data.VSPEditor.SqlobjectXml.Parameter;

	internal static partial class Commands
	{
		internal static partial class Synchronizer
		{
			internal static void SynchronizeTable(Database db, IList<DbProviders.DbObject> tables, bool includeAllColumns, bool includesTargetRelations, bool includesSourceRelations)
			{
				if (db == null)
				{
					throw new ArgumentNullException("db");
				}

				if (tables == null)
				{
					throw new ArgumentNullException("tables");
				}

				// A project with no parent or no data objects, or an empty request, is a quiet
				// no-op rather than an error.
				if (db.Parent == null ||
					db.Parent.SqlDataObjects == null ||
					db.Parent.SqlDataObjects.Count < 1 ||
					tables.Count < 1)
				{
					return;
				}

				// Any provider other than SqlClient returns without changes.
				if (Utilities.GetProviderName(db.Provider) != ProviderName.SqlClient)
				{
					return;
				}

				Table dbTable = null;
				TableObject tableObj = null;
				ColumnObject columnObj = null;
				RelationObject relationObj = null;
				UserRelationObject userRelationObj = null;
				ColumnPair colPair = null;
				List<TableObject> relatedTablesArray = null;
				List<TableObject> relatedTables = null;
				bool isNewRelation;
				// Shared across every table in this call. Target relations are added to other
				// tables, and those tables may have their relation lists cleared later in the
				// loop. This list lets them be re-added there.
				List<KeyValuePair<TableObject, UserRelationObject>> addedUserRelations = new List<KeyValuePair<TableObject, UserRelationObject>>();
				foreach (DbProviders.DbObject table in tables)
				{
					// Several project objects can map to the same database table, and each one is
					// refreshed independently.
					relatedTablesArray = FindTableObjects(db.Parent.SqlDataObjects, db.ID, table.Schema, table.Name);

					//scan table objects exist in the project
					if (relatedTablesArray == null || relatedTablesArray.Count < 1)
					{
						continue;
					}

					foreach (TableObject tableObject in relatedTablesArray)
					{
						dbTable = tableObject.SourceTable;
						//col
						if (tableObject.Columns == null)
						{
							tableObject.Columns = new ColumnObjectList(tableObject);
						}
						else
						{
							tableObject.Columns.Clear();
						}

						foreach (Column column in dbTable.Columns)
						{
							//add new column
							if (includeAllColumns || column.PrimaryKey || column.UniqueKey || !column.HasDefault)
							{
								columnObj = new ColumnObject(column);
								columnObj.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(column.Name);
								tableObject.Columns.Add(columnObj);
							}
						}

						//rel
						if (includeAllColumns && dbTable.Relations != null && dbTable.Relations.Count > 0)
						{
							if (includesSourceRelations || includesTargetRelations)
							{
								isNewRelation = false;
								if (tableObject.Relations == null)
								{
									tableObject.Relations = new RelationObjectList(tableObject);
									isNewRelation = true;
								}
								else
								{
									tableObject.Relations.Clear();
									// Clearing would lose user relations already attached to this
									// table earlier in the same call, so those recorded pairs are
									// put back.
									foreach (KeyValuePair<TableObject, UserRelationObject> added in addedUserRelations)
									{
										if (added.Key == tableObject)
										{
											tableObject.Relations.Add(added.Value);
										}
									}
								}

								// Each source relation is resolved to the project objects for its
								// primary table.
								foreach (Relation relation in dbTable.Relations)
								{
									//find primary table
									relatedTables = FindTableObjects(db.Parent.SqlDataObjects, db.ID, relation.To.Schema, relation.To.Name);

									//scan primary table objects exist in the project
									if (relatedTables == null || relatedTables.Count < 1)
									{
										// Throwing here aborts the remaining tables, but changes
										// already made to earlier objects stay in place.
										throw new InvalidOperationException("Related table type not exist.");
									}

									if (includesSourceRelations)
									{
										// On a freshly created list there is nothing to match, so
										// every relation is added directly.
										if (isNewRelation)
										{
											relationObj = new RelationObject(relation);
											// When several project objects map to the primary
											// table, the first one becomes the type reference.
											tableObj = relatedTables[0];
											relationObj.TableObjectReference = new TableObjectReference(relationObj, tableObj.Namespace, tableObj.TypeName);
											relationObj.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(relation.Name);
											tableObject.Relations.Add(relationObj);
										}
										else
										{
											// Searches the rebuilt list, which at this point holds
											// only the re-added user relations and the relations
											// added earlier in this loop.
											relationObj = FindRelationObject(tableObject.Relations, relation.Schema, relation.Name);

											//add new relation
											if (relationObj == null)
											{
												relationObj = new RelationObject(relation);
												tableObj = relatedTables[0];
												relationObj.TableObjectReference = new TableObjectReference(relationObj, tableObj.Namespace, tableObj.TypeName);
												relationObj.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(relation.Name);
												tableObject.Relations.Add(relationObj);
											}
											else
											{
												//update type name
												if (relationObj.TableObjectReference == null)
												{
													tableObj = relatedTables[0];
													relationObj.TableObjectReference = new TableObjectReference(relationObj, tableObj.Namespace, tableObj.TypeName);
												}
												else if (relationObj.TableObjectReference.Table == null)
												{
													tableObj = relatedTables[0];
													relationObj.TableObjectReference = new TableObjectReference(relationObj, tableObj.Namespace, tableObj.TypeName);
												}
											}
										}
									}

									//also refresh user relations info
									if (includesTargetRelations)
									{
										// Every project object for the primary table gets a user
										// relation pointing back to this table.
										foreach (TableObject item in relatedTables)
										{
											if (item.Relations == null)
											{
												item.Relations = new RelationObjectList(item);
												userRelationObj = null;
											}
											else
											{
												// Looks for an existing user relation from the
												// primary side that points to this table's namespace
												// and type.
												userRelationObj = Utilities.RelationBuilder.FindUserRelation(item, tableObject.Namespace, tableObject.TypeName, TableStatus.PrimaryOrUniqueTable);
											}

											if (userRelationObj == null)
											{
												userRelationObj = new UserRelationObject();
												userRelationObj.TableStatus = TableStatus.PrimaryOrUniqueTable;
												userRelationObj.ColumnPairs = new ColumnObjectPairList(userRelationObj);
												foreach (ColumnPair pair in relation.ColumnPairs)
												{
													colPair = new ColumnPair(userRelationObj, pair.PrincipalColumn, pair.DependantColumn);
													userRelationObj.ColumnPairs.Add(colPair);
												}
												userRelationObj.TableObjectReference = new TableObjectReference(userRelationObj, tableObject.Namespace, tableObject.TypeName);
												// A self-reference uses GetUniqueName to avoid a
												// clash. Otherwise the names are joined, so item
												// Customer and table Order give CustomerOrder.
												userRelationObj.PropertyName = item.TypeName.Equals(tableObject.TypeName, EditorOptions.StringComparisonMode) ? item.GetUniqueName(tableObject.TypeName) : item.TypeName + tableObject.TypeName;
												item.Relations.Add(userRelationObj);
											}
											else
											{
												//recheck to remove old ones
												if (userRelationObj.ColumnPairs == null)
												{
													userRelationObj.ColumnPairs = new ColumnObjectPairList(userRelationObj);
												}
												else
												{
													// Column pairs are replaced, not merged, so pairs
													// that no longer exist in the schema disappear.
													userRelationObj.ColumnPairs.Clear();
												}
												foreach (ColumnPair pair in relation.ColumnPairs)
												{
													colPair = new ColumnPair(userRelationObj, pair.PrincipalColumn, pair.DependantColumn);
													userRelationObj.ColumnPairs.Add(colPair);
												}
											}
											KeyValuePair<TableObject, UserRelationObject> touched = new KeyValuePair<TableObject, UserRelationObject>(item, userRelationObj);
											// Records each touched pair once, for the restore step
											// when that primary table's own relations are rebuilt.
											if (!addedUserRelations.Contains(touched))
											{
												addedUserRelations.Add(touched);
											}
										}
									}
								}
								// Skips the reset below, which only runs when relations exist but
								// neither relation flag is set.
								continue;
							}

							// With all columns included and neither relation direction requested,
							// the relation list is removed.
							tableObject.Relations = null;
						}
					}
				}
			}

			#region Procedures

			/// <summary>
			/// Same matching and guard rules as for tables, but this path rebuilds procedure
			/// parameters only.
			/// </summary>
			internal static void SynchronizeProcedure(Database db, IList<DbProviders.DbObject> procs, bool includeAllParameters)
			{
				if (db == null)
				{
					throw new ArgumentNullException("db");
				}

				if (procs == null)
				{
					throw new ArgumentNullException("procs");
				}

				if (db.Parent == null ||
					db.Parent.SqlDataObjects == null ||
					db.Parent.SqlDataObjects.Count < 1 ||
					procs.Count < 1)
				{
					return;
				}

				if (Utilities.GetProviderName(db.Provider) != ProviderName.SqlClient)
				{
					return;
				}

				ParameterObject parObj = null;
				Procedure procedure = null;
				List<ProcedureObject> procedureObjectArray = null;
				foreach (DbProviders.DbObject proc in procs)
				{
					// Matches by database ID, schema and name, and procedures not present in the
					// project are skipped.
					procedureObjectArray = FindProcedureObjects(db.Parent.SqlDataObjects, db.ID, proc.Schema, proc.Name);

					//scan procedure objects exist in the project
					if (procedureObjectArray == null || procedureObjectArray.Count < 1)
					{
						continue;
					}

					foreach (ProcedureObject procedureObject in procedureObjectArray)
					{
						procedure = procedureObject.ProcedureRef;

						//param
						if (procedure.Parameters != null)
						{
							if (procedureObject.Parameters == null)
							{
								procedureObject.Parameters = new ProcParameterObjectList(procedureObject);
							}
							else
							{
								procedureObject.Parameters.Clear();
							}

							// Every source parameter is added, with its property name derived from
							// the parameter name.
							foreach (Parameter parameter in procedure.Parameters)
							{
								//add new parameter
								parObj = new ParameterObject(parameter);
								parObj.PropertyName = ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(parameter.Name);
								procedureObject.Parameters.Add(parObj);
							}
						}
					}
				}
			}

			#endregion
		}
	}
}
