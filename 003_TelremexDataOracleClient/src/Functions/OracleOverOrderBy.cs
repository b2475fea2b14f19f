/*
 * Builds a sortable column list whose columns must come from a given set of select tables, and
 * renders each entry as its qualified name followed by ASC or DESC. The outer class receives the
 * table collection through its constructor values, stores it in Init and pushes it into its single
 * nested ColumnCollection. That collection resolves each added column to its owning table and
 * listens for table removals, dropping any entry whose source column belonged to a removed table.
 * Each ColumnComponent rebuilds its SQL only while marked Changed and registers the result with
 * its container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Telremex.Collections;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Orders;
using Telremex.Data.OracleClient.Tables;

namespace Telremex.Data.OracleClient.Functions
{
    public sealed class OracleOverOrderBy : OracleOrderBy
    {
        /// <summary>
        /// Table collection that columns are resolved against; CreateColumnCollection hands it to
        /// each new column collection.
        /// </summary>
        private OracleSelectTableCollection _tables;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new ColumnCollection Columns
        {
            // Hides the base property with the nested type; yields null if the base column object
            // is not this nested ColumnCollection.
            get { return this.GetColumns() as ColumnCollection; }
        }

        /// <summary>
        /// The tables travel to the base as the single element of the values array, which the
        /// InitInstance override below reads back.
        /// </summary>
        public OracleOverOrderBy(OracleSelectTableCollection tables, ISqlContainer container)
            : base(container, new object[] { tables })
        {
        }

        public new OracleOverOrderBy By(Column column, SortOrder order)
        {
            // Casts the base result back so chained By calls keep this type; the result is null if
            // the base returns anything else.
            return base.By(column, order) as OracleOverOrderBy;
        }

        private void Init(OracleSelectTableCollection tables)
        {
            // The reference check matters because reassigning Columns.Tables clears every column
            // and re-subscribes to table events.
            if (this._tables != tables)
            {
                this._tables = tables;

                // There may be no column collection yet, so the tables are only pushed down when
                // one exists.
                if (this.Columns != null)
                {
                    this.Columns.Tables = tables;
                }
            }
        }

        /// <summary>
        /// Only a ColumnCollection is accepted, and at most one distinct instance per order-by;
        /// anything else is rejected through ExceptionHelper.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is ColumnCollection)
            {
                if (component == this._columns)
                {
                    // Re-adding the current collection only re-sites it when it has no site or its
                    // site belongs to another container.
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = CreateSqlSite(component);
                    }
                }
                else
                {
                    // A second, different collection is an error while one is already held.
                    if (this._columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    this._columns = component as ColumnCollection;
                    component.Site = CreateSqlSite(component);

                    // Marks this order-by as changed so its SQL is rebuilt.
                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        protected override void CreateColumnCollection()
        {
            // The new instance is not kept here; _columns is assigned only in AddComponent above.
            new ColumnCollection(this._tables, this);
        }

        protected override void InitInstance(object[] values)
        {
            base.InitInstance(values);

            // Only the first value is used, and only when it is a select table collection;
            // otherwise the tables stay as they were.
            if (values != null && values.Length > 0 && values[0] is OracleSelectTableCollection)
            {
                this.Init(values[0] as OracleSelectTableCollection);
            }
        }

        public sealed class ColumnCollection : OracleOrderBy.ColumnCollection
        {
            private OracleSelectTableCollection _tables;

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new ColumnComponent this[Column column]
            {
                get
                {
                    return this.GetColumnComponent(column) as ColumnComponent;
                }
            }

            internal OracleSelectTableCollection Tables
            {
                get
                {
                    return this._tables;
                }
                set
                {
                    // Assigning the same collection again does nothing.
                    if (this._tables != value)
                    {
                        if (this._tables != null)
                        {
                            // Switching to another table collection clears every existing column,
                            // because each was resolved against a table of the old collection, and
                            // then stops listening to the old one.
                            this.Clear();

                            this._tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.Tables_CollectionChanged);
                        }

                        this._tables = value;

                        // The value must not be null, since the handler is attached without a
                        // check.
                        this._tables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Tables_CollectionChanged);

                        this.Changed = true;
                    }
                }
            }

            public ColumnCollection(OracleSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                // Going through the property also subscribes to table removals from the start.
                this.Tables = tables;
            }

            public override void Add(Column column, SortOrder order)
            {
                // A duplicate column is an error here, whereas AddRange skips duplicates silently.
                if (this.InnerCollection.Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }

                // The owning table is resolved first, so an unknown column fails before any
                // component is created.
                new ColumnComponent(column, this.GetColumnTable(column), order, this);
            }

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public override void AddRange(Column[] columns)
            {
                // Every column added this way gets the Ascending order from the three-argument
                // constructor.
                foreach (Column column in columns)
                {
                    if (!this.InnerCollection.Contains(column))
                    {
                        new ColumnComponent(column, this.GetColumnTable(column), this);
                    }
                }
            }

            protected override void AddComponent(ISqlComponent component)
            {
                ContainerItem item = null;

                if (component is ColumnComponent)
                {
                    ColumnComponent column = component as ColumnComponent;
                    item = new ContainerItem();

                    item.SqlComponent = component;

                    // Entries are keyed by the component's ColumnSchema, which is what the removal
                    // handler enumerates.
                    this.InnerCollection.Add(column.ColumnSchema, item);
                    this.InnerCollection.AddRefKey(column.ColumnSchema, component);
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }

                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            private OracleSelectTable GetColumnTable(Column column)
            {
                OracleSelectTable table = null;

                try
                {
                    // The table is looked up by the column's DataSchema; any failure in the lookup
                    // is reported as column-not-found under the column's name.
                    table = this._tables[(column as FieldBase).DataSchema];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound((column as FieldBase).Name);
                }

                return table;
            }

            private void Tables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only removals are handled; added or replaced tables leave the columns untouched.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> removedSchemas = new List<Column>();
                    List<Column> columnsToRemove = new List<Column>();

                    // Gathers the schema columns of every removed table into one list.
                    foreach (KeyValuePair<object, OracleSelectTableCollection.SelectTableValue> removedTable in e.OldItems)
                    {
                        foreach (Column removedColumn in removedTable.Value.Table.Columns.Schema)
                        {
                            removedSchemas.Add(removedColumn);
                        }
                    }

                    if (removedSchemas.Count > 0)
                    {
                        // Matches go into a separate list first, because removing entries while
                        // enumerating Keys would break the enumeration; for example, removing a
                        // table whose schema holds column A drops every entry whose SourceColumn
                        // is A.
                        foreach (Column columnSchema in this.InnerCollection.Keys)
                        {
                            if (removedSchemas.Contains(columnSchema.SourceColumn))
                            {
                                columnsToRemove.Add(columnSchema);
                            }
                        }

                        foreach (Column columnToRemove in columnsToRemove)
                        {
                            this.Remove(columnToRemove);
                        }
                    }
                }
            }
        }

        public sealed class ColumnComponent : OracleSelectColumn
        {
            private SortOrder _sortOrder;

            public new SortOrder SortOrder
            {
                get
                {
                    return this._sortOrder;
                }
                set
                {
                    // Changed is raised only when the order actually differs.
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

            internal ColumnComponent(Column column, OracleSelectTable table, SortOrder order, ISqlContainer container)
                : base(column, table, container)
            {
                // Set through the property, so a fresh component starts out marked Changed;
                // constructors without an order use Ascending.
                this.SortOrder = order;
            }

            internal ColumnComponent(OracleSelectColumn value, ISqlContainer container)
                : this(value, SortOrder.Ascending, container)
            { }

            internal ColumnComponent(OracleSelectColumn value, SortOrder order, ISqlContainer container)
                : base(value, container)
            {
                this.SortOrder = order;
            }

            private string GetSortOrder()
            {
                // Any value other than Ascending renders as DESC.
                if (this.SortOrder == SortOrder.Ascending)
                {
                    return "ASC";
                }
                else
                {
                    return "DESC";
                }
            }

            protected override bool ComponentSqlBuilder()
            {
                bool success = false;

                // SQL is rebuilt only while Changed; otherwise the cached parts stand and the
                // method still reports success.
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    this.mSqlParts.Clear();

                    // The parts are the qualified column name followed by its sort keyword.
                    this.mSqlParts.Add(this.QualifiedName);
                    this.mSqlParts.Add(this.GetSortOrder());

                    if (container != null)
                    {
                        // Without a container the parts are still built but registered nowhere.
                        container.RegisterSql(this, this.mSqlParts.ToString());
                    }

                    success = true;
                    // Clearing Changed lets the next call skip the rebuild until the name or the
                    // order changes again.
                    this.Changed = false;
                }
                else
                {
                    success = true;
                }

                return success;
            }
        }
    }
}
