/*
 * Keeps the tables of an Oracle SELECT: one primary OracleSelectTable plus any number of cross,
 * inner and outer joins, each join bringing its own table. Every table's data schema is a key, or
 * is reached through an alias, in a notifying dictionary whose nodes pair the table with the
 * component that owns it. Each owner's SQL text and parameters sit in a CommandData: the primary
 * table's in its own field, each join's in a dictionary keyed by the join. Components store their
 * SQL through RegisterSql and RegisterParameter. ComponentSqlBuilder runs only while Changed is
 * set: it has the primary table and then every join build, concatenates the stored texts and
 * parameters in that order and hands them to the container. Adding, removing or re-pointing a
 * component updates both maps and sets Changed, so the next build starts over.
 */
namespace Telremex.Data.OracleClient {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using Telremex.Collections;
    using Telremex.Collections.Generic;
    using Telremex.Data.Common;

    /// <summary>
    /// 表示用于存储 Oracle 数据表的组件的集合。
    /// </summary>
    public class OracleSelectTableCollection : RelationTableCollection {
        
        /// <summary>
        /// Forwards subscriptions straight to the schema-to-node dictionary, so handlers hear of
        /// that dictionary's changes, such as the key swaps made when the primary table is replaced
        /// or a join's table changes.
        /// </summary>
        internal event NotifyCollectionChangedEventHandler 事件内容为Oracle数据表 {
            add { 组件与关系节点映射.CollectionChanged += value; }
            remove { 组件与关系节点映射.CollectionChanged -= value; }
        }

        /// <summary>
        /// Maps each table's data schema to the node pairing that table with the component that
        /// owns it; an alias can stand in for a schema. The primary table and each join's table
        /// have one entry apiece, and AddComponent refuses a join whose schema is already present.
        /// </summary>
        private 不能插入重复项字典<object, OracleSelectTableCollection .关系节点 > 组件与关系节点映射;

        /// <summary>
        /// Data schema of the primary table; GetFirstDataSchema returns it, and it is the key
        /// removed when the primary table is replaced or removed.
        /// </summary>
        private object 关键字段描述;

        /// <summary>
        /// The primary table, or null when none is set; only one is held at a time, and a new one
        /// replaces the old.
        /// </summary>
        private ISqlComponent 第一个Oracle数据表;

        /// <summary>
        /// SQL text and parameters registered by the primary table; created lazily when the first
        /// primary table is added and kept across replacements.
        /// </summary>
        private CommandData 命令与参数;

        /// <summary>
        /// SQL text and parameters registered by each join, keyed by the join itself; its keys are
        /// exactly the joins this collection holds, and its enumeration order is the order in which
        /// joins are built and emitted.
        /// </summary>
        private Dictionary<ISqlComponent , CommandData > 组件命令与参数映射;

        /// <summary>
        /// Scratch list of SQL texts, rebuilt on each ComponentSqlBuilder run; InitInstance fills
        /// it with a SqlTextList, whose ToString gives the text handed to the container.
        /// </summary>
        private NotifyList<string> 命令文本集合;

        /// <summary>
        /// Scratch list of all parameters, rebuilt alongside the text list on each build.
        /// </summary>
        private ParameterCollection 参数集合;

        /// <summary>
        /// 获取指定数据结构的 OracleSelectTable 对象。
        /// </summary>
        /// <param name="dataSchema">要获取的数据结构的 OracleSelectTable 对象的数据结构。</param>
        /// <returns>代表指定数据结构的 OracleSelectTable 对象。</returns>
        public OracleSelectTable this[object dataSchema] {
            // Yields null when the argument matches neither a schema key nor an alias.
            get { return GetTableComponent(dataSchema) as OracleSelectTable ; }
        }

        /// <summary>
        /// 初始化 Telremex.Data.OracleClient.OracleSelectTableCollection 类的实例。
        /// </summary>
        /// <param name="container">OracleSelectTableCollection 对象的容器 ISqlContainer 对象。</param>
        public OracleSelectTableCollection(ISqlContainer container):base (container) {
            // The maps and scratch lists exist only after this call, so every other member relies
            // on it having run.
            InitInstance();
        }

        /// <summary>
        /// 清除集合的内容。
        /// </summary>
        public void Clear() {
            // Detaches the Site of every owning component, meaning the primary table and each
            // join, before both maps are emptied.
            List<关系节点 > list = new List<关系节点 > (组件与关系节点映射.Values);
            for (int i = 0; i < list.Count; i++) {
                list[i].父组件.Site = null;
            }
            组件命令与参数映射.Clear();
            组件与关系节点映射.Clear();
            // With the maps already empty, this only clears the primary table and its schema and
            // sets Changed. When no primary table is set, null matches neither branch of
            // RemoveComponent, which returns false and leaves Changed alone.
            RemoveComponent(第一个Oracle数据表);
        }

