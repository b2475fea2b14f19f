/*
 * Represents a CROSS JOIN item that holds at most one child, either a SqlSelectTable or a
 * table-valued SqlTableUserDefinedFunction, and turns that child into SQL text for its enclosing
 * container. A data schema is handed to the data factory to create the table. AddComponent swaps
 * in the child, gives it a site and raises a DataSchema change, while RemoveComponent detaches it.
 * SQL text and parameters from the child are accepted through RegisterSql and RegisterParameter
 * into cmdDatas. ComponentSqlBuilder prefixes that text with CROSS JOIN and registers the result
 * with the container, and the Changed flag decides whether a build does any work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Tables;
using Telremex.Data.SqlClient.Functions;
using Telremex.Data.SqlClient.Functions.User;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient.Relations
{
    ///<summary>Sql Server交叉连接项类。</summary>
    public class SqlCrossJoin : CrossJoin
    {
        /// <summary>
        /// The schema last passed to SetDataSchema; it is compared by reference so repeated sets
        /// are skipped.
        /// </summary>
        private object dataSchema;
        /// <summary>
        /// The single child; it is null until AddComponent accepts one and again after
        /// RemoveComponent.
        /// </summary>
        private ISqlComponent childComponent;
        /// <summary>
        /// The table the child exposes: the child itself for a SqlSelectTable, or the function's
        /// ReturnTable, which may be null.
        /// </summary>
        private TableComponent newTable;
        /// <summary>
        /// Holds the SQL text and parameters most recently accepted from the child;
        /// ComponentSqlBuilder reads them.
        /// </summary>
        private CommandData cmdDatas;
        private ParameterCollection paras;
        /// <summary>
        /// sqlBuilder and paras are working buffers that are cleared at the start of each rebuild.
        /// </summary>
        private SqlTextBuilder sqlBuilder;
        /// <summary>
        /// Cache for the Container property.
        /// </summary>
        private SqlSelectTableCollection container;

        /// <summary>
        /// 获取数据结构对象。
        /// </summary>
        /// <value>数据结构对象。</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema
        {
            get
            {
                return GetDataSchema();
            }
        }

        /// <summary>
        /// 获取与连接项关联的组件对象。
        /// </summary>
        /// <value>与连接项关联的组件对象。</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SqlSelectTable TableComponent
        {
            get
            {
                return GetTableComponent() as SqlSelectTable;
            }
        }

        ///<summary>当前组合项关联的容器。</summary>
        internal SqlSelectTableCollection Container
        {
            get
            {
                // The cast result is kept once it is non-null; while GetSqlContainer returns null
                // or another container type, each access tries the cast again.
                if (container == null)
                {
                    container = GetSqlContainer() as SqlSelectTableCollection;
                }

                return container;
            }
        }

        /// <summary>
        /// 初始化Sql Server交叉连接项类的新实例，指定数据结构和组件容器作为参数。
        /// </summary>
        /// <param name="dataSchema">数据结构对象。</param>
        /// <param name="container">组件容器。</param>
        public SqlCrossJoin(object dataSchema, ISqlContainer container)
        {
            // InitInstance runs first so the command buffers exist before any child is created
            // against this item.
            InitInstance();
            SetDataSchema(dataSchema);
            // The container is set after the schema, so a function child added from that schema is
            // already present when SetSqlContainer checks for it.
            SetSqlContainer(container);
        }

        /// <summary>
        /// 获取Sql Server组件集合。
        /// </summary>
        /// <returns>Sql Server组件集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Wraps the single child; when there is none, the collection holds one null entry.
            return new SqlComponentCollection(new ISqlComponent[]{childComponent});
        }

        /// <summary>
        /// 获取Sql Server数据抽象工厂。
        /// </summary>
        /// <returns>Sql Server数据抽象工厂对象。</returns>
        protected override DataFactory GetDataFactory()
        {
            return SqlDataFactory.Instance;
        }

        /// <summary>
        /// 获取数据结构对象。
        /// </summary>
        /// <returns>数据结构对象。</returns>
        protected virtual object GetDataSchema()
        {
            return dataSchema;
        }

        /// <summary>
        /// 获取与交叉连接项关联的组件对象。
        /// </summary>
        /// <returns>与交叉连接项关联的组件对象。</returns>
        protected override TableComponent GetTableComponent()
        {
            return newTable;
        }

        /// <summary>
        /// 设置数据结构对象到交叉连接项。
        /// </summary>
        /// <param name="dataSchema">数据结构对象。</param>
        protected virtual void SetDataSchema(object dataSchema)
        {
            // Reference comparison: setting the same schema again does nothing, so no second table
            // is created.
            if (this.dataSchema != dataSchema)
            {
                this.dataSchema = dataSchema;

                if (this.dataSchema != null)
                {
                    // The returned component is not kept here; childComponent changes only when a
                    // component arrives through AddComponent.
                    CreateTableForm(this.dataSchema, this);
                }
                else
                {
                    // Clearing the schema detaches the current child; when there is no child,
                    // RemoveComponent returns false and raises no change.
                    RemoveComponent(childComponent);
                }
            }
        }

        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);

            // A table-valued function child gets OperationFunctionInstance only when the new container is a
            // SqlSelectTableCollection. Other containers skip it.
            if (container is SqlSelectTableCollection &&
                childComponent is SqlTableUserDefinedFunction)
            {
                ((SqlTableUserDefinedFunction)childComponent).OperationFunctionInstance();
            }
        }

        /// <summary>
        /// 添加Sql Server组件到容器。
        /// </summary>
        /// <param name="component">欲添加的Sql Server组件对象。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // In both accepted branches, passing the current child again does nothing, so no
            // change is raised.
            if (component is SqlSelectTable)
            {
                if (component != childComponent)
                {
                    SqlComponentChangedEventArgs e;

                    e = new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "DataSchema";

                    if (childComponent != null)
                    {
                        e.OldChildComponent = childComponent;
                        // The old child and schema are captured before the fields are overwritten
                        // so the event args can report both sides.
                        e.OldValue = newTable == null ? null : newTable.DataSchema;
                    }

                    childComponent = component;
                    // The child is given its site before the provider is set up; the provider name
                    // and connection string from the site's mapper are applied to the new table's
                    // schema only when this item itself has a site.
                    component.Site = CreateSqlSite(component);
                    newTable = component as TableComponent;

                    if (GetSqlSite() != null)
                    {
                        ISqlMapper mapper;

                        mapper = GetSqlSite().Mapper;
                        GetDataFactory().TableFactory.SetDatabaseProvider(newTable.DataSchema, mapper.ProviderName);
                        GetDataFactory().TableFactory.SetUpDataProvider(newTable.DataSchema, mapper.ConnectionString);
                    }

                    e.NewChildComponent = childComponent;
                    e.NewValue = newTable.DataSchema;
                    // PropertyName is DataSchema for every child swap; the args carry the old and
                    // new child and schema.
                    SetChanged(true, e);
                }
            }
            else if (component is SqlTableUserDefinedFunction)
            {
                if (component != childComponent)
                {
                    SqlTableUserDefinedFunction udf;
                    SqlComponentChangedEventArgs arg;

                    udf = component as SqlTableUserDefinedFunction;
                    arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";

                    if (childComponent != null)
                    {
                        arg.OldChildComponent = childComponent;
                        arg.OldValue = newTable == null ? null : newTable.DataSchema;
                    }

                    childComponent = component;
                    component.Site = CreateSqlSite(component);
                    // A function's table comes from ReturnTable, which may be null, so NewValue is
                    // guarded here; this branch does no provider setup.
                    newTable = udf.ReturnTable;
                    arg.NewChildComponent = childComponent;
                    arg.NewValue = newTable == null ? null : newTable.DataSchema;
                    SetChanged(true, arg);
                }
            }
            else
            {
                // Any other component type is reported with the two accepted types. The current child
                // stays unchanged.
                ExceptionHelper.ThrowInvalidComponentType("component",
                              this,
                              new Type[]{typeof(SqlSelectTable), typeof(SqlTableUserDefinedFunction)});
            }
        }

        /// <summary>
        /// 判断交叉连接项是否包含了指定的Sql Server组件。
        /// </summary>
        /// <param name="component">Sql Server组件对象。</param>
        /// <returns>交叉连接项是否包含了指定的组件。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Null never counts as contained, even when there is no child.
            return component != null &&
                   component == childComponent;
        }

        /// <summary>
        /// 从交叉连接项中删除指定的Sql Server组件。
        /// </summary>
        /// <param name="component">欲删除的Sql Server组件对象。</param>
        /// <returns>指定的Sql Server组件是否已经从交叉连接项中删除。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool isRemoved = false;

            if (component != null &&
                childComponent == component)
            {
                SqlComponentChangedEventArgs arg;

                arg = new SqlComponentChangedEventArgs(this);
                arg.PropertyName = "DataSchema";
                arg.OldChildComponent = childComponent;
                arg.OldValue = newTable == null ? null : newTable.DataSchema;
                // The child and table are cleared before SetChanged is called, so the item is
                // already empty at that point.
                childComponent = null;
                newTable = null;

                if (component.Site != null)
                {
                    component.Site = null;
                }

                isRemoved = true;
                SetChanged(true, arg);
            }

            return isRemoved;
        }

        /// <summary>
        /// 注册Sql Server组件的SQL语句。
        /// </summary>
        /// <param name="component">Sql Server组件对象。</param>
        /// <param name="sql">Sql Server组件的SQL语句。</param>
        /// <returns>组件的SQL语句是否注册成功。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool isRegistered = false;

            // Only text from the current child is accepted; any other caller gets false and
            // cmdDatas stays unchanged.
            if (childComponent == component)
            {
                cmdDatas.SqlText = sql;
                isRegistered = true;
            }

            return isRegistered;
        }

        /// <summary>
        /// 注册Sql Server组件的命令参数。
        /// </summary>
        /// <param name="component">Sql Server组件对象。</param>
        /// <param name="parameters">Sql Server组件的命令参数。</param>
        /// <returns>组件的命令参数是否注册成功。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool isRegistered = false;

            if (childComponent == component)
            {
                // Clearing first makes each registration replace the last: registering @a and then
                // @b leaves only @b.
                cmdDatas.Parameters.Clear();
                cmdDatas.Parameters.AddRange(parameters);
                isRegistered = true;
            }

            return isRegistered;
        }

        /// <summary>
        /// 广播Sql Server组件的更改。
        /// </summary>
        /// <param name="component">Sql Server组件对象。</param>
        /// <param name="arg">更改事件参数。</param>
        protected override void BroadcastComponentChanged(ISqlComponent component,
                                                          SqlComponentChangedEventArgs arg)
        {
            if (childComponent == component)
            {
                // A change in the child only sets Changed; the SQL is rebuilt on the next
                // ComponentSqlBuilder call.
                Changed = true;
            }
        }

        /// <summary>
        /// 执行交叉连接项的SQL语句构建工作。
        /// </summary>
        /// <returns>是否执行语句构建成功。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool construct = false;

            if (Changed)
            {
                ISqlContainer container;

                // This reads GetSqlContainer directly rather than the cached Container property,
                // so any ISqlContainer receives the registration.
                container = GetSqlContainer();
                sqlBuilder.Clear();
                paras.Clear();

                // With no child, or when the child fails to build, nothing is emitted or
                // registered. Changed then stays set below, so the next call retries.
                if (childComponent != null)
                {
                    construct = childComponent.SqlBuilder();
                }

                if (construct)
                {
                    // Emits CROSS JOIN followed by the child's registered text, then copies the
                    // child's parameters in their stored order.
                    sqlBuilder.Add("CROSS JOIN");
                    sqlBuilder.Add(cmdDatas.SqlText);
                    paras.AddRange(cmdDatas.Parameters);

                    // Without a container the text is still built but registered nowhere, and
                    // Changed is cleared all the same.
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlBuilder.ToString());
                        container.RegisterParameter(this, paras.ToArray());
                    }
                }

                // Changed stays true only when construction failed, so a later call tries again.
                Changed = !construct;
            }
            else
            {
                // Nothing has changed since the last successful build, so no rebuild is done and
                // success is reported.
                construct = true;
            }

            return construct;
        }

        ///<summary>
        ///创建表窗体。
        ///</summary>
        ///<param name="dataSchema">数据结构对象。</param>
        ///<param name="container">组件容器。</param>
        ///<returns>表窗体对象。</returns>
        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }

        ///<summary>
        ///初始化内部定义的各实例成员。
        ///</summary>
        protected virtual void InitInstance()
        {
            // The constructor calls this before anything else; an override must create all three
            // buffers, because the registration and build methods use them without null checks.
            cmdDatas = new CommandData();
            sqlBuilder = new SqlTextBuilder();
            paras = new ParameterCollection();
        }
    }
}
