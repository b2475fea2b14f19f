/*
 * Keeps the column list of an Oracle SELECT ... FROM DUAL statement as a map from each result
 * Column to an item holding the SQL component that produces it. The map also indexes each entry by
 * its component, so callbacks that receive only the component can find its entry. Only scalar
 * user-defined function columns and Oracle aggregate functions are accepted, and the aggregate
 * factory methods refuse to build anything. Any change sets the Changed flag. ComponentSqlBuilder
 * then has every component build its SQL, gathers the texts and parameters each one registered,
 * and hands the comma-joined column list and the merged parameters to the host container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Functions.Aggregate;
using Telremex.Data.OracleClient.Functions.User;

namespace Telremex.Data.OracleClient.Columns
{
    /// <summary>
    /// Oracle FROM DUAL SELECT 语句中的列集合对象。
    /// </summary>
    public class OracleSelectFromDualColumnCollection : SelectColumnCollection
    {
        /// <summary>
        /// Primary key is the result Column; the reference key is the ISqlComponent. RegisterSql,
        /// RegisterParameter, ContainsComponent and RemoveComponent look entries up by component.
        /// Each entry's CommandData keeps the last SQL text and parameters that component
        /// registered.
        /// </summary>
        internal MultiKeyValuePairCollection<Column, OracleSelectFromDualColumnCollectionItem> components;
        /// <summary>
        /// Rebuilt on each successful build; the SqlTextBuilder is created with a comma separator,
        /// so its ToString gives the select list passed to the container.
        /// </summary>
        private IList<string> commandTextInfos = null;
        /// <summary>
        /// Merged parameters from all entries, rebuilt alongside commandTextInfos and passed to the
        /// container as an array.
        /// </summary>
        private ParameterCollection processorParameters = null;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OracleSelectFromDualColumnCollection"/> class.
        /// </summary>
        /// <param name="sqlContainer">
        /// 宿主 Sql 容器对象。
        /// </param>
        protected internal OracleSelectFromDualColumnCollection(
            ISqlContainer sqlContainer)
        {
            // Fields are created before SetSqlContainer runs, so anything the container does with
            // this collection finds them ready.
            this.components =
                new MultiKeyValuePairCollection<Column, OracleSelectFromDualColumnCollectionItem>();
            this.commandTextInfos = new SqlTextBuilder(",");
            this.processorParameters = new ParameterCollection();
            this.SetSqlContainer(sqlContainer);
        }

        /// <summary>
        /// 获取成员关系中与指定选择列相关联的选择列关系对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleSelectColumn this[Column column]
        {
            get
            {
                // Yields null when the column is not a member or its entry's component is not an
                // OracleSelectColumn.
                return this.GetColumnComponent(column) as OracleSelectColumn;
            }
        }

        /// <summary>
        /// 获取集合中所有选择列对象的可枚举序列。
        /// </summary>
        internal IEnumerable<OracleSelectColumn> SelectColumns
        {
            get
            {
                // The enumerable wraps the live map, so entries added or removed later show up in
                // later enumerations.
                return new SelectColumnEnumerable(this.components);
            }
        }

        /// <summary>
        /// 向 FROM DUAL SELECT 语句的列集合中添加一个用户定义的 Scalar 函数。
        /// </summary>
        /// <param name="scalarForm">
        /// 一个 UDF 成员、方法或者结构体（Structure）。
        /// <para>
        /// 成员、方法或者结构体必须声明在一个与成员信息同名，并且使用
        /// <see cref="OracleCustomFormAttribute"/> 进行标记的模块（Module）
        /// 中，这样此方法才能正常工作。
        /// </para>
        /// </param>
        public void AddUserScalarFunction(object scalarForm)
        {
            // The new object is not stored here; it receives this collection as its owner, so any
            // entry for it comes from that constructor.
            if (scalarForm == null)
            {
                throw new ArgumentNullException("scalarForm");
            }

            new OracleScalarUserDefinedFunctionColumn(scalarForm, this);
        }

        /// <summary>
        /// 向集合的尾部添加一个列名对象。
        /// </summary>
        /// <param name="column">
        /// 要添加的列名对象，或 null。
        /// </param>
        /// <exception cref="InvalidOperationException">
        /// 指定的列名已经存在于该集合中时。
        /// </exception>
        /// <exception cref="ArgumentException">
        /// 指定的列名未绑定到有效的 Scalar 函数时。
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Add(Column column)
        {
            // A duplicate column is rejected before its DataSchema is inspected or any function
            // object is built.
            if (this.components.Contains(column))
            {
                throw new InvalidOperationException(
                    AppResource.Columns_ColumnNameReferenced("column"));
            }

            // Only the column's DataSchema is passed on. The entry is keyed by the column the new
            // function reports through ColumnReturn, which need not be the same object as the
            // argument.
            if (OracleDataFactory.Instance.
                FunctionFactory.IsValidType(column.DataSchema))
            {
                this.AddUserScalarFunction(column.DataSchema);
            }
            else
            {
                throw new ArgumentException(
                    AppResource.Columns_NotBindObject(
                        "column", "DataSchema", column.DataSchema));
            }
        }

        /// <summary>
        /// 在列名集合的尾部添加一个列名对象数组。
        /// </summary>
        /// <param name="columns">
        /// 要添加的一组列名对象。
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddRange(Column[] columns)
        {
            // Columns are added one at a time with no rollback. If the third of five throws, the
            // first two stay in the collection.
            foreach (Column column in columns)
            {
                this.Add(column);
            }
        }

        /// <summary>
        /// 清空集合中的所有个列名对象。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear()
        {
            // Marking Changed makes the next build rewrite the select list. With no entries that
            // list is "*".
            this.components.Clear();
            base.Changed = true;
        }

        /// <summary>
        /// 从集合中移除指定的列名对象。
        /// </summary>
        /// <param name="column">
        /// 一个列名对象。
        /// </param>
        /// <returns>
        /// 移除成功时为 true；否则为 false。
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Remove(Column column)
        {
            // The column's entry is looked up only when it is in the collection, and removal goes
            // through its SQL component so that the site is detached as well.
            return this.components.Contains(column) &&
                this.RemoveComponent(this.components[column].Value.SqlComponent);
        }

        /// <summary>
        /// 返回一个可循环访问成员关系的枚举器。
        /// </summary>
        /// <returns>
        /// 一个可循环访问成员关系的枚举器。
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Collections.IEnumerator GetEnumerator()
        {
            return this.components.Keys.GetEnumerator();
        }

        /// <summary>
        /// 获取数据对象工厂类。
        /// </summary>
        /// <returns>
        /// 数据对象工厂类的新实例。
        /// </returns>
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// 获取 Sql 组件的集合。
        /// </summary>
        /// <returns>
        /// 一个 Sql 组件集合。
        /// </returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Order follows the map's enumeration order, which is also the order used by
            // ComponentSqlBuilder and GetColumnSchema.
            List<ISqlComponent> components = new List<ISqlComponent>();

            // The base constructor runs before this class's constructor body assigns components,
            // so a call made that early finds the field null and returns an empty collection.
            if (this.components != null)
            {
                foreach (
                    KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem> keyValuePair in
                    this.components)
                {
                    components.Add(keyValuePair.Value.SqlComponent);
                }
            }

            return new SqlComponentCollection(components.ToArray());
        }

        /// <summary>
        /// 获取成员关系中的成员数量。
        /// </summary>
        /// <returns>
        /// 成员关系中的成员数量。
        /// </returns>
        protected override int GetItemsCount()
        {
            return this.components.Count;
        }

        /// <summary>
        /// 获取成员关系中与指定选择列相关联的选择列关系对象。
        /// </summary>
        /// <param name="column">
        /// 选择列对象。
        /// </param>
        /// <returns>
        /// 与指定选择列相关联的选择列关系对象。
        /// </returns>
        protected override IColumnComponent GetColumnComponent(Column column)
        {
            IColumnComponent columnComponent = null;

            if (this.components.Contains(column))
            {
                // The item derives the select column from its stored component on each access.
                // Null means the member is neither of the two accepted component types.
                columnComponent = this.components[column].Value.Component;
            }

            return columnComponent;
        }

        /// <summary>
        /// 获取选择列对象的数组。
        /// </summary>
        /// <returns>
        /// 选择列对象的数组。
        /// </returns>
        protected override Column[] GetColumnSchema()
        {
            // Sized from Count, so the array has exactly one slot per entry. Keys are copied in
            // map order.
            Column[] columnSchema = new Column[this.components.Count];
            this.components.Keys.CopyTo(columnSchema, 0);
            return columnSchema;
        }

        /// <summary>
        /// FROM DUAL 语句没有可供汇总的表列，不支持按列创建聚合函数。
        /// </summary>
        protected override AggregateFunction CreateAvg(Column column)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Refused for the same reason as CreateAvg; each of these aggregate factories throws
        /// unconditionally.
        /// </summary>
        protected override AggregateFunction CreateCount(Column column)
        {
            throw new NotSupportedException();
        }

        protected override AggregateFunction CreateMax(Column column)
        {
            throw new NotSupportedException();
        }

        protected override AggregateFunction CreateMin(Column column)
        {
            throw new NotSupportedException();
        }

        protected override AggregateFunction CreateSum(Column column)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 向该集合中添加一个 Sql 组件元素。
        /// </summary>
        /// <param name="component">
        /// 要添加的 Sql 组件对象。
        /// </param>
        protected override void AddComponent(ISqlComponent component)
        {
            // AddComponent still accepts OracleAggregateFunction components even though the
            // Create* methods throw, so aggregates can only arrive already built.
            Column column = null;
            OracleSelectFromDualColumnCollectionItem columnComponent = null;

            if (component is OracleAggregateFunction)
            {
                IAggregateFunction func = component as IAggregateFunction;
                // The key for an aggregate comes from its return component's schema. If that is
                // null, the ArgumentOutOfRangeException below is thrown.
                column = func.ReturnComponent.ColumnSchema;

                columnComponent = new OracleSelectFromDualColumnCollectionItem();
                columnComponent.SqlComponent = component;
            }
            else if (component is OracleScalarUserDefinedFunctionColumn)
            {
                OracleScalarUserDefinedFunctionColumn func =
                    component as OracleScalarUserDefinedFunctionColumn;
                column = func.ColumnReturn.ColumnSchema;

                columnComponent = new OracleSelectFromDualColumnCollectionItem();
                columnComponent.SqlComponent = component;
            }
            else
            {
                // If this helper returns instead of throwing, column stays null and the
                // ArgumentOutOfRangeException path below rejects the component.
                ExceptionHelper.ThrowInvalidComponentType(
                    "component", this,
                    new Type[]
                    {
                        typeof(OracleAggregateFunction),
                        typeof(OracleScalarUserDefinedFunctionColumn)
                    }
                );
            }

            if (column != null)
            {
                // Only one component may produce a given result column. A second component
                // reporting the same Column is refused with a bare InvalidOperationException,
                // before a site is created.
                if (!this.components.Contains(column))
                {
                    // The entry is added by column first, then the site is assigned, then the
                    // component is registered as the entry's reference key. Only then do the
                    // component-based lookups in RegisterSql and RemoveComponent find it.
                    this.components.Add(column, columnComponent);
                    component.Site = this.CreateSqlSite(component);
                    this.components.AddRefKey(column, component);
                    base.Changed = true;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    "componets",
                    AppResource.CommandData_ArgumentNotExist(
                        typeof(Column), component)
                    );
            }
        }

        /// <summary>
        /// 指定一个组件是否属于该集合。
        /// </summary>
        /// <param name="component">一个组件对象。</param>
        /// <returns>属于该集合时为 true，否则为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Membership is tested by component reference, not by column, so a different component
            // reporting an existing column is not counted as contained.
            return this.components.ContainsRefKey(component);
        }

        /// <summary>
        /// 从该集合中删除一个特定的组件。
        /// </summary>
        /// <param name="component">要删除的组件。</param>
        /// <returns>删除组件成功为 true，否则为 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            // A null component is never a member, so this returns false without touching Changed.
            if (component != null)
            {
                // Removal is by component reference. On success the column entry and the component
                // index go together, so Contains(column) becomes false as well.
                result = this.components.RemoveWithKey(component);
            }

            if (result)
            {
                // Detaching the site only after a successful removal leaves a component that is
                // not a member untouched.
                if (component.Site != null)
                {
                    component.Site = null;
                }
                base.Changed = true;
            }

            return result;
        }

        /// <summary>
        /// 向 Sql 语句处理器中注册 Sql 语句。
        /// </summary>
        /// <param name="component">组件对象。</param>
        /// <param name="sql">Sql 语句。</param>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // SQL from a component that is not a member is ignored and false is returned, so stale
            // components cannot inject text into the select list.
            bool result = this.components.ContainsRefKey(component);

            if (result)
            {
                // Overwrites rather than appends: a component that registers twice keeps only its
                // latest text.
                this.components.Key[component].Value.CommandData.SqlText = sql;
            }

            return result;
        }

        /// <summary>
        /// 向 Sql 语句处理器中注册 Sql 语句参数对象。
        /// </summary>
        /// <param name="component">组件对象。</param>
        /// <param name="parameters">参数对象的数组。</param>
        protected override bool RegisterParameter(
            ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = this.components.ContainsRefKey(component);

            if (result)
            {
                OracleSelectFromDualColumnCollectionItem columnComponent =
                    this.components.Key[component].Value;
                // Clearing first makes registration replace the previous set. A component that
                // rebuilds with fewer parameters does not leave old ones behind.
                columnComponent.CommandData.Parameters.Clear();
                columnComponent.CommandData.Parameters.AddRange(parameters);
            }

            return result;
        }

        /// <summary>
        /// Sql 条件构造器。
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = true;

            // When nothing changed since the last successful build, the container keeps what it
            // was given before and nothing is re-registered.
            if (this.Changed)
            {
                // Both buffers are emptied before the rebuild so texts and parameters from removed
                // or rebuilt entries do not carry over.
                this.commandTextInfos.Clear();
                this.processorParameters.Clear();

                foreach (
                    KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem> keyValuePair
                    in this.components)
                {
                    // Each component's SqlBuilder is expected to call back
                    // RegisterSql/RegisterParameter with its text and parameters. The loop stops
                    // at the first failure, and the later components are not built.
                    result = keyValuePair.Value.SqlComponent.SqlBuilder();
                    if (!result)
                    {
                        break;
                    }
                }

                if (result)
                {
                    ISqlContainer sqlContainer = this.GetSqlContainer();

                    // Example: two entries whose registered texts are "f1(:a)" and "f2()" give the
                    // select list "f1(:a),f2()". An entry with empty text adds nothing to the list
                    // but still contributes its parameters.
                    if (this.components.Count > 0)
                    {
                        // 语句。
                        foreach (
                            KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem> keyValuePair
                            in this.components)
                        {
                            if (!string.IsNullOrEmpty(
                                keyValuePair.Value.CommandData.SqlText))
                            {
                                this.commandTextInfos.Add(
                                    keyValuePair.Value.CommandData.SqlText);
                            }

                            if (keyValuePair.Value.CommandData.Parameters != null)
                            {
                                this.processorParameters.AddRange(
                                    keyValuePair.Value.CommandData.Parameters);
                            }
                        }
                    }
                    else
                    {
                        // An empty collection still yields a valid select list, so the statement
                        // becomes SELECT * FROM DUAL rather than an empty column list.
                        this.commandTextInfos.Add("*");
                    }

                    // Without a container the texts and parameters are gathered but go nowhere;
                    // Changed is still cleared below on success.
                    if (sqlContainer != null)
                    {
                        // 向去 Sql 语句处理器写入语句信息。
                        sqlContainer.RegisterSql(
                            this, this.commandTextInfos.ToString());
                        // 向去 Sql 语句处理器写入参数信息。
                        sqlContainer.RegisterParameter(
                            this, this.processorParameters.ToArray());
                    }
                }

                // Cleared only after a successful build, so a failed build is tried again.
                if (result)
                {
                    base.Changed = false;
                }
            }
            else
            {
                // An unchanged collection reports success, so callers cannot tell a skipped build
                // from a real one.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Walks entries in map order and returns the name of the first scalar user-defined
        /// function column whose name is not empty. If there is none, including when the collection
        /// is empty, it returns the empty string.
        /// </summary>
        internal string GetScalarName()
        {
            string value = string.Empty;

            foreach (KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem> keyValuePair in this.components)
            {
                // Aggregate entries are skipped. A scalar entry with an empty name does not stop
                // the search.
                if (keyValuePair.Value.SqlComponent is OracleScalarUserDefinedFunctionColumn)
                {
                    value = (keyValuePair.Value.SqlComponent as OracleScalarUserDefinedFunctionColumn).name;
                    if (!string.IsNullOrEmpty(value))
                    {
                        break;
                    }
                }
            }

            return value;
        }

        #region ContainerItem

        /// <summary>
        /// 表示集合中的成员项
        /// </summary>
        protected internal class OracleSelectFromDualColumnCollectionItem :
            ContainerItem
        {
            /// <summary>
            /// 获取选择列对象
            /// </summary>
            public OracleSelectColumn Component
            {
                get
                {
                    return this.GetColumn();
                }
            }

            /// <summary>
            /// 获取选择列对象
            /// </summary>
            /// <returns></returns>
            protected virtual OracleSelectColumn GetColumn()
            {
                // The select column is derived from the stored component each time, so it reflects
                // whatever return column that component currently reports. Other component types
                // give null.
                OracleSelectColumn component = null;

                if (this.SqlComponent is OracleAggregateFunction)
                {
                    IAggregateFunction func = this.SqlComponent as IAggregateFunction;
                    component = func.ReturnComponent as OracleSelectColumn;
                }
                else if (this.SqlComponent is OracleScalarUserDefinedFunctionColumn)
                {
                    OracleScalarUserDefinedFunctionColumn func =
                        this.SqlComponent as OracleScalarUserDefinedFunctionColumn;
                    component = func.ColumnReturn;
                }

                return component;
            }
        }

        #endregion

        #region SelectColumnEnumerable

        /// <summary>
        /// 表示成员关系中选择列对象的可枚举序列。
        /// </summary>
        private sealed class SelectColumnEnumerable :
            IEnumerable<OracleSelectColumn>, System.Collections.IEnumerable
        {
            private ICollection<KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem>> items;

            public SelectColumnEnumerable(
                ICollection<KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem>> items)
            {
                // Holds the live collection, not a copy. Each enumerator made from it walks the
                // current entries.
                this.items = items;
            }

            IEnumerator<OracleSelectColumn> IEnumerable<OracleSelectColumn>.GetEnumerator()
            {
                return new SelectColumnEnumerator(this.items);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new SelectColumnEnumerator(this.items);
            }
        }

        /// <summary>
        /// 循环访问成员关系中选择列对象的枚举器。
        /// </summary>
        private sealed class SelectColumnEnumerator :
            IEnumerator<OracleSelectColumn>, IDisposable, System.Collections.IEnumerator
        {
            private IEnumerator<KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem>> enumerator;

            public SelectColumnEnumerator(
                ICollection<KeyValuePair<Column, OracleSelectFromDualColumnCollectionItem>> items)
            {
                // Each enumerator takes its own underlying enumerator, so several enumerations
                // over the same enumerable do not interfere.
                this.enumerator = items.GetEnumerator();
            }

            private OracleSelectColumn GetCurrent()
            {
                // Projects the current map entry to its item's select column. This may be null, as
                // explained in GetColumn.
                return this.enumerator.Current.Value.Component;
            }

            OracleSelectColumn IEnumerator<OracleSelectColumn>.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            void IDisposable.Dispose()
            {
                // Only drops the reference. The underlying enumerator is not disposed, and the
                // enumerator must not be used after this.
                this.enumerator = null;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return this.enumerator.MoveNext();
            }

            void System.Collections.IEnumerator.Reset()
            {
                // Delegates to the underlying enumerator, so whether Reset is supported depends on
                // the map's own enumerator.
                this.enumerator.Reset();
            }
        }

        #endregion
    }
}
