/*
 * Collects the target columns of an OLE DB INSERT and turns them into its parenthesized column
 * list with matching parameters. Columns are added by schema Column, resolved through the owning
 * insert table's columns, and stored in a collection keyed both by Column and by component. The
 * component key lets each child call back through RegisterSql and RegisterParameter to store its
 * text and parameters. When Changed is set, ComponentSqlBuilder asks the children to build, joins
 * their stored texts into a list such as "(A,B)", and registers it with the parent container. The
 * file also defines the COUNT aggregate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Collections.Generic;

namespace Telremex.Data.OleDb
{
    #region OleDbInsertColumnCollection

    public class OleDbInsertColumnCollection : InsertColumnCollection
    {
        /// <summary>
        /// Maps each schema Column to its ContainerItem; AddRefKey also indexes the item by its
        /// component, so lookups work from either side.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> columns;
        private OleDbInsertTable table;
        /// <summary>
        /// Reused across builds and cleared at the start of each rebuild, so output never carries
        /// text from an earlier build.
        /// </summary>
        private SqlBuilder sqlBuilder;
        /// <summary>
        /// Merged parameters of all child columns, cleared and refilled on each rebuild.
        /// </summary>
        private ParameterCollection oleDbParameters;

        public OleDbInsertColumn this[Column column]
        {
            get
            {
                return GetColumnComponent(column) as OleDbInsertColumn;
            }
        }

        public OleDbInsertTable Table
        {
            get
            {
                return GetTable();
            }
        }

        /// <summary>
        /// Yields the OleDbInsertColumn components, while GetEnumerator below yields the Column
        /// keys.
        /// </summary>
        internal IEnumerable<OleDbInsertColumn> Columns
        {
            get
            {
                return new ColumnEnumerable(columns);
            }
        }

        #region private sealed class ColumnEnumerable

        private sealed class ColumnEnumerable : IEnumerable<OleDbInsertColumn>
        {
            private ICollection<KeyValuePair<Column, ContainerItem>> columns;

            public ColumnEnumerable(ICollection<KeyValuePair<Column, ContainerItem>> collection)
            {
                columns = collection;
            }

            IEnumerator<OleDbInsertColumn> IEnumerable<OleDbInsertColumn>.GetEnumerator()
            {
                return new Enumerator(columns);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new Enumerator(columns);
            }
        }

        #endregion

        #region private sealed class Enumerator : IEnumerator<OleDbInsertColumn>

        private sealed class Enumerator : IEnumerator<OleDbInsertColumn>
        {
            private IEnumerator<KeyValuePair<Column, ContainerItem>> enumerator;

            public Enumerator(ICollection<KeyValuePair<Column, ContainerItem>> collection)
            {
                enumerator = collection.GetEnumerator();
            }

            #region IEnumerator<OleDbInsertColumn> Members

            OleDbInsertColumn IEnumerator<OleDbInsertColumn>.Current
            {
                get
                {
                    return (enumerator.Current.Value.SqlComponent as OleDbInsertColumn);
                }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Drops the reference to the inner enumerator without disposing it; any later MoveNext
            /// or Current then throws NullReferenceException.
            /// </summary>
            void IDisposable.Dispose()
            {
                enumerator = null;
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get 
                {
                    return (enumerator.Current.Value.SqlComponent as OleDbInsertColumn);
                }
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return enumerator.MoveNext();
            }

            void System.Collections.IEnumerator.Reset()
            {
                enumerator.Reset();
            }

            #endregion
        }

        #endregion

        protected internal OleDbInsertColumnCollection(OleDbInsertTable insertTable, ISqlContainer container)
        {
            // InitInstance must run first, because SetTable and later calls rely on the columns
            // collection and builders it creates.
            InitInstance();
            SetTable(insertTable);
            SetSqlContainer(container);
        }

        public override void All()
        {
            new OleDbInsertAll(table, this);
        }

        public override void Add(Column column)
        {
            // Read-only columns are rejected outright here, whereas AddRange skips them silently.
            if (column.ReadOnly)
            {
                throw new OleDbSqlObjectException(SR.ReadOnlyColumn);
            }
            else
            {
                if (!columns.Contains(column))
                {
                    OleDbInsertColumn insertColumn = null;
                    try
                    {
                        // Any failure in the table's column lookup is reported as an unfound
                        // column, hiding the original exception.
                        insertColumn = table.Columns[column];
                    }
                    catch
                    {
                        throw new OleDbSqlObjectException(OleDbSR.UnfoundColumn);
                    }
                    // 防止游离
                    OleDbInsertColumn _insertColumn = new OleDbInsertColumn(insertColumn, this, true);
                }
                else
                {
                    throw new OleDbSqlObjectException(OleDbSR.ColumnExisted);
                }
            }
        }

        /// <summary>
        /// Differs from Add: read-only columns and columns already present are skipped without
        /// error, but a column missing from the table still throws and stops the loop, leaving
        /// earlier columns added.
        /// </summary>
        public void AddRange(Column[] columns)
        {
            foreach (Column column in columns)
            {
                if (!column.ReadOnly)
                {
                    if (!this.columns.Contains(column))
                    {
                        OleDbInsertColumn insertColumn = null;
                        try
                        {
                            insertColumn = table.Columns[column];
                        }
                        catch
                        {
                            throw new OleDbSqlObjectException(OleDbSR.UnfoundColumn);
                        }
                        // 防止游离
                        OleDbInsertColumn _insertColumn = new OleDbInsertColumn(insertColumn, this, true);
                    }
                }
            }
        }

        public override void Clear()
        {
            columns.Clear();
            // Marks the collection dirty so the next build runs Validation, which then throws
            // because the list is empty.
            Changed = true;
        }

        public override bool Remove(Column column)
        {
            return RemoveComponent(columns[column].Value.SqlComponent);
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            // Enumerates Column keys, not components.
            return columns.Keys.GetEnumerator();
        }

        /// <summary>
        /// Returns true without rebuilding when nothing changed. Otherwise the steps are: validate,
        /// ask the children to build, then join the texts they registered. The children must build
        /// first because their SqlBuilder calls are what fill CommandData through RegisterSql and
        /// RegisterParameter.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = true;
            if (Changed)
            {
                Validation();
                // 绑定SqlContainer
                ISqlContainer container = GetSqlContainer();
                SqlBuilder columnList = new SqlBuilder(",");
                // 清除sqlBuilder
                sqlBuilder.Clear();
                // 清除params
                oleDbParameters.Clear();
                // Stops at the first child that fails, and then no SQL is registered with the
                // container.
                foreach (KeyValuePair<Column, ContainerItem> item in columns)
                {
                    flag = item.Value.SqlComponent.SqlBuilder();
                    if (!flag)
                    {
                        break;
                    }
                }
                if (flag)
                {
                    foreach (KeyValuePair<Column, ContainerItem> item in columns)
                    {
                        // Empty texts are left out, so columns A, an empty one and B give "A,B",
                        // and the final text is "(A,B)".
                        if (!string.IsNullOrEmpty(item.Value.CommandData.SqlText))
                        {
                            columnList.Add(item.Value.CommandData.SqlText);
                        }
                        // Parameters may be null here, so they are checked before merging.
                        if (item.Value.CommandData.Parameters != null)
                        {
                            oleDbParameters.AddRange(item.Value.CommandData.Parameters);
                        }
                    }
                    sqlBuilder.Add("(");
                    sqlBuilder.Add(columnList.ToString());
                    sqlBuilder.Add(")");
                    // 注册sql
                    if (container != null)
                    {
                        // 注册sql
                        container.RegisterSql(this, sqlBuilder.ToString());
                        // 注册params
                        container.RegisterParameter(this, oleDbParameters.ToArray());
                    }
                }
                Changed = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Only OleDbInsertColumn is accepted, and its ColumnSchema becomes the key. A second
        /// component for the same Column throws ColumnExisted.
        /// </summary>
        protected override void AddComponent(ISqlComponent component) 
        {
            Column key = null;
            ContainerItem value = null;

            if (component is OleDbInsertColumn)
            {
                OleDbInsertColumn x = (component as OleDbInsertColumn);
                key = x.ColumnSchema;
                value = new ContainerItem();
                value.SqlComponent = component;
            }
            else
            {
                throw GetDataFactory().CreateSqlObjectException(OleDbSR.InvalidSqlComponent, null);
            }

            if (key != null)
            {
                if (!columns.Contains(key))
                {
                    columns.Add(key, value);
                    // 设置 ISqlComponent 的 SqlSite
                    component.Site = CreateSqlSite(component);
                    // This reverse key is what ContainsComponent, RegisterSql, RegisterParameter
                    // and RemoveComponent look up.
                    columns.AddRefKey(key, component);
                    // 标识发生了改变
                    Changed = true;
                }
                else
                {
                    throw GetDataFactory().CreateSqlObjectException(OleDbSR.ColumnExisted, null);
                }
            }
            else
            {
                // 不支持没有源列名的 ISqlComponent
                throw GetDataFactory().CreateSqlObjectException(
                    string.Format(SR.NotSupportSqlComponent, "Column", component), null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return columns.ContainsRefKey(component);
        }

        /// <summary>
        /// Returns false for null or for a component not held here, leaving Changed untouched. On
        /// success the site is cleared and the collection is marked dirty.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool done = false;
            if (component != null)
            {
                done = columns.RemoveWithKey(component);
            }
            if (done)
            {
                // 清除 ISqlComponent 的 SqlSite
                if (component.Site != null)
                {
                    component.Site = null;
                }
                // 标识发生了改变
                Changed = true;
            }

            return done;
        }

        /// <summary>
        /// Called back by a child component while it builds. It stores the child's text in that
        /// child's own item and returns false if the component is not in this collection.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool done = columns.ContainsRefKey(component);
            if (done)
            {
                columns.Key[component].Value.CommandData.SqlText = sql;
            }

            return done;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool done = columns.ContainsRefKey(component);
            if (done)
            {
                ContainerItem value = columns.Key[component].Value;
                // Replaces rather than appends, so repeated builds do not duplicate a child's
                // parameters.
                value.CommandData.Parameters.Clear();
                value.CommandData.Parameters.AddRange(parameters);
            }

            return done;
        }

        protected override DataFactory GetDataFactory()
        {
            return OleDbDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> items = new List<ISqlComponent>();
            // Guards against columns being null, which can only happen before InitInstance has
            // run.
            if (columns != null)
            {
                foreach (KeyValuePair<Column, ContainerItem> x in columns)
                {
                    items.Add(x.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(items.ToArray());
        }

        protected override int GetItemsCount()
        {
            return columns.Count;
        }

        /// <summary>
        /// Returns null rather than throwing for a column that was never added, so the indexer
        /// above also yields null.
        /// </summary>
        protected override ColumnComponent GetColumnComponent(Column column)
        {
            ColumnComponent component = null;

            if (columns.Contains(column))
            {
                component  = columns[column].Value.SqlComponent as ColumnComponent;
            }

            return component;
        }

        protected override Column[] GetColumnSchema()
        {
            // Sized to the current count so CopyTo fills it exactly, in the collection's key
            // order.
            Column[] columnSchema = new Column[columns.Count];
            columns.Keys.CopyTo(columnSchema, 0);
            return columnSchema;
        }

        protected virtual OleDbInsertTable GetTable()
        {
            return table;
        }

        protected virtual void SetTable(OleDbInsertTable table)
        {
            // Reassigning the same table leaves Changed alone and avoids a needless rebuild.
            if (this.table != table)
            {
                this.table = table;
                // 标识发生了改变
                Changed = true;
            }
        }

        protected virtual void InitInstance()
        {
            columns = new MultiKeyValuePairCollection<Column, ContainerItem>();

            sqlBuilder = new SqlBuilder();
            oleDbParameters = new ParameterCollection();
        }

        protected virtual void Validation()
        {
            // An INSERT needs at least one column, so building with none throws instead of
            // emitting "()".
            if (columns.Count <= 0)
            {
                throw new InvalidOperationException(OleDbSR.EmptyInsertColumns);
            }
        }
    }

    #endregion

    #region OleDbCount

    /// <summary>
    /// OLE DB COUNT aggregate. It only fixes the function name and leaves everything else to
    /// OleDbAggregateFunction.
    /// </summary>
    public sealed class OleDbCount : OleDbAggregateFunction
    {
        /// <summary>
        /// Takes a schema column plus the select's tables, which are passed to the base to resolve
        /// that column.
        /// </summary>
        public OleDbCount(Column param, OleDbSelectTableCollection tables, ISqlContainer container)
            : base("COUNT", param, tables, container)
        {
        }

        /// <summary>
        /// Takes an arbitrary argument object with no table context.
        /// </summary>
        public OleDbCount(object param, ISqlContainer container)
            : base("COUNT", param, container)
        {
        }
    }

    #endregion
}