        /// <summary>
        /// 确定集合是否包含具有指定 dataSchema 的 OracleSelectTable 对象。
        /// </summary>
        /// <param name="dataSchema">要在集合中定位的 OracleSelectTable 对象的数据结构。</param>
        /// <returns>如果集合包含具有指定 dataSchema 的 OracleSelectTable 对象，则为 true；否则为 false。</returns>
        public bool Contains(object dataSchema) {
            // ContainsKey is overridden to accept aliases too, so an alias also returns true.
            return 组件与关系节点映射.ContainsKey(dataSchema);
        }

        /// <summary>
        /// 从集合中移除具有指定 dataSchema 的 OracleSelectTable 对象。
        /// </summary>
        /// <param name="dataSchema">要移除的 OracleSelectTable 对象的数据结构。</param>
        /// <returns>如果成功移除 OracleSelectTable 对象，则为 true；否则为 false。如果在集合中找不到此 OracleSelectTable 对象，此方法也会返回 false。</returns>
        public bool Remove(object dataSchema) {
            bool success = false;
            // Looks the node up by key or alias. The component removed is the node's owner: the
            // table itself for the primary table, the join for a join's table.
            关系节点 node = Contains(dataSchema) ? 组件与关系节点映射[dataSchema] : null;
            if (node != null) {
                // Removing by a join's table schema therefore removes the whole join together with
                // its SQL.
                success = RemoveComponent(node.父组件);
            }
            return success;
        }

        /// <summary>
        /// 基于指定的数据结构创建一个新的 Telremex.Data.OracleClient.OracleCrossJoin 对象。
        /// </summary>
        /// <param name="dataSchema"> Telremex.Data.OracleClient.OracleCrossJoin 对象的数据结构。</param>
        /// <returns>一个新的 Telremex.Data.OracleClient.OracleCrossJoin 的对象，具有指定的数据结构。</returns>
        public OracleCrossJoin CrossJoin(object dataSchema) {
            // The new join receives this collection as its owner.
            return CreateCrossJoin(dataSchema) as OracleCrossJoin ;
        }

        /// <summary>
        /// 基于指定的数据结构创建一个新的 Telremex.Data.OracleClient.OracleInnerJoin 对象。
        /// </summary>
        /// <param name="dataSchema"> Telremex.Data.OracleClient.OracleInnerJoin 对象的数据结构。</param>
        /// <returns>一个新的 Telremex.Data.OracleClient.OracleInnerJoin 的对象，具有指定的数据结构。</returns>
        public OracleInnerJoin InnerJoin(object dataSchema) {
            return CreateInnerJoin(dataSchema) as OracleInnerJoin ;
        }

        /// <summary>
        /// 基于指定的数据结构创建一个新的左外连接的 Telremex.Data.OracleClient.OracleOuterJoin 对象。
        /// </summary>
        /// <param name="dataSchema"> Telremex.Data.OracleClient.OracleOuterJoin 对象的数据结构。</param>
        /// <returns>一个左外连接的 Telremex.Data.OracleClient.OracleOuterJoin 的对象，具有指定的数据结构。</returns>
        public OracleOuterJoin LeftOuterJoin(object dataSchema) {
            return CreateLeftOuterJoin(dataSchema ) as OracleOuterJoin ;
        }
        /// <summary>
        /// 基于指定的数据结构创建一个新的右外连接的 Telremex.Data.OracleClient.OracleOuterJoin 对象。
        /// </summary>
        /// <param name="dataSchema"> Telremex.Data.OracleClient.OracleOuterJoin 对象的数据结构。</param>
        /// <returns>一个右外连接的 Telremex.Data.OracleClient.OracleOuterJoin 的对象，具有指定的数据结构。</returns>
        public OracleOuterJoin RightOuterJoin(object dataSchema) {
            return CreateRightOuterJoin(dataSchema) as OracleOuterJoin ;
        }
        /// <summary>
        /// 基于指定的数据结构创建一个新的全外连接的 Telremex.Data.OracleClient.OracleOuterJoin 对象。
        /// </summary>
        /// <param name="dataSchema"> Telremex.Data.OracleClient.OracleOuterJoin 对象的数据结构。</param>
        /// <returns>一个全外连接的 Telremex.Data.OracleClient.OracleOuterJoin 的对象，具有指定的数据结构。</returns>
        public OracleOuterJoin FullOuterJoin(object dataSchema) {
            return CreateFullOuterJoin(dataSchema) as OracleOuterJoin ;
        }

        /// <summary>
        /// 获取执行表示集合中的元素的 IEnumerator 对象。
        /// </summary>
        /// <returns>执行表示此基集合中的元素的 IEnumerator 对象。</returns>
        public override IEnumerator GetEnumerator() {
            return new Enumerator(组件与关系节点映射);
        }

