/*
 * Builds one OUTER JOIN clause from two child components: a select-table component made from a
 * data schema, and an ON condition. Each child is sited on this object and hands its SQL and
 * parameters back through RegisterSql and RegisterParameter. Those values are held in two
 * CommandData buffers. ComponentSqlBuilder first has both children rebuild, then joins the join
 * keyword with the table SQL and the ON SQL. It passes the combined text and parameters up to this
 * object's own container. A Changed flag, set whenever a child is added, removed or reports a
 * change, decides whether a rebuild happens at all.
 */
namespace Telremex.Data.SqlClient {
    using System;
    using System.Data;
    using Telremex.Data.Common;
    
    public class SqlOuterJoin: OuterJoin {
        /// <summary>
        /// Compared by reference in SetDataSchema. Assigning the same instance again does nothing.
        /// </summary>
        object dataSchema;
        ISqlComponent sqlTableComponent;
        TableComponent tableComponent;
        /// <summary>
        /// Receives the table child's SQL and parameters via RegisterSql and RegisterParameter.
        /// </summary>
        CommandData tableCmdData;
        On onCondition;
        /// <summary>
        /// Receives the ON child's SQL and parameters the same way.
        /// </summary>
        CommandData onCmdData;
        ParameterCollection parameters;
        SqlTextBuilder sqlText;
        /// <summary>
        /// Starts empty so that the first SetOuterJoinType call always fills it, whatever the state
        /// of Changed.
        /// </summary>
        string joinTypeCaption = string.Empty;
        #region Properties

        public object DataSchema {
            get {
                return GetDataSchema();
            }
            set {
                SetDataSchema(value);
            }
        }

        public SqlSelectTable TableComponent {
            get {
                // Returns null if no table component is set.
                return GetTableComponent() as SqlSelectTable;
            }
        }
        
        public SqlJoinOn On {
            get {
                return GetOnCondition() as SqlJoinOn;
            }
        }
        #endregion
        #region Construction

        public SqlOuterJoin(OuterJoinType joinType, object dataSchema, 
            ISqlContainer container) {
            // Must run first, because setting the schema can make children register SQL into the
            // buffers created here.
            InitInstance();
            // Sets join type first
            SetOuterJoinType(joinType);
            // Sets data schema
            SetDataSchema(dataSchema);
            // Sets sql container
            SetSqlContainer(container);
            // create on component
            CreateOnComponent();
        }
        #endregion
        #region Protected Methods

        protected override bool ComponentSqlBuilder() {
            bool parseOk = false;
            // When nothing is marked changed, the SQL registered earlier stays valid and the
            // method reports success without rebuilding.
            if(Changed) {
                ISqlContainer container = GetSqlContainer();
                sqlText.Clear();
                parameters.Clear();
                // With either the table or the ON condition missing, nothing is registered,
                // Changed stays set and false is returned.
                if(sqlTableComponent != null && onCondition != null) {
                    // Generates sql for table component
                    parseOk = sqlTableComponent.SqlBuilder();
                    // Generates sql for on condition
                    if(parseOk) {
                        // Runs only after the table child succeeds. Each child is expected to call
                        // back RegisterSql and RegisterParameter with its output before its result
                        // is read.
                        parseOk = ((ISqlComponent)onCondition).SqlBuilder();
                    }
                    if(parseOk) {
                        // Adds join type
                        sqlText.Add(joinTypeCaption);
                        // Adds table component's sql for building full sql for outer join
                        sqlText.Add(tableCmdData.SqlText);
                        // Adds on condition's sql for building full sql for outer join
                        sqlText.Add(onCmdData.SqlText);
                        // Adds parameters
                        parameters.AddRange(tableCmdData.Parameters);
                        // Table parameters come before ON parameters, matching the order of their
                        // SQL in the text.
                        parameters.AddRange(onCmdData.Parameters);
                        // Register full sql for outer join
                        if(container != null) {
                            // With no container, the text is built but not sent anywhere, yet
                            // Changed is still cleared on success.
                            container.RegisterSql(this, sqlText.ToString());
                            container.RegisterParameter(this, parameters.ToArray());
                        }
                    }
                }
                // Any failure leaves the join marked changed, so the next call retries the whole
                // build.
                Changed = !parseOk;
            } else {
                parseOk = true;
            }
            return parseOk;
        }

        protected override void AddComponent(ISqlComponent component) {
            // Adding the table already held is ignored. It also avoids the exception below,
            // because that branch excludes every SqlSelectTable.
            if(component is SqlSelectTable && !component.Equals(sqlTableComponent)) {
                SqlComponentChangedEventArgs arg = 
                    new SqlComponentChangedEventArgs(this);
                arg.PropertyName = "TableComponent";
                if(sqlTableComponent != null) {
                    arg.OldChildComponent = sqlTableComponent;
                    // The old schema is read from the cast field, because sqlTableComponent is
                    // typed only as ISqlComponent.
                    arg.OldValue = tableComponent.DataSchema;
                }
                // sets new table component
                sqlTableComponent = component;
                // sets site to it
                component.Site = CreateSqlSite(component);
                tableComponent = component as SqlSelectTable;
                arg.NewChildComponent = sqlTableComponent;
                arg.NewValue = tableComponent.DataSchema;
                // SetChanged passes the old and new child and schema, while the ON branch below
                // only sets Changed.
                SetChanged(true, arg);
            }
            else if(component is SqlJoinOn) {
                // Sets on component
                onCondition = component as SqlJoinOn;
                // Sets site to it
                ((ISqlComponent)onCondition).Site = CreateSqlSite(onCondition);
                // A new ON condition always replaces the previous one, even when it is the same
                // instance.
                Changed = true;
            } else if(!(component is SqlSelectTable)) {
                // Anything that is neither a select table nor a join ON condition is rejected with
                // the factory's exception type.
                throw GetDataFactory().CreateSqlObjectException(Resources.NotSqlComponent, null);
            }
        }

