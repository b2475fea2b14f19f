/*
 * Keeps the select list of an OleDb select statement as a map from Column keys to items, where
 * each item holds either a plain select column or an aggregate function. The same map can also
 * look up an item by its component reference. Components enter only through AddComponent and leave
 * through RemoveComponent. The public Add, All and aggregate methods build component objects and
 * hand them this collection. After a component is built, it stores its SQL text and parameters on
 * its item through RegisterSql and RegisterParameter. When Changed is set, ComponentSqlBuilder
 * builds every component, gathers that text and those parameters, and registers them with the
 * container. The collection also listens to the select-table collection: in all-columns mode it
 * adds the columns of newly added tables, and it drops selected columns whose source belongs to a
 * removed table.
 */
using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Telremex.Data.OleDb
{
    /// <summary>
    /// 表示选择查询的选择列集合对象。
    /// </summary>
    public class OleDbSelectFromColumnCollection:SelectColumnCollection
    {
        #region 列集合私有字段
        /// <summary>
        /// Maps each Column key to its item, and through AddRefKey also indexes each item by its
        /// component reference. Add, Remove and GetColumn look items up by column, while
        /// ContainsComponent, RemoveComponent and the Register methods look them up by component. A
        /// plain column and an aggregate over that same column share one key, so only one of them
        /// can be present.
        /// </summary>
        private MultiKeyValuePairCollection<Column, SelectColumnItem> selectColumns;
        /// <summary>
        /// Source of the select columns and the aggregates' tables. It is indexed either by a table
        /// object or by column.DataSchema, and its CollectionChanged event drives
        /// SelectTables_CollectionChanged.
        /// </summary>
        private OleDbSelectTableCollection selectTables;
        /// <summary>
        /// Rebuilt on each ComponentSqlBuilder run from the SQL text registered on the items, using
        /// the separator set in InitializeSchema.
        /// </summary>
        private KeyStringCollection selectText;
        /// <summary>
        /// Rebuilt alongside selectText from the parameters registered on each item.
        /// </summary>
        private ParameterCollection selectParameters;
        /// <summary>
        /// True only after All is called with no table; Add, AddRange, Clear and All with a table
        /// reset it. While it is true, each table added to selectTables has all its schema columns
        /// added.
        /// </summary>
        private bool isAllColumns;
        #endregion

        #region 构造函数
        /// <summary>
        /// 通过指定的选择表集合初始化类的新实例。
        /// </summary>
        /// <param name="tables">选择表集合对象。</param>
        /// <param name="container">创建此选择列集合的选择语句容器对象。</param>
        protected internal OleDbSelectFromColumnCollection(OleDbSelectTableCollection tables, ISqlContainer container)
        {
            // The maps must exist before the table collection is attached, because the event
            // handler subscribed there reads and writes them.
            this.InitializeSchema();
            // This container is the one ComponentSqlBuilder registers the built text and
            // parameters with.
            SetSqlContainer(container);
            // tables must not be null, because SetTableCollection subscribes to its
            // CollectionChanged event and would throw a NullReferenceException.
            SetTableCollection(tables);
        }
        #endregion

        #region 列集合属性成员
        /// <summary>
        /// 获取列集合对象中与特定名称关联的列对象。
        /// </summary>
        /// <param name="column">作为获取或设置元素的表列名称。</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OleDbSelectColumn this[Column column]
        {
            // Returns null when the column is absent or when its item's component does not resolve
            // to an OleDbSelectColumn.
            get { return this.GetColumn(column) as OleDbSelectColumn; }
        }

        /// <summary>
        /// Yields, in map order, the select column behind each item. For an aggregate this is its
        /// return component, which can be null when that component is not an OleDbSelectColumn.
        /// </summary>
        internal new IEnumerable<OleDbSelectColumn> Columns
        {
            get
            {
                // 枚举选择列组件。
                foreach (System.Collections.Generic.KeyValuePair<Column, SelectColumnItem> item in this.selectColumns)
                {
                    // 返回列集合中的列对象。
                    yield return item.Value.Column;
                }
            }
        }

        /// <summary>
        /// 获取与此集合关联的选择表集合对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbSelectTableCollection Tables
        {
            // Goes through the virtual getter, so a subclass override also decides which table
            // collection the aggregate functions receive.
            get { return this.GetTableCollection(); }
        }
        #endregion

        #region 聚合函数方法成员
        /// <summary>
        /// 创建一个对指定列进行求平均值计算的函数对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        public OleDbAvg Avg(Column column)
        {
            // Returns null if an override of CreateAvg yields something other than an OleDbAvg.
            return this.CreateAvg(column) as OleDbAvg;
        }

        /// <summary>
        /// 创建一个对指定列进行统计个数的函数对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        public OleDbCount Count(Column column)
        {
            // Returns null if an override of CreateCount yields something other than an
            // OleDbCount.
            return this.CreateCount(column) as OleDbCount;
        }

        /// <summary>
        /// 创建一个对指定列进行求最大值计算的函数对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        public OleDbMax Max(Column column)
        {
            // Returns null if an override of CreateMax yields something other than an OleDbMax.
            return this.CreateMax(column) as OleDbMax;
        }

        /// <summary>
        /// 创建一个对指定列进行求最小值计算的函数对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        public OleDbMin Min(Column column)
        {
            // Returns null if an override of CreateMin yields something other than an OleDbMin.
            return this.CreateMin(column) as OleDbMin;
        }

        /// <summary>
        /// 创建一个对指定列进行求和值计算的函数对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        public OleDbSum Sum(Column column)
        {
            // Returns null if an override of CreateSum yields something other than an OleDbSum.
            return this.CreateSum(column) as OleDbSum;
        }
        #endregion

        #region 列集合方法成员
        /// <summary>
        /// 添加所有表列到选择查询语句中。
        /// </summary>
        public virtual void All()
        {
            // Passing null selects every column of every table and turns on isAllColumns.
            this.All(null);
        }

        /// <summary>
        /// 添加指定表的所有列到选择查询语句中。
        /// </summary>
        /// <param name="tableForm">指定的表名称。</param>
        public void All(object tableForm)
        {
            OleDbSelectTable table = null;

            // A null argument means every table. Otherwise the object must be a key of
            // selectTables, and isAllColumns is turned off because the selection is limited to
            // that one table.
            if (tableForm == null)
            {
                this.isAllColumns = true;
            }
            else
            {
                this.isAllColumns = false;
                // 判断指定表是否属于当前查询。
                if (!this.selectTables.Contains(tableForm))
                {
                    throw new ArgumentException(DataResource.Argument_NotInSqlComponent);
                }

                // In the null case table stays null, and that null is what the select-all
                // constructor below receives.
                table = this.selectTables[tableForm];
            }
            // 添加全部表列到当前选择列集合对象。
            new OleDbSelectAll(table, this);
        }

        /// <summary>
        /// 使用指定表列添加一个选择列到列集合中。
        /// </summary>
        /// <param name="column">表列名称。</param>
        /// <exception cref="Telremex.SqlException">列集合已存在指定的表列等异常情况时，引发异常。</exception>
        public override void Add(Column column)
        {
            // 列集合已存在指定表列时，引发异常。
            if (this.selectColumns.Contains(column))
            {
                // Add throws on a duplicate column, whereas AddRange skips duplicates silently.
                throw new ArgumentException(DataResource.Argument_KeyExisted);
            }
            // 判断是否为有效表类型。
            if (this.GetDataFactory().TableFactory.IsValidType(column.DataSchema))
            {
                // 获取表列对应的选择列对象。
                OleDbSelectColumn selectColumn = this.CreateSelectColumn(column);
                // 构造新的选择列对象。
                new OleDbSelectColumn(selectColumn, this);
            }
            else
            {
                // Reached when the table factory rejects column.DataSchema as a table type.
                throw this.GetDataFactory().CreateSqlObjectException(DataResource.Argument_KeyNotContained, null);
            }
            // 设置选择列集合的修改状态。
            this.isAllColumns = false;
        }

        /// <summary>
        /// 使用一个包含指定列对象的数组添加多个列到列集合中。
        /// </summary>
        /// <param name="columns">包含要添加的列的数组。</param>
        public void AddRange(Column[] columns)
        {
            // A null array throws on enumeration; an empty array only clears isAllColumns.
            foreach (Column column in columns)
            {
                // A column already in the map when it is reached is skipped instead of letting Add
                // throw.
                if (!this.selectColumns.Contains(column))
                {
                    this.Add(column);
                }
            }
            // 设置选择列集合的修改状态。
            this.isAllColumns = false;
        }

        /// <summary>
        /// 从选择列集合中移除所有列对象。
        /// </summary>
        public override void Clear()
        {
            // Empties the map directly. Resetting isAllColumns means tables added afterwards no
            // longer get their columns automatically.
            this.selectColumns.Clear();
            // 设置选择列集合的修改状态。
            this.isAllColumns = false;
            // Marks the collection dirty so the next ComponentSqlBuilder call rebuilds the select
            // text.
            this.Changed = true;
        }

        /// <summary>
        /// 从获取对象中移除与选择列集合中存在的列对象。
        /// </summary>
        /// <param name="column">要移除的列对象。</param>
        public override bool Remove(Column column)
        {
            // A column that is not in the map is reported as false rather than raising an
            // exception.
            if (!this.selectColumns.Contains(column))
            {
                return false;
            }
            // Removal goes by the item's component reference, so a key whose item holds an
            // aggregate removes that aggregate.
            return this.RemoveComponent(this.selectColumns[column].Value.SqlComponent);
        }

        /// <summary>
        /// 返回循环访问选择列集合中表列的枚举数。
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            // Enumerates the Column keys, not the components, in map order.
            return this.selectColumns.Keys.GetEnumerator();
        }
        #endregion

        #region 数据集合选择列事件成员
        /// <summary>
        /// 当选择表集合属性更改时发生的事件处理程序。
        /// </summary>
        /// <param name="sender">此表集合的事件发送方</param>
        /// <param name="e">选择表集合更改事件的数据。</param>
        private void SelectTables_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            // 需要在当前所处的数据源对象中添加列时。
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // 判断是否采用缺省添加列。
                if (this.isAllColumns)
                {
                    // 添加新选择的数据源列。
                    foreach (System.Collections.Generic.KeyValuePair<object, OleDbSelectTableCollection.SelectTableItem> item in e.NewItems)
                    {
                        // Tables without a data source contribute no columns.
                        if (item.Value.DataSource != null)
                        {
                            // AddRange skips columns that are already selected, and each Add
                            // inside it clears isAllColumns.
                            this.AddRange(item.Value.DataSource.Columns.Schema);
                        }
                    }
                    // Tables added later still get all their columns.
                    this.isAllColumns = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Collects the source columns that belong to the removed tables.
                List<Column> oldSchema = new List<Column>();
                // Keys to drop are gathered first and removed in a second loop, because removing
                // them while enumerating selectColumns.Keys would change the collection being
                // enumerated.
                List<Column> removeSchema = new List<Column>();
                // 枚举被移除的选择表。
                foreach (System.Collections.Generic.KeyValuePair<object, OleDbSelectTableCollection.SelectTableItem> item in e.OldItems)
                {
                    if (item.Value.DataSource == null)
                    {
                        continue;
                    }
                    // 添加移除选择表的列模式。
                    foreach (Column column in item.Value.DataSource.Columns.Schema)
                    {
                        // Example: removing a table whose schema has columns A and B later drops
                        // every selected key whose SourceColumn is A or B.
                        oldSchema.Add(column);
                    }
                }
                // 有被移除的选择列时。
                if (oldSchema.Count > 0)
                {
                    // 枚举选择列集合中的所有选择列。
                    foreach (Column selectColumn in this.selectColumns.Keys)
                    {
                        // 判断选择列是否已经不属于本选择列集合。
                        if (oldSchema.Contains(selectColumn.SourceColumn))
                        {
                            // 添加选择列到待移除队列。
                            removeSchema.Add(selectColumn);
                        }
                    }
                    // 枚举选择列模式集合。
                    foreach (Column schema in removeSchema)
                    {
                        // 移除选择列。
                        this.Remove(schema);
                    }
                }
            }
        }
        #endregion

        #region 数据集合选择列方法成员
        /// <summary>
        /// 获取指定索引位置的列对象。
        /// </summary>
        /// <param name="index">从零开始的索引。</param>
        public Column GetColumnSchema(Int32 index)
        {
            // Positional access in map order; index must lie between 0 and Count - 1.
            return selectColumns[index].Key;
        }

        /// <summary>
        /// 获取数据提供程序工厂对象。
        /// </summary>
        /// <returns>
        /// 返回与此集合关联的数据提供程序工厂对象。
        /// </returns>
        protected override DataFactory GetDataFactory()
        {
            // Supplies the OleDb factory used for the table-type check in Add and for creating the
            // exceptions thrown here.
            return OleDbDataFactory.Instance;
        }

        /// <summary>
        /// 获取一个由列对象的 Sql 语句构件组成的 SqlComponentCollection
        /// 对象，这些列对象包含在当前 OleDbSelectFromColumnCollection 集合中。
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> compoents = new List<ISqlComponent>();

            // With no map, an empty component collection is returned.
            if (this.selectColumns != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<Column, SelectColumnItem> item in this.selectColumns)
                {
                    compoents.Add(item.Value.SqlComponent);
                }
            }
            // Components appear in map order, the same order ComponentSqlBuilder uses.
            return new SqlComponentCollection(compoents.ToArray());
        }

        /// <summary>
        /// 获取列集合对象中的项数。
        /// </summary>
        protected override Int32 GetItemsCount()
        {
            return this.selectColumns.Count;
        }

        /// <summary>
        /// 获取特定名的选择列对象。
        /// </summary>
        /// <param name="column">作为获取对象的表列名称。</param>
        protected override IColumnComponent GetColumn(Column column)
        {
            IColumnComponent selectColumn = null;

            // Returns null for an absent column instead of throwing.
            if (this.selectColumns.Contains(column))
            {
                // For an aggregate item this is the aggregate's return column, not the aggregate
                // itself.
                selectColumn = this.selectColumns[column].Value.Column;
            }
            return selectColumn;
        }

        /// <summary>
        /// 获取选择表列强类型模式。
        /// </summary>
        /// <returns>包含选择表列模式的 Column 对象数组。</returns>
        protected override Column[] GetColumnSchema()
        {
            // The returned array is a copy, so later changes to the map do not alter it.
            Column[] columnSchema = new Column[this.selectColumns.Count];
            this.selectColumns.Keys.CopyTo(columnSchema, 0);
            return columnSchema;
        }

        /// <summary>
        /// 获取与此集合关联的选择表集合对象。
        /// </summary>
        protected virtual OleDbSelectTableCollection GetTableCollection()
        {
            return this.selectTables;
        }

        /// <summary>
        /// 设置与此集合关联的选择表集合对象。
        /// </summary>
        protected virtual void SetTableCollection(OleDbSelectTableCollection tables)
        {
            // 判断指定的集合是否已是当前的选择表集合。
            if (this.selectTables != tables)
            {
                // 当前存在选择表对象集合时。
                if (this.selectTables != null)
                {
                    // 清空选择语句构件集合。
                    this.Clear();
                    // 移除以前的表集合与当前集合的事件连接。
                    this.selectTables.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.SelectTables_CollectionChanged);
                }
                // 设置选择列集合的选择表集合引用。
                this.selectTables = tables;
                // 连接此选择列集合与新的表集合的事件。
                this.selectTables.CollectionChanged += new NotifyCollectionChangedEventHandler(this.SelectTables_CollectionChanged);
                // Forces a rebuild, because the selected columns now refer to a different table
                // collection.
                this.Changed = true;
            }
        }

        /// <summary>
        /// 将语句构件添加到具有索引位置的选择语句中。
        /// </summary>
        /// <param name="component">作为添加的语句构件。</param>
        /// <exception cref="Telremex.SqlException">列集合已存在指定的表列或语句构件不是有效的选择列构件等异常情况时，引发异常。</exception>
        protected override void AddComponent(ISqlComponent component)
        {
            Column column = null;
            // The key and the item are filled in by whichever branch matches the component's type.
            SelectColumnItem columnItem = null;

            // 判断语句构件是否是选择列对象。
            if (component is OleDbSelectColumn)
            {
                OleDbSelectColumn selectColumn = component as OleDbSelectColumn;
                // A plain select column is keyed by its own column schema.
                column = selectColumn.ColumnSchema;
                columnItem = new SelectColumnItem();
                // The item holds the component; its SQL text and parameters are filled later
                // through RegisterSql and RegisterParameter.
                columnItem.SqlComponent = component;
            }
            // 判断语句构件是否是聚合函数对象。
            else if (component is OleDbAggregateFunction)
            {
                IAggregateFunction aggregateFunction = component as IAggregateFunction;
                // An aggregate is keyed by its return component's column schema. For example, Sum
                // over column X and a plain select of X map to the same key and therefore collide.
                column = aggregateFunction.ReturnComponent.ColumnSchema;
                columnItem = new SelectColumnItem();
                columnItem.SqlComponent = component;
            }
            else
            {
                // Any other component type is rejected.
                throw this.GetDataFactory().CreateSqlObjectException(DataResource.Argument_ObjectIsNotContained, null);
            }
            // 容器中不存在时。
            if (column != null)
            {
                // Example: adding Max(X) when X is already selected reaches the KeyExisted
                // exception below instead of replacing the existing entry.
                if (!this.selectColumns.Contains(column))
                {
                    // The item is stored under its column first; AddRefKey then links the
                    // component reference to that entry, which ContainsComponent, RemoveComponent
                    // and the Register methods depend on.
                    this.selectColumns.Add(column, columnItem);
                    // 设置添加的列的归属地。
                    component.Site = this.CreateSqlSite(component);
                    // 建立新的键值索引。
                    this.selectColumns.AddRefKey(column, component);
                    // 设置选择列集合发生改变。
                    this.Changed = true;
                }
                else
                {
                    throw this.GetDataFactory().CreateSqlObjectException(DataResource.Argument_KeyExisted, null);
                }
            }
            else
            {
                // A component whose column schema is null cannot be keyed.
                throw this.GetDataFactory().CreateSqlObjectException(String.Format(SR.Argument_FormatObjectIsNotContained, "Column", component), null);
            }
        }

        /// <summary>
        /// 判断选择列集合是否包含指定的语句构件。
        /// </summary>
        /// <param name="component">要查找的语句构件。</param>
        /// <returns>包含指定语句构件时为 true，否则为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Checks by component reference, not by column.
            return this.selectColumns.ContainsRefKey(component);
        }

        /// <summary>
        /// 从选择列集合中移除指定的语句构件。
        /// </summary>
        /// <param name="component">要移除的语句构件。</param>
        /// <returns>移除操作是否成功的逻辑值</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // A null component, or one not in the map, yields false and leaves Changed untouched.
            Boolean isSuccess = false;
            // 构件描述参数不为 null 参照值时。
            if (component != null)
            {
                // 执行构件的移除操作。
                isSuccess = this.selectColumns.RemoveWithKey(component);
            }
            // 成功执行移除构件操作时。
            if (isSuccess)
            {
                // 当此选择列存在容器时。
                if (component.Site != null)
                {
                    // Detaches the removed component from this collection.
                    component.Site = null;
                }
                // Only a successful removal marks the collection for rebuild.
                this.Changed = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// 使用新提供的 Sql 语句源注册反转应用的 Sql 语句构件。
        /// </summary>
        /// <param name="component">要应用的 Sql 构件对象。</param>
        /// <param name="sql">已反转应用的 Sql 语句。</param>
        protected override bool RegisterSql(ISqlComponent component, String sql)
        {
            // Components call this with their built SQL text; a component not in the map is
            // ignored and false is returned.
            Boolean isSuccess = this.selectColumns.ContainsRefKey(component);
            if (isSuccess)
            {
                // Stores the text on the item so that ComponentSqlBuilder can collect it in map
                // order.
                this.selectColumns.Key[component].Value.CommandData.SqlText = sql;
            }
            return isSuccess;
        }

        /// <summary>
        /// 使用新提供的 Sql 语句参数集合注册反转应用的 Sql 语句构件。
        /// </summary>
        /// <param name="component">要应用的 Sql 构件对象。</param>
        /// <param name="parameters">已反转应用的 Sql 语句参数集合。</param>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            Boolean isSuccess = this.selectColumns.ContainsRefKey(component);
            if (isSuccess)
            {
                SelectColumnItem columnItem = this.selectColumns.Key[component].Value;
                // Replaces the item's parameters rather than appending, so rebuilding the same
                // component does not duplicate them.
                columnItem.CommandData.Parameters.Clear();
                columnItem.CommandData.Parameters.AddRange(parameters);
            }
            return isSuccess;
        }
        #endregion

        #region 数据集合选择列抽象方法
        /// <summary>
        /// 构建选择语句构件集合的 Sql 语句内容。
        /// </summary>
        protected override Boolean ComponentSqlBuilder()
        {
            // Stays false when the map is empty, so an empty but changed collection reports
            // failure and registers nothing with the container.
            Boolean isSuccess = false;
            // 语句构件发生改变时。
            if (this.Changed)
            {
                // With a null container the built text and parameters are kept only in the local
                // buffers.
                ISqlContainer container = this.GetSqlContainer();
                // 初始化本地变量。
                this.selectText.Clear();
                // Both buffers are cleared first so that text and parameters from an earlier build
                // are not repeated.
                this.selectParameters.Clear();
                // 枚举选择列集合的列。
                foreach (System.Collections.Generic.KeyValuePair<Column, SelectColumnItem> item in this.selectColumns)
                {
                    // 执行语句构件的构建过程。
                    isSuccess = item.Value.SqlComponent.SqlBuilder();
                    // 失败跳出。
                    if (!isSuccess) break;
                }
                // 语句构件构建成功时。
                if (isSuccess)
                {
                    // This pass runs only after every component built successfully. It collects
                    // what each component stored through RegisterSql and RegisterParameter.
                    foreach (System.Collections.Generic.KeyValuePair<Column, SelectColumnItem> item in this.selectColumns)
                    {
                        // 包含有语句注册资源时。
                        if (!String.IsNullOrEmpty(item.Value.CommandData.SqlText))
                        {
                            // Items with empty text are skipped, so they add no empty entry
                            // between separators.
                            this.selectText.Add(item.Value.CommandData.SqlText);
                        }
                        // 包含有语句参数注册资源时。
                        if (item.Value.CommandData.Parameters != null)
                        {
                            // Items whose parameter collection is null contribute no parameters.
                            this.selectParameters.AddRange(item.Value.CommandData.Parameters);
                        }
                    }
                    // 判断容器是否参与构建过程。
                    if (container != null)
                    {
                        // 向容器注册语句构件。
                        container.RegisterSql(this, this.selectText.ToString());
                        // The gathered parameters are handed to the container as an array next to
                        // the joined text.
                        container.RegisterParameter(this, this.selectParameters.ToArray());
                    }
                }
                // 语句构件不发生变化的状态。
                this.Changed = false;
            }
            else
            {
                // Nothing has changed since the last build, so the earlier registration stands and
                // success is reported.
                isSuccess = true;
            }
            return isSuccess;
        }
        #endregion

        #region 函数集合方法成员
        /// <summary>
        /// 创建一个对指定列进行求平均值计算的 SqlFunction 对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        protected override AggregateFunction CreateAvg(Column column)
        {
            // Each aggregate receives the table collection and this collection; its return column
            // is what AddComponent keys it by.
            return new OleDbAvg(column, this.Tables, this);
        }

        /// <summary>
        /// 创建一个对指定列进行统计个数的 SqlFunction 对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        protected override AggregateFunction CreateCount(Column column)
        {
            // Same construction as CreateAvg, for a count.
            return new OleDbCount(column, this.Tables, this);
        }

        /// <summary>
        /// 创建一个对指定列进行求最大值计算的 SqlFunction 对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        protected override AggregateFunction CreateMax(Column column)
        {
            // Same construction as CreateAvg, for a maximum.
            return new OleDbMax(column, this.Tables, this);
        }

        /// <summary>
        /// 创建一个对指定列进行求最小值计算的 SqlFunction 对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        protected override AggregateFunction CreateMin(Column column)
        {
            // Same construction as CreateAvg, for a minimum.
            return new OleDbMin(column, this.Tables, this);
        }

        /// <summary>
        /// 创建一个对指定列进行求和值计算的 SqlFunction 对象。
        /// </summary>
        /// <param name="column">被引用的表列。</param>
        protected override AggregateFunction CreateSum(Column column)
        {
            // Same construction as CreateAvg, for a sum.
            return new OleDbSum(column, this.Tables, this);
        }
        #endregion

        #region 列集合私有成员
        /// <summary>
        /// 初始化选择列集合对象的成员。
        /// </summary>
        private void InitializeSchema()
        {
            this.selectColumns = new MultiKeyValuePairCollection<Column, SelectColumnItem>();
            // A comma separates the SQL fragments of the select items.
            this.selectText = new KeyStringCollection(",");
            this.selectParameters = new ParameterCollection();
        }

        /// <summary>
        /// 获取指定表列对应的选择列对象。
        /// </summary>
        /// <param name="column">表列最简 Sql 语句的描述。</param>
        /// <returns>指定表列对应的选择列对象。</returns>
        private OleDbSelectColumn CreateSelectColumn(Column column)
        {
            OleDbSelectColumn selectColumn = null;

            // Without a table collection, null is returned, and Add passes that null on to the
            // OleDbSelectColumn constructor.
            if (this.selectTables != null)
            {
                try
                {
                    // Finds the column's table by its DataSchema, then the select column within
                    // that table.
                    selectColumn = this.selectTables[column.DataSchema].Columns[column];
                }
                catch
                {
                    // Any failure in the lookup, such as a missing table or column, becomes an
                    // ArgumentException, and the original exception is discarded.
                    throw new ArgumentException(DataResource.Argument_FieldNotContained);
                }
            }
            return selectColumn;
        }
        #endregion

        #region 选择列项定义
        /// <summary>
        /// 描述表示选择查询的选择列集合对象中选择列集合项的类。
        /// </summary>
        protected internal class SelectColumnItem : ContainerItem
        {
            #region 选择列项属性成员
            /// <summary>
            /// 获取选择列集合项中的选择列构件。
            /// </summary>
            public OleDbSelectColumn Column
            {
                // Delegates to a virtual getter so that subclasses can change how the column is
                // resolved.
                get { return this.GetSelectColumn(); }
            }

            /// <summary>
            /// 获取选择列集合项中的选择列构件。
            /// </summary>
            protected virtual OleDbSelectColumn GetSelectColumn()
            {
                OleDbSelectColumn selectColumn = null;

                // A plain select column is returned as it is.
                if (this.SqlComponent is OleDbSelectColumn)
                {
                    selectColumn = this.SqlComponent as OleDbSelectColumn;
                }
                else if (this.SqlComponent is OleDbAggregateFunction)
                {
                    IAggregateFunction selectFunction = this.SqlComponent as IAggregateFunction;
                    // An aggregate resolves to its return component, or to null when that
                    // component is not an OleDbSelectColumn.
                    selectColumn = selectFunction.ReturnComponent as OleDbSelectColumn;
                }
                // Null for any other component type.
                return selectColumn;
            }
            #endregion
        }
        #endregion
    }
}
