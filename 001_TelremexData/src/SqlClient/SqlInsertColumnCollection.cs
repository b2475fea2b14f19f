/*
 * Collects the columns of a SQL INSERT statement and builds the parenthesized column list from
 * them. Add, AddRange and All create components that are given this collection, and AddComponent
 * stores each SqlInsertColumn under its column schema, with the component itself as a second key.
 * Child components hand back their SQL text and parameters through RegisterSql and
 * RegisterParameter. ComponentSqlBuilder then joins those pieces and registers the result with the
 * outer container. The Changed flag decides whether a build does any work: adding, removing,
 * clearing or changing the table sets it, and a successful build clears it.
 */
namespace Telremex.Data.SqlClient
{
    using Telremex.Collections.Generic;
    using Telremex.Data.Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;

    public class SqlInsertColumnCollection : InsertColumnCollection
    {
        /// <summary>
        /// Keyed by column schema, with each component also attached as a reference key so that
        /// ContainsRefKey, Key[component] and RemoveWithKey can find an entry from the component
        /// alone.
        /// </summary>
        private MultiKeyValuePairCollection<Column, ContainerItem> items;
        private SqlInsertTable table;
        /// <summary>
        /// Holds the last built column list; it is kept as is while Changed stays false.
        /// </summary>
        private DelimitedStringBuilder sqlText;
        private ParameterCollection parameters;

        protected internal SqlInsertColumnCollection(SqlInsertTable table, ISqlContainer sqlContainer)
        {
            // InitInstance must run first, because the fields it creates are used by everything
            // after it.
            this.InitInstance();
            this.SetTable(table);
            this.SetSqlContainer(sqlContainer);
        }

        public override void All()
        {
            // The created object is not kept; this collection and the table are passed to its
            // constructor.
            new SqlInsertAll(this.table, this);
        }

        /// <summary>
        /// Throws for a read-only column, a column already present, or a column the table cannot
        /// supply.
        /// </summary>
        public override void Add(Column column)
        {
            if (column.ReadOnly)
            {
                throw new SqlClientSqlObjectException(DataResources.ColumnIsReadOnly);
            }
            if (this.items.Contains(column))
            {
                throw new SqlClientSqlObjectException(SqlClientResources.ColumnAlreadyAdded);
            }
            SqlInsertColumn column2 = null;
            // Any exception from the table's column lookup is replaced by a single
            // ColumnNotInTable error, so the original cause is not kept.
            try
            {
                column2 = this.table.Columns[column];
            }
            catch
            {
                throw new SqlClientSqlObjectException(SqlClientResources.ColumnNotInTable);
            }
            new SqlInsertColumn(column2, this, true);
        }

        /// <summary>
        /// Unlike Add, read-only and already present columns are skipped silently. A column missing
        /// from the table still throws, and columns earlier in the array stay in place.
        /// </summary>
        public void AddRange(Column[] columns)
        {
            foreach (Column column in columns)
            {
                if (!column.ReadOnly && !this.items.Contains(column))
                {
                    SqlInsertColumn column2 = null;
                    try
                    {
                        column2 = this.table.Columns[column];
                    }
                    catch
                    {
                        throw new SqlClientSqlObjectException(SqlClientResources.ColumnNotInTable);
                    }
                    new SqlInsertColumn(column2, this, true);
                }
            }
        }

        public override void Clear()
        {
            // Component sites are left as they are here, unlike in RemoveComponent. The next build
            // will throw in Validation until a column is added.
            this.items.Clear();
            this.Changed = true;
        }

        public override bool Remove(Column column)
        {
            if (!this.items.Contains(column))
            {
                return false;
            }
            // Removal goes through the stored component so that its site is cleared and Changed is
            // set.
            return this.RemoveComponent(this.items[column].Value.SqlComponent);
        }

        public override IEnumerator GetEnumerator()
        {
            // Enumerates the column schema keys, not the SqlInsertColumn components; use
            // InsertColumns for those.
            return this.items.Keys.GetEnumerator();
        }

