/*
 * Builds and runs a MySQL UPDATE statement from a chain of SQL components kept in a keyed linked
 * list, where each node pairs a component with the CommandData (SQL text and parameters)
 * registered for it. AddComponent and the Add...Component helpers keep the nodes in clause order:
 * update keyword, LOW_PRIORITY, IGNORE, table, SET, columns, WHERE, ORDER BY, LIMIT, then anything
 * else. Adding, removing or changing the version sets Changed, and the builders rebuild only while
 * Changed is set. A build first calls SqlBuilder on every component, then joins the stored text
 * and parameters in list order. Execute builds this way, then runs the result with the MySQL
 * client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Conditions;
using Telremex.Data.MySql.Options;
using Telremex.Data.MySql.Orders;
using Telremex.Data.MySql.Tables;

using ItemKeyLinkedList = Telremex.Collections.Generic.KeyedLinkedList<Telremex.Data.ISqlComponent, Telremex.Data.CommandData>;
using ItemKeyLinkedListNode = Telremex.Collections.Generic.KeyedLinkedListNode<Telremex.Data.ISqlComponent, Telremex.Data.CommandData>;

namespace Telremex.Data.MySql
{
	public sealed class MySqlUpdate : Telremex.Data.Common.Update
	{
		/// <summary>
		/// Keys are the components in clause order; each value holds the SQL and parameters
		/// registered for that component.
		/// </summary>
		private ItemKeyLinkedList _components;
		private UpdateComponent _updateComp;
		private MySqlLowPriority _priorityOpt;
		private MySqlIgnore _ignoreOpt;
		private MySqlUpdateTable _table;
		private SetComponent _setComp;
		private MySqlUpdateColumnCollection _columns;
		private MySqlUpdateWhere _where;
		private MySqlUpdateOrderBy _orderBy;
		private MySqlLimit _limits;
		private CommandData _sqlData;
		private ParameterCollection _parameters;
		private SqlTextBuilder _sqlText;
		/// <summary>
		/// Starts at the same version the short constructor passes, so SetProviderVersion with
		/// MySql5_6 leaves Changed untouched.
		/// </summary>
		private MySqlVersion _version = MySqlVersion.MySql5_6;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MySqlUpdateTable Table
		{
			get
			{
				// Casts the base getter's result, so a table of another type would come back as
				// null.
				return GetTableComponent() as MySqlUpdateTable;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MySqlUpdateColumnCollection Columns
		{
			get
			{
				return GetColumns() as MySqlUpdateColumnCollection;
			}
		}

		public MySqlUpdateWhere Where
		{
			get
			{
				return GetWhere() as MySqlUpdateWhere;
			}
		}

		public MySqlUpdateOrderBy Order
		{
			get
			{
				return _orderBy;
			}
		}

		public MySqlUpdate(object dataSchema) : this(dataSchema, MySqlVersion.MySql5_6)
		{}

		/// <summary>
		/// The order matters: InitializeFields creates the list and buffers that every component
		/// add uses, and InitializeComponents needs the site set up just before it.
		/// </summary>
		public MySqlUpdate(object dataSchema, MySqlVersion version)
		{
			InitializeFields();
			SetProviderVersion(version);
			InitializeSite();
			InitializeComponents(dataSchema);
		}

		public MySqlUpdate(object dataSchema, MySqlVersion version, string connectionString)
		{
			InitializeFields();
			SetProviderVersion(version);
			SetConnectionString(connectionString);
			InitializeSite();
			InitializeComponents(dataSchema);
		}

		/// <summary>
		/// Returns this so calls can be chained; the same holds for Column, LowPriority, Ignore and
		/// Limit.
		/// </summary>
		public MySqlUpdate AllColumns()
		{
			_columns.All();

			return this;
		}

		public MySqlUpdate Column(params Column[] cols)
		{
			_columns.AddRange(cols);

			return this;
		}

		public MySqlUpdate LowPriority()
		{
			// The new object is not stored here; _priorityOpt is set only when AddComponent
			// receives a MySqlLowPriority.
			new MySqlLowPriority(this);

			return this;
		}

		public MySqlUpdate Ignore()
		{
			new MySqlIgnore(this);

			return this;
		}

		public MySqlUpdate Limit(uint rowCount)
		{
			// Passes 0 as the first value and rowCount as the second; a later call goes through
			// AddComponent, which drops the earlier MySqlLimit, so Limit(10) then Limit(5) leaves
			// a single limit.
			new MySqlLimit(0, rowCount, this, false);

			return this;
		}

		public override int Execute()
		{
			if (string.IsNullOrEmpty(ConnectionString))
				ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
			
			int retVal = -1;
			
			// With no columns chosen, every column is added, so the statement is never built with
			// an empty column set.
			if (_columns.Count < 1)
			{
				_columns.AddAllColumns();
			}

			if (MapperSqlBuilder())
			{
				using (global::MySql.Data.MySqlClient.MySqlConnection conn = new global::MySql.Data.MySqlClient.MySqlConnection(ConnectionString))
				{
					using (global::MySql.Data.MySqlClient.MySqlCommand cmd = new global::MySql.Data.MySqlClient.MySqlCommand(_sqlText.ToString(), conn))
					{
						try
						{
							// Parameters come from the cached _parameters collection filled by
							// MapperSqlBuilder, not rebuilt per call.
							foreach (IDataParameter p in _parameters)
							{
								cmd.Parameters.Add(p);
							}

							if (conn.State == ConnectionState.Closed)
								conn.Open();

							retVal = cmd.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							ExceptionHelper.ThrowExecuteFailed(ex);
						}
						finally
						{
							// Runs even when execution fails, so the cached parameter objects are
							// taken out of this command's collection before the command is
							// disposed.
							cmd.Parameters.Clear();
						}
					}
				}
			}
			else
				ExceptionHelper.ThrowSqlBuildFailed();

			// Stays -1 only when ExecuteNonQuery never returned a count.
			return retVal;
		}

		/// <summary>
		/// Copies the row's column values into the table's schema object, then runs the normal
		/// Execute; the row must have exactly the schema's runtime type.
		/// </summary>
		internal int Execute(object row)
		{
			if (_columns.Count < 1)
			{
				_columns.AddAllColumns();
			}

			SyncFieldPairs(row);
			
			return Execute();
		}

		#region Overrides
		protected override DataFactory GetDataFactory()
		{
			return MySqlDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// Copies the keys into a new array, so callers get the components in clause order
			// without access to the list itself.
			ISqlComponent[] list = new ISqlComponent[_components.Count];
			_components.Keys.CopyTo(list, 0);

			return new SqlComponentCollection(list);
		}

		protected override ProviderName GetProviderName()
		{
			return ProviderName.MySql;
		}

		protected override object GetProviderVersion()
		{
			return _version;
		}

		protected override UpdateColumnCollection GetColumns()
		{
			return _columns;
		}

		protected override TableComponent GetTableComponent()
		{
			return _table;
		}

		protected override Where GetWhere()
		{
			return _where;
		}

		protected override void SetProviderVersion(object value)
		{
			MySqlVersion version = (MySqlVersion)value;
			if (_version != version)
			{
				_version = version;
				Changed = true;
			}
		}

		/// <summary>
		/// Each known type has its own slot. For update, table, SET, columns, WHERE and ORDER BY a
		/// second, different instance throws; for LOW_PRIORITY, IGNORE and LIMIT the old instance
		/// is removed and replaced. Adding the same instance again re-inserts it only when it is
		/// not already sited in this statement. Unknown types go to the end of the list.
		/// </summary>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is UpdateComponent)
			{
				if (component == _updateComp)
				{
					// Checks the site's container, so a component already attached here is not
					// inserted twice.
					if (null == component.Site || component.Site.Container != this)
						AddFirstComponent(component);
				}
				else
				{
					if (null != _updateComp)
						ExceptionHelper.ThrowComponentExists("component", component, this);

					_updateComp = component as UpdateComponent;
					AddFirstComponent(component);
				}
			}
			else if (component is MySqlLowPriority)
			{
				if (component == _priorityOpt)
				{
					if (null == component.Site || component.Site.Container != this)
						AddPriorityComponent(component);
				}
				else
				{
					if (null != _priorityOpt)
						RemoveComponent(_priorityOpt);

					_priorityOpt = component as MySqlLowPriority;
					AddPriorityComponent(component);
				}
			}
			else if (component is MySqlIgnore)
			{
				if (component == _ignoreOpt)
				{
					if (null == component.Site || component.Site.Container != this)
						AddIgnoreComponent(component);
				}
				else
				{
					if (null != _ignoreOpt)
						RemoveComponent(_ignoreOpt);

					_ignoreOpt = component as MySqlIgnore;
					AddIgnoreComponent(component);
				}
			}
			else if (component is MySqlUpdateTable)
			{
				if (component == _table)
				{
					if (null == component.Site || component.Site.Container != this)
						AddTableComponent(component);
				}
				else
				{
					if (null != _table)
						ExceptionHelper.ThrowComponentExists("component", component, this);

					_table = component as MySqlUpdateTable;
					AddTableComponent(component);
				}
			}
			else if (component is SetComponent)
			{
				if (component == _setComp)
				{
					if (null == component.Site || component.Site.Container != this)
						AddSetComponent(component);
				}
				else
				{
					if (null != _setComp)
						ExceptionHelper.ThrowComponentExists("component", component, this);

					_setComp = component as SetComponent;
					AddSetComponent(component);
				}
			}
			else if (component is MySqlUpdateColumnCollection)
			{
				if (component == _columns)
				{
					if (null == component.Site || component.Site.Container != this)
						AddColumnsComponent(component);
				}
				else
				{
					if (null != _columns)
						ExceptionHelper.ThrowComponentExists("component", component, this);

					_columns = component as MySqlUpdateColumnCollection;
					AddColumnsComponent(component);
				}
			}
			else if (component is MySqlUpdateWhere)
			{
				if (component == _where)
				{
					if (null == component.Site || component.Site.Container != this)
						AddWhereComponent(component);
				}
				else
				{
					if (null != _where)
						ExceptionHelper.ThrowComponentExists("component", component, this);

					_where = component as MySqlUpdateWhere;
					AddWhereComponent(component);
				}
			}
			else if (component is MySqlUpdateOrderBy)
			{
				if (component == _orderBy)
				{
					if (null == component.Site || component.Site.Container != this)
						AddOrderByComponent(component);
				}
				else
				{
					if (null != _orderBy)
						ExceptionHelper.ThrowComponentExists("component", component, this);

					_orderBy = component as MySqlUpdateOrderBy;
					AddOrderByComponent(component);
				}
			}
			else if (component is MySqlLimit)
			{
				if (component == _limits)
				{
					if (null == component.Site || component.Site.Container != this)
						AddLimitComponent(component);
				}
				else
				{
					if (null != _limits)
						RemoveComponent(_limits);

					_limits = component as MySqlLimit;
					AddLimitComponent(component);
				}
			}
			else
				AddLastComponent(component);
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return _components.ContainsKey(component);
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool retVal = false;
			
			if (component != null)
			{
				// The six required clauses can never be removed; only optional or extra components
				// can be taken out.
				if (component == _updateComp || component == _table ||
					component == _setComp || component == _columns ||
					component == _where || component == _orderBy)
					ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
				else
					retVal = _components.Remove(component);
			}
			else
				retVal = _components.Remove(component);
			
			if (retVal)
			{
				// Clears the matching slot so a later add of the same type inserts fresh rather
				// than treating it as the current one.
				if (component is MySqlLowPriority)
					_priorityOpt = null;
				else if (component is MySqlIgnore)
					_ignoreOpt = null;
				else if (component is MySqlLimit)
					_limits = null;
				
				if (null != component.Site)
					component.Site = null;

                Changed = true;
			}

			return retVal;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			bool retVal = false;

			// Returns false when the component is not in this statement's list, so foreign
			// components cannot register text.
			ItemKeyLinkedListNode item = _components.FindKey(component);
			if (null != item)
			{
				if (null == item.Value)
					item.Value = new CommandData();

				item.Value.SqlText = sql;
				retVal = true;
			}

			return retVal;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool retVal = false;

			ItemKeyLinkedListNode item = _components.FindKey(component);
			if (null != item)
			{
				if (null == item.Value)
					item.Value = new CommandData();
				
				// Replaces rather than appends, so a rebuilt component does not leave its earlier
				// parameters behind.
				item.Value.Parameters.Clear();
				item.Value.Parameters.AddRange(parameters);
				retVal = true;
			}

			return retVal;
		}

		/// <summary>
		/// Same two passes as MapperSqlBuilder, but also hands the joined SQL and parameters on to
		/// the parent container when there is one.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool retVal = false;

			if (Changed)
			{
				_sqlText.Clear();
				_parameters.Clear();
				
				// Pass one: stops at the first component whose SqlBuilder fails; with an empty
				// list retVal stays false and nothing is joined.
				foreach (ItemKeyLinkedListNode item in _components)
				{
					retVal = item.Key.SqlBuilder();
					
					if (!retVal)
						break;
				}

				if (retVal)
				{
					// Get the SQL string container
					ISqlContainer container = this.GetSqlContainer() as ISqlContainer;
					
					// Pass two reads what each component stored in its node, so all builders must
					// have run first; empty text is skipped but parameters are still collected.
					foreach (ItemKeyLinkedListNode item in _components)
					{
						if (!string.IsNullOrEmpty(item.Value.SqlText))
							_sqlText.Add(item.Value.SqlText);
						
						if (null != item.Value.Parameters)
							_parameters.AddRange(item.Value.Parameters);
					}
					
					if (null != container)
					{
						container.RegisterSql(this, _sqlText.ToString());
						container.RegisterParameter(this, _parameters.ToArray());
					}
				}

				// The flag is reset only after a successful build, so a failed build is tried
				// again on the next call.
				if (retVal)
					Changed = false;
			}
			else
				retVal = true;

			return retVal;
		}

		/// <summary>
		/// Used by Execute: rebuilds _sqlText and _parameters only while Changed is set, otherwise
		/// reports success with the cached result.
		/// </summary>
		protected override bool MapperSqlBuilder()
		{
			bool retVal = false;

			if (Changed)
			{
				_sqlText.Clear();
				_parameters.Clear();
				
				foreach (ItemKeyLinkedListNode item in _components)
				{
					retVal = item.Key.SqlBuilder();
					
					if (!retVal)
						break;
				}
				
				if (retVal)
				{
					foreach (ItemKeyLinkedListNode item in _components)
					{
						if (!string.IsNullOrEmpty(item.Value.SqlText))
							_sqlText.Add(item.Value.SqlText);
						
						if (null != item.Value.Parameters)
							_parameters.AddRange(item.Value.Parameters);
					}
				}

				if (retVal)
					Changed = false;
			}
			else
				retVal = true;

			return retVal;
		}
		#endregion

		/// <summary>
		/// Each helper inserts after the clause that precedes it, or falls back to the helper for
		/// the slot before that when that clause is absent. For example, IGNORE with no
		/// LOW_PRIORITY falls back to AddPriorityComponent and lands right after the update
		/// keyword.
		/// </summary>
		private void AddPriorityComponent(ISqlComponent component)
		{
			if (null == _updateComp)
				AddFirstComponent(component);
			else
				AddAfterComponent(_updateComp, component);
		}

		private void AddIgnoreComponent(ISqlComponent component)
		{
			if (null == _priorityOpt)
				AddPriorityComponent(component);
			else
				AddAfterComponent(_priorityOpt, component);
		}

		private void AddTableComponent(ISqlComponent component)
		{
			if (null == _ignoreOpt)
				AddIgnoreComponent(component);
			else
				AddAfterComponent(_ignoreOpt, component);
		}

		private void AddSetComponent(ISqlComponent component)
		{
			if (null == _table)
				AddTableComponent(component);
			else
				AddAfterComponent(_table, component);
		}

		private void AddColumnsComponent(ISqlComponent component)
		{
			if (null == _setComp)
				AddSetComponent(component);
			else
				AddAfterComponent(_setComp, component);
		}

		private void AddWhereComponent(ISqlComponent component)
		{
			if (null == _columns)
				AddColumnsComponent(component);
			else
				AddAfterComponent(_columns, component);
		}

		private void AddOrderByComponent(ISqlComponent component)
		{
			if (null == _where)
				AddWhereComponent(component);
			else
				AddAfterComponent(_where, component);
		}

		/// <summary>
		/// LIMIT goes after ORDER BY, or after the nearest earlier clause present.
		/// </summary>
		private void AddLimitComponent(ISqlComponent component)
		{
			if (null == _orderBy)
				AddOrderByComponent(component);
			else
				AddAfterComponent(_orderBy, component);
		}

		/// <summary>
		/// Only a successful insert gives the component a site and marks the statement changed.
		/// </summary>
		private ItemKeyLinkedListNode AddFirstComponent(ISqlComponent component)
		{
			ItemKeyLinkedListNode retVal = _components.AddFirst(component, new CommandData());
			if (retVal != null)
			{
				component.Site = CreateSqlSite(component);
				Changed = true;
			}

			return retVal;
		}

		private ItemKeyLinkedListNode AddAfterComponent(ISqlComponent existing, ISqlComponent component)
		{
			// The anchor must already be in the list; the fallback chain only picks anchors whose
			// slot field is set.
			ItemKeyLinkedListNode node = _components.FindKey(existing);
			if (node == null)
				ExceptionHelper.ThrowComponentNotFound(existing);

			ItemKeyLinkedListNode retVal = _components.AddAfter(node, component, new CommandData());
			if (retVal != null)
			{
				component.Site = CreateSqlSite(component);
				Changed = true;
			}

			return retVal;
		}

		private ItemKeyLinkedListNode AddLastComponent(ISqlComponent component)
		{
			ItemKeyLinkedListNode retVal = _components.AddLast(component, new CommandData());
			if (retVal != null)
			{
				component.Site = CreateSqlSite(component);
				Changed = true;
			}

			return retVal;
		}

		/// <summary>
		/// The table is created before columns, WHERE and ORDER BY because each of those receives
		/// _table; creation order also matches the clause order.
		/// </summary>
		private void InitializeComponents(object dataSchema)
		{
            new UpdateComponent(this);
			new MySqlUpdateTable(dataSchema, this);
            new SetComponent(this);
			new MySqlUpdateColumnCollection(_table, this);
			new MySqlUpdateWhere(_table, this);
			new MySqlUpdateOrderBy(_table, this);
			
			// Only when a site exists does this refresh the related tables' status using the
			// mapper's provider name and connection string.
			if (GetSqlSite() != null)
			{
				ISqlMapper site = GetSqlSite().Mapper;
				GetDataFactory().TableFactory.UpdateRelatedTablesStatus(dataSchema, site.ProviderName, site.ConnectionString);
			}
		}

		private void InitializeFields()
		{
			_components = new ItemKeyLinkedList();
			_sqlText = new SqlTextBuilder();
			_parameters = new ParameterCollection();
			_sqlData = new CommandData();
		}

		private void InitializeSite()
		{
			// Passes a null container, so the statement starts as a standalone one.
			SetSqlSite(GetDataFactory().CreateSqlSite(this, (ISqlContainer)null, this));
		}

		private void SyncFieldPairs(object row)
		{
			ValidateRow(row);

			object dataSchema = _table.DataSchema;
			// The field lookup is keyed by column name; a column missing from the row's fields
			// makes the dictionary indexer throw.
			Dictionary<string, ColumnFieldInfo> fields = GetDataFactory().TableFactory.GetColumnFieldInfos(row);
			ColumnFieldInfo fieldInfo = null;
			Column rowValue = null;
			Column schemaValue = null;

			foreach (Column column in _columns)
			{
				fieldInfo = fields[column.Name];
				rowValue = fieldInfo.FieldInfo.GetValue(row) as Column;
				schemaValue = fieldInfo.FieldInfo.GetValue(dataSchema) as Column;

				// Writes only when both sides are Column objects and the values differ, so
				// unchanged schema values are left as they are.
				if (rowValue != null && schemaValue != null && schemaValue.Value != rowValue.Value)
					schemaValue.Value = rowValue.Value;
			}
		}

		private void ValidateRow(object row)
		{
			if (row == null)
				ExceptionHelper.ThrowArgumentNull("dataSchema");

			// Requires the exact runtime type, so a subclass of the schema type is rejected.
			if (!_table.DataSchema.GetType().Equals(row.GetType()))
				ExceptionHelper.ThrowTypeMismatch("dataSchema", row);
		}
	}
}
