/*
 * Keeps the select-list entries of a MySQL query. Each entry pairs a Column with an item that
 * holds the SQL component producing it (a table column, an aggregate function or a user scalar
 * function), plus the SQL text and parameters that component registered. AddComponent takes each
 * entry's Column from the component's type and also indexes the entry by the component reference,
 * so the Register, Contains and Remove component methods can find it. AddComponent, a successful
 * RemoveComponent and Clear set Changed. ComponentSqlBuilder then rebuilds the joined text and
 * parameters, hands them to the container, and clears Changed only when every component built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.MySql.Columns
{
    /// <summary>
    /// 表示一组出现在 SQL 查询语句的选择列（ Select ）部分中的列的数据库列值的集合。
    /// </summary>
    public class MySqlSelectColumnCollection : SelectColumnCollection
    {
        /// <summary>
        /// Entries keyed by Column. Through the MultiKeyedCollection view, the same entry is also
        /// reachable by its component reference (added with AddRefKey), which is how RegisterSql,
        /// RegisterParameter and RemoveComponent locate it.
        /// </summary>
        internal MultiKeyValuePairCollection<Column, SelectColumnItem> columnCollection;
        /// <summary>
        /// Select text of all entries, emptied and refilled by each rebuild in ComponentSqlBuilder.
        /// </summary>
        private SqlTextBuilder sqlCollection;
        /// <summary>
        /// Parameters of all entries, gathered in the same pass as sqlCollection.
        /// </summary>
        private ParameterCollection parameterCollection;

        /// <summary>
        /// 构造并初始化一个新的 <see cref="MySqlSelectColumnCollection"/> 类的实例。
        /// </summary>
        /// <param name="sqlContainer">包含该实例的 <see cref="ISqlContainer"/> 容器。</param>
        protected internal MySqlSelectColumnCollection(ISqlContainer sqlContainer)
        {
            // The three collections are created before SetSqlContainer runs, so they are set for
            // any member reached from then on.
            this.InitializeCollection();

            this.SetSqlContainer(sqlContainer);
        }

        /// <summary>
        /// 构造并初始化一个新的 <see cref="MySqlSelectColumnCollection"/> 类的实例，其列取自指定的数据表集合。
        /// </summary>
        /// <param name="tables">查询语句的数据表集合。</param>
        /// <param name="sqlContainer">包含该实例的 <see cref="ISqlContainer"/> 容器。</param>
        protected internal MySqlSelectColumnCollection(Tables.MySqlSelectTableCollection tables, ISqlContainer sqlContainer)
        {
            this.InitializeCollection();
            this.tables = tables;

            this.SetSqlContainer(sqlContainer);
        }

        /// <summary>
        /// Null when built with the first constructor. Add then skips the table branch and accepts
        /// only function schemas.
        /// </summary>
        private Tables.MySqlSelectTableCollection tables;

        /// <summary>
        /// 查询语句的数据表集合。
        /// </summary>
        internal Tables.MySqlSelectTableCollection Tables
        {
            get { return this.tables; }
        }

        /// <summary>
        /// 添加查询语句中所有数据表的全部列（SELECT *）。
        /// </summary>
        public void All()
        {
            // Walks every table of the query and adds each schema column not yet present. The
            // Contains check lets columns already in the list be skipped instead of making Add
            // throw ThrowColumnExists.
            foreach (TableComponent table in this.tables)
            {
                foreach (Column column in table.Columns.Schema)
                {
                    if (!this.columnCollection.Contains(column))
                    {
                        this.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the base method to return the MySQL type. The object comes from CreateAvg, and the
        /// as-cast gives null only if a derived class overrides CreateAvg with another type.
        /// </summary>
        public new Functions.Aggregate.MySqlAvg Avg(Column column)
        {
            return this.CreateAvg(column) as Functions.Aggregate.MySqlAvg;
        }

        /// <summary>
        /// Hands the aggregate the query's table set and this collection as its container.
        /// </summary>
        protected override AggregateFunction CreateAvg(Column column)
        {
            return new Functions.Aggregate.MySqlAvg(column, this.tables, this);
        }

        /// <summary>
        /// Same pattern as Avg: the typed wrapper over the overridable factory below.
        /// </summary>
        public new Functions.Aggregate.MySqlCount Count(Column column)
        {
            return this.CreateCount(column) as Functions.Aggregate.MySqlCount;
        }

        protected override AggregateFunction CreateCount(Column column)
        {
            return new Functions.Aggregate.MySqlCount(column, this.tables, this);
        }

        /// <summary>
        /// Same pattern as Avg, returning the MySQL MAX type.
        /// </summary>
        public new Functions.Aggregate.MySqlMax Max(Column column)
        {
            return this.CreateMax(column) as Functions.Aggregate.MySqlMax;
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            return new Functions.Aggregate.MySqlMax(column, this.tables, this);
        }

        public new Functions.Aggregate.MySqlMin Min(Column column)
        {
            return this.CreateMin(column) as Functions.Aggregate.MySqlMin;
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            return new Functions.Aggregate.MySqlMin(column, this.tables, this);
        }

        public new Functions.Aggregate.MySqlSum Sum(Column column)
        {
            return this.CreateSum(column) as Functions.Aggregate.MySqlSum;
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            return new Functions.Aggregate.MySqlSum(column, this.tables, this);
        }






        /// <summary>
        /// 获取指定列的数据库列值。
        /// </summary>
        /// <param name="column">要查找的列。</param>
        /// <value>与指定列相关的数据库列值。</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new MySqlSelectColumn this[Column column]
        {
            // Null when the column is absent, or when its entry's component resolves to no
            // MySqlSelectColumn (see SelectColumnItem.GetValuePair).
            get { return this.GetColumnComponent(column) as MySqlSelectColumn; }
        }

        /// <summary>
        /// 获取包含在集合中的数据库列值的数组。
        /// </summary>
        /// <value>包含在集合中的数据库列值的数组。</value>
        internal IEnumerable<MySqlSelectColumn> SelectColumns
        {
            // Each call wraps the live columnCollection, so an enumeration sees the entries
            // present when it runs.
            get { return new MySelectColumnEnumerable(this.columnCollection); }
        }

        /// <summary>
        /// 添加一个用户定义的标量函数。
        /// </summary>
        /// <param name="scalarForm">表示用户定义标量函数的对象。</param>
        public void AddUserScalarFunction(Object scalarForm)
        {
            // The null check runs before any component is constructed.
            if (scalarForm == null)
            {
                throw new ArgumentNullException("scalarForm");
            }

            // The new function column is not stored by this method. It receives the table set and
            // this collection as its container.
            new Functions.User.MySqlScalarUserDefinedFunctionColumn(scalarForm, this.tables, this);
        }

        /// <summary>
        /// 添加一个带列名称及列架构的列。
        /// </summary>
        /// <param name="column">生成列名称和列架构的标识。</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Add(Column column)
        {
            // The duplicate check runs before the type checks, so an existing Column throws even
            // when its DataSchema would be invalid.
            if (this.columnCollection.Contains(column))
            {
                ExceptionHelper.ThrowColumnExists("column");
            }

            // A column of a queried table becomes a select column of that table; a DataSchema
            // that the MySQL function factory accepts becomes a user scalar function column. Any
            // other value is rejected as invalid.
            if (this.tables != null && Common.MySqlDataFactory.Instance.TableFactory.IsValidType(column.DataSchema))
            {
                // Looks up the query's table component for the schema, then that table's column
                // component for this Column. The select column is built over it, with this
                // collection as container.
                new MySqlSelectColumn(this.tables[column.DataSchema].Columns[column], this);
            }
            else if (Common.MySqlDataFactory.Instance.FunctionFactory.IsValidType(column.DataSchema))
            {
                this.AddUserScalarFunction(column.DataSchema);
            }
            else
            {
                ExceptionHelper.ThrowInvalidPropertyValue("column", "DataSchema", column.DataSchema, new Type[] { typeof(TableAttribute), typeof(FunctionAttribute) });
            }
        }

        /// <summary>
        /// 添加多个带列名称及列架构的列。
        /// </summary>
        /// <param name="columns">列集合。</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddRange(Column[] columns)
        {
            // Columns are added one at a time, so if one throws, those before it stay in the
            // collection.
            foreach (Column c in columns)
            {
                this.Add(c);
            }
        }

        /// <summary>
        /// 从集合中移除所有项目。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).Clear();
            // Marks a change so the next ComponentSqlBuilder rebuilds from no entries and
            // re-registers that text, instead of keeping the old one.
            this.Changed = true;
        }

        /// <summary>
        /// 从集合中移除具有指定列名称及列架构标识的数据库列值。
        /// </summary>
        /// <param name="column">要移除的列名称及列架构标识。</param>
        /// <returns>如果成功移除具有指定列名称及列架构标识的数据库列值，为 true；否则为 false。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            // Finds the entry by Column, then removes it by its component reference through
            // RemoveComponent, which detaches the Site and sets Changed. An absent column
            // short-circuits to false and changes nothing.
            return this.columnCollection.Contains(column) && this.RemoveComponent(
                ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection)[(object)column].Value.SqlComponent);
        }

        /// <summary>
        /// 返回遍历集合的枚举器。
        /// </summary>
        /// <returns>可用于通过集合进行循环访问的 <see cref="T:System.Collections.IEnumerator"/>。</returns>
        /// <seealso cref="T:System.Collections.IEnumerator"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerator GetEnumerator()
        {
            // Enumerates the Column keys, not the items or their components.
            return ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).Keys.GetEnumerator();
        }

        protected override DataFactory GetDataFactory()
        {
            // Every instance reports the same shared MySQL factory.
            return Common.MySqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Snapshot of the components in entry order. It stays empty if columnCollection is
            // still null.
            List<ISqlComponent> columnList = new List<ISqlComponent>();

            if (this.columnCollection != null)
            {
                foreach (KeyValuePair<Column, SelectColumnItem> i in this.columnCollection)
                {
                    columnList.Add(i.Value.SqlComponent);
                }
            }

            return new SqlComponentCollection(columnList.ToArray());
        }

        protected override int GetItemsCount()
        {
            return this.columnCollection.Count;
        }

        protected override IColumnComponent GetColumnComponent(Column column)
        {
            // Null when the column is absent. Otherwise it is the entry's resolved select column.
            IColumnComponent value = null;

            if (this.columnCollection.Contains(column))
            {
                value = ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection)[(object)column].Value.ValuePair;
            }

            return value;
        }

        protected override Column[] GetColumnSchema()
        {
            // Sized by the current count and filled with the keys in their order.
            Column[] columns = new Column[this.columnCollection.Count];
            ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).Keys.CopyTo(columns, 0);

            return columns;
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // The Column key comes from the component type: a select column's own schema, an
            // aggregate's return component schema, or a user function's return column schema.
            Column c = null;
            SelectColumnItem containerItem = null;

            if (component is MySqlSelectColumn)
            {
                c = (component as MySqlSelectColumn).ColumnSchema;
                containerItem = new SelectColumnItem();
                containerItem.SqlComponent = component;
            }
            else if (component is Functions.Aggregate.MySqlAggregateFunction)
            {
                IAggregateFunction f = component as IAggregateFunction;
                c = f.ReturnComponent.ColumnSchema;
                containerItem = new SelectColumnItem();
                containerItem.SqlComponent = component;
            }
            else if (component is Functions.User.MySqlScalarUserDefinedFunctionColumn)
            {
                Functions.User.MySqlScalarUserDefinedFunctionColumn f =
                    component as Functions.User.MySqlScalarUserDefinedFunctionColumn;
                c = f.ReturnColumn.ColumnSchema;
                containerItem = new SelectColumnItem();
                containerItem.SqlComponent = component;
            }
            else
            {
                // For any other type, this helper is given the accepted types. If it returns, c
                // stays null and the last branch reports the component as invalid.
                ExceptionHelper.ThrowInvalidComponentType(
                    "component",
                    this,
                    new Type[] { 
                        typeof(Functions.Aggregate.MySqlAggregateFunction), 
                        typeof(Functions.User.MySqlScalarUserDefinedFunctionColumn) });
            }

            if (c != null)
            {
                if (!this.columnCollection.Contains(c))
                {
                    // The entry is stored first, then the component gets a site from this
                    // collection. After that its reference becomes a second key of the entry, so
                    // register calls made from now on find it.
                    this.columnCollection.Add(c, containerItem);

                    component.Site = this.CreateSqlSite(component);

                    ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).AddRefKey(c, component);
                    this.Changed = true;
                }
                else
                {
                    // A second component yielding the same Column is rejected; the first entry is
                    // kept.
                    ExceptionHelper.ThrowColumnExists("component");
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Looks up by component reference, not by Column.
            return ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).ContainsRefKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool b = false;

            if (component != null)
            {
                // A null component is never looked up and gives false.
                b = ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).RemoveWithKey(component);
            }

            if (b)
            {
                // The site is detached only after a successful removal, and Changed is set so the
                // select text is rebuilt.
                if (component.Site != null)
                {
                    component.Site = null;
                }

                this.Changed = true;
            }
            return b;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Stores the SQL text on the component's entry. It returns false and stores nothing
            // for a component that is not in this collection.
            bool b = ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).ContainsRefKey(component);

            if (b)
            {
                ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).Key[component].Value.CommandData.SqlText = sql;
            }

            return b;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool b = ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).ContainsRefKey(component);

            if (b)
            {
                SelectColumnItem c = ((MultiKeyedCollection<Column, KeyValuePair<Column, SelectColumnItem>>)this.columnCollection).Key[component].Value;
                // Clearing before adding replaces the earlier list, so a component that registers
                // again does not duplicate its parameters.
                c.CommandData.Parameters.Clear();
                c.CommandData.Parameters.AddRange(parameters);
            }
            return b;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool b = true;

            // Nothing is rebuilt unless something changed since the last successful build. The
            // unchanged path returns true with the previous registration kept.
            if (this.Changed)
            {
                // Both accumulators are emptied first, so the result holds only the current
                // entries.
                this.sqlCollection.Clear();
                this.parameterCollection.Clear();

                // First pass: every component builds its SQL. The loop stops at the first failure,
                // which skips registration and leaves Changed set, so the next call tries again.
                foreach (KeyValuePair<Column, SelectColumnItem> i in this.columnCollection)
                {
                    b = i.Value.SqlComponent.SqlBuilder();
                    if (!b)
                    {
                        break;
                    }
                }

                if (b)
                {
                    ISqlContainer sqlContainer = this.GetSqlContainer();

                    // Second pass, in entry order. For two entries with texts "t.a" and "t.b",
                    // both are added to the builder created with ","; the parameters of all
                    // entries are appended one list after another.
                    foreach (KeyValuePair<Column, SelectColumnItem> i in this.columnCollection)
                    {
                        // Entries with null or empty text are skipped.
                        if (!String.IsNullOrEmpty(i.Value.CommandData.SqlText))
                        {
                            this.sqlCollection.Add(i.Value.CommandData.SqlText);
                        }

                        // A null parameter list is skipped.
                        if (i.Value.CommandData.Parameters != null)
                        {
                            this.parameterCollection.AddRange(i.Value.CommandData.Parameters);
                        }
                    }

                    // Without a container, the text is built but not handed on, and Changed is
                    // still cleared below.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this.sqlCollection.ToString());
                        sqlContainer.RegisterParameter(this, this.parameterCollection.ToArray());
                    }
                }

                if (b)
                {
                    this.Changed = false;
                }
            }
            else
            {
                b = true;
            }

            return b;
        }

        /// <summary>
        /// 返回选择列中数据架构为指定对象的用户定义标量函数列；没有时返回 null。
        /// </summary>
        internal Functions.User.MySqlScalarUserDefinedFunctionColumn CreateUserScalarFunctionColumn(object scalarForm)
        {
            // Linear scan for the first user function column whose DataSchema equals scalarForm.
            // It returns null when none matches, and creates nothing.
            foreach (KeyValuePair<Column, SelectColumnItem> i in this.columnCollection)
            {
                Functions.User.MySqlScalarUserDefinedFunctionColumn f =
                    i.Value.SqlComponent as Functions.User.MySqlScalarUserDefinedFunctionColumn;
                if (f != null && f.DataSchema.Equals(scalarForm))
                {
                    return f;
                }
            }

            return null;
        }

        private void InitializeCollection()
        {
            this.columnCollection = new MultiKeyValuePairCollection<Column, SelectColumnItem>();
            // Created with "," for the text placed between select entries.
            this.sqlCollection = new SqlTextBuilder(",");
            this.parameterCollection = new ParameterCollection();
        }

        /// <summary>
        /// 表示 SQL 完整查询语句的选择列中用于检索的列的数据库列值。
        /// </summary>
        protected internal class SelectColumnItem : ContainerItem
        {
            /// <summary>
            /// 获取此数据库列值的包含值。
            /// </summary>
            /// <value>此数据库列值的包含值。</value>
            public MySqlSelectColumn ValuePair
            {
                get { return this.GetValuePair(); }
            }

            /// <summary>
            /// 获取此数据库列值的包含值。
            /// </summary>
            /// <returns>此数据库列值的包含值。</returns>
            protected virtual MySqlSelectColumn GetValuePair()
            {
                MySqlSelectColumn value = null;

                // The value comes from the component type: the column itself, the aggregate's
                // return component or the function's select column. Any other type gives null.
                if (this.SqlComponent is MySqlSelectColumn)
                {
                    value = this.SqlComponent as MySqlSelectColumn;
                }
                else if (this.SqlComponent is Functions.Aggregate.MySqlAggregateFunction)
                {
                    IAggregateFunction f = this.SqlComponent as IAggregateFunction;
                    // The as-cast gives null if the aggregate's return component is not a
                    // MySqlSelectColumn.
                    value = f.ReturnComponent as MySqlSelectColumn;
                }
                else if (this.SqlComponent is Functions.User.MySqlScalarUserDefinedFunctionColumn)
                {
                    Functions.User.MySqlScalarUserDefinedFunctionColumn f =
                        this.SqlComponent as Functions.User.MySqlScalarUserDefinedFunctionColumn;
                    value = f.ReturnColumn;
                }

                return value;
            }
        }

        /// <summary>
        /// Adapts the entry collection into MySqlSelectColumn values. Each GetEnumerator call
        /// starts a new pass over the entries.
        /// </summary>
        private sealed class MySelectColumnEnumerable
            : IEnumerable<MySqlSelectColumn>
        {
            private ICollection<KeyValuePair<Column, SelectColumnItem>> items;

            public MySelectColumnEnumerable(ICollection<KeyValuePair<Column, SelectColumnItem>> items)
            {
                this.items = items;
            }

            IEnumerator<MySqlSelectColumn> IEnumerable<MySqlSelectColumn>.GetEnumerator()
            {
                return new MySelectColumnEnumerator(this.items);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new MySelectColumnEnumerator(this.items);
            }
        }

        private sealed class MySelectColumnEnumerator
            : IEnumerator<MySqlSelectColumn>
        {
            private IEnumerator<KeyValuePair<Column, SelectColumnItem>> enumerator;

            public MySelectColumnEnumerator(ICollection<KeyValuePair<Column, SelectColumnItem>> items)
            {
                // Wraps the entries' own enumerator. Current maps each entry to its item's
                // ValuePair, which can be null.
                this.enumerator = items.GetEnumerator();
            }

            private MySqlSelectColumn GetCurrent()
            {
                return this.enumerator.Current.Value.ValuePair;
            }

            MySqlSelectColumn IEnumerator<MySqlSelectColumn>.Current
            {
                get { return this.GetCurrent(); }
            }

            void IDisposable.Dispose()
            {
                // Only drops the reference to the inner enumerator.
                this.enumerator = null;
            }

            Object IEnumerator.Current
            {
                get { return this.GetCurrent(); }
            }

            bool IEnumerator.MoveNext()
            {
                return this.enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                // Delegates to the inner enumerator, so Reset behaves as that enumerator's Reset
                // does.
                this.enumerator.Reset();
            }
        }
    }
}