        /// <summary>
        /// 基于指定的连接类型和数据类型创建一个新的 Telremex.Data.OracleClient.OracleOuterJoin 对象。
        /// </summary>
        /// <param name="joinType"> Telremex.Data.OracleClient.OracleOuterJoin 对象的连接类型。</param>
        /// <param name="dataSchema"> Telremex.Data.OracleClient.OracleOuterJoin 对象的数据结构。</param>
        /// <returns>一个具有指定连接类型和数据结构的 Telremex.Data.OracleClient.OracleOuterJoin 的对象。</returns>
        protected virtual OracleOuterJoin CreateOuterJoin(OuterJoinType joinType, object dataSchema) {
            // Derived classes can override this to supply a different OuterJoin; the left, right
            // and full outer join methods all funnel here with their join type.
            return new OracleOuterJoin(joinType, dataSchema, this);
        }

        /// <summary>
        /// 将指定的 ISqlComponent 对象插入到属于该集合元素的集合中。
        /// </summary>
        /// <param name="component">要添加的 ISqlComponent 对象。</param>
        protected override void AddComponent(ISqlComponent component) {
            // Three cases: an OracleSelectTable becomes the primary table, a cross, inner or outer
            // join is added beside it, and any other component throws DataError_17.
            if (component is OracleSelectTable ) {
                // Adding the current primary table again is a no-op.
                if (第一个Oracle数据表 != component) {
                    OracleSelectTable table = component as OracleSelectTable ;
                    // For the primary table, the node's table and its owner are the same object.
                    关系节点 node = new 关系节点();
                    node.组件 = table;
                    node.父组件 = table;

                    第一个Oracle数据表 = component;
                    第一个Oracle数据表.Site = CreateSqlSite(第一个Oracle数据表);
                    // Created once and reused, so a replaced primary table's registered text stays
                    // until the new table registers its own.
                    if (命令与参数 == null) {
                        命令与参数 = new CommandData();
                    }
                    // If the schema is already a key or alias, its node is overwritten in place;
                    // otherwise the previous primary schema's entry is dropped and the new schema
                    // added. Example: when primary A is replaced by a table with schema B, entry A
                    // is removed, B is added and 关键字段描述 becomes B.
                    if (组件与关系节点映射.ContainsKey(table.DataSchema)) {
                        组件与关系节点映射[table.DataSchema] = node;
                    } else {
                        if (关键字段描述 != null && 组件与关系节点映射.ContainsKey (关键字段描述)) {
                            组件与关系节点映射.Remove(关键字段描述);
                        }
                        组件与关系节点映射.Add(table.DataSchema, node);
                    }
                    关键字段描述 = table.DataSchema;
                    Changed = true;
                }
            } else if (component is OracleCrossJoin  || component is OracleInnerJoin || component is OracleOuterJoin) {
                // A join already held is ignored, so adding it twice leaves a single entry.
                if (组件命令与参数映射.ContainsKey(component) == false) {
                    IJoin join = component as IJoin;
                    关系节点 node = new 关系节点();
                    node.组件 = join.TableComponent as OracleSelectTable ;
                    node.父组件 = join;
                    // A join may not bring a table whose schema, or an alias of it, is already
                    // present, including the primary table's, so each schema appears once. The
                    // check runs before either map is touched, so a refused join leaves no partial
                    // entry.
                    if (组件与关系节点映射.ContainsKey(((IDataEntity)join.TableComponent).DataSchema)) {
                        throw this.GetDataFactory().CreateSqlObjectException(R.DataError_16, null);
                    } else {
                        组件与关系节点映射.Add(((IDataEntity)join.TableComponent).DataSchema, node);
                        组件命令与参数映射.Add(component, new CommandData());
                    }
                    component.Site = this.CreateSqlSite(component);
                    Changed = true;
                }
            } else {
                throw this.GetDataFactory().CreateSqlObjectException(R.DataError_17, null);
            }
        }

        /// <summary>
        /// 检查集合中是否包含特定的 ISqlComponent 对象。
        /// </summary>
        /// <param name="component">要检查的 ISqlComponent 对象。</param>
        /// <returns>如果集合包含该特定的 ISqlComponent 对象，则为 true，否则为 false。</returns>
        protected override bool ContainsComponent(ISqlComponent component) {
            if (component == null) {
                return false;
            }
            // Only the primary table and the joins count as components here; a table inside a join
            // is reached through its schema, not through this test.
            return 第一个Oracle数据表 == component || 组件命令与参数映射.ContainsKey(component);
        }

        /// <summary>
        /// 从集合中移除特定的 ISqlComponent 对象。
        /// </summary>
        /// <param name="component">要移除的 ISqlComponent 对象。</param>
        /// <returns>如果成功移除该特定的 ISqlComponent 对象，则为 true，否则为 false。</returns>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool success = false;
            // This branch removes only the current primary table; any other OracleSelectTable,
            // such as a join's table, falls through both branches and returns false.
            if (component is OracleSelectTable && 第一个Oracle数据表 == component) {
                第一个Oracle数据表 = null;
                // The primary entry is removed under the stored schema, not under the table's
                // current DataSchema.
                组件与关系节点映射.Remove(关键字段描述);
                关键字段描述 = null;
                success = true;
            } else if (component is IJoin && 组件命令与参数映射.ContainsKey(component)) {
                // A join's entries leave both maps; its table's entry is looked up by that table's
                // DataSchema at the moment of removal.
                success = 组件命令与参数映射.Remove(component);
                if (success) {
                    IJoin join = component as IJoin;
                    组件与关系节点映射.Remove(((IDataEntity)join.TableComponent).DataSchema);
                }
            }
            // Only an actual removal detaches the Site and marks the collection for rebuilding.
            if (success) {
                if (component.Site != null) {
                    component.Site = null;
                }
                Changed = true;
            }
            return success;
        }

