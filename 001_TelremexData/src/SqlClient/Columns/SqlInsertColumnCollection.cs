/*
 * Keeps the columns of one SQL INSERT statement and turns them into a parenthesised column list
 * with its parameters. Columns come in through Add, AddRange or SyncColumnSchema, which look up
 * each column's SqlInsertColumn in the table. Entries enter componentList only through
 * AddComponent, which keys each item both by its Column and by its component. RegisterSql and
 * RegisterParameter store each component's text and parameters on its item. ComponentSqlBuilder
 * joins these and passes the result up to the container. Any change to the set of columns or to
 * the table sets Changed, and only then does ComponentSqlBuilder rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Tables;

namespace Telremex.Data.SqlClient.Columns
{
    /// <summary>
    /// SQL INSERT statement column collection
    /// </summary>
    public class SqlInsertColumnCollection : InsertColumnCollection
    {
        /// <summary>
        /// Each entry is keyed by its Column and also, through AddRefKey, by its component, so
        /// lookups work from either side.
        /// </summary>
        internal MultiKeyValuePairCollection<Column, ContainerItem> componentList;
        private SqlInsertTable table;
        private SqlTextBuilder componentSqlBuilder;
        private ParameterCollection parameters;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlInsertColumn this[Column column]
        {
            // Yields null when the column is not in the collection or its component is not a
            // SqlInsertColumn.
            get { return GetColumnComponent(column) as SqlInsertColumn; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlInsertTable Table
        {
            get { return GetTable(); }
        }

        /// <summary>
        /// Gets an enumerator for the insert column collection.
        /// </summary>
        internal IEnumerable<SqlInsertColumn> Columns
        {
            // Wraps the live componentList rather than a copy, so enumeration reflects the current
            // contents.
            get { return new ColumnEnumerable(componentList); }
        }

        protected internal SqlInsertColumnCollection(SqlInsertTable table, ISqlContainer sqlContainer)
        {
            // Must run first, because the other members assume componentList, componentSqlBuilder
            // and parameters exist.
            InitInstance();

            SetTable(table);
            SetSqlContainer(sqlContainer);
        }

        public override void All()
        {
            // The created object is not kept by this method.
            new SqlInsertAll(table, this);
        }

        public override void Add(Column column)
        {
            if (column == null)
            {
                ExceptionHelper.ThrowArgumentNull("column");
            }

            if (column.ReadOnly)
            {
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);
            }

            // A duplicate throws here, whereas AddRange skips it without error.
            if (componentList.Contains(column))
            {
                ExceptionHelper.ThrowColumnExists("column");
            }

            SqlInsertColumn columnSchema = null;
            try
            {
                // Any exception from the table lookup is reported as an invalid column, so its
                // original type and message are lost.
                columnSchema = table.Columns[column];
            }
            catch
            {
                ExceptionHelper.ThrowInvalidColumn("column", column.Name);
            }
            // The new object is not stored by this method, because componentList is filled only in
            // AddComponent.
            new SqlInsertColumn(columnSchema, this, true);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns)
        {
            SqlInsertColumn columnSchema;
            foreach (Column column in columns)
            {
                // Read-only and already present columns are skipped without error, unlike in Add,
                // so repeated calls leave earlier entries alone.
                if (!column.ReadOnly && !componentList.Contains(column))
                {
                    columnSchema = null;
                    try
                    {
                        columnSchema = table.Columns[column];
                    }
                    catch
                    {
                        ExceptionHelper.ThrowInvalidColumn("columns", column.Name);
                    }
                    new SqlInsertColumn(columnSchema, this, true);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            // The components' Site values are left as they are here, unlike in RemoveComponent.
            componentList.Clear();
            Changed = true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            // The indexer on the column is read only once the column is known to be present.
            return componentList.Contains(column) && RemoveComponent(componentList[column].Value.SqlComponent);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator()
        {
            // Yields the Column keys; use Columns to get the SqlInsertColumn components instead.
            return componentList.Keys.GetEnumerator();
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The array is a snapshot in componentList order, so later changes to the collection
            // do not show in it.
            List<ISqlComponent> sqlComponentList = new List<ISqlComponent>();

            foreach (KeyValuePair<Column, ContainerItem> item in componentList)
            {
                sqlComponentList.Add(item.Value.SqlComponent);
            }

            return new SqlComponentCollection(sqlComponentList.ToArray());
        }

        protected override int GetItemsCount()
        {
            return componentList.Count;
        }

        protected override ColumnComponent GetColumnComponent(Column column)
        {
            ColumnComponent sqlColumnComponent = null;

            if (componentList.Contains(column))
            {
                // The component is reached through the Column key, so an absent column gives null
                // rather than an exception.
                sqlColumnComponent = componentList[column].Value.SqlComponent as ColumnComponent;
            }

            return sqlColumnComponent;
        }

        protected override Column[] GetColumnSchema()
        {
            Column[] columns = new Column[componentList.Count];
            // A new array is filled each time, so callers may change it without touching the
            // collection.
            componentList.Keys.CopyTo(columns, 0);
            return columns;
        }

        protected virtual SqlInsertTable GetTable()
        {
            return table;
        }

        protected virtual void SetTable(SqlInsertTable table)
        {
            // Setting the same table again leaves Changed alone and so causes no rebuild.
            if (!Object.ReferenceEquals(this.table, table))
            {
                this.table = table;
                Changed = true;
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            Column column = null;
            ContainerItem containerItem = null;

            // SqlInsertColumn is the only component type accepted, and its ColumnSchema becomes
            // the Column key.
            if (component is SqlInsertColumn)
            {
                SqlInsertColumn sqlColumnComponent = component as SqlInsertColumn;
                column = sqlColumnComponent.ColumnSchema;
                containerItem = new ContainerItem();
                containerItem.SqlComponent = component;
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }

            // A SqlInsertColumn whose ColumnSchema is null ends up at the invalid component error
            // at the bottom of the method.
            if (column != null)
            {
                if (!componentList.Contains(column))
                {
                    // The entry is added before the site is set and the component's reference key
                    // is registered. After AddRefKey, ContainsRefKey can find the component, so
                    // RegisterSql and RegisterParameter can reach it.
                    componentList.Add(column, containerItem);
                    component.Site = CreateSqlSite(component);
                    componentList.AddRefKey(column, component);
                    Changed = true;
                    return;
                }

                ExceptionHelper.ThrowColumnExists("column");
                return;
            }

            ExceptionHelper.ThrowInvalidComponent("component", component);
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return componentList.ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;

            if (component != null)
            {
                // Removal goes by the component reference, so a component that was never added
                // returns false and changes nothing.
                removed = componentList.RemoveWithKey(component);
            }

            if (removed)
            {
                // The site is cleared only after a removal that succeeded, which leaves components
                // held elsewhere untouched.
                if (component.Site != null)
                {
                    component.Site = null;
                }

                Changed = true;
            }

            return removed;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // A component not held here returns false and its text is dropped. ComponentSqlBuilder
            // later reads CommandData.SqlText from each item.
            bool registered = componentList.ContainsRefKey(component);

            if (registered)
            {
                componentList.Key[component].Value.CommandData.SqlText = sql;
            }

            return registered;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool registered = componentList.ContainsRefKey(component);

            if (registered)
            {
                ContainerItem containerItem = componentList.Key[component].Value;
                // The old parameters are replaced rather than extended, so building a component
                // again does not pile up duplicates.
                containerItem.CommandData.Parameters.Clear();
                containerItem.CommandData.Parameters.AddRange(parameters);
            }

            return registered;
        }

        /// <summary>
        /// Rebuilds only when Changed is set; otherwise the cached SQL and parameters stand and
        /// true is returned. Changed is cleared only when every component built, so a failed
        /// build is retried on the next call.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool success = true;

            if (Changed)
            {
                // The shared builder and parameter list are reset, so a rebuild starts from empty
                // rather than appending to the last result.
                componentSqlBuilder.Clear();
                parameters.Clear();

                ISqlContainer sqlContainer = GetSqlContainer();

                SqlTextBuilder sqlComponentBuilder = new SqlTextBuilder(",");

                // The first pass only asks each component to build, which stores its text and
                // parameters through RegisterSql and RegisterParameter. It stops at the first
                // failure, so the second pass joins only complete output.
                foreach (KeyValuePair<Column, ContainerItem> item in componentList)
                {
                    success = item.Value.SqlComponent.SqlBuilder();

                    if (!success)
                    {
                        break;
                    }
                }

                if (success)
                {
                    foreach (KeyValuePair<Column, ContainerItem> item in componentList)
                    {
                        // Items with empty text add nothing to the list, but their parameters are
                        // still collected.
                        if (!String.IsNullOrEmpty(item.Value.CommandData.SqlText))
                        {
                            sqlComponentBuilder.Add(item.Value.CommandData.SqlText);
                        }

                        if (item.Value.CommandData.Parameters != null)
                        {
                            parameters.AddRange(item.Value.CommandData.Parameters);
                        }
                    }

                    // With column texts A and B and the comma separator, the result reads (A,B).
                    // An empty collection skips both loops, stays successful and yields ().
                    componentSqlBuilder.Add("(");
                    componentSqlBuilder.Add(sqlComponentBuilder.ToString());
                    componentSqlBuilder.Add(")");

                    // Without a container the text is still built and Changed is still cleared,
                    // but nothing is passed upward.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, componentSqlBuilder.ToString());
                        sqlContainer.RegisterParameter(this, parameters.ToArray());
                    }
                }

                Changed = !success;
            }
            else
            {
                success = true;
            }

            return success;
        }

        protected virtual void InitInstance()
        {
            componentList = new MultiKeyValuePairCollection<Column, ContainerItem>();
            componentSqlBuilder = new SqlTextBuilder();
            parameters = new ParameterCollection();
        }

        internal void SyncColumnSchema()
        {
            // The whole list is rebuilt from the table's schema, and AddRange drops read-only
            // columns along the way.
            componentList.Clear();
            AddRange(table.Columns.Schema);
        }

        private sealed class ColumnEnumerable : IEnumerable<SqlInsertColumn>, IEnumerable
        {
            private ICollection<KeyValuePair<Column, ContainerItem>> items;

            public ColumnEnumerable(ICollection<KeyValuePair<Column, ContainerItem>> items)
            {
                this.items = items;
            }

            IEnumerator<SqlInsertColumn> IEnumerable<SqlInsertColumn>.GetEnumerator()
            {
                // Each call creates a new enumerator over the same live collection.
                return new ColumnEnumerator(items);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new ColumnEnumerator(items);
            }
        }

        private sealed class ColumnEnumerator : IEnumerator<SqlInsertColumn>, IDisposable, IEnumerator
        {
            private IEnumerator<KeyValuePair<Column, ContainerItem>> enumerator;

            public ColumnEnumerator(ICollection<KeyValuePair<Column, ContainerItem>> items)
            {
                enumerator = items.GetEnumerator();
            }

            private SqlInsertColumn GetCurrent()
            {
                // The value is the component stored on the ContainerItem, cast to SqlInsertColumn.
                return enumerator.Current.Value.SqlComponent as SqlInsertColumn;
            }

            SqlInsertColumn IEnumerator<SqlInsertColumn>.Current
            {
                get { return GetCurrent(); }
            }

            void IDisposable.Dispose()
            {
                // Dispose only drops the reference to the inner enumerator.
                enumerator = null;
            }

            object IEnumerator.Current
            {
                get { return GetCurrent(); }
            }

            bool IEnumerator.MoveNext()
            {
                return enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                enumerator.Reset();
            }
        }
    }
}