        /// <summary>
        /// Returns true at once when nothing changed, keeping the cached text. When a child build
        /// fails, returns false with sqlText and parameters already emptied and nothing registered.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = true;
            if (this.Changed)
            {
                // Throws InvalidOperationException for an empty collection before any state is
                // touched.
                this.Validation();
                ISqlContainer sqlContainer = base.GetSqlContainer();
                DelimitedStringBuilder builder = new DelimitedStringBuilder(",");
                this.sqlText.Clear();
                this.parameters.Clear();
                // All children are built first, in item order, and the first failure stops the
                // loop. Each child's text is only read afterwards, in a second pass.
                foreach (KeyValuePair<Column, ContainerItem> pair in this.items)
                {
                    flag = pair.Value.SqlComponent.SqlBuilder();
                    if (!flag)
                    {
                        break;
                    }
                }
                if (flag)
                {
                    foreach (KeyValuePair<Column, ContainerItem> pair in this.items)
                    {
                        // The text read here is whatever RegisterSql last stored for that child.
                        // Empty pieces are left out so they add no stray comma. For example,
                        // pieces "A", "" and "B" give the two comma-delimited entries A and B.
                        if (!string.IsNullOrEmpty(pair.Value.CommandData.SqlText))
                        {
                            builder.Add(pair.Value.CommandData.SqlText);
                        }
                        if (pair.Value.CommandData.Parameters != null)
                        {
                            // Parameters are gathered in item order, which matches the order of
                            // the text pieces.
                            this.parameters.AddRange(pair.Value.CommandData.Parameters);
                        }
                    }
                    // The joined list is wrapped between "(" and ")" to form the INSERT column
                    // list.
                    this.sqlText.Add("(");
                    this.sqlText.Add(builder.ToString());
                    this.sqlText.Add(")");
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this.sqlText.ToString());
                        sqlContainer.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Cleared only when the build succeeded.
                this.Changed = !flag;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Accepts only SqlInsertColumn components with a non-null ColumnSchema. Any other type, a
        /// null schema or a column already present throws an exception from the data factory.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            SqlInsertColumn column;
            Column columnSchema = null;
            ContainerItem item = null;
            if (component is SqlInsertColumn)
            {
                column = component as SqlInsertColumn;
                columnSchema = column.ColumnSchema;
                item = new ContainerItem {
                    SqlComponent = component
                };
            }
            else
            {
                throw base.GetDataFactory().CreateSqlObjectException(SqlClientResources.InvalidComponentType, null);
            }
            if (columnSchema != null)
            {
                if (this.items.Contains(columnSchema))
                {
                    throw base.GetDataFactory().CreateSqlObjectException(SqlClientResources.ColumnAlreadyAdded, null);
                }
                // The entry must exist before AddRefKey attaches the component to the same column
                // key. The site is assigned between the two calls.
                this.items.Add(columnSchema, item);
                component.Site = this.CreateSqlSite(component);
                this.items.AddRefKey(columnSchema, component);
                this.Changed = true;
            }
            else
            {
                throw base.GetDataFactory().CreateSqlObjectException(string.Format(CultureInfo.CurrentCulture, DataResources.InvalidComponentFormat, "Column", component), null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.items.ContainsRefKey(component);
        }

        /// <summary>
        /// A null component or one not stored here returns false and leaves Changed unchanged.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool found = false;
            if (component != null)
            {
                found = this.items.RemoveWithKey(component);
            }
            if (found)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return found;
        }

        /// <summary>
        /// Stores the child's SQL text in its entry. Returns false and discards the text for a
        /// component not stored here.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool flag = this.items.ContainsRefKey(component);
            if (flag)
            {
                this.items.Key[component].Value.CommandData.SqlText = sql;
            }
            return flag;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool flag = this.items.ContainsRefKey(component);
            if (flag)
            {
                ContainerItem item = this.items.Key[component].Value;
                // Replaces the earlier parameters rather than adding to them, so repeated builds
                // do not add duplicates.
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
            }
            return flag;
        }

        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// Returns a snapshot array in item order; later changes to the collection do not affect
        /// it.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> list = new List<ISqlComponent>();
            foreach (KeyValuePair<Column, ContainerItem> pair in this.items)
            {
                list.Add(pair.Value.SqlComponent);
            }
            return new SqlComponentCollection(list.ToArray());
        }

