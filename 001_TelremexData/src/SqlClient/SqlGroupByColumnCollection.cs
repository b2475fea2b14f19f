/*
 * Keeps the GROUP BY columns of a SQL select query, each tied to a column of a table in the linked
 * table collection, and merges their SQL into one fragment for the owning container. Columns enter
 * through Add or AddRange, which build a nested group column around the table's select column.
 * AddComponent files a component under both its Column and the component itself, so later
 * RegisterSql and RegisterParameter calls from that component find its entry. ComponentSqlBuilder
 * runs only while Changed is set: it asks every component to build, then hands the collected texts
 * and parameters to the container. A handler on the table collection drops the columns of any
 * removed table.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
#endregion

namespace Telremex.Data.SqlClient {
    /// <summary>
    /// 分组列表的集合。
    /// </summary>
    public sealed class SqlGroupByColumnCollection : GroupByColumnCollection {
        #region 字段
        /// <summary>
        /// Main store. Each entry is keyed by its Column and also, through AddRefKey, by its SQL
        /// component, and holds the ContainerItem where that component's registered SQL text and
        /// parameters are kept.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> columns;
        /// <summary>
        /// Table collection that columns are resolved against; its OnCollectionChanged event is
        /// subscribed for as long as it is set.
        /// </summary>
        private SqlSelectTableCollection tables = null;
        /// <summary>
        /// Buffer for the merged SQL, reused and cleared at the start of each rebuild.
        /// </summary>
        private SqlStringBuilder sqlBuffer;
        /// <summary>
        /// Merged parameters of all columns, cleared and refilled on each rebuild.
        /// </summary>
        private ParameterCollection parameters;
        #endregion
        #region 事件
        /// <summary>
        /// 当集合中的项被移除时发生。
        /// </summary>
        internal event NotifyCollectionChangedEventHandler OnCollectionChanged;
        #endregion
        #region 构造方法
        /// <summary>
        /// 初始化一个新的实例。
        /// </summary>
        /// <param name="tables">处于自动提交状态的表集合。</param>
        /// <param name="container">实现 <see cref="ISqlContainer"/> 的实例， 该集合会被添加到此实例中。</param>
        public SqlGroupByColumnCollection(SqlSelectTableCollection tables, ISqlContainer container) {
            // The stores are created before Tables is assigned, because the setter sets Changed
            // and, when replacing an existing table collection, calls Clear on the store.
            this.columns = new MultiKeyValuePairCollection<Column, ContainerItem>();
            this.sqlBuffer = new SqlStringBuilder(",");
            this.parameters = new ParameterCollection();
            // Because tables is still null at this point, the setter only subscribes the removal
            // handler and sets Changed; it does not call Clear.
            Tables = tables;      // 调用属性 Tables 的 Set 方法
            this.SetSqlContainer(container);
        }
        #endregion
        #region 索引器
        /// <summary>
        /// 获取一个指定列的信息。
        /// </summary>
        /// <param name="column">要查找的列架构信息。</param>
        /// <returns>与 <paramref name="column"/> 相关联的信息或 null（如果该列架构信息不存在）。</returns>
        public SqlSelectColumn this[Column column] {
            get {
                // Yields null both for an unknown column and for a component that is not a
                // SqlSelectColumn.
                return this.GetColumnComponent(column) as SqlSelectColumn;
            }
        }
        #endregion
        #region 成员接口
        /// <summary>
        /// 将指定的列添加到当前的对象中。
        /// </summary>
        /// <param name="column">要添加的列。</param>
        public override void Add(Column column) {
            // 如果用户试图添加已有的项，则产生异常
            if (this.columns.Contains(column)) {
                // Unlike AddRange, which skips duplicates, a duplicate here is an error.
                throw new ArgumentException("无法添加此项。已在 GroupByColumnCollection 中出现的项。".GetLanguageInfo("The column has been in the GroupByColumnCollection.", GlobalizationInfo.LanguageType.English));
            }
            // GetTable throws ArgumentException when the column's table is not in the table
            // collection, so nothing is added in that case.
            SqlSelectTable table = this.GetTable(column);
            // The new object is not kept in a variable; the container argument is its only link to
            // this collection.
            new SqlGroupByColumnCollection.SqlGroupByColumn(table.Columns[column], this);
        }
        /// <summary>
        /// 将指定的一组列添加到当前的对象中。
        /// </summary>
        /// <param name="columns">要添加的列。</param>
        public void AddRange(Column[] columns) {
            SqlSelectTable table = null;
            // Columns already present are skipped silently. A column whose table is missing still
            // throws from GetTable, and the columns added earlier in the array stay added.
            foreach (Column column in columns) {
                // 如果用户试图添加已有的项，则略过
                if (!this.columns.Contains(column)) {
                    // 逐个添加各个列
                    table = this.GetTable(column);
                    new SqlGroupByColumnCollection.SqlGroupByColumn(table.Columns[column], this);
                }
            }
        }
        /// <summary>
        /// 移除当前对象中的所有列。
        /// </summary>
        public override void Clear() {
            // The store is emptied directly, so unlike Remove this neither resets component Sites
            // nor raises OnCollectionChanged. Changed is set so the next build registers text
            // built from no columns.
            this.columns.Clear();
            this.Changed = true;
        }
        /// <summary>
        /// 从当前的对象中移除指定的列。
        /// </summary>
        /// <param name="column">要从当前对象中移除的列。</param>
        /// <returns>如果移除列成功为 true，否则为 false。</returns>
        public override bool Remove(Column column) {
            // Removal goes through the component so that its Site is cleared and
            // OnCollectionChanged is raised; a column that was never added returns false.
            return this.columns.Contains(column) && this.RemoveComponent(this.columns[column].Value.SqlComponent);
        }
        /// <summary>
        /// 检查指定的列是否为一个有效的选择列。
        /// </summary>
        /// <param name="column">要指定的列。</param>
        /// <returns>如果 <paramref name="column"/> 是有效的为 true，否则为 false。</returns>
        public bool Contains(Column column) {
            // Looks the column up as a key of the store, whereas EqualsInCollection compares each
            // key with EqualsInDataSchema.
            return this.columns.Contains(column);
        }
        /// <summary>
        /// 返回一个可循环访问集合的枚举器。
        /// </summary>
        /// <returns>用于集合的 System.Collections.IEnumerator。</returns>
        public override IEnumerator GetEnumerator() {
            // Enumerates the Column keys, not the SQL components; GetSqlComponentCollection
            // returns the components.
            return this.columns.Keys.GetEnumerator();
        }
        /// <summary>
        /// 检查集合中是否存在与指定列的架构信息相等的键。
        /// </summary>
        /// <param name="column">要进行比较的列。</param>
        /// <returns>如果存在返回 true，否则返回 false。</returns>
        internal bool EqualsInCollection(Column column) {
            // Linear scan that stops at the first key matching EqualsInDataSchema; an empty store
            // gives false.
            bool result = false;
            if (this.columns.Count > 0) {
                foreach (Column item in this.columns.Keys) {
                    result = column.EqualsInDataSchema(item);
                    if (result) {
                        break;
                    }
                }
            }
            return result;
        }
        #endregion
        #region 方法重写
        /// <summary>
        /// 将 Sql 组件添加到集合中。
        /// </summary>
        /// <param name="component">一个实现 <see cref="ISqlComponent"/> 的实例。</param>
        protected override void AddComponent(ISqlComponent component) {
            Column column = null;
            ContainerItem containerItem = null;
            // Only SqlSelectColumn components are accepted; anything else is rejected before the
            // store is touched.
            if (component is SqlSelectColumn) {
                SqlSelectColumn item = component as SqlSelectColumn;
                column = item.ColumnSchema;
                containerItem = new ContainerItem();
                containerItem.SqlComponent = component;
            } else {
                throw this.GetDataFactory().CreateSqlObjectException("只能添加继承 SelectColumn 的类。".GetLanguageInfo("You can only add the class which inherits SelectColumn.", GlobalizationInfo.LanguageType.English), null);
            }
            // A component whose ColumnSchema is null is rejected as well.
            if (column != null) {
                if (!this.columns.Contains(column)) {
                    // The entry is added under its Column first, then its Site is set, then
                    // AddRefKey links the component to the same entry. ContainsComponent,
                    // RegisterSql, RegisterParameter and RemoveComponent all find entries through
                    // that component key.
                    this.columns.Add(column, containerItem);
                    component.Site = this.CreateSqlSite(component);
                    this.columns.AddRefKey(column, component);
                    // Marks the merged SQL as stale so the next ComponentSqlBuilder call rebuilds
                    // it.
                    this.Changed = true;
                } else {
                    throw this.GetDataFactory().CreateSqlObjectException("无法添加此项。已在 GroupByColumnCollection 中出现的项。".GetLanguageInfo("The column has been in the GroupByColumnCollection.", GlobalizationInfo.LanguageType.English), null);
                }
            } else {
                throw this.GetDataFactory().CreateSqlObjectException(string.Format("仅可添加继承自 {0} 的对象。".GetLanguageInfo("You can only add objects which inherit from {0}.", GlobalizationInfo.LanguageType.English), "Column", component), null);
            }
        }
        /// <summary>
        /// 判断当前集合中有无指定的 Sql 组件。
        /// </summary>
        /// <param name="component">一个实现 <see cref="ISqlComponent"/> 的实例。</param>
        /// <returns>true — 存在，false — 不存在。</returns>
        protected override bool ContainsComponent(ISqlComponent component) {
            // Matches by the component reference key, not by Column.
            return this.columns.ContainsRefKey(component);
        }
        /// <summary>
        /// 将 Sql 组件从集合中移除。
        /// </summary>
        /// <param name="component">一个实现 <see cref="ISqlComponent"/> 的实例。</param>
        /// <returns>true — 成功，false — 失败。</returns>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool result = false;
            if (component != null) {
                // Removal goes by the component key. A null or unknown component leaves result
                // false, and nothing else is done.
                result = this.columns.RemoveWithKey(component);
            }
            if (result) {
                // The Site is cleared only after a successful removal.
                if (component.Site != null) {
                    component.Site = null;
                }
                // Raised only when a handler is attached. The event carries the removed column's
                // Schema as the single old item, at index 0.
                if (this.OnCollectionChanged != null && component is SqlSelectColumn) {
                    // 处理移除项
                    NotifyCollectionChangedEventArgs ea = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, null, 0, new Column[] { (component as SqlSelectColumn).ColumnSchema.Schema }, 0);
                    // 通知该集合已更改
                    OnCollectionChanged(this, ea);
                }
                // Set only on success, so a failed removal does not force a rebuild.
                this.Changed = true;
            }
            return result;
        }
        /// <summary>
        /// 登记指定的 Sql 语句到元组集合的相应元素中。
        /// </summary>
        /// <param name="component">一个实现 <see cref="ISqlComponent"/> 的实例。</param>
        /// <param name="sql">新的 Sql 语句。</param>
        /// <returns>如果 <paramref name="component"/> 存在返回 true，否则为 false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql) {
            // Called back by a component while it builds, as the nested group column does. The
            // text is stored in that component's entry and is used only when ComponentSqlBuilder
            // merges the entries.
            bool result = this.columns.ContainsRefKey(component);
            if (result) {
                this.columns.Key[component].Value.CommandData.SqlText = sql;
            }
            return result;
        }
        /// <summary>
        /// 登记指定的参数集合到元组集合的相应元素中。
        /// </summary>
        /// <param name="component">一个实现 <see cref="ISqlComponent"/> 的实例。</param>
        /// <param name="parameters">一组 <see cref="IDataParameter"/> 对象。</param>
        /// <returns>如果 <paramref name="component"/> 存在返回 true，否则为 false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool result = this.columns.ContainsRefKey(component);
            if (result) {
                // Parameters are replaced rather than appended, so repeated builds do not pile up
                // duplicates.
                ContainerItem item = this.columns.Key[component].Value;
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }
            return result;
        }
        /// <summary>
        /// 循环 Sql 组件的 Sql 生成函数，将所有组件的单个 Sql 语句通过某种特定的关键字连接逻辑或关系组成一个合并的 Sql 语句。
        /// </summary>
        /// <returns>如果函数调用成功或无需创建新的 Sql 语句则为 true，否则为 false。</returns>
        protected override bool ComponentSqlBuilder() {
            // Stays true when nothing changed, so callers treat "no rebuild needed" as success.
            bool result = true;
            if (this.Changed) {
                ISqlContainer container = this.GetSqlContainer();
                // Buffer and parameters are reset so the merged result reflects only the current
                // columns.
                this.sqlBuffer.Clear();
                this.parameters.Clear();
                // First pass: every component builds, which registers its SQL and parameters back
                // into its entry. The pass stops at the first failure, and then nothing is merged
                // or sent to the container.
                foreach (KeyValuePair<Column, ContainerItem> item in this.columns) {
                    result = item.Value.SqlComponent.SqlBuilder();
                    if (!result) {
                        break;
                    }
                }
                if (result) {
                    // Second pass merges the entries in store order and skips empty texts. For
                    // example, entries with texts "t.a", "" and "t.b" add two items to the buffer,
                    // joined by the separator given in the constructor.
                    foreach (KeyValuePair<Column, ContainerItem> item in this.columns) {
                        if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText)) {
                            this.sqlBuffer.Add(item.Value.CommandData.SqlText);
                        }
                        if (item.Value.CommandData.Parameters != null) {
                            this.parameters.AddRange(item.Value.CommandData.Parameters);
                        }
                    }
                    // Without a container the merged result is built but passed nowhere, and
                    // Changed is still reset below.
                    if (container != null) {
                        // 将合成的 SQL 语句登记到该集合相关联的容器
                        container.RegisterSql(this, this.sqlBuffer.ToString());
                        // 将该集合所有参数登记到该集合相关联的容器
                        container.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Changed is reset only when every column built, so a failed build is retried on
                // the next call.
                this.Changed = !result;
            } else {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 获取 ISE.DAL 数据访问系统控制类的实例。
        /// </summary>
        /// <returns>ISE.DAL 数据访问系统控制类的实例。</returns>
        protected override DataFactory GetDataFactory() {
            // Supplies the factory used to create the exceptions thrown by AddComponent.
            return SqlDataFactory.Instance;
        }
        /// <summary>
        /// 获取集合中组件的数量。
        /// </summary>
        /// <returns>组件的数量。</returns>
        protected override int GetItemsCount() {
            // Counts entries in the store, one per added column.
            return this.columns.Count;
        }
        /// <summary>
        /// 获取列的组件，（列可以自己或通过当前的容器）获取该列指向的组件。
        /// </summary>
        /// <param name="column">要获取的列。</param>
        /// <returns>列的组件。</returns>
        protected override ColumnComponent GetColumnComponent(Column column) {
            ColumnComponent component = null;
            if (this.columns.Contains(column)) {
                // Gives null if the stored component is not a ColumnComponent.
                component = this.columns[column].Value.SqlComponent as ColumnComponent;
            }
            return component;
        }
        /// <summary>
        /// 以一个新创建的列表返回当前集合中所有列的 Sql 组件。
        /// </summary>
        /// <returns>Sql 组件的列表。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            // A new snapshot is built on each call, so later additions or removals do not show in
            // a returned collection.
            List<ISqlComponent> all = new List<ISqlComponent>();
            if (this.columns != null) {
                foreach (KeyValuePair<Column, ContainerItem> item in this.columns) {
                    all.Add(item.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(all.ToArray());
        }
        #endregion
        #region 私有接口
        /// <summary>
        /// 获取或设置查询所用的表集合。
        /// </summary>
        private SqlSelectTableCollection Tables {
            get {
                return this.tables;
            }
            set {
                // Reassigning the same instance does nothing. Replacing an earlier table
                // collection clears all columns, since they came from its tables, and moves the
                // handler to the new one. The new value is subscribed to directly, so it must not
                // be null.
                if (this.tables != value) {
                    if (this.tables != null) {
                        this.Clear();
                        this.tables.OnCollectionChanged -= new NotifyCollectionChangedEventHandler(ProcessTablesCollectionChanged);
                    }
                    this.tables = value;
                    this.tables.OnCollectionChanged += new NotifyCollectionChangedEventHandler(ProcessTablesCollectionChanged);
                    this.Changed = true;
                }
            }
        }
        /// <summary>
        /// 获取指定列所属的表。
        /// </summary>
        /// <param name="column">要查找的列。</param>
        /// <returns>该列所属的表。</returns>
        private SqlSelectTable GetTable(Column column) {
            SqlSelectTable table = null;
            try {
                // Whatever the lookup by the column's DataSchema throws is replaced by an
                // ArgumentException, and the original exception is not passed on.
                table = this.tables[column.DataSchema];
            } catch {
                throw new ArgumentException("表集合中不存在该列所属的表。".GetLanguageInfo("The table of the column is not in the table collection.", GlobalizationInfo.LanguageType.English));
            }
            return table;
        }
        #endregion
        #region 事件处理
        private void ProcessTablesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Only Remove actions are handled; other table changes leave the group columns
            // untouched.
            if (e.Action == NotifyCollectionChangedAction.Remove) {
                List<Column> columnsForRemove = new List<Column>();
                List<Column> columnsRemoved = new List<Column>();
                // 第一步：找出被移除的表的包含的列
                foreach (KeyValuePair<object, SqlSelectTableCollection.SelectTable> item in e.OldItems) {
                    foreach (Column colum in item.Value.Table.Columns.Schema) {
                        columnsForRemove.Add(colum);
                    }
                }
                // 第二步：找出含有被移除的表的列的项
                if (columnsForRemove.Count > 0) {
                    // A group column is selected when its Schema is among the gathered columns.
                    foreach (Column colum in this.columns.Keys) {
                        if (columnsForRemove.Contains(colum.Schema)) {
                            columnsRemoved.Add(colum);
                        }
                    }
                    // 第三步：移除它们
                    foreach (Column colum in columnsRemoved) {
                        this.Remove(colum);
                    }
                }
            }
        }
        #endregion

        #region 嵌套类
        /// <summary>
        /// 分组列表中的一个分组列。
        /// </summary>
        private sealed class SqlGroupByColumn : SqlSelectColumn {
            #region 构造方法
            /// <summary>
            /// 初始化一个新的实例。
            /// </summary>
            /// <param name="column"><see cref="Column"/> 的架构信息。</param>
            /// <param name="table">该列所属的表。</param>
            /// <param name="container">实现 <see cref="ISqlContainer"/> 的实例， 该组件会被添加到此实例中。</param>
            protected internal SqlGroupByColumn(Column column, SqlSelectTable table, ISqlContainer container)
                : base(column, table, container) {
            }
            /// <summary>
            /// 初始化一个新的实例。
            /// </summary>
            /// <param name="column">参考的 <see cref="SelectColumn"/> 实例。</param>
            /// <param name="container">实现 <see cref="ISqlContainer"/> 的实例， 该组件会被添加到此实例中。</param>
            protected internal SqlGroupByColumn(SqlSelectColumn column, ISqlContainer container)
                : base(column, container) {
            }
            #endregion
            #region 方法重写
            /// <summary>
            /// 产生代表该实例的 Sql 语句。
            /// </summary>
            /// <returns>产生成功返回 true，否则 false。</returns>
            protected override bool ComponentSqlBuilder() {
                // Registers the column's qualified name as its whole GROUP BY text, with no
                // parameters. The result is true in both branches; when Changed is false, the text
                // registered earlier stays in the container's entry.
                bool result = false;
                if (this.Changed) {
                    ISqlContainer container = this.GetSqlContainer();
                    if (container != null) {
                        container.RegisterSql(this, this.QualifiedName);
                    }
                    result = true;
                    this.Changed = false;
                } else {
                    result = true;
                }
                return result;
            }
            #endregion
        }
        #endregion
    }
}
