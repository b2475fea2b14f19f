/*
 * Builds the SELECT list of a SQL Server CE query from table columns and aggregate functions, and
 * passes the combined SQL text and parameters up to the owning container. Each entry in items sits
 * under a Column key, and its component is added as a second key, so entries can be found either
 * from a schema column or from the component reference. Add and the aggregate factories construct
 * components with this collection passed in; AddComponent stores them, sets their site and marks
 * the collection changed. Components report their text and parameters through RegisterSql and
 * RegisterParameter. ComponentSqlBuilder rebuilds only while Changed is set, joins what the
 * components reported and registers the result with the container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Telremex;
using Telremex.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Common;
using Telremex.Collections.Generic;
using Telremex.Data.SqlServerCe.Functions.Aggregate;
using Telremex.Data.SqlServerCe.Tables;
using System.ComponentModel;

namespace Telremex.Data.SqlServerCe.Columns
{
    /// <summary>
    /// The SELECT list: table columns and aggregate-function result columns, keyed by each column
    /// schema (a function's by its return column schema), so one column can appear at most once per
    /// SELECT.
    /// </summary>
    public class SqlCeSelectColumnCollection : SelectColumnCollection
    {
        /// <summary>
        /// Entries in insertion order, keyed by column schema (an aggregate by its return column)
        /// and also by component reference through AddRefKey, which RegisterSql, RegisterParameter,
        /// ContainsComponent and RemoveComponent depend on.
        /// </summary>
        internal MultiKeyValuePairCollection<Column, SqlCeSelectColumnCollection.Container> items;
        /// <summary>
        /// Created with "," as its argument; ComponentSqlBuilder clears it and refills it with each
        /// entry's SQL text.
        /// </summary>
        private SqlTextBuilder sqlBuilder;
        /// <summary>
        /// Rebuilt with every entry's parameters on each build; sent to the container together with
        /// the text.
        /// </summary>
        private ParameterCollection parameterCollection;
        /// <summary>
        /// Stays null when the container-only constructor is used, in which case every Add ends in
        /// ThrowColumnNotFound.
        /// </summary>
        private SqlCeSelectTableCollection tables;

        /// <summary>
        /// Returns null when the column is not in the list, and also when the entry's component, or
        /// an aggregate's return component, is not a SqlCeSelectColumn.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeSelectColumn this[Column column]
        {
            get
            {
                return GetColumnComponent(column) as SqlCeSelectColumn;
            }
        }
        /// <summary>
        /// The tables the columns are taken from.
        /// </summary>
        internal SqlCeSelectTableCollection Tables
        {
            get { return this.tables; }
        }

        /// <summary>
        /// Live view over items, not a copy; for an aggregate entry it yields the function's return
        /// column rather than the function itself.
        /// </summary>
        internal IEnumerable<SqlCeSelectColumn> SelectColumns
        {
            get
            {
                return new SqlCeSelectColumnCollection.SelectColumnEnumerable(this.items);
            }
        }

        protected internal SqlCeSelectColumnCollection(ISqlContainer container)
        {
            // Both constructors create the storage before the container is set.
            Initialize();
            base.SetSqlContainer(container);
        }
        protected internal SqlCeSelectColumnCollection(SqlCeSelectTableCollection tables, ISqlContainer container)
        {
            Initialize();
            this.tables = tables;
            base.SetSqlContainer(container);
        }

        /// <summary>
        /// Adds a column of one of the tables; a column already in the list is refused.
        /// </summary>
        public override void Add(Column column)
        {
            if (this.items.Contains(column))
            {
                ExceptionHelper.ThrowColumnExists("column");
            }
            // The owning table is found through the column's DataSchema; the column must also be
            // one of that table's columns.
            SqlCeSelectTable table = this.tables != null ? this.tables[column.DataSchema] : null;
            if (table == null || table.Columns[column] == null)
            {
                ExceptionHelper.ThrowColumnNotFound(column.Name);
            }
            // The new object is not kept here; its only link to this list is the reference handed
            // to its constructor.
            new SqlCeSelectColumn(table.Columns[column], this);
        }

        /// <summary>
        /// Adds the columns that are not in the list yet.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(Column[] columns)
        {
            // Columns already present are skipped rather than refused, so passing a column that is
            // already listed is harmless; a null array fails in the foreach.
            foreach (Column column in columns)
            {
                if (!this.items.Contains(column))
                {
                    this.Add(column);
                }
            }
        }

        /// <summary>
        /// Adds every column of every table.
        /// </summary>
        internal void AddAll()
        {
            // Walks the tables in their own order, so the SELECT list follows table order and then
            // each table's schema order.
            foreach (SqlCeSelectTable table in this.tables)
            {
                this.AddRange(table.Columns.Schema);
            }
        }

        public new SqlCeAvg Avg(Column column)
        {
            // Hides the base method only to return the SQL Server CE type; the work is done in
            // CreateAvg, and the same pattern holds for Count, Max, Min and Sum.
            return CreateAvg(column) as SqlCeAvg;
        }

        public new SqlCeCount Count(Column column)
        {
            return CreateCount(column) as SqlCeCount;
        }

        public new SqlCeMax Max(Column column)
        {
            return CreateMax(column) as SqlCeMax;
        }

        public new SqlCeMin Min(Column column)
        {
            return CreateMin(column) as SqlCeMin;
        }

        public new SqlCeSum Sum(Column column)
        {
            return CreateSum(column) as SqlCeSum;
        }

        protected override AggregateFunction CreateAvg(Column column)
        {
            // The function receives the tables and this list, as a select column does in Add.
            return new SqlCeAvg(column, this.tables, this);
        }

        protected override AggregateFunction CreateCount(Column column)
        {
            return new SqlCeCount(column, this.tables, this);
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            return new SqlCeMax(column, this.tables, this);
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            return new SqlCeMin(column, this.tables, this);
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            return new SqlCeSum(column, this.tables, this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            this.items.Clear();
            // Setting Changed makes the next ComponentSqlBuilder run again, and with no entries
            // left it registers empty text with the container.
            base.Changed = true;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            // Looks up the component stored under the column and removes it by reference, so
            // removing a return column also removes its aggregate.
            return this.RemoveComponent(this.items[column].Value.SqlComponent);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator()
        {
            // Yields the Column keys, not components; SelectColumns gives the select column
            // objects.
            return items.Keys.GetEnumerator();
        }
        protected override DataFactory GetDataFactory()
        {
            return SqlCeDataFactory.Instance;
        }
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // A snapshot in items order; later changes to the list do not affect the returned
            // collection.
            List<ISqlComponent> b = new List<ISqlComponent>();
            if (items != null)
            {
                foreach (KeyValuePair<Column, SqlCeSelectColumnCollection.Container> c in this.items)
                {
                    b.Add(c.Value.SqlComponent);
                }
            }
            return new SqlComponentCollection(b.ToArray());
        }
        protected override int GetItemsCount()
        {
            return this.items.Count;
        }
        protected override IColumnComponent GetColumnComponent(Column column)
        {
            IColumnComponent b = null;
            if (items.Contains(column))
            {
                // For an aggregate this is its return column (see Container.GetSelectColumn).
                b = this.items[column].Value.SelectColumn;
            }
            return b;
        }
        protected override Column[] GetColumnSchema()
        {
            Column[] b = new Column[this.items.Count];
            this.items.Keys.CopyTo(b, 0);
            return b;
        }
        protected override void AddComponent(ISqlComponent component)
        {
            Column b = null;
            SqlCeSelectColumnCollection.Container c = null;
            // An aggregate is keyed by its return column, a select column by its own schema;
            // anything else is rejected.
            if (component is SqlCeAggregateFunction)
            {
                // The component was checked to be a SqlCeAggregateFunction; it is read through
                // IAggregateFunction to reach ReturnComponent.
                IAggregateFunction d = component as IAggregateFunction;
                b = d.ReturnComponent.ColumnSchema;
                c = new SqlCeSelectColumnCollection.Container();
                c.SqlComponent = component;
            }
            else if (component is SqlCeSelectColumn)
            {
                b = (component as SqlCeSelectColumn).ColumnSchema;
                c = new SqlCeSelectColumnCollection.Container();
                c.SqlComponent = component;
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, typeof(SqlCeSelectColumn), typeof(SqlCeAggregateFunction));
            }
            // b is still null when an aggregate's return column has no schema, which ends in
            // ThrowInvalidComponent.
            if (b != null)
            {
                if (!this.items.Contains(b))
                {
                    // The entry is stored under the column first; the site is then created and the
                    // component added as a reference key, so a duplicate column is refused before
                    // the component is touched.
                    this.items.Add(b, c);
                    component.Site = base.CreateSqlSite(component);
                    this.items.AddRefKey(b, component);
                    base.Changed = true;
                    return;
                }
                ExceptionHelper.ThrowComponentExists("component", component, this);
                return;
            }
            ExceptionHelper.ThrowInvalidComponent("component", component);
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return this.items.ContainsRefKey(component);
        }
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool b = false;
            if (component != null)
            {
                // Removal is by reference, so it works for aggregates and select columns alike; a
                // component that is not registered returns false and leaves Changed unchanged.
                b = this.items.RemoveWithKey(component);
            }
            if (b)
            {
                if (component.Site != null)
                {
                    // The site is cleared only after a successful removal, so the component no
                    // longer points at this list.
                    component.Site = null;
                }
                base.Changed = true;
            }
            return b;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool b = this.items.ContainsRefKey(component);
            if (b)
            {
                // Stores the text in the entry found through the component reference;
                // ComponentSqlBuilder reads it back later. It returns false for an unregistered
                // component, and nothing is stored.
                this.items.Key[component].Value.CommandData.SqlText = sql;
            }
            return b;
        }
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool b = this.items.ContainsRefKey(component);
            if (b)
            {
                SqlCeSelectColumnCollection.Container c = this.items.Key[component].Value;
                // The parameters replace the earlier ones rather than being added to them, so
                // rebuilding a component does not duplicate them.
                c.CommandData.Parameters.Clear();
                c.CommandData.Parameters.AddRange(parameters);
            }
            return b;
        }
        protected override bool ComponentSqlBuilder()
        {
            bool b = true;
            if (base.Changed)
            {
                this.sqlBuilder.Clear();
                this.parameterCollection.Clear();
                // Every component builds in list order, and the loop stops at the first one that
                // fails.
                foreach (KeyValuePair<Column, SqlCeSelectColumnCollection.Container> c in this.items)
                {
                    b = c.Value.SqlComponent.SqlBuilder();
                    if (!b)
                    {
                        break;
                    }
                }
                {
                    ISqlContainer d;
                    if (b)
                    {
                        d = base.GetSqlContainer();
                        foreach (KeyValuePair<Column, SqlCeSelectColumnCollection.Container> e in this.items)
                        {
                            // Empty or null texts are skipped, so a component that produced no SQL
                            // adds nothing to the builder.
                            if (!string.IsNullOrEmpty(e.Value.CommandData.SqlText))
                            {
                                this.sqlBuilder.Add(e.Value.CommandData.SqlText);
                            }
                            if (e.Value.CommandData.Parameters != null)
                            {
                                this.parameterCollection.AddRange(e.Value.CommandData.Parameters);
                            }
                        }
                        // After a failed build nothing is sent to the container, so it keeps the
                        // text and parameters from the last successful build.
                        if (d != null)
                        {
                            d.RegisterSql(this, this.sqlBuilder.ToString());
                            d.RegisterParameter(this, this.parameterCollection.ToArray());
                        }
                    }
                    // Changed is reset only after a successful build, so a failed build is retried
                    // on the next call.
                    base.Changed = !b;
                }
            }
            else
            {
                // Nothing has changed since the last build, so the text the container already
                // holds is still current.
                b = true;
            }
            return b;
        }
        private void Initialize()
        {
            this.items = new MultiKeyValuePairCollection<Column, SqlCeSelectColumnCollection.Container>();
            this.sqlBuilder = new SqlTextBuilder(",");
            this.parameterCollection = new ParameterCollection();
        }
        /// <summary>
        /// Holds one entry's component together with its CommandData, where RegisterSql and
        /// RegisterParameter store that component's text and parameters.
        /// </summary>
        protected internal class Container : ContainerItem
        {
            public SqlCeSelectColumn SelectColumn
            {
                get
                {
                    return this.GetSelectColumn();
                }
            }

            protected virtual SqlCeSelectColumn GetSelectColumn()
            {
                SqlCeSelectColumn b = base.SqlComponent as SqlCeSelectColumn;
                // An aggregate stands in the list through its return column, so that column is
                // returned in place of the function.
                if (base.SqlComponent is SqlCeAggregateFunction)
                {
                    IAggregateFunction c = base.SqlComponent as IAggregateFunction;
                    b = c.ReturnComponent as SqlCeSelectColumn;
                }
                return b;
            }
        }
        /// <summary>
        /// Each GetEnumerator call starts a new pass over the live items collection.
        /// </summary>
        private sealed class SelectColumnEnumerable : IEnumerable<SqlCeSelectColumn>
        {
            private ICollection<KeyValuePair<Column, SqlCeSelectColumnCollection.Container>> source;

            public SelectColumnEnumerable(ICollection<KeyValuePair<Column, SqlCeSelectColumnCollection.Container>> source)
            {
                this.source = source;
            }
            IEnumerator<SqlCeSelectColumn> IEnumerable<SqlCeSelectColumn>.GetEnumerator()
            {
                return new SqlCeSelectColumnCollection.SelectColumnEnumerator(this.source);
            }
            IEnumerator IEnumerable.GetEnumerator()
            {
                return new SqlCeSelectColumnCollection.SelectColumnEnumerator(this.source);
            }
        }
        private sealed class SelectColumnEnumerator : IEnumerator<SqlCeSelectColumn>
        {
            private IEnumerator<KeyValuePair<Column, SqlCeSelectColumnCollection.Container>> inner;

            public SelectColumnEnumerator(ICollection<KeyValuePair<Column, SqlCeSelectColumnCollection.Container>> source)
            {
                this.inner = source.GetEnumerator();
            }
            private SqlCeSelectColumn GetCurrent()
            {
                // Maps the current entry to its select column; this is null if the entry's
                // component is neither a select column nor an aggregate with a select-column
                // return component.
                return this.inner.Current.Value.SelectColumn;
            }
            SqlCeSelectColumn IEnumerator<SqlCeSelectColumn>.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }
            void IDisposable.Dispose()
            {
                // Dispose only drops the reference to the inner enumerator, so any later call on
                // this enumerator throws a NullReferenceException.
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
