/*
 * Keeps the FROM list of a SQL Server Compact SELECT as one first table plus joins, indexed by
 * data schema in dataSchemaLookup. Components enter through AddComponent, which gives each one a
 * site. Each join also gets its own CommandData slot in sqlCommandSet, while the first table's
 * output goes into selectCommand. ComponentSqlBuilder asks each component to build its SQL, which
 * comes back through RegisterSql and RegisterParameter into those slots. It then joins the first
 * table's text and each join's text with all their parameters and hands the result to the
 * container. Every change sets Changed, and a build runs only while Changed is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Relations;

namespace Telremex.Data.SqlServerCe.Tables
{
	/// <summary>
	/// The FROM list of a SQL Server Compact SELECT: the first table and the joins that follow it,
	/// each looked up by its data schema.
	/// </summary>
	public class SqlCeSelectTableCollection : RelationTableCollection
	{
		// Filled here rather than in the constructor body: the base constructor already places
		// this collection in its statement, which reads the components.
		private object firstDataSchema;
		/// <summary>
		/// The table that opens the FROM list; it has no entry in sqlCommandSet, so the register
		/// and remove methods tell it apart from a join by comparing it with this field.
		/// </summary>
		private ISqlComponent firstComponent;
		/// <summary>
		/// Receives the first table's SQL text and parameters through RegisterSql and
		/// RegisterParameter; ComponentSqlBuilder puts them before those of any join.
		/// </summary>
		private CommandData selectCommand = new CommandData();
		/// <summary>
		/// Maps each listed data schema, the first table's included, to its table and to the
		/// component that brought it in; its change notifications are what the CollectionChanged
		/// event forwards.
		/// </summary>
		private NotifyDictionary<object, SqlCeSelectTableItem> dataSchemaLookup = new NotifyDictionary<object, SqlCeSelectTableItem>();
		/// <summary>
		/// One CommandData per join, holding the text and parameters that join last registered; its
		/// keys are also the set of joins this collection owns.
		/// </summary>
		private Dictionary<ISqlComponent, CommandData> sqlCommandSet = new Dictionary<ISqlComponent, CommandData>();
		/// <summary>
		/// Scratch buffers for the combined text and parameters, cleared and refilled on each build
		/// in ComponentSqlBuilder.
		/// </summary>
		private SqlTextBuilder sqlText = new SqlTextBuilder();
		private ParameterCollection parameters = new ParameterCollection();

		/// <summary>
		/// Raised when a table enters or leaves the collection; removed entries come as
		/// KeyValuePair&lt;object, SqlCeSelectTableItem&gt; in OldItems.
		/// </summary>
		internal event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { dataSchemaLookup.CollectionChanged += value; }
			remove { dataSchemaLookup.CollectionChanged -= value; }
		}

		/// <summary>
		/// Gets the table of the specified data schema, or null.
		/// </summary>
		public new SqlCeSelectTable this[object dataSchema]
		{
			// A null or unknown schema gives null through GetTableComponent, and the cast also
			// gives null for a table that is not a SqlCeSelectTable.
			get { return GetTableComponent(dataSchema) as SqlCeSelectTable; }
		}

		public SqlCeSelectTableCollection(ISqlContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// Removes the first table and every join.
		/// </summary>
		public void Clear()
		{
			// Works on a copy of the entries and clears the site of each SqlJoin; for the first
			// table's entry, SqlJoin is the table itself.
			List<SqlCeSelectTableItem> tables = new List<SqlCeSelectTableItem>(dataSchemaLookup.Values);
			for (int i = 0; i < tables.Count; i++)
			{
				tables[i].SqlJoin.Site = null;
			}
			// The joins are dropped from both maps directly rather than through RemoveComponent;
			// only the first table goes through RemoveComponent, which returns false and changes
			// nothing when there is no first table.
			sqlCommandSet.Clear();
			dataSchemaLookup.Clear();
			RemoveComponent(firstComponent);
		}

		public bool Contains(object dataSchema)
		{
			return dataSchemaLookup.ContainsKey(dataSchema);
		}

		public bool Remove(object dataSchema)
		{
			SqlCeSelectTableItem item;
			// Removal goes through the entry's SqlJoin, so the first table's schema removes the
			// first table and a join's schema removes that join; an unlisted schema gives false.
			if (dataSchemaLookup.TryGetValue(dataSchema, out item) && item != null)
			{
				return RemoveComponent(item.SqlJoin);
			}
			return false;
		}

		/// <summary>
		/// Each of these join methods hides the base one and casts the factory result to the SQL
		/// Server Compact type, so they give null if an override of a factory returns another type.
		/// </summary>
		public new SqlCeCrossJoin CrossJoin(object dataSchema)
		{
			return CreateCrossJoin(dataSchema) as SqlCeCrossJoin;
		}

		public new SqlCeInnerJoin InnerJoin(object dataSchema)
		{
			return CreateInnerJoin(dataSchema) as SqlCeInnerJoin;
		}

		public new SqlCeOuterJoin LeftOuterJoin(object dataSchema)
		{
			return CreateLeftOuterJoin(dataSchema) as SqlCeOuterJoin;
		}

		public new SqlCeOuterJoin RightOuterJoin(object dataSchema)
		{
			return CreateRightOuterJoin(dataSchema) as SqlCeOuterJoin;
		}

		public new SqlCeOuterJoin FullOuterJoin(object dataSchema)
		{
			return CreateFullOuterJoin(dataSchema) as SqlCeOuterJoin;
		}

		/// <summary>
		/// Enumerates the tables (not the joins).
		/// </summary>
		public override IEnumerator GetEnumerator()
		{
			// The enumerator runs over a new list, so later changes to the collection do not
			// affect an enumeration in progress.
			List<SqlCeSelectTable> tables = new List<SqlCeSelectTable>();
			foreach (SqlCeSelectTableItem item in dataSchemaLookup.Values)
			{
				tables.Add(item.Table);
			}
			return tables.GetEnumerator();
		}

		/// <summary>
		/// The left, right and full factories below all come here and pass only the join type, so
		/// overriding this one method changes all three.
		/// </summary>
		protected virtual SqlCeOuterJoin CreateOuterJoin(OuterJoinType joinType, object dataSchema)
		{
			return new SqlCeOuterJoin(joinType, dataSchema, this);
		}

		protected override void AddComponent(ISqlComponent component)
		{
			if (component is SqlCeSelectTable)
			{
				// Adding the current first table again does nothing; a different table replaces it
				// as first table and gets a site and an entry.
				if (firstComponent != component)
				{
					SqlCeSelectTable table = component as SqlCeSelectTable;
					SqlCeSelectTableItem item = new SqlCeSelectTableItem();
					item.Table = table;
					item.SqlJoin = table;
					firstComponent = component;
					firstComponent.Site = CreateSqlSite(firstComponent);
					// If the new table's schema is already listed, that entry is overwritten with
					// the table's; otherwise the previous first schema's entry is dropped before
					// the new one is added.
					if (dataSchemaLookup.ContainsKey(table.DataSchema))
					{
						dataSchemaLookup[table.DataSchema] = item;
					}
					else
					{
						// Only one first table is kept: the entry of the old one is dropped.
						if (firstDataSchema != null && dataSchemaLookup.ContainsKey(firstDataSchema))
						{
							dataSchemaLookup.Remove(firstDataSchema);
						}
						dataSchemaLookup.Add(table.DataSchema, item);
					}
					// Recorded only after the lookup update, because the removal branch above
					// needs the previous first schema.
					firstDataSchema = table.DataSchema;
					Changed = true;
				}
			}
			else if (component is SqlCeCrossJoin || component is SqlCeInnerJoin || component is SqlCeOuterJoin)
			{
				// A join already in sqlCommandSet is ignored, so adding it twice neither throws
				// nor resets its CommandData.
				if (!sqlCommandSet.ContainsKey(component))
				{
					IJoin join = component as IJoin;
					SqlCeSelectTableItem item = new SqlCeSelectTableItem();
					// Table is null when the join's table is not a SqlCeSelectTable, and
					// GetTableComponent then gives null for that schema.
					item.Table = join.TableComponent as SqlCeSelectTable;
					item.SqlJoin = component;
					// A data schema can stand only once in the FROM list.
					if (dataSchemaLookup.ContainsKey(join.TableComponent.DataSchema))
					{
						// Thrown before any state changes, so a refused join gets no site and no
						// CommandData.
						throw GetDataFactory().CreateSqlObjectException("The data schema is already in the table list.", null);
					}
					dataSchemaLookup.Add(join.TableComponent.DataSchema, item);
					// The new CommandData starts empty and is filled when the join's builder calls
					// RegisterSql and RegisterParameter.
					sqlCommandSet.Add(component, new CommandData());
					component.Site = CreateSqlSite(component);
					Changed = true;
				}
			}
			else
			{
				// Any component other than the four listed types is refused here.
				ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeSelectTable), typeof(SqlCeCrossJoin), typeof(SqlCeInnerJoin), typeof(SqlCeOuterJoin));
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			// A component counts only as the first table or as a registered join; its schema being
			// in the lookup is not enough.
			return component != null && (firstComponent == component || sqlCommandSet.ContainsKey(component));
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool result = false;
			// The first table is matched by identity, so another table with the same schema is not
			// removed.
			if (component is SqlCeSelectTable && firstComponent == component)
			{
				firstComponent = null;
				dataSchemaLookup.Remove(firstDataSchema);
				firstDataSchema = null;
				result = true;
			}
			else if (component is IJoin && sqlCommandSet.ContainsKey(component))
			{
				result = sqlCommandSet.Remove(component);
				if (result)
				{
					// The entry is found through the join's current table schema, which
					// BroadcastComponentChanged moves when the join's schema changes.
					dataSchemaLookup.Remove(((IJoin)component).TableComponent.DataSchema);
				}
			}
			if (result)
			{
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
			bool result = false;
			// Text from a component that is neither the first table nor a registered join is not
			// stored, and false is returned.
			if (firstComponent == component)
			{
				selectCommand.SqlText = sql;
				result = true;
			}
			else if (sqlCommandSet.ContainsKey(component))
			{
				sqlCommandSet[component].SqlText = sql;
				result = true;
			}
			return result;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool result = false;
			if (firstComponent == component)
			{
				// Parameters are replaced, not appended, so a component that builds again leaves
				// no duplicates.
				selectCommand.Parameters.Clear();
				selectCommand.Parameters.AddRange(parameters);
				result = true;
			}
			else if (sqlCommandSet.ContainsKey(component))
			{
				sqlCommandSet[component].Parameters.Clear();
				sqlCommandSet[component].Parameters.AddRange(parameters);
				result = true;
			}
			return result;
		}

		protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
		{
			// Only registered joins are handled here, and any change to one of their properties
			// marks the list for a rebuild; other components and a null argument go to the base
			// class.
			if (component is IJoin && arg != null && sqlCommandSet.ContainsKey(component))
			{
				// A join that changes its table moves its entry from the old schema to the new one.
				if (arg.PropertyName == "DataSchema")
				{
					SqlCeSelectTableItem item = null;
					// Example: a join moving from schema B to C takes B's entry, points its Table
					// at the join's current table and stores it under C. A new item is made when B
					// had no entry, and a null new value leaves the join with no entry.
					if (arg.OldValue != null && dataSchemaLookup.TryGetValue(arg.OldValue, out item))
					{
						dataSchemaLookup.Remove(arg.OldValue);
					}
					if (arg.NewValue != null)
					{
						if (item == null)
						{
							item = new SqlCeSelectTableItem();
							item.SqlJoin = component;
						}
						item.Table = ((IJoin)component).TableComponent as SqlCeSelectTable;
						dataSchemaLookup.Add(arg.NewValue, item);
					}
				}
				Changed = true;
				return;
			}
			base.BroadcastComponentChanged(component, arg);
		}

		/// <summary>
		/// Joins the first table's text and the joins' text, in the order they were added.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool result = true;
			// While Changed is false nothing is rebuilt, and true is returned.
			if (Changed)
			{
				ISqlContainer container = GetSqlContainer();
				// A build needs a first table, which adding a SqlCeSelectTable or
				// SetFirstDataSchema supplies.
				if (firstDataSchema == null || firstComponent == null)
				{
					throw new NullReferenceException("The SELECT has no first table.");
				}
				sqlText.Clear();
				parameters.Clear();
				// Every component builds before any text is gathered, each one reporting into
				// selectCommand or its join's CommandData; the first failure stops the loop and
				// skips gathering.
				result = firstComponent.SqlBuilder();
				if (result)
				{
					foreach (ISqlComponent join in sqlCommandSet.Keys)
					{
						result = join.SqlBuilder();
						if (!result)
						{
							break;
						}
					}
				}
				if (result)
				{
					sqlText.Add(selectCommand.SqlText);
					parameters.AddRange(selectCommand.Parameters);
					foreach (KeyValuePair<ISqlComponent, CommandData> join in sqlCommandSet)
					{
						// A join with empty text adds nothing to the SQL, but its parameters are
						// still added.
						if (!string.IsNullOrEmpty(join.Value.SqlText))
						{
							sqlText.Add(join.Value.SqlText);
						}
						parameters.AddRange(join.Value.Parameters);
					}
					// Without a container the text is built but not handed on.
					if (container != null)
					{
						container.RegisterSql(this, sqlText.ToString());
						container.RegisterParameter(this, parameters.ToArray());
					}
				}
				// A failed build leaves Changed set, so the next call tries again; a successful
				// one clears it.
				Changed = !result;
			}
			return result;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// The first table comes before the joins taken from sqlCommandSet.
			List<ISqlComponent> components = new List<ISqlComponent>();
			if (firstComponent != null)
			{
				components.Add(firstComponent);
			}
			components.AddRange(sqlCommandSet.Keys);
			return new SqlComponentCollection(components.ToArray());
		}

		protected override TableComponent GetTableComponent(object dataSchema)
		{
			SqlCeSelectTableItem item;
			// A null schema gives null without a lookup.
			if (dataSchema != null && dataSchemaLookup.TryGetValue(dataSchema, out item) && item != null)
			{
				return item.Table;
			}
			return null;
		}

		protected override object GetFirstDataSchema()
		{
			return firstDataSchema;
		}

		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		/// <summary>
		/// A new first data schema empties the collection before its table is created.
		/// </summary>
		protected override void SetFirstDataSchema(object dataSchema)
		{
			// Setting the same schema again does nothing. Otherwise every table and join is
			// removed and the new schema is stored before the factory call, so it is in place
			// while the factory works with this collection. A null schema leaves the list empty.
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

		protected override CrossJoin CreateCrossJoin(object dataSchema)
		{
			return new SqlCeCrossJoin(dataSchema, this);
		}

		protected override InnerJoin CreateInnerJoin(object dataSchema)
		{
			return new SqlCeInnerJoin(dataSchema, this);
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
		/// A table of the collection and the component that brings it in (the table itself for the
		/// first table, else its join).
		/// </summary>
		protected internal class SqlCeSelectTableItem
		{
			public SqlCeSelectTable Table { get; set; }

			public ISqlComponent SqlJoin { get; set; }
		}
	}
}
