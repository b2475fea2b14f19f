/*
 * Builds and runs a SQL Server Compact SELECT from separate parts, each held as a key in a keyed
 * linked list whose value collects the SQL text and parameters that part reports. Parts attach
 * through AddComponent, which places each after its nearest predecessor in SQL order, and they
 * report through RegisterSql and RegisterParameter. MapperSqlBuilder has every part build, then
 * joins the reported text in list order into one statement and parameter list. Execute runs that
 * statement on a SqlCeConnection and copies the rows into a DataView. A Changed flag, set when a
 * part or the version changes, decides whether the statement is rebuilt.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Columns;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Data.SqlServerCe.Conditions;
using Telremex.Data.SqlServerCe.Functions.Aggregate;
using Telremex.Data.SqlServerCe.Groups;
using Telremex.Data.SqlServerCe.Options;
using Telremex.Data.SqlServerCe.Orders;
using Telremex.Data.SqlServerCe.Tables;

namespace Telremex.Data.SqlServerCe
{
	/// <summary>
	/// The SQL Server Compact SELECT statement: SELECT [DISTINCT] [TOP (n)] columns FROM tables
	/// [WHERE] [GROUP BY [HAVING]] [ORDER BY]. Execute reads the rows into a DataView.
	/// </summary>
	public sealed class SqlCeSelectFrom : SelectFrom
	{
		/// <summary>
		/// Maps each part to its reported output, and its order is the order the text is joined in.
		/// </summary>
		private KeyedLinkedList<ISqlComponent, CommandData> _components;
		/// <summary>
		/// These fields refer to parts already in the list; they serve as anchors for placing later
		/// parts, and the DISTINCT and TOP fields are cleared when those parts are removed.
		/// </summary>
		private SelectComponent _select;
		private DistinctComponent _distinct;
		private SqlCeTop _top;
		private SqlCeSelectColumnCollection _columns;
		private FromComponent _from;
		private SqlCeSelectTableCollection _tables;
		private SqlCeSelectWhere _where;
		private SqlCeGroupBy _group;
		private SqlCeOrderBy _order;
		/// <summary>
		/// The joined parameters and statement of the last build, read by Execute.
		/// </summary>
		private ParameterCollection _parameters;
		private SqlTextBuilder _sqlStatement;
		private SqlServerCeVersion _version = SqlServerCeVersion.SSCE3_5;

		public SqlCeSelectFrom(object dataSchema)
			: this(dataSchema, SqlServerCeVersion.SSCE3_5)
		{
		}

		public SqlCeSelectFrom(object dataSchema, SqlServerCeVersion version)
			: this(dataSchema, version, null)
		{
		}

		public SqlCeSelectFrom(object dataSchema, SqlServerCeVersion version, string connectionString)
		{
			// These must exist before any part attaches, because Insert and the registrations
			// write to them.
			_components = new KeyedLinkedList<ISqlComponent, CommandData>();
			_sqlStatement = new SqlTextBuilder();
			_parameters = new ParameterCollection();

			SetProviderVersion(version);
			if (connectionString != null)
			{
				SetConnectionString(connectionString);
			}
			SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));

			// Each part registers itself through AddComponent; the tables come first because the
			// columns, WHERE, GROUP BY and ORDER BY are created with them.
			new SelectComponent(this);
			// Placement traced: the tables go after SELECT, since FROM and columns do not exist
			// yet, and the columns also go after SELECT and so land before the tables. FROM then
			// goes after the columns, giving SELECT, columns, FROM, tables, followed by WHERE,
			// GROUP BY and ORDER BY, each after the one before.
			new SqlCeSelectTableCollection(this);
			new SqlCeSelectColumnCollection(_tables, this);
			new FromComponent(this);
			new SqlCeSelectWhere(_tables, this);
			new SqlCeGroupBy(_tables, this);
			new SqlCeOrderBy(_columns, _tables, this);

			if (dataSchema != null)
			{
				// With a null schema the tables stay empty until From is called.
				_tables.FirstDataSchema = dataSchema;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public new SqlCeSelectColumnCollection Columns
		{
			get { return _columns; }
		}

		public new SqlCeSelectTableCollection Tables
		{
			get { return _tables; }
		}

		public new SqlCeSelectWhere Where
		{
			get { return _where; }
		}

		public new SqlCeGroupBy Group
		{
			get { return _group; }
		}

		public new SqlCeOrderBy Order
		{
			get { return _order; }
		}

		public SqlCeSelectFrom From(object dataSchema)
		{
			_tables.FirstDataSchema = dataSchema;
			return this;
		}

		public SqlCeSelectFrom Column(params Column[] cols)
		{
			_columns.AddRange(cols);
			return this;
		}

		public new SqlCeSelectFrom Distinct()
		{
			SetDistinctComponent();
			return this;
		}

		/// <summary>
		/// TOP (value). A second call changes the TOP already there.
		/// </summary>
		public SqlCeSelectFrom Top(uint value)
		{
			if (_top == null)
			{
				// The new TOP reaches _top through AddComponent, which puts it after DISTINCT, or
				// after SELECT when there is no DISTINCT.
				new SqlCeTop(value, this);
			}
			else
			{
				_top.Value = value;
			}
			return this;
		}

		public override DataView Execute()
		{
			// The connection string is checked before any SQL is built.
			if (string.IsNullOrEmpty(ConnectionString))
			{
				ExceptionHelper.ThrowArgumentNullOrEmpty("ConnectionString");
			}

			// With no columns chosen, every column of the queried tables is selected.
			if (_columns.Schema.Length < 1)
			{
				_columns.AddAll();
			}

			// The view is shaped from the column schema before the query runs, so its columns
			// match the reader's fields by position.
			DataView view = new DataView(ProviderName.SqlServerCe, _columns.Schema, ConnectionString);

			// A build failure is reported through ThrowSqlBuildFailed instead of returning an
			// empty view.
			if (MapperSqlBuilder())
			{
				using (SqlCeConnection conn = new SqlCeConnection(ConnectionString))
				{
					using (SqlCeCommand comm = new SqlCeCommand(_sqlStatement.ToString(), conn))
					{
						try
						{
							foreach (IDataParameter parameter in _parameters)
							{
								comm.Parameters.Add(parameter);
							}

							if (conn.State == ConnectionState.Closed)
							{
								conn.Open();
							}

							using (SqlCeDataReader reader = comm.ExecuteReader())
							{
								while (reader.Read())
								{
									// Values go in reader field order, which is the order of the
									// select list.
									DataRow row = view.NewRow();
									// Each row is added to the view before its fields are filled.
									view.Rows.Add(row);
									for (int i = 0; i < reader.FieldCount; i++)
									{
										row[i] = reader.GetValue(i);
									}
								}
							}
						}
						catch (Exception ex)
						{
							// Any failure from adding parameters, opening, running or reading is
							// passed to ThrowExecuteFailed.
							ExceptionHelper.ThrowExecuteFailed(ex);
						}
						finally
						{
							// The same parameter objects are added to the command of the next call.
							comm.Parameters.Clear();
						}
					}
				}
			}
			else
			{
				ExceptionHelper.ThrowSqlBuildFailed();
			}

			return view;
		}

		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// The parts come out in list order, which is SQL order.
			ISqlComponent[] components = new ISqlComponent[_components.Count];
			_components.Keys.CopyTo(components, 0);
			return new SqlComponentCollection(components);
		}

		protected override SelectColumnCollection GetColumns()
		{
			return _columns;
		}

		protected override RelationTableCollection GetTables()
		{
			return _tables;
		}

		protected override Telremex.Data.Common.Where GetWhere()
		{
			return _where;
		}

		protected override GroupBy GetGroupBy()
		{
			return _group;
		}

		protected override OrderBy GetOrderBy()
		{
			return _order;
		}

		protected override ProviderName GetProviderName()
		{
			return ProviderName.SqlServerCe;
		}

		protected override object GetProviderVersion()
		{
			return _version;
		}

		protected override void SetProviderVersion(object value)
		{
			// The value must be a SqlServerCeVersion, and a change forces a rebuild.
			SqlServerCeVersion version = (SqlServerCeVersion)value;
			if (_version != version)
			{
				_version = version;
				Changed = true;
			}
		}

		protected override void SetDistinctComponent()
		{
			// The new DISTINCT attaches through AddComponent, which replaces any DISTINCT already
			// present.
			new DistinctComponent(this);
		}

		/// <summary>
		/// Keeps the parts in SQL order: SELECT, DISTINCT, TOP, columns, FROM, tables, WHERE,
		/// GROUP BY, ORDER BY. DISTINCT and TOP are replaceable; the other parts are single.
		/// </summary>
		protected override void AddComponent(ISqlComponent component)
		{
			if (component is SelectComponent)
			{
				// Each branch passes the nearest existing predecessor as the anchor and falls back
				// along the chain when optional parts are absent.
				AddSingle(component, _select, null);
				_select = component as SelectComponent;
			}
			else if (component is DistinctComponent)
			{
				AddReplaceable(component, _distinct, _select);
				_distinct = component as DistinctComponent;
			}
			else if (component is SqlCeTop)
			{
				AddReplaceable(component, _top, (ISqlComponent)_distinct ?? _select);
				_top = component as SqlCeTop;
			}
			else if (component is SqlCeSelectColumnCollection)
			{
				AddSingle(component, _columns, (ISqlComponent)_top ?? (ISqlComponent)_distinct ?? _select);
				_columns = component as SqlCeSelectColumnCollection;
			}
			else if (component is FromComponent)
			{
				AddSingle(component, _from, (ISqlComponent)_columns ?? _select);
				_from = component as FromComponent;
			}
			else if (component is SqlCeSelectTableCollection)
			{
				AddSingle(component, _tables, (ISqlComponent)_from ?? (ISqlComponent)_columns ?? _select);
				_tables = component as SqlCeSelectTableCollection;
			}
			else if (component is SqlCeSelectWhere)
			{
				// WHERE, GROUP BY and ORDER BY anchor only on their direct predecessor; if that is
				// missing, Insert appends them at the end.
				AddSingle(component, _where, _tables);
				_where = component as SqlCeSelectWhere;
			}
			else if (component is SqlCeGroupBy)
			{
				AddSingle(component, _group, _where);
				_group = component as SqlCeGroupBy;
			}
			else if (component is SqlCeOrderBy)
			{
				AddSingle(component, _order, _group);
				_order = component as SqlCeOrderBy;
			}
			else
			{
				ExceptionHelper.ThrowInvalidComponent("component", component);
			}
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return _components.ContainsKey(component);
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool removed = false;
			// Only DISTINCT and TOP can be taken out; the fixed parts stay.
			if (component != null && (component == _distinct || component == _top))
			{
				// Fixed parts and unknown components return false and change nothing.
				removed = _components.Remove(component);
			}
			if (removed)
			{
				if (component == _distinct)
				{
					_distinct = null;
				}
				else
				{
					_top = null;
				}
				// The removed part's site is cleared so it stops reporting here.
				component.Site = null;
				Changed = true;
			}
			return removed;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// Text from a component that is not in the list is refused with false.
			KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.FindKey(component);
			if (node == null)
			{
				return false;
			}
			node.Value.SqlText = sql;
			return true;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			KeyedLinkedListNode<ISqlComponent, CommandData> node = _components.FindKey(component);
			if (node == null)
			{
				return false;
			}
			node.Value.Parameters.Clear();
			// A null array leaves the part with no parameters.
			if (parameters != null)
			{
				node.Value.Parameters.AddRange(parameters);
			}
			return true;
		}

		protected override bool ComponentSqlBuilder()
		{
			// Changed is read first because MapperSqlBuilder resets it. The enclosing container
			// receives text only after a rebuild, so an unchanged statement keeps what it sent
			// before.
			bool changed = Changed;
			bool success = MapperSqlBuilder();
			ISqlContainer container = GetSqlContainer();
			if (changed && success && container != null)
			{
				container.RegisterSql(this, _sqlStatement.ToString());
				container.RegisterParameter(this, _parameters.ToArray());
			}
			return success;
		}

		/// <summary>
		/// Every part builds its text first; the text is joined in list order only when all parts
		/// succeed.
		/// </summary>
		protected override bool MapperSqlBuilder()
		{
			// An unchanged statement keeps its last text and parameters.
			if (!Changed)
			{
				return true;
			}

			bool success = false;
			_sqlStatement.Clear();
			_parameters.Clear();
			// The GROUP BY rule is checked before any part builds, and a breach throws.
			CheckGroupBy();

			foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
			{
				// A part's build reports its text through RegisterSql into its node's CommandData,
				// which the second pass reads.
				success = node.Key.SqlBuilder();
				// The first failure stops the loop, so nothing is joined and the cleared statement
				// stays empty. With an empty list, success stays false.
				if (!success)
				{
					break;
				}
			}

			if (success)
			{
				foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in _components)
				{
					// Parts with no text add nothing to the statement, but their parameters are
					// still collected.
					if (!string.IsNullOrEmpty(node.Value.SqlText))
					{
						_sqlStatement.Add(node.Value.SqlText);
					}
					_parameters.AddRange(node.Value.Parameters);
				}
			}

			// A failure keeps Changed set so the next build starts over.
			Changed = !success;
			return success;
		}

		/// <summary>
		/// When the select list has an aggregate of a column, every plain column of the list must
		/// be grouped, as SQL Server Compact requires.
		/// </summary>
		private void CheckGroupBy()
		{
			// For SELECT Region, SUM(Total) with GROUP BY Region this passes; with Region missing
			// from the GROUP BY it throws for Region. An aggregate of a value leaves aggregated
			// false and skips the check.
			bool aggregated = false;
			Collection<Column> plainColumns = new Collection<Column>();

			foreach (ISqlComponent component in ((ISqlContainer)_columns).Components)
			{
				if (component is SqlCeAggregateFunction)
				{
					aggregated |= (component as SqlCeAggregateFunction).HasAggregateColumn;
				}
				else if (component is SqlCeSelectColumn)
				{
					plainColumns.Add((component as SqlCeSelectColumn).ColumnSchema);
				}
			}

			if (aggregated)
			{
				foreach (Column column in plainColumns)
				{
					// Membership is tested against the GROUP BY's own column list.
					if (!_group.Columns.Contains(column))
					{
						ExceptionHelper.ThrowInvalidColumn("column", column.Name);
					}
				}
			}
		}

		private void AddSingle(ISqlComponent component, ISqlComponent current, ISqlComponent after)
		{
			// Re-adding the same part does nothing, while a second, different part of a single
			// kind throws.
			if (current == component)
			{
				return;
			}
			if (current != null)
			{
				ExceptionHelper.ThrowComponentExists("component", component, this);
			}
			Insert(component, after);
		}

		private void AddReplaceable(ISqlComponent component, ISqlComponent current, ISqlComponent after)
		{
			if (current == component)
			{
				return;
			}
			if (current != null)
			{
				// RemoveComponent clears the old part's field and site before the new one is
				// inserted.
				RemoveComponent(current);
			}
			Insert(component, after);
		}

		/// <summary>
		/// Puts the component after the given part, or at the head when there is none to follow.
		/// </summary>
		private void Insert(ISqlComponent component, ISqlComponent after)
		{
			// For example, a WHERE added while _tables is null has no anchor and, not being
			// SELECT, goes to the end of a non-empty list.
			KeyedLinkedListNode<ISqlComponent, CommandData> anchor = after == null ? null : _components.FindKey(after);
			if (anchor != null)
			{
				_components.AddAfter(anchor, component, new CommandData());
			}
			else if (component is SelectComponent || _components.Count == 0)
			{
				_components.AddFirst(component, new CommandData());
			}
			else
			{
				_components.AddLast(component, new CommandData());
			}
			// Attaching sets the part's site and marks the statement for a rebuild.
			component.Site = CreateSqlSite(component);
			Changed = true;
		}
	}
}
