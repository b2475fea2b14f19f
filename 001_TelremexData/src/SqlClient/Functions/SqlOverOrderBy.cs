/*
 * Builds the ORDER BY list that goes inside a window OVER clause, where each entry renders as its
 * SQL column name followed by ASC or DESC. The table collection passed to the constructor travels
 * in the values array to InitInstance, which stores it and hands it to the nested
 * ColumnCollection. That collection resolves each added column to its table, stores entries keyed
 * by column schema, and listens to the table collection so that removing a table also drops the
 * order-by entries drawn from it. Components are created with their container and then recorded
 * and given a site in that container's AddComponent.
 */
namespace Telremex.Data.SqlClient.Functions
{
    using Telremex.Collections;
    using Telremex.Data.Common;
    using Telremex.Data.SqlClient;
    using Telremex.Data.SqlClient.Columns;
    using Telremex.Data.SqlClient.Functions.Ranking;
    using Telremex.Data.SqlClient.Orders;
    using Telremex.Data.SqlClient.Tables;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// 表示窗口分区的排序方式，对应 Transact-SQL ORDER BY 子句。
    /// </summary>
    public sealed class SqlOverOrderBy : SqlOrderBy
    {
        /// <summary>
        /// The table set used to resolve ordered columns; SetTables keeps it in step with
        /// Columns.Tables.
        /// </summary>
        SqlSelectTableCollection tables;

        /// <summary>
        /// 初始化 Telremex.Data.SqlClient.Functions.SqlOverOrderBy 类的新实例。
        /// </summary>
        /// <param name="tables">SQL 查询包含的表的集合。</param>
        /// <param name="container">初始化该 Telremex.Data.SqlClient.SqlParentComponent 实例的 SQL 组件容器。</param>
        public SqlOverOrderBy(SqlSelectTableCollection tables, ISqlContainer container)
            : base(container, new object[] { tables })
        { }

        /// <summary>
        /// 按列排序。
        /// </summary>
        /// <param name="column">列。</param>
        /// <param name="order">排序方式。</param>
        /// <returns>Telremex.Data.SqlClient.Functions.SqlOverOrderBy 类的新实例。</returns>
        public new SqlOverOrderBy By(Column column, SortOrder order)
        {
            // Hides the base By so chained calls keep the derived type; the as cast yields null if
            // the base returns an object of another type.
            return base.By(column, order) as SqlOverOrderBy;
        }

        /// <summary>
        /// 获取查询中包含的列集合。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new ColumnCollection Columns
        {
            // Null whenever GetColumns returns something other than this nested ColumnCollection.
            get { return this.GetColumns() as ColumnCollection; }
        }

        /// <summary>
        /// Acts only on a different reference, so reassigning the same collection does not clear
        /// any columns.
        /// </summary>
        private void SetTables(SqlSelectTableCollection tables)
        {
            if (this.tables != tables)
            {
                this.tables = tables;

                // If no column collection is reachable yet, nothing is lost:
                // CreateColumnCollection passes this.tables to the collection it creates.
                if (this.Columns != null)
                {
                    this.Columns.Tables = tables;
                }
            }
        }

        #region IParentComponent 成员

        /// <summary>
        /// The constructor packs the tables into values[0]; a null array, an empty array or a first
        /// element of another type leaves the tables unchanged.
        /// </summary>
        protected override void InitInstance(object[] values)
        {
            base.InitInstance(values);

            if (values != null && values.Length > 0 && values[0] is SqlSelectTableCollection)
            {
                this.SetTables(values[0] as SqlSelectTableCollection);
            }
        }

        /// <summary>
        /// Only the nested ColumnCollection is accepted. Adding the current one again only re-sites
        /// it when its site is missing or belongs to another container, a second distinct
        /// collection is reported as already existing, and any other type is a type mismatch.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is ColumnCollection)
            {
                if (component == this.m_Columns)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if (this.m_Columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }

                    this.m_Columns = component as ColumnCollection;
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowTypeMismatch("component", component);
            }
        }

        #endregion

        #region ISqlComponent 成员

        protected override void CreateColumnCollection()
        {
            // The new collection registers itself with this container through its site, which
            // reaches AddComponent and sets m_Columns; the result is not assigned here.
            new ColumnCollection(this.tables, this);
        }

        #endregion

        #region ColumnCollection 类的定义

