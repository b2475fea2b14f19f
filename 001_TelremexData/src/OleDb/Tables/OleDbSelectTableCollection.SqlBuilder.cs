/*
 * Keeps one join tree of a select's table list: a head component, either a select table or a cross
 * join, followed by inner and outer joins in the order they were added. keyValues maps each data
 * schema to its table and to the component that carries it. valueKeys caches each join's SQL text
 * and parameters, and currentData caches the head's. Building asks the head and then each join to
 * build, reads the texts cached through RegisterSql and RegisterParameter, nests them into one
 * parenthesised fragment and registers that with the owning container. Component and schema
 * changes set Changed so the next build runs again, and TreeEnumerator walks the tables held in
 * keyValues.
 */
namespace Telremex.Data.OleDb.Tables {
	using System;
	using System.Data;
	using System.Collections;
	using System.Collections.Generic;

	using Telremex.Collections;
	using Telremex.Collections.Generic;

	using Telremex.Data.Common;
	using Telremex.Data.OleDb.Common;
	using Telremex.Data.OleDb.Relations;

	public partial class OleDbSelectTableCollection {
		private sealed class TableTree : SqlComponentContainerBase {
			/// <summary>
			/// Schema of the current head. AddComponent uses it to drop the previous head's
			/// keyValues entry when a head with another schema replaces it, and FirstDataSchema
			/// returns it.
			/// </summary>
			private object currentDataSchema = null;
			/// <summary>
			/// The head component, an OleDbSelectTable or an OleDbCrossJoin; null until one is
			/// added, and again after it is removed.
			/// </summary>
			private ISqlComponent siteContainer = null;
			/// <summary>
			/// Cached SQL text and parameters of the head, created on the first head add and reused
			/// when the head changes.
			/// </summary>
			private CommandData currentData = null;
			/// <summary>
			/// One entry per schema in the tree, for the head and the joins alike; internal so the
			/// owning collection can look tables up by schema directly.
			/// </summary>
			internal NotifyDictionary<object, TableBuilderData> keyValues = null;
			/// <summary>
			/// Cached SQL text and parameters per join, keyed by the join component; the head is
			/// never a key here.
			/// </summary>
			private Dictionary<ISqlComponent, CommandData> valueKeys = null;
			/// <summary>
			/// Joins in insertion order, which fixes both the build order and the nesting order of
			/// their texts.
			/// </summary>
			private List<ISqlComponent> joinOrder = null;
			private SqlTextBuilder builder = null;
			private ParameterCollection parameters = null;

			/// <summary>
			/// Forwards subscriptions to keyValues, so handlers hear of schema entries added to or
			/// removed from this tree.
			/// </summary>
			internal event NotifyCollectionChangedEventHandler CollectionChanged {
				add {
					keyValues.CollectionChanged += value;
				}
				remove {
					keyValues.CollectionChanged -= value;
				}
			}
			public int Count { get { return keyValues.Count; } }
			public OleDbSelectTable this[object index] {
				get { return GetTableComponent(index) as OleDbSelectTable; }
			}
			public object FirstDataSchema {
				get { return GetFirstDataSchema(); }
			}
			public ISqlComponent SiteContainer {
				get { return GetSiteContainer(); }
				set { SetSiteContainer(value); }
			}
			internal ICollection<TableBuilderData> Values { get { return keyValues.Values; } }

			public TableTree(ISqlContainer container) {
				InitInstance();
				SetSqlContainer(container);
			}

