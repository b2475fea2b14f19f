/*
 * Keeps the columns of an Oracle insert statement, keyed by their Column schema, and builds the
 * parenthesised column list for that statement. Add and AddRange check the Column, look up the
 * owning OracleInsertTable's column for it and construct an OracleInsertColumn linked to this
 * collection. AddComponent stores such components in a multi-key map, indexed both by Column and
 * by the component reference. Every mutation sets Changed, and ComponentSqlBuilder rebuilds only
 * when it is set. The rebuild first runs each child's SqlBuilder, then joins the SqlText and
 * Parameters that RegisterSql and RegisterParameter stored per child, and registers the result
 * with the parent container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    /// <summary>
    /// OracleInsertColumn 集合。
    /// </summary>
    public class OracleInsertColumnCollection : InsertColumnCollection
    {
        /// <summary>
        /// Primary key is the Column schema. The component reference is added as a second key by
        /// AddRefKey, which is what ContainsRefKey, Key[component] and RemoveWithKey look up.
        /// </summary>
        private Telremex.Collections.Generic.MultiKeyValuePairCollection<Column, ContainerItem> Columns;
        private OracleInsertTable _Table;
        /// <summary>
        /// Scratch buffers reused by every rebuild; ComponentSqlBuilder clears both before
        /// refilling them.
        /// </summary>
        private JoinedStringList __SqlText;
        private ParameterCollection __Params;

        /// <summary>
        /// 获得指定 Column 对象对应的 OracleInsertColumn。
        /// </summary>
        /// <param name="column">要查找的 Column 对象。</param>
        /// <returns>指定 Column 对象对应的 OracleInsertColumn，如果不存在，则为 null。</returns>
        public OracleInsertColumn this[Column column]
        {
            get
            {
                // Null both when the Column is absent and when its stored component is not an
                // OracleInsertColumn.
                return GetColumnComponent(column) as OracleInsertColumn;
            }
        }

        /// <summary>
        /// 获得对 Table 的引用。
        /// </summary>
        public OracleInsertTable Table
        {
            get
            {
                return GetTable();
            }
        }

        internal IEnumerable<OracleInsertColumn> OracleInsertColumns
        {
            get
            {
                // Each call wraps the live map rather than a copy, yielding the stored components
                // in map order.
                return new OracleInsertColumnEnumerable(Columns);
            }
        }

        /// <summary>
        /// 初始化 OracleInsertColumnCollection 实例。
        /// </summary>
        /// <param name="Table">对 Table 的引用。</param>
        /// <param name="SqlContainer">对 SqlContainer 的引用。</param>
        protected internal OracleInsertColumnCollection(OracleInsertTable Table, ISqlContainer SqlContainer)
        {
            // InitInstance runs first so the map and buffers exist before the table and container
            // are attached.
            InitInstance();
            // Attaching a table different from the current one sets Changed.
            SetTable(Table);
            SetSqlContainer(SqlContainer);
        }

        /// <summary>
        /// 对所有 Column 添加一个引用的副本到 OracleInsertColumnCollection。
        /// </summary>
        public override void All()
        {
            // The local is never read, so whatever OracleInsertAll does with the table and this
            // collection happens inside its constructor.
            OracleInsertAll InsertAll = new OracleInsertAll(_Table, this);
        }

        /// <summary>
        /// 添加引用的副本到 OracleInsertColumnCollection。
        /// </summary>
        /// <param name="column">要添加引用的副本的 Column 对象。</param>
        [SuppressMessage("Microsoft.Design", "CA1062:在外部可见的方法中验证参数。")]
        public override void Add(Column column)
        {
            // The argument is not null-checked, so a null column raises NullReferenceException
            // here.
            if (column.ReadOnly)
            {
                throw new OracleSqlObjectException("InsertColumn对象不能和ReadOnly属性为True的对象关联!");
            }

            // Duplicates are detected by the Column key, not by component identity.
            if (Columns.Contains(column))
            {
                throw new OracleSqlObjectException("添加对象时目标对象内已存在。");
            }

            OracleInsertColumn InsertColumn = null;
            // Any exception from the table's indexer is replaced by OracleSqlObjectException, and
            // the original exception is not kept.
            try
            {
                InsertColumn = _Table.Columns[column];
            }
            catch
            {
                throw new OracleSqlObjectException("InsertColumn列指定的Column对象在对应的Table中不存在。");
            }

            // The new component is linked to the table's column and to this collection; nothing
            // here stores it.
            OracleInsertColumn LinkInsertColumn = new OracleInsertColumn(InsertColumn, this, true);
        }

        /// <summary>
        /// 将指定的数组的引用的副本添加到 OracleInsertColumnCollection 的末尾。
        /// </summary>
        /// <param name="columns">要添加引用的副本的 Column[] 数组。</param>
        public void AddRange(Column[] columns)
        {
            // Unlike Add, read-only and already-present columns are skipped silently, but a column
            // missing from the table still throws and stops the loop. A null array throws at the
            // foreach.
            foreach (Column column in columns)
            {
                if (!(column.ReadOnly || Columns.Contains(column)))
                {
                    OracleInsertColumn InsertColumn = null;
                    try
                    {
                        InsertColumn = _Table.Columns[column];
                    }
                    catch
                    {
                        throw new OracleSqlObjectException("InsertColumn列指定的Column对象在对应的Table中不存在。");
                    }
                    OracleInsertColumn LinkInsertColumn = new OracleInsertColumn(InsertColumn, this, true);
                }
            }
        }

        /// <summary>
        /// 清除 OracleInsertColumnCollection 的所有元素。
        /// </summary>
        public override void Clear()
        {
            // Empties the map only; unlike RemoveComponent, it does not clear the components'
            // Site.
            Columns.Clear();
            Changed = true;
        }

        /// <summary>
        /// 从 OracleInsertColumnCollection 移除特定对象的第一个副本。
        /// </summary>
        /// <param name="column">要移除的 Column 对象。</param>
        /// <returns>如果成功移除了 Column，则为 true；否则为 false。如果未在 Column 中找到 item，则此方法也会返回 false。</returns>
        public override bool Remove(Column column)
        {
            // A column that is not present returns false. Removal goes through the component, so
            // its reference key and Site are cleared along with the Column entry.
            if (!Columns.Contains(column))
            {
                return false;
            }
            return RemoveComponent(Columns[column].Value.SqlComponent);
        }

        /// <summary>
        /// 返回一个循环访问集合的枚举器。
        /// </summary>
        /// <returns>可用于循环访问集合的 IEnumerator 对象。</returns>
        public override IEnumerator GetEnumerator()
        {
            // Yields Column keys, not components; OracleInsertColumns gives the components.
            return Columns.Keys.GetEnumerator();
        }

        /// <summary>
        /// 生成当前查询对象的 Sql 语句。
        /// </summary>
        /// <returns>生成成功则返回 true，否则返回 false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool CommandDataOK = true;

            // With nothing changed, the text already registered with the container stays valid and
            // the method reports success without rebuilding.
            if (Changed)
            {
                // An empty collection throws InvalidOperationException here. Clear sets Changed,
                // so the next build after Clear always reaches this check.
                Validation();

                // With no container, the text is assembled but registered nowhere.
                ISqlContainer __SqlContainer = GetSqlContainer() as ISqlContainer;
                JoinedStringList _Columns = new JoinedStringList(",");

                __SqlText.Clear();
                __Params.Clear();

                // First pass lets every child register its fragment. It stops at the first
                // failure, and then no text is assembled and Changed stays true, so the next call
                // retries the whole build.
                foreach (KeyValuePair<Column, ContainerItem> ContainerComponent in Columns)
                {
                    CommandDataOK = ContainerComponent.Value.SqlComponent.SqlBuilder();
                    if (!CommandDataOK)
                        break;
                }

                if (CommandDataOK)
                {
                    // Second pass reads what the children registered. Empty fragments are skipped,
                    // so fragments A, empty and B join as A,B with no stray comma.
                    foreach (KeyValuePair<Column, ContainerItem> ContainerComponent in Columns)
                    {
                        if (!String.IsNullOrEmpty(ContainerComponent.Value.CommandData.SqlText))
                        {
                            _Columns.Add(ContainerComponent.Value.CommandData.SqlText);
                        }
                        if (ContainerComponent.Value.CommandData.Parameters != null)
                        {
                            __Params.AddRange(ContainerComponent.Value.CommandData.Parameters);
                        }
                    }
                    // Wraps the comma-joined list in parentheses, so A,B becomes the column list
                    // of the insert.
                    __SqlText.Add("(");
                    __SqlText.Add(_Columns.ToString());
                    __SqlText.Add(")");

                    if (__SqlContainer != null)
                    {
                        // The text and parameters are registered under this collection, so the
                        // parent container can combine them with the rest of the statement.
                        __SqlContainer.RegisterSql(this, __SqlText.ToString());
                        __SqlContainer.RegisterParameter(this, __Params.ToArray());
                    }
                }

                // Changed is cleared only after a complete successful build.
                if (CommandDataOK)
                    Changed = false;
            }
            else
            {
                CommandDataOK = true;
            }

            return CommandDataOK;
        }

        /// <summary>
        /// 将 SqlComponent 添加到 Container。
        /// </summary>
        /// <param name="component">要添加到 Container 的 SqlComponent。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            Column column = null;
            ContainerItem comp = null;
            // Only OracleInsertColumn is accepted; any other component type throws.
            if (component is OracleInsertColumn)
            {
                OracleInsertColumn InsertColumn = component as OracleInsertColumn;
                // The component's ColumnSchema becomes its key; a null schema leads to the
                // exception in the final else branch.
                column = InsertColumn.ColumnSchema;
                comp = new ContainerItem();
                comp.SqlComponent = component;
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException("只能添加OracleInsertColumn类型对象到OracleInsertCollection中。", null);
            }

            if (column != null)
            {
                if (!Columns.Contains(column))
                {
                    // The entry must exist before AddRefKey can attach the component as its second
                    // key. After that, RegisterSql, ContainsComponent and RemoveComponent can find
                    // the entry from the component alone.
                    Columns.Add(column, comp);

                    component.Site = CreateSqlSite(component);
                    Columns.AddRefKey(column, component);

                    Changed = true;
                }
                else
                {
                    // A second component for the same Column is rejected even though it is a
                    // different object.
                    throw GetDataFactory().CreateSqlObjectException("添加列时指定的列在SelectColumn集合中已存在。", null);
                }
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException(string.Format("添加 {0} 类型的 {1} 到 SqlContainer 集合失败。", "Column", component), null);
            }
        }

        /// <summary>
        /// 确定 Container 是否包含指定的 SqlComponent。
        /// </summary>
        /// <param name="component">要在 Container 中定位的 SqlComponent。</param>
        /// <returns>如果在 Container 中找到 component，则为 true，否则为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Looks up by component reference, not by Column.
            return Columns.ContainsRefKey(component);
        }

        /// <summary>
        /// 从 Container 移除特定 SqlComponent 的第一个副本。
        /// </summary>
        /// <param name="component">要移除的 SqlComponent。</param>
        /// <returns>如果成功移除了 SqlComponent，则为 true；否则为 false。如果未在 Container 中找到 SqlComponent，则此方法也会返回 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool RemoveOK = false;
            if (component != null)
            {
                // A null component skips the lookup and returns false.
                RemoveOK = Columns.RemoveWithKey(component);
            }

            if (RemoveOK)
            {
                // The Site is cleared only when the entry was actually removed, so a component
                // owned elsewhere keeps its Site.
                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return RemoveOK;
        }

        /// <summary>
        /// 注册 SqlComponent SqlText。
        /// </summary>
        /// <param name="component">需要注册的 SqlComponent。</param>
        /// <param name="sql">要注册的 SqlComponent SqlText。</param>
        /// <returns>如果成功注册了 SqlComponent SqlText，则为 true；否则为 false。如果未在 Container 中找到 SqlComponent，则此方法也会返回 false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // A component not held here is refused with false and nothing is stored. Otherwise its
            // text is kept in its ContainerItem until the next ComponentSqlBuilder pass reads it.
            bool Registed = Columns.ContainsRefKey(component);
            if (Registed)
            {
                Columns.Key[component].Value.CommandData.SqlText = sql;
            }
            return Registed;
        }

        /// <summary>
        /// 注册 SqlComponent Parameters。
        /// </summary>
        /// <param name="component">需要注册的 SqlComponent。</param>
        /// <param name="parameters">要注册的 IDataParameter[] Parameters。</param>
        /// <returns>如果成功注册了 SqlComponent Parameters，则为 true；否则为 false。如果未在 Container 中找到 SqlComponent，则此方法也会返回 false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool Registed = Columns.ContainsRefKey(component);
            if (Registed)
            {
                ContainerItem item = Columns.Key[component].Value;
                // Replaces rather than appends, so registering twice leaves only the latest
                // parameters.
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }
            return Registed;
        }

        /// <summary>
        /// 获得对应于 SqlComponentContainerBase 类型的 DataFactory 对象。
        /// </summary>
        /// <returns>对应于 SqlComponentContainerBase 类型的 DataFactory 对象。</returns>
        protected override DataFactory GetDataFactory()
        {
            // Exceptions created through GetDataFactory come from the Oracle factory singleton.
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// 获得保存 ContainerComponent 的 SqlComponentCollection。
        /// </summary>
        /// <returns>保存 ContainerComponent 的 SqlComponentCollection。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Builds a snapshot array of the stored components. The null check covers the map not
            // having been created yet, which yields an empty collection.
            List<ISqlComponent> __ContainerComponent = new List<ISqlComponent>();

            if (Columns != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> component in Columns)
                {
                    __ContainerComponent.Add(component.Value.SqlComponent as ISqlComponent);
                }
            }

            return new SqlComponentCollection(__ContainerComponent.ToArray());
        }

        /// <summary>
        /// 获得 Container 中 ContainerComponent 的数量。
        /// </summary>
        /// <returns>Container 中 ContainerComponent 的数量。</returns>
        protected override int GetItemsCount()
        {
            // One per Column key, which is also one per component.
            return Columns.Count;
        }

        /// <summary>
        /// 获得指定 Column 对象的指定列组件。
        /// </summary>
        /// <param name="Column">要查找的 Column 对象。</param>
        /// <returns>指定 Column 对象的指定列组件，如果此 Container 中不存在该列组件，则为 null。</returns>
        protected override ColumnComponent GetColumnComponent(Column Column)
        {
            ColumnComponent _ColumnComponent = null;

            if (Columns.Contains(Column))
            {
                // Null when the stored component is not a ColumnComponent.
                _ColumnComponent = Columns[Column].Value.SqlComponent as ColumnComponent;
            }

            return _ColumnComponent;
        }

        /// <summary>
        /// 获得与 SqlComponentCollection 相对应的 Column 对象集合。
        /// </summary>
        /// <returns>与 SqlComponentCollection 相对应的 Column 对象集合。</returns>
        protected override Column[] GetColumnSchema()
        {
            // A copy in key order; changing the array does not change the collection.
            Column[] __Columns = new Column[Columns.Count];
            Columns.Keys.CopyTo(__Columns, 0);
            return __Columns;
        }

        /// <summary>
        /// 获得对 Table 的引用。
        /// </summary>
        /// <returns>对 Table 的引用。</returns>
        protected virtual OracleInsertTable GetTable()
        {
            return _Table;
        }

        /// <summary>
        /// 设置对可修改对象的引用。
        /// </summary>
        /// <param name="table">对可修改对象的引用。</param>
        protected virtual void SetTable(OracleInsertTable table)
        {
            // Assigning the same table again leaves Changed untouched, avoiding a needless
            // rebuild.
            if (_Table != table)
            {
                _Table = table;
                Changed = true;
            }
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        protected virtual void InitInstance()
        {
            // Creates fresh storage; calling this again discards every existing entry and any
            // built text.
            this.Columns = new Telremex.Collections.Generic.MultiKeyValuePairCollection<Column, ContainerItem>();
            this.__SqlText = new JoinedStringList();
            this.__Params = new ParameterCollection();
        }

        /// <summary>
        /// 验证数据是否正确。
        /// </summary>
        protected virtual void Validation()
        {
            // Zero columns cannot form a valid insert column list, so the build fails early.
            if (Columns.Count <= 0)
            {
                throw new InvalidOperationException("InsertColumn列对象数量必须大于0!");
            }
        }

        /// <summary>
        /// 可循环访问 OracleInsertColumn 的集合。
        /// </summary>
        private sealed class OracleInsertColumnEnumerable : IEnumerable<OracleInsertColumn>
        {
            /// <summary>
            /// Holds the live map handed in by OracleInsertColumns, not a copy.
            /// </summary>
            private ICollection<KeyValuePair<Column, ContainerItem>> _Items;

            public OracleInsertColumnEnumerable(ICollection<KeyValuePair<Column, ContainerItem>> items)
            {
                _Items = items;
            }

            IEnumerator<OracleInsertColumn> IEnumerable<OracleInsertColumn>.GetEnumerator()
            {
                return new OracleInsertColumnEnumerator(_Items);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new OracleInsertColumnEnumerator(_Items);
            }
        }

        /// <summary>
        /// 循环访问 OracleInsertColumn 的枚举器。
        /// </summary>
        private sealed class OracleInsertColumnEnumerator : IEnumerator<OracleInsertColumn>
        {
            private IEnumerator<KeyValuePair<Column, ContainerItem>> _Enumerator;

            public OracleInsertColumnEnumerator(ICollection<KeyValuePair<Column, ContainerItem>> items)
            {
                // Every GetEnumerator call gets its own independent underlying enumerator.
                _Enumerator = items.GetEnumerator();
            }

            private OracleInsertColumn GetCurrent()
            {
                // Null when the current entry's component is not an OracleInsertColumn.
                return _Enumerator.Current.Value.SqlComponent as OracleInsertColumn;
            }

            OracleInsertColumn IEnumerator<OracleInsertColumn>.Current
            {
                get
                {
                    return GetCurrent();
                }
            }

            void IDisposable.Dispose()
            {
                // Only drops the reference; any later MoveNext, Reset or Current on this
                // enumerator throws NullReferenceException.
                _Enumerator = null;
            }

            object IEnumerator.Current
            {
                get
                {
                    return GetCurrent();
                }
            }

            bool IEnumerator.MoveNext()
            {
                return _Enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                _Enumerator.Reset();
            }
        }
    }
}
