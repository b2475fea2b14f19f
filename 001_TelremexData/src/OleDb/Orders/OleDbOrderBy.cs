/*
 * Builds the ORDER BY clause of an OleDb select. OleDbOrderBy owns one ColumnCollection, and each
 * of its ColumnComponent items pairs a selected column with a sort direction. Building runs
 * bottom-up. Each ColumnComponent renders its path and ASC or DESC and registers that text with
 * the collection. The collection joins its items' texts and registers the result with
 * OleDbOrderBy, which puts ORDER BY in front and registers the clause with its own container.
 * Every level rebuilds only while its Changed flag is set, and the collection drops order columns
 * whose select table is removed from the table collection.
 */
namespace Telremex.Data.OleDb.Orders
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.ComponentModel;
    using Telremex;
    using Telremex.Collections;
    using Telremex.Collections.Generic;
    using Telremex.Data;
    using Telremex.Data.Common;
    using Telremex.Data.OleDb.Columns;
    using Telremex.Data.OleDb.Common;
    using Telremex.Data.OleDb.Tables;

    /// <summary>
    /// 提供对数据结果集进行指定属性排序的功能。
    /// </summary>
    /// <seealso cref="Telremex.Data.Common.OrderBy" />
    public sealed class OleDbOrderBy : OrderBy
    {
        #region Fields

        /// <summary>
        /// Holds the SQL text and parameters that the order column collection passes in through
        /// RegisterSql and RegisterParameter; ComponentSqlBuilder reads them back right after
        /// asking the collection to build.
        /// </summary>
        private CommandData m_CommandData;

        /// <summary>
        /// The only child component; it becomes null after RemoveComponent, and from then on the
        /// clause builds as empty text.
        /// </summary>
        private ColumnCollection m_ColOrderByColumns;

        /// <summary>
        /// Select columns that order columns are resolved against; stored here so the collection
        /// can be created from it and later updated by SetColumns.
        /// </summary>
        private OleDbSelectFromColumnCollection m_ColSelectColumns;

        /// <summary>
        /// Select tables used to find each order column's table; stored here so the collection can
        /// be created from it and later updated by SetTables.
        /// </summary>
        private OleDbSelectTableCollection m_ColSelectTables;

        /// <summary>
        /// Parameters gathered for the whole clause; cleared at the start of every rebuild so
        /// earlier builds do not accumulate.
        /// </summary>
        private ParameterCollection m_Parameters;

        /// <summary>
        /// Holds the clause text being assembled; cleared at the start of every rebuild.
        /// </summary>
        private SqlTextBuilder m_Wheres;

        #endregion

        #region Indexed properties

        /// <summary>
        /// 指定排序属性列名的集合。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ColumnCollection Columns
        {
            // Yields null when no collection is attached, because the cast of a null GetColumns
            // result is null; SetColumns and SetTables check for this before forwarding values.
            get { return this.GetColumns() as ColumnCollection; }
        }
        #endregion

        #region Non-public properties

        internal bool IsGenerateModeColumns
        {
            // True only when a collection exists and holds at least one column; when false the
            // builder emits no ORDER BY keyword at all rather than a bare one.
            get { return this.m_ColOrderByColumns != null && ((IColumnCollection)this.m_ColOrderByColumns).Count > 0; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// 初始化 <see cref="OleDbOrderBy" /> 类的新实例。
        /// </summary>
        /// <param name="columns"><see cref="Telremex.Data.OleDb.Columns.OleDbSelectFromColumnCollection" /> 类型的列名集合。</param>
        /// <param name="tables"><see cref="Telremex.Data.OleDb.Tables.OleDbSelectTableCollection" /> 类型的表名集合。</param>
        /// <param name="container"><see cref="Telremex.Data.ISqlContainer" /> 类型的容器对象。</param>
        /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
        public OleDbOrderBy(OleDbSelectFromColumnCollection columns, OleDbSelectTableCollection tables, ISqlContainer container) : base()
        {
            this.m_CommandData = new CommandData();
            this.m_Wheres = new SqlTextBuilder();
            this.m_Parameters = new ParameterCollection();
            // At this point m_ColOrderByColumns is still null, so SetColumns and SetTables only
            // store their values. The collection created last reads them from the fields, and it
            // receives this object as its container, so its registrations arrive in RegisterSql
            // and RegisterParameter below.
            this.SetColumns(columns);
            this.SetTables(tables);
            this.SetSqlContainer(container);
            this.m_ColOrderByColumns = new ColumnCollection(this.m_ColSelectColumns, this.m_ColSelectTables, this);
        }

        #endregion

        #region Method

        /// <summary>
        /// 以升序排列指定的列。
        /// </summary>
        /// <param name="column"><see cref="Telremex.Data.OleDb.OleDbColumn" /> 类型的列名。</param>
        /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
        /// <overloads>
        /// <summary>
        /// 指定升序或者降序排列的列。
        /// </summary>
        /// </overloads>
        public override void By(Column column)
        {
            // Sorts ascending through the two-argument overload and drops its chaining return
            // value.
            this.By(column, SortOrder.Ascending);
        }

        /// <summary>
        /// 以指定的排序方式排列指定的列。
        /// </summary>
        /// <param name="column"><see cref="Telremex.Data.OleDb.OleDbColumn" /> 类型的列名。</param>
        /// <param name="order"><see cref="Telremex.Data.SortOrder" /> 类型的枚举之一。</param>
        /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">参数值不在有效范围之内。</exception>
        /// <overloads>
        /// <summary>
        /// 以指定的排序方式排列指定的列。
        /// </summary>
        /// </overloads>
        public OleDbOrderBy By(Column column, SortOrder order)
        {
            // The collection reports ThrowColumnExists for a column it already holds, so sorting
            // by the same column twice fails here; otherwise Changed is set so the next build
            // regenerates the clause, and this is returned for chained calls.
            this.m_ColOrderByColumns.Add(column, order);
            this.Changed = true;
            return this;
        }

        /// <summary>
        /// 获取指定的适用的数据提供程序。
        /// </summary>
        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// 获取 Sql 标准组件的只读集合。
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The order column collection is the only SQL component of this object, wrapped as a
            // one-item array.
            return new SqlComponentCollection(new ISqlComponent[]
            {
                this.m_ColOrderByColumns
            });
        }

        /// <summary>
        /// 获取记录排序时所依据的列的集合。
        /// </summary>
        protected override OrderByColumnCollection GetColumns()
        {
            return this.m_ColOrderByColumns;
        }

        /// <summary>
        /// Assigns only on a real change and forwards the value to the attached collection, whose
        /// Columns setter clears its order columns when a non-null set is replaced.
        /// </summary>
        private void SetColumns(OleDbSelectFromColumnCollection value)
        {
            if (this.m_ColSelectColumns != value)
            {
                this.m_ColSelectColumns = value;

                if (this.Columns != null)
                {
                    this.Columns.Columns = value;
                }
            }
        }

        /// <summary>
        /// Assigns only on a real change and forwards to the collection, whose Tables setter clears
        /// its order columns and moves its table-removal handler to the new table collection.
        /// </summary>
        private void SetTables(OleDbSelectTableCollection value)
        {
            if (this.m_ColSelectTables != value)
            {
                this.m_ColSelectTables = value;

                if (this.Columns != null)
                {
                    this.Columns.Tables = value;
                }
            }
        }

        /// <summary>
        /// 向指定的排序组件添加约束集。
        /// </summary>
        /// <param name="component"><see cref="Telremex.Data.ISqlComponent" /> 类型的实例，该实例将被添加约束或转换。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only a ColumnCollection is accepted, and adding the one already held does nothing. A
            // different collection replaces the current one, receives a site from this object and
            // marks the clause for rebuilding. Any other component type goes to
            // ThrowInvalidComponent.
            if (component is ColumnCollection)
            {
                if (this.m_ColOrderByColumns != component)
                {
                    this.m_ColOrderByColumns = (component as ColumnCollection);
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// 获取一个值，该值指示当前的排序集合是否包含指定的 Sql 组件。
        /// </summary>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return (component == this.m_ColOrderByColumns);
        }

        /// <summary>
        /// 从指定的排序组件移除约束。
        /// </summary>
        /// <param name="component"><see cref="Telremex.Data.ISqlComponent" /> 类型的实例，该实例将被移除约束。</param>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool bResult = false;

            // Only the collection currently held can be removed. It is cleared from the field and
            // its site detached, and Changed is set so the next build registers an empty clause.
            // Any other component returns false and changes nothing.
            if (component == this.m_ColOrderByColumns)
            {
                this.m_ColOrderByColumns = null;
                bResult = true;
            }

            if (bResult)
            {
                // 移去相关的组件所映射的 Sql 模块。
                if (component.Site != null)
                {
                    component.Site = null;
                }

                this.Changed = true;
            }

            return bResult;
        }

        /// <summary>
        /// 注册指定的 Sql 组件到当前的数据操纵组件中。
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool bResult = false;

            // Text from any component other than the current collection is refused with false, so
            // a collection that has been replaced cannot overwrite the stored text.
            if (component == this.m_ColOrderByColumns)
            {
                this.m_CommandData.SqlText = sql;
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// 注册指定的 Sql 组件的参数到当前的数据操纵组件中。
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool bResult = false;

            if (component == this.m_ColOrderByColumns)
            {
                // Parameters are replaced rather than appended, so repeated builds of the
                // collection never leave duplicates in m_CommandData.
                this.m_CommandData.Parameters.Clear();
                this.m_CommandData.Parameters.AddRange(parameters);
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// 构造 Sql 语句。
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool bResult = false;

            // When nothing changed, the registration made by the last successful build still
            // stands with the container, so the method reports success without rebuilding.
            if (this.Changed)
            {
                ISqlContainer sqlContainer = this.GetSqlContainer();
                this.m_Wheres.Clear();
                this.m_Parameters.Clear();

                if (this.IsGenerateModeColumns)
                {
                    // The collection's build calls back RegisterSql and RegisterParameter on this
                    // object, filling m_CommandData before the next lines read it. If the
                    // collection is unchanged it returns true without calling back, and the text
                    // kept from its last build is reused.
                    bResult = ((ISqlComponent)this.m_ColOrderByColumns).SqlBuilder();

                    if (bResult)
                    {
                        // Example: if the collection registered "A ASC,B DESC", m_Wheres receives
                        // the keyword ORDER BY followed by that text, and the parameters of the
                        // collection are copied alongside.
                        this.m_Wheres.Add("ORDER BY");
                        this.m_Wheres.Add(this.m_CommandData.SqlText);

                        this.m_Parameters.AddRange(this.m_CommandData.Parameters);
                    }
                }
                else
                {
                    // An empty or missing collection still counts as success; the cleared m_Wheres
                    // then registers empty text, which replaces any earlier ORDER BY held by the
                    // container.
                    bResult = true;
                }

                // Without a container the clause is built but not handed anywhere.
                if (bResult && sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, this.m_Wheres.ToString());
                    sqlContainer.RegisterParameter(this, this.m_Parameters.ToArray());
                }

                // Changed is reset only when the build succeeded, so a failed build is tried
                // again on the next call.
                if (bResult)
                {
                    this.Changed = false;
                }
            }
            else
            {
                bResult = true;
            }

            return bResult;
        }

        #endregion

        /// <summary>
        /// 表示 <see cref="OleDbOrderBy" /> 排序对象的排序列。
        /// </summary>
        public sealed class ColumnComponent : OleDbSelectColumn
        {
            #region Fields

            /// <summary>
            /// Holds the enum's zero value until a constructor assigns it through the SortOrder
            /// property.
            /// </summary>
            private SortOrder m_SortOrder;

            /// <summary>
            /// Set from the source's SqlAlias by Copy; when non-empty, GetSqlPath emits it in place
            /// of the column path.
            /// </summary>
            private string m_Alias = string.Empty;

            #endregion

            #region Indexed properties

            /// <summary>
            /// 获取或设置当前排序列的排序顺序。
            /// </summary>
            public SortOrder SortOrder
            {
                get { return this.m_SortOrder; }
                set
                {
                    // Only a real change marks Changed, so assigning the current order does not
                    // force a rebuild.
                    if (this.m_SortOrder != value)
                    {
                        this.m_SortOrder = value;
                        this.Changed = true;
                    }
                }
            }
            #endregion

            #region Constructors

            /// <summary>
            /// Both short constructor forms sort ascending by default.
            /// </summary>
            internal ColumnComponent(Column column, OleDbSelectTable table, ISqlContainer container) : this(column, table, SortOrder.Ascending, container) { }

            internal ColumnComponent(Column column, OleDbSelectTable table, SortOrder order, ISqlContainer container) : base(column, table, container)
            {
                // Assigned through the property so that Changed is raised whenever the order
                // differs from the field's starting value.
                this.SortOrder = order;
            }

            internal ColumnComponent(OleDbSelectColumn schema, ISqlContainer container) : this(schema, SortOrder.Ascending, container) { }

            internal ColumnComponent(OleDbSelectColumn schema, SortOrder order, ISqlContainer container) : base(schema, container)
            {
                this.SortOrder = order;
            }
            #endregion

            #region Non-public Method

            /// <summary>
            /// 从指定的源对象复制当前排序列的属性。
            /// </summary>
            /// <param name="obj">源对象，该对象的所有属性将复制到当前排序列的属性。</param>
            /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
            /// <exception cref="System.ArgumentException">参数类型无效。应该为 <see cref="OleDbSelectColumn" />。</exception>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Copy(object obj)
            {
                // After the base copy, the alias is taken only when the source is an
                // OleDbSelectColumn; any other source type leaves m_Alias unchanged.
                base.Copy(obj);
                OleDbSelectColumn schema = (obj as OleDbSelectColumn);

                if (schema != null)
                {
                    this.SetAlias(schema.SqlAlias);
                }
            }

            internal override string GetSqlPath()
            {
                // A non-empty alias wins; for example, an alias "Total" renders as "Total ASC"
                // instead of the base column path followed by ASC.
                if (string.IsNullOrEmpty(this.m_Alias))
                {
                    return base.GetSqlPath();
                }
                else
                {
                    return this.m_Alias;
                }
            }

            private string GetOrder()
            {
                // Any value other than Ascending renders as DESC, including values outside the
                // defined enum members.
                if (this.m_SortOrder == SortOrder.Ascending)
                {
                    return "ASC";
                }
                else
                {
                    return "DESC";
                }
            }

            private void SetAlias(string value)
            {
                // Assigns and flags only on change; setting null or empty makes GetSqlPath fall
                // back to the base path again.
                if (this.m_Alias != value)
                {
                    this.m_Alias = value;
                    this.Changed = true;
                }
            }

            /// <summary>
            /// 构造 Sql 语句。
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool bResult = false;

                if (this.Changed)
                {
                    // When Changed is false, the text registered on the last build stays with the
                    // container. This builder returns true on both paths, so an order column never
                    // fails the collection's build.
                    ISqlContainer sqlContainer = this.GetSqlContainer();
                    this.SqlBuilder.Clear();
                    // The column name comes first and then the direction, joined by SqlBuilder.
                    this.SqlBuilder.Add(this.SqlPath);
                    this.SqlBuilder.Add(this.GetOrder());

                    // Without a container the text is only kept in SqlBuilder.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this.SqlBuilder.ToString());
                    }

                    bResult = true;
                    this.Changed = false;
                }
                else
                {
                    bResult = true;
                }

                return bResult;
            }
            #endregion
        }

        /// <summary>
        /// 表示 <see cref="OleDbOrderBy.ColumnComponent" /> 键/值对的集合。
        /// </summary>
        /// <seealso cref="Telremex.Collections.Generic.MultiKeyedCollection" />
        public sealed class ColumnCollection : OrderByColumnCollection
        {
            #region Fields

            /// <summary>
            /// Maps each sorting Column to a ContainerItem that holds its component and the
            /// CommandData it registered. AddRefKey also indexes each item by its component, and
            /// RegisterSql, RegisterParameter, ContainsComponent and RemoveComponent look it up
            /// that way. The enumeration order of this map decides the column order in the clause.
            /// </summary>
            private MultiKeyValuePairCollection<Column, ContainerItem> m_ColItems;

            /// <summary>
            /// Select columns this collection works against; replacing it through the Columns
            /// setter drops every order column.
            /// </summary>
            private OleDbSelectFromColumnCollection m_ColColumns;

            /// <summary>
            /// Select tables used to resolve each column's table, and whose removals are watched
            /// through OnRemoveSelectTable.
            /// </summary>
            private OleDbSelectTableCollection m_ColTables;

            /// <summary>
            /// Created with "," in the constructor; gathers the item texts for the registered
            /// clause.
            /// </summary>
            private SqlTextBuilder m_Wheres;

            /// <summary>
            /// Parameters gathered from all items; cleared at the start of every rebuild.
            /// </summary>
            private ParameterCollection m_Parameters;

            #endregion

            #region Indexed properties

            /// <summary>
            /// 指定升序或降序排列的列。
            /// </summary>
            /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new ColumnComponent this[Column column]
            {
                // Yields null when the column is not in the collection.
                get { return this.GetColumnComponent(column) as ColumnComponent; }
            }

            #endregion

            #region Non-public properties

            internal OleDbSelectFromColumnCollection Columns
            {
                get { return this.m_ColColumns; }
                set
                {
                    // Replacing a non-null select column set drops all order columns, which were
                    // resolved against the old set; the first assignment from the constructor
                    // starts from null and clears nothing.
                    if (this.m_ColColumns != value)
                    {
                        if (this.m_ColColumns != null)
                        {
                            this.Clear();
                        }

                        this.m_ColColumns = value;
                        this.Changed = true;
                    }
                }
            }

            internal OleDbSelectTableCollection Tables
            {
                get { return this.m_ColTables; }
                set
                {
                    if (this.m_ColTables != value)
                    {
                        // On replacement the order columns are cleared, and the handler is
                        // detached from the old table collection before it is attached to the new
                        // one, so later removals in the old collection no longer reach this one.
                        if (this.m_ColTables != null)
                        {
                            this.Clear();
                            this.m_ColTables.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnRemoveSelectTable);
                        }

                        this.m_ColTables = value;
                        this.m_ColTables.CollectionChanged += new NotifyCollectionChangedEventHandler(OnRemoveSelectTable);
                        this.Changed = true;
                    }
                }
            }

            #endregion

            #region Constructors

            internal ColumnCollection(OleDbSelectFromColumnCollection columns, OleDbSelectTableCollection tables, ISqlContainer container) : base()
            {
                this.m_ColItems = new MultiKeyValuePairCollection<Column, ContainerItem>();
                this.m_Wheres = new SqlTextBuilder(",");
                this.m_Parameters = new ParameterCollection();
                // Assigned through the setters so that Changed is raised and the table-removal
                // handler is attached from the start.
                this.Columns = columns;
                this.Tables = tables;
                this.SetSqlContainer(container);
            }

            #endregion

            #region Method

            /// <summary>
            /// 以升序排列指定的列。
            /// </summary>
            /// <param name="column"><see cref="Telremex.Data.OleDb.OleDbColumn" /> 类型的列名。</param>
            /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
            public override void Add(Column column)
            {
                // Delegates with ascending order, so duplicates are reported the same way as in
                // the two-argument form.
                this.Add(column, SortOrder.Ascending);
            }

            /// <summary>
            /// 以指定的排序方式排列指定的列。
            /// </summary>
            /// <param name="column"><see cref="Telremex.Data.OleDb.OleDbColumn" /> 类型的列名。</param>
            /// <param name="order"><see cref="Telremex.Data.SortOrder" /> 类型的枚举之一。</param>
            /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
            /// <exception cref="System.ArgumentOutOfRangeException">参数值不在有效范围之内。</exception>
            public void Add(Column column, SortOrder order)
            {
                // The duplicate check runs before the table lookup. GetTableFromColumnInfo then
                // reports column-not-found when the column's DataSchema cannot be found among the
                // select tables.
                if (this.m_ColItems.Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }

                ColumnComponent component = new ColumnComponent(column, this.GetTableFromColumnInfo(column), order, this);
            }

            /// <summary>
            /// 以多个升序排列的指定列添加到该集合的末尾处。
            /// </summary>
            /// <param name="columns">要添加到该集合末尾处的列数组。</param>
            /// <exception cref="System.ArgumentNullException">参数为空引用(Nothing)。</exception>
            /// <exception cref="System.ArgumentException">数组中包含空元素。</exception>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public void AddRange(Column[] columns)
            {
                // Unlike Add, columns already present are skipped silently rather than reported,
                // and every new one sorts ascending; a null array fails at the foreach.
                foreach (Column column in columns)
                {
                    if (!this.m_ColItems.Contains(column))
                    {
                        ColumnComponent component = new ColumnComponent(column, this.GetTableFromColumnInfo(column), this);
                    }
                }
            }

            /// <summary>
            /// 从该排序集合中移除所有列。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Clear()
            {
                // Empties the map and marks Changed, so the next build registers empty text with
                // the container.
                this.m_ColItems.Clear();
                this.Changed = true;
            }

            /// <summary>
            /// 移除该集合中的指定列。
            /// </summary>
            /// <returns>如果移除成功则为 true，否则为 false。</returns>
            /// <param name="column"><see cref="Telremex.Data.OleDb.OleDbColumn" /> 类型的实例。</param>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Remove(Column column)
            {
                // The && short-circuits, so an absent column returns false without a lookup;
                // otherwise removal goes through RemoveComponent with the item's component, which
                // drops the entry by reference and detaches the site.
                return this.m_ColItems.Contains(column) && this.RemoveComponent(this.m_ColItems[(object)column].Value.SqlComponent);
            }

            /// <summary>
            /// 判断指定的列是否在该集合中，在集合中则返回 true，否则返回 false。
            /// </summary>
            /// <param name="column"><see cref="Telremex.Data.OleDb.OleDbColumn" /> 类型的实例。</param>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool Contains(Column column)
            {
                // Checks by column key; ContainsComponent checks by component reference instead.
                return this.m_ColItems.Contains(column);
            }

            /// <summary>
            /// 返回循环访问该集合的枚举器。
            /// </summary>
            /// <returns><see cref="System.Collections.IEnumerator" /> 类型的对象。该对象用于循环访问该集合。</returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override IEnumerator GetEnumerator()
            {
                // Enumerates the Column keys, not the ColumnComponent values; use the indexer to
                // reach a column's component.
                return this.m_ColItems.Keys.GetEnumerator();
            }

            /// <summary>
            /// 获取指定的适用的数据提供程序。
            /// </summary>
            protected override DataFactory GetDataFactory()
            {
                return OleDbDataFactory.Instance;
            }

            /// <summary>
            /// 获取 Sql 标准组件的只读集合。
            /// </summary>
            protected override SqlComponentCollection GetSqlComponentCollection()
            {
                // Builds a snapshot array in map order, so later changes to the map do not show in
                // the returned collection.
                List<ISqlComponent> list = new List<ISqlComponent>();

                foreach (KeyValuePair<Column, ContainerItem> pair in this.m_ColItems)
                {
                    list.Add(pair.Value.SqlComponent);
                }

                return new SqlComponentCollection(list.ToArray());
            }

            /// <summary>
            /// 获取当前排序列集合中的最大的项数。
            /// </summary>
            protected override int GetItemsCount()
            {
                return this.m_ColItems.Count;
            }

            /// <summary>
            /// 返回当前排序列集合中指定的排序列。
            /// </summary>
            protected override Telremex.Data.Common.ColumnComponent GetColumnComponent(Column column)
            {
                Telremex.Data.Common.ColumnComponent component = null;

                // Yields null for a column not held here instead of reporting an error.
                if (this.m_ColItems.Contains(column))
                {
                    component = (this.m_ColItems[(object)column].Value.SqlComponent as Telremex.Data.Common.ColumnComponent);
                }

                return component;
            }

            /// <summary>
            /// 添加指定排序组件到当前排序列集合中。
            /// </summary>
            /// <param name="component"><see cref="Telremex.Data.ISqlComponent" /> 类型的实例，该实例将被添加到当前排序列集合中。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                Column column = null;
                ContainerItem item = null;

                // Only OleDbSelectColumn components are accepted, and their ColumnSchema becomes
                // the map key.
                if (component is OleDbSelectColumn)
                {
                    OleDbSelectColumn schema = (component as OleDbSelectColumn);
                    column = schema.ColumnSchema;
                    item = new ContainerItem();
                    item.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }

                if (column != null)
                {
                    if (!this.m_ColItems.Contains(column))
                    {
                        // The item is stored under its column first; then the component gets a
                        // site and is registered as a reference key, so its later RegisterSql
                        // calls resolve to this item.
                        this.m_ColItems.Add(column, item);
                        component.Site = this.CreateSqlSite(component);
                        this.m_ColItems.AddRefKey(column, component);
                        this.Changed = true;
                    }
                    else
                    {
                        // A second component for a column already held is refused.
                        ExceptionHelper.ThrowColumnExists("component");
                    }
                }
                else
                {
                    // A component whose ColumnSchema is null cannot be keyed and is reported as
                    // having an invalid property value.
                    ExceptionHelper.ThrowInvalidPropertyValue("component", "ColumnSchema", component, null);
                }
            }

            /// <summary>
            /// 获取一个值，该值指示当前的排序列集合是否包含指定的排序组件。
            /// </summary>
            protected override bool ContainsComponent(ISqlComponent component)
            {
                return this.m_ColItems.ContainsRefKey(component);
            }

            /// <summary>
            /// 从当前排序列集合移除指定的排序组件。
            /// </summary>
            /// <param name="component"><see cref="Telremex.Data.ISqlComponent" /> 类型的实例，该实例将被移除。</param>
            protected override bool RemoveComponent(ISqlComponent component)
            {
                bool result = false;

                // A null component returns false; otherwise RemoveWithKey finds the entry through
                // the component reference.
                if (component != null)
                {
                    result = this.m_ColItems.RemoveWithKey(component);
                }

                if (result)
                {
                    // 移去相关的组件所映射的 Sql 模块。
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    this.Changed = true;
                }

                return result;
            }

            /// <summary>
            /// 注册指定的 Sql 组件到当前的数据操纵中。
            /// </summary>
            protected override bool RegisterSql(ISqlComponent component, string sql)
            {
                // Text from a component not held here is dropped with false; otherwise it is kept
                // in that item's CommandData for ComponentSqlBuilder to gather.
                bool result = this.m_ColItems.ContainsRefKey(component);

                if (result)
                {
                    this.m_ColItems.Key[component].Value.CommandData.SqlText = sql;
                }

                return result;
            }

            /// <summary>
            /// 注册指定的 Sql 组件的参数集合到当前的数据操纵组件中。
            /// </summary>
            protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
            {
                bool result = this.m_ColItems.ContainsRefKey(component);

                if (result)
                {
                    // The item's parameters are replaced, not appended, so rebuilding a component
                    // does not duplicate them.
                    ContainerItem item = this.m_ColItems.Key[component].Value;
                    item.CommandData.Parameters.Clear();
                    item.CommandData.Parameters.AddRange(parameters);
                }

                return result;
            }

            /// <summary>
            /// 构造 Sql 语句。
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                // Starts true so that an empty collection succeeds and registers an empty clause.
                bool bResult = true;

                if (this.Changed)
                {
                    ISqlContainer sqlContainer = this.GetSqlContainer();
                    this.m_Wheres.Clear();
                    this.m_Parameters.Clear();

                    // First pass: each component builds and registers its text into its own item
                    // through RegisterSql. The pass stops at the first failure and leaves Changed
                    // set, so the whole build runs again on the next call.
                    foreach (KeyValuePair<Column, ContainerItem> pair in this.m_ColItems)
                    {
                        bResult = pair.Value.SqlComponent.SqlBuilder();

                        if (!bResult)
                        {
                            break;
                        }
                    }

                    if (bResult)
                    {
                        // Second pass, run only after every build has finished, joins the stored
                        // texts and skips empty ones. Example: items holding "A ASC" and "B DESC"
                        // give "A ASC,B DESC", which OleDbOrderBy then stores in its
                        // m_CommandData.
                        foreach (KeyValuePair<Column, ContainerItem> pair in this.m_ColItems)
                        {
                            if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText))
                            {
                                this.m_Wheres.Add(pair.Value.CommandData.SqlText);
                            }

                            if (pair.Value.CommandData.Parameters != null)
                            {
                                this.m_Parameters.AddRange(pair.Value.CommandData.Parameters);
                            }
                        }

                        // Without a container the joined text is built but not passed on.
                        if (sqlContainer != null)
                        {
                            sqlContainer.RegisterSql(this, this.m_Wheres.ToString());
                            sqlContainer.RegisterParameter(this, this.m_Parameters.ToArray());
                        }
                    }

                    // Reset only after a successful build, as in the outer builder.
                    if (bResult)
                    {
                        this.Changed = false;
                    }
                }
                else
                {
                    bResult = true;
                }

                return bResult;
            }

            /// <summary>
            /// 获取指定列名的对应表名对象。
            /// </summary>
            /// <param name="column"><see cref="Telremex.Data.OleDb.OleDbColumn" /> 类型的列名。</param>
            private OleDbSelectTable GetTableFromColumnInfo(Column column)
            {
                OleDbSelectTable table = null;

                try
                {
                    // Any exception from the lookup, including one caused by a null table
                    // collection or a missing schema key, is turned into a column-not-found error
                    // that names the column.
                    table = this.m_ColTables[column.DataSchema];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }

                return table;
            }

            /// <summary>
            /// 移除选择表。
            /// </summary>
            private void OnRemoveSelectTable(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only removals are handled; additions and other actions leave the order columns
                // untouched.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> removeColumns = new List<Column>();
                    List<Column> removeComponents = new List<Column>();

                    // Each old item is read as a pair whose value carries the removed table, and
                    // every column of that table's schema is collected.
                    foreach (KeyValuePair<object, OleDbSelectTableCollection.TableBuilderData> pair in e.OldItems)
                    {
                        foreach (Column column in pair.Value.Table.Columns.Schema)
                        {
                            removeColumns.Add(column);
                        }
                    }

                    if (removeColumns.Count > 0)
                    {
                        foreach (Column column in this.m_ColItems.Keys)
                        {
                            // An order column matches when its SourceColumn is one of the removed
                            // table's columns.
                            if (removeColumns.Contains(column.SourceColumn))
                            {
                                removeComponents.Add(column);
                            }
                        }

                        // Removal runs in a separate loop because calling Remove while enumerating
                        // m_ColItems.Keys would change the map under the enumerator.
                        foreach (Column column in removeComponents)
                        {
                            this.Remove(column);
                        }
                    }
                }
            }
            #endregion
        }
    }
}
