/*
 * Builds the ORDER BY part of a SELECT whose sort keys come from the columns and tables of the
 * FROM clause. The outer order-by receives a select-column collection and a table collection,
 * keeps both, and hands them to a nested ColumnCollection. That collection creates one
 * ColumnComponent per sort key, indexes each by its column schema and resolves each column to its
 * select table. Each ColumnComponent renders its column name followed by ASC or DESC, and
 * registers that text with its container when it has changed. The column collection listens to the
 * table collection and drops sort keys whose table is removed; user scalar functions known to the
 * select-column collection can also be added as sort keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.SqlClient;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Columns;
using Telremex.Data.SqlClient.Functions.User;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Orders
{
    /// <summary>
    /// 表示在 FROM 子句中的查询顺序。
    /// </summary>
    public sealed class SqlSelectFromOrderBy : SqlOrderBy
    {
        /// <summary>
        /// Kept so that a column collection created later can be given these values; InitColumns
        /// and InitTables also push new values into an existing collection.
        /// </summary>
        private SqlSelectFromColumnCollection columns;
        private SqlSelectTableCollection tables;

        /// <summary>
        /// 参与查询的列的集合。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ColumnCollection Columns
        {
            get
            {
                // The as cast yields null if GetColumns returns anything other than the nested
                // ColumnCollection.
                return this.GetColumns() as ColumnCollection;
            }
        }

        /// <summary>
        /// 实例化 SqlSelectFromOrderBy 类的新实例。
        /// </summary>
        /// <param name="columns">参与查询的列的集合。</param>
        /// <param name="tables">查询的表的集合。</param>
        /// <param name="container">初始化的对象将加入的容器。</param>
        public SqlSelectFromOrderBy(SqlSelectFromColumnCollection columns, SqlSelectTableCollection tables, ISqlContainer container)
            : base(container, new object[] { columns, tables })
        { }

        /// <summary>
        /// 以指定的用户自定义标量函数进行升序查询。
        /// </summary>
        /// <param name="scalarFunction">用户自定义标量函数。</param>
        /// <returns>SqlSelectFromOrderBy 的一个实例。</returns>
        public SqlSelectFromOrderBy ByUserScalarFunction(object scalarFunction)
        {
            // Defaults to ascending order.
            return this.ByUserScalarFunction(scalarFunction, SortOrder.Ascending);
        }

        /// <summary>
        /// 以指定的用户自定义标量函数进行指定的排序方式查询。
        /// </summary>
        /// <param name="scalarFunction">用户自定义标量函数。</param>
        /// <param name="order">一个指示升序或降序来对查询排序的值。</param>
        /// <returns>SqlSelectFromOrderBy 的一个实例。</returns>
        public SqlSelectFromOrderBy ByUserScalarFunction(object scalarFunction, SortOrder order)
        {
            // AddUserScalarFunction throws if the function is unknown to the select-column
            // collection; returning this lets several sort keys be added in one chained
            // expression.
            this.Columns.AddUserScalarFunction(scalarFunction, order);
            return this;
        }

        /// <summary>
        /// The field is updated only when the collection differs from the current one; an existing
        /// column collection then gets it as its schema, and that setter clears earlier sort keys
        /// if a previous schema was set.
        /// </summary>
        private void InitColumns(SqlSelectFromColumnCollection columns)
        {
            if (this.columns != columns)
            {
                this.columns = columns;
                if (this.Columns != null)
                {
                    this.Columns.schema = this.columns;
                }
            }
        }

        /// <summary>
        /// Works like InitColumns; the collection's tables setter also moves the table-removal
        /// subscription to the new table collection.
        /// </summary>
        private void InitTables(SqlSelectTableCollection tables)
        {
            if (this.tables != tables)
            {
                this.tables = tables;
                if (this.Columns != null)
                {
                    this.Columns.tables = this.tables;
                }
            }
        }

        /// <summary>
        /// 添加一个实现接口 ISqlComponent 的对象。
        /// </summary>
        /// <param name="component">要添加的继承 ISqlComponent 的对象。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only one column collection may belong to this order-by: adding the same instance
            // again does nothing, and adding a different one while one is held throws.
            if (component is ColumnCollection)
            {
                if (this.m_Columns != component)
                {
                    if (this.m_Columns != null)
                    {
                        ExceptionHelper.ThrowComponentExists("component", component, this);
                    }
                    this.m_Columns = component as ColumnCollection;
                    component.Site = CreateSqlSite(component);
                    // Marks the order-by for rebuilding its SQL text.
                    this.Changed = true;
                }
            }
            else
            {
                // Any component that is not a ColumnCollection is rejected.
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// 重载初始化对象实例的方法。
        /// </summary>
        /// <param name="values">表示创建对象所需要的参数的对象数组。</param>
        protected override void InitInstance(object[] values)
        {
            // The base runs first; values is the array built by the constructor, so slot 0 is
            // expected to hold the select-column collection and slot 1 the table collection.
            base.InitInstance(values);
            if (values != null)
            {
                // Each slot is type-checked, so a null, missing or mismatched entry is skipped and
                // the matching field keeps its value.
                if (values.Length > 0 && values[0] is SqlSelectFromColumnCollection)
                {
                    this.InitColumns(values[0] as SqlSelectFromColumnCollection);
                }
                if (values.Length > 1 && values[1] is SqlSelectTableCollection)
                {
                    this.InitTables(values[1] as SqlSelectTableCollection);
                }
            }
        }

        /// <summary>
        /// 创建查询顺序得列的集合。
        /// </summary>
        protected override void CreateColumnCollection()
        {
            // The new collection is not assigned here; its base constructor passes it to
            // AddComponent above, which stores it in m_Columns.
            new ColumnCollection(this.columns, this.tables, this);
        }

        /// <summary>
        /// 表示参与查询顺序的列成员实例。
        /// </summary>
        public sealed class ColumnComponent : SqlSelectColumn
        {
            /// <summary>
            /// Changed only through the SortOrder property, so that any change sets Changed.
            /// </summary>
            private SortOrder normalColumnOrder;

            /// <summary>
            /// 顺序。
            /// </summary>
            public SortOrder SortOrder
            {
                get
                {
                    return this.normalColumnOrder;
                }
                set
                {
                    // Assigning the same order leaves Changed untouched, so no rebuild is
                    // triggered.
                    if (this.normalColumnOrder != value)
                    {
                        this.normalColumnOrder = value;
                        this.Changed = true;
                    }
                }
            }

            /// <summary>
            /// Builds from a column schema and the select table it belongs to, with ascending
            /// order.
            /// </summary>
            internal ColumnComponent(Column normalColumnSchema, SqlSelectTable tableCollection, ISqlContainer container)
                : this(normalColumnSchema, tableCollection, SortOrder.Ascending, container)
            { }

            /// <summary>
            /// When non-empty, this text replaces the base column name in GetColumnName; only Copy
            /// sets it, through SetSqlCommand.
            /// </summary>
            private string sqlCommand = string.Empty;
            internal ColumnComponent(Column normalColumnSchema, SqlSelectTable tableCollection, SortOrder order, ISqlContainer container)
                : base(normalColumnSchema, tableCollection, container)
            {
                // Set through the property, so an order that differs from the field's current
                // value marks the component changed.
                this.SortOrder = order;
            }

            /// <summary>
            /// Wraps an existing select column, such as a scalar function's return column, with
            /// ascending order.
            /// </summary>
            internal ColumnComponent(SqlSelectColumn columnComponent, ISqlContainer container)
                : this(columnComponent, SortOrder.Ascending, container)
            { }

            internal ColumnComponent(SqlSelectColumn columnComponent, SortOrder order, ISqlContainer container)
                : base(columnComponent, container)
            {
                this.SortOrder = order;
            }

            /// <summary>
            /// 复制当前对象到指定的对象。
            /// </summary>
            /// <param name="obj">目标对象。</param>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override void Copy(object obj)
            {
                // After the base copy, a SqlSelectColumn source also supplies its reference-column
                // text as this component's name override; SetSqlCommand sets Changed only if that
                // text differs.
                base.Copy(obj);
                if (obj is SqlSelectColumn)
                {
                    this.SetSqlCommand((obj as SqlSelectColumn).sqlSelectReferenceColumn);
                }
            }

            internal override string GetColumnName()
            {
                // With an empty override, the base name is used; otherwise the copied text wins.
                if (string.IsNullOrEmpty(this.sqlCommand))
                {
                    return base.GetColumnName();
                }
                return this.sqlCommand;
            }

            private string SortOrderSql()
            {
                // Every value other than Ascending renders as DESC.
                if (this.normalColumnOrder == Telremex.Data.SortOrder.Ascending)
                {
                    return "ASC";
                }
                return "DESC";
            }

            private void SetSqlCommand(string sqlCommand)
            {
                if (this.sqlCommand != sqlCommand)
                {
                    this.sqlCommand = sqlCommand;
                    this.Changed = true;
                }
            }

            /// <summary>
            /// 创建列顺序表达式。
            /// </summary>
            /// <returns>true 表示命令创建功能执行正常；false 表示命令创建功能执行异常。</returns>
            protected override bool ComponentSqlBuilder()
            {
                bool returnValue = false;
                // Unchanged components skip rebuilding and still report success, so both paths
                // return true.
                if (this.Changed)
                {
                    ISqlContainer container = this.GetSqlContainer();
                    var cmd = base._Sql;
                    // The buffer is cleared so repeated builds do not append to earlier text; the
                    // column name and the direction word are then added as two parts.
                    cmd.Clear();
                    cmd.Add(this.sqlColumnName);
                    cmd.Add(this.SortOrderSql());
                    // Without a container, the text is built but not registered, yet Changed is
                    // still reset.
                    if (container != null)
                    {
                        container.RegisterSql(this, cmd.ToString());
                    }
                    returnValue = true;
                    this.Changed = false;
                }
                else
                {
                    returnValue = true;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// 表示列成员实例集合。
        /// </summary>
        public sealed class ColumnCollection : SqlOrderBy.ColumnCollection
        {
            /// <summary>
            /// Select-column collection used to resolve user scalar functions; exposed through
            /// schema.
            /// </summary>
            private SqlSelectFromColumnCollection sqlSchema;
            /// <summary>
            /// 获取与指定列模式关联的列成员。
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public SqlSelectFromOrderBy.ColumnComponent this[Column column]
            {
                get
                {
                    // Null when the column has no component here, or when the stored component is
                    // of another type.
                    return this.GetColumnComponent(column) as SqlSelectFromOrderBy.ColumnComponent;
                }
            }

            internal SqlSelectFromColumnCollection schema
            {
                get
                {
                    return this.sqlSchema;
                }
                set
                {
                    if (this.sqlSchema != value)
                    {
                        // Replacing an existing schema removes all current sort keys; the first
                        // assignment from the constructor does not clear anything.
                        if (this.sqlSchema != null)
                        {
                            this.Clear();
                        }
                        this.sqlSchema = value;
                        this.Changed = true;
                    }
                }
            }

            /// <summary>
            /// Table collection used to map each column to its select table; this collection
            /// subscribes to its CollectionChanged event.
            /// </summary>
            private SqlSelectTableCollection dataSchema;
            internal SqlSelectTableCollection tables
            {
                get
                {
                    return this.dataSchema;
                }
                set
                {
                    if (this.dataSchema != value)
                    {
                        if (this.dataSchema != null)
                        {
                            this.Clear();
                            // Unsubscribing keeps later removals in the old table collection from
                            // affecting this collection.
                            this.dataSchema.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnDataTablesRemoved);
                        }
                        this.dataSchema = value;
                        // The handler is attached to the new collection, so removing a table from
                        // it drops the matching sort keys.
                        this.dataSchema.CollectionChanged += new NotifyCollectionChangedEventHandler(OnDataTablesRemoved);
                        this.Changed = true;
                    }
                }
            }

            internal ColumnCollection(SqlSelectFromColumnCollection sqlSchema, SqlSelectTableCollection dataSchema, ISqlContainer container)
                : base(container)
            {
                // schema is set before tables; both fields start null, so neither setter clears
                // anything here.
                this.schema = sqlSchema;
                this.tables = dataSchema;
            }

            /// <summary>
            /// 根据列模式，添加与之关联的列成员。
            /// </summary>
            /// <param name="column">列模式实例。</param>
            /// <param name="order">用作创建顺序的枚举值。</param>
            public override void Add(Column column, SortOrder order)
            {
                // A duplicate column throws here, whereas AddRange skips duplicates silently.
                if (((KeyedCollection<Column, KeyValuePair<Column, ContainerItem>>)m_List).Contains(column))
                {
                    ExceptionHelper.ThrowColumnExists("column");
                }
                // The component is given this collection as its container and is not stored here;
                // ColumnTableSchema throws if the column's table is not among the query's tables.
                new SqlSelectFromOrderBy.ColumnComponent(column, this.ColumnTableSchema(column), order, this);
            }

            /// <summary>
            /// 添加列模式数组中关联的列成员。
            /// </summary>
            /// <param name="columns">列模式实例数组。</param>
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public override void AddRange(Column[] columns)
            {
                // Every column added this way gets ascending order, and columns already present
                // are skipped without error.
                foreach (Column column in columns)
                {
                    if (!((KeyedCollection<Column, KeyValuePair<Column, ContainerItem>>)m_List).Contains(column))
                    {
                        new SqlSelectFromOrderBy.ColumnComponent(column, this.ColumnTableSchema(column), this);
                    }
                }
            }

            /// <summary>
            /// 添加一个由用户自定义标量函数创建的 SqlScalarUserDefinedFunctionColumn 实例。
            /// </summary>
            /// <param name="scalarFunction">用户自定义的标量函数。</param>
            public void AddUserScalarFunction(object scalarFunction)
            {
                this.AddUserScalarFunction(scalarFunction, SortOrder.Ascending);
            }

            /// <summary>
            /// 添加一个由用户自定义标量函数创建的 SqlScalarUserDefinedFunctionColumn 实例。
            /// </summary>
            /// <param name="scalarFunction">用户自定义的标量函数。</param>
            /// <param name="order">列函数的顺序。</param>
            public void AddUserScalarFunction(object scalarFunction, SortOrder order)
            {
                // The function is resolved against the select-column collection, so it must be
                // known to that collection.
                SqlScalarUserDefinedFunctionColumn userDefinedScalarFunctionColumn = this.sqlSchema.GetUserScalarFunction(scalarFunction);
                if (userDefinedScalarFunctionColumn == null)
                {
                    ExceptionHelper.ThrowInvalidComponent("scalarFunction", scalarFunction);
                }
                // Built from the function's return column with the SqlSelectColumn constructor, so
                // no table lookup through ColumnTableSchema is done.
                new ColumnComponent(userDefinedScalarFunctionColumn.ReturnColumn, order, this);
            }

            /// <summary>
            /// 添加一个实现接口 ISqlComponent 的对象。
            /// </summary>
            /// <param name="component">要添加的继承 ISqlComponent 的对象。</param>
            protected override void AddComponent(ISqlComponent component)
            {
                Column column = null;
                ContainerItem containerItem = null;
                // Only ColumnComponent instances are accepted, and each is keyed by its column
                // schema.
                if (component is ColumnComponent)
                {
                    ColumnComponent columnComponent = component as ColumnComponent;
                    column = columnComponent.ColumnSchema;
                    containerItem = new ContainerItem();
                    containerItem.SqlComponent = component;
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }
                // A component without a column schema is rejected as invalid.
                if (column != null)
                {
                    if (!((KeyedCollection<Column, KeyValuePair<Column, ContainerItem>>)m_List).Contains(column))
                    {
                        // The entry is added first; the component is then sited, a reference key
                        // is recorded for it, and the collection is marked changed. A second
                        // component for the same column throws instead.
                        m_List.Add(column, containerItem);
                        component.Site = CreateSqlSite(component);
                        m_List.AddRefKey(column, component);
                        this.Changed = true;
                    }
                    else
                    {
                        ExceptionHelper.ThrowColumnExists("column");
                    }
                }
                else
                {
                    ExceptionHelper.ThrowInvalidComponent("component", component);
                }
            }

            /// <summary>
            /// 通过表模式获取与列相关联的表实例。
            /// </summary>
            /// <param name="column">列模式实例。</param>
            /// <returns>成功返回表实例，失败为 null。</returns>
            private SqlSelectTable ColumnTableSchema(Column column)
            {
                SqlSelectTable returnValue = null;
                try
                {
                    // Any failure of the lookup, including a schema with no matching table,
                    // becomes a column-not-found error naming the column.
                    returnValue = this.tables[column.DataSchema];
                }
                catch
                {
                    ExceptionHelper.ThrowColumnNotFound(column.Name);
                }
                return returnValue;
            }

            private void OnDataTablesRemoved(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Other actions, such as additions, leave the sort keys untouched.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<Column> removedTableColumns = new List<Column>();
                    List<Column> aliveTableColumns = new List<Column>();
                    // OldItems holds table entries keyed by object, and each entry contributes
                    // every column of its table's schema.
                    foreach (KeyValuePair<object, SqlSelectTableCollection.TableDataSet> tableItem in e.OldItems)
                    {
                        foreach (Column column in tableItem.Value.tableComponent.Columns.Schema)
                        {
                            removedTableColumns.Add(column);
                        }
                    }
                    if (removedTableColumns.Count > 0)
                    {
                        // Collect first and remove in a separate pass, because removing entries
                        // while enumerating m_List.Keys would change the collection
                        // under the enumerator.
                        foreach (Column column in m_List.Keys)
                        {
                            // A sort column is dropped when it belongs to a removed
                            // table; the list name aside, this list holds the columns to remove,
                            // not the ones that stay.
                            if (removedTableColumns.Contains(column))
                            {
                                aliveTableColumns.Add(column);
                            }
                        }
                        foreach (Column column in aliveTableColumns)
                        {
                            // Each matching sort key is removed one at a time through this
                            // collection's Remove.
                            this.Remove(column);
                        }
                    }
                }
            }
        }
    }
}