        /// <summary>
        /// Holds the ordered columns in m_List keyed by column schema, so each column can appear
        /// only once.
        /// </summary>
        public new sealed class ColumnCollection : SqlOrderBy.ColumnCollection
        {
            SqlSelectTableCollection tables;

            /// <summary>
            /// 获取指定列对应的列组件。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public new ColumnComponent this[Column column]
            {
                get { return this.GetColumnComponent(column) as ColumnComponent; }
            }

            /// <summary>
            /// 获取或设置 Telremex.Data.SqlClient.Tables.SqlSelectTableCollection 对象。
            /// </summary>
            internal SqlSelectTableCollection Tables
            {
                get { return this.tables; }
                // Replacing an existing table collection clears all current entries and unhooks
                // the old event before hooking the new one, so columns bound to the old tables do
                // not survive; the first assignment clears nothing.
                set
                {
                    if (this.tables != value)
                    {
                        if (this.tables != null)
                        {
                            this.Clear();
                            this.tables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnTablesChanged);
                        }

                        this.tables = value;
                        this.tables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnTablesChanged);
                        this.Changed = true;
                    }
                }
            }

            /// <summary>
            /// Goes through the Tables setter so the table-change subscription is in place from
            /// construction.
            /// </summary>
            public ColumnCollection(SqlSelectTableCollection tables, ISqlContainer container)
                : base(container)
            {
                this.Tables = tables;
            }

            /// <summary>
            /// A column already present is reported as already existing rather than having its sort
            /// order updated.
            /// </summary>
            public override void Add(Column column, SortOrder order)
            {
                if (this.m_List.Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }

                // The new component gets this collection as its container and is not kept here;
                // entries reach m_List in AddComponent.
                new ColumnComponent(column, this.GetTable(column), order, this as ISqlContainer);
            }

            /// <summary>
            /// Unlike Add, columns already present are skipped silently, and every new entry uses
            /// ascending order through the shorter ColumnComponent constructor.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public override void AddRange(Column[] columns)
            {
                foreach (Column column in columns)
                {
                    if (!this.m_List.Contains(column))
                    {
                        new ColumnComponent(column, this.GetTable(column), this);
                    }
                }
            }

            /// <summary>
            /// Each entry is stored under its ColumnSchema and also registered as a reference key
            /// for the component, then given a site and the collection marked changed.
            /// </summary>
            protected override void AddComponent(ISqlComponent component)
            {
                if (component is ColumnComponent)
                {
                    ColumnComponent columnComponent = component as ColumnComponent;
                    ContainerItem containerItem = new ContainerItem();
                    containerItem.SqlComponent = component;
                    this.m_List.Add(columnComponent.ColumnSchema, containerItem);
                    this.m_List.AddRefKey(columnComponent.ColumnSchema, component);

                }
                else
                {
                    ExceptionHelper.ThrowTypeMismatch("component", component);
                }

                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }

            /// <summary>
            /// Finds the table by the column's DataSchema; any exception from the indexer is turned
            /// into a column-not-found error naming the column.
            /// </summary>
            private SqlSelectTable GetTable(Column column)
            {
                SqlSelectTable table = null;

                try
                {
                    table = this.Tables[column.DataSchema];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }

                return table;
            }

            /// <summary>
            /// Reacts only to removals. For example, if a removed table has columns A and B and
            /// this list orders by entries whose source columns are A and C, only the A entry is
            /// removed.
            /// </summary>
            private void OnTablesChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> columns = new List<Column>();
                    List<Column> removeColumns = new List<Column>();

                    // Collects every schema column of every removed table before comparing, so one
                    // removal event can cover several tables.
                    foreach (KeyValuePair<object, SqlSelectTableCollection.TableDataSet> item in e.OldItems)
                    {
                        foreach (Column column in item.Value.tableComponent.Columns.Schema)
                        {
                            columns.Add(column);
                        }
                    }

                    if (columns.Count > 0)
                    {
                        foreach (Column column in this.m_List.Keys)
                        {
                            if (columns.Contains(column.SourceColumn))
                            {
                                removeColumns.Add(column);
                            }
                        }

                        // Removal happens in a separate pass because removing inside the loop over
                        // m_List.Keys would modify the collection being enumerated.
                        foreach (Column column in removeColumns)
                        {
                            this.Remove(column);
                        }
                    }
                }
            }
        }

        #endregion

        #region ColumnComponent 类的定义

        /// <summary>
        /// One ordered column: the select column plus its sort direction.
        /// </summary>
        public sealed class ColumnComponent : SqlSelectColumn
        {
            SortOrder sortOrder;

            /// <summary>
            /// 获取或设置排序方式。
            /// </summary>
            public SortOrder SortOrder
            {
                get { return this.sortOrder; }
                set
                {
                    // Changed is set only on a real change, so an unchanged direction does not
                    // force the SQL to be rebuilt.
                    if (this.sortOrder != value)
                    {
                        this.sortOrder = value;
                        this.Changed = true;
                    }
                }
            }

            /// <summary>
            /// Defaults to ascending order.
            /// </summary>
            internal ColumnComponent(Column column, SqlSelectTable sqlTable, ISqlContainer container)
                : this(column, sqlTable, SortOrder.Ascending, container)
            { }

            internal ColumnComponent(Column column, SqlSelectTable sqlTable, SortOrder sortOrder, ISqlContainer container)
                : base(column, sqlTable, container)
            {
                this.SortOrder = sortOrder;
            }

            internal ColumnComponent(SqlSelectColumn columnComponent, ISqlContainer container)
                : this(columnComponent, SortOrder.Ascending, container)
            { }

            internal ColumnComponent(SqlSelectColumn columnComponent, SortOrder sortOrder, ISqlContainer container)
                : base(columnComponent, container)
            {
                this.SortOrder = sortOrder;
            }

            /// <summary>
            /// Any value other than Ascending produces DESC.
            /// </summary>
            private string GetOrderString()
            {
                if (this.SortOrder == SortOrder.Ascending)
                {
                    return "ASC";
                }
                else
                {
                    return "DESC";
                }
            }

            /// <summary>
            /// When changed, rebuilds the text as the column name followed by the direction keyword
            /// and registers it with the container if there is one, then clears Changed; when
            /// unchanged it keeps the earlier text. Both paths return true.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool result = false;

                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();

                    this._Sql.Clear();
                    this._Sql.Add(this.sqlColumnName);
                    this._Sql.Add(this.GetOrderString());

                    if (container != null)
                    {
                        container.RegisterSql(this, this._Sql.ToString());
                    }

                    result = true;
                    this.Changed = false;
                }
                else
                {
                    result = true;
                }

                return result;
            }
        }

        #endregion
    }
}
