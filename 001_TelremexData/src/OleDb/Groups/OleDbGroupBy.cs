/*
 * Builds the GROUP BY part of an OLE DB SELECT statement from a set of grouping columns and a
 * HAVING criterion. The outer class owns one column collection and one having component. It
 * receives their SQL text and parameters through RegisterSql and RegisterParameter, then joins
 * them behind the "GROUP BY" keyword in ComponentSqlBuilder and passes the result to its own
 * container. The nested ColumnCollection keys its column components by column schema, builds each
 * one, joins their SQL with commas and reports upward in the same way. Both levels rebuild only
 * while Changed is set, and the collection listens to the SELECT tables collection so that
 * grouping columns are removed along with their table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Conditions;
using Telremex.Data.OleDb.Common;
using Telremex.Data.OleDb.Tables;

namespace Telremex.Data.OleDb.Groups
{
    /// <summary>
    /// Represent a OLE DB GROUP BY clause.
    /// </summary>
    public sealed class OleDbGroupBy : GroupBy
    {
        #region Private Members

        /// <summary>
        /// Holds the SQL text and parameters most recently registered by the columns collection;
        /// ComponentSqlBuilder reads them after building that collection.
        /// </summary>
        private CommandData CmdSql;
        /// <summary>
        /// Holds the SQL text and parameters most recently registered by the having component,
        /// which are appended after the column list.
        /// </summary>
        private CommandData CmdCount;
        private OleDbGroupBy.ColumnCollection columns;
        private OleDbSelectTableCollection tables;
        private Having cmpHaving;
        /// <summary>
        /// Reusable output buffer for the whole clause, cleared at the start of every rebuild
        /// together with adsParameter.
        /// </summary>
        private SqlTextBuilder strCommand;
        private ParameterCollection adsParameter;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the OLE DB GROUP BY clause's columns collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbGroupBy.ColumnCollection Columns
        {
            get
            {
                return columns;
            }
        }

        /// <summary>
        /// Gets the OLE DB GROUP BY clause's having criterion.
        /// </summary>
        public OleDbHaving Having
        {
            get
            {
                return GetHaving() as OleDbHaving;
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// True when at least one grouping column exists. With none, ComponentSqlBuilder registers
        /// empty text instead of a bare "GROUP BY" keyword.
        /// </summary>
        internal bool GroupByContainer
        {
            get
            {
                return (((IColumnCollection)columns).Count > 0);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="OleDbGroupBy"/> object with the specified SELECT tables collection and data container.
        /// </summary>
        /// <param name="tables">SELECT tables collection which contains a referenced SELECT table.</param>
        /// <param name="container">The data container object which contains this GROUP BY clause.</param>
        public OleDbGroupBy(OleDbSelectTableCollection tables, ISqlContainer container)
        {
            this.CmdSql = new CommandData();
            this.CmdCount = new CommandData();
            this.strCommand = new SqlTextBuilder();
            this.adsParameter = new ParameterCollection();

            // Order matters here: tables must be set before the column collection is created
            // because it receives this.tables, and the column collection must exist before the
            // having component, which takes it as an argument.
            this.SetTables(tables);
            this.SetSqlContainer(container);
            this.columns = new OleDbGroupBy.ColumnCollection(this.tables, this);
            this.cmpHaving = new OleDbHaving(this.columns, this);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends a column to the SQL GROUP BY clause.
        /// </summary>
        /// <param name="column">The column you want to append to the SQL GROUP BY clause.</param>
        public override void By(Column column)
        {
            // Sets Changed so that the next ComponentSqlBuilder call regenerates the clause
            // instead of returning early.
            this.columns.Add(column);
            this.Changed = true;
        }

        #endregion

        #region Protected Methods

        protected override GroupByColumnCollection GetColumns()
        {
            return this.columns;
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        protected override Having GetHaving()
        {
            return this.cmpHaving;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The two owned children are returned in a fixed order: columns first, then having.
            return new SqlComponentCollection(new ISqlComponent[] { this.columns, this.cmpHaving });
        }

        #endregion

        #region Components Management

        #region SQL Components Operation

        #region Private Methods

        private void SetTables(OleDbSelectTableCollection tables)
        {
            // The comparison is by reference, so assigning the same collection again does not mark
            // the clause for rebuild.
            if (this.tables != tables)
            {
                this.tables = tables;
                this.Changed = true;
            }
        }

        #endregion

        /// <summary>
        /// Only the two child kinds are accepted. Passing the instance already held only re-sites
        /// it when its site is missing or points to another container. A different instance is
        /// accepted only when that slot is empty; otherwise ThrowComponentExists is called. Because
        /// the constructor fills both slots, that path applies to any replacement attempted after
        /// construction.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is OleDbGroupBy.ColumnCollection)
            {
                if (component == this.columns)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.columns = component as OleDbGroupBy.ColumnCollection;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else if (component is OleDbHaving)
            {
                if (component == this.cmpHaving)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.cmpHaving != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.cmpHaving = component as OleDbHaving;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                // Any other component type is rejected, and the call lists the two types this
                // container accepts.
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[]
                {
                    typeof(OleDbGroupBy.ColumnCollection), typeof(OleDbHaving)
                });
            }
        }

        /// <summary>
        /// Membership is decided by reference identity against the two owned children; null gives
        /// false.
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            bool ret = false;
            if (component != null)
            {
                if (component == this.columns || component == this.cmpHaving)
                {
                    ret = true;
                }
            }
            return ret;
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool ret = false;
            if (component != null)
            {
                // Both owned children are permanent parts of the clause, so an attempt to remove
                // either one is passed to ThrowComponentNotRemovable.
                if (component == this.columns || component == this.cmpHaving)
                {
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
            }
            if (ret)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return ret;
        }

        #endregion

        #region SQL Components Containor

        /// <summary>
        /// Children call this while they build to deposit their SQL into the matching slot. The
        /// method returns false for any other component and leaves both slots untouched.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool ret = false;
            if (component == this.columns)
            {
                this.CmdSql.SqlText = sql;
                ret = true;
            }
            else if (component == this.cmpHaving)
            {
                this.CmdCount.SqlText = sql;
                ret = true;
            }
            return ret;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool ret = false;
            if (component == this.columns)
            {
                // The list is cleared before the range is added so that repeated builds replace
                // the earlier parameters instead of piling up duplicates.
                this.CmdSql.Parameters.Clear();
                this.CmdSql.Parameters.AddRange(parameters);
                ret = true;
            }
            else if (component == this.cmpHaving)
            {
                this.CmdCount.Parameters.Clear();
                this.CmdCount.Parameters.AddRange(parameters);
                ret = true;
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// A change reported by either owned child marks the whole clause dirty. Notifications from
        /// any other component are ignored.
        /// </summary>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            if (component == this.columns)
            {
                this.Changed = true;
            }
            else if (component == this.cmpHaving)
            {
                this.Changed = true;
            }
        }

        /// <summary>
        /// The columns are built first, and the having component is built only if that succeeds.
        /// Each child writes its result back through RegisterSql and RegisterParameter into CmdSql
        /// and CmdCount.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool ret = false;
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                this.strCommand.Clear();
                this.adsParameter.Clear();

                if (this.GroupByContainer)
                {
                    ret = ((ISqlComponent)this.columns).SqlBuilder();
                    if (ret)
                    {
                        ret = ((ISqlComponent)this.cmpHaving).SqlBuilder();
                    }
                    if (ret)
                    {
                        // Text and parameters are added in the same order (keyword, column list,
                        // having text), so positional OLE DB parameter markers line up with the
                        // parameter array sent to the container.
                        this.strCommand.Add("GROUP BY");
                        this.strCommand.Add(this.CmdSql.SqlText);
                        this.strCommand.Add(this.CmdCount.SqlText);
                        this.adsParameter.AddRange(this.CmdSql.Parameters);
                        this.adsParameter.AddRange(this.CmdCount.Parameters);
                    }
                }
                else
                {
                    // An empty GROUP BY still counts as a successful build. The cleared buffers
                    // are registered, so the container receives empty text and no parameters.
                    ret = true;
                }
                // Without a container the build still succeeds and Changed is cleared, but the
                // result stays only in strCommand and adsParameter.
                if (ret && container != null)
                {
                    container.RegisterSql(this, this.strCommand.ToString());
                    container.RegisterParameter(this, this.adsParameter.ToArray());
                }
                // Changed is cleared only when the build succeeded, so a failed build is tried
                // again on the next call.
                if (ret)
                {
                    this.Changed = false;
                }
            }
            else
            {
                ret = true;
            }
            return ret;
        }
        #endregion

        #region Groups Columns Operation

        /// <summary>
        /// A SELECT column used as a grouping entry. Its build registers only its SqlPath, so in
        /// the GROUP BY list it appears as a plain column reference.
        /// </summary>
        private sealed class OleDbSchemaGroupByColumn : OleDbSelectColumn
        {
            internal OleDbSchemaGroupByColumn(Column column, OleDbSelectTable table, ISqlContainer container) : base(column, table, container)
            {

            }

            internal OleDbSchemaGroupByColumn(OleDbSelectColumn column, ISqlContainer container) : base(column, container)
            {

            }

            /// <summary>
            /// Registers only the SqlPath and never any parameters. It returns true in every branch
            /// and clears Changed even when no container is attached.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool ret = false;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, this.SqlPath);
                    }
                    ret = true;
                    this.Changed = false;
                }
                else
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// Represent a columns collection of OLE DB GROUP BY clause.
        /// </summary>
        public sealed class ColumnCollection : GroupByColumnCollection
        {
            #region Events

            /// <summary>
            /// Raised by RemoveComponent with a Remove action that carries the removed column's
            /// source column.
            /// </summary>
            internal event NotifyCollectionChangedEventHandler TablesChanged;

            #endregion

            #region Private Members

            /// <summary>
            /// Maps each column schema to a ContainerItem that holds the column component and its
            /// registered CommandData. A reference key per component also allows lookup by
            /// component through ContainsRefKey, Key[component] and RemoveWithKey.
            /// </summary>
            private MultiKeyValuePairCollection<Column, ContainerItem> columns;
            private OleDbSelectTableCollection tables;
            private SqlTextBuilder strCommand;
            private ParameterCollection adsParameter;

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets the OLE DB column object with the specified column schema.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new OleDbSelectColumn this[Column column]
            {
                get
                {
                    return this.GetColumnComponent(column) as OleDbSelectColumn;
                }
            }

            #endregion

            #region Constructor

            /// <summary>
            /// Creates a new instance of <see cref="ColumnCollection"/> object with the specified references SELECT tables collection and data container.
            /// </summary>
            /// <param name="tables">References SELECT tables collection.</param>
            /// <param name="container">The data container object which contains this columns collection.</param>
            public ColumnCollection(OleDbSelectTableCollection tables, ISqlContainer container)
            {
                this.columns = new MultiKeyValuePairCollection<Column, ContainerItem>();
                // The comma separator makes the registered column paths form the comma-separated
                // list that follows GROUP BY.
                this.strCommand = new SqlTextBuilder(",");
                this.adsParameter = new ParameterCollection();

                this.SetTables(tables);
                this.SetSqlContainer(container);
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Appends a table column to the OLE DB GROUP BY clause.
            /// </summary>
            /// <param name="column">A <see cref="Column"/> instance identifying a table column to append to the OLE DB GROUP BY clause.</param>
            public override void Add(Column column)
            {
                // Duplicates are detected by column schema, and a repeated column is passed to
                // ThrowColumnExists.
                if(this.columns.Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }

                // Finds the SELECT table that owns the column's data schema, then takes that
                // table's select column for the column as the base of the grouping column.
                OleDbSelectTable reference = this.GetReferenceSelectTable(column);
                OleDbSchemaGroupByColumn groupColumn = new OleDbSchemaGroupByColumn(reference.Columns[column], this);
            }

            /// <summary>
            /// Unlike Add, this skips columns that are already grouped instead of raising an error.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public void AddRange(Column[] columns)
            {
                OleDbSelectTable reference = null;
                foreach (Column column in columns)
                {
                    if (!this.columns.Contains(column))
                    {
                        reference = this.GetReferenceSelectTable(column);
                        OleDbSchemaGroupByColumn groupColumn = new OleDbSchemaGroupByColumn(reference.Columns[column], this);
                    }
                }
            }

            /// <summary>
            /// Empties the map directly. The removed components keep their sites and TablesChanged
            /// is not raised; only RemoveComponent does those things.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Clear()
            {
                this.columns.Clear();
                this.Changed = true;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Remove(Column column)
            {
                // Looks up the component stored under the schema and routes through
                // RemoveComponent, so the site is cleared and listeners are notified. Returns
                // false when the column is not grouped.
                return this.columns.Contains(column) && this.RemoveComponent(this.columns[(object)column].Value.SqlComponent);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool Contains(Column column)
            {
                return this.columns.Contains(column);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override IEnumerator GetEnumerator()
            {
                // Enumerates the column schemas used as keys, not the column components.
                return this.columns.Keys.GetEnumerator();
            }

            #endregion

            #region Protected Methods

            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            protected override int GetItemsCount()
            {
                return this.columns.Count;
            }

            /// <summary>
            /// Returns null when the column is not grouped. The indexer passes that null straight
            /// through its as-cast.
            /// </summary>
            protected override ColumnComponent GetColumnComponent(Column column)
            {
                ColumnComponent ret = null;
                if (this.columns.Contains(column))
                {
                    ret = this.columns[(object)column].Value.SqlComponent as ColumnComponent;
                }
                return ret;
            }

            /// <summary>
            /// Components come out in the map's enumeration order, which is the same order
            /// ComponentSqlBuilder uses to join the column list.
            /// </summary>
            protected override SqlComponentCollection GetSqlComponentCollection()
            {
                List<ISqlComponent> list = new List<ISqlComponent>();
                if (this.columns != null)
                {
                    foreach (KeyValuePair<Column, ContainerItem> pair in this.columns)
                    {
                        list.Add(pair.Value.SqlComponent);
                    }
                }
                return new SqlComponentCollection(list.ToArray());
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Switching to a different tables collection first clears the existing grouping
            /// columns and detaches the old handler. The first call only subscribes. The new
            /// collection must be non-null because the handler is attached to it directly.
            /// </summary>
            private void SetTables(OleDbSelectTableCollection tables)
            {
                if (this.tables != tables)
                {
                    if (this.tables != null)
                    {
                        this.Clear();
                        this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
                    }
                    this.tables = tables;
                    this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
                    this.Changed = true;
                }
            }

            /// <summary>
            /// Any exception from the table lookup, including a missing schema, is turned into a
            /// column-not-found error that names the column.
            /// </summary>
            private OleDbSelectTable GetReferenceSelectTable(Column column)
            {
                OleDbSelectTable getTable = null;
                try
                {
                    getTable = this.tables[column.DataSchema];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }
                return getTable;
            }

            #endregion

            /// <summary>
            /// Only OleDbSelectColumn components are accepted, keyed by their ColumnSchema. A null
            /// schema goes to ThrowInvalidPropertyValue and an existing key goes to
            /// ThrowColumnExists. The map entry is added before the site is created, and the
            /// reference key is registered afterwards so that RegisterSql can later find the item
            /// by component.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                Column key = null;
                ContainerItem value = null;
                if (component is OleDbSelectColumn)
                {
                    OleDbSelectColumn column = component as OleDbSelectColumn;
                    key = column.ColumnSchema;
                    value = new ContainerItem();
                    value.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }
                if (key != null)
                {
                    if (!this.columns.Contains(key))
                    {
                        this.columns.Add(key, value);
                        component.Site = this.CreateSqlSite(component);
                        this.columns.AddRefKey(key, component);
                        this.Changed = true;
                    }
                    else
                    {
                        ExceptionHelper.ThrowColumnExists("component");
                    }
                }
                else
                {
                    ExceptionHelper.ThrowInvalidPropertyValue("component", "ColumnSchema", component, null);
                }
            }

            protected override bool ContainsComponent(ISqlComponent component)
            {
                // Checks the reference key, so membership means this exact component object, not
                // merely a column with the same schema.
                bool ret = this.columns.ContainsRefKey(component);
                return ret;
            }

            /// <summary>
            /// Removal goes by component reference. On success the site is cleared and listeners
            /// receive a Remove event with start index 0 and the column's source column as the
            /// single old item; the collection is then marked for rebuild. An unknown or null
            /// component returns false with no side effects.
            /// </summary>
            protected override bool RemoveComponent(ISqlComponent component)
            {
                bool ret = false;
                if (component != null)
                {
                    ret = this.columns.RemoveWithKey(component);
                }
                if (ret)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    if (this.TablesChanged != null && component is OleDbSelectColumn)
                    {
                        NotifyCollectionChangedAction action = NotifyCollectionChangedAction.Remove;
                        int index = 0;
                        Column[] cols = new Column[]
                        {
                            (component as OleDbSelectColumn).ColumnSchema.SourceColumn
                        };
                        NotifyCollectionChangedEventArgs eventargs = new NotifyCollectionChangedEventArgs(action, (IList)null, index, cols, 0);
                        this.TablesChanged(this, eventargs);
                    }
                    this.Changed = true;
                }
                return ret;
            }

            /// <summary>
            /// Stores the child's SQL in that child's own ContainerItem. Returns false for
            /// components this collection does not hold.
            /// </summary>
            protected override bool RegisterSql(ISqlComponent component, string sql)
            {
                bool isRef = this.columns.ContainsRefKey(component);
                if (isRef)
                {
                    this.columns.Key[component].Value.CommandData.SqlText = sql;
                }
                return isRef;
            }

            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
            {
                bool isRef = this.columns.ContainsRefKey(component);
                if (isRef)
                {
                    // The item's parameter list is replaced, not appended to, so rebuilding a
                    // column does not duplicate its parameters.
                    ContainerItem item = this.columns.Key[component].Value;
                    item.CommandData.Parameters.Clear();
                    item.CommandData.Parameters.AddRange(parameters);
                }
                return isRef;
            }

            /// <summary>
            /// Works in two passes. First every column is built, stopping at the first failure.
            /// Only when all of them succeed are the registered texts and parameters gathered. For
            /// example, two columns registering "T.A" and "T.B" are joined with the comma separator
            /// as "T.A,T.B". Columns with empty text are skipped so they do not leave stray
            /// separators.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool ret = true;
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    this.strCommand.Clear();
                    this.adsParameter.Clear();
                    foreach (KeyValuePair<Column, ContainerItem> pair in this.columns)
                    {
                        ret = pair.Value.SqlComponent.SqlBuilder();
                        if (!ret)
                        {
                            break;
                        }
                    }
                    if (ret)
                    {
                        foreach (KeyValuePair<Column, ContainerItem> pair in this.columns)
                        {
                            if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText))
                            {
                                this.strCommand.Add(pair.Value.CommandData.SqlText);
                            }
                            if (pair.Value.CommandData.Parameters != null)
                            {
                                this.adsParameter.AddRange(pair.Value.CommandData.Parameters);
                            }
                        }
                        if (container != null)
                        {
                            container.RegisterSql(this, this.strCommand.ToString());
                            container.RegisterParameter(this, this.adsParameter.ToArray());
                        }
                    }
                    // On failure Changed stays set, so the next call tries the whole build again.
                    if (ret)
                    {
                        this.Changed = false;
                    }
                }
                else
                {
                    ret = true;
                }
                return ret;
            }

            /// <summary>
            /// Matches with EqualsInDataSchema instead of the map's own key lookup, so a column
            /// that refers to the same data schema column counts as present. An empty collection
            /// returns false.
            /// </summary>
            internal bool KeysExisted(Column column)
            {
                bool ret = false;
                if (this.columns.Count > 0)
                {
                    foreach (Column srcColumn in this.columns.Keys)
                    {
                        ret = column.EqualsInDataSchema(srcColumn);
                        if (ret)
                        {
                            break;
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// Reacts only to Remove actions on the tables collection. It gathers the schema
            /// columns of every removed table, then finds grouping columns whose SourceColumn is
            /// one of them. Other actions are ignored.
            /// </summary>
            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                if (args.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> selCols = new List<Column>();
                    List<Column> grpCols = new List<Column>();
                    foreach (KeyValuePair<object, OleDbSelectTableCollection.TableBuilderData> pair in args.OldItems)
                    {
                        foreach (Column selCol in pair.Value.Table.Columns.Schema)
                        {
                            selCols.Add(selCol);
                        }
                    }
                    if (selCols.Count > 0)
                    {
                        foreach (Column grpCol in this.columns.Keys)
                        {
                            if (selCols.Contains(grpCol.SourceColumn))
                            {
                                grpCols.Add(grpCol);
                            }
                        }
                        // Removal happens in a separate loop after the keys have been enumerated,
                        // because Remove changes the map that the previous loop walks.
                        foreach (Column grpCol in grpCols)
                        {
                            this.Remove(grpCol);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
