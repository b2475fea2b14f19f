/*
 * Keeps the tables and joins of a select statement, one first table plus any number of cross,
 * inner or outer joins, each filed under the data schema of its table. A component enters through
 * AddComponent, receives a site from this collection, and reports its own SQL text and parameters
 * back through RegisterSql and RegisterParameter. The first table's output goes into selectCommand
 * and each join's into its own CommandData in sqlCommandSet. When Changed is set,
 * ComponentSqlBuilder asks the first table and then every join to build, joins the registered
 * pieces into one text and one parameter list, and registers them with the owning container. A
 * first table must be in place before building, and TableDictionary lets extra schema keys stand
 * for an existing entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;

namespace Telremex.Data.SqlClient
{
    /// <summary>
    /// SQL 关系表集定义类
    /// </summary>
    public class SqlSelectTableCollection : RelationTableCollection
    {
        /// <summary>
        /// 第一资料架构，第一关系表的资料架构
        /// </summary>
        private object firstDataSchema;

        /// <summary>
        /// 第一关系表的 SQL 组件
        /// </summary>
        private ISqlComponent firstComponent;

        /// <summary>
        /// SQL 命令
        /// 保存第一关系表的参数列表和 SQL 语句
        /// </summary>
        private CommandData selectCommand;

        /// <summary>
        /// 保存资料架构和关系表对应的关系表
        /// </summary>
        private TableDictionary<object, TableBinding> dataSchemaLookup;

        /// <summary>
        /// SQL 组件集，登记本集合中的连接组件
        /// 登记每个连接组件中的 SQL 语句和参数
        /// </summary>
        private Dictionary<ISqlComponent, CommandData> sqlCommandSet;

        /// <summary>
        /// 关系表集形成的 SQL 语句活
        /// </summary>
        private SqlTextBuilder sqlText;

        /// <summary>
        /// 关系表集形成的 SQL 参数列表
        /// </summary>
        private ParameterCollection parameters;

        /// <summary>
        /// 集合属性值变化事件定义
        /// </summary>
        internal event Telremex.Collections.NotifyCollectionChangedEventHandler CollectionChanged
        {
            // The event is forwarded to the schema lookup, so subscribers hear about entries being
            // added to or removed from the schema-to-table map, including the first table, but not
            // about property changes inside components.
            add
            {
                this.dataSchemaLookup.CollectionChanged += value;
            }
            remove
            {
                this.dataSchemaLookup.CollectionChanged -= value;
            }
        }

        /// <summary>
        /// 按资料架构索引的映象器
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>资料架构对应的关系表</returns>
        public SqlSelectTable this[object dataSchema]
        {
            get
            {
                // Gives null for an unknown schema, and also when the entry's table is not a
                // SqlSelectTable. A schema registered as an alias through ReplaceTable resolves to
                // the table of the schema it stands for.
                return GetTableComponent(dataSchema) as SqlSelectTable;
            }
        }

        /// <summary>
        /// SQL 关系表集的构造器
        /// </summary>
        /// <param name="container">关系集（集合）</param>
        public SqlSelectTableCollection(ISqlContainer container)
            : base(container)
        {
            // The lookup, the join map, the text builder and the parameter list stay null until
            // this call, so every other member depends on it having run.
            this.InitInstance();
        }

        /// <summary>
        /// 清空集合
        /// </summary>
        /// <remarks>
        /// 如果集合已有 SQL 语句，也清空已有的 SQL 语句
        /// </remarks>
        public void Clear()
        {
            // A snapshot of the bindings is taken so the loop below works on a list rather than
            // enumerating the lookup while sites are detached.
            List<TableBinding> tables = new List<TableBinding>(this.dataSchemaLookup.Values);
            for (int i = 0; i < tables.Count; i++)
            {
                // The first table's binding has the table itself as SqlJoin, so it is detached
                // here along with every join.
                tables[i].SqlJoin.Site = null;
            }
            this.sqlCommandSet.Clear();
            this.dataSchemaLookup.Clear();
            // After the maps are emptied, this resets firstComponent and firstDataSchema and sets
            // Changed; when there is no first table, the call finds nothing and returns false.
            this.RemoveComponent(this.firstComponent);
        }

        /// <summary>
        /// 确定对象资料架构定义的关系表是否存在于集合中
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>如果找到，为 true；否则为 false</returns>
        public bool Contains(object dataSchema)
        {
            return this.dataSchemaLookup.ContainsKey(dataSchema);
        }

        /// <summary>
        /// 从集合中移除指定资料架构的关系表
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>移除成功为 true，否则为 false</returns>
        public bool Remove(object dataSchema)
        {
            bool result = false;
            TableBinding sqlTableCommand = null;
            // ContainsKey and the indexer also accept alias keys, so removing by an alias removes
            // the component of the schema it points to.
            if (this.dataSchemaLookup.ContainsKey(dataSchema))
            {
                sqlTableCommand = this.dataSchemaLookup[dataSchema];
            }
            if (sqlTableCommand != null)
            {
                // For the first table, SqlJoin is the table itself, so this goes through the
                // first-table branch of RemoveComponent; for a join it goes through the join
                // branch. Example: schemas A (first) and B (inner join); Remove(B) drops B's
                // CommandData and lookup entry and leaves A untouched.
                result = RemoveComponent(sqlTableCommand.SqlJoin);
            }
            return result;
        }

        /// <summary>
        /// 创建指定资料架构的交叉连接，并加入到连接集中
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>SQL 交叉连接</returns>
        public SqlCrossJoin CrossJoin(object dataSchema)
        {
            // Goes through the protected factory, so a subclass that overrides CreateCrossJoin
            // changes what this returns; if the override yields something other than a
            // SqlCrossJoin, the cast gives null.
            return CreateCrossJoin(dataSchema) as SqlCrossJoin;
        }

        /// <summary>
        /// 创建指定资料架构的内部连接，并加入到连接集中
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>SQL 内部连接</returns>
        public SqlInnerJoin InnerJoin(object dataSchema)
        {
            // Same route as CrossJoin: the result is whatever CreateInnerJoin builds, or null if
            // that is not a SqlInnerJoin.
            return CreateInnerJoin(dataSchema) as SqlInnerJoin;
        }

        /// <summary>
        /// 创建指定资料架构的左外部连接，并加入到连接集中
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>SQL 左外部连接</returns>
        public SqlOuterJoin LeftOuterJoin(object dataSchema)
        {
            // Routes through CreateLeftOuterJoin and then CreateOuterJoin with OuterJoinType.Left.
            return CreateLeftOuterJoin(dataSchema) as SqlOuterJoin;
        }

        /// <summary>
        /// 创建指定资料架构的右外部连接，并加入到连接集中
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>SQL 右外部连接</returns>
        public SqlOuterJoin RightOuterJoin(object dataSchema)
        {
            // Routes through CreateRightOuterJoin and then CreateOuterJoin with
            // OuterJoinType.Right.
            return CreateRightOuterJoin(dataSchema) as SqlOuterJoin;
        }

        /// <summary>
        /// 创建指定资料架构的全外部连接，并加入到连接集中
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>SQL 全外部连接</returns>
        public SqlOuterJoin FullOuterJoin(object dataSchema)
        {
            // Routes through CreateFullOuterJoin and then CreateOuterJoin with OuterJoinType.Full.
            return CreateFullOuterJoin(dataSchema) as SqlOuterJoin;
        }

        /// <summary>
        /// 获取用来循环访问集合的枚举器
        /// </summary>
        /// <returns>集合的枚举数</returns>
        /// <remarks>
        /// 这个方法产生的枚举器只是遍历集合的关系表（SqlSelectTable），
        /// 不能遍历连接集。需要遍历关系表、连接集就用 GetSqlComponentCollection
        /// 方法得到 SqlComponentCollection
        /// </remarks>
        public override IEnumerator GetEnumerator()
        {
            // Yields the Table of each binding in the schema lookup, so the first table comes out
            // along with the join tables; a join whose table component is not a SqlSelectTable
            // yields null.
            return new TableEnumerator(this.dataSchemaLookup);
        }

        /// <summary>
        /// 创建指定资料架构的 SQL 外部连接
        /// </summary>
        /// <param name="joinType">外部连接类型</param>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>SQL 外部连接</returns>
        protected virtual SqlOuterJoin CreateOuterJoin(OuterJoinType joinType, object dataSchema)
        {
            // The left, right and full factories all come here, so overriding this one method
            // changes all three kinds of outer join.
            return new SqlOuterJoin(joinType, dataSchema, this);
        }

        /// <summary>
        /// 加入 SQL 组件到集合
        /// </summary>
        /// <param name="component">SQL 组件</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Three cases are handled: a SqlSelectTable becomes the first table, a cross, inner or
            // outer join is registered as a join, and any other component type is rejected with an
            // exception.
            if (component is SqlSelectTable)
            {
                // Adding the current first table again does nothing, and Changed is not set.
                if (this.firstComponent != component)
                {
                    SqlSelectTable table = component as SqlSelectTable;
                    TableBinding sqlTableCommand = new TableBinding();
                    sqlTableCommand.Table = table;
                    sqlTableCommand.SqlJoin = table;
                    // A different SqlSelectTable takes the first-table slot and gets a site
                    // created by this collection.
                    this.firstComponent = component;
                    this.firstComponent.Site = this.CreateSqlSite(this.firstComponent);
                    // selectCommand is created once and then reused by any later first table.
                    // RegisterSql and RegisterParameter write into it for the first component, so
                    // they rely on this having run.
                    if (this.selectCommand == null)
                    {
                        this.selectCommand = new CommandData();
                    }
                    // If the new table's schema is already a key, its binding is overwritten.
                    // Otherwise the old first schema's entry is removed before the new one is
                    // added. Example: the first table has schema A and a table with schema B is
                    // added, so {A} becomes {B} and firstDataSchema becomes B.
                    if (this.dataSchemaLookup.ContainsKey(table.DataSchema))
                    {
                        this.dataSchemaLookup[table.DataSchema] = sqlTableCommand;
                    }
                    else
                    {
                        if (this.firstDataSchema != null && this.dataSchemaLookup.ContainsKey(this.firstDataSchema))
                        {
                            this.dataSchemaLookup.Remove(this.firstDataSchema);
                        }
                        this.dataSchemaLookup.Add(table.DataSchema, sqlTableCommand);
                    }
                    this.firstDataSchema = table.DataSchema;
                    this.Changed = true;
                }
            }
            else if (component is SqlCrossJoin || component is SqlInnerJoin || component is SqlOuterJoin)
            {
                // Adding a join that is already registered is ignored without error.
                if (!this.sqlCommandSet.ContainsKey(component))
                {
                    IJoin join = component as IJoin;
                    TableBinding sqlTableCommand = new TableBinding();
                    // Table stays null when the join's table component is not a SqlSelectTable.
                    sqlTableCommand.Table = (join.TableComponent as SqlSelectTable);
                    sqlTableCommand.SqlJoin = join;
                    // Each schema maps to at most one table, and this check includes alias keys.
                    // It runs before anything is changed, so a failure leaves the collection as it
                    // was.
                    if (this.dataSchemaLookup.ContainsKey(join.TableComponent.DataSchema))
                    {
                        throw this.GetDataFactory().CreateSqlObjectException("无法指定重复的资料架构到关系表中。", null);
                    }
                    this.dataSchemaLookup.Add(join.TableComponent.DataSchema, sqlTableCommand);
                    // The join gets an empty CommandData, which its later RegisterSql and
                    // RegisterParameter calls fill in.
                    this.sqlCommandSet.Add(join, new CommandData());
                    component.Site = this.CreateSqlSite(component);
                    this.Changed = true;
                    return;
                }
            }
            else
            {
                // Any component other than a select table or one of the three join kinds is
                // rejected.
                throw this.GetDataFactory().CreateSqlObjectException("指定的无效的 SQL 组件。", null);
            }
        }

        /// <summary>
        /// 确定指定的 SQL 组件是否存在于集合中
        /// </summary>
        /// <param name="component">SQL 组件</param>
        /// <returns>
        /// 如果找到，为 true；否则为 false。
        /// 如果指定了空值（Visual Basic 中为 Nothing），则为 false
        /// </returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Only the current first table and registered joins count; null gives false, not an
            // exception.
            return component != null && (this.firstComponent == component || this.sqlCommandSet.ContainsKey(component));
        }

        /// <summary>
        /// 从集合中移除 SQL 组件
        /// </summary>
        /// <param name="component">SQL 组件</param>
        /// <returns>移除成功为 true；否则为 FALSE</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;
            // The first-table branch drops the lookup entry under firstDataSchema and clears both
            // first-table fields.
            if (component is SqlSelectTable && this.firstComponent == component)
            {
                this.firstComponent = null;
                this.dataSchemaLookup.Remove(this.firstDataSchema);
                this.firstDataSchema = null;
                result = true;
            }
            else if (component is IJoin && this.sqlCommandSet.ContainsKey(component))
            {
                // The join's lookup entry is removed under its table's current schema, which
                // BroadcastComponentChanged keeps in step when the join's table changes.
                result = this.sqlCommandSet.Remove(component);
                if (result)
                {
                    IJoin join = component as IJoin;
                    this.dataSchemaLookup.Remove(join.TableComponent.DataSchema);
                }
            }
            // The site is detached and Changed is set only when something was actually removed, so
            // the next build reassembles the text without this component.
            if (result)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                this.Changed = true;
            }
            return result;
        }

        /// <summary>
        /// 注册 SQL 组件中的 SQL 语句
        /// </summary>
        /// <param name="component">SQL 组件</param>
        /// <param name="sql">SQL 语句</param>
        /// <returns>注册成功为 true; 否则为 false</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            // The first component's text goes into selectCommand and each join's goes into its own
            // CommandData. A component that is not registered gets false, and its text is not
            // kept.
            if (this.firstComponent == component)
            {
                result = true;
                this.selectCommand.SqlText = sql;
            }
            else
            {
                result = this.sqlCommandSet.ContainsKey(component);
                if (result)
                {
                    this.sqlCommandSet[component].SqlText = sql;
                }
            }
            return result;
        }

        /// <summary>
        /// 注册 SQL 组件中的参数
        /// </summary>
        /// <param name="component">SQL 组件</param>
        /// <param name="parameters">参数集</param>
        /// <returns>注册成功为 true; 否则为 false</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;
            if (this.firstComponent == component)
            {
                // Existing parameters are cleared before the new ones are added, so registering
                // again replaces the list instead of appending to it.
                this.selectCommand.Parameters.Clear();
                this.selectCommand.Parameters.AddRange(parameters);
                result = true;
            }
            else
            {
                result = this.sqlCommandSet.ContainsKey(component);
                if (result)
                {
                    this.sqlCommandSet[component].Parameters.Clear();
                    this.sqlCommandSet[component].Parameters.AddRange(parameters);
                }
            }
            return result;
        }

        /// <summary>
        /// 广播 SQL 组件变化的消息
        /// </summary>
        /// <param name="component">SQL 组件</param>
        /// <param name="arg">SQL 组件变化参数定义的对象</param>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            // Changes from registered joins are handled here; everything else, including changes
            // from the first table, goes to the base class.
            if ((component is SqlCrossJoin || component is SqlInnerJoin || component is SqlOuterJoin)
                && arg != null && sqlCommandSet.ContainsKey((ISqlComponent)component))
            {
                // A change of the join's table component rekeys the lookup from the old schema to
                // the new one.
                if (arg.PropertyName.Equals("TableComponent"))
                {
                    TableBinding tableCommand = null;
                    // The existing binding is reused when there is one, so its SqlJoin link is
                    // kept; otherwise a new binding is created that points at this join.
                    if (dataSchemaLookup.ContainsKey(arg.OldValue))
                    {
                        tableCommand = dataSchemaLookup[arg.OldValue];
                        dataSchemaLookup.Remove(arg.OldValue);
                    }
                    if (arg.NewValue != null)
                    {
                        if (tableCommand == null)
                        {
                            tableCommand = new TableBinding();
                            tableCommand.SqlJoin = component;
                        }
                        // Table is refreshed from the join's current table component. Example: a
                        // join's table moves from schema X to Y, so entry X is removed and the
                        // same binding is added under Y; if NewValue is null, X is dropped and
                        // nothing is added.
                        tableCommand.Table = ((IJoin)component).TableComponent as SqlSelectTable;
                        dataSchemaLookup.Add(arg.NewValue, tableCommand);
                    }
                    // The rekeying is the whole handling for this property; the method returns
                    // without calling OnComponentChanged and without touching Changed.
                    return;
                }
                // Any other property change on a join is raised again through OnComponentChanged
                // with null arguments, and the base class is not called.
                this.OnComponentChanged(component, null);
                return;
            }
            base.BroadcastComponentChanged(component, arg);
        }

        /// <summary>
        /// 将 SQL 组件中的 SQL 语句和参数删除或重新组装到集合的 SQL 语句和参数中
        /// </summary>
        /// <returns>成功为 true; 否则为 false</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = true;
            // When Changed is false, nothing is rebuilt and the method reports success, leaving
            // the last registered text with the container.
            if (this.Changed)
            {
                ISqlContainer sqlContainer = this.GetSqlContainer();
                // Building needs a first schema and a first table component; without them this
                // throws before any state is touched.
                if (this.FirstDataSchema == null || this.firstComponent == null)
                {
                    throw new NullReferenceException("空的资料架构或 SQL 组件。");
                }
                // The accumulated text and parameters are emptied first, so each build starts over
                // rather than appending to the last one.
                this.sqlText.Clear();
                this.parameters.Clear();
                // Every component builds first. The assembly below reads only what has been
                // registered into selectCommand and sqlCommandSet.
                result = this.firstComponent.SqlBuilder();
                if (result)
                {
                    foreach (ISqlComponent current in this.sqlCommandSet.Keys)
                    {
                        result = current.SqlBuilder();
                        // The first failing join stops the loop; nothing is assembled and Changed
                        // stays true, so the next call tries again.
                        if (!result)
                        {
                            break;
                        }
                    }
                }
                if (result)
                {
                    // The first table's text is added as is, then each join's text if it is not
                    // empty, and parameter lists in the same order.
                    this.sqlText.Add(this.selectCommand.SqlText);
                    this.parameters.AddRange(this.selectCommand.Parameters);
                    foreach (KeyValuePair<ISqlComponent, CommandData> current2 in this.sqlCommandSet)
                    {
                        if (!string.IsNullOrEmpty(current2.Value.SqlText))
                        {
                            this.sqlText.Add(current2.Value.SqlText);
                        }
                        if (current2.Value.Parameters != null)
                        {
                            this.parameters.AddRange(current2.Value.Parameters);
                        }
                    }
                    // With no container, the text and parameters are built and kept in sqlText and
                    // parameters but not reported anywhere.
                    if (sqlContainer != null)
                    {
                        sqlContainer.RegisterSql(this, this.sqlText.ToString());
                        sqlContainer.RegisterParameter(this, this.parameters.ToArray());
                    }
                }
                // Changed is cleared only after a fully successful build.
                this.Changed = !result;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 获取 SQL 组件集，获取当前集合中的 SQL 组件，包括 SelectTable，CrossJoin，
        /// InnerJoin, OuterJoin
        /// </summary>
        /// <returns>SQL 组件集</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // The first table comes first, followed by the joins as the join map enumerates them;
            // null keys are skipped.
            List<ISqlComponent> components = new List<ISqlComponent>();
            if (this.firstComponent != null)
            {
                components.Add(this.firstComponent);
            }
            if (this.sqlCommandSet != null)
            {
                foreach (ISqlComponent current in this.sqlCommandSet.Keys)
                {
                    if (current != null)
                    {
                        components.Add(current);
                    }
                }
            }
            return new SqlComponentCollection(components.ToArray());
        }

        /// <summary>
        /// 获取指定资料架构对应的关系表
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>关系表</returns>
        protected override TableComponent GetTableComponent(object dataSchema)
        {
            TableBinding sqlTableCommand = null;
            TableComponent result = null;
            // ContainsKey and the indexer both resolve alias keys, so an alias returns the table
            // of the schema it stands for. An unknown schema gives null.
            if (this.dataSchemaLookup.ContainsKey(dataSchema))
            {
                sqlTableCommand = this.dataSchemaLookup[dataSchema];
                if (sqlTableCommand != null)
                {
                    result = sqlTableCommand.Table;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取关系集的第一资料架构
        /// </summary>
        /// <returns>第一资料架构</returns>
        protected override object GetFirstDataSchema()
        {
            return this.firstDataSchema;
        }

        /// <summary>
        /// 获取本关系集中的数据工厂类，由于 SQL 语言的数据库访问，返回的
        /// 对象是 SqlDataFactory 类型
        /// </summary>
        /// <returns>SQL 数据工厂类</returns>
        protected override DataFactory GetDataFactory()
        {
            // Every call returns the same SqlDataFactory instance.
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 指定第一个资料架构
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        protected override void SetFirstDataSchema(object dataSchema)
        {
            // The comparison is by reference, so an equal but distinct schema object still
            // triggers a reset.
            if (this.firstDataSchema != dataSchema)
            {
                // Changing the first schema clears the whole collection, joins included, and Clear
                // also sets firstDataSchema to null; the new value is assigned right after.
                this.Clear();
                this.firstDataSchema = dataSchema;
                if (dataSchema != null)
                {
                    // The data factory receives the schema together with this collection and
                    // creates the table for it.
                    this.GetDataFactory().CreateTableForm(dataSchema, this);
                }
                this.Changed = true;
            }
        }

        /// <summary>
        /// 创建指定结构的交叉连接，不加入到集合中
        /// </summary>
        /// <param name="dataSchema">附加表的资料架构</param>
        /// <returns>交叉连接组件</returns>
        protected override CrossJoin CreateCrossJoin(object dataSchema)
        {
            // Only the join object is built here, with this collection passed to it.
            return new SqlCrossJoin(dataSchema, this);
        }

        /// <summary>
        /// 创建指定结构的内部连接，不加入到集合中
        /// </summary>
        /// <param name="dataSchema">附加表的资料架构</param>
        /// <returns>内部连接组件</returns>
        protected override InnerJoin CreateInnerJoin(object dataSchema)
        {
            return new SqlInnerJoin(dataSchema, this);
        }

        /// <summary>
        /// 创建指定结构的左外部连接，不加入到集合中
        /// </summary>
        /// <param name="dataSchema">附加表的资料架构</param>
        /// <returns>外部连接组件</returns>
        protected override OuterJoin CreateLeftOuterJoin(object dataSchema)
        {
            return CreateOuterJoin(OuterJoinType.Left, dataSchema);
        }

        /// <summary>
        /// 创建指定结构的右外部连接，不加入到集合中
        /// </summary>
        /// <param name="dataSchema">附加表的资料架构</param>
        /// <returns>外部连接组件</returns>
        protected override OuterJoin CreateRightOuterJoin(object dataSchema)
        {
            return CreateOuterJoin(OuterJoinType.Right, dataSchema);
        }

        /// <summary>
        /// 创建指定结构的全外部连接，不加入到集合中
        /// </summary>
        /// <param name="dataSchema">附加表的资料架构</param>
        /// <returns>外部连接组件</returns>
        protected override OuterJoin CreateFullOuterJoin(object dataSchema)
        {
            return CreateOuterJoin(OuterJoinType.Full, dataSchema);
        }

        /// <summary>
        /// 为已有的资料架构登记另一个资料架构，两者指向同一个关系表
        /// </summary>
        /// <param name="oldDataSchema">已有的资料架构</param>
        /// <param name="newDataSchema">新的资料架构</param>
        internal void ReplaceTable(object oldDataSchema, object newDataSchema)
        {
            // oldDataSchema must be a primary key, not another alias, or ArgumentException is
            // thrown; a null newDataSchema throws ArgumentNullException, and registering the same
            // alias twice throws from Dictionary.Add.
            this.dataSchemaLookup.Replace(oldDataSchema, newDataSchema);
        }

        /// <summary>
        /// 清空登记的所有附加资料架构
        /// </summary>
        internal void ClearTables()
        {
            // Only alias keys are cleared; the primary schema entries and their tables stay.
            this.dataSchemaLookup.ClearEntries();
        }

        /// <summary>
        /// 确定是否登记了指定的附加资料架构
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>如果存在，为 true; 否则为 false</returns>
        internal bool ContainsTable(object dataSchema)
        {
            // Checks alias keys only, so a schema that is a primary key gives false here even
            // though Contains gives true.
            return this.dataSchemaLookup.ContainsEntry(dataSchema);
        }

        /// <summary>
        /// 移除登记的附加资料架构
        /// </summary>
        /// <param name="dataSchema">资料架构</param>
        /// <returns>如果找到，移除，为 true; 否则为 false</returns>
        internal bool RemoveTable(object dataSchema)
        {
            // Removes only the alias; the entry it pointed to is kept.
            return this.dataSchemaLookup.RemoveEntry(dataSchema);
        }

        #region 类体构造器

        /// <summary>
        /// 实例化类私有字段
        /// </summary>
        protected virtual void InitInstance()
        {
            // Subclasses that override this must still create all four objects, since the rest of
            // the class uses them without null checks.
            this.dataSchemaLookup = new TableDictionary<object, TableBinding>();
            this.sqlCommandSet = new Dictionary<ISqlComponent, CommandData>();
            this.sqlText = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        #endregion // 类体构造器

        #region SqlSelectTableCollection 类自定义函数

        /// <summary>
        /// 按关系表查找对应的资料架构
        /// </summary>
        /// <param name="tableComponent">关系表</param>
        /// <returns>资料架构</returns>
        private object FindDataSchema(ISqlComponent tableComponent)
        {
            object result = null;
            // A linear scan comparing each binding's SqlJoin with Equals; the first match's key is
            // returned, or null if there is none.
            foreach (KeyValuePair<object, TableBinding> current in this.dataSchemaLookup)
            {
                if (current.Value.SqlJoin.Equals(tableComponent))
                {
                    result = current.Key;
                    break;
                }
            }
            return result;
        }

        #endregion // SqlSelectTableCollection 类自定义函数

        #region TableDictionary 类

        /// <summary>
        /// 查找表类
        /// 可以用来查找关系表
        /// </summary>
        private class TableDictionary<TKey, TValue> : Telremex.Collections.Generic.NotifyDictionary<TKey, TValue>
        {
            /// <summary>
            /// 查找表
            /// </summary>
            private Dictionary<object, TKey> lookupTable;

            /// <summary>
            /// 关系集的查找表
            /// </summary>
            public TableDictionary()
            {
                // lookupTable maps an alias key to the primary key it stands for. The dictionary
                // listens to its own changes so aliases can be pruned when their primary entry
                // goes.
                this.lookupTable = new Dictionary<object, TKey>();
                this.CollectionChanged += new Telremex.Collections.NotifyCollectionChangedEventHandler(TableDictionary_CollectionChanged);
            }

            /// <summary>
            /// 确定键是否存在
            /// </summary>
            /// <param name="key">键</param>
            /// <returns>如果存在，为 true; 否则为 false</returns>
            public override bool ContainsKey(TKey key)
            {
                // A primary key is checked first, then an alias.
                bool containsKey = base.ContainsKey(key);
                if (!containsKey)
                {
                    containsKey = this.lookupTable.ContainsKey(key);
                }
                return containsKey;
            }

            /// <summary>
            /// 搜索指定的键并返回匹配项的从零开始的索引
            /// </summary>
            /// <param name="key">键</param>
            /// <returns>int</returns>
            public override int IndexOf(TKey key)
            {
                int index = -1;
                int count = 0;
                TKey lookupKey;
                // An alias is resolved to its primary key, and the position among primary keys is
                // returned. Example: keys [A, B, C] with alias X pointing to B, so IndexOf(X) is
                // 1; an unknown key gives -1.
                bool hasKey = this.lookupTable.TryGetValue(key, out lookupKey);
                foreach (TKey tmpKey in base.Keys)
                {
                    if (tmpKey.Equals(key)
                        || hasKey && tmpKey.Equals(lookupKey))
                    {
                        index = count;
                    }
                    count++;
                }
                return index;
            }

            /// <summary>
            /// 从集合中获取与指定的键相关联的键/值对
            /// </summary>
            /// <param name="key">键</param>
            /// <returns>KeyValuePair</returns>
            public virtual KeyValuePair<TKey, TValue>? GetKeyValue(TKey key)
            {
                TKey lookupKey;
                bool hasKey = this.lookupTable.TryGetValue(key, out lookupKey);
                // Asking by an alias returns the pair stored under its primary key, not a pair
                // keyed by the alias; null means neither kind of key matched.
                foreach (KeyValuePair<TKey, TValue> pair in this)
                {
                    if (pair.Key.Equals(key) || hasKey && pair.Key.Equals(lookupKey))
                    {
                        return pair;
                    }
                }
                return null;
            }

            /// <summary>
            /// 用集合中与指定的键关联的值替换已替换现有的键，构成键/值的组合
            /// 新键的值与原来的键相同
            /// </summary>
            /// <param name="oldKey">原来的键</param>
            /// <param name="newKey">新键</param>
            public virtual void Replace(TKey oldKey, object newKey)
            {
                if (newKey == null)
                {
                    throw new ArgumentNullException("newKey");
                }
                // Only primary keys are checked here, so an alias cannot be chained onto another
                // alias.
                if (base.ContainsKey(oldKey))
                {
                    this.lookupTable.Add(newKey, oldKey);
                    return;
                }
                throw new ArgumentException("Invalid primary key");
            }

            /// <summary>
            /// 清空查找表中登记的所有键
            /// </summary>
            public void ClearEntries()
            {
                this.lookupTable.Clear();
            }

            /// <summary>
            /// 确定查找表中是否登记了资料架构
            /// </summary>
            /// <param name="dataSchema">资料架构</param>
            /// <returns>如果存在，为 true; 否则为 false</returns>
            public bool ContainsEntry(object dataSchema)
            {
                return this.lookupTable.ContainsKey(dataSchema);
            }

            /// <summary>
            /// 从查找表中移除指定的资料架构
            /// </summary>
            /// <param name="dataSchema">资料架构</param>
            /// <returns>如果找到，移除，为 true; 否则为 false</returns>
            public bool RemoveEntry(object dataSchema)
            {
                return this.lookupTable.Remove(dataSchema);
            }

            /// <summary>
            /// 确定是否包含指定键的元素,如果找到该元素,则为true;否则为 false
            /// </summary>
            /// <param name="key">键</param>
            /// <param name="value">值</param>
            /// <returns>bool</returns>
            public override bool TryGetValue(TKey key, out TValue value)
            {
                TKey newKey = key;
                // When the key is not primary it is swapped for the primary key its alias points
                // to, and the base lookup runs with that key.
                if (!base.ContainsKey(newKey))
                {
                    this.lookupTable.TryGetValue(key, out newKey);
                }
                return base.TryGetValue(newKey, out value);
            }

            /// <summary>
            /// 从集合中获取与指定的键相关联的值
            /// </summary>
            /// <param name="key">键</param>
            /// <returns>值</returns>
            protected override TValue GetValue(TKey key)
            {
                TValue value = default(TValue);
                // Lookups try the primary key, then an alias; any other key throws
                // KeyNotFoundException.
                if (base.ContainsKey(key))
                {
                    value = base.GetValue(key);
                }
                else if (this.lookupTable.ContainsKey(key))
                {
                    TKey lookupKey;
                    bool exist = this.lookupTable.TryGetValue(key, out lookupKey);
                    if (exist)
                    {
                        value = base.GetValue(lookupKey);
                    }
                    else
                    {
                        throw new KeyNotFoundException(key.ToString());
                    }
                }
                else
                {
                    throw new KeyNotFoundException(key.ToString());
                }
                return value;
            }

            /// <summary>
            /// 设置集合中与指定的键相关联的值
            /// </summary>
            /// <param name="key">键</param>
            /// <param name="value">值</param>
            protected override void SetValue(TKey key, TValue value)
            {
                // Writing through an alias updates the primary entry. An unknown key throws
                // instead of adding an entry, which is why AddComponent uses the indexer only
                // after ContainsKey has succeeded.
                if (base.ContainsKey(key))
                {
                    base.SetValue(key, value);
                }
                else
                {
                    if (this.lookupTable.ContainsKey(key))
                    {
                        TKey lookupKey = default(TKey);
                        bool hasKey = this.lookupTable.TryGetValue(key, out lookupKey);
                        if (hasKey)
                        {
                            base.SetValue(lookupKey, value);
                        }
                        else
                        {
                            throw new KeyNotFoundException(key.ToString());
                        }
                    }
                    else
                    {
                        throw new KeyNotFoundException(key.ToString());
                    }
                }
            }

            /// <summary>
            /// 处理更改后引发的事件对象
            /// </summary>
            /// <param name="sender">事件对象</param>
            /// <param name="arg">集合更改后的事件参数对象</param>
            private void TableDictionary_CollectionChanged(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs arg)
            {
                ArrayList list;
                // A reset drops every alias. Other actions than reset and remove leave aliases as
                // they are.
                if (arg.Action == Telremex.Collections.NotifyCollectionChangedAction.Reset)
                {
                    this.lookupTable.Clear();
                }
                else if (arg.Action == Telremex.Collections.NotifyCollectionChangedAction.Remove)
                {
                    list = new ArrayList();
                    // For each removed pair, the aliases pointing at its key are collected first
                    // and removed afterwards, since removing them while enumerating lookupTable
                    // would break the enumeration. Example: aliases X→B and Y→B, and removing B
                    // drops both X and Y.
                    foreach (KeyValuePair<TKey, TValue> kvp in (IEnumerable)arg.OldItems)
                    {
                        foreach (KeyValuePair<object, TKey> ck in lookupTable)
                        {
                            if (ck.Value.Equals(kvp.Key))
                            {
                                list.Add(ck.Key);
                            }
                        }
                        if (list.Count <= 0)
                        {
                            continue;
                        }
                        foreach (object key in list)
                        {
                            this.lookupTable.Remove(key);
                        }
                        list.Clear();
                    }
                }
            }
        }
        #endregion // SqlSelectTableCollection.TableDictionary 类

        #region TableBinding 类

        /// <summary>
        /// SQL 表命令
        /// 包含 SQL 关系表和 SQL 连接等对象
        /// </summary>
        protected internal class TableBinding
        {
            /// <summary>
            /// SQL 关系表
            /// </summary>
            public SqlSelectTable Table
            {
                get;
                set;
            }

            /// <summary>
            /// 关系表所属的 SQL 组件（第一关系表或 SQL 连接）
            /// </summary>
            public ISqlComponent SqlJoin
            {
                // For the first table this is the table itself; for a join it is the join, and
                // Table is the join's table component.
                get;
                set;
            }
        }

        #endregion // SqlSelectTableCollection.TableBinding

        #region TableEnumerator 类

        /// <summary>
        /// 关系表枚举器，遍历集合中的关系表
        /// </summary>
        private sealed class TableEnumerator : IEnumerator<SqlSelectTable>, IDisposable, IEnumerator
        {
            /// <summary>
            /// 被遍历的关系表字典
            /// </summary>
            private IDictionary<object, TableBinding> dictionary;

            /// <summary>
            /// 字典的枚举器
            /// </summary>
            private IEnumerator<KeyValuePair<object, TableBinding>> enumerator;

            /// <summary>
            /// 关系表枚举器的构造器
            /// </summary>
            /// <param name="dictionary">关系表字典</param>
            public TableEnumerator(IDictionary<object, TableBinding> dictionary)
            {
                // Enumeration uses the dictionary enumerator taken here; the dictionary reference
                // is held only until Dispose.
                this.dictionary = dictionary;
                this.enumerator = dictionary.GetEnumerator();
            }

            /// <summary>
            /// 获取当前的关系表
            /// </summary>
            /// <returns>关系表</returns>
            private SqlSelectTable GetCurrent()
            {
                // Each step yields the binding's Table, not the key or the join.
                return this.enumerator.Current.Value.Table;
            }

            SqlSelectTable IEnumerator<SqlSelectTable>.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            void IDisposable.Dispose()
            {
                this.dictionary = null;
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
                return this.enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                // Reset is passed to the dictionary enumerator taken at construction.
                this.enumerator.Reset();
            }
        }

        #endregion // SqlSelectTableCollection.TableEnumerator
    }
}