        protected override int GetItemsCount()
        {
            return this.items.Count;
        }

        protected override ColumnComponent GetColumnComponent(Column column)
        {
            ColumnComponent component = null;
            if (this.items.Contains(column))
            {
                // Returns null when the column is absent or its component is not a
                // ColumnComponent.
                component = this.items[column].Value.SqlComponent as ColumnComponent;
            }
            return component;
        }

        protected override Column[] GetColumnSchema()
        {
            Column[] array = new Column[this.items.Count];
            // Returns a new array, so callers can change it without touching the collection.
            this.items.Keys.CopyTo(array, 0);
            return array;
        }

        protected virtual SqlInsertTable GetTable()
        {
            return this.table;
        }

        protected virtual void InitInstance()
        {
            this.items = new MultiKeyValuePairCollection<Column, ContainerItem>();
            this.sqlText = new DelimitedStringBuilder();
            this.parameters = new ParameterCollection();
        }

        protected virtual void SetTable(SqlInsertTable table)
        {
            // Changed is set only when a different table reference is given.
            if (this.table != table)
            {
                this.table = table;
                this.Changed = true;
            }
        }

        protected virtual void Validation()
        {
            if (this.items.Count <= 0)
            {
                throw new InvalidOperationException(SqlClientResources.NoColumnsDefined);
            }
        }

        public SqlInsertColumn this[Column column]
        {
            get
            {
                // Null when the column is not in the collection.
                return (this.GetColumnComponent(column) as SqlInsertColumn);
            }
        }

        public SqlInsertTable Table
        {
            get
            {
                return this.GetTable();
            }
        }

        internal IEnumerable<SqlInsertColumn> InsertColumns
        {
            get
            {
                // A live view over items rather than a copy, so it reflects the items at the time
                // it is enumerated.
                return new InsertColumnEnumerable(this.items);
            }
        }

        /// <summary>
        /// Wraps the item pairs so that callers see only the SqlInsertColumn component of each
        /// entry.
        /// </summary>
        private sealed class InsertColumnEnumerable : IEnumerable<SqlInsertColumn>, IEnumerable
        {
            private ICollection<KeyValuePair<Column, ContainerItem>> source;

            public InsertColumnEnumerable(ICollection<KeyValuePair<Column, ContainerItem>> source)
            {
                this.source = source;
            }

            IEnumerator<SqlInsertColumn> IEnumerable<SqlInsertColumn>.GetEnumerator()
            {
                return new InsertColumnEnumerator(this.source);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new InsertColumnEnumerator(this.source);
            }
        }

        private sealed class InsertColumnEnumerator : IEnumerator<SqlInsertColumn>, IDisposable, IEnumerator
        {
            private IEnumerator<KeyValuePair<Column, ContainerItem>> inner;

            public InsertColumnEnumerator(ICollection<KeyValuePair<Column, ContainerItem>> source)
            {
                this.inner = source.GetEnumerator();
            }

            private SqlInsertColumn GetCurrent()
            {
                // Uses "as", so a component of another type would give null. AddComponent stores
                // only SqlInsertColumn, however.
                return (this.inner.Current.Value.SqlComponent as SqlInsertColumn);
            }

            SqlInsertColumn IEnumerator<SqlInsertColumn>.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            void IDisposable.Dispose()
            {
                // Drops the reference to the inner enumerator without disposing it; any later call
                // on this enumerator will fail.
                this.inner = null;
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            bool IEnumerator.MoveNext()
            {
                return this.inner.MoveNext();
            }

            void IEnumerator.Reset()
            {
                this.inner.Reset();
            }
        }
    }
}