        /// <summary>
        /// 将指定的 ISqlComponent 对象的 Sql 语句注册到集合中。
        /// </summary>
        /// <param name="component">ISqlComponent 对象。</param>
        /// <param name="sql">Sql 语句字符串。</param>
        /// <returns>如果集合包含指定的 ISqlComponent 对象，则为 true；否则为 false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql) {
            bool success = false;
            // The primary table's text goes into its own CommandData and a join's into its entry;
            // for any other component the text is dropped and false returned. ComponentSqlBuilder
            // later reads these stored texts.
            if (第一个Oracle数据表 == component) {                
                success = true;
                命令与参数.SqlText = sql;
            } else {
                success =组件命令与参数映射.ContainsKey(component);
                if (success) {
                    组件命令与参数映射[component].SqlText = sql;
                }
            }

            return success;
        }

        /// <summary>
        /// 将指定的 ISqlComponent 对象的 IDataParameter[] 数组对象注册到集合中。
        /// </summary>
        /// <param name="component">ISqlComponent 对象。</param>
        /// <param name="parameters">IDataParameter[] 数组对象。</param>
        /// <returns>如果集合包含指定的 ISqlComponent 对象，则为 true；否则为 false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool success = false;
            if (第一个Oracle数据表 == component) {
                // The new parameters replace whatever the component registered before, so repeated
                // builds don't pile up duplicates.
                命令与参数.Parameters.Clear();
                命令与参数.Parameters.AddRange(parameters);
                success = true;
            } else {
                success = 组件命令与参数映射.ContainsKey(component);
                if (success) {
                    组件命令与参数映射[component].Parameters.Clear();
                    组件命令与参数映射[component].Parameters.AddRange(parameters);
                }
            }
            return success;
        }

        /// <summary>
        /// 当组件状态包含有更改项时，向集合中的所有组件广播通知。
        /// </summary>
        /// <param name="component">产生更改项的 ISqlComponent 组件。</param>
        /// <param name="arg">一个 SqlComponentChangedEventArgs 对象，该对象包含有关更改的项及其在集合中位置的数据。</param>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            // Only joins held here get special handling; tables, unknown components and a null
            // argument go to the base broadcast.
            if (component is OracleCrossJoin  || component is OracleInnerJoin || component is OracleOuterJoin) {
                if (arg != null && 组件命令与参数映射.ContainsKey(component)) {
                    // When a join switches table, its node moves from the old value's key to the
                    // new value's key. Example: when join J is re-pointed from schema A to schema
                    // B, the node under A is removed, its table set to J's current table and
                    // stored under B. A null new value just drops the old entry.
                    if (arg.PropertyName .Equals ("TableComponent")) {
                        关系节点 node = null;
                        if (组件与关系节点映射.ContainsKey(arg.OldValue)) {
                            node = 组件与关系节点映射[arg.OldValue];
                            组件与关系节点映射.Remove(arg.OldValue);
                        }
                        if (arg.NewValue != null) {
                            // If the old value had no entry, a fresh node owned by the join is
                            // made.
                            if (node == null) {
                                node = new 关系节点();
                                node.父组件 = component;
                            }
                            node.组件 = ((IJoin)component).TableComponent as OracleSelectTable ;
                            组件与关系节点映射.Add(arg.NewValue, node);                       
                        }
                    } else {
                        // Any other property change of a join is passed to 组件发生了变化 with a null
                        // argument, and the return below skips the base broadcast.
                        this.组件发生了变化(component, null);
                    }
                    return;
                }
            }
            base.BroadcastComponentChanged(component, arg);
        }

        /// <summary>
        /// 收集和处理所有组件的数据，形成描述集合中所有组件信息的 Sql 语句。
        /// </summary>
        /// <returns>如果集合生成了 Sql 语句则为 true；否则为 false。</returns>
        protected override bool ComponentSqlBuilder() {
            bool layout = true;
            if (Changed) {
                ISqlContainer container = this.GetSqlContainer();
                // A build needs both a first schema and a primary table; otherwise a
                // NullReferenceException with R.DataError_18 is thrown before anything is cleared.
                if (FirstDataSchema == null || 第一个Oracle数据表 == null) {
                    throw new NullReferenceException(R.DataError_18);
                }
                // The scratch lists are emptied up front, so after a failed build they hold
                // nothing from the previous run.
                命令文本集合.Clear();
                参数集合.Clear();

                // The primary table builds first and each join after it, stopping at the first
                // failure; a failure leaves the container untouched and Changed set.
                layout = 第一个Oracle数据表.SqlBuilder();
                if (layout) {
                    foreach (ISqlComponent join in 组件命令与参数映射.Keys) {
                        layout = join.SqlBuilder();
                        if (layout == false) {
                            break;
                        }
                    }
                }
                if (layout) {
                    // Output order is the primary table's text and parameters, then each join's in
                    // dictionary order. The primary text is added even when empty, but empty join
                    // texts are skipped. Example: with primary text T and join texts J1 and empty,
                    // the text list is T, J1, and the parameters follow the same order.
                    命令文本集合.Add(命令与参数.SqlText);
                    参数集合.AddRange(命令与参数.Parameters);
                    foreach (KeyValuePair<ISqlComponent, CommandData> pair in 组件命令与参数映射) {
                        if (string.IsNullOrEmpty(pair.Value.SqlText) == false) {
                            命令文本集合.Add(pair.Value.SqlText);
                        }
                        if (pair.Value.Parameters != null) {
                            参数集合.AddRange(pair.Value.Parameters);
                        }
                    }
                    if (container != null) {
                        // Without a container the build still succeeds, but the result stays only
                        // in the scratch lists.
                        container.RegisterSql(this, 命令文本集合.ToString());
                        container.RegisterParameter(this, 参数集合.ToArray());
                    }
                }

                // Changed is reset only when building succeeded, so a failed build is tried again
                // on the next call.
                if (layout) {
                    Changed = false;
                }
            } else {
                // An unchanged collection reports success without rebuilding or re-registering.
                layout = true;
            }
            return layout;
        }

        /// <summary>
        /// 获取集合中具有 Site 的所有组件。
        /// </summary>
        /// <returns>集合中具有 Site 的 SqlComponentCollection 组件集。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            List<ISqlComponent> components = new List<ISqlComponent>();
            // The primary table comes first, then the joins in dictionary order, matching the
            // order used by ComponentSqlBuilder.
            if (第一个Oracle数据表 != null) {
                components.Add(第一个Oracle数据表);
            }
            if (组件命令与参数映射 != null) {
                foreach (ISqlComponent component in 组件命令与参数映射.Keys) {
                    if (component != null) {
                        components.Add(component);
                    }
                }
            }
            return new SqlComponentCollection(components.ToArray());
        }

        /// <summary>
        /// 获取指定数据结构的 Telremex.Data.Common.TableComponent 组件。
        /// </summary>
        /// <param name="dataSchema">Telremex.Data.Common.TableComponent 组件的数据结构。</param>
        /// <returns>如果集合中存在具有指定数据结构的 Telremex.Data.Common.TableComponent 组件，则为该组件；
        /// 否则为 null。</returns>
        protected override TableComponent GetTableComponent(object dataSchema) {
            关系节点 node = null;
            TableComponent component = null;
            // Key or alias lookup; it yields the node's table, which for a join's entry is the
            // join's table rather than the join.
            if (组件与关系节点映射.ContainsKey(dataSchema)) {
                node = 组件与关系节点映射[dataSchema];
                if (node != null) {
                    component = node.组件;
                }                
            }
            return component;
        }

        /// <summary>
        /// 获取集合中第一个组件的数据结构。
        /// </summary>
        /// <returns>集合中第一个组件的数据结构。</returns>
        protected override object GetFirstDataSchema() {
            // The stored primary schema, which SetFirstDataSchema may set before any table for it
            // exists.
            return 关键字段描述;
        }

        /// <summary>
        /// 获取集合的 DataFactory 对象。
        /// </summary>
        /// <returns>集合的 DataFactory 对象。</returns>
        protected override DataFactory GetDataFactory() {
            // Every factory call in this collection, both for exceptions and for table creation,
            // goes through this shared instance.
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// 设置集合的第一个组件的数据结构，该组件是集合的核心组件。
        /// </summary>
        /// <param name="dataSchema">集合的第一个组件的数据结构。</param>
        protected override void SetFirstDataSchema(object dataSchema) {
            // The schemas are compared by reference on object, so a distinct but equal schema
            // object still counts as a change. A change wipes every table and join, stores the new
            // schema and passes it with this collection to the factory's CreateTableForm; null
            // just leaves the collection empty. Changed is set in both cases.
            if (关键字段描述 != dataSchema) {
                Clear();
                关键字段描述 = dataSchema;
                if (dataSchema != null) {
                    GetDataFactory().CreateTableForm(dataSchema, this);
                }
                Changed = true;
            }
        }

        /// <summary>
        /// 基于指定的数据结构创建一个新的 Telremex.Data.Common.CrossJoin 对象。
        /// </summary>
        /// <param name="dataSchema"> Telremex.Data.Common.CrossJoin 对象的数据结构。</param>
        /// <returns>一个新的 Telremex.Data.Common.CrossJoin 的对象，具有集合可用的数据结构。</returns>
        protected override CrossJoin CreateCrossJoin(object dataSchema) {
            return new OracleCrossJoin(dataSchema, this);
        }

        /// <summary>
        /// 基于指定的数据结构创建一个新的 Telremex.Data.Common.InnerJoin 对象。
        /// </summary>
        /// <param name="dataSchema"> Telremex.Data.Common.InnerJoin 对象的数据结构。</param>
        /// <returns>一个新的 Telremex.Data.Common.InnerJoin 的对象，具有具有集合可用的数据结构。</returns>
        protected override InnerJoin CreateInnerJoin(object dataSchema) {
            return new OracleInnerJoin(dataSchema, this);
        }
        /// <summary>
        /// 基于指定的数据结构创建一个新的 Telremex.Data.Common.OuterJoin 的对象，该集合含有 左外连接 类型的 Telremex.Data.Common.OuterJoin 对象。
        /// </summary>
        /// <param name="dataSchema">Telremex.Data.Common.OuterJoin 对象的数据结构。</param>
        /// <returns>一个新的 Telremex.Data.Common.OuterJoin 的对象，它以 <paramref name="dataSchema"/> 作为数据结构并且具有集合可用的 左外连接 类型。</returns>
        protected override OuterJoin CreateLeftOuterJoin(object dataSchema) {
            // Each outer join kind goes through the virtual CreateOuterJoin with its join type.
            return CreateOuterJoin(OuterJoinType.LeftOuterJoin , dataSchema);
        }
        /// <summary>
        /// 基于指定的数据结建并返回一个新的右出连接Telremex.Data.Common.OuterJoin对象。
        /// </summary>
        /// <param name="dataSchema">Telremex.Data.Common.OuterJoin对象的数据结构。</param>
        /// <returns>一个新的Telremex.Data.Common.OuterJoin的对象，它以 <paramref name="dataSchema"/> 为数据结构并且具有右外连接类型。</returns>
        protected override OuterJoin CreateRightOuterJoin(object dataSchema) {
            return CreateOuterJoin(OuterJoinType.RightOuterJoin, dataSchema);
        }
        /// <summary>
        /// 基于指定的数据结建并返回一个新的全外连接Telremex.Data.Common.OuterJoin对象。
        /// </summary>
        /// <param name="dataSchema">Telremex.Data.Common.OuterJoin对象的数据结构。</param>
        /// <returns>一个新的Telremex.Data.Common.OuterJoin的对象，它以 <paramref name="dataSchema"/> 为数据结构并且具有全外连接类型。</returns>
        protected override OuterJoin CreateFullOuterJoin(object dataSchema) {
            return CreateOuterJoin(OuterJoinType.FullOuterJoin, dataSchema);
        }

        /// <summary>
        /// 为指定数据结构的组件添加一个别名。
        /// </summary>
        /// <param name="dataSchema">已在集合中的数据结构。</param>
        /// <param name="alias">该数据结构的别名。</param>
        internal void 添加别名(object dataSchema, object alias) {
            // The schema must already be a primary key of the map, not an alias. A null alias
            // throws ArgumentNullException, and a repeated alias throws from Dictionary.Add.
            组件与关系节点映射.添加别名(dataSchema, alias);
        }

        /// <summary>
        /// 清除所有别名。
        /// </summary>
        internal void 清除别名() {
            组件与关系节点映射.清除别名();
        }

        /// <summary>
        /// 确定集合是否包含指定的别名。
        /// </summary>
        /// <param name="alias">要查找的别名。</param>
        /// <returns>如果包含该别名，则为 true；否则为 false。</returns>
        internal bool 包含别名(object alias) {
            return 组件与关系节点映射.包含别名(alias);
        }

        /// <summary>
        /// 移除指定的别名。
        /// </summary>
        /// <param name="alias">要移除的别名。</param>
        /// <returns>如果成功移除该别名，则为 true；否则为 false。</returns>
        internal bool 移除别名(object alias) {
            return 组件与关系节点映射.移除别名(alias);
        }
        
        /// <summary>
        /// 初始化集合使用的内部存储。
        /// </summary>
        protected virtual void InitInstance() {
            // 命令与参数 is left null here; AddComponent creates it when the first primary table
            // arrives.
            组件与关系节点映射 = new 不能插入重复项字典<object, OracleSelectTableCollection.关系节点 >();
            组件命令与参数映射 = new Dictionary<ISqlComponent, CommandData>();
            // A SqlTextList is stored in the NotifyList<string> field, and its ToString supplies
            // the combined SQL.
            命令文本集合 = new SqlTextList();
            参数集合 = new ParameterCollection();
        }
        
        /// <summary>
        /// Linear scan, using Equals, for the schema whose node is owned by the given component; it
        /// returns the first match, or null when there is none.
        /// </summary>
        private object 获取组件键值(ISqlComponent component) {
            object key = null;
            foreach (KeyValuePair<object, OracleSelectTableCollection.关系节点 > pair in 组件与关系节点映射) {
                if (pair.Value.父组件.Equals (component)) {
                    key = pair.Key;
                    break;
                }
            }
            return key;
        }

        /// <summary>
        /// Telremex.Data.OracleClient.OracleSelectTableCollection 类 的枚举器。
        /// </summary>
        private sealed class Enumerator : IEnumerator<OracleSelectTable > {
            /// <summary>
            /// Walks the schema map live and yields each node's table, so the primary table and
            /// every join's table are enumerated, but never the joins themselves.
            /// </summary>
            IDictionary<object, OracleSelectTableCollection .关系节点 > tables;
            IEnumerator<KeyValuePair<object, OracleSelectTableCollection .关系节点 >> enumerator;

            /// <summary>
            /// 初始化 Telremex.Data.OracleClient.OracleSelectTableCollection.Enumerator 类的实例。
            /// </summary>
            /// <param name="tables">用于 Telremex.Data.OracleClient.OracleSelectTableCollection.Enumerator 的数据表字典。</param>
            public Enumerator(IDictionary<object, OracleSelectTableCollection .关系节点 > tables) {
                this.tables = tables;
                enumerator = tables.GetEnumerator();
            }

            // 获取位于枚举数当前位置的 Telremex.Data.OracleClient.OracleSelectTable 对象。
            OracleSelectTable IEnumerator<OracleSelectTable>.Current {
                get { return enumerator.Current.Value.组件; }
            }

            void IDisposable.Dispose() {
                tables = null;
            }

            // 获取位于枚举数当前位置的对象。
            object IEnumerator.Current {
                get { return enumerator.Current.Value.组件; }
            }

            // 将枚举数前进到集合的下一个元素。
            bool IEnumerator.MoveNext() {
                return enumerator.MoveNext();
            }

            // 将枚举数设置为其初始位置，该位置位于集合中的第一个元素之前。
            void IEnumerator.Reset() {
                enumerator.Reset();
            }
        }

        /// <summary>
        /// 除主键外还可以通过别名访问元素的字典。
        /// </summary>
        private class 不能插入重复项字典<TKey, TValue> : NotifyDictionary <TKey, TValue> {

            /// <summary>
            /// Maps each alias to the primary key it stands for. Aliases always point at primary
            /// keys, never at other aliases, because 添加别名 checks its target with the base
            /// ContainsKey; lookups try the primary key first and the alias second.
            /// </summary>
            private Dictionary<object, TKey> aliasDictionary;

            /// <summary>
            /// 初始化字典的实例。
            /// </summary>
            public 不能插入重复项字典() {
                初始化();
            }
           
            /// <summary>
            /// 确定字典是否包含指定的键或别名。
            /// </summary>
            /// <param name="key">要查找的键或别名。</param>
            /// <returns>如果包含该键或别名，则为 true；否则为 false。</returns>
            public override bool ContainsKey(TKey key) {
                // A value present both as a primary key and as an alias resolves to the primary
                // key.
                bool contain = base.ContainsKey(key);
                if (contain == false) {
                    contain = aliasDictionary.ContainsKey(key);
                }
                return contain;
            }
           
            /// <summary>
            /// 获取指定键或别名在字典中的位置。
            /// </summary>
            /// <param name="dataSchema">要查找的键或别名。</param>
            /// <returns>找到时为位置；否则为 -1。</returns>
            public override int IndexOf(TKey dataSchema) {
                // Scans every key and keeps the last match, giving the position among primary keys
                // of the key itself or of the key an alias points to. Example: with keys A, B, C
                // and alias X for B, IndexOf(X) and IndexOf(B) both give 1; an unknown key gives
                // -1.
                int num = -1;
                int index = 0;
                TKey node = default(TKey);
                bool ok = aliasDictionary.TryGetValue(dataSchema, out node);
                foreach (TKey item in base.Keys) {
                    if (item.Equals(dataSchema) || (ok && item.Equals (node))) {
                        num = index;
                    }
                    index++;
                }                
                return num;
            }
            
            /// <summary>
            /// 查找具有指定键或别名的键值对。
            /// </summary>
            /// <param name="dataSchema">要查找的键或别名。</param>
            /// <returns>找到时为该键值对；否则为 null。</returns>
            public virtual KeyValuePair<TKey, TValue>? 查找键值对(TKey dataSchema) {
                // Returns the first pair whose key matches directly or through an alias, or null
                // when none does.
                TKey dataSchema2 = default(TKey);
                bool ok = aliasDictionary.TryGetValue(dataSchema, out dataSchema2);
                foreach (KeyValuePair<TKey, TValue> current in this) {
                    if (current.Key.Equals(dataSchema) || (ok && current.Key.Equals(dataSchema2))) {
                        return current;
                    }
                }
                return null;
            }

            /// <summary>
            /// 为已存在的键添加一个别名。
            /// </summary>
            /// <param name="oldKey">已存在的键。</param>
            /// <param name="newKey">别名。</param>
            public void 添加别名(TKey oldKey, object newKey) {
                if (newKey == null) {
                    throw new ArgumentNullException("newKey");
                }
                // base.ContainsKey ignores aliases, so an alias cannot be the target and lookups
                // stay one step deep; an unknown target throws ArgumentException.
                if (base.ContainsKey(oldKey)) {
                    aliasDictionary.Add(newKey, oldKey);
                } else {
                    throw new ArgumentException("Invalid primary key");
                }
            }

            /// <summary>
            /// 清除所有别名。
            /// </summary>
            public void 清除别名() {
                aliasDictionary.Clear();
            }

            /// <summary>
            /// 确定是否包含指定的别名。
            /// </summary>
            /// <param name="alias">要查找的别名。</param>
            /// <returns>如果包含该别名，则为 true；否则为 false。</returns>
            public bool 包含别名(object alias) {
                return aliasDictionary.ContainsKey(alias);
            }

            /// <summary>
            /// 移除指定的别名。
            /// </summary>
            /// <param name="alias">要移除的别名。</param>
            /// <returns>如果成功移除该别名，则为 true；否则为 false。</returns>
            public bool 移除别名(object alias) {
                return aliasDictionary.Remove(alias);
            }

            public override bool TryGetValue(TKey key, out TValue value) {
                TKey jj = key;
                if (base.ContainsKey(jj) == false) {
                    // A failed alias lookup sets jj to default(TKey), and that value is what is
                    // then looked up in the base dictionary.
                    aliasDictionary.TryGetValue(key, out jj);
                }
                return base.TryGetValue(jj, out value);                
            }

            /// <summary>
            /// 获取指定键或别名对应的值。
            /// </summary>
            /// <param name="key">键或别名。</param>
            /// <returns>对应的值。</returns>
            protected override TValue GetValue(TKey key) {
                TValue 情况2 = default(TValue);
                // Tries the primary key first, then the alias; a key that is neither throws
                // KeyNotFoundException naming it.
                if (base.ContainsKey(key)) {
                    情况2 = base.GetValue (key);
                } else if (aliasDictionary.ContainsKey(key)) {
                    TKey 情况32 = default(TKey);
                    bool ok = aliasDictionary.TryGetValue(key, out 情况32);
                    if (ok) {
                        情况2 = base.GetValue(情况32);
                    } else {
                        throw new KeyNotFoundException(key.ToString());
                    }
                } else {
                    throw new KeyNotFoundException(key.ToString());
                }
                return 情况2;
            }

            /// <summary>
            /// 设置指定键或别名对应的值。
            /// </summary>
            /// <param name="key">键或别名。</param>
            /// <param name="value">要设置的值。</param>
            protected override void SetValue(TKey key, TValue value) {
                // A key known neither as a primary key nor as an alias throws
                // KeyNotFoundException, so this setter cannot add new entries.
                if (ContainsKey(key)) {
                    base.SetValue(key, value);
                } else {
                    if (aliasDictionary.ContainsKey(key)) {
                        TKey 情况2 = default(TKey);
                        bool ok = aliasDictionary.TryGetValue(key, out 情况2);
                        if (ok) {
                            base.SetValue(情况2, value);
                        } else {
                            throw new KeyNotFoundException(key.ToString());
                        }
                    } else {
                        throw new KeyNotFoundException(key.ToString());
                    }
                }
            }
            
            private void 初始化() {
                aliasDictionary = new Dictionary<object, TKey>();
                // The dictionary listens to its own changes, so aliases are dropped together with
                // the keys they name.
                CollectionChanged += OnBaseCollectionChanged;
            }
            
            private void OnBaseCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
                // A reset clears every alias, and a removal drops each alias that points at a
                // removed key; other actions leave aliases alone. Example: with alias X for B,
                // removing B also removes X.
                if (e.Action == NotifyCollectionChangedAction.Reset) {
                    aliasDictionary.Clear();
                } else if (e.Action == NotifyCollectionChangedAction.Remove) {
                    // Aliases to drop are gathered first because a Dictionary can't be changed
                    // while it is being enumerated.
                    ArrayList list = new ArrayList();
                    foreach (KeyValuePair<TKey, TValue> oldItem in e.OldItems) {
                        foreach (KeyValuePair<object, TKey> item in aliasDictionary) {
                            if (item.Value.Equals(oldItem.Key)) {
                                list.Add(item.Key);
                            }
                        }
                        if (list.Count > 0) {
                            foreach (object key in list) {
                                aliasDictionary.Remove(key);
                            }
                            list.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 记录数据表组件及其所属组件的关系节点。
        /// </summary>
        protected internal class 关系节点 {

            /// <summary>
            /// 获取或设置数据表组件。
            /// </summary>
            public OracleSelectTable 组件 { 
                // The table reached through a schema: for the primary table it is the same object
                // as 父组件, and for a join it is the join's TableComponent.
                get; 
                set; 
            }
            /// <summary>
            /// 获取或设置数据表所属的组件。
            /// </summary>
            public ISqlComponent 父组件 { 
                // The component actually added to the collection, on which Remove and Clear act:
                // the primary table itself or the join.
                get; 
                set; 
            }
        }
    }
}
