/*
 * Builds the "INNER JOIN <table> <ON condition>" fragment of an Oracle SELECT from two child
 * components: a table source and an OracleJoinOn condition. The table source is either an
 * OracleSelectTable or an OracleTableUserDefinedFunction. Children are attached through
 * AddComponent, hand their SQL and parameters back through RegisterSql and RegisterParameter, and
 * mark this join dirty through BroadcastComponentChanged. ComponentSqlBuilder then asks each child
 * to build, joins their fragments and parameters, and registers the result with the parent
 * container. The Changed flag caches this: a build happens only after something changed, and the
 * flag clears only when the build succeeds.
 */
using System;
using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Functions.User;
using Telremex.Data.OracleClient.Tables;
using Telremex.Data.OracleClient.Conditions;

namespace Telremex.Data.OracleClient.Relations
{
	/// <summary>
	/// OracleInnerJoin
	/// </summary>
    public class OracleInnerJoin : InnerJoin
    {
        #region Fields

        private object _dataSchema;
        /// <summary>
        /// The child that produces the table SQL; it may be a select table or a table function.
        /// </summary>
        private ISqlComponent _tableComponent;
        /// <summary>
        /// The table whose DataSchema is reported in change events. For a select table it is the
        /// child itself; for a function it is the function's PlaceHold_Table, which may be null.
        /// </summary>
        private TableComponent _innerJoinComponent;
        /// <summary>
        /// Latest SQL text and parameters delivered by the table child.
        /// </summary>
        private CommandData _sqlInnerJoin = new CommandData();
        private OracleJoinOn _onComponent;
        /// <summary>
        /// Latest SQL text and parameters delivered by the ON child.
        /// </summary>
        private CommandData _sqlJoinOn = new CommandData();
        /// <summary>
        /// Buffers for the assembled join; they are cleared at the start of every rebuild.
        /// </summary>
        private SqlTextBuilder _joinContainer = new SqlTextBuilder();
        private ParameterCollection _parContainer = new ParameterCollection();
        private OracleSelectTableCollection _oracleContainer;
        #endregion
        #region Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSchema
        {
            get
            {
                return this.GetDataSchema();
            }
            set
            {
                this.SetDataSchema(value);
            }
        }

        /// <value>TableComponent</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleSelectTable TableComponent
        {
            get
            {
                // For a function child this returns its placeholder table, or null if that is not
                // an OracleSelectTable.
                return this.GetTableComponent() as OracleSelectTable;
            }
        }

        /// <value>On Component</value>
        public OracleJoinOn On
        {
            get
            {
                return this.GetOnCondition() as OracleJoinOn;
            }
        }