			/// <summary>
			/// Detaches the site of every component held in keyValues, then empties all indexes and
			/// the head. The values are copied to a list first, so the loop does not enumerate the
			/// dictionary that is cleared afterwards. currentData is kept and reused by the next
			/// head.
			/// </summary>
			public void ClearKeyValues() {
				List<TableBuilderData> values = new List<TableBuilderData>(keyValues.Values);
				for (int i = 0; i < values.Count; i++) {
					values[i].Component.Site = null;
				}
				valueKeys.Clear();
				joinOrder.Clear();
				keyValues.Clear();
				siteContainer = null;
				currentDataSchema = null;
				Changed = true;
			}
			public bool Contains(object index) {
				return keyValues.ContainsKey(index);
			}
			/// <summary>
			/// Removes whichever component holds the schema, head or join, through RemoveComponent,
			/// which also updates the indexes.
			/// </summary>
			public bool Remove(object index) {
				bool result = false;
				TableBuilderData table = keyValues[index];
				if (table != null) {
					result = RemoveComponent(table.Component);
				}
				return result;
			}
			/// <summary>
			/// Creates an inner join bound to the owning collection and to this tree.
			/// </summary>
			public OleDbInnerJoin InnerJoin(object index) {
				OleDbSelectTableCollection collection = GetSqlContainer() as OleDbSelectTableCollection;
				return new OleDbInnerJoin(index, collection, this);
			}
			public OleDbOuterJoin LeftOuterJoin(object index) {
				return CreateOuterJoin(OuterJoinType.Left, index);
			}
			public OleDbOuterJoin RightOuterJoin(object index) {
				return CreateOuterJoin(OuterJoinType.Right, index);
			}
			public OleDbOuterJoin FullOuterJoin(object index) {
				return CreateOuterJoin(OuterJoinType.Full, index);
			}
			public IEnumerator GetEnumerator() {
				return new TreeEnumerator(keyValues);
			}
			private OleDbOuterJoin CreateOuterJoin(OuterJoinType joinType, object dataSchema) {
				OleDbSelectTableCollection collection = GetSqlContainer() as OleDbSelectTableCollection;
				return new OleDbOuterJoin(joinType, dataSchema, collection, this);
			}
			/// <summary>
			/// Builds only when Changed is set; otherwise it reports success and leaves the earlier
			/// registration as it was.
			/// </summary>
			protected override bool ComponentSqlBuilder() {
				bool result = true;
				if (Changed) {
					ISqlContainer container = GetSqlContainer();
					builder.Clear();
					parameters.Clear();
					// The helper throws, so a null siteContainer is never dereferenced.
					if (FirstDataSchema == null || siteContainer == null) {
						ExceptionHelper.ThrowArgumentNull("FirstDataSchema");
					}
					// The head builds first, then each join in joinOrder. The first failure stops
					// the loop and skips registration.
					result = siteContainer.SqlBuilder();
					if (result) {
						foreach (ISqlComponent component in joinOrder) {
							result = component.SqlBuilder();
							if (!result) {
								break;
							}
						}
					}
					if (result) {
						// Each join nests what came before: with first text "T" and joins "J1",
						// "J2", the result is "((TJ1)J2)". Join order follows the order in
						// which the joins were added.
						builder.Add(currentData.SqlText);
						// Parameters follow the same order as the text: the head first, then the
						// joins in joinOrder.
						parameters.AddRange(currentData.Parameters);
						foreach (ISqlComponent key in joinOrder) {
							KeyValuePair<ISqlComponent, CommandData> item = new KeyValuePair<ISqlComponent, CommandData>(key, valueKeys[key]);
							// A join with empty text adds no parentheses and leaves the nesting
							// unchanged, while its parameters are still appended.
							if (!String.IsNullOrEmpty(item.Value.SqlText)) {
								builder.Insert(0, "(");
								builder.Add(item.Value.SqlText);
								builder.Add(")");
							}
							if (item.Value.Parameters != null) {
								parameters.AddRange(item.Value.Parameters);
							}
						}
						if (container != null) {
							container.RegisterSql(this, builder.ToString());
							container.RegisterParameter(this, parameters.ToArray());
						}
					}
					// Changed is cleared only after a full build, so a failed build is retried on
					// the next call.
					if (result) {
						Changed = false;
					}
				} else {
					result = true;
				}
				return result;
			}
			/// <summary>
			/// A select table or cross join becomes the head and replaces any previous one. An
			/// inner or outer join is appended to joinOrder. Anything else raises the
			/// invalid-component error.
			/// </summary>
			protected override void AddComponent(ISqlComponent component) {
				if (component is OleDbSelectTable) {
					// Re-adding the current head does nothing.
					if (siteContainer != component) {
						OleDbSelectTable table = component as OleDbSelectTable;
						TableBuilderData builderData = new TableBuilderData();
						builderData.Table = table;
						builderData.Component = table;
						siteContainer = component;
						siteContainer.Site = CreateSqlSite(siteContainer);
						if (currentData == null) {
							currentData = new CommandData();
						}
						// An existing key has its entry overwritten. Otherwise the old head's
						// entry is dropped before the new one goes in: a head on schema A followed
						// by a select table on B leaves B as the only head entry, with
						// currentDataSchema B.
						if (keyValues.ContainsKey(table.DataSchema)) {
							keyValues[table.DataSchema] = builderData;
						} else {
							if (currentDataSchema != null) {
								if (keyValues.ContainsKey(currentDataSchema)) {
									keyValues.Remove(currentDataSchema);
								}
							}
							keyValues.Add(table.DataSchema, builderData);
							// Only a select-table head sets the provider name and connection
							// string on the table factory, and only when this tree has a site with
							// a mapper.
							if (GetSqlSite() != null) {
								ISqlMapper mapper = GetSqlSite().Mapper;
								GetDataFactory().TableFactory.SetDatabaseProvider(table.DataSchema, mapper.ProviderName);
								GetDataFactory().TableFactory.SetUpDataProvider(table.DataSchema, mapper.ConnectionString);
							}
						}
						currentDataSchema = table.DataSchema;
						Changed = true;
					}
				} else if (component is OleDbCrossJoin) {
					if (siteContainer != component) {
						OleDbCrossJoin join = component as OleDbCrossJoin;
						TableBuilderData builderData = new TableBuilderData();
						// The cross join's own table supplies the schema key, while the join
						// itself is stored as the component.
						builderData.Table = join.TableComponent;
						builderData.Component = component;
						siteContainer = component;
						siteContainer.Site = CreateSqlSite(siteContainer);
						if (currentData == null) {
							currentData = new CommandData();
						}
						if (keyValues.ContainsKey(builderData.Table.DataSchema)) {
							keyValues[builderData.Table.DataSchema] = builderData;
						} else {
							if (currentDataSchema != null) {
								if (keyValues.ContainsKey(currentDataSchema)) {
									keyValues.Remove(currentDataSchema);
								}
							}
							keyValues.Add(builderData.Table.DataSchema, builderData);
						}
						currentDataSchema = builderData.Table.DataSchema;
						Changed = true;
					}
				} else if (component is OleDbInnerJoin || component is OleDbOuterJoin) {
					IJoin iJoin = component as IJoin;
					TableBuilderData builderData = new TableBuilderData();
					builderData.Table = iJoin.TableComponent as OleDbSelectTable;
					builderData.Component = component;
					// A schema may appear once per tree; a duplicate raises the error, and the
					// helper throws before the join is registered in valueKeys.
					if (keyValues.ContainsKey(iJoin.TableComponent.DataSchema)) {
						RelationTableCollection collection = GetSqlContainer() as RelationTableCollection;
						ExceptionHelper.ThrowComponentExists("component", component, collection);
					} else {
						keyValues.Add(iJoin.TableComponent.DataSchema, builderData);
					}
					valueKeys.Add(iJoin, new CommandData());
					joinOrder.Add(iJoin);
					// The join gets its site only after it is indexed; Changed forces the next
					// build to include it.
					component.Site = CreateSqlSite(component);
					Changed = true;
				} else {
					ExceptionHelper.ThrowInvalidComponent("component", component);
				}
			}
			/// <summary>
			/// Known components are the head and the joins in valueKeys; tables reachable only
			/// through keyValues do not count.
			/// </summary>
			protected override bool ContainsComponent(ISqlComponent component) {
				bool result = false;
				if (siteContainer == component) {
					result = true;
				} else {
					result = valueKeys.ContainsKey(component);
				}
				return result;
			}
			/// <summary>
			/// A head is removed only if it is the current head, by dropping the currentDataSchema
			/// entry. A join is removed from valueKeys, joinOrder and keyValues, keyed by its
			/// table's current schema. Any other component returns false and changes nothing.
			/// </summary>
			protected override bool RemoveComponent(ISqlComponent component) {
				bool result = false;
				if (component is OleDbSelectTable) {
					if (siteContainer == component) {
						siteContainer = null;
						keyValues.Remove(currentDataSchema);
						currentDataSchema = null;
						result = true;
					}
				} else if (component is OleDbCrossJoin) {
					if (siteContainer == component) {
						siteContainer = null;
						keyValues.Remove(currentDataSchema);
						currentDataSchema = null;
						result = true;
					}
				} else if (component is OleDbInnerJoin || component is OleDbOuterJoin) {
					if (valueKeys.ContainsKey(component)) {
						result = valueKeys.Remove(component);
						if (result) {
							joinOrder.Remove(component);
							IJoin iJoin = component as IJoin;
							keyValues.Remove(iJoin.TableComponent.DataSchema);
						}
					}
				}
				// The site is detached and Changed set only on an actual removal.
				if (result) {
					if (component.Site != null) {
						component.Site = null;
					}
					Changed = true;
				}
				return result;
			}
			/// <summary>
			/// Caches text from the head in currentData and from a registered join in its valueKeys
			/// entry; any other component returns false and nothing is stored.
			/// </summary>
			protected override bool RegisterSql(ISqlComponent component, string sql) {
				bool result = false;
				if (siteContainer == component) {
					result = true;
					currentData.SqlText = sql;
				} else {
					result = valueKeys.ContainsKey(component);
					if (result) {
						valueKeys[component].SqlText = sql;
					}
				}
				return result;
			}
			protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
				bool result = false;
				if (siteContainer == component) {
					// Parameters are replaced rather than appended, so repeated builds do not
					// duplicate them.
					currentData.Parameters.Clear();
					currentData.Parameters.AddRange(parameters);
					result = true;
				} else {
					result = valueKeys.ContainsKey(component);
					if (result) {
						valueKeys[component].Parameters.Clear();
						valueKeys[component].Parameters.AddRange(parameters);
					}
				}
				return result;
			}
			/// <summary>
			/// When a registered join's DataSchema changes, its keyValues entry moves from the old
			/// schema to the new one and keeps the same TableBuilderData; with a null new schema
			/// the entry is only dropped. Any other change on a registered join goes to
			/// OnSqlComponentChanged, and every other component goes to the base.
			/// </summary>
			protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
				if (component is OleDbCrossJoin || component is OleDbInnerJoin || component is OleDbOuterJoin) {
					if (arg != null && valueKeys.ContainsKey(component)) {
						if (arg.PropertyName.Equals("DataSchema")) {
							TableBuilderData builderData = null;
							if (keyValues.ContainsKey(arg.OldValue)) {
								builderData = keyValues[arg.OldValue];
								keyValues.Remove(arg.OldValue);
							}
							if (arg.NewValue != null) {
								if (builderData == null) {
									builderData = new TableBuilderData();
									builderData.Component = component;
								}
								// Table is read again from the join after the schema change.
								builderData.Table = ((IJoin)component).TableComponent as OleDbSelectTable;
								keyValues.Add(arg.NewValue, builderData);
							}
							Changed = true;
							return;
						}
						OnSqlComponentChanged(component, null);
						return;
					}
				}
				base.BroadcastComponentChanged(component, arg);
			}
			/// <summary>
			/// The head comes first, then the joins in joinOrder.
			/// </summary>
			protected override SqlComponentCollection GetSqlComponentCollection() {
				List<ISqlComponent> components = new List<ISqlComponent>();
				if (siteContainer != null) {
					components.Add(siteContainer);
				}
				foreach (ISqlComponent component in joinOrder) {
					components.Add(component);
				}
				return new SqlComponentCollection(components.ToArray());
			}
			protected override Telremex.Data.Common.DataFactory GetDataFactory() {
				return OleDbDataFactory.Instance;
			}
			/// <summary>
			/// Returns the first non-empty primary key found while walking keyValues, taken from a
			/// select-table component or from a join's table, or the empty string when none has
			/// one. With an empty key on the head and a join table keyed ID, the result is ID.
			/// </summary>
			internal String FindPrimaryKey() {
				String result = String.Empty;
				IJoin iJoin = null;
				foreach (KeyValuePair<object, TableBuilderData> item in keyValues) {
					if (item.Value.Component is OleDbSelectTable) {
						result = (item.Value.Component as OleDbSelectTable).PrimaryKey;
						if (!String.IsNullOrEmpty(result)) {
							break;
						} else {
							continue;
						}
					} else if (item.Value.Component is IJoin) {
						iJoin = item.Value.Component as IJoin;
						if (iJoin.TableComponent is OleDbSelectTable) {
							result = (iJoin.TableComponent as OleDbSelectTable).PrimaryKey;
							if (!String.IsNullOrEmpty(result)) {
								break;
							}
						}
					}
				}
				return result;
			}
			private object GetFirstDataSchema() {
				return currentDataSchema;
			}
			private ISqlComponent GetSiteContainer() {
				return siteContainer;
			}
			/// <summary>
			/// Null when the schema is not in the tree or its entry is null.
			/// </summary>
			private TableComponent GetTableComponent(object index) {
				TableBuilderData builderData = null;
				TableComponent table = null;
				if (keyValues.ContainsKey(index)) {
					builderData = keyValues[index];
					if (builderData != null) {
						table = builderData.Table;
					}
				}
				return table;
			}
			/// <summary>
			/// Only a select table or cross join may be head. The old head is removed first, so its
			/// schema entry and site go away before the new head is added.
			/// </summary>
			private void SetSiteContainer(ISqlComponent value) {
				if (siteContainer != value) {
					if (!(value is OleDbSelectTable) && !(value is OleDbCrossJoin)) {
						ExceptionHelper.ThrowInvalidComponent("component", value);
					}
					if (siteContainer != null) {
						RemoveComponent(siteContainer);
					}
					AddComponent(value);
				}
			}
			private void InitInstance() {
				keyValues = new NotifyDictionary<object, TableBuilderData>();
				valueKeys = new Dictionary<ISqlComponent, CommandData>();
				joinOrder = new List<ISqlComponent>();
				builder = new SqlTextBuilder();
				parameters = new ParameterCollection();
			}
			/// <summary>
			/// Reverse lookup by linear search: returns the schema whose entry holds the given
			/// component, or null.
			/// </summary>
			private object FindDataSchema(ISqlComponent component) {
				object result = null;
				foreach (KeyValuePair<object, TableBuilderData> item in keyValues) {
					if (item.Value.Component.Equals(component)) {
						result = item.Key;
						break;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Walks the tree's keyValues through the dictionary's own enumerator and yields each
		/// entry's Table rather than its component, so a join yields its table.
		/// </summary>
		private sealed class TreeEnumerator : IEnumerator<TableComponent> {
			private IDictionary<object, TableBuilderData> dict = null;
			private IEnumerator<KeyValuePair<object, TableBuilderData>> enumerator = null;

			public TreeEnumerator(IDictionary<object, TableBuilderData> dict) {
				this.dict = dict;
				enumerator = dict.GetEnumerator();
			}

			private TableComponent GetCurrent() {
				return enumerator.Current.Value.Table;
			}

			TableComponent IEnumerator<TableComponent>.Current {
				get { return GetCurrent(); }
			}

			void IDisposable.Dispose() {
				dict = null;
			}

			object IEnumerator.Current {
				get { return GetCurrent(); }
			}

			bool IEnumerator.MoveNext() {
				return enumerator.MoveNext();
			}

			void IEnumerator.Reset() {
				enumerator.Reset();
			}
		}
	}
}
