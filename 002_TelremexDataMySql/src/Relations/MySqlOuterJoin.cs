/*
 * Builds the SQL fragment for a MySQL outer join from two child components: a table component
 * derived from the data schema and an ON condition component. Each child pushes its SQL text and
 * parameters into a private CommandData holder through RegisterSql and RegisterParameter.
 * ComponentSqlBuilder then has the children build, joins the keyword, table text and ON text, and
 * forwards the text and parameters to the container. The Changed flag decides whether a rebuild
 * happens; adding, replacing or removing a child sets it, and so does a change reported by a
 * child.
 */
using System;
using System.Data;
using System.ComponentModel;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.MySql;
using Telremex.Data.MySql.Common;
using Telremex.Data.MySql.Conditions;


namespace Telremex.Data.MySql.Relations
{
    /// <summary>
    /// MySql 外部连接。
    /// </summary>
    public abstract class MySqlOuterJoin : OuterJoin
    {
        #region 公共属性

        [
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public object DataSchema
        {
            get
            {
                return this.GetDataSchema();
            }
            set
            {
                // Reference comparison in SetDataSchema means assigning the same object again does
                // nothing; assigning null removes the table component.
                this.SetDataSchema(value);
            }
        }

        public MySqlJoinOn On
        {
            get
            {
                // Returns the current ON component, or null when none has been passed to
                // AddComponent.
                return this.GetOnCondition() as MySqlJoinOn;
            }
        }

        #endregion

        #region 内部成员

        /// <summary>
        /// Output buffers for the assembled join; both are cleared at the start of every rebuild.
        /// </summary>
        internal SqlTextBuilder sqlTexts;
        internal ParameterCollection sqlParameters;

        /// <summary>
        /// Stays empty until SetOuterJoinType assigns it; the emptiness check there forces the
        /// first assignment even when the base reports no change.
        /// </summary>
        private string joinKeyword = string.Empty;

        internal object schema = null;

        internal ISqlComponent tableSqlComponent = null;

        internal TableComponent tableComponent = null;

        internal MySqlJoinOn onComponent = null;

        // 桥接单元 1，对应表组件。
        private CommandData tableCommand;

        // 桥接单元 2，对应连接对比列表。
        private CommandData onCommand;
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="joinType">外部连接实现方式。</param>
        /// <param name="dataSchema">外部数据规划。</param>
        /// <param name="container">外部容器。</param>
        /// <param name="values">初始化参数列表。</param>
        public MySqlOuterJoin(OuterJoinType joinType, object dataSchema, ISqlContainer container, params object[] values)
        {
            // InitInstance runs first so the text builders and command holders exist before any
            // child component is created or registers SQL.
            this.InitInstance(values);

            this.SetOuterJoinType(joinType);
            this.SetDataSchema(dataSchema);
            // The return value is not kept here; onComponent is only set when a MySqlJoinOn
            // reaches AddComponent.
            this.CreateOnComponent();

            this.SetSqlContainer(container);
        }
        #endregion

        protected abstract ISqlComponent CreateTableForm(object dataSchema);

        protected abstract MySqlJoinOn CreateOnComponent();

        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Either entry can be null when that child has not been added.
            return new SqlComponentCollection(new ISqlComponent[] { this.tableSqlComponent, this.onComponent });
        }

        protected override TableComponent GetTableComponent()
        {
            return this.tableComponent;
        }

        protected override On GetOnCondition()
        {
            return this.onComponent;
        }

        protected virtual object GetDataSchema()
        {
            return this.schema;
        }

        protected override void SetOuterJoinType(OuterJoinType joinType)
        {
            base.SetOuterJoinType(joinType);

            // The keyword is recomputed only when the base reports a change or none is set yet;
            // for example, Left gives "LEFT OUTER JOIN".
            if (base.Changed || String.IsNullOrEmpty(this.joinKeyword))
            {
                switch (joinType)
                {
                    case OuterJoinType.Left:
                        this.joinKeyword = "LEFT OUTER JOIN";
                        break;
                    case OuterJoinType.Right:
                        this.joinKeyword = "RIGHT OUTER JOIN";
                        break;
                    case OuterJoinType.Full:
                        // Full joins are rejected because MySQL has no FULL OUTER JOIN syntax.
                        ExceptionHelper.ThrowArgumentOutOfRange("joinType", joinType);
                        break;
                }
            }
        }