        internal OracleSelectTableCollection OracleSqlContainer
        {
            get
            {
                if (_oracleContainer == null)
                {
                    // Filled on first use from the container when a constructor did not already
                    // set it.
                    _oracleContainer = this.GetSqlContainer() as OracleSelectTableCollection;
                }
                return _oracleContainer;
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// OracleInnerJoin Constructors
        /// </summary>
        public OracleInnerJoin(object dataSchema, ISqlContainer container)
        {
            InitInstance();
            this.SetDataSchema(dataSchema);
            // CreateOnComponent ran while _oracleContainer was still null, so the table collection
            // is handed to the ON condition below once the container is known.
            this.CreateOnComponent();
            this.SetSqlContainer(container);
            this._oracleContainer = container as OracleSelectTableCollection;
            if (_oracleContainer != null)
            {
                _onComponent.Tables = _oracleContainer;
            }
        }

        /// <summary>
        /// OracleInnerJoin Constructors
        /// </summary>
        public OracleInnerJoin(object dataSchema, OracleSelectTableCollection tables, ISqlContainer container)
        {
            InitInstance();
            // Set before CreateOnComponent so the new ON condition receives the table collection
            // when it is built.
            this._oracleContainer = tables;
            this.SetDataSchema(dataSchema);
            this.CreateOnComponent();
            this.SetSqlContainer(container);
        }
        #endregion
        #region Methods

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Built anew on each call, in table-then-ON order; an entry is null when that child is
            // missing.
            return new SqlComponentCollection(new ISqlComponent[] { this._tableComponent, this._onComponent });
        }

        protected virtual object GetDataSchema()
        {
            return this._dataSchema;
        }

        protected override On GetOnCondition()
        {
            return this._onComponent;
        }

        protected override TableComponent GetTableComponent()
        {
            return this._innerJoinComponent;
        }

        protected virtual void SetDataSchema(object dataSchema)
        {
            // Reassigning the same schema object does nothing, so no table form is recreated and
            // no change is raised.
            if (this._dataSchema != dataSchema)
            {
                this._dataSchema = dataSchema;
                if (dataSchema != null)
                {
                    // The table form is created with this join as its container.
                    this.CreateTableForm(this._dataSchema, this);
                }
                else
                {
                    // A null schema detaches the current table child.
                    RemoveComponent(this._tableComponent);
                }
            }
        }

        protected override void SetSqlContainer(ISqlContainer container)
        {
            base.SetSqlContainer(container);
            // An analytic column pass on a table-function child runs only when the parent is an
            // Oracle table collection.
            if (container is OracleSelectTableCollection)
            {
                if (this._tableComponent is OracleTableUserDefinedFunction)
                {
                    ((OracleTableUserDefinedFunction)this._tableComponent).AnalyticItemColumn();
                }
            }
        }

        protected override void AddComponent(ISqlComponent component)
        {
            // Accepts three kinds of child and throws for any other type. Re-adding the current
            // child is ignored.
            if (component is OracleSelectTable)
            {
                if (component != this._tableComponent)
                {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    if (this._tableComponent != null)
                    {
                        arg.OldChildComponent = this._tableComponent;
                        // The old schema is read from _innerJoinComponent, which is null when a
                        // function child had no placeholder table.
                        arg.OldValue = this._innerJoinComponent == null ? null : this._innerJoinComponent.DataSchema;
                    }
                    this._tableComponent = component;
                    component.Site = this.CreateSqlSite(component);
                    this._innerJoinComponent = component as OracleSelectTable;
                    // Without a site there is no mapper, so the related-table status update is
                    // skipped until the join is sited.
                    if (this.GetSqlSite() != null)
                    {
                        ISqlMapper mapper = this.GetSqlSite().Mapper;
                        this.GetDataFactory().TableFactory.UpdateRelatedTablesStatus(this._innerJoinComponent.DataSchema, mapper.ProviderName, mapper.ConnectionString);
                    }
                    arg.NewChildComponent = this._tableComponent;
                    arg.NewValue = this._innerJoinComponent.DataSchema;
                    // The change event carries the old and new child and schema under the property
                    // name "DataSchema".
                    this.SetChanged(true, arg);
                }
            }
            else if (component is OracleTableUserDefinedFunction)
            {
                if (component != this._tableComponent)
                {
                    OracleTableUserDefinedFunction od = component as OracleTableUserDefinedFunction;
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    if (this._tableComponent != null)
                    {
                        arg.OldChildComponent = this._tableComponent;
                        arg.OldValue = this._innerJoinComponent == null ? null : this._innerJoinComponent.DataSchema;
                    }
                    this._tableComponent = component;
                    component.Site = this.CreateSqlSite(component);
                    // A function child reports the schema of its placeholder table, so the new
                    // value is null when PlaceHold_Table is null.
                    this._innerJoinComponent = od.PlaceHold_Table;
                    arg.NewChildComponent = this._tableComponent;
                    arg.NewValue = this._innerJoinComponent == null ? null : this._innerJoinComponent.DataSchema;
                    this.SetChanged(true, arg);
                }
            }
            else if (component is OracleJoinOn)
            {
                if (component != this._onComponent)
                {
                    this._onComponent = component as OracleJoinOn;
                    ((ISqlComponent)this._onComponent).Site = this.CreateSqlSite(this._onComponent);
                    this.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this,
                                          new Type[] { typeof(OracleSelectTable),
                                          typeof(OracleTableUserDefinedFunction),
                                          typeof(OracleJoinOn) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // A null component is never contained.
            return component != null && (component == this._tableComponent || component == this._onComponent);
        }

        protected override bool RemoveComponent(ISqlComponent component)
        {
            // Returns false for a null component or one that is neither child.
            bool removeFlag = false;
            if (component != null)
            {
                if (this._tableComponent == component)
                {
                    SqlComponentChangedEventArgs arg = new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "DataSchema";
                    arg.OldChildComponent = this._tableComponent;
                    // A function child whose ResultTable is null reports a null old schema.
                    arg.OldValue = this._innerJoinComponent == null ? null : this._innerJoinComponent.DataSchema;
                    // Both table references are cleared, so the table and the schema reported in
                    // later events stay consistent.
                    this._tableComponent = null;
                    this._innerJoinComponent = null;
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    removeFlag = true;
                    this.SetChanged(true, arg);
                }
                else if (this._onComponent == component)
                {
                    this._onComponent = null;
                    removeFlag = true;
                    this.Changed = true;
                }
                if (removeFlag)
                {
                    // A removed child is always detached from its site and the join marked dirty,
                    // whichever slot it held.
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    this.Changed = true;
                }
            }
            return removeFlag;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Children call back here with their built SQL. Text from an unknown component is
            // rejected with false.
            bool res = false;
            if (this._tableComponent == component)
            {
                this._sqlInnerJoin.SqlText = sql;
                res = true;
            }
            else if (this._onComponent == component)
            {
                this._sqlJoinOn.SqlText = sql;
                res = true;
            }
            return res;
        }

        protected override bool RegisterParameter(ISqlComponent component, System.Data.IDataParameter[] parameters)
        {
            bool res = false;
            if (this._tableComponent == component)
            {
                // A child's parameters replace its previous set. A rebuilt child that now has 3
                // parameters instead of 5 leaves exactly 3 stored.
                this._sqlInnerJoin.Parameters.Clear();
                this._sqlInnerJoin.Parameters.AddRange(parameters);
                res = true;
            }
            else if (this._onComponent == component)
            {
                this._sqlJoinOn.Parameters.Clear();
                this._sqlJoinOn.Parameters.AddRange(parameters);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Any change reported by either child only marks the join dirty; the rebuild waits for the
        /// next ComponentSqlBuilder call.
        /// </summary>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            if (this._tableComponent == component)
            {
                this.Changed = true;
            }
            else if (this._onComponent == component)
            {
                this.Changed = true;
            }
        }

        protected override bool ComponentSqlBuilder()
        {
            bool componentBuildFlag = false;
            // When nothing changed, the SQL already registered with the container stays valid, so
            // the method reports success without rebuilding.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                this._joinContainer.Clear();
                this._parContainer.Clear();
                // A missing ON child is left to the null check below, which fails the build.
                SqlCheckNotifier();
                if (this._tableComponent != null && this._onComponent != null)
                {
                    // The table child builds first; the ON child builds only if that succeeds, and
                    // each build fills its CommandData through RegisterSql and RegisterParameter.
                    componentBuildFlag = this._tableComponent.SqlBuilder();
                    if (componentBuildFlag)
                    {
                        componentBuildFlag = ((ISqlComponent)this._onComponent).SqlBuilder();
                    }
                    if (componentBuildFlag)
                    {
                        // Fragments are added in the order keyword, table text, ON text.
                        // Parameters follow the same order, table first, so they line up with
                        // their placeholders in the text.
                        this._joinContainer.Add("INNER JOIN");
                        this._joinContainer.Add(this._sqlInnerJoin.SqlText);
                        this._joinContainer.Add(this._sqlJoinOn.SqlText);
                        this._parContainer.AddRange(this._sqlInnerJoin.Parameters);
                        this._parContainer.AddRange(this._sqlJoinOn.Parameters);
                        // With no container the join still builds and clears Changed, but its SQL
                        // is not registered anywhere.
                        if (container != null)
                        {
                            container.RegisterSql(this, this._joinContainer.ToString());
                            container.RegisterParameter(this, this._parContainer.ToArray());
                        }
                    }
                }
                // Cleared only after a successful build, so a failed or incomplete build is retried.
                if (componentBuildFlag)
                {
                    this.Changed = false;
                }
            }
            else
            {
                componentBuildFlag = true;
            }
            return componentBuildFlag;
        }
        #endregion
        #region SubMethods

        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            // Creation is delegated to the Oracle data factory, which decides the kind of table
            // component from the schema object.
            return this.GetDataFactory().CreateTableForm(dataSchema, container);
        }

        protected virtual On CreateOnComponent()
        {
            // In the first constructor _oracleContainer is still null at this point.
            return new OracleJoinOn(this._oracleContainer, this);
        }

        protected virtual void InitInstance()
        {
            this._sqlInnerJoin = new CommandData();
            this._sqlJoinOn = new CommandData();
            this._joinContainer = new SqlTextBuilder();
            this._parContainer = new ParameterCollection();
        }

        private void SqlCheckNotifier()
        {
            // An ON condition that exists but is inactive makes the whole build throw rather than
            // return false.
            if (this._onComponent != null && !this._onComponent.IsActive)
            {
                ExceptionHelper.ThrowSqlBuildFailed();
            }
        }
        #endregion
    }
}
