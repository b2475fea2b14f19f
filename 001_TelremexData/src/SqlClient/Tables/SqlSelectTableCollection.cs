using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Functions.User;
using Telremex.Data.SqlClient.Relations;

namespace Telremex.Data.SqlClient.Tables
{
	/// <summary>
	/// Represents a collection of database table <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTable">SqlSelectTable</see>.
	/// </summary>
	///
	public class SqlSelectTableCollection : RelationTableCollection
	{
		private object firstDataSchema;

		private ISqlComponent firstTableComponent;

		private CommandData firstQuery;

		internal SqlSelectTableCollection.TableDataCollection<object, SqlSelectTableCollection.TableDataSet> dataSchemaCollection;

		private Dictionary<ISqlComponent, CommandData> relationQueries;

		private SqlTextBuilder sqlStatements;

		private ParameterCollection sqlParameters;

		/// <summary>
		/// Occurs when the collection changes.
		/// </summary>
		///
		internal event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				this.dataSchemaCollection.CollectionChanged += value;
			}
			remove
			{
				this.dataSchemaCollection.CollectionChanged -= value;
			}
		}

		/// <summary>
		/// Gets a <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTable">SqlSelectTable</see> with the specified data schema object.
		/// </summary>
		/// <returns>
		/// The <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTable">SqlSelectTable</see> with the specified data schema object.
		/// </returns>
		/// <param name="dataSchema">The data schema object that identifies the <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTable">SqlSelectTable</see> to gets.</param>
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlSelectTable this[object dataSchema]
		{
			get
			{
				return this.GetTableComponent(dataSchema) as SqlSelectTable;
			}
		}

		/// <overloads>
		/// Initializes a new instance of the <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTableCollection">SqlSelectTableCollection</see> class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTableCollection">SqlSelectTableCollection</see> class by using the specified <see cref="Telremex.Data.SqlClient.ISqlContainer">ISqlContainer</see>.
		/// </summary>
		/// <param name="container">An <see cref="Telremex.Data.SqlClient.ISqlContainer">ISqlContainer</see> that owns the <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTableCollection">SqlSelectTableCollection</see>.</param>
		///
		public SqlSelectTableCollection(ISqlContainer container) : base(container)
		{
			this.InitInstance();
		}

		/// <summary>
		/// Removes all tables and relations from the collection.
		/// </summary>
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Clear()
		{
			// The values are copied to a list first because detaching sites may raise change
			// notifications while the map is read.
			List<SqlSelectTableCollection.TableDataSet> list = new List<SqlSelectTableCollection.TableDataSet>(this.dataSchemaCollection.Values);
			for (int i = 0; i < list.Count; i++)
			{
				list[i].sqlComponent.Site = null;
			}
			this.relationQueries.Clear();
			this.dataSchemaCollection.Clear();
			// Removing the first component clears the first data schema as well.
			this.RemoveComponent(this.firstTableComponent);
		}

		/// <summary>
		/// Determines whether a collection contains the data schema object.
		/// </summary>
		/// <returns>
		/// True if the System.Collections.Generic.Dictionary contains an element <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTableCollection">SqlSelectTableCollection</see> with the specified key; otherwise, false.
		/// </returns>
		/// <param name="dataSchema">The data schema object to locate in the collection.</param>
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Contains(object dataSchema)
		{
			return this.dataSchemaCollection.ContainsKey(dataSchema);
		}

		/// <summary>
		/// Removes the data schema object with the specified key from a <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTableCollection">SqlSelectTableCollection</see> collection.
		/// </summary>
		/// <returns>
		/// True if the element is successfully removed; otherwise, false.
		/// </returns>
		/// <param name="dataSchema">The name data schema object of the element to remove.</param>
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Remove(object dataSchema)
		{
			bool removed = false;
			// Reading the indexer goes through the alias-aware GetValue, so an alias works here
			// too.
			SqlSelectTableCollection.TableDataSet dataSet = this.dataSchemaCollection.ContainsKey(dataSchema) ? this.dataSchemaCollection[dataSchema] : null;
			if (dataSet != null)
			{
				removed = this.RemoveComponent(dataSet.sqlComponent);
			}
			return removed;
		}

		/// <summary>
		/// Adds a <see cref="Telremex.Data.SqlClient.Relations.SqlCrossJoin">SqlCrossJoin</see> to the collection.
		/// </summary>
		/// <returns>
		/// The created <see cref="Telremex.Data.SqlClient.Relations.SqlCrossJoin">SqlCrossJoin</see>.
		/// </returns>
		/// <param name="dataSchema">The data schema object of the joined table.</param>
		///
		public SqlCrossJoin CrossJoin(object dataSchema)
		{
			return this.CreateCrossJoin(dataSchema) as SqlCrossJoin;
		}

		/// <summary>
		/// Adds a <see cref="Telremex.Data.SqlClient.Relations.SqlInnerJoin">SqlInnerJoin</see> to the collection.
		/// </summary>
		/// <returns>
		/// The created <see cref="Telremex.Data.SqlClient.Relations.SqlInnerJoin">SqlInnerJoin</see>.
		/// </returns>
		/// <param name="dataSchema">The data schema object of the joined table.</param>
		///
		public SqlInnerJoin InnerJoin(object dataSchema)
		{
			return this.CreateInnerJoin(dataSchema) as SqlInnerJoin;
		}

		/// <summary>
		/// Adds a <see cref="Telremex.Data.SqlClient.Relations.SqlOuterJoin">SqlOuterJoin</see> with outer join type <see cref="Telremex.Data.SqlClient.OuterJoinType.Left">Left</see> to the collection.
		/// </summary>
		/// <returns>
		/// The created <see cref="Telremex.Data.SqlClient.Relations.SqlOuterJoin">SqlOuterJoin</see>.
		/// </returns>
		/// <param name="dataSchema">The data schema object of the joined table.</param>
		///
		public SqlOuterJoin LeftOuterJoin(object dataSchema)
		{
			return this.CreateLeftOuterJoin(dataSchema) as SqlOuterJoin;
		}

		/// <summary>
		/// Adds a <see cref="Telremex.Data.SqlClient.Relations.SqlOuterJoin">SqlOuterJoin</see> with outer join type <see cref="Telremex.Data.SqlClient.OuterJoinType.Right">Right</see> to the collection.
		/// </summary>
		/// <returns>
		/// The created <see cref="Telremex.Data.SqlClient.Relations.SqlOuterJoin">SqlOuterJoin</see>.
		/// </returns>
		/// <param name="dataSchema">The data schema object of the joined table.</param>
		///
		public SqlOuterJoin RightOuterJoin(object dataSchema)
		{
			return this.CreateRightOuterJoin(dataSchema) as SqlOuterJoin;
		}

		/// <summary>
		/// Adds a <see cref="Telremex.Data.SqlClient.Relations.SqlOuterJoin">SqlOuterJoin</see> with outer join type <see cref="Telremex.Data.SqlClient.OuterJoinType.Full">Full</see> to the collection.
		/// </summary>
		/// <returns>
		/// The created <see cref="Telremex.Data.SqlClient.Relations.SqlOuterJoin">SqlOuterJoin</see>.
		/// </returns>
		/// <param name="dataSchema">The data schema object of the joined table.</param>
		///
		public SqlOuterJoin FullOuterJoin(object dataSchema)
		{
			return this.CreateFullOuterJoin(dataSchema) as SqlOuterJoin;
		}

		/// <summary>
		/// Returns an IEnumerator that iterates through a <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTableCollection">SqlSelectTableCollection</see> object.
		/// </summary>
		/// <returns>
		/// An IEnumerator that iterates through a <see cref="Telremex.Data.SqlClient.Tables.SqlSelectTableCollection">SqlSelectTableCollection</see> object.
		/// </returns>
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator()
		{
			return new SqlSelectTableCollection.TableEnumerator(this.dataSchemaCollection);
		}

		/// <summary>
		/// Returns the corresponding data factory.
		/// </summary>
		/// <returns>
		/// A <see cref="Telremex.Data.SqlClient.Common.SqlDataFactory">SqlDataFactory</see> object.
		/// </returns>
		///
		protected override DataFactory GetDataFactory()
		{
			return SqlDataFactory.Instance;
		}

		/// <summary>
		/// Returns an array of SQL components.
		/// </summary>
		/// <returns>
		/// An array of SQL components.
		/// </returns>
		///
		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// The first component is listed before the joins, matching the order in which SQL is
			// combined.
			List<ISqlComponent> components = new List<ISqlComponent>();
			if (this.firstTableComponent != null)
			{
				components.Add(this.firstTableComponent);
			}
			if (this.relationQueries != null)
			{
				foreach (ISqlComponent component in this.relationQueries.Keys)
				{
					if (component != null)
					{
						components.Add(component);
					}
				}
			}
			return new SqlComponentCollection(components.ToArray());
		}

		/// <summary>
		/// Accepts a data schema or an alias and returns null when neither is present.
		/// </summary>
		protected override TableComponent GetTableComponent(object dataSchema)
		{
			SqlSelectTableCollection.TableDataSet dataSet = null;
			TableComponent table = null;
			if (this.dataSchemaCollection.ContainsKey(dataSchema))
			{
				dataSet = this.dataSchemaCollection[dataSchema];
				if (dataSet != null)
				{
					table = dataSet.tableComponent;
				}
			}
			return table;
		}

		protected override object GetFirstDataSchema()
		{
			return this.firstDataSchema;
		}

		/// <summary>
		/// Changing the first data schema discards every table and join, then asks the factory to
		/// build a table form for the new schema, which registers itself back through AddComponent.
		/// Setting the same value again does nothing.
		/// </summary>
		protected override void SetFirstDataSchema(object dataSchema)
		{
			if (this.firstDataSchema != dataSchema)
			{
				this.Clear();
				this.firstDataSchema = dataSchema;
				if (dataSchema != null)
				{
					this.GetDataFactory().CreateTableForm(dataSchema, this);
				}
				this.Changed = true;
			}
		}

		/// <summary>
		/// Accepts only a select table, a table-valued function or a join. A table or function
		/// replaces the current first component; a join is added once. Any other type is reported
		/// as an invalid argument.
		/// </summary>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is SqlSelectTable)
			{
				// Re-adding the component that is already first does nothing, so its site and
				// entry are not rebuilt.
				if (this.firstTableComponent != component)
				{
					SqlSelectTable select = component as SqlSelectTable;
					SqlSelectTableCollection.TableDataSet dataSet = new SqlSelectTableCollection.TableDataSet();
					dataSet.tableComponent = select;
					dataSet.sqlComponent = select;
					// The new first component takes over the first query's slot; the previous
					// first component is not detached here.
					this.firstTableComponent = component;
					this.firstTableComponent.Site = this.CreateSqlSite(this.firstTableComponent);
					if (this.firstQuery == null)
					{
						this.firstQuery = new CommandData();
					}
					// An entry already under the new schema is overwritten. Otherwise the entry of
					// the previous first schema is dropped, so at most one first-table entry stays
					// in the map.
					if (this.dataSchemaCollection.ContainsKey(select.DataSchema))
					{
						this.dataSchemaCollection[select.DataSchema] = dataSet;
					}
					else
					{
						if (this.firstDataSchema != null && this.dataSchemaCollection.ContainsKey(this.firstDataSchema))
						{
							this.dataSchemaCollection.Remove(this.firstDataSchema);
						}
						this.dataSchemaCollection.Add(select.DataSchema, dataSet);
						// Table metadata is read only when the collection is sited, since the
						// provider name and connection string come from the site's mapper.
						if (base.GetSqlSite() != null)
						{
							ISqlMapper mapping = base.GetSqlSite().Mapper;
							this.GetDataFactory().TableFactory.SetDatabaseProvider(select.DataSchema, mapping.ProviderName);
							this.GetDataFactory().TableFactory.SetUpDataProvider(select.DataSchema, mapping.ConnectionString);
						}
					}
					this.firstDataSchema = select.DataSchema;
					this.Changed = true;
					return;
				}
			}
			else if (component is SqlTableUserDefinedFunction)
			{
				if (this.firstTableComponent != component)
				{
					SqlTableUserDefinedFunction function = component as SqlTableUserDefinedFunction;
					SqlSelectTableCollection.TableDataSet dataSet = new SqlSelectTableCollection.TableDataSet();
					dataSet.tableComponent = function.ReturnTable;
					dataSet.sqlComponent = function;
					this.firstTableComponent = component;
					this.firstTableComponent.Site = this.CreateSqlSite(this.firstTableComponent);
					if (this.firstQuery == null)
					{
						this.firstQuery = new CommandData();
					}
					if (this.dataSchemaCollection.ContainsKey(function.DataSchema))
					{
						this.dataSchemaCollection[function.DataSchema] = dataSet;
					}
					else
					{
						if (this.firstDataSchema != null && this.dataSchemaCollection.ContainsKey(this.firstDataSchema))
						{
							this.dataSchemaCollection.Remove(this.firstDataSchema);
						}
						this.dataSchemaCollection.Add(function.DataSchema, dataSet);
					}
					this.firstDataSchema = function.DataSchema;
					this.Changed = true;
					return;
				}
			}
			else if (component is SqlCrossJoin || component is SqlInnerJoin || component is SqlOuterJoin)
			{
				// A join already present is ignored, which makes adding it again harmless.
				if (!this.relationQueries.ContainsKey(component))
				{
					IJoin join = component as IJoin;
					SqlSelectTableCollection.TableDataSet dataSet = new SqlSelectTableCollection.TableDataSet();
					dataSet.tableComponent = join.TableComponent as SqlSelectTable;
					dataSet.sqlComponent = join;
					// Two parts may not share a data schema. The duplicate is reported, yet the
					// join still gets its own query slot and site below.
					if (this.dataSchemaCollection.ContainsKey(join.TableComponent.DataSchema))
					{
						ExceptionHelper.ThrowArgumentOutOfRange("dataSchema", join.TableComponent.DataSchema);
					}
					else
					{
						this.dataSchemaCollection.Add(join.TableComponent.DataSchema, dataSet);
					}
					// Every join gets its own command data so its SQL and parameters can be
					// registered separately and merged in ComponentSqlBuilder.
					this.relationQueries.Add(join, new CommandData());
					component.Site = this.CreateSqlSite(component);
					this.Changed = true;
					return;
				}
			}
			else
			{
				ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(SqlSelectTable), typeof(SqlCrossJoin), typeof(SqlInnerJoin), typeof(SqlOuterJoin), typeof(SqlTableUserDefinedFunction) });
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return component != null && (this.firstTableComponent == component || this.relationQueries.ContainsKey(component));
		}

		/// <summary>
		/// Only the current first component or a registered join can be removed; anything else
		/// returns false and leaves the collection unchanged.
		/// </summary>
		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool found = false;
			if (component is SqlSelectTable)
			{
				if (this.firstTableComponent == component)
				{
					this.firstTableComponent = null;
					// The first component is always stored under the first data schema, so the
					// entry is removed by that key.
					this.dataSchemaCollection.Remove(this.firstDataSchema);
					this.firstDataSchema = null;
					found = true;
				}
			}
			else if (component is SqlTableUserDefinedFunction)
			{
				if (this.firstTableComponent == component)
				{
					this.firstTableComponent = null;
					this.dataSchemaCollection.Remove(this.firstDataSchema);
					this.firstDataSchema = null;
					found = true;
				}
			}
			else if (component is IJoin)
			{
				if (this.relationQueries.ContainsKey(component))
				{
					found = this.relationQueries.Remove(component);
					if (found)
					{
						IJoin join = component as IJoin;
						this.dataSchemaCollection.Remove(join.TableComponent.DataSchema);
					}
				}
			}
			// The site is cleared only on success so that a foreign component keeps its own site.
			if (found)
			{
				if (component.Site != null)
				{
					component.Site = null;
				}
				this.Changed = true;
			}
			return found;
		}

		/// <summary>
		/// A component may register SQL only while it is the first component or a registered join;
		/// each call replaces the text stored before.
		/// </summary>
		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool registered = false;
			if (this.firstTableComponent == component)
			{
				registered = true;
				this.firstQuery.SqlText = sql;
			}
			else
			{
				registered = this.relationQueries.ContainsKey(component);
				if (registered)
				{
					this.relationQueries[component].SqlText = sql;
				}
			}
			return registered;
		}

		/// <summary>
		/// Parameters are replaced as a whole, never appended, so building the same component twice
		/// does not duplicate them.
		/// </summary>
		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool registered = false;
			if (this.firstTableComponent == component)
			{
				this.firstQuery.Parameters.Clear();
				this.firstQuery.Parameters.AddRange(parameters);
				registered = true;
			}
			else
			{
				registered = this.relationQueries.ContainsKey(component);
				if (registered)
				{
					this.relationQueries[component].Parameters.Clear();
					this.relationQueries[component].Parameters.AddRange(parameters);
				}
			}
			return registered;
		}

		/// <summary>
		/// Join changes are handled here and are not forwarded to the base class. A data schema
		/// change re-keys the join's entry; any other property change is raised as a relation
		/// change.
		/// </summary>
		protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
		{
			if (component is SqlCrossJoin || component is SqlInnerJoin || component is SqlOuterJoin)
			{
				if (arg != null && this.relationQueries.ContainsKey(component))
				{
					if (arg.PropertyName.Equals("DataSchema"))
					{
						SqlSelectTableCollection.TableDataSet dataSet = null;
						// The old entry is moved rather than rebuilt, so its sqlComponent
						// survives; a fresh entry is made only when the old key was absent.
						if (this.dataSchemaCollection.ContainsKey(arg.OldValue))
						{
							dataSet = this.dataSchemaCollection[arg.OldValue];
							dataSet.sqlComponent.Site = this.CreateSqlSite(dataSet.sqlComponent);
							this.dataSchemaCollection.Remove(arg.OldValue);
						}
						// A null new schema leaves the join with no entry in the map while it
						// stays in relationQueries.
						if (arg.NewValue != null)
						{
							if (dataSet == null)
							{
								dataSet = new SqlSelectTableCollection.TableDataSet();
								dataSet.sqlComponent = component;
							}
							dataSet.tableComponent = (component as IJoin).TableComponent as SqlSelectTable;
							this.dataSchemaCollection.Add(arg.NewValue, dataSet);
						}
						this.Changed = true;
					}
					else
					{
						base.BroadcastComponentChanged(component, null);
					}
					return;
				}
			}
			base.BroadcastComponentChanged(component, arg);
		}

		/// <summary>
		/// Rebuilds the SQL only while Changed is set; otherwise the text last registered with the
		/// container stays valid and true is returned.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool built = true;
			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();
				// Building needs a first table; PropertyNotSet reports that it is missing.
				if (this.FirstDataSchema == null || this.firstTableComponent == null)
				{
					ExceptionHelper.ThrowArgumentNull("FirstDataSchema");
				}
				this.sqlStatements.Clear();
				this.sqlParameters.Clear();
				// The first component is built before the joins because its SQL comes first in the
				// combined statement. Building stops at the first part that fails.
				built = this.firstTableComponent.SqlBuilder();
				if (built)
				{
					foreach (ISqlComponent component in this.relationQueries.Keys)
					{
						built = component.SqlBuilder();
						if (!built)
						{
							break;
						}
					}
				}
				// Statements and parameters are merged only when every part built, in the order
				// first table, then joins in dictionary order. Joins with empty SQL add no
				// statement but may still add parameters.
				if (built)
				{
					this.sqlStatements.Add(this.firstQuery.SqlText);
					this.sqlParameters.AddRange(this.firstQuery.Parameters);
					foreach (KeyValuePair<ISqlComponent, CommandData> pair in this.relationQueries)
					{
						if (!string.IsNullOrEmpty(pair.Value.SqlText))
						{
							this.sqlStatements.Add(pair.Value.SqlText);
						}
						if (pair.Value.Parameters != null)
						{
							this.sqlParameters.AddRange(pair.Value.Parameters);
						}
					}
					if (container != null)
					{
						container.RegisterSql(this, this.sqlStatements.ToString());
						container.RegisterParameter(this, this.sqlParameters.ToArray());
					}
				}
				// Changed is cleared only when building succeeded, so a failed build is retried on
				// the next call.
				this.Changed = !built;
			}
			else
			{
				built = true;
			}
			return built;
		}

		protected override CrossJoin CreateCrossJoin(object dataSchema)
		{
			return new SqlCrossJoin(dataSchema, this);
		}

		protected override InnerJoin CreateInnerJoin(object dataSchema)
		{
			return new SqlInnerJoin(dataSchema, this, this);
		}

		protected override OuterJoin CreateLeftOuterJoin(object dataSchema)
		{
			return this.CreateOuterJoin(OuterJoinType.Left, dataSchema);
		}

		protected override OuterJoin CreateRightOuterJoin(object dataSchema)
		{
			return this.CreateOuterJoin(OuterJoinType.Right, dataSchema);
		}

		protected override OuterJoin CreateFullOuterJoin(object dataSchema)
		{
			return this.CreateOuterJoin(OuterJoinType.Full, dataSchema);
		}

		protected virtual SqlOuterJoin CreateOuterJoin(OuterJoinType joinType, object dataSchema)
		{
			return new SqlOuterJoin(joinType, dataSchema, this, this);
		}

		/// <summary>
		/// Called from the constructor, so overrides run before a derived class's own constructor
		/// body.
		/// </summary>
		protected virtual void InitInstance()
		{
			this.dataSchemaCollection = new SqlSelectTableCollection.TableDataCollection<object, SqlSelectTableCollection.TableDataSet>();
			this.relationQueries = new Dictionary<ISqlComponent, CommandData>();
			this.sqlStatements = new SqlTextBuilder();
			this.sqlParameters = new ParameterCollection();
		}

		internal void AddAlias(object dataSchema, object newKey)
		{
			this.dataSchemaCollection.AddAlias(dataSchema, newKey);
		}

		internal void ClearAliases()
		{
			this.dataSchemaCollection.ClearAliases();
		}

		internal bool ContainsAlias(object dataSchema)
		{
			return this.dataSchemaCollection.ContainsAlias(dataSchema);
		}

		internal bool RemoveAlias(object dataSchema)
		{
			return this.dataSchemaCollection.RemoveAlias(dataSchema);
		}

		/// <summary>
		/// The connection string mapped on the first table (its attribute's connection string or
		/// connection name); empty when there is none.
		/// </summary>
		internal string GetDefaultConnectionString()
		{
			TableComponent table = this.firstTableComponent as TableComponent;
			return table != null ? table.MappedConnectionString : string.Empty;
		}

		/// <summary>
		/// Returns the name of the first part in map order that has a non-empty table or function
		/// name; joins are looked up through their table component.
		/// </summary>
		internal string BuildTableName()
		{
			string name = string.Empty;
			IJoin join = null;
			if (string.IsNullOrEmpty(name))
			{
				foreach (KeyValuePair<object, SqlSelectTableCollection.TableDataSet> pair in this.dataSchemaCollection)
				{
					if (pair.Value.sqlComponent is SqlSelectTable)
					{
						name = (pair.Value.sqlComponent as SqlSelectTable).Name;
						if (string.IsNullOrEmpty(name))
						{
							continue;
						}
						break;
					}
					else if (pair.Value.sqlComponent is SqlTableUserDefinedFunction)
					{
						name = (pair.Value.sqlComponent as SqlTableUserDefinedFunction).FunctionName;
						if (string.IsNullOrEmpty(name))
						{
							continue;
						}
						break;
					}
					else if (pair.Value.sqlComponent is IJoin)
					{
						join = pair.Value.sqlComponent as IJoin;
						if (join.TableComponent is SqlSelectTable)
						{
							name = (join.TableComponent as SqlSelectTable).Name;
							if (string.IsNullOrEmpty(name))
							{
								continue;
							}
							break;
						}
						else if (join.TableComponent is SqlTableUserDefinedFunction)
						{
							name = (join.TableComponent as SqlTableUserDefinedFunction).FunctionName;
							if (!string.IsNullOrEmpty(name))
							{
								break;
							}
						}
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Finds the key of the entry whose sqlComponent equals the given component, or null when
		/// none does.
		/// </summary>
		private object FindDataSchema(ISqlComponent component)
		{
			object dataSchema = null;
			foreach (KeyValuePair<object, SqlSelectTableCollection.TableDataSet> pair in this.dataSchemaCollection)
			{
				if (pair.Value.sqlComponent.Equals(component))
				{
					dataSchema = pair.Key;
					break;
				}
			}
			return dataSchema;
		}

		internal class TableDataSet
		{
			public TableComponent tableComponent
			{
				get;
				set;
			}

			public ISqlComponent sqlComponent
			{
				get;
				set;
			}

			public TableDataSet()
			{
			}
		}

		/// <summary>
		/// Walks the map and yields each entry's table component, which for a table-valued function
		/// is the function's table, not the function itself.
		/// </summary>
		private sealed class TableEnumerator : IEnumerator<TableComponent>, IDisposable, IEnumerator
		{
			private IDictionary<object, SqlSelectTableCollection.TableDataSet> tableData;

			private IEnumerator<KeyValuePair<object, SqlSelectTableCollection.TableDataSet>> enumerator;

			public TableEnumerator(IDictionary<object, SqlSelectTableCollection.TableDataSet> tableData)
			{
				this.tableData = tableData;
				this.enumerator = this.tableData.GetEnumerator();
			}

			private TableComponent GetCurrent()
			{
				return this.enumerator.Current.Value.tableComponent;
			}

			TableComponent IEnumerator<TableComponent>.Current
			{
				get
				{
					return this.GetCurrent();
				}
			}

			/// <summary>
			/// Only the dictionary reference is released; the inner enumerator is left as is.
			/// </summary>
			void IDisposable.Dispose()
			{
				this.tableData = null;
			}

			object IEnumerator.Current
			{
				get
				{
					return this.GetCurrent();
				}
			}

			bool IEnumerator.MoveNext()
			{
				return this.enumerator.MoveNext();
			}

			void IEnumerator.Reset()
			{
				this.enumerator.Reset();
			}
		}

		/// <summary>
		/// Dictionary whose keys can also be reached through aliases: each alias maps to a primary
		/// key, and lookups, writes and IndexOf accept either form.
		/// </summary>
		internal sealed class TableDataCollection<TKey, TValue> : NotifyDictionary<TKey, TValue>
		{
			/// <summary>
			/// Maps each alias to the primary key it stands for. One primary key may have several
			/// aliases, but each alias points to only one key.
			/// </summary>
			private Dictionary<object, TKey> dataSchemaCollection;

			public TableDataCollection()
			{
				this.InitInstance();
			}

			/// <summary>
			/// Contains a key to see if it exists in the key value pair collection.
			/// </summary>
			/// <param name="key">The key to be found.</param>
			/// <returns>Returns <see langword="true" /> while it estimated found corresponded key value pair, otherwise <see langword="false" />.</returns>
			///
			public override bool ContainsKey(TKey key)
			{
				bool contained = base.ContainsKey(key);
				if (!contained)
				{
					contained = this.dataSchemaCollection.ContainsKey(key);
				}
				return contained;
			}

			/// <summary>
			/// Gets the corresponding index of a key.
			/// </summary>
			/// <param name="key">The key to find.</param>
			/// <returns>Returns the corresponding index of a key, if the key not exists then returns negative 1.</returns>
			///
			public override int IndexOf(TKey key)
			{
				int findIndex = -1;
				int index = 0;
				TKey findKey = default(TKey);
				// The index of the primary key is returned whether key is that key or one of its
				// aliases. With no match the result stays -1.
				bool found = this.dataSchemaCollection.TryGetValue(key, out findKey);
				foreach (TKey keyValue in base.Keys)
				{
					// The last matching position wins because the loop does not stop early.
					if (keyValue.Equals(key) || (found && keyValue.Equals(findKey)))
					{
						findIndex = index;
					}
					index++;
				}
				return findIndex;
			}

			/// <summary>
			/// Gets the key value pair with the specified key or alias.
			/// </summary>
			/// <param name="key">The key or alias to find.</param>
			/// <returns>
			/// The key value pair, if not found any key value pair then return null.
			/// </returns>
			///
			public KeyValuePair<TKey, TValue>? Search(TKey key)
			{
				// Returns null instead of throwing when neither a key nor an alias matches.
				TKey findKey = default(TKey);
				bool found;

				found = this.dataSchemaCollection.TryGetValue(key, out findKey);

				foreach (KeyValuePair<TKey, TValue> pair in this)
				{
					if (pair.Key.Equals(key) || (found && pair.Key.Equals(findKey)))
					{
						return new KeyValuePair<TKey, TValue>?(pair);
					}
				}

				return null;
			}

			/// <summary>
			/// Adds an alias for an existing key.
			/// </summary>
			/// <param name="key">The existing key.</param>
			/// <param name="newKey">The alias to add.</param>
			///
			public void AddAlias(TKey key, object newKey)
			{
				if (newKey == null)
				{
					throw new ArgumentNullException("newKey");
				}
				// The target must be a primary key, not another alias, so an alias always resolves
				// in one step. Adding an alias that already exists throws from the inner
				// dictionary.
				if (base.ContainsKey(key))
				{
					this.dataSchemaCollection.Add(newKey, key);
				}
				else
				{
					throw new ArgumentException("Invalid primary key");
				}
			}

			/// <summary>
			/// Removes all aliases.
			/// </summary>
			///
			public void ClearAliases()
			{
				this.dataSchemaCollection.Clear();
			}

			public bool ContainsAlias(object item)
			{
				return this.dataSchemaCollection.ContainsKey(item);
			}

			/// <summary>
			/// Removes the specified alias.
			/// </summary>
			/// <param name="item">The alias to be removed.</param>
			/// <returns>Alias is removed returns True,otherwise False.</returns>
			///
			public bool RemoveAlias(object item)
			{
				return this.dataSchemaCollection.Remove(item);
			}

			/// <summary>
			/// Gets the value associated with the specified key.
			/// </summary>
			/// <param name="key">The key whose value to get.</param>
			/// <param name="value">
			/// When this method returns, the value associated with the specified key, if the key is found; 
			/// otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.
			/// </param>
			/// <returns>
			/// True if the System.Collections.Generic.Dictionary&lt;TKey, TValue&gt; contains an element with the specified key; otherwise, false.
			/// </returns>
			///
			public override bool TryGetValue(TKey key, out TValue value)
			{
				// A primary key wins over an alias with the same value; the alias map is consulted
				// only when the key is not primary. If neither matches, findKey falls back to
				// default(TKey) and the base lookup reports false.
				TKey findKey = key;
				if (!base.ContainsKey(findKey))
				{
					this.dataSchemaCollection.TryGetValue(key, out findKey);
				}
				return base.TryGetValue(findKey, out value);
			}

			protected override TValue GetValue(TKey key)
			{
				TValue item = default(TValue);
				if (base.ContainsKey(key))
				{
					item = base.GetValue(key);
				}
				else if (this.dataSchemaCollection.ContainsKey(key))
				{
					TKey fKey = default(TKey);
					bool found = this.dataSchemaCollection.TryGetValue(key, out fKey);
					if (found)
					{
						item = base.GetValue(fKey);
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
				return item;
			}

			protected override void SetValue(TKey key, TValue value)
			{
				// Only a primary key is written directly; an alias is written through the primary
				// key it maps to.
				if (base.ContainsKey(key))
				{
					base.SetValue(key, value);
				}
				else if (this.dataSchemaCollection.ContainsKey(key))
				{
					TKey fKey = default(TKey);
					bool found = this.dataSchemaCollection.TryGetValue(key, out fKey);
					if (found)
					{
						base.SetValue(fKey, value);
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
			}

			private void InitInstance()
			{
				this.dataSchemaCollection = new Dictionary<object, TKey>();
				base.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
			}

			/// <summary>
			/// Keeps the aliases in step with the primary keys: a reset drops every alias, and
			/// removing an entry drops each alias that pointed at its key. Nothing else is done for
			/// adds or replacements.
			/// </summary>
			private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					this.dataSchemaCollection.Clear();
				}
				else if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					// Aliases are gathered first and removed afterwards, because removing from a
					// dictionary while enumerating it would invalidate the enumerator.
					ArrayList removedKeys = new ArrayList();
					foreach (KeyValuePair<TKey, TValue> removedPair in e.OldItems)
					{
						foreach (KeyValuePair<object, TKey> pair in this.dataSchemaCollection)
						{
							if (pair.Value.Equals(removedPair.Key))
							{
								removedKeys.Add(pair.Key);
							}
						}
						if (removedKeys.Count > 0)
						{
							foreach (object removedKey in removedKeys)
							{
								this.dataSchemaCollection.Remove(removedKey);
							}
							// Emptied after each removed pair so aliases collected for one key are
							// not removed twice.
							removedKeys.Clear();
						}
					}
				}
			}
		}
	}
}
