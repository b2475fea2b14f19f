/*
 * Builds the SQL fragment for one outer join: a join-type keyword, the joined table's SQL and an
 * ON condition, plus the parameters of both. The join holds at most two children, a select table
 * and an ON component, and they are attached only through AddComponent. The children report their
 * SQL and parameters back through RegisterSql and RegisterParameter into two separate command
 * buffers. ComponentSqlBuilder builds the table, then the ON condition, joins the keyword and both
 * buffers, and passes the result to its own container. A change in either child sets Changed,
 * which is what triggers a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Telremex.Data.Common;

namespace Telremex.Data.OracleClient
{
    public class OracleOuterJoin : OuterJoin
    {
        private object dataSchema = null;

        /// <summary>
        /// The attached select table is held twice: as ISqlComponent for identity checks and as
        /// TableComponent for reading DataSchema. AddComponent and RemoveComponent always set or
        /// clear both together.
        /// </summary>
        private ISqlComponent tableComponentX = null;
        private TableComponent x_TableComponent = null;
        private CommandData selectCmdX = null;

        private OracleJoinOn on_X = null;
        private CommandData joinOnCmdX = null;

        /// <summary>
        /// Buffers for the whole join expression, emptied at the start of each rebuild.
        /// </summary>
        private ParameterCollection unionCmdParamCollectionX = null;
        private SqlTextList unionCmdSqlTextListX = null;

        /// <summary>
        /// Keyword placed before the table SQL. It stays empty for any join type the switch in
        /// SetOuterJoinType does not handle.
        /// </summary>
        private String outerJoinTypeText = String.Empty;

        public object DataSchema
        {
            get
            {
                return GetDataSchema();
            }
            set
            {
                SetDataSchema(value);
            }
        }

        public OracleSelectTable TableComponent
        {
            get { return GetTableComponent() as OracleSelectTable; }
        }

        public OracleJoinOn On
        {
            get { return GetOnCondition() as OracleJoinOn; }
        }

        /// <summary>
        /// InitInstance must run first, because RegisterSql, RegisterParameter and
        /// ComponentSqlBuilder use the command buffers it creates without null checks. The ON
        /// component is created last.
        /// </summary>
        public OracleOuterJoin(OuterJoinType joinType, object dataSchema, ISqlContainer container)
        {
            // Initialize instance.
            this.InitInstance();

            this.SetOuterJoinType(joinType);
            this.SetDataSchema(dataSchema);

            // Set Sql container ( for SqlComponentContainerBase ).
            this.SetSqlContainer(container);

            // Create ON condition.
            this.CreateOnComponent();
        }

        /// <summary>
        /// An OracleSelectTable that differs from the current one replaces it, gets a site on this
        /// join and raises a change event. The event carries the old and new child and their
        /// DataSchema values. Passing the current table again changes nothing. An OracleJoinOn
        /// replaces the ON child and only sets Changed. Any other type throws the factory's SQL
        /// object exception.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is OracleSelectTable && !component.Equals(tableComponentX))
            {
                SqlComponentChangedEventArgs e = new SqlComponentChangedEventArgs(this);
                e.PropertyName = "TableComponent";

                if (tableComponentX != null)
                {
                    e.OldChildComponent = tableComponentX;
                    e.OldValue = x_TableComponent.DataSchema;
                }

                tableComponentX = component;
                tableComponentX.Site = this.CreateSqlSite(component);
                x_TableComponent = component as OracleSelectTable;

                e.NewChildComponent = tableComponentX;
                e.NewValue = x_TableComponent.DataSchema;
                this.SetChanged(true, e);
            }
            else if (component is OracleJoinOn)
            {
                on_X = component as OracleJoinOn;

                on_X.Site = this.CreateSqlSite(on_X);
                Changed = true;
            }
            else if (!(component is OracleSelectTable))
            {
                throw GetDataFactory().CreateSqlObjectException("Invalid SQL component.", null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            return (component != null && (component == tableComponentX || component == on_X));
        }

        /// <summary>
        /// Returns false for null or for a component that is not a current child. The table branch
        /// reads the old DataSchema for the event before clearing both table fields. The ON branch
        /// sets Changed without an event. In both cases the removed component's Site is cleared.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool result = false;

            if (component != null)
            {
                if (tableComponentX == component)
                {
                    // For TableComponent.
                    SqlComponentChangedEventArgs e = new SqlComponentChangedEventArgs(this);
                    e.PropertyName = "TableComponent";
                    e.OldChildComponent = tableComponentX;
                    e.OldValue = x_TableComponent.DataSchema;

                    tableComponentX = null;
                    x_TableComponent = null;
                    
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }

                    result = true;
                    this.SetChanged(true, e);
                }
                else if (on_X == component)
                {
                    // For 'ON' condition.
                    on_X = null;

                    result = true;
                    Changed = true;
                }

                if (result && component.Site != null)
                {
                    component.Site = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Children call this to deliver their SQL. The text overwrites the matching buffer, and a
        /// component that is not a current child gets false.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, String sql)
        {
            bool result = false;

            if (tableComponentX == component)
            {
                // Set SQL text for 'FROM table_name' expression.
                selectCmdX.SqlText = sql;
                result = true;
            }
            else if (on_X == component)
            {
                // Set SQL text for 'ON' condition expression.
                joinOnCmdX.SqlText = sql;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Replaces rather than appends: the buffer is cleared first, so a child that registers
        /// again leaves no duplicate parameters.
        /// </summary>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool result = false;

            if (tableComponentX == component)
            {
                // Set parameters for 'FROM table_name' expression.
                selectCmdX.Parameters.Clear();
                selectCmdX.Parameters.AddRange(parameters);
                result = true;
            }
            else if (on_X == component)
            {
                // Set parameters for 'ON' condition expression.
                joinOnCmdX.Parameters.Clear();
                joinOnCmdX.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A change from either child only marks this join changed; the arguments are not
        /// forwarded. Changes from other components are ignored.
        /// </summary>
        protected override void BroadcastComponentChanged(ISqlComponent component, SqlComponentChangedEventArgs arg)
        {
            if (tableComponentX == component)
            {
                Changed = true;
            }
            else if (on_X == component)
            {
                Changed = true;
            }
        }

        /// <summary>
        /// When Changed, returns true only if both children exist and both build. For example, a
        /// LeftOuter join assembles LEFT OUTER JOIN, then the table SQL, then the ON SQL through
        /// SqlTextList.ToString, with the table's parameters ahead of the ON parameters. Changed is
        /// cleared even when a child is missing or fails. The next call then returns true without
        /// rebuilding until the join is marked changed again.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed)
            {
                ISqlContainer sqlContainer = this.GetSqlContainer();
                unionCmdSqlTextListX.Clear();
                unionCmdParamCollectionX.Clear();

                if (tableComponentX != null && on_X != null)
                {
                    // The ON condition is built only after the table build succeeds.
                    result = tableComponentX.SqlBuilder();
                    if (result)
                    {
                        result = on_X.SqlBuilder();
                    }

                    if (result)
                    {
                        // Update component sql text.
                        unionCmdSqlTextListX.Add(outerJoinTypeText);
                        unionCmdSqlTextListX.Add(selectCmdX.SqlText);
                        unionCmdSqlTextListX.Add(joinOnCmdX.SqlText);

                        // Update parameter collection.
                        unionCmdParamCollectionX.AddRange(selectCmdX.Parameters);
                        unionCmdParamCollectionX.AddRange(joinOnCmdX.Parameters);

                        if (sqlContainer != null)
                        {
                            sqlContainer.RegisterSql(this, unionCmdSqlTextListX.ToString());
                            sqlContainer.RegisterParameter(this, unionCmdParamCollectionX.ToArray());
                        }
                    }
                }
                Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container)
        {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }

        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        /// <summary>
        /// Either entry is null while that child is not attached.
        /// </summary>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            return new SqlComponentCollection(new ISqlComponent[] { tableComponentX, on_X });
        }

        protected virtual object GetDataSchema()
        {
            return dataSchema;
        }

        protected override On GetOnCondition()
        {
            return on_X;
        }

        protected override TableComponent GetTableComponent()
        {
            return x_TableComponent;
        }

        /// <summary>
        /// The keyword is refreshed only when Changed is true or it has never been set. The first
        /// call, from the constructor, therefore fills it for the three handled types.
        /// </summary>
        protected override void SetOuterJoinType(OuterJoinType joinType)
        {
            base.SetOuterJoinType(joinType);

            if (Changed || String.IsNullOrEmpty(outerJoinTypeText))
            {
                switch (joinType)
                {
                    case OuterJoinType.LeftOuter:
                        outerJoinTypeText = "LEFT OUTER JOIN";
                        break;

                    case OuterJoinType.RightOuter:
                        outerJoinTypeText = "RIGHT OUTER JOIN";
                        break;

                    case OuterJoinType.FullOuter:
                        outerJoinTypeText = "FULL OUTER JOIN";
                        break;
                }
            }
        }

        /// <summary>
        /// Compares by reference, and the same reference does nothing. A non-null schema asks the
        /// factory for a table form with this join as its container and ignores the returned
        /// component. Null removes the current table.
        /// </summary>
        protected virtual void SetDataSchema(object dataSchema)
        {
            if (this.dataSchema != dataSchema)
            {
                this.dataSchema = dataSchema;
                if (this.dataSchema != null)
                {
                    CreateTableForm(this.dataSchema, this);
                }
                else
                {
                    RemoveComponent(tableComponentX);
                }
            }
        }

        /// <summary>
        /// Returns null unless the container is an OracleSelectTableCollection. The result is not
        /// stored here, because on_X becomes non-null only through AddComponent.
        /// </summary>
        protected virtual On CreateOnComponent()
        {
            On result = null;

            OracleSelectTableCollection selectTableContainer = this.GetSqlContainer() as OracleSelectTableCollection;
            if (selectTableContainer != null)
            {
                result = new OracleJoinOn(selectTableContainer, this);
            }
            return result;
        }

        protected virtual void InitInstance()
        {
            // Create instances.
            // for 'FROM table_name' expression.
            selectCmdX = new CommandData();

            // for 'ON' condition expression.
            joinOnCmdX = new CommandData();

            // for whole outer join expression.
            unionCmdSqlTextListX = new SqlTextList();
            unionCmdParamCollectionX = new ParameterCollection();
        }
    }
}
