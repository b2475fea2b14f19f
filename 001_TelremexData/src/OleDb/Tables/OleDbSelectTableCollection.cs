/*
 * Represents the table list of a select command as an ordered set of TableTree instances, each
 * caching its built SQL text and parameters in a CommandData. Select tables go into the first
 * tree, each cross join starts a new tree, and inner or outer joins attach to the last tree.
 * Building first lets every tree rebuild and register its text here, then joins the texts with
 * commas and registers the result with the parent container. Collection-changed handlers are kept
 * in notifyChanged and attached to every tree, including trees added later.
 */
namespace Telremex.Data.OleDb.Tables {
	using System;
	using System.Data;
	using System.ComponentModel;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	using Telremex.Collections;
	using Telremex.Collections.Generic;

	using Telremex.Data.Common;
	using Telremex.Data.OleDb.Common;
	using Telremex.Data.OleDb.Relations;

	public partial class OleDbSelectTableCollection : RelationTableCollection {
		/// <summary>
		/// Schema of the first table; setting a different one through SetFirstDataSchema rebuilds
		/// the trees from scratch.
		/// </summary>
		private object firstDataSchema;
		/// <summary>
		/// Trees in creation order, each with its cached SQL text and parameters. The order decides
		/// both the comma-joined output and which tree the index-based lookups return.
		/// </summary>
		private MultiKeyValuePairCollection<TableTree, CommandData> trees;
		private MultiKeyValuePairCollection<ISqlComponent, ISqlContainer> component;
		/// <summary>
		/// Subscribed collection-changed handlers. They are kept when the trees are cleared, so new
		/// trees still get them.
		/// </summary>
		private NotifyCollection<NotifyCollectionChangedEventHandler> notifyChanged;
		private SqlTextBuilder builder;
		private ParameterCollection parameters;

		/// <summary>
		/// Returns the table with the given schema from the tree FindTrees picks, or null when no
		/// tree has it or the entry is not an OleDbSelectTable.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OleDbSelectTable this[object dataSchema] {
			get {
				return GetTableComponent(dataSchema) as OleDbSelectTable;
			}
		}

		internal event NotifyCollectionChangedEventHandler CollectionChanged {
			// A handler is stored, and the handler list's change callback attaches it to every
			// existing tree; AddComponent attaches it to trees added afterwards.
			add {
				notifyChanged.Add(value);
			}
			remove {
				// The handler list's change callback detaches it from the trees only when the
				// handler was registered, so an unknown handler leaves the trees untouched.
				notifyChanged.Remove(value);
			}
		}

		public OleDbSelectTableCollection(ISqlContainer container)
			: base(container) {
			InitInstance();
		}

		/// <summary>
		/// Clears every tree, which detaches component sites, and unhooks the handlers from it
		/// before dropping all trees. The handlers themselves stay registered for future trees.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Clear() {
			foreach (TableTree key in trees.Keys) {
				key.ClearKeyValues();
				foreach (NotifyCollectionChangedEventHandler handler in notifyChanged) { key.CollectionChanged -= handler; }
			}
			trees.Clear();
			Changed = true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Contains(object dataSchema) {
			return (FindTrees(dataSchema) != null);
		}

