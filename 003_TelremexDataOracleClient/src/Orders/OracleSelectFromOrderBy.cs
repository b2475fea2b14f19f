/*
 * Builds the ORDER BY list of an Oracle SELECT: each entry renders as a column reference followed
 * by ASC or DESC, and entries are keyed by their column schema. The constructor passes the
 * select-list columns and the select tables to the base as a two-element array, which InitInstance
 * unpacks into fields. Those fields are forwarded to the nested column collection, or used when it
 * is created. The collection resolves each added column to its owning select table and follows
 * that table collection, dropping entries whose source table is removed. User scalar functions are
 * added to the select list and then sorted by their return column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Functions.User;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Orders
{
	public sealed class OracleSelectFromOrderBy : OracleOrderBy
	{
		private OracleSelectFromColumnCollection _selectFromColumns;
		private OracleSelectTableCollection _selectTables;

		#region Constructors (1)

		public OracleSelectFromOrderBy(OracleSelectFromColumnCollection columns, OracleSelectTableCollection tables, ISqlContainer container)
			: base(container, new object[] { columns, tables })
		{ }

		#endregion

		#region Properties (1)

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ColumnCollection Columns
		{
			// The `as` cast yields null when the base holds a collection of another type, or none
			// yet.
			get { return this.GetColumns() as ColumnCollection; }
		}

		#endregion

		#region Methods (4)

		// Public Methods (2)

		public OracleSelectFromOrderBy ByUserScalarFunction(object scalarFunction)
		{
			return this.ByUserScalarFunction(scalarFunction, SortOrder.Ascending);
		}

		public OracleSelectFromOrderBy ByUserScalarFunction(object scalarFunction, SortOrder order)
		{
			// The collection also appends the function to the select list, so one call changes two
			// clauses.
			this.Columns.AddUserScalarFunction(scalarFunction, order);
			return this;
		}

		// Private Methods (2) 

		private void SetSelectFromColumns(OracleSelectFromColumnCollection columns)
		{
			// The reference guard keeps a repeated assignment from reaching the collection setter,
			// which would clear existing entries.
			if (this._selectFromColumns != columns)
			{
				this._selectFromColumns = columns;
				// Before the collection exists, the stored field alone is used later by
				// CreateColumnCollection.
				if (this.Columns != null)
				{
					this.Columns.SelectFromColumns = columns;
				}
			}
		}

		private void SetSelectTables(OracleSelectTableCollection tables)
		{
			if (this._selectTables != tables)
			{
				this._selectTables = tables;
				if (this.Columns != null)
				{
					this.Columns.SelectTables = tables;
				}
			}
		}

		#endregion

		#region Overridden Methods (3)

		protected override void AddComponent(ISqlComponent component)
		{
			if (component is ColumnCollection)
			{
				// Re-adding the same instance is a no-op; a second, different instance is
				// rejected.
				if (this._columns != component)
				{
					if (this._columns != null)
					{
						throw new ArgumentException("Cannot add more than one Columns instance at once.", "component");
					}
					this._columns = component as ColumnCollection;
					component.Site = this.CreateSqlSite(component);
					this.Changed = true;
				}
			}
			else
			{
				// Every other component type is refused, so entries can only arrive through the
				// collection's Add methods.
				throw new ArgumentException("Only create an instance of this type of SQL object by using a method call.", "component");
			}
		}

		protected override void InitInstance(object[] values)
		{
			base.InitInstance(values);
			if (values != null)
			{
				// Type checks skip null or wrongly typed slots, so a short or partial array leaves
				// the matching field unset.
				if ((values.Length > 0) && (values[0] is OracleSelectFromColumnCollection))
				{
					this.SetSelectFromColumns(values[0] as OracleSelectFromColumnCollection);
				}
				if ((values.Length > 1) && (values[1] is OracleSelectTableCollection))
				{
					this.SetSelectTables(values[1] as OracleSelectTableCollection);
				}
			}
		}

		protected override void CreateColumnCollection()
		{
			// The result is not stored here; passing this object as container is the only link
			// kept.
			new ColumnCollection(this._selectFromColumns, this._selectTables, this);
		}

		#endregion

		public sealed class ColumnComponent
			: OracleSelectColumn
		{
			private SortOrder _sortOrder;

			public SortOrder SortOrder
			{
				get { return this._sortOrder; }

				set
				{
					// Assigning the current value leaves Changed untouched, so no SQL is rebuilt
					// needlessly.
					if (this._sortOrder != value)
					{
						this._sortOrder = value;
						this.Changed = true;
					}
				}
			}

			internal ColumnComponent(Column column, OracleSelectTable table, ISqlContainer container)
				: this(column, table, SortOrder.Ascending, container)
			{ }

			/// <summary>
			/// Empty means no explicit table name was copied in, and GetTableNameSpecified falls
			/// back to the base.
			/// </summary>
			private string _tableNameSpecified = string.Empty;

			internal ColumnComponent(Column column, OracleSelectTable table, SortOrder order, ISqlContainer container)
				: base(column, table, container)
			{
				this.SortOrder = order;
			}

			internal ColumnComponent(OracleSelectColumn column, ISqlContainer container)
				: this(column, SortOrder.Ascending, container)
			{ }

			internal ColumnComponent(OracleSelectColumn column, SortOrder order, ISqlContainer container)
				: base(column, container)
			{
				this.SortOrder = order;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override void Copy(object obj)
			{
				// The table name is taken from any OracleSelectColumn, but the sort order only
				// from another ColumnComponent; copying a plain select column keeps this entry's
				// current order.
				base.Copy(obj);
				if (obj is OracleSelectColumn)
				{
					SetTableNameSpecified((obj as OracleSelectColumn).TableNameSpecified);
				}
				if (obj is ColumnComponent)
				{
					this.SortOrder = ((ColumnComponent)obj)._sortOrder;
				}
			}

			internal override string GetTableNameSpecified()
			{
				return string.IsNullOrEmpty(this._tableNameSpecified)
					? base.GetTableNameSpecified()
					: this._tableNameSpecified;
			}

			private string GetSortOrder()
			{
				// Any value other than Ascending renders as DESC.
				return this._sortOrder == SortOrder.Ascending ? "ASC" : "DESC";
			}

			private void SetTableNameSpecified(string tableName)
			{
				if (this._tableNameSpecified != tableName)
				{
					this._tableNameSpecified = tableName;
					this.Changed = true;
				}
			}

			/// <summary>
			/// SQL is rebuilt only when Changed; for example, a column with a table and Descending
			/// order yields its qualified name followed by "DESC". Both branches report success.
			/// </summary>
			protected override bool ComponentSqlBuilder()
			{
				bool sqlGenerated = false;
				if (this.Changed)
				{
					ISqlContainer container = this.GetSqlContainer();
					this.mSqlParts.Clear();
					// A function's return column has no table: it is sorted by the alias the select list gives it.
					this.mSqlParts.Add(this.Table == null ? this.SqlAliasName : this.QualifiedName);
					this.mSqlParts.Add(this.GetSortOrder());
					if (container != null)
					{
						// Without a container the parts are still built but registered nowhere.
						container.RegisterSql(this, this.mSqlParts.ToString());
					}
					sqlGenerated = true;
					this.Changed = false;
				}
				else
				{
					sqlGenerated = true;
				}
				return sqlGenerated;
			}
		}

		public sealed class ColumnCollection
			: OracleOrderBy.ColumnCollection
		{
			private OracleSelectFromColumnCollection _selectFromColumns;
			private OracleSelectTableCollection _selectTables;

			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public new ColumnComponent this[Column column]
			{
				get { return this.GetColumnComponent(column) as ColumnComponent; }
			}

			internal OracleSelectFromColumnCollection SelectFromColumns
			{
				get { return this._selectFromColumns; }

				set
				{
					// Switching to another select list clears the entries built against the old
					// one; the first assignment from null clears nothing.
					if (this._selectFromColumns != value)
					{
						if (this._selectFromColumns != null)
						{
							this.Clear();
						}
						this._selectFromColumns = value;
						this.Changed = true;
					}
				}
			}

			internal OracleSelectTableCollection SelectTables
			{
				get { return this._selectTables; }

				set
				{
					if (this._selectTables != value)
					{
						// The old table collection is cleared and unsubscribed before the new one
						// is hooked, so removals there no longer reach this collection.
						if (this._selectTables != null)
						{
							this.Clear();
							this._selectTables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnSelectTablesCollectionChanged);
						}
						this._selectTables = value;
						// The value must be non-null, since its CollectionChanged event is
						// subscribed at once.
						this._selectTables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnSelectTablesCollectionChanged);
						this.Changed = true;
					}
				}
			}

			internal ColumnCollection(OracleSelectFromColumnCollection columns, OracleSelectTableCollection tables, ISqlContainer container)
				: base(container)
			{
				// Both setters start from null here, so neither clears anything during
				// construction.
				this.SelectFromColumns = columns;
				this.SelectTables = tables;
			}

			public override void Add(Column column, SortOrder order)
			{
				// Add rejects a duplicate column, while AddRange below silently skips it.
				if (this.InnerCollection.Contains(column))
				{
					throw new ArgumentException("The column has already been added to the collection.", "column");
				}
				new ColumnComponent(column, this.GetTableSchema(column), order, this);
			}

			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public override void AddRange(Column[] columns)
			{
				// This method performs Union.
				foreach (Column column in columns)
				{
					if (!this.InnerCollection.Contains(column))
					{
						// Entries added here always use ascending order.
						new ColumnComponent(column, this.GetTableSchema(column), this);
					}
				}
			}

			public void AddUserScalarFunction(object scalarFunction)
			{
				this.AddUserScalarFunction(scalarFunction, SortOrder.Ascending);
			}

			public void AddUserScalarFunction(object scalarFunction, SortOrder order)
			{
				// A null return from the select list is reported as a null argument.
				OracleScalarUserDefinedFunctionColumn column = this._selectFromColumns.AddUserScalarFunction(scalarFunction);

				if (column == null)
				{
					throw new ArgumentNullException("scalarFunction");
				}

				new ColumnComponent(column.ColumnReturn, order, this);
			}

			protected override void AddComponent(ISqlComponent component)
			{
				Column columnSchema = null;
				ContainerItem item = null;
				if (component is ColumnComponent)
				{
					ColumnComponent componentColumn = component as ColumnComponent;
					columnSchema = componentColumn.ColumnSchema;
					item = new ContainerItem();
					item.SqlComponent = component;
				}
				else
				{
					throw new ArgumentException("Only create an instance of this type of SQL object by using a method call.", "component");
				}
				if (columnSchema != null)
				{
					// The column schema is the key, so one schema can be sorted only once;
					// AddRefKey also maps it to its component.
					if (!this.InnerCollection.Contains(columnSchema))
					{
						this.InnerCollection.Add(columnSchema, item);
						component.Site = this.CreateSqlSite(component);
						this.InnerCollection.AddRefKey(columnSchema, component);
						this.Changed = true;
					}
					else
					{
						throw new ArgumentException(string.Format("A column schema object already exists named {0}.", "ColumnSchema"), "component");
					}
				}
				else
				{
					throw new ArgumentNullException("ColumnSchema");
				}
			}

			private OracleSelectTable GetTableSchema(Column column)
			{
				OracleSelectTable value = null;
				try
				{
					// Any exception from the lookup, such as a column whose table is not in the
					// select tables, is rethrown as an ArgumentException naming the column.
					value = this._selectTables[column.DataSchema];
				}
				catch
				{
					throw new ArgumentException("Before creating an instance of this type of column, either add the instance of the OracleSelectTable class that created the column to the call, or otherwise make sure that the owner of the column is already in the collection.", column.Name);
				}
				return value;
			}

			private void OnSelectTablesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				// Only removals are handled; added or replaced tables leave existing entries
				// untouched.
				if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					List<Column> dataSchemas = new List<Column>();
					List<Column> columns = new List<Column>();
					foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> component in e.OldItems)
					{
						// Every schema column of each removed table is gathered, then matched
						// against the SourceColumn of each entry key.
						foreach (Column column in component.Value.Table.Columns.Schema)
						{
							dataSchemas.Add(column);
						}
					}
					if (dataSchemas.Count > 0)
					{
						foreach (Column key in this.InnerCollection.Keys)
						{
							if (dataSchemas.Contains(key.SourceColumn))
							{
								columns.Add(key);
							}
						}
						// Removal happens in a second loop because changing the collection while
						// enumerating its Keys would break the enumeration.
						foreach (Column column in columns)
						{
							this.Remove(column);
						}
					}
				}
			}
		}
	}
}
