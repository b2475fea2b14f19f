/*
 * Builds the INNER JOIN clause of a MySql statement from two child components: a table component
 * and an On condition. Children are attached through AddComponent, which gives each a site, and
 * they report their own SQL text and parameters back through RegisterSql and RegisterParameter.
 * Those results are kept per child in two CommandData buckets. ComponentSqlBuilder asks the
 * children to rebuild, joins their stored results behind the keyword and passes the combined text
 * and parameters up to the parent container. The Changed flag ties this together: attaching,
 * removing or any reported change of a child sets it, and a successful build clears it.
 */
using System.ComponentModel;
using System.Data;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Conditions;

namespace Telremex.Data.MySql.Relations {
    /// <summary>
    /// 表示 MySql 的表内连接字句对象。
    /// </summary>
    public abstract class MySqlInnerJoin : InnerJoin {

        /// <summary>
        /// Combined parameters from the last build, table parameters first and then the On
        /// parameters.
        /// </summary>
        internal ParameterCollection mParameters;
        internal SqlTextBuilder mSql;
        internal object mDataSchema;
        internal ISqlComponent mTable;
        internal TableComponent mTableNode;
        internal MySqlJoinOn mOn;
        /// <summary>
        /// Holds the latest SQL text and parameters the table child registered, and is read when
        /// the clause is assembled.
        /// </summary>
        private CommandData mTableDataSet;
        private CommandData mOnDataSet;

        /// <summary>
        /// 初始化 <see cref="MySqlInnerJoin"/> 类的新实例。
        /// </summary>
        /// <param name="dataSchema">当前实例的数据架构。</param>
        /// <param name="container">当前实例的父容器。</param>
        /// <param name="values">创建当前实例需要的参数集。</param>
        protected MySqlInnerJoin(object dataSchema, ISqlContainer container, params object[] values) {
            // Must run first, because SetDataSchema and the build steps rely on the builders and
            // CommandData buckets created there.
            InitInstance(values);
            SetDataSchema(dataSchema);
            // The returned object is not stored here; mOn is only set when a component reaches
            // AddComponent.
            CreateOnComponent();
            SetSqlContainer(container);
        }

        /// <summary>
        /// 获取或设置当前实例的数据架构。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema {
            get { return GetDataSchema(); }
            set { SetDataSchema(value); }
        }

        /// <summary>
        /// 获取当前实例的 On 条件对象。
        /// </summary>
        public MySqlJoinOn On {
            // Yields null if the current On object is not a MySqlJoinOn.
            get { return GetOnCondition() as MySqlJoinOn; }
        }

        /// <summary>
        /// 获取当前实例使用的数据工厂对象。
        /// </summary>
        /// <returns>当前实例使用的数据工厂对象。</returns>
        protected override DataFactory GetDataFactory() {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// 获取当前实例拥有的子组件集合。
        /// </summary>
        /// <returns>当前实例拥有的子组件集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection() {
            // Always two slots, table first and then On; either slot may hold null.
            ISqlComponent[] components = new ISqlComponent[2];
            components[0] = mTable;
            components[1] = mOn;
            return new SqlComponentCollection(components);
        }

        /// <summary>
        /// 获取当前实例的数据表结构选项对象。
        /// </summary>
        /// <returns>当前实例的数据表结构选项对象。</returns>
        protected override TableComponent GetTableComponent() {
            return mTableNode;
        }

        /// <summary>
        /// 获取当前实例的联结条件设置对象。
        /// </summary>
        /// <returns>当前实例的联结条件设置对象。</returns>
        protected override On GetOnCondition() {
            return mOn;
        }

        /// <summary>
        /// 创建当前实例的数据表结构选项对象。
        /// </summary>
        /// <param name="dataSchema">当前实例拥有的数据架构。</param>
        /// <returns>当前实例的数据表结构选项对象。</returns>
        protected abstract ISqlComponent CreateTableForm(object dataSchema);

        /// <summary>
        /// 创建当前实例的联结条件设置对象。
        /// </summary>
        /// <returns>当前实例的联结条件设置对象。</returns>
        protected abstract MySqlJoinOn CreateOnComponent();

        /// <summary>
        /// 获取当前实例拥有的数据架构对象。
        /// </summary>
        /// <returns>当前实例拥有的数据架构对象。</returns>
        protected virtual object GetDataSchema() {
            return mDataSchema;
        }

        /// <summary>
        /// 重设当前实例拥有的数据架构对象。
        /// </summary>
        /// <param name="dataSchema">当前实例拥有的新数据架构。</param>
        protected virtual void SetDataSchema(object dataSchema) {
            // Compares by reference, so setting the same schema again does nothing and does not
            // recreate the table form.
            if (mDataSchema != dataSchema) {
                mDataSchema = dataSchema;
                // A null schema detaches the current table child, so a later build finds no table
                // and fails until a new schema is set.
                if (mDataSchema == null) {
                    RemoveComponent(mTable);
                    return;
                }
                // The return value is ignored; mTable changes only when the created component is
                // passed to AddComponent.
                CreateTableForm(mDataSchema);
            }
        }