		/// <summary>
		/// Removes the schema from the tree that holds it and drops that tree once it has no
		/// entries left.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Remove(object dataSchema) {
			bool removed = false;
			TableTree item = FindTrees(dataSchema);
			if (item != null) {
				removed = item.Remove(dataSchema);
				if (removed && item.Count <= 0) {
					RemoveComponent(item);
				}
			}
			return removed;
		}

		public OleDbCrossJoin CrossJoin(object dataSchema) {
			return CreateCrossJoin(dataSchema) as OleDbCrossJoin;
		}

		public OleDbInnerJoin InnerJoin(object dataSchema) {
			return CreateInnerJoin(dataSchema) as OleDbInnerJoin;
		}

		public OleDbOuterJoin LeftOuterJoin(object dataSchema) {
			return CreateLeftOuterJoin(dataSchema) as OleDbOuterJoin;
		}

		public OleDbOuterJoin RightOuterJoin(object dataSchema) {
			return CreateRightOuterJoin(dataSchema) as OleDbOuterJoin;
		}

		public OleDbOuterJoin FullOuterJoin(object dataSchema) {
			return CreateFullOuterJoin(dataSchema) as OleDbOuterJoin;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator() {
			return new Enumerator(trees);
		}

		protected override DataFactory GetDataFactory() {
			return OleDbDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection() {
			List<ISqlComponent> list = new List<ISqlComponent>();
			if (trees != null) {
				foreach (KeyValuePair<TableTree, CommandData> item in trees) {
					if (item.Key != null) {
						list.Add(item.Key);
					}
				}
			}
			return new SqlComponentCollection(list.ToArray());
		}

		protected override object GetFirstDataSchema() {
			return firstDataSchema;
		}

		protected override TableComponent GetTableComponent(object dataSchema) {
			TableComponent component = null;
			TableTree item = FindTrees(dataSchema);
			if (item != null) {
				component = item[dataSchema];
			}
			return component;
		}

		/// <summary>
		/// The comparison is by reference. A new schema clears all trees, then the data factory
		/// fills tree 0 for it; with every tree gone, FindTrees(0, true) hands out a fresh tree. A
		/// null schema just leaves the collection empty.
		/// </summary>
		protected override void SetFirstDataSchema(object dataSchema) {
			if (firstDataSchema != dataSchema) {
				Clear();
				firstDataSchema = dataSchema;
				if (dataSchema != null) {
					TableTree item = FindTrees(0, true);
					GetDataFactory().CreateTableForm(dataSchema, item);
				}
				Changed = true;
			}
		}

		/// <summary>
		/// Routes each component to a tree: select tables to tree 0, which is created when there is
		/// none, cross joins to a fresh tree, and inner and outer joins to the last tree. A tree is
		/// registered itself through the TableTree branch.
		/// </summary>
		protected override void AddComponent(ISqlComponent component) {
			TableTree item;
			if (component is OleDbSelectTable) {
				item = FindTrees(0, true);
				((ISqlContainer)item).Add(component);
			} else if (component is TableTree) {
				item = component as TableTree;
				// A tree already present is ignored. A new one gets an empty CommandData for its
				// cache, a site, and every stored handler.
				if (!trees.Contains(item)) {
					trees.Add(item, new CommandData());
					component.Site = CreateSqlSite(component);
					foreach (NotifyCollectionChangedEventHandler handler in notifyChanged) { item.CollectionChanged += handler; }
					Changed = true;
				}
			} else if (component is OleDbCrossJoin) {
				item = CreateSubTreesContainer();
				((ISqlContainer)item).Add(component);
			} else if (component is OleDbInnerJoin || component is OleDbOuterJoin) {
				// Inner and outer joins attach to the newest tree. With no tree this raises the
				// error; the helper throws, so return is not reached.
				item = GetLastTree();
				if (item == null) {
					ExceptionHelper.ThrowArgumentNull("FirstDataSchema");
					return;
				}
				((ISqlContainer)item).Add(component);
			} else {
				ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OleDbSelectTable), typeof(TableTree), typeof(OleDbCrossJoin), typeof(OleDbInnerJoin), typeof(OleDbOuterJoin) });
			}
		}

		/// <summary>
		/// A tree counts if it is in trees; any other accepted component counts if some tree
		/// contains it.
		/// </summary>
		protected override bool ContainsComponent(ISqlComponent component) {
			bool result = false;
			if (component is TableTree) {
				result = trees.Contains(component as TableTree);
			} else if (component is OleDbSelectTable || component is OleDbCrossJoin || component is OleDbInnerJoin || component is OleDbOuterJoin) {
				foreach (TableTree item in trees.Keys) {
					if (((ISqlContainer)item).Contains(component)) {
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Removing a tree also clears it and unhooks the handlers. For other components every tree
		/// is searched, and the result is that of the last tree that held the component.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component) {
			bool result = false;
			if (component is TableTree) {
				TableTree s = component as TableTree;
				result = trees.Remove(s);
				if (result) {
					s.ClearKeyValues();
					foreach (NotifyCollectionChangedEventHandler handler in notifyChanged) { s.CollectionChanged -= handler; }
				}
			} else if (component is OleDbSelectTable || component is OleDbCrossJoin || component is OleDbInnerJoin || component is OleDbOuterJoin) {
				foreach (TableTree item in trees.Keys) {
					if (((ISqlContainer)item).Contains(component)) {
						result = ((ISqlContainer)item).Remove(component);
					}
				}
			}
			if (result) {
				if (component.Site != null) {
					component.Site = null;
				}
				Changed = true;
			}
			return result;
		}

		/// <summary>
		/// Only trees register text here, into their own CommandData; other components return
		/// false.
		/// </summary>
		protected override bool RegisterSql(ISqlComponent component, string sql) {
			bool result = false;
			TableTree c = component as TableTree;
			if (c != null) {
				result = trees.Contains(c);
				if (result) {
					trees.Key[c].Value.SqlText = sql;
				}
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
			bool result = false;
			TableTree c = component as TableTree;
			if (c != null) {
				result = trees.Contains(c);
				if (result) {
					KeyValuePair<TableTree, CommandData> item = trees.Key[c];
					// Parameters are replaced rather than appended, so rebuilds do not duplicate
					// them.
					item.Value.Parameters.Clear();
					item.Value.Parameters.AddRange(parameters);
				}
			}
			return result;
		}

		/// <summary>
		/// Two passes: every tree first rebuilds and registers its SQL through RegisterSql and
		/// RegisterParameter, then the cached texts are joined with commas in tree order and
		/// parameters appended in the same order. For tree texts "A" and "(B JOIN C)" the result is
		/// "A,(B JOIN C)". If a tree fails, nothing is registered with the parent and Changed stays
		/// set, so the next call builds again.
		/// </summary>
		protected override bool ComponentSqlBuilder() {
			bool result = true;
			if (Changed) {
				ISqlContainer sqlContainer = GetSqlContainer();
				builder.Clear();
				parameters.Clear();
				foreach (KeyValuePair<TableTree, CommandData> item in trees) {
					result = (item.Key as ISqlComponent).SqlBuilder();
					if (!result) {
						break;
					}
				}
				if (result) {
					foreach (KeyValuePair<TableTree, CommandData> item in trees) {
						if (!String.IsNullOrEmpty(item.Value.SqlText)) {
							// The comma goes in only once something has been written, so trees
							// with empty text leave no stray comma: texts "", "A" and "B" give
							// "A,B".
							if (builder.Count > 0) {
								builder.Add(",");
							}
							builder.Add(item.Value.SqlText);
						}
						if (item.Value.Parameters != null) {
							parameters.AddRange(item.Value.Parameters);
						}
					}
					if (sqlContainer != null) {
						sqlContainer.RegisterSql(this, builder.ToString());
						sqlContainer.RegisterParameter(this, parameters.ToArray());
					}
				}
				if (result) {
					Changed = false;
				}
			} else {
				result = true;
			}
			return result;
		}

		/// <summary>
		/// The new tree is created first and handed to the cross join, which heads it.
		/// </summary>
		protected override CrossJoin CreateCrossJoin(object dataSchema) {
			TableTree tableCollection = CreateSubTreesContainer();
			OleDbCrossJoin o = new OleDbCrossJoin(dataSchema, tableCollection);
			o.Changed = true;
			// It heads its own tree, and trees are joined by commas, so it writes only its table.
			o.IsFirst = true;
			return o;
		}

		/// <summary>
		/// Inner joins are created against this collection; when added, AddComponent places them on
		/// the last tree.
		/// </summary>
		protected override InnerJoin CreateInnerJoin(object dataSchema) {
			return new OleDbInnerJoin(dataSchema, this, this);
		}

		protected override OuterJoin CreateLeftOuterJoin(object dataSchema) {
			return CreateOuterJoin(OuterJoinType.Left, dataSchema);
		}

		protected override OuterJoin CreateRightOuterJoin(object dataSchema) {
			return CreateOuterJoin(OuterJoinType.Right, dataSchema);
		}

		protected override OuterJoin CreateFullOuterJoin(object dataSchema) {
			return CreateOuterJoin(OuterJoinType.Full, dataSchema);
		}

		/// <summary>
		/// Virtual so a subclass can supply its own outer-join type.
		/// </summary>
		protected virtual OleDbOuterJoin CreateOuterJoin(OuterJoinType joinType, object dataSchema) {
			return new OleDbOuterJoin(joinType, dataSchema, this, this);
		}

		/// <summary>
		/// Sets up the collections and hooks the handler list's change event, which keeps the trees
		/// and handlers in step.
		/// </summary>
		protected virtual void InitInstance() {
			trees = new MultiKeyValuePairCollection<TableTree, CommandData>();
			component = new MultiKeyValuePairCollection<ISqlComponent, ISqlContainer>();
			builder = new SqlTextBuilder();
			parameters = new ParameterCollection();
			notifyChanged = new NotifyCollection<NotifyCollectionChangedEventHandler>();
			notifyChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(notifyChanged_CollectionChanged);
		}

		/// <summary>
		/// Searches trees in order and returns the component stored for the schema in the first
		/// tree that has it, which is the head or a join, not the table.
		/// </summary>
		internal ISqlComponent FindTable(object dataSchema) {
			ISqlComponent result = null;
			foreach (KeyValuePair<TableTree, CommandData> item in trees) {
				if (item.Key.keyValues.ContainsKey(dataSchema)) {
					result = item.Key.keyValues[dataSchema].Component;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Null for a null column or schema, or when no tree has the schema; otherwise the column
		/// component from that schema's table in the first tree that has it.
		/// </summary>
		internal IColumnComponent GetColumnComponent(Column column) {
			if (column == null || column.DataSchema == null) { return null; }
			IColumnComponent result = null;
			foreach (KeyValuePair<TableTree, CommandData> item in trees) {
				if (item.Key.keyValues.ContainsKey(column.DataSchema)) {
					result = item.Key.keyValues[column.DataSchema].Table.Columns[column];
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The connection string mapped on the first table (in tree order) that has one, or the
		/// empty string.
		/// </summary>
		internal String FindConnectionString() {
			string result = String.Empty;
			foreach (KeyValuePair<TableTree, CommandData> item in trees) {
				foreach (TableBuilderData data in item.Key.Values) {
					if (data.Table != null && !String.IsNullOrEmpty(data.Table.MappedConnectionString)) {
						return data.Table.MappedConnectionString;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Asks each tree in order and returns the first non-empty key, or the empty string.
		/// </summary>
		internal String GetPrimaryKey() {
			string result = String.Empty;
			foreach (KeyValuePair<TableTree, CommandData> item in trees) {
				result = item.Key.FindPrimaryKey();
				if (!String.IsNullOrEmpty(result)) {
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Attaches added handlers to every current tree and detaches removed ones from them; other
		/// actions change nothing.
		/// </summary>
		private void notifyChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (e.Action == NotifyCollectionChangedAction.Add) {
				foreach (NotifyCollectionChangedEventHandler item in e.NewItems) {
					foreach (KeyValuePair<TableTree, CommandData> tree in trees) {
						tree.Key.CollectionChanged += item;
					}
				}
			} else if (e.Action == NotifyCollectionChangedAction.Remove) {
				foreach (NotifyCollectionChangedEventHandler item in e.OldItems) {
					foreach (KeyValuePair<TableTree, CommandData> tree in trees) {
						tree.Key.CollectionChanged -= item;
					}
				}
			}
		}

		/// <summary>
		/// Index trees.Count is always out of range, so this always returns a new tree.
		/// </summary>
		private TableTree CreateSubTreesContainer() {
			return FindTrees(trees.Count, true);
		}

		/// <summary>
		/// The last tree in creation order.
		/// </summary>
		private TableTree GetLastTree() {
			return trees.Index[trees.Count - 1].Key;
		}

		/// <summary>
		/// Returns the tree at the index when it exists. Otherwise it returns a new tree bound to
		/// this collection when ignoreIndexOutOfRange is set, else null. With two trees, index 1
		/// returns the second tree and index 2 a new one.
		/// </summary>
		private TableTree FindTrees(int index, bool ignoreIndexOutOfRange) {
			TableTree tree = null;
			if (index < trees.Count) {
				tree = trees.Index[index].Key;
			} else if (ignoreIndexOutOfRange) {
				tree = new TableTree(this);
			}
			return tree;
		}

		/// <summary>
		/// The loop does not stop at a match, so when several trees hold the schema the last one
		/// wins, unlike FindTable, which takes the first.
		/// </summary>
		private TableTree FindTrees(object dataSchema) {
			TableTree tree = null;
			foreach (KeyValuePair<TableTree, CommandData> item in trees) {
				if (item.Key != null && item.Key.Contains(dataSchema)) {
					tree = item.Key;
				}
			}
			return tree;
		}

		/// <summary>
		/// Table is the table component for the schema; Component is what sits in the tree, the
		/// table itself or the join that carries it.
		/// </summary>
		internal class TableBuilderData {
			public TableComponent Table { get; set; }
			public ISqlComponent Component { get; set; }
		}

		/// <summary>
		/// Copies the tables of all trees into a list at construction, so later changes are not
		/// seen; Reset only rewinds the index.
		/// </summary>
		private sealed class Enumerator : IEnumerator<TableComponent> {
			private MultiKeyValuePairCollection<TableTree, CommandData> trees = null;
			private Collection<TableComponent> tempList = null;
			private int currentIndex = -1;

			public Enumerator(MultiKeyValuePairCollection<TableTree, CommandData> trees) {
				this.trees = trees;
				FillList();
			}

			/// <summary>
			/// Reading before the first MoveNext or after the end indexes outside the list and
			/// throws.
			/// </summary>
			private TableComponent GetCurrent() {
				return tempList[currentIndex];
			}

			private void FillList() {
				if (tempList == null) {
					tempList = new Collection<TableComponent>();
				} else {
					tempList.Clear();
				}
				foreach (KeyValuePair<TableTree, CommandData> item in trees) {
					foreach (TableBuilderData data in item.Key.Values) {
						tempList.Add(data.Table);
					}
				}
			}

			#region IEnumerator<TableComponent> Members

			TableComponent IEnumerator<TableComponent>.Current {
				get { return GetCurrent(); }
			}

			#endregion

			#region IDisposable Members

			void IDisposable.Dispose() {
				trees = null;
				tempList = null;
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current {
				get { return GetCurrent(); }
			}

			/// <summary>
			/// The index keeps moving past the end on repeated calls, and each such call returns
			/// false.
			/// </summary>
			bool IEnumerator.MoveNext() {
				currentIndex++;
				if (currentIndex < tempList.Count) {
					return true;
				} else {
					return false;
				}
			}

			void IEnumerator.Reset() {
				currentIndex = -1;
			}

			#endregion
		}
	}
}
