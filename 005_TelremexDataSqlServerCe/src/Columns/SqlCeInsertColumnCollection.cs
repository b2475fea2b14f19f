/*
 * Holds the column list of a SQL Server Compact INSERT statement and turns it into a
 * parenthesised, comma-separated column clause. Every entry lives in _items, keyed by its Column
 * schema and also by a reference key on its component, so lookups work both by column and by
 * component. Add, AddRange, All and LoadAll create insert-column components for this collection,
 * and AddComponent is the only place that stores entries. When ComponentSqlBuilder runs, each
 * child builds its SQL, the text and parameters they register here are joined, and the result is
 * passed up to the parent container; a Changed flag skips rebuilding until something is altered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;

namespace Telremex.Data.SqlServerCe.Columns
{
    /// <superdoc>
    /// <summary>
    /// 用于表示 SQL Server Compact Edition INSERT 语句中列项的集合类。
    /// </summary>
    /// </superdoc>
    public class SqlCeInsertColumnCollection: InsertColumnCollection
    {
        /// <summary>
        /// Maps each Column to its ContainerItem, which holds the component plus the SQL text and
        /// parameters registered for it; AddRefKey also indexes each item by its component.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> _items;
        private SqlCeInsertTable _table;
        /// <summary>
        /// Reused output buffers that ComponentSqlBuilder clears before each rebuild.
        /// </summary>
        private SqlTextBuilder _cache;
        private ParameterCollection _parameters;

        /// <superdoc>
        /// <summary>
        /// 获取集合中如同指定列的插入列。
        /// </summary>
        /// <param name="column">要获取的列</param>
        /// <returns>集合中如同指定列的插入列，若不存在则返回空引用。</returns>
        /// <seealso cref="Telremex.Data.SqlServerCe.Columns.SqlCeInsertColumn" />
        /// <example>
        /// <include file="../ExampleCodes.xml" path="Examples/SqlServerCe/Columns/SqlCeInsertColumnCollection/Indexer/*" />
        /// </example>
        /// </superdoc>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeInsertColumn this[Column column] {
            // Returns null when the column is not in the collection, because GetColumnComponent
            // yields null and the cast keeps it null.
            get { return GetColumnComponent(column) as SqlCeInsertColumn; }
        }

        /// <superdoc>
        /// <summary>
        /// 获取所属的插入表。
        /// </summary>
        /// <seealso cref="Telremex.Data.SqlServerCe.Columns.SqlCeInsertTable" />
        /// <example>
        /// 省略
        /// </example>
        /// </superdoc>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeInsertTable Table {
            get { return GetTable(); }
        }

        internal IEnumerable<SqlCeInsertColumn> Children
        {
            get {
                foreach (KeyValuePair<Column, ContainerItem> _item in _items) {
                    // AddComponent only stores SqlCeInsertColumn components, so for entries added
                    // through it this cast never produces null.
                    yield return _item.Value.SqlComponent as SqlCeInsertColumn;
                }
            }
        }

        protected internal SqlCeInsertColumnCollection(SqlCeInsertTable table, ISqlContainer container): base()
        {
            // The backing collections must exist before anything else touches this instance, so
            // InitInstance runs first.
            InitInstance();
            SetTable(table);
            SetSqlContainer(container);
        }

        /// <superdoc>
        /// <summary>
        /// 在集合中添加所属的插入表的所有列。
        /// </summary>
        /// <seealso cref="Telremex.Data.SqlServerCe.Columns.SqlCeInsertAll" />
        /// <example>
        /// 省略
        /// </example>
        /// </superdoc>
        public override void All()
        {
            // The SqlCeInsertAll object is given this collection and the table; nothing here keeps
            // the reference.
            new SqlCeInsertAll(_table, this);
        }

        /// <superdoc>
        /// <summary>
        /// 在集合中添加新的列。
        /// </summary>
        /// <param name="column">请添加的列</param>
        /// <seealso cref="Telremex.Data.SqlServerCe.Columns.SqlCeInsertColumn" />
        /// <exception cref="Telremex.Data.Common.DataSetException">
        /// <para>指定的列只读不能插入值。</para>
        /// <para>集合中已存在如同指定的列。</para>
        /// <para>指定的列参数为空引用。</para>
        /// <para>指定的列参数无效。</para>
        /// </exception>
        /// <example>
        /// <include file="../ExampleCodes.xml" path="Examples/SqlServerCe/Columns/SqlCeInsertColumnCollection/Add/Column[1]/*" />
        /// <para>允许将值插入到列</para>
        /// <include file="../ExampleCodes.xml" path="Examples/SqlServerCe/Columns/SqlCeInsertColumnCollection/Add/Column[2]/*" />
        /// </example>
        /// </superdoc>
        public override void Add(Column column)
        {
            // The checks run in this order: null, read-only, already present, then whether the
            // table can resolve the column.
            if (column == null)
                ExceptionHelper.ThrowArgumentNull("column");

            if (column.ReadOnly)
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);

            if (_items.Contains(column))
                ExceptionHelper.ThrowColumnExists("column");

            SqlCeInsertColumn _child = null;

            // Any exception from the table's column lookup is reported as an invalid column rather
            // than passed through.
            try
            {
                _child = _table.Columns[column];
            }
            catch
            {
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);
            }

            // The new component is not kept here; it reaches _items only through AddComponent.
            new SqlCeInsertColumn(_child, this, true);
        }

        /// <superdoc>
        /// <summary>
        /// 在集合中添加一组新的列。
        /// </summary>
        /// <param name="columns">请添加的列</param>
        /// <seealso cref="Telremex.Data.SqlServerCe.Columns.SqlCeInsertColumn" />
        /// <example>
        /// <include file="../ExampleCodes.xml" path="Examples/SqlServerCe/Columns/SqlCeInsertColumnCollection/AddRange/*" />
        /// </example>
        /// </superdoc>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns)
        {
            SqlCeInsertColumn _child;

            foreach (Column _column in columns) {
                // Unlike Add, read-only columns and columns already present are skipped silently
                // instead of raising an error; only a failed table lookup raises one.
                if (!_column.ReadOnly && !_items.Contains(_column)) {
                    _child = null;

                    try
                    {
                        _child = _table.Columns[_column];
                    }
                    catch
                    {
                        ExceptionHelper.ThrowInvalidColumn("columns", _column.Name);
                    }

                    new SqlCeInsertColumn(_child, this, true);
                }
            }
        }

        /// <superdoc>
        /// <summary>
        /// 清除集合中的所有列。
        /// </summary>
        /// <example>
        /// <include file="../ExampleCodes.xml" path="Examples/SqlServerCe/Columns/SqlCeInsertColumnCollection/Clear/*" />
        /// </example>
        /// </superdoc>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            // Unlike RemoveComponent, this empties the map without resetting any component's Site.
            _items.Clear();
            this.Changed = true;
        }

        /// <superdoc>
        /// <summary>
        /// 移除集合中的相应列。
        /// </summary>
        /// <param name="column">要移除的列</param>
        /// <returns>若移除成功则为真，否则为假。</returns>
        /// <seealso cref="Telremex.Data.Common.SqlComponentContainerBase.RemoveComponent(Telremex.Data.Common.ISqlComponent)" />
        /// <example>
        /// 省略
        /// </example>
        /// </superdoc>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            // Short-circuits to false when the column is absent, so the indexer is never reached
            // for a missing key.
            return _items.Contains(column) && this.RemoveComponent(_items[column].Value.SqlComponent);
        }

        /// <summary>
        /// 返回一个遍历集合的 <see cref="IEnumerator" />。
        /// </summary>
        /// <returns>用于 <see cref="SqlCeInsertColumnCollection" /> 的 <see cref="IEnumerator" />。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator()
        {
            // Enumerates the Column keys, not the insert-column components; use Children for
            // those.
            return _items.Keys.GetEnumerator();
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Builds a snapshot array, so later changes to _items do not affect the returned
            // collection.
            List<ISqlComponent> _components = new List<ISqlComponent>();

            foreach (KeyValuePair<Column, ContainerItem> _column in _items) {
                _components.Add(_column.Value.SqlComponent);
            }

            return new SqlComponentCollection(_components.ToArray());
        }

        protected override int GetItemsCount()
        {
            return _items.Count;
        }

        protected override ColumnComponent GetColumnComponent(Column column)
        {
            ColumnComponent _component = null;

            if (_items.Contains(column)) {
                _component = _items[column].Value.SqlComponent as ColumnComponent;
            }

            return _component;
        }

        protected override Column[] GetColumnSchema()
        {
            // Copies the keys into a new array sized to the current count, so callers can change
            // it without touching _items.
            Column[] _columns = new Column[_items.Count];
            _items.Keys.CopyTo(_columns, 0);
            return _columns;
        }

        /// <summary>
        /// 获取所属的插入表。
        /// </summary>
        /// <returns>返回所属的插入表。</returns>
        /// <seealso cref="Telremex.Data.SqlServerCe.Columns.SqlCeInsertTable" />
        /// <example>
        /// 省略
        /// </example>
        protected virtual SqlCeInsertTable GetTable()
        {
            return _table;
        }

        /// <summary>
        /// 设置所属的插入表。
        /// </summary>
        /// <remarks>该方法由派生类内部处理，一般用户无须知晓。</remarks>
        /// <param name="table">插入表</param>
        /// <seealso cref="Telremex.Data.SqlServerCe.Columns.SqlCeInsertTable" />
        /// <example>
        /// 省略
        /// </example>
        protected virtual void SetTable(SqlCeInsertTable table)
        {
            // Changed is only set when a different table reference is assigned; reassigning the
            // same table does not force a rebuild.
            if (_table != table) {
                _table = table;
                this.Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            Column _column = null;
            ContainerItem _item = null;

            // Only SqlCeInsertColumn components are accepted; anything else is reported as
            // invalid.
            if (component is SqlCeInsertColumn) {
                SqlCeInsertColumn _child = component as SqlCeInsertColumn;
                _column = _child.ColumnSchema;
                _item = new ContainerItem();
                _item.SqlComponent = component;
            }
            else {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }

            if (_column != null) {
                // A second component for a column that is already present is rejected, which keeps
                // one entry per column.
                if (!_items.Contains(_column)) {
                    _items.Add(_column, _item);
                    component.Site = this.CreateSqlSite(component);
                    // The reference key is added after the item and its site, so ContainsRefKey,
                    // RegisterSql and RemoveWithKey can find the entry by component.
                    _items.AddRefKey(_column, component);
                    this.Changed = true;
                }
                else {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                }
            }
            else {
                ExceptionHelper.ThrowInvalidComponent("ColumnSchema", component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return _items.ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool _flag = false;

            // A null component returns false without touching the map.
            if (component != null) {
                _flag = _items.RemoveWithKey(component);
            }

            if (_flag) {
                // The site is only cleared when the entry was really removed.
                if (component.Site != null) {
                    component.Site = null;
                }

                this.Changed = true;
            }

            return _flag;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Text from components that are not in this collection is ignored, and the false
            // result tells the caller so.
            bool _flag = _items.ContainsRefKey(component);

            if (_flag) {
                _items.Key[component].Value.CommandData.SqlText = sql;
            }

            return _flag;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool _flag = _items.ContainsRefKey(component);

            if (_flag) {
                ContainerItem _child = _items.Key[component].Value;
                // Parameters are replaced, not added, so repeated registrations do not pile up.
                _child.CommandData.Parameters.Clear();
                _child.CommandData.Parameters.AddRange(parameters);
            }

            return _flag;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool _flag = true;

            // An unchanged collection returns true without rebuilding, leaving the parent with
            // what was registered last time.
            if (this.Changed) {
                // Both buffers are emptied before any child builds, so a failed rebuild leaves
                // them empty rather than stale.
                _cache.Clear();
                _parameters.Clear();
                ISqlContainer _container = this.GetSqlContainer();
                SqlTextBuilder _builder = new SqlTextBuilder(",");

                // Stops at the first child that fails, and no SQL or parameters are sent to the
                // parent in that case.
                foreach (KeyValuePair<Column, ContainerItem> _column in _items) {
                    _flag = _column.Value.SqlComponent.SqlBuilder();
                    if (!_flag) {
                        break;
                    }
                }

                if (_flag) {
                    foreach (KeyValuePair<Column, ContainerItem> _column in _items) {
                        // Entries with empty text add nothing to the list, but their parameters
                        // are still collected.
                        if (!string.IsNullOrEmpty(_column.Value.CommandData.SqlText)) {
                            _builder.Add(_column.Value.CommandData.SqlText);
                        }

                        if (_column.Value.CommandData.Parameters != null) {
                            _parameters.AddRange(_column.Value.CommandData.Parameters);
                        }
                    }

                    // With two children whose texts are A and B, the cache holds an opening
                    // parenthesis, the builder's text for A and B made with its comma separator,
                    // and a closing parenthesis.
                    _cache.Add("(");
                    _cache.Add(_builder.ToString());
                    _cache.Add(")");

                    // Without a parent container the clause is only kept in the local buffers.
                    if (_container != null) {
                        _container.RegisterSql(this, _cache.ToString());
                        _container.RegisterParameter(this, _parameters.ToArray());
                    }
                }

                // Changed stays true after a failure, so the next call tries the full rebuild
                // again.
                if (_flag) {
                    this.Changed = false;
                }
            }
            else {
                _flag = true;
            }

            return _flag;
        }

        /// <summary>
        /// Called from the constructor; an override must create all three buffers or later calls
        /// will fail on null.
        /// </summary>
        protected virtual void InitInstance()
        {
            _items = new MultiKeyValuePairCollection<Column, ContainerItem>();
            _cache = new SqlTextBuilder();
            _parameters = new ParameterCollection();
        }

        internal void LoadAll()
        {
            // Existing entries are dropped first, then every column of the table's schema is
            // added, and AddRange leaves out the read-only ones.
            _items.Clear();
            AddRange(_table.Columns.Schema);
        }
    }
}