        protected override bool ContainsComponent(ISqlComponent component) {
            // Matches by reference against the two slots. Null always gives false.
            return (component != null && 
                (component == sqlTableComponent || component == onCondition));
        }

        protected override bool RemoveComponent(ISqlComponent component) {
            bool retval = false;
            if(component != null) {
                // Matches by reference. A component in neither slot, or null, leaves state
                // unchanged and returns false.
                if(sqlTableComponent == component) {
                    SqlComponentChangedEventArgs arg = 
                        new SqlComponentChangedEventArgs(this);
                    arg.PropertyName = "TableComponent";
                    arg.OldChildComponent = sqlTableComponent;
                    arg.OldValue = tableComponent.DataSchema;
                    sqlTableComponent = null;
                    tableComponent = null;
                    // Reset site
                    if(component.Site != null) {
                        component.Site = null;
                    }
                    retval = true;
                    SetChanged(true, arg);
                } else if(onCondition == component) {
                    onCondition = null;
                    retval = true;
                    Changed = true;
                }
                // Reset site
                if(retval && component.Site != null) {
                    component.Site = null;
                }
            }
            return retval;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql) {
            bool retval = false;
            // Routes SQL by identity of the caller. Text from an unknown component is dropped, and
            // false is returned.
            if(sqlTableComponent == component) {
                // Register sql for table component
                tableCmdData.SqlText = sql;
                retval = true;
            } else if(onCondition == component) {
                // Register sql for on condition
                onCmdData.SqlText = sql;
                retval = true;
            }
            return retval;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool retval = false;
            if(sqlTableComponent == component) {
                // Register parameters for table component
                tableCmdData.Parameters.Clear();
                tableCmdData.Parameters.AddRange(parameters);
                retval = true;
            } else if(onCondition == component) {
                // Register parameters for on condition
                onCmdData.Parameters.Clear();
                onCmdData.Parameters.AddRange(parameters);
                retval = true;
            }
            return retval;
        }

        protected override void BroadcastComponentChanged(ISqlComponent component, 
            SqlComponentChangedEventArgs arg) {
            // A change in either child only marks this join dirty. The rebuild waits until
            // ComponentSqlBuilder runs.
            if(sqlTableComponent == component) {
                Changed = true;
            } else if(onCondition == component) {
                Changed = true;
            }
        }
        #endregion
        #region Virual Methods

        protected virtual ISqlComponent CreateTableForm(object dataSchema, ISqlContainer container) {
            return GetDataFactory().CreateTableForm(dataSchema, container);
        }

        protected override SqlComponentCollection GetSqlComponentCollection() {
            // Always has two entries, table then ON. Either may be null when that slot is empty.
            return new SqlComponentCollection(
                new ISqlComponent[]{sqlTableComponent, onCondition});
        }

        protected virtual object GetDataSchema() {
            return dataSchema;
        }

        protected override On GetOnCondition() {
            return onCondition;
        }

        protected override TableComponent GetTableComponent() {
            return tableComponent;
        }

        protected override DataFactory GetDataFactory() {
            return SqlDataFactory.Instance;
        }

        protected override void SetOuterJoinType(OuterJoinType joinType) {
            base.SetOuterJoinType(joinType);
            // The caption is recomputed only while Changed is set or before it was first filled. A
            // join type outside Left, Right and Full keeps the previous caption.
            if(Changed || 
                string.IsNullOrEmpty(joinTypeCaption)) {
                switch(joinType) {
                    case OuterJoinType.Left:
                        joinTypeCaption = "LEFT OUTER JOIN";
                        break;
                    case OuterJoinType.Right:
                        joinTypeCaption = "RIGHT OUTER JOIN";
                        break;
                    case OuterJoinType.Full:
                        joinTypeCaption = "FULL OUTER JOIN";
                        break;
                    default:
                        break;
                }
            }
        }

        protected virtual void SetDataSchema(object dataSchema) {
            if(this.dataSchema != dataSchema) {
                this.dataSchema = dataSchema;
                if(this.dataSchema != null) {
                    // Create table component using above data schema
                    CreateTableForm(this.dataSchema, this);
                } else {
                    // Clearing the schema drops the table slot. With no table held,
                    // RemoveComponent simply returns false.
                    RemoveComponent(sqlTableComponent);
                }
            }
        }

        protected virtual On CreateOnComponent() {
            On retval = null;
            // The ON condition needs the surrounding table collection, so it is created only under
            // that kind of container.
            if(GetSqlContainer() is SqlSelectTableCollection) {
                retval = new SqlJoinOn(
                    (SqlSelectTableCollection)GetSqlContainer(),
                    this);
            }
            return retval;
        }

        protected virtual void InitInstance() {
            // Both buffers and the text builder are created once and reused. ComponentSqlBuilder
            // clears the builder and the parameter list instead of reallocating them.
            tableCmdData = new CommandData();
            onCmdData = new CommandData();
            sqlText = new SqlTextBuilder();
            // Creates parameters
            parameters = new ParameterCollection();
        }
        #endregion
    }
}
