/*
 * Keeps the set of columns an OleDb update command will write, keyed by each column's schema
 * object. Each entry holds the column component plus the SQL text and parameters that component
 * last registered. Columns come in through Add, AddRange or ResetSource, which look up the table's
 * own column component and create an OleDbUpdateColumn; entries reach the map only through
 * AddComponent, which also gives the component a site and a reverse lookup from component to
 * entry. ComponentSqlBuilder builds every member, joins their SQL with commas and hands it with
 * the merged parameters to the owning container, gated by the Changed flag that adding, removing,
 * clearing or switching table sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;

namespace Telremex.Data.OleDb.Columns
{
    public class OleDbUpdateColumnCollection : UpdateColumnCollection
    {
        /// <summary>
        /// Maps each column schema to its entry, and also keeps a second key from the component
        /// itself, used by ContainsComponent, RemoveComponent and both Register methods.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> components;
        private OleDbUpdateTable table;
        /// <summary>
        /// sqlList and parameters cache the combined output of the last build; ComponentSqlBuilder
        /// clears and refills them.
        /// </summary>
        private List<string> sqlList;
        private ParameterCollection parameters;

        /// <summary>
        /// 获取以字段模式对象为关键字的指定元组
        /// </summary>
        /// <param name="column">字段模式</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new OleDbUpdateColumn this[Column column]
        {
            // Returns null when the column is not in the collection or its component is not an
            // OleDbUpdateColumn.
            get { return GetColumnComponent(column) as OleDbUpdateColumn; }
        }

        /// <summary>
        /// 获取该命令表格
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OleDbUpdateTable Table
        {
            get { return table; }
        }

        /// <summary>
        /// 初始化OleDbUpdateColumnCollection类的新实例
        /// </summary>
        /// <param name="currentTable">当前命令表格组件</param>
        /// <param name="sqlContainer">包含当前命令成员的容器</param>
        protected internal OleDbUpdateColumnCollection(OleDbUpdateTable currentTable, ISqlContainer sqlContainer)
        {
            // InitInstance runs first so components, sqlList and parameters exist before any other
            // member touches them.
            InitInstance();
            SetTable(currentTable);
            SetSqlContainer(sqlContainer);
        }

        /// <summary>
        /// 返回当前更新命令表格的所有可编辑返回字段的集合
        /// </summary>
        public override void All()
        {
            // The created object is not kept; any effect on this collection comes from
            // constructing it with the table and this collection.
            new OleDbUpdateAll(table, this);
        }

        /// <summary>
        /// 将一个字段模式的描述添加到集合中
        /// </summary>
        /// <param name="column">字段模式</param>
        public override void Add(Column column)
        {
            if (column == null)
                throw new ArgumentNullException("column");
            // Unlike AddRange, Add rejects read-only and duplicate columns with exceptions instead
            // of skipping them.
            if (column.ReadOnly)
            {
                throw new ArgumentException(
                    string.Format("The column \"{0}\" is readonly and cannot be set in the collection.",
                    column.Name));
            }
            if (components.Contains(column))
                throw new DuplicateNameException("The column already exists in the collection.");
            OleDbUpdateColumn sColumn = null;
            try
            {
                // Resolves the table's own column component for this schema; any failure of the
                // lookup is rethrown as NullReferenceException naming the column, and the original
                // exception is discarded.
                sColumn = table.Columns[column];
            }
            catch
            {
                throw new NullReferenceException(
                    string.Format("The \"{0}\" column was not schematized in the current columns collection.",
                    column.Name));
            }
            // The new column is not stored here; entries reach components only through
            // AddComponent, where a duplicate schema raises DuplicateNameException.
            new OleDbUpdateColumn(sColumn, this, true);
        }

        /// <summary>
        /// 将字段模式的描述数组添加到集合中
        /// </summary>
        /// <param name="columns">字段模式描述</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns)
        {
            OleDbUpdateColumn column;
            // Read-only and already present columns are skipped silently, so a table's full schema
            // can be passed; a column the table cannot resolve still throws and stops the loop
            // partway.
            foreach (Column sColumn in columns)
            {
                if (sColumn.ReadOnly)
                    continue;
                if (components.Contains(sColumn))
                    continue;
                column = null;
                try
                {
                    column = table.Columns[sColumn];
                }
                catch
                {
                    throw new NullReferenceException(
                        string.Format("The \"{0}\" column was not schematized in the current columns collection.",
                        sColumn.Name));
                }
                new OleDbUpdateColumn(column, this, true);
            }
        }

        /// <summary>
        /// 清空集合中的所有元组
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            components.Clear();
            // Changed is set even when the collection was already empty, so the next
            // ComponentSqlBuilder call rebuilds.
            Changed = true;
        }

        /// <summary>
        /// 移除指定的元组值
        /// </summary>
        /// <param name="column">字段模式对象</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            // A column that is not in the collection is reported as not removed.
            return components.Contains(column) && RemoveComponent(components[column].Value.SqlComponent);
        }

        /// <summary>
        /// 获取更新命令中所有字段模式构成的枚举器
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Collections.IEnumerator GetEnumerator()
        {
            // Enumerates the Column keys, not the component objects.
            return components.Keys.GetEnumerator();
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> typedList = new List<ISqlComponent>();
            // components is null until InitInstance has run; in that case an empty collection is
            // returned. Otherwise the result is a snapshot array of the current components.
            if (components != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> listItem in components)
                {
                    typedList.Add(listItem.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(typedList.ToArray());
        }

        protected override int GetItemsCount()
        {
            return components.Count;
        }

        protected override ColumnComponent GetColumnComponent(Column column)
        {
            ColumnComponent columnComponent = null;
            if (components.Contains(column))
                columnComponent = components[column].Value.SqlComponent as ColumnComponent;
            return columnComponent;
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        protected override Column[] GetColumnSchema()
        {
            // Returns a fresh array, so callers that change it do not change the collection.
            Column[] columns = new Column[components.Count];
            components.Keys.CopyTo(columns, 0);
            return columns;
        }

        protected virtual OleDbUpdateTable GetTable()
        {
            return table;
        }

        protected virtual void SetTable(OleDbUpdateTable table)
        {
            // Changed is set only when a different table reference is assigned.
            if (this.table != table)
            {
                this.table = table;
                Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            Column refKey = null;
            ContainerItem containerItem = null;
            // Only OleDbUpdateColumn components are accepted; their ColumnSchema becomes the map
            // key.
            if (component is OleDbUpdateColumn)
            {
                OleDbUpdateColumn sColumn = component as OleDbUpdateColumn;
                refKey = sColumn.ColumnSchema;
                containerItem = new ContainerItem();
                containerItem.SqlComponent = component;
            }
            else
            {
                throw new ArgumentException("The component is not a OleDbUpdateColumn type.", "component");
            }
            if (refKey != null)
            {
                if (!components.Contains(refKey))
                {
                    // After the entry is stored, the component gets a site from CreateSqlSite and
                    // is registered as a reverse key, which the Register methods and
                    // RemoveComponent need to find its entry.
                    components.Add(refKey, containerItem);
                    component.Site = CreateSqlSite(component);
                    components.AddRefKey(refKey, component);
                    Changed = true;
                }
                else
                {
                    throw new DuplicateNameException("The component already exists in the collection.");
                }
            }
            else
            {
                throw new NullReferenceException(
                    "The ColumnSchema property of the component must not to be null reference.");
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return components.ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool flag = false;
            if (component != null)
            {
                // Removal goes through the reverse key; a null or unknown component returns false
                // and leaves Changed as it was.
                flag = components.RemoveWithKey(component);
            }
            if (flag)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                Changed = true;
            }
            return flag;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool flag = components.ContainsRefKey(component);
            if (flag)
            {
                // Stores the text on the component's own entry; false means the component is not a
                // member and the text is dropped.
                components.Key[component].Value.CommandData.SqlText = sql;
            }
            return flag;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool flag = components.ContainsRefKey(component);
            if (flag)
            {
                ContainerItem containerItem = components.Key[component].Value;
                // Replaces rather than appends, so building one component again does not duplicate
                // its parameters.
                containerItem.CommandData.Parameters.Clear();
                containerItem.CommandData.Parameters.AddRange(parameters);
            }
            return flag;
        }

        /// <summary>
        /// Rebuilds only when Changed is set; otherwise reports success without touching the cached
        /// SQL list or parameters. Changed is cleared only when every member built, so a failed
        /// build is retried on the next call.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = true;
            if (Changed)
            {
                // Both caches are emptied before building, so if a member fails they stay empty
                // until a later run succeeds.
                sqlList.Clear();
                parameters.Clear();
                foreach (KeyValuePair<Column, ContainerItem> listItem in components)
                {
                    // Each member's SqlBuilder is expected to report back through RegisterSql and
                    // RegisterParameter; the first failure ends the loop.
                    flag = listItem.Value.SqlComponent.SqlBuilder();
                    if (!flag)
                    {
                        break;
                    }
                }
                if (flag)
                {
                    ISqlContainer sqlContainer = GetSqlContainer();
                    foreach (KeyValuePair<Column, ContainerItem> listItem in components)
                    {
                        // Empty texts are skipped so the join produces no stray commas: texts
                        // "A=?", "" and "B=?" become "A=?,B=?". Parameters are merged in the same
                        // enumeration order.
                        if (!string.IsNullOrEmpty(listItem.Value.CommandData.SqlText))
                        {
                            sqlList.Add(listItem.Value.CommandData.SqlText);
                        }
                        if (listItem.Value.CommandData.Parameters != null)
                        {
                            parameters.AddRange(listItem.Value.CommandData.Parameters);
                        }
                    }
                    if (sqlContainer != null)
                    {
                        // Reached only when every member built; with no container the combined
                        // result stays only in sqlList and parameters.
                        sqlContainer.RegisterSql(this, string.Join(",", sqlList.ToArray()));
                        sqlContainer.RegisterParameter(this, parameters.ToArray());
                    }
                }
                if (flag)
                {
                    Changed = false;
                }
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        protected virtual void InitInstance()
        {
            // Overrides must create all three collections, because the constructor calls this
            // first and the other members use them without null checks, apart from
            // GetSqlComponentCollection.
            components = new MultiKeyValuePairCollection<Column, ContainerItem>();
            sqlList = new List<string>();
            parameters = new ParameterCollection();
        }

        internal void ResetSource()
        {
            // Empties the map directly and refills it from the table's whole schema; AddRange
            // skips read-only columns, so only writable ones come back.
            components.Clear();
            AddRange(Table.Columns.Schema);
        }
    }
}