        /// <summary>
        /// 向当前容器添加组件对象，该方法一般不应由代码直接调用。
        /// </summary>
        /// <param name="component">要添加的组件对象。</param>
        protected override void AddComponent(ISqlComponent component) {
            // Components are routed by type; anything that is neither a TableComponent nor a
            // MySqlJoinOn is silently ignored.
            if (component is TableComponent) {
                if (component != mTable) {
                    // The previous table is detached by clearing its site before the new one takes
                    // its place.
                    if (mTable != null){
                        mTable.Site = null;
                    }
                    mTable = component;
                    mTableNode = component as TableComponent;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            } else if (component is MySqlJoinOn) {
                if (component != mOn) {
                    if (mOn != null) {
                        ((ISqlComponent)mOn).Site = null;
                    }
                    mOn = component as MySqlJoinOn;
                    component.Site = CreateSqlSite(component);
                    Changed = true;
                }
            }
        }

        /// <summary>
        /// 确定指定的对象是否是当前容器拥有的子组件。
        /// </summary>
        /// <param name="component">要确定的组件对象。</param>
        /// <returns>如果指定的对象是当前容器拥有的子组件，则为 <c>true</c>，否则为 <c>false</c>。</returns>
        protected override bool ContainsComponent(ISqlComponent component) {
            // A null argument returns false even while mTable or mOn is null.
            return (component != null) && ((component == mTable)
                || (component == mOn));
        }

        /// <summary>
        /// 从当前容器移除指定的子组件。
        /// </summary>
        /// <param name="component">要移除的组件对象。</param>
        /// <returns>如果指定的组件对象移除成功，则为 <c>true</c>，否则为 <c>false</c>。</returns>
        protected override bool RemoveComponent(ISqlComponent component) {
            bool result = false;
            if (component != null) {
                // The On condition cannot be removed; ThrowComponentExists is called for it, so
                // only the table slot can be emptied.
                if (component == mOn) {
                    ExceptionHelper.ThrowComponentExists("component", component, this);
                } else if (component == mTable) {
                    mTable.Site = null;
                    mTable = null;
                    mTableNode = null;
                    {
                        // Returns false for null or for a component this join does not own.
                        result = true;
                        Changed = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 登记当前实例与指定组件相关的 SQL 语句。
        /// </summary>
        /// <param name="component">要登记的组件对象。</param>
        /// <param name="sql">要登记的 SQL 语句。</param>
        /// <returns>如果指定的组件对象已被登记，则为 <c>true</c>，否则为 <c>false</c>。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql) {
            bool registed = false;
            // Children call this during their own build; a component that is not a current child
            // is not recorded and false is returned.
            if (mTable == component) {
                mTableDataSet.SqlText = sql;
                registed = true;
            } else if (mOn == component) {
                mOnDataSet.SqlText = sql;
                registed = true;
            }
            return registed;
        }

        /// <summary>
        /// 登记当前实例与指定组件相关的参数。
        /// </summary>
        /// <param name="component">要登记的组件对象。</param>
        /// <param name="parameters">要登记的参数集。</param>
        /// <returns>如果指定的组件对象已被登记，则为 <c>true</c>，否则为 <c>false</c>。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool registed = false;
            if (mTable == component) {
                // Clearing first means each registration replaces the child's earlier parameters
                // instead of adding to them.
                mTableDataSet.Parameters.Clear();
                mTableDataSet.Parameters.AddRange(parameters);
                registed = true;
            } else if (mOn == component) {
                mOnDataSet.Parameters.Clear();
                mOnDataSet.Parameters.AddRange(parameters);
                registed = true;
            }
            return registed;
        }

        /// <summary>
        /// 广播指定的组件对象发生改变的事件。
        /// </summary>
        /// <param name="component">发生改变的组件对象。</param>
        /// <param name="arg">当前事件携带的数据。</param>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg) {
            // Only changes of the current children mark this join as changed; notices from other
            // components are ignored.
            if (mTable == component) {
                Changed = true;
            } else if (mOn == component) {
                Changed = true;
            }
        }

        /// <summary>
        /// 根据当前组件拥有的子组件创建 SQL 语句。
        /// </summary>
        /// <returns>如果 SQL 语句创建成功，则为 <c>true</c>，否则为 <c>false</c>。</returns>
        protected override bool ComponentSqlBuilder() {
            // Rebuilds only when Changed is set; otherwise returns true and leaves the text and
            // parameters already registered with the container as they are. Changed is cleared
            // only when the build succeeds, so a failed build is retried on the next call.
            bool built = false;
            if (Changed) {
                ISqlContainer container = GetSqlContainer();
                // 清理标签占用资源
                mSql.Clear();
                mParameters.Clear();
                // 生成语句
                if (mTable != null) {
                    built = mTable.SqlBuilder();
                }
                // An inactive On condition is not rebuilt, and its stored text and parameters are
                // left out of the clause.
                if (built && (mOn != null) && (mOn.IsActive)) {
                    built = ((ISqlComponent)mOn).SqlBuilder();
                }
                if (built) {
                    // 生成语句文本
                    mSql.Add("INNER JOIN");
                    mSql.Add(mTableDataSet.SqlText);
                    if (mOn.IsActive) {
                        mSql.Add(mOnDataSet.SqlText);
                    }
                    // Parameters follow the same order as the text, so table placeholders come
                    // before On placeholders.
                    mParameters.AddRange(mTableDataSet.Parameters);
                    if (mOn.IsActive) {
                        mParameters.AddRange(mOnDataSet.Parameters);
                    }
                    // 语句登记
                    if (container != null) {
                        container.RegisterSql(this, mSql.ToString());
                        container.RegisterParameter(this, mParameters.ToArray());
                    }
                }
                Changed = !built;
            } else {
                built = true;
            }
            return built;
        }

        /// <summary>
        /// 初始化当前实例需要的内部资源。
        /// </summary>
        /// <param name="values">初始化资源所需要的参数。</param>
        protected virtual void InitInstance(object[] values) {
            // Each instance gets its own builders and buckets, so clauses built by different joins
            // do not share state.
            mSql = new SqlTextBuilder();
            mParameters = new ParameterCollection();
            mTableDataSet = new CommandData();
            mOnDataSet = new CommandData();
        }
    }
}