        protected virtual void SetDataSchema(object dataSchema)
        {
            // A reference change alone triggers work; otherwise CreateTableForm is called with the
            // new schema.
            if (this.schema != dataSchema)
            {
                this.schema = dataSchema;

                if (this.schema == null)
                    this.RemoveComponent(this.tableComponent);
                else
                    this.CreateTableForm(this.schema);

            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // Only TableComponent and MySqlJoinOn are accepted; any other component is ignored
            // without error.
            if (component is TableComponent)
            {
                if (this.tableSqlComponent != component)
                {
                    // The old table component is detached from this site before the new one is
                    // attached, so only one table reports to this join.
                    if (this.tableSqlComponent != null)
                        this.tableSqlComponent.Site = null;

                    this.tableSqlComponent = component;
                    this.tableComponent = component as TableComponent;
                    component.Site = this.CreateSqlSite(component);

                    this.Changed = true;

                }
            }
            else if (component is MySqlJoinOn)
            {
                if (this.onComponent != component)
                {
                    if (this.onComponent != null)
                        ((ISqlComponent)this.onComponent).Site = null;

                    this.onComponent = component as MySqlJoinOn;
                    component.Site = this.CreateSqlSite(component);

                    this.Changed = true;

                }
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return component != null &&
                (component == this.tableSqlComponent || component == this.onComponent);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool remove = false;

            if (component != null)
            {
                // The ON component can never be removed and throws; removing the table detaches
                // its site and marks a rebuild, while null or unknown components return false.
                if (component == this.onComponent)
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                else if (component == this.tableSqlComponent)
                {
                    this.tableSqlComponent.Site = null;
                    this.tableSqlComponent = null;
                    this.tableComponent = null;

                    remove = true;
                    this.Changed = true;

                }
            }

            return remove;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool register = false;

            // The text goes to the holder matching the sender; false tells the caller the
            // component is not a child of this join.
            if (this.tableSqlComponent == component)
            {
                this.tableCommand.SqlText = sql;
                register = true;
            }
            else if (this.onComponent == component)
            {
                this.onCommand.SqlText = sql;
                register = true;
            }

            return register;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool register = false;

            if (this.tableSqlComponent == component)
            {
                // Clearing first makes a re-registration replace earlier parameters instead of
                // appending duplicates.
                this.tableCommand.Parameters.Clear();
                this.tableCommand.Parameters.AddRange(parameters);

                register = true;
            }
            else if (this.onComponent == component)
            {
                this.onCommand.Parameters.Clear();
                this.onCommand.Parameters.AddRange(parameters);

                register = true;
            }

            return register;
        }

        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            // Only changes from the two children mark a rebuild; notifications from other
            // components are ignored.
            if (this.tableSqlComponent == component)
                this.Changed = true;
            else if (this.onComponent == component)
                this.Changed = true;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool builder = false;

            // Rebuilds only when Changed is set; with no table component, builder stays false and
            // nothing is registered with the container.
            if (this.Changed)
            {
                this.sqlTexts.Clear();
                this.sqlParameters.Clear();
                // InitSqlCollections throws when the ON condition is inactive, so an inactive ON
                // stops the build before either child builds.
                this.InitSqlCollections();

                ISqlContainer container = this.GetSqlContainer();

                if (this.tableSqlComponent != null)
                    builder = this.tableSqlComponent.SqlBuilder();

                // The ON component builds only after the table builds successfully.
                if (builder && this.onComponent != null && this.onComponent.IsActive)
                    builder = ((ISqlComponent)this.onComponent).SqlBuilder();

                if (builder)
                {
                    // Text order is keyword, then table text, then ON text, so the result reads as
                    // LEFT OUTER JOIN, the table, then the ON clause.
                    this.sqlTexts.Add(this.joinKeyword);

                    // 只建立可用组件的指令。

                    this.sqlTexts.Add(this.tableCommand.SqlText);

                    if (this.onComponent.IsActive)
                    {
                        this.sqlTexts.Add(this.onCommand.SqlText);
                    }

                    // Parameters are added in the same order as their SQL text, table first, then
                    // ON.
                    this.sqlParameters.AddRange(this.tableCommand.Parameters);

                    if (this.onComponent.IsActive)
                        this.sqlParameters.AddRange(this.onCommand.Parameters);

                    // Without a container the result stays only in sqlTexts and sqlParameters.
                    if (container != null)
                    {
                        container.RegisterSql(this, this.sqlTexts.ToString());
                        container.RegisterParameter(this, this.sqlParameters.ToArray());
                    }
                }

                // Changed is cleared only after a successful build, so a failed build is retried
                // on the next call.
                this.Changed = !builder;
            }
            else
            {
                // An unchanged join counts as built and returns true without rebuilding.
                builder = true;
            }

            return builder;
        }

        /// <summary>
        /// Overrides must still create these four objects, because the other methods use them
        /// without null checks; values is not read here.
        /// </summary>
        protected virtual void InitInstance(object[] values)
        {
            this.sqlTexts = new SqlTextBuilder();
            this.sqlParameters = new ParameterCollection();

            this.tableCommand = new CommandData();
            this.onCommand = new CommandData();
        }

        #region 私有方法

        private void InitSqlCollections()
        {
            // Throws when the ON condition is not active, so a join is never built without an
            // active ON clause.
            if (!this.onComponent.IsActive)
                ExceptionHelper.ThrowInvalidCondition();
        }

        #endregion
    }
}
