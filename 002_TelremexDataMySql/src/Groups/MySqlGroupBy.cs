/*
 * Builds the MySQL GROUP BY clause, with its optional HAVING part, as SQL text plus parameters
 * from a small tree of components. MySqlGroupBy owns one ColumnCollection and one MySqlHaving.
 * Each child hands its SQL and parameters back through RegisterSql and RegisterParameter, and the
 * parent keeps them in two CommandData slots. The ColumnCollection holds one ColumnComponent per
 * grouped column, builds each one and joins their texts. Each level keeps a Changed flag that
 * edits set, and ComponentSqlBuilder regenerates text only while the flag is set and clears it on
 * success.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Telremex;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Columns;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Conditions;
using Telremex.Data.MySql.Tables;

namespace Telremex.Data.MySql.Groups
{
    public sealed class MySqlGroupBy : GroupBy
    {
        /// <summary>
        /// Receives the SQL text and parameters that the ColumnCollection child registers through
        /// RegisterSql and RegisterParameter.
        /// </summary>
        private CommandData commandGroupBy;

        /// <summary>
        /// Receives the SQL text and parameters that the MySqlHaving child registers, kept apart
        /// from the column part so the two can be rebuilt and concatenated independently.
        /// </summary>
        private CommandData commandHaving;

        /// <summary>
        /// Assigned only in AddComponent, when a ColumnCollection that is not yet the current one
        /// is added.
        /// </summary>
        private ColumnCollection groupByColumns;

        private MySqlSelectTableCollection currentTables;

        /// <summary>
        /// Assigned only in AddComponent, when a MySqlHaving that is not yet the current one is
        /// added.
        /// </summary>
        private Having currentHaving;

        private bool changedGroupBy = false;

        private ParameterCollection parameters;

        /// <summary>
        /// Output buffers that ComponentSqlBuilder clears and refills on every rebuild before
        /// passing them to the container.
        /// </summary>
        private SqlTextBuilder sqlList;

        /// <summary>
        /// GROUP BY 语句组件中包含的列组件集合
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColumnCollection Columns
        {
            get
            {
                return this.groupByColumns;
            }
        }

        /// <summary>
        /// 获取 HAVING 语句组件
        /// </summary>
        public MySqlHaving Having
        {
            get
            {
                // Yields null if the stored Having is not a MySqlHaving.
                return this.GetHaving() as MySqlHaving;
            }
        }

        /// <summary>
        /// GROUP BY 语句组件是否包含列组件集合
        /// </summary>
        internal bool ContainsColumn
        {
            get
            {
                // A group with no columns builds to no GROUP BY text at all, even if a HAVING
                // component exists; see ComponentSqlBuilder.
                return ((IColumnCollection)groupByColumns).Count > 0;
            }
        }

        /// <summary>
        /// 初始化 MySqlGroupBy 类的新实例。
        /// </summary>
        /// <param name="tables">GROUP BY 语句使用的数据表集合</param>
        /// <param name="container">语句组件的容器</param>
        public MySqlGroupBy(MySqlSelectTableCollection tables, ISqlContainer container)
        {
            this.commandGroupBy = new CommandData();
            this.commandHaving = new CommandData();
            this.sqlList = new SqlTextBuilder();
            this.parameters = new ParameterCollection();

            // Runs before the children are created, so the column collection below receives the
            // table collection assigned here.
            InitCurrentTables(tables);

            // The new instances are not kept here: groupByColumns and currentHaving are set only
            // when these components come back through AddComponent with this object as their
            // container.
            new ColumnCollection(this.currentTables, this);
            // The HAVING component gets the column collection, which holds the table collection
            // used to look up columns for its conditions.
            new MySqlHaving(groupByColumns, this);

            this.SetSqlContainer(container);
        }

        /// <summary>
        /// 添加排序列
        /// </summary>
        /// <param name="column">用于排序的列</param>
        public override void By(Column column)
        {
            // A column added without an order sorts ascending, which renders as the bare column
            // name.
            By(column, SortOrder.Ascending);
        }

        /// <summary>
        /// 添加排序列
        /// </summary>
        /// <param name="column">添加的列</param>
        /// <param name="order">排序方式</param>
        public void By(Column column, SortOrder order)
        {
            // Adding a column already in the collection makes ColumnCollection.Add throw
            // ArgumentException.
            this.Columns.Add(column, order);
            // Marks the whole clause dirty so the next ComponentSqlBuilder call regenerates the
            // text.
            base.Changed = true;
        }

        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        protected override GroupByColumnCollection GetColumns()
        {
            return this.Columns;
        }

        protected override Having GetHaving()
        {
            return this.currentHaving;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Lists the two children in the order they are rendered: columns first, then HAVING.
            return new SqlComponentCollection(new ISqlComponent[] { this.Columns, this.Having });
        }

        /// <summary>
        /// 语句组件是否包含指定的语句组件
        /// </summary>
        /// <param name="component">要定位的语句组件</param>
        /// <returns>如果语句组件包含指定的语句组件时为 true，否则 为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                // Containment is decided by reference identity with the two owned children only;
                // equal but distinct instances do not count.
                if (component == this.Columns || component == this.Having)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 初始化数据表集合
        /// </summary>
        private void InitCurrentTables(MySqlSelectTableCollection tables)
        {
            // Reassigning the same table collection leaves the clause clean; only a different
            // instance forces a rebuild.
            if (this.currentTables != tables)
            {
                this.currentTables = tables;
                base.Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            if (component is ColumnCollection)
            {
                // Re-adding the current collection only refreshes its site when it has none or its
                // site belongs to another container; it does not mark the clause changed.
                if (component == this.Columns)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    // At most one column collection may be owned; a second, different instance is
                    // reported as an existing component.
                    if (this.Columns != null)
                    {
                        //不能有两个MySqlGroupBy.ColumnCollection实例。
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.groupByColumns = component as ColumnCollection;
                    component.Site = this.CreateSqlSite(component);
                    base.Changed = true;
                }
            }
            else if (component is MySqlHaving)
            {
                // Same rule as for the columns: re-adding the current HAVING only re-sites it if
                // needed.
                if (component == this.Having)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    // A second, different HAVING instance is rejected the same way a second column
                    // collection is.
                    if (this.Having != null)
                    {
                        //不能有两个MySqlHaving实例。
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.currentHaving = component as MySqlHaving;
                    component.Site = this.CreateSqlSite(component);
                    base.Changed = true;
                }
            }
            else
            {
                //该种类型的语句组件不能添加。
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                    new Type[] { typeof(MySqlGroupBy.ColumnCollection), typeof(MySqlHaving) });
            }
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                // The two owned children are fixed parts of the clause and are not removed through
                // this method.
                if (component == this.Columns || component == this.Having)
                {
                    //无法移除指定的语句项，没有包含在该语句组件中。
                    throw new KeyNotFoundException(string.Format("无法移除指定的语句项，没有包含在该语句组件中。component：[{0}]", component.GetType()));
                }
            }

            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                base.Changed = true;
            }

            return result;
        }

        /// <summary>
        /// 注册指定语句组件的 SQL 脚本
        /// </summary>
        /// <param name="component">语句组件</param>
        /// <param name="sql">SQL 脚本，在 Telremex.Data 类库中不进行有任何转换，所以应该传入适合当前数据库的有效 SQL 脚本。</param>
        /// <returns>如果成功注册 SQL 脚本则为 true，否则为 false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;

            // Routes by reference identity: text from the columns child and from the HAVING child
            // goes to separate slots, and any other component gets false.
            if (component == this.Columns)
            {
                this.commandGroupBy.SqlText = sql;
                result = true;
            }
            else if (component == this.Having)
            {
                this.commandHaving.SqlText = sql;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 注册指定语句组件的参数
        /// </summary>
        /// <param name="component">语句组件</param>
        /// <param name="parameters">参数数组</param>
        /// <returns>如果成功注册参数则为 true，否则为 false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;

            if (component == this.Columns)
            {
                // Clearing before AddRange replaces the previous set rather than appending to it,
                // so repeated builds do not pile up duplicate parameters.
                this.commandGroupBy.Parameters.Clear();
                this.commandGroupBy.Parameters.AddRange(parameters);
                result = true;
            }
            else if (component == this.Having)
            {
                this.commandHaving.Parameters.Clear();
                this.commandHaving.Parameters.AddRange(parameters);
                result = true;
            }

            return result;
        }

        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            // A change reported by either owned child marks the whole clause dirty; changes from
            // any other component are ignored.
            if (component == this.Columns)
            {
                base.Changed = true;
            }
            else if (component == this.Having)
            {
                base.Changed = true;
            }
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            // When nothing changed, the previously registered text stays in the container and the
            // call reports success without rebuilding.
            if (base.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();

                // Both buffers are reset first so output from an earlier build never leaks into
                // this one.
                this.sqlList.Clear();
                this.parameters.Clear();

                if (this.ContainsColumn)
                {
                    // Columns are built first and HAVING only if they succeed, so a failed column
                    // build leaves the HAVING slot with its earlier text.
                    result = ((ISqlComponent)this.Columns).SqlBuilder();
                    if (result)
                    {
                        result = ((ISqlComponent)this.Having).SqlBuilder();
                    }
                    if (result)
                    {
                        // The parts are added in a fixed order: the keyword, the joined column
                        // list, then the HAVING text. With columns a and b (descending) the column
                        // slot holds the entries a and b DESC.
                        this.sqlList.Add("GROUP BY");
                        this.sqlList.Add(this.commandGroupBy.SqlText);
                        this.sqlList.Add(this.commandHaving.SqlText);
                        // Parameters are merged in the same order as the text, group columns
                        // before HAVING, so positional order follows the SQL.
                        this.parameters.AddRange(this.commandGroupBy.Parameters);
                        this.parameters.AddRange(this.commandHaving.Parameters);
                    }
                }
                else
                {
                    // With no grouped columns, success means registering the cleared buffers,
                    // which removes any GROUP BY and HAVING output from the container.
                    result = true;
                }
                // On failure nothing is registered, and Changed stays set below, so a later call
                // rebuilds.
                if (result && container != null)
                {
                    container.RegisterSql(this, this.sqlList.ToString());
                    container.RegisterParameter(this, this.parameters.ToArray());
                }
                // The dirty flag is cleared only on success.
                base.Changed = !result;
            }
            else
            {
                result = true;
            }

            return result;
        }

        #region Nested Types

        /// <summary>
        /// MySQL GROUP BY 语句组件中的列组件。
        /// </summary>
        public sealed class ColumnComponent : MySqlSelectColumn
        {
            /// <summary>
            /// Changing this marks the component dirty so its next build renders the new order.
            /// </summary>
            private SortOrder sortOrder;

            /// <summary>
            /// 获取或设置列的排序方式
            /// </summary>
            public SortOrder SortOrder
            {
                get
                {
                    return this.sortOrder;
                }
                set
                {
                    // Setting the same value again leaves Changed untouched and avoids a needless
                    // rebuild.
                    if (this.sortOrder != value)
                    {
                        this.sortOrder = value;
                        base.Changed = true;
                    }
                }
            }

            /// <summary>
            /// Defaults to ascending and chains to the overload that takes an explicit order.
            /// </summary>
            internal ColumnComponent(Column column, MySqlSelectTable table, ISqlContainer container):
                this(column, table, SortOrder.Ascending, container)
            {
            }

            internal ColumnComponent(Column column, MySqlSelectTable table, SortOrder sortOrder, ISqlContainer container):
                base(column, table, container)
            {
                // Assigned through the property so the Changed bookkeeping in the setter applies.
                this.SortOrder = sortOrder;
            }

            /// <summary>
            /// Builds from an existing select column instead of a raw Column, again defaulting to
            /// ascending.
            /// </summary>
            internal ColumnComponent(MySqlSelectColumn column, ISqlContainer container):
                this(column, SortOrder.Ascending, container)
            {
            }

            internal ColumnComponent(MySqlSelectColumn column, SortOrder sortOrder, ISqlContainer container):
                base(column, container)
            {
                this.SortOrder = sortOrder;
            }

            private string GetOrder()
            {
                // Ascending maps to no suffix, since ascending is the default; every other order
                // renders as DESC.
                if (this.SortOrder == SortOrder.Ascending)
                {
                    return string.Empty;
                }
                else
                {
                    return "DESC";
                }
            }

            /// <summary>
            /// 组件的语句解析器
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool result = false;

                if (base.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    if (container != null)
                    {
                        // Ascending registers only the host name; any other order appends the
                        // suffix after a space. For a descending column whose host name is x, the
                        // registered text is "x DESC".
                        if (this.SortOrder == SortOrder.Ascending)
                        {
                            container.RegisterSql(this, base.HostName);
                        }
                        else
                        {
                            container.RegisterSql(this, string.Format("{0} {1}", base.HostName, this.GetOrder()));
                        }
                    }
                    // Succeeds even when no container is attached; the text is just not delivered
                    // anywhere.
                    result = true;

                    // Cleared after registering so the next build is skipped until SortOrder or
                    // the base state changes again.
                    base.Changed = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// 表示 MySQL 语句组件的 GROUP BY (MySQL 版)语句组件中的列组件集合。
        /// </summary>
        public sealed class ColumnCollection : GroupByColumnCollection
        {
            /// <summary>
            /// 与 GROUP BY 列一一对应的名称组件集合
            /// </summary>
            private MultiKeyValuePairCollection<Column, ContainerItem> columnCollection;

            /// <summary>
            /// 表示列名组合成的字符串。
            /// </summary>
            private SqlTextBuilder columnList;

            private MySqlSelectTableCollection currentTables;

            private ParameterCollection parameters;

            /// <summary>
            /// GROUP BY 语句使用的数据表集合（HAVING 条件据此查找列）
            /// </summary>
            internal MySqlSelectTableCollection Tables
            {
                // Exposed so the HAVING component can find columns in the same tables the grouping
                // uses.
                get
                {
                    return this.currentTables;
                }
            }

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public ColumnComponent this[Column column]
            {
                get
                {
                    // Returns null when the column is not grouped here or its component is not a
                    // ColumnComponent.
                    return GetColumnComponent(column) as ColumnComponent;
                }
            }

            /// <summary>
            /// Raised from RemoveComponent with a Remove action carrying the removed column.
            /// </summary>
            internal event NotifyCollectionChangedEventHandler CollectionChanged;

            /// <summary>
            /// GROUP BY 语句组件初始化时分配
            /// </summary>
            /// <param name="tables">GROUP BY 语句使用的数据表集合</param>
            /// <param name="container">包含列组件的 GROUP BY 语句组件</param>
            public ColumnCollection(MySqlSelectTableCollection tables, ISqlContainer container)
            {
                this.columnCollection = new MultiKeyValuePairCollection<Column, ContainerItem>();
                this.columnList = new SqlTextBuilder(",");
                this.parameters = new ParameterCollection();

                // Subscribes to the table collection's schema changes before the container is set,
                // so table removals are tracked from the start.
                InitCurrentTables(tables);

                this.SetSqlContainer(container);
            }

            public override void Add(Column column)
            {
                Add(column, SortOrder.Ascending);
            }

            /// <summary>
            /// 添加 GROUP BY 列
            /// </summary>
            /// <param name="column">标识列</param>
            /// <param name="order">排序方式</param>
            public void Add(Column column, SortOrder order)
            {
                // Duplicates are rejected up front; this guard and the one in AddComponent keep
                // exactly one component per Column key.
                if (this.columnCollection.Contains(column))
                {
                    //集合中已经包含该键。
                    throw new ArgumentException("column");
                }
                //建立列
                new ColumnComponent(column, this.GetCurrentTable(column), order, this);
            }

            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public void AddRange(Column[] columns)
            {
                MySqlSelectTable table = null;

                foreach (Column column in columns)
                {
                    // Unlike Add, columns that are already present are skipped silently, and new
                    // ones always get ascending order.
                    if (!this.columnCollection.Contains(column))
                    {
                        table = this.GetCurrentTable(column);
                        // Builds from the table's own select column for this schema column, not
                        // from the raw Column.
                        new ColumnComponent(table.Columns[column], this);
                    }
                }
            }

            /// <summary>
            /// 该方法用于清空集合，如要清空集合和集合包含的列，应调用Clear方法。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Clear()
            {
                // Empties the key map only; the removed components keep their sites and no
                // CollectionChanged event is raised.
                this.columnCollection.Clear();
                base.Changed = true;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Remove(Column column)
            {
                // Looks up the column's component and removes it by reference through
                // RemoveComponent, which also raises CollectionChanged.
                return RemoveComponent(this.columnCollection[column].Value.SqlComponent);
            }

            /// <summary>
            /// 确定集合中是否包含指定列
            /// </summary>
            /// <param name="column">要定位的列</param>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool Contains(Column column)
            {
                return this.columnCollection.Contains(column);
            }

            /// <summary>
            /// 获取一个使用此集合的枚举器
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override IEnumerator GetEnumerator()
            {
                // Enumerates the Column keys, not the ColumnComponent values.
                return this.columnCollection.Keys.GetEnumerator();
            }

            protected override DataFactory GetDataFactory()
            {
                return MySqlDataFactory.Instance;
            }

            protected override int GetItemsCount()
            {
                return this.columnCollection.Count;
            }

            protected override Telremex.Data.Common.ColumnComponent GetColumnComponent(Column column)
            {
                Telremex.Data.Common.ColumnComponent result = null;

                // Checks Contains before indexing so an unknown column yields null instead of
                // failing.
                if (this.columnCollection.Contains(column))
                {
                    result = this.columnCollection[column].Value.SqlComponent as Telremex.Data.Common.ColumnComponent;
                }
                return result;
            }

            /// <summary>
            /// 获取组件包含的所有Telremex.Data语句组件
            /// </summary>
            protected override SqlComponentCollection GetSqlComponentCollection()
            {
                List<ISqlComponent> components = new List<ISqlComponent>();
                // The null check lets this run while the constructor has not yet created the map.
                if (this.columnCollection != null)
                {
                    foreach (KeyValuePair<Column, ContainerItem> item in this.columnCollection)
                    {
                        components.Add(item.Value.SqlComponent);
                    }
                }
                return new SqlComponentCollection(components.ToArray());
            }


            private void InitCurrentTables(MySqlSelectTableCollection tables)
            {
                // Reassigning the same collection does nothing; a different one resets the
                // subscription and marks the collection dirty.
                if (this.currentTables != tables)
                {
                    // On a replacement, the current columns belong to the old tables, so they are
                    // cleared and the old handler is detached before switching.
                    if (this.currentTables != null)
                    {
                        this.Clear();
                        this.currentTables.FirstDataSchemaChanged -=
                            new NotifyCollectionChangedEventHandler(MySqlSelectTableCollection_CollectionChanged);
                    }
                    this.currentTables = tables;
                    this.currentTables.FirstDataSchemaChanged +=
                        new NotifyCollectionChangedEventHandler(MySqlSelectTableCollection_CollectionChanged);
                    base.Changed = true;
                }
            }

            protected override void AddComponent(ISqlComponent component)
            {
                Column columnSchema = null;
                ContainerItem item = null;

                // Only select columns are accepted, because the key is taken from their
                // ColumnSchema.
                if (component is MySqlSelectColumn)
                {
                    MySqlSelectColumn column = component as MySqlSelectColumn;
                    columnSchema = column.ColumnSchema;
                    item = new ContainerItem();
                    item.SqlComponent = component;
                }
                else
                {
                    //该种类型的语句组件不能添加。
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }

                if (columnSchema != null)
                {
                    // A second component for the same schema column is rejected with
                    // ArgumentException, matching the check in Add.
                    if (!this.columnCollection.Contains(columnSchema))
                    {
                        // The item is stored under the column key first, and the component is then
                        // linked to the same entry as a reference key.
                        this.columnCollection.Add(columnSchema, item);

                        // The site is attached between the two steps, so the component is wired to
                        // this container before its reference key is registered.
                        component.Site = this.CreateSqlSite(component);
                        this.columnCollection.AddRefKey(columnSchema, component);

                        base.Changed = true;
                    }
                    else
                    {
                        //集合中已经包含该键。
                        throw new ArgumentException("ColumnSchema");
                    }
                }
                else
                {
                    //初始化错误。
                    ExceptionHelper.ThrowInvalidComponent("ColumnSchema", component);
                }
            }

            protected override bool ContainsComponent(ISqlComponent component)
            {
                // Containment is tested by component reference, not by column.
                return this.columnCollection.ContainsRefKey(component);
            }

            protected override bool RemoveComponent(ISqlComponent component)
            {
                bool result = false;
                if (component != null)
                {
                    // Removal is by component reference; an unknown or null component leaves the
                    // collection unchanged and returns false.
                    result = this.columnCollection.RemoveWithKey(component);
                }
                if (result)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    // Listeners hear about the removal only if something subscribed and the
                    // component carries a column schema. The event reports the removed column at
                    // index 0.
                    if (this.CollectionChanged != null && component is MySqlSelectColumn)
                    {
                        NotifyCollectionChangedAction action = NotifyCollectionChangedAction.Remove;
                        int index = 0;
                        NotifyCollectionChangedEventArgs newArgs =
                            new NotifyCollectionChangedEventArgs(action, null, index,
                            new Column[] { (component as MySqlSelectColumn).ColumnSchema }, 0);
                        this.CollectionChanged(this, newArgs);
                    }
                    base.Changed = true;
                }

                return result;
            }

            /// <summary>
            /// 注册指定语句组件的 SQL 脚本
            /// </summary>
            /// <param name="component">语句组件</param>
            /// <param name="sql">SQL 脚本，在 Telremex.Data 类库中不进行有任何转换，所以应该传入适合当前数据库的有效 SQL 脚本。</param>
            /// <returns>如果成功注册 SQL 脚本则为 true，否则为 false。</returns>
            protected override bool RegisterSql(ISqlComponent component, string sql)
            {
                bool result = false;

                // Text is stored on the item's own CommandData, so each column keeps its last
                // rendered text between builds.
                if (this.columnCollection.ContainsRefKey(component))
                {
                    this.columnCollection.Key[component].Value.CommandData.SqlText = sql;
                    result = true;
                }

                return result;
            }

            /// <summary>
            /// 注册指定语句组件的参数
            /// </summary>
            /// <param name="component">语句组件</param>
            /// <param name="parameters">参数数组</param>
            /// <returns>如果成功注册参数则为 true，否则为 false。</returns>
            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
            {
                bool result = false;

                if (this.columnCollection.ContainsRefKey(component))
                {
                    // The stored parameters are replaced, not appended, on every registration.
                    ContainerItem item = this.columnCollection.Key[component].Value;
                    item.CommandData.Parameters.Clear();
                    item.CommandData.Parameters.AddRange(parameters);
                    result = true;
                }

                return result;
            }

            protected override bool ComponentSqlBuilder()
            {
                bool result = true;
                if (base.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    this.columnList.Clear();
                    this.parameters.Clear();

                    // Builds every column first and stops at the first failure, so partial output
                    // is never joined or registered.
                    foreach (KeyValuePair<Column, ContainerItem> item in this.columnCollection)
                    {
                        result = item.Value.SqlComponent.SqlBuilder();
                        if (!result)
                        {
                            break;
                        }
                    }

                    if (result)
                    {
                        foreach (KeyValuePair<Column, ContainerItem> item in this.columnCollection)
                        {
                            // Only non-empty texts are joined, so a column that registered no text
                            // leaves no stray separator.
                            if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText))
                            {
                                this.columnList.Add(item.Value.CommandData.SqlText);
                            }
                            // Parameters are gathered in column order so they line up with the
                            // joined text.
                            if (item.Value.CommandData.Parameters != null)
                            {
                                this.parameters.AddRange(item.Value.CommandData.Parameters);
                            }
                        }

                        if (container != null)
                        {
                            container.RegisterSql(this, this.columnList.ToString());
                            container.RegisterParameter(this, this.parameters.ToArray());
                        }
                    }
                    // A failed build leaves the collection dirty so the next call tries again.
                    base.Changed = !result;
                }
                else
                {
                    result = true;
                }

                return result;
            }

            internal bool EqualsInDataSchema(Column column)
            {
                bool result = false;
                if (this.columnCollection.Count > 0)
                {
                    // Returns true as soon as any grouped column matches in data schema; an empty
                    // collection yields false.
                    foreach (Column item in this.columnCollection.Keys)
                    {
                        result = column.EqualsInDataSchema(item);
                        if (result) break;
                    }
                }
                return result;
            }

            private Telremex.Data.MySql.Tables.MySqlSelectTable GetCurrentTable(Column columnSchema)
            {
                MySqlSelectTable result = null;
                try
                {
                    // Tables are looked up by the column's data schema.
                    result = this.currentTables[columnSchema.DataSchema];
                }
                catch
                {
                    //集合中未包含关键字为"{0}"的项。
                    throw new KeyNotFoundException(string.Format("集合中未包含关键字为'{0}'的项。",
                        columnSchema.Name));
                }
                return result;
            }

            private void MySqlSelectTableCollection_CollectionChanged(object sender,
                NotifyCollectionChangedEventArgs e)
            {
                // Only removals are handled; other table collection changes leave the grouping
                // alone.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> removedColumns = new List<Column>();

                    List<Column> removeKeys = new List<Column>();

                    // Collects every schema column of each removed table.
                    foreach (KeyValuePair<object, MySqlSelectTableCollection.SelectTableData> oldItem in e.OldItems)
                    {
                        foreach (Column item in oldItem.Value.TableComponent.Columns.Schema)
                        {
                            removedColumns.Add(item);
                        }
                    }

                    if (removedColumns.Count > 0)
                    {
                        // Matching keys are first copied into a separate list, because removing
                        // from columnCollection while enumerating its keys would break the
                        // enumeration.
                        foreach (Column key in this.columnCollection.Keys)
                        {
                            if (removedColumns.Contains(key))
                            {
                                removeKeys.Add(key);
                            }
                        }
                        foreach (Column key in removeKeys)
                        {
                            // Each removal goes through Remove, so it clears the site, raises
                            // CollectionChanged and marks the collection dirty.
                            this.Remove(key);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
