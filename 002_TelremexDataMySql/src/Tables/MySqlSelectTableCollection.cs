/*
 * Keeps the FROM part of a MySQL SELECT: one first table plus any number of cross, inner and outer
 * joins, each indexed by its data schema in an alias-aware dictionary. The first table and its SQL
 * text and parameters live in dedicated fields, while each join maps to its own CommandData in
 * componentData. RegisterSql and RegisterParameter store what a component hands back.
 * ComponentSqlBuilder runs the first table's builder and then each join's, concatenates the stored
 * pieces and registers the result with the container. Adding, removing or re-keying a component
 * sets Changed, and only then does the next build run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.MySql;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Relations;

namespace Telremex.Data.MySql.Tables
{
	public class MySqlSelectTableCollection : RelationTableCollection
	{
		/// <summary>
		/// Data schema of the first table; RemoveComponent uses it as the dictionary key when it
		/// drops the first table's entry.
		/// </summary>
		private object firstDataSchema;
		/// <summary>
		/// RegisterSql and RegisterParameter recognise the first table by reference and write to
		/// firstCommandData instead of componentData.
		/// </summary>
		private ISqlComponent firstComponent;
		/// <summary>
		/// Created by AddComponent the first time a first table is added, then reused for every
		/// later first table.
		/// </summary>
		private CommandData firstCommandData;

		#region 가상 필드
		/// <summary>
		/// Maps every data schema, the first table's and each join's, to a SelectTableData; aliases
		/// added through AddDataSchemaAlias resolve to the same entries.
		/// </summary>
		internal AliasDictionary<object, SelectTableData> dataSchemaTableDictionary;
		/// <summary>
		/// Holds joins only; the first table is never a key here, so joins are built and
		/// concatenated in this dictionary's enumeration order.
		/// </summary>
		private Dictionary<ISqlComponent, CommandData> componentData;
		/// <summary>
		/// Buffers reused by every build; ComponentSqlBuilder clears both before filling them.
		/// </summary>
		private SqlTextBuilder tableSqlList;
		private ParameterCollection tableParameters;

		/// <summary>
		/// Forwards the dictionary's CollectionChanged, so subscribers hear about every entry
		/// added, removed or reset, joins included, not only first-table changes.
		/// </summary>
		internal event NotifyCollectionChangedEventHandler FirstDataSchemaChanged
		{
			add { dataSchemaTableDictionary.CollectionChanged += value; }
			remove { dataSchemaTableDictionary.CollectionChanged -= value; }
		}
		#endregion

		#region 속성
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MySqlSelectTable this[object dataSchema]
		{
			// Looks the schema up as a key or an alias; there is no exception on a miss, the
			// result is simply null.
			get
			{
				return GetTableComponent(dataSchema) as MySqlSelectTable;
			}
		}

		internal MySqlSelectTable FirstTable
		{
			get
			{
				return firstComponent as MySqlSelectTable;
			}
		}
		#endregion

		#region 생성자
		public MySqlSelectTableCollection(ISqlContainer container) : base(container)
		{
			// InitInstance must run here because nearly every other member dereferences the
			// dictionaries and buffers it creates.
			InitInstance();
		}
		#endregion

		#region 메서드
		#region 확장($F{MethodNewKeyword})
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Clear()
		{
			// Sites are detached from a snapshot of the values, so the first table and every join
			// lose their site before the dictionaries are emptied.
			List<SelectTableData> tableDatas = new List<SelectTableData>(dataSchemaTableDictionary.Values);

			for (int i = 0; i < tableDatas.Count; i++)
			{
				tableDatas[i].Component.Site = null;
			}

			componentData.Clear();
			dataSchemaTableDictionary.Clear();
			// The dictionary is already empty, so this only resets the first-table fields; with no
			// first table it receives null, matches no branch and returns false.
			RemoveComponent(firstComponent);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Contains(object dataSchema)
		{
			// True for an alias as well as a primary key, since AliasDictionary overrides
			// ContainsKey.
			return dataSchemaTableDictionary.ContainsKey(dataSchema);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Remove(object dataSchema)
		{
			bool removed = false;
			SelectTableData tableData = dataSchemaTableDictionary[dataSchema];

			if (tableData != null)
			{
				// The entry's component may be the first table or a join; RemoveComponent picks
				// its branch from the component's type.
				removed = RemoveComponent(tableData.Component);
			}

			return removed;
		}

		public MySqlSelectCrossJoin CrossJoin(object dataSchema)
		{
			return CreateCrossJoin(dataSchema) as MySqlSelectCrossJoin;
		}

		public MySqlSelectInnerJoin InnerJoin(object dataSchema)
		{
			return CreateInnerJoin(dataSchema) as MySqlSelectInnerJoin;
		}

		public MySqlSelectOuterJoin LeftOuterJoin(object dataSchema)
		{
			return CreateLeftOuterJoin(dataSchema) as MySqlSelectOuterJoin;
		}

		public MySqlSelectOuterJoin RightOuterJoin(object dataSchema)
		{
			return CreateRightOuterJoin(dataSchema) as MySqlSelectOuterJoin;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MySqlSelectOuterJoin FullOuterJoin(object dataSchema)
		{
			return CreateFullOuterJoin(dataSchema) as MySqlSelectOuterJoin;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override System.Collections.IEnumerator GetEnumerator()
		{
			// Yields TableComponents, not registered components: a join contributes the table it
			// wraps.
			return new TableEnumerator(dataSchemaTableDictionary);
		}
		#endregion

		#region 재정의
		#region RelationTableCollection
		protected override DataFactory GetDataFactory()
		{
			return MySqlDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// The first table comes first, followed by every non-null join key.
			List<ISqlComponent> comps = new List<ISqlComponent>();

			if (firstComponent != null)
			{
				comps.Add(firstComponent);
			}

			if (componentData != null)
			{
				foreach (ISqlComponent comp in componentData.Keys)
				{
					if (comp != null)
					{
						comps.Add(comp);
					}
				}
			}

			return new SqlComponentCollection(comps.ToArray());
		}

		protected override TableComponent GetTableComponent(object dataSchema)
		{
			SelectTableData tableData = null;
			TableComponent tableComp = null;

			// ContainsKey accepts aliases as well as keys; a missing schema yields null rather
			// than an exception.
			if (dataSchemaTableDictionary.ContainsKey(dataSchema))
			{
				tableData = dataSchemaTableDictionary[dataSchema];

				if (tableData != null)
				{
					tableComp = tableData.TableComponent;
				}
			}

			return tableComp;
		}

		protected override object GetFirstDataSchema()
		{
			return firstDataSchema;
		}

		protected override void SetFirstDataSchema(object dataSchema)
		{
			// Reference comparison, so assigning the same schema object again does nothing;
			// otherwise everything is cleared before the factory receives the new schema and this
			// collection.
			if (firstDataSchema != dataSchema)
			{
				Clear();
				firstDataSchema = dataSchema;

				if (dataSchema != null)
				{
					GetDataFactory().CreateTableForm(dataSchema, this);
				}

				Changed = true;
			}
		}

		protected override void AddComponent(ISqlComponent component)
		{
			if (component is MySqlSelectTable)
			{
				// Re-adding the current first table is a no-op; any other table replaces it as the
				// first table.
				if (firstComponent != component)
				{
					MySqlSelectTable table = component as MySqlSelectTable;
					
					SelectTableData tableData = new SelectTableData();
					tableData.TableComponent = table;
					tableData.Component = table;

					firstComponent = component;
					firstComponent.Site = CreateSqlSite(firstComponent);

					if (firstCommandData == null)
					{
						firstCommandData = new CommandData();
					}

					// ContainsKey also matches aliases, so an existing entry is overwritten in
					// place and UpdateRelatedTablesStatus is not called.
					if (dataSchemaTableDictionary.ContainsKey(table.DataSchema))
					{
						dataSchemaTableDictionary[table.DataSchema] = tableData;
					}
					else
					{
						// The previous first table's entry is dropped before the new one is added,
						// so the old first schema no longer resolves.
						if (firstDataSchema != null && dataSchemaTableDictionary.ContainsKey(firstDataSchema))
						{
							dataSchemaTableDictionary.Remove(firstDataSchema);
						}

						dataSchemaTableDictionary.Add(table.DataSchema, tableData);

						// Related-table status is refreshed only when this collection has a site,
						// whose mapper supplies the provider name and connection string.
						if (this.GetSqlSite() != null)
						{
							ISqlMapper mapper = this.GetSqlSite().Mapper;
							GetDataFactory().TableFactory.UpdateRelatedTablesStatus(table.DataSchema, mapper.ProviderName, mapper.ConnectionString);
						}
					}

					firstDataSchema = table.DataSchema;
					Changed = true;
				}
			}
			else if (component is MySqlSelectCrossJoin || component is MySqlSelectInnerJoin || component is MySqlSelectOuterJoin)
			{
				// A join that is already registered is ignored without error.
				if (!componentData.ContainsKey(component))
				{
					IJoin join = component as IJoin;
					
					SelectTableData tableData = new SelectTableData();
					tableData.TableComponent = join.TableComponent as MySqlSelectTable;
					tableData.Component = join;

					// A join whose data schema is already a key or alias, the first table's
					// included, is refused through ExceptionHelper.ThrowComponentExists.
					if (dataSchemaTableDictionary.ContainsKey(join.TableComponent.DataSchema))
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					else
					{
						dataSchemaTableDictionary.Add(join.TableComponent.DataSchema, tableData);
					}

					// Each join gets its own empty CommandData, later filled through RegisterSql
					// and RegisterParameter.
					componentData.Add(component, new CommandData());
					component.Site = CreateSqlSite(component);
					Changed = true;
				}
			}
			else
			{
				// Anything other than a first table or one of the three join types is refused.
				ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] {
					typeof(MySqlSelectTable), typeof(MySqlSelectCrossJoin),
					typeof(MySqlSelectInnerJoin), typeof(MySqlSelectOuterJoin) });
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return component != null && (firstComponent == component || componentData.ContainsKey(component));
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;

			if (component is MySqlSelectTable)
			{
				if (firstComponent == component)
				{
					firstComponent = null;
					// The entry is removed under firstDataSchema, not under the table's own
					// DataSchema property.
					dataSchemaTableDictionary.Remove(firstDataSchema);
					firstDataSchema = null;
					result = true;
				}
			}
			else if (component is IJoin)
			{
				if (componentData.ContainsKey(component))
				{
					result = componentData.Remove(component);

					if (result)
					{
						IJoin join = component as IJoin;
						// The entry is removed under the join's current DataSchema, which
						// BroadcastComponentChanged re-keys when that property changes.
						dataSchemaTableDictionary.Remove(join.TableComponent.DataSchema);
					}
				}
			}

			if (result)
			{
				// The site is detached and Changed set only when something was actually removed.
				if (component.Site != null)
				{
					component.Site = null;
				}
				
				Changed = true;
			}

			return result;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// Returns false for components not held here, telling the caller the text was not
			// stored.
			bool registed = false;

			if (firstComponent == component)
			{
				registed = true;
				firstCommandData.SqlText = sql;
			}
			else
			{
				registed = componentData.ContainsKey(component);

				if (registed)
				{
					componentData[component].SqlText = sql;
				}
			}

			return registed;
		}

		protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
		{
			bool registed = false;

			if (firstComponent == component)
			{
				// Parameters are replaced, not appended, so rebuilding a component does not
				// duplicate them.
				firstCommandData.Parameters.Clear();
				firstCommandData.Parameters.AddRange(parameters);
				registed = true;
			}
			else
			{
				registed = componentData.ContainsKey(component);

				if (registed)
				{
					componentData[component].Parameters.Clear();
					componentData[component].Parameters.AddRange(parameters);
				}
			}

			return registed;
		}

		protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
		{
			if (component is MySqlSelectCrossJoin || component is MySqlSelectInnerJoin || component is MySqlSelectOuterJoin)
			{
				if (arg != null && componentData.ContainsKey(component))
				{
					// A join's DataSchema change moves its existing SelectTableData from the old
					// key to the new one and refreshes its TableComponent. Example: switching from
					// schema A to B removes key A and adds key B for the same entry object; with a
					// null new value the entry is only removed.
					if (arg.PropertyName.Equals("DataSchema"))
					{
						SelectTableData tableData = null;

						if (dataSchemaTableDictionary.ContainsKey(arg.OldValue))
						{
							tableData = dataSchemaTableDictionary[arg.OldValue];
							// The join keeps its site and stays in componentData, so it still
							// registers SQL here.
							dataSchemaTableDictionary.Remove(arg.OldValue);
						}

						Changed = true;

						if (arg.NewValue != null)
						{
							if (tableData == null)
							{
								tableData = new SelectTableData();
								tableData.Component = component;
							}

							tableData.TableComponent = (component as IJoin).TableComponent as MySqlSelectTable;
							dataSchemaTableDictionary.Add(arg.NewValue, tableData);
						}
					}
					else
					{
						// Any other change to a join is reported with null arguments.
						base.BroadcastComponentChanged(component, null);
					}

					return;
				}
			}

			// Non-join components, unregistered joins and null arguments reach the base unchanged.
			base.BroadcastComponentChanged(component, arg);
		}

		protected override bool ComponentSqlBuilder()
		{
			bool builded = true;

			// Without changes the earlier registration with the container is left as it is, and
			// true is returned.
			if (Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				if (FirstDataSchema == null || firstComponent == null)
				{
					// Both a first schema and a first table are required before anything is built.
					ExceptionHelper.ThrowArgumentNull("FirstDataSchema");
				}
				tableSqlList.Clear();
				tableParameters.Clear();

				// All builders run before any concatenation; the pieces are then read back from
				// firstCommandData and componentData.
				builded = firstComponent.SqlBuilder();

				if (builded)
				{
					foreach (ISqlComponent comp in componentData.Keys)
					{
						builded = comp.SqlBuilder();

						if (!builded)
						{
							// The first failing join stops the build; nothing is registered with
							// the container, and Changed stays set.
							break;
						}
					}
				}

				if (builded)
				{
					// The first table's SQL comes first, then each join's non-empty SQL in
					// componentData order; parameters follow the same order. Example: a first
					// table with two parameters and one join with one parameter yields three, the
					// table's two first.
					tableSqlList.Add(firstCommandData.SqlText);
					tableParameters.AddRange(firstCommandData.Parameters);

					foreach (KeyValuePair<ISqlComponent, CommandData> pair in componentData)
					{
						if (!string.IsNullOrEmpty(pair.Value.SqlText))
						{
							tableSqlList.Add(pair.Value.SqlText);
						}

						if (pair.Value.Parameters != null)
						{
							tableParameters.AddRange(pair.Value.Parameters);
						}
					}

					// Without a container the text is built but registered nowhere.
					if (container != null)
					{
						container.RegisterSql(this, tableSqlList.ToString());
						container.RegisterParameter(this, tableParameters.ToArray());
					}
				}

				Changed = !builded;
			}
			else
			{
				builded = true;
			}

			return builded;
		}
		#endregion

		protected override CrossJoin CreateCrossJoin(object dataSchema)
		{
			return new MySqlSelectCrossJoin(dataSchema, this, this);
		}

		protected override InnerJoin CreateInnerJoin(object dataSchema)
		{
			return new MySqlSelectInnerJoin(dataSchema, this, this);
		}

		protected override OuterJoin CreateLeftOuterJoin(object dataSchema)
		{
			return CreateOuterJoin(OuterJoinType.Left, dataSchema);
		}

		protected override OuterJoin CreateRightOuterJoin(object dataSchema)
		{
			return CreateOuterJoin(OuterJoinType.Right, dataSchema);
		}

		protected override OuterJoin CreateFullOuterJoin(object dataSchema)
		{
			return CreateOuterJoin(OuterJoinType.Full, dataSchema);
		}

		/// <summary>
		/// Shared by the left, right and full outer join factories, which differ only in the
		/// OuterJoinType passed; a subclass can override it to return its own outer join.
		/// </summary>
		protected virtual MySqlSelectOuterJoin CreateOuterJoin(OuterJoinType joinType, object dataSchema)
		{
			return new MySqlSelectOuterJoin(joinType, dataSchema, this, this);
		}
		#endregion
		#endregion

		#region 초기화
		protected virtual void InitInstance()
		{
			dataSchemaTableDictionary = new AliasDictionary<object, SelectTableData>();
			componentData = new Dictionary<ISqlComponent, CommandData>();
			tableSqlList = new SqlTextBuilder();
			tableParameters = new ParameterCollection();
		}
		#endregion

		#region 별칭
		/// <summary>
		/// Returns the first non-empty Name found in dictionary enumeration order, whether the
		/// entry is the first table or a join's table, and an empty string when none has a name.
		/// </summary>
		internal string GetFirstTableName()
		{
			string tableName = string.Empty;
			IJoin join = null;

			foreach (KeyValuePair<object, SelectTableData> pair in dataSchemaTableDictionary)
			{
				if (pair.Value.Component is MySqlSelectTable)
				{
					tableName = ((TableComponent)pair.Value.Component).Name;

					if (!string.IsNullOrEmpty(tableName))
					{
						break;
					}
				}
				else if (pair.Value.Component is IJoin)
				{
					join = pair.Value.Component as IJoin;

					if (join.TableComponent is MySqlSelectTable)
					{
						tableName = ((TableComponent)join.TableComponent).Name;

						if (!string.IsNullOrEmpty(tableName))
						{
							break;
						}
					}
				}
			}

			return tableName;
		}

		/// <summary>
		/// The alias must point at a schema already present as a primary key; see AddAlias.
		/// </summary>
		internal void AddDataSchemaAlias(object dataSchema, object newKey)
		{
			dataSchemaTableDictionary.AddAlias(dataSchema, newKey);
		}

		internal void ClearDataSchemaAliases()
		{
			dataSchemaTableDictionary.ClearAliases();
		}

		internal bool ContainsDataSchemaAlias(object alias)
		{
			return dataSchemaTableDictionary.ContainsAlias(alias);
		}

		internal bool RemoveDataSchemaAlias(object alias)
		{
			return dataSchemaTableDictionary.RemoveAlias(alias);
		}
		#endregion

		#region 중첩 클래스
		/// <summary>
		/// Pairs a registered component with the table it contributes: for the first table both
		/// properties hold the same object, for a join Component is the join and TableComponent its
		/// table.
		/// </summary>
		internal class SelectTableData
		{
			public TableComponent TableComponent { get; set; }

			public ISqlComponent Component { get; set; }

			public SelectTableData()
			{
			}
		}

		/// <summary>
		/// Yields each entry's TableComponent; Dispose only drops the dictionary reference.
		/// </summary>
		private sealed class TableEnumerator : IEnumerator<TableComponent>, IDisposable, System.Collections.IEnumerator
		{
			private IDictionary<object, SelectTableData> dictionary;
			private IEnumerator<KeyValuePair<object, SelectTableData>> enumerator;

			public TableEnumerator(IDictionary<object, SelectTableData> dictionary)
			{
				this.dictionary = dictionary;
				enumerator = dictionary.GetEnumerator();
			}

			private TableComponent GetCurrent()
			{
				return enumerator.Current.Value.TableComponent;
			}

			TableComponent IEnumerator<TableComponent>.Current
			{
				get
				{
					return GetCurrent();
				}
			}

			void IDisposable.Dispose()
			{
				dictionary = null;
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return GetCurrent();
				}
			}

			bool System.Collections.IEnumerator.MoveNext()
			{
				return enumerator.MoveNext();
			}

			void System.Collections.IEnumerator.Reset()
			{
				enumerator.Reset();
			}
		}

		/// <summary>
		/// Lets extra keys stand for an existing primary key; aliases maps each alias to its
		/// primary key and is pruned whenever that primary entry is removed or the dictionary is
		/// reset.
		/// </summary>
		internal sealed class AliasDictionary<TKey, TValue> : NotifyDictionary<TKey, TValue>
		{
			private Dictionary<object, TKey> aliases;

			public AliasDictionary()
			{
				Init();
			}

			public override bool ContainsKey(TKey key)
			{
				bool contains = base.ContainsKey(key);

				if (!contains)
				{
					contains = aliases.ContainsKey(key);
				}

				return contains;
			}

			/// <summary>
			/// Returns the position in base.Keys of the key itself or of the primary key it
			/// aliases, and -1 when neither matches.
			/// </summary>
			public override int IndexOf(TKey key)
			{
				int index = -1;
				int i = 0;
				TKey primaryKey = default(TKey);
				bool aliased = aliases.TryGetValue(key, out primaryKey);

				foreach (TKey item in base.Keys)
				{
					if (item.Equals(key) || aliased && item.Equals(primaryKey))
					{
						index = i;
					}

					i++;
				}

				return index;
			}

			/// <summary>
			/// Same matching as IndexOf, but returns the pair, with null meaning no match.
			/// </summary>
			public KeyValuePair<TKey, TValue>? FindPair(TKey key)
			{
				TKey primaryKey = default(TKey);
				bool aliased = aliases.TryGetValue(key, out primaryKey);

				foreach (KeyValuePair<TKey, TValue> pair in this)
				{
					if (pair.Key.Equals(key) || aliased && pair.Key.Equals(primaryKey))
					{
						return pair;
					}
				}

				return null;
			}

			/// <summary>
			/// Only a real primary key may be aliased, so aliases never chain; reusing an alias
			/// already present throws ArgumentException from Dictionary.Add.
			/// </summary>
			public void AddAlias(TKey key, object newKey)
			{
				if (newKey == null)
				{
					throw new ArgumentNullException("newKey");
				}

				if (base.ContainsKey(key))
				{
					aliases.Add(newKey, key);
					return;
				}

				throw new ArgumentException("Invalid primary key");
			}

			public void ClearAliases()
			{
				aliases.Clear();
			}

			public bool ContainsAlias(object alias)
			{
				return aliases.ContainsKey(alias);
			}

			public bool RemoveAlias(object alias)
			{
				return aliases.Remove(alias);
			}

			/// <summary>
			/// The key is tried as a primary key first and only then as an alias.
			/// </summary>
			public override bool TryGetValue(TKey key, out TValue value)
			{
				TKey primaryKey = key;

				if (!base.ContainsKey(primaryKey))
				{
					aliases.TryGetValue(key, out primaryKey);
				}

				return base.TryGetValue(primaryKey, out value);
			}

			protected override TValue GetValue(TKey key)
			{
				TValue value = default(TValue);

				// Primary keys win over aliases; a key that is neither throws
				// KeyNotFoundException.
				if (base.ContainsKey(key))
				{
					value = base.GetValue(key);
				}
				else if (aliases.ContainsKey(key))
				{
					TKey primaryKey = default(TKey);

					if (aliases.TryGetValue(key, out primaryKey))
					{
						value = base.GetValue(primaryKey);
					}
					else
					{
						throw new KeyNotFoundException(key.ToString());
					}
				}
				else
				{
					throw new KeyNotFoundException(key.ToString());
				}

				return value;
			}

			/// <summary>
			/// Only replaces existing entries, writing through an alias to its primary key; a key
			/// that is neither throws KeyNotFoundException instead of being added.
			/// </summary>
			protected override void SetValue(TKey key, TValue value)
			{
				if (base.ContainsKey(key))
				{
					base.SetValue(key, value);
					return;
				}

				if (aliases.ContainsKey(key))
				{
					TKey primaryKey = default(TKey);

					if (aliases.TryGetValue(key, out primaryKey))
					{
						base.SetValue(primaryKey, value);
						return;
					}

					throw new KeyNotFoundException(key.ToString());
				}

				throw new KeyNotFoundException(key.ToString());
			}

			private void Init()
			{
				aliases = new Dictionary<object, TKey>();
				// Subscribes to its own notifications so alias cleanup follows every change to the
				// entries.
				base.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
			}

			private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					aliases.Clear();
					return;
				}

				if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					// Matching aliases are collected first and removed after the scan, since
					// removing from aliases while enumerating it would throw. Example: with
					// aliases x to A, y to A and z to B, removing A leaves only z to B.
					List<object> aliasKeys = new List<object>();

					foreach (KeyValuePair<TKey, TValue> removed in e.OldItems)
					{
						foreach (KeyValuePair<object, TKey> alias in aliases)
						{
							if (alias.Value.Equals(removed.Key))
							{
								aliasKeys.Add(alias.Key);
							}
						}

						foreach (object aliasKey in aliasKeys)
						{
							aliases.Remove(aliasKey);
						}

						aliasKeys.Clear();
					}
				}
			}
		}
		#endregion
	}
}
