namespace Telremex.Data.VSPEditor90 {
	internal static partial class Utilities {
		internal static partial class RelationBuilder {
			/// <summary>
			/// Add extend relationship objects.
			/// </summary>
			/// <param name="group">Data object group.</param>
			/// <param name="database">Database object.</param>
			/// <param name="extendRelations">Indicate whether primary-foreign relations extended.</param>
			/// <param name="extendUserRelations">Indicate whether custom relations extended.</param>
			/// <param name="extendForeignRelations">Indicate whether foreign key relations extended.</param>
			internal static void AddExtendRelations(ref Telremex.Data.VSPEditor.SqlobjectXml.DataObjectGroup group, Telremex.Data.VSPEditor.SqlobjectXml.Database database, bool extendRelations, bool extendUserRelations, bool extendForeignRelations) {
				// Process primary key and foreign key relationships.
				if (group == null) {
					throw new System.ArgumentNullException("g");
				}
				// An empty or missing database adds nothing, and only SQL Server databases are
				// processed; in both cases the group is left unchanged.
				if (database == null ||
					database.Tables == null || database.Tables.Count < 1) {
					return;
				} else if (GetProviderName(database.Provider) != ProviderName.SqlClient) {
					return;
				}
				Telremex.Data.VSPEditor.SqlobjectXml.Table b = null;
				Telremex.Data.VSPEditor.SqlobjectXml.TableObject c = null;
				Telremex.Data.VSPEditor.SqlobjectXml.ColumnObject d = null;
				Telremex.Data.VSPEditor.SqlobjectXml.RelationObject e = null;
				Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject f = null;
				Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair g = null;
				System.Collections.Generic.List<Telremex.Data.VSPEditor.SqlobjectXml.TableObject> h = null;
				// Check the tables list of DataObjectGroup instance.
				if (group.Tables == null) {
					// Table objects are added to the existing list, so calling this again adds the
					// database tables a second time.
					group.Tables = new Telremex.Data.VSPEditor.SqlobjectXml.TableObjectList(group);
				}
				foreach (Telremex.Data.VSPEditor.SqlobjectXml.Table i in database.Tables) {
					// Initialize a TableObject instance
					c = new Telremex.Data.VSPEditor.SqlobjectXml.TableObject(i, false);
					// Only the first table with a given name gets a type name from its bare name;
					// a later table sharing that name (for example in another schema) gets one
					// from its full name, so the two type names differ.
					if (group.Tables.Find(i.Name) == null) {
						c.TypeName = Telremex.Data.VSPEditor.SqlobjectXml.ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(i.Name);
					} else {
						c.TypeName = Telremex.Data.VSPEditor.SqlobjectXml.ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(i.FullName);
					}
					// All table objects are added before relations are processed, so that
					// FindTableObjects can resolve tables that come later in the database list.
					group.Tables.Add(c);
				}
				// Relation lists are recreated before any table is processed, so custom relations
				// added to a table while processing an earlier table are kept.
				if (extendRelations &&
					(extendForeignRelations || extendUserRelations)) {
					foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject j in group.Tables) {
						if (j.SourceTable.Relations != null && j.SourceTable.Relations.Count > 0) {
							j.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationObjectList(j);
						}
					}
				}
				// Check the tables list of DataObjectGroup instance again, and process
				foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject j in group.Tables) {
					// Get plain table.
					b = j.SourceTable;
					// The column list is rebuilt on every call, so columns from a previous call
					// are not kept.
					j.Columns = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnObjectList(j);
					// Without extended relations, only key columns and non-nullable columns become
					// properties.
					foreach (Telremex.Data.VSPEditor.SqlobjectXml.Column k in b.Columns) {
						// Add selected columns to table object.
						if (extendRelations ||
							k.PrimaryKey || k.UniqueKey || !k.IsNullable) {
							// Initialize a ColumnObject instance.
							d = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnObject(k);
							d.PropertyName = Telremex.Data.VSPEditor.SqlobjectXml.ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(k.Name);
							j.Columns.Add(d);
						}
					}
					// Process relations
					if (extendRelations &&
						b.Relations != null && b.Relations.Count > 0) {
						if (extendForeignRelations ||
							extendUserRelations) {
							// Add relations to object instance.
							foreach (Telremex.Data.VSPEditor.SqlobjectXml.Relation l in b.Relations) {
								h = EditorHelper.SqlObjectHelper.GetTablesByMapTo(group, database.ID, l.To.Schema, l.To.Name);
								if (h == null || h.Count < 1) {
									// Every relation must resolve to at least one table object
									// already in the group; otherwise the whole build stops here,
									// after earlier tables have been partly processed.
									throw new System.InvalidOperationException("Related table type not exist.");
								}
								if (extendForeignRelations) {
									// Foreign key relations.
									// Initialize a basic RelationObject instance.
									e = new Telremex.Data.VSPEditor.SqlobjectXml.RelationObject(l);
									// The foreign key relation points only at the first matching
									// table object, even when several match.
									c = h[0];
									e.TableObjectReference = new Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference(e, c.Namespace, c.TypeName);
									e.PropertyName = Telremex.Data.VSPEditor.SqlobjectXml.ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.RemoveSpecialCharForString(l.Name);
									j.Relations.Add(e);
								}
								if (extendUserRelations) {
									// Custom relations.
									// Initialize relation for each related table.
									foreach (Telremex.Data.VSPEditor.SqlobjectXml.TableObject m in h) {
										// Initialize a UserRelationObject instance.
										f = new Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject();
										f.TableStatus = Telremex.Data.TableStatus.PrimaryOrUniqueTable;
										f.ColumnPairs = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnObjectPairList(f);
										// Add column pairs.
										foreach (Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair n in l.ColumnPairs) {
											// Each column pair is copied into a new pair owned by
											// the custom relation, keeping principal and dependent
											// columns in the same order.
											g = new Telremex.Data.VSPEditor.SqlobjectXml.ColumnPair(f, n.PrincipalColumn, n.DependantColumn);
											f.ColumnPairs.Add(g);
										}
										// The custom relation is stored on the related table
										// object but refers back to the table being processed,
										// giving the reverse direction of the foreign key.
										f.TableObjectReference = new Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference(f, j.Namespace, j.TypeName);
										// A table related to itself takes its property name from
										// GetSelfRelationName, because joining the two type names
										// would repeat the same name twice; otherwise, for tables
										// Order and Customer, the property is "CustomerOrder".
										f.PropertyName = m.TypeName.Equals(j.TypeName, Telremex.Data.VSPEditor.SqlobjectXml.EditorOptions.StringComparisonMode) ? m.GetUniqueName(j.TypeName) : m.TypeName + j.TypeName;
										// Related tables may not have been processed yet and may
										// still lack a relation list.
										if (m.Relations == null) {
											m.Relations = new Telremex.Data.VSPEditor.SqlobjectXml.RelationObjectList(m);
										}
										m.Relations.Add(f);
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Determine whether the primary table object will establish foreign relationship with the dependent table.
			/// </summary>
			/// <param name="primary">Primary table object.</param>
			/// <param name="dependentNamespace">Namespace of dependent table object.</param>
			/// <param name="dependentTypeName">Type name of dependent table object.</param>
			/// <param name="status">Status of relationship.</param>
			/// <returns>
			/// <para>true, the table object will estabish relationship with the specified namespace and specified type name.</para>
			/// <para>false.</para>
			/// </returns>
			internal static bool HasUserRelation(Telremex.Data.VSPEditor.SqlobjectXml.TableObject primary, string dependentNamespace, string dependentTypeName, Telremex.Data.TableStatus status) {
				// Parameter check
				if (primary == null || primary.Relations == null
					|| primary.Relations.Count < 1 || string.IsNullOrEmpty(dependentTypeName)) {
					// A missing or empty dependent type name never matches.
					return false;
				}
				// Find a relations.
				Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject b = null;
				// Only custom relations are compared; foreign key relations in the same list are
				// skipped.
				foreach (Telremex.Data.VSPEditor.SqlobjectXml.RelationObjectBase c in primary.Relations) {
					if (c is Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject) {
						b = c as Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject;
						// A match needs the same status and the same namespace and type name under
						// EditorOptions.StringComparisonMode; a null namespace matches only a null reference
						// namespace.
						if (b.TableObjectReference != null &&
							b.TableStatus == status &&
							string.Equals(dependentNamespace, b.TableObjectReference.Namespace, Telremex.Data.VSPEditor.SqlobjectXml.EditorOptions.StringComparisonMode) &&
							string.Equals(dependentTypeName, b.TableObjectReference.TypeName, Telremex.Data.VSPEditor.SqlobjectXml.EditorOptions.StringComparisonMode)) {
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Try to get a instance of UserRelationObject class according to the specified criteria from the table object.
			/// </summary>
			/// <param name="primary">Primary table object.</param>
			/// <param name="dependentNamespace">Namespace of dependent table object.</param>
			/// <param name="dependentTypeName">Type name of dependent table object.</param>
			/// <param name="status">Status of relationship.</param>
			/// <returns>
			/// <para>UserRelationObject instance, provide the specified namespace and specified type name.</para>
			/// <para>null.</para>
			/// </returns>
			internal static Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject FindUserRelation(Telremex.Data.VSPEditor.SqlobjectXml.TableObject primary, string dependentNamespace, string dependentTypeName, Telremex.Data.TableStatus status) {
				// Parameter check
				if (primary == null ||
					primary.Relations == null || primary.Relations.Count < 1 ||
					string.IsNullOrEmpty(dependentTypeName)) {
					// A missing or empty dependent type name never matches.
					return null;
				}
				// Find a relations.
				Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject b = null;
				// Returns the first matching custom relation, using the same rules as
				// HasUserRelation.
				foreach (Telremex.Data.VSPEditor.SqlobjectXml.RelationObjectBase c in primary.Relations) {
					if (c is Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject) {
						b = c as Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject;
						if (b.TableObjectReference != null &&
							b.TableStatus == status &&
							string.Equals(dependentNamespace, b.TableObjectReference.Namespace, Telremex.Data.VSPEditor.SqlobjectXml.EditorOptions.StringComparisonMode) &&
							string.Equals(dependentTypeName, b.TableObjectReference.TypeName, Telremex.Data.VSPEditor.SqlobjectXml.EditorOptions.StringComparisonMode)) {
							return b;
						}
					}
				}
				return null;
			}
		}
	}
}
